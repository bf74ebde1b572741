using System.Windows.Forms;

namespace WaitWnd
{
    public class WaitWndFun
    {

        private VELTEVIK.FrmLoading loadingForm = null;
        System.Threading.Thread loadthread = null;
        /// <summary>
        /// Never reset in this class, so once set, later waits return at once.
        /// </summary>
        System.Threading.ManualResetEvent loadingShown = new System.Threading.ManualResetEvent(false);

        public void Show()
        {
            loadthread = new System.Threading.Thread(new System.Threading.ThreadStart(LoadingProcessEx));
            loadthread.Start();
        }

        public void Show(Form parent)
        {
            loadthread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(LoadingProcessEx));
            loadthread.Start(parent);
            parent.Enabled = false;
        }


        public void Close()
        {
            VELTEVIK.@global.formSetting.Enabled = true;

            // The work may end before the loading thread has shown its form: wait for it, so that
            // the form that Show opened is the one closed here.
            if (null != loadthread)
                loadingShown.WaitOne();
            if (null != loadingForm)
            {
                // BeginInvoke runs CloseLoadingForm on the loading thread, which owns the form.
                loadingForm.BeginInvoke(new System.Threading.ThreadStart(loadingForm.CloseLoadingForm));
                this.loadingForm = null;
                this.loadthread = null;
            }
        }

        void LoadingProcessEx()
        {
            loadingForm = new VELTEVIK.FrmLoading();
            loadingForm.Shown += delegate { loadingShown.Set(); };
            loadingForm.ShowDialog();
        }

        void LoadingProcessEx(object parent)
        {
            loadingForm = new VELTEVIK.FrmLoading(parent as Form);
            loadingForm.Shown += delegate { loadingShown.Set(); };
            loadingForm.ShowDialog();
        }
    }
}
