/*
 * Builds tare-record request packets for a scale and reads its replies, over an Ethernet client
 * (connection kind 1) or a serial port (kind 2). MakePacket and RecvPacket both dispatch on the
 * connection's WorkType, so the same work type must stay set from sending a request to reading its
 * reply. Each interpreter first passes the chunk to CheckRecvPacket. That method gathers chunks in
 * the connection's receive buffer and counters and reports OK only once a whole reply is held,
 * which is then parsed. Upload parsing stores the last record number on the connection for
 * SetNextUploadNo, so each reply must be interpreted before the next packet is made.
 */
using Zaldetor;
using Zaldetor.Ethernet;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Serial;
using System;
using Structure = GaltaVia.Data.Structure;

namespace Cl5k {
    /// <summary>
    /// Keeps no state of its own. The receive buffer, the current and expected sizes, the last
    /// uploaded number and the work type all live on the connection object passed in.
    /// </summary>
    public static class Tare {
        /// <summary>
        /// Returns the bytes to send. It returns null when no work type case matches, when the
        /// builder refuses the record number, or when the chosen builder itself returns null. Only
        /// the builder writes nResult, so when the work type is unmatched nResult keeps whatever
        /// value the caller passed in.
        /// </summary>
        public static byte[] MakePacket(Int32 nLanguage, IConnect scaleConnect, IData sendData, ref Int32 nResult) {
            byte[] btSendBuffer = null;

            int nWorkType = 0;
            // Kind 1 is read as an Ethernet client and kind 2 as a serial port. Any other kind
            // leaves the work type at 0 for the switch below.
            if (scaleConnect.GetKind() == 1 ) {
                nWorkType = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;
            } else if (scaleConnect.GetKind() == 2) {
                nWorkType = (scaleConnect as Zaldetor.Serial.Port).WorkType;
            }

            // Only the six work types named in these cases produce a packet.
            switch (nWorkType) {
            /// 자동
            case (int)EN.WORK.AUTO_DOWNLOAD:
                btSendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                break;
            case (int)EN.WORK.AUTO_UPLOAD:
                btSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                break;
            case (int)EN.WORK.AUTO_UPLOAD_ONE:
                btSendBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                break;
            case (int)EN.WORK.AUTO_UPLOAD_NEXT:
                // The record number is not taken from the caller here; it is one past the last
                // number the scale returned on this connection.
                SetNextUploadNo(scaleConnect, ref sendData);
                // SetNextUploadNo writes the new number into sendData before Make4Upload reads it,
                // so these two calls must stay in this order.
                btSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                break;

            /// 수동
            case (int)EN.WORK.MANUAL_DELETE:
                btSendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                break;
            case (int)EN.WORK.MANUAL_DELETE_ALL:
                btSendBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                break;
            }
            return btSendBuffer;
        }

        /// <summary>
        /// Returns null when no work type case matches. Otherwise it returns the interpreter's data
        /// object, even for a reply that is not yet complete, so a caller has to see nResult equal
        /// to EN.RESULT.OK before using it.
        /// </summary>
        public static IData RecvPacket(Int32 nLanguage, Byte[] btRecvBuffer, Int32 nRecvSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState) {
            IData recvData = null;

            int nWorkType = 0;
            if (scaleConnect.GetKind() == 1 ) {
                nWorkType =  ( (Zaldetor.Ethernet.Client) scaleConnect).WorkType;
            } else if (scaleConnect.GetKind() == 2) {
                nWorkType = (scaleConnect as Zaldetor.Serial.Port).WorkType;
            }

            switch (nWorkType) {
            /// 자동
            case (int)EN.WORK.AUTO_DOWNLOAD:    /// 다운로드
                // Download replies are read for their status code only; no record fields are
                // parsed out of them.
                recvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                break;
            case (int)EN.WORK.AUTO_UPLOAD:      /// 업로드
            // Both of these upload kinds share one interpreter, and neither gets the state swap
            // used for AUTO_UPLOAD_NEXT. A -99 state therefore reaches the caller unchanged for
            // them.
            case (int)EN.WORK.AUTO_UPLOAD_ONE:  /// 업로드 원
                recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                break;
            case (int)EN.WORK.AUTO_UPLOAD_NEXT:
                recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                // In a continued upload the OK state is swapped for -101 and -99 for OK, so the
                // caller can tell "record received, keep going" from "sequence finished".
                nCommState = ChangeStateForUploadAll(nCommState);   /// 다음(연속)전송일 경우 상태를 ?;전송중?로 변경
                break;

            /// 수동
            case (int)EN.WORK.MANUAL_DELETE:    /// 한 건 삭제
                recvData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                break;
            case (int)EN.WORK.MANUAL_DELETE_ALL:    /// 모두 삭제
                // Delete-all replies are parsed like delete-one replies. They differ only in the
                // returned object type and in whether the record number is cleared on error.
                recvData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                break;
            }

            return recvData;
        }

        /// <summary>
        /// Example: after a reply whose record number was 0x0005, LastUploadNo is 5 and nNo becomes
        /// 6. On a connection of any other kind the last number stays 0, so record 1 is requested.
        /// sendData must be a Structure.Tare, or the cast throws InvalidCastException.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData) {
            Int32 nLastUploadedNo = 0;

            if (scaleConnect.GetKind() == 1 ) {
                nLastUploadedNo = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == 2) {
                nLastUploadedNo = ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo;
            }

            ((Structure.Tare)sendData).nNo = (UInt32)(nLastUploadedNo + 1);
        }

        /// <summary>
        /// Any state other than these two, such as ERR_RECEIVE or a raw status code from the scale,
        /// is returned unchanged.
        /// </summary>
        private static Int32 ChangeStateForUploadAll(Int32 nCommState) {
            Int32 nState = nCommState;
            switch (nCommState) {
            case -99:
                nState = EN.COMM_STATE.OK;
                break;
            case EN.COMM_STATE.OK:
                nState = -101;
                break;
            }
            return nState;
        }

        /// <summary>
        /// 클라이언트->저울 다운로드 전문 조립
        /// </summary>
        public static byte[] Make4Download(Int32 nLanguage, IConnect scaleConnect, IData sendData, ref Int32 nResult) {
            // Output is "W20F07,<number>L<length>:", then the optional T=, V= and D=/name fields,
            // then one BCC byte. Example with a one-byte-per-character code page: nNo 1, nType 1,
            // nValue 100 and name "AB" give "T=01." (5 bytes), "V=0064." (7), "D=02." (5) and "AB"
            // (2). That is 19 bytes, so the header is "W20F07,0001L013:". The packet is that
            // header, the 19 field bytes and the BCC.
            byte[] tempbytes = null;
            byte[] btSendBuffer = null;

            // Fields are staged here first because the header's L value needs their total length,
            // which is known only once every field is written. The 4096-byte size bounds how much
            // field data fits.
            Byte[] btTransData = new byte[4096];
            String strModel = "";
            String strVersion = "";

            if (scaleConnect.GetKind() == 1 ) {
                strModel = ( (Zaldetor.Ethernet.Client) scaleConnect ).ScaleInfo.GetModel();
                strVersion = ( (Zaldetor.Ethernet.Client) scaleConnect ).ScaleInfo.GetVersion();
            } else if (scaleConnect.GetKind() == 2 ) {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            Int32 nNameByteCnt = 0;
            Int32 nPos = 0;

            String strNation = VERSION.GetNation(strVersion);
            Int32 nVer = VERSION.GetIntDataVer(strVersion);
            Int32 nMainVer = VERSION.GetIntMainVer(strVersion);

            // sendData must be a Structure.Tare; the cast throws InvalidCastException for any
            // other data type.
            Structure.Tare data = (Structure.Tare)sendData;
            // Record numbers start at 1; 0 is rejected with ERR_INVALID_NO and no buffer is
            // returned.
            if (data.nNo < 1) {
                nResult = EN.RESULT.ERR_INVALID_NO;
                return btSendBuffer;
            }
            /// 1.타입
            if (data.nType > 0) {
                tempbytes = GaltaVia.Language.GetBufferAsCodePage(String.Format("T={0:X2}.", data.nType), nLanguage);
                Buffer.BlockCopy(tempbytes, 0, btTransData, nPos, tempbytes.Length);
                nPos += tempbytes.Length;
            }
            /// 2.값
            if (data.nValue > 0) {
                // Likewise a value of 0 sends no V= field. A value is written as at least four hex
                // digits, for example 100 as "0064".
                tempbytes = GaltaVia.Language.GetBufferAsCodePage(String.Format("V={0:X4}.",data.nValue),nLanguage);
                Buffer.BlockCopy(tempbytes, 0, btTransData, nPos, tempbytes.Length);
                nPos += tempbytes.Length;
            }

            /// 3.이름
            if (!String.IsNullOrEmpty(data.strName)) {
                // Only a non-empty name reaches this block. A null or empty name sends neither the
                // D= field nor any name bytes.
                Byte[] bytesName = GaltaVia.Language.GetBufferAsCodePage(data.strName, nLanguage);

                nNameByteCnt = bytesName.Length;
                // The D= length is the byte count after code-page conversion, not the character
                // count, since a multi-byte name takes more bytes than it has characters.
                tempbytes = GaltaVia.Language.GetBufferAsCodePage(String.Format("D={0:X2}.", nNameByteCnt), nLanguage);
                Buffer.BlockCopy(tempbytes, 0, btTransData, nPos, tempbytes.Length);
                nPos += tempbytes.Length;

                Buffer.BlockCopy(bytesName, 0, btTransData, nPos, nNameByteCnt);
                nPos += nNameByteCnt;
            }

            // The length in the header covers the fields only. The BCC is computed over those same
            // bytes and appended after them, so it is not counted in L.
            nNameByteCnt = nPos;
            btTransData[nPos] = CHECKSUM.GetBcc(btTransData, 0, nNameByteCnt);
            nPos++;
            // Header example: record 5 with 14 field bytes gives "W20F07,0005L00E:".
            string strHeader = string.Format("W20F07,{0:X4}L{1:X3}:", data.nNo, nNameByteCnt);
            // From here this variable holds the field length plus the BCC byte, which is how many
            // staged bytes follow the header in the output.
            nNameByteCnt = nPos;
            nPos = 0;
            tempbytes = GaltaVia.Language.GetBufferAsCodePage(strHeader,nLanguage);
            // btSendBuffer is still null on this path, so the output is sized exactly to the
            // header plus the staged bytes, with no spare room.
            if (btSendBuffer == null) {
                btSendBuffer = new byte[nNameByteCnt + tempbytes.Length];
            }

            Buffer.BlockCopy(tempbytes, 0, btSendBuffer, nPos, tempbytes.Length);
            nPos += tempbytes.Length;
            // The staged fields and their BCC byte are copied together, directly after the header.
            Buffer.BlockCopy(btTransData, 0, btSendBuffer, nPos, nNameByteCnt);
            nPos += nNameByteCnt;

            nResult = EN.RESULT.OK;

            return btSendBuffer;
        }

        /// <summary>
        /// Builds a one-line upload request: "R21F07," plus the record number as at least four hex
        /// digits, then a line feed. For example, nNo 6 gives "R21F07,0006" followed by 0x0A, 12
        /// bytes in all. A record number of 0 returns null with ERR_INVALID_NO.
        /// </summary>
        public static byte[] Make4Upload(Int32 nLanguage, IConnect scaleConnect, IData sendData, ref Int32 nResult) {
            byte[] tempbytes = null;
            byte[] btSendBuffer = null;
            Byte[] btTransData;

            String strModel = "";
            String strVersion = "";

            if (scaleConnect.GetKind() == 1 ) {
                strModel = ( (Zaldetor.Ethernet.Client) scaleConnect ).ScaleInfo.GetModel();
                strVersion = ( (Zaldetor.Ethernet.Client) scaleConnect ).ScaleInfo.GetVersion();
            } else if (scaleConnect.GetKind() == 2 ) {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            Int32 nPos = 0;

            String strNation = VERSION.GetNation(strVersion);
            Int32 nVer = VERSION.GetIntDataVer(strVersion);
            Int32 nMainVer = VERSION.GetIntMainVer(strVersion);

            /// 조회 정보를 구한다.
            Structure.Tare data = (Structure.Tare)sendData;
            if (data.nNo < 1) {
                nResult = EN.RESULT.ERR_INVALID_NO;
                return btSendBuffer;
            }

            /// No.
            tempbytes = GaltaVia.Language.GetBufferAsCodePage(String.Format("R21F07,{0:X4}", data.nNo), nLanguage);
            // One extra byte is allocated beyond the encoded text to hold the trailing line feed.
            btTransData = new byte[tempbytes.Length + 1];
            Buffer.BlockCopy(tempbytes, 0, btTransData, nPos, tempbytes.Length);
            // Each request ends with a line feed (0x0A).
            btTransData[tempbytes.Length] = 0x0A;
            if (btTransData.Length > 0) {
                nResult = EN.RESULT.OK;
            } else {
                nResult = EN.RESULT.ERR;
            }

            return btTransData;
        }

        public static byte[] Make4UploadOne(Int32 nLanguage, IConnect scaleConnect, IData sendData, ref Int32 nResult) {
            return null;
        }

        public static byte[] Make4Delete(Int32 nLanguage, IConnect scaleConnect, IData sendData, ref Int32 nResult) {
            return null;
        }

        /// <summary>
        /// Builds a delete request for one record: "C41F21,07" plus the number as at least four hex
        /// digits and a line feed. For example, nNo 12 gives "C41F21,07000C". Number 0 is refused
        /// with ERR_INVALID_NO and a null return.
        /// </summary>
        public static byte[] Make4DeleteOne(Int32 nLanguage, IConnect scaleConnect, IData sendData, ref Int32 nResult) {
            byte[] tempbytes = null;
            byte[] btSendBuffer = null;
            Byte[] btTransData;
            String strModel = "";
            String strVersion = "";

            if (scaleConnect.GetKind() == 1 ) {
                strModel = ( (Zaldetor.Ethernet.Client) scaleConnect ).ScaleInfo.GetModel();
                strVersion = ( (Zaldetor.Ethernet.Client) scaleConnect ).ScaleInfo.GetVersion();
            } else if (scaleConnect.GetKind() == 2 ) {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            Int32 nPos = 0;

            String strNation = VERSION.GetNation(strVersion);
            Int32 nVer = VERSION.GetIntDataVer(strVersion);
            Int32 nMainVer = VERSION.GetIntMainVer(strVersion);

            Structure.Tare data = (Structure.Tare)sendData;
            if (data.nNo < 1) {
                nResult = EN.RESULT.ERR_INVALID_NO;
                return btSendBuffer;
            }

            /// No.
            tempbytes = GaltaVia.Language.GetBufferAsCodePage(String.Format("C41F21,07{0:X4}",data.nNo),nLanguage);
            btTransData = new byte[tempbytes.Length + 1];
            Buffer.BlockCopy(tempbytes, 0, btTransData, nPos, tempbytes.Length);
            // The line feed ends the request, as in the upload request.
            btTransData[tempbytes.Length] = 0x0A;
            if (btTransData.Length > 0) {
                nResult = EN.RESULT.OK;
            } else {
                nResult = EN.RESULT.ERR;
            }

            return btTransData;
        }

        /// <summary>
        /// Builds the fixed delete-all request "C41F20,07" plus a line feed. sendData is never
        /// read, so no record number check applies and any data object, including null, is
        /// accepted.
        /// </summary>
        public static byte[] Make4DeleteAll(Int32 nLanguage, IConnect scaleConnect, IData sendData, ref Int32 nResult) {
            byte[] tempbytes = null;
            Byte[] btTransData;
            String strModel = "";
            String strVersion = "";

            if (scaleConnect.GetKind() == 1 ) {
                strModel = ( (Zaldetor.Ethernet.Client) scaleConnect ).ScaleInfo.GetModel();
                strVersion = ( (Zaldetor.Ethernet.Client) scaleConnect ).ScaleInfo.GetVersion();
            } else if (scaleConnect.GetKind() == 2 ) {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            Int32 nPos = 0;
            String strNation = VERSION.GetNation(strVersion);
            Int32 nVer = VERSION.GetIntDataVer(strVersion);
            Int32 nMainVer = VERSION.GetIntMainVer(strVersion);
            tempbytes = GaltaVia.Language.GetBufferAsCodePage(String.Format("C41F20,07"),nLanguage);
            btTransData = new byte[tempbytes.Length + 1];
            Buffer.BlockCopy(tempbytes, 0, btTransData, nPos, tempbytes.Length);
            btTransData[tempbytes.Length] = 0x0A;
            if (btTransData.Length > 0) {
                nResult = EN.RESULT.OK;
            } else {
                nResult = EN.RESULT.ERR;
            }

            return btTransData;
        }

        /// <summary>
        /// Reads the reply to a download request. While CheckRecvPacket reports the reply
        /// incomplete, it returns an empty record with that non-OK nResult and leaves nCommState
        /// untouched; the next chunk needs another call. If the located data position lies at or
        /// past the held size, nCommState is also left as passed in.
        /// </summary>
        public static IData Interprete4Download(Int32 nLanguage, Byte[] btNowBuffer, Int32 nNowSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState) {
            Structure.Tare data = new Structure.Tare();

            // An empty chunk is reported as a receive error before the chunk is merged into the
            // pending buffer.
            if (btNowBuffer == null || nNowSize == 0) {
                nCommState = EN.COMM_STATE.ERR_RECEIVE;
                return data;
            }

            nResult = Tare.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != EN.RESULT.OK) {
                return data;
            }

            Byte[] btRecvBuffer = null;
            Int32 nRecvCurSize = 0;
            if (scaleConnect.GetKind() == 1 ) {
                nRecvCurSize = ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvCurSize;
                btRecvBuffer = ( (Zaldetor.Ethernet.Client) scaleConnect ).m_arrRecvBuffer;
            } else if (scaleConnect.GetKind() == 2) {
                nRecvCurSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            int nCount = 0;
            Byte[] btTemp;
            Int32 nTemp = 0;
            Int32 nDataPos;
            // The status marker is searched in the whole reply accumulated on the connection, not
            // only in the latest chunk.
            nDataPos = RecvHandler.GetDataPosition(btRecvBuffer,nRecvCurSize);
            if(nDataPos < nRecvCurSize){
                // An OK reply carries four hex status digits, while an error reply carries two;
                // 150 and 153 are mapped to internal negative states.
                if (btRecvBuffer[nDataPos] == EN.REV_CMD.OK) {
                    nDataPos++;
                    nCount = 4;
                    btTemp = new Byte[nCount];
                    Buffer.BlockCopy(btRecvBuffer, nDataPos, btTemp, 0, nCount);
                    // Convert.ToInt32 with base 16 throws FormatException when these bytes are not
                    // hex digits, and nothing in this method catches it.
                    nTemp = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTemp), 16);
                    // Examples: digits "0096" give 150 and the state -96, and digits "0099" give
                    // 153 and the state -89. A code not listed here is passed through as its plain
                    // number.
                    switch (nTemp) {
                    case EN.COMM_STATE.OK:
                        nCommState = EN.COMM_STATE.OK;
                        break;
                    case 150:
                        nCommState = -96;
                        break;
                    case EN.REV_CMD.TABLE_FULL:
                        nCommState = EN.COMM_STATE.ERR_RECEIVE;
                        break;
                    case 153:
                        nCommState = -89;
                        break;
                    default:
                        nCommState = nTemp;
                        break;
                    }
                } else if (btRecvBuffer[nDataPos] == EN.REV_CMD.ERROR) {
                    nDataPos++;
                    nCount = 2;
                    btTemp = new Byte[nCount];
                    Buffer.BlockCopy(btRecvBuffer, nDataPos, btTemp, 0, nCount);
                    nTemp = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTemp), 16);

                    // Example: digits "FE" give 254 and the state -254; other unlisted codes pass
                    // through as their plain number.
                    switch (nTemp) {
                    case EN.REV_CMD.TABLE_FULL:
                        nCommState = EN.COMM_STATE.ERR_RECEIVE;
                        break;
                    case 254:
                        nCommState = -254;
                        break;
                    default:
                        nCommState = nTemp;
                        break;
                    }
                    // The record number is cleared so the caller can tell the error case apart
                    // from a stored record.
                    data.nNo = 0;
                } else {
                    nCommState = EN.COMM_STATE.ERR_RECEIVE;
                }
                nResult = EN.RESULT.OK;
            }

            return data;
        }

        /// <summary>
        /// Reads an upload reply. For upload work types CheckRecvPacket has already required byte 0
        /// to be OKENQ or OKLINEFEED, so parsing starts at index 0 instead of at a located data
        /// position. A record reply fills the returned record and LastUploadNo. A status reply
        /// clears nNo and maps the scale's code into nCommState. nResult ends OK for every complete
        /// reply.
        /// </summary>
        public static IData Interprete4Upload(Int32 nLanguage, Byte[] btNowBuffer, Int32 nNowSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState) {
            Structure.Tare data = new Structure.Tare();
            byte[] btTemp = null;
            String stemp = "";
            String strVersion = "";

            // Until the reply is complete, this returns an empty record and nothing on the
            // connection except the receive counters changes.
            nResult = Tare.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != EN.RESULT.OK) {
                return data;
            }

            Byte[] btRecvBuffer = null;
            Int32 nRecvCurSize = 0;
            if (scaleConnect.GetKind() == 1) {
                nRecvCurSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            } else if (scaleConnect.GetKind() == 2) {
                nRecvCurSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if(scaleConnect.GetKind() == 1 ){
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            } else if (scaleConnect.GetKind() == 2){
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            Int32 nTempCount = 0;
            Int32 nTemp = 0;
            Int32 i = 0;
            Int32 nStep = 0;

            String strNation = VERSION.GetNation(strVersion);
            Int32 nVer = VERSION.GetIntDataVer(strVersion);
            Int32 nMainVer = VERSION.GetIntMainVer(strVersion);

            // bCommOn marks whether the bytes being walked belong to the hex number or hex length
            // that stemp is currently collecting.
            Boolean bCommOn = false;
            // A reply starting with the OK-enquiry marker carries one or more records; any other
            // start is a status-only reply.
            if (btRecvBuffer[i] == EN.REV_CMD.OKENQ) {   /// 전송
                // The increment at the top of each pass skips the marker byte at index 0. It also
                // steps over a single separator byte, such as the '.' left after the T= and V=
                // digits, before the next field check.
                while (i < nRecvCurSize) {
                    i++;
                    // Each record is walked as a small state machine: step 0 reads the hex number
                    // after the comma, step 1 the hex length after 'L', step 2 the name after ':',
                    // steps 3 to 5 the T= and V= fields, and step 6 checks for the end or the next
                    // record.
                    if (nStep == 0) {
                        // Example: for ",0005L00E:" step 0 collects "0005", giving record 5, and
                        // step 1 then collects "00E".
                        if (btRecvBuffer[i] == EN.COMMAND.COMMA) {
                            bCommOn = true;
                            stemp = "";
                            i++;
                        } else if (btRecvBuffer[i] == EN.COMMAND.L) {
                            bCommOn = false;
                            nStep++;
                        }

                        if (bCommOn) {
                            stemp = stemp + Convert.ToChar(btRecvBuffer[i]);
                        }

                        // The parsed number is kept on the connection as LastUploadNo, which
                        // SetNextUploadNo adds one to when asking for the next record.
                        if (nStep == 1) {
                            data.nNo = Convert.ToUInt32(stemp, 16);
                            if (scaleConnect.GetKind() == 1) {
                                ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = (Int32)data.nNo;
                            } else if (scaleConnect.GetKind() == 2) {
                                ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = (Int32)data.nNo;
                            }
                        }
                    }
                    // Step 1 begins on the same pass that ended step 0, because the 'L' that
                    // closes the number also opens the length.
                    if (nStep == 1) {
                        if (btRecvBuffer[i] == EN.COMMAND.L) {
                            bCommOn = true;
                            stemp = "";
                            i++;
                        } else if (btRecvBuffer[i] == EN.COMMAND.COLON) {
                            bCommOn = false;
                            nStep++;
                        }

                        if (bCommOn) {
                            stemp = stemp + Convert.ToChar(btRecvBuffer[i]);
                        }

                        if (nStep == 2) {
                            nTemp = Convert.ToUInt16(stemp, 16);
                        }
                    }
                    // The colon that ends the length is skipped here, on the same pass, so the D=
                    // check can look at the byte right after it.
                    if (nStep == 2) {
                        if (btRecvBuffer[i] == EN.COMMAND.COLON) {
                            stemp = "";
                            i++;
                        }

                        // The step advances only when a D= pair is found. Until one appears, T=
                        // and V= are not read.
                        if (btRecvBuffer[i] == EN.COMMAOPERATOR.D && btRecvBuffer[i + 1] == EN.COMMAOPERATOR.EQUAL) {
                            nTempCount = 2;
                            i += 2;
                            btTemp = new Byte[nTempCount];
                            Buffer.BlockCopy(btRecvBuffer, i, btTemp, 0, nTempCount);
                            stemp = GaltaVia.Language.GetStringOfBuffer(btTemp);
                            // Example: "D=04.ABCD" gives a length of 4. The index moves past "04."
                            // and the four name bytes become strName.
                            nTemp = Convert.ToInt32(stemp, 16);
                            // Skips the two length digits and the '.' that follows them.
                            i += 3;
                            // Stops with a receive error if the declared name length would run
                            // past the received bytes, so the copy below stays inside the reply.
                            if (nTemp < 0 || i > nRecvCurSize || nTemp > nRecvCurSize - i) {
                                nCommState = EN.COMM_STATE.ERR_RECEIVE;
                                return data;
                            }
                            btTemp = new Byte[nTemp];
                            Buffer.BlockCopy(btRecvBuffer, i, btTemp, 0, nTemp);
                            stemp = GaltaVia.Language.GetStringOfBuffer(btTemp);
                            data.strName = stemp;
                            i += nTemp;
                            nStep++;
                        }
                    }
                    // T= takes exactly two hex digits. A second T= in step 5 writes nType again,
                    // so the later value is the one returned.
                    if (nStep == 3 && btRecvBuffer[i] == EN.COMMAOPERATOR.T && btRecvBuffer[i + 1] == EN.COMMAOPERATOR.EQUAL) {
                        nTempCount = 2;
                        i += 2;
                        btTemp = new Byte[nTempCount];
                        Buffer.BlockCopy(btRecvBuffer, i, btTemp, 0, nTempCount);
                        stemp = GaltaVia.Language.GetStringOfBuffer(btTemp);
                        data.nType = Convert.ToUInt16(stemp, 16);
                        i += nTempCount;
                        nStep++;
                    }
                    if (nStep == 4 && btRecvBuffer[i] == EN.COMMAOPERATOR.V && btRecvBuffer[i + 1] == EN.COMMAOPERATOR.EQUAL) {
                        // The value is read as six hex digits here, while the download side writes
                        // V= with four.
                        nTempCount = 6;
                        i += 2;
                        btTemp = new Byte[nTempCount];
                        Buffer.BlockCopy(btRecvBuffer, i, btTemp, 0, nTempCount);
                        stemp = GaltaVia.Language.GetStringOfBuffer(btTemp);
                        // Example: "V=000064" gives 100.
                        data.nValue = Convert.ToUInt32(stemp, 16);
                        i += nTempCount;
                        nStep++;
                    }
                    if (nStep == 5 && btRecvBuffer[i] == EN.COMMAOPERATOR.T && btRecvBuffer[i + 1] == EN.COMMAOPERATOR.EQUAL) {
                        nTempCount = 2;
                        i += 2;
                        btTemp = new Byte[nTempCount];
                        Buffer.BlockCopy(btRecvBuffer, i, btTemp, 0, nTempCount);
                        stemp = GaltaVia.Language.GetStringOfBuffer(btTemp);
                        data.nType = Convert.ToUInt16(stemp, 16);
                        i += nTempCount;

                        nStep++;
                    }
                    // At step 6 only the OKLINEFEED and OKENQ markers matter. Other bytes are
                    // passed over until one of them appears or the held size is reached.
                    if (nStep == 6) {
                        if (btRecvBuffer[i] == EN.REV_CMD.OKLINEFEED) {
                            break;
                        }
                        else if (btRecvBuffer[i] == EN.REV_CMD.OKENQ) {
                            // i is stepped back so the next increment lands on the new marker
                            // again; step 0 then passes over it and resumes at the next record's
                            // comma. Every record writes into the same object, so the returned
                            // data holds the last record's fields, and LastUploadNo holds that
                            // record's number.
                            i--;
                            nStep = 0;
                            continue;
                        }
                    }
                }
                // The state is OK whenever the loop ends, whether the end marker was seen or the
                // held bytes ran out.
                nCommState = EN.COMM_STATE.OK;
            }
            else {   /// 업로드
                // The status digits follow the data position; 153 becomes the -99 state, which
                // ChangeStateForUploadAll later turns into OK for continued uploads.
                if (btRecvBuffer[i] == EN.REV_CMD.OKLINEFEED) {
                    // The marker byte at the data position is skipped before the two status digits
                    // are read. nNo is set to 0 so the result carries no record number. Example:
                    // digits "99" give 153 and the state -99.
                    int nPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);
                    data.nNo = 0;
                    nPos++;
                    nTempCount = 2;
                    btTemp = new Byte[nTempCount];
                    Buffer.BlockCopy(btRecvBuffer, nPos, btTemp, 0, nTempCount);
                    stemp = GaltaVia.Language.GetStringOfBuffer(btTemp);
                    nTemp = Convert.ToInt32(stemp, 16);

                    switch (nTemp) {
                    case EN.REV_CMD.ERROR_EOR:
                        nCommState = EN.COMM_STATE.NO_FILED;
                        break;
                    case 153:
                        nCommState = -99;
                        break;
                    default:
                        nCommState = nTemp;
                        break;
                    }
                } else {
                    nCommState = EN.COMM_STATE.ERR_RECEIVE;
                }
            }
            // nResult is OK here for both the record form and the status form of the reply.
            nResult = EN.RESULT.OK;
            return data;
        }

        /// <summary>
        /// Reads a delete-one reply. Unless the data position holds the ERROR marker, the reply
        /// text is returned as strName with state OK. With ERROR, two hex digits give the status
        /// and nNo is cleared; ERROR_EOR becomes NO_FILED and 153 becomes -99. RecvPacket applies
        /// no state swap here, so -99 reaches the caller as is. While the reply is incomplete,
        /// nResult stays non-OK and nCommState is untouched.
        /// </summary>
        public static IData Interprete4Delete(Int32 nLanguage, Byte[] btNowBuffer, Int32 nNowSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState) {
            Structure.Tare data = new Structure.Tare();

            nResult = Tare.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != EN.RESULT.OK) {
                return data;
            }

            Byte[] btRecvBuffer = null;
            Int32 nRecvCurSize = 0;
            if (scaleConnect.GetKind() == 1) {
                nRecvCurSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            } else if (scaleConnect.GetKind() == 2) {
                nRecvCurSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (btRecvBuffer == null || nRecvCurSize == 0) {
                nCommState = EN.COMM_STATE.ERR_RECEIVE;
                return data;
            }

            /// 삭제
            int nCount = 0;
            byte[] btTemp;
            Int32 nTemp = 0;
            string strTemp = "";
            int nCur, nPos;

            // Copies the reply text up to the line feed as the name; the buffer's byte at the
            // position is read before the bound is checked.
            for (nCur = 0, nPos = RecvHandler.GetStartPosition(btRecvBuffer, nRecvCurSize);
              btRecvBuffer[nPos + nCur] != 0x0A && (nPos + nCur) < nRecvCurSize;
              nCur++) {
                strTemp += ((char)btRecvBuffer[nPos + nCur]).ToString();
            }


            // The status marker is located separately from the text start used above, both within
            // the whole accumulated reply.
            Int32 nDataPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);
            if (nDataPos < nRecvCurSize) {
                if (btRecvBuffer[nDataPos] != EN.REV_CMD.ERROR) {
                    data.strName = strTemp;
                    nCommState = EN.COMM_STATE.OK;
                } else {
                    nDataPos++;
                    nCount = 2;
                    btTemp = new Byte[nCount];
                    Buffer.BlockCopy(btRecvBuffer, nDataPos, btTemp, 0, nCount);
                    // Example: digits "99" give 153, which maps to the -99 state below.
                    nTemp = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTemp), 16);
                    switch (nTemp) {
                    case EN.REV_CMD.ERROR_EOR:
                        nCommState = EN.COMM_STATE.NO_FILED;
                        break;
                    case 153:
                        nCommState = -99;
                        break;
                    default:
                        nCommState = nTemp;
                        break;
                    }
                    data.nNo = 0;
                }
                nResult = EN.RESULT.OK;
            }
            return data;
        }

        /// <summary>
        /// Reads a delete-all reply the same way as Interprete4Delete: the same text, marker test
        /// and status mapping. No record number is cleared on error, and only strName is written on
        /// success.
        /// </summary>
        public static IData Interprete4DeleteAll(Int32 nLanguage, Byte[] btNowBuffer, Int32 nNowSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState) {
            // This method returns a SaleMsg object rather than a Tare record.
            Structure.SaleMsg data = new Structure.SaleMsg();

            nResult = Tare.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != EN.RESULT.OK) {
                return data;
            }

            Byte[] btRecvBuffer = null;
            Int32 nRecvCurSize = 0;
            if (scaleConnect.GetKind() == 1) {
                nRecvCurSize = ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvCurSize;
                btRecvBuffer = ( (Zaldetor.Ethernet.Client) scaleConnect ).m_arrRecvBuffer;
            } else if (scaleConnect.GetKind() == 2) {
                nRecvCurSize = ( (Zaldetor.Serial.Port) scaleConnect ).m_nRecvCurSize;
                btRecvBuffer = ( (Zaldetor.Serial.Port) scaleConnect ).m_arrRecvBuffer;
            }

            if (btRecvBuffer == null || nRecvCurSize == 0) {
                nCommState = EN.COMM_STATE.ERR_RECEIVE;
                return data;
            }

            /// 모두 삭제
            int nCount = 0;
            byte[] btTemp;
            Int32 nTemp = 0;
            string strTemp = "";
            int nCur, nPos;

            // Each byte from the start position up to the line feed is cast straight to a char, so
            // no code page is applied to this text.
            for (nCur = 0, nPos = RecvHandler.GetStartPosition(btRecvBuffer, nRecvCurSize);
              btRecvBuffer[nPos + nCur] != 0x0A && (nPos + nCur) < nRecvCurSize;
              nCur++) {
                strTemp += ((char)btRecvBuffer[nPos + nCur]).ToString();
            }

            Int32 nDataPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);
            if (nDataPos < nRecvCurSize) {
                // Any byte other than the ERROR marker at the data position counts as success.
                if (btRecvBuffer[nDataPos] != EN.REV_CMD.ERROR) {
                    data.strName = strTemp;
                    nCommState = EN.COMM_STATE.OK;
                } else {
                    nDataPos++;
                    nCount = 2;
                    btTemp = new Byte[nCount];
                    Buffer.BlockCopy(btRecvBuffer, nDataPos, btTemp, 0, nCount);
                    nTemp = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTemp), 16);
                    switch (nTemp) {
                    case EN.REV_CMD.ERROR_EOR:
                        nCommState = EN.COMM_STATE.NO_FILED;
                        break;
                    case 153:
                        nCommState = -99;
                        break;
                    default:
                        nCommState = nTemp;
                        break;
                    }
                }
                nResult = EN.RESULT.OK;
            }

            return data;
        }

        /// <summary>
        /// Builds up one reply out of chunks in the connection's receive buffer; the reply counts
        /// as OK only when it is complete.
        /// </summary>
        private static Int32 CheckRecvPacket(Byte[] btRecvBuffer, Int32 nRecvSize, ref IConnect scaleConnect) {
            // 8 is the result for every path that ends without a complete reply, not only for
            // empty input. The interpreters only test whether the result equals EN.RESULT.OK.
            int nResult = 8;
            
            int nRecvCurSize = 0;
            int nRecvExpectSize = 0;
            int nWorkType = 0;
            Byte[] btRecvBuffer_tmp = null;
            // The connection's counters are copied into locals. Each change must be written back
            // to the connection, as the code below does, or the next chunk would be placed at the
            // wrong offset.
            if (scaleConnect.GetKind() == 1) {
                nRecvCurSize = ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvCurSize;
                nRecvExpectSize = ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvExpectSize;
                nWorkType = ( (Zaldetor.Ethernet.Client) scaleConnect ).WorkType;
                btRecvBuffer_tmp = ( (Zaldetor.Ethernet.Client) scaleConnect ).m_arrRecvBuffer;
            } else if (scaleConnect.GetKind() == 2) {
                nRecvCurSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
                btRecvBuffer_tmp = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            // Drops the whole accumulated reply and resets both counters when this chunk would not
            // fit after the bytes already held, so the next reply starts from an empty buffer
            // instead of throwing on the copy.
            if (nRecvSize > 0 && nRecvSize > btRecvBuffer_tmp.Length - (nRecvCurSize > 0 ? nRecvCurSize : 0)) {
                // Example: in a 4096-byte buffer already holding 4000 bytes, a 100-byte chunk does
                // not fit. All 4000 bytes are cleared and ERR is returned, so that chunk is lost
                // too.
                Array.Clear(btRecvBuffer_tmp, 0, btRecvBuffer_tmp.Length);
                if (scaleConnect.GetKind() == 1) {
                    ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvCurSize = 0;
                    ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvExpectSize = 0;
                } else if (scaleConnect.GetKind() == 2) {
                    ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                    ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                }
                return EN.RESULT.ERR;
            }

            // A non-zero current size means an earlier chunk is still waiting, so the new chunk is
            // appended after it; otherwise the buffer is cleared and the chunk becomes the start
            // of a new reply.
            if (nRecvCurSize > 0 && nRecvSize > 0) {
                // The chunk is always taken from index 0 of the argument, nRecvSize bytes long. A
                // nRecvSize larger than the argument array makes Array.Copy throw
                // ArgumentException.
                Array.Copy(btRecvBuffer, 0, btRecvBuffer_tmp, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else {
                // A zero-size chunk reaches this test even when earlier bytes are pending, and
                // then returns the not-complete result without rechecking them. Completion is
                // therefore only detected on a call that brings new bytes.
                if (nRecvSize > 0) {
                    Array.Clear(btRecvBuffer_tmp, 0, btRecvBuffer_tmp.Length);
                    Array.Copy(btRecvBuffer, 0, btRecvBuffer_tmp, 0, nRecvSize);
                    nRecvCurSize = nRecvSize;
                }
                else {
                    // With nothing received and nothing pending, the initial value 8 is returned,
                    // which the interpreters treat as not OK and so leave the reply unread.
                    return nResult;
                }
            }

            // The grown size is written back to the connection so the next call appends after
            // these bytes and the interpreters read the same total.
            if(scaleConnect.GetKind() == 1 ){
                ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvCurSize = nRecvCurSize;
            } else if(scaleConnect.GetKind() == 2){
                ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }

            // Upload work types use a length-based check for completeness; all other work types
            // use the colon scan in the else branch below.
            if (nWorkType == (int)EN.WORK.AUTO_UPLOAD || nWorkType == (int)EN.WORK.AUTO_UPLOAD_ONE || nWorkType == (int)EN.WORK.AUTO_UPLOAD_NEXT) {
                // Upload replies must begin with one of the two OK markers; anything else is taken
                // as garbage and the pending reply is thrown away.
                if (btRecvBuffer_tmp[0] != EN.REV_CMD.OKENQ && btRecvBuffer_tmp[0] != EN.REV_CMD.OKLINEFEED) {
                    Array.Clear(btRecvBuffer_tmp, 0, btRecvBuffer_tmp.Length);
                    if (scaleConnect.GetKind() == 1) {
                        ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvCurSize = 0;
                        ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvExpectSize = 0;
                    } else if (scaleConnect.GetKind() == 2) {
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return EN.RESULT.ERR;
                }

                byte[] btTemp;
                // The expected size is worked out only for the OKENQ form. The line-feed form uses
                // a fixed size instead.
                if (btRecvBuffer_tmp[0] == EN.REV_CMD.OKENQ) {
                    // The expected length is read only once per reply, after at least 16 bytes
                    // have arrived: four hex digits at offsets 11 to 14 give the body length, and
                    // 17 is added for the header and trailer. For example, "0020" gives 32 + 17 =
                    // 49 bytes before the reply counts as complete.
                    if (nRecvExpectSize == 0 && nRecvCurSize >= 16) {
                        btTemp = new Byte[4];
                        Buffer.BlockCopy(btRecvBuffer_tmp, 11, btTemp, 0, 4);
                        // Convert.ToInt32 with base 16 throws FormatException if the four bytes
                        // are not hex digits, and nothing here catches it.
                        nRecvExpectSize = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTemp), 16);
                        nRecvExpectSize += 17;
                        if (scaleConnect.GetKind() == 1) {
                            ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvExpectSize = nRecvExpectSize;
                        } else if (scaleConnect.GetKind() == 2) {
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                        }
                    }
                }
                else if (btRecvBuffer_tmp[0] == EN.REV_CMD.OKLINEFEED) {
                    // The line-feed form is a short status reply, taken as complete at 8 bytes.
                    // This value is not stored back on the connection.
                    nRecvExpectSize = 8;
                }

                // Stays not OK until the whole expected length is held, so the caller keeps
                // feeding chunks; an expected size of 0 (header not yet read) never counts as
                // complete.
                if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0) {
                    // The interpreters compare this value against EN.RESULT.OK, so a complete
                    // upload reply is seen only while those two constants share a value.
                    nResult = EN.COMM_STATE.OK;
                }

            }
            else {
                // At this point nRecvCurSize is positive, because a call that brings no new bytes
                // has already returned.
                if (nRecvCurSize > 0) {
                    // Outside upload, a reply is kept only if its first byte is 0x5E, 0x43 or the
                    // OK line-feed marker; any other start clears the buffer.
                    if (btRecvBuffer_tmp[0] != 0x5E && btRecvBuffer_tmp[0] != 0x43 && btRecvBuffer_tmp[0] != EN.REV_CMD.OKLINEFEED) {
                        if (scaleConnect.GetKind() == 1) {
                            Array.Clear(btRecvBuffer_tmp, 0, btRecvBuffer_tmp.Length);
                            ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvCurSize = 0;
                            ( (Zaldetor.Ethernet.Client) scaleConnect ).m_nRecvExpectSize = 0;
                        } else if (scaleConnect.GetKind() == 2) {
                            Array.Clear(btRecvBuffer_tmp, 0, btRecvBuffer_tmp.Length);
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return EN.RESULT.ERR;
                    }

                    // The reply is complete once, after a colon, a byte that is not an ASCII
                    // letter or digit arrives; until then the loop finds no such byte and the
                    // reply stays pending.
                    for (int i = 0; i < nRecvCurSize; i++) {
                        // In effect the reply is complete once any byte that is not a letter or
                        // digit follows the first colon, since the inner scan runs on to the end.
                        // Example: a held reply ending ":0A" stays pending, and a line feed
                        // arriving after it completes the reply. Each call rescans from index 0.
                        if (btRecvBuffer_tmp[i] == EN.COMMAND.COLON) {
                            i++;
                            while (i < nRecvCurSize) {
                                char chData = (char)btRecvBuffer_tmp[i];
                                if ((chData < '0' || chData > '9') && (chData < 'a' || chData > 'z') && (chData < 'A' || chData > 'Z')) {
                                    nResult = EN.COMM_STATE.OK;
                                    return nResult;
                                }
                                i++;
                            }
                        }
                    }
                }
            }
            // Reached with 8 while the reply is still incomplete: either an upload reply short of
            // its expected size, or another reply with no non-alphanumeric byte after a colon.
            return nResult;
        }
    }
}
