/*
 * Reads and writes values in Windows INI files through the kernel32 private-profile functions, so
 * settings are kept as section, key and value text. Reads go through a fixed 256-character buffer.
 * Writes either take an explicit file or fall back to the application config file or the PLU
 * schema file.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace AlteVik
{
    public static class WinAPI
    {
        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string sect, string key, string val, string file);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string sect, string key, string def,
                                                        StringBuilder val, int size, string file);

        public static string GetInIStrValue(string strSect, string strKey, string strDefault, string strFile)
        {
            // The buffer holds 256 characters, so longer values come back cut short. The literal
            // backslash-r-backslash-n text stored in the file is then turned into a real line
            // break.
            StringBuilder sb = new StringBuilder(256);
            GetPrivateProfileString(strSect, strKey, strDefault, sb, 256, strFile);
            sb.Replace(@"\r\n", System.Environment.NewLine);
            return sb.ToString();
        }

        public static int GetInIIntValue(string strSect, string strKey, string strDefault, string strFile)
        {
            int retVal = 0;
            StringBuilder sb = new StringBuilder(256);
            GetPrivateProfileString(strSect, strKey, strDefault, sb, 256, strFile);

            // If the stored text is not an integer, the default is parsed instead, and 0 is used
            // if that fails too. A stored "abc" with default "5" gives 5, and with default "x"
            // gives 0.
            if (!int.TryParse(sb.ToString(), out retVal))
            {
                if (!int.TryParse(strDefault, out retVal))
                {
                    return 0;
                }
                else
                {
                    return retVal;
                }
            }
            else
            {
                return retVal;
            }
        }

        public static void SetInIValue(string strSect, string strKey, string strVal)
        {
            WritePrivateProfileString(strSect, strKey, strVal, AppPath.AppConfigFilePath);
        }

        public static void SetInIValue(string strSect, string strKey, string strVal, string strFile)
        {
            WritePrivateProfileString(strSect, strKey, strVal, strFile);
        }


        public static void SetPLUFieldLevel(string strSect, string strKey, string strVal, string strFile = null)
        {
            // A null or empty file name selects the PLU schema file.
            if (string.IsNullOrEmpty(strFile))
            {
                strFile = AppPath.AppPLUSchemaFile; 
            }

            WritePrivateProfileString(strSect, strKey, strVal, strFile);
        }
    }
}
