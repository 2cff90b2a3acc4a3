/*
 * Holds question-and-answer records grouped per card: Data pairs an Ask string with an Ans string,
 * and StuData keeps a CardCode, a TopicType and a Datas list of those pairs. Neither class
 * validates or converts anything, so values pass through the properties unchanged.
 */
using System.Collections.Generic;

namespace Seldalio.Campus.Protocol.Com.Obrino
{
    /// <summary>
    /// 问答数据类
    /// </summary>
    public class Data
    {
        // Fields
        private string _Ask;
        private string _Ans;


        // Properties
        public string Ask
        {
            get
            {
                return this._Ask;
            }
            set
            {
                this._Ask = value;
            }
        }

        public string Ans
        {
            get
            {
                return this._Ans;
            }
            set
            {
                this._Ans = value;
            }
        }
    }

    public class StuData
    {
        // Fields
        private string _CardCode;
        private string _TopicType;
        /// <summary>
        /// Datas is a public field with no initializer, so it stays null until a caller assigns a
        /// list, and calling Add on a fresh StuData throws.
        /// </summary>
        public List<Data> Datas;

        // Properties
        public string CardCode
        {
            get
            {
                return this._CardCode;
            }
            set
            {
                this._CardCode = value;
            }
        }

        public string TopicType
        {
            get
            {
                return this._TopicType;
            }
            set
            {
                this._TopicType = value;
            }
        }
    }


}
