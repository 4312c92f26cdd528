namespace WeldeVia.CloudAccountManagementService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ActionType", Namespace="http://schemas.datacontract.org/2004/07/Accman")]
    public enum ActionType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Api = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Url = 1,
    }
}
