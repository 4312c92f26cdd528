using System.Configuration;

namespace WeldeVia.DbrPartNumber
{
    public sealed class DbrPartNumberConfigSection : ConfigurationSection
    {
        /// <summary>
        /// The empty name together with IsDefaultCollection lets PartNumber elements sit directly
        /// inside the section.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public DbrPartNumberCollection DbrPartNumberCollection => (DbrPartNumberCollection)base[""];
    }
}
