using System;
using AlteVik.AppDefines;

namespace AlteVik
{
    /// <summary>
    /// Program settings kept in Config.cfg.
    /// </summary>
    public static class AppInformation
    {
        /// <summary>
        /// COUNTRY in [START_UP], by name (UN when absent or unknown).
        /// </summary>
        public static AppCountryCodeName AppCountryCode
        {
            get
            {
                AppCountryCodeName code;
                string strCountry = WinAPI.GetInIStrValue(AppINIString.SESSION_START_UP, AppINIString.KEY_COUNTRY, AppCountryCodeName.UN.ToString(), AppPath.AppConfigFilePath);
                return Enum.TryParse(strCountry, out code) ? code : AppCountryCodeName.UN;
            }
        }

        /// <summary>
        /// EXTERNAL_NETWORK in [START_UP]: 1 shows the ID column and the IP search.
        /// </summary>
        public static int AppUseIncludeExternalNetwork
        {
            get { return WinAPI.GetInIIntValue(AppINIString.SESSION_START_UP, AppINIString.KEY_USE_EXTERNAL_NETWORK, "0", AppPath.AppConfigFilePath); }
            set { WinAPI.SetInIValue(AppINIString.SESSION_START_UP, AppINIString.KEY_USE_EXTERNAL_NETWORK, value.ToString()); }
        }
    }
}
