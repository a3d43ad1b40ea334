/*
 * Builds request packets and decodes replies for exchanging barcode records with a scale over a
 * connection that is either a network Client or a serial Port. MakePacket and RecvPacket read the
 * connection's WorkType and send each call down the matching path: download (send one record),
 * upload-all (ask for the record numbered one past CountOnMultiSend) or delete-one. Every request
 * has the same frame: two header bytes, a 4-byte ID, a separator, a 2-byte body length, a
 * separator, the body, a separator, a BCC byte and an end marker. Replies may arrive in pieces, so
 * each interpreter first calls CheckRecvPacket, which appends the piece to the connection's
 * receive buffer, works out the expected length from the header, and reports OK only once enough
 * bytes are held. The interpreters then decode that accumulated buffer, not the latest piece,
 * verify the BCC, and report the outcome through nCommState and the returned record.
 */
using System;
using System.Text;
using System.IO.Ports;

using Zaldetor;
using Zaldetor.Serial;
using Zaldetor.Ethernet;
using GaltaVia;
using GaltaVia.Data.Structure;
using Data = GaltaVia.Data;

namespace Cl5kJr
{
    /// <summary>
    /// Holds no per-exchange state of its own; receive buffers, counters, work type and the
    /// backed-up request all live on the Client or Port object passed into each call.
    /// </summary>
    internal class Barcode
    {
        private Int32 UserLevel = 0;
        /// <summary>
        /// Field widths in bytes, used to advance the write offset nStart. Copying m_nSizeOfByte
        /// bytes from BitConverter.GetBytes keeps only the first byte of a wider value, which is
        /// its lowest-order byte on little-endian hosts.
        /// </summary>
        private const Int32 m_nSizeOfByte = 1;
        private const Int32 m_nSizeOfUInt16 = 2;
        private const Int32 m_nSizeOfUInt32 = 4;
        #region construct
        public Barcode(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }
        #endregion construct

        #region method
        /// <summary>
        /// Returns null and leaves nResult untouched when the work type matches none of the three
        /// cases. This includes a connection that is neither a client nor a port, where the work
        /// type stays 0.
        /// </summary>
        public Byte[] MakePacket(Int32 nLanguage, IConnect scaleConnect, Data.IData sendData, ref Int32 nResult)
        {
            Byte[] sendBuffer = null;
            int nWorkType = 0;
            if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case ScaleSubFlag.WORK_DOWNLOAD:
                    sendBuffer = this.Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case ScaleSubFlag.WORK_UPLOAD_ALL:
                    // The record number is written into sendData before the packet is built, so
                    // the upload request carries the next number to fetch.
                    this.SetNextUploadNo(scaleConnect, ref sendData);
                    sendBuffer = this.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case ScaleSubFlag.WORK_DELETE_ONE:
                    sendBuffer = this.Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                default:
                    break;
            }

            return sendBuffer;
        }
        /// <summary>
        /// btRecvBuffer holds only the latest received piece. Each interpreter merges it into the
        /// connection's buffer and decodes only when the reply is complete; until then nResult
        /// holds CheckRecvPacket's pending or restart code.
        /// </summary>
        public Data.IData RecvPacket(Int32 nLanguage, Byte[] btRecvBuffer, Int32 nRecvSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState)
        {
            Data.IData recvData = null;
            int nWorkType = 0;
            if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case ScaleSubFlag.WORK_DOWNLOAD:
                    recvData = this.Interprete4Dowlnoad(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case ScaleSubFlag.WORK_UPLOAD_ALL:
                    recvData = this.Interprete4Upload(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref scaleConnect, ref nResult, ref nCommState);
                    // For upload-all the state from Interprete4Upload is remapped afterwards, so a
                    // successfully decoded record is reported as STATE_UPLOAD_FLAGS_NEXT rather
                    // than STATE_OK.
                    nCommState = this.ChangeStateForUploadAll(nCommState);
                    break;
                case ScaleSubFlag.WORK_DELETE_ONE:
                    recvData = this.Interprete4DeleteOne(
                        nLanguage, btRecvBuffer, nRecvSize,
                        ref scaleConnect, ref nResult, ref nCommState);
                    break;
                default:
                    break;
            }

            return recvData;
        }

        /// <summary>
        /// to set next index no.
        /// </summary>
        /// <param name="scaleConnect"></param>
        /// <param name="sendData"></param>
        private void SetNextUploadNo(IConnect scaleConnect, ref Data.IData sendData)
        {
            // The next number is one past the connection's CountOnMultiSend: a count of 0 gives 1
            // and a count of 3 gives 4. A connection of neither kind leaves the count at 0, so the
            // number becomes 1. In the default unchecked context the UInt16 cast keeps only the
            // low 16 bits.
            int countOnMultiSend = 0;
            if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
            {
                countOnMultiSend = ((Client)scaleConnect).CountOnMultiSend;
            }
            else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
            {
                countOnMultiSend = ((Port)scaleConnect).CountOnMultiSend;
            }

            ((Data.Structure.Barcode)sendData).nNo = (UInt16)(countOnMultiSend + 1);

            return;
        }
        /// <summary>
        /// to change communition state for uploading all data.
        /// </summary>
        /// <param name="nCommState"></param>
        /// <returns></returns>
        private Int32 ChangeStateForUploadAll(Int32 nCommState)
        {
            // STATE_UPLOADING becomes STATE_OK and STATE_OK becomes STATE_UPLOAD_FLAGS_NEXT. Any
            // other state, such as STATE_BCCError or a negative error code, passes through
            // unchanged.
            Int32 nRet = nCommState;

            if (nCommState == ScaleSubFlag.STATE_UPLOADING)
            {
                nRet = ScaleSubFlag.STATE_OK;
            }
            else if (nCommState == ScaleSubFlag.STATE_OK)
            {
                nRet = ScaleSubFlag.STATE_UPLOAD_FLAGS_NEXT;
            }

            return nRet;
        }

        /// <summary>
        /// 단일 파일을 전송하기 위한 패킷을 생산한다.
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="sendData"></param>
        /// <param name="nResult"></param>
        /// <returns></returns>
        public Byte[] Make4Download(Int32 nLanguage, IConnect scaleConnect, Data.IData sendData, ref Int32 nResult)
        {
            Byte[] sendbuffer = null;
            Byte[] bFormat = null;
            // A new array starts zero-filled, so any byte that is skipped rather than written,
            // such as the unused tail of the format field, goes out as zero.
            Byte[] nowBuffer = new Byte[Zaldetor.ConstGlobal.BUFF_SIZE_NORMAL];
            UInt32 nFlag = 0;
            Int32 nSizeOfData = 0;
            Int32 nStart = 0;

            Data.Structure.Barcode data = (Data.Structure.Barcode)sendData;

            nFlag = data.nNo;
            // Record number 0 is rejected before anything is written: nResult becomes ERROR_INDEX
            // and null is returned.
            if (data.nNo < 1)
            {
                nResult = ScaleSubFlag.ERROR_INDEX;

                return sendbuffer;
            }

            /* 헤더 */
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.HEADER_BASE), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte;
            // Both header bytes are the first byte of each constant's BitConverter output, because
            // only one byte is copied.
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.HEADER_BARCODE), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte;

            /* ID */
            nSizeOfData = 4;
            // The 4-byte ID field is always written as zero by this builder.
            System.Buffer.BlockCopy(BitConverter.GetBytes(0), 0, nowBuffer, nStart, nSizeOfData); nStart += nSizeOfData;
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.PORT_SEPERATOR1), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte;

            /* L_CNT */
            int nLen = ConstBarcode.SIZE_OF_UInt32 + ConstBarcode.SIZE_OF_CHAR + ConstBarcode.SIZE_OF_BYTE * ConstBarcode.MAX_LEN_OF_FORMAT;
            // L_CNT is the body length: number, type and format field, without the separators
            // around them. It is sent as 2 bytes, so it is truncated to UInt16.
            nSizeOfData = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nLen), 0, nowBuffer, nStart, nSizeOfData); nStart += nSizeOfData;
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.PORT_SEPERATOR2), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte; //':'

            /* 바코드 부문 */
            /* no */
            nSizeOfData = 4;
            // The UInt16 record number is widened to a 4-byte field; for example, nNo 3 is sent as
            // 03 00 00 00 on a little-endian host.
            System.Buffer.BlockCopy(BitConverter.GetBytes(nFlag), 0, nowBuffer, nStart, nSizeOfData); nStart += nSizeOfData;

            /* type */
            System.Buffer.BlockCopy(BitConverter.GetBytes(data.nType), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte;
            /* format */
            if (bFormat != null)
            {
                Array.Clear(bFormat, 0, bFormat.Length);
                bFormat = null;
            }
            // The format field has a fixed width. An encoded format longer than the field is cut
            // to the field width, and a shorter one is left zero-padded by the fresh buffer.
            nSizeOfData = ConstBarcode.SIZE_OF_BYTE * ConstBarcode.MAX_LEN_OF_FORMAT;

            if (data.strFormat != null)
            {
                // The string is encoded with the code page chosen by nLanguage, so the byte count
                // can differ from the character count.
                bFormat = Language.GetBufferAsCodePage(data.strFormat, nLanguage);

                if (bFormat.Length > nSizeOfData)
                {
                    System.Buffer.BlockCopy(bFormat, 0, nowBuffer, nStart, nSizeOfData);
                }
                else
                {
                    System.Buffer.BlockCopy(bFormat, 0, nowBuffer, nStart, bFormat.Length);
                }
            }
            // The offset advances by the full field width even when strFormat is null, in which
            // case the field stays all zero and the frame length does not change.
            nStart += nSizeOfData;

            /* ':' */
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.PORT_SEPERATOR2), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte;

            /* BCC */
            nSizeOfData = nStart;
            // The start offset evaluates to 2, because nSizeOfData was just set equal to nStart,
            // so the two header bytes are left out of the BCC; the running length nStart is passed
            // as the count.
            nowBuffer[nStart] = CHECKSUM.GetBccSum(nowBuffer, (nStart - nSizeOfData) + 2, nSizeOfData);
            nStart += m_nSizeOfByte;

            /* 종료 */
            nowBuffer[nStart] = ScaleSubFlag.PORT_SEPERATOR3;
            nStart += m_nSizeOfByte;

            /* sendBuffer 으로 전송 바이트만큼 배열복사 */
            if (sendbuffer == null) { sendbuffer = new Byte[nStart]; }
            // The download frame is 18 + F bytes, where F is the format field width: 10 bytes up
            // to the body, 5 bytes of number and type, F bytes of format, then the separator, BCC
            // and end marker. Only those bytes are copied out of the working buffer.
            System.Buffer.BlockCopy(nowBuffer, 0, sendbuffer, 0, nStart);

            nResult = ScaleSubFlag.OK;

            return sendbuffer;
        }
        /// <summary>
        /// 여러개의 파일을 받기 위한 패킷을 생산한다.
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="sendData"></param>
        /// <param name="nResult"></param>
        /// <returns></returns>
        public Byte[] Make4Upload(Int32 nLanguage, IConnect scaleConnect, Data.IData sendData, ref Int32 nResult)
        {
            Byte[] sendbuffer = null;
            // The upload request uses the same frame with HEADER_UPLOAD_PROGRESS first and a body
            // of only the 4-byte record number. Through MakePacket, that number has already been
            // set by SetNextUploadNo.
            Byte[] nowBuffer = new Byte[Zaldetor.ConstGlobal.BUFF_SIZE_NORMAL];
            Int32 nSizeOfData = 0;
            Int32 nStart = 0;

            Data.Structure.Barcode data = (Data.Structure.Barcode)sendData;

            /* 헤더 */
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.HEADER_UPLOAD_PROGRESS), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte;
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.HEADER_BARCODE), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte;

            /* ID */
            UInt32 nSeq = 0;
            nSizeOfData = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nSeq), 0, nowBuffer, nStart, nSizeOfData); nStart += nSizeOfData;
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.PORT_SEPERATOR1), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte;

            /* L_CNT */
            int nLen = ConstBarcode.SIZE_OF_UInt32;
            // The body is only the 4-byte record number, so L_CNT is ConstBarcode.SIZE_OF_UInt32.
            nSizeOfData = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nLen), 0, nowBuffer, nStart, nSizeOfData); nStart += nSizeOfData;
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.PORT_SEPERATOR2), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte; //':'

            /* 바코드 부문 */
            /* no */
            UInt32 nNoOfBarcode = data.nNo;
            nSizeOfData = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nNoOfBarcode), 0, nowBuffer, nStart, nSizeOfData); nStart += nSizeOfData;
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.PORT_SEPERATOR2), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte; //':'

            /* BCC */
            nSizeOfData = nStart;
            // At this point nStart is 15, so the BCC covers 13 bytes, offsets 2 to 14: everything
            // after the header up to and including the closing separator. The finished frame is 17
            // bytes.
            nowBuffer[nStart] = CHECKSUM.GetBccSum(nowBuffer, 2, nSizeOfData - 2);
            nStart += m_nSizeOfByte;

            /* 종료 */
            nowBuffer[nStart] = ScaleSubFlag.PORT_SEPERATOR3;
            nStart += m_nSizeOfByte;

            /* sendBuffer 으로 전송 바이트만큼 배열복사 */
            if (sendbuffer == null) { sendbuffer = new Byte[nStart]; }
            System.Buffer.BlockCopy(nowBuffer, 0, sendbuffer, 0, nStart);

            if (sendbuffer.Length != 0) { nResult = ScaleSubFlag.OK; }
            else { nResult = ScaleSubFlag.FALSE; }

            return sendbuffer;
        }
        /// <summary>
        /// 단일 파일삭제 위한 패킷을 생산한다.
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="sendData"></param>
        /// <param name="nResult"></param>
        /// <returns></returns>
        public Byte[] Make4DeleteOne(Int32 nLanguage, IConnect scaleConnect, Data.IData sendData, ref Int32 nResult)
        {
            Byte[] sendbuffer = null;
            Byte[] nowBuffer = new Byte[Zaldetor.ConstGlobal.BUFF_SIZE_NORMAL];
            Int32 nSizeOfData = 0;
            Int32 nStart = 0;

            Data.Structure.Barcode data = (Data.Structure.Barcode)sendData;

            // As with download, record number 0 is refused with ERROR_INDEX and a null buffer.
            if (data.nNo < 1)
            {
                nResult = ScaleSubFlag.ERROR_INDEX;

                return sendbuffer;
            }
            // Apart from starting with HEADER_BASE, this frame has the same 17-byte layout as the
            // upload request, carrying the number of the record to delete.
            UInt32 nNoOfBarcode = data.nNo;

            /* 헤더 */
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.HEADER_BASE), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte;
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.HEADER_BARCODE), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte;

            /* ID */
            UInt32 nSeq = 0;
            nSizeOfData = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nSeq), 0, nowBuffer, nStart, nSizeOfData); nStart += nSizeOfData;
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.PORT_SEPERATOR1), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte;

            /* L_CNT */
            int nLen = ConstBarcode.SIZE_OF_UInt32;
            nSizeOfData = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nLen), 0, nowBuffer, nStart, nSizeOfData); nStart += nSizeOfData;
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.PORT_SEPERATOR2), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte; //':'

            /* 바코드 부문 */
            /* no */
            nSizeOfData = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nNoOfBarcode), 0, nowBuffer, nStart, nSizeOfData); nStart += nSizeOfData;
            System.Buffer.BlockCopy(BitConverter.GetBytes(ScaleSubFlag.PORT_SEPERATOR2), 0, nowBuffer, nStart, m_nSizeOfByte); nStart += m_nSizeOfByte; //':'

            /* BCC */
            nSizeOfData = nStart;
            // The BCC starts after the two header bytes and is given the running length nStart, 15
            // here, as the count.
            nowBuffer[nStart] = CHECKSUM.GetBccSum(nowBuffer, 2, nSizeOfData);
            nStart += m_nSizeOfByte;

            /* 종료 */
            nowBuffer[nStart] = ScaleSubFlag.PORT_SEPERATOR3;
            nStart += m_nSizeOfByte;

            /* sendBuffer 으로 전송 바이트만큼 배열복사 */
            if (sendbuffer == null) { sendbuffer = new Byte[nStart]; }
            System.Buffer.BlockCopy(nowBuffer, 0, sendbuffer, 0, nStart);

            nResult = ScaleSubFlag.OK;

            return sendbuffer;
        }

        /// <summary>
        /// 배열로 받은 데이터를 여기서 처리하여 수신 받은 데이터 구조체에 묶음
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btNowBuffer">받은 버퍼</param>
        /// <param name="nNowSize">받은 버퍼의 크기</param>
        /// <param name="scaleConnect"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
        public Data.IData Interprete4Dowlnoad(Int32 nLanguage, Byte[] btNowBuffer, Int32 nNowSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState)
        {
            // A fresh record is returned whose nNo acts as the outcome flag: 1 when the scale
            // accepted the download, 0 otherwise.
            Data.Structure.Barcode retData = new Data.Structure.Barcode();

            // A missing or empty piece sets STATE_BUFFER_DOESNT_EXIST and leaves nResult as the
            // caller passed it.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = ScaleSubFlag.STATE_BUFFER_DOESNT_EXIST;
                retData.nNo = 0;

                return retData;
            }

            /* 수신데이터 유효성 체크 */
            nResult = this.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            // While the reply is still incomplete or was discarded, the record is returned
            // untouched, and nResult carries the code from CheckRecvPacket so the caller can feed
            // the next piece or start again.
            if (nResult != ScaleSubFlag.OK)
            {
                return retData;
            }

            /* 1-1. checksum 계산 */
            Byte BCCSum = 0;
            Byte[] pBuffer = null;
            Int32 nSizeOfRecv = 0;
            // From here on, decoding uses the connection's accumulated buffer and byte count, not
            // the piece passed in.
            if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
            {
                nSizeOfRecv = ((Client)scaleConnect).m_nRecvCurSize;
                pBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
            {
                nSizeOfRecv = ((Port)scaleConnect).m_nRecvCurSize;
                pBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            /* 정상응답 */
            if (pBuffer[0] == ScaleSubFlag.HEADER_OK0 && pBuffer[1] == ScaleSubFlag.HEADER_BARCODE)
            {
                // The BCC spans offsets 2 through size−3, which is size−4 bytes between the header
                // and the BCC. The received BCC sits at size−2 because the last byte is the end
                // marker; for a 17-byte reply, bytes 2 to 14 are summed and compared with byte 15.
                BCCSum = CHECKSUM.GetBccSum(pBuffer, 2, nSizeOfRecv - 4);
                if ((pBuffer[nSizeOfRecv - 2] & 0xFF) == BCCSum)
                {
                    nCommState = ScaleSubFlag.STATE_OK;
                    retData.nNo = 1; //OR-OFF
                }
                else
                {
                    nCommState = ScaleSubFlag.STATE_BCCError;
                    retData.nNo = 0; //OR-OFF
                    // nResult is still OK on a checksum mismatch, so the failure is reported only
                    // through nCommState and nNo.
                    nResult = ScaleSubFlag.OK;
                }
            }
            else // 에러응답
            {
                /* 단축번호 중복 에러일 경우 */
                int nTemp = 0;
                // The 16-bit length field sits at offset 7, after two header bytes, the 4-byte ID
                // and a separator. When it is 5, the error code is read from byte 14, the fifth
                // body byte after the body start at offset 10; otherwise -ERROR_NO4HEADER is used.
                if (System.BitConverter.ToUInt16(pBuffer, 7) == 5)
                {
                    nTemp = (int)pBuffer[14];
                }
                else
                {
                    nTemp = -ScaleSubFlag.ERROR_NO4HEADER;
                }

                // Two scale codes are replaced with barcode-specific states and 254 is negated;
                // every other value, including -ERROR_NO4HEADER, becomes nCommState unchanged.
                switch (nTemp)
                {
                    /* 에러코드 153에 대한 재정의 */
                    case ScaleSubFlag.ERROR_NO18_MATCH_NOT_FOUND:
                        nCommState = ScaleSubFlag.ERROR_BARCODE_NO18_MATCH_NOT_FOUND;
                        break;
                    /* 에러코드 149에 대한 재정의 */
                    case ScaleSubFlag.ERROR_FORMAT_IS_WRONG:
                        nCommState = ScaleSubFlag.ERROR_BARCODE_FORMAT_IS_WRONG;
                        break;
                    default:
                        if (nTemp == 254) { nCommState = -254; }
                        else { nCommState = nTemp; }
                        break;
                }
                retData.nNo = 0; //OR-OFF
                // The reply was fully received and understood, so nResult is OK and the scale's
                // refusal is carried only in nCommState.
                nResult = ScaleSubFlag.OK;
            }

            return (Data.IData)retData;
        }
        public Data.IData Interprete4Upload(Int32 nLanguage, Byte[] btNowBuffer, Int32 nNowSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState)
        {
            // There is no separate null check here. CheckRecvPacket returns a failure code for a
            // null or empty piece, and in that case this method returns null.
            Data.IData retData = null;
            Data.Structure.Barcode barcode = null;
            Byte[] bFormat = null;
            Byte BCCSum = 0;
            UInt32 u32NoOfBarcode = 0;
            UInt16 u16Mid = 0;

            /* 수신데이터 유효성 체크 */
            nResult = this.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ScaleSubFlag.OK)
            {
                return barcode;
            }

            /* 1-1. checksum 계산 */
            Byte[] rBuffer = null;
            Int32 nSizeOfRecv = 0;
            if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
            {
                nSizeOfRecv = ((Client)scaleConnect).m_nRecvCurSize;
                rBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
                // The record that was sent, kept as the first item of the connection's
                // BackupSendData, is filled with the reply, so the returned object is that same
                // record.
                retData = ((Client)scaleConnect).BackupSendData.arrData[0];
            }
            else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
            {
                nSizeOfRecv = ((Port)scaleConnect).m_nRecvCurSize;
                rBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
                retData = ((Port)scaleConnect).BackupSendData.arrData[0];
            }

            barcode = (Data.Structure.Barcode)retData;

            Int32 n = 0;

            /* 정상응답 */
            if (rBuffer[0] == ScaleSubFlag.HEADER_BASE)
            {
                // A successful upload reply starts with HEADER_BASE. The length read here is used
                // only in the error branch below.
                u16Mid = System.BitConverter.ToUInt16(rBuffer, 7);		/* 5:정상응답, 0:에러응답 */
                // The checksum span and the position of the received BCC are the same as in the
                // download reply.
                BCCSum = CHECKSUM.GetBccSum(rBuffer, 2, nSizeOfRecv - 4);

                /* 정상 응답 */
                if ((rBuffer[nSizeOfRecv - 2] & 0xFF) == BCCSum)
                {
                    /* 항목 부문 시작 index  */
                    if (rBuffer[1] == ScaleSubFlag.HEADER_BARCODE) /* 'B' */
                    {
                        /* 헤더가 바코드 */
                        n = 10;

                        /* 식별 no */
                        u32NoOfBarcode = System.BitConverter.ToUInt32(rBuffer, n);
                        // The body starts at offset 10, mirroring the request frame.
                        // Convert.ToUInt16 throws OverflowException if the 4-byte number is above
                        // 65535.
                        barcode.nNo = Convert.ToUInt16(u32NoOfBarcode);
                        n += m_nSizeOfUInt32;

                        /* type */
                        barcode.nType = (Byte)rBuffer[n]; n++;

                        /* 포맷정보 */
                        bFormat = new Byte[ConstBarcode.SIZE_OF_CHAR * ConstBarcode.MAX_LEN_OF_FORMAT];
                        // The format field starts at offset 15, after the number and the type
                        // byte. It is decoded with the nLanguage code page, and NUL characters are
                        // trimmed from both ends.
                        System.Array.Copy(rBuffer, n, bFormat, 0, ConstBarcode.SIZE_OF_CHAR * ConstBarcode.MAX_LEN_OF_FORMAT);
                        barcode.strFormat = Language.GetUnicodStringOfBuffer(bFormat, nLanguage, -1).Trim(new char[] { (char)0 });

                        nCommState = ScaleSubFlag.STATE_OK;
                    }

                    // The state is OK whenever the BCC matches, even if byte 1 is not the barcode
                    // header, in which case the record keeps the values it was sent with.
                    // RecvPacket then turns this OK into STATE_UPLOAD_FLAGS_NEXT.
                    nCommState = ScaleSubFlag.STATE_OK;
                }
                else
                {
                    // On a checksum mismatch the record is returned with the values it was sent
                    // with, and nResult is OK.
                    nCommState = ScaleSubFlag.STATE_BCCError;
                    nResult = ScaleSubFlag.OK;
                }
            }
            else
            {
                u16Mid = System.BitConverter.ToUInt16(rBuffer, 7);		/* 5:정상응답, 0:에러응답 */
                // Here the error byte is negated, so a code of 3 becomes -3. When the length field
                // is not 5, the state is -ERROR_NO4HEADER.
                nCommState = ((u16Mid == 5)) ? -rBuffer[14] : -ScaleSubFlag.ERROR_NO4HEADER;
                /* index 없음 */
                barcode.nNo = 0;
                nResult = ScaleSubFlag.OK;
            }

            return (Data.IData)barcode;
        }
        public Data.IData Interprete4DeleteOne(Int32 nLanguage, Byte[] btNowBuffer, Int32 nNowSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState)
        {
            // The reply is handled like the download reply: nNo is set to 1 when the deletion was
            // accepted and 0 for a checksum mismatch or an error reply.
            Data.Structure.Barcode retData = new Data.Structure.Barcode();

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = ScaleSubFlag.STATE_BUFFER_DOESNT_EXIST;
                retData.nNo = 0; //OR-OFF

                return retData;
            }

            /* 1. 수신데이터 유효성 체크 */
            nResult = this.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            // An incomplete or discarded reply returns the record with its default number, and
            // nResult carries the code from CheckRecvPacket.
            if (nResult != ScaleSubFlag.OK)
            {
                return retData;
            }

            /* 2. checksum 계산 */
            Byte BCCSum = 0;
            Byte[] pBuffer = null;
            Int32 nSizeOfRecv = 0;
            if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
            {
                nSizeOfRecv = ((Client)scaleConnect).m_nRecvCurSize;
                pBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
            {
                nSizeOfRecv = ((Port)scaleConnect).m_nRecvCurSize;
                pBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            /* 3. 정상응답 */
            if (pBuffer[0] == ScaleSubFlag.HEADER_OK0 && pBuffer[1] == ScaleSubFlag.HEADER_BARCODE)
            {
                // The BCC covers offsets 2 through size−3 and is compared with the byte just
                // before the end marker.
                BCCSum = CHECKSUM.GetBccSum(pBuffer, 2, nSizeOfRecv - 4);
                if ((pBuffer[nSizeOfRecv - 2] & 0xFF) == BCCSum)
                {
                    nCommState = ScaleSubFlag.STATE_OK;
                    retData.nNo = 1; //OR-OFF
                }
                else
                {
                    nCommState = ScaleSubFlag.STATE_BCCError;
                    retData.nNo = 0; //OR-OFF
                    nResult = ScaleSubFlag.OK;
                }
            }
            else // 에러응답
            {
                /* 단축번호 중복 에러일 경우 */
                int nTemp = 0;
                // When the 16-bit length at offset 7 is 5, the error code is the byte at offset
                // 14; otherwise -ERROR_NO4HEADER is used.
                if (System.BitConverter.ToUInt16(pBuffer, 7) == 5)
                {
                    nTemp = (int)pBuffer[14];
                }
                else
                {
                    nTemp = -ScaleSubFlag.ERROR_NO4HEADER;
                }

                // The same remapping as for download: two codes get barcode-specific states, 254
                // is negated, and any other value passes through as is.
                switch (nTemp)
                {
                    /* 에러코드 153에 대한 재정의 */
                    case ScaleSubFlag.ERROR_NO18_MATCH_NOT_FOUND:
                        nCommState = ScaleSubFlag.ERROR_BARCODE_NO18_MATCH_NOT_FOUND;
                        break;
                    /* 에러코드 149에 대한 재정의 */
                    case ScaleSubFlag.ERROR_FORMAT_IS_WRONG:
                        nCommState = ScaleSubFlag.ERROR_BARCODE_FORMAT_IS_WRONG;
                        break;
                    default:
                        if (nTemp == 254) { nCommState = -254; }
                        else { nCommState = nTemp; }
                        break;
                }

                retData.nNo = 0; //OR-OFF
                // nResult is OK because the reply itself was read in full; the deletion failure is
                // reported through nCommState and nNo 0.
                nResult = ScaleSubFlag.OK;
            }

            return (Data.IData)retData;
        }
        /// <summary>
        /// 수신된 데이터 유효성 체크
        /// 호출된 후 1.접속확인, 2.정상/에러, 3. 유효성 처리함
        /// </summary>
        /// <param name="btRcvBuffer"></param>
        /// <param name="nRecvSize"></param>
        /// <param name="scaleConnect"></param>
        /// <returns></returns>
        private int CheckRecvPacket(byte[] btRecvBuffer, Int32 nRecvSize, ref IConnect scaleConnect)
        {
            // FAIL_RECEIVE_AND_NEXT is the result for "not complete yet"; it becomes OK only once
            // the byte count reaches the expected length.
            Int32 nResult = ScaleSubFlag.FAIL_RECEIVE_AND_NEXT;

            int nCurrent = 0; // receive count
            int nExpect = 0;	// expected count
            Int32 nWorkData = 0;
            Byte[] pBuffer = null;
            if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
            {
                nCurrent = ((Client)scaleConnect).m_nRecvCurSize; // receive count
                nExpect = ((Client)scaleConnect).m_nRecvExpectSize;		// expected count
                nWorkData = ((Client)scaleConnect).WorkType;
                pBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
            {
                nCurrent = ((Port)scaleConnect).m_nRecvCurSize; // receive count
                nExpect = ((Port)scaleConnect).m_nRecvExpectSize;		// expected count
                nWorkData = ((Port)scaleConnect).WorkType;
                pBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            // This rejects a piece that would not fit. For example, a 1024-byte receive buffer
            // already holding 1000 bytes rejects a 30-byte piece, because 1000 > 994. The buffer
            // and both counters are then reset, and the reply must start over.
            int nOffset = (nCurrent > 0) ? nCurrent : 0;
            if (nRecvSize > 0
                && (btRecvBuffer == null || nRecvSize > btRecvBuffer.Length || nOffset > pBuffer.Length - nRecvSize))
            {
                if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
                {
                    Array.Clear(pBuffer, 0, pBuffer.Length); //memset 
                    ((Client)scaleConnect).m_nRecvCurSize = ScaleSubFlag.FALSE;
                    ((Client)scaleConnect).m_nRecvExpectSize = ScaleSubFlag.FALSE;
                }
                else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
                {
                    Array.Clear(pBuffer, 0, pBuffer.Length); //memset 
                    ((Port)scaleConnect).m_nRecvCurSize = ScaleSubFlag.FALSE;
                    ((Port)scaleConnect).m_nRecvExpectSize = ScaleSubFlag.FALSE;
                }

                return ScaleSubFlag.FAIL_BACK_AND_RESTART;
            }

            // With bytes already held, the piece is appended at the current count. Otherwise the
            // buffer is cleared first, so no bytes from an earlier reply remain behind the new
            // one.
            if (nCurrent > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, pBuffer, nCurrent, nRecvSize);
                nCurrent += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(pBuffer, 0, pBuffer.Length); //memset 
                Array.Copy(btRecvBuffer, 0, pBuffer, 0, nRecvSize);
                nCurrent = nRecvSize;
            }
            else
            {
                // A piece of zero or negative size changes nothing and is reported as still
                // pending.
                return nResult;
            }

            // The new count is stored on the connection so the next call appends after it.
            if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
            {
                ((Client)scaleConnect).m_nRecvCurSize = nCurrent;
            }
            else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
            {
                ((Port)scaleConnect).m_nRecvCurSize = nCurrent;
            }

            // The expected length is worked out only once, while it is still 0 and more than
            // NUMBER_TEN bytes are held, which is enough to reach the length byte at offset 7.
            if (nExpect == 0 && nCurrent > ScaleSubFlag.NUMBER_TEN)
            {
                /* 응답받을 데이터길이 구함, 0:성공 5:실패 */
                if (nWorkData == 2000 || nWorkData == 2001 || nWorkData == ScaleSubFlag.WORK_UPLOAD_ALL)
                {
                    // For work types 2000, 2001 and upload-all, the first byte must be HEADER_BASE
                    // or HEADER_OK1; any other first byte discards the buffer and asks for a
                    // restart.
                    if (pBuffer[0] != ScaleSubFlag.HEADER_BASE && pBuffer[0] != ScaleSubFlag.HEADER_OK1)
                    {
                        if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
                        {
                            Array.Clear(pBuffer, 0, pBuffer.Length); //memset 
                            ((Client)scaleConnect).m_nRecvCurSize = ScaleSubFlag.FALSE;
                            ((Client)scaleConnect).m_nRecvExpectSize = ScaleSubFlag.FALSE;
                        }
                        else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
                        {
                            Array.Clear(pBuffer, 0, pBuffer.Length); //memset 
                            ((Port)scaleConnect).m_nRecvCurSize = ScaleSubFlag.FALSE;
                            ((Port)scaleConnect).m_nRecvExpectSize = ScaleSubFlag.FALSE;
                        }

                        return ScaleSubFlag.FAIL_BACK_AND_RESTART;
                    }
                }
                else
                {
                    // For every other work type, the first byte must be HEADER_OK0 or HEADER_OK1.
                    if (pBuffer[0] != ScaleSubFlag.HEADER_OK0 && pBuffer[0] != ScaleSubFlag.HEADER_OK1)
                    {
                        if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
                        {
                            Array.Clear(pBuffer, 0, pBuffer.Length); //memset 
                            ((Client)scaleConnect).m_nRecvCurSize = ScaleSubFlag.FALSE;
                            ((Client)scaleConnect).m_nRecvExpectSize = ScaleSubFlag.FALSE;
                        }
                        else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
                        {
                            Array.Clear(pBuffer, 0, pBuffer.Length); //memset 
                            ((Port)scaleConnect).m_nRecvCurSize = ScaleSubFlag.FALSE;
                            ((Port)scaleConnect).m_nRecvExpectSize = ScaleSubFlag.FALSE;
                        }

                        return ScaleSubFlag.FAIL_BACK_AND_RESTART;
                    }
                }

                // These three bytes follow the body in the frame layout built above: the closing
                // separator, the BCC and the end marker.
                Int32 sizeOfCheckSum = 3;
                UInt16 u16Mid = 0;

                // Only the single byte at offset 7, the first byte of the length field, is used
                // here as the body length.
                u16Mid = Convert.ToUInt16(pBuffer[7]);  //mid가 응답받을 데이터의 갯수

                /* 응답는 헤더를 교체한 값임 */
                if ((nWorkData == 2000 || nWorkData == 2001 || nWorkData == ScaleSubFlag.WORK_UPLOAD_ALL)
                    && pBuffer[0] == ScaleSubFlag.HEADER_BASE && pBuffer[1] == ScaleSubFlag.HEADER_BARCODE)
                {
                    // A barcode upload reply is capped at 36 expected bytes; a shorter one is sized
                    // from its length byte.
                    if (u16Mid > 36)
                    {
                        nExpect = 36;
                    }
                    else
                    {
                        // For example, a length byte of 5 gives an expected size of 8 +
                        // SIZE_OF_INIT_RECV.
                        nExpect = u16Mid + ScaleSubFlag.SIZE_OF_INIT_RECV + sizeOfCheckSum;
                    }
                }
                else
                {		/* 응답은 원 헤더값 */
                    nExpect = u16Mid + ScaleSubFlag.SIZE_OF_INIT_RECV + sizeOfCheckSum;
                }

                if (scaleConnect.GetKind() == ScaleDevice.KIND_CLIENT)
                {
                    ((Client)scaleConnect).m_nRecvExpectSize = nExpect;
                }
                else if (scaleConnect.GetKind() == ScaleDevice.KIND_PORT)
                {
                    ((Port)scaleConnect).m_nRecvExpectSize = nExpect;
                }
            }

            /* 수신 버퍼 카운터가 응답갯수이상이 넘어오면 */
            if (nCurrent >= nExpect && nExpect > 0)
            {
                // The reply counts as complete once the held count reaches the expected size; any
                // extra bytes remain in the buffer past that point.
                nResult = ScaleSubFlag.OK;
            }

            return nResult;
        }
        #endregion method
    }
}
