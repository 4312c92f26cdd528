// Stand-in for the MSHTML interop assembly: a script element added to the page.
namespace MSHTML
{
    public interface IHTMLScriptElement
    {
        string text { get; set; }

        string type { get; set; }
    }
}
