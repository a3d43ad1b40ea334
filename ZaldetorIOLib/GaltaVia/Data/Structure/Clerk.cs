/*
 * Holds one clerk record. GetCode tags it with data-type flag 32, which LibCl5k switches on to
 * pick the packet builder and parser.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One clerk record.
    /// </summary>
    public class Clerk : DataRecord
    {
        public uint nNo;
        public string strName;
        public string strNickName;
        public string strPassword;
        public uint nLevel;

        /// <summary>
        /// Returns 32, the same value as ScaleSubFlag.TYPE_CLERK.
        /// </summary>
        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_CLERK_DATA;
        }
    }
}
