// Working replacement for the product's eu_me_UserControlWPF library, which is not available (eu_me_UserControlWPF.Core): what the selection tree knows of the machine: the user's libraries (Documents, Pictures, Music, Videos), each
// with its folders.
namespace eu_me_UserControlWPF.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using STUIMvvmCommon.View;

    public class NodeInformationHelper
    {
        private static NodeInformationHelper instance;

        private NodeInformationHelper()
        {
            this.LibraryMSList = new Dictionary<ItemViewModel, List<ItemViewModel>>();
            this.AddLibrary("Documents", Environment.SpecialFolder.MyDocuments);
            this.AddLibrary("Pictures", Environment.SpecialFolder.MyPictures);
            this.AddLibrary("Music", Environment.SpecialFolder.MyMusic);
            this.AddLibrary("Videos", Environment.SpecialFolder.MyVideos);
        }

        public static NodeInformationHelper GetInstance
        {
            get { return instance ?? (instance = new NodeInformationHelper()); }
        }

        public Dictionary<ItemViewModel, List<ItemViewModel>> LibraryMSList { get; private set; }

        private void AddLibrary(string name, Environment.SpecialFolder folder)
        {
            var path = Environment.GetFolderPath(folder);
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            var library = new ItemViewModel { Name = name, FileInfo = new DirectoryInfo(path) };
            this.LibraryMSList.Add(library, new List<ItemViewModel> { new ItemViewModel(new DirectoryInfo(path), null) });
        }
    }
}
