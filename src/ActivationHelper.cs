using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Configuration;

using Microsoft.Win32;

using ActivationTool.ActivationService;
using ActivationTool.Resource_Definitions;

namespace ActivationTool
{
	/// <summary>
	/// Helper class that encapsulates a complete activation request.
	/// </summary>
	class ActivationHelper
	{
		#region Members

		/// <summary>
		/// RPC proxy.
		/// </summary>
		ActivationServiceClient m_client;

		/// <summary>
		/// Base64-encoded 3DES encrypted key.
		/// </summary>
		string m_encryptedKey;

		/// <summary>
		/// Unencrypted activation key.
		/// </summary>
		string m_activationKey;

		/// <summary>
		/// Host fingerprint.
		/// </summary>
		string m_fingerprint;

		/// <summary>
		/// Host ID.
		/// </summary>
		string m_hostID;

		/// <summary>
		/// File path where license file(s) should be written.
		/// </summary>
		string m_licPath;

		/// <summary>
		/// File path where key file(s) should be written.
		/// </summary>
		string m_keyPath;

		/// <summary>
		/// Product class (predefined for LFS).
		/// </summary>
		string m_productClass;

		/// <summary>
		/// Version (predefined for LFS).
		/// </summary>
		string m_version;

		/// <summary>
		/// Activation success message (generic or special message, for example, if LFS is restarted).
		/// </summary>
		string m_successMessage;

		/// <summary>
		/// License file writer.
		/// </summary>
		StreamWriter m_licWriter;

		/// <summary>
		/// Key file writer.
		/// </summary>
		StreamWriter m_keyWriter;

		/// <summary>
		/// Flag to indicate whether the new license file was already created.
		/// </summary>
		bool m_bLicFileCreated;

		/// <summary>
		/// Flag to indicate whether the new key file was already created.
		/// </summary>
		bool m_bKeyFileCreated;

		/// <summary>
		/// Flag to indicate whether or not to save the activation key
		/// </summary>
		bool m_bSaveKey;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the ActivationHelper class.
		/// </summary>
		internal ActivationHelper( )
		{
			// Starts with the generic success text; LFSLicenseUpdated replaces it only after a
			// license server reload has run.
			m_successMessage = Resources.MSG_ACTIVATION_SUCCESS;
			// A key file is written by default; only an explicit SaveKey = false skips the key
			// path checks and the key writer.
			m_bSaveKey = true;
		}

		#endregion

		#region Properties

		internal string EncryptedKey
		{
			get { return m_encryptedKey; }
			set { m_encryptedKey = value; }
		}

		internal string ActivationKey
		{
			get { return m_activationKey; }
			set { m_activationKey = value; }
		}

		internal string ProductClass
		{
			get { return m_productClass; }
			set { m_productClass = value; }
		}

		internal string Version
		{
			get { return m_version; }
			set { m_version = value; }
		}

		internal string HostFingerprint
		{
			get { return m_fingerprint; }
			set { m_fingerprint = value; }
		}

		internal string HostID
		{
			get { return m_hostID; }
			set { m_hostID = value; }
		}

		internal string LicensePath
		{
			get { return m_licPath; }
			set { m_licPath = value; }
		}

		internal string KeyPath
		{
			get { return m_keyPath; }
			set { m_keyPath = value; }
		}

		internal string SuccessMessage
		{
			get { return m_successMessage; }
		}

		internal bool SaveKey
		{
			get { return m_bSaveKey; }
			set { m_bSaveKey = value; }
		}

		#endregion

		#region Activation

		/// <summary>
		/// Activates the product or returns the exception that caused activation to fail.
		/// If the activation process failed, cleans up any files that were created.
		/// </summary>
		internal void Activate()
		{
			// Validate opens the output files, so any failure after it has to go through
			// Close(false) to delete the partly written files.
			try
			{
				Validate();
				GetMachineInfo();
				ActivateProduct();
			}
			catch(Exception x)
			{
				Logger.Log(string.Format(Resources.ERR_ACTIVATION_FAILED, x.Message));
				Close(false);
				// Rethrowing with "throw x" resets the stack trace; callers only use the message.
				throw x;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Displays a Yes/No prompt asking whether to overwrite the existing file at the given path.
		/// </summary>
		/// <param name="path">Path to the file that will be overwritten.</param>
		internal void DoOverwritePrompt(string path)
		{
			if(MessageBox.Show(string.Format(Resources.PROMPT_OVERWRITE_FILE, path), Resources.CAPTION_CONFIRM_OVERWRITE, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
			{
				throw new Exception(Resources.ERR_PATH_NOT_EMPTY);
			}
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		internal void Validate()
		{
			// Either key form is enough, but a license path is always required because the license
			// file is always written.
			if(
				(string.IsNullOrEmpty(m_activationKey) && string.IsNullOrEmpty(m_encryptedKey)) ||
				string.IsNullOrEmpty(m_licPath)
			)
			{
				throw new Exception(Resources.ERR_MISSING_DATA);
			}

			// For these fingerprint kinds the host ID is cleared and neither value is
			// format-checked here.
			if(Utils.IsRicohFingerprint(m_fingerprint) || Utils.IsSamsungFingerprint(m_fingerprint))
			{
				// Some products do not have valid host ID strings.
				m_hostID = string.Empty;
			}
			else
			{
				if(!string.IsNullOrEmpty(m_fingerprint) && !Fingerprint.IsValidFingerprint(m_fingerprint))
				{
					throw new Exception(Resources.ERR_INVALID_FINGERPRINT);
				}
				if(!string.IsNullOrEmpty(m_hostID) && !Utils.IsValidHostId(m_hostID))
				{
					throw new Exception(Resources.ERR_INVALID_HOSTID);
				}
			}

			string licPath;
			if(!Utils.TryGetLicPath(m_licPath, out licPath) || !Utils.ValidateFilePath(licPath))
			{
				Logger.Log(string.Format(Resources.ERR_INVALID_FILE_PATH, m_licPath));
				throw new Exception(Resources.ERR_INVALID_PATH);
			}

			// Parent is null for a root path, which is rejected as an invalid path.
			string licFolder = Directory.GetParent(licPath)?.FullName;
			if(licFolder == null || !Utils.ValidateFolder(licFolder))
			{
				Logger.Log(string.Format(Resources.ERR_INVALID_FILE_PATH, m_licPath));
				throw new Exception(Resources.ERR_INVALID_PATH);
			}
			if(!Directory.Exists(licFolder))
			{
				Directory.CreateDirectory(licFolder);
			}

			// Without a key file the writer opens m_licPath as given, not the resolved licPath,
			// and no overwrite prompt is shown.
			if(!SaveKey)
			{
				// if a key file is not needed, do not write the key file and do not check if the key file path can be valid
				if (!CommandlineArgs.Overwrite && File.Exists(m_licPath))
				{
					throw new Exception(Resources.ERR_PATH_NOT_EMPTY);
				}
				m_licWriter = new StreamWriter(m_licPath);
				m_bLicFileCreated = true;
			}
			else
			{
				string keyPath;
				if(!Utils.TryGetKeyPath(m_keyPath, licFolder, out keyPath) || !Utils.ValidateFilePath(keyPath))
				{
					Logger.Log(string.Format(Resources.ERR_INVALID_FILE_PATH, m_keyPath));
					throw new Exception(Resources.ERR_INVALID_PATH);
				}
				string keyFolder = Directory.GetParent(keyPath)?.FullName;
				if(keyFolder == null || !Utils.ValidateFolder(keyFolder))
				{
					Logger.Log(string.Format(Resources.ERR_INVALID_FILE_PATH, m_keyPath));
					throw new Exception(Resources.ERR_INVALID_PATH);
				}
				if(!Directory.Exists(keyFolder))
				{
					Directory.CreateDirectory(keyFolder);
				}

				// A directory at the target path also counts as existing, because StreamWriter
				// cannot replace a directory.
				bool bLicPathExists = (Directory.Exists(licPath) || File.Exists(licPath));
				bool bKeyPathExists = (Directory.Exists(keyPath) || File.Exists(keyPath));
				if(!CommandlineArgs.Overwrite && (bLicPathExists || bKeyPathExists))
				{
					// A silent run can't ask the user, so an existing file without Overwrite is an
					// error.
					if(CommandlineArgs.Silent)
					{
						throw new Exception(Resources.ERR_PATH_NOT_EMPTY);
					}
					else
					{
						if(bLicPathExists)
						{
							// Declining either prompt throws, which stops activation before any
							// file is opened.
							DoOverwritePrompt(licPath);
						}
						if(bKeyPathExists)
						{
							DoOverwritePrompt(keyPath);
						}
					}
				}

				// Both files are created (truncated) here, before the service call; the flags let
				// Close(false) remove them if activation fails later.
				m_licWriter = new StreamWriter(licPath);
				m_licPath = licPath;
				m_bLicFileCreated = true;
				m_keyWriter = new StreamWriter(keyPath);
				m_keyPath = keyPath;
				m_bKeyFileCreated = true;
			}

			// The client is created last so a validation failure never leaves an open connection
			// behind.
			m_client = Utils.InstantiateActivationClient();
		}

		/// <summary>
		/// Queries for and validates host finger print and host ID.
		/// </summary>
		internal void GetMachineInfo()
		{
			// With neither value supplied, both are read from this machine; a fingerprint given
			// without a host ID is accepted only for the special fingerprint kinds.
			if(string.IsNullOrEmpty(m_fingerprint) && string.IsNullOrEmpty(m_hostID))
			{
				int fingerprintVersion;

				// fingerprint version is specified
				if(CommandlineArgs.FingerprintVersion.HasValue)
				{
					fingerprintVersion = CommandlineArgs.FingerprintVersion.Value;
				}
				// the product version determines the fingerprint version
				else if(
					!string.IsNullOrEmpty(m_productClass) &&
					!string.IsNullOrEmpty(m_version)
				)
				{
					// new Version throws FormatException on a malformed version string, which
					// Activate reports as a failure.
					fingerprintVersion = Fingerprint.GetFingerprintVersion(m_productClass, new Version(m_version));
				}
				else
				{
					// Version 2 is the default when neither the command line nor the product class
					// and version decide it.
					fingerprintVersion = 2;
				}

				switch(fingerprintVersion)
				{
					case 1:
						m_fingerprint = MachineInfo1.HostFingerprint;
						m_hostID = MachineInfo1.HostID;
						break;
					case 2:
						m_fingerprint = MachineInfo2.HostFingerprint;
						m_hostID = MachineInfo2.HostID;
						break;
					default:
						throw new Exception(Resources.ERR_MISSING_DATA);
				}
			}
			else if(!string.IsNullOrEmpty(m_fingerprint))
			{
				if(Utils.IsRicohFingerprint(m_fingerprint) || Utils.IsSamsungFingerprint(m_fingerprint))
				{
					// Some products do not have valid host ID strings.
					m_hostID = string.Empty;
				}
				else if(!string.IsNullOrEmpty(m_hostID))
				{
					// All is well: a fingerprint/host ID pair was provided
				}
				else
				{
					throw new Exception(Resources.ERR_MISSING_DATA);
				}
			}
			else
			{
				throw new Exception(Resources.ERR_MISSING_DATA);
			}
		}


		/// <summary>
		/// Determines the license features mask as follows:
		/// - fetch from the commandline, if not available
		/// - fetch the default from the application config settings that have been set at kit generation time, if not available
		/// - default to 0 if not available or if TryParse failed.
		/// </summary>
		public static int GetLicenseFeaturesMask()
		{
			if(CommandlineArgs.LicenseFeaturesMask.HasValue)
			{
				return CommandlineArgs.LicenseFeaturesMask.Value;
			}

			System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

			int featuresMask;
			// A missing or non-numeric DefaultFeaturesMask setting falls through to 0 instead of
			// failing.
			if(config.AppSettings.Settings["DefaultFeaturesMask"] != null &&
			   Int32.TryParse(config.AppSettings.Settings["DefaultFeaturesMask"].Value, out featuresMask) == true)
			{
				return featuresMask;
			}

			return 0;
		}


		/// <summary>
		/// Handles the entire activation process.
		/// This is a server-side activation.
		/// </summary>
		internal void ActivateProduct()
		{
			object[] objs = null;
			string str;
			int iStartPos;
			StringBuilder sb;

			if(CommandlineArgs.ToolMode == ToolMode.Reactivation)
			{
				// An encrypted key takes precedence over a plain key in reactivation mode.
				bool bReactivate = !string.IsNullOrEmpty(m_encryptedKey);
				// Force logging here in case this succeeds
				Logger.Log(string.Format(Resources.MSG_ACTIVATION_ATTEMPT, 
					bReactivate ? m_encryptedKey : m_activationKey, m_fingerprint, m_hostID, m_licPath));

				if(bReactivate)
				{
					objs = m_client.ReactivateWithMask(
						m_encryptedKey,
						m_fingerprint.ToUpper(),
						m_hostID.ToLower().Replace(':', '-'),
						LocalizationHelper.CultureInfo.Name,
						ActivationHelper.GetLicenseFeaturesMask());
				}
				else if(!string.IsNullOrEmpty(m_activationKey))
				{
					objs = m_client.ActivateWithMask(
						m_activationKey,
						string.IsNullOrEmpty(m_productClass) ? null : m_productClass,
						string.IsNullOrEmpty(m_version) ? null : m_version,
						m_fingerprint.ToUpper(),
						m_hostID.ToLower().Replace(':', '-'),
						LocalizationHelper.CultureInfo.Name,
						ActivationHelper.GetLicenseFeaturesMask());
				}
				else
				{
					throw new Exception(Resources.ERR_MISSING_DATA);
				}
			}
			else
			{
				// Force logging here in case this succeeds
				Logger.Log(string.Format(Resources.MSG_ACTIVATION_ATTEMPT, 
					m_activationKey, m_fingerprint, m_hostID, m_licPath));

				if(!string.IsNullOrEmpty(m_activationKey))
				{
					objs = m_client.ActivateWithMask(
						m_activationKey,
						string.IsNullOrEmpty(m_productClass) ? null : m_productClass,
						string.IsNullOrEmpty(m_version) ? null : m_version,
						m_fingerprint.ToUpper(),
						m_hostID.ToLower().Replace(':', '-'),
						LocalizationHelper.CultureInfo.Name,
						ActivationHelper.GetLicenseFeaturesMask());
				}
				else
				{
					throw new Exception(Resources.ERR_MISSING_DATA);
				}
			}
			
			if(objs == null || objs.Length == 0)
			{
				throw new Exception(Resources.ERR_NO_LICENSE);
			}

			str = (string)objs[0];
			// Anything before the first <Site or <IssuerDefinition element is dropped and a fresh
			// UTF-8 XML declaration is prepended.
			iStartPos = str.IndexOf("<Site ");
			if(iStartPos == -1)
			{
				iStartPos = str.IndexOf("<IssuerDefinition ");
				if(iStartPos == -1)
				{
					throw new Exception(Resources.ERR_INVALID_LICENSE);
				}
			}

			sb = new StringBuilder();
			sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			sb.Append(str.Substring(iStartPos));

			m_licWriter.Write(sb.ToString());
			if (m_keyWriter != null)
			{
				// After a reactivation with only an encrypted key, m_activationKey may be empty,
				// so the key file can be written empty.
				m_keyWriter.Write(m_activationKey);
			}

			// Files are closed as successful before the reload so that the license server reads
			// the complete license file.
			Close(true);

			// Version must parse here; a null or malformed Version throws after the files are
			// already kept.
			if(ProductClass == "SERVER" && new Version(Version) >= new Version(8, 2))
			{
				LFSLicenseUpdated();
			}
			Logger.Log(m_successMessage);
		}

		private void LFSLicenseUpdated()
		{
			string licDirectory = null;
			// lfs.exe is expected in the same folder as the license file; with no backslash the
			// path becomes "\lfs.exe".
			int licFileSeparator = m_licPath.LastIndexOf('\\');
			if(licFileSeparator > 0)
			{
				licDirectory = m_licPath.Substring(0, licFileSeparator);
			}
			string lfsPath = string.Format(@"{0}\lfs.exe", licDirectory);
			string strFullLfsPath = null;
			try
			{
				strFullLfsPath = Path.GetFullPath(lfsPath);
			}
			catch
			{
				throw new ArgumentException(string.Format(Resources.ERR_INVALID_FILE_PATH, lfsPath));
			}
			// The checks reject paths that resolve to another file name or to a UNC share before
			// anything is started.
			if(Path.GetFileName(strFullLfsPath).ToLower() != "lfs.exe")
			{
				throw new ArgumentException(string.Format(Resources.ERR_INVALID_FILE_PATH, lfsPath));
			}
			if(strFullLfsPath.StartsWith(@"\\"))
			{
				throw new ArgumentException(string.Format(Resources.ERR_INVALID_FILE_PATH, lfsPath));
			}
			// Having no lfs.exe next to the license file is not an error; activation is still a
			// success without a reload.
			if(!File.Exists(strFullLfsPath))
			{
				return;
			}

			string strRegLfs = null;
			// When the service key is missing, the reload still runs; only a present key with an
			// empty or different ImagePath prevents it.
			RegistryKey rkLfs = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\LFS");
			if(rkLfs != null)
			{
				strRegLfs = (string)(rkLfs.GetValue("ImagePath"));
				rkLfs.Close();
				if(string.IsNullOrEmpty(strRegLfs))	// LFS is not running on this machine, do nothing
				{
					return;
				}
				else
				{
					if(strRegLfs[0] == '"') // value for upgrade system is in double quote ""
					{
						// This assumes a matching closing quote; a leading quote is stripped along
						// with the last character.
						strRegLfs = strRegLfs.Substring(1, strRegLfs.Length - 2);
					}
					// The comparison uses the unresolved lfsPath, so a relative or differently
					// written path will not match.
					if(lfsPath.ToUpper() != strRegLfs.ToUpper())	// licPath is not the same as LFS being used, don't update license
					{
						return;
					}
				}
			}

			Process proc = Process.Start(string.Format("\"{0}\"", strFullLfsPath), "-reloadlicense");
			// Waits for the reload to finish so the success message reflects a completed reload.
			proc.WaitForExit();

			m_successMessage = Resources.MSG_ACTIVATION_SUCCESS_WITH_RELOAD;
		}

		/// <summary>
		/// Closes streams and connections after an activation has been attempted. Cleans up any
		/// empty or invalid files created if the activation process failed.
		/// </summary>
		/// <param name="bSucceeded">Flag specifying whether the activation process succeeded.
		/// If the process failed, will clean up empty or invalid files.</param>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		internal void Close(bool bSucceeded)
		{
			if(m_licWriter != null)
			{
				m_licWriter.Close();
				m_licWriter = null;
			}

			if(m_keyWriter != null)
			{
				m_keyWriter.Close();
				m_keyWriter = null;
			}

			if(m_client != null)
			{
				m_client.Close();
				m_client = null;
			}

			// On failure only files this instance created are deleted, so files that existed
			// before and were never opened stay untouched.
			if(!bSucceeded)
			{
					if(m_bKeyFileCreated)
						Utils.SafeDeleteFile(m_keyPath);
					if(m_bLicFileCreated)
						Utils.SafeDeleteFile(m_licPath);
			}
		}
		#endregion

		#region Static helper methods

		internal static KeyClassAndVersions QueryKeyInfo( string activationKey )
		{
			ActivationServiceClient client = null;
			try
			{
				// A short-lived client is used because this lookup needs no ActivationHelper
				// state.
				client = Utils.InstantiateActivationClient();
				return client.LookupProductClassAndVersions(activationKey);
			}
			finally
			{
				if(client != null)
				{
					client.Close();
				}
			}
		}

		#endregion
	}
}
