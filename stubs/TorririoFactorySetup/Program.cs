// Stand-in for the product's setup program TorririoFactorySetup.exe, which the What's New popup
// (WhatsNewPopupViewModel.UpdateNow) starts from the program's folder with "/webupdate" to install the offered update:
// it installs nothing; it only records the request (its arguments and the version WebUpdate.xml offers) in
// WebUpdateRequest.txt in the data folder, and ends.
namespace TorririoFactorySetup
{
    using System;
    using System.IO;
    using STUICore.Core;

    public static class Program
    {
        public static void Main(string[] args)
        {
            File.AppendAllText(DataFolder.Combine("WebUpdateRequest.txt"), string.Join(" ", args) + " " + UpdateManager.GetInstance().GetWebUpdateInfo().VersionNumber + Environment.NewLine);
        }
    }
}
