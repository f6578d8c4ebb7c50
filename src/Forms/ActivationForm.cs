using System;
using System.Windows.Forms;

using ActivationTool.Resource_Definitions;

namespace ActivationTool.Forms
{
    /// <summary>
    /// Activation form. In full mode the fingerprint and host ID of the machine to activate can be
    /// entered; otherwise this machine is activated. The fields start from the command line.
    /// </summary>
    internal partial class ActivationForm : Form
    {
        internal ActivationForm(bool fullmode)
        {
            InitializeComponent();

            textBoxKey.Text = CommandlineArgs.ActivationKey;
            textBoxLicPath.Text = CommandlineArgs.LicensePath;
            textBoxKeyPath.Text = CommandlineArgs.KeyPath;

            if (!fullmode)
            {
                FormUtils.RemoveOption(new Control[] { labelFingerprint, textBoxFingerprint, labelHostID, textBoxHostID });
            }
            if (CommandlineArgs.NoKeyFile)
            {
                FormUtils.RemoveOption(new Control[] { labelKeyPath, textBoxKeyPath });
            }
        }

        /// <summary>
        /// Activates with the entered values; a failure is shown and the form stays open for
        /// another try.
        /// </summary>
        private void buttonActivate_Click(object sender, EventArgs e)
        {
            ActivationHelper helper = new ActivationHelper();
            helper.ActivationKey = textBoxKey.Text;
            helper.HostFingerprint = textBoxFingerprint.Text;
            helper.HostID = textBoxHostID.Text;
            helper.LicensePath = textBoxLicPath.Text;
            helper.KeyPath = textBoxKeyPath.Text;
            helper.ProductClass = CommandlineArgs.ProductClass;
            helper.Version = CommandlineArgs.Version;
            helper.SaveKey = !CommandlineArgs.NoKeyFile;

            try
            {
                helper.Activate();
            }
            catch (Exception x)
            {
                LocalizationHelper.ShowMessage(this, x.Message, Resources.CAPTION_ACTIVATION_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (!CommandlineArgs.CloseOnSuccess)
            {
                LocalizationHelper.ShowMessage(this, helper.SuccessMessage, Resources.CAPTION_ACTIVATION, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
