namespace WeldeVia.Helper
{
    /// <summary>
    /// Plain data for one function tile: an id plus the title and description shown on the tile.
    /// </summary>
    public class Functionality
    {
        /// <summary>
        ///     Description displayed for function tile
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        ///     Functionality id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        ///     Title displayed for function tile
        /// </summary>
        public string Title { get; set; }
    }
}
