// Working replacement for the product's STUICore library, which is not available (STUICore.Upgrade): written from what the program calls.
using System;
using System.Xml.Linq;
using STUICore.Core;

namespace STUICore.Upgrade
{
    /// <summary>
    /// Records the upgrade of this computer to Premium (its date) in the file UpgradeInfo.xml of the data folder.
    /// It grants nothing: the licence check stays with UpgradeHandler.
    /// </summary>
    public class UpgradeManagement
    {
        public const string FileName = "UpgradeInfo.xml";

        public static void CreateUpgradeInfo()
        {
            new XElement("UpgradeInfo", new XElement("Date", DateTime.Now)).Save(DataFolder.Combine(FileName));
        }
    }
}
