// Stand-in for the MSHTML interop assembly: an element of the page.
namespace MSHTML
{
    using System;

    public interface IHTMLElement
    {
        event EventHandler onclick;

        string innerHTML { get; }
    }
}
