using System.Collections.Generic;

namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A version-2 key upload (CL7200): the key pad being filled, the PLU image names found on its
    /// keys, and which part is being received now. GetData(type) hands out the data object kept
    /// for one part (set with SetData); GetData() the one for CurrentDataType.
    /// </summary>
    public class KeyV2RecvData : DataRecord
    {
        /// <summary>
        /// The parts of an upload. RECV_PARAMETER_1 .. RECV_FUNC_IMAGE are the steps in order
        /// (CommManager steps through them from 0 by adding 1).
        /// </summary>
        public enum ReceiveType
        {
            RECV_PARAMETER_1 = 0,
            RECV_PARAMETER_2,
            RECV_FUNC_TABLE,
            RECV_STORE,
            RECV_FUNC_IMAGE,
            CATEGORY,
            PAGE,
            CATEGORY_PAGE,
            IMAGE_NAME,
            PLU,
            DEPT,
            GROUP,
            ORIGIN,
            PLU_IMAGE_V2,
        }

        public SerializableKeyPadData.KeyPadData KeypadData;
        public List<Plu_ImageName> ImageNameList;
        public ReceiveType CurrentDataType;
        public int CurrentCategorySequence;

        private Dictionary<ReceiveType, object> m_dicData;
        public KeyV2RecvData()
        {
            ImageNameList = new List<Plu_ImageName>();
            m_dicData = new Dictionary<ReceiveType, object>();
        }

        public object GetData(ReceiveType eType)
        {
            object data = null;
            m_dicData.TryGetValue(eType, out data);
            return data;
        }

        public IData GetData()
        {
            return GetData(CurrentDataType) as IData;
        }

        public void SetData(ReceiveType eType, object data)
        {
            m_dicData[eType] = data;
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_KEY_DATA;
        }
    }
}
