/*
 * Abstract Parameter type whose Code property returns the fixed string "2".
 */
namespace Seldalio.Campus.Protocol.Http.Cdma.Param
{
    public abstract class PSmsNumber : Parameter
    {
        public override string Code 
        {
            get { return "2"; }
        }
    }
}
