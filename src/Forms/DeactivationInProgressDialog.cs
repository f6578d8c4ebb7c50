using System;
using System.Windows.Forms;

using ActivationTool.Resource_Definitions;

namespace ActivationTool.Forms
{
    /// <summary>
    /// Says that deactivation is under way and runs it once shown. A failure asks to abort, retry
    /// or ignore; the answer becomes the result, and Retry runs the deactivation again.
    /// </summary>
    internal partial class DeactivationInProgressDialog : Form
    {
        private DeactivationHelper m_helper;

        internal DeactivationInProgressDialog(DeactivationHelper helper)
        {
            InitializeComponent();
            m_helper = helper;
        }

        private void DeactivationInProgressDialog_Shown(object sender, EventArgs e)
        {
            Refresh();
            DialogResult result = DialogResult.Retry;
            while (result == DialogResult.Retry)
            {
                try
                {
                    m_helper.Deactivate();
                    if (!CommandlineArgs.CloseOnSuccess)
                    {
                        LocalizationHelper.ShowMessage(this, Resources.MSG_DEACTIVATION_SUCCESS, Resources.CAPTION_DEACTIVATION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    result = DialogResult.OK;
                }
                catch (Exception x)
                {
                    result = LocalizationHelper.ShowMessage(this, x.Message, Resources.CAPTION_DEACTIVATION_ERROR, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);
                }
            }
            DialogResult = result;
            Close();
        }
    }
}
