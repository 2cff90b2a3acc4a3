/*
 * Keeps a list of applications fetched from a server and lets each one be downloaded as a zip
 * archive and unpacked next to the running executable. LCAppList posts a token to the server,
 * deserializes the JSON reply and refills its observable Items collection with the returned
 * LCAppItem objects. Each LCAppItem uses a folder named App plus its app_id under the executable's
 * directory: StartDownload saves the archive there asynchronously, and DownloadCompleted extracts
 * it and then deletes it. Installation state is read back from an lcapp.inf file in that folder,
 * whose run= line names the executable. Both classes raise PropertyChanged so bound views follow
 * load, download and progress changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;


namespace SylaTra
{
    /// <summary>
    /// One application entry; the four lower-case properties are filled when LCAppList deserializes
    /// the server's JSON, while the download flags are set only inside this class.
    /// </summary>
    public class LCAppItem : INotifyPropertyChanged
    {
        public int app_id { get; set; }

        public string app_name { get; set; }

        public string app_url { get; set; }

        public string app_picurl { get; set; }

        public bool NeedInstall { get; private set; }

        private bool downloading;
        public bool IsDownloading
        {
            get
            {
                return downloading;
            }
            private set
            {
                // Each setter returns early when the value is unchanged, so PropertyChanged fires
                // only on real transitions.
                if (downloading == value)
                    return;
                downloading = value;
                NotifyPropertyChanged("IsDownloading");
            }
        }

        private bool installing;
        public bool IsInstalling
        {
            get
            {
                return installing;
            }
            private set
            {
                if (installing == value)
                    return;
                installing = value;
                NotifyPropertyChanged("IsInstalling");
            }
        }

        private int progress;
        public int DownloadProgress
        {
            get
            {
                return progress;
            }
            set
            {
                if (progress == value)
                    return;
                progress = value;
                NotifyPropertyChanged("DownloadProgress");
            }
        }

        /// <summary>
        /// Computed from the disk on every read: true only when lcapp.inf exists, holds a run=
        /// line, and the file that line names exists. It raises no change notification, so a
        /// binding sees a new value only when it reads again.
        /// </summary>
        public bool IsInstalled
        {
            get
            {
                string appExePath = GetAppExePath();
                return (appExePath != null && File.Exists(appExePath));
            }
        }

        /// <summary>
        /// A new BitmapImage is built on each read from the absolute app_picurl. A null, relative
        /// or malformed URL makes the Uri constructor throw, and the getter then returns null
        /// instead of an image.
        /// </summary>
        public ImageSource icon
        {
            get
            {
                BitmapImage bmp = new BitmapImage();
                try
                {
                    bmp.BeginInit();
                    bmp.UriSource = new Uri(app_picurl, UriKind.Absolute);
                    bmp.EndInit();
                }
                catch (Exception e)
                {
                    bmp = null;
                }

                return bmp;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Returns the full executable path, or null when the app folder cannot be made, lcapp.inf
        /// is missing, no line starts with run=, or any I/O error occurs. Example: with app_id 7
        /// and the line run=bin\app.exe, the result is the exe directory followed by
        /// \App7\bin\app.exe.
        /// </summary>
        public string GetAppExePath()
        {
            string res = null;
            try
            {
                string appPath = CreateAppPath();
                if (appPath != null)
                {
                    string infPath = appPath + "lcapp.inf";
                    if (File.Exists(infPath))
                    {
                        using (StreamReader reader = new StreamReader(infPath))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                if (line.StartsWith("run="))
                                {
                                    // Everything after the first '=' is kept, so a value that
                                    // itself contains '=' stays whole; it is appended to the
                                    // folder path without trimming.
                                    string str = line.Substring(line.IndexOf('=') + 1);
                                    res = appPath + str;
                                    break;
                                }
                            }
                            reader.Dispose();
                            reader.Close();
                        }//end using
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return res;
        }

        /// <summary>
        /// Builds the exe directory plus \App&lt;app_id&gt;\ and creates that folder if it is
        /// absent, even when it is only being queried. The trailing backslash lets callers append
        /// file names directly. Any failure, such as denied access, gives null.
        /// </summary>
        public string CreateAppPath()
        {
            string path = null;
            try
            {
                string dir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                path = dir + "\\App" + app_id + "\\";
                Directory.CreateDirectory(path);
            }
            catch (Exception e)
            {
                path = null;
            }

            return path;
        }

        #region "下载"
        //开始下载文件
        public void StartDownload()
        {
            IsDownloading = true;
            DownloadProgress = 0;

            // The archive is saved in the app folder under the last segment of app_url; for a URL
            // ending in /pkg/app7.zip that is App7\app7.zip.
            string appPath = CreateAppPath();
            int pos = app_url.LastIndexOf('/');
            appPath += app_url.Substring(pos + 1);

            try
            {
                this.DownloadWC = new WebClient();
                this.DownloadWC.DownloadProgressChanged += DownloadProgressChanged;
                this.DownloadWC.DownloadFileCompleted += DownloadCompleted;
                // The archive path is also passed as the user token, so DownloadCompleted reads it
                // back from e.UserState. Only start-up errors are caught here; transfer errors
                // arrive in DownloadCompleted.
                this.DownloadWC.DownloadFileAsync(new Uri(app_url), appPath, appPath);
            }
            catch (Exception e)
            {
                IsDownloading = false;
            }
        }

        /// <summary>
        /// Kept so that EndDownload can cancel the current transfer; it is replaced on each
        /// StartDownload.
        /// </summary>
        private WebClient DownloadWC;
        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // WebClient reports through the SynchronizationContext captured when the download
            // started, so a download started on the UI thread updates progress there.
            DownloadProgress = e.ProgressPercentage;
        }

        private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            string zipfile = e.UserState.ToString();

            // A cancelled or failed transfer only deletes the partial archive. A successful one
            // sets progress to 100, extracts into the app folder and deletes the archive.
            // Extraction errors are swallowed, so a broken archive still ends with IsDownloading
            // false and nothing installed.
            if (e.Cancelled || e.Error != null)
            {
                try
                {
                    File.Delete(zipfile);
                }
                catch (Exception ex)
                {
                }
            }
            else if (e.Error == null)
            {
                DownloadProgress = 100;
                try
                {
                    UnZipFile(zipfile);
                }
                catch (Exception ex)
                {
                }
                try
                {
                    File.Delete(zipfile);
                }
                catch (Exception ex)
                {
                }
            }
            IsDownloading = false;
        }

        //停止下载
        public void EndDownload()
        {
            // Cancellation is asynchronous: DownloadCompleted still runs later with Cancelled set
            // and removes the partial file, even though this field is already cleared.
            if (DownloadWC != null)
            {
                DownloadWC.CancelAsync();
                DownloadWC = null;
            }
        }

        /// <summary>
        /// Extracts each file entry into the archive's own directory and recreates the entry's
        /// subfolders. Directory entries are skipped because creating a file's parent folders
        /// covers them.
        /// </summary>
        private void UnZipFile(string zipfile)
        {
            ZipFile zip = null;
            string dir = Path.GetDirectoryName(zipfile);
            // baseDir is made a full path ending in a separator, so the prefix test below cannot
            // match a sibling folder such as App7x when the base is App7.
            string baseDir = Path.GetFullPath(dir);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            try
            {
                FileStream fs = File.OpenRead(zipfile);
                zip = new ZipFile(fs);

                foreach (ZipEntry zipEntry in zip)
                {
                    if (zipEntry.IsFile)
                    {
                        String entryFileName = zipEntry.Name;

                        // Each entry name is resolved to an absolute path. Entries that would land
                        // outside baseDir, such as ..\x.dll, are skipped and not written.
                        String fullZipToPath = Path.GetFullPath(Path.Combine(dir, entryFileName));
                        if (!fullZipToPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                            continue;

                        byte[] buffer = new byte[4096];
                        Stream zipStream = zip.GetInputStream(zipEntry);
                        string directoryName = Path.GetDirectoryName(fullZipToPath);
                        if (directoryName.Length > 0)
                            Directory.CreateDirectory(directoryName);

                        using (FileStream streamWriter = File.Create(fullZipToPath))
                        {
                            // Copies through the 4096-byte buffer; File.Create overwrites any
                            // existing file of the same name.
                            ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(zipStream, streamWriter, buffer);
                        }
                    }
                }
            }
            finally
            {
                if (zip != null)
                {
                    // Setting IsStreamOwner makes Close also close the FileStream opened above.
                    zip.IsStreamOwner = true;
                    zip.Close();
                }
            }
        }
        #endregion

        public LCAppItem()
        {

        }
    }

    /// <summary>
    /// Holds the server's application list for binding. Items always returns the same collection
    /// instance, which is cleared and refilled on each successful load, so bound views stay
    /// attached.
    /// </summary>
    public class LCAppList : INotifyPropertyChanged
    {
        private ObservableCollection<LCAppItem> items = new ObservableCollection<LCAppItem>();

        private bool loading;
        /// <summary>
        /// This flag marks a list load in progress, not a file download.
        /// </summary>
        public bool IsDownloading
        {
            get
            {
                return loading;
            }
            set
            {
                if (loading == value) 
                    return;
                loading = value;
                NotifyPropertyChanged("IsDownloading");
            }
        }

        public ObservableCollection<LCAppItem> Items
        {
            get
            {
                return items;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #region "获取应用列表"
        private delegate LCAppListJson LoadDelegate(string token);
        /// <summary>
        /// Runs synchronously on the caller's thread, so the flag is set and cleared within this
        /// one call. A failed or empty reply leaves the previous Items in place.
        /// </summary>
        public void StartLoad(string token)
        {
            IsDownloading = true;

            LCAppListJson res = LoadFunc(token);
            if (res != null && res.list != null)
            {
                items.Clear();
                foreach (LCAppItem item in res.list)
                {
                    items.Add(item);
                }
            }
            IsDownloading = false;
        }

        private LCAppListJson LoadFunc(string token)
        {
            LCAppListJson retData = null;
            try
            {
                // The body is built by hand as token=<token>, to match the form-encoded
                // Content-Type header set below.
                string param = string.Format("token={0}", token);
                byte[] data = Encoding.UTF8.GetBytes(param);

                string url = LCServer.ServerAddress + LCServer.AllAppsAddress;
                
                WebClient wc = new WebClient();
                wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                byte[] returnData = wc.UploadData(url, "POST", data);
                param = Encoding.UTF8.GetString(returnData);

                // Any network, HTTP or JSON error is caught and returned to StartLoad as null.
                retData = (LCAppListJson)JsonConvert.DeserializeObject(param, typeof(LCAppListJson));
            }
            catch (Exception e)
            {
                retData = null;
            }
            return retData;
        }

        private void LoadCompleted(IAsyncResult ar)
        {
        }
        #endregion
    }
}
