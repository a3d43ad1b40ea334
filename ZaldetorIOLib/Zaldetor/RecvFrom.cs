using GaltaVia.Data;

namespace Zaldetor
{
    /// <summary>
    /// Where a callback comes from: Name and Port are the peer ("ip" and port, or the serial port and -1).
    /// </summary>
    public class RecvFrom
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Port { get; set; }
        public int Type { get; set; }
        public int RecvSize { get; set; }
        public int WorkType { get; set; }
    }

    /// <summary>
    /// A link state (STATE code and its text) handed to the state callback.
    /// </summary>
    public class RecvSate : IData
    {
        public const int Code = 1021;

        public int StCode { get; set; }
        public string StText { get; set; }

        private int m_nSubData;

        public int GetCode() { return Code; }
        public int GetSubData() { return m_nSubData; }
        public void SetSubData(int nSubData) { m_nSubData = nSubData; }
    }
}
