/*
 * Computes this machine's DNS host name and its fingerprint once, on first use, and exposes the
 * host name, the fingerprint hex data and the host ID. The fingerprint comes from
 * Fingerprint.GetFingerprint with the host name and 1 as its second argument, and MachineInfo2
 * differs only in passing 2.
 */
using System.Net;

namespace ActivationTool
{
    internal class MachineInfo1
    {
        private string m_HostName;
        private Fingerprint m_Fingerprint;

        private MachineInfo1()
        {
            m_HostName = Dns.GetHostName();
            // HostFingerprint and HostID both read this one Fingerprint object, so they always
            // come from the same computation.
            m_Fingerprint = Fingerprint.GetFingerprint(m_HostName, 1);
        }

        private static MachineInfo1 Instance
        {
            get
            {
                return ThreadGuard.Instance;
            }
        }

        internal static string HostName
        {
            get
            {
                return Instance.m_HostName;
            }
        }

        internal static string HostFingerprint
        {
            get
            {
                return Instance.m_Fingerprint.HexData;
            }
        }

        internal static string HostID
        {
            get
            {
                return Instance.m_Fingerprint.HostID;
            }
        }
        private class ThreadGuard
        {
            /// <summary>
            /// The type initializer creates the instance once, so the DNS lookup and the
            /// fingerprint computation each run a single time.
            /// </summary>
            internal static readonly MachineInfo1 Instance = new MachineInfo1();
        }
    }
}
