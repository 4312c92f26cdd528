namespace STUIViews
{
    using System.Xml.Serialization;

    /// <summary>
    /// An extension of a GpExt.xml category, without the dot
    /// </summary>
    public class ExtensionFBExtension
    {
        [XmlAttribute]
        public string extName { get; set; }
    }
}
