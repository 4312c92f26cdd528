namespace STUIMvvmCommon.View
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class ExclusionsView : ViewBase
    {
        // ValidateExclusionsCommand saves the view model's Exclusions, which the layout does not show.
        private readonly CheckBox isPictures = ViewLayout.CheckField("Exclusions.IsPictures");

        private readonly CheckBox isAudios = ViewLayout.CheckField("Exclusions.IsAudios");

        private readonly CheckBox isVideos = ViewLayout.CheckField("Exclusions.IsVideos");

        private readonly CheckBox isSize = ViewLayout.CheckField("Exclusions.IsSize");

        // The size limit, one of SizeList (MB).
        private readonly ComboBox size = new ComboBox();

        public ExclusionsView()
        {
            this.size.SetBinding(ItemsControl.ItemsSourceProperty, "SizeList");
            // SelectedItem binds two-way by default, so the choice is written back to
            // Exclusions.Size. A Size that is not an item of SizeList shows no selection.
            this.size.SetBinding(Selector.SelectedItemProperty, "Exclusions.Size");
        }
    }
}
