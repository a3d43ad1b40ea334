/*
 * Turns a request into the bytes for a scale and a scale's reply back into a data record, by
 * handing each call to one of seventeen builder objects. Both directions read WorkData from the
 * connection, switch on it, and forward the arguments unchanged to the chosen builder's MakePacket
 * or RecvPacket. The builders are created once and reused on every call. Receive progress is kept
 * on the connection, which is passed by ref. The barcode builder switches a second time on the
 * connection's WorkType to pick download, upload-all or delete-one.
 */
using System;
using System.IO.Ports;

using Zaldetor;
using Zaldetor.Ethernet;
using Zaldetor.Serial;
using GaltaVia;
using GaltaVia.Data.Structure;

namespace Zaldetor.Interpreter
{
    /// <summary>
    /// Facade that owns one packet builder and parser per kind of scale data and routes each call
    /// by the connection's WorkData value.
    /// </summary>
    public class LibCl5kJr
    {
        /// <summary>
        /// Each field is set only by the first constructor and is never reassigned afterwards, so a
        /// call reaches the same builder instance every time for the same WorkData value.
        /// </summary>
        Cl5kJr.Plu pluGenerator = null;
        Cl5kJr.Group groupGenerator = null;
        Cl5kJr.SaleMsg salemsgGenerator = null;
        Cl5kJr.VersionInfo verGenerator = null;
        Cl5kJr.Origin originGenerator = null;
        Cl5kJr.Ingredient ingredientGenerator = null;
        /// <summary>
        /// The barcode builder holds only the user level and no connection, so this one instance
        /// can serve any number of connections; its chunked-reply state lives in each connection's
        /// receive buffer and counters.
        /// </summary>
        Cl5kJr.Barcode barcodeGenerator = null;
        Cl5kJr.Tax taxGenerator = null;
        Cl5kJr.Store storeGenerator = null;
        Cl5kJr.ScrollMsg scrmsgGenerator = null;
        Cl5kJr.LabelCaption labelcaptionGenerator = null;
        Cl5kJr.Symbol symbolGenerator = null;
        Cl5kJr.Clerk clerkGenerator = null;
        Cl5kJr.Nutrition nutritionGenerator = null;
        Cl5kJr.Key keyGenerator = null;
        /// <summary>
        /// One report builder serves several WorkData values: the scale operations and weight
        /// broadcast.
        /// </summary>
        Cl5kJr.Report reportGenerator = null;
        Cl5kJr.Label labelGenerator = null;
        #region construct
        /// <summary>
        /// Every builder gets the same user level; only the PLU builder also receives a table
        /// schema, taken from the config for TYPE_PLU.
        /// </summary>
        public LibCl5kJr(LibConfig dataSchema)
        {
            pluGenerator = new Cl5kJr.Plu(
                dataSchema.UserLevel,
                dataSchema.GetTableSchema(ScaleSubFlag.TYPE_PLU));
            groupGenerator = new Cl5kJr.Group(dataSchema.UserLevel);
            salemsgGenerator = new Cl5kJr.SaleMsg(dataSchema.UserLevel);
            verGenerator = new Cl5kJr.VersionInfo(dataSchema.UserLevel);
            originGenerator = new Cl5kJr.Origin(dataSchema.UserLevel);
            ingredientGenerator = new Cl5kJr.Ingredient(dataSchema.UserLevel);
            // The barcode builder is built from the user level alone; no table schema is passed.
            barcodeGenerator = new Cl5kJr.Barcode(dataSchema.UserLevel);
            taxGenerator = new Cl5kJr.Tax(dataSchema.UserLevel);
            storeGenerator = new Cl5kJr.Store(dataSchema.UserLevel);
            scrmsgGenerator = new Cl5kJr.ScrollMsg(dataSchema.UserLevel);
            labelcaptionGenerator = new Cl5kJr.LabelCaption(dataSchema.UserLevel);
            symbolGenerator = new Cl5kJr.Symbol(dataSchema.UserLevel);
            clerkGenerator = new Cl5kJr.Clerk(dataSchema.UserLevel);
            nutritionGenerator = new Cl5kJr.Nutrition(dataSchema.UserLevel);
            keyGenerator = new Cl5kJr.Key(dataSchema.UserLevel);
            reportGenerator = new Cl5kJr.Report(dataSchema.UserLevel);
            labelGenerator = new Cl5kJr.Label(dataSchema.UserLevel);
        }
        /// <summary>
        /// This overload leaves every builder null, so a later GenerateSendData or
        /// InterpreteRecvData call that hits a case would throw a NullReferenceException.
        /// </summary>
        public LibCl5kJr(LibConfig dataSchema, int nDataType)
        {
        }
        #endregion construct

        #region method
        /// <summary>
        /// Returns the packet for the current WorkData of the connection, or null when WorkData
        /// matches no case (nResult then says the model does not support it); otherwise nResult
        /// is set by the chosen builder.
        /// </summary>
        public Byte[] GenerateSendData(Int32 nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref Int32 nResult)
        {
            // This stays null after a matching case too, whenever the builder declines; for
            // example, a barcode download or delete with index 0 returns null and sets nResult to
            // ERROR_INDEX.
            Byte[] sendBuffer = null;
            int nWorkData = 0;
            // Any kind other than KIND_CLIENT is cast to Port, so a connection that is neither
            // throws InvalidCastException here.
            if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
            {
                // WorkData picks the builder here, while the barcode builder reads WorkType from
                // the same connection, so both fields must be set before this call for barcode
                // requests.
                nWorkData = ((Client)scaleConnect).WorkData;
            }
            else
            {
                nWorkData = ((Port)scaleConnect).WorkData;
            }
            switch (nWorkData)
            {
                case ScaleSubFlag.TYPE_PLU:
                    sendBuffer = this.pluGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_GROUP:
                    sendBuffer = this.groupGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_SALEMSG:
                    sendBuffer = this.salemsgGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_VERSION:
                    sendBuffer = this.verGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_ORIGIN:
                    sendBuffer = this.originGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_INGREDIENT:
                    sendBuffer = this.ingredientGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                // For an upload-all, the barcode builder overwrites the caller's record number
                // with CountOnMultiSend + 1 before building, so a count of 3 requests record 4. If
                // WorkType matches none of its three cases, it returns null and leaves nResult as
                // it was.
                case ScaleSubFlag.TYPE_BARCODE:
                    sendBuffer = this.barcodeGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_TAX:
                    sendBuffer = this.taxGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_STORE:
                    sendBuffer = this.storeGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_SCROLLMSG:
                    sendBuffer = this.scrmsgGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_CAPTION:
                    sendBuffer = this.labelcaptionGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_SYMBOL:
                    sendBuffer = this.symbolGenerator.MakePacket(
                    nLanguage, scaleConnect, sendData,
                    ref nResult);
                    break;
                case ScaleSubFlag.TYPE_CLERK:
                    sendBuffer = this.clerkGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_NUTRITION:
                    sendBuffer = this.nutritionGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                case ScaleSubFlag.TYPE_KEY:
                    sendBuffer = this.keyGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                // All scale operations share the report builder, which tells them apart itself.
                case ScaleSubFlag.OP_DATETIME_SET:
                case ScaleSubFlag.OP_DATETIME_GET:
                case ScaleSubFlag.OP_SCALEUSER_SET:
                case ScaleSubFlag.OP_SCALEUSER_GET:
                case ScaleSubFlag.OP_CLEARALL_SELL:
                case ScaleSubFlag.OP_FLASH_READ:
                case ScaleSubFlag.OP_FLASH_WRITE:
                case ScaleSubFlag.OP_ALL_FEED:
                    sendBuffer = this.reportGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                // Weight broadcast also goes through the report builder, the same as the
                // operations above.
                case ScaleSubFlag.WEIGHT_BROADCAST:
                    sendBuffer = this.reportGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                // Stored data is handled by the label builder, not by a builder of its own.
                case ScaleSubFlag.TYPE_STOREDATA:
                    sendBuffer = this.labelGenerator.MakePacket(
                        nLanguage, scaleConnect, sendData,
                        ref nResult);
                    break;
                // Data this family has no builder for (date, parameters, label deletion, ...)
                // returns null and says so in nResult.
                default:
                    nResult = STATE.LIB_ERR_NOTSUPPORT_IN_THISMODEL;
                    break;
            }

            // A null here can come either from the default case or from a builder that refused the
            // request; nResult tells the two apart.
            return sendBuffer;
        }
        /// <summary>
        /// Parses a reply with the parser that matches the connection's WorkData; clientInfo is
        /// passed by ref so the parser can update its receive state.
        /// </summary>
        public GaltaVia.Data.IData InterpreteRecvData(Int32 nLanguage, Byte[] btRecvBuffer, Int32 nRecvSize, ref IConnect clientInfo, ref Int32 nResult, ref Int32 nCommState)
        {
            // For barcode upload-all this is also null on every call made before the whole reply
            // has arrived, because the parser returns its record only once the reply is complete.
            GaltaVia.Data.IData recvData = null;
            int nWorkData = 0;
            // Unlike GenerateSendData, an unknown kind leaves WorkData at 0 and falls to the
            // default case, returning null.
            if (clientInfo.GetKind() == ScaleDevice.KIND_CLIENT)
            {
                // The barcode parsers append the new chunk to this connection's m_arrRecvBuffer
                // and advance m_nRecvCurSize. Passing a different connection between chunks of one
                // reply would therefore split the reply.
                nWorkData = ((Client)clientInfo).WorkData;
            }
            else if (clientInfo.GetKind() == ScaleDevice.KIND_PORT)
            {
                nWorkData = ((Port)clientInfo).WorkData;
            }
            // The same WorkData value that chose the builder when sending has to still be set when
            // the reply comes in, or the reply is parsed by the wrong builder.
            switch (nWorkData)
            {
                case ScaleSubFlag.TYPE_PLU:
                    recvData = this.pluGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_GROUP:
                    recvData = this.groupGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_SALEMSG:
                    recvData = this.salemsgGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_VERSION:
                    recvData = this.verGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_ORIGIN:
                    recvData = this.originGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_INGREDIENT:
                    recvData = this.ingredientGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                // The barcode parser returns a not-OK nResult until the collected bytes reach the
                // expected length, so the caller keeps feeding chunks. For upload replies the
                // expected length is capped at 36; a length byte of 40 still expects 36. A
                // checksum mismatch still yields nResult OK with nCommState STATE_BCCError.
                case ScaleSubFlag.TYPE_BARCODE:
                    // For upload-all a clean reply turns nCommState into STATE_UPLOAD_FLAGS_NEXT,
                    // which is the caller's cue to send the next request; other states, errors
                    // included, come back unchanged.
                    recvData = this.barcodeGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_TAX:
                    recvData = this.taxGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_STORE:
                    recvData = this.storeGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_SCROLLMSG:
                    recvData = this.scrmsgGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_CAPTION:
                    recvData = this.labelcaptionGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_SYMBOL:
                    recvData = this.symbolGenerator.RecvPacket(
                    nLanguage, btRecvBuffer, nRecvSize,
                    ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_CLERK:
                    recvData = this.clerkGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_NUTRITION:
                    recvData = this.nutritionGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.TYPE_KEY:
                    recvData = this.keyGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                // These operation codes share one case with weight broadcast below, so all of them
                // reach the report parser.
                case ScaleSubFlag.OP_DATETIME_SET:
                case ScaleSubFlag.OP_DATETIME_GET:
                case ScaleSubFlag.OP_SCALEUSER_SET:
                case ScaleSubFlag.OP_SCALEUSER_GET:
                case ScaleSubFlag.OP_CLEARALL_SELL:
                case ScaleSubFlag.OP_FLASH_READ:
                case ScaleSubFlag.OP_FLASH_WRITE:
                case ScaleSubFlag.OP_ALL_FEED:
                // Here weight broadcast shares its case with the operations, while
                // GenerateSendData gives it a case of its own; both reach the report parser.
                case ScaleSubFlag.WEIGHT_BROADCAST:
                    recvData = this.reportGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                // Store data replies go to the label parser, matching the send side, which builds
                // them with the label builder.
                case ScaleSubFlag.TYPE_STOREDATA:
                    recvData = this.labelGenerator.RecvPacket(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref clientInfo, ref nResult, ref nCommState);
                    break;
                // No parser matched, so null is returned and nResult and nCommState are left
                // unchanged.
                default:
                    break;
            }

            // On a barcode download or delete that did not succeed, the record comes back with
            // number 0, and the outcome is read from nCommState.
            return recvData;
        }
        #endregion method
    }
}
