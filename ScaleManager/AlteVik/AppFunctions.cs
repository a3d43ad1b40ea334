using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AlteVik.AppDefines;

namespace AlteVik
{
    public static class AppFunctions
    {
        /// <summary>
        /// Caption file of each caption group (in the Caption folder, "name.ini", the group as section).
        /// </summary>
        static readonly Dictionary<AppCaptionCategory, string> m_dicCaptionFile = new Dictionary<AppCaptionCategory, string>()
        {
            { AppCaptionCategory.ScaleSetForm,                       AppCaptionFileName.CaptionScale },
            { AppCaptionCategory.BaseInformation_Device_ScaleConfig, AppCaptionFileName.CaptionScale },
            { AppCaptionCategory.FormMessageAskChangeData,           AppCaptionFileName.CaptionCommon },
            { AppCaptionCategory.Main_StatusMSG,                     AppCaptionFileName.CaptionMain },
            { AppCaptionCategory.MessageAlertCommon,                 AppCaptionFileName.CaptionCommon },
            { AppCaptionCategory.CommManager,                        AppCaptionFileName.CaptionCommon },
            { AppCaptionCategory.Message,                            AppCaptionFileName.CaptionCommon },
            { AppCaptionCategory.MENU_DATA_TRANSFER,                 AppCaptionFileName.CaptionMain },
            { AppCaptionCategory.TOOL_MENU,                          AppCaptionFileName.CaptionMain },
            { AppCaptionCategory.MENU_DATA,                          AppCaptionFileName.CaptionMain },
            { AppCaptionCategory.MENU_STORE,                         AppCaptionFileName.CaptionMain },
        };

        /// <summary>
        /// The caption strKey of the group from its caption file, or strDefault when the file or the key is absent.
        /// </summary>
        public static string GetCaption(AppCaptionCategory category, string strKey, string strDefault)
        {
            string strFile = Path.Combine(AppPath.AppCaptionPath, m_dicCaptionFile[category] + ".ini");
            if (!File.Exists(strFile))
            {
                return strDefault;
            }
            return WinAPI.GetInIStrValue(category.ToString(), strKey, strDefault, strFile);
        }

        /// <summary>
        /// A price as the scale takes it: the value with nDecimal decimals as a whole number (1.25 with 2 gives 125).
        /// </summary>
        public static uint ConvertPriceValueToScale(decimal dValue, int nDecimal, AppDelimiter delimiter)
        {
            return Convert.ToUInt32(Math.Round(dValue * (decimal)Math.Pow(10, nDecimal), MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// A weight as the scale takes it, like a price (0.5 with 3 decimals gives 500).
        /// </summary>
        public static uint ConvertWeightValueToScale(decimal dValue, int nDecimal, AppDelimiter delimiter)
        {
            return ConvertPriceValueToScale(dValue, nDecimal, delimiter);
        }

        /// <summary>
        /// A percent as the scale takes it, like a price (12.5 with 2 decimals gives 1250).
        /// </summary>
        public static uint ConvertPercentValueToScale(decimal dValue, int nDecimal, AppDelimiter delimiter)
        {
            return ConvertPriceValueToScale(dValue, nDecimal, delimiter);
        }

        /// <summary>
        /// A number typed with its decimal mark, as the scale takes it: its digits without the mark ("1.50" gives 150).
        /// </summary>
        public static uint ConvertPointNumberWithDelimiterToScale(string strValue, AppDelimiter delimiter)
        {
            string strMark = delimiter == AppDelimiter.Comma ? "," : ".";
            return Convert.ToUInt32(strValue.Replace(strMark, string.Empty));
        }

        /// <summary>
        /// Lays out the controls and all they hold right to left.
        /// </summary>
        public static void SetRTLToAllControl(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                control.RightToLeft = RightToLeft.Yes;
                SetRTLToAllControl(control.Controls);
            }
        }
    }
}
