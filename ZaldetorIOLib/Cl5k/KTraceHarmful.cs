/*
 * Builds request packets for a scale's traceability records and interprets the scale's replies,
 * over either an Ethernet client or a serial port connection. MakePacket and RecvPacket both read
 * the work type stored on the connection and dispatch on it to a Make4* builder or an Interprete4*
 * parser, so the caller must set that work type before sending and keep it unchanged until the
 * reply is parsed. Each parser first passes the newly received chunk to CheckRecvPacket. That
 * method appends the chunk to the connection's receive buffer and its size counters, and reports
 * OK only once a whole reply has accumulated; until then the parser returns an empty message.
 * Upload-all chains requests: each parsed record number is stored as LastUploadNo on the
 * connection, and the next MakePacket requests that number plus one.
 */
using System;
using Zaldetor;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Ethernet = Zaldetor.Ethernet;
using Serial = Zaldetor.Serial;
using Scale = GaltaVia;

namespace Cl5k
{
    /// <summary>
    /// Holds no fields of its own; every value carried between calls lives on the connection object
    /// passed in: the receive buffer, its current and expected sizes, the work type and the last
    /// upload number.
    /// </summary>
    public static class KTraceHarmful
    {
        /// <summary>
        /// Returns the bytes to send for the connection's current work type. It returns null when
        /// the chosen builder rejects the data, or when the work type matches no case; in that
        /// second case nResult is left untouched. nLanguage selects the code page used to encode
        /// every text part of the packet.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendBuffer = null;
            int nWorkType = 0;
            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
                nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
                nWorkType = ((Serial.Port)scaleConnect).WorkType;

            switch (nWorkType)
            {
                case (int)Scale.SCALE_WORK_TYPE.DOWNLOAD:
                    sendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)Scale.SCALE_WORK_TYPE.UPLOAD:
                    sendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)Scale.SCALE_WORK_TYPE.UPLOAD_ONE:
                    sendBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)Scale.SCALE_WORK_TYPE.UPLOAD_ALL:
                    // Overwrites the record number in sendData before building the read request,
                    // so repeated calls in upload-all mode step through records one by one: after
                    // a reply for record 5, the next request asks for record 6.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    sendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)Scale.SCALE_WORK_TYPE.DELETE:
                    sendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)Scale.SCALE_WORK_TYPE.DELETE_ALL:
                    sendBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return sendBuffer;
        }

        /// <summary>
        /// Parses one received chunk according to the connection's work type. The connection is
        /// passed by ref because the parsers update its receive buffer and counters. nResult tells
        /// whether a full reply was parsed, and nCommState carries the scale's status. A work type
        /// that matches no case returns null.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData sendMsg = null;
            int nWorkType = 0;
            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
                nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
                nWorkType = ((Serial.Port)scaleConnect).WorkType;

            switch (nWorkType)
            {
                case (int)Scale.SCALE_WORK_TYPE.DOWNLOAD:
                    sendMsg = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)Scale.SCALE_WORK_TYPE.UPLOAD:
                // Single and numbered uploads get the same reply shape, so they share one parser.
                case (int)Scale.SCALE_WORK_TYPE.UPLOAD_ONE:
                    sendMsg = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)Scale.SCALE_WORK_TYPE.UPLOAD_ALL:
                    sendMsg = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Runs on every call, including calls where the reply is still incomplete and
                    // nCommState still holds its incoming value.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case (int)Scale.SCALE_WORK_TYPE.DELETE:
                    sendMsg = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)Scale.SCALE_WORK_TYPE.DELETE_ALL:
                    sendMsg = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return sendMsg;
        }

        /// <summary>
        /// The number requested is LastUploadNo + 1, where LastUploadNo is written by
        /// Interprete4Upload for each record it parses. The cast requires sendData to be a
        /// Ktrace_Harmful.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nLastUploadNo = 0;
            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
                nLastUploadNo = ((Ethernet.Client)scaleConnect).LastUploadNo;
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
                nLastUploadNo = ((Serial.Port)scaleConnect).LastUploadNo;

            ((Ktrace_Harmful)sendData).nNo = (uint)(nLastUploadNo + 1);
        }

        /// <summary>
        /// A pure mapping with no side effects: COMM_ADDR_ERROR becomes COMM_OK and COMM_OK becomes
        /// SAVE_ALL_COUNT. Every other value, including raw codes passed through by the parsers, is
        /// returned unchanged.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int nSendState = nCommState;

            switch (nCommState)
            {
                case (int)Scale.SCALE_COMM_STATE.COMM_ADDR_ERROR:
                    nSendState = (int)Scale.SCALE_COMM_STATE.COMM_OK;
                    break;
                case (int)Scale.SCALE_COMM_STATE.COMM_OK:
                    nSendState = (int)Scale.SCALE_COMM_STATE.SAVE_ALL_COUNT;
                    break;
            }

            return nSendState;
        }


        /// <summary>
        /// Builds a write command for one record. The body is an optional
        /// "D=&lt;len&gt;.&lt;TID&gt;" part followed by "H=01.", then a BCC byte, all prefixed by a
        /// "W30F07,&lt;nNo:X4&gt;L&lt;bodylen:X3&gt;:" header. The data is rejected only when nNo
        /// is below 1 and the TID is also empty, so either one alone is enough to build the
        /// command.
        /// </summary>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] pktPartStart = null;

            byte[] sendBuffer = null;
            // Scratch area for the body; the body plus its BCC byte must fit in these 4096 bytes.
            byte[] packet = new byte[4096];

            string strVersion = "";
            string strModel = "";

            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
            {
                strModel = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
            {
                strModel = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nNation = 0;
            int nDataVer = 0;
            int nMainVer = 0;

            nNation = VERSION.GetNation(strVersion);
            nDataVer = VERSION.GetIntDataVer(strVersion);
            nMainVer = VERSION.GetIntMainVer(strVersion);

            Ktrace_Harmful packet_data = (Ktrace_Harmful)sendData;
            if (packet_data.nNo < 1 && string.IsNullOrEmpty(packet_data.strTraceabilityID))
            {
                nResult = (int)Scale.SCALE_WORK_RESULT.INVALID_FORMAT;
                return sendBuffer;
            }

            int nIndex = 0;
            int nPktSize = 0;

            // The TID part is written only when an ID is present. With only a record number, the
            // body consists of the flag part alone.
            if(!string.IsNullOrEmpty(packet_data.strTraceabilityID))
            {
                byte[] btTID = Scale.Language.GetBufferAsCodePage(packet_data.strTraceabilityID, nLanguage);
                nPktSize = btTID.Length;
                // The length is the encoded byte count written as two uppercase hex digits, not
                // the character count. For example, a TID that encodes to 4 bytes gives "D=04."
                // followed by those 4 bytes.
                pktPartStart = Scale.Language.GetBufferAsCodePage(string.Format("D={0:X2}.", nPktSize), nLanguage);
                Buffer.BlockCopy(pktPartStart, 0, packet, nIndex, pktPartStart.Length);
                nIndex += pktPartStart.Length;
                Buffer.BlockCopy(btTID, 0, packet, nIndex, nPktSize);
                nIndex += nPktSize;
            }


            // Flag value 1, written below as "H=01."; Make4DeleteOne writes "A=1." in this
            // position instead.
            int nDeleleFlag = 1;


            pktPartStart = Scale.Language.GetBufferAsCodePage(string.Format("H={0:X2}.", nDeleleFlag), nLanguage);
            Buffer.BlockCopy(pktPartStart, 0, packet, nIndex, pktPartStart.Length);
            nIndex += pktPartStart.Length;

            // nPktSize keeps the body length without the BCC, because the header's L field counts
            // only the body. The BCC is computed over bytes 0 to nIndex-1 and stored directly
            // after them.
            nPktSize = nIndex;
            packet[nIndex] = CHECKSUM.GetBcc(packet, 0, nPktSize);
            nIndex++;

            // Example: nNo 3 with a 4-byte TID gives a body of 5 + 4 + 5 = 14 bytes, so the header
            // is "W30F07,0003L00E:".
            string strCmd = string.Format("W30F07,{0:X4}L{1:X3}:", packet_data.nNo, nPktSize);

            // From here on nPktSize includes the BCC (15 in the example), and nIndex is reused as
            // the write cursor into the final buffer.
            nPktSize = nIndex;
            nIndex = 0;
            pktPartStart = Scale.Language.GetBufferAsCodePage(strCmd, nLanguage);
            if (sendBuffer == null)
            {
                // sendBuffer is still null at this point, so the final buffer is sized exactly as
                // header plus body plus BCC: 16 + 15 = 31 bytes in the example.
                sendBuffer = new byte[nPktSize + pktPartStart.Length];
            }
            Buffer.BlockCopy(pktPartStart, 0, sendBuffer, nIndex, pktPartStart.Length);
            nIndex += pktPartStart.Length;
            Buffer.BlockCopy(packet, 0, sendBuffer, nIndex, nPktSize);
            nIndex += nPktSize;

            nResult = (int)Scale.SCALE_WORK_RESULT.OK;

            return sendBuffer;
        }


        /// <summary>
        /// Builds the read request "R31F07,&lt;nNo:X4&gt;" followed by a 0x0a byte. An nNo below 1
        /// gives INVALID_FORMAT and a null result. Example: nNo 26 gives "R31F07,001A" plus 0x0a.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] pktPartStart = null;

            byte[] sendBuffer = null;

            string strVersion = "";
            string strModel = "";

            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
            {
                strModel = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
            {
                strModel = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int PLU_start = 0;

            int nNation = 0;
            int nDataVer = 0;
            int nMainVer = 0;

            nNation = VERSION.GetNation(strVersion);
            nDataVer = VERSION.GetIntDataVer(strVersion);
            nMainVer = VERSION.GetIntMainVer(strVersion);

            Ktrace_Harmful packet_data = (Ktrace_Harmful)sendData;
            if (packet_data.nNo < 1)
            {
                nResult = (int)Scale.SCALE_WORK_RESULT.INVALID_FORMAT;
                return sendBuffer;
            }

            pktPartStart = Scale.Language.GetBufferAsCodePage(string.Format("R31F07,{0:X4}", packet_data.nNo), nLanguage);
            // One extra byte is reserved for the trailing 0x0a.
            sendBuffer = new byte[pktPartStart.Length + 1];
            Buffer.BlockCopy(pktPartStart, 0, sendBuffer, PLU_start, pktPartStart.Length);
            sendBuffer[pktPartStart.Length] = 0x0a;

            if (sendBuffer.Length != 0)
                nResult = (int)Scale.SCALE_WORK_RESULT.OK;
            else
                nResult = (int)Scale.SCALE_WORK_RESULT.CANCEL;

            return sendBuffer;
        }


        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }


        /// <summary>
        /// Builds the single-record delete using the same W30F07 write frame as Make4Download, but
        /// with a body of "D=&lt;len&gt;.&lt;TID&gt;" then "A=1." and a BCC byte. A TID is
        /// required. nNo is not checked and is formatted into the header as given, so 0 becomes
        /// "0000".
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] pktPartStart = null;

            byte[] sendBuffer = null;
            byte[] packet = null;

            string strVersion = "";
            string strModel = "";

            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
            {
                strModel = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
            {
                strModel = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int PLU_start = 0;
            
            int nNation = 0;
            int nDataVer = 0;
            int nMainVer = 0;

            nNation = VERSION.GetNation(strVersion);
            nDataVer = VERSION.GetIntDataVer(strVersion);
            nMainVer = VERSION.GetIntMainVer(strVersion);

            Ktrace_Harmful packet_data = (Ktrace_Harmful)sendData;
            if (string.IsNullOrEmpty(packet_data.strTraceabilityID))
            {
                nResult = (int)Scale.SCALE_WORK_RESULT.INVALID_FORMAT;
                return packet;
            }

            int nIndex = 0;
            int nPktSize = 0;
            byte[] btTID = null;

            if (sendBuffer == null)
            {
                // Here sendBuffer is the body scratch area and packet is the final frame, the
                // reverse of their roles in Make4Download.
                sendBuffer = new byte[4096];
            }
            if (!string.IsNullOrEmpty(packet_data.strTraceabilityID))
            {
                btTID = Scale.Language.GetBufferAsCodePage(packet_data.strTraceabilityID, nLanguage);
                nPktSize = btTID.Length;
                pktPartStart = Scale.Language.GetBufferAsCodePage(string.Format("D={0:X2}.", nPktSize), nLanguage);
                Buffer.BlockCopy(pktPartStart, 0, sendBuffer, PLU_start, pktPartStart.Length);
                PLU_start += pktPartStart.Length;
                Buffer.BlockCopy(btTID, 0, sendBuffer, PLU_start, nPktSize);
                PLU_start += nPktSize;
            }

            pktPartStart = Scale.Language.GetBufferAsCodePage("A=1.", nLanguage);
            Buffer.BlockCopy(pktPartStart, 0, sendBuffer, PLU_start, pktPartStart.Length);
            // The cursor advances by a fixed 4, the length of "A=1.", so the BCC lands directly
            // after it only when that text encodes to four bytes.
            PLU_start += 4;

            // As in Make4Download, the BCC covers the body and L excludes it. A 4-byte TID gives 5
            // + 4 + 4 = 13 body bytes, so the header ends in "L00D:".
            nPktSize = PLU_start;
            sendBuffer[PLU_start] = CHECKSUM.GetBcc(sendBuffer, 0, nPktSize);
            PLU_start++;

            string strCmd = string.Format("W30F07,{0:X4}L{1:X3}:", packet_data.nNo, nPktSize);

            nPktSize = PLU_start;
            PLU_start = 0;
            pktPartStart = Scale.Language.GetBufferAsCodePage(strCmd, nLanguage);
            if (packet == null)
            {
                // The final frame is sized exactly as header plus body plus BCC.
                packet = new byte[nPktSize + pktPartStart.Length];
            }
            Buffer.BlockCopy(pktPartStart, 0, packet, PLU_start, pktPartStart.Length);
            PLU_start += pktPartStart.Length;
            Buffer.BlockCopy(sendBuffer, 0, packet, PLU_start, nPktSize);
            PLU_start += nPktSize;

            nResult = (int)Scale.SCALE_WORK_RESULT.OK;

            return packet;
        }


        /// <summary>
        /// Builds the fixed command "C41F30,07" followed by a 0x0a byte. sendData is never read, so
        /// every call returns the same bytes and always reports OK.
        /// </summary>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] pktPartStart = null;

            byte[] sendBuffer = null;

            string strVersion = "";
            string strModel = "";

            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
            {
                strModel = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
            {
                strModel = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int PLU_start = 0;

            int nNation = 0;
            int nDataVer = 0;
            int nMainVer = 0;

            nNation = VERSION.GetNation(strVersion);
            nDataVer = VERSION.GetIntDataVer(strVersion);
            nMainVer = VERSION.GetIntMainVer(strVersion);

            pktPartStart = Scale.Language.GetBufferAsCodePage(string.Format("C41F30,07"), nLanguage);
            sendBuffer = new byte[pktPartStart.Length + 1];
            Buffer.BlockCopy(pktPartStart, 0, sendBuffer, PLU_start, pktPartStart.Length);
            sendBuffer[pktPartStart.Length] = 0x0a;

            if (sendBuffer.Length != 0)
                nResult = (int)Scale.SCALE_WORK_RESULT.OK;
            else
                nResult = (int)Scale.SCALE_WORK_RESULT.CANCEL;

            return sendBuffer;
        }


        /// <summary>
        /// Parses the reply to a download write. An empty chunk sets COMM_CHECKSUM_ERROR without
        /// touching nResult. Otherwise the method waits until CheckRecvPacket reports a full reply,
        /// then reads the status from the connection's accumulated buffer.
        /// </summary>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Ktrace_Harmful msg = new Ktrace_Harmful();

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = (int)Scale.SCALE_COMM_STATE.COMM_CHECKSUM_ERROR;
                return msg;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)Scale.SCALE_WORK_RESULT.OK)
            {
                return msg;
            }

            // The connection's buffer is parsed rather than btNowBuffer, because a reply can
            // arrive over several chunks and btNowBuffer holds only the last one.
            byte[] btRecvBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            int nStxEtxSize = 0;
            byte[] recvmsg;
            int nCommStateResult = 0;

            // If the position returned by GetDataPosition is not inside the received size, nothing
            // is parsed and nCommState keeps its incoming value.
            int nIndex = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);

            if (nIndex < nRecvSize)
            {
                // A 0x4f marker is followed by a four-hex-digit code. For example, "0001" gives 1
                // and therefore COMM_OK; 0x82 maps to the over-data error and 0x99 to the
                // invalid-format error.
                if (btRecvBuffer[nIndex] == 0x4f)
                {
                    nIndex++;
                    nStxEtxSize = 4;
                    recvmsg = new byte[nStxEtxSize];
                    Buffer.BlockCopy(btRecvBuffer, nIndex, recvmsg, 0, nStxEtxSize);
                    nCommStateResult = Convert.ToInt32(Scale.Language.GetStringOfBuffer(recvmsg), 16);

                    switch (nCommStateResult)
                    {
                        case 0x01:
                            nCommState = (int)Scale.SCALE_COMM_STATE.COMM_OK;
                            break;
                        case 0x82:
                            nCommState = (int)Scale.SCALE_COMM_STATE.COMM_OVER_DATA_ERROR;
                            break;
                        case 0x99:
                            nCommState = (int)Scale.SCALE_COMM_STATE.COMM_INVALID_FORMAT_ERROR;
                            break;
                        default:
                            // Unlisted codes are passed through as the raw number rather than as a
                            // mapped state.
                            nCommState = nCommStateResult;
                            break;
                    }
                }
                else if (btRecvBuffer[nIndex] == 0x45)
                {
                    nIndex++;
                    nStxEtxSize = 2;
                    recvmsg = new byte[nStxEtxSize];
                    Buffer.BlockCopy(btRecvBuffer, nIndex, recvmsg, 0, nStxEtxSize);
                    nCommStateResult = Convert.ToInt32(Scale.Language.GetStringOfBuffer(recvmsg), 16);

                    switch (nCommStateResult)
                    {
                        case 0x97:
                            nCommState = (int)Scale.SCALE_COMM_STATE.COMM_CHECKSUM_ERROR;
                            break;
                        case 0xfe:
                            nCommState = (int)Scale.SCALE_COMM_STATE.END_COMMUNICATION;
                            break;
                        default:
                            nCommState = nCommStateResult;
                            break;
                    }

                    msg.nNo = 0;
                }
                else
                {
                    // Any other marker byte is reported as a checksum error.
                    nCommState = (int)Scale.SCALE_COMM_STATE.COMM_CHECKSUM_ERROR;
                }
                nResult = (int)Scale.SCALE_WORK_RESULT.OK;
            }

            return msg;
        }

        /// <summary>
        /// Parses a read reply into a Ktrace_Harmful holding nNo and strTraceabilityID. The first
        /// byte of the accumulated buffer selects the shape: 0x57 marks a data record in the same
        /// W30F07 frame that Make4Download writes, and 0x52 marks a short status reply.
        /// </summary>
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Ktrace_Harmful msg = new Ktrace_Harmful();
            byte[] btRecvBuffer = null;
            string strRecv = "";
            string strVersion = "";
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)Scale.SCALE_WORK_RESULT.OK)
                return msg;

            byte[] recvData = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                recvData = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                recvData = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
            {
                strVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
            {
                strVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();

            }

            int nStxEtxSize = 0;
            int PLU_start = 0;
            int nIndex = 0;

            int nNation = 0;
            int nDataVer = 0;
            int nMainVer = 0;

            nNation = VERSION.GetNation(strVersion);
            nDataVer = VERSION.GetIntDataVer(strVersion);
            nMainVer = VERSION.GetIntMainVer(strVersion);
            int nCommStateResult = 0;
            bool isRd = false;

            // Byte 0 is the frame marker; the loop increments before reading, so scanning starts
            // at index 1.
            if (recvData[nIndex] == 0x57)
            {//(Data : W30F07)
                // PLU_start acts as a stage counter. At 0 it reads the record number after ','; at
                // 1 it reads the length after 'L'; at 2 it looks for the "D=" part. At 3 the TID
                // has been taken and the remaining bytes are stepped over.
                while (nIndex < nRecvSize)
                {
                    nIndex++;

                    if (PLU_start == 0)
                    {
                        // On ',' the cursor moves to the first digit so the comma itself is not
                        // collected. Bytes before the comma, the command name, are never added to
                        // strRecv.
                        if (recvData[nIndex] == ',')
                        {
                            isRd = true;
                            strRecv = "";
                            nIndex++;
                        }
                        else if (recvData[nIndex] == 'L')
                        {
                            isRd = false;
                            PLU_start++;
                        }

                        if (isRd)
                            strRecv += Convert.ToChar(recvData[nIndex]).ToString();

                        if (PLU_start == 1)
                        {
                            // Example: "W30F07,0005L..." collects "0005", so nNo is 5. Storing it
                            // as LastUploadNo is what lets SetNextUploadNo request record 6 next
                            // in upload-all mode.
                            msg.nNo = (uint)Convert.ToUInt32(strRecv, 16);

                            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
                            {
                                ((Ethernet.Client)scaleConnect).LastUploadNo = (int)msg.nNo;
                            }
                            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
                            {
                                ((Serial.Port)scaleConnect).LastUploadNo = (int)msg.nNo;
                            }
                        }
                    }

                    if (PLU_start == 1)
                    {
                        if (recvData[nIndex] == 'L')
                        {
                            isRd = true;
                            strRecv = "";
                            nIndex++;
                        }
                        else if (recvData[nIndex] == ':')
                        {
                            isRd = false;
                            PLU_start++;
                        }

                        if (isRd)
                            strRecv += Convert.ToChar(recvData[nIndex]).ToString();

                        if (PLU_start == 2)
                        {
                            Convert.ToUInt16(strRecv, 16);
                        }
                    }
                    if (PLU_start == 2)
                    {
                        // Step past ':' so the "D=" check starts on the first body byte.
                        if (recvData[nIndex] == ':')
                        {
                            strRecv = "";
                            nIndex++;
                        }

                        // The bound check keeps a "D=" that straddles the end of the received data
                        // from being read.
                        if (nIndex + 1 < nRecvSize && recvData[nIndex] == 'D' && recvData[nIndex + 1] == '=')
                        {
                            nStxEtxSize = 2;
                            nIndex += 2;
                            // If fewer than two length digits remain, parsing stops and the record
                            // is returned without a TID.
                            if (nIndex + nStxEtxSize > nRecvSize)
                                break;
                            btRecvBuffer = new byte[nStxEtxSize];
                            Buffer.BlockCopy(recvData, nIndex, btRecvBuffer, 0, nStxEtxSize);
                            strRecv = Scale.Language.GetStringOfBuffer(btRecvBuffer);
                            nCommStateResult = Convert.ToInt32(strRecv, 16);
                            // Skips the two length digits and the separator after them, matching
                            // the "D={0:X2}." form the writer uses. For example, "D=04.AB12" gives
                            // length 4 and TID "AB12".
                            nIndex += 3;
                            // A negative length, or one that runs past the received bytes, stops
                            // parsing and leaves the TID unset.
                            if (nCommStateResult < 0 || nIndex > nRecvSize || nCommStateResult > nRecvSize - nIndex)
                                break;
                            btRecvBuffer = new byte[nCommStateResult];
                            Buffer.BlockCopy(recvData, nIndex, btRecvBuffer, 0, nCommStateResult);
                            strRecv = Scale.Language.GetStringOfBuffer(btRecvBuffer);
                            msg.strTraceabilityID = strRecv;
                            nIndex += nCommStateResult;

                            PLU_start++;
                        }
                    }
                }

                // COMM_OK is set whenever the frame starts with 0x57, even when no "D=" part was
                // found.
                nCommState = (int)Scale.SCALE_COMM_STATE.COMM_OK;
            }
            else if (recvData[nIndex] == 0x52)
            {//(Data Value: R31F07)
                // For a 0x52 reply, the two hex digits after the data position give the status.
                // Here 0x99 maps to COMM_ADDR_ERROR, whereas the download parser treats 0x99 as
                // invalid format; upload-all later turns COMM_ADDR_ERROR into COMM_OK.
                int nstart = RecvHandler.GetDataPosition(recvData, nRecvSize);

                msg.nNo = 0;
                nstart++;
                nStxEtxSize = 2;
                btRecvBuffer = new byte[nStxEtxSize];
                Buffer.BlockCopy(recvData, nstart, btRecvBuffer, 0, nStxEtxSize);
                strRecv = Scale.Language.GetStringOfBuffer(btRecvBuffer);
                nCommStateResult = Convert.ToInt32(strRecv, 16);

                switch (nCommStateResult)
                {
                    case 0x82:
                        nCommState = (int)Scale.SCALE_COMM_STATE.COMM_OVER_DATA_ERROR;
                        break;
                    case 0x99:
                        nCommState = (int)Scale.SCALE_COMM_STATE.COMM_ADDR_ERROR;
                        break;
                    default:
                        nCommState = nCommStateResult;
                        break;
                }
            }
            else
                nCommState = (int)Scale.SCALE_COMM_STATE.COMM_CHECKSUM_ERROR;
            nResult = (int)Scale.SCALE_WORK_RESULT.OK;

            return msg;
        }


        /// <summary>
        /// Parses the reply to a single delete, once CheckRecvPacket has reported the reply
        /// complete. It returns the reply line in strName on success, or an error state taken from
        /// the code.
        /// </summary>
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Ktrace_Harmful msg = new Ktrace_Harmful();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)Scale.SCALE_WORK_RESULT.OK)
                return msg;

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = (int)Scale.SCALE_COMM_STATE.COMM_CHECKSUM_ERROR;
                return msg;
            }

            int nStxEtxSize = 0;
            byte[] recvmsg;
            int nCommStateResult = 0;
            
            string strbuf = "";

            // j is the offset returned by RecvHandler.GetStartPosition. The bytes from there up to
            // the first 0x0a are copied into strbuf, one character per byte.
            int i, j = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize);

            for (i = 0; btRecvBuffer[j + i] != 0x0a && (j + i) < nRecvSize; i++)
            {
                strbuf += Convert.ToChar(btRecvBuffer[j + i]).ToString();
            }

            int nIndex = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);

            if (nIndex < nRecvSize)
            {
                // Any marker other than 0x45 counts as success, and the copied line is returned in
                // strName. A 0x45 marker carries a two-hex-digit code: 0x82 gives over-data, 0x99
                // gives an address error, and other codes pass through raw.
                if (btRecvBuffer[nIndex] != 0x45)
                {
                    msg.strName = strbuf;
                    nCommState = (int)Scale.SCALE_COMM_STATE.COMM_OK;
                }
                else
                {
                    nIndex++;
                    nStxEtxSize = 2;
                    recvmsg = new byte[nStxEtxSize];
                    Buffer.BlockCopy(btRecvBuffer, nIndex, recvmsg, 0, nStxEtxSize);
                    nCommStateResult = Convert.ToInt32(Scale.Language.GetStringOfBuffer(recvmsg), 16);

                    switch (nCommStateResult)
                    {
                        case 0x82:
                            nCommState = (int)Scale.SCALE_COMM_STATE.COMM_OVER_DATA_ERROR;
                            break;

                        case 0x99:
                            nCommState = (int)Scale.SCALE_COMM_STATE.COMM_ADDR_ERROR;
                            break;
                        default:
                            nCommState = nCommStateResult;
                            break;
                    }

                    msg.nNo = 0;
                }
                nResult = (int)Scale.SCALE_WORK_RESULT.OK;
            }

            return msg;
        }


        /// <summary>
        /// Parses the same reply shape as Interprete4Delete but returns a GaltaVia SaleMsg, so the
        /// line text lands in SaleMsg.strName and the error branch sets no record number. The
        /// emptiness check here looks at the accumulated buffer, not at the new chunk.
        /// </summary>
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.SaleMsg msg = new GaltaVia.Data.Structure.SaleMsg();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)Scale.SCALE_WORK_RESULT.OK)
                return msg;

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }



            if (btRecvBuffer == null || nRecvSize == 0)
            {
                nCommState = (int)Scale.SCALE_COMM_STATE.COMM_CHECKSUM_ERROR;
                return msg;
            }

            int nStxEtxSize = 0;
            byte[] recvmsg;
            int nCommStateResult = 0;
            string strbuf = "";

            int i, j = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize);

            for (i = 0; btRecvBuffer[j + i] != 0x0a && (j + i) < nRecvSize; i++)
            {
                strbuf += Convert.ToChar(btRecvBuffer[j + i]).ToString();
            }

            int nIndex = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);

            if (nIndex < nRecvSize)
            {
                if (btRecvBuffer[nIndex] != 0x45)
                {
                    msg.strName = strbuf;
                    nCommState = (int)Scale.SCALE_COMM_STATE.COMM_OK;
                }
                else
                {
                    nIndex++;
                    nStxEtxSize = 2;
                    recvmsg = new byte[nStxEtxSize];
                    Buffer.BlockCopy(btRecvBuffer, nIndex, recvmsg, 0, nStxEtxSize);
                    nCommStateResult = Convert.ToInt32(Scale.Language.GetStringOfBuffer(recvmsg), 16);

                    switch (nCommStateResult)
                    {
                        case 0x82:
                            nCommState = (int)Scale.SCALE_COMM_STATE.COMM_OVER_DATA_ERROR;
                            break;

                        case 0x99:
                            nCommState = (int)Scale.SCALE_COMM_STATE.COMM_ADDR_ERROR;
                            break;
                        default:
                            nCommState = nCommStateResult;
                            break;
                    }
                }
                nResult = (int)Scale.SCALE_WORK_RESULT.OK;
            }

            return msg;
        }


        /// <summary>
        /// Accumulates one received chunk into the connection's buffer and decides whether the
        /// reply is complete. It returns OK when the reply is complete and ING when more bytes are
        /// needed. On overflow or an unexpected first byte it returns CANCEL after resetting the
        /// buffer and both counters. Callers then parse the connection's buffer, not the chunk.
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nResult = (int)Scale.SCALE_WORK_RESULT.ING;
            // nRecvExceptSize is the expected total reply length, read from the connection; 0
            // means the length is not yet known.
            int nRecvCurSize = 0, nRecvExceptSize = 0, nWorkType = 0;

            byte[] recvData = null;

            int nIndex = 0;

            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
            {
                nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                nRecvExceptSize = ((Ethernet.Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
                recvData = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
            {
                nRecvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                nRecvExceptSize = ((Serial.Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Serial.Port)scaleConnect).WorkType;
                recvData = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (nRecvSize > 0)
            {
                // The chunk must fit both inside its own array and in the space left after the
                // bytes already held. For example, with 100 bytes held in a 128-byte buffer, a
                // 29-byte chunk is rejected. Rejection discards the partial reply as well.
                int nCopyStart = nRecvCurSize > 0 ? nRecvCurSize : 0;
                if (btRecvBuffer == null || recvData == null || nRecvSize > btRecvBuffer.Length || nRecvSize > recvData.Length - nCopyStart)
                {
                    if (recvData != null)
                        Array.Clear(recvData, 0, recvData.Length);
                    if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
                    {
                        ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
                    {
                        ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return (int)Scale.SCALE_WORK_RESULT.CANCEL;
                }
            }

            // A nonzero current size means a reply is in progress, so the chunk is appended.
            // Otherwise the buffer is cleared and the chunk starts a new reply. An empty chunk
            // returns ING without touching the connection.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, recvData, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(recvData, 0, recvData.Length);
                Array.Copy(btRecvBuffer, 0, recvData, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else return nResult;

            // The new size is written back so the next chunk is appended after these bytes.
            if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
            {
                ((Ethernet.Client)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
            {
                ((Serial.Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }

            if (nWorkType == (int)Scale.SCALE_WORK_TYPE.UPLOAD || nWorkType == (int)Scale.SCALE_WORK_TYPE.UPLOAD_ONE || nWorkType == (int)Scale.SCALE_WORK_TYPE.UPLOAD_ALL)
            {
                // Upload replies must start with 0x57 or 0x52; anything else discards the whole
                // buffer.
                if (recvData[0] != 0x57 && recvData[0] != 0x52)
                {
                    Array.Clear(recvData, 0, recvData.Length);
                    if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
                    {
                        ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
                    {
                        ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return (int)Scale.SCALE_WORK_RESULT.CANCEL;
                }

                if (recvData[0] == 0x57)
                {
                    // The expected size is computed once, as soon as 16 bytes are present: the
                    // four bytes at offset 11 are read as hex and 17 is added. For example, "0020"
                    // gives 32 + 17 = 49 bytes. The result is stored on the connection so later
                    // chunks skip this step.
                    if (nRecvExceptSize == 0 && nRecvCurSize >= 16)
                    {
                        byte[] btRecvMsg = new byte[4];
                        Buffer.BlockCopy(recvData, 11, btRecvMsg, 0, 4);
                        nRecvExceptSize = Convert.ToInt32(Scale.Language.GetStringOfBuffer(btRecvMsg), 16);
                        nRecvExceptSize = nRecvExceptSize + 17;



                        if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
                        {
                            ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = nRecvExceptSize;
                        }
                        else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
                        {
                            ((Serial.Port)scaleConnect).m_nRecvExpectSize = nRecvExceptSize;
                        }
                    }
                }
                else if (recvData[0] == 0x52)
                {
                    // A 0x52 reply is treated as a fixed 8 bytes; this value is not stored on the
                    // connection.
                    nRecvExceptSize = 8;
                }

                // The reply is complete only when the expected size is known and has been reached;
                // receiving more bytes than expected still counts as complete.
                if (nRecvCurSize >= nRecvExceptSize && nRecvExceptSize > 0)
                {
                    nResult = (int)Scale.SCALE_WORK_RESULT.OK;
                }
            }
            else
            {
                if (nRecvCurSize > 0)
                {
                    // Other work types accept replies starting with 0x5e, 0x43 or 0x52; any other
                    // first byte is reset and cancelled.
                    if (recvData[0] != 0x5e && recvData[0] != 0x43 && recvData[0] != 0x52)
                    {
                        if (scaleConnect.GetKind() == Connect.KIND_ETHERNET)
                        {
                            Array.Clear(recvData, 0, recvData.Length);
                            ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == Connect.KIND_SERIAL)
                        {
                            Array.Clear(recvData, 0, recvData.Length);
                            ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                        }

                        return (int)Scale.SCALE_WORK_RESULT.CANCEL;
                    }

                    // Completion here does not depend on length. After a ':', the first byte that
                    // is not an ASCII letter or digit ends the reply. For example, ":01" followed
                    // by 0x0a is complete at the 0x0a, while ":01" alone stays ING.
                    for (int i = 0; i < nRecvCurSize; i++)
                    {
                        if (recvData[i] == ':')
                        {
                            i++;

                            // The inner loop shares i with the outer one. After a ':' followed
                            // only by letters and digits, the scan reaches the end and the outer
                            // loop ends as well.
                            for (; i < nRecvCurSize; i++)
                            {
                                char c = (char)recvData[i];
                                if (!(c >= '0' && c <= '9') && !(c >= 'a' && c <= 'z') && !(c >= 'A' && c <= 'Z'))
                                {
                                    nResult = (int)Scale.SCALE_WORK_RESULT.OK;
                                    return nResult;
                                }
                            }
                        }
                    }
                }
            }
            // ING here means no terminating byte or expected size has been reached yet.
            return nResult;
        }
    }
}
