namespace STUICore
{
    public class OLFileVersion
    {
    }
}
