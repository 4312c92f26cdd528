namespace WeldeVia.SpUpdateService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="BasicWebUpdateAvailabilityResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class BasicWebUpdateAvailabilityResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public STUICore.UpdateService.WebUpdateInfo webUpdateInfo;
        
        public BasicWebUpdateAvailabilityResponse() {
        }
        
        public BasicWebUpdateAvailabilityResponse(STUICore.UpdateService.WebUpdateInfo webUpdateInfo) {
            this.webUpdateInfo = webUpdateInfo;
        }
    }
}
