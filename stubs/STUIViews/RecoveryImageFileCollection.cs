// Working replacement for the product's STUIViews library, which is not available (STUIViews): the files listed in an archive.
namespace STUIViews
{
    using System.Collections.Generic;

    public class RecoveryImageFileCollection : List<RecoveryImageFile>
    {
    }
}
