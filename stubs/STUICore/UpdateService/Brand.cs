// Working replacement for the product's STUICore library, which is not available (STUICore.UpdateService): written from what the program calls.
namespace STUICore.UpdateService
{
    public enum Brand
    {
        CybeRel,
        Cyberel,
        Torritix,
    }
}
