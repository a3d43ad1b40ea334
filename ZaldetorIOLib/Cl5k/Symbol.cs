/*
 * Builds the ASCII command packets sent to a scale for symbol records (download, upload, delete
 * one, delete all) and interprets the scale's replies, over either an Ethernet Client or a serial
 * Port connection. MakePacket and RecvPacket read the connection's WorkType and dispatch to the
 * matching Make4 or Interprete4 method, so the same work type has to be in effect when a request
 * is built and when its reply is read. Each interpreter first calls CheckRecvPacket, which appends
 * the newly received chunk to the connection's own receive buffer and counters and reports whether
 * a whole reply is there; parsing then reads that accumulated buffer, not the chunk passed in. For
 * the upload-next work type, the symbol number parsed from each reply is kept in the connection's
 * LastUploadNo, and SetNextUploadNo uses it to ask for the following record.
 */
using System;

using Zaldetor;
using Zaldetor.Serial;
using Zaldetor.Ethernet;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

namespace Cl5k
{
	/// <summary>
	/// Has no fields of its own: everything that must last between a request and its reply, or
	/// between reply chunks, is kept on the Client or Port object (WorkType, LastUploadNo,
	/// m_arrRecvBuffer, m_nRecvCurSize, m_nRecvExpectSize).
	/// </summary>
	public static class Symbol
	{
        /// <summary>
		/// 작업유형에 따라 Symbol 전송 패킷을 구성하는 메소드입니다.<br />
		/// </summary>
		/// <param name="nLanguage">[in] 언어</param>
		/// <param name="scaleConnect">[in] 전자저울 연결 객체</param>
		/// <param name="sendData">[in] 전송할 Data</param>
		/// <param name="nResult">[out] 성공유무(1:성공, -1:실패)</param>
		/// <returns>구성된 Symbol 전송 패킷</returns>
		public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendBuffer = null;
            int nWorkType = 0;
            
            // Only Ethernet and serial connections are recognised; for any other kind nWorkType
            // stays 0, and unless 0 equals one of the work-type constants no case matches and null
            // is returned.
            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            // The work type picks the builder; every builder reports through nResult, and a null
            // return means no packet was built.
            switch (nWorkType)
            {
            	case (int)ScaleManager.WORK_TYPE_DOWNLOAD :
            		arrSendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
            		break;
            	case (int)ScaleManager.WORK_TYPE_UPLOAD :
            		arrSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
            		break;
            	case (int)ScaleManager.WORK_TYPE_UPLOAD_ONE :
            		arrSendBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
            		break;
            	case (int)ScaleManager.WORK_TYPE_UPLOAD_NEXT :
            		// The upload-next step reuses the plain upload builder; it first overwrites
            		// nNo on the caller's Symbol object with the number after the last one
            		// received, so the caller's data is changed by this call.
            		SetNextUploadNo(scaleConnect, ref sendData);
            		arrSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
            		break;
            	case (int)ScaleManager.WORK_TYPE_DELETE :
            		arrSendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
            		break;
            	case (int)ScaleManager.WORK_TYPE_DELETE_ALL :
            		arrSendBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
            		break;
            }

            // When no case matched, the result is null and nResult is left exactly as the caller
            // passed it.
            return arrSendBuffer;
        }

        /// <summary>
		/// 전자저울에서 수신한 Symbol 패킷을 작업유형에 따라 해석합니다.
		/// </summary>
		/// <param name="nLanguage">[in] 언어</param>
		/// <param name="btRecvBuffer">[in] 전자저울에서 수신한 데이터</param>
		/// <param name="nRecvSize">[in] 수신한 데이터 중 유효한 데이터의 길이</param>
		/// <param name="scaleConnect">[in] 전자저울 연결 객체</param>
		/// <param name="nResult">[out] 성공유무(1:성공, -1:실패)</param>
		/// <param name="nCommState">[out] 수신한 데이터의 해석에 따른 응답상태</param>
		/// <returns>수신 패킷에서 해석한 데이터를 반환하고, 해당 작업유형이 아니면 null 을 반환합니다.</returns>
		public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData outData = null;
            int nWorkType = 0;
            
            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            // Uses the same WorkType value that was read when the request was built, so a change
            // of WorkType between sending and receiving would send the reply to the wrong
            // interpreter.
            switch (nWorkType)
            {
            	case (int)ScaleManager.WORK_TYPE_DOWNLOAD :
            		outData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            		break;
            	case (int)ScaleManager.WORK_TYPE_UPLOAD :
            	// Plain upload and upload-one replies share one interpreter, because both reply
            	// layouts are parsed the same way.
            	case (int)ScaleManager.WORK_TYPE_UPLOAD_ONE :
            		outData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            		break;
            	case (int)ScaleManager.WORK_TYPE_UPLOAD_NEXT :
            		outData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            		// For upload-next only, the state from Interprete4Upload is remapped by
            		// ChangeStateForUploadAll after parsing, so a caller stepping through all
            		// records sees a different code for a found record than a single upload would.
            		nCommState = ChangeStateForUploadAll(nCommState);
            		break;
            	case (int)ScaleManager.WORK_TYPE_DELETE :
            		outData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            		break;
            	case (int)ScaleManager.WORK_TYPE_DELETE_ALL :
            		outData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            		break;
            }

            return outData;
        }
        
		/// <summary>
		/// Reads the number saved by Interprete4Upload in LastUploadNo and writes that number plus
		/// one into the Symbol's nNo; for example a last reply for record 5 makes the next request
		/// ask for 6. sendData must really be a GaltaVia.Data.Structure.Symbol, or the cast throws
		/// InvalidCastException.
		/// </summary>
		private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            // Stays 0 for an unrecognised connection kind, which makes the request ask for record
            // 1.
            int lastUploadNo = 0;
            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                lastUploadNo = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                lastUploadNo = ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo;
            }

            ((GaltaVia.Data.Structure.Symbol)sendData).nNo = (uint)(lastUploadNo + 1);
        }
        
		/// <summary>
		/// Swaps two states for the upload-next work type only: -99, which Interprete4Upload sets
		/// when the scale answers with code 153 (hex 99), becomes SCALE_RESPONSE.OK, and OK, which
		/// it sets for a parsed record, becomes -101. Any other value comes back unchanged.
		/// </summary>
		private static int ChangeStateForUploadAll(int nCommState)
        {
            int currentState = nCommState;
            switch (nCommState)
            {
                case -99 :
                    currentState = (int) ScaleManager.SCALE_RESPONSE.OK;
            		break;
            	case (int)ScaleManager.SCALE_RESPONSE.OK :
            		currentState = -101;
            		break;
            }
            return currentState;
        }

        /// <summary>
		/// Symbol 다운로드를 위한 전송 패킷을 구성하여 반환하는 메소드
		/// </summary>
		/// <param name="nLanguage">[in] 언어</param>
		/// <param name="scaleConnect">[in] 전자저울 연결 객체</param>
		/// <param name="sendData">[in] 전송할 Symbol 데이터</param>
		/// <param name="nResult">[out] 성공유무(1:성공, -1:실패)</param>
		/// <returns>Symbol을 다운로드하기 위한 전송 패킷</returns>
		public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] packet = null;
            byte[] arrSendBuffer = null;

            // Scratch area for the sub data plus its check byte; the encoded name, its five-byte
            // "D=XX." header and the check byte all have to fit in these 4096 bytes, or
            // Buffer.BlockCopy throws.
            byte[] arrSymbolData = new byte[4096];

            string strVersion = "";
            // The version text comes from the ScaleInfo of whichever connection kind is in use;
            // for any other kind it stays empty.
            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nRealPacketSize = 0;
            int nPos = 0;

            int nDataVer = VERSION.GetIntDataVer(strVersion);
            VERSION.GetStrFwVer(strVersion);
            
            GaltaVia.Data.Structure.Symbol Symbols = (GaltaVia.Data.Structure.Symbol)sendData;

            // Record numbers start at 1; nNo 0 is rejected with INVALID_PARAMETER and a null
            // packet.
            if (Symbols.nNo < 1)
            {
                nResult = (int)ScaleManager.SCALE_RESPONSE.INVALID_PARAMETER;
                return packet;
            }
            
            // With a null or empty name no sub data is written, so the payload is empty and the
            // length field in the header becomes 000.
            if (!string.IsNullOrEmpty(Symbols.strName))
            {
                // The name is encoded through the code page chosen by nLanguage, so its length is
                // counted in bytes, not characters; a multi-byte encoding gives a larger length
                // than the string's Length.
                byte[] arrTemp = Language.GetBufferAsCodePage(Symbols.strName, nLanguage);
                nRealPacketSize = arrTemp.Length;
                
                // sub data header
                packet = Language.GetBufferAsCodePage(string.Format("D={0:X2}.", nRealPacketSize), nLanguage);
                // The sub data header gives the name's byte length as two upper-case hex digits
                // followed by a dot, for example "D=02." for a two-byte name.
                Buffer.BlockCopy(packet, 0, arrSymbolData, nPos, packet.Length);
                nPos += packet.Length;
                
                // sub data
                Buffer.BlockCopy(arrTemp, 0, arrSymbolData, nPos, nRealPacketSize);
                nPos += nRealPacketSize;
            }

            // checksum 을 계산하기 위한 부분
            nRealPacketSize = nPos;
				
            // The check byte is computed over the payload bytes only (header "D=XX." and name) and
            // stored right after them; nRealPacketSize still excludes it, so the L field in the
            // command header counts the payload without the check byte.
            arrSymbolData[nPos] = CHECKSUM.GetBcc(arrSymbolData, 0, nRealPacketSize);
            nPos++;

            // sub command header
            string strSendBuffer = string.Format("W20F05,{0:X4}L{1:X3}:", Symbols.nNo, nRealPacketSize);

            // packet 의 총 크기를 계산하기 위한 부분
            nRealPacketSize = nPos;
				
            // 초기화
            nPos = 0;

            // main command
            packet = Language.GetBufferAsCodePage(strSendBuffer, nLanguage);
            if (arrSendBuffer == null)
            {
                // Sized as command header plus payload plus check byte. Example: nNo 1 and a name
                // encoding to "AB" gives payload "D=02.AB" (7 bytes), check byte at index 7,
                // header "W20F05,0001L007:" (16 bytes) and a 24-byte packet.
                arrSendBuffer = new byte[nRealPacketSize + packet.Length];
            }
            // The command header goes first and the payload with its check byte follows straight
            // after it, with no terminator byte added.
            Buffer.BlockCopy(packet, 0, arrSendBuffer, nPos, packet.Length);
            nPos += packet.Length;

            // data
            Buffer.BlockCopy(arrSymbolData, 0, arrSendBuffer, nPos, nRealPacketSize);
            nPos += nRealPacketSize;
            
            // Success here is the literal 1, while the other builders report success as
            // SCALE_RESPONSE.OK.
            nResult = 1;
            
            return arrSendBuffer;
        }
        
        /// <summary>
		/// Symbol을 업로드하기 위한 전송 패킷을 구성하여 반환하는 메소드
		/// </summary>
		/// <param name="nLanguage">[in] 언어</param>
		/// <param name="scaleConnect">[in] 전자저울 연결 객체</param>
		/// <param name="sendData">[in] 업로드할 Symbol 정보(nNo만 참조)</param>
		/// <param name="nResult">[out] 성공유무(1:성공, -1:실패)</param>
		/// <returns>Symbol을 업로드하기 위한 전송 패킷</returns>
		public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] packet = null;
            byte[] arrSendBuffer = null;

            string strVersion = "";
            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nPos = 0;

            int nNation = VERSION.GetNation(strVersion);
            int nDataVer = VERSION.GetIntDataVer(strVersion);
            int nMainVer = VERSION.GetIntMainVer(strVersion);
            
            GaltaVia.Data.Structure.Symbol Symbols = (GaltaVia.Data.Structure.Symbol)sendData;
            // As in Make4Download, a record number below 1 returns null with INVALID_PARAMETER.
            if (Symbols.nNo < 1)
            {
                nResult = (int)ScaleManager.SCALE_RESPONSE.INVALID_PARAMETER;
                return arrSendBuffer;
            }

            // main command
            packet = Language.GetBufferAsCodePage(string.Format("R21F05,{0:X4}", Symbols.nNo), nLanguage);
            // One extra byte holds the LF terminator. Example: nNo 255 gives "R21F05,00FF" (11
            // bytes) plus LF, a 12-byte request.
            arrSendBuffer = new byte[packet.Length + 1];
            Buffer.BlockCopy(packet, 0, arrSendBuffer, nPos, packet.Length);
            nPos += packet.Length;
            
            arrSendBuffer[nPos] = DEVICE.LF;
            
            // The array always holds at least the LF byte at this point, so nResult is set to
            // SCALE_RESPONSE.OK.
            if (arrSendBuffer.Length != 0)
            {
                nResult = (int)ScaleManager.SCALE_RESPONSE.OK;
            }
            else
            {
                nResult = (int)ScaleManager.SCALE_RESPONSE.ERROR;
            }
            
            return arrSendBuffer;
        }

		public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendBuffer = null;

            return arrSendBuffer;
        }
        
		public static byte[] Make4Delete(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendBuffer = null;

            return arrSendBuffer;
        }
        
        /// <summary>
		/// 지정된 Symbol을 1 건 삭제하기 위한 전송 패킷을 구성하여 반환하는 메소드
		/// </summary>
		/// <param name="nLanguage">[in] 언어</param>
		/// <param name="scaleConnect">[in] 전자저울 연결 객체</param>
		/// <param name="sendData">[in] 삭제할 Symbol 정보(nNo만 참조)</param>
		/// <param name="nResult">[out] 성공유무(1:성공, -1:실패)</param>
		/// <returns>지정한 Symbol을 삭제하기 위한 전송 패킷</returns>
		public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] packet = null;
            byte[] arrSendBuffer = null;

            string strVersion = "";
            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nPos = 0;

            int nNation = VERSION.GetNation(strVersion);
            int nDataVer = VERSION.GetIntDataVer(strVersion);
            int nMainVer = VERSION.GetIntMainVer(strVersion);
            
            GaltaVia.Data.Structure.Symbol Symbols = (GaltaVia.Data.Structure.Symbol)sendData;
            // Only nNo is read from sendData; a value below 1 returns null with INVALID_PARAMETER.
            if (Symbols.nNo < 1)
            {
                nResult = (int)ScaleManager.SCALE_RESPONSE.INVALID_PARAMETER;
                return arrSendBuffer;
            }

            // main command
            packet = Language.GetBufferAsCodePage(string.Format("C41F21,05{0:X4}", Symbols.nNo), nLanguage);
            // The number goes right after "05" as four upper-case hex digits; for nNo 10 the
            // request is "C41F21,05000A" plus LF, 14 bytes.
            arrSendBuffer = new byte[packet.Length + 1];
            Buffer.BlockCopy(packet, 0, arrSendBuffer, nPos, packet.Length);
            nPos += packet.Length;
            
            arrSendBuffer[nPos] = DEVICE.LF;
            
            if (arrSendBuffer.Length != 0)
            {
                nResult = (int)ScaleManager.SCALE_RESPONSE.OK;
            }
            else
            {
                nResult = (int)ScaleManager.SCALE_RESPONSE.ERROR;
            }
            
            return arrSendBuffer;
        }
        
        /// <summary>
		/// 저장된 Symbol 전체를 삭제하기 위한 전송 패킷을 구성하여 반환하는 메소드
		/// </summary>
		/// <param name="nLanguage">[in] 언어</param>
		/// <param name="scaleConnect">[in] 전자저울 연결 객체</param>
		/// <param name="sendData">[in] 전체 삭제</param>
		/// <param name="nResult">[out] 성공유무(1:성공, -1:실패)</param>
		/// <returns>저장된 Symbol 전체를 삭제하기 위한 전송 패킷</returns>
		public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] packet = null;
            byte[] arrSendBuffer = null;

            string strVersion = "";
            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nPos = 0;

            int nNation = VERSION.GetNation(strVersion);
            int nDataVer = VERSION.GetIntDataVer(strVersion);
            int nMainVer = VERSION.GetIntMainVer(strVersion);

            // main command
            packet = Language.GetBufferAsCodePage(string.Format("C41F20,05"), nLanguage);
            // The command text is fixed and sendData is never read, so every delete-all request is
            // the same 10 bytes: "C41F20,05" followed by LF.
            arrSendBuffer = new byte[packet.Length + 1];
            Buffer.BlockCopy(packet, 0, arrSendBuffer, nPos, packet.Length);
            nPos += packet.Length;
            
            arrSendBuffer[nPos] = DEVICE.LF;
            
            if (arrSendBuffer.Length != 0)
            {
                nResult = (int)ScaleManager.SCALE_RESPONSE.OK;
            }
            else
            {
                nResult = (int)ScaleManager.SCALE_RESPONSE.ERROR;
            }
            
            return arrSendBuffer;
        }

        /// <summary>
		/// Symbol 다운로드를 위한 수신 패킷을 해석하여 응답상태를 반환하는 메소드
		/// </summary>
		/// <param name="nLanguage">[in] 언어</param>
		/// <param name="btNowBuffer">[in] 수신 패킷</param>
		/// <param name="nNowSize">[in] 수신한 Buffer의 사용 크기</param>
		/// <param name="scaleConnect">[in] 전자저울 연결 객체</param>
		/// <param name="nResult">[out] 성공유무(1:성공, -1:실패)</param>
		/// <param name="nCommState">[out] 수신한 Buffer를 해석한 응답상태</param>
		public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // A new Symbol with default fields is returned on every path, including failures, so
            // the outcome has to be read from nResult and nCommState rather than from the returned
            // object.
            GaltaVia.Data.Structure.Symbol symbol = new GaltaVia.Data.Structure.Symbol();

            // 수신한 데이터가 없을때
            if (btNowBuffer == null || nNowSize == 0) 
            {
                // With no received bytes nCommState becomes ERR_OCCURRED_COMM1 while nResult is
                // left as the caller passed it.
                nCommState = (int)ScaleManager.SCALE_RESPONSE.ERR_OCCURRED_COMM1;
                return symbol;
            }

            // 유효한 데이터인지 판단
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            // 0 means CheckRecvPacket threw the buffered data away; 8 means the reply is not
            // complete yet. Either way nCommState is left alone so the caller can keep waiting for
            // more bytes.
            if (nResult != 1)
            {
                return symbol;
            }

            byte[] arrBuffer = null;
            int recv_size = 0;

            // From here on the parse reads the connection's accumulated buffer and count, which
            // CheckRecvPacket has just updated, not btNowBuffer.
            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                recv_size = ((Client)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                recv_size = ((Port)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            int data_size = 0;
            byte[] arrTemp;

            int nRespCode = 0;

            // If RecvHandler.GetDataPosition gives an offset at or past the received count,
            // nothing is parsed, nCommState is untouched and nResult stays 1 from CheckRecvPacket.
            int position = RecvHandler.GetDataPosition(arrBuffer, recv_size);
            if (position < recv_size)
            {
                // 서브 에러코드 포함 첫글자가 O인 경우
                if (arrBuffer[position] == 'O')
                {
                    // An 'O' reply carries a four-digit hex code right after the letter;
                    // Convert.ToInt32 throws FormatException if those bytes are not hex digits.
                    position++;
                    data_size = 4;
                    arrTemp = new byte[data_size];
                    Buffer.BlockCopy(arrBuffer, position, arrTemp, 0, data_size);
                    nRespCode = Convert.ToInt32(Language.GetStringOfBuffer(arrTemp), 16);

                    switch(nRespCode)
                    {
                        case (int)ScaleManager.SCALE_RESPONSE.OK :
                            nCommState = (int)ScaleManager.SCALE_RESPONSE.OK;
                            break;

                        // Example: "O0096" gives 0x96 = 150, which becomes state -96.
                        case 150 :
                            nCommState = -96;
                            break ;

                        case 151 :
                            nCommState = (int)ScaleManager.SCALE_RESPONSE.ERR_OCCURRED_COMM1;
                            break;

                        // Example: "O0099" gives 0x99 = 153, which becomes state -89.
                        case 153 :
                            nCommState = -89;
                            break ;

                        // Codes without a case are passed on as their own positive value.
                        default :
                            nCommState = nRespCode;
                            break ;
                    }
                }
                // 서브 에러코드 포함 첫글자가 E인 경우
                else if (arrBuffer[position] == 'E')
                {
                    // An 'E' reply carries only two hex digits; for example "E97" gives 0x97 =
                    // 151, which maps to ERR_OCCURRED_COMM1, and "EFE" gives 254, which maps to
                    // -254.
                    position++;
                    data_size = 2;
                    arrTemp = new byte[data_size];
                    Buffer.BlockCopy(arrBuffer, position, arrTemp, 0, data_size);
                    nRespCode = Convert.ToInt32(Language.GetStringOfBuffer(arrTemp), 16);
                    switch(nRespCode)
                    {
                        case 151 : 
                            nCommState = (int)ScaleManager.SCALE_RESPONSE.ERR_OCCURRED_COMM1;
                            break ;

                        case 254 :
                            nCommState = -254;
                            break;

                        default :
                            nCommState = nRespCode;
                            break ;
                    }
                    
                    // nNo 0 on the returned symbol marks that the scale did not take the record.
                    symbol.nNo = 0;
                }
                else
                {
                    // Any other leading byte at the data position is treated as a communication
                    // error.
                    nCommState = (int)ScaleManager.SCALE_RESPONSE.ERR_OCCURRED_COMM1;
                }
                // nResult is set to SCALE_RESPONSE.OK whenever a data position was found, whether
                // the scale accepted or refused, so nCommState alone carries the scale's answer.
                nResult = (int)ScaleManager.SCALE_RESPONSE.OK;
            }

            return symbol;
        }

        /// <summary>
		/// Symbol 업로드를 위한 수신 패킷을 해석하여 응답상태를 반환하는 메소드
		/// </summary>
		/// <param name="nLanguage">[in] 언어</param>
		/// <param name="btNowBuffer">[in] 수신 패킷</param>
		/// <param name="nNowSize">[in] 수신한 Buffer의 사용 크기</param>
		/// <param name="scaleConnect">[in] 전자저울 연결 객체</param>
		/// <param name="nResult">[out] 성공유무(1:성공, -1:실패)</param>
		/// <param name="nCommState">[out] 수신한 Buffer를 해석한 응답상태</param>
		public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Symbol Symbols = new GaltaVia.Data.Structure.Symbol();
            byte[] arrTemp = null;
            
            string strRecv = "";
            string strVersion = "";

            // 유효한 데이터인지 판단
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            // Unlike Interprete4Download there is no separate empty-input check here; an empty
            // chunk makes CheckRecvPacket return 8 and the method returns at once.
            if (nResult != 1)
            {
                return Symbols;
            }

            byte[] arrBuffer = null;
            int recv_size = 0;

            // Parsing reads the accumulated buffer and count kept on the connection, not
            // btNowBuffer.
            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                recv_size = ((Client)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                recv_size = ((Port)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int data_size = 0;
            int tempLen = 0;
            int tempSize = 0;
            int state = 0;
            
            int nNation = VERSION.GetNation(strVersion);
            int nDataVer = VERSION.GetIntDataVer(strVersion);
            int nMainVer = VERSION.GetIntMainVer(strVersion);

            int nResponse = 0;
            // begin is true while characters are being collected into strRecv for the field now
            // being read.
            bool begin = false;

            // 업로드 성공시
            if (arrBuffer[tempLen] == 'W')
            {
                // A 'W' reply is parsed by a small state machine: state 0 reads the record number
                // between ',' and 'L', state 1 reads the field between 'L' and ':', state 2 reads
                // the "D=XX." sub data and name, and state 3 looks for the next record or the end.
                // This is the same layout Make4Download writes.
                while(tempLen < recv_size)
                {
                    // The index moves forward before each test, so byte 0 (the 'W') is never
                    // examined inside the loop.
                    tempLen++;
                    
                    if (state == 0)
                    {
                        if (arrBuffer[tempLen] == ',')
                        {
                            // The comma itself is skipped so that only the digits after it are
                            // collected.
                            begin = true;
                            strRecv = "";
                            tempLen++;
                        }
                        else if (arrBuffer[tempLen] == 'L')
                        {
                            // Reaching 'L' closes the number; the same byte is seen again by the
                            // state 1 block in this same pass.
                            begin = false;
                            state++;
                        }
                        
                        if (begin == true)
                        {
                            strRecv += Convert.ToChar(arrBuffer[tempLen]);
                        }

                        if (state == 1)
                        {
                            // The collected text is read as hex, so "0006" gives record 6. The
                            // number is saved in LastUploadNo, which SetNextUploadNo uses to build
                            // the next upload-next request.
                            Symbols.nNo = Convert.ToUInt32(strRecv, 16);

                            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
                            {
                                ((Client)scaleConnect).LastUploadNo = (int)Symbols.nNo;
                            }
                            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
                            {
                                ((Port)scaleConnect).LastUploadNo = (int)Symbols.nNo;
                            }
                        }
                    }
                    // Runs in the same pass in which state 0 reached 'L', so the 'L' just found
                    // opens the collection of this field.
                    if (state == 1)
                    {
                        if (arrBuffer[tempLen] == 'L')
                        {
                            begin = true;
                            strRecv = "";
                            tempLen++;
                        }
                        else if (arrBuffer[tempLen] == ':')
                        {
                            // The ':' ends this field and moves on to state 2, which in this same
                            // pass sees the same ':'.
                            begin = false;
                            state++;
                        }

                        if (begin == true)
                        {
                            strRecv += Convert.ToChar(arrBuffer[tempLen]);
                        }
                        
                        if (state == 2)
                        {
                            Convert.ToUInt16(strRecv, 16);
                        }
                    }
                    
                    if (state == 2)
                    {
                        // Steps past the ':' so the index lands on the 'D' of the "D=" sub data
                        // header.
                        if (arrBuffer[tempLen] == ':')
                        {
                            strRecv = "";
                            tempLen++;
                        }
                        if (arrBuffer[tempLen] == 'D' && arrBuffer[tempLen + 1] == '=')
                        {
                            tempSize = 2;
                            tempLen += 2;
                            // Guards that the two length digits and the separator byte after them
                            // lie inside the received count before they are read.
                            if (tempLen + tempSize + 1 > recv_size)
                            {
                                nCommState = (int)ScaleManager.SCALE_RESPONSE.ERR_OCCURRED_COMM1;
                                return Symbols;
                            }
                            arrTemp = new byte[tempSize];

                            Buffer.BlockCopy(arrBuffer, tempLen, arrTemp, 0, tempSize);
                            strRecv = Language.GetStringOfBuffer(arrTemp);

                            data_size = Convert.ToInt32(strRecv, 16);
                            // Skips the two length digits and the one separator byte; for
                            // "D=02.AB" data_size is 2, the index now points at 'A' and the name
                            // read is "AB".
                            tempLen += 3;

                            // A length running past the received data ends the parse with
                            // ERR_OCCURRED_COMM1; the symbol may already hold the record number.
                            if (data_size < 0 || data_size > recv_size - tempLen)
                            {
                                nCommState = (int)ScaleManager.SCALE_RESPONSE.ERR_OCCURRED_COMM1;
                                return Symbols;
                            }

                            arrTemp = new byte[data_size];
                            Buffer.BlockCopy(arrBuffer, tempLen, arrTemp, 0, data_size);
                            // Decoded by Language.GetStringOfBuffer, which takes no nLanguage
                            // argument, unlike the code-page encoding used in Make4Download.
                            strRecv = Language.GetStringOfBuffer(arrTemp);

                            Symbols.strName = strRecv;
                            tempLen += data_size;
                            state++;
                        }
                    }
                    // After a record, an 'R' ends the loop; a 'W' starts another record in the
                    // same buffer. Other bytes are skipped by the loop increment.
                    if (state == 3)
                    {
                        if (arrBuffer[tempLen] == 'R')
                        {
                            break;
                        }
                        else if (arrBuffer[tempLen] == 'W')
                        {
                            // Steps back one because the loop increments first, so the next pass
                            // lands on the 'W' again and state 0 starts looking for its ','. When
                            // several records arrive, the returned symbol holds the last one.
                            tempLen--;
                            state = 0;
                            continue;
                        }
                    }
                    
                }

                // OK is set whenever the loop ends, whether it stopped at 'R' or ran out of
                // received bytes.
                nCommState = (int)ScaleManager.SCALE_RESPONSE.OK;
            }
            // 업로드 실패시
            else if (arrBuffer[tempLen] == 'R')
            {
                // A reply starting with 'R' is a refusal: the byte at the data position is skipped
                // and the two hex digits after it are the code.
                tempLen = RecvHandler.GetDataPosition(arrBuffer, recv_size);
                Symbols.nNo = 0;
                tempLen++;
                tempSize = 2;
                arrTemp = new byte[tempSize];
                Buffer.BlockCopy(arrBuffer, tempLen, arrTemp, 0, tempSize);
                strRecv = Language.GetStringOfBuffer(arrTemp);
                nResponse = Convert.ToInt32(strRecv, 16);
                switch(nResponse)
                {
                    case 130 :
                        // Example: code "82" gives 0x82 = 130, mapped to -82.
                        nCommState = -82 ;
                        break ;

                    case 153 :
                        // Example: code "99" gives 0x99 = 153, mapped to -99, which
                        // ChangeStateForUploadAll later turns into OK for the upload-next work
                        // type.
                        nCommState = -99 ;
                        break ;

                    default :
                        nCommState = nResponse;
                        break ;
                }
            }
            // 이상 상황
            else
            {
                // Any other first byte is a communication error and the symbol keeps its defaults.
                nCommState = (int)ScaleManager.SCALE_RESPONSE.ERR_OCCURRED_COMM1;
            }

            return Symbols;
        }

        /// <summary>
		/// 지정된 Symbol을 1건 삭제하기 위한 수신 패킷을 해석하여 응답상태를 반환하는 메소드
		/// </summary>
		/// <param name="nLanguage">[in] 언어</param>
		/// <param name="btNowBuffer">[in] 수신 패킷</param>
		/// <param name="nNowSize">[in] 수신한 Buffer의 사용 크기</param>
		/// <param name="scaleConnect">[in] 전자저울 연결 객체</param>
		/// <param name="nResult">[out] 성공유무(1:성공, -1:실패)</param>
		/// <param name="nCommState">[out] 수신한 Buffer를 해석한 응답상태</param>
		public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Symbol Symbols = new GaltaVia.Data.Structure.Symbol();

            // 유효한 데이터인지 판단
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return Symbols;
            }

            byte[] arrBuffer = null;
            int recv_size = 0;

            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                recv_size = ((Client)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                recv_size = ((Port)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            // Guards against a connection kind that left the buffer unset, or a count of zero,
            // before any indexing.
            if (arrBuffer == null || recv_size == 0)
            {
                nCommState = (int)ScaleManager.SCALE_RESPONSE.ERR_OCCURRED_COMM1;
                return Symbols;
            }

            int data_size = 0;
            byte[] arrTemp;

            string strTemp = "";

            // Copies the received line from the start position up to the first LF, or the end of
            // the received data, one char per byte with no code-page decoding; this text becomes
            // strName on success.
            int position = RecvHandler.GetStartPosition(arrBuffer, recv_size);
            int iter = 0;
            while ((position + iter) < recv_size && (position + iter) < arrBuffer.Length && arrBuffer[position + iter] != DEVICE.LF)
            {
                strTemp += ((char)arrBuffer[position + iter]).ToString();
                iter++;
            }

            int nRespCode = 0;

            // As in the other interpreters, an offset at or past the count leaves nCommState
            // untouched and nResult at 1.
            position = RecvHandler.GetDataPosition(arrBuffer, recv_size);
            if (position < recv_size)
            {
                // 서브 에러코드 포함 첫글자가 E가 아닌 경우
                if (arrBuffer[position] != 'E')
                {
                    // Any first data byte other than 'E' counts as success, and the raw line is
                    // handed back in strName.
                    Symbols.strName = strTemp;
                    nCommState = (int)ScaleManager.SCALE_RESPONSE.OK;
                }
                // 서브 에러코드 포함 첫글자가 E인 경우
                else
                {
                    // The error code is the two hex digits after 'E'; non-hex text throws
                    // FormatException from Convert.ToInt32.
                    position++;
                    data_size = 2;
                    arrTemp = new byte[data_size];
                    Buffer.BlockCopy(arrBuffer, position, arrTemp, 0, data_size);
                    nRespCode = Convert.ToInt32(Language.GetStringOfBuffer(arrTemp), 16);
                    switch(nRespCode)
                    {
                        // Example: "E82" gives 130, mapped to -82; "E99" gives 153, mapped to -99.
                        case 130 :
                            nCommState = -82;
                            break ;

                        case 153 :
                            nCommState = -99 ;
                            break;

                        default :
                            nCommState = nRespCode;
                            break ;
                    }
                    // nNo 0 on the returned symbol marks that nothing was deleted.
                    Symbols.nNo = 0;
                }
                // Set for both the success and the 'E' branch, so nCommState alone tells them
                // apart.
                nResult = (int)ScaleManager.SCALE_RESPONSE.OK;
            }

            return Symbols;
        }

        /// <summary>
		/// 저장된 Symbol 전체를 삭제하기 위한 수신 패킷을 해석하여 응답상태를 반환하는 메소드
		/// </summary>
		/// <param name="nLanguage">[in] 언어</param>
		/// <param name="btNowBuffer">[in] 수신 패킷</param>
		/// <param name="nNowSize">[in] 수신한 Buffer의 사용 크기</param>
		/// <param name="scaleConnect">[in] 전자저울 연결 객체</param>
		/// <param name="nResult">[out] 성공유무(1:성공, -1:실패)</param>
		/// <param name="nCommState">[out] 수신한 Buffer를 해석한 응답상태</param>
		public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Builds and returns a SaleMsg object, not a Symbol; on success its strName holds the
            // raw reply line, and on an 'E' reply it keeps its defaults.
            GaltaVia.Data.Structure.SaleMsg saleMsg = new GaltaVia.Data.Structure.SaleMsg();

            // 유효한 데이터인지 판단
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return saleMsg;
            }

            byte[] arrBuffer = null;
            int recv_size = 0;

            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                recv_size = ((Client)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                recv_size = ((Port)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            // Same guard as in Interprete4Delete: no buffer or no received bytes ends with
            // ERR_OCCURRED_COMM1.
            if (arrBuffer == null || recv_size == 0)
            {
                nCommState = (int)ScaleManager.SCALE_RESPONSE.ERR_OCCURRED_COMM1;
                return saleMsg;
            }

            int data_size = 0;
            byte[] arrTemp;

            string strTemp = "";

            // Collects the reply line from the start position up to LF, one char per byte, the
            // same way Interprete4Delete does.
            int position = RecvHandler.GetStartPosition(arrBuffer, recv_size);
            int iter = 0;
            while ((position + iter) < recv_size && (position + iter) < arrBuffer.Length && arrBuffer[position + iter] != DEVICE.LF)
            {
                strTemp += ((char)arrBuffer[position + iter]).ToString();
                iter++;
            }

            int nRespCode = 0;

            position = RecvHandler.GetDataPosition(arrBuffer, recv_size);
            // Beyond the returned type, parsing follows Interprete4Delete, except that nothing is
            // zeroed on the error path.
            if (position < recv_size)
            {
                // 서브 에러코드 포함 첫글자가 E가 아닌 경우
                if (arrBuffer[position] != 'E')
                {
                    saleMsg.strName = strTemp;
                    nCommState = (int)ScaleManager.SCALE_RESPONSE.OK;
                }
                // 서브 에러코드 포함 첫글자가 E인 경우
                else
                {
                    position++;
                    data_size = 2;
                    arrTemp = new byte[data_size];
                    Buffer.BlockCopy(arrBuffer, position, arrTemp, 0, data_size);
                    nRespCode = Convert.ToInt32(Language.GetStringOfBuffer(arrTemp), 16);
                    // Example: "EFF" would give 255, which has no case and is passed through as
                    // 255.
                    switch (nRespCode)
                    {
                        case 130 :
                            nCommState = -82 ;
                            break ;

                        case 153 :
                            nCommState = -99 ;
                            break;

                        default :
                            nCommState = nRespCode;
                            break ;
                    }
                }
                // Set whenever a data position was found, so callers read the outcome from
                // nCommState.
                nResult = (int)ScaleManager.SCALE_RESPONSE.OK;
            }

            return saleMsg;
        }
        
        /// <summary>
		/// 수신한 Buffer의 데이터가 제대로 수신되었는지 확인하는 메소드
		/// </summary>
		/// <param name="btRecvBuffer">전자저울에서 수신한 데이터</param>
		/// <param name="nRecvSize">수신한 데이터 중 유효한 데이터의 길이</param>
		/// <param name="scaleConnect">전자저울 연결 객체</param>
		/// <returns>수신한 Buffer의 데이터가 제대로 수신된 경우 1을, 잘못된 데이터이면 0을, 그 외에는 8을 반환합니다.</returns>
		private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // 8 is the default answer and means "not complete yet": returned when nothing was
            // added, or when the end of the reply has not been found.
            int Ret = 8;

            //수신 데이터 버퍼 정보
            int recv_size = 0;
            int recv_exp_size = 0;
            int work_type = 0;
            byte[] arrTemp = null;

            int nTmp = 0;

            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                recv_size = ((Client)scaleConnect).m_nRecvCurSize;
                recv_exp_size = ((Client)scaleConnect).m_nRecvExpectSize;
                work_type = ((Client)scaleConnect).WorkType;
                arrTemp = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                recv_size = ((Port)scaleConnect).m_nRecvCurSize;
                recv_exp_size = ((Port)scaleConnect).m_nRecvExpectSize;
                work_type = ((Port)scaleConnect).WorkType;
                arrTemp = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            if (nRecvSize > 0)
            {
                // nOffset is the append position; the chunk must fit after the bytes already held.
                // Example: a 1024-byte buffer holding 1000 bytes cannot take 30 more, so the
                // buffer is reset and 0 returned.
                int nOffset = recv_size > 0 ? recv_size : 0;
                if (btRecvBuffer == null || arrTemp == null
                    || nRecvSize > btRecvBuffer.Length
                    || nRecvSize > arrTemp.Length - nOffset)
                {
                    // Clears the stored data and zeroes both counters so the next chunk starts a
                    // new reply.
                    ResetRecvBuffer(scaleConnect, arrTemp);
                    return 0;
                }
            }

            if (recv_size > 0 && nRecvSize > 0)
            {
                // A reply already in progress: the chunk is appended after the bytes held so far.
                Array.Copy(btRecvBuffer, 0, arrTemp, recv_size, nRecvSize);
                recv_size += nRecvSize;
			}
            else if (nRecvSize > 0)
            {
                // The first chunk of a reply: the whole buffer is cleared before copying, so bytes
                // left from an older, longer reply cannot be read as part of this one.
                Array.Clear(arrTemp, 0, arrTemp.Length);
                Array.Copy(btRecvBuffer, 0, arrTemp, 0, nRecvSize);
                recv_size = nRecvSize;
			}
            else
            {
                // A zero or negative chunk size changes nothing and reports 8.
                return Ret;
            }

            // The new count is stored on the connection so the next chunk is appended after it.
            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                ((Client)scaleConnect).m_nRecvCurSize = recv_size;
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                ((Port)scaleConnect).m_nRecvCurSize = recv_size;
            }
            //Upload
            if (work_type == (int)ScaleManager.WORK_TYPE_UPLOAD
                || work_type == (int)ScaleManager.WORK_TYPE_UPLOAD_ONE
                || work_type == (int)ScaleManager.WORK_TYPE_UPLOAD_NEXT)
            {
                // Upload replies must start with 'W' or 'R'; anything else clears the buffer and
                // both counters and reports 0.
                if (arrTemp[0] != 'W' && arrTemp[0] != 'R')
                {
                    Array.Clear(arrTemp, 0, arrTemp.Length);
                    if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
                    {
                        ((Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
                    {
                        ((Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return 0;
                }
                
                if (arrTemp[0] == 'W')
                {
                    // The expected total is worked out once, when at least 16 bytes are in, from
                    // the four characters at offset 11 read as hex, plus 17. Example: "0010" gives
                    // 16 + 17 = 33 bytes; it is stored so later chunks do not read it again.
                    if (recv_exp_size == 0 && recv_size >= 16)
                    {
                        byte[] arrLength = new byte[4];
                        Buffer.BlockCopy(arrTemp, 11, arrLength, 0, 4);
                        recv_exp_size = Convert.ToInt32(Language.GetStringOfBuffer(arrLength), 16);
                        recv_exp_size += 17;
                        if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
                        {
                            ((Client)scaleConnect).m_nRecvExpectSize = recv_exp_size;
                        }
                        else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
                        {
                            ((Port)scaleConnect).m_nRecvExpectSize = recv_exp_size;
                        }
                    }
                }
                else if (arrTemp[0] == 'R')
                {
                    // A refusal reply is taken as complete at 8 bytes; this value is not stored on
                    // the connection.
                    recv_exp_size = 8;
                }
                
                // Complete only when a positive expected size is known and reached; until then 8
                // is returned and the bytes stay buffered.
                if (recv_size >= recv_exp_size && recv_exp_size > 0)
                {
                    Ret = 1;
                }
			}
            //Etc
            else
            {
                if (recv_size > 0)
                {
                    // For other work types the reply must start with '^', 'C' or 'R'; anything
                    // else clears the buffer and counters and reports 0.
                    if (arrTemp[0] != '^' && arrTemp[0] != 'C' && arrTemp[0] != 'R')
                    {
                        if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
                        {
                            Array.Clear(arrTemp, 0, arrTemp.Length);
                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
                        {
                            Array.Clear(arrTemp, 0, arrTemp.Length);
                            ((Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }

                    // Looks for the first ':' and then walks the letters and digits after it; the
                    // first byte that is neither (for example an LF) marks the reply complete.
                    nTmp = 0;
                    while (nTmp < recv_size)
                    {
                        if (arrTemp[nTmp] == ':')
                        {
                            nTmp++;
                            while (nTmp < recv_size)
                            {
                                char c = (char) arrTemp[nTmp];
                                if (!('0' <= c && c<='9') && !('a' <= c && c<='z') && !('A' <= c && c<='Z'))
                                {
                                    Ret = 1;
                                    return Ret;
                                }
                                nTmp++;
                            }
                            // Reaching the end after ':' with only letters and digits, or finding
                            // no ':' at all, leaves 8, so the caller waits for more bytes.
                            break;
                        }
                        nTmp++;
                    }
                }
            }
        	
            return Ret;
        }

		/// <summary>
		/// Clears the whole receive array, when there is one, and zeroes both counters, so the next
		/// call to CheckRecvPacket takes the fresh-reply path.
		/// </summary>
		private static void ResetRecvBuffer(IConnect scaleConnect, byte[] arrTemp)
        {
            if (arrTemp != null)
            {
                Array.Clear(arrTemp, 0, arrTemp.Length);
            }
            if ((int)scaleConnect.GetKind() == (int)Kind.ETHERNET)
            {
                ((Client)scaleConnect).m_nRecvCurSize = 0;
                ((Client)scaleConnect).m_nRecvExpectSize = 0;
            }
            else if ((int)scaleConnect.GetKind() == (int)Kind.SERIAL)
            {
                ((Port)scaleConnect).m_nRecvCurSize = 0;
                ((Port)scaleConnect).m_nRecvExpectSize = 0;
            }
        }
	}
}
