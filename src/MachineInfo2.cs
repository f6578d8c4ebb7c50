/*
 * Computes the same host name, fingerprint and host ID as MachineInfo1, lazily and once, but
 * passes 2 as the second argument to GetFingerprint. When DeactivationHelper builds its own list,
 * this fingerprint is the second entry.
 */
using System.Net;

namespace ActivationTool
{
    internal class MachineInfo2
    {
        private string m_HostName;
        private Fingerprint m_Fingerprint;

        private MachineInfo2()
        {
            m_HostName = Dns.GetHostName();
            // Only the second argument differs from MachineInfo1, so both classes fingerprint the
            // same host name.
            m_Fingerprint = Fingerprint.GetFingerprint(m_HostName, 2);
        }

        private static MachineInfo2 Instance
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
                // DeactivationHelper takes its default host ID from MachineInfo1 rather than from
                // this property.
                return Instance.m_Fingerprint.HostID;
            }
        }

        private class ThreadGuard
        {
            internal static readonly MachineInfo2 Instance = new MachineInfo2();
        }
    }
}
