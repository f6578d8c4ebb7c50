namespace ActivationTool.ActivationService
{
    using System;
    using System.CodeDom.Compiler;
    using System.ServiceModel;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="ActivationService.IActivationService")]
    public interface IActivationService
    {
        
        [OperationContractAttribute(Action="http://tempuri.org/IActivationService/Activate", ReplyAction="http://tempuri.org/IActivationService/ActivateResponse")]
        [FaultContractAttribute(typeof(ActivationFaultException), Action="http://tempuri.org/IActivationService/ActivateActivationFaultExceptionFault", Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultException))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultCodes))]
        [ServiceKnownTypeAttribute(typeof(KeyClassAndVersions))]
        object[] Activate(string activationKey, string hostFingerprint, string macAddress, string culture);
        
        [OperationContractAttribute(Action="http://tempuri.org/IActivationService/Activate2", ReplyAction="http://tempuri.org/IActivationService/Activate2Response")]
        [FaultContractAttribute(typeof(ActivationFaultException), Action="http://tempuri.org/IActivationService/Activate2ActivationFaultExceptionFault", Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultException))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultCodes))]
        [ServiceKnownTypeAttribute(typeof(KeyClassAndVersions))]
        object[] Activate2(string activationKey, string productClass, string productVersion, string hostFingerprint, string macAddress, string culture);
        
        [OperationContractAttribute(Action="http://tempuri.org/IActivationService/TestActivate2", ReplyAction="http://tempuri.org/IActivationService/TestActivate2Response")]
        [FaultContractAttribute(typeof(ActivationFaultException), Action="http://tempuri.org/IActivationService/TestActivate2ActivationFaultExceptionFault", Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultException))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultCodes))]
        [ServiceKnownTypeAttribute(typeof(KeyClassAndVersions))]
        object[] TestActivate2(string activationKey, string productClass, string productVersion, string hostFingerprint, string macAddress, string culture, string login);
        
        [OperationContractAttribute(Action="http://tempuri.org/IActivationService/ActivateWithMask", ReplyAction="http://tempuri.org/IActivationService/ActivateWithMaskResponse")]
        [FaultContractAttribute(typeof(ActivationFaultException), Action="http://tempuri.org/IActivationService/ActivateWithMaskActivationFaultExceptionFault", Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultException))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultCodes))]
        [ServiceKnownTypeAttribute(typeof(KeyClassAndVersions))]
        object[] ActivateWithMask(string activationKey, string productClass, string productVersion, string hostFingerprint, string macAddress, string culture, long licenseFeatureMask);
        
        [OperationContractAttribute(Action="http://tempuri.org/IActivationService/LookupProductClassAndVersions", ReplyAction="http://tempuri.org/IActivationService/LookupProductClassAndVersionsResponse")]
        [FaultContractAttribute(typeof(ActivationFaultException), Action="http://tempuri.org/IActivationService/LookupProductClassAndVersionsActivationFaultExceptionFault", Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
        KeyClassAndVersions LookupProductClassAndVersions(string activationKey);
        
        [OperationContractAttribute(Action="http://tempuri.org/IActivationService/Reactivate", ReplyAction="http://tempuri.org/IActivationService/ReactivateResponse")]
        [FaultContractAttribute(typeof(ActivationFaultException), Action="http://tempuri.org/IActivationService/ReactivateActivationFaultExceptionFault", Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultException))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultCodes))]
        [ServiceKnownTypeAttribute(typeof(KeyClassAndVersions))]
        object[] Reactivate(string encryptedKey, string hostFingerprint, string macAddress, string culture);
        
        [OperationContractAttribute(Action="http://tempuri.org/IActivationService/ReactivateWithMask", ReplyAction="http://tempuri.org/IActivationService/ReactivateWithMaskResponse")]
        [FaultContractAttribute(typeof(ActivationFaultException), Action="http://tempuri.org/IActivationService/ReactivateWithMaskActivationFaultExceptionFault", Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultException))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultCodes))]
        [ServiceKnownTypeAttribute(typeof(KeyClassAndVersions))]
        object[] ReactivateWithMask(string encryptedKey, string hostFingerprint, string macAddress, string culture, long licenseFeatureMask);
        
        [OperationContractAttribute(Action="http://tempuri.org/IActivationService/Deactivate", ReplyAction="http://tempuri.org/IActivationService/DeactivateResponse")]
        [FaultContractAttribute(typeof(ActivationFaultException), Action="http://tempuri.org/IActivationService/DeactivateActivationFaultExceptionFault", Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultException))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultCodes))]
        [ServiceKnownTypeAttribute(typeof(KeyClassAndVersions))]
        object[] Deactivate(string activationKey, string hostFingerprint, string macAddress, string culture);
        
        [OperationContractAttribute(Action="http://tempuri.org/IActivationService/DeactivateWithEncryptedKey", ReplyAction="http://tempuri.org/IActivationService/DeactivateWithEncryptedKeyResponse")]
        [FaultContractAttribute(typeof(ActivationFaultException), Action="http://tempuri.org/IActivationService/DeactivateWithEncryptedKeyActivationFaultExceptionFault", Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultException))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultCodes))]
        [ServiceKnownTypeAttribute(typeof(KeyClassAndVersions))]
        object[] DeactivateWithEncryptedKey(string activationKey, string hostFingerprint, string macAddress, string culture);

        [OperationContractAttribute(Action="http://tempuri.org/IActivationService/Deactivate2", ReplyAction="http://tempuri.org/IActivationService/Deactivate2Response")]
        [FaultContractAttribute(typeof(ActivationFaultException), Action="http://tempuri.org/IActivationService/Deactivate2ActivationFaultExceptionFault", Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultException))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultCodes))]
        [ServiceKnownTypeAttribute(typeof(KeyClassAndVersions))]
        object[] Deactivate2(string activationKey, object[] hostFingerprints, string macAddress, string culture);

        [OperationContractAttribute(Action="http://tempuri.org/IActivationService/DeactivateWithEncryptedKey2", ReplyAction="http://tempuri.org/IActivationService/DeactivateWithEncryptedKey2Response")]
        [FaultContractAttribute(typeof(ActivationFaultException), Action="http://tempuri.org/IActivationService/DeactivateWithEncryptedKey2ActivationFaultExceptionFault", Name="ActivationFaultException", Namespace="http://schemas.datacontract.org/2004/07/LFProductActivationWcfService")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultException))]
        [ServiceKnownTypeAttribute(typeof(ActivationFaultCodes))]
        [ServiceKnownTypeAttribute(typeof(KeyClassAndVersions))]
        object[] DeactivateWithEncryptedKey2(string activationKey, object[] hostFingerprints, string macAddress, string culture);

    }
}
