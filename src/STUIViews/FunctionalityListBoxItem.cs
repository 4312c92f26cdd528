namespace STUIViews
{
    /// <summary>
    /// One entry of a list of functionalities: its title and what it does.
    /// </summary>
    public class FunctionalityListBoxItem
    {
        /// <summary>
        /// Both properties are null until set, and nothing here checks for that.
        /// </summary>
        public string Title { get; set; }

        public string Description { get; set; }
    }
}
