using System.Configuration;

namespace _5NetUtil
{
    public static class NTWS
    {
        // The password of the WS account "<login>_WS", from the appSettings key "PasswordWS_<login>"
        public static string GetPasswordWS_By_Login(string login)
        {
            return ConfigurationManager.AppSettings["PasswordWS_" + login];
        }
    }
}
