namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One scanner code mapped to a department and PLU.
    /// </summary>
    public class ScannerMap : DataRecord
    {
        public uint nNo;
        public string strMappingCode;
        public ushort nDeptNo;
        public uint nPlu;
        public string strName;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_REPORT;
        }
    }
}
