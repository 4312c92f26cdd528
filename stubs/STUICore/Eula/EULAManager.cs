// Working replacement for the product's STUICore library, which is not available (STUICore.Eula): written from what the program calls.
using System.IO;
using System.Xml.Linq;
using STUICore.Core;

namespace STUICore.Eula
{
    /// <summary>
    /// The user's consent to send usage data, given with the licence agreement, kept in the file Eula.xml of
    /// the data folder.
    /// </summary>
    public class EULAManager
    {
        public const string FileName = "Eula.xml";

        private static readonly EULAManager instance = new EULAManager();

        public static EULAManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the licence agreement is being shown to the user.
        /// </summary>
        public bool EulaIsDisplayed { get; set; }

        public bool EulaUsageDataExist()
        {
            return File.Exists(DataFolder.Combine(FileName));
        }

        public bool GetEulaUsageData()
        {
            return this.EulaUsageDataExist() && (bool)XDocument.Load(DataFolder.Combine(FileName)).Root.Element("UsageData");
        }

        public void SetEulaUsageData(bool allowed)
        {
            new XElement("Eula", new XElement("UsageData", allowed)).Save(DataFolder.Combine(FileName));
        }
    }
}
