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

            StuLsData frame = new StuLsData();

            //判断报文头 开始报文 0B
            string startByte = str.Substring(0, 2);
            string payload = "";

            // Hex pairs are dropped until the start byte "0B", so any leading text is discarded
            // from the caller's string; with no start byte null is returned, and so it is while
            // the start byte has fewer than 6 characters of header with it.
            while (startByte != "0B")
            {
                str = str.Substring(2);
                if (str.Length < 2) return null;
                startByte = str.Substring(0, 2);
            }
            if (str.Length < 6) return null;

            frame.Head = startByte;
            frame.Addr = str.Substring(2, 2);
            frame.Len = str.Substring(4, 2);
            // The length byte counts bytes, so it is doubled into hex characters. For example,
            // "0A" gives 20.
            int payloadLength = Convert.ToInt32(frame.Len, 16) * 2;

            // A frame of three bytes or fewer is skipped and null is returned; until it is whole it
            // is kept like an incomplete frame.
            if (payloadLength <= 6)
            {
                if (str.Length < payloadLength + 6) return null;
                str = str.Substring(6);
                str = str.Substring(payloadLength);
                return null;
            }
            // An incomplete frame returns null, with only the junk before the start byte removed.
            if (str.Length < payloadLength + 6) return null;

            str = str.Substring(6);
            payload = str.Substring(0, payloadLength);
            str = str.Substring(payloadLength);

            frame.Status = payload.Substring(0, 2);
            payload = payload.Substring(2);
            frame.TagCount = payload.Substring(0, 2);
            payload = payload.Substring(2);


            List<StuData> stuDatas = new List<StuData>();
            // Each record is 30 hex characters: a 4-byte card code, a 1-byte topic type and 10
            // answer bytes. The loop runs only while more than 30 remain, so a final block of
            // exactly 30 stays undecoded.
            while (payload.Length > 30)
            {
                string record = payload.Substring(0, 30);
                payload = payload.Substring(30);

                StuData sd = new StuData();
                sd.CardCode = record.Substring(0, 8);
                sd.TopicType = record.Substring(8, 2);
                List<Data> datas = new List<Data>();
                string answers = record.Substring(10);
                int question = 0;
                while (answers.Length >= 2)
                {
                    question++;
                    string answer = answers.Substring(0, 2);
                    answers = answers.Substring(2);
                    Data data = new Data();
                    // Question numbers run from 1 upward within each record.
                    data.Ask = question.ToString();
                    data.Ans = GetAns(answer);
                    datas.Add(data);
                }

                sd.Datas = datas;
                stuDatas.Add(sd);
            }

            frame.StuDatas = stuDatas;
            return frame;
        }

        /// <summary>
        /// 转化答案
        /// </summary>
        /// <param name="answer"></param>
        /// <returns></returns>
        private static string GetAns(string answer)
        {
            string letters = "";
            // Bit 0 maps to A, up to bit 7 for H. For example, 0x05 gives "AC" and 0x00 gives an
            // empty string. Non-hex input throws.
            int value = Convert.ToInt32(answer, 16);
            string bits = Convert.ToString(value,2);
            bits = bits.PadLeft(8, '0');

            if (bits.Substring(7, 1) == "1") letters += "A";
            if (bits.Substring(6, 1) == "1") letters += "B";
            if (bits.Substring(5, 1) == "1") letters += "C";
            if (bits.Substring(4, 1) == "1") letters += "D";
            if (bits.Substring(3, 1) == "1") letters += "E";
            if (bits.Substring(2, 1) == "1") letters += "F";
            if (bits.Substring(1, 1) == "1") letters += "G";
            if (bits.Substring(0, 1) == "1") letters += "H";

            return letters;
        }
    }
}
