// The files listed in an archive.
namespace STUIViews
{
    using System.Collections.Generic;

    public class RecoveryImageFileCollection : List<RecoveryImageFile>
    {
    }
}
