using System;
using System.Windows.Forms;
using RDNIDLib;
using RDNIDWRAPPER;
using SoldeTo;

namespace VELTEVIK
{
    /// <summary>
    /// The settings window: the port (used from the next start), start at logon and the automatic
    /// licence update, saved to SolsaDex.conf; and a licence update on demand.
    /// </summary>
    public partial class FrmSetting : Form
    {
        public FrmSetting()
        {
            InitializeComponent();
        }

        private void ShowSettings()
        {
            txtPort.Text = global.glport.ToString();
            chkAutoStart.Checked = global.glAutoRunApp == 1;
            chkAutoUpdateLicense.Checked = global.AutoUpdateLicense_Flag == 1;
        }

        private void FrmSetting_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
                ShowSettings();
        }

        /// <summary>
        /// Writes the file, reads it back so that its rules apply, and shows what was kept.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            string config = Application.StartupPath + "\\" + Utility.appfileName + ".conf";
            Utility.Saveconfig(config, txtPort.Text, chkAutoStart.Checked ? "1" : "0", chkAutoUpdateLicense.Checked ? "1" : "0");
            Utility.Readconfig(config);

            if (global.glAutoRunApp == 1)
                Utility.registry.SetValue(Utility.appfileName, System.Reflection.Assembly.GetExecutingAssembly().Location);
            else
                Utility.registry.DeleteValue(Utility.appfileName, false);
            ShowSettings();
        }

        private void btnUpdateLicense_Click(object sender, EventArgs e)
        {
            string licenseFile = Application.StartupPath + "\\RDNIDLib.DLW";
            WaitWnd.WaitWndFun wait = new WaitWnd.WaitWndFun();
            wait.Show(this);
            int code = RDDll.Getlicensefile(licenseFile);
            RDDll.CloseNIDLib();
            RDDll.OpenNIDLib(licenseFile);
            wait.Close();
            MessageBox.Show(this, RDERROR.getErrorMessage(code, RDERROR.Language.TH), Text);
        }

        private void FrmSetting_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
