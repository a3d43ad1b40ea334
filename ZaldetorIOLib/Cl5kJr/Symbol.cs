/*
 * Builds the byte frames sent to a scale for three symbol jobs and decodes the scale's replies to
 * them: a frame carrying a number and a 10-byte name, a frame reading a record back by number, and
 * a frame carrying a number alone for deletion. MakePacket and RecvPacket read the WorkType of the
 * ScaleDevice behind the connection (kind 1 is a Client, kind 2 a Port) and route to the matching
 * Make4 or Interprete4 method. Replies can arrive in chunks, so each Interprete4 method first
 * hands the chunk to CheckRecvPacket. That method appends it to the device's m_arrRecvBuffer,
 * tracks m_nRecvCurSize and m_nRecvExpectSize, and lets decoding proceed only once a whole frame
 * is buffered. Outgoing frames share one layout: two lead bytes, a four-byte zero address, ',', a
 * little-endian UInt16 body length, ':', the body, ':', a BCC byte and 0x0D.
 */
using System;
using System.Text;
using Zaldetor;
using Zaldetor.Ethernet;
using Zaldetor.Serial;
using GaltaVia;
using GaltaVia.Data.Structure;
using GaltaVia.Data;

namespace Cl5kJr
{
    /// <summary>
    /// Apart from UserLevel, the class keeps no state of its own; every buffer, size and work type
    /// it uses lives on the ScaleDevice reached through the IConnect argument, so one instance can
    /// serve any connection.
    /// </summary>
    class Symbol
    {
        int UserLevel;

        #region size of data type

        private const int m_nSizeOfByte = sizeof(byte);				// sizeof(byte) == 1
		private const int m_nSizeOfUInt16 = sizeof(UInt16);			// sizeof(UInt16) == 2
		private const int m_nSizeOfUInt32 = sizeof(UInt32);			// sizeof(UInt32) == 4

        #endregion size of data type

        public Symbol(int nUserLevel)
        {
            this.UserLevel = nUserLevel;
        }

        /// <summary>
        /// Picks the frame builder from the device's WorkType; for the upload-all job it first
        /// stamps the next record number into sendData. If the connection kind is neither 1 nor 2,
        /// or the work type matches no case, it returns null and leaves nResult untouched.
        /// </summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendBuffer = null;
            int nWorkType = 0;

            // Both connection kinds are cast to ScaleDevice, so the object behind IConnect must be
            // a ScaleDevice whichever kind it reports.
            if (scaleConnect.GetKind() == 1)
                nWorkType = ((ScaleDevice)((Client)scaleConnect)).WorkType;
            else if (scaleConnect.GetKind() == 2)
                nWorkType = ((ScaleDevice)((Port)scaleConnect)).WorkType;

            switch (nWorkType)
            {
                case (int)Command.eSO_RD_DOWNLOAD:
                    arrSendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)Command.eNO_UPLOAD_ALL:
                    // SetNextUploadNo must run before Make4Upload, because Make4Upload writes
                    // thisData.nNo into the frame as it stands.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    arrSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)Command.eSO_WR_DELETE_ONE:
                    arrSendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }
            return arrSendBuffer;
        }

        /// <summary>
        /// Routes a received chunk to the decoder for the current WorkType and returns its IData.
        /// nResult reports whether a whole frame was available, and nCommState carries the device
        /// state that the decoder derived.
        /// </summary>
        public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData recvData = null;
            int nWorkType = 0;
            if (scaleConnect.GetKind() == 1)
                nWorkType = ((ScaleDevice)((Client)scaleConnect)).WorkType;
            else if (scaleConnect.GetKind() == 2)
                nWorkType = ((ScaleDevice)((Port)scaleConnect)).WorkType;

            switch (nWorkType)
            {
                case (int)Command.eSO_RD_DOWNLOAD:
                    recvData = Interprete4Dowlnoad(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case (int)Command.eNO_UPLOAD_ALL:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // The remapping runs after decoding so it sees the state Interprete4Upload
                    // just set, or the caller's incoming state if decoding left it unchanged.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;

                case (int)Command.eSO_WR_DELETE_ONE:
                    recvData = Interprete4DeleteOne(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }
            return recvData;
        }
        #region add code
        /// <summary>
        /// Sets the record number to request as CountOnMultiSend + 1, so a count of 0 asks for
        /// record 1 and a count of 4 asks for record 5. A connection of another kind leaves the
        /// count at 0 and requests record 1.
        /// </summary>
        private void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nCount = 0;
            if (scaleConnect.GetKind() == 1)
                nCount = ((ScaleDevice)((Client)scaleConnect)).CountOnMultiSend;
            else if (scaleConnect.GetKind() == 2)
                nCount = ((ScaleDevice)((Port)scaleConnect)).CountOnMultiSend;
            ((GaltaVia.Data.Structure.Symbol)sendData).nNo = (UInt16)(nCount + 1);
        }
        /// <summary>
        /// Maps R_Empty (the scale answered with number 0) to S_StandBy and P_Ready to -101. Every
        /// other state passes through unchanged.
        /// </summary>
        private int ChangeStateForUploadAll(int nCommState)
        {
            int nLocalState = nCommState;
            switch (nCommState)
            {
                case ResultValue.R_Empty:
                    nLocalState = ResultValue.S_StandBy;
                    break;
                case ResultValue.P_Ready:
                    nLocalState = -101;               // upload all
                    break;
            }
            return nLocalState;
        }
        #endregion add code
        /// <summary>
        /// Produces a 27-byte frame: 'W','Y' at 0-1, address at 2-5, ',' at 6, CMDL at 7-8, ':' at
        /// 9, the number at 10-13, the name at 14-23, ':' at 24, BCC at 25 and 0x0D at 26. On
        /// success nResult becomes P_Ready.
        /// </summary>
        public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendBuffer = null;
            byte[] arrLocalBuffer = null;
            byte[] arrTemp = new byte[4096];

            UInt32 nNo = 0;

            int nCheckSum;
            int nOffset = 0;

            GaltaVia.Data.Structure.Symbol thisData = (GaltaVia.Data.Structure.Symbol)sendData;

            nNo = thisData.nNo;
            // A number below 1 is refused with F_InvalidSendData and a null buffer, before
            // anything is written.
            if (thisData.nNo < 1)
            {
                nResult = ResultValue.F_InvalidSendData;
                return arrSendBuffer;
            }

            //STX
            Buffer.BlockCopy(BitConverter.GetBytes('W'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;
            // BitConverter.GetBytes on a char yields two little-endian UTF-16 bytes; copying only
            // the first keeps the single ASCII byte of the character.
            Buffer.BlockCopy(BitConverter.GetBytes('Y'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;

            #region Address
            int nAddress = 0;
            nCheckSum = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nAddress), 0, arrTemp, nOffset, nCheckSum);
            nOffset += nCheckSum;
            #endregion Address

            #region CMDL
            Buffer.BlockCopy(BitConverter.GetBytes(','), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;

            // The body length counts the bytes between the two colons: 4 for the number plus 10
            // for the name gives 14.
            int nCMDL = 14;
            nCheckSum = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToUInt16(nCMDL)), 0, arrTemp, nOffset, nCheckSum);
            nOffset += nCheckSum;
            #endregion CMDL

            #region Command
            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;

            nCheckSum = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, arrTemp, nOffset, nCheckSum);
            nOffset += nCheckSum;

            // The name field is fixed at 10 bytes in the code page chosen by nLanguage.
            nCheckSum = 10;
            if (!string.IsNullOrEmpty(thisData.strName))
            {
                arrLocalBuffer = Language.GetBufferAsCodePage(thisData.strName, nLanguage);

                // A name encoding to 10 or more bytes is cut to its first 10, with byte 9 forced
                // to 0x00. A 12-byte encoding therefore sends 9 name bytes and a terminator.
                if (arrLocalBuffer.Length >= nCheckSum)
                {
                    arrLocalBuffer[9] = 0x00;
                    Buffer.BlockCopy(arrLocalBuffer, 0, arrTemp, nOffset, nCheckSum);
                }
                else
                {
                    Buffer.BlockCopy(arrLocalBuffer, 0, arrTemp, nOffset, arrLocalBuffer.Length);
                }
            }
            // The offset moves 10 bytes even for a short, null or empty name. The unused bytes
            // stay 0x00 because arrTemp was freshly allocated.
            nOffset += nCheckSum;

            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;
            #endregion Command

            #region BCC & ETX
            // The checksum is computed over the frame bytes after the two lead bytes and stored at
            // the next free offset, 25 here.
            nCheckSum = nOffset;
            arrTemp[nOffset] = CHECKSUM.GetBccSum(arrTemp, 2, nCheckSum);
            nOffset++;
            // 0x0D ends every frame built in this class.
            arrTemp[nOffset] = 0x0D;
            nOffset++;
            #endregion BCC & ETX

            //finish
            if (arrSendBuffer == null)
                arrSendBuffer = new byte[nOffset];

            // Only the nOffset bytes actually written are copied out of the 4096-byte scratch
            // array.
            Buffer.BlockCopy(arrTemp, 0, arrSendBuffer, 0, nOffset);
            nResult = ResultValue.P_Ready;
            return arrSendBuffer;
        }

        
        /// <summary>
        /// Produces a 17-byte read request: 'R','O', address, ',', CMDL 4, ':', the number at
        /// 10-13, ':' at 14, BCC at 15 and 0x0D at 16. Unlike the other builders, it does not
        /// reject a number below 1.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendBuffer = null;
            byte[] arrTemp = new byte[4096];

            int nCheckSum;
            int nOffset = 0;
            int nIndex = 0;

            GaltaVia.Data.Structure.Symbol thisData = (GaltaVia.Data.Structure.Symbol)sendData;

            // nIndex marks where the checksum span starts, just past the two lead bytes.
            nIndex += 2;                // STX (2 bytes)

            //STX
            Buffer.BlockCopy(BitConverter.GetBytes('R'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;
            Buffer.BlockCopy(BitConverter.GetBytes('O'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;

            #region Address
            int nAddress = 0;
            nCheckSum = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nAddress), 0, arrTemp, nOffset, nCheckSum);
            nOffset += nCheckSum;
            #endregion Address

            #region CMDL
            Buffer.BlockCopy(BitConverter.GetBytes(','), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;

            // The body holds only the four-byte number, so CMDL is 4.
            int nCMDL = 4;
            nCheckSum = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToUInt16(nCMDL)), 0, arrTemp, nOffset, nCheckSum);
            nOffset += nCheckSum;
            #endregion CMDL

            #region Number

            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;

			UInt32 nNo = thisData.nNo;
			nCheckSum = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, arrTemp, nOffset, nCheckSum);
            nOffset += nCheckSum;

            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;
            #endregion Command

            #region BCC & ETX
            nCheckSum = nOffset;
            // With nOffset at 15, the span starts at index 2 and covers 13 bytes, bytes 2 through
            // 14, which ends with the closing colon.
            arrTemp[nOffset] = CHECKSUM.GetBccSum(arrTemp, nIndex, nCheckSum - nIndex);
            nOffset++;
            arrTemp[nOffset] = 0x0D;
            nOffset++;
            #endregion BCC & ETX

            //finish
            if (arrSendBuffer == null)
                arrSendBuffer = new byte[nOffset];
            Buffer.BlockCopy(arrTemp, 0, arrSendBuffer, 0, nOffset);
            if (arrSendBuffer.Length > 0)
                nResult = ResultValue.P_Ready;
            else
                nResult = ResultValue.F_Packet;

            return arrSendBuffer;
        }

        /// <summary>
        /// Produces a 17-byte frame like Make4Upload's, but led by 'W','Y' and rejecting numbers
        /// below 1 with F_InvalidSendData.
        /// </summary>
        public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendBuffer = null;
            byte[] arrTemp = new byte[4096];

			UInt32 nNo = 0;

            int nCheckSum;
            int nOffset = 0;

            GaltaVia.Data.Structure.Symbol thisData = (GaltaVia.Data.Structure.Symbol)sendData;

            if (thisData.nNo < 1)
            {
                nResult = ResultValue.F_InvalidSendData;
                return arrSendBuffer;
            }

            nNo = thisData.nNo;
			
            //STX
            Buffer.BlockCopy(BitConverter.GetBytes('W'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;
            Buffer.BlockCopy(BitConverter.GetBytes('Y'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;

            #region Address
            int nAddress = 0;
            nCheckSum = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nAddress), 0, arrTemp, nOffset, nCheckSum);
            nOffset += nCheckSum;
            #endregion Address

            #region CMDL
            Buffer.BlockCopy(BitConverter.GetBytes(','), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;

            // CMDL 4 again: the body is just the four-byte record number.
            int nCMDL = 4;
            nCheckSum = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToUInt16(nCMDL)), 0, arrTemp, nOffset, nCheckSum);
            nOffset += nCheckSum;
            #endregion CMDL

            #region Command
            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;

            nCheckSum = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, arrTemp, nOffset, nCheckSum);
            nOffset += nCheckSum;

            Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, arrTemp, nOffset, m_nSizeOfByte);
            nOffset += m_nSizeOfByte;
			
            #endregion Command

            #region BCC & ETX
            nCheckSum = nOffset;
            arrTemp[nOffset] = CHECKSUM.GetBccSum(arrTemp, 2, nCheckSum);
            nOffset++;
            arrTemp[nOffset] = 0x0D;
            nOffset++;
            #endregion BCC & ETX

            //finish
            if (arrSendBuffer == null)
                arrSendBuffer = new byte[nOffset];
            Buffer.BlockCopy(arrTemp, 0, arrSendBuffer, 0, nOffset);
            nResult = ResultValue.P_Ready;

            return arrSendBuffer;
        }
        #region Interprete4Received
        /// <summary>
        /// Decodes the reply to a download frame into a new Symbol whose nNo is a flag: 1 for an
        /// accepted frame with a good checksum, 0 otherwise. nCommState reports the outcome.
        /// </summary>
        public IData Interprete4Dowlnoad(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Symbol thisData = new GaltaVia.Data.Structure.Symbol();
            byte rdBcc;
            byte[] arrRecvBuffer = null;
            int nIndex = 0;

            // if there is no data, exit!
            if (btNowBuffer == null || nNowSize == 0)
            {
                // An empty chunk sets R_CommErrorRcv and returns at once, without touching the
                // receive buffer or nResult.
                nCommState = ResultValue.R_CommErrorRcv;
                thisData.nNo = 0;
                return thisData;
            }

            #region check data
            // Returns the fresh object untouched until CheckRecvPacket reports that a whole frame
            // is buffered.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ResultValue.P_Ready)
            {
                return thisData;
            }
            #endregion check data

            #region State
            // Decoding reads the device's accumulated buffer and size, not the chunk that was just
            // passed in, because the frame may have been assembled from several chunks.
            int nPacketLen = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nPacketLen = ((ScaleDevice)((Client)scaleConnect)).m_nRecvCurSize;
                arrRecvBuffer = ((ScaleDevice)((Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nPacketLen = ((ScaleDevice)((Port)scaleConnect)).m_nRecvCurSize;
                arrRecvBuffer = ((ScaleDevice)((Port)scaleConnect)).m_arrRecvBuffer;
            }

            // A reply led by 'G','Y' counts as acceptance, provided its checksum matches.
            if (arrRecvBuffer[nIndex] == 0x47 && arrRecvBuffer[nIndex + 1] == 0x59)  // 0x47: 'G', 0x59: 'Y'
            {
                int nLocalIndex = 2;
                // For a 17-byte reply, calcLen is 13, so the sum covers bytes 2-14. It is then
                // compared with byte 15; byte 16 is the 0x0D.
                int calcLen = nPacketLen - 4;     // -BCC-ETX
                rdBcc = CHECKSUM.GetBccSum(arrRecvBuffer, nLocalIndex, calcLen);
                byte recvBcc = (byte)(arrRecvBuffer[nPacketLen - 2] & 0xFF);
                if (recvBcc == rdBcc)
                {
                    nCommState = ResultValue.S_StandBy;        // ready
                    thisData.nNo = 1;
                }
                else
                {
                    nCommState = ResultValue.R_BcCode;     // bcc error
                    thisData.nNo = 0;
                    nResult = ResultValue.P_Ready;
                }
            }
            else
            {
                // Any other lead byte, 'N' included, is read as an error frame. When its CMDL is
                // 5, the return code is byte 14; otherwise the code is R_NG.
                int nCMDL = BitConverter.ToUInt16(arrRecvBuffer, 7);
                int nRET = (nCMDL == 0x05) ? arrRecvBuffer[nIndex + 14] : ResultValue.R_NG;
                // Return code 153 becomes -89, 149 becomes -95 and 254 becomes R_BcCode. Any other
                // code, R_NG included, is passed on unchanged as the state.
                switch (nRET)
                {
                    case 153:
                        nCommState = -89;
                        break;
                    case 149:
                        nCommState = -95;
                        break;
                    default :
                        if (nRET == 254)
                        {
                            nCommState = ResultValue.R_BcCode;
                        }
                        else
                        {
                            nCommState = nRET;
                        }
                        break;

                }
                // nResult is set to P_Ready even for an error reply, so callers learn that a
                // complete frame was handled; the failure is carried only by nCommState and nNo =
                // 0.
                thisData.nNo = 0;
                nResult = ResultValue.P_Ready;
            }
            #endregion State

            return thisData;
        }

        /// <summary>
        /// Decodes a read-back reply into the request object that was sent, stored as
        /// BackupSendData.arrData[0], rather than into a new object. Number and name are written
        /// into it, and it is also the return value.
        /// </summary>
        public IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData resultValue = null;
            GaltaVia.Data.Structure.Symbol resultData = null;
            int nIndex = 0;
            byte[] arrRecvBuffer = null;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ResultValue.P_Ready)
            {
                // Unlike the download and delete decoders, this returns null while the frame is
                // still incomplete.
                return resultData;
            }

            #region get data
            byte[] arrTemp = null;
            int nPacketLen = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nPacketLen = ((ScaleDevice)((Client)scaleConnect)).m_nRecvCurSize;
                arrRecvBuffer = ((ScaleDevice)((Client)scaleConnect)).m_arrRecvBuffer;
                // The object is fetched from the device before any check, so the device must still
                // hold its backup of the last sent data when the reply arrives.
                resultValue = ((ScaleDevice)((Client)scaleConnect)).BackupSendData.arrData[0];
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nPacketLen = ((ScaleDevice)((Port)scaleConnect)).m_nRecvCurSize;
                arrRecvBuffer = ((ScaleDevice)((Port)scaleConnect)).m_arrRecvBuffer;
                resultValue = ((ScaleDevice)((Port)scaleConnect)).BackupSendData.arrData[0];
            }

            resultData = (GaltaVia.Data.Structure.Symbol)resultValue;
            int nDataLen = 0;
            #endregion get data


            // Only frames led by 'W' are checked for a checksum; success sets S_StandBy before the
            // body is read.
            if (arrRecvBuffer[nIndex] == 0x57)  // 0x57: 'W'
            {
                UInt16 nCMDL = BitConverter.ToUInt16(arrRecvBuffer, 7);
                int localIndex = 2;
                int calcLen = nPacketLen - 4;
                byte svrBcc = CHECKSUM.GetBccSum(arrRecvBuffer, localIndex, calcLen);
                byte recvBcc = (byte)(arrRecvBuffer[nPacketLen - 2] & 0xFF);
                if (recvBcc == svrBcc)
                {
                    nCommState = ResultValue.S_StandBy;        // ready

                    // The 'W','Y' reply mirrors the download frame, with the number at 10-13 and
                    // the name at 14-23. The length test is made on the buffer array itself, not
                    // on the received size.
                    if (arrRecvBuffer[1] == 0x59 && arrRecvBuffer.Length >= 24)
                    {
                        // Convert.ToUInt16 throws OverflowException when the four-byte number
                        // exceeds 65535.
                        UInt32 nNo = BitConverter.ToUInt32(arrRecvBuffer, 10);
                        resultData.nNo = Convert.ToUInt16(nNo);

                        nDataLen = 10;
                        nIndex = 14;
                        arrTemp = new byte[nDataLen];
                        Array.Copy(arrRecvBuffer, nIndex, arrTemp, 0, nDataLen);
                        // Trim('\0') removes NUL padding from both ends, so a 4-byte name followed
                        // by six zeros comes back as 4 characters.
                        resultData.strName = Language.GetUnicodStringOfBuffer(arrTemp, nLanguage, -1).Trim('\0');

                        // Number 0 marks an empty record (R_Empty) and 65535 a missing one
                        // (R_NotExist). Any other number keeps S_StandBy.
                        if (resultData.nNo == 0)
                        {
                            nCommState = ResultValue.R_Empty;
                        }
                        else if (resultData.nNo == 65535)
                        {
                            nCommState = ResultValue.R_NotExist;
                        }
                    }//if(arrRecvBuffer[1] == 0x59)

                }
                else
                {
                    nCommState = ResultValue.R_BcCode;     // bcc error
                    nResult = ResultValue.P_Ready;
                }
            }
            else
            {
                UInt16 nCMDL = BitConverter.ToUInt16(arrRecvBuffer, 7);
                // Here the return code is negated rather than remapped: byte 14 holding 153 gives
                // state -153, not the -89 that the download decoder produces.
                nCommState = (nCMDL == 0x05) ? -arrRecvBuffer[nIndex + 14] : ResultValue.R_NG;
                resultData.nNo = 0;
                nResult = ResultValue.P_Ready;
            }
            return resultData;
        }

        /// <summary>
        /// Decodes the reply to a delete frame with the same rules as Interprete4Dowlnoad: nNo 1
        /// only for a 'G','Y' frame with a matching checksum, and the same remapping of return
        /// codes 153, 149 and 254.
        /// </summary>
        public IData Interprete4DeleteOne(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Symbol thisData = new GaltaVia.Data.Structure.Symbol();
            byte rdBcc;
            byte[] arrRecvBuffer = null;
            int nIndex = 0;

            // if there is no data, exit!
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = ResultValue.R_CommErrorRcv;
                thisData.nNo = 0;
                return thisData;
            }

            #region check data
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ResultValue.P_Ready)
            {
                return thisData;
            }
            #endregion check data

            #region State
            int nPacketLen = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nPacketLen = ((ScaleDevice)((Client)scaleConnect)).m_nRecvCurSize;
                arrRecvBuffer = ((ScaleDevice)((Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nPacketLen = ((ScaleDevice)((Port)scaleConnect)).m_nRecvCurSize;
                arrRecvBuffer = ((ScaleDevice)((Port)scaleConnect)).m_arrRecvBuffer;
            }

            if (arrRecvBuffer[nIndex] == 0x47 && arrRecvBuffer[nIndex + 1] == 0x59)  // 0x47: 'G', 0x59: 'Y'
            {
                int nLocalIndex = 2;
                int calcLen = nPacketLen - 4;     // -BCC-ETX
                rdBcc = CHECKSUM.GetBccSum(arrRecvBuffer, nLocalIndex, calcLen);
                byte recvBcc = (byte)(arrRecvBuffer[nPacketLen - 2] & 0xFF);
                if (recvBcc == rdBcc)
                {
                    nCommState = ResultValue.S_StandBy;        // ready
                    thisData.nNo = 1;
                }
                else
                {
                    nCommState = ResultValue.R_BcCode;     // bcc error
                    thisData.nNo = 0;
                    nResult = ResultValue.P_Ready;
                }
            }
            else
            {
                int nCMDL = BitConverter.ToUInt16(arrRecvBuffer, 7);
                int nRET = (nCMDL == 0x05) ? arrRecvBuffer[nIndex + 14] : ResultValue.R_NG;
                switch (nRET)
                {
                    case 153:
                        nCommState = -89;
                        break;
                    case 149:
                        nCommState = -95;
                        break;
                    default :
                        if (nRET == 254)
                        {
                            nCommState = ResultValue.R_BcCode;
                        }
                        else
                        {
                            nCommState = nRET;
                        }
                        break;

                }
                thisData.nNo = 0;
                nResult = ResultValue.P_Ready;
            }
            #endregion State

            return thisData;
        }
        #endregion Interprete4Received

        /// <summary>
        /// Adds a chunk to the device's receive buffer and reports P_Ready once m_nRecvCurSize
        /// reaches m_nRecvExpectSize. It returns P_Ing while data is still missing, and 0 after
        /// discarding an overflowing or wrongly led buffer. The expected size is derived only once,
        /// on the first call that sees more than 10 bytes with no expectation set.
        /// </summary>
        private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nResult = ResultValue.P_Ing;
            int RecvCurSize = 0;
            int RecvExpectSize = 0;
            int nWorkType = 0;
            byte[] recvBuffer = null;

            if (scaleConnect.GetKind() == 1)
            {
                RecvCurSize = ((ScaleDevice)((Client)scaleConnect)).m_nRecvCurSize;
                RecvExpectSize = ((ScaleDevice)((Client)scaleConnect)).m_nRecvExpectSize;
                nWorkType = ((ScaleDevice)((Client)scaleConnect)).WorkType;

                // Received Data.
                recvBuffer = ((ScaleDevice)((Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                RecvCurSize = ((ScaleDevice)((Port)scaleConnect)).m_nRecvCurSize;
                RecvExpectSize = ((ScaleDevice)((Port)scaleConnect)).m_nRecvExpectSize;
                nWorkType = ((ScaleDevice)((Port)scaleConnect)).WorkType;

                // Received Data.
                recvBuffer = ((ScaleDevice)((Port)scaleConnect)).m_arrRecvBuffer;
            }
            // The chunk is rejected, and the buffer reset, if nRecvSize exceeds the chunk array or
            // the room left after the bytes already held. For example, 4090 bytes held in a
            // 4096-byte buffer cannot take a 10-byte chunk.
            int nAppendAt = (RecvCurSize > 0) ? RecvCurSize : 0;
            if (nRecvSize > 0 && (nRecvSize > btRecvBuffer.Length || nRecvSize > recvBuffer.Length - nAppendAt))
            {
                ResetRecvBuffer(scaleConnect);
                return 0;
            }
            // A chunk appends behind earlier bytes while m_nRecvCurSize is above zero. Nothing
            // here zeroes that size after a complete frame, so a new exchange starts fresh only if
            // it is zero when its first chunk arrives.
            if (RecvCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, recvBuffer, RecvCurSize, nRecvSize);
                RecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                // When starting a new frame, the whole buffer is cleared so no bytes from an
                // earlier, longer frame remain behind the new data.
                Array.Clear(recvBuffer, 0, recvBuffer.Length);
                Array.Copy(btRecvBuffer, 0, recvBuffer, 0, nRecvSize);
                RecvCurSize = nRecvSize;
            }
            else
            {
                // A zero or negative chunk size changes nothing and reports P_Ing.
                return nResult;
            }

            if (scaleConnect.GetKind() == 1)
            {
                ((ScaleDevice)((Client)scaleConnect)).m_nRecvCurSize = RecvCurSize;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((ScaleDevice)((Port)scaleConnect)).m_nRecvCurSize = RecvCurSize;
            }

            // The check waits for more than 10 bytes, so the length field at bytes 7-8 has surely
            // arrived before it is read.
            if (RecvExpectSize == 0 && RecvCurSize > 10)
            {
                // for prevent invalid packet
                switch (nWorkType)
                {
                    // Read-back jobs expect replies led by 'W' or 'N'; every other job, including
                    // download and delete, expects 'G' or 'N'. Any other first byte clears the
                    // buffer and both sizes.
                    case (int)Command.eNO_DOWNLOAD:
                    case (int)Command.eNO_UPLOAD:
                    case (int)Command.eNO_UPLOAD_ALL:
                        //'W'또는 'N'이 아니면 invalid packet
                        if (recvBuffer[0] != 0x57 && recvBuffer[0] != 0x4E)
                        {
                            if (scaleConnect.GetKind() == 1)
                            {
                                Array.Clear(((ScaleDevice)((Client)scaleConnect)).m_arrRecvBuffer, 0, 
                                            ((ScaleDevice)((Client)scaleConnect)).m_arrRecvBuffer.Length);
                                ((ScaleDevice)((Client)scaleConnect)).m_nRecvCurSize = 0;
                                ((ScaleDevice)((Client)scaleConnect)).m_nRecvExpectSize = 0;
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {
                                Array.Clear(((ScaleDevice)((Port)scaleConnect)).m_arrRecvBuffer, 0, 
                                            ((ScaleDevice)((Port)scaleConnect)).m_arrRecvBuffer.Length);
                                ((ScaleDevice)((Port)scaleConnect)).m_nRecvCurSize = 0;
                                ((ScaleDevice)((Port)scaleConnect)).m_nRecvExpectSize = 0;
                            }

                            return 0;
                        } break;

                    default:
                        //'G'또는 'N'이 아니면 invalid packet
                        if (recvBuffer[0] != 0x47 && recvBuffer[0] != 0x4E)
                        {
                            if (scaleConnect.GetKind() == 1)
                            {
                                Array.Clear(((ScaleDevice)((Client)scaleConnect)).m_arrRecvBuffer, 0, 
                                            ((ScaleDevice)((Client)scaleConnect)).m_arrRecvBuffer.Length);
                                ((ScaleDevice)((Client)scaleConnect)).m_nRecvCurSize = 0;
                                ((ScaleDevice)((Client)scaleConnect)).m_nRecvExpectSize = 0;
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {
                                Array.Clear(((ScaleDevice)((Port)scaleConnect)).m_arrRecvBuffer, 0, 
                                            ((ScaleDevice)((Port)scaleConnect)).m_arrRecvBuffer.Length);
                                ((ScaleDevice)((Port)scaleConnect)).m_nRecvCurSize = 0;
                                ((ScaleDevice)((Port)scaleConnect)).m_nRecvExpectSize = 0;
                            }

                            return 0;
                        } break;
                }

                // The 10 bytes before the body (lead pair, address, ',', CMDL, ':') plus the 3
                // after it (':', BCC, 0x0D) frame the body.
                int nSTX_ETX_BCC = 3;   // STX(1) + BCC(1) + ETX(1)
                UInt16 nBodySize = 0;

                // Only byte 7, the low byte of the little-endian CMDL, is read, so the body size
                // taken here ranges from 0 to 255.
                nBodySize = Convert.ToUInt16(recvBuffer[7]);
                if (nWorkType == (int)Command.eNO_DOWNLOAD ||
                    nWorkType == (int)Command.eNO_UPLOAD ||
                    nWorkType == (int)Command.eNO_UPLOAD_ALL)
                {
                    if (recvBuffer[0] == 0x57 &&        // 'W'
                        recvBuffer[1] == 0x59)          // 'Y'
                    {
                        // For a 'W''Y' reply the whole body, both colons, BCC and ETX are awaited.
                        int nHeaderSize = 14;
                        // Every branch gives the same result, body + 13: CMDL 14 expects 27 bytes
                        // and CMDL 4 expects 17, matching the frames built above.
                        if (nBodySize > nHeaderSize)
                            RecvExpectSize = nBodySize + 10 + nSTX_ETX_BCC;
                        else
                            RecvExpectSize = nBodySize + 10 + nSTX_ETX_BCC;
                    }
                    else
                        RecvExpectSize = nBodySize + 10 + nSTX_ETX_BCC;
                }
                else
                    RecvExpectSize = nBodySize + 10 + nSTX_ETX_BCC;

                if (scaleConnect.GetKind() == 1)
                {
                    ((ScaleDevice)((Client)scaleConnect)).m_nRecvExpectSize = RecvExpectSize;
                }
                else if (scaleConnect.GetKind() == 2)
                {
                    ((ScaleDevice)((Port)scaleConnect)).m_nRecvExpectSize = RecvExpectSize;
                }

            }
            // An expectation of 0 never counts as complete. With 8 bytes buffered this returns
            // P_Ing; a following 19-byte chunk brings the total to 27, sets the expectation to 27
            // and returns P_Ready.
            if (RecvCurSize >= RecvExpectSize)
            {
                if (RecvExpectSize > 0)
                    nResult = ResultValue.P_Ready;
            }

            return nResult;
        }

        /// <summary>
        /// Clears the device's receive buffer and both size counters. For a connection of another
        /// kind it does nothing.
        /// </summary>
        private void ResetRecvBuffer(IConnect scaleConnect)
        {
            ScaleDevice device = null;
            if (scaleConnect.GetKind() == 1)
                device = (ScaleDevice)((Client)scaleConnect);
            else if (scaleConnect.GetKind() == 2)
                device = (ScaleDevice)((Port)scaleConnect);
            if (device == null)
                return;
            Array.Clear(device.m_arrRecvBuffer, 0, device.m_arrRecvBuffer.Length);
            device.m_nRecvCurSize = 0;
            device.m_nRecvExpectSize = 0;
        }
    }
}
