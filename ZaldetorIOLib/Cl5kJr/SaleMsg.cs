using Zaldetor;
using Zaldetor.Ethernet;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Serial;
using System;
using System.Linq.Expressions;
using System.Resources;
using System.Text;

namespace Cl5kJr
{
    #region *** SaleMsg ***
    /// <summary>
    /// Protocol handler for sale messages; one instance serves both transport kinds by casting the
    /// IConnect it is given on every call.
    /// </summary>
    class SaleMsg
    {
        int UserLevel;



        #region ** variable of byte size **
        /// <summary>
        /// Byte counts given to Buffer.BlockCopy so that only the first bytes of BitConverter's
        /// output are written; for example, GetBytes(0x57) returns four bytes for an int, but
        /// m_nSizeOfByte copies only one.
        /// </summary>
        const int m_nSizeOfByte = 1;
        const int m_nSizeOfUInt16 = 2;
        const int m_nSizeOfUInt32 = 4;
        #endregion


        #region ### constructr ###
        public SaleMsg(int nUserLevel)
            : base()
        {
            this.UserLevel = nUserLevel;
        }
        #endregion

        #region @@@ Packet entry methods @@@
        /// <summary>
        /// Returns the request packet for the connection's current WorkType and reports the outcome
        /// through nResult; the Make4* method chosen sets nResult itself.
        /// </summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;
            int nWorkType = 0;

            // Serial connections are reached by casting through Port to GaltaViaDevice; any other
            // kind leaves the work type at 0.
            if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
                nWorkType = ((Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
                nWorkType = ((GaltaViaDevice)(Port)scaleConnect).WorkType;

            // A work type that matches none of these cases returns null and leaves nResult as the
            // caller passed it.
            switch (nWorkType)
            {
                case Commands.DOWNLOAD:
                    btSendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case Commands.UPLOAD_ALL:
                    // Must run before Make4Upload, because it writes the record number into
                    // sendData, which Make4Upload then serializes.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case Commands.DELETE_ONE:
                    btSendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return btSendBuffer;
        }

        /// <summary>
        /// Called for each received chunk; returns the parsed record and reports progress through
        /// nResult and nCommState, which the chosen Interprete4* method sets.
        /// </summary>
        public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData result = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
                nWorkType = ((Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
                nWorkType = ((GaltaViaDevice)(Port)scaleConnect).WorkType;

            switch (nWorkType)
            {
                case Commands.DOWNLOAD:
                    result = Interprete4Dowlnoad(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case Commands.UPLOAD_ALL:
                    result = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);

                    #region +++ processing of multi-uploading +++
                    // Runs after every upload chunk, including incomplete ones, so that the
                    // end-of-list marker -99 set by Interprete4Upload is turned into Idle before
                    // the caller sees it.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    #endregion +++
                    break;

                case Commands.DELETE_ONE:
                    result = Interprete4DeleteOne(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return result;
        }
        #endregion

        #region ### of datas for each command ###

        /// <summary>
        /// Asks for the record after the ones already counted on the connection; for example,
        /// CountOnMultiSend 0 requests number 1, and 4 requests number 5. The value is cast to
        /// ushort and stored in nNo of the data object.
        /// </summary>
        private void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nCountOnMultiSend = 0;
            if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
                nCountOnMultiSend = ((Client)scaleConnect).CountOnMultiSend;
            else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
                nCountOnMultiSend = ((GaltaViaDevice)(Port)scaleConnect).CountOnMultiSend;
            ((GaltaVia.Data.Structure.SaleMsg)sendData).nNo = (ushort)(nCountOnMultiSend + 1);
        }
        #region !!! methos of processing of multi-uploading !!!

        /// <summary>
        /// Maps -99 to CommState.Idle and CommState.Idle to -101; every other state passes through
        /// unchanged.
        /// </summary>
        private int ChangeStateForUploadAll(int nCommState)
        {
            int nBackupCommState = nCommState;
            switch (nCommState)
            {
                case -99:
                    nBackupCommState = CommState.Idle;
                    break;

                case CommState.Idle:
                    nBackupCommState = -101;
                    break;
            }

            return nBackupCommState;
        }


        #endregion !!!
        #endregion

        #region ^^^ private methods ^^^

        #region ### Making send-data ###
        /// <summary>
        /// Writes a 47-byte download packet: two command bytes, four zero bytes, 0x2C, a 2-byte
        /// data length, 0x3A, the 4-byte number at offset 10, a 30-byte name at offset 14, 0x3A at
        /// 44, the BCC at 45 and 0x0D at 46.
        /// </summary>
        public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;
            byte[] arrTemp = null;
            byte[] btTemp = new byte[4096];
            uint nNo = 0;
            int nLength = 0;
            int nPosOfBuffer = 0;

            GaltaVia.Data.Structure.SaleMsg data;
            #region --- casting :型変換 ---
            data = (GaltaVia.Data.Structure.SaleMsg)sendData;
            #endregion ---

            #region +++ generate C,H ~ C,DATA +++
            nNo = data.nNo;
            // A record number of 0 is rejected before anything is written, so the caller gets a
            // null buffer together with SALE_INDEX_INVALID.
            if (data.nNo < 1)
            {

                nResult = ResultOfProtocol.SALE_INDEX_INVALID;
                return btSendBuffer;
            }

            // Opening command bytes 0x57 0x47, which the receive side's "WG" checks also use.
            Buffer.BlockCopy(BitConverter.GetBytes(0x57), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            Buffer.BlockCopy(BitConverter.GetBytes(0x47), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            // Four zero bytes at offsets 2 to 5.
            int i = 0;
            nLength = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(i), 0, btTemp, nPosOfBuffer, nLength);
            nPosOfBuffer += nLength;

            Buffer.BlockCopy(BitConverter.GetBytes(0x2C), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            // Data length 34 equals the 4-byte number plus the 30-byte name that follow it.
            int nTemp = 34;
            nLength = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)(nTemp)), 0, btTemp, nPosOfBuffer, nLength);
            nPosOfBuffer += nLength;

            Buffer.BlockCopy(BitConverter.GetBytes(0x3A), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            nLength = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, btTemp, nPosOfBuffer, nLength);
            nPosOfBuffer += nLength;

            // The name field is always 30 bytes wide; a null or empty name, or a shorter encoding,
            // leaves zeros there because btTemp starts cleared, and the position still advances by
            // 30.
            nLength = 30;
            if (!string.IsNullOrEmpty(data.strName))
            {
                arrTemp = Language.GetBufferAsCodePage(data.strName, nLanguage);
                // When the encoded name is 30 bytes or longer, byte 29 of arrTemp is overwritten
                // with zero before copying, so at most 29 bytes of text reach the packet and the
                // field always ends in a zero byte.
                if (arrTemp.Length >= nLength)
                {
                    arrTemp[nLength - 1] = 0;	// 30자 강제제한
                    Buffer.BlockCopy(arrTemp, 0, btTemp, nPosOfBuffer, nLength);
                }
                else
                    Buffer.BlockCopy(arrTemp, 0, btTemp, nPosOfBuffer, arrTemp.Length);
            }
            nPosOfBuffer += nLength;

            Buffer.BlockCopy(BitConverter.GetBytes(0x3A), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;
            // The BCC is computed from index 2 with the current position (45) as the length
            // argument and is stored at offset 45; the 0x0D terminator follows at 46.
            nLength = nPosOfBuffer;
            btTemp[nPosOfBuffer] = CHECKSUM.GetBccSum(btTemp, 2, nLength);
            nPosOfBuffer++;


            btTemp[nPosOfBuffer] = 0x0D;
            nPosOfBuffer++;

            #endregion +++

            #region +++ end processing 		+++
            // Copies only the bytes written, out of the 4096-byte scratch buffer, into a buffer of
            // exact size.
            if (btSendBuffer == null)
                btSendBuffer = new byte[nPosOfBuffer];

            Buffer.BlockCopy(btTemp, 0, btSendBuffer, 0, nPosOfBuffer);

            #endregion

            nResult = ResultOfProtocol.SUCCESS;
            return btSendBuffer;
        }

        
        /// <summary>
        /// Writes a 17-byte request for one record: bytes 0x52 0x47, four zero bytes, 0x2C, data
        /// length 4, 0x3A, the 4-byte number at offset 10, 0x3A at 14, the BCC at 15 and 0x0D at
        /// 16. nNo is not range-checked here; SetNextUploadNo supplies it.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;
            byte[] btTemp = new byte[4096];
            int nLength = 0;
            int nPosOfBuffer = 0;

            GaltaVia.Data.Structure.SaleMsg data;
            #region --- casting : 型変換 ---
            data = (GaltaVia.Data.Structure.SaleMsg)sendData;
            #endregion ---


            #region +++ generate C,H ~ C,DATA +++
            Buffer.BlockCopy(BitConverter.GetBytes(0x52), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            Buffer.BlockCopy(BitConverter.GetBytes(0x47), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            int nTemp = 0;
            nLength = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes((uint)nTemp), 0, btTemp, nPosOfBuffer, nLength);
            nPosOfBuffer += nLength;

            Buffer.BlockCopy(BitConverter.GetBytes(0x2C), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            // The data part is only the 4-byte record number.
            int nLengthOfData = 4;
            nLength = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)nLengthOfData), 0, btTemp, nPosOfBuffer, nLength);
            nPosOfBuffer += nLength;

            Buffer.BlockCopy(BitConverter.GetBytes(0x3A), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            uint nNo = data.nNo;
            nLength = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, btTemp, nPosOfBuffer, nLength);
            nPosOfBuffer += nLength;

            Buffer.BlockCopy(BitConverter.GetBytes(0x3A), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            // The BCC is taken from index 2 with 13 (position 15 minus 2) as the length argument
            // and stored at offset 15.
            nLength = nPosOfBuffer;
            btTemp[nPosOfBuffer] = CHECKSUM.GetBccSum(btTemp, 2, nLength - 2);
            nPosOfBuffer++;

            btTemp[nPosOfBuffer] = 0x0D;
            nPosOfBuffer++;

            #endregion +++

            #region +++ end processing 		+++
            if (btSendBuffer == null)
                btSendBuffer = new byte[nPosOfBuffer];

            Buffer.BlockCopy(btTemp, 0, btSendBuffer, 0, nPosOfBuffer);
            #endregion

            if (btSendBuffer.Length <= 0)
                nResult = 0;
            else
                nResult = ResultOfProtocol.SUCCESS;

            return btSendBuffer;
        }    

        /// <summary>
        /// Writes a 17-byte delete request with the same field layout as the upload request, but
        /// with leading bytes 0x57 0x47 and the record number taken from sendData.
        /// </summary>
        public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;
            byte[] btTemp = new byte[4096];
            uint nNo = 0;
            int nLength = 0;
            int nPosOfBuffer = 0;

            GaltaVia.Data.Structure.SaleMsg data;
            #region --- casting : 型変換 ---
            data = (GaltaVia.Data.Structure.SaleMsg)sendData;
            #endregion ---

            #region +++ generate C,H ~ C,DATA +++
            // A record number of 0 returns a null buffer with SALE_INDEX_INVALID before anything
            // is written.
            if (data.nNo < 1)
            {

                nResult = ResultOfProtocol.SALE_INDEX_INVALID;
                return btSendBuffer;
            }
            nNo = data.nNo;

            Buffer.BlockCopy(BitConverter.GetBytes(0x57), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            Buffer.BlockCopy(BitConverter.GetBytes(0x47), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            int i = 0;
            nLength = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(i), 0, btTemp, nPosOfBuffer, nLength);
            nPosOfBuffer += nLength;

            Buffer.BlockCopy(BitConverter.GetBytes(0x2C), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            // The data part is only the 4-byte record number.
            int nTemp = 4;
            nLength = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)(nTemp)), 0, btTemp, nPosOfBuffer, nLength);
            nPosOfBuffer += nLength;

            Buffer.BlockCopy(BitConverter.GetBytes(0x3A), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;

            nLength = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, btTemp, nPosOfBuffer, nLength);
            nPosOfBuffer += nLength;

            Buffer.BlockCopy(BitConverter.GetBytes(0x3A), 0, btTemp, nPosOfBuffer, m_nSizeOfByte);
            nPosOfBuffer++;
            // The BCC is computed from index 2 with the position 15 as the length argument and
            // stored at offset 15; the terminator at 16 brings the packet to 17 bytes.
            nLength = nPosOfBuffer;
            btTemp[nPosOfBuffer] = CHECKSUM.GetBccSum(btTemp, 2, nLength);
            nPosOfBuffer++;

            btTemp[nPosOfBuffer] = 0x0D;
            nPosOfBuffer++;

            #endregion +++

            #region +++ end processing 		+++
            if (btSendBuffer == null)
                btSendBuffer = new byte[nPosOfBuffer];

            Buffer.BlockCopy(btTemp, 0, btSendBuffer, 0, nPosOfBuffer);

            #endregion

            nResult = ResultOfProtocol.SUCCESS;
            return btSendBuffer;
        }
        #endregion

        #region ### Interpreting receive-data ###

        /// <summary>
        /// Reads the reply to a download. nNo in the returned object is 1 for an acknowledged reply
        /// with a matching BCC and 0 for any error. Until the whole reply has arrived, it returns
        /// an empty object with nResult left at CheckRecvPacket's value.
        /// </summary>
        public IData Interprete4Dowlnoad(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            #region +++ initializing of variable +++
            GaltaVia.Data.Structure.SaleMsg result = new GaltaVia.Data.Structure.SaleMsg();
            #endregion ++

            // An empty chunk is reported as COMM_NOT_CONNECTED through nCommState; nResult is not
            // changed on this path.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = ResultOfProtocol.COMM_NOT_CONNECTED;
                result.nNo = 0;
                return result;
            }

            #region +++ checking validation of packet +++
            // Adds this chunk to the connection's buffer; any result other than SUCCESS means the
            // reply is still incomplete or was discarded.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != ResultOfProtocol.SUCCESS)
            {
                return result;
            }
            #endregion +++

            if (nResult == ResultOfProtocol.SUCCESS)
            {
                byte bcc_sum;
                byte[] readFromScale = null;
                int nPacketLength = 0;

                // The reply is parsed from the connection's collected buffer and length, not from
                // btNowBuffer, because the reply may have come in several chunks.
                if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
                {
                    nPacketLength = ((Client)scaleConnect).m_nRecvCurSize;
                    readFromScale = ((Client)scaleConnect).m_arrRecvBuffer;
                }
                else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
                { 
                    nPacketLength = ((GaltaViaDevice)(Port)scaleConnect).m_nRecvCurSize;
                    readFromScale = ((GaltaViaDevice)(Port)scaleConnect).m_arrRecvBuffer;
                }

                // A "GG" reply is checked by computing the BCC from index 2 with length minus 4
                // and comparing it with the byte just before the final one.
                if (readFromScale[0] == 0x47 && readFromScale[1] == 0x47)	// "GG"
                {
                    bcc_sum = CHECKSUM.GetBccSum(readFromScale, 2, nPacketLength - 4);

                    if ((readFromScale[nPacketLength - 2] & 0xff) == bcc_sum)
                    {
                        nCommState = CommState.Idle;
                        result.nNo = 1;
                    }
                    else  
                    {
                        nCommState = ResultOfProtocol.CHKSUM_ERROR;
                        result.nNo = 0;
                        nResult = ResultOfProtocol.SUCCESS;
                    }
                }
                else  
                {
                    // Any other reply is treated as an error. The code is taken from byte 14 only
                    // when the length field at offsets 7 and 8 equals 5; otherwise
                    // INTERPRETING_PACKET_RECVED_IS_INVALID is used.
                    int nErrCode;

                    if (BitConverter.ToUInt16(readFromScale, 7) == 5)
                        nErrCode = readFromScale[14];
                    else
                        nErrCode = ResultOfProtocol.INTERPRETING_PACKET_RECVED_IS_INVALID;

                    // 0x99 maps to COMM_PLU_BUSY, 0x95 to COMM_PARAMETER_ERROR and 0xFE to
                    // CHKSUM_ERROR; any other code passes through into nCommState as is.
                    switch (nErrCode)
                    {
                        case 0x99: nCommState = ResultOfProtocol.COMM_PLU_BUSY; break;
                        case 0x95: nCommState = ResultOfProtocol.COMM_PARAMETER_ERROR; break;
                        default: nCommState = (nErrCode == 0xFE ? (int)ResultOfProtocol.CHKSUM_ERROR : nErrCode); break;
                    }

                    result.nNo = 0;
                    // nResult is set to SUCCESS because the reply was fully received; the error is
                    // carried in nCommState and in nNo being 0.
                    nResult = ResultOfProtocol.SUCCESS;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the reply to an upload request into the record object that was sent. It returns
        /// null while the reply is incomplete. On success nCommState is 1, and it is -99 when the
        /// scale returns number 0.
        /// </summary>
        public IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            #region +++ initializing of variable +++
            IData result = null;
            GaltaVia.Data.Structure.SaleMsg resultStruct = null;
            byte[] arrTempBuffer = null;
            byte bcc_sum = 0;
            uint val_uint32;
            ushort val_ushort = 0;
            int nLength = 0;
            int nOffsetOfData = 0;
            #endregion ++

            #region +++ checking validation of packet +++
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != ResultOfProtocol.SUCCESS)
                return resultStruct;
            #endregion +++

            byte[] readFromScale = null;
            int nPacketLength = 0;

            if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
            {
                nPacketLength = ((Client)scaleConnect).m_nRecvCurSize;
                readFromScale = ((Client)scaleConnect).m_arrRecvBuffer;

                // The first element of the connection's BackupSendData is filled in place, so the
                // caller gets the object it sent, updated with the scale's values.
                result = ((Client)scaleConnect).BackupSendData.arrData[0];
            }
            else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
            { 
                nPacketLength = ((GaltaViaDevice)(Port)scaleConnect).m_nRecvCurSize;
                readFromScale = ((GaltaViaDevice)(Port)scaleConnect).m_arrRecvBuffer;
                result = ((GaltaViaDevice)(Port)scaleConnect).BackupSendData.arrData[0];
            }

            resultStruct = (GaltaVia.Data.Structure.SaleMsg)result;

            // Only the first byte is checked here; the second byte is checked after the BCC
            // passes.
            if (readFromScale[0] == 0x57)				// "WG"
            {
                val_ushort = BitConverter.ToUInt16(readFromScale, 7);

                #region +++ checkup checksum     +++
                // The BCC covers index 2 through length minus 4 and is compared with the byte just
                // before the terminator, as in the download reply.
                bcc_sum = CHECKSUM.GetBccSum(readFromScale, 2, nPacketLength - 4);
                if ((readFromScale[nPacketLength - 2] & 0xff) == bcc_sum)
                {
                    nCommState = 1;
                    if (readFromScale[1] == 0x47)		// for "WG"
                    {

                        val_uint32 = 0;

                        #region ### PLU_NO  번호입력 ###
                        // The record number is read from offsets 10 to 13; Convert.ToUInt16 throws
                        // OverflowException if the value exceeds 65535.
                        val_uint32 = BitConverter.ToUInt32(readFromScale, 10);
                        resultStruct.nNo = Convert.ToUInt16(val_uint32);
                        #endregion ###

                        // Reads up to 30 name bytes from offset 14, clamped so a short buffer
                        // cannot be over-read; trailing zero bytes are trimmed after decoding.
                        nLength = 30;
                        nOffsetOfData = 14;
                        arrTempBuffer = new byte[nLength];
                        Array.Copy(readFromScale, nOffsetOfData, arrTempBuffer, 0, Math.Max(0, Math.Min(nLength, readFromScale.Length - nOffsetOfData)));
                        resultStruct.strName = (Language.GetUnicodStringOfBuffer(arrTempBuffer, nLanguage, -1)).Trim('\0');

                        // Number 0 marks the end of the list as -99, which ChangeStateForUploadAll
                        // then turns into Idle; number 0xFFFF is reported as COMM_PARAMETER_ERROR.
                        if (resultStruct.nNo == 0)
                            nCommState = -99;
                        else if (resultStruct.nNo == 0xFFFF)
                            nCommState = ResultOfProtocol.COMM_PARAMETER_ERROR;
                    }
                    // Keeps those two outcomes and otherwise sets 1, including when the second
                    // byte is not 0x47 and no fields were read.
                    if (nCommState != -99 && nCommState != ResultOfProtocol.COMM_PARAMETER_ERROR)
                        nCommState = 1;
                }
                else  
                {
                    nCommState = ResultOfProtocol.CHKSUM_ERROR;
                    nResult = ResultOfProtocol.SUCCESS;
                }
                #endregion +++
            }
            else  
            {
                // Errors are returned as a negative code. For example, length field 5 with 0x99 at
                // byte 14 gives -153; a shorter or differently sized reply gives
                // INTERPRETING_PACKET_RECVED_IS_INVALID.
                val_ushort = BitConverter.ToUInt16(readFromScale, 7);
                nCommState = (val_ushort == 5 && nPacketLength > 14 ? -readFromScale[14] : ResultOfProtocol.INTERPRETING_PACKET_RECVED_IS_INVALID);

                resultStruct.nNo = 0;
                nResult = ResultOfProtocol.SUCCESS;
            }

            return resultStruct;
        }   


        /// <summary>
        /// Reads the reply to a delete request; the checks and error mapping are the same as for
        /// the download reply, and nNo becomes 1 when the scale acknowledges.
        /// </summary>
        public IData Interprete4DeleteOne(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            #region +++ initializing of variable +++
            GaltaVia.Data.Structure.SaleMsg result = new GaltaVia.Data.Structure.SaleMsg();
            #endregion ++


            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = ResultOfProtocol.COMM_NOT_CONNECTED;
                result.nNo = 0;
                return result;
            }

            #region +++ checking validation of packet +++
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != ResultOfProtocol.SUCCESS)
            {
                return result;
            }
            #endregion +++

            if (nResult == ResultOfProtocol.SUCCESS)
            {
                byte bcc_sum;
                byte[] readFromScale = null;
                int nPacketLength = 0;

                if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
                {
                    nPacketLength = ((Client)scaleConnect).m_nRecvCurSize;
                    readFromScale = ((Client)scaleConnect).m_arrRecvBuffer;
                }
                else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
                {
                    nPacketLength = ((GaltaViaDevice)(Port)scaleConnect).m_nRecvCurSize;
                    readFromScale = ((GaltaViaDevice)(Port)scaleConnect).m_arrRecvBuffer;
                }

                if (readFromScale[0] == 0x47 && readFromScale[1] == 0x47)	// "GG"
                {
                    bcc_sum = CHECKSUM.GetBccSum(readFromScale, 2, nPacketLength - 4);

                    if ((readFromScale[nPacketLength - 2] & 0xff) == bcc_sum)
                    {
                        nCommState = CommState.Idle;
                        result.nNo = 1;
                    }
                    else
                    {
                        nCommState = ResultOfProtocol.CHKSUM_ERROR;
                        result.nNo = 0;
                        nResult = ResultOfProtocol.SUCCESS;
                    }
                }
                else
                {
                    int nErrCode;

                    if (BitConverter.ToUInt16(readFromScale, 7) == 5)
                        nErrCode = readFromScale[14];
                    else
                        nErrCode = ResultOfProtocol.INTERPRETING_PACKET_RECVED_IS_INVALID;

                    switch (nErrCode)
                    {
                        case 0x99: nCommState = ResultOfProtocol.COMM_PLU_BUSY; break;
                        case 0x95: nCommState = ResultOfProtocol.COMM_PARAMETER_ERROR; break;
                        default: nCommState = (nErrCode == 0xFE ? (int)ResultOfProtocol.CHKSUM_ERROR : nErrCode); break;
                    }

                    result.nNo = 0;
                    nResult = ResultOfProtocol.SUCCESS;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds one chunk to the connection's receive buffer and returns SUCCESS once the expected
        /// length has been reached. Until then it returns EXPECTING_MORE, or SITUATION_NOT_DEFINE
        /// after discarding the collected data. It works out the expected length once, from the
        /// first chunk or chunks that hold more than 10 bytes.
        /// </summary>
        private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nRet = ResultOfProtocol.EXPECTING_MORE;
            int nEndOfHeader = 8;
            int nRecvCurSize = 0;
            int nRecvExpectSize = 0;
            int nWorkType = 0;
            byte[] arrRecvBuffer = null;

            if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Client)scaleConnect).WorkType;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
            { 
                nRecvCurSize = ((GaltaViaDevice)(Port)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((GaltaViaDevice)(Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((GaltaViaDevice)(Port)scaleConnect).WorkType;
                arrRecvBuffer = ((GaltaViaDevice)(Port)scaleConnect).m_arrRecvBuffer;
            }

            #region +++ 패킷 보관 +++
            // Resets and rejects a chunk that is larger than its own array or would not fit after
            // the bytes already held; for example, holding 4090 bytes in a 4096-byte buffer
            // rejects any chunk over 6 bytes.
            if (nRecvSize > 0 && (btRecvBuffer == null || nRecvSize > btRecvBuffer.Length || arrRecvBuffer == null
                || nRecvCurSize < 0 || nRecvSize > arrRecvBuffer.Length - Math.Max(nRecvCurSize, 0)))
            {
                ResetRecvState(scaleConnect, arrRecvBuffer);
                return ResultOfProtocol.SITUATION_NOT_DEFINE;
            }

            // If part of a reply is already held, the chunk is appended after it.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                // Otherwise this chunk starts a new reply, so old contents are cleared first.
                Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else
            {
                // A chunk of zero bytes changes no state and reports EXPECTING_MORE.
                return nRet;
            }
            // The updated count is written back to the connection, which owns it across calls.
            if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
                ((Client)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
                ((GaltaViaDevice)(Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            #endregion +++

            #region +++ ExpectSize 계산 +++
            // The expected size is worked out only once, and only after more than 10 bytes have
            // arrived, so that the length byte at offset 7 is present.
            if (nRecvExpectSize == 0 && nRecvCurSize > (nEndOfHeader + 2))
            {
                if (nWorkType == Commands.UPLOAD_ALL || nWorkType == Commands.UPLOAD_INITIAL || nWorkType == Commands.UPLOAD_ONE)
                {
                    // Upload replies must start with 0x57 or 0x4E; any other first byte discards
                    // everything collected.
                    if (arrRecvBuffer[0] != 0x57 && arrRecvBuffer[0] != 0x4E)
                    {
                        if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
                        { 
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            ((GaltaViaDevice)(Port)scaleConnect).m_nRecvCurSize = 0;
                            ((GaltaViaDevice)(Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return ResultOfProtocol.SITUATION_NOT_DEFINE;
                    }
                }
                else
                {
                    // Download and delete replies must start with 0x47 or 0x4E.
                    if (arrRecvBuffer[0] != 0x47 && arrRecvBuffer[0] != 0x4E)
                    {
                        if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
                        { 
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            ((GaltaViaDevice)(Port)scaleConnect).m_nRecvCurSize = 0;
                            ((GaltaViaDevice)(Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return ResultOfProtocol.SITUATION_NOT_DEFINE;
                    }
                }

                // Expected size is the length byte plus 10 header bytes plus 3 tail bytes; for
                // example, an error reply with length 5 gives 18, and a download acknowledgement
                // with length 0 gives 13.
                int nTailSize = 3;
                ushort nSizeOfBcc = 0;
                nSizeOfBcc = Convert.ToUInt16(arrRecvBuffer[7]);

                if (nWorkType == Commands.UPLOAD_ALL || nWorkType == Commands.UPLOAD_INITIAL || nWorkType == Commands.UPLOAD_ONE)
                {
                    if (arrRecvBuffer[0] == 0x57 && arrRecvBuffer[1] == 0x47)
                    {
                        // A "WG" upload reply is expected to be 34 bytes when its length byte is
                        // over 34, and its length plus header and tail otherwise.
                        if (nSizeOfBcc > 34)
                            nRecvExpectSize = 34;
                        else
                            nRecvExpectSize = nSizeOfBcc + 10 + nTailSize;
                    }
                    else
                        nRecvExpectSize = nSizeOfBcc + 10 + nTailSize;
                }
                else
                    nRecvExpectSize = nSizeOfBcc + 10 + nTailSize;

                if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
                    ((Client)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
                    ((GaltaViaDevice)(Port)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
            }
            #endregion +++

            #region +++ 패킷수신 완료확인 +++
            // The reply is complete once the bytes held reach the expected size; an expected size
            // of 0 means the header has not been read yet.
            if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0)
            {
                nRet = ResultOfProtocol.SUCCESS;
            }
            #endregion +++

            return nRet;
        }

        /// <summary>
        /// Clears the shared receive buffer when there is one and zeroes both counters, so the next
        /// chunk starts a new reply.
        /// </summary>
        private void ResetRecvState(IConnect scaleConnect, byte[] arrRecvBuffer)
        {
            if (arrRecvBuffer != null)
                Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
            if (scaleConnect.GetKind() == (int)KindOfConnect.Ethernet)
            {
                ((Client)scaleConnect).m_nRecvCurSize = 0;
                ((Client)scaleConnect).m_nRecvExpectSize = 0;
            }
            else if (scaleConnect.GetKind() == (int)KindOfConnect.Serial)
            {
                ((GaltaViaDevice)(Port)scaleConnect).m_nRecvCurSize = 0;
                ((GaltaViaDevice)(Port)scaleConnect).m_nRecvExpectSize = 0;
            }
        }

        /// <summary>
        /// Counts bytes from nStart up to the first zero byte or nEnd, whichever comes first; for
        /// example, bytes 41 42 00 from 0 to 5 give 2.
        /// </summary>
        private int GetStrLenByNull(byte[] arrData, int nStart, int nEnd)
        {
            int i;
            int nLength = 0;

            for (i = nStart; i < nEnd; i++)
            {
                if (arrData[i] == (byte)0x00)
                    break;

                nLength++;
            }

            return nLength;
        }

        #endregion	// ------------
        #endregion
    }
    #endregion
}
