/*
 * Abstract Parameter type whose Code property returns the fixed string "b".
 */
namespace Seldalio.Campus.Protocol.Http.Cdma.Param
{
    public abstract class PSmsSetting : Parameter
    {
        public override string Code 
        {
            get { return "b"; }
        }
    }
}
