/*
 * Holds one Korean traceability record: breed, farm, slaughterhouse, grade, lot and weight, tagged
 * with the traceability data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One Korean traceability record.
    /// </summary>
    public class KTraceability : DataRecord
    {
        public string strBreed;
        public string strFarm;
        public string strSlaughtHouse;
        public ushort nType;
        public ushort nGradeNo;
        public string strGrade;
        public ushort nAction;
        public ushort nHarmful;
        public uint nNo;
        public string strName;
        public string strTraceabilityID;
        public uint nWeight;
        public string strLotPart;
        /// <summary>
        /// The slaughter date is kept as three separate ushort fields. Nothing here checks that
        /// they form a real date.
        /// </summary>
        public ushort nSlaughtYear;
        public ushort nSlaughtMonth;
        public ushort nSlaughtDay;
        public string strReserved;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_KRTRACEABILITY_DATA;
        }
    }
}
