/*
 * Builds command packets for a scale's K-Trace part records and interprets the scale's replies,
 * over either an Ethernet Client or a serial Port connection. MakePacket and RecvPacket read the
 * connection's WorkType and dispatch to one Make4 builder and the matching Interprete4 parser, so
 * WorkType must be set on the connection before either call and must match between them.
 * CheckRecvPacket gathers received bytes in the connection's own m_arrRecvBuffer, m_nRecvCurSize
 * and m_nRecvExpectSize, which persist across calls until a framing error resets them. The parsers
 * then read that gathered buffer rather than the chunk passed in. Upload replies also store the
 * last parsed record number in LastUploadNo, which the next-record request reads to ask for the
 * following number.
 */
using System;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Ethernet;
using Zaldetor.Serial;

namespace Cl5k
{
    public static class KTracePart
    {
        /// <summary>
        /// Returns the request bytes for the current WorkType, or null with nResult untouched when
        /// the WorkType matches none of the six cases; each builder sets nResult itself, to
        /// NORESPONSE when the record number is 0.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] packetData = null;

            // Connection kinds other than Ethernet and serial leave this at 0.
            int nWorkType = 0;

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }
            
            switch (nWorkType)
            {
                case (int)CMD_IN_MODEL.DOWNLOAD_K_TRACE_PART:
                    {
                        packetData = KTracePart.Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                // A full upload builds the same read request as any other record read, using the
                // nNo the caller supplied.
                case (int)CMD_IN_MODEL.UPLOAD_ALL_K_TRACE_PART:
                    {
                        packetData = KTracePart.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case (int)CMD_IN_MODEL.UPLOAD_ONE_K_TRACE_PART:
                    {
                        packetData = KTracePart.Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case (int)CMD_IN_MODEL.UPLOAD_NEXT_K_TRACE_PART:
                    {
                        // Overwrites nNo on the record object sendData refers to with LastUploadNo
                        // plus one, then builds the same read request used for a full upload, so a
                        // record number supplied by the caller is ignored in this mode.
                        SetNextUploadNo(scaleConnect, ref sendData);
                        packetData = KTracePart.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case (int)CMD_IN_MODEL.DELETE_ONE_K_TRACE_PART:
                    {
                        packetData = KTracePart.Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case (int)CMD_IN_MODEL.DELETE_ALL_K_TRACE_PART:
                    {
                        packetData = KTracePart.Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
            }
            return packetData;
        }

        /// <summary>
        /// Routes a received chunk to the parser for the current WorkType; returns null and leaves
        /// nResult and nCommState as given when the WorkType matches no case. The parsers update
        /// the receive buffer and counters held on scaleConnect.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData recvData = null;

            int nWorkType = 0;

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case (int)CMD_IN_MODEL.DOWNLOAD_K_TRACE_PART:
                    {
                        recvData = KTracePart.Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    break;
                // Both single and full uploads expect the W-prefixed record reply or R-prefixed
                // error reply that Interprete4Upload handles.
                case (int)CMD_IN_MODEL.UPLOAD_ALL_K_TRACE_PART:
                case (int)CMD_IN_MODEL.UPLOAD_ONE_K_TRACE_PART:
                    {
                        recvData = KTracePart.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    break;
                case (int)CMD_IN_MODEL.UPLOAD_NEXT_K_TRACE_PART:
                    {
                        recvData = KTracePart.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                        // Remaps the parsed state for stepping through records: a no-data reply
                        // becomes SUCCESS and a record reply becomes FAIL_NODATA, as traced in
                        // ChangeStateForUploadAll.
                        nCommState = ChangeStateForUploadAll(nCommState);
                    }
                    break;
                case (int)CMD_IN_MODEL.DELETE_ONE_K_TRACE_PART:
                    {
                        recvData = KTracePart.Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    break;
                case (int)CMD_IN_MODEL.DELETE_ALL_K_TRACE_PART:
                    {
                        recvData = KTracePart.Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    break;
            }
            return recvData;
        }

        /// <summary>
        /// Computes the next record number to request from LastUploadNo, which Interprete4Upload
        /// sets from the last record it parsed; e.g. LastUploadNo 7 gives nNo 8. A request made
        /// before any record was parsed uses whatever LastUploadNo holds, plus one.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            var nLastNo = 0;

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                nLastNo = ((Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                nLastNo = ((Port)scaleConnect).LastUploadNo;
            }

            ((Ktrace_Part)sendData).nNo = (uint)(nLastNo + 1);
        }

        /// <summary>
        /// Swaps the meaning of the two upload outcomes for the next-record mode:
        /// RESULT_FAIL_WORK_NODATA (set by the 'R' reply with code 153) maps to RESULT_SUCCESS,
        /// RESULT_SUCCESS maps to RESULT_FAIL_NODATA, and any other state passes through unchanged.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            var nModifiedCommState = nCommState;

            if (nCommState == (int)SCALE_PACKET.RESULT_FAIL_WORK_NODATA)
            {
                nModifiedCommState = (int)SCALE_PACKET.RESULT_SUCCESS;
            }
            else if (nCommState == (int)SCALE_PACKET.RESULT_SUCCESS)
            {
                nModifiedCommState = (int)SCALE_PACKET.RESULT_FAIL_NODATA;
            }

            return nModifiedCommState;
        }
        #region Private 함수 구현
        //다운로드 전문 작성
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // address is a fixed 4096-byte scratch area for the data part; a name whose encoded
            // length plus the 5-byte prefix and the BCC byte exceeds it makes BlockCopy throw.
            byte[] cBuffer = null, sendPacket = null;
            byte[] address = new byte[4096];
            string pVersion = "";

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                ((Client)(scaleConnect)).ScaleInfo.GetModel();
                pVersion = ((Client)(scaleConnect)).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                ((Port)(scaleConnect)).ScaleInfo.GetModel();
                pVersion = ((Port)(scaleConnect)).ScaleInfo.GetVersion();
            }

            int nLength = 0;
            int nPacketSize = 0;
            VERSION.GetIntDataVer(pVersion);
            VERSION.GetStrFwVer(pVersion);

            var pKTrace_Part = (Ktrace_Part)sendData;
            
            // Record number 0 is rejected before any bytes are built: nResult becomes NORESPONSE
            // and null is returned.
            if (0 == pKTrace_Part.nNo)
            {
                nResult = (int)PACKET.NORESPONSE;
                return sendPacket;
            }

            // The data part is "D=" plus the encoded name length as hex and a dot, then the name
            // bytes; e.g. a name encoding to 3 bytes yields "D=03." followed by those 3 bytes, 8
            // bytes in all. X2 is a minimum width, so lengths above 0xFF print with more digits.
            // An empty or null name leaves the data part empty.
            if (!string.IsNullOrEmpty(pKTrace_Part.strName))
            {
                // Length is counted in encoded bytes for the chosen code page, not in characters,
                // so multibyte names count more than their character count.
                byte[] btTmp = Language.GetBufferAsCodePage(pKTrace_Part.strName, nLanguage);

                nLength = btTmp.Length;
                cBuffer = Language.GetBufferAsCodePage(string.Format("D={0:X2}.", nLength), nLanguage);
                Buffer.BlockCopy(cBuffer, 0, address, nPacketSize, cBuffer.Length);
                nPacketSize += cBuffer.Length;

                Buffer.BlockCopy(btTmp, 0, address, nPacketSize, nLength);
                nPacketSize += nLength;
            }

            // nLength keeps the data length without the checksum byte; this is the value written
            // after L in the header.
            nLength = nPacketSize;
            // One BCC byte from CHECKSUM.GetBcc over the whole data part is appended after it.
            address[nPacketSize] = CHECKSUM.GetBcc(address, 0, nLength);
            nPacketSize += 1;

            // Header carries the record number as four hex digits and the data length as three;
            // continuing the example with nNo 5 it reads "W30F0A,0005L008:" (16 bytes). Values
            // wider than a field print with extra digits.
            string strData = String.Format("W30F0A,{0:X4}L{1:X3}:", pKTrace_Part.nNo, nLength);
            // nLength now switches meaning to the data part plus the BCC byte, the amount copied
            // after the header.
            nLength = nPacketSize;

            nPacketSize = 0;
            cBuffer = Language.GetBufferAsCodePage(strData, nLanguage);
            if (null == sendPacket)
            {
                // Final packet is header, then data, then BCC: 16 + 8 + 1 = 25 bytes in the
                // example; unlike the other requests no LF is appended.
                sendPacket = new byte[nLength + cBuffer.Length];
            }

            Buffer.BlockCopy(cBuffer, 0, sendPacket, nPacketSize, cBuffer.Length);
            nPacketSize += cBuffer.Length;

            Buffer.BlockCopy(address, 0, sendPacket, nPacketSize, nLength);
            nPacketSize += nLength;

            nResult = (int)PACKET.COMPLETE;
            return sendPacket;
        }

        //업로드 전문 작성
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds the read request "R31F0A," plus the record number as four hex digits and an
            // LF; nNo 5 gives "R31F0A,0005" then 0x0A, 12 bytes.
            byte[] sendPacket = null, address= null;
            string pVersion = "";

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                ((Client)(scaleConnect)).ScaleInfo.GetModel();
                pVersion = ((Client)(scaleConnect)).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                ((Port)(scaleConnect)).ScaleInfo.GetModel();
                pVersion = ((Port)(scaleConnect)).ScaleInfo.GetVersion();
            }

            int nPacketSize = 0;
            VERSION.GetNation(pVersion);
            VERSION.GetIntDataVer(pVersion);
            VERSION.GetIntMainVer(pVersion);

            var pKTrace_Part = (Ktrace_Part)sendData;

            // As with the download, record number 0 yields null with nResult NORESPONSE;
            // MakePacket reaches this for a full upload too, so the caller must set nNo for that
            // mode.
            if (0 == pKTrace_Part.nNo)
            {
                nResult = (int)PACKET.NORESPONSE;
                return sendPacket;
            }

            address = Language.GetBufferAsCodePage(String.Format("R31F0A,{0:X4}", pKTrace_Part.nNo), nLanguage);
            sendPacket = new byte[address.Length + 1];
            Buffer.BlockCopy(address, 0, sendPacket, nPacketSize, address.Length);				// 패킷정보 set
            sendPacket[address.Length] = (byte)Constant.ASCII_LF;

            if (0 < sendPacket.Length)
            {
                nResult = (int)PACKET.COMPLETE;
            }
            else
            {
                nResult = (int)PACKET.ERROR_INTERNAL;
            }
            return sendPacket;
        }

        //단일 업로드 전문 작성, 구현하지 말것
        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        //K-Trace Part 단일 삭제
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds "C41F31,0A" followed directly by the record number as four hex digits, then
            // LF; nNo 0x12 gives "C41F31,0A0012" plus 0x0A, 14 bytes. Record number 0 is refused
            // with NORESPONSE.
            byte[] sendPacket = null, address = null;
            string pVersion = "";

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                ((Client)(scaleConnect)).ScaleInfo.GetModel();
                pVersion = ((Client)(scaleConnect)).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                ((Port)(scaleConnect)).ScaleInfo.GetModel();
                pVersion = ((Port)(scaleConnect)).ScaleInfo.GetVersion();
            }

            int nPacketSize = 0;
            VERSION.GetNation(pVersion);
            VERSION.GetIntDataVer(pVersion);
            VERSION.GetIntMainVer(pVersion);

            var pKTrace_Part = (Ktrace_Part)sendData;

            if (0 == pKTrace_Part.nNo)
            {
                nResult = (int)PACKET.NORESPONSE;
                return sendPacket;
            }

            address = Language.GetBufferAsCodePage(String.Format("C41F31,0A{0:X4}",  pKTrace_Part.nNo), nLanguage);
            sendPacket = new byte[address.Length + 1];
            Buffer.BlockCopy(address, 0, sendPacket, nPacketSize, address.Length);
            sendPacket[address.Length] = (byte)Constant.ASCII_LF;

            if (0 < sendPacket.Length)
            {
                nResult = (int)PACKET.COMPLETE;
            }
            else
            {
                nResult = (int)PACKET.ERROR_INTERNAL;
            }
            return sendPacket;
        }

        //K-Trace Part 전체 삭제
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Sends the fixed text "C41F30,0A" plus LF, 10 bytes; sendData is not read, so no
            // record number is needed.
            byte[] sendPacket = null, address = null;
            string pVersion = "";

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                ((Client)(scaleConnect)).ScaleInfo.GetModel();
                pVersion = ((Client)(scaleConnect)).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                ((Port)(scaleConnect)).ScaleInfo.GetModel();
                pVersion = ((Port)(scaleConnect)).ScaleInfo.GetVersion();
            }

            int nPacketSize = 0;
            VERSION.GetNation(pVersion);
            VERSION.GetIntDataVer(pVersion);
            VERSION.GetIntMainVer(pVersion);

            address = Language.GetBufferAsCodePage(String.Format("C41F30,0A"), nLanguage);
            sendPacket = new byte[address.Length + 1];

            Buffer.BlockCopy(address, 0, sendPacket, nPacketSize, address.Length);
            sendPacket[address.Length] = (byte)Constant.ASCII_LF;

            if (0 < sendPacket.Length)
            {
                nResult = (int)PACKET.COMPLETE;
            }
            else
            {
                nResult = (int)PACKET.ERROR_INTERNAL;
            }
            return sendPacket;
        }

        //K-Trace Part 다운로드 응답 전문 해석
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Returns a new Ktrace_Part that carries no parsed name; the outcome is reported only
            // through nResult and nCommState. A null or empty chunk sets RESULT_NORECV without
            // touching the gathered buffer.
            var pKTrace_Part = new Ktrace_Part();

            if (null == btNowBuffer || 0 == nNowSize)
            {
                nCommState = (int)SCALE_PACKET.RESULT_NORECV;
                return pKTrace_Part;
            }

            // Appends the chunk to the connection's buffer; until the reply is complete, nResult
            // holds the incomplete or error code and the method returns without changing
            // nCommState.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (Result.PACKET_COMPLETE != nResult)	
            {
                if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
                {
                    string.Format("packet count:{0}", ((Client)scaleConnect).m_nRecvCurSize);
                }
                else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
                {
                    string.Format("packet count:{0}", ((Port)scaleConnect).m_nRecvCurSize);
                }
                return pKTrace_Part;
            }

            byte[] btTmp = null; int nLength = 0;
            int i = 0, nTmp = 0, nModu = 0;
            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            // Parsing reads the gathered connection buffer, not btNowBuffer, since a reply may
            // have arrived over several chunks.
            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                nRecvSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                nRecvSize = ((Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            // Position comes from RecvHandler.GetDataPosition; when it is at or past the received
            // size, this method changes neither nCommState nor nResult.
            i = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (i < nRecvSize)
            {
                if (btRecvBuffer[i] == (byte)Constant.ASCII_O)	// 정상적인 전문수신 'O'
                {
                    // After 'O', four ASCII hex digits form the result code; e.g. "0001" is 1 and
                    // maps to RESULT_SUCCESS, "0082" is 130 and "0099" is 153. Unlisted codes are
                    // passed through as the raw number, and non-hex characters make
                    // Convert.ToInt32 throw FormatException.
                    i++; nLength = 4; btTmp = new byte[nLength];
                    Buffer.BlockCopy(btRecvBuffer, i, btTmp, 0, nLength);
                    nTmp = (System.Convert.ToInt32(Language.GetStringOfBuffer(btTmp), 16));
                    switch (nTmp)
                    {
                        case 1:
                            nCommState = (int)SCALE_PACKET.RESULT_SUCCESS;
                            break;
                        case 130:
                            nCommState = (int)SCALE_PACKET.RESULT_FAIL_WORK_KEYDATA_OVER;
                            break;
                        case 153:
                            nCommState = (int)SCALE_PACKET.RESULT_FAIL_SEND_PACKET_ERROR;
                            break;
                        default:
                            nCommState = nTmp;
                            break;
                    }
                }
                else if (btRecvBuffer[i] == (byte)Constant.ASCII_E)    // 비정상적인 전문수신 'E'
                {
                    // After 'E', only two hex digits are read; "97" is 151 and "FE" is 254, and
                    // other codes pass through raw.
                    i++; nLength = 2; btTmp = new byte[nLength];
                    Buffer.BlockCopy(btRecvBuffer, i, btTmp, 0, nLength);
                    nModu = (System.Convert.ToInt32(Language.GetStringOfBuffer(btTmp), 16));
                    switch (nModu)
                    {
                        case 151:    // Previous Command & Current lost
                            nCommState = (int)SCALE_PACKET.RESULT_FAIL_ERROR;
                            break;
                        case 254:    // command error
                            nCommState = (int)SCALE_PACKET.RESULT_FAIL_PARAM10;
                            break;
                        default:
                            nCommState = nModu;
                            break;
                    }

                    pKTrace_Part.nNo = 0;
                }
                else
                {
                    // Any other byte at the data position is reported as RESULT_FAIL_ERROR, and
                    // nResult is still set to COMPLETE below.
                    nCommState = (int)SCALE_PACKET.RESULT_FAIL_ERROR;
                }
                nResult = (int)PACKET.COMPLETE;
            }
            return pKTrace_Part;
        }

        //K-Trace Part 업로드 응답 전문 해석
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Parses a W-prefixed record reply into nNo and strName, or an R-prefixed error reply
            // into a state code. It has no separate empty-chunk check; CheckRecvPacket returns
            // incomplete for a zero size.
            var pKTrace_Part = new Ktrace_Part();
            byte[] btTmp = null; string strTmp = "";

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (Result.PACKET_COMPLETE != nResult)
            {
                return pKTrace_Part;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                nRecvSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                nRecvSize = ((Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            string pVersion = "";

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                pVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                pVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int i = 0, j = 0, nLength = 0;
            int cnt = 0;
            bool bTrue = false;
            int nModu = 0;

            VERSION.GetNation(pVersion);
            VERSION.GetIntDataVer(pVersion);
            VERSION.GetIntMainVer(pVersion);

            // The branch is chosen by the first byte of the gathered buffer, which CheckRecvPacket
            // has already limited to 'W' or 'R' for upload work types.
            if (btRecvBuffer[i] == (byte)Constant.ASCII_W)
            {
                // A small state machine walks the reply: j 0 collects the hex record number
                // between ',' and 'L', j 1 the hex length between 'L' and ':', j 2 the "D=" name
                // field, and j 3 looks for the next 'W' record or a closing 'R'. The blocks are
                // tested in order within one pass, so the byte that ends one field is also seen by
                // the next block in the same pass.
                while (i < nRecvSize)
                {
                    i++;
                    if (0 == j)
                    {
                        // On ',' the index moves to the first digit and collection starts; each
                        // later pass appends one byte until 'L' stops it, e.g. ",0005L" leaves
                        // "0005" and nNo 5.
                        if (btRecvBuffer[i] == (byte)Constant.ASCII_COMMA) { bTrue = true; strTmp = ""; i++; }
                        else if (btRecvBuffer[i] == (byte)Constant.ASCII_L) { bTrue = false; j++; }
                        if (bTrue) strTmp += Convert.ToChar(btRecvBuffer[i]);
                        if (j == 1)
                        {   // No
                            // Each parsed record number is copied to LastUploadNo, which
                            // SetNextUploadNo later reads; with several records in one reply the
                            // last one wins, as do its nNo and strName.
                            pKTrace_Part.nNo = Convert.ToUInt32(strTmp, 16);
                            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
                            {
                                ((Client)(scaleConnect)).LastUploadNo = (int)pKTrace_Part.nNo;
                            }
                            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
                            {
                                ((Port)(scaleConnect)).LastUploadNo = (int)pKTrace_Part.nNo;
                            }
                        }
                    }
                    if (j == 1)
                    {
                        // The 'L' that ended the number is seen here in the same pass, so
                        // collection of the length digits starts at once.
                        if (btRecvBuffer[i] == (byte)Constant.ASCII_L) { bTrue = true; strTmp = ""; i++; }
                        else if (btRecvBuffer[i] == (byte)Constant.ASCII_COLON) { bTrue = false; j++; }
                        if (bTrue) strTmp += Convert.ToChar(btRecvBuffer[i]);
                        if (j == 2)
                        {   // LEN
                            Convert.ToUInt16(strTmp, 16);
                        }
                    }
                    if (j == 2)
                    {
                        // The ':' that ended the length is consumed here and the name field must
                        // start with "D="; if it does not, j stays 2 and later passes keep
                        // scanning byte by byte for "D=".
                        if (btRecvBuffer[i] == (byte)Constant.ASCII_COLON) { strTmp = ""; i++; }
                        if (btRecvBuffer[i] == (byte)Constant.ASCII_D && btRecvBuffer[i + 1] == (byte)Constant.ASCII_EQUAL)
                        {
                            // Two hex digits give the name length; i then skips those digits and
                            // the dot, e.g. "D=03.ABC" gives cnt 3 and the name "ABC".
                            nLength = 2; i += 2; btTmp = new byte[nLength];
                            Buffer.BlockCopy(btRecvBuffer, i, btTmp, 0, nLength);
                            strTmp = (Language.GetStringOfBuffer(btTmp));
                            cnt = Convert.ToInt32(strTmp, 16);
                            i += 3;
                            // Rejects a length that would read past the received bytes: the reply
                            // is then reported as RESULT_FAIL_ERROR with nResult COMPLETE, and any
                            // fields parsed so far stay in the returned object.
                            if (cnt < 0 || i > nRecvSize || cnt > nRecvSize - i)
                            {
                                nCommState = (int)SCALE_PACKET.RESULT_FAIL_ERROR;
                                nResult = (int)PACKET.COMPLETE;
                                return pKTrace_Part;
                            }
                            btTmp = new byte[cnt];
                            Buffer.BlockCopy(btRecvBuffer, i, btTmp, 0, cnt);
                            strTmp = (Language.GetStringOfBuffer(btTmp));
                            pKTrace_Part.strName = strTmp;
                            i += cnt;
                            j++;
                        }
                    }
                    if (j == 3)
                    {
                        // After a record, 'R' ends the walk and 'W' restarts at j 0; i is stepped
                        // back so the next pass's increment lands on the 'W' itself. Other bytes
                        // are skipped one per pass.
                        if (btRecvBuffer[i] == (byte)Constant.ASCII_R) { break; }
                        else if (btRecvBuffer[i] == (byte)Constant.ASCII_W) { i--; j = 0; }
                    }
                }
                // A W reply ends as RESULT_SUCCESS unless the length check above returned early or
                // a conversion threw.
                nCommState = (int)SCALE_PACKET.RESULT_SUCCESS;
            }
            else if (btRecvBuffer[i] == (byte)Constant.ASCII_R)
            {
                // Error reply: the byte at the data position is skipped and the next two hex
                // digits taken; "99" (153) becomes RESULT_FAIL_WORK_NODATA, which the next-record
                // mode turns into success, and "82" (130) becomes RESULT_FAIL_WORK_KEYDATA_OVER.
                int nPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
                pKTrace_Part.nNo = 0;
                nPos++; nLength = 2; btTmp = new byte[nLength];
                Buffer.BlockCopy(btRecvBuffer, nPos, btTmp, 0, nLength);
                strTmp = (Language.GetStringOfBuffer(btTmp));
                nModu = Convert.ToInt32(strTmp, 16);
                switch (nModu)
                {
                    case 130:
                        nCommState = (int)SCALE_PACKET.RESULT_FAIL_WORK_KEYDATA_OVER;
                        break;
                    case 153:
                        nCommState = (int)SCALE_PACKET.RESULT_FAIL_WORK_NODATA;
                        break;
                    default:
                        nCommState = nModu;
                        break;
                }
            }
            else
            {
                nCommState = (int)SCALE_PACKET.RESULT_FAIL_ERROR;
            }

            nResult = (int)PACKET.COMPLETE;
            return pKTrace_Part;
        }

        //K-Trace Part 삭제 응답 전문 해석
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Handles the reply to a single delete: an 'E' reply gives a mapped error code, any
            // other reply counts as success and keeps the reply line text in strName.
            var pKTrace_Part = new Ktrace_Part(); byte[] btTmp = null; string strTmp = "";

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != Result.PACKET_COMPLETE)   
            {
                return pKTrace_Part;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                nRecvSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                nRecvSize = ((Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            if (null == btNowBuffer || 0 == nNowSize)
            {
                nCommState = (int)SCALE_PACKET.RESULT_NORECV;
                return pKTrace_Part;
            }

            int i = 0, j = 0, nLength = 0;
            int nModu = 0;

            // Copies reply characters into strTmp from RecvHandler.GetStartPosition up to the
            // first LF (0x0A) or the end of the received data.
            for (i = 0, j = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize); (btRecvBuffer[j + i] != 0x0A && (j + i) < nRecvSize); i++)
            { strTmp += Convert.ToChar(btRecvBuffer[j + i]); }

            i = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (i < nRecvSize)
            {
                if (btRecvBuffer[i] == (byte)Constant.ASCII_E)	// 0:command success, 1: "E"
                {
                    // Two hex digits after 'E' are the code; "82" (130) and "99" (153) map to
                    // SCALE_PACKET values, others pass through raw.
                    i++; nLength = 2; btTmp = new byte[nLength];
                    Buffer.BlockCopy(btRecvBuffer, i, btTmp, 0, nLength);
                    nModu = (System.Convert.ToInt32(Language.GetStringOfBuffer(btTmp), 16));
                    switch (nModu)
                    {
                        case 130:
                            nCommState = (int)SCALE_PACKET.RESULT_FAIL_WORK_KEYDATA_OVER;
                            break;
                        case 153:
                            nCommState = (int)SCALE_PACKET.RESULT_FAIL_WORK_NODATA;
                            break;
                        default:
                            nCommState = nModu;
                            break;
                    }
                    pKTrace_Part.nNo = 0;
                }
                else
                {
                    // Any byte other than 'E' at the data position counts as success, with the
                    // text up to LF stored as the name.
                    pKTrace_Part.strName = strTmp;
                    nCommState = (int)SCALE_PACKET.RESULT_SUCCESS;
                }
                nResult = (int)PACKET.COMPLETE;
            }
            return pKTrace_Part;
        }

        //K-Trace Part 전체 삭제 응답 전문 해석
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Same flow as the single delete, but the result object is a SaleMsg whose strName
            // receives the reply line, and the empty check is made on the gathered connection
            // buffer rather than the chunk.
            var pSaleMsg = new GaltaVia.Data.Structure.SaleMsg(); byte[] btTmp = null; string strTmp = "";

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != Result.PACKET_COMPLETE)
            {
                return pSaleMsg;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                nRecvSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                nRecvSize = ((Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            if (null == btRecvBuffer || 0 == nRecvSize)
            {
                nCommState = (int)SCALE_PACKET.RESULT_NORECV;
                return pSaleMsg;
            }

            int i = 0, j = 0, nLength = 0;
            int nModu = 0;

            for (i = 0, j = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize); (btRecvBuffer[j + i] != 0x0A && (j + i) < nRecvSize); i++)
            { strTmp += Convert.ToChar(btRecvBuffer[j + i]); }

            i = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (i < nRecvSize)
            {
                if (btRecvBuffer[i] == (byte)Constant.ASCII_E)	// 0:command success, 1: "E" 
                {
                    i++; nLength = 2; btTmp = new byte[nLength];
                    Buffer.BlockCopy(btRecvBuffer, i, btTmp, 0, nLength);
                    nModu = (System.Convert.ToInt32(Language.GetStringOfBuffer(btTmp), 16));
                    switch (nModu)
                    {
                        case 130:
                            nCommState = (int)SCALE_PACKET.RESULT_FAIL_WORK_KEYDATA_OVER;
                            break;
                        case 153:
                            nCommState = (int)SCALE_PACKET.RESULT_FAIL_WORK_NODATA;
                            break;
                        default:
                            nCommState = nModu;
                            break;
                    }
                }
                else
                {
                    pSaleMsg.strName = strTmp;
                    nCommState = (int)SCALE_PACKET.RESULT_SUCCESS;
                }
                // nResult is set to COMPLETE here only when the data position lies inside the
                // received bytes; otherwise it keeps CheckRecvPacket's value.
                nResult = (int)PACKET.COMPLETE;
            }
            return pSaleMsg;
        }

        /// <summary>
        /// Appends a received chunk to the connection's receive buffer and decides whether a whole
        /// reply is present, returning PACKET_COMPLETE, PACKET_INCOMPLETE or PACKET_ERROR. Framing
        /// rules differ by WorkType: uploads use a computed expected size, and every other work
        /// type ends at a non-alphanumeric byte after a ':'. On an error the buffer and both
        /// counters are reset, so the next chunk starts a fresh reply.
        /// </summary>
        static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int ret = Result.PACKET_INCOMPLETE;

            int nRecvCurSize = 0, nExpectSize = 0, nWorkType = 0;
            byte[] btRecvExpectBuffer = null;
            int j = 0;

            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Client)scaleConnect).WorkType;
                btRecvExpectBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Port)scaleConnect).WorkType;
                btRecvExpectBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            // A chunk larger than its own array, or than the space left after the bytes already
            // held, resets the buffer and fails; e.g. a 4096-byte buffer holding 4000 bytes
            // rejects a 100-byte chunk.
            if (0 < nRecvSize &&
                (nRecvSize > btRecvBuffer.Length ||
                 nRecvSize > btRecvExpectBuffer.Length - (0 < nRecvCurSize ? nRecvCurSize : 0)))
            {
                ResetRecvBuffer(scaleConnect, btRecvExpectBuffer);
                return Result.PACKET_ERROR;
            }

            // A nonzero current size means a reply is in progress, so the chunk is appended after
            // what is held.
            if (0 < nRecvCurSize && 0 < nRecvSize)
            {
                Array.Copy(btRecvBuffer, 0, btRecvExpectBuffer, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if (0 < nRecvSize)
            {
                // Otherwise this chunk starts a new reply: the buffer is cleared first, so stale
                // bytes beyond the new size read as zero.
                Array.Clear(btRecvExpectBuffer, 0, btRecvExpectBuffer.Length);
                Array.Copy(btRecvBuffer, 0, btRecvExpectBuffer, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else
            {
                // An empty chunk changes nothing and reports incomplete.
                return Result.PACKET_INCOMPLETE;
            }

            // The new size is written back before the framing checks, so it survives while the
            // reply is still incomplete.
            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                ((Client)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                ((Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }

            if (nWorkType == (int)CMD_IN_MODEL.UPLOAD_ALL_K_TRACE_PART || 
                nWorkType == (int)CMD_IN_MODEL.UPLOAD_ONE_K_TRACE_PART ||
                nWorkType == (int)CMD_IN_MODEL.UPLOAD_NEXT_K_TRACE_PART )
            {
                // Upload replies must start with 'W' (record) or 'R' (error); any other first byte
                // discards everything received.
                if (btRecvExpectBuffer[0] != (byte)Constant.ASCII_W && btRecvExpectBuffer[0] != (byte)Constant.ASCII_R)
                {
                    Array.Clear(btRecvExpectBuffer, 0, btRecvExpectBuffer.Length);
                    if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
                    {
                        ((Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
                    {
                        ((Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return Result.PACKET_ERROR;
                }

                string.Format("expectsize:{0}  cursize:{1}", nExpectSize, nRecvCurSize);

                // 멀티라인이므로 expectsize는 F까지 16번째 byte로 계산함
                if (btRecvExpectBuffer[0] == (byte)Constant.ASCII_W)
                {
                    // The expected size is computed once, when at least 16 bytes are held and none
                    // is stored yet: four ASCII hex characters at offsets 11 to 14, plus 17. E.g.
                    // "0040" there gives 64 + 17 = 81 bytes. The value is stored on the connection
                    // for later chunks.
                    if (0 == nExpectSize && 16 <= nRecvCurSize)
                    {
                        byte[] cFirstoHeaderCaculrator = new byte[4];
                        Buffer.BlockCopy(btRecvExpectBuffer, 11, cFirstoHeaderCaculrator, 0, 4);
                        nExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(cFirstoHeaderCaculrator), 16);
                        nExpectSize += 17;

                        if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
                        {
                            ((Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
                        }
                        else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
                        {
                            ((Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
                        }
                    }
                }
                else if (btRecvExpectBuffer[0] == (byte)Constant.ASCII_R)
                {
                    // An 'R' reply is taken as complete at 8 bytes; this size is not stored on the
                    // connection.
                    nExpectSize = 8;
                }

                // The reply is complete once the held bytes reach a known positive expected size;
                // a 'W' reply shorter than 16 bytes stays incomplete.
                if (nRecvCurSize >= nExpectSize && nExpectSize > 0)
                {
                    ret = Result.PACKET_COMPLETE;
                }
            }
            else
            {
                string.Format("check count:{0}", nRecvCurSize);
                if (0 < nRecvCurSize)
                {		// 단일 확인
                    // Non-upload replies must begin with '^', 'C' or 'R'; otherwise the buffer and
                    // counters are reset and an error returned.
                    if (btRecvExpectBuffer[0] != (byte)'^' &&
                        btRecvExpectBuffer[0] != (byte)Constant.ASCII_C &&
                        btRecvExpectBuffer[0] != (byte)Constant.ASCII_R
                        )
                    {
                        if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
                        {
                            Array.Clear(btRecvExpectBuffer, 0, btRecvExpectBuffer.Length);
                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
                        {
                            Array.Clear(btRecvExpectBuffer, 0, btRecvExpectBuffer.Length);
                            ((Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return Result.PACKET_ERROR;
                    }

                    // Completion needs a ':' followed later by any byte that is not an ASCII
                    // letter or digit, such as the LF ending the line; e.g. "C00:01" plus LF is
                    // complete at the LF, while "C00:01" alone waits for more.
                    for (j = 0; j < nRecvCurSize; j++)
                    {
                        if (btRecvExpectBuffer[j] == (byte)Constant.ASCII_COLON)
                        {
                            j++;
                            for (; j < nRecvCurSize; j++)
                            {
                                char ch = (char)btRecvExpectBuffer[j];
                                if (!(
                                    ('0' <= ch && ch <= '9') ||
                                    ('a' <= ch && ch <= 'z') ||
                                    ('A' <= ch && ch <= 'Z'))
                                    ) 
                                { ret = Result.PACKET_COMPLETE; return ret; }
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Clears the whole receive buffer and zeroes both counters, so the next chunk is treated
        /// as the start of a new reply; CheckRecvPacket uses it for an oversized chunk.
        /// </summary>
        private static void ResetRecvBuffer(IConnect scaleConnect, byte[] btRecvExpectBuffer)
        {
            Array.Clear(btRecvExpectBuffer, 0, btRecvExpectBuffer.Length);
            if (scaleConnect.GetKind() == (int)KIND.ETHERNET)
            {
                ((Client)scaleConnect).m_nRecvCurSize = 0;
                ((Client)scaleConnect).m_nRecvExpectSize = 0;
            }
            else if (scaleConnect.GetKind() == (int)KIND.SERIAL)
            {
                ((Port)scaleConnect).m_nRecvCurSize = 0;
                ((Port)scaleConnect).m_nRecvExpectSize = 0;
            }
        }
        #endregion
    }
}
