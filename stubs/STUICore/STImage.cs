using System.Collections.Generic;
using STUICore.Backup.SystemBackup;

namespace STUICore
{
    public class STImage
    {
        public List<Description> Chain { get; set; }
    }
}
