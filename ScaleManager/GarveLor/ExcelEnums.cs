namespace GarveLor
{
    /// <summary>
    /// Spreadsheet jobs of CExcelInfor.
    /// </summary>
    public enum ExcelWorkType
    {
        ExpPLUData,
    }

    /// <summary>
    /// Extensions the file dialogs offer.
    /// </summary>
    public enum ExcelExtentionIndex
    {
        Xls,
        Xlsx,
        Txt,
        Dat,
        Csv,
        Plu,
    }
}
