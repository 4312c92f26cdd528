namespace TranslateFrmk
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Xml.Linq;

    /// <summary>
    /// The texts of the program, looked up by key (IDS_...) in the string table of the current language.
    /// The tables ship as resources "TranslateFrmk.Strings.{language}.xml" (the build puts each in the satellite
    /// assembly of its language); English is the base table.
    /// </summary>
    public class GenericTranslateManager
    {
        private const string DefaultLanguage = "en";

        private static readonly object InstanceLock = new object();

        private static GenericTranslateManager instance;

        private Dictionary<string, string> texts;

        private GenericTranslateManager()
        {
            this.Load(Thread.CurrentThread.CurrentUICulture);
        }

        public static GenericTranslateManager Instance
        {
            get { return GetInstance(); }
        }

        /// <summary>
        /// The language of the table in use ("en" when the culture has no table of its own).
        /// </summary>
        public string BaseLanguage { get; private set; }

        public CultureInfo PUCurrentCulture { get; private set; }

        public static GenericTranslateManager GetInstance()
        {
            lock (InstanceLock)
            {
                return instance ?? (instance = new GenericTranslateManager());
            }
        }

        public void SetCurrentCulture(int lcid)
        {
            var culture = new CultureInfo(lcid);
            Thread.CurrentThread.CurrentUICulture = culture;
            this.Load(culture);
        }

        /// <summary>
        /// The text of the key, or the key itself when the table has none.
        /// </summary>
        public string getValueByKey(string key)
        {
            string text;
            return key != null && this.texts.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// Puts the text of the key in value; leaves value as it is when the table has none.
        /// </summary>
        public void TryGetValue(string key, ref string value)
        {
            string text;
            if (key != null && this.texts.TryGetValue(key, out text))
            {
                value = text;
            }
        }

        private static Stream OpenTable(CultureInfo culture)
        {
            var assembly = typeof(GenericTranslateManager).Assembly;
            string name = "TranslateFrmk.Strings." + culture.Name + ".xml";
            var table = assembly.GetManifestResourceStream(name);
            if (table == null)
            {
                try
                {
                    table = assembly.GetSatelliteAssembly(culture).GetManifestResourceStream(name);
                }
                catch (FileNotFoundException)
                {
                }
            }

            return table;
        }

        private void Load(CultureInfo culture)
        {
            // The table of the culture, else of its language, else the English one.
            var tableCulture = culture;
            Stream table = null;
            while (table == null && !tableCulture.Equals(CultureInfo.InvariantCulture))
            {
                table = OpenTable(tableCulture);
                tableCulture = table == null ? tableCulture.Parent : tableCulture;
            }

            if (table == null)
            {
                tableCulture = CultureInfo.GetCultureInfo(DefaultLanguage);
                table = OpenTable(tableCulture);
            }

            var loaded = new Dictionary<string, string>();
            using (table)
            {
                foreach (var element in XDocument.Load(table).Root.Elements("String"))
                {
                    loaded[(string)element.Attribute("Key")] = element.Value;
                }
            }

            this.texts = loaded;
            this.PUCurrentCulture = culture;
            this.BaseLanguage = tableCulture.Name;
        }
    }
}
