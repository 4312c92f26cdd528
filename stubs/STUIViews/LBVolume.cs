// Working replacement for the product's STUIViews library, which is not available (STUIViews): the volume that holds a backup.
namespace STUIViews
{
    public class LBVolume
    {
        public LBMedia Media { get; set; }

        public string MountPoint { get; set; }

        public string VolumeID { get; set; }

        public string VolumeSN { get; set; }
    }
}
