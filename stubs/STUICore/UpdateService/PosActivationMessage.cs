namespace STUICore.UpdateService
{
    public class PosActivationMessage
    {
    }
}
