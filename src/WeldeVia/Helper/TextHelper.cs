using System.Windows;
using System.Windows.Data;

namespace WeldeVia.Helper
{
    public class TextHelper
    {
        public string GetIds()
        {
            var testing = Application.Current.TryFindResource("TranslateManager");
            var binding = new Binding("Path");
            binding.Path = new PropertyPath("[IDS_BACK_004]");
            binding.TargetNullValue = new PropertyPath("[IDS_BACK_004]");
            // TryFindResource returns null instead of throwing when no TranslateManager resource
            // is defined.
            binding.Source = Application.Current.TryFindResource("TranslateManager");
            
            return string.Empty;
        }
    }
}
