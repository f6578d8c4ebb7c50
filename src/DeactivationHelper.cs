/*
 * Deactivates the license on this machine by calling the activation service, then deletes the
 * local key and license files. A caller sets whichever key, fingerprints, host ID and paths it
 * has, then calls Deactivate. Deactivate runs Validate, GetMachineInfo, DeactivateProduct and
 * ClearFiles in that order and closes the service client in every case. Validate fills in a
 * missing key and creates the client, and GetMachineInfo fills in missing fingerprints and the
 * host ID. DeactivateProduct depends on both of those steps. Any failure is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using ActivationTool.ActivationService;

namespace ActivationTool
{
    internal class DeactivationHelper
    {
        /// <summary>
        /// The root element and the EncryptedKey element are matched only in this XML namespace.
        /// </summary>
        const string LicenseNS = "http://obnevio.com/namespaces/license";

        ActivationServiceClient m_client = null;
        string m_activationKey = null;
        string m_encryptedKey = null;
        string m_hostID = null;
        string m_licPath = null;
        string m_keyPath = null;
        List<string> m_fingerprints = null;

        internal DeactivationHelper()
        {
        }

        internal string ActivationKey
        {
            get
            {
                return m_activationKey;
            }
            set
            {
                m_activationKey = value;
            }
        }

        internal string EncryptedKey
        {
            get
            {
                return m_encryptedKey;
            }
            set
            {
                m_encryptedKey = value;
            }
        }

        internal List<string> Fingerprints
        {
            get
            {
                return m_fingerprints;
            }
            set
            {
                m_fingerprints = value;
            }
        }

        internal string HostID
        {
            get
            {
                return m_hostID;
            }
            set
            {
                m_hostID = value;
            }
        }

        internal string LicensePath
        {
            get
            {
                return m_licPath;
            }
            set
            {
                m_licPath = value;
            }
        }

        internal string KeyPath
        {
            get
            {
                return m_keyPath;
            }
            set
            {
                m_keyPath = value;
            }
        }

        /// <summary>
        /// Gets the key file path from Utils.TryGetKeyPath, using the explicit key path and the
        /// license file's directory, and reads the file's whole text, without trimming, as the
        /// activation key.
        /// </summary>
        private void GetActivationKeyFromFile()
        {
            string licPath;
            Utils.TryGetLicPath(m_licPath, out licPath);
            // licDir stays null when the license path cannot be resolved, since the boolean result
            // of TryGetLicPath is not checked here.
            string licDir = licPath == null ? null : Directory.GetParent(licPath).FullName;

            string keyPath;
            if (!Utils.TryGetKeyPath(m_keyPath, licDir, out keyPath) ||
                !Utils.ValidateFilePath(keyPath))
            {
                throw new ArgumentException("m_keyPath");
            }

            // A missing file throws FileNotFoundException, which Deactivate logs and rethrows.
            if (!File.Exists(keyPath))
            {
                throw new FileNotFoundException();
            }
            m_activationKey = File.ReadAllText(keyPath);
        }

        /// <summary>
        /// Returns true only after it finds an EncryptedKey child under a Site or IssuerDefinition
        /// root in the license namespace. Only direct children are searched, and the first match
        /// wins. A missing license path or a document with no such element returns false, so
        /// Validate falls back to the key file.
        /// </summary>
        private bool GetActivationKeyFromLicense()
        {
            string licPath;
            if (String.IsNullOrEmpty(m_licPath) ||
                !Utils.TryGetLicPath(m_licPath, out licPath) ||
                !Utils.ValidateFilePath(licPath))
            {
                return false;
            }

            // Open the license document.
            XmlDocument licenseDoc = new XmlDocument();
            // XmlDocument.Load throws on a missing or malformed file, and that error is not turned
            // into a false result.
            licenseDoc.Load(licPath);

            if (licenseDoc.DocumentElement.NamespaceURI == LicenseNS &&
                (licenseDoc.DocumentElement.LocalName == "Site" ||
                licenseDoc.DocumentElement.LocalName == "IssuerDefinition")
               )
            {
                foreach (XmlElement element in licenseDoc.DocumentElement.ChildNodes)
                {
                    if (element.NamespaceURI == LicenseNS &&
                        element.LocalName == "EncryptedKey"
                       )
                    {
                        m_encryptedKey = element.InnerText;
                        return true;
                    }
                }
            }
            return false;
        }

        internal void Deactivate()
        {
            try
            {
                Validate();
                GetMachineInfo();
                DeactivateProduct();
                // ClearFiles runs only after the service has accepted the deactivation, and its
                // boolean result is not checked.
                ClearFiles();
            }
            catch (Exception e)
            {
                Logger.Log(String.Format(Resource_Definitions.Resources.ERR_DEACTIVATION_FAILED, e.Message));
                throw e;
            }
            finally
            {
                // The finally block releases the service client even when an earlier step throws.
                Close();
            }
        }

        /// <summary>
        /// At most one key form may be set, and when neither is set the encrypted key is read from
        /// the license file, or else the plain key from the key file, which throws if the file
        /// cannot be found.
        /// </summary>
        internal void Validate()
        {
            if (!String.IsNullOrEmpty(m_activationKey) &&
                !String.IsNullOrEmpty(m_encryptedKey)
               )
            {
                throw new ArgumentException();
            }

            if (String.IsNullOrEmpty(m_activationKey) &&
                String.IsNullOrEmpty(m_encryptedKey))
            {
                if (!GetActivationKeyFromLicense())
                {
                    GetActivationKeyFromFile();
                }
            }
            // The client is created last, so if the key lookup fails m_client stays null and Close
            // does nothing.
            m_client = Utils.InstantiateActivationClient();
        }

        internal void GetMachineInfo()
        {
            // A null or empty list is replaced with this machine's two fingerprints, MachineInfo1
            // first and MachineInfo2 second, so index 0 below is the MachineInfo1 fingerprint.
            if (m_fingerprints == null ||
                m_fingerprints.Count == 0
               )
            {
                m_fingerprints = new List<string>();

                m_fingerprints.Add(MachineInfo1.HostFingerprint);
                m_fingerprints.Add(MachineInfo2.HostFingerprint);
            }
            // The host ID is taken from MachineInfo1 only when none was supplied and the first
            // fingerprint fails the Utils check used here.
            if (String.IsNullOrEmpty(m_hostID) &&
                !Utils.IsRicohFingerprint(m_fingerprints[0])
               )
            {
                m_hostID = MachineInfo1.HostID;
            }
        }

        internal void DeactivateProduct()
        {
            if (m_fingerprints == null ||
                m_fingerprints.Count == 0
               )
            {
                throw new Exception(Resource_Definitions.Resources.ERR_INVALID_FINGERPRINT);
            }

            StringBuilder sb = new StringBuilder();
            // This builds the logged list; for example, the fingerprints 'ab' and 'cd' give '(ab,
            // cd)'.
            sb.Append(String.Format("({0}", m_fingerprints[0]));
            for (int i = 1; i < m_fingerprints.Count; ++i)
            {
                sb.Append(String.Format(", {0}", m_fingerprints[i]));
            }
            sb.Append(")");
            // Validate allows only one key form, so the key logged here is the one sent below.
            Logger.Log(String.Format(Resource_Definitions.Resources.MSG_DEACTIVATION_ATTEMPT,
                                     !String.IsNullOrEmpty(m_activationKey) ? m_activationKey : m_encryptedKey,
                                     sb.ToString(),
                                     m_hostID)
                      );

            // The fingerprints are upper-cased into an object array, which is the argument type
            // the service methods take.
            object[] fingerprints = new object[m_fingerprints.Count];
            for (int i = 0; i < m_fingerprints.Count; ++i)
            {
                fingerprints[i] = m_fingerprints[i].ToUpper();
            }

            object[] result = null;
            if (!String.IsNullOrEmpty(m_encryptedKey))
            {
                // The host ID is lower-cased and its colons become hyphens, so 'AA:BB:CC' is sent
                // as 'aa-bb-cc', and the name of the current UI culture is passed as well.
                result = m_client.DeactivateWithEncryptedKey2(m_encryptedKey,
                                                              fingerprints,
                                                              m_hostID.ToLower().Replace(':', '-'),
                                                              LocalizationHelper.CultureInfo.Name);
            }
            else
            {
                // The plain activation key is upper-cased before it is sent.
                result = m_client.Deactivate2(m_activationKey.ToUpper(),
                                              fingerprints,
                                              m_hostID.ToLower().Replace(':', '-'),
                                              LocalizationHelper.CultureInfo.Name);
            }
            // Success requires a non-empty result whose first element is true, and a first element
            // that is not a bool makes the cast throw InvalidCastException.
            if (result == null ||
                result.Length == 0 ||
                !(bool) result[0]
               )
            {
                throw new Exception(Resource_Definitions.Resources.ERR_ACTIVATION_SERVER_INVALID_RESP);
            }

            Logger.Log(Resource_Definitions.Resources.MSG_DEACTIVATION_SUCCESS);
        }

        internal bool ClearFiles()
        {
            // When only the key path is known, the license file is taken to sit beside it as
            // lf.licx; for example, 'C:\lic\key.txt' gives 'C:\lic\lf.licx'.
            if (String.IsNullOrEmpty(m_licPath) &&
                !String.IsNullOrEmpty(m_keyPath)
               )
            {
                int index = m_keyPath.LastIndexOf('\\');
                // A path with no backslash, or with one only at index 0, yields just the bare file
                // name, which resolves against the current directory.
                if (index > 0)
                {
                    m_licPath = String.Format("{0}\\{1}",
                                              m_keyPath.Substring(0, index),
                                              "lf.licx");
                }
                else
                {
                    m_licPath = "lf.licx";
                }
            }
            else
            {
                // In the reverse case, the key file is taken to be ActivationKey in the license
                // file's directory.
                if (String.IsNullOrEmpty(m_keyPath) &&
                    !String.IsNullOrEmpty(m_licPath)
                   )
                {
                    int index = m_licPath.LastIndexOf('\\');
                    if (index > 0)
                    {
                        m_keyPath = String.Format("{0}\\{1}",
                                                  m_licPath.Substring(0, index),
                                                  "ActivationKey");
                    }
                    else
                    {
                        m_keyPath = "ActivationKey";
                    }
                }
            }

            // Both deletions are attempted even if the first one fails, and the method returns
            // true only if both succeed.
            bool success = true;
            if (!Utils.SafeDeleteFile(m_keyPath))
            {
                success = false;
            }
            if (!Utils.SafeDeleteFile(m_licPath))
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// The client is set to null after closing, so a second call does nothing.
        /// </summary>
        internal void Close()
        {
            if (m_client != null)
            {
                m_client.Close();
                m_client = null;
            }
        }
    }
}
