// Stand-in for the MSHTML interop assembly: a collection of elements of the page.
namespace MSHTML
{
    public interface IHTMLElementCollection
    {
        object item(object name, object index);

        object tags(object tagName);
    }
}
