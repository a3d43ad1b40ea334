/*
 * Builds request packets for clerk records and interprets the scale's replies over an Ethernet or
 * a serial connection. MakePacket and RecvPacket both read WorkType from the device state behind
 * the connection and dispatch on it. The three packet types are a WRITE packet carrying a record
 * number and a 24-byte name, a READ request for one record number, and a WRITE packet carrying the
 * number alone. Each interpreter first hands the received chunk to CheckRecvPacket, which
 * accumulates it in the device's shared receive buffer and counters and reports when a whole
 * packet has arrived. Only then is that shared buffer checked for header, checksum or error code,
 * and the outcome is reported through nCommState, nResult and the returned record.
 */
using System;
using System.Text;
using Zaldetor;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using GaltaVia;
using Zaldetor.Ethernet;
using Zaldetor.Serial;

namespace Cl5kJr
{
    /// <summary>
    /// Holds no receive state of its own; the buffer, current size and expected size all live on
    /// the ScaleDevice behind each IConnect.
    /// </summary>
    class Clerk
    {
        private int UserLevel = 0;

        /// <summary>
        /// Widths in bytes of the packet fields (1, 2 and 4), used both as copy lengths and to
        /// advance the write offset nPacketSize.
        /// </summary>
        private int m_nSizeOfByte = sizeof(Byte);
        private int m_nSizeOfUInt16 = sizeof(UInt16);
        private int m_nSizeOfUInt32 = sizeof(UInt32);

        public Clerk(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }
        #region Make Packet
        /// <summary>
        /// When the work type matches none of the three cases, the buffer stays null and nResult is
        /// left as passed; a connection that is neither Ethernet nor serial leaves the work type at
        /// 0. Otherwise the chosen builder sets nResult.
        /// </summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;

            int nWorkType = 0;

            if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
            {
                nWorkType = ((ScaleDevice)(Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
            {
                nWorkType = ((ScaleDevice)(Port)scaleConnect).WorkType;
            }


            switch (nWorkType)
            {
                case (int)K200K3xx.CmdType.DWL_CL:
                    btSendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)K200K3xx.CmdType.UPL_CL_SEQ:
                    // For a sequential upload the requested number is first written into sendData
                    // from the device's send counter, so the request carries CountOnMultiSend + 1.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)K200K3xx.CmdType.ERASE_CL:
                    btSendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return btSendBuffer;
        }

        #endregion

        #region Parse Packet
        /// <summary>
        /// interprets the received buffer according to the current work type
        /// </summary>
        /// <returns>interpreted data</returns>
        public IData RecvPacket(int nLanguage,
                               byte[] btRecvBuffer, int nRecvSize,
                               ref IConnect scaleConnect,
                               ref int nResult, ref int nCommState)
        {
            IData sendData = null;

            int nWorkType = 0;

            if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
            {
                nWorkType = ((ScaleDevice)(Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
            {
                nWorkType = ((ScaleDevice)(Port)scaleConnect).WorkType;
            }

            // Each interpreter sets nResult to the CheckRecvPacket code, so any value other than
            // ERROR.NONE means the packet is still incomplete or was discarded; nCommState carries
            // the reply's outcome.
            switch (nWorkType)
            {
                case (int)K200K3xx.CmdType.DWL_CL:
                    sendData = Interprete4Dowlnoad(nLanguage, btRecvBuffer, nRecvSize,
                                                   ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)K200K3xx.CmdType.UPL_CL_SEQ:
                    sendData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize,
                                                 ref scaleConnect, ref nResult, ref nCommState);
                    // Only upload replies pass through ChangeStateForUploadAll, which remaps the
                    // state the interpreter left behind.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case (int)K200K3xx.CmdType.ERASE_CL:
                    sendData = Interprete4DeleteOne(nLanguage, btRecvBuffer, nRecvSize,
                                                    ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return sendData;
        }

        /// <summary>
        /// 선택된 데이터의 다음 번호(index)를 가져온다
        /// </summary>
        /// <param name="sendData"></param>
        void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            // Example: with CountOnMultiSend 4 the record is requested as number 5. A connection
            // of neither kind leaves the count 0, so number 1 is requested. sendData must be a
            // GaltaVia.Data.Structure.Clerk, or the cast throws InvalidCastException.
            int nCountOnMultiSend = 0;

            if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
            {
                nCountOnMultiSend = ((ScaleDevice)(Client)scaleConnect).CountOnMultiSend;
            }
            else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
            {
                nCountOnMultiSend = ((ScaleDevice)(Port)scaleConnect).CountOnMultiSend;
            }

            ((GaltaVia.Data.Structure.Clerk)sendData).nNo = (ushort)(nCountOnMultiSend + 1);
        }

        /// <summary>
        /// -ACK_50, which Interprete4Upload sets for record number 0, becomes PACKET, and PACKET
        /// becomes -ENDOFDATA; every other state passes through unchanged. Interprete4Upload leaves
        /// nCommState untouched when the packet is incomplete, so a caller passing PACKET on such a
        /// call gets -ENDOFDATA back.
        /// </summary>
        int ChangeStateForUploadAll(int nCommState)
        {
            int nResult = nCommState;

            switch (nCommState)
            {
                case -(int)K200K3xx.CommState.ACK_50:
                    nResult = (int)K200K3xx.CommState.PACKET;
                    break;
                case (int)K200K3xx.CommState.PACKET:
                    nResult = -(int)K200K3xx.CommState.ENDOFDATA;
                    break;
            }

            return nResult;
        }

        #endregion

        #region Make Packet
        /// <summary>
        /// 단건 가져오기 요청 패킷을 만듭니다.
        /// </summary>
        public byte[] Make4Download(int nLanguage, IConnect scaleConnect,
                                    IData sendData, ref int nResult)
        {
            byte[] btResult = null;
            byte[] btAscii = null;

            // The packet is built in a zeroed scratch buffer of PACKET_SIZE bytes, so any name
            // bytes left unwritten stay 0; only the filled prefix is returned.
            byte[] btSendBuffer = new byte[K200K3xx.PACKET_SIZE];
            uint nBufferSize = (uint)K200K3xx.PACKET_SIZE;
            int nPacketId = 0;
            int nSizeToCopy = 0;
            int nPacketSize = 0;

            GaltaVia.Data.Structure.Clerk clerk = (GaltaVia.Data.Structure.Clerk)sendData;
            // nBufferSize is reused to hold the record number, which goes out as a 4-byte unsigned
            // value at offset 10.
            nBufferSize = clerk.nNo;

            // Numbers below 1 return null with WRONG_INDEX before anything is written.
            if (clerk.nNo < 1)
            {
                nResult = (int)K200K3xx.ERROR.WRONG_INDEX;
                return btResult;
            }

            // set header.
            System.Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.COMMAND_IDX.WRITE), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;
            System.Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.COMMAND_ACTION.CL), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;
            // pass 0
            nSizeToCopy = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nPacketId), 0, btSendBuffer, nPacketSize, nSizeToCopy);
            nPacketSize += nSizeToCopy;
            // set ,
            System.Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.DELIMITER.RQST), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;

            // Data length 28 covers the 4-byte number plus the 24-byte name field that follow.
            int nData = 28;
            nSizeToCopy = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(BitConverter.GetBytes((ushort)nData), 0, btSendBuffer, nPacketSize, nSizeToCopy);
            nPacketSize += nSizeToCopy;

            // set :
            System.Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.DELIMITER.RESULT), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;

            // set clerk number
            nSizeToCopy = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nBufferSize), 0, btSendBuffer, nPacketSize, nSizeToCopy);
            nPacketSize += nSizeToCopy;

            // The name field is always 24 bytes wide: nPacketSize advances by 24 whether or not a
            // name was written, so an empty or null name leaves the field all zero.
            nSizeToCopy = 24;
            // convert to code page 949 or unicode(default)
            if (!string.IsNullOrEmpty(clerk.strName))
            {
                btAscii = Language.GetBufferAsCodePage(clerk.strName, nLanguage);
                // buffer size upper 24
                if (btAscii.Length >= nSizeToCopy)
                {
                    // An encoding of 24 bytes or more is cut to its first 23 bytes plus a 0; for
                    // example, a 30-byte encoding keeps bytes 0 to 22 and byte 23 becomes 0.
                    btAscii[nSizeToCopy - 1] = 0x00;
                    System.Buffer.BlockCopy(btAscii, 0, btSendBuffer, nPacketSize, nSizeToCopy);
                }
                else
                {
                    System.Buffer.BlockCopy(btAscii, 0, btSendBuffer, nPacketSize, btAscii.Length);
                    // A shorter encoding is followed by one 0 byte; for example, a 5-byte name
                    // fills offsets 14 to 18 and offset 19 is 0.
                    btSendBuffer[nPacketSize + btAscii.Length] = 0x00;
                }
            }

            nPacketSize += nSizeToCopy;

            // set :
            System.Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.DELIMITER.RESULT), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;

            int nSize = nPacketSize;

            // nPacketSize is 39 here (10 header bytes, 4 number bytes, 24 name bytes and the
            // closing delimiter). The checksum computed from offset 2 goes at 39 and the
            // packet-end marker at 40, for 41 bytes in all.
            btSendBuffer[nPacketSize] = CHECKSUM.GetBccSum(btSendBuffer, 2, nSize);
            nPacketSize++;

            btSendBuffer[nPacketSize] = (byte)K200K3xx.COMMAND_EXTENSION.DELIMITER_PACKET;
            nPacketSize++;

            if (btResult == null)
            {
                btResult = new byte[nPacketSize];
            }
            // The result is an exact-length copy of the filled prefix of the scratch buffer.
            Buffer.BlockCopy(btSendBuffer, 0, btResult, 0, nPacketSize);

            nResult = (int)K200K3xx.ERROR.NONE;

            return btResult;
        }

        /// <summary>
        /// 전체 가져오기 요청 패킷을 만듭니다.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, IConnect scaleConnect,
                                  IData sendData, ref int nResult)
        {
            byte[] btResult = null;

            // The layout matches Make4DeleteOne except for the READ command byte: a 10-byte
            // header, the number as 4 bytes at offset 10, a delimiter at 14, the checksum at 15
            // and the end marker at 16, 17 bytes in all.
            byte[] btSendBuffer = new byte[K200K3xx.PACKET_SIZE];
            uint nPacketId = 0;
            int nSizeToCopy = 0;
            int nPacketSize = 0;

            // Unlike the other two builders, this one checks no lower bound on nNo, so number 0 is
            // sent as it stands.
            GaltaVia.Data.Structure.Clerk clerk = (GaltaVia.Data.Structure.Clerk)sendData;

            // set header.
            Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.COMMAND_IDX.READ), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;
            Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.COMMAND_ACTION.CL), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;

            // set packet id
            nPacketId = 0;
            nSizeToCopy = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nPacketId), 0, btSendBuffer, nPacketSize, nSizeToCopy);
            nPacketSize += nSizeToCopy;

            // set ,
            Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.DELIMITER.RQST), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;


            int nData = 4;
            nSizeToCopy = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)nData), 0, btSendBuffer, nPacketSize, nSizeToCopy);
            nPacketSize += nSizeToCopy;

            // set :
            Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.DELIMITER.RESULT), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;


            // The number is widened to a 4-byte int; on a little-endian machine number 5 goes out
            // as bytes 05 00 00 00.
            nData = (int)clerk.nNo;
            nSizeToCopy = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nData), 0, btSendBuffer, nPacketSize, nSizeToCopy);
            nPacketSize += nSizeToCopy;

            // set :
            Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.DELIMITER.RESULT), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;


            int nSize = nPacketSize;

            // Here GetBccSum receives offset 2 and nSize - 2, which is 13, while the checksum byte
            // itself lands at offset 15.
            btSendBuffer[nPacketSize] = CHECKSUM.GetBccSum(btSendBuffer, 2, nSize - 2);
            nPacketSize++;

            btSendBuffer[nPacketSize] = (byte)K200K3xx.COMMAND_EXTENSION.DELIMITER_PACKET;
            nPacketSize++;

            if (btResult == null)
            {
                btResult = new byte[nPacketSize];
            }
            Buffer.BlockCopy(btSendBuffer, 0, btResult, 0, nPacketSize);

            if (btResult.Length == 0)
            {
                nResult = (int)K200K3xx.ERROR.SIZE_ZERO;
            }
            else
            {
                nResult = (int)K200K3xx.ERROR.NONE;
            }

            return btResult;
        }

        /// <summary>
        /// 단건 삭제 요청 패킷을 만듭니다.
        /// </summary>
        public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect,
                                     IData sendData, ref int nResult)
        {
            byte[] btResult = null;

            byte[] btSendBuffer = new byte[K200K3xx.PACKET_SIZE];
            uint nPacketId = 0;
            int nSizeToCopy = 0;
            int nPacketSize = 0;

            GaltaVia.Data.Structure.Clerk clerk = (GaltaVia.Data.Structure.Clerk)sendData;
            // Numbers below 1 are refused with WRONG_INDEX and a null buffer, as in Make4Download.
            if (clerk.nNo < 1)
            {
                nResult = (int)K200K3xx.ERROR.WRONG_INDEX;
                return btResult;
            }

            // The record number is widened to a 4-byte unsigned value for the data field.
            uint nWriteSize = clerk.nNo;

            // set header.
            Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.COMMAND_IDX.WRITE), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;
            Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.COMMAND_ACTION.CL), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;

            // set packet id
            nSizeToCopy = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nPacketId), 0, btSendBuffer, nPacketSize, nSizeToCopy);
            nPacketSize += nSizeToCopy;  // = 6

            // set ,
            Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.DELIMITER.RQST), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte;    // = 7

            // Data length 4: only the number follows, with no name field.
            int nData = 4;
            nSizeToCopy = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)nData), 0, btSendBuffer, nPacketSize, nSizeToCopy);
            nPacketSize += nSizeToCopy;   // = 9

            // set :
            Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.DELIMITER.RESULT), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte; // = 10

            nSizeToCopy = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nWriteSize), 0, btSendBuffer, nPacketSize, nSizeToCopy);
            nPacketSize += nSizeToCopy;  // = 14

            // set :
            Buffer.BlockCopy(BitConverter.GetBytes((byte)K200K3xx.DELIMITER.RESULT), 0, btSendBuffer, nPacketSize, m_nSizeOfByte);
            nPacketSize += m_nSizeOfByte; // = 15

            int nSize = nPacketSize;

            // GetBccSum receives offset 2 and 15, the position the checksum byte is written to.
            btSendBuffer[nPacketSize] = CHECKSUM.GetBccSum(btSendBuffer, 2, nPacketSize);
            nPacketSize++; // = 16

            btSendBuffer[nPacketSize] = (byte)K200K3xx.COMMAND_EXTENSION.DELIMITER_PACKET;
            nPacketSize++; // = 17

            if (btResult == null)
            {
                btResult = new byte[nPacketSize];
            }
            Buffer.BlockCopy(btSendBuffer, 0, btResult, 0, nPacketSize);

            nResult = (int)K200K3xx.ERROR.NONE;

            return btResult;
        }
        #endregion

        #region Interprete Packet
        /// <summary>
        /// Data 요청 응답을 packet으로 변환
        /// </summary>
        /// <param name="btNowBuffer">수신 데이터</param>
        /// <param name="nNowSize">수신 바이트</param>
        /// <returns>변환된 packet</returns>
        public IData Interprete4Dowlnoad(int nLanguage, byte[] btNowBuffer, int nNowSize,
                                         ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // A new record is returned on every path. Its nNo acts as a flag rather than a record
            // number: it is set to 1 for a valid acknowledgement and to 0 for an empty call or an
            // error reply.
            GaltaVia.Data.Structure.Clerk clerk = new GaltaVia.Data.Structure.Clerk();

            // An empty call (null buffer or zero size) reports -RCV_CLEAR, leaves nResult
            // untouched and does not touch the device's receive state.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -(int)K200K3xx.CommState.RCV_CLEAR;
                clerk.nNo = 0;
                return clerk;
            }


            // CheckRecvPacket appends the chunk to the device's receive buffer; everything after
            // this point reads that accumulated buffer, not btNowBuffer.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)K200K3xx.ERROR.NONE)
            {
                // This line reads the current receive size for the connection's line kind.
                string str = string.Format("packet count:{0}",
                                           scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET
                                           ? ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize
                                           : ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize);
                // When the packet is incomplete or was discarded, the record goes back with
                // nCommState as passed and nResult holding the CheckRecvPacket code.
                return clerk;
            }


            byte btCheckSum;
            byte[] btBuffer = null;
            int nSize = 0;

            if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
            {
                nSize = ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize;
                btBuffer = ((ScaleDevice)(Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
            {
                nSize = ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize;
                btBuffer = ((ScaleDevice)(Port)scaleConnect).m_arrRecvBuffer;
            }

            // A 'G' first byte with the CL action byte is the acknowledgement; any other reply is
            // read as an error reply.
            if (btBuffer[0] == (byte)'G'
                && btBuffer[1] == (byte)K200K3xx.COMMAND_ACTION.CL)
            {
                // The last byte is the packet-end marker, so the checksum sits at nSize - 2; for
                // an 18-byte reply it is byte 16, compared with GetBccSum over offset 2 and 14.
                btCheckSum = CHECKSUM.GetBccSum(btBuffer, 2, nSize - 4);
                if ((btBuffer[nSize - 2] & (byte)0xFF) == btCheckSum)
                {
                    nCommState = (int)K200K3xx.CommState.ENDOFRCV;
                    clerk.nNo = 1;
                }
                else
                {
                    // A checksum mismatch counts as an outcome rather than a receive failure, so
                    // nResult is forced to NONE and only nCommState reports it.
                    nCommState = -(int)K200K3xx.CommState.CHECKSUM;
                    clerk.nNo = 0;
                    nResult = (int)K200K3xx.ERROR.NONE;
                }
            }
            else
            {
                int nError = 0;
                // An extended ACK carries its error code as one byte at OFFSET_ERROR; any other
                // reply is given -ACK.BCR, which then goes through the same mapping.
                if (BitConverter.ToUInt16(btBuffer, K200K3xx.OFFSET_COMMAND) == (int)K200K3xx.ACK.EXTENDED)
                {
                    nError = btBuffer[K200K3xx.OFFSET_ERROR];
                }
                else
                {
                    nError = -(int)K200K3xx.ACK.BCR;
                }

                // Two echo codes are translated into other states, and a code equal to
                // CommState.CHECKSUM is negated. Any other code, whether a positive byte or -BCR,
                // becomes nCommState as it is.
                switch (nError)
                {
                    case (int)K200K3xx.ECHO.DATA_TYPE:
                        nCommState = -(int)K200K3xx.CommState.DATA_NO;  // -89
                        break;
                    case (int)K200K3xx.ECHO.COMMAND:
                        nCommState = -(int)K200K3xx.CommState.DATA_TYPE;  // -95
                        break;
                    default:
                        if (nError == (int)K200K3xx.CommState.CHECKSUM)
                        {
                            nCommState = -(int)K200K3xx.CommState.CHECKSUM;  // -254
                        }
                        else
                        {
                            nCommState = nError;
                        }
                        break;
                }

                clerk.nNo = 0;
                nResult = (int)K200K3xx.ERROR.NONE;
            }

            return clerk;
        }

        /// <summary>
        /// 전체 가져오기 요청 응답을 packet으로 변환
        /// </summary>
        /// <param name="btNowBuffer">수신 데이터</param>
        /// <param name="nNowSize">수신 바이트</param>
        /// <returns>변환된 packet</returns>
        public IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize,
                                       ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Unlike the other two interpreters, this one has no empty-input check, and it fills
            // and returns the record saved on the device as BackupSendData.arrData[0] rather than
            // a new one.
            IData sendData = null;
            GaltaVia.Data.Structure.Clerk clerk = null;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)K200K3xx.ERROR.NONE)
            {
                // clerk is still null at this point, so an incomplete or discarded packet returns
                // null with nCommState untouched.
                return clerk;
            }


            byte[] btBuffer = null;
            int nSize = 0;

            if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
            {
                nSize = ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize;
                btBuffer = ((ScaleDevice)(Client)scaleConnect).m_arrRecvBuffer;
                // The saved record is updated in place; the later cast requires it to be a
                // GaltaVia.Data.Structure.Clerk.
                sendData = ((ScaleDevice)(Client)scaleConnect).BackupSendData.arrData[0];
            }
            else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
            {
                nSize = ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize;
                btBuffer = ((ScaleDevice)(Port)scaleConnect).m_arrRecvBuffer;
                sendData = ((ScaleDevice)(Port)scaleConnect).BackupSendData.arrData[0];
            }
            clerk = (GaltaVia.Data.Structure.Clerk)sendData;

            byte btCheckSum;
            int nOffset = 0;
            int nSizeToCopy = 0;

            // A reply whose first byte is WRITE carries a record; any other first byte is treated
            // as an error reply.
            if (btBuffer[0] == (byte)K200K3xx.COMMAND_IDX.WRITE)
            {
                // As in the single-record interpreters, the checksum is read from the byte before
                // the end marker.
                btCheckSum = CHECKSUM.GetBccSum(btBuffer, 2, nSize - 4);

                // normal packet [W][CL]['0'][ ][':'][n][':'][CHECKSUM/15]
                if ((btBuffer[nSize - 2] & (byte)0xFF) == btCheckSum)
                {
                    nCommState = (int)K200K3xx.CommState.ENDOFRCV;

                    if (btBuffer[1] == (byte)K200K3xx.COMMAND_ACTION.CL)
                    {
                        // System.Convert.ToUInt16 throws OverflowException if the 4-byte number
                        // exceeds 65535.
                        uint nData = BitConverter.ToUInt32(btBuffer, K200K3xx.OFFSET_DATA);
                        clerk.nNo = System.Convert.ToUInt16(nData);
                        nSizeToCopy = 24;
                        // The name is the 24 bytes starting at offset 14, directly after the
                        // 4-byte number; Trim strips NUL characters from both ends of the decoded
                        // text, removing the zero padding.
                        nOffset = 14;
                        byte[] btAscii = new byte[24];
                        Array.Copy(btBuffer, nOffset, btAscii, 0, nSizeToCopy);
                        clerk.strName = GaltaVia.Language.GetUnicodStringOfBuffer(btAscii, nLanguage).Trim('\0');

                        // Number 0 marks the end of the list and 0xFFFF an invalid entry. These two
                        // states replace ENDOFRCV.
                        if (clerk.nNo == 0)
                        {
                            nCommState = -(int)K200K3xx.CommState.ACK_50;
                        }
                        else if (clerk.nNo == 0xffff)
                        {
                            nCommState = -(int)K200K3xx.CommState.DATA_TYPE;
                        }
                    }
                }
                else
                {
                    // On a checksum mismatch the record keeps the values it held before; only
                    // nCommState reports the failure.
                    nCommState = -(int)K200K3xx.CommState.CHECKSUM;
                    nResult = (int)K200K3xx.ERROR.NONE;
                }
            }
            else
            {
                int nLen = BitConverter.ToUInt16(btBuffer, K200K3xx.OFFSET_COMMAND);
                // Error codes are negated directly here: an extended ACK with error byte 7 gives
                // -7, with no echo-code mapping as in the single-record interpreters. The number
                // is cleared to 0.
                nCommState = (nLen == (int)K200K3xx.ACK.EXTENDED) ? -btBuffer[K200K3xx.OFFSET_ERROR] : -(int)K200K3xx.ACK.BCR;
                clerk.nNo = 0;
                nResult = (int)K200K3xx.ERROR.NONE;
            }

            return clerk;
        }


        /// <summary>
        /// 삭제 결과를 packet으로 변환
        /// </summary>
        /// <param name="btNowBuffer">수신 데이터</param>
        /// <param name="nNowSize">수신 바이트</param>
        /// <returns>변환된 packet</returns>
        public IData Interprete4DeleteOne(int nLanguage, byte[] btNowBuffer, int nNowSize,
                                          ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Follows the same steps as Interprete4Dowlnoad: nNo becomes 1 for a 'G'/CL
            // acknowledgement with a matching checksum, and 0 for an empty call, a checksum
            // mismatch or an error reply.
            GaltaVia.Data.Structure.Clerk clerk = new GaltaVia.Data.Structure.Clerk();

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -(int)K200K3xx.CommState.RCV_CLEAR;
                clerk.nNo = 0;
                return clerk;
            }


            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)K200K3xx.ERROR.NONE)
            {
                string str = string.Format("packet count:{0}",
                                           scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET
                                           ? ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize
                                           : ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize);
                // An incomplete or discarded packet returns the new record with nCommState as
                // passed.
                return clerk;
            }


            byte btCheckSum;
            byte[] btBuffer = null;
            int nSize = 0;

            if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
            {
                nSize = ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize;
                btBuffer = ((ScaleDevice)(Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
            {
                nSize = ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize;
                btBuffer = ((ScaleDevice)(Port)scaleConnect).m_arrRecvBuffer;
            }

            if (btBuffer[0] == (byte)'G'
                && btBuffer[1] == (byte)K200K3xx.COMMAND_ACTION.CL)
            {
                btCheckSum = CHECKSUM.GetBccSum(btBuffer, 2, nSize - 4);
                if ((btBuffer[nSize - 2] & (byte)0xFF) == btCheckSum)
                {
                    nCommState = (int)K200K3xx.CommState.ENDOFRCV;
                    clerk.nNo = 1;
                }
                else
                {
                    nCommState = -(int)K200K3xx.CommState.CHECKSUM;
                    clerk.nNo = 0;
                    nResult = (int)K200K3xx.ERROR.NONE;
                }
            }
            else
            {
                int nError = 0;
                // Error codes are mapped exactly as in Interprete4Dowlnoad.
                if (BitConverter.ToUInt16(btBuffer, K200K3xx.OFFSET_COMMAND) == (int)K200K3xx.ACK.EXTENDED)
                {
                    nError = btBuffer[K200K3xx.OFFSET_ERROR];
                }
                else
                {
                    nError = -(int)K200K3xx.ACK.BCR;
                }

                switch (nError)
                {
                    case (int)K200K3xx.ECHO.DATA_TYPE:
                        nCommState = -(int)K200K3xx.CommState.DATA_NO;  // -89
                        break;
                    case (int)K200K3xx.ECHO.COMMAND:
                        nCommState = -(int)K200K3xx.CommState.DATA_TYPE;  // -95
                        break;
                    default:
                        if (nError == (int)K200K3xx.CommState.CHECKSUM)
                        {
                            nCommState = -(int)K200K3xx.CommState.CHECKSUM;  // -254
                        }
                        else
                        {
                            nCommState = nError;
                        }
                        break;
                }

                clerk.nNo = 0;
                nResult = (int)K200K3xx.ERROR.NONE;
            }

            return clerk;
        }
        #endregion

        #region private-member functions
        /// <summary>
        /// 통신 포트에서 수신한 데이터를 누적하고 packet 완료 여부를 확인한다.
        /// 
        /// return : 
        ///     ERROR.NONE       packet complete
        ///     ERROR.SIZE_ZERO  unexpected header or data beyond buffer, buffer cleared
        ///     else             packet not complete yet
        /// </summary>
        /// <param name="btRecvBuffer">수신된 buffer</param>
        /// <param name="nRecvSize">수신 길이</param>
        /// <returns></returns>
        int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize,
                            ref IConnect scaleConnect)
        {
            // The default SIZE_NEGATIVE means the packet is not complete yet; callers get it while
            // bytes are still arriving.
            int nResult = (int)K200K3xx.ERROR.SIZE_NEGATIVE;

            int nCurSize = 0;
            int nExpectSize = 0;
            int nWorkType = 0;
            byte[] btBuffer = null;

            // The current size, expected total and buffer are shared with the device and persist
            // between calls; of the methods here, only this one changes them.
            if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
            {
                nCurSize = ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((ScaleDevice)(Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((ScaleDevice)(Client)scaleConnect).WorkType;
                btBuffer = ((ScaleDevice)(Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
            {
                nCurSize = ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((ScaleDevice)(Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((ScaleDevice)(Port)scaleConnect).WorkType;
                btBuffer = ((ScaleDevice)(Port)scaleConnect).m_arrRecvBuffer;
            }

            // A negative stored size, or a chunk larger than the space left, discards everything.
            // For example, with a 64-byte buffer already holding 60 bytes, a 5-byte chunk clears
            // the buffer and both counters and returns SIZE_ZERO.
            if (nRecvSize > 0
                && (nCurSize < 0 || nRecvSize > btBuffer.Length - Math.Max(nCurSize, 0)))
            {
                if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
                {
                    Array.Clear(btBuffer, 0, btBuffer.Length);
                    ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize = 0;
                    ((ScaleDevice)(Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
                {
                    Array.Clear(btBuffer, 0, btBuffer.Length);
                    ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize = 0;
                    ((ScaleDevice)(Port)scaleConnect).m_nRecvExpectSize = 0;
                }

                return (int)K200K3xx.ERROR.SIZE_ZERO;
            }

            // If bytes are already held, the chunk is appended at the current end.
            if (nCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, btBuffer, nCurSize, nRecvSize);
                nCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                // The first chunk of a packet clears the whole buffer first, so bytes left from an
                // earlier, longer packet cannot be read as header or length fields.
                Array.Clear(btBuffer, 0, btBuffer.Length);
                Array.Copy(btRecvBuffer, 0, btBuffer, 0, nRecvSize);
                nCurSize = nRecvSize;
            }
            else
            {
                // A zero or negative nRecvSize changes nothing and reports that the packet is not
                // complete.
                return nResult;
            }

            // The new size is written back so that the next call appends after it.
            if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
            {
                ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize = nCurSize;
            }
            else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
            {
                ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize = nCurSize;
            }

            // The expected size is worked out only once: on the first call that holds more than 10
            // bytes while none is set, when the header and its length byte at offset 7 are
            // present.
            if (nExpectSize == 0 && nCurSize > 10)
            {
                // Work types 2000, 2001 and UPL_CL_SEQ expect a reply starting with the WRITE
                // byte, and every other work type expects 'G'. Both accept a NONE first byte; any
                // other first byte discards the buffer with SIZE_ZERO.
                if (nWorkType == 2000
                    || nWorkType == 2001
                    || nWorkType == (int)K200K3xx.CmdType.UPL_CL_SEQ)
                {
                    if (btBuffer[0] != (byte)K200K3xx.COMMAND_IDX.WRITE
                        && btBuffer[0] != (byte)K200K3xx.COMMAND_IDX.NONE)
                    {
                        if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
                        {
                            Array.Clear(btBuffer, 0, btBuffer.Length);
                            ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)(Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
                        {
                            Array.Clear(btBuffer, 0, btBuffer.Length);
                            ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)(Port)scaleConnect).m_nRecvExpectSize = 0;
                        }

                        return (int)K200K3xx.ERROR.SIZE_ZERO;
                    }
                }
                else
                {
                    if (btBuffer[0] != (byte)'G'
                        && btBuffer[0] != (byte)K200K3xx.COMMAND_IDX.NONE)
                    {
                        if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
                        {
                            Array.Clear(btBuffer, 0, btBuffer.Length);
                            ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)(Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
                        {
                            Array.Clear(btBuffer, 0, btBuffer.Length);
                            ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)(Port)scaleConnect).m_nRecvExpectSize = 0;
                        }

                        return (int)K200K3xx.ERROR.SIZE_ZERO;
                    }
                }

                int nSizeOfPacket = K200K3xx.POSITION_SIZE; // 3

                ushort nSize = 0;

                // Only the single byte at offset 7 is read as the length, so it ranges from 0 to
                // 255.
                nSize = Convert.ToUInt16(btBuffer[7]);

                // For every reply, the expected total is the length byte + OFFSET_DATA +
                // POSITION_SIZE, except for the one clamped case below.
                if (nWorkType == 2000
                    || nWorkType == 2001
                    || nWorkType == (int)K200K3xx.CmdType.UPL_CL_SEQ)
                {
                    if (btBuffer[0] == (byte)K200K3xx.COMMAND_IDX.WRITE
                        && btBuffer[1] == (byte)K200K3xx.COMMAND_ACTION.CL)
                    {
                        // A WRITE/CL upload reply is capped at 36 bytes. A shorter length field
                        // expects the data length plus the header and trailing bytes.
                        if (nSize > 36)
                        {
                            nExpectSize = 36;
                        }
                        else
                        {
                            nExpectSize = nSize + K200K3xx.OFFSET_DATA + nSizeOfPacket;
                        }
                    }
                    else
                    {
                        nExpectSize = nSize + K200K3xx.OFFSET_DATA + nSizeOfPacket;
                    }
                }
                else
                {
                    nExpectSize = nSize + K200K3xx.OFFSET_DATA + nSizeOfPacket;
                }

                // With the expected size stored on the device, later chunks skip this block and
                // only compare sizes.
                if (scaleConnect.GetKind() == (int)K200K3xx.Line.ETHERNET)
                {
                    ((ScaleDevice)(Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
                }
                else if (scaleConnect.GetKind() == (int)K200K3xx.Line.SERIAL)
                {
                    ((ScaleDevice)(Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
                }
            }

            // The packet is complete once the held bytes reach the expected total. The counters
            // are not reset here on success, so the held packet stays readable by the interpreter.
            if (nCurSize >= nExpectSize && nExpectSize > 0)
            {
                nResult = (int)K200K3xx.ERROR.NONE;
            }

            return nResult;
        }
        #endregion
    }
}
