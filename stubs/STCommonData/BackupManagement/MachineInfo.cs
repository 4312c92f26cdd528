namespace STCommonData.BackupManagement
{
    public class MachineInfo
    {
        public string Name { get; set; }
    }
}
