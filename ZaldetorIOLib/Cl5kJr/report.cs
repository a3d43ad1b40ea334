/*
 * Builds request frames for, and decodes reply frames from, report upload and report delete
 * exchanges with a scale reached through an Ethernet client or a serial port. MakePacket and
 * RecvPacket route on the connection's WorkType. Uploads are numbered by SetNextUploadNo, framed
 * by Make4Upload, decoded by Interprete4Upload and re-judged by ChangeStateForUploadAll. Both
 * delete work types share Make4DeleteOne and Interprete4Delete. All progress lives on the
 * connection object: WorkData, LastUploadNo, CountOnMultiSend, arrResetData and the receive buffer
 * with its sizes. Each decoder that reads a frame starts with CheckRecvPacket, which buffers
 * chunks until a whole frame is in.
 */
using System;
using System.Text;

namespace Cl5kJr
{
    /// <summary>
    /// Holds no exchange state of its own: each call reads and updates the connection it is given.
    /// A request must therefore be numbered and built before its reply is decoded, because the
    /// decoders take nNo from the connection's BackupSendData and feed it into LastUploadNo for the
    /// next SetNextUploadNo.
    /// </summary>
    internal class Report
    {
        int UserLevel;
        public enum SEND_STEP { DATE = 1, DATA = 2 };
        /// <summary>
        /// Byte widths used to advance the write index. 2 and 4 are the lengths
        /// BitConverter.GetBytes returns for a ushort and an int, so the index stays in step with
        /// what Buffer.BlockCopy writes.
        /// </summary>
        private const int m_nSizeOfByte   = 1,
                          m_nSizeOfUInt16 = 2,
                          m_nSizeOfUInt32 = 4;

        public Report(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }
        /// <summary>
        /// Returns the frame to send for the connection's current work type, or null with nResult
        /// untouched when the work type is neither an upload nor a delete. For UPLOAD_ALL the
        /// request object is renumbered before framing. Calling this twice for one request
        /// therefore advances CountOnMultiSend twice, and the second call numbers from LastUploadNo
        /// instead of starting at 1.
        /// </summary>
        public byte[] MakePacket(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btResult = null;

            int nWorkType = 0;
            // Only Ethernet clients and serial ports expose WorkType; for any other kind nWorkType
            // stays 0.
            if(scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            }
            else if(scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
            }

            switch(nWorkType) {
                case (int)GaltaVia.Packet.WORK_TYPE.UPLOAD_ALL:
                    // Numbering must come first, because Make4Upload reads nNo from the same
                    // sendData object that SetNextUploadNo has just written.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btResult = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)GaltaVia.Packet.WORK_TYPE.DELETE_ONE:
                case (int)GaltaVia.Packet.WORK_TYPE.DELETE_ALL:
                    // DELETE_ONE and DELETE_ALL produce the identical frame, since Make4DeleteOne
                    // writes no field of sendData into it.
                    btResult = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return btResult;

        }


        /// <summary>
        /// Decodes one received chunk under the connection's work type. A decoder returns null
        /// while the frame is still incomplete, and nResult then carries CheckRecvPacket's code.
        /// For uploads the state is still passed through ChangeStateForUploadAll in that case, so
        /// nCommState can change even on a partial frame.
        /// </summary>
        public GaltaVia.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData recvData = null;

            int nWorkType = 0;
            // Read at receive time, so a reply is decoded under whatever work type the connection
            // holds when it arrives, not the one its request was built under.
            if(scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            }
            else if(scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
            }

            switch(nWorkType) {
                case (int)GaltaVia.Packet.WORK_TYPE.UPLOAD_ALL:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Runs after the decoder, so LastUploadNo already holds the number of the
                    // record just answered when deciding whether the run has reached its limit.
                    nCommState = ChangeStateForUploadAll(nCommState, scaleConnect);
                    break;
                case (int)GaltaVia.Packet.WORK_TYPE.DELETE_ONE:
                case (int)GaltaVia.Packet.WORK_TYPE.DELETE_ALL:
                    // Delete replies skip the state adjustment. nCommState is then exactly what
                    // Interprete4Delete set, or the caller's value when the frame is still
                    // incomplete.
                    recvData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return recvData;
        }


        /// <summary>
        /// Writes the number the next upload request asks for into sendData.nNo, then counts the
        /// send. On the first send of a run (CountOnMultiSend 0), numbering starts at 1, or at 0
        /// for GROUP and HOURLY. After that it is LastUploadNo + 1, so LastUploadNo 4 gives 5.
        /// sendData must be the Report_ type matching WorkData or the cast throws
        /// InvalidCastException. An unlisted WorkData leaves nNo as it was but still increments the
        /// count.
        /// </summary>
        private void SetNextUploadNo(Zaldetor.IConnect scaleConnect, ref GaltaVia.Data.IData sendData)
        {
            int nLastUploadNo = 0;
            int nWorkData = 0;
            int nCountOnMultiSend = 0;

            // A connection that is neither Ethernet nor serial keeps all three values at 0, which
            // sends it into the first-send branch below.
            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nLastUploadNo       = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
                nCountOnMultiSend   = ((Zaldetor.Ethernet.Client)scaleConnect).CountOnMultiSend;
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nLastUploadNo       = ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo;
                nCountOnMultiSend   = ((Zaldetor.Serial.Port)scaleConnect).CountOnMultiSend;
            }

            // WorkData decides which Report_ type sendData is cast to in both branches below.
            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nWorkData       = ((Zaldetor.Ethernet.Client)scaleConnect).WorkData;
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nWorkData       = ((Zaldetor.Serial.Port)scaleConnect).WorkData;
            }

            //보내는 데이터가 하나도 없을 때
            if (nCountOnMultiSend == 0) {
                // GROUP and HOURLY start from 0, and every other listed type from 1. With GROUP
                // this makes the first request number 300000000 once Make4Upload adds its offset.
                switch (nWorkData) {
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.SCALESTAT:    //= 61,
                        ((GaltaVia.Data.Structure.Report_scale)sendData).nNo = 1;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.CLERK:        //= 62,
                        ((GaltaVia.Data.Structure.Report_clerk)sendData).nNo = 1;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.PLU:          //= 63,
                        ((GaltaVia.Data.Structure.Report_plu)sendData).nNo = 1;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DEPT:         //= 66, 
                        ((GaltaVia.Data.Structure.Report_depart)sendData).nNo = 1;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.GROUP:        //= 65, 
                        ((GaltaVia.Data.Structure.Report_group)sendData).nNo = 0;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.NONPLU:       //= 64, 
                        ((GaltaVia.Data.Structure.Report_nonplu)sendData).nNo = 1;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.HOURLY:       //= 67, 
                        ((GaltaVia.Data.Structure.Report_hourly)sendData).nNo = 0;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.TAX:          //= 68, 
                        ((GaltaVia.Data.Structure.Report_tax)sendData).nNo = 1;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DELETE:       //= 69, 
                        ((GaltaVia.Data.Structure.Report_delete)sendData).nNo = 1;
                        break;
                }
            }
            //보내는 데이터가 있을 때,
            else {
                // Continues from the last record the decoders stored. Interprete4UploadDept, for
                // instance, sets LastUploadNo to the nNo it had asked for, so a run asks 1, 2, 3
                // and so on, one record per exchange.
                switch(nWorkData) {
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.SCALESTAT:    //= 61,
                        ((GaltaVia.Data.Structure.Report_scale)sendData).nNo = (nLastUploadNo + 1);
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.CLERK:        //= 62,
                        ((GaltaVia.Data.Structure.Report_clerk)sendData).nNo = (nLastUploadNo + 1);
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.PLU:          //= 63,
                        ((GaltaVia.Data.Structure.Report_plu)sendData).nNo = (nLastUploadNo + 1);
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DEPT:         //= 66, 
                        ((GaltaVia.Data.Structure.Report_depart)sendData).nNo = (nLastUploadNo + 1);
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.GROUP:        //= 65, 
                        ((GaltaVia.Data.Structure.Report_group)sendData).nNo = (nLastUploadNo + 1);
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.NONPLU:       //= 64, 
                        ((GaltaVia.Data.Structure.Report_nonplu)sendData).nNo = (nLastUploadNo + 1);
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.HOURLY:       //= 67, 
                        ((GaltaVia.Data.Structure.Report_hourly)sendData).nNo = (nLastUploadNo + 1);
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.TAX:          //= 68, 
                        ((GaltaVia.Data.Structure.Report_tax)sendData).nNo = (nLastUploadNo + 1);
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DELETE:       //= 69, 
                        ((GaltaVia.Data.Structure.Report_delete)sendData).nNo = (nLastUploadNo + 1);
                        break;
                }
            }

            // Counted after numbering, so the first call of a run still sees 0. This class never
            // sets the count back to 0.
            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                ((Zaldetor.Ethernet.Client)scaleConnect).CountOnMultiSend = ((Zaldetor.Ethernet.Client)scaleConnect).CountOnMultiSend + 1;
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                ((Zaldetor.Serial.Port)scaleConnect).CountOnMultiSend = ((Zaldetor.Serial.Port)scaleConnect).CountOnMultiSend + 1;
            }
        }


        /// <summary>
        /// 응답 받은 후에 업로드할 No가 남아있는지 확인한다.
        /// 
        /// 현재 전송회수가 전송해야하는 회수와 같으면,
        /// 마지막으로 전송한 No가 필드의 데이터 최대길이 이상이다.
        /// </summary>
        private int ChangeStateForUploadAll(int nCommState, Zaldetor.IConnect scaleConnect)
        {
            // Returns the state RecvPacket hands back after an upload reply.
            // PLU_REQUEST_ALL_ERROR_END_ALL_TIMES becomes STATE_OK. STATE_OK becomes
            // STATE_REPEAT_END once LastUploadNo has reached the type's limit, and
            // STATE_WORKTYPE_ERR otherwise. Any other incoming state is returned unchanged.
            int nNewState       = nCommState;
            int nLastUploadNo   = 0;
            int nCountOnMultiSend = 0;
            int nWorkData       = 0;
            int nMaxNoLength    = 0;

            if(scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nLastUploadNo = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
                nCountOnMultiSend = ((Zaldetor.Ethernet.Client)scaleConnect).CountOnMultiSend;
            }
            else if(scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nLastUploadNo = ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo;
                nCountOnMultiSend = ((Zaldetor.Serial.Port)scaleConnect).CountOnMultiSend;
            }

            if(scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nWorkData = ((Zaldetor.Ethernet.Client)scaleConnect).WorkData;
            }
            else if(scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nWorkData = ((Zaldetor.Serial.Port)scaleConnect).WorkData;
            }
            
            // A limit of 0 (PLU, NONPLU, DELETE or an unknown type) fails the first test below, so
            // the STATE_OK case yields STATE_WORKTYPE_ERR every time.
            nMaxNoLength = GetMaxNoLength(nWorkData);

            switch(nCommState) {
                case (int)GaltaVia.Packet.PLURequestAll2Error.PLU_REQUEST_ALL_ERROR_END_ALL_TIMES:
                    nNewState = GaltaVia.Packet.CommState.STATE_OK;
                    break;
                
                case GaltaVia.Packet.CommState.STATE_OK:
                    // Worked example for DEPT, limit 99: after the reply to request 99,
                    // LastUploadNo is 99 and 99 >= 99 gives STATE_REPEAT_END; after request 40 the
                    // result is STATE_WORKTYPE_ERR. The fixed request's reply does not touch
                    // LastUploadNo, so it is judged on the earlier value.
                    if( 0 < nMaxNoLength         &&
                        nLastUploadNo >= nMaxNoLength ) {
                        nNewState = GaltaVia.Packet.CommState.STATE_REPEAT_END;
                    }
                    else {
                        nNewState = GaltaVia.Packet.CommState.STATE_WORKTYPE_ERR;
                    } 
                    break;
            }
            return nNewState;
        }


        /// <summary>
        /// Builds the 17-byte upload request: 'R','U', four zero bytes, ',', the ushort 4, ':', the
        /// int32 request number, ':', a BCC byte and byte 13. Multi-byte fields come from
        /// BitConverter, so they take the machine's byte order. The number is the constant
        /// 100000010 while the connection's arrResetData starts with 0; otherwise it is nNo plus a
        /// per-type offset.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            // Starts true, so a connection of neither kind builds the fixed-number request.
            bool bEmptyResetData = true;

            byte[] btResult = null;
            // The frame is assembled in a scratch buffer of COMM_PACKET_SIZE and cut to its real
            // length at the end.
            byte[] btPacket = new byte[Zaldetor.Define.COMM_PACKET_SIZE];	    //4096

            /** 필드 **/
            int nUploadNo       = 0;

            int nIndex          = 0;
            int nFieldSize      = 0;
            int nWorkData       = 0;

            int nSendStep       = 0;
            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nWorkData           = ((Zaldetor.Ethernet.Client)scaleConnect).WorkData;
                nSendStep           = ((Zaldetor.Ethernet.Client)scaleConnect).SendStep;
                // A zero first byte in arrResetData means no reset bytes have been stored on this
                // connection yet. The array must exist and have an element, or IsEmptyArray
                // throws.
                bEmptyResetData     = IsEmptyArray(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData);
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nWorkData           = ((Zaldetor.Serial.Port)scaleConnect).WorkData;
                nSendStep           = ((Zaldetor.Serial.Port)scaleConnect).SendStep;
                bEmptyResetData     = IsEmptyArray(((Zaldetor.Serial.Port)scaleConnect).arrResetData);
            }

            // 'R','(U)' 보내기    
            btPacket[nIndex] = System.Convert.ToByte('R');
            nIndex += m_nSizeOfByte;
            // The two leading letters take one byte each. Upload requests lead with 'R','U' and
            // delete requests with 'W','U'; this is the only header difference between the two
            // builders.
            btPacket[nIndex] = System.Convert.ToByte('U');
            nIndex += m_nSizeOfByte;


            // dataField 보내기    
            nFieldSize      = m_nSizeOfUInt32;
            // Offsets 2-5 hold an int 0, followed by ',' at offset 6 and the two-byte length at
            // offsets 7-8.
            Buffer.BlockCopy(BitConverter.GetBytes(0), 0, btPacket, nIndex, nFieldSize);
            nIndex += nFieldSize;


            btPacket[nIndex] = System.Convert.ToByte(',');
            nIndex += m_nSizeOfByte;


            //data의 사이즈 ( 값 영역까지의 길이 )
            nFieldSize      = m_nSizeOfUInt16;
            // 4 is the byte count of the int request number written at offsets 10-13.
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)4), 0, btPacket, nIndex, nFieldSize);
            nIndex += nFieldSize;

            // The ':' at offset 9 opens the value area, which therefore starts at offset 10.
            btPacket[nIndex] = System.Convert.ToByte(':');
            nIndex += m_nSizeOfByte;

            
            //RU지시자 값 영역
            if (bEmptyResetData == true)
            {
                // Used until a reply fills arrResetData. Interprete4Upload routes the reply by the
                // same first-byte test, so the builder and the decoder must see the same
                // arrResetData.
                nUploadNo = 100000010;
            }
            else
            {

                // SCALESTAT and PLU send nNo as is; DEPT adds 200000000, GROUP 300000000 and
                // HOURLY 400000000. DEPT with nNo 7 therefore sends 200000007, and its decoder
                // subtracts the offset back out. CLERK, NONPLU, TAX, DELETE and unknown types send
                // 0.
                switch (nWorkData)
                {
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.SCALESTAT:    //= 61,
                        nUploadNo = ((GaltaVia.Data.Structure.Report_scale)sendData).nNo + 0;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.CLERK:        //= 62,
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.PLU:          //= 63,
                        nUploadNo = ((GaltaVia.Data.Structure.Report_plu)sendData).nNo + 0;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DEPT:         //= 66, 
                        nUploadNo = ((GaltaVia.Data.Structure.Report_depart)sendData).nNo + 200000000;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.GROUP:        //= 65, 
                        nUploadNo = ((GaltaVia.Data.Structure.Report_group)sendData).nNo + 300000000;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.NONPLU:       //= 64, 
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.HOURLY:       //= 67, 
                        nUploadNo = ((GaltaVia.Data.Structure.Report_hourly)sendData).nNo + 400000000;
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.TAX:          //= 68, 
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DELETE:       //= 69, 
                        break;
                    default:
                        break;
                }
            }
            nFieldSize      = m_nSizeOfUInt32;
            // Written at offsets 10-13, with the closing ':' at offset 14.
            Buffer.BlockCopy(BitConverter.GetBytes(nUploadNo), 0, btPacket, nIndex, nFieldSize);
            nIndex += nFieldSize;


            btPacket[nIndex] = System.Convert.ToByte(':');
            nIndex += m_nSizeOfByte;
            

            // nFieldSize is now 15, the frame length before the checksum, so GetBccSum receives 2
            // and 15 - 2 = 13.
            nFieldSize = (nIndex);

            btPacket[nIndex] = Zaldetor.CHECKSUM.GetBccSum(btPacket, 2, nFieldSize - 2);
            nIndex += m_nSizeOfByte;

            // Byte 13 closes the frame at offset 16, making 17 bytes in all.
            btPacket[nIndex] = 13;
            nIndex += m_nSizeOfByte;

            // btResult is always null at this point, so the returned array is freshly sized to
            // nIndex, 17 bytes.
            if (btResult == null) {
                btResult = new byte[nIndex];
            }

            Buffer.BlockCopy(btPacket, 0, btResult, 0, nIndex);

            if (btResult.Length > 0) {
                nResult = (int)Zaldetor.CommError.COMM_OK;
            }
            else {
                nResult = 0;
            }
            
            return btResult;
        }

        /// <summary>
        /// Builds the delete request in the same 17-byte layout as Make4Upload, but led by 'W','U'
        /// and carrying the fixed number 100000000, so every call yields the same frame. sendData
        /// must be a Report_delete or the first cast throws InvalidCastException; none of its
        /// fields reach the frame.
        /// </summary>
        public byte[] Make4DeleteOne(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btResult = null;
            byte[] btPacket = new byte[Zaldetor.Define.COMM_PACKET_SIZE];	    //4096

            GaltaVia.Data.Structure.Report_delete _send = (GaltaVia.Data.Structure.Report_delete)sendData;

            /** 필드 **/
            int nUploadNo       = 0;

            int nIndex          = 0;
            int nFieldSize      = 0;

            // 'W','(U)' 보내기    
            btPacket[nIndex] = System.Convert.ToByte('W');
            nIndex += m_nSizeOfByte;
            btPacket[nIndex] = System.Convert.ToByte('U');
            nIndex += m_nSizeOfByte;


            // dataField 보내기    
            nFieldSize      = m_nSizeOfUInt32;
            // Same header as the upload request: int 0 at offsets 2-5, ',' at 6, the ushort 4 at
            // offsets 7-8 and ':' at 9.
            Buffer.BlockCopy(BitConverter.GetBytes(0), 0, btPacket, nIndex, nFieldSize);
            nIndex += nFieldSize;


            btPacket[nIndex] = System.Convert.ToByte(',');
            nIndex += m_nSizeOfByte;


            //data의 사이즈 ( 값 영역까지의 길이 )
            nFieldSize      = m_nSizeOfUInt16;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)4), 0, btPacket, nIndex, nFieldSize);
            nIndex += nFieldSize;

            btPacket[nIndex] = System.Convert.ToByte(':');
            nIndex += m_nSizeOfByte;

            
            //RU지시자 값 영역
            nUploadNo       = 100000000;
            // Fixed request number at offsets 10-13. Interprete4Delete reads the record's own
            // number from offset 14 of the reply instead.
            nFieldSize      = m_nSizeOfUInt32;
            Buffer.BlockCopy(BitConverter.GetBytes(nUploadNo), 0, btPacket, nIndex, nFieldSize);
            nIndex += nFieldSize;


            btPacket[nIndex] = System.Convert.ToByte(':');
            nIndex += m_nSizeOfByte;

            nFieldSize = (nIndex);

            btPacket[nIndex] = Zaldetor.CHECKSUM.GetBccSum(btPacket, 2, nFieldSize);
            nIndex += m_nSizeOfByte;

            // Byte 13 ends the frame at offset 16.
            btPacket[nIndex] = 13;
            nIndex += m_nSizeOfByte;

            if (btResult == null) {
                btResult = new byte[nIndex];
            }

            Buffer.BlockCopy(btPacket, 0, btResult, 0, nIndex);

            // Set unconditionally: short of an exception, nothing in this builder reports failure.
            nResult = (int)Zaldetor.CommError.COMM_OK;
            
            return btResult;
        }
        

        /// <summary>
        /// Chooses the reply decoder by the same arrResetData test Make4Upload used. A zero first
        /// byte sends the reply to Interprete4UploadStartTime; anything else goes to the decoder
        /// for WorkData. Once arrResetData is filled, replies for types without a numbered decoder
        /// are not read at all.
        /// </summary>
        public GaltaVia.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            bool bRequestStartTime = true;
            bool bEmptyResetData = true;

            GaltaVia.Data.IData recvData   = null;

            int nWorkData       = 0;

            int nSendStep       = 0;
            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nWorkData           = ((Zaldetor.Ethernet.Client)scaleConnect).WorkData;
                nSendStep           = ((Zaldetor.Ethernet.Client)scaleConnect).SendStep;
                bEmptyResetData     = IsEmptyArray(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData);
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nWorkData           = ((Zaldetor.Serial.Port)scaleConnect).WorkData;
                nSendStep           = ((Zaldetor.Serial.Port)scaleConnect).SendStep;
                bEmptyResetData     = IsEmptyArray(((Zaldetor.Serial.Port)scaleConnect).arrResetData);
            }

            if (bEmptyResetData == true)
            {
                if (bEmptyResetData == bRequestStartTime)
                {
                    recvData = Interprete4UploadStartTime(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
                }
            }
            else
            {
                // PLU, DEPT, GROUP and HOURLY each have their own record decoder. SCALESTAT,
                // CLERK, NONPLU, TAX, DELETE and unknown types return null without CheckRecvPacket
                // buffering the chunk, and nResult and nCommState keep the caller's values.
                switch(nWorkData) {
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.PLU:      //63, /* PLU 요청, 응답 */
                        recvData = Interprete4UploadPLU(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DEPT:     //66, 
                        recvData = Interprete4UploadDept(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.GROUP:    //65, 
                        recvData = Interprete4UploadGroup(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.HOURLY:   //67, 
                        recvData = Interprete4UploadHourly(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
                        break;

                    //일괄 업로드는 S6100이 지원하지 않는다.
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.SCALESTAT://61, 
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.CLERK:    //62,
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.NONPLU:   //64, 
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.TAX:      //68, 
                    case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DELETE:   //69, 
                        break;
                }
            }
            
            
            return recvData;
        }

        /// <summary>
        /// Decodes the reply to the fixed-number request. When a whole 'W','U' frame passes the BCC
        /// test, the int at offset 10 becomes the upload number. The six bytes at offsets 14-19 are
        /// copied into the connection's arrResetData. If the byte at offset 14 is non-zero, later
        /// requests and replies switch to the numbered form. The returned record is then filled
        /// from that number and arrResetData according to WorkData.
        /// </summary>
        public GaltaVia.Data.IData Interprete4UploadStartTime(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData recvData = null;

            byte bBcc                               = 0;            //정상 수신 시 일치해야하는 Bcc 값
            int nUploadNo                           = 0;
            ushort nErrorCode                       = 0;            //정상 수신 시 Return Code

            int nRecvCurSize                        = 0;            //현재 저장한 데이터의 길이
            GaltaVia.Data.IData backupSendData     = null;
            int nWorkData                           = 0;
            int nLastUploadNo                       = 0;
            byte[] btArrSettingResetData            = null;

            // The result of the receive check is kept in nResult, and an incomplete or rejected
            // frame returns null.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != (int)Zaldetor.CommError.COMM_OK)
            {
                return recvData;
            }

            // Both kinds are read through the same GaltaViaDevice cast, so the branches differ
            // only in the kind test. A connection of another runtime type makes the cast throw.
            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nRecvCurSize        = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btArrSettingResetData        = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                // Element 0 of BackupSendData. The SCALESTAT and DEPT results below are this same
                // object, so filling them also changes what the connection holds.
                backupSendData      = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nWorkData           = ((GaltaViaDevice)scaleConnect).WorkData;
                nLastUploadNo       = ((GaltaViaDevice)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nRecvCurSize = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btArrSettingResetData = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                backupSendData = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nWorkData = ((GaltaViaDevice)scaleConnect).WorkData;
                nLastUploadNo = ((GaltaViaDevice)scaleConnect).LastUploadNo;
            }

            int nIndex                              = 0;

            // For uploads, CheckRecvPacket lets only a leading 'W' or 'N' through. Frames led by
            // 'W' are read as data; the else branch handles the rest as error replies.
            if (btArrSettingResetData[0] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("W")[0]))
            {
                nErrorCode = System.BitConverter.ToUInt16(btArrSettingResetData, 7 );

                //허블프로토콜예외처리
                //W일때 STX 일때는,
                //뒤에서 4번째에 BCC 위어야하기 때문에, 포지션 조정 nRecvCurSize
                bBcc = Zaldetor.CHECKSUM.GetBccSum(btArrSettingResetData, 2, nRecvCurSize - 4);

                // A mismatch still leaves nResult COMM_OK and reports STATE_RECV_DATA_BCC_ERR, so
                // the caller learns of the bad checksum through nCommState alone.
                if ((btArrSettingResetData[nRecvCurSize - 2] & 0xFF) == bBcc)
                {
                    if (btArrSettingResetData[1] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("U")[0]))
                    {
                        // The upload number is read at offset 10, where the value area began in
                        // the request; the reset bytes follow at 14.
                        nIndex = 10;

                        nUploadNo = System.BitConverter.ToInt32(btArrSettingResetData, nIndex);
                        nIndex += 4;
                        
                        if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                            // Exactly six bytes are copied, so arrResetData must hold at least six
                            // or Buffer.BlockCopy throws ArgumentException. The first of them
                            // decides IsEmptyArray from now on.
                            Buffer.BlockCopy(btArrSettingResetData, 14, ((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 0, 6);
                        }
                        else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                            Buffer.BlockCopy(btArrSettingResetData, 14, ((Zaldetor.Serial.Port)scaleConnect).arrResetData, 0, 6);
                        }

                        nIndex += 6;
                    }

                    // STATE_OK is set even when byte 1 is not 'U'. In that case nUploadNo stays 0
                    // and arrResetData is left as it was.
                    nCommState = GaltaVia.Packet.CommState.STATE_OK;
                }
                else {
                    nCommState = GaltaVia.Packet.CommState.STATE_RECV_DATA_BCC_ERR;
                    nResult = (int)Zaldetor.CommError.COMM_OK;
                }
            }
            else {
                // Error reply: the ushort at offsets 7-8 is compared with WORK_TYPE_ERR. On a
                // match, the byte at offset 14 is negated into nCommState, so a byte of 5 gives
                // -5. nResult is COMM_OK because the frame itself was complete.
                nErrorCode = System.BitConverter.ToUInt16(btArrSettingResetData, 7);

                if (nErrorCode == (ushort)GaltaVia.Packet.ENUM.ERROR_CODE.WORK_TYPE_ERR) {
                    int nReal = (int)btArrSettingResetData[14];
                    nCommState = -nReal;
                }
                else {
                    // Any other error code collapses to the fixed -84 without reading further
                    // bytes.
                    nCommState = -84;
                }

                nResult = (int)Zaldetor.CommError.COMM_OK;
            }

            // The record is built even after a BCC error or an error reply. nNo is then 0, and the
            // date and time come from whatever arrResetData already held. An unlisted WorkData
            // returns null.
            switch(nWorkData) {
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.SCALESTAT://61, 
                    recvData = (GaltaVia.Data.Structure.Report_scale)backupSendData;

                    ((GaltaVia.Data.Structure.Report_scale)recvData).nNo                   = nUploadNo;
                    if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                        // Bytes 0-2 of arrResetData go to arrResetDate and bytes 3-5 to
                        // arrResetTime. Both targets need room for three bytes or Buffer.BlockCopy
                        // throws.
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_scale)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_scale)recvData).arrResetTime, 0, 3);
                    }
                    else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_scale)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_scale)recvData).arrResetTime, 0, 3);
                    }
                    break;

                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.CLERK:    //62,
                    // CLERK, GROUP, HOURLY and TAX get fresh objects, so the saved request is left
                    // untouched for them.
                    recvData = new GaltaVia.Data.Structure.Report_clerk();

                    ((GaltaVia.Data.Structure.Report_clerk)recvData).nNo                   = nUploadNo;
                    if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_clerk)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_clerk)recvData).arrResetTime, 0, 3);
                    }
                    else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_clerk)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_clerk)recvData).arrResetTime, 0, 3);
                    }
                    break;

                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.PLU:      //63, /* PLU 요청, 응답 */
                    // PLU and DELETE get fresh empty objects: neither the number nor the reset
                    // bytes are copied into them.
                    recvData = new GaltaVia.Data.Structure.Report_plu();
                    break;

                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DEPT:     //66, 
                    // DEPT, like SCALESTAT, returns the saved request itself, overwritten with the
                    // decoded number and reset bytes. The cast throws if that object is another
                    // type.
                    recvData = (GaltaVia.Data.Structure.Report_depart)backupSendData;

                    ((GaltaVia.Data.Structure.Report_depart)recvData).nNo                  = nUploadNo;
                    if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_depart)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_depart)recvData).arrResetTime, 0, 3);
                    }
                    else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_depart)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_depart)recvData).arrResetTime, 0, 3);
                    }
                    break;
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.GROUP:    //65, 
                    recvData = new GaltaVia.Data.Structure.Report_group();

                    ((GaltaVia.Data.Structure.Report_group)recvData).nNo                   = nUploadNo;
                    if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_group)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_group)recvData).arrResetTime, 0, 3);
                    }
                    else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_group)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_group)recvData).arrResetTime, 0, 3);
                    }
                    break;
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.HOURLY:   //67, 
                    recvData = new GaltaVia.Data.Structure.Report_hourly();

                    ((GaltaVia.Data.Structure.Report_hourly)recvData).nNo                  = nUploadNo;
                    if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_hourly)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_hourly)recvData).arrResetTime, 0, 3);
                    }
                    else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_hourly)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_hourly)recvData).arrResetTime, 0, 3);
                    }
                    break;
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.TAX:      //68, 
                    recvData = new GaltaVia.Data.Structure.Report_tax();

                    ((GaltaVia.Data.Structure.Report_tax)recvData).nNo                     = nUploadNo;
                    if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_tax)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Ethernet.Client)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_tax)recvData).arrResetTime, 0, 3);
                    }
                    else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 0, ((GaltaVia.Data.Structure.Report_tax)recvData).arrResetDate, 0, 3);
                        Buffer.BlockCopy(((Zaldetor.Serial.Port)scaleConnect).arrResetData, 3, ((GaltaVia.Data.Structure.Report_tax)recvData).arrResetTime, 0, 3);
                    }
                    break;
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DELETE:   //69, 
                    recvData = new GaltaVia.Data.Structure.Report_delete();
                    break;
            }

            return recvData;
        }

        /// <summary>
        /// Decodes one PLU record from a 'W','U' reply into a new Report_plu. The uint at offset 14
        /// packs two numbers: the remainder modulo 1000000 becomes nPluNo and the quotient becomes
        /// nDeptNo, so 3000123 gives nDeptNo 3 and nPluNo 123. Sale count, weight, pieces and price
        /// follow as int32 at offsets 18, 22, 26 and 30.
        /// </summary>
        public GaltaVia.Data.IData Interprete4UploadPLU(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData recvData = null;

            byte bBcc                               = 0;            //정상 수신 시 일치해야하는 Bcc 값
            uint nUploadNo                          = 0;
            uint nDeptNo                            = 0;
            ushort nErrorCode                       = 0;            //정상 수신 시 Return Code

            int nRecvCurSize                        = 0;            //현재 저장한 데이터의 길이
            byte[] btMainBuff                       = null;         //메인 버퍼
            GaltaVia.Data.IData backupSendData     = null;
            int nWorkData                           = 0;
            int nLastUploadNo                       = 0;

            // Until the frame is whole, this returns null and nCommState keeps the caller's value.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != (int)Zaldetor.CommError.COMM_OK)
            {
                return recvData;
            }
            
            
            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                // m_arrRecvBuffer holds the frame CheckRecvPacket has gathered, and m_nRecvCurSize
                // is its length, which fixes where the BCC byte is found.
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                backupSendData  = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nLastUploadNo   = ((GaltaViaDevice)scaleConnect).LastUploadNo;
                nWorkData       = ((GaltaViaDevice)scaleConnect).WorkData;
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                backupSendData  = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nWorkData       = ((GaltaViaDevice)scaleConnect).WorkData;
                nLastUploadNo   = ((GaltaViaDevice)scaleConnect).LastUploadNo;
            }

            int nIndex                              = 0;

            // Each record gets its own object, numbered as the request saved on the connection (it
            // must be a Report_plu, or the cast throws): an upload keeps every record it read.
            GaltaVia.Data.Structure.Report_plu temp_data = new GaltaVia.Data.Structure.Report_plu() { nNo = ((GaltaVia.Data.Structure.Report_plu)backupSendData).nNo };

            // A leading 'N' goes to the else branch, which builds an error state instead of
            // reading fields.
            if (btMainBuff[0] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("W")[0]))
            {
                nErrorCode = System.BitConverter.ToUInt16(btMainBuff, 7);

                //허블프로토콜예외처리
                //W일때 STX 일때는,
                //뒤에서 4번째에 BCC 위어야하기 때문에, 포지션 조정 nRecvCurSize
                bBcc = Zaldetor.CHECKSUM.GetBccSum(btMainBuff, 2, nRecvCurSize - 4);

                // Same checksum position as in the other decoders: GetBccSum over 2 and length -
                // 4, compared with the byte two before the end.
                if ((btMainBuff[nRecvCurSize - 2] & 0xFF) == bBcc)
                {
                    if (btMainBuff[1] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("U")[0]))
                    {
                        // The PLU decoder reads its number at offset 14, while the department,
                        // group and hourly decoders read theirs at offset 10.
                        nIndex = 14;

                        // A remainder above 65535, such as 70000, makes Convert.ToUInt16 throw
                        // OverflowException instead of returning a record.
                        nUploadNo = System.BitConverter.ToUInt32(btMainBuff, nIndex);
                        
                        ((GaltaVia.Data.Structure.Report_plu)temp_data).nPluNo = System.Convert.ToUInt16(nUploadNo % 1000000);
                        // The same four bytes are read again; the division keeps only the millions
                        // part.
                        nDeptNo = System.BitConverter.ToUInt32(btMainBuff, nIndex);

                        ((GaltaVia.Data.Structure.Report_plu)temp_data).nDeptNo = System.Convert.ToUInt16(nDeptNo / 1000000);
                        // nIndex moves to 18, where the four int32 totals start.
                        nIndex += 4;


                        // LastUploadNo takes the number this record was requested with, not a
                        // value from the reply, and SetNextUploadNo then asks for the next one.
                        if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                            ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = ((GaltaVia.Data.Structure.Report_plu)temp_data).nNo;
                        }
                        else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                            ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = ((GaltaVia.Data.Structure.Report_plu)temp_data).nNo;
                        }
                        
                        ((GaltaVia.Data.Structure.Report_plu)temp_data).nSaleCount = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        ((GaltaVia.Data.Structure.Report_plu)temp_data).nSaleWeight = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;

                        ((GaltaVia.Data.Structure.Report_plu)temp_data).nSalePCS = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        ((GaltaVia.Data.Structure.Report_plu)temp_data).nSalePrice = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;

                        if (((GaltaVia.Data.Structure.Report_plu)temp_data).nNo == 0) {
                            nCommState = (int)GaltaVia.Packet.PLURequestAll2Error.PLU_REQUEST_ALL_ERROR_END_ALL_TIMES;
                        }
                        else if (((GaltaVia.Data.Structure.Report_plu)temp_data).nNo == 65535) {
                            nCommState = (int)GaltaVia.Packet.PLURequestAll2Error.PLU_REQUEST_ALL_ERROR_NONE;
                        }
                    }
                    
                    nCommState = GaltaVia.Packet.CommState.STATE_OK;
                }
                else {
                    // On a BCC mismatch, LastUploadNo is not updated. With CountOnMultiSend above
                    // 0, the next SetNextUploadNo asks for this same number again.
                    nCommState = GaltaVia.Packet.CommState.STATE_RECV_DATA_BCC_ERR;
                    nResult = (int)Zaldetor.CommError.COMM_OK;
                }
            }
            else {
                // Error reply: the state is built as in the fixed-request decoder. The returned
                // record's nNo is cleared to 0, and LastUploadNo is left alone.
                nErrorCode = System.BitConverter.ToUInt16(btMainBuff, 7);

                if (nErrorCode == (ushort)GaltaVia.Packet.ENUM.ERROR_CODE.WORK_TYPE_ERR) {
                    int nReal = (int)btMainBuff[14];
                    nCommState = -nReal;
                }
                else {
                    nCommState = -84;
                }

                ((GaltaVia.Data.Structure.Report_plu)temp_data).nNo = 0;
                nResult = (int)Zaldetor.CommError.COMM_OK;
            }

            // A record is returned for every complete frame, good or not; only an incomplete frame
            // yields null.
            recvData = temp_data;

            return recvData;
        }

        /// <summary>
        /// Decodes one department record into a new Report_depart. The uint at offset 10 minus
        /// 200000000 becomes nDeptNo, so 200000007 gives 7. Four int32 totals follow at offsets 14,
        /// 18, 22 and 26. A difference above 65535 makes Convert.ToUInt16 throw OverflowException.
        /// A value below 200000000 wraps to a large unsigned number and throws the same way.
        /// </summary>
        public GaltaVia.Data.IData Interprete4UploadDept(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData recvData = null;

            byte bBcc                               = 0;            //정상 수신 시 일치해야하는 Bcc 값
            uint nUploadNo                          = 0;
            ushort nErrorCode                       = 0;            //정상 수신 시 Return Code

            int nRecvCurSize                        = 0;            //현재 저장한 데이터의 길이
            byte[] btMainBuff                       = null;         //메인 버퍼
            GaltaVia.Data.IData backupSendData     = null;
            int nWorkData                           = 0;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != (int)Zaldetor.CommError.COMM_OK)
            {
                return recvData;
            }

            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                backupSendData  = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nWorkData       = ((GaltaViaDevice)scaleConnect).WorkData;
                int nLast = ((GaltaViaDevice)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                backupSendData  = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nWorkData       = ((GaltaViaDevice)scaleConnect).WorkData;
                int nLast = ((GaltaViaDevice)scaleConnect).LastUploadNo;
            }

            int nIndex                              = 0;

            // nNo is copied from the saved request, which must be a Report_depart or the cast
            // throws.
            GaltaVia.Data.Structure.Report_depart temp_data = new GaltaVia.Data.Structure.Report_depart() { nNo = ((GaltaVia.Data.Structure.Report_depart)backupSendData).nNo };

            // A leading 'N' skips the field reads and returns the record with nNo 0.
            if (btMainBuff[0] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("W")[0]))
            {
                nErrorCode = System.BitConverter.ToUInt16(btMainBuff, 7);

                //허블프로토콜예외처리
                //W일때 STX 일때는,
                //뒤에서 4번째에 BCC 위어야하기 때문에, 포지션 조정 nRecvCurSize
                bBcc = Zaldetor.CHECKSUM.GetBccSum(btMainBuff, 2, nRecvCurSize - 4);

                // On a match, the record is read and nCommState ends as STATE_OK; on a mismatch,
                // nResult is COMM_OK and the state is STATE_RECV_DATA_BCC_ERR.
                if ((btMainBuff[nRecvCurSize - 2] & 0xFF) == bBcc)
                {
                    if (btMainBuff[1] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("U")[0]))
                    {
                        nIndex = 10;// 4 + 3 + 3;

                        // The subtraction is unsigned, which is why a number below the offset
                        // wraps instead of going negative.
                        nUploadNo = System.BitConverter.ToUInt32(btMainBuff, nIndex);
                        ((GaltaVia.Data.Structure.Report_depart)temp_data).nDeptNo = System.Convert.ToUInt16(nUploadNo - 200000000);

                        nIndex += 4;

                        // With request 7 answered, LastUploadNo becomes 7 and the next request
                        // carries 200000008.
                        if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                            ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = ((GaltaVia.Data.Structure.Report_depart)temp_data).nNo;
                        }
                        else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                            ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = ((GaltaVia.Data.Structure.Report_depart)temp_data).nNo;
                        }

                        ((GaltaVia.Data.Structure.Report_depart)temp_data).nAmountCount = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        ((GaltaVia.Data.Structure.Report_depart)temp_data).nAmountWeight = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        ((GaltaVia.Data.Structure.Report_depart)temp_data).nAmountQty = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        ((GaltaVia.Data.Structure.Report_depart)temp_data).nAmount = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;

                        if (((GaltaVia.Data.Structure.Report_depart)temp_data).nNo == 0) {
                            nCommState = (int)GaltaVia.Packet.PLURequestAll2Error.PLU_REQUEST_ALL_ERROR_END_ALL_TIMES;
                        }
                        else if (((GaltaVia.Data.Structure.Report_depart)temp_data).nNo == 65535) {
                            nCommState = (int)GaltaVia.Packet.PLURequestAll2Error.PLU_REQUEST_ALL_ERROR_NONE;
                        }
                    }
                    
                    nCommState = GaltaVia.Packet.CommState.STATE_OK;
                }
                else {
                    nCommState = GaltaVia.Packet.CommState.STATE_RECV_DATA_BCC_ERR;
                    nResult = (int)Zaldetor.CommError.COMM_OK;
                }
            }
            else {
                // Error reply: the state is negated from byte 14 for WORK_TYPE_ERR, otherwise it
                // is -84, and the record's nNo becomes 0.
                nErrorCode = System.BitConverter.ToUInt16(btMainBuff, 7);

                if (nErrorCode == (ushort)GaltaVia.Packet.ENUM.ERROR_CODE.WORK_TYPE_ERR) {
                    int nReal = (int)btMainBuff[14];
                    nCommState = -nReal;
                }
                else {
                    nCommState = -84;
                }

                ((GaltaVia.Data.Structure.Report_depart)temp_data).nNo = 0;
                nResult = (int)Zaldetor.CommError.COMM_OK;
            }

            recvData = temp_data;

            return recvData;
        }

        /// <summary>
        /// Same frame layout and state handling as Interprete4UploadDept, with 300000000 removed
        /// into nGroupNo. A GROUP run starts at request 0, so its first number on the wire is
        /// 300000000.
        /// </summary>
        public GaltaVia.Data.IData Interprete4UploadGroup(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData recvData = null;

            byte bBcc                               = 0;            //정상 수신 시 일치해야하는 Bcc 값
            uint nUploadNo                          = 0;
            ushort nErrorCode                       = 0;            //정상 수신 시 Return Code

            int nRecvCurSize                        = 0;            //현재 저장한 데이터의 길이
            byte[] btMainBuff                       = null;         //메인 버퍼
            GaltaVia.Data.IData backupSendData     = null;
            int nWorkData                           = 0;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != (int)Zaldetor.CommError.COMM_OK)
            {
                return recvData;
            }

            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                backupSendData  = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nWorkData       = ((GaltaViaDevice)scaleConnect).WorkData;
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                backupSendData  = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nWorkData       = ((GaltaViaDevice)scaleConnect).WorkData;
            }

            int nIndex                              = 0;

            // The cast throws InvalidCastException if the saved request is not a Report_group.
            GaltaVia.Data.Structure.Report_group temp_data = new GaltaVia.Data.Structure.Report_group() { nNo = ((GaltaVia.Data.Structure.Report_group)backupSendData).nNo };

            if (btMainBuff[0] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("W")[0]))
            {
                nErrorCode = System.BitConverter.ToUInt16(btMainBuff, 7);

                //허블프로토콜예외처리
                //W일때 STX 일때는,
                //뒤에서 4번째에 BCC 위어야하기 때문에, 포지션 조정 nRecvCurSize
                bBcc = Zaldetor.CHECKSUM.GetBccSum(btMainBuff, 2, nRecvCurSize - 4);

                if ((btMainBuff[nRecvCurSize - 2] & 0xFF) == bBcc)
                {
                    if (btMainBuff[1] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("U")[0]))
                    {
                        nIndex = 10;// 4 + 3 + 3;

                        // 300000012 gives nGroupNo 12. A difference above 65535, or a wrapped
                        // value below 300000000, throws OverflowException.
                        nUploadNo = System.BitConverter.ToUInt32(btMainBuff, nIndex);
                        ((GaltaVia.Data.Structure.Report_group)temp_data).nGroupNo = System.Convert.ToUInt16(nUploadNo - 300000000);

                        nIndex += 4;

                        // After request 0 is answered, LastUploadNo is 0 and the next request asks
                        // for 1.
                        if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                            ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = ((GaltaVia.Data.Structure.Report_group)temp_data).nNo;
                        }
                        else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                            ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = ((GaltaVia.Data.Structure.Report_group)temp_data).nNo;
                        }
                        
                        ((GaltaVia.Data.Structure.Report_group)temp_data).nAmountCount = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        ((GaltaVia.Data.Structure.Report_group)temp_data).nAmountWeight = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        ((GaltaVia.Data.Structure.Report_group)temp_data).nAmountQty = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        ((GaltaVia.Data.Structure.Report_group)temp_data).nAmount = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        
                        if (((GaltaVia.Data.Structure.Report_group)temp_data).nNo == 0) {
                            nCommState = (int)GaltaVia.Packet.PLURequestAll2Error.PLU_REQUEST_ALL_ERROR_END_ALL_TIMES;
                        }
                        else if (((GaltaVia.Data.Structure.Report_group)temp_data).nNo == 65535) {
                            nCommState = (int)GaltaVia.Packet.PLURequestAll2Error.PLU_REQUEST_ALL_ERROR_NONE;
                        }
                    }
                    
                    nCommState = GaltaVia.Packet.CommState.STATE_OK;
                }
                else {
                    nCommState = GaltaVia.Packet.CommState.STATE_RECV_DATA_BCC_ERR;
                    nResult = (int)Zaldetor.CommError.COMM_OK;
                }
            }
            else {
                nErrorCode = System.BitConverter.ToUInt16(btMainBuff, 7);

                if (nErrorCode == (ushort)GaltaVia.Packet.ENUM.ERROR_CODE.WORK_TYPE_ERR) {
                    int nReal = (int)btMainBuff[14];
                    nCommState = -nReal;
                }
                else {
                    nCommState = -84;
                }

                ((GaltaVia.Data.Structure.Report_group)temp_data).nNo = 0;
                nResult = (int)Zaldetor.CommError.COMM_OK;
            }

            recvData = temp_data;

            return recvData;
        }

        /// <summary>
        /// Same as Interprete4UploadDept with 400000000 removed into nHour, so 400000005 gives 5.
        /// Hours start at request 0, and ChangeStateForUploadAll reports STATE_REPEAT_END only once
        /// LastUploadNo reaches GetMaxNoLength's 23, after requests 0 through 23.
        /// </summary>
        public GaltaVia.Data.IData Interprete4UploadHourly(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData recvData = null;

            byte bBcc                               = 0;            //정상 수신 시 일치해야하는 Bcc 값
            uint nUploadNo                          = 0;
            ushort nErrorCode                       = 0;            //정상 수신 시 Return Code

            int nRecvCurSize                        = 0;            //현재 저장한 데이터의 길이
            byte[] btMainBuff                       = null;         //메인 버퍼
            GaltaVia.Data.IData backupSendData     = null;
            int nWorkData                           = 0;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != (int)Zaldetor.CommError.COMM_OK)
            {
                return recvData;
            }

            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                backupSendData  = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nWorkData       = ((GaltaViaDevice)scaleConnect).WorkData;
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                backupSendData  = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nWorkData       = ((GaltaViaDevice)scaleConnect).WorkData;
            }

            int nIndex                              = 0;

            // The cast throws InvalidCastException if the saved request is not a Report_hourly.
            GaltaVia.Data.Structure.Report_hourly temp_data = new GaltaVia.Data.Structure.Report_hourly() { nNo = ((GaltaVia.Data.Structure.Report_hourly)backupSendData).nNo };

            if (btMainBuff[0] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("W")[0]))
            {
                nErrorCode = System.BitConverter.ToUInt16(btMainBuff, 7);

                //허블프로토콜예외처리
                //W일때 STX 일때는,
                //뒤에서 4번째에 BCC 위어야하기 때문에, 포지션 조정 nRecvCurSize
                bBcc = Zaldetor.CHECKSUM.GetBccSum(btMainBuff, 2, nRecvCurSize - 4);

                if ((btMainBuff[nRecvCurSize - 2] & 0xFF) == bBcc)
                {
                    if (btMainBuff[1] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("U")[0]))
                    {
                        nIndex = 10;// 4 + 3 + 3;

                        nUploadNo = System.BitConverter.ToUInt32(btMainBuff, nIndex);
                        ((GaltaVia.Data.Structure.Report_hourly)temp_data).nHour = System.Convert.ToUInt16(nUploadNo - 400000000);

                        nIndex += 4;

                        // LastUploadNo takes the requested hour index, not nHour decoded from the
                        // reply.
                        if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                            ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = ((GaltaVia.Data.Structure.Report_hourly)temp_data).nNo;
                        }
                        else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                            ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = ((GaltaVia.Data.Structure.Report_hourly)temp_data).nNo;
                        }

                        ((GaltaVia.Data.Structure.Report_hourly)temp_data).nAmountCount = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        ((GaltaVia.Data.Structure.Report_hourly)temp_data).nAmountWeight = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        ((GaltaVia.Data.Structure.Report_hourly)temp_data).nAmountQty = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        ((GaltaVia.Data.Structure.Report_hourly)temp_data).nAmount = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;
                        
                        if (((GaltaVia.Data.Structure.Report_hourly)temp_data).nNo == 0) {
                            nCommState = (int)GaltaVia.Packet.PLURequestAll2Error.PLU_REQUEST_ALL_ERROR_END_ALL_TIMES;
                        }
                        else if (((GaltaVia.Data.Structure.Report_hourly)temp_data).nNo == 65535) {
                            nCommState = (int)GaltaVia.Packet.PLURequestAll2Error.PLU_REQUEST_ALL_ERROR_NONE;
                        }
                    }
                    
                    nCommState = GaltaVia.Packet.CommState.STATE_OK;
                }
                else {
                    nCommState = GaltaVia.Packet.CommState.STATE_RECV_DATA_BCC_ERR;
                    nResult = (int)Zaldetor.CommError.COMM_OK;
                }
            }
            else {
                nErrorCode = System.BitConverter.ToUInt16(btMainBuff, 7);

                if (nErrorCode == (ushort)GaltaVia.Packet.ENUM.ERROR_CODE.WORK_TYPE_ERR) {
                    int nReal = (int)btMainBuff[14];
                    nCommState = -nReal;
                }
                else {
                    nCommState = -84;
                }

                ((GaltaVia.Data.Structure.Report_hourly)temp_data).nNo = 0;
                nResult = (int)Zaldetor.CommError.COMM_OK;
            }

            recvData = temp_data;

            return recvData;
        }

        /// <summary>
        /// Decodes the reply to a delete request, which must start with 'G' rather than 'W'. The
        /// result is the connection's saved Report_delete itself, not a new object. On a good
        /// frame, LastUploadNo takes its previous nNo, and nNo is then replaced by the int at
        /// offset 14. On an error reply, nNo is set to 0.
        /// </summary>
        public GaltaVia.Data.IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData recvData = null;

            byte bBcc                               = 0;            //정상 수신 시 일치해야하는 Bcc 값
            ushort nErrorCode                       = 0;            //정상 수신 시 Return Code

            int nRecvCurSize                        = 0;            //현재 저장한 데이터의 길이
            byte[] btMainBuff                       = null;         //메인 버퍼
            GaltaVia.Data.IData backupSendData     = null;
            int nWorkData                           = 0;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != (int)Zaldetor.CommError.COMM_OK)
            {
                return recvData;
            }

            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                backupSendData  = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nWorkData       = ((GaltaViaDevice)scaleConnect).WorkData;
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
                backupSendData  = ((GaltaViaDevice)scaleConnect).BackupSendData.arrData[0];
                nWorkData       = ((GaltaViaDevice)scaleConnect).WorkData;
            }

            int nIndex = 0;

            // The cast throws InvalidCastException if the saved request is not a Report_delete.
            GaltaVia.Data.Structure.Report_delete temp_data = (GaltaVia.Data.Structure.Report_delete)backupSendData;

            // For the delete work types, CheckRecvPacket accepts only 'G' or 'N', so the else
            // branch handles 'N' replies.
            if (btMainBuff[0] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("G")[0]))
            {
                nErrorCode = System.BitConverter.ToUInt16(btMainBuff, 7);

                //허블프로토콜예외처리
                //G일때 STX 일때는,
                //뒤에서 4번째에 BCC 위어야하기 때문에, 포지션 조정 nRecvCurSize
                bBcc = Zaldetor.CHECKSUM.GetBccSum(btMainBuff, 2, nRecvCurSize - 4);

                // Same checksum position as the upload decoders. A mismatch returns the saved
                // object unchanged, with STATE_RECV_DATA_BCC_ERR.
                if ((btMainBuff[nRecvCurSize - 2] & 0xFF) == bBcc)
                {
                    if (btMainBuff[1] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("U")[0]))
                    {
                        nIndex = 10;// 4 + 3 + 3;

                        System.BitConverter.ToUInt32(btMainBuff, nIndex);
                        // From here the int at offset 14 becomes the record's nNo.
                        nIndex += 4;

                        // Order matters: LastUploadNo is written from nNo before nNo is
                        // overwritten with the reply's value.
                        if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                            ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = ((GaltaVia.Data.Structure.Report_delete)temp_data).nNo;
                        }
                        else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                            ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = ((GaltaVia.Data.Structure.Report_delete)temp_data).nNo;
                        }
                        
                        ((GaltaVia.Data.Structure.Report_delete)temp_data).nNo = System.BitConverter.ToInt32(btMainBuff, nIndex);
                        nIndex += 4;

                        if (((GaltaVia.Data.Structure.Report_delete)temp_data).nNo == 0) {
                            nCommState = (int)GaltaVia.Packet.PLURequestAll2Error.PLU_REQUEST_ALL_ERROR_END_ALL_TIMES;
                        }
                        else if (((GaltaVia.Data.Structure.Report_delete)temp_data).nNo == 65535) {
                            nCommState = (int)GaltaVia.Packet.PLURequestAll2Error.PLU_REQUEST_ALL_ERROR_NONE;
                        }
                    }

                    nCommState = GaltaVia.Packet.CommState.STATE_OK;
                }
                else {
                    nCommState = GaltaVia.Packet.CommState.STATE_RECV_DATA_BCC_ERR;
                    nResult = (int)Zaldetor.CommError.COMM_OK;
                }
            }
            else {
                // Error reply: the state is derived as in the other decoders, and the saved
                // object's nNo is zeroed, which also changes what BackupSendData holds.
                nErrorCode = System.BitConverter.ToUInt16(btMainBuff, 7);

                if (nErrorCode == (ushort)GaltaVia.Packet.ENUM.ERROR_CODE.WORK_TYPE_ERR) {
                    int nReal = (int)btMainBuff[14];
                    nCommState = -nReal;
                }
                else {
                    nCommState = -84;
                }

                ((GaltaVia.Data.Structure.Report_delete)temp_data).nNo = 0;
                nResult = (int)Zaldetor.CommError.COMM_OK;
            }

            // The caller receives the connection's own saved object, so later changes to it also
            // show up in BackupSendData.
            recvData = temp_data;

            return recvData;
        }




        /// <summary>
        /// 스케일 응답 처리
        /// </summary>
        private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect)
        {
            // Gathers reply bytes across calls in the connection's m_arrRecvBuffer and says
            // whether a full frame is there. The result stays COMM_INTERPRETE_ERR until
            // m_nRecvCurSize reaches a non-zero m_nRecvExpectSize, and then becomes COMM_OK. A
            // frame with an unexpected first byte is dropped and 0 is returned.
            int nResult = (int)Zaldetor.CommError.COMM_INTERPRETE_ERR;

            int nRecvCurSize    = 0;
            int nRecvExpectSize = 0;
            int nWorkType       = 0;
            byte[] btMainBuff   = null;

            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                // Both kinds are read through GaltaViaDevice, so the branches are the same. Any
                // other kind leaves btMainBuff null, and a non-empty chunk then throws when the
                // buffer is used.
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize;
                nWorkType       = ((GaltaViaDevice)scaleConnect).WorkType;
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                nRecvCurSize    = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize;
                nWorkType       = ((GaltaViaDevice)scaleConnect).WorkType;
                btMainBuff      = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }


            // A non-zero m_nRecvCurSize means a frame is partly received, so the chunk is appended
            // after it; otherwise the chunk starts a new frame. Array.Copy throws
            // ArgumentException if the total would run past the end of m_arrRecvBuffer.
            if(nRecvCurSize > 0 && nRecvSize > 0) {
                Array.Copy(btRecvBuffer, 0, btMainBuff, nRecvCurSize, nRecvSize);

                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0) {
                // Clearing the whole buffer first keeps bytes left from an earlier, longer frame
                // from being read as part of this one.
                Array.Clear(btMainBuff, 0, btMainBuff.Length);
                Array.Copy(btRecvBuffer, 0, btMainBuff, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else {
                //Native 객체는 Interprete에서 Sleep 상태로 있으며,
                //nResult에 CommError.COMM_INTERPRETE_ERR를 넣어 Native 종료를 유도한다.
                return nResult;
            }

            // Stored back at once, so the next call appends at the right place even if this one
            // returns early.
            if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                ((GaltaViaDevice)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                ((GaltaViaDevice)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }


            // The header is inspected once, when no length is known yet and more than 10 bytes are
            // in. With only 8 bytes received, the method returns COMM_INTERPRETE_ERR and waits for
            // more.
            if(nRecvExpectSize == 0 && nRecvCurSize > 10)
            {
                // Work types 2000, 2001 and UPLOAD_ALL accept a reply led by 'W' or 'N'. Every
                // other work type, including both deletes, accepts 'G' or 'N'. Anything else
                // empties the buffer and both counters, so the next chunk starts afresh.
                if(nWorkType == 2000 || nWorkType == 2001 || nWorkType == (int)GaltaVia.Packet.WORK_TYPE.UPLOAD_ALL) {
                    if (btMainBuff[0] != System.Convert.ToByte((char)Encoding.ASCII.GetBytes("W")[0]) &&
                        btMainBuff[0] != System.Convert.ToByte((char)Encoding.ASCII.GetBytes("N")[0])) {
                        if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                            // The connection's counters are reset, not the local copies; the
                            // method returns before the final COMM_OK test.
                            Array.Clear(btMainBuff, 0, btMainBuff.Length);

                            ((GaltaViaDevice)scaleConnect).m_nRecvCurSize    = 0;
                            ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if(scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                            Array.Clear(btMainBuff, 0, btMainBuff.Length);

                            ((GaltaViaDevice)scaleConnect).m_nRecvCurSize    = 0;
                            ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }
                }
                else {
                    if (btMainBuff[0] != System.Convert.ToByte((char)Encoding.ASCII.GetBytes("G")[0]) &&
                        btMainBuff[0] != System.Convert.ToByte((char)Encoding.ASCII.GetBytes("N")[0])) {
                        if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                            Array.Clear(btMainBuff, 0, btMainBuff.Length);

                            ((GaltaViaDevice)scaleConnect).m_nRecvCurSize    = 0;
                            ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if(scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                            Array.Clear(btMainBuff, 0, btMainBuff.Length);

                            ((GaltaViaDevice)scaleConnect).m_nRecvCurSize    = 0;
                            ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }
                }

                // Worked example for the length computed below: with byte 7 equal to 20, the frame
                // is 20 + 10 + 3 = 33 bytes. Receiving 11 bytes and then 22 completes it on the
                // second call.
                int nDataSize   = 3;
                ushort nErrorCode = 0;
                
                // Only the single byte at offset 7 feeds the length, while the decoders read
                // offsets 7-8 together as a ushort code.
                nErrorCode = Convert.ToUInt16(btMainBuff[7]);
                
                if ((nWorkType == 2000 || nWorkType == 2001 || nWorkType == (int)GaltaVia.Packet.WORK_TYPE.UPLOAD_ALL) &&
                    btMainBuff[0] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("W")[0]) &&
                    btMainBuff[1] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("U")[0]))
                {
                    // For 'W','U' and 'G','U' replies, as for the others, the byte at offset 7 plus
                    // the header and the 3 trailing bytes give the frame length.
                    nRecvExpectSize = nErrorCode + 10 + nDataSize;
                }
                else if ((nWorkType == 2000 || nWorkType == 2001 || nWorkType == (int)GaltaVia.Packet.WORK_TYPE.UPLOAD_ALL) &&
                    btMainBuff[0] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("G")[0]) &&
                    btMainBuff[1] == System.Convert.ToByte((char)Encoding.ASCII.GetBytes("U")[0]))
                {
                    nRecvExpectSize = nErrorCode + 10 + nDataSize;
                }
                else
                {
                    nRecvExpectSize = nErrorCode + 10 + nDataSize;
                }

                // Stored so that later chunks skip the header inspection and are only counted
                // against this length.
                if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_ETHERNET) {
                    ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                }
                else if (scaleConnect.GetKind() == (int)Zaldetor.CommKind.COMM_TYPE_SERIAL) {
                    ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                }

            }

            // On success the counters are left as they are, and the decoders read the frame from
            // m_arrRecvBuffer. A later chunk is appended after this frame unless m_nRecvCurSize
            // has been zeroed.
            if(nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0)
            {
                nResult = (int)Zaldetor.CommError.COMM_OK;
            }
            
            return nResult;
        }

        private int GetMaxNoLength(int nDataType)
        {
            // Gives the request number at which an upload run of each type counts as finished:
            // SCALESTAT 1, CLERK 32, DEPT and GROUP 99, HOURLY 23, TAX 9. DELETE, PLU, NONPLU and
            // unknown types get 0, which ChangeStateForUploadAll never counts as reached.
            int nMaxNoLength = 0;

            switch(nDataType) {
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.SCALESTAT://61, 
                    nMaxNoLength = 1;
                    break;
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.CLERK:    //62,
                    nMaxNoLength = 32;
                    break;
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DEPT:     //66, 
                    nMaxNoLength = 99;
                    break;
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.GROUP:    //65, 
                    nMaxNoLength = 99;
                    break;
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.HOURLY:   //67, 
                    nMaxNoLength = 23;
                    break;
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.TAX:      //68, 
                    nMaxNoLength = 9;
                    break;
                case (int)GaltaVia.Packet.ENUM.DATA_TYPE.DELETE:   //69, 
                    break;
            }

            return nMaxNoLength;
        }

        /// <summary>
        /// Looks only at the first byte, so an array whose first byte is 0 counts as empty whatever
        /// follows. A null array throws NullReferenceException and a zero-length one throws
        /// IndexOutOfRangeException.
        /// </summary>
        private bool IsEmptyArray(byte[] arr) {
            if(arr[0] == 0) {
                return true;
            }
            else {
                return false;
            }
        }
    }
}
