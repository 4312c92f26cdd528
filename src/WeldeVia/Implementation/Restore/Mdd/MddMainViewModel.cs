using System.Configuration;
using System.Windows.Input;
using STUICore.Core;
using STUIMvvmCommon.ViewModel;

namespace WeldeVia.Implementation.Restore.Mdd
{
    /// <summary>
    /// Exposes a single command that opens the download address configured in appSettings.
    /// </summary>
    public class MddMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MddMainViewModel"/> class.
        /// </summary>
        public MddMainViewModel()
        {
            this.OpenMddCommand = new DelegateCommand<object>(OpenMdd, OnCanOpenMdd);
        }

        #region ICommands
        /// <summary>
        /// Gets the OpenMddCommand command.
        /// </summary>
        /// <value>
        /// The OpenMddCommand command.
        /// </value>
        public ICommand OpenMddCommand { get; private set; }
        #endregion

        #region Private methods
        /// <summary>
        /// Opens the download page.
        /// </summary>
        /// <param name="o">The o.</param>
        private static void OpenMdd(object o)
        {
            // If the key is absent, AppSettings yields null and the Uri constructor throws
            // ArgumentNullException. A malformed value throws UriFormatException.
            STUICore.Core.Helper.OpenUrl(new global::System.Uri(ConfigurationManager.AppSettings["SytaNixDownloadUrl"]));
        }
        #endregion

        #region Enable commands
        /// <summary>
        /// Always enabled.
        /// </summary>
        private static bool OnCanOpenMdd(object o)
        {
            return true;
        }
        #endregion
    }
}
