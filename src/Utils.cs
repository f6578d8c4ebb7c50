using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text.RegularExpressions;

using ActivationTool.ActivationService;

namespace ActivationTool
{
    /// <summary>
    /// Path, fingerprint and service client helpers shared by the activation and deactivation
    /// helpers, the command line and the logger.
    /// </summary>
    internal static class Utils
    {
        const string LicenseFileName = "lf.licx";
        const string KeyFileName = "ActivationKey";

        /// <summary>
        /// Device fingerprints come without a host ID and are told by their prefix.
        /// </summary>
        internal static bool IsRicohFingerprint(string fingerprint)
        {
            return fingerprint != null && fingerprint.StartsWith("RICOH", StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsSamsungFingerprint(string fingerprint)
        {
            return fingerprint != null && fingerprint.StartsWith("SAMSUNG", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A MAC address: six pairs of hex digits joined by '-' or ':', e.g. 00-1a-2b-3c-4d-5e.
        /// </summary>
        internal static bool IsValidHostId(string hostID)
        {
            return hostID != null && Regex.IsMatch(hostID, @"^[0-9A-Fa-f]{2}([-:])[0-9A-Fa-f]{2}(\1[0-9A-Fa-f]{2}){4}$");
        }

        /// <summary>
        /// The licence file for a path: lf.licx in it when it names a folder, else the path itself.
        /// </summary>
        internal static bool TryGetLicPath(string path, out string licPath)
        {
            return TryGetFilePath(path, LicenseFileName, out licPath);
        }

        /// <summary>
        /// The key file for a path as TryGetLicPath does it, or ActivationKey in the licence
        /// folder when no path is given.
        /// </summary>
        internal static bool TryGetKeyPath(string path, string licFolder, out string keyPath)
        {
            if (String.IsNullOrEmpty(path) && !String.IsNullOrEmpty(licFolder))
            {
                path = Path.Combine(licFolder, KeyFileName);
            }
            return TryGetFilePath(path, KeyFileName, out keyPath);
        }

        private static bool TryGetFilePath(string path, string fileName, out string filePath)
        {
            filePath = null;
            if (!ValidateFolder(path))
            {
                return false;
            }
            filePath = Path.GetFullPath(path);
            if (Directory.Exists(filePath))
            {
                filePath = Path.Combine(filePath, fileName);
            }
            return true;
        }

        /// <summary>
        /// True for a well formed path that names a file, not a bare folder or root.
        /// </summary>
        internal static bool ValidateFilePath(string path)
        {
            return ValidateFolder(path) && !String.IsNullOrEmpty(Path.GetFileName(path));
        }

        /// <summary>
        /// True for a well formed path.
        /// </summary>
        internal static bool ValidateFolder(string path)
        {
            if (String.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
            try
            {
                Path.GetFullPath(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the file if it is there; never throws. False only where a file stays behind.
        /// </summary>
        internal static bool SafeDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
            }
            return !File.Exists(path);
        }

        /// <summary>
        /// A client on the endpoint in the config file. A proxy from the command line is set as
        /// the default web proxy, which the client's HTTP transport uses, with the credentials
        /// its credential type asks for.
        /// </summary>
        internal static ActivationServiceClient InstantiateActivationClient()
        {
            if (CommandlineArgs.ProxyAddress != null)
            {
                WebProxy proxy = new WebProxy(CommandlineArgs.ProxyAddress);
                if (CommandlineArgs.ProxyCredentialType == HttpProxyCredentialType.Basic)
                {
                    proxy.Credentials = new NetworkCredential(CommandlineArgs.UserName, CommandlineArgs.Password);
                }
                else if (CommandlineArgs.ProxyCredentialType == HttpProxyCredentialType.Windows)
                {
                    proxy.Credentials = CredentialCache.DefaultCredentials;
                }
                WebRequest.DefaultWebProxy = proxy;
            }
            return new ActivationServiceClient();
        }
    }
}
