// Working replacement for the product's STUIViews library, which is not available (STUIViews): the search of a VMDataIndexManager: its query, and the command / call that runs it.
namespace STUIViews
{
    using System;
    using System.Windows.Input;

    public class SearchRoot
    {
        private readonly Action search;

        internal SearchRoot(Action search)
        {
            this.search = search;
            this.Query = new SearchQuery();
            this.StartCommand = new SearchCommand(this);
        }

        public SearchQuery Query { get; set; }

        public ICommand StartCommand { get; set; }

        public void RequestSearch()
        {
            this.search();
        }

        private class SearchCommand : ICommand
        {
            private readonly SearchRoot root;

            public SearchCommand(SearchRoot root)
            {
                this.root = root;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                this.root.RequestSearch();
            }
        }
    }
}
