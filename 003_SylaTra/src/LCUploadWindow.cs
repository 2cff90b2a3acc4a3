/*
 * Dialog that uploads either a file read from a path or an in-memory document to the server under
 * a name the user types. Each Upload overload stores its source and the server client, then blocks
 * in ShowDialog. The OK button starts a BackgroundWorker that passes the typed name to UserUpload.
 * The completion handler sets Succeed only when that call returns 0, then closes the window, so
 * callers read Succeed once Upload returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.IO;

namespace SylaTra
{
    /// <summary>
    /// LCUploadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LCUploadWindow : Window
    {
        //上传器
        private BackgroundWorker UploadWorker;

        //上传数据
        private string Path;

        /// <summary>
        /// When set, this stream is uploaded instead of the file at Path.
        /// </summary>
        private MemoryStream lsDocument;

        //上传客户端
        private LCServer lcServer;

        //是否已成功上传
        public bool Succeed;

        public LCUploadWindow()
        {
            InitializeComponent();
        }

        public void Upload(string path,LCServer server)
        {
            Path = path;
            lcServer = server;

            this.ShowDialog();
        }

        public void Upload(MemoryStream doc, LCServer server)
        {
            lsDocument = doc;
            lcServer = server;

            this.ShowDialog();
        }

        private void DoUploadWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread and takes the name from e.Argument rather than from the text
            // box; the literal lsn is passed to UserUpload as given.
            e.Result = lcServer.UserUpload(lsDocument ?? new MemoryStream(File.ReadAllBytes(Path)),e.Argument.ToString() ,"lsn") == 0;
        }

        private void DoUploadWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception in DoUploadWork arrives as e.Error and leaves Succeed false. Reading
            // e.Result in that case would rethrow it, so Result is read only when Error is null.
            bool? res = e.Error == null ? e.Result as bool? : null;
            if (res.HasValue && res.Value)
            {
                Succeed = true;
            }

            Close();
        }

        private void NameTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            OkBtn.IsEnabled = NameTB.Text.Length > 0;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            WaitPB.Visibility = Visibility.Visible;
            OkBtn.IsEnabled = false;
            NameTB.IsEnabled = false;

            UploadWorker = new BackgroundWorker();
            UploadWorker.DoWork += DoUploadWork;
            UploadWorker.RunWorkerCompleted += DoUploadWorkCompleted;
            UploadWorker.WorkerSupportsCancellation = true;

            UploadWorker.RunWorkerAsync(NameTB.Text);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // References are released only if an upload was started; closing ends ShowDialog,
            // which lets Upload return.
            if (UploadWorker != null)
            {
                UploadWorker.CancelAsync();
                UploadWorker.Dispose();
                UploadWorker = null;

                lsDocument = null;
                lcServer = null;
            }
        }
    }
}
