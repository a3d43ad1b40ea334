/*
 * Holds one barcode format as plain public fields and tags it with the barcode data flag through
 * GetCode.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One barcode format record.
    /// </summary>
    public class Barcode : DataRecord
    {
        public uint nNo;
        public ushort nType;
        public ushort nFormatNo;
        public string strName;
        public string strFormat;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_BARCODE_DATA;
        }
    }
}
