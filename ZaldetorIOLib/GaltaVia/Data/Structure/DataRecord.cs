namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// Base of the data classes: GetCode() is the class's data-type flag; the sub data picks a variant of it.
    /// </summary>
    public abstract class DataRecord : IData
    {
        private int m_nSubData;

        public abstract int GetCode();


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
