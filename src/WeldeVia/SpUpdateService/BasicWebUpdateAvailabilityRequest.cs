namespace WeldeVia.SpUpdateService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="BasicWebUpdateAvailability", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class BasicWebUpdateAvailabilityRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string serviceTag;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string softwareRevision;
        
        public BasicWebUpdateAvailabilityRequest() {
        }
        
        public BasicWebUpdateAvailabilityRequest(string serviceTag, string softwareRevision) {
            this.serviceTag = serviceTag;
            this.softwareRevision = softwareRevision;
        }
    }
}
