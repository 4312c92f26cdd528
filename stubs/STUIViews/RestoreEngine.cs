// Working replacement for the product's STUIViews library, which is not available (STUIViews): what the restore engines (PhSelectRecoveryHandler, CDPRecoveryHandler, OnlineRecoveryHandler) share: copying
// saved copies back to their original place or under a chosen folder, raising the events the view models answer.
namespace STUIViews
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using STUIComponents.SelectiveRecovery;
    using STUIMvvmCommon.ViewModel;
    using WCFComm;

    public abstract class RestoreEngine
    {
        public const string OriginalLocation = "ORIGINAL_LOCATION";

        private const int MaxPath = 260;

        private string alternateTarget;

        public Action<CancelEventArgs> Cancelled { get; set; }

        public Action<PositionChangedEventArgs> PositionChanged { get; set; }

        public Action<ExtractionRangeChangedEventArgs> RangeChanged { get; set; }

        public Action<RestoreEndEventArgs> RestoreEndEvent { get; set; }

        public Action<RestoreErrorEventArgs> RestoreErrorEvent { get; set; }

        public Action<RestoreOverWriteFileInformationeventArgs> RestoreOverwrite { get; set; }

        protected virtual string ErrorPrefix
        {
            get { return string.Empty; }
        }

        public void SetAlternateTarget(string folder)
        {
            this.alternateTarget = folder;
        }

        protected virtual void OnFileRestoring(RestoreItem item, long size)
        {
        }

        // Restores the items; false when the view model aborted.
        protected bool Restore(List<RestoreItem> items, string targetPath, RestorationTypeEnum type)
        {
            if (type == RestorationTypeEnum.ByDate || type == RestorationTypeEnum.Default)
            {
                items = items.GroupBy(x => x.OriginalPath, StringComparer.OrdinalIgnoreCase).Select(g => g.OrderByDescending(x => x.Date).First()).ToList();
            }

            items = items.OrderBy(x => x.OriginalPath, StringComparer.OrdinalIgnoreCase).ThenBy(x => x.Date).ToList();
            this.RangeChanged?.Invoke(new ExtractionRangeChangedEventArgs { Range = items.Count });

            int done = 0;
            foreach (var item in items)
            {
                var target = string.IsNullOrEmpty(targetPath) || targetPath == OriginalLocation
                    ? item.OriginalPath
                    : Path.Combine(targetPath, STUICore.Core.StoreLayout.RelativePath(item.OriginalPath));
                if (!this.RestoreFile(item, target, type))
                {
                    this.Cancelled?.Invoke(new CancelEventArgs());
                    return false;
                }

                var position = new PositionChangedEventArgs { newPosition = ++done * 100f / items.Count, ResponseCode = (byte)ResponseCode.Continue };
                this.PositionChanged?.Invoke(position);
                if (position.ResponseCode == (byte)ResponseCode.Abort)
                {
                    this.Cancelled?.Invoke(new CancelEventArgs());
                    return false;
                }
            }

            this.RestoreEndEvent?.Invoke(new RestoreEndEventArgs());
            return true;
        }

        private bool RestoreFile(RestoreItem item, string target, RestorationTypeEnum type)
        {
            if (string.IsNullOrEmpty(item.SavedCopy) || !File.Exists(item.SavedCopy))
            {
                return this.Error(item, target, "666", "Saved copy not found") != ResponseCode.Abort;
            }

            if (target.Length >= MaxPath)
            {
                var answer = this.Error(item, target, "206", "Path too long");
                if (answer != ResponseCode.RetryWithAlternateTarget || string.IsNullOrEmpty(this.alternateTarget))
                {
                    return answer != ResponseCode.Abort;
                }

                target = Path.Combine(this.alternateTarget, Path.GetFileName(target));
            }

            if (File.Exists(target))
            {
                if (type == RestorationTypeEnum.AllWithConflict)
                {
                    target = Path.Combine(Path.GetDirectoryName(target), Path.GetFileNameWithoutExtension(target) + " (" + item.Date.ToString("yyyy-MM-dd HHmmss") + ")" + Path.GetExtension(target));
                }
                else
                {
                    var overwrite = new RestoreOverWriteFileInformationeventArgs { FileName = target, ResponseCode = (byte)ResponseCode.Continue };
                    this.RestoreOverwrite?.Invoke(overwrite);
                    if (overwrite.ResponseCode == (byte)ResponseCode.Abort)
                    {
                        return false;
                    }
                }
            }

            try
            {
                this.OnFileRestoring(item, new FileInfo(item.SavedCopy).Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(item.SavedCopy, target, true);
                return true;
            }
            catch (Exception ex)
            {
                return this.Error(item, target, "5", ex.Message) != ResponseCode.Abort;
            }
        }

        private ResponseCode Error(RestoreItem item, string target, string code, string message)
        {
            var error = new RestoreErrorEventArgs
            {
                ArchiveTargetFileName = item.SavedCopy,
                ErrorCode = this.ErrorPrefix + code,
                ErrorMessage = message,
                RestoreTargetFileName = target,
                ResponseCode = (byte)ResponseCode.Continue
            };
            this.RestoreErrorEvent?.Invoke(error);
            return (ResponseCode)error.ResponseCode;
        }

        public class RestoreItem
        {
            public string OriginalPath { get; set; }

            public string SavedCopy { get; set; }

            public DateTime Date { get; set; }
        }
    }
}
