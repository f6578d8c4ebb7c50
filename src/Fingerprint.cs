using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ActivationTool
{
    /// <summary>
    /// A host's fingerprint: an upper-case hex digest of its host name, which differs by
    /// variant, and its host ID, the MAC address of its first working network interface.
    /// </summary>
    internal class Fingerprint
    {
        private string m_HexData;
        private string m_HostID;

        private Fingerprint(string hexData, string hostID)
        {
            m_HexData = hexData;
            m_HostID = hostID;
        }

        internal string HexData
        {
            get
            {
                return m_HexData;
            }
        }

        internal string HostID
        {
            get
            {
                return m_HostID;
            }
        }

        /// <summary>
        /// Variant 1 digests the host name with MD5 (32 hex digits), any other variant with
        /// SHA-256 (64 hex digits).
        /// </summary>
        internal static Fingerprint GetFingerprint(string hostName, int variant)
        {
            using (HashAlgorithm hash = variant == 1 ? (HashAlgorithm)MD5.Create() : SHA256.Create())
            {
                byte[] digest = hash.ComputeHash(Encoding.UTF8.GetBytes(hostName));
                return new Fingerprint(BitConverter.ToString(digest).Replace("-", ""), GetHostID());
            }
        }

        /// <summary>
        /// Lower-case, '-' separated MAC address of the first interface that is up and is no
        /// loopback; empty when there is none.
        /// </summary>
        private static string GetHostID()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up &&
                    nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    return BitConverter.ToString(nic.GetPhysicalAddress().GetAddressBytes()).ToLowerInvariant();
                }
            }
            return string.Empty;
        }

        internal static bool IsValidFingerprint(string fingerprint)
        {
            return fingerprint != null && Regex.IsMatch(fingerprint, @"^([0-9A-Fa-f]{32}|[0-9A-Fa-f]{64})$");
        }

        /// <summary>
        /// Products of this tool's family take fingerprint version 2 from version 8.0 on and 1
        /// before it; a class that is no known product takes the default, 2.
        /// </summary>
        internal static int GetFingerprintVersion(string productClass, Version version)
        {
            foreach (string product in Enum.GetNames(typeof(ObnevioProduct)))
            {
                if (product.Equals(productClass, StringComparison.OrdinalIgnoreCase))
                {
                    return version < new Version(8, 0) ? 1 : 2;
                }
            }
            return 2;
        }
    }
}
