/*
 * Each method passes its argument array to RunMethod together with its own name and returns that
 * call's result.
 */
namespace Seldalio.Campus.Protocol.Wes.Guog
{
    public class sign : wbase
    {
        #region 功能

        public object Certificate(object[] i_args)
        {
            return RunMethod("Certificate", i_args);
        }

        public object TokenVerify(object[] i_args)
        {
            return RunMethod("TokenVerify", i_args);
        }

        #endregion
    }
}
