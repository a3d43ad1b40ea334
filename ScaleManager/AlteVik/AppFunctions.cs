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
