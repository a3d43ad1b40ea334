/*
 * Reads and writes INI file values through the Win32 private-profile functions in kernel32, one
 * section and key per call, with no state kept between calls.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Zaldetor.App
{
    public static class INIHandler
    {
        /// <summary>
        /// No CharSet is given, so these strings are marshaled as ANSI, while the read below uses
        /// the Unicode entry point.
        /// </summary>
        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string sect, string key, string val, string file);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string sect, string key, string def,
                                                        StringBuilder val, int size, string file);

        public static string GetIniStrValue(string strSect, string strKey, string strDefault, string strFile)
        {
            // The value is copied into this 256-character buffer, so a longer value comes back cut
            // short; a missing key yields strDefault.
            StringBuilder sb = new StringBuilder(256);
            GetPrivateProfileString(strSect, strKey, strDefault, sb, 256, strFile);
            return sb.ToString();
        }

        public static void SetIniValue(string strSect, string strKey, string strVal, string strFile)
        {
            WritePrivateProfileString(strSect, strKey, strVal, strFile);
        }
    }
}
