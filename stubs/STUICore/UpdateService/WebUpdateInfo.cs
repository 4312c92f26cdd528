// Working replacement for the product's STUICore library, which is not available (STUICore.UpdateService): written from what the program calls.
namespace STUICore.UpdateService
{
    /// <summary>
    /// What the update server offers: the latest version, the page describing it, and whether it is newer than
    /// the program (filled by STUICore.Core.UpdateManager).
    /// </summary>
    public class WebUpdateInfo
    {
        public bool IsUpdateAvailable { get; set; }

        public string VersionDescriptionUrl { get; set; }

        public string VersionNumber { get; set; }
    }
}
