// Working replacement for the product's STUIViews library, which is not available (STUIViews): the medium (disk) that holds a backup volume.
namespace STUIViews
{
    public class LBMedia
    {
        public string Description { get; set; }

        public string Name { get; set; }
    }
}
