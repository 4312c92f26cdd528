// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Cdp): what local CDP leaves out: kinds of file and extensions (without the dot), kept as CdpExclude.xml in the
// CDP folder of the data folder. A new object holds the saved choice.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace STUICore.Backup.Cdp
{
    public class CdpExcludeInfo
    {
        public CdpExcludeInfo()
        {
            this.ListExcludedExtensions = new List<string>();
            var file = FilePath();
            if (!File.Exists(file))
            {
                return;
            }

            var root = XElement.Load(file);
            this.ExcludePictures = (bool)root.Element("Pictures");
            this.ExcludeMusic = (bool)root.Element("Music");
            this.ExcludeMovies = (bool)root.Element("Movies");
            this.ExcludeDocuments = (bool)root.Element("Documents");
            this.ExcludeEmails = (bool)root.Element("Emails");
            this.ExcludeFinancial = (bool)root.Element("Financial");
            this.ListExcludedExtensions = root.Elements("Extension").Select(e => e.Value).ToList();
        }

        public bool ExcludePictures { get; set; }

        public bool ExcludeMusic { get; set; }

        public bool ExcludeMovies { get; set; }

        public bool ExcludeDocuments { get; set; }

        public bool ExcludeEmails { get; set; }

        public bool ExcludeFinancial { get; set; }

        public List<string> ListExcludedExtensions { get; set; }

        public bool ExcludeByExtension
        {
            get { return this.ListExcludedExtensions.Count > 0; }
        }

        public static CdpExcludeInfo GetExcludeInfo()
        {
            return new CdpExcludeInfo();
        }

        public void SaveInfo()
        {
            new XElement(
                "CdpExclude",
                new XElement("Pictures", this.ExcludePictures),
                new XElement("Music", this.ExcludeMusic),
                new XElement("Movies", this.ExcludeMovies),
                new XElement("Documents", this.ExcludeDocuments),
                new XElement("Emails", this.ExcludeEmails),
                new XElement("Financial", this.ExcludeFinancial),
                this.ListExcludedExtensions.Select(e => new XElement("Extension", e))).Save(FilePath());
        }

        private static string FilePath()
        {
            return Path.Combine(CDPProfileManagement.GetProfilesFolderPath(), "CdpExclude.xml");
        }
    }
}
