namespace STUICore.UpdateService
{
    public enum Brand
    {
        CybeRel,
        Cyberel,
        Torritix,
    }
}
