using STUIMvvmCommon.ViewModel;
using STUIMvvmCommon.View;
using STUIViews;
using STUIViews.Manage;
using STUIViews.Manage.Cloud;
using STUICore.Logging;
using STDataManagementLogic.ViewModels;
using STUIMvvmCommon.Service;
using STOLIndexManagement;
using TranslateFrmk;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using STCommonData.Context;
using System.ComponentModel;
using System;
using System.Configuration;
using STUICore.Backup.Cloud;

namespace WeldeVia.Implementation.Manage.Cloud
{
    /// <summary>
    /// Container view to delete data
    /// </summary>
    public class CloudDataManageContentViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Target view model 
        /// </summary>
        private VMDataIndexManager vmIndexManagement;
        /// <summary>
        /// Stays false until the user confirms deletion. While it is false, DeleteList changes
        /// raised by the index manager do not open the delete view.
        /// </summary>
        private bool startDelete;
        private Type caller;

        //temp collection to record rest selection while updating display
        private Collection<MVVMTreeViewItemBase> tmpSelectRestItem;
        #endregion
        #region contructors

        /// <summary>
        /// Default constructor 
        /// </summary>
        public CloudDataManageContentViewModel()
        {
            //Init component
            this.InitCommonComponent();

            // Init tree view component        
            this.InitTreeview();
        }

        /// <summary>
        /// Constructor that init context Type
        /// </summary>
        public CloudDataManageContentViewModel(Type targetCaller)
        {
            // Caller is assigned before the initialisation steps. GoBack treats null or
            // CloudMainViewModel as a return to the cloud page and only logs for any other type.
            this.Caller = targetCaller;
            //Init component
            this.InitCommonComponent();

            // Init tree view component        
            this.InitTreeview();
        }
        #endregion
        #region command
        /// <summary>
        /// Gets the delete select item command.
        /// </summary>
        public System.Windows.Input.ICommand DeleteSelectItemCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// back to home command
        /// </summary>
        public System.Windows.Input.ICommand OpenBackCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets  go back to previous page 
        /// </summary>
        public System.Windows.Input.ICommand GoBackCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets  action when a chekcox is checked
        /// </summary>
        public System.Windows.Input.ICommand IsCheckedCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets  action when a chekcox is unchecked
        /// </summary>
        public System.Windows.Input.ICommand IsUnCheckedCommand
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets The review command 
        /// </summary>
        public System.Windows.Input.ICommand ValidateContentSelectionCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the instance of the tree view  on tree view data 
        /// </summary>
        public VMDataIndexManager VMIndexManagement
        {
            get
            {
                return this.vmIndexManagement;
            }

            set
            {
                this.vmIndexManagement = value;
                this.OnPropertyChanged("VMIndexManagement");
            }
        }

        /// <summary>
        /// Gets or sets information about the context of the calling page
        /// </summary>
        public Type Caller
        {
            get { return caller; }
            set { caller = value; }
        }

        /// <summary>
        /// True only while at least one item is checked. The value does not notify by itself, so
        /// OpenIsChecked and OpenIsUnChecked raise the change explicitly.
        /// </summary>
        public bool EnableNextStep
        {
            get 
            {
                return this.vmIndexManagement != null && this.tmpSelectRestItem != null && tmpSelectRestItem.Count > 0;
            }
        }
        #endregion
        #region methods

        /// <summary>
        /// Initiate the search request on local index or cloud index, and filter information 
        /// </summary>
        /// <param name="filterRequest">filter file name</param>
        public void StartSearchRequest(string filterRequest)
        {
            // Each call replaces the manager with a new one. A null or empty filter leaves the
            // file-name constraint unset.
            this.VMIndexManagement = new VMDataIndexManager(ManageTargetType.OLBackup);
            if(!string.IsNullOrEmpty(filterRequest))
            {
                this.VMIndexManagement.SearchRoot.Query.FileNameConstraint = filterRequest;
            }
            // The handler is attached before RequestSearch so property changes raised by the new
            // manager reach vmIndexManagement_PropertyChanged.
            this.VMIndexManagement.PropertyChanged += vmIndexManagement_PropertyChanged;
            this.VMIndexManagement.SearchRoot.RequestSearch();
        }
        private static void OpenBack(object o)
        {
            Home homeView = new Home();
            HomeViewModel viewModel = new HomeViewModel();
            homeView.VM = viewModel;
            ViewBase.ChangeMainView(homeView, true);
        }

        private static bool OnCanOpenIsChecked(object o)
        {
            return true;
        }


        private static bool OnCanOpenIsUnChecked(object o)
        {
            return true;
        }

        /// <summary>
        /// Initializes the commands and the selection collection
        /// </summary>
        private void InitCommonComponent()
        {
            this.startDelete = false;
            this.DeleteSelectItemCommand = new DelegateCommand<object>(this.DeleteSelectItem);
            this.ValidateContentSelectionCommand = new DelegateCommand<object>(this.ValidateContentSelection);
            this.OpenBackCommand = new DelegateCommand<object>(OpenBack);
            this.GoBackCommand = new DelegateCommand<object>(this.GoBack);
            this.IsCheckedCommand = new DelegateCommand<object>(this.OpenIsChecked, OnCanOpenIsChecked);
            this.IsUnCheckedCommand = new DelegateCommand<object>(this.OpenIsUnChecked, OnCanOpenIsUnChecked);
            this.tmpSelectRestItem = new Collection<MVVMTreeViewItemBase>();
        }

        /// <summary>
        /// Method to Get the different List of data and format  it  for  display in the treeview
        /// Delegate the Get function to the Data Manager 
        /// </summary>
        private void InitTreeview()
        {
            string contextValue = string.Empty;
            // The app setting is used only when the context has no OLServerURL or an empty one. If
            // the setting is missing too, the error is only logged and initialisation carries on.
            if (!WorkContext.Instance.ContextSettings.TryGetValue("OLServerURL", out contextValue) || string.IsNullOrEmpty(contextValue))
            {
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["OnlineBackupDefaultServerURL"]))
                {
                    WorkContext.Instance.ContextSettings["OLServerURL"] = ConfigurationManager.AppSettings["OnlineBackupDefaultServerURL"];
                }
                else
                {
                    UILoger.Log("Unable to find default URL for online backup remote server",LogLevelEnum.Error);
                }
            }

            // init context
            if (!CloudProfileManagement.InitContext())
            {
                UILoger.Log("Unable to init context ! ", LogLevelEnum.Fatal);
            }

            // init search
            this.StartSearchRequest(string.Empty);

        }

        /// <summary>
        /// Opens the delete process view once the delete list has been built
        /// </summary>
        /// <param name="sender">targetitem</param>
        /// <param name="e">action information</param>
        private void vmIndexManagement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The delete process view opens only when DeleteList changes after GoToDeleteProcess
            // has set startDelete.
            if (e.PropertyName == "DeleteList" && this.startDelete)
            {
                CloudDeleteFileProcessView deleteAreaView = new CloudDeleteFileProcessView();
                CloudDeleteFileProcessViewModel viewModel = new CloudDeleteFileProcessViewModel((List<object>)this.VMIndexManagement.DeleteListFileAndFolder);
                deleteAreaView.VM = viewModel;
                ViewBase.ChangeMainView(deleteAreaView, true);
            }
        }
        /// <summary>
        /// Deletes the versions of the selected item in background
        /// </summary>
        /// <param name="targetItem">The selected tree view item.</param>
        private void DeleteSelectItem(Object targetItem)
        {
            // Arguments that are not VMSavedItemTreeViewItem are ignored without any message.
            var folderItem = targetItem as VMSavedItemTreeViewItem;

            if (folderItem != null)
            {
                var bgDeleteFileList = new BackgroundWorker();
                bgDeleteFileList.DoWork += this.BgDeleteFileListDoWork;
                bgDeleteFileList.RunWorkerCompleted += this.BgDeleteFileListRunWorkerCompleted;
                bgDeleteFileList.WorkerSupportsCancellation = true;
                bgDeleteFileList.RunWorkerAsync(folderItem);
            }
        }

        /// <summary>
        /// the callback RunWorkerCompleted
        /// </summary>
        /// <param name="sender">parameter not used</param>
        /// <param name="e">holds the deleted item</param>
        private void BgDeleteFileListRunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // e.Error is set when a delete in BgDeleteFileListDoWork threw. The tree is then left
            // unrefreshed.
            if (e.Error != null)
            {
                UILoger.Log("Unable to delete remote files : " + e.Error.Message, LogLevelEnum.Error);
                return;
            }

            // Result is null when the worker argument was not a tree item, so there is nothing to
            // refresh.
            VMSavedItemTreeViewItem targetItem = e.Result as VMSavedItemTreeViewItem;
            if (targetItem != null)
            {
                this.vmIndexManagement.RefreshParentChildren(targetItem);
            }
        }

        /// <summary>
        /// Versions are deleted one at a time. An exception stops the remaining deletions and
        /// reaches the completed handler as e.Error. The argument is returned as the result so the
        /// completed handler can refresh the parent.
        /// </summary>
        private void BgDeleteFileListDoWork(object sender, DoWorkEventArgs e)
        {
            VMSavedItemTreeViewItem targetItem = e.Argument as VMSavedItemTreeViewItem;
            if (targetItem != null)
            {

                var targetDeleteList = this.VMIndexManagement.StartBuildDeleteFile(targetItem);
                OLAccountManager onlineAccountManager = new OLAccountManager();
                foreach (var versionTobeDeleted in targetDeleteList)
                {
                    onlineAccountManager.StartDeleteFile(versionTobeDeleted);
                }

                e.Result = e.Argument;
            }
        }

        /// <summary>
        /// Goes back to the cloud management page
        /// </summary>
        /// <param name="o">parameter not used</param>
        private void GoBack(object o)
        {
            // The main view must be set first, because the cloud page is then placed as its sub
            // view.
            if (this.caller == null || this.caller == typeof(CloudMainViewModel))
            {
                ManageMainView manageView = new ManageMainView();
                manageView.VM = new ManageMainViewModel(Features.Cloud);
                ViewBase.ChangeMainView(manageView, false);

                CloudMainView testCloudView = new CloudMainView();
                CloudMainViewModel tmpvm = new CloudMainViewModel();
                testCloudView.VM = tmpvm;

                ViewBase.ChangeSubView(testCloudView, false);
                return;
            }

            UILoger.Log("No Back set ! ", LogLevelEnum.Error);
        }

        /// <summary>
        /// Asks the user to confirm the deletion of the selection
        /// </summary>
        /// <param name="o">parameter not used</param>
        private void ValidateContentSelection(object o)
        {
            ViewModelFactory.ShowMessageBox(
                GenericTranslateManager.Instance.getValueByKey("IDS_MNGE_048"),
                MessageBoxButton.OkCancel,
                this.GoToDeleteProcess);
        }

        #region CallBack MessageBoxViewModel

        /// <summary>
        /// Callback called after the MessageBox has been closed to start building the delete list
        /// </summary>
        /// <param name="messageBoxResult">User's choice</param>
        /// <returns>true if the delete has been started</returns>
        private bool GoToDeleteProcess(MessageBoxResult messageBoxResult)
        {
            // Only Ok starts the delete. startDelete is set before StartBuildDeleteList so the
            // DeleteList change raised by building the list opens the delete view.
            if(messageBoxResult == MessageBoxResult.Ok)
            {
                this.startDelete = true;
                this.VMIndexManagement.StartBuildDeleteList();
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Call when a Select button is chekced
        /// 
        /// </summary>
        /// <param name="o"></param>
        private void OpenIsChecked(object o)
        {
            MVVMTreeViewItemBase item = o as MVVMTreeViewItemBase;
            if (item != null)
            {
                // No duplicate check is made, so checking the same item twice adds it twice. One
                // uncheck then removes only one of those entries.
                this.tmpSelectRestItem.Add(item);
            }
            OnPropertyChanged("EnableNextStep");
        }

        /// <summary>
        /// Call when a Select button is unChekced
        /// </summary>
        /// <param name="o"></param>
        private void OpenIsUnChecked(object o)
        {
            MVVMTreeViewItemBase item = o as MVVMTreeViewItemBase;
            // Remove drops the first matching entry. An item that is not in the collection is left
            // alone.
            if (item != null && this.tmpSelectRestItem.Count > 0)
            {
                this.tmpSelectRestItem.Remove(item);
            }
            OnPropertyChanged("EnableNextStep");
        }

        #endregion
    }
}
