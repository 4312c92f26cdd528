namespace STUIViews
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// A file category of GpExt.xml (Picture, Music, Video, Document, Email, Financial) and its extensions
    /// </summary>
    public class CategoryFBExtension
    {
        public CategoryFBExtension()
        {
            this.FBExtensions = new List<ExtensionFBExtension>();
        }

        [XmlElement("Extension")]
        public List<ExtensionFBExtension> FBExtensions { get; set; }

        [XmlAttribute]
        public string name { get; set; }
    }
}
