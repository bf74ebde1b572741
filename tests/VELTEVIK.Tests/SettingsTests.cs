/*
 * Tests drive the settings form by setting its port text and auto-start box and clicking save,
 * then check the config file and the value stored under appfileName in Utility.registry. Every
 * test uses the same form object, so what one save leaves behind is what the next test starts
 * with.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SoldeTo;
using Xunit;

namespace VELTEVIK.Tests
{
    /// <summary>
    /// The settings window as the program creates it at the start.
    /// </summary>
    [Collection("agent")]
    public class SettingsTests
    {
        /// <summary>
        /// Taken from global.formSetting, so each test instance works on the same form, not a new
        /// one.
        /// </summary>
        readonly Form settings = global.formSetting;

        public SettingsTests(AgentFixture agent)
        {
            settings.Show();
        }

        string[] Save(string port, bool autoStart)
        {
            settings.Controls["txtPort"].Text = port;
            ((CheckBox)settings.Controls["chkAutoStart"]).Checked = autoStart;
            ((Button)settings.Controls["btnSave"]).PerformClick();
            // Save returns the file as it stands after the click.
            return File.ReadAllLines(Application.StartupPath + "\\" + Utility.appfileName + ".conf");
        }

        [Fact]
        public void SaveWritesTheFileAndTheRunKey()
        {
            // Skip(1) drops the header, and Take(2) keeps the port and auto-start lines.
            Assert.Equal(new[] { "Port:15000", "AutoStart:1" }, Save("15000", true).Skip(1).Take(2));
            // The stored value must be the path of the assembly that holds FrmAbout.
            Assert.Equal(typeof(FrmAbout).Assembly.Location, Utility.registry.GetValue(Utility.appfileName));
        }

        [Fact]
        public void BadPortComesBackAs14820()
        {
            // A port that is not a number must be reset to 14820 in both the file and the text
            // box.
            Assert.Equal("Port:14820", Save("port", true)[1]);
            Assert.Equal("14820", settings.Controls["txtPort"].Text);
        }

        [Fact]
        public void StartAtLogonOffRemovesTheRunKeyValue()
        {
            // Saving with auto-start on first makes sure the value exists, so the null below shows
            // it was removed.
            Save("14820", true);
            Save("14820", false);
            Assert.Null(Utility.registry.GetValue(Utility.appfileName));
        }

        [Fact]
        public void WaitWindowClosesHoweverShortTheWork()
        {
            settings.Hide();
            // The wait window is shown with settings as its owner and closed at once; after a
            // second no FrmLoading may stay open and settings must be enabled again.
            WaitWnd.WaitWndFun wait = new WaitWnd.WaitWndFun();
            wait.Show(settings);
            wait.Close();
            Thread.Sleep(1000);
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), form => form is FrmLoading);
            Assert.True(settings.Enabled);
        }
    }
}
