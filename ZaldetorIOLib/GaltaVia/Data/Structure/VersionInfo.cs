namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The version reply of a scale: model, nation and firmware versions.
    /// </summary>
    public class VersionInfo : IData
    {
        public uint nRemainType;
        public uint nRemainCt;
        public int nNo;
        public string strName;
        public uint nScaleId;
        public int nScaleClass;
        public uint nScaleModel;
        public int nScaleType;
        public uint nNation;
        public string strNation;
        public uint nDataVer;
        public uint nMainVer;
        public uint nSubVer;
        public string strReserve;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_VERSION_INFO;
        }

        public int GetSubData()
        {
            return m_nSubData;
        }

        public void SetSubData(int nSubData)
        {
            m_nSubData = nSubData;
        }
    }
}
