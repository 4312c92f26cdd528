/*
 * Adds no members; the About window is a plain ViewWindow subtype.
 */
namespace STUIViews.About
{
    public class About : ViewWindow
    {
    }
}
