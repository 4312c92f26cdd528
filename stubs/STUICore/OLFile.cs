namespace STUICore
{
    public class OLFile
    {
    }
}
