/*
 * Abstract Parameter type whose Code property returns the fixed string "a".
 */
namespace Seldalio.Campus.Protocol.Http.Cdma.Param
{
    public abstract class PClockAlarm : Parameter
    {
        public override string Code 
        {
            get { return "a"; }
        }
    }
}
