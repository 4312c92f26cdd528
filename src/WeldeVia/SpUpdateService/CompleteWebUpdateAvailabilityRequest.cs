namespace WeldeVia.SpUpdateService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CompleteWebUpdateAvailability", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class CompleteWebUpdateAvailabilityRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string serviceTag;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string softwareRevision;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string systemModel;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string language;
        
        public CompleteWebUpdateAvailabilityRequest() {
        }
        
        public CompleteWebUpdateAvailabilityRequest(string serviceTag, string softwareRevision, string systemModel, string language) {
            this.serviceTag = serviceTag;
            this.softwareRevision = softwareRevision;
            this.systemModel = systemModel;
            this.language = language;
        }
    }
}
