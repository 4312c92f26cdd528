// Stand-in for the MSHTML interop assembly (Internet Explorer's document object model, no package served):
// only the members the view models call to read the purchase page shown in the WebBrowser control.
namespace MSHTML
{
    public interface HTMLDocument
    {
        IHTMLElementCollection all { get; }

        IHTMLElement documentElement { get; }

        IHTMLElement createElement(string eTag);

        IHTMLElement getElementById(string v);
    }
}
