namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// Asks a scale to reboot.
    /// </summary>
    public class Reboot_scale : IData
    {
        public int nNo;

        private int m_nSubData;

        public int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SCALE_REBOOTING;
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
