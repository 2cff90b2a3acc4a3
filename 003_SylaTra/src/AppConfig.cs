/*
 * Keeps application settings in one shared object: named string options, saved account passwords
 * and an auto-login user, stored as XML in the application base directory, plus a keyword list
 * kept in a separate plain-text file. The constructor fills in defaults and then tries Load, so
 * GetInstance hands out an object already read from disk. Passwords go through EncryptDES on Save
 * and DecryptDES on Load. Changes persist only when a caller invokes Save or SaveIni.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.IO;

namespace SylaTra
{
    /// <summary>
    /// Each member name is the key for its value in Options and in the config file, so renaming a
    /// member drops the value saved under the old name on the next Load.
    /// </summary>
    public enum OptionEnum
    {
        DocPath,
        VideoPath,
        VideoExt,
        HasAudio,
        HasCursor,
        DefaultRulerBgCol,
        DefaultRulerBorderCol,
    }

    public class AppConfig
    {
        /// <summary>
        /// Both file names are appended directly to the application base directory, so the two
        /// files sit side by side there.
        /// </summary>
        private const String CONFIG_FILE = "noteapp.cfg";
        private const String INI_FILE = "noteapp.ini";

        private static AppConfig config = null;

        // des encrypt
        private static String encryptKey = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// Used as the DES initialization vector by both EncryptDES and DecryptDES; the two must
        /// use the same bytes or stored passwords won't decrypt.
        /// </summary>
        private static byte[] Keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Holds one entry per OptionEnum name. Only Default adds keys, and Load and SetOption only
        /// overwrite existing ones.
        /// </summary>
        private Dictionary<string, string> Options;

        /// <summary>
        /// Maps user id to plain-text password in memory; encryption happens only when the map is
        /// written or read.
        /// </summary>
        public Dictionary<string, string> Accounts;

        public String AutoLoginUser;

        /// <summary>
        /// The first call builds the instance, running Default and Load; every later call returns
        /// that same object.
        /// </summary>
        public static AppConfig GetInstance() {
            if (config == null) {
                config = new AppConfig();
            }
            return config;
        }

        /// <summary>
        /// Cap on how many keywords SaveIni writes; LoadIni reads every line with no such limit.
        /// </summary>
        private int keyword_max = 100;

        private AppConfig() {
            Options = new Dictionary<string, string>();
            Accounts = new Dictionary<string, string>();
            AutoLoginUser = "";
            // The constructor never reads the keyword file; LoadIni must be called to fill this
            // list.
            SearchKeywordList = new List<string>();
            // Default runs first so that if Load fails (missing or unreadable file, or wrong root
            // element), every option still has its default value.
            Default();
            Load();
        }

        private void Default()
        {
            // default options
            Options.Clear();
            // Clearing first matters because Load calls Default a second time, and Add would
            // otherwise throw on existing keys. OptionEnum has seven members, so Options ends with
            // seven entries each time.
            foreach (int e in Enum.GetValues(typeof(OptionEnum)))
            {
                string dict_key = Enum.GetName(typeof(OptionEnum), e);
                Options.Add(dict_key, DefaultOption.GetValue(dict_key));
            }
            // clear login infomation
            Accounts.Clear();
            AutoLoginUser = "";
        }

        private string GetOption(string name) {
            // Just for Option dictionary
            if (Options.Keys.Contains(name)) {
                return Options[name];
            }
            return "";
        }

        /// <summary>
        /// Ignores a null name or value and any name not already in Options, so callers can neither
        /// add keys nor store null.
        /// </summary>
        private void SetOption(string name, string value)
        {
            // Just for Option dictionary
            if (name != null && value != null && Options.Keys.Contains(name))
            {
                Options[name] = value;
            }
        }

        public string GetOption(OptionEnum option) {
            return GetOption(option.ToString());
        }

        public void SetOption(OptionEnum option, string value)
        {
            SetOption(option.ToString(), value);
        }

        /// <summary>
        /// Returns false and leaves current values untouched when the path can't be built, the file
        /// can't be parsed, or the root element isn't Configuration.
        /// </summary>
        public bool Load() {
            string filename;
            try
            {
                filename = AppDomain.CurrentDomain.BaseDirectory + CONFIG_FILE;
            }
            catch (AppDomainUnloadedException)
            {
                return false;
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the document are not fetched
            // while loading.
            doc.XmlResolver = null;
            try
            {
                doc.Load(filename);
            }
            catch
            {
                return false;
            }

            XmlNode root = doc.DocumentElement;
            if (root == null || !root.Name.Equals("Configuration")) {
                return false;
            }

            // The reset happens only once the file is known to be valid: options absent from the
            // file fall back to defaults, and previously loaded accounts are discarded.
            Default();

            XmlNode optionRoot = null;
            XmlNode accountRoot = null;
            
            // If several Options or Accounts elements exist, the last one of each is used.
            foreach (XmlNode node in root.ChildNodes) {
                if (node.Name.Equals("Options")) {
                    optionRoot = node;
                }
                else if (node.Name.Equals("Accounts")) {
                    accountRoot = node;
                }
            }

            if (optionRoot != null) {
                foreach (XmlNode node in optionRoot.ChildNodes) {
                    if (node.Name.Equals("Setter")) {
                        XmlAttribute nameAttr = node.Attributes["name"];
                        XmlAttribute valueAttr = node.Attributes["value"];
                        // A Setter is skipped if either attribute is missing or its name isn't an
                        // OptionEnum name.
                        if (nameAttr != null && valueAttr != null && Options.ContainsKey(nameAttr.Value)) {
                            Options[nameAttr.Value] = valueAttr.Value;
                        }
                    }
                }
            }

            if (accountRoot != null) {
                XmlAttribute autoAttr = accountRoot.Attributes["auto"];
                AutoLoginUser = autoAttr == null ? "" : autoAttr.Value;

                foreach (XmlNode node in accountRoot.ChildNodes) {
                    if (node.Name.Equals("User")) {
                        XmlAttribute uidAttr = node.Attributes["uid"];
                        XmlAttribute pwdAttr = node.Attributes["pwd"];
                        if (uidAttr != null && pwdAttr != null) {
                            // DecryptDES returns its input when that input isn't valid Base64 or
                            // fails to decrypt, so a password stored unencrypted is read back as
                            // it is.
                            Accounts.Add(uidAttr.Value, DecryptDES(pwdAttr.Value));
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Rewrites the whole state to the file and returns false instead of throwing when the path
        /// can't be built or any write fails.
        /// </summary>
        public bool Save() {
            string filename;
            try {
                filename = AppDomain.CurrentDomain.BaseDirectory + CONFIG_FILE;
            }
            catch (AppDomainUnloadedException) {
                return false;
            }

            XmlTextWriter writer;
            try
            {
                writer = new XmlTextWriter(filename, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;

                writer.WriteStartDocument();

                writer.WriteStartElement("Configuration");

                writer.WriteStartElement("Options");
                foreach (KeyValuePair<string, string> pair in Options) {
                    writer.WriteStartElement("Setter");
                    writer.WriteAttributeString("name", pair.Key);
                    writer.WriteAttributeString("value", pair.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement("Accounts");
                writer.WriteAttributeString("auto", AutoLoginUser);
                foreach (KeyValuePair<string, string> pair in Accounts) {
                    string uid = pair.Key == null ? "" : pair.Key;
                    // A null password is written as an empty string, and EncryptDES also returns
                    // an empty string unchanged.
                    string pwd = pair.Value == null ? "" : EncryptDES(pair.Value);
                    writer.WriteStartElement("User");
                    writer.WriteAttributeString("uid", uid);
                    writer.WriteAttributeString("pwd", pwd);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteEndElement();

                writer.Close();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        // DES Encrypt
        public static string EncryptDES(string encryptString) {
            if (string.IsNullOrEmpty(encryptString)) {
                return encryptString;
            }
            try {
                // Only the first eight characters of encryptKey form the key, since DES uses an
                // 8-byte key. A key string shorter than eight characters makes Substring throw,
                // and the catch then returns the input.
                byte[] keys = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                byte[] rgbIV = Keys;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
                    DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                    MemoryStream mStream = new MemoryStream();
                    CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(keys, rgbIV), CryptoStreamMode.Write);
                    cStream.Write(inputByteArray, 0, inputByteArray.Length);
                    cStream.FlushFinalBlock();
                    return Convert.ToBase64String(mStream.ToArray());
            }
            catch {
                return encryptString;
            }
        }

        // DES Decrypt
        public static string DecryptDES(string decryptString) {
            if (string.IsNullOrEmpty(decryptString)) {
                return decryptString;
            }
            try {
                byte[] keys = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                byte[] rgbIV = Keys;
                // Input that isn't valid Base64 throws here and ends in the catch, which returns
                // it as is.
                byte[] inputByteArray = Convert.FromBase64String(decryptString);
                    DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
                    MemoryStream mStream = new MemoryStream();
                    CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(keys, rgbIV), CryptoStreamMode.Write);
                    cStream.Write(inputByteArray, 0, inputByteArray.Length);
                    cStream.FlushFinalBlock();
                    return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                return decryptString;
            }
        }

        // Search Keyword List  
        public List<string> SearchKeywordList { get; private set; }
        /// <summary>
        /// Replaces the list with every line of the file, empty lines included. If the file is
        /// missing the list stays empty, and if reading fails midway it keeps the lines read so
        /// far.
        /// </summary>
        public void LoadIni() {
            SearchKeywordList.Clear();

            var path = "";
            try
            {
                path = AppDomain.CurrentDomain.BaseDirectory + INI_FILE;
            }
            catch (AppDomainUnloadedException)
            {
                return;
            }

            if (!File.Exists(path))
            {
                return;
            }

            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    string line = "";
                    while ((line = sr.ReadLine()) != null)
                    {
                        SearchKeywordList.Add(line);
                    }
                }
            }
            catch
            {
                return;
            }

        }

        /// <summary>
        /// Writes at most keyword_max entries, one per line, in list order. With 150 keywords, only
        /// the first 100 reach the file, and the next LoadIni returns just those.
        /// </summary>
        public void SaveIni() {
            var path = "";
            try
            {
                path = AppDomain.CurrentDomain.BaseDirectory + INI_FILE;
            }
            catch (AppDomainUnloadedException)
            {
                return;
            }

            if (File.Exists(path))
            {
                File.Delete(path);
            }

            try
            {
                using (StreamWriter sw = new StreamWriter(path))
                {
                    int count = 0;
                    foreach (String keyword in SearchKeywordList)
                    {
                        if (count >= keyword_max)
                        {
                            break;
                        }
                        sw.WriteLine(keyword);
                        count++;
                    }
                }
            }
            catch
            {
                return;
            }

        }

    }
}
