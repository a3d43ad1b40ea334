/*
 * Builds and parses the key-layout packets exchanged with a scale over an Ethernet Client or a
 * serial Port. MakePacket and RecvPacket read the connection's WorkType and dispatch to the
 * download pair, which writes one department's two pages of 72 four-byte entries, or the upload
 * pair, which requests those entries and fills them in from the reply. Replies arrive in
 * fragments. CheckRecvPacket appends each fragment to the connection's own receive buffer and size
 * fields, works out the expected total from the header, and reports when the packet is complete.
 * The Interprete methods then parse that shared buffer rather than the fragment passed in, and
 * report back through nResult (packet handled) and nCommState (device outcome).
 */
using System;
using System.Text;
using Zaldetor;
using Zaldetor.Ethernet;
using Zaldetor.Serial;
using GaltaVia.Data;

namespace Cl5kJr
{
    class Key
    {
        private int UserLevel;

        /// <summary>
        /// Field widths used to advance the write offset. m_nSizeOfByte also copies only the first
        /// byte of the two-byte array BitConverter.GetBytes returns for a char, which on a
        /// little-endian host is the character's low byte, so 'W' goes out as a single byte.
        /// </summary>
        private const int m_nSizeOfByte = sizeof(byte);
        private const int m_nSizeOfUInt16 = sizeof(UInt16);
        private const int m_nSizeOfUInt32 = sizeof(UInt32);

        /// <summary>
        /// Written into nCommState when a reply's BCC does not match the recomputed one, and on the
        /// download error path when the device returns code 0xFE.
        /// </summary>
        private const int CHECKSUM_FAIL_STATE = -254;

        public Key(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }

        /// <summary>
        /// Dispatches on WorkType, read from the concrete Client or Port. With any other connection
        /// kind or work type no case matches, so null is returned and nResult keeps the value the
        /// caller passed in.
        /// </summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData,
            ref int nResult)
        {
            byte[] ret = null;

            int work_type = 0;

            if (scaleConnect.GetKind() == (int)CONNECT.ETHERNET)
                work_type = ((Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == (int)CONNECT.SERIAL)
                work_type = ((Port)scaleConnect).WorkType;


            switch (work_type)
            {
                case (int)WORK_TYPE.DATA_DOWNLOAD:
                    ret = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)WORK_TYPE.DATA_UPLOAD:
                    ret = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Same dispatch as MakePacket, for incoming bytes. scaleConnect is passed by ref because
        /// the interpreters read and update the receive buffer and size counters held on the
        /// connection object.
        /// </summary>
        public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize,
            ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData ret = null;

            int work_type = 0;

            if (scaleConnect.GetKind() == (int)CONNECT.ETHERNET)
                work_type = ((Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == (int)CONNECT.SERIAL)
                work_type = ((Port)scaleConnect).WorkType;

            switch (work_type)
            {
                case (int)WORK_TYPE.DATA_DOWNLOAD:
                    ret = Interprete4Dowlnoad(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect,
                        ref nResult, ref nCommState);
                    break;
                case (int)WORK_TYPE.DATA_UPLOAD:
                    ret = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect,
                        ref nResult, ref nCommState);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Builds the write request for one department. Traced offsets: 0-1 command letters, 2-5
        /// send count, 6 ',', 7-8 type, 9 ':', 10-11 dept, 12-13 sub size, 14-589 entries, 590 ':',
        /// 591 BCC and 592 terminator, 593 bytes in all. That total equals the 580 written at
        /// offset 7 plus the 10 header and 3 trailing bytes that CheckRecvPacket adds to the length
        /// field.
        /// </summary>
        public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData,
            ref int nResult)
        {
            byte[] ret = null;
            // Scratch buffer. The 593-byte request fits, and only the written prefix is copied
            // into ret.
            byte[] temp = new byte[4096];
            const int MAX_KEY_ITEM = 72;

            UInt32 deptNo = 0;
            int nSize = 0;
            int nSendOffset = 0;
            int subSize = 0;

            #region Do Check Error
            GaltaVia.Data.Structure.Key key = (GaltaVia.Data.Structure.Key)sendData;

            deptNo = key.nNo;
            // GetSubData's return value becomes the 2-byte field at offsets 12-13.
            subSize = key.GetSubData();

            // A department number below 1 is rejected before anything is built, and ret is still
            // null.
            if (key.nNo < 1)
            {
                nResult = (int)ERROR.NO_EXSIT_DEPARTMENT;
                return ret;
            }
            #endregion

            #region Make Temp Buffer
            // STX
            System.Buffer.BlockCopy(BitConverter.GetBytes('W'), 0, temp, nSendOffset, m_nSizeOfByte);
            nSendOffset += m_nSizeOfByte;

            // STX
            System.Buffer.BlockCopy(BitConverter.GetBytes('K'), 0, temp, nSendOffset, m_nSizeOfByte);
            nSendOffset += m_nSizeOfByte;

            // SENDCOUNT (00000000)
            UInt32 uiSendCount = 0;
            nSize = sizeof(UInt32);
            System.Buffer.BlockCopy(BitConverter.GetBytes(uiSendCount), 0, temp, nSendOffset, nSize);
            nSendOffset += nSize;

            // DELIMITER (,)
            System.Buffer.BlockCopy(BitConverter.GetBytes(','), 0, temp, nSendOffset, m_nSizeOfByte);
            nSendOffset += m_nSizeOfByte;

            // TYPE
            UInt16 uiType = 580; // (2byte)
            nSize = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(BitConverter.GetBytes(uiType), 0, temp, nSendOffset, nSize);
            nSendOffset += nSize;

            // DELIMITER (:)
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, temp, nSendOffset, m_nSizeOfByte);
            nSendOffset += m_nSizeOfByte;

            // DEPT
            nSize = m_nSizeOfUInt16;    // 2bytes
            // deptNo and subSize are wider than 2 bytes, but only the first two bytes of their
            // BitConverter arrays are copied, which are the low 16 bits on a little-endian host.
            // Larger values are cut to those 16 bits.
            System.Buffer.BlockCopy(BitConverter.GetBytes(deptNo), 0, temp, nSendOffset, nSize);
            nSendOffset += nSize;

            // SUB DATA
            nSize = m_nSizeOfUInt16;    // 2bytes
            System.Buffer.BlockCopy(BitConverter.GetBytes(subSize), 0, temp, nSendOffset, nSize);
            nSendOffset += nSize;

            // DATA - Entry
            nSize = m_nSizeOfUInt32;
            // Slots 0 to 71 of page 0 and then of page 1 are all read, so both arrPlu arrays must
            // hold at least 72 elements. A shorter array throws at the index.
            for (int i = 0; i < MAX_KEY_ITEM; i++)
            {
                System.Buffer.BlockCopy(BitConverter.GetBytes(key.arrPLUCategory[0].arrPLUPage[0].arrPlu[i]),
                    0, temp, nSendOffset, nSize);
                nSendOffset += 4;
            }
            for (int i = 0; i < MAX_KEY_ITEM; i++)
            {
                System.Buffer.BlockCopy(BitConverter.GetBytes(key.arrPLUCategory[0].arrPLUPage[1].arrPlu[i]),
                    0, temp, nSendOffset, nSize);
                nSendOffset += 4;
            }

            // DELIMITER (:)
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, temp, nSendOffset, m_nSizeOfByte);
            nSendOffset += m_nSizeOfByte;
            #endregion

            #region make packet
            int nlen = 0;
            nlen = nSendOffset;
            // Checksum - BCC (Ox02 ~ LEN)
            temp[nSendOffset] = Zaldetor.CHECKSUM.GetBccSum(temp, 2, nlen);
            nSendOffset++;
            // ETD
            temp[nSendOffset] = 0x0D;
            nSendOffset++;
            #endregion

            // ret is always null at this point, so the result is sized to exactly the bytes
            // written.
            if (ret == null)
                ret = new byte[nSendOffset];

            System.Buffer.BlockCopy(temp, 0, ret, 0, nSendOffset);
            nResult = (int)RES.DONE;

            return ret;
        }

        /// <summary>
        /// Builds the read request for one department. Offsets: 0-1 command letters, 2-5 send
        /// count, 6 ',', 7-8 the constant 4, 9 ':', 10-11 dept, 12-13 the value from GetSubData, 14
        /// ':', 15 BCC and 16 terminator, 17 bytes in all. Unlike Make4Download, it does not reject
        /// a department number below 1.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData,
            ref int nResult)
        {
            byte[] ret = null;
            byte[] temp = new byte[4096];

            int nSize = 0;
            int nSendOffset = 0;
            int subSize = 0;

            GaltaVia.Data.Structure.Key key = (GaltaVia.Data.Structure.Key)sendData;

            #region Make Temp Buffer
            subSize = key.GetSubData();

            // STX
            System.Buffer.BlockCopy(BitConverter.GetBytes('R'), 0, temp, nSendOffset, m_nSizeOfByte);
            nSendOffset += m_nSizeOfByte;

            // STX
            System.Buffer.BlockCopy(BitConverter.GetBytes('K'), 0, temp, nSendOffset, m_nSizeOfByte);
            nSendOffset += m_nSizeOfByte;

            // SENDCOUNT (00000000)
            UInt32 uiSendCount = 0;
            nSize = sizeof(UInt32);
            System.Buffer.BlockCopy(BitConverter.GetBytes(uiSendCount), 0, temp, nSendOffset, nSize);
            nSendOffset += nSize;

            // DELIMITER (,)
            System.Buffer.BlockCopy(BitConverter.GetBytes(','), 0, temp, nSendOffset, m_nSizeOfByte);
            nSendOffset += m_nSizeOfByte;

            // SUB DATA
            UInt16 uiSubSize = 4; // (2byte),
            nSize = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(BitConverter.GetBytes(uiSubSize), 0, temp, nSendOffset, nSize);
            nSendOffset += nSize;

            // DELIMITER (:)
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, temp, nSendOffset, m_nSizeOfByte);
            nSendOffset += m_nSizeOfByte;

            // DEPT
            UInt32 deptNo = key.nNo;
            nSize = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(BitConverter.GetBytes(deptNo), 0, temp, nSendOffset, nSize);
            nSendOffset += nSize;

            // ADD
            nSize = m_nSizeOfUInt16;    // 2bytes
            System.Buffer.BlockCopy(BitConverter.GetBytes(subSize), 0, temp, nSendOffset, nSize);
            nSendOffset += nSize;

            // DELIMITER (:)
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, temp, nSendOffset, m_nSizeOfByte);
            nSendOffset += m_nSizeOfByte;
            #endregion

            #region make packet
            // Checksum - BCC (Ox02 ~ LEN)
            int nlen = 0;
            nlen = nSendOffset;
            // With nlen = 15, the third argument is 13, and the checksum again starts at offset 2.
            temp[nSendOffset] = Zaldetor.CHECKSUM.GetBccSum(temp, 2, nlen - 2);
            nSendOffset++;
            // ETD
            temp[nSendOffset] = 0x0D;
            nSendOffset++;
            #endregion

            if (ret == null)
                ret = new byte[nSendOffset];

            System.Buffer.BlockCopy(temp, 0, ret, 0, nSendOffset);
            if (ret.Length != 0)
                nResult = (int)RES.DONE;
            else
                nResult = (int)RES.NOT;

            return ret;
        }

        /// <summary>
        /// Parses the device's reply to a download request. CheckRecvPacket first merges
        /// btNowBuffer into the connection's buffer, and parsing then uses that accumulated buffer
        /// and size. A 'G','K' reply with a valid BCC sets key.nNo to 1 and nCommState to RES.DONE.
        /// Every other outcome that reaches parsing sets nNo to 0 and puts the failure in
        /// nCommState.
        /// </summary>
        public IData Interprete4Dowlnoad(int nLanguage, byte[] btNowBuffer, int nNowSize,
            ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Key key = new GaltaVia.Data.Structure.Key();

            #region Recv Data
            // An empty call counts as a missing response. Only nCommState and nNo are set, and
            // nResult keeps its incoming value.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = (int)ERROR.NO_EXIST_RESPONSE;         // -97

                key.nNo = 0;
                return key;
            }

            // CheckRecvPacket returns something other than RES.DONE until the whole packet has
            // arrived. In that case the partial count is logged and the key is returned with nNo
            // as its constructor left it.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)RES.DONE)   // 1
            {
                int nCurSize = scaleConnect.GetKind() == (int)CONNECT.ETHERNET
                    ? ((Client)scaleConnect).m_nRecvCurSize
                    : ((Port)scaleConnect).m_nRecvCurSize;
                string debugMsg = string.Format("packet count:{0}", nCurSize);
                System.Diagnostics.Debug.WriteLine(debugMsg);

                return key;
            }

            byte btChecksum;

            byte[] recvData = null;
            
            int recvSize = 0;

            #region Get Receive Data
            if (scaleConnect.GetKind() == (int)CONNECT.ETHERNET)
            {
                recvSize = ((Client)scaleConnect).m_nRecvCurSize;
                recvData = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)CONNECT.SERIAL)
            {
                recvSize = ((Port)scaleConnect).m_nRecvCurSize;
                recvData = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            #endregion
            
            int len = 0;
            if (recvData[0] == 'G' && recvData[1] == 'K')
            {
                // BCC is recomputed from offset 2 with recvSize - 4 and compared with the byte
                // before the last, which leaves the final byte as the terminator. For a 593-byte
                // reply the checksum byte is at index 591.
                btChecksum = Zaldetor.CHECKSUM.GetBccSum(recvData, 2, recvSize - 4);

                if ((recvData[recvSize - 2] & 0xFF) == btChecksum)
                {
                    nCommState = (int)RES.DONE;

                    key.nNo = 1;
                    key.GetSubData();
                }
                else
                {
                    // nResult is set to DONE even on failure, so the caller treats the packet as
                    // consumed and reads the failure from nCommState.
                    nCommState = CHECKSUM_FAIL_STATE;
                    key.nNo = 0;
                    nResult = (int)RES.DONE;
                }
            }
            else // 에러
            {
                bool isNakErr = true;
                // Any other first byte is treated as an error reply. If the 2-byte length at
                // offset 7 is 5, the error code is the byte at offset 14; with any other length
                // the code is NAK_NOT_EXIST_ERR.
                len = System.BitConverter.ToUInt16(recvData, 7);
                if (len != 5)
                    isNakErr = false;

                int src = 0;
                if (isNakErr == false)
                    src = (int)ERROR.NAK_NOT_EXIST_ERR;    // -84 ErrCode = 54h
                else
                    src = recvData[14];
                // Three device codes are mapped: 0x99 and 0x95 to ERROR values, and 0xFE to the
                // checksum state. Anything else, including NAK_NOT_EXIST_ERR, passes through
                // unchanged. Example: length 5 and byte 14 = 0x95 give ERROR.DATA_FULL.
                switch (src)
                {
                    case 0x99:
                        nCommState = (int)ERROR.CHILD_ERR;   // -89
                        break;
                    case 0x95:
                        nCommState = (int)ERROR.DATA_FULL; // -95
                        break;
                    case 0xFE:
                        nCommState = CHECKSUM_FAIL_STATE;
                        break;
                    default:
                        nCommState = src;
                        break;
                }

                key.nNo = 0;
                nResult = (int)RES.DONE;
            }
            #endregion

            return key;
        }

        /// <summary>
        /// Parses the reply to an upload request. It writes the entries into the Key object held in
        /// the connection's TempData.arrData[0], so that pending object is filled in place and then
        /// returned. While the packet is still incomplete it returns null.
        /// </summary>
        public IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize,
            ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Key key = null;
            byte btChecksum = 0;
            ushort len = 0;
            const int MAX_CHILD_ACK = 72;

            #region Check Recv Packet
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)RES.DONE)   // 1
            {
                return key;
            }
            #endregion

            byte[] recvData = null;
            IData data = null;
            int recvSize = 0;

            #region Get Receive Data
            if (scaleConnect.GetKind() == (int)CONNECT.ETHERNET)
            {
                recvSize = ((Client)scaleConnect).m_nRecvCurSize;
                recvData = ((Client)scaleConnect).m_arrRecvBuffer;
                data = ((Client)scaleConnect).TempData.arrData[0];
            }
            else if (scaleConnect.GetKind() == (int)CONNECT.SERIAL)
            {
                recvSize = ((Port)scaleConnect).m_nRecvCurSize;
                recvData = ((Port)scaleConnect).m_arrRecvBuffer;
                data = ((Port)scaleConnect).TempData.arrData[0];
            }
            #endregion

            key = (GaltaVia.Data.Structure.Key)data;
            int idx = 0;

            #region Make Packet
            // A reply starting with 'W' has its BCC checked the same way as a download reply. Any
            // other first byte is treated as an error reply.
            if (recvData[0] == 'W')  // 'W', 0x57
            {
                len = System.BitConverter.ToUInt16(recvData, 7);
                btChecksum = Zaldetor.CHECKSUM.GetBccSum(recvData, 2, recvSize - 4);

                if ((recvData[recvSize - 2] & 0xFF) == btChecksum)
                {
                    if (recvData[1] == 'K')
                    {
                        // The reply layout mirrors the download request: the dept number at
                        // offsets 10-11, two bytes skipped at 12-13, then the entries from offset
                        // 14.
                        idx = 10;
                        key.nNo = System.BitConverter.ToUInt16(recvData, idx);
                        idx += 2;
                        key.GetSubData();
                        idx += 2;
                        // Each loop stops after 72 entries or when fewer than 4 bytes remain
                        // before recvSize. A short reply therefore fills only a prefix of a page
                        // and leaves later slots unchanged. With recvSize 593 both pages fill, and
                        // the last entry ends just before offset 590.
                        for (int i = 0; i < MAX_CHILD_ACK && idx + m_nSizeOfUInt32 <= recvSize; i++)
                        {
                            key.arrPLUCategory[0].arrPLUPage[0].arrPlu[i] = System.BitConverter.ToUInt32(recvData, idx);
                            idx += 4;
                        }
                        for (int i = 0; i < MAX_CHILD_ACK && idx + m_nSizeOfUInt32 <= recvSize; i++)
                        {
                            key.arrPLUCategory[0].arrPLUPage[1].arrPlu[i] = System.BitConverter.ToUInt32(recvData, idx);
                            idx += 4;
                        }

                        nCommState = (int)RES.DONE;
                    }

                    nCommState = (int)RES.DONE;
                }
                else
                {
                    // On a BCC mismatch the key's entries keep their previous values, and nResult
                    // is still DONE.
                    nCommState = CHECKSUM_FAIL_STATE;
                    nResult = (int)RES.DONE;
                }
            }
            else  // 에러
            {
                len = System.BitConverter.ToUInt16(recvData, 7);
                // Unlike the download path, the error byte at offset 14 is negated rather than
                // mapped, so 0x95 becomes -149.
                nCommState = len == 5 ? -(recvData[14]) : (int)ERROR.NAK_NOT_EXIST_ERR;    // -84 ErrCode = 54h  
                key.nNo = 0;
                nResult = (int)RES.DONE;
            }
            #endregion

            return key;
        }

        #region Etc Function
        /// <summary>
        /// Accumulates fragments and decides whether a full packet is present. It returns RES.NOT
        /// after discarding everything when a fragment would overflow or the first byte is wrong.
        /// It returns RES.DONE once recvSize reaches the expected size, and otherwise the initial
        /// 8. Example: a reply with length 580 read as 300 then 293 bytes. The first call stores
        /// 300, sets expectSize to 593 and returns 8; the second appends to reach 593 and returns
        /// DONE.
        /// </summary>
        private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nRes = 8;
            int recvSize = 0;
            int expectSize = 0;
            int work_type = 0;
            byte[] recvData = null;
            // Bytes counted before the payload when the length field is turned into a total size.
            int sumLen = 10;        // header length


            #region Get Receive Data
            if (scaleConnect.GetKind() == (int)CONNECT.ETHERNET)
            {
                recvSize = ((Client)scaleConnect).m_nRecvCurSize;
                expectSize = ((Client)scaleConnect).m_nRecvExpectSize;
                work_type = ((Client)scaleConnect).WorkType;
                recvData = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)CONNECT.SERIAL)
            {
                recvSize = ((Port)scaleConnect).m_nRecvCurSize;
                expectSize = ((Port)scaleConnect).m_nRecvExpectSize;
                work_type = ((Port)scaleConnect).WorkType;
                recvData = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            #endregion

            #region Receive Recv Data
            // A fragment larger than the array it came in, or larger than the space left after the
            // bytes already stored, resets the accumulated state on the connection instead of
            // being copied.
            if (nRecvSize > 0 &&
                (btRecvBuffer == null || nRecvSize > btRecvBuffer.Length ||
                 nRecvSize > recvData.Length - (recvSize > 0 ? recvSize : 0)))
            {
                if (scaleConnect.GetKind() == (int)CONNECT.ETHERNET)
                {
                    Array.Clear(recvData, 0, recvData.Length);
                    ((Client)scaleConnect).m_nRecvCurSize = 0;
                    ((Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == (int)CONNECT.SERIAL)
                {
                    Array.Clear(recvData, 0, recvData.Length);
                    ((Port)scaleConnect).m_nRecvCurSize = 0;
                    ((Port)scaleConnect).m_nRecvExpectSize = 0;
                }

                return (int)RES.NOT;
            }

            // If bytes are already held, the fragment is appended. Otherwise the buffer is cleared
            // and the fragment starts a new packet at offset 0. A call with no bytes returns 8
            // without touching any state.
            if (recvSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, recvData, recvSize, nRecvSize);
                recvSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(recvData, 0, recvData.Length);
                Array.Copy(btRecvBuffer, 0, recvData, 0, nRecvSize);
                recvSize = nRecvSize;
            }
            else
            {
                return nRes;
            }

            if (scaleConnect.GetKind() == (int)CONNECT.ETHERNET)
                ((Client)scaleConnect).m_nRecvCurSize = recvSize;
            else if (scaleConnect.GetKind() == (int)CONNECT.SERIAL)
                ((Port)scaleConnect).m_nRecvCurSize = recvSize;
            #endregion

            #region Check - Start Packet
            // The header is examined only once: when no size is expected yet and more than 10
            // bytes are in, so offsets 7-8 can be read. After expectSize is stored, later
            // fragments skip this block.
            if (expectSize == 0 && recvSize > sumLen)
            {
                if (work_type == (int)WORK_TYPE.DATA_UPLOAD ||
                    work_type == (int)WORK_TYPE.DATA_UPLOAD_ERR ||
                    work_type == (int)WORK_TYPE.DATA_UPLOAD_TEST)
                {
                    // Upload work types accept 'W' or 0x4E as the first byte, and all other work
                    // types accept 'G' or 0x4E. Any other first byte drops the buffer.
                    if (recvData[0] != 'W' &&
                        recvData[0] != 0x4E)
                    {
                        if (scaleConnect.GetKind() == (int)CONNECT.ETHERNET)
                        {
                            Array.Clear(recvData, 0, recvData.Length);
                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)CONNECT.SERIAL)
                        {
                            Array.Clear(recvData, 0, recvData.Length);
                            ((Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Port)scaleConnect).m_nRecvExpectSize = 0;
                        }

                        return (int)RES.NOT;
                    }
                }
                else
                {
                    if (recvData[0] != 'G' &&
                        recvData[0] != 0x4E)
                    {
                        if (scaleConnect.GetKind() == (int)CONNECT.ETHERNET)
                        {
                            Array.Clear(recvData, 0, recvData.Length);
                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)CONNECT.SERIAL)
                        {
                            Array.Clear(recvData, 0, recvData.Length);
                            ((Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Port)scaleConnect).m_nRecvExpectSize = 0;
                        }

                        return (int)RES.NOT;
                    }
                }

                // Bytes after the payload. Together with sumLen, 13 is added to the length field.
                int checksumLen = 3;    // K 0x03

                UInt16 dataLen = 0;
                // The data length is read as a UInt16 at offset 7, as the interpret methods do.
                dataLen = System.BitConverter.ToUInt16(recvData, 7);

                if ((work_type == (int)WORK_TYPE.DATA_UPLOAD ||
                    work_type == (int)WORK_TYPE.DATA_UPLOAD_ERR ||
                    work_type == (int)WORK_TYPE.DATA_UPLOAD_TEST) &&
                    recvData[0] == 'W' &&
                    recvData[1] == 'K')   // 정상일경우
                {
                    // For a normal upload reply the expected size is 580 when the data length
                    // exceeds it, otherwise the data length plus header and trailing bytes.
                    if (dataLen > 580)
                    {
                        expectSize = 580;
                    }
                    else
                    {
                        expectSize = dataLen + sumLen + checksumLen;
                    }
                }
                else
                {
                    // Covers error replies and all non-upload work types. For example, a length of
                    // 5 expects 18 bytes.
                    expectSize = dataLen + sumLen + checksumLen;
                }

                // Stored on the connection so the next call skips the header check and compares
                // against this size.
                if (scaleConnect.GetKind() == (int)CONNECT.ETHERNET)
                    ((Client)scaleConnect).m_nRecvExpectSize = expectSize;
                else if (scaleConnect.GetKind() == (int)CONNECT.SERIAL)
                    ((Port)scaleConnect).m_nRecvExpectSize = expectSize;
            }
            #endregion

            // An expected size of 0 means the header has not been read yet, so a buffer of 10
            // bytes or fewer never counts as complete.
            if (recvSize >= expectSize && expectSize > 0)
                nRes = (int)RES.DONE;

            return nRes;
        }
        #endregion Etc Function
    }
}
