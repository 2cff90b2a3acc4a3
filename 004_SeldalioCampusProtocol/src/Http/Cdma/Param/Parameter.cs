/*
 * Parameter exposes a string Code that the abstract subclasses fix per kind, POwnNumber returning
 * "9" and PWhiteList "7", for concrete subclasses to inherit.
 */
namespace Seldalio.Campus.Protocol.Http.Cdma.Param
{
    public abstract class Parameter
    {
        public abstract string Code { get; }
    }

    public abstract class POwnNumber : Parameter
    {
        public override string Code
        {
            get { return "9"; }
        }
    }

    public abstract class PWhiteList : Parameter
    {
        public override string Code
        {
            get { return "7"; }
        }
    }
}
