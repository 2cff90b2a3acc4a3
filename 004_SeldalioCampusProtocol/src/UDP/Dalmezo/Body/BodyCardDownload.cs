/*
 * BCardDel and BCardChange are body layouts made of Property fields. Each class builds its
 * Property objects in the constructor and exposes their Value through string properties, so every
 * read or write goes through those objects. The first constructor argument counts up 1, 2, 3
 * across the fields of each class.
 */
namespace Seldalio.Campus.Protocol.UDP.Dalmezo.Body
{
    public class BCardDel : IBase
    {
        #region Properties 属性

        private Property _DownNum;
        private Property _CardCode;

        public string DownNum { get { return _DownNum.Value; } set { _DownNum.Value = value; } }
        public string CardCode { get { return _CardCode.Value; } set { _CardCode.Value = value; } }

        #endregion

        public BCardDel()
        {
            _DownNum = new Property(1, eType.Integer, 2);
            // The card code here uses eType.LString, while BCardChange's two card codes use
            // eType.Gather_S, with the same 18 passed.
            _CardCode = new Property(2, eType.LString, 18);
        }

    }

    public class BCardChange : IBase
    {
        #region Properties 属性

        private Property _DownNum;
        private Property _OldCardCode;
        private Property _NewCardCode;

        public string DownNum { get { return _DownNum.Value; } set { _DownNum.Value = value; } }
        public string OldCardCode { get { return _OldCardCode.Value; } set { _OldCardCode.Value = value; } }
        public string NewCardCode { get { return _NewCardCode.Value; } set { _NewCardCode.Value = value; } }

        #endregion

        public BCardChange()
        {
            _DownNum = new Property(1, eType.Integer, 2);
            _OldCardCode = new Property(2, eType.Gather_S, 18);
            _NewCardCode = new Property(3, eType.Gather_S, 18);
        }
    }

}
