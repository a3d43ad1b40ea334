/*
 * Builds outgoing request packets for nutrition records stored on a scale and interprets the
 * replies, over either a TCP client or a serial port connection. MakePacket and RecvPacket read
 * the WorkType set on the connection and dispatch to a matching Make4… builder or Interprete4…
 * parser. Each parser first passes the received chunk through CheckRecvPacket, which appends it to
 * the connection's own receive buffer and size counters, so a reply may arrive over several calls
 * before it is parsed. For upload-all runs, the record number parsed from one reply is stored on
 * the connection as LastUploadNo, and SetNextUploadNo reads it to request the next record.
 */
using Zaldetor;
using Zaldetor.Ethernet;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Serial;
using System;

namespace Cl5k
{
    /// <summary>
    /// Stateless helper: the only state between calls lives on the Client or Port object passed in
    /// (WorkType, LastUploadNo, receive buffer and sizes).
    /// </summary>
    static public class Nutrition
    {
        /// <summary>
        /// Chooses the request to build from the connection's WorkType; a work type that no case
        /// handles returns null and leaves nResult as the caller set it.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendPacket = null;

            // Stays 0 when the connection is neither a TCP client nor a serial port, so WorkType
            // is read only from those two kinds.
            int nWorkType = 0;

            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                nWorkType = sClient.WorkType;
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                nWorkType = sPort.WorkType;
            }

            // The cases mirror those in RecvPacket, so a request built here is later parsed by the
            // matching Interprete4… method.
            switch (nWorkType)
            {
                case WorkKind.UPLOAD_DOWNLOAD_FILE:
                    {
                        sendPacket = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case WorkKind.UPLOAD_FILE:
                    {
                        sendPacket = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case WorkKind.UPLOAD_FILE_ONE:
                    {
                        sendPacket = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case WorkKind.UPLOAD_FILE_ALL:
                    {
                        // Upload-all requests the record after the one last received, for example
                        // LastUploadNo 4 asks for record 5; this changes sendData in place,
                        // because the caller's object is the same reference.
                        SetNextUploadNo(scaleConnect, ref sendData);
                        sendPacket = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case WorkKind.DELETE_FILE_ONE:
                    {
                        sendPacket = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case WorkKind.DELETE_FILE_ALL:
                    {
                        sendPacket = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
            }

            // Null here means either an unhandled work type or a builder that rejected its input,
            // in which case nResult says which.
            return sendPacket;
        }

        /// <summary>
        /// Routes a received chunk to the parser for the current WorkType; each parser gathers
        /// bytes on the connection first and parses only once CheckRecvPacket reports a complete
        /// reply.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData saleMsg = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                nWorkType = sClient.WorkType;
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                nWorkType = sPort.WorkType;
            }

            switch (nWorkType)
            {
                case WorkKind.UPLOAD_DOWNLOAD_FILE:
                    {
                        saleMsg = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    break;
                // Single-record uploads and plain uploads share one parser, because the reply
                // layout is the same.
                case WorkKind.UPLOAD_FILE:
                case WorkKind.UPLOAD_FILE_ONE:
                    {
                        saleMsg = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    break;
                case WorkKind.UPLOAD_FILE_ALL:
                    {
                        saleMsg = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                        // Rewrites the state after parsing so that an upload-all loop can tell
                        // "got one record, ask for the next" from "run finished".
                        nCommState = ChangeStateForUploadAll(nCommState);
                    }
                    break;
                case WorkKind.DELETE_FILE_ONE:
                    {
                        saleMsg = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    break;
                case WorkKind.DELETE_FILE_ALL:
                    {
                        saleMsg = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    break;
            }

            return saleMsg;
        }

        // Internal Functions
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            // Reads the record number stored by Interprete4Upload on the same connection; if the
            // connection is of another kind it stays 0, so record 1 is requested.
            int nLastUploadNo = 0;
            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                nLastUploadNo = sClient.LastUploadNo;
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                nLastUploadNo = sPort.LastUploadNo;
            }

            ((GaltaVia.Data.Structure.Nutrition)sendData).nNo = (uint)(nLastUploadNo + 1);
            ((GaltaVia.Data.Structure.Nutrition)sendData).SetSubData(CommSubState.SEND_EX_DATA);
        }

        /// <summary>
        /// Maps the parser's state for upload-all runs: -82 and -99 become RETURN_SUCCESS, a plain
        /// RETURN_SUCCESS becomes RETURN_SUCCESS_NEXT, and any other value passes through
        /// unchanged.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int nResultState = nCommState;

            switch (nCommState)
            {
                case -82:
                case -99:
                    nResultState = Response.RETURN_SUCCESS;
                    break;
                // A successful single record is turned into the "next" state, so success alone
                // means the run has ended through one of the two values above.
                case Response.RETURN_SUCCESS:
                    nResultState = Response.RETURN_SUCCESS_NEXT;
                    break;
                default:
                    break;
            }

            return nResultState;
        }

        /// <summary>
        /// Builds a write packet for one nutrition record: a text header with the record number and
        /// data length, then the encoded fields, then a BCC byte. Returns null with INVALID_PARAM
        /// when nNo is 0.
        /// </summary>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendPacket = null;
            byte[] elemPacket = null;
            // Holds all encoded fields and the trailing checksum byte before they are copied
            // behind the header.
            byte[] dataPacket = new byte[4096];
            string strVersion = "";

            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                sClient.ScaleInfo.GetModel();
                strVersion = sClient.ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                sPort.ScaleInfo.GetModel();
                strVersion = sPort.ScaleInfo.GetVersion();
            }

            // The firmware version string decides below whether serving unit, serving size and
            // base size are sent.
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetStrFwVer(strVersion);

            GaltaVia.Data.Structure.Nutrition sNutri = (GaltaVia.Data.Structure.Nutrition)sendData;

            int nLength = 0;
            int nBufferIdx = 0;

            // nNo is unsigned, so this rejects only 0.
            if (sNutri.nNo < 1)
            {
                nResult = Response.INVALID_PARAM;
                return sendPacket;
            }

            // Each text field is written as a tag, two hex digits of its encoded byte length and a
            // dot, then the raw bytes; for example, a name encoding to 5 bytes gives "D=05."
            // followed by those 5 bytes. Empty or null fields are left out completely.
            if (!String.IsNullOrEmpty(sNutri.strName))
            {
                byte[] name = Language.GetBufferAsCodePage(sNutri.strName, nLanguage);
                nLength = name.Length;
                // The length is the byte count after code-page encoding, so multibyte characters
                // count more than once.
                elemPacket = Language.GetBufferAsCodePage(String.Format("D={0:X2}.", nLength), nLanguage);

                Buffer.BlockCopy(elemPacket, 0, dataPacket, nBufferIdx, elemPacket.Length);
                nBufferIdx += elemPacket.Length;

                Buffer.BlockCopy(name, 0, dataPacket, nBufferIdx, nLength);
                nBufferIdx += nLength;
            }

            if (!String.IsNullOrEmpty(sNutri.strServingSize))
            {
                byte[] name = Language.GetBufferAsCodePage(sNutri.strServingSize, nLanguage);
                nLength = name.Length;
                elemPacket = Language.GetBufferAsCodePage(String.Format("S={0:X2}.", nLength), nLanguage);

                Buffer.BlockCopy(elemPacket, 0, dataPacket, nBufferIdx, elemPacket.Length);
                nBufferIdx += elemPacket.Length;

                Buffer.BlockCopy(name, 0, dataPacket, nBufferIdx, nLength);
                nBufferIdx += nLength;
            }

            if (!String.IsNullOrEmpty(sNutri.strServingPer))
            {
                byte[] name = Language.GetBufferAsCodePage(sNutri.strServingPer, nLanguage);
                nLength = name.Length;
                elemPacket = Language.GetBufferAsCodePage(String.Format("P={0:X2}.", nLength), nLanguage);

                Buffer.BlockCopy(elemPacket, 0, dataPacket, nBufferIdx, elemPacket.Length);
                nBufferIdx += elemPacket.Length;

                Buffer.BlockCopy(name, 0, dataPacket, nBufferIdx, nLength);
                nBufferIdx += nLength;
            }

            // The type is always sent, as two hex digits; for example, nType 3 gives "T=03.".
            elemPacket = Language.GetBufferAsCodePage(String.Format("T={0:X2}.", sNutri.nType), nLanguage);
            Buffer.BlockCopy(elemPacket, 0, dataPacket, nBufferIdx, elemPacket.Length);
            nBufferIdx += elemPacket.Length;

            // Main version 131 and later takes 23 Z entries (00 to 16 hex): serving unit, serving
            // size and base size first, then the 20 values. Earlier versions take only the 20
            // values as entries 00 to 13 hex.
            if (VERSION.GetIntMainVer(strVersion) >= 131)
            {
                elemPacket = Language.GetBufferAsCodePage(String.Format("Z=00:{0:X4}.Z=01:{1:X4}.Z=02:{2:X4}.Z=03:{3:X4}.Z=04:{4:X4}.Z=05:{5:X4}.Z=06:{6:X4}.Z=07:{7:X4}.Z=08:{8:X4}.Z=09:{9:X4}.Z=0A:{10:X4}.Z=0B:{11:X4}.Z=0C:{12:X4}.Z=0D:{13:X4}.Z=0E:{14:X4}.Z=0F:{15:X4}.Z=10:{16:X4}.Z=11:{17:X4}.Z=12:{18:X4}.Z=13:{19:X4}.Z=14:{20:X4}.Z=15:{21:X4}.Z=16:{22:X4}."
                        , sNutri.nServingUnit, sNutri.nServingSize, sNutri.nBaseSize, sNutri.arrValue[0], sNutri.arrValue[1], sNutri.arrValue[2], sNutri.arrValue[3], sNutri.arrValue[4], sNutri.arrValue[5], sNutri.arrValue[6], sNutri.arrValue[7], sNutri.arrValue[8], sNutri.arrValue[9]
                        , sNutri.arrValue[10], sNutri.arrValue[11], sNutri.arrValue[12], sNutri.arrValue[13], sNutri.arrValue[14], sNutri.arrValue[15], sNutri.arrValue[16], sNutri.arrValue[17], sNutri.arrValue[18], sNutri.arrValue[19]), nLanguage);

                Buffer.BlockCopy(elemPacket, 0, dataPacket, nBufferIdx, elemPacket.Length);
                nBufferIdx += elemPacket.Length;
            }
            else
            {
                // On older firmware the serving unit, serving size and base size are not sent, and
                // arrValue[0] goes in slot 00.
                elemPacket = Language.GetBufferAsCodePage(String.Format("Z=00:{0:X4}.Z=01:{1:X4}.Z=02:{2:X4}.Z=03:{3:X4}.Z=04:{4:X4}.Z=05:{5:X4}.Z=06:{6:X4}.Z=07:{7:X4}.Z=08:{8:X4}.Z=09:{9:X4}.Z=0A:{10:X4}.Z=0B:{11:X4}.Z=0C:{12:X4}.Z=0D:{13:X4}.Z=0E:{14:X4}.Z=0F:{15:X4}.Z=10:{16:X4}.Z=11:{17:X4}.Z=12:{18:X4}.Z=13:{19:X4}."
                        , sNutri.arrValue[0], sNutri.arrValue[1], sNutri.arrValue[2], sNutri.arrValue[3], sNutri.arrValue[4], sNutri.arrValue[5], sNutri.arrValue[6], sNutri.arrValue[7], sNutri.arrValue[8], sNutri.arrValue[9]
                        , sNutri.arrValue[10], sNutri.arrValue[11], sNutri.arrValue[12], sNutri.arrValue[13], sNutri.arrValue[14], sNutri.arrValue[15], sNutri.arrValue[16], sNutri.arrValue[17], sNutri.arrValue[18], sNutri.arrValue[19]), nLanguage);

                Buffer.BlockCopy(elemPacket, 0, dataPacket, nBufferIdx, elemPacket.Length);
                nBufferIdx += elemPacket.Length;
            }

            // The length in the header counts the field bytes only; the BCC byte is computed over
            // exactly those bytes and appended after them.
            nLength = nBufferIdx;
            dataPacket[nBufferIdx] = CHECKSUM.GetBcc(dataPacket, 0, nLength);
            nBufferIdx++;

            // Header example: nNo 10 with 42 field bytes gives "W30F02,000AL02A:", with the number
            // in four hex digits and the length in three.
            string strResult = String.Format("W30F02,{0:X4}L{1:X3}:", sNutri.nNo, nLength);
            nLength = nBufferIdx;
            nBufferIdx = 0;

            // The packet is header plus field bytes plus one checksum byte, and nLength already
            // includes the checksum here.
            elemPacket = Language.GetBufferAsCodePage(strResult, nLanguage);
            if (sendPacket == null)
            {
                sendPacket = new byte[nLength + elemPacket.Length];
            }

            Buffer.BlockCopy(elemPacket, 0, sendPacket, nBufferIdx, elemPacket.Length);
            nBufferIdx += elemPacket.Length;
            Buffer.BlockCopy(dataPacket, 0, sendPacket, nBufferIdx, nLength);
            nBufferIdx += nLength;

            nResult = (int)(ResultOfSendPacket.SEND_SUCCESS);
            return sendPacket;
        }

        /// <summary>
        /// Builds a read request for record nNo, terminated by a line feed; for example, nNo 26
        /// gives "R30F02,001A" plus 0x0A, 12 bytes.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendPacket = null;
            byte[] elemPacket = null;
            string strVersion = "";
            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                sClient.ScaleInfo.GetModel();
                strVersion = sClient.ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                sPort.ScaleInfo.GetModel();
                strVersion = sPort.ScaleInfo.GetVersion();
            }

            int nLength = 0;
            VERSION.GetNation(strVersion);
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetIntMainVer(strVersion);

            GaltaVia.Data.Structure.Nutrition sNutri = (GaltaVia.Data.Structure.Nutrition)sendData;

            if (sNutri.nNo < 1)
            {
                nResult = Response.INVALID_PARAM; 
                return sendPacket;
            }

            // The sub-state set by SetNextUploadNo (SEND_EX_DATA) or by the caller (ALL_EX_DATA)
            // selects the R31 form of the request; any other sub-state sends R30.
            int nSubCommState = sNutri.GetSubData();
            if (nSubCommState == CommSubState.SEND_EX_DATA || nSubCommState == CommSubState.ALL_EX_DATA)
            {
                elemPacket = Language.GetBufferAsCodePage(string.Format("R31F02,{0:X4}", sNutri.nNo), nLanguage);
            }
            else
            {
                elemPacket = Language.GetBufferAsCodePage(string.Format("R30F02,{0:X4}", sNutri.nNo), nLanguage);
            }

            // One extra byte is reserved for the line feed that ends the request.
            nLength = elemPacket.Length;
            ++nLength;

            sendPacket = new byte[nLength];
            int nBufferIdx = 0;
            Buffer.BlockCopy(elemPacket, 0, sendPacket, nBufferIdx, elemPacket.Length);
            nBufferIdx += elemPacket.Length;
            sendPacket[nBufferIdx] = 0x0A;

            if (sendPacket.Length != 0)
            {
                nResult = (int)(ResultOfSendPacket.SEND_SUCCESS);
            }
            else
            {
                nResult = (int)(ResultOfSendPacket.SEND_FAIL);
            }
            return sendPacket;
        }

        /// <summary>
        /// Returns null without touching nResult, so MakePacket returns null for UPLOAD_FILE_ONE.
        /// </summary>
        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        /// <summary>
        /// Returns null; MakePacket does not call it, because delete requests go to Make4DeleteOne
        /// and Make4DeleteAll.
        /// </summary>
        public static byte[] Make4Delete(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        /// <summary>
        /// Builds a delete request for one record; for example, nNo 3 gives "C41F31,020003" plus a
        /// line feed. Record 0 is rejected with INVALID_PARAM.
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendPacket = null;
            byte[] elemPacket = null;
            string strVersion = "";
            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                sClient.ScaleInfo.GetModel();
                strVersion = sClient.ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                sPort.ScaleInfo.GetModel();
                strVersion = sPort.ScaleInfo.GetVersion();
            }

            int nLength = 0;
            VERSION.GetNation(strVersion);
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetIntMainVer(strVersion);

            GaltaVia.Data.Structure.Nutrition sNutri = (GaltaVia.Data.Structure.Nutrition)sendData;

            if (sNutri.nNo < 1)
            {
                nResult = Response.INVALID_PARAM; 
                return sendPacket;
            }

            // The record number follows "02" directly, with no separator, as four hex digits.
            elemPacket = Language.GetBufferAsCodePage(string.Format("C41F31,02{0:X4}", sNutri.nNo), nLanguage);

            nLength = elemPacket.Length;
            ++nLength;

            sendPacket = new byte[nLength];
            int nBufferIdx = 0;
            Buffer.BlockCopy(elemPacket, 0, sendPacket, nBufferIdx, elemPacket.Length);
            nBufferIdx += elemPacket.Length;
            sendPacket[nBufferIdx] = 0x0A;

            if (sendPacket.Length != 0)
            {
                nResult = (int)(ResultOfSendPacket.SEND_SUCCESS);
            }
            else
            {
                nResult = (int)(ResultOfSendPacket.SEND_FAIL);
            }
            return sendPacket;
        }

        /// <summary>
        /// Builds the fixed delete-all request "C41F30,02" plus a line feed; sendData is not read,
        /// so no record number check applies.
        /// </summary>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendPacket = null;
            byte[] elemPacket = null;
            string strVersion = "";
            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                sClient.ScaleInfo.GetModel();
                strVersion = sClient.ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                sPort.ScaleInfo.GetModel();
                strVersion = sPort.ScaleInfo.GetVersion();
            }

            int nLength = 0;
            VERSION.GetNation(strVersion);
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetIntMainVer(strVersion);

            elemPacket = Language.GetBufferAsCodePage(string.Format("C41F30,02"), nLanguage);

            nLength = elemPacket.Length;
            ++nLength;

            sendPacket = new byte[nLength];
            int nBufferIdx = 0;
            Buffer.BlockCopy(elemPacket, 0, sendPacket, nBufferIdx, elemPacket.Length);
            nBufferIdx += elemPacket.Length;
            sendPacket[nBufferIdx] = 0x0A;

            if (sendPacket.Length != 0)
            {
                nResult = (int)(ResultOfSendPacket.SEND_SUCCESS);
            }
            else
            {
                nResult = (int)(ResultOfSendPacket.SEND_FAIL);
            }
            return sendPacket;
        }

        /// <summary>
        /// Parses the scale's answer to a download (write) request; the returned Nutrition is
        /// always new and empty, and the outcome goes only through nCommState.
        /// </summary>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Nutrition reqRecvData = new GaltaVia.Data.Structure.Nutrition();
            int nLength = 0, nStartPos = 0, nCommResult = 0;
            // An empty chunk is answered with NAK before anything is gathered, so nResult keeps
            // the caller's value.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = Response.RETURN_NAK;
                return reqRecvData;
            }

            // Returns early until the gathered buffer holds a complete reply; later code reads the
            // connection buffer, not btNowBuffer.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)ResultOfRecvPacket.CHECK_SUCCESS)
            {
                return reqRecvData;
            }
            byte[] arrRecvBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                nRecvSize = sClient.m_nRecvCurSize;
                arrRecvBuffer = sClient.m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                nRecvSize = sPort.m_nRecvCurSize;
                arrRecvBuffer = sPort.m_arrRecvBuffer;
            }

            nLength = 0;
            byte[] data;
            nCommResult = 0;
            // The reply code starts at the data position found by RecvHandler; if that position is
            // past the gathered size, nCommState is left unchanged.
            nStartPos = RecvHandler.GetDataPosition(arrRecvBuffer, nRecvSize);
            if (nStartPos < nRecvSize)
            {
                // 'O' is followed by four hex digits: 0x1 means success, 0x82 and 0x99 map to
                // nutrition-specific errors, and any other code is passed on as its raw number.
                if (arrRecvBuffer[nStartPos] == 'O')
                {
                    nStartPos++;
                    nLength = 4;
                    data = new byte[nLength];
                    Buffer.BlockCopy(arrRecvBuffer, nStartPos, data, 0, nLength);
                    // Throws FormatException if the four bytes are not hex digits.
                    nCommResult = Convert.ToInt32(Language.GetStringOfBuffer(data), 16);

                    switch (nCommResult)
                    {
                        case 0x1:
                            {
                                nCommState = Response.RETURN_SUCCESS;
                            }
                            break;
                        case 0x82:
                            {
                                nCommState = Response.NUTRI_EX_ERR_OVER;
                            }
                            break;
                        case 0x99:
                            {
                                nCommState = Response.NUTRI_EX_ERR_NOMEMORY;
                            }
                            break;
                        default:
                            {
                                nCommState = nCommResult;
                            }
                            break;
                    }
                }
                else if (arrRecvBuffer[nStartPos] == 'E')
                {
                    // 'E' is followed by two hex digits: 0x97 is a NAK and 0xFE is NAK_STX; other
                    // codes pass through as raw numbers.
                    nStartPos++;
                    nLength = 2;
                    data = new byte[nLength];
                    Buffer.BlockCopy(arrRecvBuffer, nStartPos, data, 0, nLength);
                    nCommResult = Convert.ToInt32(Language.GetStringOfBuffer(data), 16);

                    switch (nCommResult)
                    {
                        case 0x97:
                            {
                                nCommState = Response.RETURN_NAK;
                            }
                            break;
                        case 0xFE:
                            {
                                nCommState = Response.NAK_STX;
                            }
                            break;
                        default:
                            {
                                nCommState = nCommResult;
                            }
                            break;
                    }
                }
                else
                {
                    // Any other leading byte counts as a negative answer.
                    nCommState = Response.RETURN_NAK;
                }

                nResult = (int)ResultOfRecvPacket.CHECK_SUCCESS;
            }
            return reqRecvData;
        }

        /// <summary>
        /// Parses one or more uploaded records from a reply that begins with 'W', or an error reply
        /// that begins with 'R'. Only the last record parsed is returned, and its number is saved
        /// on the connection for SetNextUploadNo.
        /// </summary>
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Nutrition reqRecvData = new GaltaVia.Data.Structure.Nutrition();
            byte[] data = null;
            string strElemData = "";
            string strVersion = "";
            // Waits for a complete reply; for 'W' replies, CheckRecvPacket has already worked out
            // the expected length from the header.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)ResultOfRecvPacket.CHECK_SUCCESS)
            {
                return reqRecvData;
            }
            byte[] arrRecvBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                nRecvSize = sClient.m_nRecvCurSize;
                arrRecvBuffer = sClient.m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                nRecvSize = sPort.m_nRecvCurSize;
                arrRecvBuffer = sPort.m_arrRecvBuffer;
            }
            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                strVersion = sClient.ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                strVersion = sPort.ScaleInfo.GetVersion();
            }

            int nLength = 0, nIdx = 0, nTemp = 0, nValue = 0, nCommResult = 0;

            VERSION.GetNation(strVersion);
            VERSION.GetIntDataVer(strVersion);
            // The main firmware version decides below how Z entry indices map to fields, matching
            // the split used in Make4Download.
            int nFwInfo = VERSION.GetIntMainVer(strVersion);

            byte btData = 0;
            bool bStoreData = false;
            // Parsing always starts at offset 0 of the gathered buffer, so the reply must begin at
            // its first byte.
            if (arrRecvBuffer[nIdx] == 'W')
            {
                // nTemp is the parse stage: 0 record number, 1 length, 2 name, 3 type, 4 serving
                // size, 5 serving per, 6 to 28 the 23 Z entries, 29 end of record. A stage
                // advances only when its marker appears at the current index, and several stages
                // may advance in one pass when their markers follow each other.
                while (nIdx < nRecvSize)
                {
                    nIdx++;
                    // Collects the characters between ',' and 'L' as the hex record number; for
                    // example, ",000AL" gives 10.
                    if (nTemp == 0) //get upload No.
                    {
                        if (arrRecvBuffer[nIdx] == ',')
                        {
                            bStoreData = true;
                            strElemData = "";
                            nIdx++;
                        }
                        else if (arrRecvBuffer[nIdx] == 'L')
                        {
                            bStoreData = false;
                            nTemp++;
                        }

                        if (bStoreData)
                        {
                            btData = arrRecvBuffer[nIdx];
                            strElemData += Convert.ToChar(btData).ToString();
                        }

                        // Runs on the pass that sees 'L', so the number is saved on the connection
                        // as soon as it is complete; a later record in the same reply overwrites
                        // it.
                        if (nTemp == 1)
                        {
                            reqRecvData.nNo = Convert.ToUInt32(strElemData, 16);
                            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
                            {
                                Client sClient = (Client)scaleConnect;
                                sClient.LastUploadNo = (int)reqRecvData.nNo;
                            }
                            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
                            {
                                Port sPort = (Port)scaleConnect;
                                sPort.LastUploadNo = (int)reqRecvData.nNo;
                            }
                        }
                    }

                    // Collects the characters between 'L' and ':' as the length field; the parsed
                    // value is not used to bound the loop.
                    if (nTemp == 1) //get length
                    {
                        if (arrRecvBuffer[nIdx] == 'L')
                        {
                            bStoreData = true;
                            strElemData = "";
                            nIdx++;
                        }
                        else if (arrRecvBuffer[nIdx] == ':')
                        {
                            bStoreData = false;
                            nTemp++;
                        }

                        if (bStoreData)
                        {
                            btData = arrRecvBuffer[nIdx];
                            strElemData += Convert.ToChar(btData).ToString();
                        }

                        if (nTemp == 2)
                            Convert.ToUInt16(strElemData, 16);
                    }

                    // Steps past ':' to where the first tagged field should start; the name field
                    // 'D=' must come first, or the stage never advances.
                    if (nTemp == 2)
                    {
                        if (arrRecvBuffer[nIdx] == ':')
                        {
                            strElemData = "";
                            nIdx++;
                        }

                        // Example "D=05.Apple": the index moves to "05", reads 5, skips "05." to
                        // 'A', takes 5 bytes as the name and ends on the byte after it.
                        if ((arrRecvBuffer[nIdx] == 'D') && (arrRecvBuffer[nIdx + 1] == '='))
                        {
                            nLength = 2;
                            nIdx += 2;
                            data = new byte[nLength];
                            Buffer.BlockCopy(arrRecvBuffer, nIdx, data, 0, nLength);
                            strElemData = Language.GetStringOfBuffer(data);
                            nValue = Convert.ToInt32(strElemData, 16);

                            nIdx += 3;
                            // A length that would run past the gathered bytes stops parsing with
                            // NAK and returns what has been read so far.
                            if (nValue < 0 || nIdx + nValue > nRecvSize)
                            {
                                nCommState = Response.RETURN_NAK;
                                nResult = (int)ResultOfRecvPacket.CHECK_SUCCESS;
                                return reqRecvData;
                            }
                            data = new byte[nValue];
                            Buffer.BlockCopy(arrRecvBuffer, nIdx, data, 0, nValue);
                            strElemData = Language.GetStringOfBuffer(data);
                            reqRecvData.strName = strElemData;
                            nIdx += nValue;
                            nTemp++;
                        }
                    }

                    // The type is two hex digits with no length prefix; the index ends on the
                    // following '.', which the next pass skips.
                    if ((nTemp == 3) && (arrRecvBuffer[nIdx] == 'T') && (arrRecvBuffer[nIdx + 1] == '='))
                    {
                        nLength = 2;
                        nIdx += 2;
                        data = new byte[nLength];
                        Buffer.BlockCopy(arrRecvBuffer, nIdx, data, 0, nLength);
                        strElemData = Language.GetStringOfBuffer(data);
                        reqRecvData.nType = Convert.ToUInt16(strElemData, 16);
                        nIdx += nLength;
                        nTemp++;
                    }

                    // Serving size uses the same "tag, two hex length, dot, bytes" layout as the
                    // name.
                    if ((nTemp == 4) && (arrRecvBuffer[nIdx] == 'S') && (arrRecvBuffer[nIdx + 1] == '='))
                    {
                        nLength = 2;
                        nIdx += 2;

                        data = new byte[nLength];
                        Buffer.BlockCopy(arrRecvBuffer, nIdx, data, 0, nLength);
                        strElemData = Language.GetStringOfBuffer(data);
                        nValue = Convert.ToInt32(strElemData, 16);
                        nIdx += 3;
                        if (nValue < 0 || nIdx + nValue > nRecvSize)
                        {
                            nCommState = Response.RETURN_NAK;
                            nResult = (int)ResultOfRecvPacket.CHECK_SUCCESS;
                            return reqRecvData;
                        }

                        data = new byte[nValue];
                        Buffer.BlockCopy(arrRecvBuffer, nIdx, data, 0, nValue);
                        strElemData = Language.GetStringOfBuffer(data);
                        reqRecvData.strServingSize = strElemData;
                        nIdx += nValue;
                        nTemp++;
                    }

                    // Serving per uses the same layout; it must come after serving size, because
                    // stages only move forward.
                    if ((nTemp == 5) && (arrRecvBuffer[nIdx] == 'P') && (arrRecvBuffer[nIdx + 1] == '='))
                    {
                        nLength = 2;
                        nIdx += 2;

                        data = new byte[nLength];
                        Buffer.BlockCopy(arrRecvBuffer, nIdx, data, 0, nLength);
                        strElemData = Language.GetStringOfBuffer(data);
                        nValue = Convert.ToInt32(strElemData, 16);
                        nIdx += 3;
                        if (nValue < 0 || nIdx + nValue > nRecvSize)
                        {
                            nCommState = Response.RETURN_NAK;
                            nResult = (int)ResultOfRecvPacket.CHECK_SUCCESS;
                            return reqRecvData;
                        }

                        data = new byte[nValue];
                        Buffer.BlockCopy(arrRecvBuffer, nIdx, data, 0, nValue);
                        strElemData = Language.GetStringOfBuffer(data);
                        reqRecvData.strServingPer = strElemData;
                        nIdx += nValue;
                        nTemp++;
                    }

                    // Each Z entry is "Z=", a two-hex-digit index, ':', then a hex value. Example
                    // "Z=05:00C8.": index 5, value 0xC8 = 200.
                    if ((nTemp >= 6 && nTemp <= 28) && (arrRecvBuffer[nIdx] == 'Z') && (arrRecvBuffer[nIdx + 1] == '='))
                    {
                        nLength = 2;
                        nIdx += 2;

                        data = new byte[nLength];
                        Buffer.BlockCopy(arrRecvBuffer, nIdx, data, 0, nLength);
                        strElemData = Language.GetStringOfBuffer(data);
                        nCommResult = Convert.ToInt32(strElemData, 16);
                        nIdx += 3;

                        int nNutriByte = 0;
                        // The value width is taken from where the next dot falls: a dot four bytes
                        // on means 4 hex digits, otherwise 8 are read.
                        if (arrRecvBuffer[nIdx+4] == '.')            //added .(DOT) so, we must check and skip if exist
                        {
                            nNutriByte = 4;
                        }
                        else
                        {
                            nNutriByte = 8;
                        }
                        data = new byte[nNutriByte];
                        Buffer.BlockCopy(arrRecvBuffer, nIdx, data, 0, nNutriByte);
                        strElemData = Language.GetStringOfBuffer(data);
                        // From version 131, indices 0 to 2 fill serving unit, serving size and
                        // base size, and indices 3 to 22 fill arrValue[0] to arrValue[19]; for
                        // example, index 5 goes to arrValue[2].
                        if (nFwInfo >= VERSION.MAINVER_131)
                        {
                            if ((nCommResult >= 0) && (nCommResult < 3))
                            {
                                if (nCommResult == 0)
                                    reqRecvData.nServingUnit = Convert.ToUInt32(strElemData, 16);
                                else if (nCommResult == 1)
                                    reqRecvData.nServingSize = Convert.ToUInt32(strElemData, 16);
                                else if (nCommResult == 2)
                                    reqRecvData.nBaseSize = Convert.ToUInt32(strElemData, 16);
                            }
                            else if ((nCommResult >= 3) && (nCommResult < 3 + 20))
                            {
                                reqRecvData.arrValue[nCommResult - 3] = Convert.ToUInt32(strElemData, 16);
                            }
                        }
                        else
                        {
                            // Before version 131, the index is the arrValue slot directly and only
                            // indices 0 to 17 are stored; others are skipped but still counted as
                            // a stage.
                            if((nCommResult >= 0) && (nCommResult < 18))
                                {
                                    reqRecvData.arrValue[nCommResult] = Convert.ToUInt32(strElemData, 16);
                                }
                        }

                        // The index ends on the byte after the value; the stage counts up once per
                        // Z entry, so 23 entries reach stage 29.
                        nIdx += nNutriByte;
                        nTemp++;
                    }

                    // At stage 29, an 'R' ends the scan, and a 'W' starts parsing another record
                    // in the same buffer.
                    if (nTemp == 29)
                    {
                        if (arrRecvBuffer[nIdx] == 'R')
                        {
                            break;
                        }
                        else if (arrRecvBuffer[nIdx] == 'W')
                        {
                            // Steps back so the loop's increment lands on 'W' again, and stage 0
                            // then finds the next ',' from there.
                            nIdx--;
                            nTemp = 0;
                        }
                    }
                }

                // Reaching here always reports success, even if the loop ran out of bytes before
                // stage 29.
                nCommState = Response.RETURN_SUCCESS;
            }
            else
            {
                // An 'R' reply carries a two-hex-digit error code just after the data position;
                // the record number is cleared to 0.
                if (arrRecvBuffer[nIdx] == 'R')
                {
                    // The code is read from one byte past RecvHandler's data position.
                    int nDataStartPos = RecvHandler.GetDataPosition(arrRecvBuffer, nRecvSize);
                    reqRecvData.nNo = 0;
                    nDataStartPos++;

                    nLength = 2;
                    data = new byte[nLength];
                    Buffer.BlockCopy(arrRecvBuffer, nDataStartPos, data, 0, nLength);
                    strElemData = Language.GetStringOfBuffer(data);
                    nCommResult = Convert.ToInt32(strElemData, 16);

                    switch (nCommResult)
                    {
                        case 0x82:
                            {
                                nCommState = Response.NUTRI_EX_ERR_OVER;
                            }
                            break;
                        case 0x99:
                            {
                                nCommState = Response.NUTRI_EX_ERR_FULLDOWN;
                            }
                            break;
                        default:
                            {
                                nCommState = nCommResult;
                            }
                            break;
                    }
                }
                else
                {
                    nCommState = Response.RETURN_NAK;
                }
            }

            nResult = (int)ResultOfRecvPacket.CHECK_SUCCESS;
            return reqRecvData;
        }

        /// <summary>
        /// Parses the answer to a single-record delete: any data byte other than 'E' is success,
        /// and the text line from the start position is returned as strName.
        /// </summary>
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Nutrition reqRecvData = new GaltaVia.Data.Structure.Nutrition();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)ResultOfRecvPacket.CHECK_SUCCESS)
            {
                return reqRecvData;
            }

            byte[] arrRecvBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                nRecvSize = sClient.m_nRecvCurSize;
                arrRecvBuffer = sClient.m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                nRecvSize = sPort.m_nRecvCurSize;
                arrRecvBuffer = sPort.m_arrRecvBuffer;
            }

            // The gathered buffer is read from the connection, so this checks the connection's
            // state rather than the incoming chunk.
            if (arrRecvBuffer == null || nRecvSize == 0)
            {
                nCommState = Response.RETURN_NAK;
                return reqRecvData;
            }

            int nLength = 0, nCommResult = 0;
            byte[] data;
            string strName = "";
            // Copies bytes from RecvHandler's start position up to the first line feed, one char
            // per byte, as the text echoed with the reply.
            for (int nNameLength = 0, nTemp = RecvHandler.GetStartPosition(arrRecvBuffer, nRecvSize); (arrRecvBuffer[nTemp + nNameLength] != 0x0A) && (nTemp + nNameLength < nRecvSize); nNameLength++)
            {
                strName += ((char)arrRecvBuffer[nTemp + nNameLength]).ToString();
            }

            int nDataStartPos = RecvHandler.GetDataPosition(arrRecvBuffer, nRecvSize);
            if (nDataStartPos < nRecvSize)
            {
                // Only an 'E' marker is treated as an error; the echoed line is kept only on
                // success.
                if (arrRecvBuffer[nDataStartPos] != 'E')
                {
                    reqRecvData.strName = strName;
                    nCommState = Response.RETURN_SUCCESS;
                }
                else
                {
                    nDataStartPos++;
                    nLength = 2;
                    data = new byte[nLength];
                    Buffer.BlockCopy(arrRecvBuffer, nDataStartPos, data, 0, nLength);
                    nCommResult = Convert.ToInt32(Language.GetStringOfBuffer(data), 16);

                    switch (nCommResult)
                    {
                        case 0x82:
                            {
                                nCommState = Response.NUTRI_EX_ERR_OVER;
                            }
                            break;
                        case 0x99:
                            {
                                nCommState = Response.NUTRI_EX_ERR_FULLDOWN;
                            }
                            break;
                        default:
                            {
                                nCommState = nCommResult;
                            }
                            break;
                    }

                    // An error clears the record number so callers cannot use the empty record as
                    // a deleted one.
                    reqRecvData.nNo = 0;
                }

                nResult = (int)ResultOfRecvPacket.CHECK_SUCCESS;
            }
            return reqRecvData;
        }

        /// <summary>
        /// Same parsing as Interprete4Delete, but the result is a SaleMsg and its record number is
        /// not cleared on error.
        /// </summary>
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.SaleMsg reqRecvData = new GaltaVia.Data.Structure.SaleMsg();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)ResultOfRecvPacket.CHECK_SUCCESS)
            {
                return reqRecvData;
            }

            byte[] arrRecvBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                nRecvSize = sClient.m_nRecvCurSize;
                arrRecvBuffer = sClient.m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                nRecvSize = sPort.m_nRecvCurSize;
                arrRecvBuffer = sPort.m_arrRecvBuffer;
            }

            if (arrRecvBuffer == null || nRecvSize == 0)
            {
                nCommState = Response.RETURN_NAK;
                return reqRecvData;
            }

            int nLength = 0, nCommResult = 0;
            byte[] data;
            string strName = "";
            for (int nNameLength = 0, nTemp = RecvHandler.GetStartPosition(arrRecvBuffer, nRecvSize); (arrRecvBuffer[nTemp + nNameLength] != 0x0A) && (nTemp + nNameLength < nRecvSize); nNameLength++)
            {
                strName += ((char)arrRecvBuffer[nTemp + nNameLength]).ToString();
            }

            int nDataStartPos = RecvHandler.GetDataPosition(arrRecvBuffer, nRecvSize);
            if (nDataStartPos < nRecvSize)
            {
                // A non-'E' data byte is success, with the echoed line stored as strName.
                if (arrRecvBuffer[nDataStartPos] != 'E')
                {
                    reqRecvData.strName = strName;
                    nCommState = Response.RETURN_SUCCESS;
                }
                else
                {
                    nDataStartPos++;
                    nLength = 2;
                    data = new byte[nLength];
                    Buffer.BlockCopy(arrRecvBuffer, nDataStartPos, data, 0, nLength);
                    nCommResult = Convert.ToInt32(Language.GetStringOfBuffer(data), 16);

                    switch (nCommResult)
                    {
                        case 0x82:
                            {
                                nCommState = Response.NUTRI_EX_ERR_OVER;
                            }
                            break;
                        case 0x99:
                            {
                                nCommState = Response.NUTRI_EX_ERR_FULLDOWN;
                            }
                            break;
                        default:
                            {
                                nCommState = nCommResult;
                            }
                            break;
                    }
                }

                nResult = (int)ResultOfRecvPacket.CHECK_SUCCESS;
            }
            return reqRecvData;
        }

        /// <summary>
        /// Appends the new chunk to the connection's receive buffer and decides whether a complete
        /// reply is there. It returns CHECK_SUCCESS, IGNORE after clearing the buffer, or the
        /// initial CHECK_FAIL|IGNORE when more bytes are needed.
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // Combined flags mean "not complete yet"; this is returned for both an empty chunk and
            // a partial reply.
            int nResult = (int)(ResultOfRecvPacket.CHECK_FAIL | ResultOfRecvPacket.IGNORE);

            int nRecvCurSize = 0;
            int nRecvExpectSize = 0;
            int nWorkType = 0;
            byte[] arrRecvBuffer = null;

            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                nRecvCurSize = sClient.m_nRecvCurSize;
                nRecvExpectSize = sClient.m_nRecvExpectSize;
                nWorkType = sClient.WorkType;
                arrRecvBuffer = sClient.m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                nRecvCurSize = sPort.m_nRecvCurSize;
                nRecvExpectSize = sPort.m_nRecvExpectSize;
                nWorkType = sPort.WorkType;
                arrRecvBuffer = sPort.m_arrRecvBuffer;
            }

            // A chunk that is missing, longer than its own array, or too large for the space left
            // in the gathered buffer throws away everything gathered so far.
            if (nRecvSize > 0
                && (btRecvBuffer == null || nRecvSize > btRecvBuffer.Length || nRecvSize > arrRecvBuffer.Length - nRecvCurSize))
            {
                Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
                {
                    Client sClient = (Client)scaleConnect;
                    sClient.m_nRecvCurSize = 0;
                    sClient.m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
                {
                    Port sPort = (Port)scaleConnect;
                    sPort.m_nRecvCurSize = 0;
                    sPort.m_nRecvExpectSize = 0;
                }
                return (int)ResultOfRecvPacket.IGNORE;
            }

            // A non-zero current size means a reply is partly gathered, so the chunk is appended;
            // otherwise the buffer is cleared and the chunk starts a new reply.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else
            {
                // A zero or negative size leaves the gathered state untouched.
                return nResult;    //network error
            }

            // The new size is stored before validation, so later calls append after it even when
            // this call reports incomplete.
            if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
            {
                Client sClient = (Client)scaleConnect;
                sClient.m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
            {
                Port sPort = (Port)scaleConnect;
                sPort.m_nRecvCurSize = nRecvCurSize;
            }

            //********Write*************//
            if (nWorkType == WorkKind.UPLOAD_FILE
                || nWorkType == WorkKind.UPLOAD_FILE_ONE
                || nWorkType == WorkKind.UPLOAD_FILE_ALL)
            {
                // Upload replies must start with 'W' (0x57) or 'R' (0x52), the same leading bytes
                // Interprete4Upload checks; anything else resets the buffer.
                if (arrRecvBuffer[0] != 0x57 && arrRecvBuffer[0] != 0x52)
                {
                    Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                    if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
                    {
                        Client sClient = (Client)scaleConnect;
                        sClient.m_nRecvCurSize = 0;
                        sClient.m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
                    {
                        Port sPort = (Port)scaleConnect;
                        sPort.m_nRecvCurSize = 0;
                        sPort.m_nRecvExpectSize = 0;
                    }
                    return (int)ResultOfRecvPacket.IGNORE;
                }

                if (arrRecvBuffer[0] == 0x57)
                {
                    // The expected size is worked out once, after at least 16 bytes arrive, and
                    // then kept on the connection for later chunks.
                    if ((nRecvExpectSize == 0) && (nRecvCurSize >= 0x10))        //upload_file_all, upload_file
                    {
                        byte[] data = new byte[4];
                        // Reads four characters from offset 11 as hex and adds 17 to get the total
                        // expected byte count.
                        Buffer.BlockCopy(arrRecvBuffer, 11, data, 0, 4);
                        nRecvExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(data), 16);
                        nRecvExpectSize += 17;
                        if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
                        {
                            Client sClient = (Client)scaleConnect;
                            sClient.m_nRecvExpectSize = nRecvExpectSize;
                        }
                        else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
                        {
                            Port sPort = (Port)scaleConnect;
                            sPort.m_nRecvExpectSize = nRecvExpectSize;
                        }
                    }
                }
                else if (arrRecvBuffer[0] == 0x52)
                {
                    // An 'R' reply is complete at 8 bytes; this value is not stored on the
                    // connection.
                    nRecvExpectSize = 0x08;
                }

                // A reply is complete only once an expected size is known and the gathered bytes
                // reach it.
                if ((nRecvCurSize >= nRecvExpectSize) && (nRecvExpectSize > 0))
                {
                    nResult = (int)ResultOfRecvPacket.CHECK_SUCCESS;
                }
            }
            else
            {
                if (nRecvCurSize > 0)
                {
                    // For delete and download work, replies must start with '^', 'C' or 'R'; other
                    // first bytes reset the buffer.
                    if (arrRecvBuffer[0] != 0x5E && arrRecvBuffer[0] != 0x43 && arrRecvBuffer[0] != 0x52)
                    {
                        if (scaleConnect.GetKind() == DeviceKind.KIND_TCPIP_CLIENT)
                        {
                            Client sClient = (Client)scaleConnect;
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            sClient.m_nRecvCurSize = 0;
                            sClient.m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == DeviceKind.KIND_SERIAL_PORT)
                        {
                            Port sPort = (Port)scaleConnect;
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            sPort.m_nRecvCurSize = 0;
                            sPort.m_nRecvExpectSize = 0;
                        }

                        return (int)ResultOfRecvPacket.IGNORE;
                    }

                    // Completion means a ':' followed later by any byte that is not an ASCII
                    // letter or digit; for example, ':' 'O' '0' '0' '0' '1' then 0x0A completes at
                    // the line feed.
                    int nIndex = 0;
                    for (; nIndex < nRecvCurSize; nIndex++)
                    {
                        if (arrRecvBuffer[nIndex] == 0x3A)
                        {
                            nIndex++;
                            for (; nIndex < nRecvCurSize; nIndex++)
                            {
                                char data = (char)arrRecvBuffer[nIndex];
                                // Until such a terminator arrives, the scan finds nothing and the
                                // call returns the incomplete result.
                                if ((data < '0' || data > '9')
                                    && (data < 'A' || data > 'Z')
                                    && (data < 'a' || data > 'z'))
                                {
                                    nResult = (int)ResultOfRecvPacket.CHECK_SUCCESS;
                                    return nResult;
                                }
                            }
                        }
                    }
                }
            }

            return nResult;
        }
    }
}
