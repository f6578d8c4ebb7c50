/*
 * Starts the real program with its windows and drives it as a user would through the fixture's
 * helpers: wait for a window by title, type text, send named keys, and answer a message box by
 * title. Each test follows one path through the activation form, the progress dialog or the
 * deactivation prompt, then checks the exit code, the recorded requests and the licence file.
 * Where requests matter, the steps run inside RequestsDuring, so the record covers exactly the
 * calls made while those windows were up.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ActivationTool.Tests
{
    /// <summary>
    /// The jobs with windows, run as the built program under the test run's X display and
    /// answered from the keyboard. Every message box is answered, none waited on.
    /// </summary>
    [Collection("Tool")]
    public class WindowJobsTests
    {
        readonly ToolFixture m_tool;

        public WindowJobsTests(ToolFixture tool)
        {
            m_tool = tool;
        }

        [Fact]
        public void TheFullFormShowsTheRefusalAndCancelExits()
        {
            string licPath = Path.Combine(m_tool.NewFolder(), "lf.licx");
            Process tool = null;
            string requests = m_tool.RequestsDuring(() =>
            {
                tool = m_tool.StartTool(m_tool.Exe);
                // Focus starts in the key box, tab index 0, so typing fills in the key; three Tabs
                // step past the fingerprint and host ID boxes to the licence path.
                string form = m_tool.WaitForWindow("Product Activation");
                m_tool.Type(form, "FK-1");
                m_tool.Keys(form, "Tab Tab Tab");
                m_tool.Type(form, licPath);
                // Return presses the form's accept button, Activate.
                m_tool.Keys(form, "Return");
                // The refusal is answered and the form stays open.
                m_tool.Answer("Activation Error", "Return");
                // Clicking the key field returns focus to the form, so Escape reaches its cancel
                // button.
                m_tool.ClickKeyField(form);
                m_tool.Keys(form, "Escape");
                // Cancelling after a refusal exits -2.
                Assert.Equal(-2, ToolFixture.Exit(tool));
            });
            Assert.Contains("<activationKey>FK-1</activationKey>", requests);
            // No licence was written.
            Assert.False(File.Exists(licPath));
        }

        /// <summary>
        /// -current takes the fingerprint and host ID rows out and closes up the space they had;
        /// the other fields come from the command line.
        /// </summary>
        [Fact]
        public void TheCurrentMachineFormHasNoFingerprintRowsAndStartsFromTheCommandLine()
        {
            Process full = m_tool.StartTool(m_tool.Exe);
            string fullForm = m_tool.WaitForWindow("Product Activation");
            // The full form's height is taken first as the reference.
            int fullHeight = m_tool.WindowHeight(fullForm);
            m_tool.Keys(fullForm, "Escape");
            Assert.Equal(-2, ToolFixture.Exit(full));

            string licPath = Path.Combine(m_tool.NewFolder(), "lf.licx");
            Process tool = null;
            string requests = m_tool.RequestsDuring(() =>
            {
                tool = m_tool.StartTool(m_tool.Exe, "-current", "-key", "CK-1", "-licpath", licPath);
                string form = m_tool.WaitForWindow("Product Activation");
                int height = m_tool.WindowHeight(form);
                // The designer's rows sit 26 pixels apart, so removing two rows shrinks the form
                // by about 52, inside the allowed range of 40 to 80.
                Assert.InRange(fullHeight - height, 2 * 20, 2 * 40);
                // Key and path come from the command line, so Return submits at once.
                m_tool.Keys(form, "Return");
                m_tool.Answer("Activation Error", "Return");
                m_tool.ClickKeyField(form);
                m_tool.Keys(form, "Escape");
                Assert.Equal(-2, ToolFixture.Exit(tool));
            });
            Assert.Contains("<activationKey>CK-1</activationKey>", requests);
        }

        [Fact]
        public void TheProgressDialogShowsTheRefusal()
        {
            string licPath = Path.Combine(m_tool.NewFolder(), "lf.licx");
            string requests = m_tool.RequestsDuring(() =>
            {
                // -noui without -silent shows a progress dialog, and the refusal still arrives as
                // a message box.
                Process tool = m_tool.StartTool(m_tool.Exe, "-noui", "-key", "NK-1", "-licpath", licPath);
                m_tool.Answer("Activation Error", "Return");
                Assert.Equal(-2, ToolFixture.Exit(tool));
            });
            Assert.Contains("<activationKey>NK-1</activationKey>", requests);
            Assert.False(File.Exists(licPath));
        }

        /// <summary>
        /// With -recoveronerror the refusal is followed by the retry message and the full form.
        /// </summary>
        [Fact]
        public void RecoverOnErrorOpensTheFullForm()
        {
            string licPath = Path.Combine(m_tool.NewFolder(), "lf.licx");
            // This first refusal happens before recording starts, so only the form's own
            // submission is checked below.
            Process tool = m_tool.StartTool(m_tool.Exe, "-noui", "-recoveronerror", "-key", "RK-1", "-licpath", licPath);
            // First the refusal is answered, then the retry message.
            m_tool.Answer("Activation Error", "Return");
            m_tool.Answer("Activation Error", "Return");
            string form = m_tool.WaitForWindow("Product Activation");
            string requests = m_tool.RequestsDuring(() =>
            {
                // The form opens with the key already filled in, so Return alone sends RK-1 again.
                m_tool.ClickKeyField(form);
                m_tool.Keys(form, "Return");
                m_tool.Answer("Activation Error", "Return");
            });
            Assert.Contains("<activationKey>RK-1</activationKey>", requests);
            m_tool.ClickKeyField(form);
            m_tool.Keys(form, "Escape");
            Assert.Equal(-2, ToolFixture.Exit(tool));
        }

        /// <summary>
        /// The refusal asks to abort, retry or ignore: Abort exits -3, Retry asks the service
        /// again, Ignore exits -4.
        /// </summary>
        [Theory]
        [InlineData("Return", -3, 1)]
        [InlineData("Tab Tab Return", -4, 1)]
        [InlineData("Tab Return", -3, 2)]
        public void DeactivationAsksToAbortRetryOrIgnore(string answer, int exitCode, int calls)
        {
            string requests = m_tool.RequestsDuring(() =>
            {
                Process tool = m_tool.StartTool(m_tool.Exe, "-deactivate", "-key", "DK-9");
                // Return takes the default button, Abort; each Tab moves one button along, so Tab
                // Return is Retry and Tab Tab Return is Ignore.
                m_tool.Answer("Deactivation Error", answer);
                if (calls == 2)
                {
                    // After a retry, the second refusal is aborted with Return.
                    m_tool.Answer("Deactivation Error", "Return");
                }
                Assert.Equal(exitCode, ToolFixture.Exit(tool));
            });
            // Splitting on the operation name gives one more piece than there are occurrences, so
            // subtracting 1 counts the Deactivate2 calls; two calls, for example, give three
            // pieces.
            Assert.Equal(calls, requests.Split(new[] { "IActivationService/Deactivate2" }, System.StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void AnExistingLicenceIsKeptWhenOverwriteIsDeclined()
        {
            string licPath = Path.Combine(m_tool.NewFolder(), "lf.licx");
            File.WriteAllText(licPath, "old licence");
            string requests = m_tool.RequestsDuring(() =>
            {
                Process tool = m_tool.StartTool(m_tool.Exe, "-noui", "-key", "OK-1", "-licpath", licPath);
                // Tab Return picks the second button, which declines the overwrite.
                m_tool.Answer("Confirm Overwrite", "Tab Return");
                // Declining is followed by an error message, and the tool exits -2.
                m_tool.Answer("Activation Error", "Return");
                Assert.Equal(-2, ToolFixture.Exit(tool));
            });
            // No request was made and the old content stays.
            Assert.Equal("", requests);
            Assert.Equal("old licence", File.ReadAllText(licPath));
        }
    }
}
