// Working replacement for the product's WCFComm library, which is not available (WCFComm): the engine that restores from the local continuous-protection (CDP) store: "<CDP destination>\<path without the colon>".
namespace WCFComm
{
    using System.IO;
    using STCommonData.Context;
    using STUIViews;

    public class CDPRecoveryHandler : RestoreEngine
    {
        public void RestoreFiles(FileRestorationProfile profile)
        {
            string store;
            WorkContext.Instance.ContextSettings.TryGetValue("CDPTargetPath", out store);
            this.Restore(profile.Items(original => Path.Combine(store ?? string.Empty, STUICore.Core.StoreLayout.RelativePath(original))), profile.TargetPath, profile.RestorationType);
        }
    }
}
