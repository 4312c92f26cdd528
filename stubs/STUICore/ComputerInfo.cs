namespace STUICore
{
    public class ComputerInfo
    {
        public string Path { get; set; }
    }
}
