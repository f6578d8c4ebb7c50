using System;
using System.Windows.Forms;
using System.Xml;

using ActivationTool.Forms;
using ActivationTool.Resource_Definitions;

namespace ActivationTool
{
	/// <summary>
	/// Main tool class.
	/// </summary>
	static class Program
	{
		#region Result Constants

		/// <summary>
		/// Values are the process exit codes; non-zero always means failure and each negative value
		/// marks a different cause.
		/// </summary>
		const int Success = 0;
		const int ArgumentError = -1;
		const int ActivationError = -2;
		const int DeactivationAborted = -3;
		const int DeactivationSkipped = -4;
		const int ErrorUnknown = -5;
		const int LoggingFailure = -6;
		const int InvalidKey = -7;

		#endregion

		#region Main

		/// <summary>
		/// Main entry point for the tool.
		/// </summary>
		/// <param name="args">Commandline arguments</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails" )]
		[STAThread]
		static int Main( string[] args )
		{
			int result = ErrorUnknown;

			try
			{
				// Argument parsing.
				CommandlineArgs.Parse( args );

				LocalizationHelper.Init();

				Logger.Init();
				
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault( false );

				// Argument, culture and logger setup must run first; RunTool and both helpers read
				// CommandlineArgs and log through Logger.
				result = RunTool( CommandlineArgs.ToolMode );

				return result;
			}
			catch( ArgumentException )
			{
				result = ArgumentError;
				return result;
			}
			catch( LogfileException )
			{
				// A logging failure skips the exit log entry in finally, because writing to the
				// log would fail again.
				result = LoggingFailure;
				return result;
			}
			catch( Exception )
			{
				result = ErrorUnknown;
				return result;
			}
			finally
			{
				if(result != LoggingFailure)
				{
					// After an earlier error the log may be opened here for the first time; if
					// it cannot be, that error's result stands.
					try
					{
						Logger.Log(string.Format(Resources.MSG_TOOL_EXIT, result));
					}
					catch( LogfileException )
					{
					}
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Runs the tool in the corresponding mode.
		/// </summary>
		/// <param name="toolMode">Mode in which to run the tool.</param>
		/// <returns>Result value of operation, to be returned by the entry method.</returns>
		static int RunTool(ToolMode toolMode)
		{
			switch(toolMode)
			{
				case ToolMode.Deactivation:
					return Deactivate();
				case ToolMode.Activation_NoUI:
				case ToolMode.Reactivation:
					return ActivateNoUI();
				case ToolMode.Activation_FullUI:
					return Activate(true);
				case ToolMode.Activation_PartialUI:
					return Activate(false);
				case ToolMode.KeyQuery:
					return QueryKey();
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Deactivates the product with the given activation key and fingerprint/host ID.
		/// </summary>
		/// <returns>Result value of operation, to be returned by the entry method.</returns>
		static int Deactivate()
		{
			DeactivationHelper helper = new DeactivationHelper();
			helper.ActivationKey = CommandlineArgs.ActivationKey;
			helper.EncryptedKey = CommandlineArgs.EncryptedKey;
			helper.LicensePath = CommandlineArgs.LicensePath;
			helper.KeyPath = CommandlineArgs.KeyPath;
			// A fingerprint without a host ID is passed on only for the special fingerprint kinds;
			// otherwise Fingerprints is left unset.
			if(!string.IsNullOrEmpty(CommandlineArgs.Fingerprint))
			{
				if(Utils.IsRicohFingerprint(CommandlineArgs.Fingerprint) || Utils.IsSamsungFingerprint(CommandlineArgs.Fingerprint))
				{
					helper.Fingerprints = new System.Collections.Generic.List<string>();
					helper.Fingerprints.Add(CommandlineArgs.Fingerprint);
					helper.HostID = string.Empty;
				}
				else if(!string.IsNullOrEmpty(CommandlineArgs.HostID))
				{
					helper.Fingerprints = new System.Collections.Generic.List<string>();
					helper.Fingerprints.Add(CommandlineArgs.Fingerprint);
					helper.HostID = CommandlineArgs.HostID;
				}
			}

			if(CommandlineArgs.Silent)
			{
				try
				{
					helper.Deactivate();
					return Success;
				}
				catch(Exception)
				{
					// In silent mode every deactivation failure is reported as skipped, not as
					// aborted.
					return DeactivationSkipped;
				}
			}
			else
			{
				DeactivationInProgressDialog dialog = new DeactivationInProgressDialog(helper);
				Application.Run( dialog );
				switch(dialog.DialogResult)
				{
					case DialogResult.OK:
						return Success;
					case DialogResult.Abort:
						return DeactivationAborted;
					case DialogResult.Ignore:
						return DeactivationSkipped;
					default:
						return ErrorUnknown;
				}
			}
		}

		/// <summary>
		/// Activates the product with the given activation key and fingerprint/host ID
		/// using a simple, full progress UI or no UI at all.
		/// 
		/// If the activation fails in UI mode and recoverOnError is true, switch to full UI mode.
		/// </summary>
		/// <returns>Result value of operation, to be returned by the entry method.</returns>
		static int ActivateNoUI()
		{
			ActivationHelper helper = new ActivationHelper();
			helper.EncryptedKey = CommandlineArgs.EncryptedKey;
			helper.ActivationKey = CommandlineArgs.ActivationKey;
			helper.HostFingerprint = CommandlineArgs.Fingerprint;
			helper.HostID = CommandlineArgs.HostID;
			helper.LicensePath = CommandlineArgs.LicensePath;
			helper.KeyPath = CommandlineArgs.KeyPath;
			helper.ProductClass = CommandlineArgs.ProductClass;
			helper.Version = CommandlineArgs.Version;
			helper.SaveKey = !CommandlineArgs.NoKeyFile;

			if(CommandlineArgs.Silent)
			{
				try
				{
					helper.Activate();
					return Success;
				}
				catch(Exception)
				{
					// Silent mode never retries with a UI; every exception becomes
					// ActivationError.
					return ActivationError;
				}
			}
			else
			{
				ActivationInProgressDialog dialog = new ActivationInProgressDialog(helper);
				Application.Run( dialog );
				if(dialog.DialogResult == DialogResult.OK)
				{
					return Success;
				}
				else
				{
					if(!CommandlineArgs.RecoverOnError)
					{
						return ActivationError;
					}
					
					LocalizationHelper.ShowMessage(
						Resources.MSG_RETRY_ACTIVATION,
						Resources.CAPTION_ACTIVATION_ERROR,
						MessageBoxButtons.OK,
						MessageBoxIcon.None
					);

					// On request, a failed non-interactive activation falls back to the full
					// activation form, whose result becomes the exit code.
					return RunTool( ToolMode.Activation_FullUI);
				}
			}
		}

		/// <summary>
		/// Runs activation with a full activation UI with server URL and fingerprint entry.
		/// </summary>
		/// <returns>Result value of operation, to be returned by the entry method.</returns>
		static int Activate(bool fullmode)
		{
			ActivationForm activate = new ActivationForm( fullmode );
			Application.Run( activate );
			if(activate.DialogResult != DialogResult.OK)
				return ActivationError;
			
			return Success;
		}

		/// <summary>
		/// Queries the activation key for its class and version.
		/// </summary>
		/// <returns>Result value of operation, to be returned by the entry method.</returns>
		static int QueryKey()
		{
			try
			{
				ActivationService.KeyClassAndVersions keyClassAndVersions = ActivationHelper.QueryKeyInfo(CommandlineArgs.ActivationKey);
				
				// The service must return exactly a product class and a description, plus at least
				// one version; anything else counts as an invalid key.
				if( keyClassAndVersions.ProductClassAndDescription == null || 
					keyClassAndVersions.ProductClassAndDescription.Length != 2 ||
					keyClassAndVersions.AvailableVersions == null ||
					keyClassAndVersions.AvailableVersions.Length < 1)
				{
					throw new Exception( Resources.ERR_INVALID_ACTIVATION_KEY );
				}

				// The key info is written as indented XML to standard output so that calling
				// scripts can parse it.
				XmlTextWriter w = new XmlTextWriter(Console.Out);
				w.Formatting = Formatting.Indented;

				w.WriteStartElement( "KeyInfo" );
				w.WriteStartElement( "ProductClass" );
				w.WriteString( (string)keyClassAndVersions.ProductClassAndDescription[0] );
				w.WriteEndElement();
				w.WriteStartElement( "Description" );
				w.WriteString( (string)keyClassAndVersions.ProductClassAndDescription[1] );
				w.WriteEndElement();
				w.WriteStartElement( "Versions" );

				for(int i=0; i<keyClassAndVersions.AvailableVersions.Length; ++i)
				{
					w.WriteStartElement("Version");
					w.WriteString( keyClassAndVersions.AvailableVersions[i].ToString() );
					w.WriteEndElement();
				}

				w.WriteEndElement();
				w.WriteEndElement( );

				w.Close();

				return Success;
			}
			catch(Exception e)
			{
				// Errors are printed on standard output as well, so callers should check the
				// InvalidKey exit code.
				Console.WriteLine(e.Message);
				return InvalidKey;
			}
		}
		#endregion
	}
}
