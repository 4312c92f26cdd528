/*
 * Selectable display entry for one restoration type, with a title and description.
 */
using STUIComponents.SelectiveRecovery;
using STUIMvvmCommon.ViewModel;

namespace WeldeVia.Implementation.Restore.Data
{
    public class RestoreTypeObj : Notifiable
    {
        #region Properties
        public RestorationTypeEnum RestoreTypeEnum { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        private bool isSelected = false;
        /// <summary>
        /// Only IsSelected raises change notifications; the other properties do not.
        /// </summary>
        public bool IsSelected 
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); }
        }
        #endregion
    }
}
