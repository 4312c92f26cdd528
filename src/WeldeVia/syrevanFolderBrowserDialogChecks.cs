using System;
using System.IO;

namespace WeldeVia
{
    // The program's folder dialog called as the data restore's target screen calls it (missing part of the program):
    // the folder must exist (ValidatePath) and take a file (ValidateWriteable); filterOnlineVolumes hides network drives.
    public static class syrevanFolderBrowserDialogChecks
    {
        public static bool? ShowDialog(this syrevanFolderBrowserDialog dialog, bool ValidatePath, bool ValidateWriteable, bool filterOnlineVolumes)
        {
            // Binds to the dialog's own two-argument ShowDialog, not this extension, so there is
            // no recursion. A cancel or a null result gives false.
            if (dialog.ShowDialog(true, !filterOnlineVolumes) != true || (ValidatePath && !Directory.Exists(dialog.SelectedPath)))
            {
                return false;
            }

            try
            {
                if (ValidateWriteable)
                {
                    // The random-named probe file is deleted at Dispose, so a writable folder is
                    // left unchanged. Only IO and access errors count as unwritable.
                    File.Create(Path.Combine(dialog.SelectedPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose).Dispose();
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }

            return true;
        }
    }
}
