/*
 * Lists the video files (.mp4, .flv, .wmv, .avi, matched case-insensitively) in the configured
 * video folder, newest first, and lets the user play one, open the folder or upload a file to the
 * cloud server. The list is filled once, in the constructor. The Upload and Open handlers find the
 * clicked row by walking up the visual tree from the button to its ListBoxItem, then take the
 * FileInfo bound to it. HasUpload turns true after any successful upload, so the caller can read
 * it once the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace SylaTra
{
    /// <summary>
    /// Interaction logic for RecordListerWindow.xaml
    /// </summary>
    public partial class RecordListerWindow : Window
    {
        public RecordListerWindow()
        {
            InitializeComponent();
            this.HasUpload = false;

            List<FileInfo> flist = new List<FileInfo>();
            AppConfig config = AppConfig.GetInstance();
            string videoDir = config.GetOption(OptionEnum.VideoPath);
            // A missing or unreadable folder is swallowed and leaves the list empty.
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(videoDir);

                foreach (FileInfo item in dirInfo.GetFiles())
                {
                    string ext = item.Extension.ToLower();
                    if (ext.Equals(".mp4") || ext.Equals(".flv") || ext.Equals(".wmv") || ext.Equals(".avi"))
                    {
                        flist.Add(item);
                    }
                }
            }
            catch (Exception) { }

            // Selection sort by descending CreationTime: each pass finds the newest remaining file
            // and swaps it into slot i, and ties keep their order because the comparison is
            // strict. Example: times 1, 3, 2 become 3, 1, 2 after pass 0 and 3, 2, 1 after pass 1.
            for (int i = 0; i < flist.Count - 1; i++)
            {
                int index = i;
                for (int j = i + 1; j < flist.Count; j++)
                {
                    if (flist[index].CreationTime < flist[j].CreationTime)
                    {
                        index = j;
                    }
                }
                if (index != i)
                {
                    FileInfo tinfo = flist[i];
                    flist[i] = flist[index];
                    flist[index] = tinfo;
                }
            }
            this.MyList.ItemsSource = flist;

        }
        public bool HasUpload { get; private set; }

        private void UploadBtn_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject temp = e.OriginalSource as DependencyObject;

            // The click comes from inside the item template, so climbing parents reaches the row
            // that holds the file; if no row is found, the click is ignored.
            while (temp != null && !(temp is ListBoxItem))
            {
                temp = VisualTreeHelper.GetParent(temp);
            }
            if (temp != null)
            {                
                ListBoxItem listitem = temp as ListBoxItem;
                FileInfo finfo = listitem.Content as FileInfo;
                LCServer server = LCServer.GetInstance();
                // Uploading needs a signed-in cloud account; if there is none the login window
                // opens, before the wait window appears.
                if(!LCLoginWindow.EnsureLogin(this))
                {
                    MessageBox.Show(this, "请先登录云账号。","提示");
                    return;
                }                
                WaitWindow waitwindow = new WaitWindow();
                waitwindow.Owner = this;
                waitwindow.MsgTB.Text = "正在上传...";
                waitwindow.CancelBtn.Visibility = System.Windows.Visibility.Hidden;
                int ret = 0;
                bool uploading = true;
                Thread thr = new Thread(() =>
                {
                    // ret becomes 0 only when UserUpload returns 0. Any other return value or any
                    // exception leaves it at -1, so the failure message is shown.
                    ret = -1;
                    try { 
                    if (server.UserUpload(finfo.FullName) == 0)
                    {
                        ret = 0;
                        
                    }
                    }catch(Exception)
                    {}
                    if (waitwindow != null)
                    {
                        // The wait window has to be closed on the UI thread, hence BeginInvoke.
                        // Closing it ends the ShowDialog call below and lets the handler go on to
                        // read ret.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        { 
                        waitwindow.Close();
                        waitwindow = null;
                        }));
                    }
                    uploading = false;
                });
                thr.Start();
                if (uploading)
                {
                    // ShowDialog blocks here but keeps pumping messages, so the Close dispatched
                    // from the worker thread can run.
                    waitwindow.ShowDialog();
                }
                if (ret != 0)
                {
                    MessageBox.Show(this, "上传失败！");
                    return;
                }
                this.HasUpload = true;
			}
        }

        private void OpenBtn_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject temp = e.OriginalSource as DependencyObject;

            while (temp != null && !(temp is ListBoxItem))
            {
                temp = VisualTreeHelper.GetParent(temp);
            }
            if (temp != null)
            {
                ListBoxItem listitem = temp as ListBoxItem;
                FileInfo finfo = listitem.Content as FileInfo;
                try
                {
                    ProcessStartInfo info = new ProcessStartInfo(finfo.FullName);
                    // The file opens in whatever program the shell associates with its extension;
                    // failures are ignored.
                    Process.Start(info);
                }
                catch (Exception) { }
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OpenDirBtn_Click(object sender, RoutedEventArgs e)
        {
            AppConfig config = AppConfig.GetInstance();
            string videoDir = config.GetOption(OptionEnum.VideoPath);            
            try
            {
                // Starting a folder path hands it to the shell's default folder handler; an empty
                // or missing path fails silently.
                Process.Start(videoDir);
            }
            catch (Exception) { }
        }
    }
}
