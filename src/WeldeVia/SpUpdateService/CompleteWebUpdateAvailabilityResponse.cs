namespace WeldeVia.SpUpdateService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CompleteWebUpdateAvailabilityResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CompleteWebUpdateAvailabilityResponse {
    }
}
