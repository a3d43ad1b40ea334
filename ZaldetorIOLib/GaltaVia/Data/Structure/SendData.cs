using System.Collections.Generic;
using Zaldetor;

namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One job for a scale link: the records (arrData) and the work type going out, the packet bytes (btBuffer);
    /// coming back, the comm state and the records read.
    /// </summary>
    public class SendData : DataRecord
    {
        public List<IData> arrData = new List<IData>();
        public int WorkType;
        public int CommState;
        public int CurLanguage;
        public byte[] btBuffer;
        public PROTOCOL_TYPE ProtocolType;

        /// <summary>
        /// The data-type flag of the records carried (the first one's GetCode()), 0 when there are none.
        /// </summary>
        public int GetDataType()
        {
            return arrData.Count > 0 && arrData[0] != null ? arrData[0].GetCode() : 0;
        }

        public override int GetCode()
        {
            return 0;
        }
    }
}
