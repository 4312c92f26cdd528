// Working replacement for the product's STUIViews library, which is not available (STUIViews): the system-backup quota, kept in Quotas.xml in the data folder.
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using STUICore.Core;

namespace STUIViews
{
    public static class StQuotaManagement
    {
        private const double DefaultQuota = 30;

        // The saved quota, 30 % when none was ever set.
        public static StQuotaInfo LoadStQuotaInfos()
        {
            var file = DataFolder.Combine("Quotas.xml");
            if (!File.Exists(file))
            {
                return new StQuotaInfo { AvailableSize = DefaultQuota };
            }

            return new StQuotaInfo { AvailableSize = double.Parse(XElement.Load(file).Value, CultureInfo.InvariantCulture) };
        }

        public static void SaveStQuotaInfos(StQuotaInfo quotaInfo)
        {
            new XElement("Quota", quotaInfo.AvailableSize.ToString(CultureInfo.InvariantCulture)).Save(DataFolder.Combine("Quotas.xml"));
        }
    }
}
