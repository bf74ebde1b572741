/*
 * Writes a marker file beside the executable when started with "/add_ini", and otherwise opens the
 * about form only if that file exists. The file holds text built from SoldeTo.Utility's product
 * name and version calls. A named mutex lets only one window-showing instance run at a time.
 */
using System;
using System.Windows.Forms;

namespace VELTEVIK
{
    static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // The match is exact and case-sensitive, and this branch never shows a window.
            if (Array.Exists(args, s => s.Equals("/add_ini")))
            {
                using (System.IO.FileStream objFile = System.IO.File.Create(Application.StartupPath + "\\SolsaDex.ini"))
                {
                    // Passing true only requests a byte-order mark from GetPreamble, and GetBytes
                    // does not add one.
                    byte[] data = new System.Text.UTF8Encoding(true).GetBytes(SoldeTo.Utility.GetProductname() + " " + SoldeTo.Utility.GetProductVersion());
                    objFile.Write(data, 0, data.Length);
                    objFile.Close();
                    objFile.Dispose();
                }
            }
            else
            {
                // Without the marker file the program exits without any message.
                if (!System.IO.File.Exists(Application.StartupPath + "\\SolsaDex.ini"))
                {
                    return;
                }

                bool createdNew;
                // Takes ownership at creation; createdNew is false when another process already
                // holds "SolsaDex", which blocks a second copy.
                System.Threading.Mutex mutex = new System.Threading.Mutex(true, "SolsaDex", out createdNew);
                if (createdNew == false)
                {
                    MessageBox.Show(Application.ProductName + " is running!", Application.ProductName + " - Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FrmAbout());

                // Keeps the mutex reachable until Run returns, so garbage collection cannot free
                // the name while the form is open.
                System.GC.KeepAlive(mutex);
            }
        }
    }
}
