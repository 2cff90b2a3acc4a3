/*
 * Keeps the client-side state for one signed-in user of the teaching-material server and exchanges
 * data with that server over HTTP. GetInstance creates a single instance whose constructor runs
 * Load, which reads saved accounts from an XML registry file in the application's base directory.
 * Save writes them back with passwords DES-encrypted by EncryptDES, and Load decrypts them with
 * DecryptDES. UserLogin posts credentials through Login and, on success, stores the token and user
 * and sets UserDocNode, which raises PropertyChanged and starts loading child nodes. Later
 * operations (upload, document and resource lists, logout) pass the stored token to private
 * request methods that return null on any failure; the public wrappers turn that into numeric
 * status codes. Every request URL is ServerAddress plus one of the path fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace SylaTra
{
    /// <summary>
    /// 教材的静态服务器相关信息类型
    /// </summary>
    public class LCServer : INotifyPropertyChanged
    {
        #region 服务器地址
        /// <summary>
        /// 用户注册的Web页面地址
        /// </summary>
        public static string RegisterAddress = "http://www.baidu.com";

        /// <summary>
        /// 用户找回密码的Web页面地址
        /// </summary>
        public static string ForgotPswdAddress = "http://www.baidu.com";

        /// <summary>
        /// 服务器基地址(启动时由ServerAddress得出)
        /// </summary>
        public static string ServerBaseAddress;

        /// <summary>
        /// 手机开放的基本服务器地址(启动时从配置ServerAddress读入)
        /// </summary>
        public static string ServerAddress;

        /// <summary>
        /// 登录的URL子地址
        /// </summary>
        public static string LoginAddress = "/login";

        /// <summary>
        /// 退出的URL子地址
        /// </summary>
        public static string LogoutAddress = "/logout";

        /// <summary>
        /// 上传文件的URL子地址
        /// </summary>
        public static string UploadAddress = "/upload";

        /// <summary>
        /// 检索文档的URL子地址
        /// </summary>
        public static string DocsAddress = "/getresource";

        /// <summary>
        /// 检索文件的URL子地址
        /// </summary>
        public static string RessAddress = "/getrecommendresource";

        /// <summary>
        /// 文件夹与文件的混合URL子地址
        /// </summary>
        public static string Docs2Address = "/getfolderandfile";

        /// <summary>
        /// 检索所有的应用URL子地址
        /// </summary>
        public static string AllAppsAddress = "/getappinfo";

        /// <summary>
        /// 检查更新的URL子地址
        /// </summary>
        public static string UpgradeAddress = "/getupgrade";

        #endregion
        #region 注册表数据处理
        /// <summary>
        /// 注册表文件名
        /// </summary>
        private const string ACCOUNTS_INF_FILE = "lcRegistry.db";

        /// <summary>
        /// Backing field for UserDocNode; it is written only through that property's setter.
        /// </summary>
        private LCDocumentNode docNode;
        #endregion


        /// <summary>
        /// Created once when the instance is built; AllApps exposes it with no setter, so callers
        /// share this one list.
        /// </summary>
        private LCAppList apps = new LCAppList();

        #region 用户信息
        /// <summary>
        /// Only its first 8 characters are used, in EncryptDES and DecryptDES, to form the DES key;
        /// the string must therefore hold at least 8 characters, or Substring throws and both
        /// methods fall back to returning their input unchanged.
        /// </summary>
        private static string encryptKey = "CHANGEME";//定义密钥

        /// <summary>
        /// 注册表用户名
        /// </summary>
        public Dictionary<string, string> UserList = new Dictionary<string, string>();
        /// <summary>
        /// Name of the account marked for automatic login, taken from the "auto" attribute in Load;
        /// Save writes it back only if it is non-empty and still a key of UserList.
        /// </summary>
        public string AutoLoginUser;

        /// <summary>
        /// Serves as the DES initialisation vector in both directions; it must stay exactly 8
        /// bytes, the DES block size, and stay identical between EncryptDES and DecryptDES, or
        /// stored passwords no longer decrypt.
        /// </summary>
        private static byte[] Keys =
        {
            0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08
        };//定义向量

        /// <summary>
        /// 使用DES加密
        /// </summary>
        /// <param name="encryptString">要加密的字符串</param>
        /// <returns>加密后的字符串，如果失败返回原字符串</returns>
        public static string EncryptDES(string encryptString)
        {
            // Null and empty strings come back unchanged, so an empty password is stored as an
            // empty attribute and DecryptDES also returns it as empty.
            if (string.IsNullOrEmpty(encryptString))
            {
                return encryptString;
            }
            try
            {
                // When all 8 characters are ASCII this yields exactly the 8 bytes DES needs; other
                // characters produce more bytes, the provider rejects the key, and the catch
                // returns the plain text.
                byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                byte[] rgbIV = LCServer.Keys;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                // The provider's defaults apply (CBC mode, PKCS7 padding), so output is always
                // padded to whole 8-byte blocks: a 5-byte input gives 8 bytes (12 Base64
                // characters), and an 8-byte input gives 16 bytes (24 characters).
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock writes the padded last block; without it the memory stream would
                // be missing the final 8 bytes.
                cStream.FlushFinalBlock();
                return Convert.ToBase64String(mStream.ToArray());
            }
            catch
            {
                // Any failure returns the input itself, so callers cannot tell a failed encryption
                // from a result.
                return encryptString;
            }
        }

        /// <summary>
        /// 使用DES解密
        /// </summary>
        /// <param name="decryptString">要解密的字符串</param>
        /// <returns>解密后的字符串，如果失败返回原字符串</returns>
        public static string DecryptDES(string decryptString)
        {
            // Mirrors EncryptDES: null or empty input is returned as is.
            if (string.IsNullOrEmpty(decryptString))
            {
                return decryptString;
            }
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                byte[] rgbIV = LCServer.Keys;
                // Input that is not valid Base64, or whose decrypted padding is wrong, throws here
                // or at FlushFinalBlock; the catch then returns the stored text unchanged, so Load
                // would treat it as a plain password.
                byte[] inputByteArray = Convert.FromBase64String(decryptString);
                DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                return decryptString;
            }
        }

        /// <summary>
        /// 打开指定链接
        /// </summary>
        /// <param name="sUrl">链接地址</param>
        public static void OpenLink(string sUrl)
        {
            try
            {
                // Hands the URL to the shell so the system's default handler opens it.
                Process.Start(sUrl);
            }
            catch (Exception e)
            {
                // Matches the exception by its full type name, so only Win32Exception (for
                // example, when no handler is registered) triggers the fallback; every other
                // exception is silently dropped.
                if (e.GetType().ToString() == "System.ComponentModel.Win32Exception")
                {
                    try
                    {
                        // Fallback launches the browser executable named here, with the URL as its
                        // argument; any failure of this attempt is swallowed as well.
                        ProcessStartInfo startInfo = new ProcessStartInfo("IExplore.exe", sUrl);
                        Process.Start(startInfo);
                        startInfo = null;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 获取数据的MD5校验码
        /// </summary>
        /// <param name="data">输入数据</param>
        /// <returns>返回MD5校验码</returns>
        public static string GetMD5(byte[] data)
        {
            try
            {
                // Computes the 16-byte MD5 digest, which BitConverter renders as "AB-CD-...";
                // removing the dashes and lowercasing gives a 32-character lowercase hex string.
                MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
                byte[] result = md5Provider.ComputeHash(data);
                string msg = BitConverter.ToString(result);
                msg = msg.Replace("-", "");
                msg = msg.ToLower();
                return msg;
            }
            catch (Exception)
            {
                // Any exception, such as a null array, yields an empty string rather than
                // propagating.
                return "";
            }
        }

        /// <summary>
        /// 获取字符串的MD5校验码
        /// </summary>
        /// <param name="str">输入字符串</param>
        /// <returns>返回MD5校验码</returns>
        public static string GetMD5(string str)
        {
            try
            {
                // Encoding.Default is the system's active code page, so for non-ASCII text the
                // hashed bytes, and therefore the digest sent as the login password, depend on the
                // machine's settings.
                return GetMD5(Encoding.Default.GetBytes(str));
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 用户令牌
        /// </summary>
        public string UserToken { get; private set; }
        /// <summary>
        /// 是否是在线状态
        /// </summary>
        public bool IsOnline { get { return UserToken != null; } }
        /// <summary>
        /// 当前用户信息
        /// </summary>
        public LCUser User { get; private set; }
        /// <summary>
        /// 用户文档列表
        /// </summary>
        public LCDocument[] UserDocsList { get; private set; }
        /// <summary>
        /// 用户资源列表
        /// </summary>
        public LCResource[] UserRessList { get; private set; }

        /// <summary>
        /// Setting this raises PropertyChanged first and then calls StartLoadChildren on the new
        /// node, so the value must not be null; UserLogin assigns the root node for the current
        /// token here.
        /// </summary>
        public LCDocumentNode UserDocNode
        {
            get
            {
                return docNode;
            }
            set
            {
                docNode = value;
                NotifyPropertyChanged("UserDocNode");
                docNode.StartLoadChildren();
            }
        }

        #endregion

        #region 静态数据
        /// <summary>
        /// Read-only view of the list held in apps.
        /// </summary>
        public LCAppList AllApps
        {
            get
            {
                return apps;
            }
        }
        #endregion

        /// <summary>
        /// 获取单例模式的服务器类型
        /// </summary>
        /// <returns></returns>
        static LCServer _server;
        /// <summary>
        /// The first call constructs the instance, which runs Load; every later call returns that
        /// same object.
        /// </summary>
        public static LCServer GetInstance()
        {
            if (_server == null)
            {
                _server = new LCServer();
            }
            return _server;
        }
        private LCServer()
        {
            // Loading accounts is part of construction, so UserList and AutoLoginUser are filled
            // before GetInstance returns.
            Load();
        }

        #region IO操作
        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <returns>成功与否</returns>
        public bool Load()
        {
            // Clearing first means that on any early false return (missing file, bad XML, wrong
            // root) the instance holds no saved accounts and no auto-login user.
            UserList.Clear();
            AutoLoginUser = null;
            String location;
            try
            {
                location = AppDomain.CurrentDomain.BaseDirectory + ACCOUNTS_INF_FILE;
            }
            catch (System.AppDomainUnloadedException)
            {
                return false;
            }
            XmlDocument xd = new XmlDocument();
            try
            {
               
                xd.Load(location);
              
            }
            catch
            {
             
                return false;
            }

            // The root element must be named Registry; anything else is treated as a failed load.
            XmlNode node = xd.DocumentElement;
            if (node == null || !node.Name.Equals("Registry"))
            {
                return false;
            }
            // Only the first child of the root is read as the user list, and its element name is
            // not checked.
            XmlNode users = node.FirstChild;
            if (users != null)
            {
                XmlAttribute auto = users.Attributes["auto"];
                AutoLoginUser = auto == null ? null : auto.Value;
                Dictionary<string, string> temp = new Dictionary<string, string>();
                // Children with any name other than User are skipped, as are User elements without
                // a uid attribute.
                foreach (XmlNode n in users.ChildNodes)
                {
                    if (n.Name.Equals("User"))
                    {
                        XmlAttribute uid = n.Attributes["uid"];
                        XmlAttribute pwd = n.Attributes["pwd"];
                        if (uid != null)
                        {
                            // A repeated uid overwrites the earlier entry, so the last occurrence
                            // in the file wins; a User with no pwd attribute gets an empty
                            // password.
                            if (temp.ContainsKey(uid.Value))
                            {
                                temp[uid.Value] = pwd == null ? "" : LCServer.DecryptDES(pwd.Value);
                            }
                            else
                            {
                                temp.Add(uid.Value, pwd == null ? "" : LCServer.DecryptDES(pwd.Value));
                            }
                        }
                    }
                }
                // The dictionary is replaced in one step, after all users have been read.
                UserList = temp;

            }
            // A Registry with no children still counts as success and leaves UserList empty.
            return true;
        }

        /// <summary>
        /// 存储配置文件
        /// </summary>
        /// <returns>成功与否</returns>
        public bool Save()
        {
            string location;
            try
            {
                // The path is the same one Load reads, so a Save followed by a Load round-trips
                // the account list.
                location = AppDomain.CurrentDomain.BaseDirectory + ACCOUNTS_INF_FILE;
            }
            catch (System.AppDomainUnloadedException)
            {
                return false;
            }

            XmlTextWriter xw;
            String id, pswd;

            try
            {
                // The writer overwrites any existing file; the element structure below matches
                // what Load expects: Registry, then Users with an optional auto attribute, then
                // one User per account with uid and pwd.
                xw = new XmlTextWriter(location, Encoding.UTF8);
                xw.Formatting = System.Xml.Formatting.Indented;
                xw.WriteStartDocument();
                xw.WriteStartElement("Registry");
                xw.WriteStartElement("Users");
                // An auto-login name is persisted only if it refers to an account being saved;
                // otherwise the attribute is omitted and Load will restore AutoLoginUser as null.
                if (AutoLoginUser != null && AutoLoginUser.Length > 0 && UserList.ContainsKey(AutoLoginUser))
                {
                    xw.WriteAttributeString("auto", AutoLoginUser);
                }

                foreach (KeyValuePair<string, string> pair in UserList)
                {
                    id = (pair.Key == null ? "" : pair.Key);
                    // Passwords are encrypted per entry; since EncryptDES falls back to the plain
                    // text on failure, the stored pwd may be plain text in that case.
                    pswd = (pair.Value == null ? "" : LCServer.EncryptDES(pair.Value));

                    xw.WriteStartElement("User");
                    xw.WriteAttributeString("uid", id);
                    xw.WriteAttributeString("pwd", pswd);
                    xw.WriteEndElement();
                }

                xw.WriteEndElement();
                xw.WriteEndElement();
                // Closing flushes the document to disk; any exception before this point makes Save
                // return false.
                xw.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 用户登录信息
        /// <summary>
        /// 按用户名返回密码
        /// </summary>
        /// <param name="name">用户名</param>
        /// <returns>密码，如果用户名无效返回null</returns>
        public String GetPswd(String name)
        {
            // Returns the decrypted password loaded from the registry file, or null for a null or
            // unknown name.
            if (name != null && UserList.ContainsKey(name))
            {
                return UserList[name];
            }
            return null;
        }
        #endregion

        #region 用户相关讯息

        /// <summary>
        /// 用户登录状态
        /// </summary>
        /// <param name="name">用户名</param>
        /// <param name="pswd">密码</param>
        /// <returns>
        /// 0:登录成功
        /// 1:无法连接服务器
        /// 2:用户名或密码错误
        /// </returns>
        public int UserLogin(string name, string pswd)
        {
            // A null result covers both network failures and unparsable responses, so both map to
            // status 1.
            LCLoginJson json = Login(name, pswd);
            if (json == null)
            {
                User = null;
                UserToken = null;
                return 1;
            }
            else
            {
                // ret 0 is the server's success code; any other value is reported as bad
                // credentials (status 2) and clears any previous session.
                if (json.ret == 0)
                {
                    UserToken = json.body.token;
                    User = json.body.user;
                    // Assigning the property (not the field) raises PropertyChanged and begins
                    // loading the root node's children for the new token.
                    UserDocNode = LCDocumentNode.GetRoot(UserToken);
                    return 0;
                }
                else
                {
                    UserToken = null;
                    User = null;
                    return 2;
                }
            }
        }

        /// <summary>
        /// 用户退出登录
        /// </summary>
        /// <returns></returns>
        public  int UserLogout()
        {
            // The server's reply, or a null result on failure, is ignored; local user and token
            // are cleared and 0 is returned in every case.
            Logout(UserToken);
            User = null;
            UserToken = null;
            return 0;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>上传成功与否</returns>
        public int UserUpload(string filePath)
        {
            // Status 2 here and for a rejected upload below means the caller cannot distinguish a
            // missing file from a server refusal; 1 means no usable response.
            if (!File.Exists(filePath))
            {
                return 2;//指定的文件不存在
            }
            LCUploadJson json;
            // The type is the text after the last dot, provided that dot comes after the last
            // backslash: "C:\a\b.docx" gives dot 6 > slash 4, so "docx"; "C:\a.b\file" gives dot 3
            // < slash 5, so the default "lsn". Forward slashes are not treated as separators.
            int dotIndex = filePath.LastIndexOf(".");
            int slashIndex = filePath.LastIndexOf("\\");
            string type;
            if (dotIndex > slashIndex) type = filePath.Substring(dotIndex + 1);
            else type = "lsn";

            json = Upload(UserToken, type, filePath);

            if (json == null)
            {
                return 1;//服务器暂时无法找到
            }
            else
            {
                if (json.ret == 0)
                {
                    return 0;
                }
                else
                {
                    return 2;
                }
            }
        }

        /// <summary>
        /// 上传文件流
        /// </summary>
        /// <param name="stream">作为文件输入的文件流</param>
        /// <returns>上传成功与否</returns>
        public int UserUpload(MemoryStream stream, string name, string ext)
        {
            // Uses the same status mapping as the file-path overload: 0 success, 1 no response, 2
            // rejected; ext doubles as the content type.
            LCUploadJson json;
            json = Upload(UserToken, name, ext, stream);
            if (json == null)
            {
                return 1;//服务器暂时无法找到
            }
            else
            {
                if (json.ret == 0)
                {
                    return 0;
                }
                else
                {
                    return 2;
                }
            }
        }

        /// <summary>
        /// 列举用户的文档列表
        /// </summary>
        /// <returns>列举用户文档列表成功与否</returns>
        public int UserGetDocs()
        {
            // Status 1 covers both an unreachable server and a non-zero ret, and in both cases
            // UserDocsList is reset to null, so stale lists are never kept after a failed refresh.
            LCDocsJson json = GetDocs(UserToken);
            if (json == null)
            {
                UserDocsList = null;
                return 1;//服务器暂时无法找到
            }
            else
            {
                if (json.ret == 0)
                {
                    UserDocsList = json.list;
                    return 0;
                }
                else
                {
                    UserDocsList = null;
                    return 1;//服务器暂时无法找到
                }
            }
        }

        /// <summary>
        /// 列举用户的资源列表
        /// </summary>
        /// <returns>列举用户资源列表成功与否</returns>
        public int UserGetRess()
        {
            // Same pattern as UserGetDocs, for UserRessList.
            LCRessJson json = GetRess(UserToken);
            if (json == null)
            {
                UserRessList = null;
                return 1;//服务器暂时无法找到
            }
            else
            {
                if (json.ret == 0)
                {
                    UserRessList = json.list;
                    return 0;
                }
                else
                {
                    UserRessList = null;
                    return 1;//服务器暂时无法找到
                }
            }
        }
        #endregion

        #region HTTP POST
        #region 登录与退出
        /// <summary>
        /// Web请求，用户使用账号密码登录
        /// </summary>
        /// <param name="name">用户名</param>
        /// <param name="pswd">密码</param>
        /// <returns>是否成功登录</returns>
        private LCLoginJson Login(string name, string pswd)
        {
            try
            {
                // The account name is URL-escaped, while the password is sent only as its
                // lowercase MD5 hex digest, which needs no escaping; e.g. name "a b" is sent as
                // "a%20b".
                string form = String.Format("account={0}&password={1}&term_manufacturer={2}", Uri.EscapeDataString(name), LCServer.GetMD5(pswd), "Microsoft");
                byte[] postBytes = Encoding.UTF8.GetBytes(form);

                string url = ServerAddress + LoginAddress;
                System.Net.WebClient client = new System.Net.WebClient();
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                // UploadData throws on HTTP error statuses as well as connection failures, and
                // both land in the catch blocks that return null.
                byte[] responseBytes = client.UploadData(url, "POST", postBytes);
                string data = Encoding.UTF8.GetString(responseBytes);

                // Deserialization failures also end in the general catch and return null.
                LCLoginJson json = JsonConvert.DeserializeObject<LCLoginJson>(data);
                return json;
            }
            catch (System.Net.WebException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Web请求，用户结束登录状态
        /// </summary>
        /// <param name="token">令牌</param>
        /// <returns>是否成功退出</returns>
        private LCLogoutJson Logout(string token)
        {
            try
            {
                // The token is not escaped; a null token formats as "token=", with an empty value.
                string form =String.Format("token={0}", token);
                byte[] postBytes = Encoding.UTF8.GetBytes(form);

                string url = ServerAddress + LogoutAddress;
                System.Net.WebClient client = new System.Net.WebClient();
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                byte[] responseBytes = client.UploadData(url, "POST", postBytes);
                string data = Encoding.UTF8.GetString(responseBytes);
                LCLogoutJson json = JsonConvert.DeserializeObject<LCLogoutJson>(data);
                return json;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region 检查更新
        /// <summary>
        /// Web请求，获取最新的升级版本及其下载地址
        /// </summary>
        /// <returns>升级信息，失败时为null</returns>
        public LCUpgradeJson GetUpgrade()
        {
            try
            {
                string url = ServerAddress + UpgradeAddress;
                System.Net.WebClient client = new System.Net.WebClient();
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                // Posts an empty body; the upgrade data comes entirely from the JSON response.
                byte[] responseBytes = client.UploadData(url, "POST", new byte[0]);
                string data = Encoding.UTF8.GetString(responseBytes);
                LCUpgradeJson json = JsonConvert.DeserializeObject<LCUpgradeJson>(data);
                return json;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region 像素盒的文件上传下载
        /// <summary>
        /// Web请求，用户上传文档到云端
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="filePath">上传文件的缓存路径</param>
        /// <returns>是否成功上传</returns>
        private LCUploadJson Upload(string token, string contentType, string filePath)
        {
            FileStream fs = null;
            try
            {
                // A null ServerAddress yields a path-only URL, which WebRequest.Create rejects, so
                // the method returns null.
                string url = ServerAddress + UploadAddress;
                if (contentType == null) contentType = "";

                //使用HttpWebRequest进行文件上传
                string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                // The file name is the text after the last backslash; with no backslash,
                // LastIndexOf gives -1 and the whole path is used.
                string filename = filePath.Substring(filePath.LastIndexOf("\\") + 1);
                // Each part starts with CRLF then "--" and the boundary, so the first CRLF comes
                // before any part; the three form fields are token, contentType and file, with the
                // file bytes following the file part's headers.
                string partStart = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=";
                string tokenPart = partStart + "\"token\"\r\n\r\n" + token;
                string typePart = partStart + "\"contentType\"\r\n\r\n" + contentType;
                string filePart = partStart + "\"file\"; filename=\"" + filename + "\"\r\nContent-Type: application/octet-stream\r\n\r\n";

                string text = tokenPart + typePart + filePart;
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                BinaryReader reader = new BinaryReader(fs);

                // Each Read returns at most 10240 bytes: a 25,000-byte file is copied in reads of
                // 10240, 10240 and 4520, then a 0 read ends the loop.
                byte[] buffer = new byte[10240]; //x * YB 的大小无所谓，只要不为0就行
                byte[] endBoundary = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");

                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                webRequest.Method = "POST";
                // With write buffering off the body streams straight to the connection, so
                // ContentLength must be set before GetRequestStream and must equal the bytes
                // actually written.
                webRequest.AllowWriteStreamBuffering = false;
                webRequest.Timeout = int.MaxValue; //设置连接超时时间
                webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                // Header text bytes plus file length plus closing-boundary bytes; changing any
                // written part without updating this sum makes the request fail.
                webRequest.ContentLength = bytes.Length + fs.Length + endBoundary.Length;
                
                //开始执行post
                
                Stream stream = webRequest.GetRequestStream();
                stream.Write(bytes, 0, bytes.Length);

                int size = reader.Read(buffer, 0, buffer.Length);
                while(size > 0)
                {
                    stream.Write(buffer, 0, size); //写入流
                    size = reader.Read(buffer, 0, buffer.Length); //每次读区10k，不为0，即不到文件尾
                }
                // The closing boundary ends with "--" and marks the end of the multipart body.
                stream.Write(endBoundary, 0, endBoundary.Length);
                stream.Close();
                reader.Close();

                //结束执行
                System.Net.WebResponse webResponse = webRequest.GetResponse();
                Stream responseStream = webResponse.GetResponseStream();
                StreamReader responseReader = new StreamReader(responseStream, Encoding.UTF8);
                
                text = responseReader.ReadToEnd();
                LCUploadJson json = JsonConvert.DeserializeObject<LCUploadJson>(text);
                responseStream.Close();
                responseReader.Close();

                return json;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // The finally closes the file even when the request or response fails.
                if (fs != null) fs.Close();
            }
        }


        /// <summary>
        /// Web请求，用户传输文件流
        /// </summary>
        /// <param name="token">令牌</param>
        /// <param name="stream">上传文件的缓存流(此函数会重置文件指针，传入时无需重置)</param>
        /// <returns>是否成功上传</returns>
        private LCUploadJson Upload(string token, string name, string ext, MemoryStream stream)
        {
            try
            {
                string url = ServerAddress + UploadAddress;

                //使用HttpWebRequest进行文件上传
                string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                string filename = name + "." + ext;
                string partStart = "\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=";
                string tokenPart = partStart + "\"token\"\r\n\r\n" + token;
                string typePart = partStart + "\"contentType\"\r\n\r\n" + ext;
                string filePart = partStart + "\"file\"; filename=\"" + filename + "\"\r\nContent-Type: application/octet-stream\r\n\r\n";

                string text = tokenPart + typePart + filePart;
                byte[] bytes = Encoding.UTF8.GetBytes(text);

                // Rewinding here means the caller's stream position does not matter; the whole
                // stream, from byte 0 to Length, is sent.
                stream.Seek(0, SeekOrigin.Begin);
                BinaryReader reader = new BinaryReader(stream);

                byte[] buffer = new byte[10240]; //x * YB 的大小无所谓，只要不为0就行
                byte[] endBoundary = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");

                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                webRequest.Method = "POST";
                webRequest.AllowWriteStreamBuffering = false;
                webRequest.Timeout = int.MaxValue; //设置连接超时时间
                webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                // Uses the full stream length, which matches what the loop below writes because
                // reading starts at position 0.
                webRequest.ContentLength = bytes.Length + stream.Length + endBoundary.Length;
                System.Net.WebResponse webResponse;
                Stream responseStream, requestStream;
                StreamReader responseReader;
                //开始执行post

                LCUploadJson json;
                requestStream = webRequest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);

                int size = reader.Read(buffer, 0, buffer.Length);
                while (size > 0)
                {
                    requestStream.Write(buffer, 0, size); //写入流
                    size = reader.Read(buffer, 0, buffer.Length); //每次读区10k，不为0，即不到文件尾
                }
                requestStream.Write(endBoundary, 0, endBoundary.Length);

                // Flush and Close complete the body before GetResponse; with buffering off the
                // request is not finished until the stream is closed.
                requestStream.Flush();
                requestStream.Close();
                //结束执行
                
                webResponse = webRequest.GetResponse();
                responseStream = webResponse.GetResponseStream();
                responseReader = new StreamReader(responseStream, Encoding.UTF8);
                json = JsonConvert.DeserializeObject<LCUploadJson>(responseReader.ReadToEnd());
                responseStream.Close();
                responseReader.Close();

                return json;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
        #region 列举用户文档、资源
        /// <summary>
        /// Web请求，获取用户的文档列表
        /// </summary>
        /// <param name="token">令牌</param>
        /// <returns>是否成功获取</returns>
        private LCDocsJson GetDocs(string token)
        {
            try
            {
                // Same form shape as Logout; the token is sent unescaped.
                string form = String.Format("token={0}", token); 
                byte[] postBytes = Encoding.UTF8.GetBytes(form);
                string url = ServerAddress + DocsAddress;
                System.Net.WebClient client = new System.Net.WebClient();
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                byte[] responseBytes = client.UploadData(url, "POST", postBytes);
                string data = Encoding.UTF8.GetString(responseBytes);

                LCDocsJson json = JsonConvert.DeserializeObject<LCDocsJson>(data);
                return json;
            }
            catch (Exception)
            {

                return null;
            }
        }

        /// <summary>
        /// Web请求，获取用户的资源列表
        /// </summary>
        /// <param name="token">令牌</param>
        /// <returns>是否成功获取</returns>
        private LCRessJson GetRess(string token)
        {
            try
            {
                // Identical request to GetDocs except for the path, RessAddress.
                string form = String.Format("token={0}", token);
                byte[] postBytes = Encoding.UTF8.GetBytes(form);

                string url = ServerAddress + RessAddress;
                System.Net.WebClient client = new System.Net.WebClient();
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                byte[] responseBytes = client.UploadData(url, "POST", postBytes);
                string data = Encoding.UTF8.GetString(responseBytes);

                LCRessJson json = JsonConvert.DeserializeObject<LCRessJson>(data);
                return json;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region 事件模块
        /// <summary>
        /// 绑定属性改变的事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 在属性改变时触发这个函数
        /// </summary>
        /// <param name="name">属性名</param>
        private void NotifyPropertyChanged(string name)
        {
            // The null check avoids invoking the event when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
        #endregion
    }
}
