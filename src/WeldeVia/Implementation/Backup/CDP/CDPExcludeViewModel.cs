/*
 * Backs the screen where file extensions are excluded from a backup profile. The constructor loads
 * the shared exclusion data through CdpExcludeInfo.GetExcludeInfo. The add and remove commands
 * edit that object's ListExcludedExtensions, keep it sorted and keep it free of exact duplicates.
 * Validate saves that object and Cancel does not; both then open a new main view built from the
 * profile given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using STUIMvvmCommon.ViewModel;
using System.Windows.Input;
using System.Runtime.Serialization;
using STCommonData.Context;
using STUICore.Core;
using STUIMvvmCommon.View;
using STUIViews.Backup.CDP;
using STUICore.Backup.Cdp;

namespace WeldeVia.Implementation.Backup.CDP
{
    /// <summary>
    /// Only the members marked DataMember are serialized: the category and extension flags and this
    /// class's own extension list. The commands are marked IgnoreDataMember.
    /// </summary>
    [DataContract()]
    public class CDPExcludeViewModel : ViewModelBase
    {
        #region ctor
        /// <summary>
        /// Without a profile argument, currentProfile stays null and is passed as null to the
        /// CDPMainViewModel built by Cancel and Validate.
        /// </summary>
        public CDPExcludeViewModel()
        {
            ValidateCommand = new DelegateCommand<object>(Validate, OnCanValidate);
            CancelCommand = new DelegateCommand<object>(Cancel, OnCanCancel);
            AddExtensionCommand = new DelegateCommand<object>(AddExtension, OnCanAddExtension);
            RemoveExtensionCommand = new DelegateCommand<object>(RemoveExtension, OnCanRemoveExtension);
            CurrentCDPExcludeInfo = STUICore.Backup.Cdp.CdpExcludeInfo.GetExcludeInfo();
        }

        /// <summary>
        /// this() runs first, so the commands and exclude info exist before the profile is stored;
        /// a readonly field can still be assigned in a constructor.
        /// </summary>
        public CDPExcludeViewModel(CDPProfileInfo newCurrentProfile)
            : this()
        {
            currentProfile = newCurrentProfile;
        }
        #endregion

        private readonly CDPProfileInfo currentProfile = null;

        #region commands
        [IgnoreDataMember]
        public ICommand ValidateCommand
        {
            private set;
            get;
        }

        [IgnoreDataMember]
        public ICommand CancelCommand
        {
            private set;
            get;
        }

        [IgnoreDataMember]
        public ICommand AddExtensionCommand
        {
            private set;
            get;
        }

        [IgnoreDataMember]
        public ICommand RemoveExtensionCommand
        {
            private set;
            get;
        }
        #endregion

        #region properties
        private bool excludeByCategory;
        private bool excludePictures;
        private bool excludeMusic;
        private bool excludeMovies;
        private bool excludeDocuments;
        private bool excludeEmails;
        private bool excludeFinancial;
        private bool excludeByExtension;
        private List<string> listExcludedExtensions = null;

        /// <summary>
        /// This is the object the add, remove and validate commands act on, as opposed to this
        /// class's own ListExcludedExtensions.
        /// </summary>
        private CdpExcludeInfo currentCDPExcludeInfo;
        public CdpExcludeInfo CurrentCDPExcludeInfo
        {
            get
            {
                return currentCDPExcludeInfo;
            }
            set
            {
                currentCDPExcludeInfo = value;
                OnPropertyChanged("CurrentCDPExcludeInfo");
            }
        }

        [DataMember()]
        public bool ExcludeByCategory
        {
            get
            {
                return excludeByCategory;
            }
            set
            {
                excludeByCategory = value;
                OnPropertyChanged("ExcludeByCategory");
            }
        }

        [DataMember()]
        public bool ExcludePictures
        {
            get
            {
                return excludePictures;
            }
            set
            {
                excludePictures = value;
                OnPropertyChanged("ExcludePictures");
            }
        }

        [DataMember()]
        public bool ExcludeMusic
        {
            get
            {
                return excludeMusic;
            }
            set
            {
                excludeMusic = value;
                OnPropertyChanged("ExcludeMusic");
            }
        }

        [DataMember()]
        public bool ExcludeMovies
        {
            get
            {
                return excludeMovies;
            }
            set
            {
                excludeMovies = value;
                OnPropertyChanged("ExcludeMovies");
            }
        }

        [DataMember()]
        public bool ExcludeDocuments
        {
            get
            {
                return excludeDocuments;
            }
            set
            {
                excludeDocuments = value;
                OnPropertyChanged("ExcludeDocuments");
            }
        }

        [DataMember()]
        public bool ExcludeEmails
        {
            get
            {
                return excludeEmails;
            }
            set
            {
                excludeEmails = value;
                OnPropertyChanged("ExcludeEmails");
            }
        }

        [DataMember()]
        public bool ExcludeFinancial
        {
            get
            {
                return excludeFinancial;
            }
            set
            {
                excludeFinancial = value;
                OnPropertyChanged("ExcludeFinancial");
            }
        }

        [DataMember()]
        public bool ExcludeByExtension
        {
            get
            {
                return excludeByExtension;
            }
            set
            {
                excludeByExtension = value;
                OnPropertyChanged("ExcludeByExtension");
            }
        }

        /// <summary>
        /// The getter never returns null: after null is set, the next read creates and keeps a new
        /// empty list.
        /// </summary>
        [DataMember()]
        public List<string> ListExcludedExtensions
        {
            get 
            {
                if (listExcludedExtensions == null)
                {
                    listExcludedExtensions = new List<string>();
                }

                return listExcludedExtensions;
            }
            set
            {
                listExcludedExtensions = value;
                OnPropertyChanged("ListExcludedExtensions");
            }
        }

        /// <summary>
        /// Buffer for the text being typed. AddExtension always resets it to empty, whether or not
        /// an extension was added.
        /// </summary>
        private string temporaryExtension = string.Empty;
        public string TemporaryExtension
        {
            get
            {
                return temporaryExtension;
            }
            set
            {
                temporaryExtension = value;
                OnPropertyChanged("TemporaryExtension");
            }
        }
        #endregion

        #region can methods
        /// <summary>
        /// All four can-execute handlers return true, so the commands are never disabled.
        /// </summary>
        private static bool OnCanCancel(object o)
        {
            return true;
        }

        private static bool OnCanValidate(object o)
        {
            return true;
        }

        private static bool OnCanRemoveExtension(object o)
        {
            return true;
        }

        private static bool OnCanAddExtension(object o)
        {
            return true;
        }
        #endregion

        #region methods / actions
        /// <summary>
        /// SaveInfo is not called, so list edits made on this screen are not persisted by this
        /// path.
        /// </summary>
        private void Cancel(object o)
        {
            CDPMainView cdpMainView = new CDPMainView();
            cdpMainView.VM = new CDPMainViewModel(currentProfile);
            ViewBase.ChangeSubView(cdpMainView, true);
        }

        /// <summary>
        /// The exclude info is saved before the view changes; if SaveInfo throws, the view does not
        /// change.
        /// </summary>
        private void Validate(object o)
        {
            CurrentCDPExcludeInfo.SaveInfo();

            CDPMainView cdpMainView = new CDPMainView();
            cdpMainView.VM = new CDPMainViewModel(currentProfile);
            ViewBase.ChangeSubView(cdpMainView, true);
        }

        /// <summary>
        /// The parameter must be a string or null, because any other type fails the cast.
        /// List.Remove drops only the first match, and Add does not let an exact duplicate in.
        /// Afterwards the property is given a new, sorted list rather than being sorted in place.
        /// </summary>
        private void RemoveExtension(object o)
        {
            string ext = (string)o;

            if (!string.IsNullOrEmpty(ext))
            {
                CurrentCDPExcludeInfo.ListExcludedExtensions.Remove(ext);
                CurrentCDPExcludeInfo.ListExcludedExtensions = (from item in CurrentCDPExcludeInfo.ListExcludedExtensions orderby item select item).ToList();
            }
        }

        /// <summary>
        /// Strips every dot, not only a leading one, so ".exe" becomes "exe" and ".tar.gz" becomes
        /// "targz". Input that is only dots adds nothing. The duplicate test is exact and
        /// case-sensitive, so "EXE" and "exe" can both be added. A new extension is added and the
        /// list is replaced by a sorted copy.
        /// </summary>
        private void AddExtension(object o)
        {
            if (!string.IsNullOrEmpty(TemporaryExtension))
            {
                //remove point from start if user type .exe for example
                string strTemp = TemporaryExtension.Replace(".", string.Empty);

                if (!string.IsNullOrEmpty(strTemp))
                {
                    // The query is only evaluated by FirstOrDefault, which gives null when no item
                    // matches, so String.IsNullOrEmpty then means the extension is not yet
                    // present.
                    var alreadyPresent = from item in CurrentCDPExcludeInfo.ListExcludedExtensions where item == strTemp select item;

                    var EXTMyArray = alreadyPresent.FirstOrDefault<string>();
                    if (String.IsNullOrEmpty(EXTMyArray))
                    {
                        CurrentCDPExcludeInfo.ListExcludedExtensions.Add(strTemp);
                        CurrentCDPExcludeInfo.ListExcludedExtensions = (from item in CurrentCDPExcludeInfo.ListExcludedExtensions orderby item select item).ToList();
                    }
                }
            }

            // Cleared on every call, including when the input was empty or already present.
            TemporaryExtension = string.Empty;
        }
        #endregion
    }
}
