namespace ActivationTool.ActivationService
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel;

    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ActivationServiceClient : ClientBase<IActivationService>
    {
        
        public ActivationServiceClient()
        {
        }
        
        public object[] ActivateWithMask(string activationKey, string productClass, string productVersion, string hostFingerprint, string macAddress, string culture, long licenseFeatureMask)
        {
            return base.Channel.ActivateWithMask(activationKey, productClass, productVersion, hostFingerprint, macAddress, culture, licenseFeatureMask);
        }
        
        public KeyClassAndVersions LookupProductClassAndVersions(string activationKey)
        {
            return base.Channel.LookupProductClassAndVersions(activationKey);
        }
        
        public object[] ReactivateWithMask(string encryptedKey, string hostFingerprint, string macAddress, string culture, long licenseFeatureMask)
        {
            return base.Channel.ReactivateWithMask(encryptedKey, hostFingerprint, macAddress, culture, licenseFeatureMask);
        }
        
        public object[] Deactivate2(string activationKey, object[] hostFingerprints, string macAddress, string culture)
        {
            return base.Channel.Deactivate2(activationKey, hostFingerprints, macAddress, culture);
        }
        
        public object[] DeactivateWithEncryptedKey2(string activationKey, object[] hostFingerprints, string macAddress, string culture)
        {
            return base.Channel.DeactivateWithEncryptedKey2(activationKey, hostFingerprints, macAddress, culture);
        }
    }
}
