namespace WeldeVia.SpUpdateService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CompleteWebUpdateAvailability", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CompleteWebUpdateAvailabilityRequest {
    }
}
