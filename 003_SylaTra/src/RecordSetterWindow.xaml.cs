/*
 * Edits the recording options held by AppConfig: the save folder, the container format, and
 * whether audio and the mouse cursor are captured. The constructor loads each option into its
 * controls. BtnOk_Click writes all four options back as strings, saves, and closes with
 * DialogResult true. Cancel closes with false and writes nothing.
 */
using System;
using System.Windows;
using System.Diagnostics;

namespace SylaTra
{
    /// <summary>
    /// Interaction logic for RecordSetterWindow.xaml
    /// </summary>
    public partial class RecordSetterWindow : Window
    {
        public RecordSetterWindow()
        {
            InitializeComponent();

            AppConfig config = AppConfig.GetInstance();
            VideoPathTb.Text = config.GetOption(OptionEnum.VideoPath);
            // If the stored format is none of these four, no radio button is checked, and saving
            // then falls back to flv.
            switch (config.GetOption(OptionEnum.VideoExt))
            {
                case "mp4":
                    rdbtn_mp4.IsChecked = true;
                    break;
                case "avi":
                    rdbtn_avi.IsChecked = true;
                    break;
                case "wmv":
                    rdbtn_wmv.IsChecked = true;
                    break;
                case "flv":
                    rdbtn_flv.IsChecked = true;
                    break;
            }
            // Only the exact lower-case text "true" counts as on; any other value selects the
            // disabled option.
            if (config.GetOption(OptionEnum.HasAudio).Equals("true"))
            {
                AudioEnableCb.IsChecked = true;
            }
            else
            {
                AudioDisenableCb.IsChecked = true;
            }
            if (config.GetOption(OptionEnum.HasCursor).Equals("true"))
            {
                CursorEnableCb.IsChecked = true;
            }
            else
            {
                CursorDisenableCb.IsChecked = true;
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            string path = VideoPathTb.Text.Trim();
            // The path is trimmed first, so a blank or all-space entry is rejected before any
            // option is written.
            if (string.IsNullOrWhiteSpace(path))
            {
                MessageBox.Show("无效的保存路径。");
                return;
            }
            AppConfig config = AppConfig.GetInstance();
            config.SetOption(OptionEnum.VideoPath, path);
            config.SetOption(OptionEnum.HasAudio, (AudioEnableCb.IsChecked == true)?"true":"false");
            config.SetOption(OptionEnum.HasCursor, (CursorEnableCb.IsChecked == true)? "true" : "false");
            // flv is used whenever none of the other three buttons is checked, which covers both
            // the flv button and no selection.
            string ext = "flv";
            if (rdbtn_mp4.IsChecked == true)
            {
                ext = "mp4";
            }
            else if (rdbtn_avi.IsChecked == true)
            {
                ext = "avi";
            }
            else if (rdbtn_wmv.IsChecked == true)
            {
                ext = "wmv";
            }
            config.SetOption(OptionEnum.VideoExt, ext);
            // Save runs only after all four options have been set, and only then does the dialog
            // report success.
            config.Save();
            this.DialogResult = true;
            this.Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void BtnChoice_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // The folder dialog starts at the path currently in the box; cancelling leaves the
            // text unchanged.
            dialog.SelectedPath = VideoPathTb.Text;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                VideoPathTb.Text = dialog.SelectedPath;
            }
        }

        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string path = VideoPathTb.Text.Trim();
                // Opens the typed folder even if it has not been saved yet; errors such as a
                // missing folder are ignored.
                ProcessStartInfo info = new ProcessStartInfo(path);
                Process.Start(info);
            }
            catch (Exception) { }
        }
    }
}
