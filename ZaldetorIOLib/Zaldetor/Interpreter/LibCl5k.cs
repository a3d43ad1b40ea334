/*
 * Routes a scale connection's packets to per-data-type builders and parsers in Cl5k, choosing by
 * the integer WorkData carried on the ScaleDevice connection. GenerateSendData and
 * InterpreteRecvData hold parallel switches over the same flag values, so a reply is read under
 * whatever WorkData the connection holds when it arrives. Most flags go to static Cl5k members,
 * but the report and label flags use scannerGenerator and labelGenerator, and which of these exist
 * depends on the constructor that built the instance. The PLU parser is handed the delegate stored
 * by SetDtNutriRecvFromDB, so that setter must run before a PLU reply is read if the delegate is
 * to be used. The static helpers read the command, sub command and error code from fixed offsets
 * of a reply buffer.
 */
using System.Text;

using Zaldetor.Serial;
using GaltaVia;
using GaltaVia.Data;

namespace Zaldetor.Interpreter
{
    /// <summary>
    /// Client-side packet dispatcher. The connection's WorkData picks the builder or parser for one
    /// data type. Most types go to static Cl5k members; labels and the report flag go through
    /// per-instance generators built from the user level.
    /// </summary>
    public class LibCl5k
    {
        /// <summary>
        /// Written only by SetDtNutriRecvFromDB and read only by the PLU case of
        /// InterpreteRecvData, which forwards it to the static Plu parser.
        /// </summary>
        private DtNutriDataRecvFromDBDelegate dgtDtNutriRecvFromDB;
        private Cl5k.ScaleConfig scalecfgGenerator;
        /// <summary>
        /// Serves FLAG_FOR_REPORT on both the send and receive side. Only the first constructor
        /// assigns it.
        /// </summary>
        private Cl5k.Scanner scannerGenerator;
        /// <summary>
        /// Serves FLAG_FOR_LABEL_DATA on both sides. It stays null for an instance built by the
        /// second constructor with any nDataType other than WP_LABEL.
        /// </summary>
        private Cl5k.Label labelGenerator;

        /// <summary>
        /// The dataSchema argument is replaced by LibConfig.Instance, so the user level always
        /// comes from the shared instance and never from the caller's object.
        /// </summary>
        public LibCl5k(LibConfig dataSchema) // TCA 전용
        {
            dataSchema = LibConfig.Instance;
            // UserLevel is cast to int and passed by value, so each generator keeps the level read
            // here. Changing LibConfig.Instance.UserLevel later does not affect generators already
            // built; a new LibCl5k is needed.
            scalecfgGenerator = new Cl5k.ScaleConfig((int)dataSchema.UserLevel);
            scannerGenerator = new Cl5k.Scanner((int)dataSchema.UserLevel);
            // All three generators get the same level, since each reads the same UserLevel from
            // the shared instance.
            labelGenerator = new Cl5k.Label((int)dataSchema.UserLevel);
}

        /// <summary>
        /// Only a WP_LABEL instance gets a label generator, and a WP_VERIFY instance gets none.
        /// scannerGenerator and scalecfgGenerator stay null here, so such an instance can handle
        /// the label flag (WP_LABEL only) and the types served by static Cl5k members, but not the
        /// report flag.
        /// </summary>
        public LibCl5k(LibConfig dataSchema, int nDataType) // TCB 전용
        {
            // Any nDataType other than the two CL5KTYPE values matched below also leaves every
            // generator null. Such an instance can only serve the flags handled by static Cl5k
            // members.
            switch (nDataType)
            {
                case (int)CL5KTYPE.WP_VERIFY:
                    break;
                case (int)CL5KTYPE.WP_LABEL:
                    // Unlike the first constructor, this one reads UserLevel from the caller's
                    // dataSchema rather than from LibConfig.Instance, so the two constructors can
                    // build label generators with different levels.
                    labelGenerator = new Cl5k.Label((int)dataSchema.UserLevel);
                    break;
            }
        }

        #region Generate function
        /// <summary>
        /// 로컬 패킷 생성
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="sendData"></param>
        /// <returns></returns>
        public byte[] GenerateSendData(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Stays null when WorkData matches no case, so callers have to handle a null packet.
            byte[] data = null;
            // The connection must be a ScaleDevice, or the cast throws. A WorkData value without a
            // case returns null and leaves nResult untouched.
            switch (((ScaleDevice)scaleConnect).WorkData)
            {
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PLU_DATA:
                    // Each builder receives nResult by ref, so the status the builder leaves in it
                    // is what the caller of GenerateSendData sees.
                    data = Cl5k.Plu.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PLU_IMAGE_NAME_DATA:
                    data = Cl5k.PluImageName.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_DEPART_DATA:
                    data = Cl5k.Depart.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_BARCODE_DATA:
                    data = Cl5k.Barcode.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SYMBOL_DATA:
                    data = Cl5k.Symbol.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_GROUP_DATA:
                    data = Cl5k.Group.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_TARE_DATA:
                    data = Cl5k.Tare.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_TAX_DATA:
                    data = Cl5k.Tax.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_DISCOUNT_DATA:
                    data = Cl5k.Discount.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_DISCOUNT_KEY_DATA:
                    data = Cl5k.DiscountKey.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // Nutrition and NutritionEU are separate flags with separate builders, and the
                // receive switch keeps the same split.
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_NUTRITION_DATA:
                    data = Cl5k.Nutrition.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_NUTRITION_EU_DATA:
                    data = Cl5k.NutritionEU.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_INGREDIENT_DATA:
                    data = Cl5k.Ingredient.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_NATION_DATA:
                    data = Cl5k.Nation.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_CURRENCY_DATA:
                    data = Cl5k.Currency.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PICTURE_DATA:
                    data = Cl5k.Picture.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SLAUGHT_DATA:
                    data = Cl5k.Slaught.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_CUTTING_DATA:
                    data = Cl5k.Cutting.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_TRACEABILITY_DATA:
                    data = Cl5k.Traceability.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_ORIGIN_DATA:
                    data = Cl5k.Origin.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // KrTraceability and the KTrace flags that follow each have their own builder,
                // apart from the plain Traceability flag above.
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KRTRACEABILITY_DATA:
                    data = Cl5k.KrTraceability.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_SLAUGHT_DATA:
                    data = Cl5k.KTraceSlaught.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_USE_DATA:
                    data = Cl5k.KTraceUse.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_PART_DATA:
                    data = Cl5k.KTracePart.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_HARMFUL_DATA:
                    data = Cl5k.KTraceHarmful.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_GRADE_DATA:
                    data = Cl5k.KTraceGrade.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_STORE_DATA:
                    data = Cl5k.Store.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_CUSTOMER_DATA:
                    data = Cl5k.Customer.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SALE_MESSAGE_DATA:
                    data = Cl5k.SaleMsg.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SCROLL_MESSAGE_DATA:
                    data = Cl5k.ScrollMsg.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_CLERK_DATA:
                    data = Cl5k.Clerk.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // All key, key command, promotion, scale status and extended keyboard variants
                // share Key.MakePacket, which receives scaleConnect along with the data.
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KEY_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KEY_COMMAND_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PROMOTION_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SCALE_STATUS_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_KEY_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_CATEGORY_KEY_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_KEYBOARD_SETTING_DATA:
                // Extended category cell names are sent through Key but received through
                // CategoryName; the two switches differ here.
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_CATEGORY_CELL_NAME_DATA:
                    data = Cl5k.Key.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // The report flag uses the per-instance scanner built from the user level. The
                // sale, halt, aggregate and time-based reports below use the static Report
                // instead.
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_REPORT:
                    // Needs an instance from the first constructor. The second constructor never
                    // assigns scannerGenerator, so this flag can only be sent through an instance
                    // built by the first one.
                    data = scannerGenerator.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SALE_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_HALT_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_AGGREGATE_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_QUICK_TIME_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_DEPT_TIME_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PROMOTION_TIME_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PLU_TIME_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_CLERK_TIME_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_ZONE_TIME_DATA:
                    // One static builder serves all nine flags. The flag is not passed as an
                    // argument, so only nLanguage, scaleConnect and sendData are available to the
                    // builder.
                    data = Cl5k.Report.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_VERSION_INFO:
                    data = Cl5k.VersionInfo.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PARAMETER:
                    data = Cl5k.Parameter.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SCALE_REBOOTING:
                    data = Cl5k.RebootScale.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_CATEGORY_NAME_DATA:
                    data = Cl5k.CategoryName.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_LABEL_DATA:
                    // labelGenerator is set only by the first constructor or by a WP_LABEL
                    // instance.
                    data = labelGenerator.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SCALE_DATE:
                    data = Cl5k.ScaleDate.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_LABEL_DELETION:
                    data = Cl5k.LabelDeletion.MakePacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            // The result is whatever the selected builder returned, or null when no case matched.
            return data;
        }
        #endregion GenerateLocalPacket

        #region Interpret function
        /// <summary>
        /// 로컬 패킷 해석
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btRecvBuffer"></param>
        /// <param name="nRecvSize"></param>
        /// <param name="clientInfo"></param>
        /// <returns></returns>
        public IData InterpreteRecvData(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect clientInfo, ref int nResult, ref int nCommState)
        {
            // Stays null when nType matches no case below, and that null is returned to the
            // caller.
            IData readData = null;
            // Keeps its starting value when the device kind is neither scale Ethernet nor scale
            // serial; the switch then looks up that value like any other.
            int nType = 0;

            // The type is read from the same WorkData the send side uses. Any device kind other
            // than Ethernet or serial scale leaves nType at 0.
            if (clientInfo.GetKind() == ZALDETORLibEnums.DEVICE_SCALE_ETHERNET)
            {
                // The double cast needs clientInfo to be an Ethernet.Client that is also a
                // ScaleDevice, because WorkData is read through ScaleDevice.
                nType = ((ScaleDevice)(Ethernet.Client)clientInfo).WorkData;
            }
            else if (clientInfo.GetKind() == ZALDETORLibEnums.DEVICE_SCALE_SERIAL)
            {
                // The serial path needs a Serial.Port that is also a ScaleDevice, matching the
                // Ethernet branch above.
                nType = ((ScaleDevice)(Serial.Port)clientInfo).WorkData;
            }

            // Currency and picture data have builders on the send side but no case here, so
            // replies for them return null. As with sending, an unmatched type leaves nResult and
            // nCommState untouched.
            switch (nType)
            {
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PLU_DATA:
                    // The delegate is handed over before every PLU receive, so Plu gets this
                    // instance's delegate for this call. It is null until SetDtNutriRecvFromDB has
                    // been called.
                    Cl5k.Plu.SetDtNutriReceiveDelegate(dgtDtNutriRecvFromDB);
                    // clientInfo, nResult and nCommState are passed by ref, so the parser's
                    // changes to them reach the caller of InterpreteRecvData.
                    readData = Cl5k.Plu.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PLU_IMAGE_NAME_DATA:
                    readData = Cl5k.PluImageName.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_DISCOUNT_DATA:
                    readData = Cl5k.Discount.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_DISCOUNT_KEY_DATA:
                    readData = Cl5k.DiscountKey.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_DEPART_DATA:
                    readData = Cl5k.Depart.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_GROUP_DATA:
                    readData = Cl5k.Group.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_TAX_DATA:
                    readData = Cl5k.Tax.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SALE_MESSAGE_DATA:
                    readData = Cl5k.SaleMsg.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_ORIGIN_DATA:
                    readData = Cl5k.Origin.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_BARCODE_DATA:
                    readData = Cl5k.Barcode.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_TARE_DATA:
                    readData = Cl5k.Tare.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SYMBOL_DATA:
                    readData = Cl5k.Symbol.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_INGREDIENT_DATA:
                    readData = Cl5k.Ingredient.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_NUTRITION_DATA:
                    readData = Cl5k.Nutrition.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_NUTRITION_EU_DATA:
                    readData = Cl5k.NutritionEU.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_TRACEABILITY_DATA:
                    readData = Cl5k.Traceability.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_NATION_DATA:
                    readData = Cl5k.Nation.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SLAUGHT_DATA:
                    readData = Cl5k.Slaught.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_CUTTING_DATA:
                    readData = Cl5k.Cutting.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_STORE_DATA:
                    readData = Cl5k.Store.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_CUSTOMER_DATA:
                    readData = Cl5k.Customer.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SCROLL_MESSAGE_DATA:
                    readData = Cl5k.ScrollMsg.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_CLERK_DATA:
                    readData = Cl5k.Clerk.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_REPORT:
                    // Same per-instance scanner as on the send side.
                    readData = scannerGenerator.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KRTRACEABILITY_DATA:
                    readData = Cl5k.KrTraceability.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_SLAUGHT_DATA:
                    readData = Cl5k.KTraceSlaught.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_USE_DATA:
                    readData = Cl5k.KTraceUse.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_PART_DATA:
                    readData = Cl5k.KTracePart.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_HARMFUL_DATA:
                    readData = Cl5k.KTraceHarmful.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KTRACE_GRADE_DATA:
                    readData = Cl5k.KTraceGrade.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SALE_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_HALT_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_AGGREGATE_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_QUICK_TIME_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_DEPT_TIME_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PROMOTION_TIME_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PLU_TIME_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_CLERK_TIME_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_ZONE_TIME_DATA:
                    // The nine report flags share one static parser, matching the send side's
                    // grouping.
                    readData = Cl5k.Report.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KEY_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_KEY_COMMAND_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PROMOTION_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SCALE_STATUS_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_KEY_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_CATEGORY_KEY_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_KEYBOARD_SETTING_DATA:
                    // These seven key-related flags share Key's parser. The extended category cell
                    // name flag is absent here and handled by the CategoryName case instead.
                    readData = Cl5k.Key.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_LABEL_DATA:
                    // Same per-instance label generator as on the send side.
                    readData = labelGenerator.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_VERSION_INFO:
                    readData = Cl5k.VersionInfo.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_PARAMETER:
                    readData = Cl5k.Parameter.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SCALE_REBOOTING:
                    readData = Cl5k.RebootScale.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_CATEGORY_NAME_DATA:
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_EXTENDED_CATEGORY_CELL_NAME_DATA:
                    // Both category name flags share this parser, so a reply to a cell name
                    // request sent through Key is read by CategoryName.
                    readData = Cl5k.CategoryName.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_SCALE_DATE:
                    readData = Cl5k.ScaleDate.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
                case (int)ENUM_SCALE_TYPE.FLAG_FOR_LABEL_DELETION:
                    readData = Cl5k.LabelDeletion.RecvPacket(nLanguage, btRecvBuffer, nRecvSize, ref clientInfo, ref nResult, ref nCommState);
                    break;
            }

            // Returns the selected parser's result, or null when no case matched.
            return readData;
        }
        #endregion Interpret

        /// <summary>
        /// These helpers assume a reply laid out as: leader at byte 0, command in 2 * BUFSZ_SINGLE
        /// characters from byte 1, then a sub command or a ':' 'E' error marker from byte 3 on.
        /// </summary>
        public static int GetCommand(byte[] bArrData)
        {
            // -1 is returned when the buffer is null or shorter than 4 bytes.
            int nCommand = -1;
            // Below 4 bytes the method keeps -1 and never decodes, so a short or null reply cannot
            // be told apart from a command field that failed to convert.
            if (bArrData != null && bArrData.Length >= 4)
            {
                // Text is decoded with Encoding.Default, so the bytes are read with the platform's
                // default code page. The -1 passed to StringConvertTo is the same value returned
                // for a short buffer.
                nCommand = Encoding.Default.GetString(bArrData, 1, Cl5kCONSTANT.BUFSZ_SINGLE * 2)
                                                    .StringConvertTo<int>(-1);
            }
            return nCommand;
        }

        /// <summary>
        /// An error reply has ':' at byte 3 and 'E' at byte 4, with the code from byte 5. -1 means
        /// the buffer is not an error reply or is too short; 99 is the fallback passed to the
        /// conversion.
        /// </summary>
        public static int GetErrorCode(byte[] bArrData)
        {
            int nError = -1;
            // The 6-byte minimum covers the leader, command, ':' and 'E' checks at bytes 3 and 4,
            // and at least one byte of the code.
            if (bArrData != null && bArrData.Length >= 6)
            {
                // The marker check means an ordinary reply, where a sub command sits at bytes 3
                // and 4, returns -1 rather than a code taken from its data.
                if (bArrData[3] == Cl5kCONSTANT.COM_LCHAR_COLON && bArrData[3 + 1] == Cl5kCONSTANT.COM_LCHAR_E)
                {
                    // The code starts right after the 'E', at byte 5, and is decoded with the same
                    // default code page as the command.
                    nError = Encoding.Default.GetString(bArrData, 5, Cl5kCONSTANT.BUFSZ_SINGLE * 2)
                                                        .StringConvertTo<int>(99);
                }
            }
            // Returns -1 for a short or non-error buffer, 99 for an error marker whose code does
            // not convert, and otherwise the converted code.
            return nError;
        }

        /// <summary>
        /// This reads from byte 4, the same place as the 'E' of an error reply, so GetErrorCode
        /// tells the two apart. -1 is returned for a null buffer or one shorter than 6 bytes.
        /// </summary>
        public static int GetSubCommand(byte[] bArrData)
        {
            int nSubCommand = -1;
            // Uses the same 6-byte minimum as GetErrorCode, so both helpers accept the same
            // buffers.
            if (bArrData != null && bArrData.Length >= 6)
            {
                // An error reply has 'E' at byte 4, so its decoded text starts with 'E'. Callers
                // check GetErrorCode first so that the result is not read as a sub command.
                nSubCommand = Encoding.Default.GetString(bArrData, 4, Cl5kCONSTANT.BUFSZ_SINGLE * 2)
                                                    .StringConvertTo<int>(-1);
            }
            return nSubCommand;
        }

        /// <summary>
        /// The delegate is kept for later PLU receives; passing null clears it.
        /// </summary>
        public void SetDtNutriRecvFromDB(DtNutriDataRecvFromDBDelegate dgtDtNutriRecvFromDB)
        {
            // Each call replaces the stored delegate, so only the latest one is passed to Plu on
            // the next PLU receive.
            this.dgtDtNutriRecvFromDB = dgtDtNutriRecvFromDB;
        }
    }
}
