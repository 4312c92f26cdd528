// Working replacement for the product's eu_me_Class_Lib library, which is not available (eu_me_Class_Lib.IViewModel): the file-and-folder selection tree as the content view models use it (see STUIMvvmCommon.View.ItemViewModel).
namespace eu_me_Class_Lib.IViewModel
{
    using System.Collections.Generic;
    using System.IO;

    public interface IItemViewModel
    {
        void DoDefaultPreSelectionItem(object parameter);

        void GetSelectedItems(ref List<FileSystemInfo> selectedItems, ref List<FileSystemInfo> partlySelectedItems);
    }
}
