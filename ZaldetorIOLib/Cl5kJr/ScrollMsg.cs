/*
 * Builds and parses the scroll-message packets exchanged with a scale over an Ethernet client or a
 * serial port, for writing, reading and deleting one numbered message. MakePacket and RecvPacket
 * choose the builder or interpreter from the work type held on the connection, which they reach by
 * casting IConnect to the concrete class for its kind. Replies arrive in chunks. Each interpreter
 * first runs CheckRecvPacket, which merges the chunk into the connection's receive buffer and
 * length fields, and only then reads the whole reply from that shared buffer. Uploads number each
 * request from the connection's multi-send count and write the reply into the backed-up request
 * object, after which RecvPacket remaps the protocol state.
 */
using System;
using System.Text;
using Zaldetor;
using Scale = GaltaVia;
using Ethernet = Zaldetor.Ethernet;
using Serial = Zaldetor.Serial;

namespace Cl5kJr
{
    /// <summary>
    /// State that has to last across calls, such as the partly received packet and its lengths,
    /// lives on the IConnect object rather than on this class.
    /// </summary>
    class ScrollMsg
    {
        int UserLevel = 0;
        /// <summary>
        /// These byte counts serve as copy lengths and index steps. A char field is copied with
        /// m_nSizeOfByte, so only the low byte of BitConverter's two-byte UTF-16 output reaches the
        /// packet, which is the ASCII code for the header letters and separators.
        /// </summary>
        const int m_nSizeOfByte = 1;	        // sizeof(byte)
        const int m_nSizeOfUInt16 = 2;			// sizeof(ushort)
        const int m_nSizeOfUInt32 = 4;			// sizeof(uint)
        /// <summary>
        /// CheckRecvPacket treats these work-type numbers like WorkType.Upload when it decides
        /// which first byte and which length rule a reply must follow.
        /// </summary>
        const int m_nWorkTypeUploadOne = 2000;
        const int m_nWorkTypeUploadNext = 2001;

        public ScrollMsg(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }

        /// <summary>
        /// If the kind is neither Ethernet nor serial, nWorktype stays 0. When the work type
        /// matches none of the three cases, the method returns null and leaves nResult unchanged.
        /// </summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
        {
            byte[] data = null;
            int nWorktype = 0;
            if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
                nWorktype = (scaleConnect as Ethernet.Client).WorkType;
            else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
                nWorktype = (scaleConnect as Serial.Port).WorkType;

            switch (nWorktype)
            {
                case (int)WorkType.Download:
                    data = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)WorkType.Upload:
                    // An upload request is numbered before it is built, so the record it asks for
                    // is one past the connection's multi-send count.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    data = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)WorkType.DeleteOne:
                    data = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return data;
        }

        /// <summary>
        /// Each call passes only the newly received chunk. The interpreters merge it into the
        /// connection's buffer and report through nResult whether a whole packet is present yet.
        /// </summary>
        public Scale.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Scale.Data.IData data = null;

            int nWorktype = 0;
            if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
                nWorktype = (scaleConnect as Ethernet.Client).WorkType;
            else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
                nWorktype = (scaleConnect as Serial.Port).WorkType;

            switch (nWorktype)
            {
                case (int)WorkType.Download:
                    data = Interprete4Dowlnoad(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)WorkType.Upload:
                    data = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Only the upload path remaps the state afterwards, so a frame ACK or the
                    // end-of-list state seen by Interprete4Upload becomes AckToUpperDevice or
                    // EndOfWork.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case (int)WorkType.DeleteOne:
                    data = Interprete4DeleteOne(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return data;
        }

        /// <summary>
        /// The write goes through the cast reference, so the caller's sendData object itself
        /// changes. For example, CountOnMultiSend 4 gives nNo 5, and a count of 0 asks for record
        /// 1. The sum is cast to ushort, so a count of 65535 wraps to 0.
        /// </summary>
        void SetNextUploadNo(IConnect scaleConnect, ref Scale.Data.IData sendData)
        {
            int nSendCount = 0;
            if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
                nSendCount = (scaleConnect as Ethernet.Client).CountOnMultiSend;
            else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
                nSendCount = (scaleConnect as Serial.Port).CountOnMultiSend;

            (sendData as Scale.Data.Structure.ScrollMsg).nNo = (ushort)(nSendCount + 1);
        }

        /// <summary>
        /// Any state other than the two matched ones passes through unchanged.
        /// </summary>
        int ChangeStateForUploadAll(int nCommState)
        {
            int nState = nCommState;
            switch (nCommState)
            {
                case (int)ProtocolState.frameACK:
                    nState = (int)ProtocolState.AckToUpperDevice;
                    break;
                case (int)ProtocolState.DataCommState_AllItemTransmissionCompleted:
                    nState = (int)ProtocolState.EndOfWork;
                    break;
            }
            return nState;
        }

        /// <summary>
        /// Builds the write packet by offset: 0-1 'W','H'; 2-5 unit number 0; 6 ','; 7-8 info
        /// length 104; 9 ':'; 10-13 record number; 16 use flag; 18-97 message text; 98-113
        /// reserved; 114 ':'; 115 checksum; 116 CR, 117 bytes in all. The 4096-byte work buffer
        /// starts zeroed, so every skipped offset is sent as 0.
        /// </summary>
        public byte[] Make4Download(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
        {
            byte[] arrData = null;
            byte[] arrBuff = null;
            byte[] arrPacket = new byte[4096];
            uint uiData = 0;
            int nSizeOfData = 0;
            int index = 0;

            // 데이타
            Scale.Data.Structure.ScrollMsg msg = (Scale.Data.Structure.ScrollMsg)sendData;
            // No.
            uiData = (uint)msg.nNo;

            // Record 0 is rejected before anything is built. The method returns null with
            // NoNoInFile, so callers must check for a null packet.
            if (msg.nNo < 1)
            {
                nResult = (int)Scale.Data.Result.NoNoInFile;
                return arrData;
            }

            // Header   ------------------------------------------------------------------------
            Buffer.BlockCopy(BitConverter.GetBytes('W'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;
            Buffer.BlockCopy(BitConverter.GetBytes('H'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;

            // Unit number -----------------------------------------------------------------------
            int nUnitNumber = 0;
            nSizeOfData = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nUnitNumber), 0, arrPacket, index, nSizeOfData);
            index += nSizeOfData;

            // Reserved ---------------------------------------------------------------------
            Buffer.BlockCopy(BitConverter.GetBytes(','), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;

            // 정보 길이 -----------------------------------------------------------------------
            int LengthOfInfo = 104;
            nSizeOfData = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)LengthOfInfo), 0, arrPacket, index, nSizeOfData);
            index += nSizeOfData;

            // Seperator
            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;

            // Data
            nSizeOfData = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(uiData), 0, arrPacket, index, nSizeOfData);
            index += nSizeOfData;

            // Offsets 14 and 15 stay zero.
            index++;
            index++;

            // BitConverter writes a bool as one byte, 1 for true and 0 for false, and the
            // following step leaves offset 17 at zero.
            Buffer.BlockCopy(BitConverter.GetBytes(msg.blUse), 0, arrPacket, index, 1);
            index++;
            index++;

            if (arrBuff != null)
            {
                Array.Clear(arrBuff, 0, arrBuff.Length);
                arrBuff = null;
            }
            // The text field is fixed at 80 bytes in the code page chosen by nLanguage. A longer
            // encoding is cut to 80 bytes with byte 79 forced to 0, so at most 79 text bytes go
            // out. A shorter one is followed by zeros, and a null message sends 80 zeros. index
            // advances by 80 in every case, so later offsets never move.
            nSizeOfData = 80;
            if (msg.strMessage != null)
            {
                arrBuff = Scale.Language.GetBufferAsCodePage(msg.strMessage, nLanguage);
                if (arrBuff.Length >= nSizeOfData)
                {
                    arrBuff[79] = 0;
                    Buffer.BlockCopy(arrBuff, 0, arrPacket, index, nSizeOfData);
                }
                else
                    Buffer.BlockCopy(arrBuff, 0, arrPacket, index, arrBuff.Length);
            }
            index += nSizeOfData;

            // Reserved --------
            index += 4;
            index += 3;
            index += 3;
            index += 3;
            index += 3;

            // Seperator
            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;


            // sum
            nSizeOfData = index;           // data 크기
            arrPacket[index] = CHECKSUM.GetBccSum(arrPacket, 2, nSizeOfData);         // checksum
            index++;

            arrPacket[index] = 13;         // CR
            index++;

            // Only the filled prefix of the work buffer is copied out, so the returned array is
            // exactly index bytes long.
            if (arrData == null)
                arrData = new byte[index];

            Buffer.BlockCopy(arrPacket, 0, arrData, 0, index);

            nResult = (int)Scale.Data.Result.Sucess;

            return arrData;
        }

        /// <summary>
        /// Builds the read request: 'R','H', unit number 0, ',', info length 4, ':', the record
        /// number at offsets 10-13, ':' at 14, the checksum at 15 and CR at 16, 17 bytes in all.
        /// Unlike the write and delete builders it does not check for record 0, because MakePacket
        /// has already set nNo from the multi-send count.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
        {
            byte[] arrData = null;
            byte[] arrPacket = new byte[4096];
            int nSizeOfData = 0;
            int index = 0;

            // 데이타
            Scale.Data.Structure.ScrollMsg msg = (Scale.Data.Structure.ScrollMsg)sendData;

            // Header   ------------------------------------------------------------------------
            Buffer.BlockCopy(BitConverter.GetBytes('R'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;
            Buffer.BlockCopy(BitConverter.GetBytes('H'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;

            // Unit number -----------------------------------------------------------------------
            int nUnitNumber = 0;
            nSizeOfData = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes((UInt32)nUnitNumber), 0, arrPacket, index, nSizeOfData);
            index += nSizeOfData;

            // Reserved ---------------------------------------------------------------------
            Buffer.BlockCopy(BitConverter.GetBytes(','), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;

            // FromPacketInfo -----------------------------------------------------------------------
            int nFromPacketInfo = 4;
            nSizeOfData = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nFromPacketInfo), 0, arrPacket, index, nSizeOfData);
            index += nSizeOfData;

            // Seperator
            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;

            // Data
            UInt32 uiData = msg.nNo;
            nSizeOfData = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(uiData), 0, arrPacket, index, nSizeOfData);
            index += nSizeOfData;

            // Seperator
            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;

            // sum
            nSizeOfData = index;           // data 크기
            // The size argument here is index minus 2, which is 13 for the 15 bytes written so
            // far.
            arrPacket[index] = CHECKSUM.GetBccSum(arrPacket, 2, nSizeOfData - 2);         // checksum
            index++;

            arrPacket[index] = 13;         // CR
            index++;

            if (arrData == null)
                arrData = new byte[index];

            Buffer.BlockCopy(arrPacket, 0, arrData, 0, index);

            if (arrData.Length == 0)
                nResult = (int)Scale.Data.Result.Fail;
            else
                nResult = (int)Scale.Data.Result.Sucess;


            return arrData;
        }

        /// <summary>
        /// Builds the delete request. It uses the same 'W','H' header as Make4Download but
        /// announces an info length of 4 and carries only the record number at offsets 10-13,
        /// giving 17 bytes with the checksum and CR.
        /// </summary>
        public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
        {
            byte[] arrData = null;
            byte[] arrPacket = new byte[4096];
            uint uiData = 0;
            int nSizeOfData = 0;
            int index = 0;

            // 데이타
            Scale.Data.Structure.ScrollMsg msg = (Scale.Data.Structure.ScrollMsg)sendData;
            // No.
            if (msg.nNo < 1)
            {
                nResult = (int)Scale.Data.Result.NoNoInFile;
                return arrData;
            }

            uiData = (uint)msg.nNo;

            // Header   ------------------------------------------------------------------------
            Buffer.BlockCopy(BitConverter.GetBytes('W'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;
            Buffer.BlockCopy(BitConverter.GetBytes('H'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;

            // Unit number -----------------------------------------------------------------------
            int nUnitNumber = 0;
            nSizeOfData = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nUnitNumber), 0, arrPacket, index, nSizeOfData);
            index += nSizeOfData;

            // Reserved ---------------------------------------------------------------------
            Buffer.BlockCopy(BitConverter.GetBytes(','), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;

            // 정보 길이 -----------------------------------------------------------------------
            int LengthOfInfo = 4;
            nSizeOfData = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)LengthOfInfo), 0, arrPacket, index, nSizeOfData);
            index += nSizeOfData;

            // Seperator
            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;

            // Data
            nSizeOfData = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(uiData), 0, arrPacket, index, nSizeOfData);
            index += nSizeOfData;

            // Seperator
            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrPacket, index, m_nSizeOfByte);
            index += m_nSizeOfByte;

            // sum
            nSizeOfData = index;           // data 크기
            // The full 15-byte index is passed as the size argument here.
            arrPacket[index] = CHECKSUM.GetBccSum(arrPacket, 2, nSizeOfData);         // checksum
            index++;

            arrPacket[index] = 13;         // CR
            index++;

            if (arrData == null)
                arrData = new byte[index];
            Buffer.BlockCopy(arrPacket, 0, arrData, 0, index);

            nResult = (int)Scale.Data.Result.Sucess;

            return arrData;
        }


        /// <summary>
        /// Reports the outcome of a write through msg.nNo: 1 only when a 'GH' reply with a matching
        /// checksum arrived, and 0 otherwise, with the detail left in nCommState. The reply is read
        /// from the connection's accumulated buffer, not from btNowBuffer, because CheckRecvPacket
        /// has merged the chunk there.
        /// </summary>
        public Scale.Data.IData Interprete4Dowlnoad(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Scale.Data.Structure.ScrollMsg msg = new Scale.Data.Structure.ScrollMsg();

            // On an empty chunk nResult keeps whatever value it came in with, and only the state
            // signals the failure.
            if (btNowBuffer == null || nNowSize == 0)
            { // recvData가 null이면 return
                nCommState = (int)ProtocolState.DataCommState_PCSendingFailure;
                msg.nNo = 0;
                return msg;
            }

            // Until the whole reply is in, the fresh msg is returned and nResult is not
            // SuccessRead, so the caller keeps receiving.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)ReadPacket.SuccessRead)
            {
                return msg;
            }

            byte[] btTempRecvBuffer = null;
            int nTempRecvSize = 0;
            byte byCheckSumTest = 0;

            if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
            {
                nTempRecvSize = (scaleConnect as Ethernet.Client).m_nRecvCurSize;
                btTempRecvBuffer = (scaleConnect as Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
            {
                nTempRecvSize = (scaleConnect as Serial.Port).m_nRecvCurSize;
                btTempRecvBuffer = (scaleConnect as Serial.Port).m_arrRecvBuffer;
            }

            // Response
            if (btTempRecvBuffer[0] == 'G' && btTempRecvBuffer[1] == 'H')
            {
                // The checksum byte sits just before the final byte, at size-2. The BCC is taken
                // from offset 2 with size-4 as the length argument. On a mismatch nResult is still
                // set to SuccessRead, so the caller stops waiting and acts on the error state.
                byCheckSumTest = CHECKSUM.GetBccSum(btTempRecvBuffer, 2, nTempRecvSize - 4);
                if ((btTempRecvBuffer[nTempRecvSize - 2] & 0xFF) == byCheckSumTest)
                {
                    nCommState = (int)ProtocolState.SuccessReceived;
                    msg.nNo = 1;
                }
                else
                {
                    nCommState = (int)ProtocolState.Recvchecksum_Error;
                    msg.nNo = 0;
                    nResult = (int)ReadPacket.SuccessRead;
                }
            }
            else
            {
                // Response Fail
                // 한쪽만 통신되는 경우 Error msg 로 처리 
                ushort TempPacketResultID = 0;
                // Any other reply counts as an error. The two bytes at offset 7 are its info
                // length, and when that length is 5 the code is taken from offset 14, the fifth
                // data byte. Any other length gives -84.
                int Temperrormsg = 0;
                TempPacketResultID = System.BitConverter.ToUInt16(btTempRecvBuffer, 7);

                if (TempPacketResultID == 5)
                    Temperrormsg = btTempRecvBuffer[14];
                else
                    Temperrormsg = -84;

                // Codes become nCommState as follows: 0x99 gives -89, 0x95 gives -95 and 254 gives
                // -254. Any other value is used as it is, so -84 stays -84 and a code of 0x10
                // gives 16.
                switch (Temperrormsg)
                {
                    case 0x99:
                        nCommState = -89;
                        break;
                    case 0x95:
                        nCommState = -95;
                        break;
                    default:
                        if (Temperrormsg == 254)  // nCommState == 0xFE: -254
                            nCommState = -254;
                        else
                            nCommState = Temperrormsg;
                        break;
                }
                // Forcing SuccessRead makes an error reply end the exchange the same way a good
                // reply does.
                msg.nNo = 0;
                nResult = (int)ReadPacket.SuccessRead;
            }
            return msg;
        }

        /// <summary>
        /// Parses a read reply into the request object kept as BackupSendData.arrData[0] on the
        /// connection, so the returned msg is that same object with its fields overwritten. It
        /// returns null, not an empty message, while the packet is incomplete. An empty chunk goes
        /// through CheckRecvPacket, which returns its default 0x08.
        /// </summary>
        public Scale.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Scale.Data.IData data = null;
            Scale.Data.Structure.ScrollMsg msg = null;
            byte byCheckSumTest = 0;
            uint nTempPacketInfo = 0;
            ushort nTempPacketResultID = 0;
            byte[] arrBuff = null;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)ReadPacket.SuccessRead)
                return msg;

            byte[] arrPacket = null;
            int nRecevedSize = 0;
            if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
            {
                nRecevedSize = (scaleConnect as Ethernet.Client).m_nRecvCurSize;
                arrPacket = (scaleConnect as Ethernet.Client).m_arrRecvBuffer;
                data = (scaleConnect as Ethernet.Client).BackupSendData.arrData[0];
            }
            else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
            {
                nRecevedSize = (scaleConnect as Serial.Port).m_nRecvCurSize;
                arrPacket = (scaleConnect as Serial.Port).m_arrRecvBuffer;
                data = (scaleConnect as Serial.Port).BackupSendData.arrData[0];
            }

            // msg -----------------------
            msg = (Scale.Data.Structure.ScrollMsg)data;

            int nPri = 0;
            // A reply starting with 'W' carries data. Its checksum uses the same offsets as the
            // write reply: the BCC from offset 2 over size-4, compared with the byte at size-2.
            if (arrPacket[0] == 'W')	//W
            {
                nTempPacketResultID = System.BitConverter.ToUInt16(arrPacket, 7);
                byCheckSumTest = CHECKSUM.GetBccSum(arrPacket, 2, nRecevedSize - 4/*H, Seprator*/);
                if ((arrPacket[nRecevedSize - 2]) == byCheckSumTest)
                {
                    nCommState = (int)ProtocolState.SuccessReceived;
                    // A 'W' reply with a valid checksum whose second byte isn't 'H' keeps
                    // SuccessReceived but fills no fields.
                    if (arrPacket[1] == 'H') // "WH
                    {
                        // Fields are read from the offsets Make4Download writes: the number at
                        // 10-13, the use flag at 16 and 80 text bytes from 18. Convert.ToUInt16
                        // throws OverflowException if the four-byte number exceeds 65535.
                        nTempPacketInfo = System.BitConverter.ToUInt32(arrPacket, 10);
                        msg.nNo = System.Convert.ToUInt16(nTempPacketInfo);
                        nPri = 16;

                        msg.blUse = System.Convert.ToBoolean(arrPacket[nPri]);
                        nPri++;
                        nPri++;

                        arrBuff = new byte[80];

                        // The copy length is clamped to what the receive buffer holds past the
                        // text offset. Trailing NUL padding is trimmed from the decoded text.
                        Array.Copy(arrPacket, nPri, arrBuff, 0, Math.Min(80, Math.Max(0, arrPacket.Length - nPri)));

                        msg.strMessage = Scale.Language.GetUnicodStringOfBuffer(arrBuff, nLanguage).Trim('\0');
                        nPri += 80;

                        // Record number 0 marks the end of the list and 0xFFFF marks a read
                        // failure, and RecvPacket then maps the end marker to EndOfWork. Any other
                        // number keeps SuccessReceived.
                        if (msg.nNo == 0)
                            nCommState = (int)ProtocolState.DataCommState_AllItemTransmissionCompleted;
                        else if (msg.nNo == 0xFFFF)
                            nCommState = (int)ProtocolState.DataCommState_AllItemErrorCanNotRead;
                    }
                }
                else
                {
                    // On a checksum mismatch msg is the backed-up request left unmodified, and
                    // nResult still reads SuccessRead.
                    nCommState = (int)ProtocolState.Recvchecksum_Error;
                    nResult = (int)ReadPacket.SuccessRead;
                }
            }
            else
            {
                // With an info length of 5, the byte at offset 14 is negated into nCommState, so
                // every code ends up negative. For example, 0x99 gives -153 here, where the write
                // and delete paths give -89. Other lengths give -84. Setting msg.nNo to 0 writes
                // into the backed-up request.
                nTempPacketResultID = System.BitConverter.ToUInt16(arrPacket, 7);

                if (nTempPacketResultID == 5)		// ACK 수신에 대한 Respond
                    nCommState = -(arrPacket[14]);	//0xFE = 254
                else
                    nCommState = -84;
                msg.nNo = 0;
                nResult = (int)ReadPacket.SuccessRead;
            }
            return msg;
        }

        /// <summary>
        /// Treats the delete reply the same way Interprete4Dowlnoad treats a write reply: nNo 1 for
        /// a 'GH' reply with a good checksum, 0 otherwise, and the same mapping of error codes into
        /// nCommState.
        /// </summary>
        public Scale.Data.IData Interprete4DeleteOne(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Scale.Data.Structure.ScrollMsg msg = new Scale.Data.Structure.ScrollMsg();

            // An empty chunk leaves nResult untouched here too.
            if (btNowBuffer == null || nNowSize == 0)
            { // recvData가 null이면 return
                nCommState = (int)ProtocolState.DataCommState_PCSendingFailure;
                msg.nNo = 0;
                return msg;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)ReadPacket.SuccessRead)
            {
                return msg;
            }

            byte[] btTempRecvBuffer = null;
            int nTempRecvSize = 0;
            byte byCheckSumTest = 0;
            if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
            {
                nTempRecvSize = (scaleConnect as Ethernet.Client).m_nRecvCurSize;
                btTempRecvBuffer = (scaleConnect as Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
            {
                nTempRecvSize = (scaleConnect as Serial.Port).m_nRecvCurSize;
                btTempRecvBuffer = (scaleConnect as Serial.Port).m_arrRecvBuffer;
            }

            // Response
            if (btTempRecvBuffer[0] == 'G' && btTempRecvBuffer[1] == 'H')
            {
                // The checksum is located and compared as in the write reply, and a mismatch still
                // ends the wait through SuccessRead.
                byCheckSumTest = CHECKSUM.GetBccSum(btTempRecvBuffer, 2, nTempRecvSize - 4);
                if ((btTempRecvBuffer[nTempRecvSize - 2] & 0xFF) == byCheckSumTest)
                {
                    nCommState = (int)ProtocolState.SuccessReceived;
                    msg.nNo = 1;
                }
                else
                {
                    nCommState = (int)ProtocolState.Recvchecksum_Error;
                    msg.nNo = 0;
                    nResult = (int)ReadPacket.SuccessRead;
                }
            }
            else
            {
                // Response Fail
                // 한쪽만 통신되는 경우 Error msg 로 처리 
                ushort TempPacketResultID = 0;
                int Temperrormsg = 0;
                TempPacketResultID = System.BitConverter.ToUInt16(btTempRecvBuffer, 7);

                if (TempPacketResultID == 5)
                    Temperrormsg = btTempRecvBuffer[14];
                else
                    Temperrormsg = -84;

                // 0x99, 0x95 and 254 map to -89, -95 and -254, and any other code passes
                // unchanged.
                switch (Temperrormsg)
                {
                    case 0x99:
                        nCommState = -89;
                        break;
                    case 0x95:
                        nCommState = -95;
                        break;
                    default:
                        if (Temperrormsg == 254)  // nCommState == 0xFE: -254
                            nCommState = -254;
                        else
                            nCommState = Temperrormsg;
                        break;
                }
                msg.nNo = 0;
                nResult = (int)ReadPacket.SuccessRead;
            }
            return msg;
        }

        /// <summary>
        /// Reassembles a reply across calls in the connection's m_arrRecvBuffer. m_nRecvCurSize
        /// holds the number of bytes received so far, and m_nRecvExpectSize holds the total once it
        /// is known, 0 until then. The method returns SuccessRead when the held bytes reach the
        /// total, RmoveBuffer___StartNewPacket after discarding the buffer, and otherwise its
        /// starting value 0x08.
        /// </summary>
        int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nResult = 0x08;

            int nCurLen		//수신된 길이
                = 0;

            int nExpectLen = 0;	// 수신을 기대된 길이

            int nWorktype = 0;

            // 패킷 복원 변수
            byte[] arrPacket = null;

            if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
            {
                nCurLen = (scaleConnect as Ethernet.Client).m_nRecvCurSize;
                nExpectLen = (scaleConnect as Ethernet.Client).m_nRecvExpectSize;
                nWorktype = (scaleConnect as Ethernet.Client).WorkType;
                arrPacket = (scaleConnect as Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
            {
                nCurLen = (scaleConnect as Serial.Port).m_nRecvCurSize;
                nExpectLen = (scaleConnect as Serial.Port).m_nRecvExpectSize;
                nWorktype = (scaleConnect as Serial.Port).WorkType;
                arrPacket = (scaleConnect as Serial.Port).m_arrRecvBuffer;
            }

            // The buffer is discarded if the chunk claims more bytes than its own array holds, if
            // the stored length is negative, or if the chunk would run past the connection buffer.
            // For example, with a 4096-byte buffer, 100 held bytes plus a 4000-byte chunk are
            // discarded.
            if (nRecvSize > 0 && (nRecvSize > btRecvBuffer.Length || nCurLen < 0 || nCurLen + nRecvSize > arrPacket.Length))
            {	// 버퍼 크기를 넘으면 수신 중단...
                if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
                {
                    Array.Clear((scaleConnect as Ethernet.Client).m_arrRecvBuffer, 0, (scaleConnect as Ethernet.Client).m_arrRecvBuffer.Length);
                    (scaleConnect as Ethernet.Client).m_nRecvCurSize = 0;
                    (scaleConnect as Ethernet.Client).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
                {
                    Array.Clear((scaleConnect as Serial.Port).m_arrRecvBuffer, 0, (scaleConnect as Serial.Port).m_arrRecvBuffer.Length);
                    (scaleConnect as Serial.Port).m_nRecvCurSize = 0;
                    (scaleConnect as Serial.Port).m_nRecvExpectSize = 0;
                }
                return (int)ReadPacket.RmoveBuffer___StartNewPacket;
            }

            // A positive stored length means a packet is in progress, so the chunk is appended.
            // Otherwise the chunk starts a new packet in a cleared buffer. A chunk of 0 or fewer
            // bytes returns at once without touching the stored state.
            if (nCurLen > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, arrPacket, nCurLen, nRecvSize);
                nCurLen += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(arrPacket, 0, arrPacket.Length);
                Array.Copy(btRecvBuffer, 0, arrPacket, 0, nRecvSize);
                nCurLen = nRecvSize;
            }
            else
            {
                return nResult;
            }

            // The new length is stored before any validation, so the next call appends after it.
            if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
                (scaleConnect as Ethernet.Client).m_nRecvCurSize = nCurLen;
            else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
                (scaleConnect as Serial.Port).m_nRecvCurSize = nCurLen;

            // The header is examined only while the expected length is still unknown and more than
            // 10 bytes are held, which is enough to reach the length field at offset 7.
            if (nExpectLen == 0 && nCurLen > 10)
            {
                // Upload replies must begin with 'W' or 'N', and every other work type expects 'G'
                // or 'N'. A wrong first byte drops the buffered bytes, so the next chunk starts a
                // new packet.
                if (nWorktype == m_nWorkTypeUploadOne || nWorktype == m_nWorkTypeUploadNext || nWorktype == (int)WorkType.Upload)
                {
                    if (arrPacket[0] != 'W' && arrPacket[0] != 'N')
                    {	// 첫문자가 틀리면 수신 중단...
                        if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
                        {
                            Array.Clear((scaleConnect as Ethernet.Client).m_arrRecvBuffer, 0, (scaleConnect as Ethernet.Client).m_arrRecvBuffer.Length);
                            (scaleConnect as Ethernet.Client).m_nRecvCurSize = 0;
                            (scaleConnect as Ethernet.Client).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
                        {
                            Array.Clear((scaleConnect as Serial.Port).m_arrRecvBuffer, 0, (scaleConnect as Serial.Port).m_arrRecvBuffer.Length);
                            (scaleConnect as Serial.Port).m_nRecvCurSize = 0;
                            (scaleConnect as Serial.Port).m_nRecvExpectSize = 0;
                        }
                        return (int)ReadPacket.RmoveBuffer___StartNewPacket;	//Retry
                    }
                }
                else
                {
                    if (arrPacket[0] != 'G' && arrPacket[0] != 'N')
                    {	// 첫문자가 틀리면 수신 중단...
                        if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
                        {
                            Array.Clear((scaleConnect as Ethernet.Client).m_arrRecvBuffer, 0, (scaleConnect as Ethernet.Client).m_arrRecvBuffer.Length);
                            (scaleConnect as Ethernet.Client).m_nRecvCurSize = 0;
                            (scaleConnect as Ethernet.Client).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
                        {
                            Array.Clear((scaleConnect as Serial.Port).m_arrRecvBuffer, 0, (scaleConnect as Serial.Port).m_arrRecvBuffer.Length);
                            (scaleConnect as Serial.Port).m_nRecvCurSize = 0;
                            (scaleConnect as Serial.Port).m_nRecvExpectSize = 0;
                        }
                        return (int)ReadPacket.RmoveBuffer___StartNewPacket;
                    }
                }

                // The 10 counts header offsets 0-9 before the data. For example, a reply
                // announcing 4 data bytes is expected at 4 + 10 + 3 = 17 bytes, and a 'WH' upload
                // reply announcing 104 at 117, the size Make4Download builds.
                int nLenOfCheck = 3;  // 체크 카운트, CheckSum, CR, LF 3개

                ushort nLengthOfDataInfo = 0;

                // Only the low byte of the two-byte length field at offset 7 is read.
                nLengthOfDataInfo = Convert.ToUInt16(arrPacket[7]);

                if ((nWorktype == m_nWorkTypeUploadOne || nWorktype == m_nWorkTypeUploadNext || nWorktype == (int)WorkType.Upload)
                    && arrPacket[0] == 'W' && arrPacket[1] == 'H')
                {
                    // For an upload "WH" reply, the expected length is capped at 104. Otherwise it
                    // is info length + 10 header bytes + 3, as for other replies.
                    if (nLengthOfDataInfo > 104)
                        nExpectLen = 104;
                    else
                        nExpectLen = nLengthOfDataInfo + 10 + nLenOfCheck;
                }
                else // Ack 수신이다...
                {
                    nExpectLen = nLengthOfDataInfo + 10 + nLenOfCheck;
                }

                // Once the expected length is stored, later calls skip the header checks and only
                // compare sizes.
                if (scaleConnect.GetKind() == (int)CommunicationKind.Ethernet)
                    (scaleConnect as Ethernet.Client).m_nRecvExpectSize = nExpectLen;
                else if (scaleConnect.GetKind() == (int)CommunicationKind.Serial)
                    (scaleConnect as Serial.Port).m_nRecvExpectSize = nExpectLen;
            }

            // A packet is complete once the held bytes reach the expected total, and extra bytes
            // beyond it don't prevent success. The stored sizes are cleared in this method only on
            // the discard paths.
            if (nCurLen >= nExpectLen && nExpectLen > 0)
            { // 수신 개수가 기대길이 보다 크거나 같으면 
                nResult = (int)ReadPacket.SuccessRead;
            }

            return nResult;
        }
    }
}
