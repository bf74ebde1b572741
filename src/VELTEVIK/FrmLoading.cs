using System.Drawing;
using System.Windows.Forms;

namespace VELTEVIK
{
    /// <summary>
    /// The wait window that WaitWnd.WaitWndFun shows, on a thread of its own, while a long task runs.
    /// </summary>
    public partial class FrmLoading : Form
    {
        public FrmLoading()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window stands centred over the parent.
        /// </summary>
        public FrmLoading(Form parent) : this()
        {
            StartPosition = FormStartPosition.Manual;
            Location = new Point(parent.Left + (parent.Width - Width) / 2, parent.Top + (parent.Height - Height) / 2);
        }

        public void CloseLoadingForm()
        {
            Close();
        }
    }
}
