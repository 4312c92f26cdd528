// Working replacement for the product's STUIViews library, which is not available (STUIViews): the search text: a file name, or a pattern with the "*" and "?" wildcards; a text holding "\" is matched
// against the whole original path. Empty finds every saved file.
namespace STUIViews
{
    using System.Text.RegularExpressions;

    public class SearchQuery
    {
        public string FileNameConstraint { get; set; }

        internal bool Matches(string originalPath)
        {
            var text = (this.FileNameConstraint ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return true;
            }

            var pattern = Regex.Escape(text).Replace("\\*", ".*").Replace("\\?", ".");
            if (text.Contains("\\"))
            {
                return Regex.IsMatch(originalPath, "^" + pattern + "$", RegexOptions.IgnoreCase);
            }

            var name = System.IO.Path.GetFileName(originalPath);
            return text.Contains("*") || text.Contains("?") ? Regex.IsMatch(name, "^" + pattern + "$", RegexOptions.IgnoreCase) : name.IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
