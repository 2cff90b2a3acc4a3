/*
 * Packs a header and a reflected body into a length-prefixed text message, and parses such a
 * message back. LsString collects the body's non-public Property fields into ls through ConsLs.
 * GetPropertyString then formats each field by its Type and Len, writes gathered list columns
 * after the plain fields, and prefixes the function number, the sequence number and a four-digit
 * byte length. ConBody checks the stated length, reads the header, finds the body type through
 * BaseParam and fills a new instance at its field widths. On both sides, lengths count
 * Encoding.Default bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace Seldalio.Campus.Protocol.UDP.Dalmezo
{
	/// <summary>
	/// 报文接口
	/// </summary>
    public class Package
    {
        /// <summary>
        /// 报文头
        /// </summary>
        public UHead Head;
        /// <summary>
        /// 报文体
        /// </summary>
        public Body.IBase Body;
        /// <summary>
        /// 报文字段集合
        /// </summary>
        protected List<Property> ls;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Package()
        {
            this.ls = new List<Property>();
            Head = new UHead();
            // Each new package starts with the sequence number from BaseParam.G_Fno; ConBody
            // overwrites it with the received one.
            Head.Seq_no.Value = BaseParam.G_Fno;
        }

        /// <summary>
        /// 转为报文格式化封装字符
        /// </summary>
        /// <returns></returns>
        public string LsString()
        {
            if (this.Body != null)
            {
                // The function number is looked up from the body's full type name only when none
                // is set yet, so a value assigned beforehand or read by ConBody is kept.
                if (string.IsNullOrEmpty(Head.Func_no.Value))
                    Head.Func_no.Value = BaseParam.FNo(this.Body.GetType().ToString());
                // ls is emptied first, so a second call builds the same string again.
                this.ls.Clear();
                // ConsLs adds the body's fields in reflection order, and the fields are written in
                // that order.
                this.ConsLs(this.Body);
            }

            // With no body, ls is left as it was (empty for a new package), so only the header and
            // length are written.
            return this.GetPropertyString();
        }

        /// <summary>
        /// 获取字段集合方法
        /// </summary>
        /// <returns></returns>
        public List<Property> GetPropertyInfoArray()
        {
            List<Property> properties = new List<Property>();
            // Any exception, such as part.GetType() on a null Body or a field that is not a
            // Property, ends the walk, and the fields collected so far are returned unsorted.
            try
            {
                Type type = this.GetType();
                // Without binding flags this returns the public fields Head and Body; the
                // protected ls is not included.
                FieldInfo[] fields = type.GetFields();
                for (int i = 0; i < fields.Length; i++)
                {
                    object part = fields[i].GetValue(this);
                    Type partType = part.GetType();
                    // Each part's non-public instance fields are taken, which for UHead are its
                    // internal Length, Func_no and Seq_no.
                    FieldInfo[] partFields = partType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                    for (int ii = 0; ii < partFields.Length; ii++)
                    {
                        properties.Add((Property)partFields[ii].GetValue(part));
                    }

                }

                properties.Sort();
            }
            catch (Exception)
            {
            }
            return properties;
        }


        /// <summary>
        /// 字段转为字符串
        /// </summary>
        /// <returns></returns>
        public string GetPropertyString()
        {
            string rs = "";
            string val;
            int len;
            eType type;
            string str = "";
            int byteCount, charCount, extraBytes;
            List<string[]> gathered = new List<string[]>();
            for (int i = 0; i < ls.Count; i++)
            {
                Property p = ls[i];
                val = p.Value;
                len = p.Len;
                type = p.Type;
                byteCount = 0;
                charCount = 0;
                extraBytes = 0;
                // A property whose value is null is left out entirely, with no padding written for
                // it.
                if (val != null)
                {
                    switch (type)
                    {
                        case eType.String:
                            // Strings are padded with 35 spaces and cut to len, so longer values
                            // are truncated; for len 4, "ab" becomes "ab" followed by two spaces.
                            str = val + "                                   ";
                            charCount = val.Length;
                            byteCount = Encoding.Default.GetByteCount(val);
                            extraBytes = byteCount - charCount;
                            // len drops by the bytes beyond one per character, so the text fills
                            // len bytes: three two-byte characters give extraBytes 3, and width 31
                            // keeps 28 characters, that is 6 bytes plus 25 spaces.
                            if (extraBytes > 0)
                                len -= extraBytes;
                            rs += str.Substring(0,len);
                            break;
                        case eType.Integer:
                            str = "0000000000000000000000000000000000000000000" + val;
                            // Integers are left-padded with zeros and the last len characters are
                            // kept, so for len 4 "12" gives "0012" and "123456" gives "3456".
                            rs += str.Substring(str.Length - len, len);
                            break;
                        case eType.Datetime:
                            // Dates are parsed and always written as 14 digits, whatever len says.
                            str = DateTime.Parse(val).ToString("yyyyMMddHHmmss");
                            rs += str;
                            break;
                        case eType.LString:
                            // Each comma-separated item is padded and cut like a String to the
                            // same width, and the items are appended in order.
                            string[] listItems = val.Split(',');
                            string listItem="";
                            for (int ii = 0; ii < listItems.Length; ii++)
                            {
                                int slen = len;
                                listItem = listItems[ii];
                                str = listItem + "                                   ";
                                charCount = listItem.Length;
                                byteCount = Encoding.Default.GetByteCount(listItem);
                                extraBytes = byteCount - charCount;
                                if (extraBytes > 0)
                                    slen -= extraBytes;
                                rs += str.Substring(0, slen);
                            }
                            break;
                        case eType.Gather_S:
                            // Gathered items are not appended here. They are stored as a column in
                            // gathered and written after all other fields.
                            string[] stringItems = val.Split(',');
                            string stringItem="";
                            string[] stringColumn = new string[stringItems.Length];
                            
                            for (int ii = 0; ii < stringItems.Length; ii++)
                            {
                                int slen = len;
                                stringItem = stringItems[ii];
                                str = stringItem + "                                                                          ";
                                charCount = stringItem.Length;
                                byteCount = Encoding.Default.GetByteCount(stringItem);
                                extraBytes = byteCount - charCount;
                                if (extraBytes > 0)
                                    slen -= extraBytes;
                                stringColumn[ii] = str.Substring(0, slen);
                                // String.Split always yields at least one item, so each gathered
                                // property adds exactly one column, after its last item.
                                if (ii == (stringItems.Length - 1))
                                    gathered.Add(stringColumn);
                            }
                            break;
                        case eType.Gather_I:
                            string[] intItems = val.Split(',');
                            string intItem="";
                            string[] intColumn = new string[intItems.Length];

                            for (int ii = 0; ii < intItems.Length; ii++)
                            {
                                intItem = intItems[ii];
                                str = "0000000000000000000000000000000000000000000" + intItem;
                                intColumn[ii] = str.Substring(str.Length - len, len);
                                if (ii == (intItems.Length - 1))
                                    gathered.Add(intColumn);
                            }
                            break;
                    }
                }
            }
            int count = gathered.Count;
            string gatheredText = "";
            if (count > 0)
            {
                // Columns are interleaved row by row, with the row count taken from the first
                // column: columns a,b and x,y are written as a, x, b, y. A later column with fewer
                // items makes column[i] throw.
                int rowCount=gathered[0].Length ;
                for (int i = 0; i < rowCount; i++)
                {
                    for (int ii = 0; ii < count;ii++ )
                    {
                        string[] column = gathered[ii];
                        gatheredText += column[i];
                    }
                }
            }
            rs += gatheredText;
            rs = Head.Seq_no.Value + rs;
            // Prepending the sequence number and then the function number gives function number,
            // sequence number, body; the header values go in as stored, without padding.
            rs = Head.Func_no.Value + rs;
            // The stated length counts its own 4 digits, so 30 bytes of content give "0034".
            int totalLength = Encoding.Default.GetByteCount(rs) + 4;
            str = "0000" + totalLength.ToString();
            // Only the last four digits are kept, so a total over 9999 loses its leading digits.
            rs = str.Substring(str.Length - 4, 4) + rs;
            return rs;
        }

        /// <summary>
        /// 把类转为集合
        /// </summary>
        /// <param name="body"></param>
        public void ConsLs(Object body)
        {

            if (body != null)
            {
                Type bodyType = body.GetType();

                // Every non-public instance field of the body is taken, and a field holding
                // something other than a Property makes the cast throw.
                FieldInfo[] fields = bodyType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                for (int i = 0; i < fields.Length; i++)
                {
                    // ls is not cleared here, so repeated calls append; LsString clears it first.
                    ls.Add((Property)fields[i].GetValue(body));
                }
            }
        }
		
		/// <summary>
		/// 取出报文头信息
		/// </summary>
		/// <param name="receivemsg">接收到的报文字符串</param>
		/// <param name="leftmsg">剩余的报文字符串</param>
		/// <returns>成功为true，失败为false</returns>
        public bool ConBody(string receivemsg, out string leftmsg)
        {
            //报文头开始位置
            int position = 0;
            int receivedLength = 0;
            int messageLength = 0;
            leftmsg = "";
            // The stated length counts Encoding.Default bytes, as GetPropertyString writes it, so
            // the message is measured and cut in those bytes.
            byte[] bytes = Encoding.Default.GetBytes(receivemsg);
            // The length is read from the first Head.Length.Len characters and trimmed; int.Parse
            // throws if they are not a number.
            Head.Length.Value = receivemsg.Substring(position, Head.Length.Len).Trim();
            position += Head.Length.Len;
            messageLength = int.Parse(Head.Length.Value);

            receivedLength = bytes.Length;
            if (messageLength > receivedLength)
            {
                // leftmsg stays empty here, so the caller must keep the whole received text and
                // call again when more arrives.
                return false;//报文段不完整
            }
            else
            {
                //剩余报文段
                leftmsg = Encoding.Default.GetString(bytes, messageLength, receivedLength - messageLength);
                // With a stated length of 20 and 25 bytes received, the first 20 bytes stay here
                // and the last 5 went to leftmsg.
                Array.Resize(ref bytes, messageLength);
                receivemsg = Encoding.Default.GetString(bytes);
                //取出功能号
                Head.Func_no.Value = receivemsg.Substring(position, this.Head.Func_no.Len).Trim();
                position += Head.Func_no.Len;

                //取出流水号
                Head.Seq_no.Value = receivemsg.Substring(position, this.Head.Seq_no.Len).Trim();
                position += Head.Seq_no.Len;

                //根据功能号获取报文体类名
                string className = BaseParam.ClassName(Head.Fno);
                Assembly assembly = Assembly.Load("Seldalio.Campus.Protocol");
                Type type = assembly.GetType(className);
                if (type == null)
                {
                    // Unlike the incomplete case, leftmsg and the header are already set when this
                    // returns false.
                    return false;
                }
                // The body's parameterless constructor creates its Property objects, and their Len
                // values give the widths read below.
                object obj = Activator.CreateInstance(type);
                //取报文各段类型
                FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
                for (int i = 0; i < fields.Length; i++)
                {
                    Property p = (Property)fields[i].GetValue(obj);
                    // Fields are cut one after another at their declared widths in bytes and kept
                    // untrimmed. GetString throws if the message is shorter than the fields need.
                    p.Value = Encoding.Default.GetString(bytes, position, p.Len);
                    position += p.Len;
                    fields[i].SetValue(obj, p);
                }
                // A body type with no non-public instance fields yields a null Body, yet true is
                // returned.
                if (fields.Length == 0)
                    this.Body = null;
                else
                    this.Body = (Body.IBase)obj;
                return true;
            }
        }
    }

}
