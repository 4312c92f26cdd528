// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Cloud): share of the processor the online backup service may use, in percent.
namespace STUICore.Backup.Cloud
{
    public enum CloudBackupCPUAllocation
    {
        Low = 25,
        Medium = 50,
        MEDIUM = Medium,
        High = 75,
        Higher = 100,
    }
}
