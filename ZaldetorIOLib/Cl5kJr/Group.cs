/*
 * Builds and parses the byte packets that download, read back (upload) and delete one numbered,
 * named group on a scale reached over an Ethernet client or a serial port. MakePacket and
 * RecvPacket read the connection's WorkType and route to the Make4* builder or Interprete4* parser
 * for that operation. Each parser passes the received chunk through CheckRecvPacket, which
 * assembles chunks in the connection's own receive buffer and counters until an expected length is
 * reached; the download and delete parsers first reject a null or empty chunk. That buffer, its
 * current and expected sizes, and the upload's backed-up send data all live on the connection
 * object, so parsing depends on calls arriving in order for one connection. Outcomes come back
 * through nResult, which says whether a whole packet was handled, and nCommState, which says what
 * the scale answered.
 */
using System;
using System.Text;
using Zaldetor;
using GaltaVia.Data.Structure;

namespace Cl5kJr
{
	/// <summary>
	/// Kj 저울 그룹 DATA 패킷
	/// </summary>
	class Group
	{
		// ----------------------------------------------------
		// Member
		// ----------------------------------------------------
		// 사용자 레벨
		private int UserLevel;

		// ----------------------------------------------------
		// 메모리 크기
		// ----------------------------------------------------
		private const int m_nSizeOfByte   = sizeof(byte);
		/// <summary>
		/// Field widths in bytes (1, 2 and 4) by which the builders advance the write position.
		/// </summary>
		private const int m_nSizeOfUInt16 = sizeof(UInt16);
		private const int m_nSizeOfUInt32 = sizeof(UInt32);

		/// <summary>
		/// User Level per user
		/// </summary>
		public Group(int nUserLevel)
		{
			UserLevel = nUserLevel;
		}

		/// <summary>
		/// Pakcet Make
		/// </summary>
		public Byte[] MakePacket(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			Byte[] btSendBuffer = null;
			int nWorkType =             0;
			// Work type stays 0 when the connection is neither an Ethernet client nor a serial
			// port, so the switch below then builds nothing unless 0 is one of the handled values.
			if (scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
			{
				nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
			}
			else if (scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
			{
				nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
			}

			// Returns null for any work type other than download, upload and delete.
			switch (nWorkType)
			{
				case (int)WORK_TYPE.DOWNLOAD:
					btSendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
					break;
				case (int)WORK_TYPE.UPLOAD:
					// The requested group number must be set before building, because Make4Upload
					// writes sendData's nNo as it stands.
					SetNextUploadNo(scaleConnect, ref sendData);
					btSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
					break;
				case (int)WORK_TYPE.DELETE:
					btSendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
					break;
				default:
					break;
			}

			return btSendBuffer;
		}

		/// <summary>
		/// Packet Recv
		/// </summary>
		public GaltaVia.Data.IData RecvPacket(int nLanguage, Byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.IData recvData = null;
			int nWorkType =             0;
			if (scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
			{
				nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
			}
			else if (scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
			{
				nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
			}

			// Uses the same work-type lookup as MakePacket; each parser adds the raw chunk to the
			// connection's receive buffer and reads the assembled packet from there.
			switch (nWorkType)
			{
				case (int)WORK_TYPE.DOWNLOAD:
					recvData = Interprete4Dowlnoad(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;
				case (int)WORK_TYPE.UPLOAD:
					// After parsing, ChangeStateForUploadAll remaps the upload state so that an
					// empty-slot answer and a pending confirmation each get their own state code.
					recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					
					// 다운로드로 바꾸기 전에 Ack을 받아야 하는 순간이 존재함(복수모드인 경우)
					nCommState = ChangeStateForUploadAll(nCommState);
					break;
				case (int)WORK_TYPE.DELETE:
					recvData = Interprete4DeleteOne(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;
				default:
					break;
			}

			return recvData;
		}

		/// <summary>
		/// Change Download after Upload
		/// </summary>
		private void SetNextUploadNo(IConnect scaleConnect, ref GaltaVia.Data.IData sendData)
		{
			// The requested group number is one more than the connection's multi-send count, e.g.
			// a count of 4 asks for group 5; the ushort cast wraps a count of 65535 to 0. Other
			// connection kinds keep the count at 0 and so ask for group 1.
			int nCountOfMulti = 0;
			if (scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
			{
				nCountOfMulti = ((Zaldetor.Ethernet.Client)scaleConnect).CountOnMultiSend;
			}
			else if (scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
			{
				nCountOfMulti = ((Zaldetor.Serial.Port)scaleConnect).CountOnMultiSend;
			}
			((GaltaVia.Data.Structure.Group)sendData).nNo = (ushort)(nCountOfMulti + 1);	// 전송 횟수 +1하여 다음 번호 정하기
		}

		/// <summary>
		/// Not the last, Change Download state after Upload
		/// </summary>
		private int ChangeStateForUploadAll(int nCommState)
		{
			// EMPTY_PACKET becomes the GROUP_DOWNLOAD ack code and E101_READ_CONFIRM_WEIGHT
			// becomes -101; any other state passes through unchanged.
			var retState = nCommState;
			if (nCommState == (int)ERR_CODE.EMPTY_PACKET)
			{
				retState = (int)MG5201_Packet_Ack.GROUP_DOWNLOAD;
			}
			else if (nCommState == (int)MG5201_Packet_CommandNo.E101_READ_CONFIRM_WEIGHT)
			{
				retState = -101;
			}
			return retState;
		}

		////////////////////////////////////////////////////////////////////////
		// 명령어별 Packet 생성
		////////////////////////////////////////////////////////////////////////

		/// <summary>
		///   명령어 전송시 보내는 패킷을 구성한다.
		/// </summary>
		public Byte[] Make4Download(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			// Builds a WRQ frame in a scratch buffer of MAXSIZE_OF_PACKET bytes and copies only
			// the nPos bytes written into the returned array.
			Byte[] btSendBuffer = null;		// 전송 패킷
			Byte[] btUniData	= null;
			Byte[] btSendTemp	= new Byte[MG5201_Packet_Size.MAXSIZE_OF_PACKET];

			int  nPos				= 0;		// 구성중인 데이타 Offset
			int  nPosTemp			= 0;
			int  nSize				= 0;

			// 전송 전 Data검사			
			GaltaVia.Data.Structure.Group downloadData = (GaltaVia.Data.Structure.Group)sendData;

			// Group numbers below 1 are refused with result -1003 and a null packet, before
			// anything is written.
			if (downloadData.nNo < 1)
			{
				nResult = -1003;
				return btSendBuffer;
			}

			///////////////////////////////////////
			// WRQ
			///////////////////////////////////////
			// Head
			Buffer.BlockCopy(BitConverter.GetBytes(MG5201_Packet_Send.WRQ),  0, btSendTemp, nPos, m_nSizeOfByte); 
			// Only the first byte of each BitConverter result is copied, so the head, the command
			// code and every separator take one byte each.
			nPos += m_nSizeOfByte;

			// 명령코드
			Buffer.BlockCopy(BitConverter.GetBytes(MG5201_Packet_CommandNo.SEND1_GROUP_DOWNLOAD),  0, btSendTemp, nPos, m_nSizeOfByte);
			nPos += m_nSizeOfByte;

			// Packet Number
			int temp = 0; // ID 초기화
			// The packet number field is always four zero bytes, at offsets 2 to 5.
			nSize = m_nSizeOfUInt32;
			Buffer.BlockCopy(BitConverter.GetBytes(temp), 0, btSendTemp, nPos, nSize);
			nPos += nSize;

			// Comma(Separator)
			Buffer.BlockCopy(BitConverter.GetBytes(','),  0, btSendTemp, nPos, m_nSizeOfByte); 
			// The comma is taken as the first byte of a two-byte char, which is its ASCII code on
			// little-endian machines.
			nPos += m_nSizeOfByte;
			
			// Data Length
			int  nData		= MG5201_Packet_Data_Size.GROUP_DOWNLOAD;
			// The data length goes at offsets 7 and 8 in machine byte order; CheckRecvPacket and
			// the parsers read the length at this same offset in replies.
			nSize = m_nSizeOfUInt16;
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)(nData)), 0, btSendTemp, nPos, nSize);
			nPos += nSize;
			
			// Separator
			Buffer.BlockCopy(BitConverter.GetBytes(':'),  0, btSendTemp, nPos, m_nSizeOfByte); 
			nPos += m_nSizeOfByte;

			// 그룹번호
			nSize = m_nSizeOfUInt32;
			// The group number starts at offset 10, and the position then moves on by 4 bytes.
			Buffer.BlockCopy(BitConverter.GetBytes(downloadData.nNo), 0, btSendTemp, nPos, nSize);
			nPos += nSize;

			// Data - Name
			nSize = 32;
			// The name field is always 32 bytes, so a null or empty name leaves 32 zero bytes from
			// the freshly allocated scratch buffer.
			if (!String.IsNullOrEmpty(downloadData.strName))
			{
				btUniData = GaltaVia.Language.GetBufferAsCodePage(downloadData.strName, nLanguage);
				// An encoding of 32 bytes or more is cut to its first 32 with byte 31 forced to 0,
				// so at most 31 name bytes plus a terminator are sent; e.g. 40 encoded bytes keep
				// bytes 0 to 30.
				if (btUniData.Length >= nSize) 
				{	
					btUniData[31] = (byte)0;
					Buffer.BlockCopy(btUniData, 0, btSendTemp, nPos, nSize);
				}
				else
				{
					// Shorter encodings are copied as they are, and the rest of the field stays
					// zero.
					Buffer.BlockCopy(btUniData, 0, btSendTemp, nPos, btUniData.Length);
				}
			}
			// Advances the full 32 bytes whatever the name's length, so the separator that follows
			// always lands at offset 46.
			nPos += nSize;

			// Separator
			Buffer.BlockCopy(BitConverter.GetBytes(':'),  0, btSendTemp, nPos, m_nSizeOfByte); 
			nPos += m_nSizeOfByte;

			// BCC
			nPosTemp			= nPos;
			// The BCC goes at offset 47 and the end byte at 48, giving a 49-byte frame.
			btSendTemp[nPos]	= CHECKSUM.GetBccSum(btSendTemp, MG5201_Packet_Command_StndMessage_Position.DATA_START_POS, (nPosTemp));
			nPos ++;

			btSendTemp[nPos]	= MG5201_Packet_Command_StndMessage_ID.END; nPos++;			// 종료 문자		
			// 조합된 Packet 복수
			if (btSendBuffer == null)
			{
				btSendBuffer = new Byte[nPos];
			}

			Buffer.BlockCopy(btSendTemp, 0, btSendBuffer, 0, nPos);


			// 성공 응답
			nResult = (int)ERR_CODE.SUCCESS;	
			return btSendBuffer;
		}

		/// <summary>
		///   명령어 전송시 보내는 패킷을 구성한다.
		/// </summary>
		public Byte[] Make4Upload(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{

			// Builds an RRQ read request that carries only the group number, with no name field:
			// head, command, packet number, comma, length, separator, group number, separator, BCC
			// and end byte, 17 bytes in all. It does not check for group numbers below 1.
			Byte[] btSendBuffer = null;		// 전송 패킷
			Byte[] btSendTemp	= new Byte[MG5201_Packet_Size.MAXSIZE_OF_PACKET];
			int  nPos			= 0;		// 구성중인 데이타 Offset
			int  nSize			= 0;

			
			// 전송 전 Data검사
			GaltaVia.Data.Structure.Group uploadData = (GaltaVia.Data.Structure.Group)sendData;

			// Head
			Buffer.BlockCopy(BitConverter.GetBytes(MG5201_Packet_Send.RRQ), 0,  btSendTemp, nPos, m_nSizeOfByte); 
			nPos += m_nSizeOfByte;

			// 명령코드
			Buffer.BlockCopy(BitConverter.GetBytes(MG5201_Packet_CommandNo.E101_READ_GROUP),  0, btSendTemp, nPos, m_nSizeOfByte);
			nPos += m_nSizeOfByte;

			// Packet Number
			int nTemp = 0; // ID 초기화
			nSize = m_nSizeOfUInt32;
			Buffer.BlockCopy(BitConverter.GetBytes(nTemp), 0, btSendTemp, nPos, nSize);
			nPos += nSize;

			// Comma(Separator)
			Buffer.BlockCopy(BitConverter.GetBytes(','),  0, btSendTemp, nPos, m_nSizeOfByte); 
			nPos += m_nSizeOfByte;
			
			// Data Length
			int  nData		= MG5201_Packet_Data_Size.GROUP_UPLOAD;
			nSize = m_nSizeOfUInt16;
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)(nData)), 0, btSendTemp, nPos, nSize);
			nPos += nSize;
			
			// Separator
			Buffer.BlockCopy(BitConverter.GetBytes(':'),  0, btSendTemp, nPos, m_nSizeOfByte); 
			nPos += m_nSizeOfByte;

			// 그룹번호
			uint uNo = uploadData.nNo;
			// The group number is widened to uint, so GetBytes yields the four bytes that the
			// field needs.
			nSize = m_nSizeOfUInt32;
			Buffer.BlockCopy(BitConverter.GetBytes(uNo), 0, btSendTemp, nPos, nSize);
			nPos += nSize;

			// Separator
			Buffer.BlockCopy(BitConverter.GetBytes(':'),  0, btSendTemp, nPos, m_nSizeOfByte); 
			nPos += m_nSizeOfByte;

			// BCC
			int nPosTemp	= nPos;
			// The BCC lands at offset 15 and the end byte at offset 16.
			btSendTemp[nPos] = CHECKSUM.GetBccSum(btSendTemp, MG5201_Packet_Command_StndMessage_Position.DATA_START_POS,  (nPosTemp - MG5201_Packet_Command_StndMessage_Position.DATA_START_POS));
			nPos ++;

			btSendTemp[nPos] = MG5201_Packet_Command_StndMessage_ID.END; nPos++;			// 종료 문자		
			// 조합된 Packet 복수
			if (btSendBuffer == null)
			{
				btSendBuffer = new Byte[nPos];
			}

			Buffer.BlockCopy(btSendTemp, 0, btSendBuffer, 0, nPos);

			
			if (btSendBuffer.Length != 0)
			{
				nResult = (int)ERR_CODE.SUCCESS;
			}
			else
			{
				nResult = (int)ERR_CODE.GENERAL_ERROR;
			}
			return btSendBuffer;
		}

		/// <summary>
		///   명령어 전송시 보내는 패킷을 구성한다.
		/// </summary>
		public Byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			// Builds a 17-byte WRQ frame with the same shape as the upload request, carrying the
			// group number to delete and declaring GROUP_DELETE as the data length.
			Byte[] btSendBuffer = null;		// 전송 패킷
			Byte[] btSendTemp	= new Byte[MG5201_Packet_Size.MAXSIZE_OF_PACKET];

			int  nPos				= 0;		// 구성중인 데이타 Offset
			int  nSize				= 0;

			// 전송 전 Data검사
			GaltaVia.Data.Structure.Group deleteData = (GaltaVia.Data.Structure.Group)sendData;

			// Uses the same guard as the download builder: numbers below 1 give result -1003 and a
			// null packet.
			if (deleteData.nNo < 1)
			{
				nResult = -1003;
				return btSendBuffer;
			}

			// Widened to uint so the group number fills all four bytes of its field.
			uint uNo =  deleteData.nNo;

			///////////////////////////////////////
			// WRQ
			///////////////////////////////////////
			// Head
			Buffer.BlockCopy(BitConverter.GetBytes(MG5201_Packet_Send.WRQ),  0, btSendTemp, nPos, m_nSizeOfByte); 
			nPos += m_nSizeOfByte;

			// 명령코드
			Buffer.BlockCopy(BitConverter.GetBytes(MG5201_Packet_CommandNo.SEND1_GROUP_DOWNLOAD),  0, btSendTemp, nPos, m_nSizeOfByte);
			nPos += m_nSizeOfByte;

			// Packet Number
			int temp = 0; // ID 초기화
			nSize = m_nSizeOfUInt32;
			Buffer.BlockCopy(BitConverter.GetBytes(temp), 0, btSendTemp, nPos, nSize);
			nPos += nSize;

			// Comma(Separator)
			Buffer.BlockCopy(BitConverter.GetBytes(','),  0, btSendTemp, nPos, m_nSizeOfByte); 
			nPos += m_nSizeOfByte;
			
			// Data Length
			int  nData		= MG5201_Packet_Data_Size.GROUP_DELETE;
			nSize = m_nSizeOfUInt16;
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)(nData)), 0, btSendTemp, nPos, nSize);
			nPos += nSize;
			
			// Separator
			Buffer.BlockCopy(BitConverter.GetBytes(':'),  0, btSendTemp, nPos, m_nSizeOfByte); 
			nPos += m_nSizeOfByte;

			// 그룹번호
			nSize = m_nSizeOfUInt32;
			Buffer.BlockCopy(BitConverter.GetBytes(uNo), 0, btSendTemp, nPos, nSize);
			nPos += nSize;

			// Separator
			Buffer.BlockCopy(BitConverter.GetBytes(':'),  0, btSendTemp, nPos, m_nSizeOfByte); 
			nPos += m_nSizeOfByte;
			
			// BCC
			int nPosTemp	= nPos;
			// The BCC lands at offset 15 and the end byte at offset 16.
			btSendTemp[nPos] = CHECKSUM.GetBccSum(btSendTemp, MG5201_Packet_Command_StndMessage_Position.DATA_START_POS, nPosTemp);
			nPos ++;

			btSendTemp[nPos] = MG5201_Packet_Command_StndMessage_ID.END; nPos++;			// 종료 문자		
			// 조합된 Packet 복수
			if (btSendBuffer == null)
			{
				btSendBuffer = new Byte[nPos];
			}
			Buffer.BlockCopy(btSendTemp, 0, btSendBuffer, 0, nPos);


			// 성공 응답
			nResult = (int)ERR_CODE.SUCCESS;	
			return btSendBuffer;
		}

		////////////////////////////////////////////////////////////////////////
		// Packet 해석
		////////////////////////////////////////////////////////////////////////

		/// <summary>
		///   Interprete4Dowlnoad( )
		/// </summary>
		public GaltaVia.Data.IData Interprete4Dowlnoad(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			// The returned group is a new object whose nNo reports the outcome: 1 for an accepted
			// download, 0 otherwise.
			GaltaVia.Data.Structure.Group groupRet = new GaltaVia.Data.Structure.Group();
			// A null or empty chunk sets the NAK state and returns without touching nResult or the
			// receive buffer.
			if (btNowBuffer == null || nNowSize ==0)
			{
				nCommState = (int)MG5201_Packet_Error.NAK;
				groupRet.nNo = 0;
				return groupRet;
			}

			// Packet체크
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			// While the packet is incomplete or has been discarded, nResult holds WAIT_DATA or
			// GENERAL_ERROR and the new group is returned with nNo untouched.
			if(nResult != (int)ERR_CODE.SUCCESS)
			{
				return groupRet;
			}

			// 패킷분석						  
			byte[] btRecvBufferABS		= null;
			// Parsing reads the connection's assembled buffer and size, not the chunk passed in,
			// because a reply may arrive over several calls.
			int  nRecvSizeABS		= 0;
			byte byBccCheck;
			if(scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
			{
				nRecvSizeABS	= ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBufferABS	= ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if(scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
			{
				nRecvSizeABS	= ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBufferABS	= ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
			}
			
			// Recv Packet분석
			if(btRecvBufferABS[0] == 'G'	// G (0x47)
				&& btRecvBufferABS[1] == 'Q')// Q = 0x51
			{
				// The received BCC sits second from the end, just before the end byte; it is
				// checked against the checksum over the bytes from DATA_START_POS, leaving out
				// those last two.
				byBccCheck = CHECKSUM.GetBccSum(btRecvBufferABS, MG5201_Packet_Command_StndMessage_Position.DATA_START_POS,  (nRecvSizeABS - MG5201_Packet_Command_StndMessage_Position.DATA_START_POS-2));

				if ((btRecvBufferABS[nRecvSizeABS-2]&0xFF) == byBccCheck)// 개수가 일치하는 경우
				{
					nCommState = (int)MG5201_Packet_Ack.GROUP_DOWNLOAD;
					groupRet.nNo = 1;		 // 응답 성공
				}
				else if (btRecvBufferABS[nRecvSizeABS-2] != byBccCheck)
				{
					nCommState = (int)ERR_CODE.PACKET_ERROR;				 // BCC check 오류
					groupRet.nNo = 0;		 // 응답 실패
					// A BCC mismatch still sets nResult to SUCCESS, so the reply counts as handled
					// and only nCommState reports the failure.
					nResult = (int)ERR_CODE.SUCCESS;
				}
			}
			else 
			{
				int nMSGID;
				ushort nLength;
				// Any other head is treated as an error reply; its length field at offsets 7 and 8
				// must be 5 for byte 14, the first byte after the group number field, to be read
				// as the message ID.
				nLength = BitConverter.ToUInt16(btRecvBufferABS, 7);

				// 에러 메시지
				if( nLength == 5)
				{
					nMSGID = btRecvBufferABS[14];
				}
				else
				{
					// Otherwise ERR_MSGID goes through the same switch in place of a message ID.
					nMSGID = (int)ERR_CODE.ERR_MSGID;
				}

				// Two scale message IDs and the value 254 are translated into this library's error
				// codes; any other ID becomes the state unchanged.
				switch (nMSGID)
				{
					case MG5201_Packet_Command_StndMessage_ID.ERR_CAPACITY_OVER:
						nCommState = (int)ERR_CODE.NORECORD_SPACE;
						break;
					case MG5201_Packet_Command_StndMessage_ID.INVALID_GROUPNUNMBER:
						nCommState = (int)ERR_CODE.INVALID_GROUPNUMBER;
						break;
					case 254:
						nCommState = (int)ERR_CODE.PACKET_ERROR;
						break;
					default:
						nCommState = nMSGID;
						break;
				}

				groupRet.nNo = 0;		 // 응답 실패
				// As with a bad BCC, nResult is SUCCESS so the caller treats the error reply as
				// complete.
				nResult = (int)ERR_CODE.SUCCESS;
				
			}
			return groupRet;
		}

		/// <summary>
		///   Interprete4Upload( )
		/// </summary>
		public GaltaVia.Data.IData Interprete4Upload(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			uint numberIndex	= 0;	// 4byte
			byte[] nameExtra	= null;

			byte byBccCheck;
			ushort Length = 0;
			int nSize = 0;
			
			// Packet 무결성 체크
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

			GaltaVia.Data.Structure.Group structGroup = null;
			// Returns null, not an empty group, while the packet is incomplete or has been
			// discarded.
			if(nResult != (int)ERR_CODE.SUCCESS)
			{
				return structGroup;
			}

			// 패킷분석						  
			byte[] btRecvBufferABS		= null;
			int nRecvSizeABS        = 0;
			// The result is the first entry of the connection's BackupSendData, updated in place
			// rather than newly created.
			GaltaVia.Data.IData sendDataABS = null;
			if(scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
			{
				nRecvSizeABS	 = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBufferABS  = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
				sendDataABS      = ((Zaldetor.Ethernet.Client)scaleConnect).BackupSendData.arrData[0];
			}
			else if(scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
			{
				nRecvSizeABS	 = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBufferABS	 = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
				sendDataABS      = ((Zaldetor.Serial.Port)scaleConnect).BackupSendData.arrData[0];
			}

			structGroup = (GaltaVia.Data.Structure.Group)sendDataABS;

			int nOffset = 0;
			
			// A reply that starts with 'W' carries data; anything else is handled as an error
			// reply.
			if(btRecvBufferABS[0] == 'W')	// W (0x57)
			{
				Length = BitConverter.ToUInt16(btRecvBufferABS, 7);

				// Uses the same BCC layout as the other parsers: the checksum byte sits second
				// from the end.
				byBccCheck = CHECKSUM.GetBccSum(btRecvBufferABS, MG5201_Packet_Command_StndMessage_Position.DATA_START_POS,   (nRecvSizeABS - MG5201_Packet_Command_StndMessage_Position.DATA_START_POS -2));

				if ((btRecvBufferABS[nRecvSizeABS-2]&0xFF) == byBccCheck)// 개수가 일치하는 경우
				{
					nCommState = (int)MG5201_Packet_Ack.GROUP_UPLOAD;

					// Only a 'Q' second byte carries a group record; other 'W' replies go straight
					// to the confirmation state below.
					if(btRecvBufferABS[1] == 'Q')// Q = 0x51
					{
						// The group number is read as four bytes at offset 10 and narrowed with
						// Convert.ToUInt16, which throws OverflowException for values above 65535.
						numberIndex = BitConverter.ToUInt32(btRecvBufferABS, 10);
						structGroup.nNo = Convert.ToUInt16(numberIndex);

						nSize = 32;				
						// The sum is 14, the same offset at which the download builder writes the
						// name.
						nOffset = 2 + 4 + 1 + 2 + 1 + 4;			// Head("WQ") + Packet Number + Separator + Length + Separator + 그룹번호 
						nameExtra = new byte[nSize];	// 정규명칭 + '\0'
						Array.Copy(btRecvBufferABS, nOffset, nameExtra, 0, nSize); 

						// Decoded with the given language, then NUL padding is trimmed from both
						// ends; e.g. 5 name bytes followed by 27 zero bytes yield just the decoded
						// name.
						structGroup.strName = GaltaVia.Language.GetUnicodStringOfBuffer(nameExtra,  nLanguage, -1).Trim('\0'); 

						// Two reserved group numbers override the ack: APPENTRY_NUMBER_ERR gives
						// EMPTY_PACKET and WEIGHING_NUMBER_EXTEND gives INVALID_GROUPNUMBER.
						if ( structGroup.nNo == (int)MGS_CONFIG.APPENTRY_NUMBER_ERR)
						{
							nCommState = (int)ERR_CODE.EMPTY_PACKET;
						}
						else if( structGroup.nNo == (int)ERR_CODE.WEIGHING_NUMBER_EXTEND )
						{
							nCommState = (int)ERR_CODE.INVALID_GROUPNUMBER;
						}						
					}

					// A plain successful read becomes E101_READ_CONFIRM_WEIGHT, which RecvPacket
					// then turns into -101.
					if (nCommState == (int)MG5201_Packet_Ack.GROUP_UPLOAD)
					{
						nCommState = (int)MG5201_Packet_CommandNo.E101_READ_CONFIRM_WEIGHT;	// 읽기가 완료되고 확인응답을 받아야 함
					}
				}
				else
				{
					// BCC check 오류
					nCommState = (int)ERR_CODE.PACKET_ERROR; 
					// A bad BCC sets PACKET_ERROR but still reports the reply as handled.
					nResult = (int)ERR_CODE.SUCCESS;
				}						
			}
			else
			{
				ushort nLength;
				nLength = BitConverter.ToUInt16(btRecvBufferABS, 7);

				// 에러 메시지
				if( nLength == 5)
				{
					// An error reply with length 5 gives the negated message ID at byte 14, e.g.
					// ID 3 yields state -3, rather than the switch mapping used by the download
					// and delete parsers.
					nCommState = -btRecvBufferABS[14];
				}
				else		// 잘못된 패킷
				{
					nCommState = (int)ERR_CODE.ERR_MSGID;	
				}

				structGroup.nNo = 0;		// 최종적으로 저장되지 않음
				nResult = (int)ERR_CODE.SUCCESS;
			}
			return structGroup;
		}

		/// <summary>
		///   Interprete4DeleteOne( )
		/// </summary>
		public GaltaVia.Data.IData Interprete4DeleteOne(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			// Follows the download parser's steps: the same empty-chunk NAK, a 'GQ' ack with a BCC
			// check, and the same error-ID mapping; an accepted delete also reports the
			// GROUP_DOWNLOAD ack state.
			GaltaVia.Data.Structure.Group groupRet			= new GaltaVia.Data.Structure.Group();
			
			if (btNowBuffer == null || nNowSize ==0)
			{
				nCommState = (int)MG5201_Packet_Error.NAK;
				groupRet.nNo = 0;
				return groupRet;
			}

			// Packet체크
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if(nResult != (int)ERR_CODE.SUCCESS)
			{
				return groupRet;
			}

			byte byBccCheck;
			byte[] btRecvBufferABS = null;
			int nRecvSizeABS = 0;
			if(scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
			{
				nRecvSizeABS	= ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBufferABS	= ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if(scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
			{
				nRecvSizeABS	= ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBufferABS	= ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
			}
			
			// Recv Packet분석
			if(btRecvBufferABS[0] == 'G'	// G (0x47)
				&& btRecvBufferABS[1] == 'Q')// Q = 0x51
			{
				byBccCheck = CHECKSUM.GetBccSum(btRecvBufferABS, MG5201_Packet_Command_StndMessage_Position.DATA_START_POS,   (nRecvSizeABS - MG5201_Packet_Command_StndMessage_Position.DATA_START_POS-2));

				if ((btRecvBufferABS[nRecvSizeABS-2]&0xFF) == byBccCheck)// 개수가 일치하는 경우
				{
					nCommState = (int)MG5201_Packet_Ack.GROUP_DOWNLOAD;
					groupRet.nNo = 1;		 // 응답 성공
				}
				else 
				{
					nCommState = (int)ERR_CODE.PACKET_ERROR;				 // BCC check 오류
					groupRet.nNo = 0;		 // 응답 실패
					nResult = (int)ERR_CODE.SUCCESS;
				}
			}
			else 
			{
				int nMSGID;
				ushort nLength;
				nLength = BitConverter.ToUInt16(btRecvBufferABS, 7);

				// 에러 메시지
				if( nLength == 5)
				{
					nMSGID = btRecvBufferABS[14];
				}
				else
				{
					nMSGID = (int)ERR_CODE.ERR_MSGID;
				}

				switch (nMSGID)
				{
					case MG5201_Packet_Command_StndMessage_ID.ERR_CAPACITY_OVER:
						nCommState = (int)ERR_CODE.NORECORD_SPACE;
						break;
					case MG5201_Packet_Command_StndMessage_ID.INVALID_GROUPNUNMBER:
						nCommState = (int)ERR_CODE.INVALID_GROUPNUMBER;
						break;
					case 254:
						nCommState = (int)ERR_CODE.PACKET_ERROR;
						break;
					default:
						nCommState = nMSGID;
						break;
				}

				groupRet.nNo = 0;		 // 응답 실패
				nResult = (int)ERR_CODE.SUCCESS;
				
			}

			return groupRet;
		}

		////////////////////////////////////////////////////////////////
		// Packet 체크
		////////////////////////////////////////////////////////////////
		/// <summary>
		///    CheckRecvPacke( ) Packet이 정상인지를 체크한다.
		/// </summary>
		private int CheckRecvPacket(Byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
		{
			// Starts as WAIT_DATA, which is returned whenever the chunk is empty or the assembled
			// bytes have not yet reached the expected size.
			int nResult						= (int)ERR_CODE.WAIT_DATA;
			int nRecvCurSizeABS				= 0;
			int nRecvExpectSizeABS			= 0;
			int nWorkType					= 0;
			byte[] btRecvBufferABS			= null;

			// The connection's sizes are read into locals here and written back explicitly below.
			if(scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
			{
				nRecvCurSizeABS			= ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
				nRecvExpectSizeABS		= ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize;
				nWorkType				= ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
				btRecvBufferABS			= ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if(scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
			{
				nRecvCurSizeABS			= ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
				nRecvExpectSizeABS		= ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize;
				nWorkType				= ((Zaldetor.Serial.Port)scaleConnect).WorkType;
				btRecvBufferABS			= ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			// 수신버퍼 용량 확인
			if (nRecvSize > 0 && (btRecvBuffer == null || nRecvSize > btRecvBuffer.Length
				|| nRecvSize > btRecvBufferABS.Length - Math.Max(nRecvCurSizeABS, 0)))
			{
				// A chunk that is null, longer than its own array, or larger than the space left
				// after the bytes already held discards the whole partial packet and resets both
				// counters; e.g. with a 1024-byte buffer holding 1000 bytes, a 30-byte chunk
				// overflows the 24 free bytes. Math.Max treats a negative current size as 0.
				Array.Clear(btRecvBufferABS, 0, btRecvBufferABS.Length);
				if (scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
				{
					((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
					((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
				}
				else if (scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
				{
					((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
					((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
				}

				return (int)ERR_CODE.GENERAL_ERROR;
			}

			// 수신버퍼 만들기
			if (nRecvCurSizeABS > 0 && nRecvSize > 0)
			{
				// When bytes are already held, the chunk is appended after them.
				Array.Copy(btRecvBuffer, 0, btRecvBufferABS, nRecvCurSizeABS, nRecvSize);
				nRecvCurSizeABS += nRecvSize;
			}
			else if (nRecvSize > 0)
			{
				// When nothing is held, the chunk starts a new packet, so bytes left from earlier
				// packets are cleared first.
				Array.Clear(btRecvBufferABS, 0, btRecvBufferABS.Length);
				Array.Copy(btRecvBuffer, 0, btRecvBufferABS, 0, nRecvSize);
				nRecvCurSizeABS = nRecvSize;
			}
			else
			{
				// An empty chunk changes nothing and returns WAIT_DATA.
				return nResult;
			}

			// The new fill level is stored back before the expected length is worked out, so it is
			// kept even if a return below comes early.
			if(scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
			{
				((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = nRecvCurSizeABS;
			}
			else if(scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
			{
				((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = nRecvCurSizeABS;
			}

			// 수신할 길이를 계산하기
			if (nRecvExpectSizeABS == 0 && nRecvCurSizeABS > MG5201_Packet_Size.MIN_VALID_LENGTH)					// Size검사
			{
				// The expected length is set only once per packet, when none is set yet and more
				// than MIN_VALID_LENGTH bytes are held; for work types 2000, 2001 and UPLOAD the
				// first byte must be WRQ or NAK.
				if ((nWorkType == 2000) || (nWorkType == 2001) || (nWorkType == (int)WORK_TYPE.UPLOAD)) // 업로드 작업
				{
					// A packet that starts with any other byte is dropped, the counters are reset
					// and GENERAL_ERROR is returned, so the next chunk starts fresh.
					if (btRecvBufferABS[0] != MG5201_Packet_Send.WRQ && btRecvBufferABS[0] != MG5201_Packet_Command_StndMessage_ID.NAK)
					{
						// 송수신 혼선을 대비해서 강제로 지우기(송신인데 송신Packet이 들어온 경우)
						if (scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
						{
							Array.Clear(btRecvBufferABS, 0, btRecvBufferABS.Length);
							((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
							((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
						}
						else if (scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
						{
							Array.Clear(btRecvBufferABS, 0, btRecvBufferABS.Length);
							((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
							((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
						}

						return (int)ERR_CODE.GENERAL_ERROR;
					}
				}
				else 
				{
					// Other work types expect the packet to start with ACK or NAK, and drop it in
					// the same way otherwise.
					if (btRecvBufferABS[0] != MG5201_Packet_Ack.ACK && btRecvBufferABS[0] != MG5201_Packet_Command_StndMessage_ID.NAK)
					{
						// 송수신 혼선을 대비해서 강제로 지우기
						if (scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
						{
							Array.Clear(btRecvBufferABS, 0, btRecvBufferABS.Length);
							((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
							((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
						}
						else if (scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
						{
							Array.Clear(btRecvBufferABS, 0, btRecvBufferABS.Length);
							((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
							((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
						}

						return (int)ERR_CODE.GENERAL_ERROR;
					}
				}

				int nOffsetAdd			= 3;	// Head + CRLF
				ushort ushDataLength	= 0;

				// Reads the single byte at offset 7 as the data length.
				ushDataLength	= Convert.ToUInt16(btRecvBufferABS[7]);	// Length

				// For a WRQ read-confirm packet during upload-type work, a data length above
				// GROUP_DOWNLOAD sets the expected size to the GROUP_DOWNLOAD value itself;
				// shorter lengths use the usual sum.
				if (((nWorkType == 2000) || (nWorkType == 2001) || (nWorkType == (int)WORK_TYPE.UPLOAD))
					&& btRecvBufferABS[0] == MG5201_Packet_Send.WRQ && btRecvBufferABS[1] == (int)MG5201_Packet_CommandNo.SEND2_READ_CONFIRM)
				{
					if (ushDataLength > (int)MG5201_Packet_Data_Size.GROUP_DOWNLOAD )
					{
						nRecvExpectSizeABS = (int)MG5201_Packet_Data_Size.GROUP_DOWNLOAD;
					}
					else
					{
						nRecvExpectSizeABS = ushDataLength + 10 + nOffsetAdd;
					}
				}
				else
				{
					// The expected total is the data length plus the 10 header bytes at offsets 0
					// to 9 plus 3; e.g. a length of 5 expects 18 bytes.
					nRecvExpectSizeABS = ushDataLength + 10 + nOffsetAdd;
				}

				// 수신길이 설정							
				if(scaleConnect.GetKind() == (int)Connect_Kind.ENET_CLIENT)
				{
					((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = nRecvExpectSizeABS;
				}
				else if(scaleConnect.GetKind() == (int)Connect_Kind.SERIAL_PORT)
				{
					((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = nRecvExpectSizeABS;
				}


			}


			// Packet 확인
			if (nRecvCurSizeABS >= nRecvExpectSizeABS && nRecvExpectSizeABS > 0)
			{
				// The packet is complete only once an expected size has been set and at least that
				// many bytes are held; until then WAIT_DATA makes the parsers return early.
				nResult = (int)ERR_CODE.SUCCESS;
			}
			return nResult;
		}

	}
}
