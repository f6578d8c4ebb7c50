/*
 * Parses the command line once into one shared set of settings and checks that the options fit
 * together. Parse first records the full command text. It then walks the arguments from left to
 * right and assigns each option through a property whose private setter rejects a repeated option.
 * Last, it calls Validate, which applies the rules for the selected mode and then the rules that
 * span options. Each failure is a bare ArgumentException with no message, except errors raised by
 * int.Parse or Uri. The static getters all read one lazily created instance, so their values mean
 * nothing until Parse has run.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using System.Text;

namespace ActivationTool
{
    /// <summary>
    /// Activation_FullUI is 0 and is the default, and the ToolMode setter uses it as the sign that
    /// no mode switch has been seen yet.
    /// </summary>
    internal enum ToolMode
    {
        Activation_FullUI = 0,
        Activation_NoUI,
        Activation_PartialUI,
        Deactivation,
        Reactivation,
        KeyQuery
    };

    internal class CommandlineArgs
    {
        private string m_FullCommand = null;
        /// <summary>
        /// This mode stays in place when no mode switch is given, and Validate then applies the
        /// full-UI rules.
        /// </summary>
        private ToolMode m_ToolMode = ToolMode.Activation_FullUI;
        private string m_Language = null;
        private string m_LogPath = null;
        private bool m_Silent = false;
        private bool m_CloseOnSuccess = false;
        private bool m_Overwrite = false;
        private bool m_NoKeyFile = false;
        private bool m_RecoverOnError = false;
        /// <summary>
        /// This stays None until -proxycredentialtype is parsed, and Validate refuses a user name
        /// while it is None.
        /// </summary>
        private HttpProxyCredentialType m_ProxyCredentialType = HttpProxyCredentialType.None;
        private Uri m_ProxyAddress;
        private string m_UserName;
        private string m_Password;
        private string m_Fingerprint = null;
        private string m_HostID = null;
        private string m_ActivationKey = null;
        private string m_EncryptedKey = null;
        private string m_LicensePath = null;
        private string m_KeyPath = null;
        private string m_ProductClass = null;
        private string m_Version = null;
        /// <summary>
        /// These are nullable so that null means the option was absent, which lets the setters
        /// detect a repeat.
        /// </summary>
        private int? m_FingerprintVersion = null;
        private int? m_LicenseFeaturesMask = null;

        private CommandlineArgs()
        {
        }

        /// <summary>
        /// Every static property reads and writes this one object, which the nested ThreadGuard
        /// holds and the type initializer creates.
        /// </summary>
        private static CommandlineArgs Instance
        {
            get
            {
                return ThreadGuard.Instance;
            }
        }

        /// <summary>
        /// Parse sets this to the executable location followed by each argument after a space, and
        /// the Logger constructor writes it with the password masked.
        /// </summary>
        internal static string FullCommand
        {
            get
            {
                return Instance.m_FullCommand;
            }
            private set
            {
                Instance.m_FullCommand = value;
            }
        }

        internal static ToolMode ToolMode
        {
            get
            {
                return Instance.m_ToolMode;
            }
            // Only the first mode switch is accepted, because any later one finds a mode other
            // than full UI and throws; for example, -noui -deactivate fails at -deactivate.
            private set
            {
                if (Instance.m_ToolMode != ToolMode.Activation_FullUI)
                {
                    throw new ArgumentException();
                }
                Instance.m_ToolMode = value;
            }
        }

        internal static string Language
        {
            get
            {
                return Instance.m_Language;
            }
            // A second -lang throws because the field is no longer null, and the other string and
            // nullable options below follow the same rule.
            private set
            {
                if (Instance.m_Language != null)
                {
                    throw new ArgumentException();
                }
                Instance.m_Language = value;
            }
        }

        internal static string LogPath
        {
            get
            {
                return Instance.m_LogPath;
            }
            private set
            {
                if (Instance.m_LogPath != null)
                {
                    throw new ArgumentException();
                }
                Instance.m_LogPath = value;
            }
        }

        internal static bool Silent
        {
            get
            {
                return Instance.m_Silent;
            }
            // Boolean switches can only be turned on, so a repeated switch throws because the
            // field is already true; the other switch setters work the same way.
            private set
            {
                if (Instance.m_Silent)
                {
                    throw new ArgumentException();
                }
                Instance.m_Silent = value;
            }
        }

        internal static bool CloseOnSuccess
        {
            get
            {
                return Instance.m_CloseOnSuccess;
            }
            private set
            {
                if (Instance.m_CloseOnSuccess)
                {
                    throw new ArgumentException();
                }
                Instance.m_CloseOnSuccess = value;
            }
        }

        internal static bool Overwrite
        {
            get
            {
                return Instance.m_Overwrite;
            }
            private set
            {
                if (Instance.m_Overwrite)
                {
                    throw new ArgumentException();
                }
                Instance.m_Overwrite = value;
            }
        }

        internal static bool NoKeyFile
        {
            get
            {
                return Instance.m_NoKeyFile;
            }
            private set
            {
                if (Instance.m_NoKeyFile)
                {
                    throw new ArgumentException();
                }
                Instance.m_NoKeyFile = value;
            }
        }

        internal static bool RecoverOnError
        {
            get
            {
                return Instance.m_RecoverOnError;
            }
            private set
            {
                if (Instance.m_RecoverOnError)
                {
                    throw new ArgumentException();
                }
                Instance.m_RecoverOnError = value;
            }
        }

        internal static HttpProxyCredentialType ProxyCredentialType
        {
            get
            {
                return Instance.m_ProxyCredentialType;
            }
            // This property and the three proxy properties after it have internal setters with no
            // repeat check, so a later -proxycredentialtype or -proxyaddress replaces an earlier
            // one.
            set
            {
                Instance.m_ProxyCredentialType = value;
            }
        }

        internal static Uri ProxyAddress
        {
            get
            {
                return Instance.m_ProxyAddress;
            }
            set
            {
                Instance.m_ProxyAddress = value;
            }
        }

        internal static string UserName
        {
            get
            {
                return Instance.m_UserName;
            }
            set
            {
                Instance.m_UserName = value;
            }
        }

        internal static string Password
        {
            get
            {
                return Instance.m_Password;
            }
            set
            {
                Instance.m_Password = value;
            }
        }

        internal static string Fingerprint
        {
            get
            {
                return Instance.m_Fingerprint;
            }
            private set
            {
                if (Instance.m_Fingerprint != null)
                {
                    throw new ArgumentException();
                }
                Instance.m_Fingerprint = value;
            }
        }

        internal static string HostID
        {
            get
            {
                return Instance.m_HostID;
            }
            private set
            {
                if (Instance.m_HostID != null)
                {
                    throw new ArgumentException();
                }
                Instance.m_HostID = value;
            }
        }

        internal static string ActivationKey
        {
            get
            {
                return Instance.m_ActivationKey;
            }
            private set
            {
                if (Instance.m_ActivationKey != null)
                {
                    throw new ArgumentException();
                }
                Instance.m_ActivationKey = value;
            }
        }

        internal static string EncryptedKey
        {
            get
            {
                return Instance.m_EncryptedKey;
            }
            private set
            {
                if (Instance.m_EncryptedKey != null)
                {
                    throw new ArgumentException();
                }
                Instance.m_EncryptedKey = value;
            }
        }

        internal static string LicensePath
        {
            get
            {
                return Instance.m_LicensePath;
            }
            private set
            {
                if (Instance.m_LicensePath != null)
                {
                    throw new ArgumentException();
                }
                Instance.m_LicensePath = value;
            }
        }

        internal static string KeyPath
        {
            get
            {
                return Instance.m_KeyPath;
            }
            private set
            {
                if (Instance.m_KeyPath != null)
                {
                    throw new ArgumentException();
                }
                Instance.m_KeyPath = value;
            }
        }

        internal static string ProductClass
        {
            get
            {
                return Instance.m_ProductClass;
            }
            private set
            {
                if (Instance.m_ProductClass != null)
                {
                    throw new ArgumentException();
                }
                Instance.m_ProductClass = value;
            }
        }

        internal static string Version
        {
            get
            {
                return Instance.m_Version;
            }
            private set
            {
                if (Instance.m_Version != null)
                {
                    throw new ArgumentException();
                }
                Instance.m_Version = value;
            }
        }

        internal static int? FingerprintVersion
        {
            get
            {
                return Instance.m_FingerprintVersion;
            }
            // The value comes from int.Parse, so a non-numeric argument throws FormatException
            // rather than ArgumentException.
            private set
            {
                if (Instance.m_FingerprintVersion != null)
                {
                    throw new ArgumentException();
                }
                Instance.m_FingerprintVersion = value;
            }
        }

        internal static int? LicenseFeaturesMask
        {
            get
            {
                return Instance.m_LicenseFeaturesMask;
            }
            // Either -licensefeaturesmask or the flag switches set this after the loop, so giving
            // both makes the second assignment throw.
            private set
            {
                if (Instance.m_LicenseFeaturesMask != null)
                {
                    throw new ArgumentException();
                }

                Instance.m_LicenseFeaturesMask = value;
            }
        }


        internal static void Parse(string[] args)
        {
            StringBuilder sb = new StringBuilder();
            // The log form starts with the assembly location and adds each argument after a space;
            // for example, -lang fr gives '<location> -lang fr'.
            sb.Append(Assembly.GetExecutingAssembly().Location);
            foreach (string s in args)
            {
                sb.Append(String.Format(" {0}", s));
            }

            FullCommand = sb.ToString();

            // The flag switches accumulate here, so a repeated flag switch simply ORs in again and
            // the property is assigned only once, after the loop.
            int? licenseFeaturesMask = null;

            for (int i = 0; i < args.Length; ++i)
            {
                switch (args[i])
                {
                    case "-lang":
                        // Each option that takes a value moves i past that value and throws if the
                        // array ends first, so the loop never treats a value as an option.
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        // The value is upper-cased so that LocalizationHelper.LookupCulture can
                        // match its upper-case keys; for example, 'zh-tw' becomes 'ZH-TW'.
                        Language = args[i].ToUpperInvariant();
                        break;

                    case "-key":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        ActivationKey = args[i];
                        break;

                    case "-encryptedkey":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        EncryptedKey = args[i];
                        break;

                    case "-fingerprint":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        Fingerprint = args[i];
                        break;

                    case "-hostid":
                        i += 1;
                        if (i >= args.Length)
                            throw new ArgumentException();
                        HostID = args[i];
                        break;

                    case "-keypath":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        KeyPath = args[i];
                        break;

                    case "-licpath":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        LicensePath = args[i];
                        break;

                    case "-logpath":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        LogPath = args[i];
                        break;

                    case "-productclass":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        ProductClass = args[i];
                        break;

                    case "-version":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        Version = args[i];
                        break;

                    case "-proxycredentialtype":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        // The value is matched without regard to case, and only windows, basic and
                        // ntlm are recognised, so any other value throws.
                        if (args[i].Equals("windows", StringComparison.InvariantCultureIgnoreCase))
                        {
                            ProxyCredentialType = HttpProxyCredentialType.Windows;
                        }
                        else if (args[i].Equals("basic", StringComparison.InvariantCultureIgnoreCase))
                        {
                            ProxyCredentialType = HttpProxyCredentialType.Basic;
                        }
                        else if (args[i].Equals("ntlm", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Ntlm passes parsing but is later refused by the credential-type
                            // check in Validate.
                            ProxyCredentialType = HttpProxyCredentialType.Ntlm;
                        }
                        else
                        {
                            throw new ArgumentException();
                        }
                        break;

                    case "-proxyaddress":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        // The Uri constructor throws UriFormatException for a malformed address,
                        // not ArgumentException.
                        ProxyAddress = new Uri(args[i]);
                        break;

                    case "-username":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        UserName = args[i];
                        break;

                    case "-password":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        Password = args[i];
                        break;

                    case "-fingerprintversion":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        FingerprintVersion = int.Parse(args[i]);
                        break;

                    case "-closeonsuccess":
                        CloseOnSuccess = true;
                        break;

                    case "-silent":
                        Silent = true;
                        break;

                    case "-overwrite":
                        Overwrite = true;
                        break;

                    case "-nokeyfile":
                        NoKeyFile = true;
                        break;

                    case "-recoveronerror":
                        RecoverOnError = true;
                        break;

                    case "-noui":
                        // The mode switches go through the ToolMode setter, so at most one of
                        // -noui, -current, -deactivate, -reactivate and -keyquery may appear.
                        ToolMode = ToolMode.Activation_NoUI;
                        break;

                    case "-current":
                        ToolMode = ToolMode.Activation_PartialUI;
                        break;

                    case "-deactivate":
                        ToolMode = ToolMode.Deactivation;
                        break;

                    case "-reactivate":
                        ToolMode = ToolMode.Reactivation;
                        break;

                    case "-keyquery":
                        ToolMode = ToolMode.KeyQuery;
                        break;

                    case "-licensefeaturesmask":
                        i += 1;
                        if (i >= args.Length)
                        {
                            throw new ArgumentException();
                        }
                        LicenseFeaturesMask = int.Parse(args[i]);
                        break;

                    case "-communityusersasrestrictedusers":
                        // For example, -communityusersasrestrictedusers alone yields 0 OR that
                        // flag, and adding -combinequickfieldsblocks ORs in the second flag.
                        licenseFeaturesMask = (licenseFeaturesMask ?? 0) | (int)LicenseFeaturesMaskFlags.CommunityUsersAsRestrictedUsers;
                        break;

                    case "-combinequickfieldsblocks":
                        licenseFeaturesMask = (licenseFeaturesMask ?? 0) | (int)LicenseFeaturesMaskFlags.CombineQuickFieldsBlocks;
                        break;

                    // Any unrecognised token throws, and so does a value left without its option.
                    default:
                        throw new ArgumentException();
                }
            }

            // The mask is assigned only if a flag switch appeared, and this assignment throws if
            // -licensefeaturesmask was also given.
            if (licenseFeaturesMask != null)
                LicenseFeaturesMask = licenseFeaturesMask.Value;

            // Validation runs after every option is read, so its rules hold whatever order the
            // options came in.
            Validate();
        }

        /// <summary>
        /// These rules are the same as the partial-UI rules below, and unlike no-UI activation they
        /// need no key or license path.
        /// </summary>
        private static void ValidateActivationFullUI()
        {
            if (RecoverOnError ||
                Silent ||
                !String.IsNullOrEmpty(EncryptedKey) ||
                !String.IsNullOrEmpty(Fingerprint)
               )
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// No-UI activation needs both a key and a license path and cannot take an encrypted key,
        /// but it may be silent or recover on error, though not both.
        /// </summary>
        private static void ValidateActivationNoUI()
        {
            if (String.IsNullOrEmpty(ActivationKey) ||
                String.IsNullOrEmpty(LicensePath)
               )
            {
                throw new ArgumentException();
            }
            if (!String.IsNullOrEmpty(EncryptedKey))
            {
                throw new ArgumentException();
            }
        }

        private static void ValidateActivationPartialUI()
        {
            if (RecoverOnError ||
                Silent ||
                !String.IsNullOrEmpty(EncryptedKey) ||
                !String.IsNullOrEmpty(Fingerprint)
               )
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Deactivation accepts either key form and may be silent, but it refuses a product class,
        /// a version and -recoveronerror.
        /// </summary>
        private static void ValidateDeactivation()
        {
            if (RecoverOnError ||
                !String.IsNullOrEmpty(ProductClass) ||
                !String.IsNullOrEmpty(Version)
               )
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// A key query needs only -key and refuses every path, fingerprint, product and behaviour
        /// option checked here.
        /// </summary>
        private static void ValidateKeyQuery()
        {
            if (String.IsNullOrEmpty(ActivationKey))
            {
                throw new ArgumentException();
            }
            if (RecoverOnError ||
                Silent ||
                !String.IsNullOrEmpty(EncryptedKey) ||
                !String.IsNullOrEmpty(Fingerprint) ||
                !String.IsNullOrEmpty(KeyPath) ||
                !String.IsNullOrEmpty(LicensePath) ||
                !String.IsNullOrEmpty(ProductClass) ||
                !String.IsNullOrEmpty(Version)
               )
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Reactivation requires an encrypted key and forces NoKeyFile on, so Validate then refuses
        /// any -keypath in this mode.
        /// </summary>
        private static void ValidateReactivation()
        {
            if (String.IsNullOrEmpty(EncryptedKey))
            {
                throw new ArgumentException();
            }
            if (RecoverOnError ||
                !String.IsNullOrEmpty(Fingerprint)
               )
            {
                throw new ArgumentException();
            }
            // Assigned to the field, since the setter would throw if -nokeyfile had also been given.
            Instance.m_NoKeyFile = true;
        }

        private static void Validate()
        {
            // The mode rules run first, so the NoKeyFile value forced by reactivation is in place
            // before the key-path check below.
            switch (ToolMode)
            {
                case ToolMode.Activation_FullUI:
                    ValidateActivationFullUI();
                    break;

                case ToolMode.Activation_NoUI:
                    ValidateActivationNoUI();
                    break;

                case ToolMode.Activation_PartialUI:
                    ValidateActivationPartialUI();
                    break;

                case ToolMode.Deactivation:
                    ValidateDeactivation();
                    break;

                case ToolMode.KeyQuery:
                    ValidateKeyQuery();
                    break;

                case ToolMode.Reactivation:
                    ValidateReactivation();
                    break;

                default:
                    throw new ArgumentException();
            }
            // Silent and recover-on-error exclude each other in every mode, including no-UI, which
            // does not check them itself.
            if (Silent && RecoverOnError)
            {
                throw new ArgumentException();
            }
            // A fingerprint must come with a host ID, except for the two kinds of fingerprint
            // tested here, which must come without one, and a host ID with no fingerprint is
            // refused.
            if (!String.IsNullOrEmpty(Fingerprint))
            {
                if (Utils.IsRicohFingerprint(Fingerprint) || Utils.IsSamsungFingerprint(Fingerprint))
                {
                    if (!String.IsNullOrEmpty(HostID))
                    {
                        throw new ArgumentException();
                    }
                }
                else
                {
                    if (String.IsNullOrEmpty(HostID))
                    {
                        throw new ArgumentException();
                    }
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(HostID))
                {
                    throw new ArgumentException();
                }
            }

            if (NoKeyFile && !String.IsNullOrEmpty(KeyPath))
            {
                throw new ArgumentException();
            }

            if (!String.IsNullOrEmpty(ActivationKey) &&
                !String.IsNullOrEmpty(EncryptedKey)
               )
            {
                throw new ArgumentException();
            }
            // A password of any value, even an empty one, requires a user name, which is why this
            // checks for null instead of using IsNullOrEmpty.
            if (Password != null &&
                String.IsNullOrEmpty(UserName)
               )
            {
                throw new ArgumentException();
            }
            // A user name requires a proxy address, and the next check also requires a credential
            // type.
            if (!String.IsNullOrEmpty(UserName) &&
                ProxyAddress == null
               )
            {
                throw new ArgumentException();
            }
            if (!String.IsNullOrEmpty(UserName) &&
                ProxyCredentialType == HttpProxyCredentialType.None
               )
            {
                throw new ArgumentException();
            }
            // Of the values that parsing can produce, Ntlm is the only one this check refuses.
            if (ProxyCredentialType != HttpProxyCredentialType.None &&
                ProxyCredentialType != HttpProxyCredentialType.Basic &&
                ProxyCredentialType != HttpProxyCredentialType.Windows
               )
            {
                throw new ArgumentException();
            }
        }

        private class ThreadGuard
        {
            internal static readonly CommandlineArgs Instance = new CommandlineArgs();
        }
    }
}
