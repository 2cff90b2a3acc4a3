/*
 * Models a remote tree of documents whose folder nodes load their children from the server on
 * demand and whose file nodes can download to a local document folder. GetRoot builds a folder
 * node with ID 0 and loads its first level at once. Each child copies the owner token from its
 * parent, so every request in the tree uses the root's token. StartLoadChildren posts the token
 * and folder ID, then rebuilds Children with folders first and files second. File nodes download
 * asynchronously into the DocPath option folder, and whether a file exists is checked by probing
 * that same path.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.IO;
using Newtonsoft.Json;

namespace SylaTra
{
    public class LCDocumentNode : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the constructors; null marks the root.
        /// </summary>
        public LCDocumentNode Parent { get; private set; }//父节点

        public ObservableCollection<LCDocumentNode> Children { get; private set; } //子节点

        public int ID { get; set; }

        public string Name { get; set; }//节点名称

        public string ExtName { get; set; }//节点文件名 文件类型为 ext

        public string CreateAt { get; set; }//节点创建时间

        /// <summary>
        /// 0 means folder. File nodes take the server's type_id, and every non-zero value is
        /// handled as a file.
        /// </summary>
        public int Type { get; set; }//节点类型

        public string FilePath { get; set; }//节点文件的FilePath

        /// <summary>
        /// Sent with every children request; each child takes it from its parent in the
        /// constructor.
        /// </summary>
        private string OwnerToken;

        public ImageSource Icon
        {
            get
            {
                string icon, ext;
                if (Type == 0)
                { icon = "icon_folder.png"; }
                else
                {
                    // A leading dot is dropped and case is ignored, so .DOCX and docx both pick
                    // the Word icon. A null ExtName on a file node throws here, outside the try
                    // block.
                    ext = ExtName.IndexOf('.') == 0 ? ExtName.Substring(1) : ExtName;
                    ext = ext.ToLower();
                    switch (ext)
                    {
                        case "doc": icon = "icon_doc.png";
                            break;
                        case "docx": icon = "icon_doc.png";
                            break;
                        case "ppt": icon = "icon_ppt.png";
                            break;
                        case "pptx": icon = "icon_ppt.png";
                            break;
                        case "xls": icon = "icon_xls.png";
                            break;
                        case "xlsx": icon = "icon_xls.png";
                            break;
                        case "txt": icon = "icon_txt.png";
                            break;
                        case "pdf": icon = "icon_pdf.png";
                            break;
                        case "zip": icon = "icon_zip.png";
                            break;
                        case "avi": icon = "img_video.png";
                            break;
                        case "rmvb": icon = "img_video.png";
                            break;
                        case "wmv": icon = "img_video.png";
                            break;
                        case "mp4": icon = "img_video.png";
                            break;
                        case "flv": icon = "img_video.png";
                            break;
                        case "mkv": icon = "img_video.png";
                            break;
                        case "mp3": icon = "img_audio.png";
                            break;
                        case "wma": icon = "img_audio.png";
                            break;
                        case "mod": icon = "img_audio.png";
                            break;
                        case "mid": icon = "img_audio.png";
                            break;
                        // Unknown extensions, and an empty one, fall back to the generic icon.
                        default: icon = "icon_other.png";
                            break;
                    }
                }

                BitmapImage bmp = new BitmapImage();
                try
                {
                    bmp.BeginInit();
                    // Icons are loaded from the lcimg folder among the application's resources,
                    // and a new bitmap is built on each read.
                    bmp.UriSource = new Uri("pack://application:,,,/lcimg/" + icon, UriKind.Absolute);
                    bmp.EndInit();
                }
                catch (Exception e)
                {
                    bmp = null;
                }

                return bmp;
            }
        }

        public bool IsFolder
        {
            get
            {
                return Type == 0;
            }
        }

        public bool HasParent
        {
            get
            {
                return Parent != null;
            }
        }

        private bool downloading;
        public bool IsDownloading
        {
            get
            {
                return downloading;
            }
            // This setter always notifies, with no equality check. It also announces NeedDownload
            // and IsExists, because both depend on download state or file presence.
            private set
            {
                downloading = value;
                NotifyPropertyChanged("IsDownloading");
                NotifyPropertyChanged("NeedDownload");
                NotifyPropertyChanged("IsExists");
            }
        }

        public bool NeedDownload
        {
            get
            {
                // Example: a file node with no local copy and no transfer running gives true. Once
                // the file is on disk, or while it downloads, it gives false.
                return !IsFolder && !IsExists && !IsDownloading;
            }
        }

        public bool IsExists
        {
            get
            {
                // Checked against the disk on every read, so it can change without notice;
                // CheckFileIsExists raises the events after files change outside this class.
                return GetFileNativePath()!=null;
            }
        }

        private int progress;
        public int DownloadProgress
        {
            get
            {
                return progress;
            }
            private set
            {
                progress = value;
                NotifyPropertyChanged("DownloadProgress");
            }
        }

        #region "下载下来的文件存储"
        /// <summary>
        /// Builds a relative folder path from ancestor names, with a backslash after each name. The
        /// root's empty Name adds an extra separator: a node inside folder A, which is a child of
        /// the root, gets two backslashes, then A, then one backslash.
        /// </summary>
        public string GetDir()
        {
            string dir = "\\";
            if (Parent != null)
            {
                dir = Parent.GetDir() + Parent.Name + dir;
            }
            return dir;
        }
        #endregion 以上是下载下来的文件存储

        /// <summary>
        /// Creates the root, an ID 0 folder, and loads its first level synchronously before
        /// returning. If loading fails, the root simply has no children.
        /// </summary>
        public static LCDocumentNode GetRoot(string ownerToken)
        {
            LCDocumentNode root = new LCDocumentNode(ownerToken);
            root.StartLoadChildren();
            return root;
        }

        /// <summary>
        /// Root constructor; this is the only place where the token is supplied directly.
        /// </summary>
        private LCDocumentNode(string ownerToken)
        {
            Parent = null;
            Children = new ObservableCollection<LCDocumentNode>();

            ID = 0;
            Name = "";
            ExtName = "";
            CreateAt = "";
            Type = 0;
            FilePath = "";

            OwnerToken = ownerToken;
        }

        /// <summary>
        /// Folder children always get Type 0 and no extension or file path, so they can load their
        /// own children but never download.
        /// </summary>
        private LCDocumentNode(LCDocumentNode parent, LCFolder f)
        {
            Parent = parent;
            Children = new ObservableCollection<LCDocumentNode>();

            ID = f.id;
            Name = f.folder_org_name;
            ExtName = "";
            CreateAt = f.create_at;
            Type = 0;
            FilePath = "";

            OwnerToken = parent.OwnerToken;
        }

        /// <summary>
        /// File children take type_id, extension and remote path from the server record. A type_id
        /// of 0 would make the node behave as a folder.
        /// </summary>
        private LCDocumentNode(LCDocumentNode parent, LCFile f)
        {
            Parent = parent;
            Children = new ObservableCollection<LCDocumentNode>();

            ID = f.id;
            Name = f.file_org_name;
            ExtName = f.file_type;
            CreateAt = f.create_at;
            Type = f.type_id;
            FilePath = f.file_path;

            OwnerToken = parent.OwnerToken;
        }

        /// <summary>
        /// Blocks the calling thread during the POST. Non-folders return at once. A network error,
        /// a null reply or a non-zero ret keeps the existing children.
        /// </summary>
        public void StartLoadChildren()
        {
            if (Type != 0)
                return;

            LCDocNodeJson res;
            try
            {
                string param = string.Format("token={0}&folder_id={1}", OwnerToken, ID);
                byte[] data = Encoding.UTF8.GetBytes(param);

                string url = LCServer.ServerAddress + LCServer.Docs2Address;

                WebClient wc = new WebClient();
                wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                byte[] returnData = wc.UploadData(url, "POST", data);
                param = Encoding.UTF8.GetString(returnData);

                res = (LCDocNodeJson)JsonConvert.DeserializeObject(param, typeof(LCDocNodeJson));
            }
            catch (Exception e)
            {
                return;
            }

            if (res == null || res.ret != 0) return;

            // Children are replaced wholesale, so earlier child nodes and their loaded subtrees
            // are dropped. When ret is 0, folderlist and filelist must be non-null, or these loops
            // throw.
            Children.Clear();
            foreach (LCFolder f in res.folderlist)
            {
                Children.Add(new LCDocumentNode(this, f));
            }

            foreach (LCFile f in res.filelist)
            {
                Children.Add(new LCDocumentNode(this, f));
            }
        }
        
        #region 开始下载文件
        /// <summary>
        /// Folders are ignored. The transfer runs asynchronously to the path from CreateNativePath
        /// and reports through the two handlers below.
        /// </summary>
        public void StartDownloadFile()
        {
            if (Type == 0) return;

            IsDownloading = true;
            DownloadProgress = 0;

            string nativePath = CreateNativePath();

            try
            {
                this.DownloadWC = new WebClient();
                this.DownloadWC.DownloadProgressChanged += DownloadProgressChanged;
                this.DownloadWC.DownloadFileCompleted += DownloadCompleted;
                // FilePath must be an absolute URL. A relative or empty value makes the Uri
                // constructor throw, which is caught and clears IsDownloading.
                this.DownloadWC.DownloadFileAsync(new Uri(FilePath),nativePath);
            }
            catch (Exception e)
            {
                IsDownloading = false;
            }
        }
        #endregion 开始下载文件

        private WebClient DownloadWC;
        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadProgress = e.ProgressPercentage;
        }

        private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
            {
                try
                {
                    // The local path is computed again, not stored, so it matches the target only
                    // while Name, ExtName and the DocPath option stay unchanged during the
                    // transfer.
                    File.Delete(CreateNativePath());
                }
                catch (Exception ex)
                {
                }
            }
            else if (e.Error == null)
            {
                DownloadProgress = 100;
            }
            // Clearing the flag also refreshes NeedDownload and IsExists for bound views.
            IsDownloading = false;
        }

        /// <summary>
        /// Cancellation completes later through DownloadCompleted with Cancelled set, which deletes
        /// the partial file.
        /// </summary>
        public void EndDownloadFile()
        {
            if (DownloadWC != null)
            {
                DownloadWC.CancelAsync();
                DownloadWC = null;
            }
        }

        /// <summary>
        /// Gives the DocPath folder plus one file name. Name Report with ExtName pdf gives
        /// Report.pdf, and an ExtName that already holds a dot, such as .pdf, is appended as it is.
        /// Without a Name, the last segment of FilePath is used.
        /// </summary>
        private string CreateNativePath()
        {
            string dir = AppConfig.GetInstance().GetOption(OptionEnum.DocPath);

            string fileName;
            if (!string.IsNullOrWhiteSpace(Name))
            {
                fileName = Name + (ExtName.Contains('.') ? ExtName : "." + ExtName);
            }
            else if (!string.IsNullOrWhiteSpace(FilePath))
            {
                int pos = FilePath.LastIndexOf("/");
                if (pos < 0) pos = 0;
                fileName = FilePath.Substring(pos + 1);
            }
            else
            {
                fileName = "";
            }
            // GetFileName keeps only the part after the last separator, so a Name like a\b gives
            // b. All nodes share one flat folder, so nodes with equal names map to the same file.
            dir = System.IO.Path.Combine(dir, System.IO.Path.GetFileName(fileName));
            return dir;
        }

        public string GetFileNativePath()
        {
            if (Type == 0) return null;
            string path = CreateNativePath();
            if (!System.IO.File.Exists(path)) return null;
            return path;
        }
        public void CheckFileIsExists()
        {
            NotifyPropertyChanged("IsExists");
            NotifyPropertyChanged("NeedDownload");
        }
        /// <summary>
        /// Display text is Name when present, otherwise the last FilePath segment without its
        /// extension. For example, a path ending in /files/report.v2.pdf gives report.v2, and a dot
        /// that appears only before the last slash is ignored.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(Name))
            {
                return Name;
            }

            if (!string.IsNullOrWhiteSpace(FilePath))
            {
                int lastSlash = FilePath.LastIndexOf("/");
                int exti = FilePath.LastIndexOf(".");
                if (exti <= lastSlash)
                {
                    exti = FilePath.Length;
                }
                return FilePath.Substring(lastSlash + 1, exti - lastSlash - 1);
            }

            return Name;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
