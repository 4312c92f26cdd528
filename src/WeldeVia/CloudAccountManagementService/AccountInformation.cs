namespace WeldeVia.CloudAccountManagementService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AccountInformation", Namespace="http://schemas.datacontract.org/2004/07/Accman")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class AccountInformation : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsCancelEnableField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsReinstateEnableField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsRenewalEnableField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsCancelEnable {
            get {
                return this.IsCancelEnableField;
            }
            set {
                this.IsCancelEnableField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsReinstateEnable {
            get {
                return this.IsReinstateEnableField;
            }
            set {
                this.IsReinstateEnableField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRenewalEnable {
            get {
                return this.IsRenewalEnableField;
            }
            set {
                this.IsRenewalEnableField = value;
            }
        }
    }
}
