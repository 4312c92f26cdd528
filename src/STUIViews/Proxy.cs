namespace STUIViews
{
    using System.Security;
    using System.Windows.Controls;

    /// <summary>
    /// The proxy settings view: gives its view model the password typed in its password box
    /// </summary>
    public class Proxy : UserControl
    {
        /// <summary>
        /// An auto-property that stays null until something assigns it.
        /// </summary>
        public SecureString ProxyUserPassword { get; set; }
    }
}
