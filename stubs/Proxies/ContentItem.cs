// Stand-in for the index database (Proxies): an item of the index database's content (named by IndexContentViewModel only).
namespace Proxies
{
    public class ContentItem
    {
    }
}
