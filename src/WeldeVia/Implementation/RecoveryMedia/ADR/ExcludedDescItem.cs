/*
 * Holds a description and a last-archiving date, both stored as strings.
 */
namespace WeldeVia.Implementation.RecoveryMedia.ADR
{
    public class ExcludedDescItem
    {
        public string Description { get; set; }

        public string LastArchivingDate { get; set; }
    }
}
