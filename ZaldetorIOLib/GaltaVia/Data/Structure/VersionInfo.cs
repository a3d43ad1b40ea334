/*
 * Holds the fields read from a scale's version reply and reports itself with the version-info
 * flag; the version query test reads nScaleModel, nMainVer, nSubVer, nDataVer and nNation from a
 * parsed reply.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The version reply of a scale: model, nation and firmware versions.
    /// </summary>
    public class VersionInfo : DataRecord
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

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_VERSION_INFO;
        }
    }
}
