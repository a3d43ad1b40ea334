/*
 * Holds the settings for one Excel import or export and builds the file-dialog filter for it.
 * InitializeExcelInfo reads the installed Excel version from the registry and creates an empty
 * field map. Until it runs, the version is 0 and the map is null, so the filter then offers no
 * Excel types. GetFileDialogFilterString picks the extensions from that version and the work type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace GarveLor
{
    public class CExcelInfor
    {
        //엑셀필드와 App DB필드
        public Dictionary<int, int> m_mapAppFieldToXlField;

        public ExcelWorkType m_nExcelWorkType { get; set; }
        //m_strExcelFileName의 확장자
        public ExcelExtentionIndex m_ExcelExtIndex { get; set; }
        public string m_strExcelFileName { get; set; }
        //설치된 엑셀버전 Excel 97-2003은 m_nExcelVersion = 11, Excel 2007 이상은 m_nExcelVersion = 12 이상을 Set
        //설치된 Excel버전이 없으면 -1
        public int m_nExcelVersion { get; set; }
        public string m_strSheetName { get; set; }
        public void InitializeExcelInfo()
        {
            m_nExcelVersion = GetExcelVersion();
            m_mapAppFieldToXlField = new Dictionary<int, int>();
        }

        int GetExcelVersion()
        {
            int nExcelVer = -1;
            string excelVersion = string.Empty;
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(@"Excel.Application\CurVer");

            if (rk != null)
            {
                // The default value of CurVer looks like "Excel.Application.16". Splitting on '.'
                // gives three parts, and the third, 16, becomes the version. Any other shape
                // leaves -1.
                excelVersion = rk.GetValue(string.Empty).ToString();

                if (!string.IsNullOrEmpty(excelVersion))
                {
                    string[] stringFields = excelVersion.Split('.');

                    if (stringFields.Count() == 3)
                    {
                        nExcelVer = Convert.ToInt32(stringFields[2]);
                    }
                }
            }
            return nExcelVer;
        }

        public string GetFileDialogFilterString(ExcelWorkType nWorkType)
        {
            //Excel 설치버전에 따라 extension을 다르게 보여줌.
            string strFilter = string.Empty;

            ExcelWorkType workType = nWorkType;

            // A version of 11 offers only .xls, and 12 or above adds .xlsx. A version of -1 or 0
            // offers neither.
            if (m_nExcelVersion > 0)
            {
                //Excel이 설치되어 있으면 2003용 xls를 filter에 넣음.
                strFilter += "Excel 97 - 2003 Document(*.xls)|*.xls";

                //2007이상이면 
                if (m_nExcelVersion > 11)
                {
                    if (!string.IsNullOrEmpty(strFilter))
                    {
                        strFilter += "|";
                    }
                    strFilter += "Excel Documents(*.xlsx)|*.xlsx";
                }
            }


            // Only PLU export adds the TXT, DAT and CSV types, and it adds .plu as well when the
            // app country code is TR. The pipe is added only after earlier text, so with no Excel
            // the filter starts at the text type.
            if (workType == ExcelWorkType.ExpPLUData)
            {
                if (!string.IsNullOrEmpty(strFilter))
                {
                    strFilter += "|";
                }

                strFilter += "Text File (*.txt)|*.txt|Text File (*.dat)|*.dat|CSV File (*.csv)|*.csv";

                //튀르키예 Exp용
                if (AlteVik.AppInformation.AppCountryCode == AlteVik.AppDefines.AppCountryCodeName.TR)
                {
                    strFilter += "|LP-1 File(*.plu)|*.plu";
                }
            }

            return strFilter;
        }
    }
}
