namespace STUICore.UpdateService
{
    public class SystemReportInfo
    {
    }
}
