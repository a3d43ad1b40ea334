/*
 * Holds one scrolling message with its schedule, display effect and timing settings; GetCode
 * returns the scroll message flag so interpreters pick this type.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One scroll message record; the sub data carries the message kind.
    /// </summary>
    public class ScrollMsg : DataRecord
    {
        public bool[] arrWeek;
        public byte[] arrStartDate;
        public byte[] arrEndDate;
        public byte[] arrStartTime;
        public byte[] arrEndTime;
        public uint nNo;
        public string strMessage;
        public byte nEffect;
        public bool blDateSetting;
        public bool blUse;
        public byte nBlinkCt;
        public byte nFontSize;
        public byte nImageId;
        public byte nSpeed;
        public uint nWaitTime;
        public string strName;
        /// <summary>
        /// Sizes the schedule arrays up front so they can be filled in place: seven week entries,
        /// and three bytes each for start and end date and time.
        /// </summary>
        public ScrollMsg()
        {
            arrWeek = new bool[7];
            arrStartDate = new byte[3];
            arrEndDate = new byte[3];
            arrStartTime = new byte[3];
            arrEndTime = new byte[3];
        }

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_SCROLL_MESSAGE_DATA;
        }
    }
}
