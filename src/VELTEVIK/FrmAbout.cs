/*
 * Starts the agent from the form's constructor and keeps it running in the tray with no visible
 * window. StartAgent works in a fixed order: settings file, licence download, library open,
 * WebSocket server, card monitor, and last the settings window and the first tray icon. The card
 * monitor calls OnCardStatusChange on its own background thread, which reaches the page through
 * the session kept in global. Exit from the tray menu takes these pieces down again, while closing
 * the window only hides it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RDNIDLib;
using SoldeTo;
using WebSocketSharp.Server;

namespace VELTEVIK
{
    /// <summary>
    /// The main form. It starts the agent (settings, card library, WebSocket server, card monitor)
    /// and runs it from the tray; the window itself is the About box and stays hidden until the
    /// tray menu asks for it.
    /// </summary>
    public partial class FrmAbout : Form
    {
        private WebSocketServer wssv;
        private bool libraryOpen;
        private IntPtr trayIcon = IntPtr.Zero;
        private bool showWindow = false;

        public FrmAbout()
        {
            InitializeComponent();
            lblProduct.Text = Utility.GetProductname() + " " + Utility.GetProductVersion();
            notifyIcon.Text = lblProduct.Text;
            StartAgent();
        }

        private void StartAgent()
        {
            // A missing file is written with defaults first, so that Readconfig has one to read.
            string config = Application.StartupPath + "\\" + Utility.appfileName + ".conf";
            if (!File.Exists(config))
                Utility.Createconfig(config);
            Utility.Readconfig(config);
            global.ZDDll_Exists = File.Exists(Application.StartupPath + "\\ZDNIDLib.dll");

            string licenseFile = Application.StartupPath + "\\RDNIDLib.DLW";
            // The download comes before OpenNIDLib, so the library opens with the new licence
            // file.
            if (global.AutoUpdateLicense_Flag == 1)
                RDDll.Getlicensefile(licenseFile);
            // Only a return of 0 counts as open; any other code shows the error icon.
            libraryOpen = RDDll.OpenNIDLib(licenseFile) == 0;

            // The port is read only here, so a port saved in the settings window takes effect on
            // the next start.
            wssv = new WebSocketServer("ws://localhost:" + global.glport);
            // WebSocketSharp runs this initializer for each new session, so global holds the
            // latest connected session.
            wssv.AddWebSocketService<webSocketBehavior.IDCardService>(Utility.path, service => global.gl_serviceIDCard = service);
            wssv.Start();

            global.gl_reader_list = new SpringCard.PCSC.SCardReaderList();
            global.gl_reader_list.StartMonitor(OnCardStatusChange);

            global.formSetting = new FrmSetting();
            UpdateTrayIcon(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by the card monitor when a card goes into or out of a reader. A connected page
        /// is told, and an inserted card is read at once when auto read is on and no read runs.
        /// </summary>
        private void OnCardStatusChange(string readerName, bool cardPresent)
        {
            // Read once into a local, so a session that replaces it during this call does not
            // switch targets.
            webSocketBehavior.IDCardService service = global.gl_serviceIDCard;
            if (!global.WebpageOnline || service == null)
                return;

            service.OnCardstatus(readerName, cardPresent ? 1 : 0);
            if (cardPresent && global.Autoread && !global.autoReading_flag && !service.readerBusy_flag)
            {
                // Set before the read, so that a card inserted elsewhere meanwhile is not read as
                // well.
                global.autoReading_flag = true;
                global.Global_Readername = readerName;
                service.onAutoSelectReader(readerName, 1);
                RDDll.selectReader(readerName);
                service.Read("AutoReadIDCardE", service.AutoReadOption, RDDll.connectCard());
            }
        }

        private void UpdateTrayIcon(object sender, EventArgs e)
        {
            IntPtr icon = !libraryOpen ? Utility.Error_32x32 : global.WebpageOnline ? Utility.Online_32x32 : Utility.Normal_32x32;
            // Compared by handle, so the icon is replaced only when the state changes, not on
            // every 500 ms tick.
            if (icon != trayIcon)
            {
                notifyIcon.Icon = Icon.FromHandle(icon);
                trayIcon = icon;
            }
        }

        protected override void SetVisibleCore(bool value)
        {
            // Any show is refused until the About item sets showWindow.
            base.SetVisibleCore(showWindow && value);
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showWindow = true;
            Show();
            Activate();
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            global.formSetting.Show();
            global.formSetting.Activate();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The server stops first, and StopMonitor joins the poll thread, so neither can reach
            // the library once it closes.
            wssv.Stop();
            global.gl_reader_list.StopMonitor();
            RDDll.CloseNIDLib();
            notifyIcon.Visible = false;
            Application.Exit();
        }

        private void FrmAbout_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close becomes a hide; Application.Exit closes with another reason and
            // goes through.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
