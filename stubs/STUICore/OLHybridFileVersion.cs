namespace STUICore
{
    public class OLHybridFileVersion
    {
    }
}
