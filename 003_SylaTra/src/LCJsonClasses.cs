/*
 * Plain data classes that mirror JSON replies: every reply class carries ret and msg, and most add
 * a payload such as a login body or an array of documents, resources, folders, files or app items.
 * LCDocument turns its stored name or path into a display name without extension. LCResource
 * builds a WPF image from its picture URL on first read and keeps it until the URL changes.
 */
using System;
namespace SylaTra
{
    #region Login
    /// <summary>
    /// wealth, experience and integral are typed as strings, not numbers, so any arithmetic on them
    /// needs parsing first.
    /// </summary>
    public class LCUser
    {
        public long id { get; set; }
        public string name { get; set; }
        public string nickName { get; set; }
        public string account { get; set; }
        public string phone { get; set; }
        public int sex { get; set; }
        public string address { get; set; }
        public string xxtAccount { get; set; }
        public string schoolname { get; set; }
        public string classname { get; set; }
        public string face_url { get; set; }
        public string wealth { get; set; }
        public string experience { get; set; }
        public string integral { get; set; }
        public string role { get; set; }
    }

    public class LCLoginBody
    {
        public int isFirstLogin { get; set; }
        public string token { get; set; }
        /// <summary>
        /// user may be null if the reply has no user object, so readers should check it before use.
        /// </summary>
        public LCUser user { get; set; }
    }

    public class LCLoginJson
    {
        public int ret { get; set; }
        public string msg { get; set; }
        public LCLoginBody body { get; set; }
    }

    public class LCLogoutJson
    {
        public int ret { get; set; }
        public string msg { get; set; }
    }
    #endregion

    #region Upgrade
    public class LCUpgradeJson
    {
        public int ret { get; set; }
        public string msg { get; set; }
        public int version { get; set; }
        public string url { get; set; }
    }
    #endregion

    #region Document
    public class LCUploadJson
    {
        public int ret { get; set; }
        public string msg { get; set; }
    }

    public class LCDocument
    {
        public int id { get; set; }
        public string create_at { get; set; }
        public string path { get; set; }
        public long user_id { get; set; }
        public string type { get; set; }
        public string origin_name { get; set; }

        /// <summary>
        /// Picks the display name: a non-blank origin_name is used first, then the last segment of
        /// path, and the extension is dropped in both cases.
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrWhiteSpace(origin_name))
            {
                int exti = origin_name.LastIndexOf(".");
                string baseName;
                // exti > 0 keeps a leading-dot name such as ".profile" whole, and the upper bound
                // keeps "notes." whole; "report.final.docx" cuts at the last dot and gives
                // "report.final".
                if (exti > 0 && exti < origin_name.Length - 1)
                    baseName = origin_name.Substring(0, exti);
                else
                    baseName = origin_name;

                return baseName;
            }
            if (!String.IsNullOrWhiteSpace(path))
            {
                int lastSlash = path.LastIndexOf("/");
                int exti = path.LastIndexOf(".");
                // A dot at or before the last slash belongs to a folder, so the whole last segment
                // is kept: "dir.v1/readme" gives "readme". With no slash, lastSlash is -1 and the cut
                // starts at 0.
                if(exti<=lastSlash)
                    exti=path.Length;
                // For "a/b/report.docx", lastSlash=3 and exti=10, so Substring(4, 6) gives "report".
                return path.Substring(lastSlash+1, exti-lastSlash-1);
            }
            // Reached only when both origin_name and path are null, empty or whitespace, so this
            // returns that blank origin_name unchanged, possibly null.
            return origin_name;
        }
    }

    public class LCDocsJson
    {
        public int ret { get; set; }
        public string msg { get; set; }
        public LCDocument[] list { get; set; }
    }
    #endregion

    #region Resource
    public class LCResource
    {
        /// <summary>
        /// Backing fields for picurl and the cached image that img loads from it.
        /// </summary>
        string pictureUrl;
        System.Windows.Media.Imaging.BitmapImage image;
        
        public string subject { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string type { get; set; }
        public string create_at { get; set; }
        public string picurl
        {
            get{
                return pictureUrl;
            }
            set{
                pictureUrl=value; 
                // Dropping the cached image makes the next read of img load from the new URL
                // instead of showing the old picture.
                image=null;
            }
        }
        public System.Windows.Media.ImageSource img
        {
            get
            {
                // A failed load leaves image null, so every read tries again. A null, relative or
                // malformed picurl never yields an image.
                if (image == null)
                {
                    // The new object is cached before loading starts; the catch below sets the
                    // cache back to null when loading throws.
                    image = new System.Windows.Media.Imaging.BitmapImage();
                    try
                    {
                        // UriSource must be set between BeginInit and EndInit; EndInit is the call
                        // that starts loading from the URI.
                        image.BeginInit();
                        image.UriSource = new Uri(picurl, UriKind.Absolute);
                        image.EndInit();
                    }
                    catch (Exception) { image = null; }
                }
                return image;
            }          
        }
    }

    public class LCRessJson
    {
        public int ret { get; set; }
        public string msg { get; set; }
        public LCResource[] list { get; set; }
    }
    #endregion

    #region DocTree
    /// <summary>
    /// One folder entry in a document tree node; only its id, name and creation time are given.
    /// </summary>
    public class LCFolder
    {
        public int id {get;set;}
        public string folder_org_name {get;set;}
        public string create_at {get;set;}
    }

    public class LCFile
    {
        public int id { get; set; }
        public string file_org_name { get; set; }
        public string create_at { get; set; }
        public int type_id { get; set; }
        /// <summary>
        /// file_path and file_type are kept as the reply gives them; nothing here checks their
        /// format.
        /// </summary>
        public string file_path { get; set; }
        public string file_type { get; set; }
    }

    /// <summary>
    /// A single reply lists both the child folders and the files of one tree node in separate
    /// arrays, either of which may be absent.
    /// </summary>
    public class LCDocNodeJson
    {
        public int ret { get; set; }
        public string msg { get; set; }
        public LCFolder[] folderlist { get; set; }
        public LCFile[] filelist { get; set; }
    }
    #endregion

    /// <summary>
    /// Reply holding an array of LCAppItem entries beside the usual ret and msg.
    /// </summary>
    public class LCAppListJson
    {
        public int ret { get; set; }
        public string msg { get; set; }
        public LCAppItem[] list { get; set; }
    }
}
