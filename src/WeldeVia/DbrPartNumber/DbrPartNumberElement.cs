using System.Configuration;

namespace WeldeVia.DbrPartNumber
{
    public sealed class DbrPartNumberElement : ConfigurationElement
    {
        /// <summary>
        /// Required, so a PartNumber element without a value attribute fails when the configuration
        /// is loaded.
        /// </summary>
        [ConfigurationProperty("value", IsRequired = true, DefaultValue = "")]
        public string Value
        {
            get { return (string) this["value"]; }
            set { this["value"] = value; }
        }

        public override string ToString()
        {
            return $"DbrPartNumberElement: Value={this.Value}";
        }
    }
}
