/*
 * Builds outgoing byte packets for nutrition records and decodes the replies, over either an
 * Ethernet client or a serial port connection. MakePacket and RecvPacket read the connection's
 * WorkType and hand off to the matching builder or interpreter: download (1000), upload (2002) or
 * delete-one (5000). Each interpreter first calls CheckRecvPacket. That method appends the
 * received chunk to the connection's own receive buffer, keeps the current and expected sizes on
 * the connection, and reports Success only once a whole packet is held; only then is that shared
 * buffer parsed. For upload, MakePacket sets the requested record number from the connection's
 * CountOnMultiSend before building, and RecvPacket remaps the resulting state afterwards.
 */
using System;
using System.Text;
using Zaldetor;
using GaltaVia;
using GaltaVia.Data;

namespace Cl5kJr
{
    /// <summary>
    /// The only instance field is UserLevel; receive progress is kept on the connection object
    /// passed into each call, not on this class.
    /// </summary>
    internal class Nutrition
    {
        int UserLevel;

        // 바이트 읽기/쓰기
        private const int m_nSizeOfByte = 1;
        // 2 바이트 읽기/쓰기
        private const int m_nSizeOfUInt16 = 2;
        // 4 바이트 읽기/쓰기
        private const int m_nSizeOfUInt32 = 4;

        // 작업 종류
        private const int m_nWorkDownload = 1000;
        /// <summary>
        /// MakePacket and RecvPacket switch on these values, while CheckRecvPacket separately
        /// treats work types 2000, 2001 and 2002 as expecting replies that begin with 'W' or 'N'.
        /// </summary>
        private const int m_nWorkUpload = 2002;
        private const int m_nWorkDeleteOne = 5000;

        // 저울 응답 코드
        private const int m_nReplySetEnd = 153;
        /// <summary>
        /// These codes are read from byte 14 of a reply whose 16-bit length field at offset 7
        /// equals 5, and the interpreters map them to their own states.
        /// </summary>
        private const int m_nReplyIdNoError = 149;
        private const int m_nReplyAckNak = 254;

        // 헤더 크기
        private const int m_nHandlerSize = 10;

        public Nutrition(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }

        /// <summary>
        /// Returns null without touching nResult when the connection is neither Ethernet nor serial
        /// or its WorkType matches none of the three cases, because nWorkType then stays 0 and no
        /// case runs.
        /// </summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] buffer = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
            {
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
            {
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case m_nWorkDownload:
                    buffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case m_nWorkUpload:
                    // Must run before Make4Upload: it overwrites nNo on the caller's sendData
                    // object, and the builder copies that number into the packet.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    buffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                    
                case m_nWorkDeleteOne:
                    buffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return buffer;
        }

        /// <summary>
        /// btRecvBuffer holds only the newly received chunk; the interpreters merge it into the
        /// connection's buffer and parse that, which is why the connection carries progress between
        /// calls. An unknown work type returns null with nResult and nCommState unchanged.
        /// </summary>
        public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData outData = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
            {
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
            {
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case m_nWorkDownload:
                    outData = Interprete4Dowlnoad(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case m_nWorkUpload:
                    outData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Only the upload state is remapped, so download and delete-one states reach
                    // the caller exactly as the interpreters set them.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case m_nWorkDeleteOne:
                    outData = Interprete4DeleteOne(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return outData;
        }

        /// <summary>
        /// Requests record CountOnMultiSend + 1, e.g. a count of 0 asks for record 1 and a count of
        /// 4 for record 5. The ushort cast keeps only the low 16 bits in the default unchecked
        /// context, so a count of 65535 gives 0. For any other connection kind the count stays 0
        /// and record 1 is requested.
        /// </summary>
        private void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nCountOnMultiSend = 0;
            if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
            {
                nCountOnMultiSend = ((Zaldetor.Ethernet.Client)scaleConnect).CountOnMultiSend;
            }
            else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
            {
                nCountOnMultiSend = ((Zaldetor.Serial.Port)scaleConnect).CountOnMultiSend;
            }

            ((GaltaVia.Data.Structure.Nutrition)sendData).nNo = (ushort)(nCountOnMultiSend + 1);
        }

        /// <summary>
        /// Maps only two states: UploadEnd, set when the reply carries record number 0, becomes
        /// Success, and Success becomes -101. Any other value, including UploadNoExist and Invalid,
        /// is returned unchanged.
        /// </summary>
        private int ChangeStateForUploadAll(int nCommState)
        {
            int nRet = nCommState;

            if (nCommState == GaltaViaResult.UploadEnd)
                nRet = GaltaViaResult.Success;
            else if (nCommState == GaltaViaResult.Success)
                nRet = -101;

            return nRet;
        }

        #region 데이터 구성

        /// <summary>
        /// Writes a 'W','C' packet. A 10-byte header (the two letters, four zero bytes, ',', the
        /// 16-bit data length 76 and ':') is followed by 76 data bytes, ':', one checksum byte and
        /// a 0x0D terminator, 89 bytes in all. Multi-byte numbers are in BitConverter's byte order,
        /// little-endian on little-endian hosts.
        /// </summary>
        public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btRet = null;
            byte[] btSendBuffer = null;

            // Fixed 4096-byte scratch buffer. New arrays start zeroed, which the fixed-width text
            // fields below rely on for padding. Only the written prefix is copied out at the end.
            byte[] btPacketBuffer = new byte[4096];
            uint nNo = 0;
            int nChar = 0;
            int nCount = 0;
            int nIndex = 0;

            // 데이터 설정
            GaltaVia.Data.Structure.Nutrition query = (GaltaVia.Data.Structure.Nutrition)sendData;

            nNo = query.nNo;
            // A record number below 1 is rejected with nResult -1003 and a null packet before
            // anything is written.
            if (query.nNo < 1)
            {
                nResult = -1003;
                return btRet;
            }

            // 기기번호
            System.Buffer.BlockCopy(BitConverter.GetBytes('W'), 0, btPacketBuffer, nIndex, 1);
            // BitConverter.GetBytes(char) returns the two UTF-16 bytes, and the copy above keeps
            // only the first, which on a little-endian host is the ASCII code of the letter.
            nIndex += 1;
            // Command
            System.Buffer.BlockCopy(BitConverter.GetBytes('C'), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 예약어
            nChar = 4;
            // nCount is 0 here, so the reserved field is four zero bytes.
            System.Buffer.BlockCopy(BitConverter.GetBytes(nCount), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;
            // Separator
            System.Buffer.BlockCopy(BitConverter.GetBytes(','), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 데이터 사이즈
            int nLength = 76;        // nutrition
            nChar = 2;
            // The 76 counts the data that follows: 4-byte number, 2-byte type, 20 + 10 text bytes
            // and 20 two-byte values (three serving numbers plus 17 from arrValue), 4 + 2 + 30 +
            // 40.
            System.Buffer.BlockCopy(BitConverter.GetBytes((ushort)nLength), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;
            // Separator
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 기능
            nChar = 4;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;
            uint nType = query.nType;
            nChar = 2;
            // GetBytes(uint) yields four bytes and only two are copied, keeping the low 16 bits,
            // so a type of 0x10002 is sent as 2.
            System.Buffer.BlockCopy(BitConverter.GetBytes(nType), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            // 데이터
            // 사용중인 버퍼 초기화
            if (btSendBuffer != null)
            {
                Array.Clear(btSendBuffer, 0, btSendBuffer.Length);
                btSendBuffer = null;
            }

            // Text is encoded by GaltaVia.Language for nLanguage and fitted into a fixed 20-byte
            // field. A longer encoding is cut at 20 bytes, a shorter one leaves the remaining
            // bytes zero, and a null string leaves all 20 zero. nIndex advances by the full width
            // in every case.
            nChar = 20;
            if (query.strServingSize != null)
            {
                btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(query.strServingSize, nLanguage);
                if (btSendBuffer.Length > nChar)
                    System.Buffer.BlockCopy(btSendBuffer, 0, btPacketBuffer, nIndex, nChar);
                else
                    System.Buffer.BlockCopy(btSendBuffer, 0, btPacketBuffer, nIndex, btSendBuffer.Length);
            }
            nIndex += nChar;

            // 사용중인 버퍼 초기화
            if (btSendBuffer != null)
            {
                Array.Clear(btSendBuffer, 0, btSendBuffer.Length);
                btSendBuffer = null;
            }

            // Same fixed-width rule as above, with a 10-byte field.
            nChar = 10;
            if (query.strServingPer != null)
            {
                btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(query.strServingPer, nLanguage);
                if (btSendBuffer.Length > nChar)
                    System.Buffer.BlockCopy(btSendBuffer, 0, btPacketBuffer, nIndex, nChar);
                else
                    System.Buffer.BlockCopy(btSendBuffer, 0, btPacketBuffer, nIndex, btSendBuffer.Length);
            }
            nIndex += nChar;

            // The three serving numbers and the 17 values each keep only their low 16 bits, as
            // nType does.
            uint nServingUnit = query.nServingUnit;
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nServingUnit), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint nServingSize = query.nServingSize;
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nServingSize), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint nBaseSize = query.nBaseSize;
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nBaseSize), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            // arrValue must hold at least 17 entries. Indexes 0 through 16 are read in order, and
            // a shorter array throws IndexOutOfRangeException partway through building.
            uint value01 = query.arrValue[0];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value01), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value02 = query.arrValue[1];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value02), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value03 = query.arrValue[2];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value03), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value04 = query.arrValue[3];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value04), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value05 = query.arrValue[4];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value05), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value06 = query.arrValue[5];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value06), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value07 = query.arrValue[6];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value07), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value08 = query.arrValue[7];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value08), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value09 = query.arrValue[8];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value09), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value10 = query.arrValue[9];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value10), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value11 = query.arrValue[10];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value11), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value12 = query.arrValue[11];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value12), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value13 = query.arrValue[12];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value13), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value14 = query.arrValue[13];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value14), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value15 = query.arrValue[14];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value15), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value16 = query.arrValue[15];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value16), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            uint value17 = query.arrValue[16];
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes(value17), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            // Separator
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 체크썸
            nChar = nIndex;
            // After the trailing ':' nIndex is 87, so the checksum byte lands at 87 and the
            // terminator at 88. The interpreters check replies the same way: the checksum byte at
            // size - 2, just before the 0x0D.
            btPacketBuffer[nIndex] = CHECKSUM.GetBccSum(btPacketBuffer, 2, nChar);
            nIndex += 1;
            // 종료문자
            btPacketBuffer[nIndex] = 0x0d;
            nIndex += 1;

            // 전송할 데이터 설정 
            if (btRet == null)
                btRet = new byte[nIndex];

            // Only the 89 written bytes are returned, not the whole scratch buffer.
            System.Buffer.BlockCopy(btPacketBuffer, 0, btRet, 0, nIndex);

            nResult = GaltaViaResult.Success;

            return btRet;
        }

        /// <summary>
        /// Builds a 17-byte request: 'R','C', four zero bytes, ',', data length 4, ':', the 4-byte
        /// record number, ':', a checksum byte and 0x0D. Unlike the download and delete builders it
        /// does not reject record number 0, and MakePacket sets nNo through SetNextUploadNo before
        /// calling it.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] retVal = null;
            byte[] btPacketBuffer = new byte[4096];
            int nChar = 0;
            int nIndex = 0;

            // 데이터 설정
            GaltaVia.Data.Structure.Nutrition query = (GaltaVia.Data.Structure.Nutrition)sendData;


            // 기기번호
            System.Buffer.BlockCopy(BitConverter.GetBytes('R'), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;
            // Command => PC->LED
            System.Buffer.BlockCopy(BitConverter.GetBytes('C'), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 예약어
            uint nCount = 0;
            nChar = 4;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nCount), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;
            // Separator
            System.Buffer.BlockCopy(BitConverter.GetBytes(','), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 데이타 사이즈
            int nLength = 4;
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes((ushort)nLength), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;
            // Separator
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 데이터
            uint nNo = query.nNo;
            nChar = 4;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;

            // Separator
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 체크섬
            nChar = nIndex;
            // Here the checksum byte goes at offset 15, computed with arguments 2 and nIndex - 2,
            // which is 13.
            btPacketBuffer[nIndex] = CHECKSUM.GetBccSum(btPacketBuffer, 2, (nChar - 2));
            nIndex += 1;

            // 종료문자
            btPacketBuffer[nIndex] = 0x0d;
            nIndex += 1;

            // 전송할 데이터 설정	
            if (retVal == null)
                retVal = new byte[nIndex];

            System.Buffer.BlockCopy(btPacketBuffer, 0, retVal, 0, nIndex);

            if (retVal.Length != 0)
                nResult = GaltaViaResult.Success;
            else
                nResult = 0;
            return retVal;
        }

        /// <summary>
        /// Builds a 17-byte request with the same layout as the upload request, but led by 'W'
        /// instead of 'R' and carrying the record number to delete. A number below 1 gives nResult
        /// -1003 and a null packet.
        /// </summary>
        public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] retVal = null;
            byte[] btPacketBuffer = new byte[4096];
            uint nNo = 0;
            int nChar = 0;
            int nCount = 0;
            int nIndex = 0;

            // 데이터 설정
            GaltaVia.Data.Structure.Nutrition query = (GaltaVia.Data.Structure.Nutrition)sendData;

            if (query.nNo < 1)
            {
                nResult = -1003;
                return retVal;
            }
            nNo = query.nNo;

            // 기기번호
            System.Buffer.BlockCopy(BitConverter.GetBytes('W'), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;
            // Command
            System.Buffer.BlockCopy(BitConverter.GetBytes('C'), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 예약어
            nChar = 4;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nCount), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;
            // Separator
            System.Buffer.BlockCopy(BitConverter.GetBytes(','), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 데이터 사이즈
            int nLength = 4;
            nChar = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes((ushort)nLength), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;
            // Separator
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 데이터
            nChar = 4;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, btPacketBuffer, nIndex, nChar);
            nIndex += nChar;
            // Separator
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btPacketBuffer, nIndex, 1);
            nIndex += 1;

            // 체크썸
            nChar = nIndex;
            // The checksum byte lands at offset 15 and the 0x0D terminator at 16.
            btPacketBuffer[nIndex] = CHECKSUM.GetBccSum(btPacketBuffer, 2, nChar);
            nIndex += 1;
            // 종료문자
            btPacketBuffer[nIndex] = 0x0d;
            nIndex += 1;

            // 전송할 데이터 설정 
            if (retVal == null)
                retVal = new byte[nIndex];
            System.Buffer.BlockCopy(btPacketBuffer, 0, retVal, 0, nIndex);

            nResult = GaltaViaResult.Success;
            return retVal;
        }

        #endregion

        #region 데이터 해석

        /// <summary>
        /// Returns a new Nutrition whose nNo reports the outcome: 1 for a checksum-verified 'G','C'
        /// acknowledgement and 0 otherwise, with the detail in nCommState.
        /// </summary>
        public IData Interprete4Dowlnoad(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Nutrition result = new GaltaVia.Data.Structure.Nutrition();
            byte bcc;

            byte[] btRecvBuffer = null;
            int nRecvCurSize = 0;

            // An empty read sets nCommState to -97 and returns without touching nResult or the
            // connection's receive state.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                result.nNo = 0;
                return result;
            }

            // nResult takes CheckRecvPacket's value: 8 while bytes are still expected, 0 after a
            // reset. In both cases the fresh result is returned unfilled.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != GaltaViaResult.Success)
            {
                return result;
            }

            // Parsing uses the connection's accumulated buffer and size, not btNowBuffer, because
            // a reply may arrive in several chunks.
            if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
            {
                nRecvCurSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
            {
                nRecvCurSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

           
                if ((btRecvBuffer[0] == 'G') && (btRecvBuffer[1] == 'C')) // 다운로드 응답
                {
                    // The checksum byte sits at size - 2, before the 0x0D terminator, and is
                    // compared with GetBccSum called with 2 and size - 4. For example, an 18-byte
                    // reply compares byte 16 against the sum computed with 14.
                    bcc = CHECKSUM.GetBccSum(btRecvBuffer, 2, (nRecvCurSize - 4));
                    if ((btRecvBuffer[nRecvCurSize - 2] & 255) == bcc)
                    {
                        nCommState = GaltaViaResult.Success;
                        result.nNo = 1;
                    }
                    else
                    {
                        // A checksum mismatch still ends the exchange: nResult is forced to
                        // Success and the problem shows only as nCommState = Invalid.
                        nCommState = GaltaViaResult.Invalid;
                        result.nNo = 0;
                        nResult = GaltaViaResult.Success;
                    }
                }
                else
                {
                    int nCL5000Result;

                    // Offset 7 holds the 16-bit data length. A 5-byte body carries a code in its
                    // fifth byte, offset 14, since data starts at 10; any other length gives -84.
                    if (BitConverter.ToUInt16(btRecvBuffer, 7) == 0x0005)
                        nCL5000Result = btRecvBuffer[14];
                    else
                        nCL5000Result = -84;

                    // 153 maps to -89, 149 to UploadNoExist and 254 to Invalid. Any other code,
                    // including -84, is passed through unchanged, so unlisted device codes arrive
                    // as positive numbers from 0 to 255.
                    switch (nCL5000Result)
                    {
                        case m_nReplySetEnd:
                            nCommState = -89;
                            break;
                        case m_nReplyIdNoError:
                            nCommState = GaltaViaResult.UploadNoExist;
                            break;
                        default:
                            if (nCL5000Result == m_nReplyAckNak)
                                nCommState = GaltaViaResult.Invalid;
                            else
                                nCommState = nCL5000Result;

                            break;
                    }
                    result.nNo = 0;
                    nResult = GaltaViaResult.Success;
                }

            return result;
        }

        /// <summary>
        /// Fills in and returns the first entry of the connection's BackupSendData.arrData rather
        /// than a new object. Unlike the other two interpreters it has no empty-input check, and it
        /// returns null while the packet is still incomplete.
        /// </summary>
        public IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData outData = null;
            GaltaVia.Data.Structure.Nutrition result = null;
            byte[] tempTGText = null;
            byte bcc;

            int nRecvCurSize = 0;
            int nPos = 0;
            ushort wLength;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != GaltaViaResult.Success)
                return result;

            byte[] btRecvBuffer = null;

            if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
            {
                nRecvCurSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
                outData = ((Zaldetor.Ethernet.Client)scaleConnect).BackupSendData.arrData[0];
            }
            else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
            {
                nRecvCurSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
                outData = ((Zaldetor.Serial.Port)scaleConnect).BackupSendData.arrData[0];
            }
            // If that entry is not a Nutrition, this cast throws InvalidCastException.
            result = (GaltaVia.Data.Structure.Nutrition)outData;

            // Any reply starting with 'W' gets a checksum check. Only a 'W','C' reply is decoded
            // field by field; another second byte just leaves Success after a good checksum.
            if (btRecvBuffer[0] == 'W') // 업로드 응답
            {
                wLength = BitConverter.ToUInt16(btRecvBuffer, 7);

                bcc = CHECKSUM.GetBccSum(btRecvBuffer, 2, (nRecvCurSize - 4));
                if ((btRecvBuffer[nRecvCurSize - 2] & 255) == bcc)
                {
                    nCommState = GaltaViaResult.Success;
                    if (btRecvBuffer[1] == 0x43) //기능 식별 C
                    {                        
                        // The 4-byte number at offset 10 goes through Convert.ToUInt16, which
                        // throws OverflowException above 65535.
                        result.nNo = System.Convert.ToUInt16(BitConverter.ToUInt32(btRecvBuffer, 10));
                       
                        // Fields follow the download packet layout: type at 14, 20-byte text at
                        // 16, 10-byte text at 36, the three serving numbers at 46, 48 and 50, then
                        // 17 values from 52 through 85.
                        nPos = 14;
                        result.nType = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        
                        tempTGText = new byte[20];
                        Array.Copy(btRecvBuffer, nPos, tempTGText, 0, 20);
                        result.strServingSize = GaltaVia.Language.GetUnicodStringOfBuffer(tempTGText, nLanguage, -1);
                        nPos += 20;

                        tempTGText = new byte[10];
                        Array.Copy(btRecvBuffer, nPos, tempTGText, 0, 10);
                        result.strServingPer = GaltaVia.Language.GetUnicodStringOfBuffer(tempTGText, nLanguage, -1);
                        nPos += 10;
                        
                        result.nServingUnit = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.nServingSize = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.nBaseSize = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[0] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[1] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[2] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[3] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[4] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[5] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[6] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[7] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[8] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[9] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[10] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[11] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[12] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[13] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[14] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[15] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;
                        result.arrValue[16] = BitConverter.ToUInt16(btRecvBuffer, nPos);
                        nPos += 2;

                        // Record number 0 marks UploadEnd and 0xFFFF marks UploadNoExist.
                        // RecvPacket later turns UploadEnd into Success and plain Success into
                        // -101.
                        if (result.nNo == 0)
                            nCommState = GaltaViaResult.UploadEnd; // -99;
                        else if (result.nNo == 0xFFFF)
                            nCommState = GaltaViaResult.UploadNoExist;// -95;
                    }

                    // Success is kept unless the UploadEnd or UploadNoExist state was set
                    // just above.
                    if ((nCommState != GaltaViaResult.UploadEnd) && (nCommState != GaltaViaResult.UploadNoExist))
                        nCommState = GaltaViaResult.Success;
                }
                else
                {
                    // On a bad checksum, nResult is forced to Success so the exchange counts as
                    // done, with Invalid in nCommState.
                    nCommState = GaltaViaResult.Invalid; //-254;
                    nResult = GaltaViaResult.Success;
                }
            }
            else
            {
                wLength = BitConverter.ToUInt16(btRecvBuffer, 7);
                // Here a 5-byte body's code at offset 14 is negated, e.g. 149 becomes -149; any
                // other length gives -84. The returned object's nNo is then zeroed.
                nCommState = (wLength == 0x0005) ?
                    (-btRecvBuffer[14]) : -84;

                result.nNo = 0;
                nResult = GaltaViaResult.Success;
            }
            return result;
        }

        /// <summary>
        /// Handles the reply like Interprete4Dowlnoad does: nNo is 1 for a checksum-verified
        /// 'G','C' reply and 0 otherwise, with any device code mapped into nCommState.
        /// </summary>
        public IData Interprete4DeleteOne(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Nutrition result = new GaltaVia.Data.Structure.Nutrition();
            byte bcc;

            byte[] btRecvBuffer = null;
            int nRecvCurSize = 0;

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                result.nNo = 0;
                return result;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != GaltaViaResult.Success)
            {
                return result;
            }

            if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
            {
                nRecvCurSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
            {
                nRecvCurSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }


            // A delete expects the same 'G','C' acknowledgement as a download, checked by the same
            // size - 2 checksum rule.
            if ((btRecvBuffer[0] == 'G') && (btRecvBuffer[1] == 'C')) // 다운로드 응답
            {
                bcc = CHECKSUM.GetBccSum(btRecvBuffer, 2, (nRecvCurSize - 4));
                if ((btRecvBuffer[nRecvCurSize - 2] & 255) == bcc)
                {
                    nCommState = GaltaViaResult.Success;
                    result.nNo = 1;
                }
                else
                {
                    nCommState = GaltaViaResult.Invalid;
                    result.nNo = 0;
                    nResult = GaltaViaResult.Success;
                }
            }
            else
            {
                int nCL5000Result;

                // Same code mapping as for download: a 5-byte body yields the code at offset 14,
                // otherwise -84. Then 153, 149 and 254 are translated and any other code passes
                // through unchanged.
                if (BitConverter.ToUInt16(btRecvBuffer, 7) == 0x0005)
                    nCL5000Result = btRecvBuffer[14];
                else
                    nCL5000Result = -84;

                switch (nCL5000Result)
                {
                    case m_nReplySetEnd:
                        nCommState = -89;
                        break;
                    case m_nReplyIdNoError:
                        nCommState = GaltaViaResult.UploadNoExist;
                        break;
                    default:
                        if (nCL5000Result == m_nReplyAckNak)
                            nCommState = GaltaViaResult.Invalid;
                        else
                            nCommState = nCL5000Result;

                        break;
                }
                result.nNo = 0;
                nResult = GaltaViaResult.Success;
            }

            return result;
        }

        #endregion
        /// <summary>
        /// Merges one received chunk into the connection's receive buffer and decides whether a
        /// whole packet is present. It returns Success once the held byte count reaches the
        /// expected size, and 8 while waiting, including a call with no new bytes. It returns 0
        /// after discarding everything because of an oversized chunk or an unexpected first byte.
        /// </summary>
        private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // 8 is the not-yet-complete result, returned whenever the Success test at the end
            // fails.
            int nRet = 8;
            int nCurSize = 0, nExpectSize = 0, nWorkType = 0;
            byte[] arrRecvBuffer = null;

            if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
            {
                nCurSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
                arrRecvBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
            {
                nCurSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
                arrRecvBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (nRecvSize > 0)
            {
                // A chunk that does not fit after the bytes already held, or is larger than its
                // own array, clears the receive buffer and both sizes, so the next chunk starts a
                // fresh packet.
                int nOffset = (nCurSize > 0) ? nCurSize : 0;
                if ((btRecvBuffer == null) || (arrRecvBuffer == null) ||
                    (nRecvSize > btRecvBuffer.Length) ||
                    (nRecvSize > arrRecvBuffer.Length - nOffset))
                {
                    if (arrRecvBuffer != null)
                        Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);

                    if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
                    {
                        ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
                    {
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return 0;
                }
            }

            // A non-zero held size means a packet is in progress, so the chunk is appended.
            // Otherwise the buffer is cleared and the chunk starts a new packet. For example, 6
            // held plus 12 new gives 18.
            if ((nCurSize > 0) && (nRecvSize > 0)) // 받음==false
            {
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nCurSize, nRecvSize);
                nCurSize += nRecvSize;
            }
            else if (nRecvSize > 0) // 받음==true
            {
                Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
                nCurSize = nRecvSize;
            }
            else
                return nRet;

            // The new size is stored on the connection before any header check, so the next call
            // appends after it.
            if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
            {
                ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = nCurSize;
            }
            else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
            {
                ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = nCurSize;
            }

            // The expected size is worked out once per packet: only when none is set yet and more
            // than the 10-byte header is held.
            if ((nExpectSize == 0) && (nCurSize > 10))
            {
                // Work types 2000 to 2002 expect replies led by 'W' or 'N', all others 'G' or 'N'.
                // Any other first byte resets the receive state and returns 0.
                if ((nWorkType == 2000) ||
                    (nWorkType == 2001) ||
                    (nWorkType == 2002))
                {
                    // 올바르지 않은 패킷이라면
                    if ((arrRecvBuffer[0] != 'W') && (arrRecvBuffer[0] != 'N'))
                    {
                        if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }
                }
                else
                {
                    if ((arrRecvBuffer[0] != 'G') && (arrRecvBuffer[0] != 'N'))
                    {
                        if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }
                }

                // The 3 extra bytes are the trailing ':', the checksum byte and 0x0D that follow
                // the data.
                int addedLength = 3;
                ushort length = 0;
                // Only byte 7, the low byte of the little-endian length field, is read, so lengths
                // are taken modulo 256. For example, a 5-byte error body expects 5 + 10 + 3 = 18
                // bytes, and a 76-byte record expects 89.
                length = System.Convert.ToUInt16(arrRecvBuffer[7]);

                // length는 실제 데이터 요소의 수이다.
                // length를 이용해서 계산한 데이터는 불필요한 데이터를 포함한다.

                if ((nWorkType == 2000) ||
                    (nWorkType == 2001) ||
                    (nWorkType == 2002))
                {
                    // 다운로드 명령이 아니다.
                    if ((arrRecvBuffer[0] == 'W') && (arrRecvBuffer[1] == 'C'))
                    {
                        // A 'WC' reply is limited to 76 bytes. A shorter length is sized from the
                        // header like other replies.
                        if (length > 76) // nutrition contents
                            nExpectSize = 76;
                        else
                            nExpectSize = length + m_nHandlerSize + addedLength;
                    }
                    else
                        nExpectSize = length + m_nHandlerSize + addedLength;
                }
                else
                    nExpectSize = length + m_nHandlerSize + addedLength;

                // Stored on the connection so that later chunks skip this block until the sizes
                // are reset.
                if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Ethernet)
                {
                    ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
                }
                else if (scaleConnect.GetKind() == Zaldetor.Model.Port.Kind.Serial)
                {
                    ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
                }
            }

            // Bytes beyond the expected size stay in the buffer, and neither size is reset here on
            // Success.
            if ((nCurSize >= nExpectSize) && (nExpectSize > 0))
                nRet = GaltaViaResult.Success;

            return nRet;
        }
        

    }
}
