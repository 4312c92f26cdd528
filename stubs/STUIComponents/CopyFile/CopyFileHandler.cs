// Working replacement for the product's STUIComponents library, which is not available (STUIComponents.CopyFile): copies named files from one folder to another with progress, cancel and cleanup (used to move the
// local CDP databases). StartCopy is synchronous and calls its callbacks on the calling thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using STUICore.Core;

namespace STUIComponents.CopyFile
{
    public class CopyFileHandler
    {
        private const int BufferSize = 1024 * 1024;

        private volatile bool cancelled;

        public CopyFileHandler()
        {
        }

        public Action<CopyErrorCode> NotifyCopyEnd { get; set; }

        public Action<int, string> NotifyFileProgress { get; set; }

        public Action<int> NotifyOverallProgress { get; set; }

        // Bytes of the named files present in the folder.
        public long GetTotalSize(List<string> fileNames, string folder)
        {
            return fileNames.Select(n => new FileInfo(Path.Combine(folder, n))).Where(f => f.Exists).Sum(f => f.Length);
        }

        // Deletes the named files from the folder.
        public void Cleanup(List<string> fileNames, string folder)
        {
            foreach (var name in fileNames)
            {
                File.Delete(Path.Combine(folder, name));
            }
        }

        public void CancelCopy()
        {
            this.cancelled = true;
        }

        // Copies the named files present in the source folder to the target folder.
        public void StartCopy(List<string> fileNames, string targetFolder, string sourceFolder)
        {
            this.cancelled = false;
            if (!Directory.Exists(sourceFolder))
            {
                this.NotifyCopyEnd(CopyErrorCode.SourceNotExist);
                return;
            }

            var files = fileNames.Where(n => File.Exists(Path.Combine(sourceFolder, n))).ToList();
            var total = Math.Max(1, this.GetTotalSize(files, sourceFolder));
            if (total > new DriveInfo(targetFolder).AvailableFreeSpace)
            {
                this.NotifyCopyEnd(CopyErrorCode.TargetOutOfSpace);
                return;
            }

            Directory.CreateDirectory(targetFolder);
            long copied = 0;
            var buffer = new byte[BufferSize];
            foreach (var name in files)
            {
                using (var source = File.OpenRead(Path.Combine(sourceFolder, name)))
                using (var target = File.Create(Path.Combine(targetFolder, name)))
                {
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (this.cancelled)
                        {
                            break;
                        }

                        target.Write(buffer, 0, read);
                        copied += read;
                        if (this.NotifyFileProgress != null)
                        {
                            this.NotifyFileProgress((int)(source.Position * 100 / Math.Max(1, source.Length)), name);
                        }

                        if (this.NotifyOverallProgress != null)
                        {
                            this.NotifyOverallProgress((int)(copied * 100 / total));
                        }
                    }
                }

                if (this.cancelled)
                {
                    this.Cleanup(files, targetFolder);
                    this.NotifyCopyEnd(CopyErrorCode.CopyCancelled);
                    return;
                }
            }

            this.NotifyCopyEnd(CopyErrorCode.CopyCompleted);
        }
    }
}
