using System.Collections.Generic;

namespace Seldalio.Campus.Protocol.Com.Obrino
{
    /// <summary>
    /// 一帧答题器数据：帧头、地址、长度、状态、标签数和各学生答题
    /// </summary>
    public class StuLsData
    {
        /// <summary>
        /// Each field holds hex text from the frame, e.g. Head "0B" and Addr "01" in the tests.
        /// </summary>
        public string Head { get; set; }
        public string Addr { get; set; }
        public string Len { get; set; }
        public string Status { get; set; }
        public string TagCount { get; set; }
        public List<StuData> StuDatas { get; set; }
    }
}
