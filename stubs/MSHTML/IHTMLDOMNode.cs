// Stand-in for the MSHTML interop assembly: a node of the page's document tree.
namespace MSHTML
{
    public interface IHTMLDOMNode
    {
        IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
    }
}
