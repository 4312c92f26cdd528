// Working replacement for the product's STUIViews library, which is not available (STUIViews): an item of the restore trees (search results, restore basket, archive content). Checking an item checks its
// children; a parent is checked when all its children are, unchecked when none is, else undetermined (null).
namespace STUIViews
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    public class MVVMTreeViewItemBase : INotifyPropertyChanged
    {
        private bool? isChecked = false;

        private bool isSelected;

        public MVVMTreeViewItemBase()
        {
            this.Children = new Collection<MVVMTreeViewItemBase>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Collection<MVVMTreeViewItemBase> Children { get; set; }

        public MVVMTreeViewItemBase Parent { get; set; }

        public string Name { get; set; }

        public bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                this.SetChecked(value, true, true);
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        public void AddChild(MVVMTreeViewItemBase child)
        {
            child.Parent = this;
            this.Children.Add(child);
        }

        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void SetChecked(bool? value, bool down, bool up)
        {
            if (value == this.isChecked)
            {
                return;
            }

            this.isChecked = value;
            if (down && value.HasValue)
            {
                foreach (var child in this.Children)
                {
                    child.SetChecked(value, true, false);
                }
            }

            if (up && this.Parent != null)
            {
                var states = this.Parent.Children.Select(x => x.isChecked).Distinct().ToList();
                this.Parent.SetChecked(states.Count == 1 ? states[0] : null, false, true);
            }

            this.OnPropertyChanged("IsChecked");
        }
    }
}
