namespace ActivationTool.ActivationService
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Threading;

    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ActivationServiceClient : ClientBase<IActivationService>
    {
        
        public ActivationServiceClient()
        {
        }
        
        /// <summary>
        /// Calls the channel without the window thread's synchronization context: under Mono, a
        /// call made with it now and then waits for its reply until it times out.
        /// </summary>
        private static T WithoutSynchronizationContext<T>(Func<T> call)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                return call();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }
        
        public object[] ActivateWithMask(string activationKey, string productClass, string productVersion, string hostFingerprint, string macAddress, string culture, long licenseFeatureMask)
        {
            return WithoutSynchronizationContext(() => base.Channel.ActivateWithMask(activationKey, productClass, productVersion, hostFingerprint, macAddress, culture, licenseFeatureMask));
        }
        
        public KeyClassAndVersions LookupProductClassAndVersions(string activationKey)
        {
            return WithoutSynchronizationContext(() => base.Channel.LookupProductClassAndVersions(activationKey));
        }
        
        public object[] ReactivateWithMask(string encryptedKey, string hostFingerprint, string macAddress, string culture, long licenseFeatureMask)
        {
            return WithoutSynchronizationContext(() => base.Channel.ReactivateWithMask(encryptedKey, hostFingerprint, macAddress, culture, licenseFeatureMask));
        }
        
        public object[] Deactivate2(string activationKey, object[] hostFingerprints, string macAddress, string culture)
        {
            return WithoutSynchronizationContext(() => base.Channel.Deactivate2(activationKey, hostFingerprints, macAddress, culture));
        }
        
        public object[] DeactivateWithEncryptedKey2(string activationKey, object[] hostFingerprints, string macAddress, string culture)
        {
            return WithoutSynchronizationContext(() => base.Channel.DeactivateWithEncryptedKey2(activationKey, hostFingerprints, macAddress, culture));
        }
    }
}
