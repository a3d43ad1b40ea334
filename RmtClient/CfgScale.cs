/*
 * Holds one scale's connection and identity settings as plain properties that default to empty
 * text, plus a fixed grid of key bytes that callers read and write one cell at a time.
 */
namespace RmtClient
{
    /// <summary>
    /// 电子称配置: one scale of RmtClient.cfg with its 9 x 14 key codes.
    /// </summary>
    public class CfgScale
    {
        /// <summary>
        /// Every cell starts at zero. Rows run 0 to 8 and columns 0 to 13, and GetKeyset and
        /// SetKeyset both throw IndexOutOfRangeException outside that range.
        /// </summary>
        byte[,] m_arrKeyset = new byte[9, 14];

        public string ScaleIP
        {
            get;
            set;
        } = "";

        public int ScalePort
        {
            get;
            set;
        } = 20304;

        public string ScaleModel
        {
            get;
            set;
        } = "";

        public string ScaleType
        {
            get;
            set;
        } = "";

        public string ScaleName
        {
            get;
            set;
        } = "";

        public byte GetKeyset(int nRow, int nCol)
        {
            return m_arrKeyset[nRow, nCol];
        }

        public void SetKeyset(int nRow, int nCol, byte btKey)
        {
            m_arrKeyset[nRow, nCol] = btKey;
        }
    }
}
