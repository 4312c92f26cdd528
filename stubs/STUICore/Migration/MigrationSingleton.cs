// Working replacement for the product's STUICore library, which is not available (STUICore.Migration): written from what the program calls.
namespace STUICore.Migration
{
    /// <summary>
    /// Whether the program runs the Windows-upgrade migration wizard (set by the wizard for this session).
    /// </summary>
    public class MigrationSingleton
    {
        private static readonly MigrationSingleton instance = new MigrationSingleton();

        public static MigrationSingleton Instance
        {
            get { return instance; }
        }

        public bool IsMigrationMode { get; set; }
    }
}
