/*
 * Edits and persists the cloud backup file exclusions: a set of category flags plus a free list of
 * extensions, each source switched on by ExcludeByCategory or ExcludeByExtension. The constructor
 * reloads the last saved state from OCDPExclusions.xml under the common application data folder.
 * The add and remove commands edit the extension list. Validate writes the state back to that
 * file, turns it into dotted extensions in the shared SettingsDataViewModel's ExcludedFileTypes
 * and saves those settings. Both Validate and Cancel end by replacing the sub view with a new
 * cloud backup main view.
 */
namespace WeldeVia.Implementation.Backup.CloudBackup
{
    using STCommonData;
    using STCommonData.Context;
    using STCommonData.GenericPatterns;
    using STUICore.Backup;
    using STUICore.Core;
    using STUIMvvmCommon.Service;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;
    using STUIViews.Backup.CloudBackup;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Linq;
    using global::System.Runtime.Serialization;
    using global::System.Windows.Input;

    /// <summary>
    /// The DataMember flags and extension list are the persisted state; the commands and the
    /// settings accessor carry IgnoreDataMember.
    /// </summary>
    [DataContract]
    public class ExcludeViewModel : ViewModelBase
    {
        /// <summary>
        /// Category flags; during Validate each one is checked against one named category in the
        /// definitions file.
        /// </summary>
        private bool excludeByCategory;
        private bool excludeByExtension;
        private bool excludeDocuments;
        private bool excludeEmails;
        private bool excludeFinancial;
        private bool excludeMovies;
        private bool excludeMusic;
        private bool excludePictures;

        /// <summary>
        /// Starts empty, then holds the OCDP folder, and finally the full path of
        /// OCDPExclusions.xml once the constructor finishes; Validate writes to that final path.
        /// </summary>
        private readonly string dbrSettingsPath = String.Empty;

        /// <summary>
        /// Backing list that may be null after loading; read it through ListExcludedExtensions,
        /// which creates an empty list on demand.
        /// </summary>
        private List<String> listExcludedExtensions;

        /// <summary>
        /// Text typed for the next extension to add; AddExtension clears it after each attempt.
        /// </summary>
        private String temporaryExtension = String.Empty;

        #region Constructor
        public ExcludeViewModel()
        {
            ValidateCommand = new DelegateCommand<Object>(Validate, OnCanValidate);
            CancelCommand = new DelegateCommand<Object>(Cancel, OnCanCancel);
            AddExtensionCommand = new DelegateCommand<Object>(AddExtension, OnCanAddExtension);
            RemoveExtensionCommand = new DelegateCommand<Object>(RemoveExtension, OnCanRemoveExtension);

            // Ensures the OCDP folder exists so the save in Validate has a directory to write
            // into.
            dbrSettingsPath = Path.Combine(PathHelper.GetStCommonAppDataPath(), "OCDP");
            if (!Directory.Exists(dbrSettingsPath))
            {
                Directory.CreateDirectory(dbrSettingsPath);
            }

            // exclusions config file path
            String tmpStr = null;

            // Registers the default exclusions file path in the shared context only when no
            // non-empty value is present; an existing value is left as is, and this instance still
            // uses its own computed path below.
            WorkContext.Instance.ContextSettings.TryGetValue("OCDPExclusionsConfigPath", out tmpStr);
            if (String.IsNullOrEmpty(tmpStr))
            {
                WorkContext.Instance.ContextSettings.Add("OCDPExclusionsConfigPath", Path.Combine(dbrSettingsPath, "OCDPExclusions.xml"));
            }

            dbrSettingsPath = Path.Combine(dbrSettingsPath, "OCDPExclusions.xml");

            if (File.Exists(dbrSettingsPath))
            {
                // Loads a separate instance from the saved file and copies its values across, so
                // change notifications fire on this instance; a null result leaves every flag
                // false and the list empty.
                ExcludeViewModel tmpExclude = this.DeserializeFromFile<ExcludeViewModel>(dbrSettingsPath);

                if (tmpExclude != null)
                {
                    ExcludeByCategory = tmpExclude.ExcludeByCategory;
                    ExcludeByExtension = tmpExclude.ExcludeByExtension;

                    ExcludeDocuments = tmpExclude.ExcludeDocuments;
                    ExcludeEmails = tmpExclude.ExcludeEmails;
                    ExcludeMovies = tmpExclude.ExcludeMovies;
                    ExcludeMusic = tmpExclude.ExcludeMusic;
                    ExcludePictures = tmpExclude.ExcludePictures;
                    ExcludeFinancial = tmpExclude.ExcludeFinancial;
                    // Takes the loaded instance's list object itself, not a copy; its getter
                    // returns a non-null list even when the file held none.
                    ListExcludedExtensions = tmpExclude.ListExcludedExtensions;
                }
            }
        }
        #endregion

        #region Public Properties

        [IgnoreDataMember]
        public ICommand AddExtensionCommand { get; set; }

        [IgnoreDataMember]
        public ICommand CancelCommand { get; set; }

        [DataMember]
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

        [DataMember]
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

        [DataMember]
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

        [DataMember]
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

        [DataMember]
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

        [DataMember]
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

        [DataMember]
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

        [DataMember]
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

        /// <summary>
        /// Entries are stored without dots and kept sorted by the add and remove commands; Validate
        /// prefixes each with a dot.
        /// </summary>
        [DataMember]
        public List<String> ListExcludedExtensions
        {
            get
            {
                // Lazy creation means callers never see null, including after a load that left the
                // field unset or after the setter was given null.
                if (listExcludedExtensions == null)
                {
                    listExcludedExtensions = new List<String>();
                }

                return listExcludedExtensions;
            }

            set
            {
                listExcludedExtensions = value;
                OnPropertyChanged("ListExcludedExtensions");
            }
        }

        [IgnoreDataMember]
        public ICommand RemoveExtensionCommand { get; set; }

        public String TemporaryExtension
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

        [IgnoreDataMember]
        public ICommand ValidateCommand { get; set; }

        /// <summary>
        /// Shared settings object that Validate fills with excluded file types and then saves.
        /// </summary>
        [IgnoreDataMember]
        private SettingsDataViewModel SettingsViewmodel
        {
            get
            {
                return Singleton<SettingsDataViewModel>.Instance;
            }
        }

        #endregion Public Properties

        #region Static Methods

        /// <summary>
        /// All four can-execute callbacks return true, so these commands are always enabled.
        /// </summary>
        private static bool OnCanAddExtension(Object o)
        {
            return true;
        }

        private static bool OnCanCancel(Object o)
        {
            return true;
        }

        private static bool OnCanRemoveExtension(Object o)
        {
            return true;
        }

        private static bool OnCanValidate(Object o)
        {
            return true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Normalises TemporaryExtension by removing every dot and adds the result if that exact
        /// text is not already listed; for example ".mp3" becomes "mp3", and "tar.gz" becomes
        /// "targz".
        /// </summary>
        private void AddExtension(Object o)
        {
            if (!String.IsNullOrEmpty(TemporaryExtension))
            {
                String tmpStrTmp = TemporaryExtension.Replace(".", String.Empty);

                if (!String.IsNullOrEmpty(tmpStrTmp))
                {
                    // String equality here is an exact ordinal match, so "JPG" and "jpg" can both
                    // end up in the list.
                    String tmpStrNotExist = ListExcludedExtensions.Where(x => x == tmpStrTmp).FirstOrDefault();

                    if (String.IsNullOrEmpty(tmpStrNotExist))
                    {
                        ListExcludedExtensions.Add(tmpStrTmp);
                        // Reassigning a newly sorted list raises the ListExcludedExtensions change
                        // notification, which an in-place Add alone would not do.
                        ListExcludedExtensions = ListExcludedExtensions.OrderBy(x => x).ToList();
                    }
                }
            }

            // Cleared in every case, including when the input was empty, only dots, or a
            // duplicate.
            TemporaryExtension = String.Empty;
        }

        /// <summary>
        /// Leaves without saving; edits made here are lost, and the next ExcludeViewModel reloads
        /// the last saved file.
        /// </summary>
        private void Cancel(Object o)
        {
            CloudBackupMainView view = new CloudBackupMainView();
            view.VM = new CloudBackupMainViewModel();

            ViewBase.ChangeSubView(view, true);
        }

        private void RemoveExtension(Object o)
        {
            // A non-string argument makes this cast throw; a null one passes and is ignored by the
            // check below.
            String tmpX = (String)o;

            if (!String.IsNullOrEmpty(tmpX))
            {
                ListExcludedExtensions.Remove(tmpX);
                // Rebuilt and reassigned, as in AddExtension, so bound views see the removal.
                ListExcludedExtensions = ListExcludedExtensions.OrderBy(x => x).ToList();
            }
        }

        /// <summary>
        /// Order matters: the dialog state is written to the exclusions file first, then
        /// ExcludedFileTypes is cleared and rebuilt from both sources, then the settings are saved
        /// and the view changes.
        /// </summary>
        private void Validate(Object o)
        {
            // Save all settings
            this.SerializeToFile(dbrSettingsPath);

            // The list is rebuilt from scratch, so turning off both ExcludeByExtension and
            // ExcludeByCategory leaves it empty once saved.
            SettingsViewmodel.ExcludedFileTypes.Clear();

            // Add specified extensions
            if (ExcludeByExtension)
            {
                foreach (String tmpStr in ListExcludedExtensions)
                {
                    // Entries are kept without a dot, so "pdf" is added here as ".pdf".
                    SettingsViewmodel.ExcludedFileTypes.Add("." + tmpStr);
                }
            }

            // Add extensions corresponding to selected categories
            if (ExcludeByCategory)
            {
                String dbPath = null;

                WorkContext.Instance.ContextSettings.TryGetValue("DBPath", out dbPath);
                // When DBPath is missing, defaults for both DBPath and the categories definition
                // file are registered; if DBPath is already set, the categories path is whatever
                // the context already holds.
                if (String.IsNullOrEmpty(dbPath))
                {
                    WorkContext.Instance.ContextSettings.Add("DBPath", Path.Combine(PathHelper.GetStCommonAppDataPath(), "DMDB.db"));
                    WorkContext.Instance.ContextSettings.Add("CategoriesDefinitionsFilePath", Path.Combine(Path.Combine(PathHelper.GetInstallationPath(), @"Components\FileBackup"), "GpExt.xml"));
                }

                // category config file path
                String categoryConfigFilePath = null;

                WorkContext.Instance.ContextSettings.TryGetValue("CategoriesDefinitionsFilePath", out categoryConfigFilePath);

                // A missing or unset definitions file adds no category extensions, without any
                // error.
                if (File.Exists(categoryConfigFilePath))
                {
                    FBExtension categories = (FBExtension)FBExtension.LoadFromFile(categoryConfigFilePath);

                    foreach (CategoryFBExtension tmpCat in categories.Categories)
                    {
                        Boolean include = false;
                        // Category names are matched exactly; the "Video" category follows the
                        // ExcludeMovies flag, and categories with other names are never excluded.
                        switch (tmpCat.name)
                        {
                            case "Picture":
                                if (ExcludePictures)
                                {
                                    include = true;
                                }

                                break;
                            case "Music":
                                if (ExcludeMusic)
                                {
                                    include = true;
                                }

                                break;
                            case "Video":
                                if (ExcludeMovies)
                                {
                                    include = true;
                                }

                                break;
                            case "Document":
                                if (ExcludeDocuments)
                                {
                                    include = true;
                                }

                                break;
                            case "Email":
                                if (ExcludeEmails)
                                {
                                    include = true;
                                }

                                break;
                            case "Financial":
                                if (ExcludeFinancial)
                                {
                                    include = true;
                                }

                                break;
                        }

                        if (include)
                        {
                            foreach (ExtensionFBExtension tmpExtension in tmpCat.FBExtensions)
                            {
                                // An extension found both in the custom list and in a selected
                                // category is added once for each source.
                                SettingsViewmodel.ExcludedFileTypes.Add("." + tmpExtension.extName);
                            }
                        }
                    }
                }
            }

            SettingsViewmodel.SaveSettings();

            // Return to the cloud backup main view
            CloudBackupMainView view = new CloudBackupMainView();
            // A fresh main view model is created on every return rather than reusing an earlier
            // one.
            view.VM = new CloudBackupMainViewModel();

            ViewBase.ChangeSubView(view, true);
        }

        #endregion
    }
}
