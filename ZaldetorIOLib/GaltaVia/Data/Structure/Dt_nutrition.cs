/*
 * Holds the direct nutrition facts of one PLU: serving texts and sizes, a base size and an array
 * of values. It is filled one field at a time through plain setters. It has no constructor, so
 * arrValue and the strings stay null until they are set.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// Direct nutrition facts of one PLU, read back with the PLU (Plu's upload parser fills it
    /// through the setters).
    /// </summary>
    public class Dt_nutrition : DataRecord
    {
        public int nPluNo;
        public int nDeptNo;
        public string strName;
        public string strServingSize;
        public string strServingPer;
        public int nServingUnit;
        public int nServingSize;
        public int nBaseSize;
        public uint[] arrValue;

        public void SetPluNo(int nPluNo)                    { this.nPluNo = nPluNo; }
        public void SetDeptNo(int nDeptNo)                  { this.nDeptNo = nDeptNo; }
        public void SetStrName(string strName)              { this.strName = strName; }
        public void SetStrServingSize(string strServingSize) { this.strServingSize = strServingSize; }
        public void SetStrServingPer(string strServingPer)  { this.strServingPer = strServingPer; }
        public void SetServingUnit(int nServingUnit)        { this.nServingUnit = nServingUnit; }
        public void SetServingSize(int nServingSize)        { this.nServingSize = nServingSize; }
        public void SetBaseSize(int nBaseSize)              { this.nBaseSize = nBaseSize; }
        /// <summary>
        /// Stores the caller's array reference itself, not a copy, so later changes to that array
        /// show up here.
        /// </summary>
        public void SetArrValue(uint[] arrValue)            { this.arrValue = arrValue; }

        /// <summary>
        /// Returns the same PLU flag as Plu, so a code check alone cannot tell a nutrition record
        /// from a PLU record.
        /// </summary>
        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_PLU_DATA;
        }
    }
}
