using System;
using System.Windows.Forms;

using ActivationTool.Resource_Definitions;

namespace ActivationTool.Forms
{
    /// <summary>
    /// Says that activation is under way and runs it once shown. It runs on the window's own
    /// thread, so the helper's overwrite prompt can be shown. The result is OK on success only.
    /// </summary>
    internal partial class ActivationInProgressDialog : Form
    {
        private ActivationHelper m_helper;

        internal ActivationInProgressDialog(ActivationHelper helper)
        {
            InitializeComponent();
            m_helper = helper;
        }

        private void ActivationInProgressDialog_Shown(object sender, EventArgs e)
        {
            Refresh();
            try
            {
                m_helper.Activate();
                if (!CommandlineArgs.CloseOnSuccess)
                {
                    LocalizationHelper.ShowMessage(this, m_helper.SuccessMessage, Resources.CAPTION_ACTIVATION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception x)
            {
                LocalizationHelper.ShowMessage(this, x.Message, Resources.CAPTION_ACTIVATION_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Cancel;
            }
            Close();
        }
    }
}
