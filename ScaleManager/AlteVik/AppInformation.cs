/*
 * Reads integer and enum settings from the [START_UP] section of the file at
 * AppPath.AppConfigFilePath through the WinAPI INI helpers, and falls back to a fixed default text
 * when a key is absent. It also builds the caption tables for the Data and Store menus. Nothing is
 * stored in this class, so every property get calls the reader again. Each menu caption comes from
 * AppFunctions.GetCaption, with an English fallback taken from one of the two static tables, and
 * those tables must cover every member of their enum.
 */
using System;
using System.Collections.Generic;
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
                // Passing the member name of UN as the default makes a missing COUNTRY key read
                // back as "UN", which then parses to UN.
                string strCountry = WinAPI.GetInIStrValue(AppINIString.SESSION_START_UP, AppINIString.KEY_COUNTRY, AppCountryCodeName.UN.ToString(), AppPath.AppConfigFilePath);
                // This Enum.TryParse overload is case-sensitive, so a value that differs from a
                // member name only in letter case falls back to UN. A numeric string parses to
                // that underlying value even when no member carries it.
                return Enum.TryParse(strCountry, out code) ? code : AppCountryCodeName.UN;
            }
        }

        /// <summary>
        /// EXTERNAL_NETWORK in [START_UP]: 1 shows the ID column and the IP search.
        /// </summary>
        public static int AppUseIncludeExternalNetwork
        {
            // An absent key reads as 0, because "0" is the default handed to the reader.
            get { return WinAPI.GetInIIntValue(AppINIString.SESSION_START_UP, AppINIString.KEY_USE_EXTERNAL_NETWORK, "0", AppPath.AppConfigFilePath); }
            set { WinAPI.SetInIValue(AppINIString.SESSION_START_UP, AppINIString.KEY_USE_EXTERNAL_NETWORK, value.ToString()); }
        }

        /// <summary>
        /// Decimals of prices, weights, percents and nutrition values sent to the scales (PRICE_DECIMAL,
        /// WEIGHT_DECIMAL, PERCENT_DECIMAL, NUTRI_DECIMAL in [START_UP]; 2, 3, 2, 1 when absent).
        /// </summary>
        public static int AppPriceDecimal
        {
            // Every decimal-count getter goes through StartUpInt, so they differ only in their key
            // and default text.
            get { return StartUpInt(AppINIString.KEY_PRICE_DECIMAL, "2"); }
        }

        public static int AppWeightDecimal
        {
            get { return StartUpInt(AppINIString.KEY_WEIGHT_DECIMAL, "3"); }
        }

        public static int AppPercentDecimal
        {
            get { return StartUpInt(AppINIString.KEY_PERCENT_DECIMAL, "2"); }
        }

        public static int AppNutritionDecimal
        {
            get { return StartUpInt(AppINIString.KEY_NUTRI_DECIMAL, "1"); }
        }

        /// <summary>
        /// Flags in [START_UP] (0 when absent): EU nutrition tables, packing price, fixed weight in
        /// ounces, disclosed meat price.
        /// </summary>
        public static int AppApplyEURegulation
        {
            // The flags come back as raw integers. This class does not turn them into true or
            // false, so each caller decides which values count as on.
            get { return StartUpInt(AppINIString.KEY_APPLY_EU_REGULATION, "0"); }
        }

        public static int AppUsePackingPrice
        {
            get { return StartUpInt(AppINIString.KEY_USE_PACKING_PRICE, "0"); }
        }

        public static int AppUseOzUnitFixedWeight
        {
            get { return StartUpInt(AppINIString.KEY_USE_OZ_UNIT_FIXED_WEIGHT, "0"); }
        }

        public static int AppUseDisclosureMeatPrice
        {
            get { return StartUpInt(AppINIString.KEY_USE_DISCLOSURE_MEAT_PRICE, "0"); }
        }

        /// <summary>
        /// Code page of the texts sent to the scales (LANGUAGE in [START_UP], 1252 when absent).
        /// </summary>
        public static int AppLanguageCode
        {
            get { return StartUpInt(AppINIString.KEY_LANGUAGE, "1252"); }
        }

        /// <summary>
        /// Decimal mark of the values typed in the program: the point.
        /// </summary>
        public static AppDelimiter AppDelimiter
        {
            // The value is fixed in code rather than read from the file, so no config entry
            // changes it.
            get { return AppDelimiter.Point; }
        }

        /// <summary>
        /// Captions of the Data menu's entries.
        /// </summary>
        public static Dictionary<DataSubMenuCode, string> GetDataSubMenuList()
        {
            // A new dictionary is built on every call, so a caller may change the result without
            // affecting later calls.
            Dictionary<DataSubMenuCode, string> dicMenu = new Dictionary<DataSubMenuCode, string>();
            // Enum.GetValues returns members sorted by underlying value, and that sets the order
            // in which entries are added. If two member names share one value, that value is
            // returned twice and Add throws ArgumentException.
            foreach (DataSubMenuCode code in Enum.GetValues(typeof(DataSubMenuCode)))
            {
                // The lookup key is the member name, for example DEPARTMENT, and the fallback is
                // that member's text in m_dicDataMenuDefault, here "Department". A member missing
                // from the table makes the indexer throw KeyNotFoundException.
                dicMenu.Add(code, AppFunctions.GetCaption(AppCaptionCategory.MENU_DATA, code.ToString(), m_dicDataMenuDefault[code]));
            }
            return dicMenu;
        }

        /// <summary>
        /// Captions of the Store menu's entries.
        /// </summary>
        public static Dictionary<StoreSubMenuCode, string> GetStoreSubMenuList()
        {
            // The Store menu is built the same way with MENU_STORE and m_dicStoreMenuDefault.
            // Member names such as StoreLogo and Nutri are used as lookup keys exactly as written.
            Dictionary<StoreSubMenuCode, string> dicMenu = new Dictionary<StoreSubMenuCode, string>();
            foreach (StoreSubMenuCode code in Enum.GetValues(typeof(StoreSubMenuCode)))
            {
                dicMenu.Add(code, AppFunctions.GetCaption(AppCaptionCategory.MENU_STORE, code.ToString(), m_dicStoreMenuDefault[code]));
            }
            return dicMenu;
        }

        /// <summary>
        /// The table must hold one entry for every DataSubMenuCode member. An extra entry is never
        /// read, but a missing one breaks GetDataSubMenuList.
        /// </summary>
        static readonly Dictionary<DataSubMenuCode, string> m_dicDataMenuDefault = new Dictionary<DataSubMenuCode, string>()
        {
            { DataSubMenuCode.DEPARTMENT, "Department" },
            { DataSubMenuCode.RANDOMWEIGHT, "Group" },
            { DataSubMenuCode.TAX, "Tax" },
            { DataSubMenuCode.TARE, "Tare" },
            { DataSubMenuCode.ORIGIN, "Origin" },
            { DataSubMenuCode.INGREDIENT, "Ingredient" },
            { DataSubMenuCode.NUTRITION, "Nutrition" },
            { DataSubMenuCode.BARCODE, "Barcode" },
            { DataSubMenuCode.DISCOUNT, "Discount" },
            { DataSubMenuCode.SCROLLMESSAGE, "Scroll Message" },
            { DataSubMenuCode.SCANNERINTERFACEMAPPING, "Scanner Mapping" },
            { DataSubMenuCode.LABELCAPTIONLIST, "Label Caption" },
            { DataSubMenuCode.CATEGORYNAME, "Category Name" },
            { DataSubMenuCode.REPORT, "Report" },
            { DataSubMenuCode.PRINT, "Print" },
            { DataSubMenuCode.ETCOPTION, "Etc. Option" },
            { DataSubMenuCode.CAPTIONCONTROLLMAPPING, "Caption Mapping" },
            { DataSubMenuCode.TTF_FONT_MANAGEMENT, "TTF Font" },
            { DataSubMenuCode.SCALELINK, "Scale Link" },
            { DataSubMenuCode.BACKGROUND, "Background" },
            { DataSubMenuCode.DISCOUNTKEY, "Discount Key" },
            { DataSubMenuCode.SALEMESSAGE, "Sale Message" },
            { DataSubMenuCode.SYMBOL, "Symbol" },
            { DataSubMenuCode.COUNTRY, "Country" },
            { DataSubMenuCode.TRACEABILITY, "Traceability" },
            { DataSubMenuCode.SLAUGHTERHOUSE, "Slaughter House" },
            { DataSubMenuCode.CUTTINGHALL, "Cutting Hall" },
            { DataSubMenuCode.KTRACEABILITY, "Korean Traceability" },
            { DataSubMenuCode.KTRACEGRADE, "Korean Grade" },
            { DataSubMenuCode.KTRACEPART, "Korean Part" },
            { DataSubMenuCode.KTRACEUSE, "Korean Use" },
            { DataSubMenuCode.KTRACESLAUGHTERHOUSE, "Korean Slaughter House" },
        };

        /// <summary>
        /// The same coverage rule applies here for every StoreSubMenuCode member, or
        /// GetStoreSubMenuList throws.
        /// </summary>
        static readonly Dictionary<StoreSubMenuCode, string> m_dicStoreMenuDefault = new Dictionary<StoreSubMenuCode, string>()
        {
            { StoreSubMenuCode.CLERK, "Clerk" },
            { StoreSubMenuCode.CUSTOMER, "Customer" },
            { StoreSubMenuCode.LABELFORMAT, "Label Format" },
            { StoreSubMenuCode.SCROLLMSG, "Scroll Message" },
            { StoreSubMenuCode.ADVERTISEMENT, "Advertisement" },
            { StoreSubMenuCode.APPLICATIONFILE, "Application File" },
            { StoreSubMenuCode.StoreLogo, "Store Logo" },
            { StoreSubMenuCode.Nutri, "Nutrition" },
            { StoreSubMenuCode.STORE, "Store" },
        };

        /// <summary>
        /// The section is always [START_UP] and the file is always AppPath.AppConfigFilePath, so
        /// only the key and the default text vary between callers.
        /// </summary>
        static int StartUpInt(string strKey, string strDefault)
        {
            return WinAPI.GetInIIntValue(AppINIString.SESSION_START_UP, strKey, strDefault, AppPath.AppConfigFilePath);
        }
    }
}
