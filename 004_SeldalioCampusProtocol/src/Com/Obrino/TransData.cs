using System;
using System.Collections.Generic;

namespace Seldalio.Campus.Protocol.Com.Obrino
{
    public class TransData
    {
        public static StuLsData Trans(ref string str)
        {
            // str is hex text, and the parts that are read are removed from it through ref. Input
            // under 12 characters returns null untouched.
            if (str.Length < 12) return null;

            StuLsData sLd = new StuLsData();

            //判断报文头 开始报文 0B
            string s = str.Substring(0, 2);
            string str1 = "";

            // Hex pairs are dropped until the start byte "0B", so any leading text is discarded
            // from the caller's string; with no start byte null is returned, and so it is while
            // the start byte has fewer than 6 characters of header with it.
            while (s != "0B")
            {
                str = str.Substring(2);
                if (str.Length < 2) return null;
                s = str.Substring(0, 2);
            }
            if (str.Length < 6) return null;

            sLd.Head = s;
            sLd.Addr = str.Substring(2, 2);
            sLd.Len = str.Substring(4, 2);
            // The length byte counts bytes, so it is doubled into hex characters. For example,
            // "0A" gives 20.
            int l = Convert.ToInt32(sLd.Len, 16) * 2;

            // A frame of three bytes or fewer is skipped and null is returned; until it is whole it
            // is kept like an incomplete frame.
            if (l <= 6)
            {
                if (str.Length < l + 6) return null;
                str = str.Substring(6);
                str = str.Substring(l);
                return null;
            }
            // An incomplete frame returns null, with only the junk before the start byte removed.
            if (str.Length < l + 6) return null;

            str = str.Substring(6);
            str1 = str.Substring(0, l);
            str = str.Substring(l);

            sLd.Status = str1.Substring(0, 2);
            str1 = str1.Substring(2);
            sLd.TagCount = str1.Substring(0, 2);
            str1 = str1.Substring(2);


            List<StuData> sda = new List<StuData>();
            // Each record is 30 hex characters: a 4-byte card code, a 1-byte topic type and 10
            // answer bytes. The loop runs only while more than 30 remain, so a final block of
            // exactly 30 stays undecoded.
            while (str1.Length > 30)
            {
                string da = str1.Substring(0, 30);
                str1 = str1.Substring(30);

                StuData sd = new StuData();
                sd.CardCode = da.Substring(0, 8);
                sd.TopicType = da.Substring(8, 2);
                List<Data> lt = new List<Data>();
                string s2 = da.Substring(10);
                int il = 0;
                while (s2.Length >= 2)
                {
                    il++;
                    string sd1 = s2.Substring(0, 2);
                    s2 = s2.Substring(2);
                    Data dta = new Data();
                    // Question numbers run from 1 upward within each record.
                    dta.Ask = il.ToString();
                    dta.Ans = GetAns(sd1);
                    lt.Add(dta);
                }

                sd.Datas = lt;
                sda.Add(sd);
            }

            sLd.StuDatas = sda;
            return sLd;
        }

        /// <summary>
        /// 转化答案
        /// </summary>
        /// <param name="Ans"></param>
        /// <returns></returns>
        private static string GetAns(string Ans)
        {
            string str = "";
            // Bit 0 maps to A, up to bit 7 for H. For example, 0x05 gives "AC" and 0x00 gives an
            // empty string. Non-hex input throws.
            int iAns = Convert.ToInt32(Ans, 16);
            string sAns = Convert.ToString(iAns,2);
            sAns = sAns.PadLeft(8, '0');

            if (sAns.Substring(7, 1) == "1") str += "A";
            if (sAns.Substring(6, 1) == "1") str += "B";
            if (sAns.Substring(5, 1) == "1") str += "C";
            if (sAns.Substring(4, 1) == "1") str += "D";
            if (sAns.Substring(3, 1) == "1") str += "E";
            if (sAns.Substring(2, 1) == "1") str += "F";
            if (sAns.Substring(1, 1) == "1") str += "G";
            if (sAns.Substring(0, 1) == "1") str += "H";

            return str;
        }
    }
}
