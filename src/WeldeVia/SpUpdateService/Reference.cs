namespace WeldeVia.SpUpdateService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SpUpdateService.ISpUpdate")]
    public interface ISpUpdate {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISpUpdate/Report", ReplyAction="http://tempuri.org/ISpUpdate/ReportResponse")]
        bool Report(STUICore.UpdateService.SystemReportInfo systemReportInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISpUpdate/Basic Web Update Availability", ReplyAction="http://tempuri.org/ISpUpdate/Basic Web Update AvailabilityResponse")]
        WeldeVia.SpUpdateService.BasicWebUpdateAvailabilityResponse BasicWebUpdateAvailability(WeldeVia.SpUpdateService.BasicWebUpdateAvailabilityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISpUpdate/Complete Web Update Availability", ReplyAction="http://tempuri.org/ISpUpdate/Complete Web Update AvailabilityResponse")]
        WeldeVia.SpUpdateService.CompleteWebUpdateAvailabilityResponse CompleteWebUpdateAvailability(WeldeVia.SpUpdateService.CompleteWebUpdateAvailabilityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISpUpdate/CurrentSoftwareRevision", ReplyAction="http://tempuri.org/ISpUpdate/CurrentSoftwareRevisionResponse")]
        string CurrentSoftwareRevision();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISpUpdate/ReportPosActivation", ReplyAction="http://tempuri.org/ISpUpdate/ReportPosActivationResponse")]
        STUICore.UpdateService.PosActivationMessage ReportPosActivation(string serviceTag, string key1, string option);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISpUpdate/GetSystemVersion", ReplyAction="http://tempuri.org/ISpUpdate/GetSystemVersionResponse")]
        string GetSystemVersion(string serviceTag, string options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISpUpdate/IsCloudActivated", ReplyAction="http://tempuri.org/ISpUpdate/IsCloudActivatedResponse")]
        bool IsCloudActivated(string serviceTag, string options);
    }
}
