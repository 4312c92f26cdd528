/*
 * Main DiskMaster screen. The constructor fills DiskMasterFunctionalities with five title and
 * description items and subscribes to the collection's default view, so a change of current item
 * opens the RescueMediaCreateNew sub view. SelectionChangedCommand reaches the same navigation
 * through FunctionalityChanged, and OpenBackCommand swaps the main view back to Home. The
 * navigation does not look at which item is current, so every entry leads to the same screen.
 */
using System;
using System.ComponentModel;
using STUIMvvmCommon.ViewModel;
using System.Windows.Input;
using STUIViews.DiskMaster;
using System.Collections.ObjectModel;
using STUIViews;
using System.Windows.Data;
using System.Windows.Controls;
using ViewBase = STUIMvvmCommon.View.ViewBase;


namespace WeldeVia.Simulation.DiskMaster
{
    public class DiskMasterMainViewModel : ViewModelBase
    {
        private readonly ICollectionView itemsCollectionView;

        #region [ Contructors ]

        public DiskMasterMainViewModel()
        {
            // initialize commands
            OpenBackCommand = new DelegateCommand<object>(OpenBack, OnCanOpenBack);
            SelectionChangedCommand = new DelegateCommand<object>(FunctionalityChanged, OnCanFunctionalityChanged);


            // The list is filled before the default view is fetched, so that view wraps these five
            // items from the start.
            DiskMasterFunctionalities = new ObservableCollection<FunctionalityListBoxItem>
            {
                new FunctionalityListBoxItem()
                {
                    Title = "Create New Disk",
                    Description = "Summary text here"
                },
                new FunctionalityListBoxItem()
                {
                    Title = "Manage",
                    Description = "Summary text here"
                },
                new FunctionalityListBoxItem()
                {
                    Title = "Migrate",
                    Description = "Summary text here"
                },
                new FunctionalityListBoxItem()
                {
                    Title = "Check",
                    Description = "Summary text here"
                },
                new FunctionalityListBoxItem()
                {
                    Title = "Relink",
                    Description = "Summary text here"
                }
            };

            // GetDefaultView returns the view WPF shares for this collection instance; replacing
            // DiskMasterFunctionalities through its setter leaves this subscription on the
            // collection built here.
            itemsCollectionView = CollectionViewSource.GetDefaultView(DiskMasterFunctionalities);
            itemsCollectionView.CurrentChanged += (o, e) => MyListSelectionChanged(o, e);

        }


        #endregion

        #region [ Commands ]

        public ICommand SelectionChangedCommand { get; private set; }
        public ICommand OpenBackCommand { get; private set; }



        #endregion

        #region [ Proprities ]

        public ObservableCollection<FunctionalityListBoxItem> DiskMasterFunctionalities { get; set; }

        #endregion

        #region [ CommandMethods ]

        /// <summary>
        /// Sender and event arguments are not read, so the destination is the same for every item,
        /// which is why FunctionalityChanged can pass nulls.
        /// </summary>
        private static void MyListSelectionChanged(object sender, EventArgs e)
        {
            ViewBase sub = null;

            sub = new RescueMediaCreateNew();
            sub.VM = new DiskMasterCreateNewViewModel();
            ViewBase.ChangeSubView(sub, true);
        }

        private static void OpenBack(object o)
        {
            var main = new STUIViews.Home();
            main.VM = new Home.HomeViewModel();
            // Passes true as the second argument, unlike the false that BackupMainViewModel uses
            // for the same Home navigation.
            ViewBase.ChangeMainView(main, true);
        }


        #endregion

        #region [ CanMethods ]
        private static bool OnCanFunctionalityChanged(object o)
        {
            return true;
        }



        private static bool OnCanOpenBack(object o)
        {
            return true;
        }



        #endregion

        /// <summary>
        /// Handler for SelectionChangedCommand. It drops the command parameter and reuses the
        /// current-changed path, so the command and the collection view event open the same sub
        /// view.
        /// </summary>
        private void FunctionalityChanged(object o)
        {
            MyListSelectionChanged(null, null);
        }
    }
}
