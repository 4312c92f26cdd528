namespace WeldeVia.SpUpdateService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="BasicWebUpdateAvailabilityResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class BasicWebUpdateAvailabilityResponse {
    }
}
