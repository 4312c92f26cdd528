// Stand-in for the application / driver / utility reinstallation from the recovery partition: the items are
// the entries of the recovery partition stand-in's "ADR\Applications", "ADR\Drivers\<type>" and "ADR\Utilities"
// folders (see STUICore.RecoveryMedia.RecoveryPartition); installing one records it in DataFolder\AdrInstalled.txt.
namespace STUIComponents.AppDrvRestore
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using STUICore.Core;
    using STUICore.RecoveryMedia;
    using STUICore.RecoveryMedia.Adr;

    public class AppDrvHandler
    {
        private static readonly DriverType[] DriverTypes = { DriverType.Network, DriverType.Input, DriverType.Printer, DriverType.Display, DriverType.Sound, DriverType.Others };

        private List<string> applications = new List<string>();

        private List<string> utilities = new List<string>();

        private List<string> drivers = new List<string>();

        public AppDrvHandler()
        {
            this.Initialize();
        }

        public delegate void GetRecoveryInfosDoneFunction(List<RecoveryItem> items);

        public event GetRecoveryInfosDoneFunction GetApplicationsInfosDoneFunc;

        public event GetRecoveryInfosDoneFunction GetDriversInfosDoneFunc;

        public event GetRecoveryInfosDoneFunction GetUtilitiesInfosDoneFunc;

        public Action<InstallationStatus> InstallationDoneFunc { get; set; }

        public void Initialize()
        {
            this.applications = Entries("Applications");
            this.utilities = Entries("Utilities");
            this.drivers = DriverTypes.SelectMany(x => Entries("Drivers", x.ToString())).ToList();
        }

        public int GetApplicationsCount()
        {
            return this.applications.Count;
        }

        public int GetDriversCount()
        {
            return this.drivers.Count;
        }

        public int GetUtilitiesCount()
        {
            return this.utilities.Count;
        }

        public Dictionary<DriverType, int> GetDriversNumber()
        {
            return DriverTypes.ToDictionary(x => x, x => Entries("Drivers", x.ToString()).Count);
        }

        public void GetApplications()
        {
            this.GetApplicationsInfosDoneFunc?.Invoke(Items(this.applications, this.applications));
        }

        public void GetDrivers(DriverType type)
        {
            this.GetDriversInfosDoneFunc?.Invoke(Items(this.drivers, Entries("Drivers", type.ToString())));
        }

        public void GetUtilities()
        {
            this.GetUtilitiesInfosDoneFunc?.Invoke(Items(this.utilities, this.utilities));
        }

        public STUIViews.Restore.ErrorCode InstallApplication(object index)
        {
            return this.Install("Application", this.applications, index);
        }

        public STUIViews.Restore.ErrorCode InstallDriver(object index)
        {
            return this.Install("Driver", this.drivers, index);
        }

        public STUIViews.Restore.ErrorCode InstallUtility(object index)
        {
            return this.Install("Utility", this.utilities, index);
        }

        private static List<string> Entries(params string[] folder)
        {
            var path = Path.Combine(new[] { RecoveryPartition.AdrFolder }.Concat(folder).ToArray());
            return Directory.Exists(path) ? Directory.GetFileSystemEntries(path).OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToList() : new List<string>();
        }

        // The items of a list, numbered by their place in all the items of their kind.
        private static List<RecoveryItem> Items(List<string> all, List<string> listed)
        {
            return listed.Select(x => new RecoveryItem { Index = all.IndexOf(x) }).ToList();
        }

        private STUIViews.Restore.ErrorCode Install(string kind, List<string> items, object index)
        {
            int position = index == null ? -1 : Convert.ToInt32(index);
            if (position < 0 || position >= items.Count)
            {
                this.InstallationDoneFunc?.Invoke(InstallationStatus.Error);
                return STUIViews.Restore.ErrorCode.Error;
            }

            File.AppendAllText(DataFolder.Combine("AdrInstalled.txt"), kind + "|" + Path.GetFileName(items[position]) + "|" + DateTime.Now.ToString("o") + Environment.NewLine);
            this.InstallationDoneFunc?.Invoke(InstallationStatus.Installed);
            return STUIViews.Restore.ErrorCode.Success;
        }
    }
}
