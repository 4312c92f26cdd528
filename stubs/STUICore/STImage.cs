// Working replacement for the product's STUICore library, which is not available (STUICore): written from what the program calls.
using System.Collections.Generic;
using STUICore.Backup.SystemBackup;

namespace STUICore
{
    public class STImage
    {
        public List<Description> Chain { get; set; }
    }
}
