// Working replacement for the product's STCommonData library, which is not available (STCommonData.BackupManagement): written from what the program calls.
namespace STCommonData.BackupManagement
{
    public class MachineInfo
    {
        public string Name { get; set; }
    }
}
