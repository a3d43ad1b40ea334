using System.Net;

namespace Zaldetor
{
    public static class CommonFunction
    {
        /// <summary>
        /// Writes strIp without leading zeros in its parts ("192.168.001.010" gives "192.168.1.10") to strResult;
        /// false when strIp is not an IPv4 address.
        /// </summary>
        public static bool GetNoneZeroIP(string strIp, ref string strResult)
        {
            string[] arrPart = (strIp ?? string.Empty).Trim().Split('.');
            byte[] arrAddress = new byte[4];
            if (arrPart.Length != 4)
                return false;
            for (int i = 0; i < 4; i++)
            {
                if (!byte.TryParse(arrPart[i], out arrAddress[i]))
                    return false;
            }
            strResult = new IPAddress(arrAddress).ToString();
            return true;
        }
    }
}
