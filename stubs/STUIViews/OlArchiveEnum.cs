// Working replacement for the product's STUIViews library, which is not available (STUIViews): the online backup engine's archive flag of a machine bound to a cloud account (OLMachine.Archive).
namespace STUIViews
{
    public enum OlArchiveEnum
    {
        OLArchiveFlag_no = 0,
        OLArchiveFlag_yes = 1,
    }
}
