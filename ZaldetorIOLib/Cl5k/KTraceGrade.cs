/*
 * Builds and parses the text command packets that write, read and delete grade records
 * (Ktrace_Grade: a number, a name and an order) on a scale reached over Ethernet or a serial port.
 * MakePacket and RecvPacket both read the device's WorkType and pass control to one builder or one
 * interpreter, so the caller must set WorkType before sending and keep it until the reply is
 * handled. Each interpreter first hands the incoming chunk to CheckRecvPacket, which appends it to
 * the device's shared receive buffer and current/expected size fields and reports whether a whole
 * reply has arrived. Parsing then reads that accumulated buffer, not the chunk. Upload-all is
 * driven by LastUploadNo: each parsed upload reply stores the record number it saw, and the next
 * request asks for that number plus one.
 */
using System;
using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Ethernet = Zaldetor.Ethernet;
using Serial = Zaldetor.Serial;

namespace Cl5k
{
    #region KTraceGrade
    public static class KTraceGrade
    {
        /// <summary>
        /// Returns null when the work type matches none of the cases, and nResult then keeps
        /// whatever the caller passed in.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendBuffer = null;

            int nWorkType = 0;

            // The connection is cast through its concrete transport class to ScaleDevice to reach
            // device state. The same Ethernet/serial two-branch pattern recurs below for every
            // device field read or written. Any other connection kind leaves the defaults in
            // place.
            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                nWorkType = ((ScaleDevice)((Ethernet.Client)scaleConnect)).WorkType;
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                nWorkType = ((ScaleDevice)((Serial.Port)scaleConnect)).WorkType;
            }

            switch (nWorkType)
            {
                case CommState.CMD_DOWNLOAD:
                    sendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case CommState.CMD_UPLOAD:
                    sendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case CommState.CMD_UPLOAD_ONE:
                    sendBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // Upload-all reuses the single-record read request. SetNextUploadNo first
                // overwrites sendData's nNo with LastUploadNo + 1, so any number the caller put
                // there is replaced. Example: after a reply for record 0x0007, the next request
                // asks for 8.
                case CommState.CMD_UPLOAD_ALL:
                    SetNextUploadNo(scaleConnect, ref sendData);
                    sendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case CommState.CMD_DELETE:
                    sendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case CommState.CMD_DELETE_ALL:
                    sendBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return sendBuffer;
        }

        /// <summary>
        /// Interprets one received chunk for the current work type. nResult says whether a complete
        /// reply was available: anything other than CmdResult.OK from CheckRecvPacket means keep
        /// receiving. nCommState carries the scale's verdict. Upload and upload-one share one
        /// interpreter.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData nowData = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                nWorkType = ((ScaleDevice)((Ethernet.Client)scaleConnect)).WorkType;
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                nWorkType = ((ScaleDevice)((Serial.Port)scaleConnect)).WorkType;
            }

            switch (nWorkType)
            {
                case CommState.CMD_DOWNLOAD:
                    nowData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case CommState.CMD_UPLOAD:
                case CommState.CMD_UPLOAD_ONE:
                    nowData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case CommState.CMD_UPLOAD_ALL:
                    nowData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Turns the single-upload outcome into a loop signal. A parsed record becomes
                    // UPLOADING_ALL, so the caller requests the next number. The scale's empty
                    // reply ends the run as OK.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case CommState.CMD_DELETE:
                    nowData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case CommState.CMD_DELETE_ALL:
                    nowData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return nowData;
        }

        /// <summary>
        /// Writes LastUploadNo + 1 into sendData, using the last record number stored by
        /// Interprete4Upload. sendData must be a Ktrace_Grade or the cast throws. If the connection
        /// is neither Ethernet nor serial, nLastNo stays 0 and record 1 is requested.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nLastNo = 0;

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                nLastNo = ((ScaleDevice)((Ethernet.Client)scaleConnect)).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                nLastNo = ((ScaleDevice)((Serial.Port)scaleConnect)).LastUploadNo;
            }

            ((Ktrace_Grade)sendData).nNo = (uint)(nLastNo + 1);
        }

        /// <summary>
        /// States other than the two mapped here, for example full or reject, pass through
        /// unchanged.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int changeState = nCommState;
            switch (nCommState)
            {
                case CommState.CMD_SCALE_DATA_EMPTY:
                    changeState = CommState.CMD_OK;
                    break;
                case CommState.CMD_OK:
                    changeState = CommState.CMD_UPLOADING_ALL;
                    break;
            }

            return changeState;
        }

        /// <summary>
        /// Builds a write request: a header "W20F02,{nNo:X4}L{len:X3}:" followed by the body fields
        /// and one BCC byte. When nNo is below 1 it returns null and sets INVALID_PARAM.
        /// </summary>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendBuffer = null;
            byte[] buffer = null;
            // The body is assembled in this fixed scratch buffer because the header's length field
            // cannot be written until the body is complete. Body plus checksum must fit in its
            // 4096 bytes.
            byte[] bufTemp = new byte[4096];
            string szModel = "";
            string szVersion = "";

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                szModel = ((ScaleDevice)((Ethernet.Client)scaleConnect)).ScaleInfo.GetModel();
                szVersion = ((ScaleDevice)((Ethernet.Client)scaleConnect)).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                szModel = ((ScaleDevice)((Serial.Port)scaleConnect)).ScaleInfo.GetModel();
                szVersion = ((ScaleDevice)((Serial.Port)scaleConnect)).ScaleInfo.GetVersion();
            }

            int nNameLen = 0;
            int nPosition = 0;

            int nDataVersion = VERSION.GetIntDataVer(szVersion);
            string szFwVersion = VERSION.GetStrFwVer(szVersion);

            // sendData must be a Ktrace_Grade; any other IData makes this cast throw.
            Ktrace_Grade data = (Ktrace_Grade)sendData;
            if (data.nNo < 1)
            {
                nResult = CmdResult.INVALID_PARAM;
                return buffer;
            }

            // The name field is "D=", then two hex digits giving the name's byte length in the
            // code page chosen by nLanguage, then "." and the name bytes. A null or empty name
            // omits the field. Example: "ABC" in a single-byte code page gives "D=03.ABC", 8
            // bytes.
            if (string.IsNullOrEmpty(data.strName) == false)
            {
                byte[] bufItemName = Language.GetBufferAsCodePage(data.strName, nLanguage);
                nNameLen = bufItemName.Length;

                sendBuffer = Language.GetBufferAsCodePage(string.Format("D={0:X2}.", nNameLen), nLanguage);
                Buffer.BlockCopy(sendBuffer, 0, bufTemp, nPosition, sendBuffer.Length);
                nPosition += sendBuffer.Length;

                Buffer.BlockCopy(bufItemName, 0, bufTemp, nPosition, nNameLen);
                nPosition += nNameLen;
            }

            // The order field "G={nOrder:X2}." is sent only when nOrder is positive. Order 5 gives
            // "G=05.", 5 bytes.
            if (data.nOrder > 0)
            {
                sendBuffer = Language.GetBufferAsCodePage(string.Format("G={0:X2}.", data.nOrder), nLanguage);
                Buffer.BlockCopy(sendBuffer, 0, bufTemp, nPosition, sendBuffer.Length);
                nPosition += sendBuffer.Length;
            }

            // nNameLen is reused here as the body length without the checksum. That value is both
            // the span the BCC covers and the L value in the header. In the example, 8 + 5 = 13,
            // so the BCC covers bytes 0 to 12 and is stored at index 13.
            nNameLen = nPosition;
            bufTemp[nPosition] = CHECKSUM.GetBcc(bufTemp, 0, nNameLen);
            nPosition += 1;

            // The header length counts the body only, not the BCC byte. For nNo 1 and the 13-byte
            // body the header is "W20F02,0001L00D:", 16 bytes. nNameLen is then reused again as
            // body plus BCC (14), and nPosition restarts at 0 for the output buffer.
            string strTemp = string.Format("W20F02,{0:X4}L{1:X3}:", data.nNo, nNameLen);
            nNameLen = nPosition;
            nPosition = 0;

            sendBuffer = Language.GetBufferAsCodePage(strTemp, nLanguage);

            // The output is sized as header plus body plus BCC, which is 16 + 14 = 30 bytes in the
            // example. The header is copied first and the body with its checksum follows.
            if (buffer == null)
            {
                buffer = new byte[nNameLen + sendBuffer.Length];
            }

            Buffer.BlockCopy(sendBuffer, 0, buffer, nPosition, sendBuffer.Length);
            nPosition += sendBuffer.Length;
            Buffer.BlockCopy(bufTemp, 0, buffer, nPosition, nNameLen);
            nPosition += nNameLen;

            nResult = CmdResult.OK;

            return buffer;
        }

        /// <summary>
        /// Builds a read request "R21F02,{nNo:X4}" ended by a 0x0A byte. nNo 5 gives "R21F02,0005"
        /// plus the terminator, 12 bytes. When nNo is below 1 it returns null and sets
        /// INVALID_PARAM.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendBuffer = null;
            byte[] buffer = null;
            string szModel = "";
            string szVersion = "";

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                szModel = ((ScaleDevice)((Ethernet.Client)scaleConnect)).ScaleInfo.GetModel();
                szVersion = ((ScaleDevice)((Ethernet.Client)scaleConnect)).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                szModel = ((ScaleDevice)((Serial.Port)scaleConnect)).ScaleInfo.GetModel();
                szVersion = ((ScaleDevice)((Serial.Port)scaleConnect)).ScaleInfo.GetVersion();
            }

            int nPosition = 0;
            int nModelType = VERSION.GetNation(szVersion);
            int nDataVersion = VERSION.GetIntDataVer(szVersion);
            int nMainVersion = VERSION.GetIntMainVer(szVersion);

            Ktrace_Grade data = (Ktrace_Grade)sendData;
            if (data.nNo < 1)
            {
                nResult = CmdResult.INVALID_PARAM;
                return buffer;
            }

            sendBuffer = Language.GetBufferAsCodePage(string.Format("R21F02,{0:X4}", data.nNo), nLanguage);

            buffer = new byte[sendBuffer.Length + 1];
            Buffer.BlockCopy(sendBuffer, 0, buffer, nPosition, sendBuffer.Length);
            // Read and delete requests end with a single 0x0A byte and carry no checksum.
            buffer[sendBuffer.Length] = 0x0A;

            if (buffer.Length != 0)
            {
                nResult = CmdResult.OK;
            }
            else
            {
                nResult = CmdResult.NOT_PACKET_BUFFER;
            }

            return buffer;
        }

        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        /// <summary>
        /// Builds a delete request "C41F21,02{nNo:X4}" plus 0x0A. Deleting record 0x12 sends
        /// "C41F21,020012". When nNo is below 1 it returns null and sets INVALID_PARAM.
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendBuffer = null;
            byte[] buffer = null;
            string szModel = "";
            string szVersion = "";

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                szModel = ((ScaleDevice)((Ethernet.Client)scaleConnect)).ScaleInfo.GetModel();
                szVersion = ((ScaleDevice)((Ethernet.Client)scaleConnect)).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                szModel = ((ScaleDevice)((Serial.Port)scaleConnect)).ScaleInfo.GetModel();
                szVersion = ((ScaleDevice)((Serial.Port)scaleConnect)).ScaleInfo.GetVersion();
            }

            int nPosition = 0;
            int nModelType = VERSION.GetNation(szVersion);
            int nDataVersion = VERSION.GetIntDataVer(szVersion);
            int nMainVersion = VERSION.GetIntMainVer(szVersion);

            Ktrace_Grade data = (Ktrace_Grade)sendData;
            if (data.nNo < 1)
            {
                nResult = CmdResult.INVALID_PARAM;
                return buffer;
            }

            sendBuffer = Language.GetBufferAsCodePage(string.Format("C41F21,02{0:X4}", data.nNo), nLanguage);

            buffer = new byte[sendBuffer.Length + 1];
            Buffer.BlockCopy(sendBuffer, 0, buffer, nPosition, sendBuffer.Length);
            buffer[sendBuffer.Length] = 0x0A;

            if (buffer.Length != 0)
            {
                nResult = CmdResult.OK;
            }
            else
            {
                nResult = CmdResult.NOT_PACKET_BUFFER;
            }

            return buffer;
        }


        /// <summary>
        /// Builds the delete-all request "C41F20,02" plus 0x0A. sendData is not read, so no record
        /// number is needed.
        /// </summary>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendBuffer = null;
            byte[] buffer = null;
            string szModel = "";
            string szVersion = "";

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                szModel = ((ScaleDevice)((Ethernet.Client)scaleConnect)).ScaleInfo.GetModel();
                szVersion = ((ScaleDevice)((Ethernet.Client)scaleConnect)).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                szModel = ((ScaleDevice)((Serial.Port)scaleConnect)).ScaleInfo.GetModel();
                szVersion = ((ScaleDevice)((Serial.Port)scaleConnect)).ScaleInfo.GetVersion();
            }

            int nPosition = 0;
            int nModelType = VERSION.GetNation(szVersion);
            int nDataVersion = VERSION.GetIntDataVer(szVersion);
            int nMainVersion = VERSION.GetIntMainVer(szVersion);

            sendBuffer = Language.GetBufferAsCodePage(string.Format("C41F20,02"), nLanguage);

            buffer = new byte[sendBuffer.Length + 1];
            Buffer.BlockCopy(sendBuffer, 0, buffer, nPosition, sendBuffer.Length);
            buffer[sendBuffer.Length] = 0x0A;

            if (buffer.Length != 0)
            {
                nResult = CmdResult.OK;
            }
            else
            {
                nResult = CmdResult.NOT_PACKET_BUFFER;
            }

            return buffer;
        }

        /// <summary>
        /// Parses the scale's acknowledgement to a write. An empty chunk is treated as a rejection;
        /// otherwise nothing is parsed until CheckRecvPacket reports a complete reply. The returned
        /// Ktrace_Grade carries no uploaded fields, so callers read the outcome from nCommState.
        /// </summary>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Ktrace_Grade data = new Ktrace_Grade();

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = CommState.CMD_COMM_REJECT_ERR;
                return data;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != CmdResult.OK)
            {
                return data;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            // Parsing uses the device's accumulated buffer because a reply may have arrived over
            // several chunks that CheckRecvPacket joined together.
            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                nRecvSize = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                nRecvSize = ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Serial.Port)scaleConnect)).m_arrRecvBuffer;
            }

            int nLen = 0;
            byte[] buffer;
            int nNAK = 0;
            // GetDataPosition locates the status byte. If it points past the received data,
            // nCommState is left unchanged and nResult keeps the OK from CheckRecvPacket.
            int nHeaderPosition = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (nHeaderPosition < nRecvSize)
            {
                // Status byte 0x4F is followed by four hex digits. Code 0x0001 means success, 0x82
                // maps to full and 0x99 to invalid-state, and any other value is passed straight
                // through as nCommState. Example: digits "0082" give CMD_SCALE_DATA_FULL.
                if (btRecvBuffer[nHeaderPosition] == 0x4F)
                {
                    nHeaderPosition += 1;
                    nLen = 4;
                    buffer = new byte[nLen];
                    Buffer.BlockCopy(btRecvBuffer, nHeaderPosition, buffer, 0, nLen);
                    nNAK = Convert.ToInt32(Language.GetStringOfBuffer(buffer), 16);

                    switch (nNAK)
                    {
                        case 0x0001:
                            nCommState = CommState.CMD_OK;
                            break;
                        case 0x82:
                            nCommState = CommState.CMD_SCALE_DATA_FULL;
                            break;
                        case 0x99:
                            nCommState = CommState.CMD_INVALID_STATE;
                            break;
                        default:
                            nCommState = nNAK;
                            break;
                    }
                }
                else if (btRecvBuffer[nHeaderPosition] == 0x45)
                {
                    // Status byte 0x45 carries only two hex digits. 0x97 maps to reject and 0xFE
                    // to a general error, other values pass through, and nNo is cleared on the
                    // returned record.
                    nHeaderPosition += 1;
                    nLen = 2;
                    buffer = new byte[nLen];
                    Buffer.BlockCopy(btRecvBuffer, nHeaderPosition, buffer, 0, nLen);
                    nNAK = Convert.ToInt32(Language.GetStringOfBuffer(buffer), 16);

                    switch (nNAK)
                    {
                        case 0x97:
                            nCommState = CommState.CMD_COMM_REJECT_ERR;
                            break;
                        case 0xFE:
                            nCommState = CommState.CMD_ERR_ETC;
                            break;
                        default:
                            nCommState = nNAK;
                            break;
                    }

                    data.nNo = 0;
                }
                else
                {
                    // Any other status byte is treated as a rejection.
                    nCommState = CommState.CMD_COMM_REJECT_ERR;
                }

                // nResult is OK whenever a status byte was reached, even if the scale reported an
                // error; the error is held in nCommState.
                nResult = CmdResult.OK;
            }

            return data;
        }

        /// <summary>
        /// Parses a read reply. A reply starting with 'W' holds one or more records and is walked
        /// by a small state machine. One starting with 'R' carries a two-digit error code, and
        /// anything else is a rejection. Fields from a later record in the same reply overwrite
        /// those of an earlier one.
        /// </summary>
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Ktrace_Grade data = new Ktrace_Grade();
            byte[] buffer = null;
            string strRecvInfo = "";
            string szVersion = "";

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != CmdResult.OK)
            {
                return data;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                nRecvSize = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                nRecvSize = ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Serial.Port)scaleConnect)).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                szVersion = ((ScaleDevice)((Ethernet.Client)scaleConnect)).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                szVersion = ((ScaleDevice)((Serial.Port)scaleConnect)).ScaleInfo.GetVersion();
            }

            int nLen = 0;
            int nPos = 0;
            int nFindLen = 0;
            int nRes = 0;
            int nModelType = VERSION.GetNation(szVersion);
            int nMainVersion = VERSION.GetIntMainVer(szVersion);
            int nDataVersion = VERSION.GetIntDataVer(szVersion);
            int nNAK = 0;

            // nRes is the parser stage. Stage 0 reads the record number between ',' and 'L', and
            // stage 1 reads the hex length between 'L' and ':'. Stage 2 reads the optional "D="
            // name field and stage 3 the "G=" order field. Stage 4 waits for a following 0x52
            // (stop) or 'W' (next record). Several stages can advance in one pass, because each
            // block tests nRes after the block before it may have changed it.
            bool bRecvInfo = false;

            if (btRecvBuffer[nPos] == 0x57) //'W'
            {
                // Each pass first advances one byte, so the initial 'W' at index 0 is skipped.
                // Example reply "W20F02,0001L00D:D=03.ABCG=05.": stage 0 collects "0001", stage 1
                // collects "00D", stage 2 reads the name "ABC" and stage 3 reads order 5.
                while (nPos < nRecvSize)
                {
                    nPos += 1;

                    if (nRes == 0)
                    {
                        // On ',' collection starts at the byte after it, so the comma itself is
                        // never appended.
                        if (btRecvBuffer[nPos] == 0x2C) //','
                        {
                            bRecvInfo = true;
                            strRecvInfo = "";
                            nPos += 1;   // GET one
                        }
                        else if (btRecvBuffer[nPos] == 0x4C) //'L'
                        {
                            bRecvInfo = false;
                            nRes += 1;
                        }

                        if (bRecvInfo)
                        {
                            // Bytes are appended one at a time as raw char values, so the number
                            // digits must be single-byte ASCII for the hex parse to work.
                            strRecvInfo += Convert.ToChar(btRecvBuffer[nPos]).ToString();
                        }

                        // The record number is parsed as hex as soon as 'L' ends it, and stored on
                        // the device as LastUploadNo. SetNextUploadNo relies on this to step
                        // through records during upload-all.
                        if (nRes == 1)
                        {
                            data.nNo = Convert.ToUInt32(strRecvInfo, 16);
                            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
                            {
                                ((ScaleDevice)((Ethernet.Client)scaleConnect)).LastUploadNo = (int)data.nNo;
                            }
                            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
                            {
                                ((ScaleDevice)((Serial.Port)scaleConnect)).LastUploadNo = (int)data.nNo;
                            }
                        }
                    }

                    // This block is entered in the same pass that moved to stage 1, while nPos
                    // still sits on the 'L', so the length digits start right after it.
                    if (nRes == 1)
                    {
                        if (btRecvBuffer[nPos] == 0x4C) //'L'
                        {
                            bRecvInfo = true;
                            strRecvInfo = "";
                            nPos += 1;
                        }
                        else if (btRecvBuffer[nPos] == 0x3A) //':'
                        {
                            bRecvInfo = false;
                            nRes += 1;
                        }

                        if (bRecvInfo)
                        {
                            strRecvInfo += Convert.ToChar(btRecvBuffer[nPos]).ToString();
                        }

                        if (nRes == 2)
                        {
                            // The header length is held in nLen, but a following "D=" field
                            // overwrites it with the name length.
                            nLen = Convert.ToUInt16(strRecvInfo, 16);
                        }
                    }

                    if (nRes == 2)
                    {
                        // Skips the ':' so the field check below looks at the first body byte.
                        if (btRecvBuffer[nPos] == 0x3A)
                        {
                            strRecvInfo = "";
                            nPos += 1;
                        }

                        // "D=" is followed by two hex digits and a '.'. After reading the digits,
                        // nPos moves 3 to reach the first name byte. With "D=03.ABC", nLen becomes
                        // 3 and the name is "ABC".
                        if (btRecvBuffer[nPos] == 0x44 && btRecvBuffer[nPos + 1] == 0x3D) //'D='
                        {
                            nFindLen = 2;
                            nPos += 2;  //'D=' position

                            buffer = new byte[nFindLen];
                            Buffer.BlockCopy(btRecvBuffer, nPos, buffer, 0, nFindLen);
                            strRecvInfo = Language.GetStringOfBuffer(buffer);
                            // packet length
                            nLen = Convert.ToInt32(strRecvInfo, 16);
                            // '.' position
                            nPos += 3;

                            // A negative length, or a name that would run past the received bytes,
                            // stops parsing with a rejection state. nResult is still OK because a
                            // complete reply was received.
                            if (nLen < 0 || nPos + nLen > nRecvSize)
                            {
                                nCommState = CommState.CMD_COMM_REJECT_ERR;
                                nResult = CmdResult.OK;
                                return data;
                            }

                            buffer = new byte[nLen];
                            Buffer.BlockCopy(btRecvBuffer, nPos, buffer, 0, nLen);
                            strRecvInfo = Language.GetStringOfBuffer(buffer);

                            data.strName = strRecvInfo;
                            nPos += nLen;

                            nRes += 1;
                        }
                        else if (btRecvBuffer[nPos] == 0x47 && btRecvBuffer[nPos + 1] == 0x3D) //'G='
                        {
                            // With no name field, stage 3 is entered at the same position so the
                            // order field there can be read.
                            nRes += 1;
                        }
                    }

                    // The order field must look like "G=", two hex digits and '.', which is why
                    // nPos + 4 is tested. nPos ends on that '.', and the next pass steps past it.
                    if (nRes == 3 && btRecvBuffer[nPos] == 0x47 && btRecvBuffer[nPos + 1] == 0x3D && btRecvBuffer[nPos + 4] == 0x2E) //'G='
                    {
                        nFindLen = 2;
                        nPos += 2;

                        buffer = new byte[nFindLen];
                        Buffer.BlockCopy(btRecvBuffer, nPos, buffer, 0, nFindLen);
                        strRecvInfo = Language.GetStringOfBuffer(buffer);

                        data.nOrder = Convert.ToUInt32(strRecvInfo, 16);

                        nPos += nFindLen;

                        nRes += 1;
                    }

                    // After a record, a 0x52 byte ends the walk. A 'W' starts another record: nPos
                    // is moved back one so the next pass's increment lands on that 'W' again, and
                    // stage 0 scans forward to its ','. Any other byte is simply stepped over.
                    if (nRes == 4)
                    {
                        if (btRecvBuffer[nPos] == 0x52)
                        {
                            break;
                        }
                        else if (btRecvBuffer[nPos] == 0x57) //'W'
                        {
                            nPos -= 1;
                            nRes = 0;
                        }
                    }
                }

                // Leaving the loop, by the 0x52 break or by running out of bytes, counts as
                // success unless the name check above returned early.
                nCommState = CommState.CMD_OK;
            }
            else if (btRecvBuffer[nPos] == 0x52) //'R'
            {
                // For an 'R' reply, the two hex digits after the data position are the error code.
                // 0x82 means full, 0x99 maps to the empty state that ends an upload-all run, and
                // others pass through.
                int nHeaderPosition = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
                data.nNo = 0;

                nHeaderPosition += 1;
                nLen = 2;
                buffer = new byte[nLen];
                Buffer.BlockCopy(btRecvBuffer, nHeaderPosition, buffer, 0, nLen);
                strRecvInfo = Language.GetStringOfBuffer(buffer);
                nNAK = Convert.ToInt32(strRecvInfo, 16);

                switch (nNAK)
                {
                    case 0x0082:
                        nCommState = CommState.CMD_SCALE_DATA_FULL;
                        break;
                    case 0x99:
                        nCommState = CommState.CMD_SCALE_DATA_EMPTY;
                        break;
                    default:
                        nCommState = nNAK;
                        break;
                }
            }
            else
            {
                // A reply starting with neither 'W' nor 'R' is a rejection.
                nCommState = CommState.CMD_COMM_REJECT_ERR;
            }

            nResult = CmdResult.OK;

            return data;
        }

        /// <summary>
        /// Parses a delete reply once CheckRecvPacket reports it complete. Any status byte other
        /// than 0x45 counts as success, and the reply text is returned in strName.
        /// </summary>
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Ktrace_Grade data = new Ktrace_Grade();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != CmdResult.OK)
            {
                return data;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                nRecvSize = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                nRecvSize = ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Serial.Port)scaleConnect)).m_arrRecvBuffer;
            }

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = CommState.CMD_COMM_REJECT_ERR;
                return data;
            }

            int nLen = 0;
            int nHeaderPosition;
            byte[] buffer;
            int nNAK = 0;
            string strStar = "";

            int i = 0;
            int j = 0;
            // strStar collects the reply from GetStartPosition up to, but not including, the first
            // 0x0A byte, or to the end of the data.
            nHeaderPosition = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize);
            for (i = 0, j = nHeaderPosition; (j + i) < nRecvSize && btRecvBuffer[j + i] != 0x0A; i++)
            {
                strStar += Convert.ToChar(btRecvBuffer[j + i]).ToString();
            }

            nHeaderPosition = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (nHeaderPosition < nRecvSize)
            {
                // Error replies carry two hex digits after the 0x45 byte. 0x82 maps to full and
                // 0x99 to empty, others pass through, and nNo is cleared.
                if (btRecvBuffer[nHeaderPosition] != 0x45)     //'E'
                {
                    data.strName = strStar;
                    nCommState = CommState.CMD_OK;
                }
                else
                {
                    nHeaderPosition += 1;
                    nLen = 2;
                    buffer = new byte[nLen];
                    Buffer.BlockCopy(btRecvBuffer, nHeaderPosition, buffer, 0, nLen);
                    nNAK = Convert.ToInt32(Language.GetStringOfBuffer(buffer), 16);

                    switch (nNAK)
                    {
                        case 0x82:
                            nCommState = CommState.CMD_SCALE_DATA_FULL;
                            break;
                        case 0x99:
                            nCommState = CommState.CMD_SCALE_DATA_EMPTY;
                            break;
                        default:
                            nCommState = nNAK;
                            break;
                    }

                    data.nNo = 0;
                }

                nResult = CmdResult.OK;
            }

            return data;
        }

        /// <summary>
        /// Parses the delete-all reply the same way as Interprete4Delete, with two differences. It
        /// returns a SaleMsg rather than a Ktrace_Grade, and its empty check looks at the
        /// accumulated device buffer rather than the incoming chunk.
        /// </summary>
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.SaleMsg data = new GaltaVia.Data.Structure.SaleMsg();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != CmdResult.OK)
            {
                return data;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                nRecvSize = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                nRecvSize = ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Serial.Port)scaleConnect)).m_arrRecvBuffer;
            }

            if (btRecvBuffer == null || nRecvSize == 0)
            {
                nCommState = CommState.CMD_COMM_REJECT_ERR;
                return data;
            }

            int nLen = 0;
            int nHeaderPosition;
            byte[] buffer;
            int nNAK = 0;
            string strStar = "";

            int i = 0;
            int j = 0;
            // Captures the reply text exactly as Interprete4Delete does, stopping at the first
            // 0x0A byte or the end of the data.
            nHeaderPosition = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize);
            for (i = 0, j = nHeaderPosition; (j + i) < nRecvSize && btRecvBuffer[j + i] != 0x0A; i++)
            {
                strStar += Convert.ToChar(btRecvBuffer[j + i]).ToString();
            }

            nHeaderPosition = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (nHeaderPosition < nRecvSize)
            {
                // Any status byte other than 0x45 counts as success. An error status maps 0x82 and
                // 0x99 to full and empty and passes other codes through.
                if (btRecvBuffer[nHeaderPosition] != 0x45)     //'E'
                {
                    data.strName = strStar;

                    nCommState = CommState.CMD_OK;
                }
                else
                {
                    nHeaderPosition += 1;
                    nLen = 2;
                    buffer = new byte[nLen];
                    Buffer.BlockCopy(btRecvBuffer, nHeaderPosition, buffer, 0, nLen);
                    nNAK = Convert.ToInt32(Language.GetStringOfBuffer(buffer), 16);

                    switch (nNAK)
                    {
                        case 0x82:
                            nCommState = CommState.CMD_SCALE_DATA_FULL;
                            break;
                        case 0x99:
                            nCommState = CommState.CMD_SCALE_DATA_EMPTY;
                            break;
                        default:
                            nCommState = nNAK;
                            break;
                    }
                }

                nResult = CmdResult.OK;
            }

            return data;
        }

        /// <summary>
        /// Accumulates one received chunk into the device's receive buffer and decides whether a
        /// whole reply is present. It returns CmdResult.OK when complete, and
        /// CmdResult.MIN_RECV_SIZE when more bytes are needed, which includes a zero-length chunk.
        /// It returns CheckFail.HEADER, after clearing the buffer and both size fields, when the
        /// chunk does not fit or the first byte is not a valid reply start. m_nRecvCurSize persists
        /// between calls, so it must be zero at the start of each new reply.
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nResult = CmdResult.MIN_RECV_SIZE;
            int nCurSize = 0;
            int nExpectSize = 0;
            int nWorkType = 0;
            byte[] tmpRecvBuffer = null;
            int nPos = 0;

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                nCurSize = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize;
                nExpectSize = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvExpectSize;
                nWorkType = ((ScaleDevice)((Ethernet.Client)scaleConnect)).WorkType;
                tmpRecvBuffer = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                nCurSize = ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize;
                nExpectSize = ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvExpectSize;
                nWorkType = ((ScaleDevice)((Serial.Port)scaleConnect)).WorkType;
                tmpRecvBuffer = ((ScaleDevice)((Serial.Port)scaleConnect)).m_arrRecvBuffer;
            }

            if (nRecvSize > 0)
            {
                // The chunk must fit in its own array and in the space left after the bytes
                // already held. Otherwise everything is discarded and the reply has to be received
                // again from its start.
                int nStart = nCurSize > 0 ? nCurSize : 0;
                if (btRecvBuffer == null || tmpRecvBuffer == null || nRecvSize > btRecvBuffer.Length || nRecvSize > tmpRecvBuffer.Length - nStart)
                {
                    if (tmpRecvBuffer != null)
                    {
                        Array.Clear(tmpRecvBuffer, 0, tmpRecvBuffer.Length);
                    }

                    if (scaleConnect.GetKind() == ConnectType.ETHERNET)
                    {
                        ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize = 0;
                        ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == ConnectType.SERIAL)
                    {
                        ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize = 0;
                        ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvExpectSize = 0;
                    }

                    return CheckFail.HEADER;
                }
            }

            // A continuing reply is appended after the held bytes. A first chunk clears the whole
            // buffer and starts at index 0, so leftover bytes from an earlier reply are not read
            // as data.
            if (nCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, tmpRecvBuffer, nCurSize, nRecvSize);
                nCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(tmpRecvBuffer, 0, tmpRecvBuffer.Length);

                Array.Copy(btRecvBuffer, 0, tmpRecvBuffer, 0, nRecvSize);
                nCurSize = nRecvSize;
            }
            else
            {
                return nResult;
            }

            if (scaleConnect.GetKind() == ConnectType.ETHERNET)
            {
                ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize = nCurSize;
            }
            else if (scaleConnect.GetKind() == ConnectType.SERIAL)
            {
                ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize = nCurSize;
            }

            // Replies to upload work types must start with 'W' or 0x52; any other first byte
            // resets the receive state.
            if (nWorkType == CommState.CMD_UPLOAD || nWorkType == CommState.CMD_UPLOAD_ONE || nWorkType == CommState.CMD_UPLOAD_ALL)
            {
                if (tmpRecvBuffer[0] != 0x57 && tmpRecvBuffer[0] != 0x52)
                {
                    Array.Clear(tmpRecvBuffer, 0, tmpRecvBuffer.Length);

                    if (scaleConnect.GetKind() == ConnectType.ETHERNET)
                    {
                        ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize = 0;
                        ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == ConnectType.SERIAL)
                    {
                        ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize = 0;
                        ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvExpectSize = 0;
                    }

                    return CheckFail.HEADER;
                }

                // For 'W' replies the expected size is learned once, after at least 16 bytes have
                // arrived. The four bytes at offset 11 are read as hex, 17 is added, and the
                // result is saved on the device for later chunks. Example: if those bytes read
                // "000D" (13), the reply is complete at 30 bytes.
                if (tmpRecvBuffer[0] == 0x57)
                {
                    if (nExpectSize == 0 && nCurSize >= 16)
                    {
                        byte[] buffer = new byte[4];
                        Buffer.BlockCopy(tmpRecvBuffer, 11, buffer, 0, 4);
                        nExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(buffer), 16);
                        nExpectSize += 17;

                        if (scaleConnect.GetKind() == ConnectType.ETHERNET)
                        {
                            ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvExpectSize = nExpectSize;
                        }
                        else if (scaleConnect.GetKind() == ConnectType.SERIAL)
                        {
                            ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvExpectSize = nExpectSize;
                        }
                    }
                }
                else if (tmpRecvBuffer[0] == 0x52)
                {
                    // 0x52 replies have a fixed size of 8 bytes. This value is local and is not
                    // saved on the device.
                    nExpectSize = 8;
                }

                // An expected size of 0 means the header has not been read yet, so a short 'W'
                // reply keeps returning MIN_RECV_SIZE.
                if (nCurSize >= nExpectSize)
                {
                    if (nExpectSize > 0)
                    {
                        nResult = CmdResult.OK;
                    }
                }
            }
            else
            {
                // Other work types accept replies starting with 0x5E, 0x43 or 0x52. Such a reply
                // counts as complete once some byte after a ':' is neither a digit nor an ASCII
                // letter, for example a 0x0A line end. Until such a byte arrives, MIN_RECV_SIZE is
                // returned and the next chunk is appended.
                if (nCurSize > 0)
                {
                    if (tmpRecvBuffer[0] != 0x5E && tmpRecvBuffer[0] != 0x43 && tmpRecvBuffer[0] != 0x52)
                    {
                        if (scaleConnect.GetKind() == ConnectType.ETHERNET)
                        {
                            Array.Clear(tmpRecvBuffer, 0, tmpRecvBuffer.Length);

                            ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize = 0;
                            ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == ConnectType.SERIAL)
                        {
                            Array.Clear(tmpRecvBuffer, 0, tmpRecvBuffer.Length);

                            ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize = 0;
                            ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvExpectSize = 0;
                        }

                        return CheckFail.HEADER;
                    }
                    else
                    {
                        for (nPos = 0; nPos < nCurSize; nPos += 1)
                        {
                            if (tmpRecvBuffer[nPos] == 0x3A) //":"
                            {
                                for (nPos += 1; nPos < nCurSize; nPos++)
                                {
                                    char tt = (char)tmpRecvBuffer[nPos];
                                    if (!(tt >= '0' && tt <= '9'))
                                    {
                                        if (!(tt >= 'a' && tt <= 'z'))
                                        {
                                            if (!(tt >= 'A' && tt <= 'Z'))
                                            {
                                                nResult = CmdResult.OK;
                                                return nResult;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached for upload work types with OK or MIN_RECV_SIZE, and for other work types
            // while no terminating byte has arrived.
            return nResult;
        }
    }
    #endregion
}
