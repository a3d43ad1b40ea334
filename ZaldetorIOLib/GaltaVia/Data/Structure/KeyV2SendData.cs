using System.Collections.Generic;

namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// A version-2 key download (CL7200) in its parts: GetData(type) hands out the part kept for one
    /// step (set with SetData).
    /// </summary>
    public class KeyV2SendData : DataRecord
    {
        /// <summary>
        /// The steps of the download in order (CommManager steps through them from 0 by adding 1); the last
        /// two name the parts the steps read.
        /// </summary>
        public enum SendType
        {
            SEND_PROPERTY_PLU_IMAGE = 0,
            SEND_FUNC_KEY_1,
            SEND_BASE_COLOR,
            SEND_DEPT_KEY,
            SEND_FUNC_KEY_2,
            KeyV2KeyData,
            KeyV2ImageFileData,
        }

        private Dictionary<SendType, IData> m_dicData = new Dictionary<SendType, IData>();

        public IData GetData(SendType eType)
        {
            IData data = null;
            m_dicData.TryGetValue(eType, out data);
            return data;
        }

        public void SetData(SendType eType, IData data)
        {
            m_dicData[eType] = data;
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_KEY_DATA;
        }
    }

    /// <summary>
    /// The image files of a version-2 key download, sent over FTP.
    /// </summary>
    public class KeyV2ImageFileData : DataRecord
    {
        private List<Plu_image> m_lstImage = new List<Plu_image>();

        public List<Plu_image> GetData()
        {
            return m_lstImage;
        }

        public override int GetCode()
        {
            return 0;
        }
    }
}
