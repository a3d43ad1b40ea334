/*
 * Builds command packets for cutting records and parses the scale's replies to them, choosing the
 * routine from the work type stored on the connection's device object. MakePacket and RecvPacket
 * are the two entry points; each reads WorkType from the Ethernet client or serial port behind the
 * IConnect and hands off to a matching Make4 or Interprete4 method. Reply fragments are gathered
 * in the device's m_arrRecvBuffer by CheckRecvPacket, which reports success only once a whole
 * reply is there, and the parsers then read that shared buffer rather than the fragment passed in.
 * For sequential upload, the upload parser writes the record number it read into LastUploadNo, and
 * SetNextUploadNo reads it back to ask for the next record, so each reply must be parsed before
 * the next request is built.
 */
namespace Cl5k
{
	using System;

	using Zaldetor;
	using Zaldetor.Ethernet;
	using Zaldetor.Serial;
	using GaltaVia.Data.Structure;

	/// <summary>
	/// Holds no state of its own; everything that persists between calls (received bytes, expected
	/// size, work type, last uploaded number) lives on the device object reached through the
	/// IConnect.
	/// </summary>
	public static class Cutting
	{
		// 자르기 정보 관련 추가
		public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] baSendPacket = null;

			// Stays -1 when the connection is neither Ethernet nor serial, so no case below
			// matches and the method returns null without touching nResult.
			int nWorkType = -1;
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ nWorkType = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).WorkType; }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ nWorkType = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).WorkType; }
			switch( nWorkType )
			{
			case CommService.WORK_DOWNLOAD_ONE:
				baSendPacket = Cl5k.Cutting.Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			case CommService.WORK_UPLOAD:
				baSendPacket = Cl5k.Cutting.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			case CommService.WORK_UPLOAD_ONE:
				baSendPacket = Cl5k.Cutting.Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			case CommService.WORK_UPLOAD_FROM:
				// Replaces the record number in sendData with LastUploadNo + 1 before building an
				// ordinary upload request, e.g. after record 5 was parsed the request asks for 6;
				// sendData itself is changed.
				Cl5k.Cutting.SetNextUploadNo(scaleConnect, ref sendData);
				baSendPacket = Cl5k.Cutting.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			case CommService.WORK_DELETE_ONE:
				baSendPacket = Cl5k.Cutting.Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			case CommService.WORK_DELETE_ALL:
				baSendPacket = Cl5k.Cutting.Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			}
			// Null here means either an unknown work type or a builder that refused the data, in
			// which case nResult carries the builder's code.
			return baSendPacket;
		}

		public static GaltaVia.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.IData recvData = null;

			int nWorkType = -1;
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ nWorkType = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).WorkType; }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ nWorkType = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).WorkType; }
			// WORK_UPLOAD and WORK_UPLOAD_ONE share one parser; only WORK_UPLOAD_FROM remaps the
			// resulting state afterwards.
			switch( nWorkType )
			{
			case CommService.WORK_DOWNLOAD_ONE:
				recvData = Cl5k.Cutting.Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
				break;
			case CommService.WORK_UPLOAD:
			case CommService.WORK_UPLOAD_ONE:
				recvData = Cl5k.Cutting.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
				break;
			case CommService.WORK_UPLOAD_FROM:
				recvData = Cl5k.Cutting.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
				// Remapped after parsing so the caller's loop sees the upload-from meaning of the
				// reply rather than the plain upload one.
				nCommState = ChangeStateForUploadAll(nCommState);
				break;
			case CommService.WORK_DELETE_ONE:
				recvData = Cl5k.Cutting.Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
				break;
			case CommService.WORK_DELETE_ALL:
				recvData = Cl5k.Cutting.Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
				break;
			}
			return recvData;
		}

		/// <summary>
		/// sendData must be a Cutting, or the cast throws; on a connection of unknown kind nLastNo
		/// stays 0, so the request asks for record 1.
		/// </summary>
		private static void SetNextUploadNo(IConnect scaleConnect, ref GaltaVia.Data.IData sendData)
		{
			int nLastNo = 0;
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ nLastNo = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).LastUploadNo; }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ nLastNo = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).LastUploadNo; }
			((GaltaVia.Data.Structure.Cutting)sendData).nNo = (uint)(nLastNo + 1);
		}

		/// <summary>
		/// Maps a parsed state of 1 to -101 and a parsed state of -99 to 1; every other value is
		/// returned unchanged.
		/// </summary>
		private static int ChangeStateForUploadAll(int nCommState)
		{
			int nChangedCommState = nCommState;
			switch( nCommState )
			{
			case 1:			// 다음 (파일 번호) 데이타 전송
				nChangedCommState = -101;
				break;

			case -99:			// 상위 자르기 업로드 종료
				nChangedCommState = 1;
				break;
			}
			return nChangedCommState;
		}


		/// <summary>
		/// Builds a write request: the ASCII prefix "W30F06," with a four-digit hex record number,
		/// 'L', a three-digit hex body length and ':', then the body (an optional D= name field and
		/// an optional C= nation field), then one BCC byte. For record 1, name "AB" in a
		/// single-byte code page and nation 3, the body is "D=02.AB" plus "C=03." (12 bytes), the
		/// prefix is "W30F06,0001L00C:" (16 bytes), and the packet is 16 + 12 + 1 = 29 bytes.
		/// </summary>
		public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] baNewData = null;
			byte[] baData = null;
			// Fixed-size scratch area for the body; the name and nation fields together must fit
			// in it, or BlockCopy throws.
			byte[] baDataWithCR = new byte[4096];
			string strVersion = "";
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).ScaleInfo.GetModel();	strVersion = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).ScaleInfo.GetVersion(); }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).ScaleInfo.GetModel();		strVersion = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).ScaleInfo.GetVersion(); }

			int nDataSize = 0;
			int nJ = 0;
			VERSION.GetIntDataVer(strVersion);
			VERSION.GetStrFwVer(strVersion);

			GaltaVia.Data.Structure.Cutting sendMsg = (GaltaVia.Data.Structure.Cutting)sendData;

			// Record number 0 is rejected with -1003 and a null packet, before any bytes are
			// built.
			if( sendMsg.nNo < 1 )
			{
				nResult = -1003;
				return baNewData;
			}

			// 1. 헤드
			if( !string.IsNullOrEmpty(sendMsg.strName) )
			{
				byte[] header;
				byte[] ba = GaltaVia.Language.GetBufferAsCodePage(sendMsg.strName, nLanguage);
				nDataSize = ba.Length;
				// The length is the byte count after code-page conversion, not the character
				// count, written as at least two hex digits; a name of 256 bytes or more yields
				// three or more digits.
				header = GaltaVia.Language.GetBufferAsCodePage(string.Format("D={0:X2}.", (int)nDataSize), nLanguage);
				Buffer.BlockCopy(header, 0, baDataWithCR, nJ, header.Length);
				nJ += header.Length;
				Buffer.BlockCopy(ba, 0, baDataWithCR, nJ, nDataSize);
				nJ += nDataSize;
			}

			// 국가
			if( sendMsg.nNation > 0 )
			{
				// A nation of 0 leaves out the C= field entirely, so a record with neither name
				// nor nation sends an empty body followed only by its BCC.
				byte[] header = GaltaVia.Language.GetBufferAsCodePage(string.Format("C={0:X2}.", sendMsg.nNation), nLanguage);
				Buffer.BlockCopy(header, 0, baDataWithCR, nJ, header.Length);
				nJ += header.Length;
			}

			// The length written into the prefix is taken here, before the BCC byte is appended,
			// so it counts only the D= and C= fields.
			nDataSize = nJ;
			// The BCC covers every body byte from offset 0 up to the current end and is stored
			// directly after them.
			baDataWithCR[nJ] = CHECKSUM.GetBcc(baDataWithCR, 0, nDataSize);
			nJ++;

			#region 전송
			// 데이타 다운로드
			string strData = string.Format("W30F06,{0:X4}L{1:X3}:", sendMsg.nNo, nDataSize);

			// From here nDataSize includes the BCC byte, so the whole body plus checksum is copied
			// after the prefix.
			nDataSize = nJ;
			nJ = 0;

			baData = GaltaVia.Language.GetBufferAsCodePage(strData, nLanguage);
			if( baNewData == null )
			{
				baNewData = new byte[nDataSize + baData.Length];
			}
			Buffer.BlockCopy(baData, 0, baNewData, nJ, baData.Length);
			nJ += baData.Length;

			Buffer.BlockCopy(baDataWithCR, 0, baNewData, nJ, nDataSize);
			nJ += nDataSize;
			#endregion
			nResult = Device.RESULT_SUCCESS;
			return baNewData;
		}
		/// <summary>
		/// Builds a read request "R31F06," plus the record number as four hex digits, followed by a
		/// single byte 10 (line feed); e.g. record 26 gives "R31F06,001A" and then the terminator,
		/// 12 bytes in all.
		/// </summary>
		public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] baNewData = null;
			byte[] baData = null;
			string strVersion = "";
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).ScaleInfo.GetModel();	strVersion = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).ScaleInfo.GetVersion(); }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).ScaleInfo.GetModel();		strVersion = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).ScaleInfo.GetVersion(); }

			int nJ = 0;
			VERSION.GetNation(strVersion);
			VERSION.GetIntDataVer(strVersion);
			VERSION.GetIntMainVer(strVersion);

			GaltaVia.Data.Structure.Cutting sendMsg = (GaltaVia.Data.Structure.Cutting)sendData;

			// Record number 0 is rejected with -1003 and a null packet, as in the download
			// builder.
			if( sendMsg.nNo < 1 )
			{
				nResult = -1003;
				return baNewData;
			}

			#region 전송
			// 데이타 업로드
			string strData = string.Format("R31F06,{0:X4}", sendMsg.nNo);
			baData = GaltaVia.Language.GetBufferAsCodePage(strData, nLanguage);
			baNewData = new byte[baData.Length + 1];
			Buffer.BlockCopy(baData, 0, baNewData, nJ, baData.Length);
			baNewData[baData.Length] = 10;
			#endregion

			// The array always holds at least the terminator byte, so this branch always reports
			// success.
			if( baNewData.Length > 0 )
			{ nResult = Device.RESULT_SUCCESS; }
			else
			{ nResult = 0; }

			return baNewData;
		}
		public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			return null;
		}


		/// <summary>
		/// Builds the single-record delete "C41F31,06" with the four-digit hex record number placed
		/// directly after "06", then a line-feed byte; record 0 is rejected with -1003.
		/// </summary>
		public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] baNewData = null;
			byte[] baData = null;
			string strVersion = "";
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).ScaleInfo.GetModel();	strVersion = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).ScaleInfo.GetVersion(); }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).ScaleInfo.GetModel();		strVersion = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).ScaleInfo.GetVersion(); }

			int nJ = 0;
			VERSION.GetNation(strVersion);
			VERSION.GetIntDataVer(strVersion);
			VERSION.GetIntMainVer(strVersion);

			GaltaVia.Data.Structure.Cutting sendMsg = (GaltaVia.Data.Structure.Cutting)sendData;

			if( sendMsg.nNo < 1 )
			{
				nResult = -1003;
				return baNewData;
			}

			#region 전송
			string strData = string.Format("C41F31,06{0:X4}", sendMsg.nNo);
			baData = GaltaVia.Language.GetBufferAsCodePage(strData, nLanguage);
			baNewData = new byte[baData.Length + 1];
			Buffer.BlockCopy(baData, 0, baNewData, nJ, baData.Length);
			baNewData[baData.Length] = 10;
			#endregion

			if( baNewData.Length > 0 )
			{ nResult = Device.RESULT_SUCCESS; }
			else
			{ nResult = 0; }

			return baNewData;
		}
		/// <summary>
		/// Builds the fixed delete-all command "C41F30,06" plus a line-feed byte; sendData is not
		/// read, so no record-number check applies and the result is always success.
		/// </summary>
		public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] baNewData = null;
			byte[] baData = null;
			string strVersion = "";
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).ScaleInfo.GetModel();	strVersion = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).ScaleInfo.GetVersion(); }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).ScaleInfo.GetModel();		strVersion = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).ScaleInfo.GetVersion(); }

			int nJ = 0;
			VERSION.GetNation(strVersion);
			VERSION.GetIntDataVer(strVersion);
			VERSION.GetIntMainVer(strVersion);

			#region 전송
			string strData = string.Format("C41F30,06");
			baData = GaltaVia.Language.GetBufferAsCodePage(strData, nLanguage);
			baNewData = new byte[baData.Length + 1];
			Buffer.BlockCopy(baData, 0, baNewData, nJ, baData.Length);
			baNewData[baData.Length] = 10;
			#endregion

			if( baNewData.Length > 0 )
			{ nResult = Device.RESULT_SUCCESS; }
			else
			{ nResult = 0; }

			return baNewData;
		}
		/// <summary>
		/// Returns a Cutting whose nNo is 0 on an error reply; the outcome is reported through
		/// nCommState, with nResult showing whether a complete reply was available to parse.
		/// </summary>
		public static GaltaVia.Data.IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.Cutting nowData = new GaltaVia.Data.Structure.Cutting();
			int nJ = 0;

			// An empty fragment sets -97 and leaves nResult and the accumulated device buffer
			// untouched.
			if( btNowBuffer == null || nNowSize == 0 )
			{
				nCommState = -97;
				return nowData;
			}

			// Appends this fragment to the device buffer; until the reply is complete the method
			// returns early with nResult not equal to RESULT_SUCCESS, so the caller keeps
			// receiving.
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if( nResult != Device.RESULT_SUCCESS )
			{
				return nowData;
			}

			byte[] recvBuffer = null;
			int nRecvSize = 0;
			// Parsing reads the device's accumulated buffer and size, not btNowBuffer, because a
			// reply can arrive in several fragments.
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ nRecvSize = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize; recvBuffer = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_arrRecvBuffer; }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ nRecvSize = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize; recvBuffer = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_arrRecvBuffer; }

			int nBufSize = 0;
			byte[] btBuffer;
			int nValue = 0;

			nJ = RecvHandler.GetDataPosition(recvBuffer, nRecvSize);

			// When the data position is at or past the end, nResult stays success but nCommState
			// is left as the caller passed it.
			if( nJ < nRecvSize )
			{
				// O,EE 이외에는 잘못된 응답
				if( recvBuffer[nJ] == 'O' )
				{
					// 끝부분 OK,EE 처리
					nJ++;
					// An 'O' reply carries four hex characters after the marker; e.g. "O0001"
					// gives 1 and maps to state 1.
					nBufSize = 4;
					btBuffer = new byte[nBufSize];
					Buffer.BlockCopy(recvBuffer, nJ, btBuffer, 0, nBufSize);
					nValue = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btBuffer), 16);
					switch( nValue )
					{
					case 0x01:	nCommState = 1; break;
					case 0x82:	nCommState = -82; break;
					case 0x99:	nCommState = -89; break;
					default:
						// Codes not listed are passed through as their positive numeric value,
						// which keeps them apart from the negative states mapped above.
						nCommState = nValue;
						break;
					}
				}
				else if( recvBuffer[nJ] == 'E' )
				{
					// 끝부분 OK,EE 처리
					nJ++;
					// An 'E' reply carries only two hex characters; e.g. "E97" gives 0x97 and maps
					// to -97.
					nBufSize = 2;
					btBuffer = new byte[nBufSize];
					Buffer.BlockCopy(recvBuffer, nJ, btBuffer, 0, nBufSize);
					nValue = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btBuffer), 16);
					switch( nValue )
					{
					case 0x97: nCommState = -97; break;
					case 0xFE:
						nCommState = -254;
						break;
					default:
						nCommState = nValue;
						break;
					}
					nowData.nNo = 0;
				}
				else
				{
					// Any other first data byte is treated as a malformed reply and reported as
					// -97.
					nCommState = -97;
				}
				nResult = Device.RESULT_SUCCESS;
			}

			return nowData;
		}

		/// <summary>
		/// Walks the accumulated reply with a small state machine: 0 reads the hex record number
		/// after ',' up to 'L', 1 reads the hex length after 'L' up to ':', 2 reads a D= name field
		/// or skips ahead on C=, 3 reads a C= nation field, and 4 either stops at 'R' or starts
		/// over at 'W' for another record held in the same buffer. Only the last record's fields
		/// are returned, but LastUploadNo is updated for each record number read.
		/// </summary>
		public static GaltaVia.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.Cutting nowData = new GaltaVia.Data.Structure.Cutting();
			byte[] btBuffer;
			string strTemp = "";

			// This parser has no separate empty-input check; with a zero size CheckRecvPacket
			// returns a non-success value, so the method returns an empty Cutting straight away.
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if( nResult != Device.RESULT_SUCCESS )
			{
				return nowData;
			}

			byte[] recvBuffer = null;
			int nRecvSize = 0;
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ nRecvSize = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize; recvBuffer = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_arrRecvBuffer; }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ nRecvSize = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize; recvBuffer = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_arrRecvBuffer; }

			int nJ = 0;
			int nNowPos = 0;
			int nBufSize = 0;
			int nValue = 0;

			string strVersion = "";
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ strVersion = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).ScaleInfo.GetVersion(); }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ strVersion = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).ScaleInfo.GetVersion(); }

			VERSION.GetNation(strVersion);
			VERSION.GetIntDataVer(strVersion);
			VERSION.GetIntMainVer(strVersion);

			int nDataSize = 0;
			int nState = 0;
			bool bAdd = false;

			// 응답 데이타
			if( recvBuffer[nNowPos] == 'W' )
			{
				while( nNowPos < nRecvSize )
				{
					// The position is advanced before each test, so offset 0, the 'W' itself, is
					// never examined as field content.
					nNowPos++;

					// D X2 데이타 크기(Byte)
					if( nState == 0 )
					{
						// 번호
						if( recvBuffer[nNowPos] == ',' )		{ bAdd = true;	strTemp = "";	nNowPos++; }
						else if( recvBuffer[nNowPos] == 'L' )	{ bAdd = false;	nState++; }
						if( bAdd ) { strTemp += Convert.ToChar(recvBuffer[nNowPos]).ToString(); }
						if( nState == 1 )
						{
							// E.g. characters "001A" between ',' and 'L' give record 26, which is
							// also stored as LastUploadNo for the next WORK_UPLOAD_FROM request.
							nowData.nNo = Convert.ToUInt32(strTemp, 16);
							if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).LastUploadNo = (int)nowData.nNo; }
							else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).LastUploadNo = (int)nowData.nNo; }
						}
					}
					if( nState == 1 )
					{
						// 길이
						if( recvBuffer[nNowPos] == 'L' )	{ bAdd = true;	strTemp = "";	nNowPos++; }
						else if( recvBuffer[nNowPos] == ':' ) { bAdd = false;	nState++; }
						if( bAdd ) { strTemp += Convert.ToChar(recvBuffer[nNowPos]).ToString(); }
						if( nState == 2 ) { Convert.ToUInt16(strTemp, 16); }
					}
					if( nState == 2 )
					{
						// Data
						if( recvBuffer[nNowPos] == ':' )
						{
							strTemp = "";
							nNowPos++;
						}
						// A name field is "D=", two hex length digits, one separator byte and then
						// that many name bytes; "D=02.AB" yields the name "AB".
						if( recvBuffer[nNowPos] == 'D' && recvBuffer[nNowPos + 1] == '=' )
						{
							nBufSize = 2;
							nNowPos += 2;
							// Stops with -97 when the two length digits would run past the
							// received data, instead of reading beyond it.
							if( nNowPos + nBufSize > nRecvSize )
							{
								nCommState = -97;
								return nowData;
							}
							btBuffer = new byte[nBufSize];
							Buffer.BlockCopy(recvBuffer, nNowPos, btBuffer, 0, nBufSize);
							strTemp = GaltaVia.Language.GetStringOfBuffer(btBuffer);
							nDataSize = Convert.ToInt32(strTemp, 16);
							// Skips the two length digits and the separator byte that follows
							// them.
							nNowPos += 3;
							// The declared name length must fit in what remains of the reply; a
							// length claiming more bytes than were received ends the parse with
							// -97.
							if( nDataSize < 0 || nNowPos > nRecvSize || nDataSize > nRecvSize - nNowPos )
							{
								nCommState = -97;
								return nowData;
							}
							btBuffer = new byte[nDataSize];
							Buffer.BlockCopy(recvBuffer, nNowPos, btBuffer, 0, nDataSize);
							strTemp = GaltaVia.Language.GetStringOfBuffer(btBuffer);
							nowData.strName = strTemp;
							nNowPos += nDataSize;
							nState++;
						}
						else if( recvBuffer[nNowPos] == 'C' && recvBuffer[nNowPos + 1] == '=' )
						{
							nState++;
						}
					}
					if( nState == 3 )
					{
						// 국가
						if( recvBuffer[nNowPos] == 'C' && recvBuffer[nNowPos + 1] == '=' )
						{
							// The nation is read as exactly three characters after "C=" and
							// converted from hex.
							nBufSize = 3;
							nNowPos += 2;
							if( nNowPos + nBufSize > nRecvSize )
							{
								nCommState = -97;
								return nowData;
							}
							btBuffer = new byte[nBufSize];
							Buffer.BlockCopy(recvBuffer, nNowPos, btBuffer, 0, nBufSize);
							strTemp = GaltaVia.Language.GetStringOfBuffer(btBuffer);
							nowData.nNation = Convert.ToUInt32(strTemp, 16);
							nNowPos += nBufSize;
							nState++;
						}
					}
					if( nState == 4 )
					{
						if( recvBuffer[nNowPos] == 'R' )
						{
							break;
						}
						else if( recvBuffer[nNowPos] == 'W' )
						{
							// Steps back one byte so the loop's increment lands on this 'W' again
							// and state 0 looks for the next record's ',' from there.
							nNowPos--;
							nState = 0;
						}
					}
				}
				// Set to 1 once the loop ends, whether it stopped at 'R' or ran off the end of the
				// data.
				nCommState = 1;
			}
			// 에러 메시지
			else
			{
				// An 'R' reply holds a two-hex-digit code after the data position; 0x99 becomes
				// -99, which WORK_UPLOAD_FROM then turns into 1 through ChangeStateForUploadAll.
				if( recvBuffer[nNowPos] == 'R' )
				{
					nJ = RecvHandler.GetDataPosition(recvBuffer, nRecvSize);
					nowData.nNo = 0;
					nJ++;
					nBufSize = 2;
					btBuffer = new byte[nBufSize];
					Buffer.BlockCopy(recvBuffer, nJ, btBuffer, 0, nBufSize);
					strTemp = GaltaVia.Language.GetStringOfBuffer(btBuffer);
					nValue = Convert.ToInt32(strTemp, 16);
					switch( nValue )
					{
					case 0x82:	nCommState = -82; break;
					case 0x99:	nCommState = -99; break;
					default:
						nCommState = nValue;
						break;
					}
				}
				else
				{
					nCommState = -97;
				}
			}

			return nowData;
		}

		/// <summary>
		/// On a reply whose data byte is not 'E', returns the reply's first line as strName with
		/// state 1; on an 'E' reply, maps its two-hex-digit code into nCommState.
		/// </summary>
		public static GaltaVia.Data.IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.Cutting nowData = new GaltaVia.Data.Structure.Cutting();
			string strData = "";
			int nI = 0;
			int nJ = 0;
			int nPosition = 0;

			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if( nResult != Device.RESULT_SUCCESS )
			{
				return nowData;
			}

			byte[] recvBuffer = null;
			int nRecvSize = 0;
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ nRecvSize = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize; recvBuffer = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_arrRecvBuffer; }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ nRecvSize = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize; recvBuffer = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_arrRecvBuffer; }

			// An empty accumulated buffer after a successful check is reported as -97.
			if( recvBuffer == null || nRecvSize == 0 )	{ nCommState = -97;		return nowData; }

			int nBufSize = 0;
			byte[] btBuffer;
			int nValue = 0;

			// 앞부분 무시
			strData = "";
			nI = 0;
			nPosition = RecvHandler.GetStartPosition(recvBuffer, nRecvSize);
			// Collects characters from the start position up to the first line-feed byte, giving
			// the text kept as strName on success.
			while( recvBuffer[nPosition + nI] != 10 && (nPosition + nI) < nRecvSize )
			{
				strData = strData + ((char)recvBuffer[nPosition + nI]);
				nI++;
			}
			nJ = RecvHandler.GetDataPosition(recvBuffer, nRecvSize);

			if( nJ < nRecvSize )
			{
				// Any data byte other than 'E' counts as acceptance, so success does not depend on
				// the exact reply text.
				if( recvBuffer[nJ] != 'E' )
				{
					nowData.strName = strData;
					nCommState = 1;
				}
				else
				{
					// 끝부분 OK,EE 처리
					nJ++;
					nBufSize = 2;
					btBuffer = new byte[nBufSize];
					Buffer.BlockCopy(recvBuffer, nJ, btBuffer, 0, nBufSize);
					nValue = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btBuffer), 16);
					switch( nValue )
					{
					case 0x82:	nCommState = -82; break;
					case 0x99:	nCommState = -99; break;
					default:
						nCommState = nValue;
						break;
					}
				}
				nResult = Device.RESULT_SUCCESS;
			}
			return nowData;
		}
		/// <summary>
		/// Same steps as Interprete4Delete, except that the returned object is a SaleMsg, whose
		/// strName receives the reply's first line on success.
		/// </summary>
		public static GaltaVia.Data.IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.SaleMsg nowData = new GaltaVia.Data.Structure.SaleMsg();
			string strData = "";
			int nI = 0;
			int nJ = 0;
			int nPosition = 0;

			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if( nResult != Device.RESULT_SUCCESS )
			{
				return nowData;
			}

			byte[] recvBuffer = null;
			int nRecvSize = 0;
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ nRecvSize = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize;	recvBuffer = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_arrRecvBuffer; }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ nRecvSize = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize;	recvBuffer = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_arrRecvBuffer; }

			// An empty accumulated buffer after a successful check is reported as -97.
			if( recvBuffer == null || nRecvSize == 0 )	{ nCommState = -97;		return nowData; }

			int nBufSize = 0;
			byte[] btBuffer;
			int nValue = 0;

			// 앞부분 무시
			strData = "";
			nI = 0;
			nPosition = RecvHandler.GetStartPosition(recvBuffer, nRecvSize);
			while( recvBuffer[nPosition + nI] != 10 && (nPosition + nI) < nRecvSize )
			{
				strData = strData + ((char)recvBuffer[nPosition + nI]);
				nI++;
			}
			nJ = RecvHandler.GetDataPosition(recvBuffer, nRecvSize);

			if( nJ < nRecvSize )
			{
				if( recvBuffer[nJ] != 'E' )
				{
					nowData.strName = strData;
					nCommState = 1;
				}
				else
				{
					// 끝부분 OK,EE 처리
					nJ++;
					nBufSize = 2;
					btBuffer = new byte[nBufSize];
					Buffer.BlockCopy(recvBuffer, nJ, btBuffer, 0, nBufSize);
					nValue = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btBuffer), 16);
					switch( nValue )
					{
					case 0x82:	nCommState = -82; break;
					case 0x99:	nCommState = -99; break;
					default:
						nCommState = nValue;
						break;
					}
				}
				nResult = Device.RESULT_SUCCESS;
			}
			return nowData;
		}

		/// <summary>
		/// Adds a fragment to the device's receive buffer and decides whether a whole reply is
		/// present. It returns RESULT_SUCCESS when complete, 0 after discarding the buffer because
		/// of bad input, and its initial value 8 when nothing arrived or more bytes are still
		/// needed. The accumulated size and any expected size are written back to the device, so
		/// calls for one reply must come in arrival order on the same connection.
		/// </summary>
		static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
		{
			int nIsValid = 8;
			int nRecvCurSize = 0;
			int nRecvExpectSize = 0;
			int nWorkType = 0;
			byte[] arrRecvBuffer = null;
			int nI = 0;
			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )
			{
				nRecvCurSize = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize;
				nRecvExpectSize = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvExpectSize;
				nWorkType = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).WorkType;
				arrRecvBuffer = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
			}
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )
			{
				nRecvCurSize = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize;
				nRecvExpectSize = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvExpectSize;
				nWorkType = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).WorkType;
				arrRecvBuffer = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_arrRecvBuffer;
			}

			// A fragment that is missing or would not fit after the bytes already held clears the
			// whole buffer and both counters, so the partly received reply is lost and receiving
			// starts over.
			if( nRecvSize > 0 &&
				( btRecvBuffer == null || nRecvSize > btRecvBuffer.Length || nRecvCurSize < 0 || nRecvCurSize > arrRecvBuffer.Length || nRecvSize > arrRecvBuffer.Length - nRecvCurSize ) )
			{
				Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
				if( scaleConnect.GetKind() == Device.KIND_ETHERNET )
				{
					((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize = 0;
					((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvExpectSize = 0;
				}
				else if( scaleConnect.GetKind() == Device.KIND_SERIAL )
				{
					((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize = 0;
					((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvExpectSize = 0;
				}
				return 0;
			}

			// 받은 버퍼가 존재할 경우에만 복사
			if( nRecvCurSize > 0 && nRecvSize > 0 )
			{
				Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nRecvCurSize, nRecvSize);
				nRecvCurSize += nRecvSize;
			}
			else if( nRecvSize > 0 )
			{
				Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
				Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
				nRecvCurSize = nRecvSize;
			}
			else
			{ return nIsValid; }

			if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize = nRecvCurSize; }
			else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize = nRecvCurSize; }

			// 자르기 정보 업로드(R=>W=>W=>....=>R-발생시 무한데드라킹)
			if( nWorkType == CommService.WORK_UPLOAD ||
				nWorkType == CommService.WORK_UPLOAD_ONE ||
				nWorkType == CommService.WORK_UPLOAD_FROM )
			{
				// Upload replies must begin with 'W' or 'R'; anything else wipes the buffer and
				// returns 0, so the next fragment starts a new reply.
				if( arrRecvBuffer[0] != (byte)'W' && arrRecvBuffer[0] != (byte)'R' )
				{
					Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
					if( scaleConnect.GetKind() == Device.KIND_ETHERNET )
					{
						((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize = 0;
						((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvExpectSize = 0;
					}
					else if( scaleConnect.GetKind() == Device.KIND_SERIAL )
					{
						((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize = 0;
						((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvExpectSize = 0;
					}

					return 0;
				}

				if( arrRecvBuffer[0] == (byte)'W' )
				{
					// The expected size is worked out once, when at least 16 bytes are present:
					// four hex characters at offsets 11 to 14 plus 17, e.g. "0010" gives 16 + 17 =
					// 33 bytes. It is cached on the device so later fragments skip this step.
					if( nRecvExpectSize == 0 && nRecvCurSize >= 16 )
					{
						byte[] btExpectSize = new byte[4];
						Buffer.BlockCopy(arrRecvBuffer, 11, btExpectSize, 0, 4);
						nRecvExpectSize = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btExpectSize), 16);
						nRecvExpectSize += 17;

						if( scaleConnect.GetKind() == Device.KIND_ETHERNET )		{ ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvExpectSize = nRecvExpectSize; }
						else if( scaleConnect.GetKind() == Device.KIND_SERIAL )	{ ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvExpectSize = nRecvExpectSize; }
					}
				}
				else if( arrRecvBuffer[0] == (byte)'R' )
				{
					// An 'R' reply counts as complete at 8 bytes; this size is not stored on the
					// device.
					nRecvExpectSize = 8;
				}

				// Requiring a positive expected size keeps a 'W' reply shorter than 16 bytes
				// incomplete, since its size is still 0.
				if( nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0 )
				{
					nIsValid = Device.RESULT_SUCCESS;
				}
			}
				// 그외 명령들
			else
			{
				if( nRecvCurSize > 0 )
				{
					// For the other commands the first byte must be one of these three values;
					// otherwise the buffer is wiped and 0 is returned.
					if( arrRecvBuffer[0] != 0x5E &&
						arrRecvBuffer[0] != 0x43 &&
						arrRecvBuffer[0] != 0x52 )
					{
						if( scaleConnect.GetKind() == Device.KIND_ETHERNET )
						{
							Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
							((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize = 0;
							((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvExpectSize = 0;
						}
						else if( scaleConnect.GetKind() == Device.KIND_SERIAL )
						{
							Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
							((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize = 0;
							((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvExpectSize = 0;
						}
						return 0;
					}

					nI = 0;
					// A reply counts as complete once a ':' has been seen and some later byte is
					// neither an ASCII letter nor a digit; a reply with no such byte yet stays
					// incomplete.
					for( ; nI < nRecvCurSize; nI++ )
					{
						if( arrRecvBuffer[nI] == ':' )
						{
							nI++;
							for( ; nI < nRecvCurSize; nI++ )
							{
								char cTemp = (char)arrRecvBuffer[nI];
								// BCC
								if( !(('0' <= cTemp && cTemp <= '9') || ('a' <= cTemp && cTemp <= 'z') || ('A' <= cTemp && cTemp <= 'Z')) )
								{
									nIsValid = Device.RESULT_SUCCESS;
									return nIsValid;
								}
							}
						}
					}
				}
			}
			// Reached while the reply is still incomplete, returning the initial value 8.
			return nIsValid;
		}
	}
}
