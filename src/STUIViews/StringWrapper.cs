namespace STUIViews
{
    /// <summary>
    /// A text shown as an item of a list.
    /// </summary>
    public class StringWrapper
    {
        /// <summary>
        /// Null until set; bindings show the text through this property.
        /// </summary>
        public string Value { get; set; }
    }
}
