// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Common): kinds of backup schedule (the lower-case names are the ones the old simulation screens use).
namespace STUICore.Backup.Common
{
    public enum ScheduleType
    {
        None = 0,
        OneTime = 1,
        Daily = 2,
        Weekly = 3,
        Monthly = 4,
        AtEvery2Weeks = 5,
        none = None,
        weekly = Weekly,
        monthly = Monthly,
    }
}
