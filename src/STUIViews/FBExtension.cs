namespace STUIViews
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// The file categories of the file backup component (GpExt.xml): each category and its extensions
    /// </summary>
    [XmlRoot("FBExtension")]
    public class FBExtension
    {
        public FBExtension()
        {
            this.Categories = new List<CategoryFBExtension>();
        }

        [XmlElement("Category")]
        public List<CategoryFBExtension> Categories { get; set; }

        public static object LoadFromFile(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return new XmlSerializer(typeof(FBExtension)).Deserialize(stream);
            }
        }
    }
}
