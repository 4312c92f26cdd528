// Stand-in for the factory setup tool (split of the factory image, configuration of the recovery environment). The factory
// image is read in the folder that plays the recovery partition (see STUICore.RecoveryMedia.RecoveryPartition): a "*.wim"
// too large for a FAT32 USB medium is split into "*.swm" parts, and "WinRE.cfg" lists the parts the recovery environment uses.
using System;
using System.IO;
using System.Linq;
using STUICore.Core;
using STUICore.RecoveryMedia;

namespace STUIComponents.FactorySetup
{
    public class FactorySetupHandler
    {
        // Largest file a FAT32 medium holds.
        private const long MaxWimSize = uint.MaxValue;

        public delegate void ProgessionReportCallBack(int progression);

        public int ErrorCode { get; private set; }

        public ProgessionReportCallBack ProgessionReport { get; set; }

        /// <summary>
        /// The factory setup's last step on a real machine: it marks the environment ready ("envFinalized"), which the
        /// program's startup router waits for, and names the program's folder ("InstallPath", where the help pages are).
        /// Here the machine's stand-in (SystemEnvironment) runs it when it comes up.
        /// </summary>
        public static void FinalizeEnvironment()
        {
            if (!Directory.Exists(RegistryHelper.ReadInRegistryDataSafe("InstallPath")))
            {
                RegistryHelper.WriteInRegistryDataSafe("InstallPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'));
            }

            if (string.IsNullOrEmpty(RegistryHelper.ReadInRegistryDataSafe("envFinalized")))
            {
                RegistryHelper.WriteInRegistryDataSafe("envFinalized", bool.TrueString);
            }
        }

        public static bool IsWimTooLarge()
        {
            var folder = RecoveryPartition.Folder;
            return Directory.Exists(folder) && Directory.GetFiles(folder, "*.wim").Any(f => new FileInfo(f).Length > MaxWimSize);
        }

        public void SplitBaseWim()
        {
            if (!Directory.Exists(RecoveryPartition.Folder))
            {
                this.ErrorCode = 2;
                return;
            }

            try
            {
                foreach (var wim in Directory.GetFiles(RecoveryPartition.Folder, "*.wim").Where(f => new FileInfo(f).Length > MaxWimSize))
                {
                    this.Split(wim);
                    File.Delete(wim);
                }
            }
            catch (IOException)
            {
                this.ErrorCode = 1;
            }
            catch (UnauthorizedAccessException)
            {
                this.ErrorCode = 5;
            }
        }

        public void WinReCfg()
        {
            if (this.ErrorCode != 0)
            {
                return;
            }

            var parts = Directory.GetFiles(RecoveryPartition.Folder, "*.swm").Select(Path.GetFileName).OrderBy(p => p.Length).ThenBy(p => p);
            File.WriteAllLines(Path.Combine(RecoveryPartition.Folder, "WinRE.cfg"), parts);
        }

        // base.wim -> base.swm, base2.swm, base3.swm ... each at most MaxWimSize bytes.
        private void Split(string wim)
        {
            var name = Path.Combine(Path.GetDirectoryName(wim), Path.GetFileNameWithoutExtension(wim));
            var buffer = new byte[1 << 20];
            using (var source = File.OpenRead(wim))
            {
                int part = 1;
                while (source.Position < source.Length)
                {
                    using (var target = File.Create(part == 1 ? name + ".swm" : name + part + ".swm"))
                    {
                        int read;
                        while (target.Length < MaxWimSize && (read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, MaxWimSize - target.Length))) > 0)
                        {
                            target.Write(buffer, 0, read);
                            if (this.ProgessionReport != null)
                            {
                                this.ProgessionReport((int)(source.Position * 100 / source.Length));
                            }
                        }
                    }

                    part++;
                }
            }
        }
    }
}
