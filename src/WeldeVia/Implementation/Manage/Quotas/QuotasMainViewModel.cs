/*
 * Lets the user pick a quota value within bounds read from the application settings and saves it.
 * The constructor loads the stored StQuotaInfo, creating a default one when none is returned, and
 * reads the minimum and maximum. QuotasValueChangedCommand only raises IsQuotasChanged.
 * ApplyQuotasCommand truncates the value to an integer, saves it into the same StQuotaInfo object
 * and returns to the home view.
 */
namespace WeldeVia.Implementation.Manage.Quotas
{
    using System.Configuration;
    using System.Windows.Input;
    using STUIMvvmCommon.View;
    using STUIMvvmCommon.ViewModel;
    using STUIViews;

    public class QuotasMainViewModel : ViewModelBase
    {
        #region Field
        private double quotasValue;
        private double quotasMinimum;
        private double quotasMaximum;
        private bool isQuotasChanged;
        /// <summary>
        /// Kept so that SaveQuotas writes back into the object that was loaded; after LoadQuotas it
        /// is never null.
        /// </summary>
        private StQuotaInfo quotas;
        #endregion

        #region Constructor
        public QuotasMainViewModel()
        {
            ApplyQuotasCommand = new DelegateCommand<object>(ApplyQuotas, OnCanApplyQuotas);
            QuotasValueChangedCommand = new DelegateCommand<object>(QuotasValueChanged, OnCanQuotasValueChanged);
            // Starts false; only QuotasValueChanged sets it to true.
            IsQuotasChanged = false;
            this.LoadQuotas();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Apply Quotas Command 
        /// </summary>
        public ICommand ApplyQuotasCommand { get; private set; }

        public ICommand QuotasValueChangedCommand { get; private set; }

        public double QuotasValue
        {
            get
            {
                return this.quotasValue;
            }

            set
            {
                // Every set raises PropertyChanged, with no equality check or clamping to the
                // bounds.
                this.quotasValue = value;
                this.OnPropertyChanged("QuotasValue");
            }
        }

        public double QuotasMinimum
        {
            get
            {
                return this.quotasMinimum;
            }

            set
            {
                this.quotasMinimum = value;
                this.OnPropertyChanged("QuotasMinimum");
            }
        }

        public double QuotasMaximum
        {
            get
            {
                return this.quotasMaximum;
            }

            set
            {
                this.quotasMaximum = value;
                this.OnPropertyChanged("QuotasMaximum");
            }
        }

        public bool IsQuotasChanged
        {
            get
            {
                return this.isQuotasChanged;
            }

            set
            {
                this.isQuotasChanged = value;
                this.OnPropertyChanged("IsQuotasChanged");
            }
        }

        #endregion

        #region OnCanExecute methods

        private static bool OnCanQuotasValueChanged(object o)
        {
            return true;
        }

        /// <summary>
        /// Can ApplyQuotas
        /// </summary>
        /// <param name="o">Unused</param>
        /// <returns>Always</returns>
        private static bool OnCanApplyQuotas(object o)
        {
            return true;
        }

        #endregion
        #region Methods

        private void LoadQuotas()
        {
            this.quotas = StQuotaManagement.LoadStQuotaInfos();

            if (this.quotas != null)
            {
                // Only a stored quota sets the value; with a default object QuotasValue stays at
                // 0.
                QuotasValue = this.quotas.AvailableSize;
            }
            else
            {
                STUICore.Logging.UILoger.Log("Quotas object is not set. Creating a default one", STUICore.Logging.LogLevelEnum.Warning);
                // The default instance gives SaveQuotas an object to write into.
                quotas = new StQuotaInfo();
            }

            if (ConfigurationManager.AppSettings["QuotasMinimum"] != null)
            {
                double quotasMinimum;
                // A missing or unparsable setting falls back to 5; parsing uses the current
                // culture, so "12.5" gives 12.5 where the period is the decimal separator and
                // "abc" gives 5.
                QuotasMinimum = double.TryParse(ConfigurationManager.AppSettings["QuotasMinimum"], out quotasMinimum) ? quotasMinimum : 5;
            }
            else
            {
                QuotasMinimum = 5;
            }

            if (ConfigurationManager.AppSettings["QuotasMaximum"] != null)
            {
                double quotasMaximum;
                // Same rule as the minimum, with a fallback of 30.
                QuotasMaximum = double.TryParse(ConfigurationManager.AppSettings["QuotasMaximum"], out quotasMaximum) ? quotasMaximum : 30;
            }
            else
            {
                QuotasMaximum = 30;
            }
        }

        private void SaveQuotas()
        {
            // The cast truncates toward zero, so 12.9 is saved as 12.
            quotas.AvailableSize = (int)QuotasValue;
            StQuotaManagement.SaveStQuotaInfos(quotas);
        }
        #endregion

        #region control Event Handler
        private void QuotasValueChanged(object o)
        {
            // Only sets the flag; the value itself reaches QuotasValue through its own binding.
            IsQuotasChanged = true;
        }
        #endregion
        #region Commands
        /// <summary>
        /// Apply Quotas Command
        /// </summary>
        private void ApplyQuotas(object o)
        {
            // Saves whether or not IsQuotasChanged is set.
            SaveQuotas();
            Home home = new Home { VM = new HomeViewModel() };
            ViewBase.ChangeMainView(home, true);
        }
        #endregion
    }
}
