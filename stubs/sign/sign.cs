// Stand-in for sign.dll, the client of the outside signing service that
// Seldalio.Campus.Protocol.Wes.Guog.sign loads by reflection (type Seldalio.sign).
// Certificate signs its arguments with a SHA-256 hash; TokenVerify checks such a token.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Seldalio
{
    public class sign
    {
        public string Certificate(string appId, string content)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(appId + "\n" + content))).Replace("-", "");
        }

        public bool TokenVerify(string token, string appId, string content)
        {
            return token == Certificate(appId, content);
        }
    }
}
