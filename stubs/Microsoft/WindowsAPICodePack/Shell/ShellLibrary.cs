// Working replacement for the product's Microsoft library, which is not available (Microsoft.WindowsAPICodePack.Shell): written from what the program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.WindowsAPICodePack.Shell
{
    // A Windows library ("<name>.library-ms" in the libraries folder): its name and the folders it gathers.
    public class ShellLibrary : IDisposable, IEnumerable<ShellFileSystemFolder>
    {
        private static readonly Dictionary<Guid, Environment.SpecialFolder> KnownFolders = new Dictionary<Guid, Environment.SpecialFolder>
        {
            { new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7"), Environment.SpecialFolder.MyDocuments },
            { new Guid("33E28130-4E1E-4676-835A-98395C3BC3BB"), Environment.SpecialFolder.MyPictures },
            { new Guid("4BD8D571-6D19-48D3-BE97-422220080E43"), Environment.SpecialFolder.MyMusic },
            { new Guid("18989B1D-99B5-455B-841C-AB7C74E4DDFC"), Environment.SpecialFolder.MyVideos },
            { new Guid("ED4824AF-DCE4-45A8-81E2-FC7965083634"), Environment.SpecialFolder.CommonDocuments },
            { new Guid("B6EBFB86-6907-413C-9AF7-4FC2ABF07CC5"), Environment.SpecialFolder.CommonPictures },
            { new Guid("3214FAB5-9757-4298-BB61-92A9DEAA44FF"), Environment.SpecialFolder.CommonMusic },
            { new Guid("2400183A-6185-49FB-A2D8-4A392A602BA3"), Environment.SpecialFolder.CommonVideos }
        };

        private string name;

        private List<ShellFileSystemFolder> folders;

        /// <summary>
        /// isReadOnly is ignored here, since this stub only reads the .library-ms XML, whereas the
        /// Code Pack opens the library through the shell with read-only or read-write access.
        /// </summary>
        public static ShellLibrary Load(string libraryName, string folderPath, bool isReadOnly)
        {
            var document = XDocument.Load(Path.Combine(folderPath, libraryName + ".library-ms"));
            var displayName = document.Descendants().Where(e => e.Name.LocalName == "name").Select(e => e.Value).FirstOrDefault();
            return new ShellLibrary
            {
                name = string.IsNullOrEmpty(displayName) || displayName.StartsWith("@", StringComparison.Ordinal) ? libraryName : displayName,
                folders = document.Descendants().Where(e => e.Name.LocalName == "url").Select(e => ToPath(e.Value.Trim()))
                    .Where(p => !string.IsNullOrEmpty(p)).Select(p => new ShellFileSystemFolder { Path = p }).ToList()
            };
        }

        /// <summary>
        /// The type argument is ignored and the one stored name is returned, unlike the Code Pack,
        /// which asks the shell for that kind of name.
        /// </summary>
        public string GetDisplayName(DisplayNameType type)
        {
            return this.name;
        }

        public IEnumerator<ShellFileSystemFolder> GetEnumerator()
        {
            return this.folders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Empty in this stub; the Code Pack's Dispose releases its native shell objects.
        /// </summary>
        public void Dispose()
        {
        }

        // "knownfolder:{guid}" or a plain path.
        private static string ToPath(string url)
        {
            const string Known = "knownfolder:";
            Guid id;
            if (!url.StartsWith(Known, StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }

            return Guid.TryParse(url.Substring(Known.Length), out id) && KnownFolders.ContainsKey(id) ? Environment.GetFolderPath(KnownFolders[id]) : null;
        }
    }
}
