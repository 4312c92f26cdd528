using System.Configuration;

namespace WeldeVia.DbrPartNumber
{
    /// <summary>
    /// Entries are keyed by their value attribute and listed as plain PartNumber elements, with no
    /// add, remove or clear tags.
    /// </summary>
    public sealed class DbrPartNumberCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new DbrPartNumberElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((DbrPartNumberElement)element).Value;
        }

        public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMap;

        protected override string ElementName => "PartNumber";
    }
}
