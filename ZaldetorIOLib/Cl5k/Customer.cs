/*
 * Builds the request packets and parses the replies for the customer records exchanged with a
 * scale, over either an Ethernet client or a serial port. MakePacket and RecvPacket both read
 * WorkType from the connection and route to a matching Make4… builder or Interprete… parser. Every
 * parser first calls CheckRecvPacket, which adds the new bytes to the connection's own receive
 * buffer and says whether a whole reply has arrived. Only then does the parser read that shared
 * buffer. For upload-all, the connection's LastUploadNo links each parsed reply to the next
 * request: SetNextUploadNo asks for the record after it.
 */
using System;
using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using Data = GaltaVia.Data;
using Ethernet = Zaldetor.Ethernet;
using Scale = GaltaVia;
using Serial = Zaldetor.Serial;

namespace Cl5k
{
	public static class Customer
	{
		/// <summary>
		/// Picks the builder from the connection's WorkType and returns its bytes. If the
		/// connection kind is neither 1 nor 2, workType stays 0. In that case, and for any other
		/// work type, the result is null and nResult is left as the caller passed it.
		/// </summary>
		public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			var address = (byte[])null;
			var workType = 0;
			// Kind 1 is cast to Ethernet.Client and kind 2 to Serial.Port. Every method in this
			// class repeats this test, because WorkType, ScaleInfo and the receive fields live on
			// those concrete types.
			if (scaleConnect.GetKind() == 1)
				workType = ((Ethernet.Client)scaleConnect).WorkType;
			else if (scaleConnect.GetKind() == 2)
				workType = ((Serial.Port)scaleConnect).WorkType;

			switch (workType)
			{
				case 1000: address = Make4Download(nLanguage, scaleConnect, sendData, ref nResult); break;
				case 2000: address = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult); break;
				case 2001: address = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult); break;
				// Upload-all first replaces the record number in sendData with LastUploadNo + 1
				// and then sends an ordinary single upload request. Calling it repeatedly walks
				// through the records one at a time.
				case 2002: SetNextUploadNo(scaleConnect, ref sendData); address = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult); break;
				case 5000: address = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult); break;
				case 5001: address = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult); break;
			}
			return address;
		}

		/// <summary>
		/// Hands a received chunk to the parser for the current work type and returns the customer
		/// object it filled. Upload (2000) and upload-one (2001) share one parser. For an unknown
		/// work type it returns null and changes neither nResult nor nCommState.
		/// </summary>
		public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			var data = (IData)null;
			var workType = 0;
			if (scaleConnect.GetKind() == 1)
				workType = ((Ethernet.Client)scaleConnect).WorkType;
			else if (scaleConnect.GetKind() == 2)
				workType = ((Serial.Port)scaleConnect).WorkType;

			switch (workType)
			{
				case 1000: data = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState); break;
				case 2000:
				case 2001: data = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState); break;
				// Upload-all runs the normal upload parser and then remaps its state, so one reply
				// can mean "keep going" or "stop" (see ChangeStateForUploadAll).
				case 2002: data = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState); nCommState = ChangeStateForUploadAll(nCommState); break;
				case 5000: data = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState); break;
				case 5001: data = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState); break;
			}
			return data;
		}

		/// <summary>
		/// Writes LastUploadNo + 1 into the Customer's nNo. Interprete4Upload stores each parsed
		/// record number in LastUploadNo, so this call must follow the parse of the previous reply.
		/// For example, if the last reply was record 0x0007, the next request asks for 8.
		/// </summary>
		private static void SetNextUploadNo(IConnect scaleConnect, ref Scale.Data.IData sendData)
		{
			var lastUploadNo = 0;
			if (scaleConnect.GetKind() == 1)
				lastUploadNo = ((Ethernet.Client)scaleConnect).LastUploadNo;
			else if (scaleConnect.GetKind() == 2)
				lastUploadNo = ((Serial.Port)scaleConnect).LastUploadNo;
			((Data.Structure.Customer)sendData).nNo = (uint)(lastUploadNo + 1);
		}

		/// <summary>
		/// Used only for upload-all. State -99 (which the upload parser sets for error code 153)
		/// becomes 1. State 1 (a record parsed) becomes -101. Every other state passes through
		/// unchanged.
		/// </summary>
		private static int ChangeStateForUploadAll(int nCommState)
		{
			var commState = nCommState;
			switch (nCommState)
			{
				case -99: commState = 1; break;
				case 1: commState = -101; break;
			}
			return commState;
		}

		/// <summary>
		/// Builds a write packet: a text header, then a body of tagged fields, then one BCC byte
		/// over the body. A field is sent only when its string is non-empty, or for the credit
		/// limit when it is positive. The body order is P (name), T (tel), C (credit limit), Q, R,
		/// S (addresses). On success nResult is 1. A record number of zero gives -1003 and null.
		/// </summary>
		public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			var byCheckSum = (byte[])null;
			var address = (byte[])null;

			// The body is staged in a fixed 4096-byte buffer. Buffer.BlockCopy throws if the
			// encoded fields plus the checksum byte do not fit.
			var sBuffer = new byte[4096];
			var version = "";
			if (scaleConnect.GetKind() == 1)
			{
				((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				version = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == 2)
			{
				((Serial.Port)scaleConnect).ScaleInfo.GetModel();
				version = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
			}
			var dataSize = 0;
			var nBufferCnt = 0;
			var nDataVer = VERSION.GetIntDataVer(version);
			var nFwVer = VERSION.GetStrFwVer(version);

			var item = (Data.Structure.Customer)sendData;
			// nNo is unsigned, so this test rejects only record number zero.
			if (item.nNo < 1)
			{
				nResult = -1003;
				return address;
			}

			// Each text field is written as tag, "=", its encoded byte length in two hex digits,
			// ".", then the bytes. For example, a name that encodes to 3 bytes "ABC" becomes
			// "P=03.ABC". The length counts encoded bytes, not characters, so multi-byte code
			// pages report the true size.
			if (!String.IsNullOrEmpty(item.strName))
			{
				var data = Language.GetBufferAsCodePage(item.strName, nLanguage);
				dataSize = data.Length;
				byCheckSum = Language.GetBufferAsCodePage(string.Format("P={0:X2}.", dataSize), nLanguage);
				Buffer.BlockCopy(byCheckSum, 0, sBuffer, nBufferCnt, byCheckSum.Length);
				nBufferCnt = nBufferCnt + byCheckSum.Length;

				Buffer.BlockCopy(data, 0, sBuffer, nBufferCnt, dataSize);
				nBufferCnt += dataSize;
			}

			if (!String.IsNullOrEmpty(item.strTel))
			{
				var data = Language.GetBufferAsCodePage(item.strTel, nLanguage);
				dataSize = data.Length;
				byCheckSum = Language.GetBufferAsCodePage(string.Format("T={0:X2}.", dataSize), nLanguage);
				Buffer.BlockCopy(byCheckSum, 0, sBuffer, nBufferCnt, byCheckSum.Length);
				nBufferCnt = nBufferCnt + byCheckSum.Length;

				Buffer.BlockCopy(data, 0, sBuffer, nBufferCnt, dataSize);
				nBufferCnt += dataSize;
			}

			// The credit limit carries no length and goes out as six hex digits. For example, 1000
			// becomes "C=0003E8.".
			if (item.nCreditLimit > 0)
			{
				byCheckSum = Language.GetBufferAsCodePage(string.Format("C={0:X6}.", item.nCreditLimit), nLanguage);
				Buffer.BlockCopy(byCheckSum, 0, sBuffer, nBufferCnt, byCheckSum.Length);
				nBufferCnt = nBufferCnt + byCheckSum.Length;
			}

			if (!String.IsNullOrEmpty(item.strAdd1))
			{
				var data = Language.GetBufferAsCodePage(item.strAdd1, nLanguage);
				dataSize = data.Length;
				byCheckSum = Language.GetBufferAsCodePage(string.Format("Q={0:X2}.", dataSize), nLanguage);
				Buffer.BlockCopy(byCheckSum, 0, sBuffer, nBufferCnt, byCheckSum.Length);
				nBufferCnt = nBufferCnt + byCheckSum.Length;

				Buffer.BlockCopy(data, 0, sBuffer, nBufferCnt, dataSize);
				nBufferCnt += dataSize;
			}

			if (!String.IsNullOrEmpty(item.strAdd2))
			{
				var data = Language.GetBufferAsCodePage(item.strAdd2, nLanguage);
				dataSize = data.Length;
				byCheckSum = Language.GetBufferAsCodePage(string.Format("R={0:X2}.", dataSize), nLanguage);
				Buffer.BlockCopy(byCheckSum, 0, sBuffer, nBufferCnt, byCheckSum.Length);
				nBufferCnt = nBufferCnt + byCheckSum.Length;

				Buffer.BlockCopy(data, 0, sBuffer, nBufferCnt, dataSize);
				nBufferCnt += dataSize;
			}

			if (!String.IsNullOrEmpty(item.strAdd3))
			{
				var data = Language.GetBufferAsCodePage(item.strAdd3, nLanguage);
				dataSize = data.Length;
				byCheckSum = Language.GetBufferAsCodePage(string.Format("S={0:X2}.", dataSize), nLanguage);
				Buffer.BlockCopy(byCheckSum, 0, sBuffer, nBufferCnt, byCheckSum.Length);
				nBufferCnt = nBufferCnt + byCheckSum.Length;

				Buffer.BlockCopy(data, 0, sBuffer, nBufferCnt, dataSize);
				nBufferCnt += dataSize;
			}

			// dataSize now holds the body length without the checksum. The BCC byte is computed
			// over those bytes and appended after them.
			dataSize = nBufferCnt;
			sBuffer[nBufferCnt] = CHECKSUM.GetBcc(sBuffer, 0, dataSize);
			nBufferCnt++;

			// The header uses the body length before the BCC byte was added. For example, record 5
			// with an 8-byte body gives "W32F02,0005L008:". The packet itself then carries 9 body
			// bytes.
			var str = string.Format("W32F02,{0:X4}L{1:X3}:", item.nNo, dataSize);
			dataSize = nBufferCnt;
			nBufferCnt = 0;

			byCheckSum = Language.GetBufferAsCodePage(str, nLanguage);
			// address is still null at this point, so the final array always has room for exactly
			// the header plus the body and checksum.
			if (address == null)
				address = new byte[dataSize + byCheckSum.Length];

			Buffer.BlockCopy(byCheckSum, 0, address, nBufferCnt, byCheckSum.Length);
			nBufferCnt = nBufferCnt + byCheckSum.Length;

			Buffer.BlockCopy(sBuffer, 0, address, nBufferCnt, dataSize);
			nBufferCnt += dataSize;

			nResult = 1;

			return address;
		}

		public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			var arrBuffer = (byte[])null;
			var address = (byte[])null;
			var version = "";
			if (scaleConnect.GetKind() == 1)
			{
				((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				version = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == 2)
			{
				((Serial.Port)scaleConnect).ScaleInfo.GetModel();
				version = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
			}
			var nBufferCnt = 0;
			var nNation = VERSION.GetNation(version);
			var nDataVer = VERSION.GetIntDataVer(version);
			var nMainVer = VERSION.GetIntMainVer(version);

			var item = (Data.Structure.Customer)sendData;
			if (item.nNo < 1)
			{
				nResult = -1003;
				return arrBuffer;
			}

			// The read request is the record number in four hex digits, followed by a line feed.
			// For example, record 10 gives "R33F02,000A\n".
			address = Language.GetBufferAsCodePage(string.Format("R33F02,{0:X4}", item.nNo), nLanguage);
			arrBuffer = new byte[address.Length + 1];

			Buffer.BlockCopy(address, 0, arrBuffer, nBufferCnt, address.Length);

			arrBuffer[address.Length] = (byte)0x0A;

			if (arrBuffer.Length != 0)
				nResult = 1;
			else
				nResult = 0;

			return arrBuffer;
		}

		public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			return null;
		}

		/// <summary>
		/// Builds the same delete request as Make4DeleteOne: "C41F33,02" plus the record number in
		/// four hex digits and a line feed. For example, record 255 gives "C41F33,0200FF\n". Record
		/// number zero gives -1003 and null.
		/// </summary>
		public static byte[] Make4Delete(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			var arrBuffer = (byte[])null;
			var abData = (byte[])null;
			var version = "";
			if (scaleConnect.GetKind() == 1)
			{
				((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				version = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == 2)
			{
				((Serial.Port)scaleConnect).ScaleInfo.GetModel();
				version = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
			}
			var nBufferCnt = 0;
			var nNation = VERSION.GetNation(version);
			var nDataVer = VERSION.GetIntDataVer(version);
			var nMainVer = VERSION.GetIntMainVer(version);

			var item = (Data.Structure.Customer)sendData;
			if (item.nNo < 1)
			{
				nResult = -1003;
				return arrBuffer;
			}
			else
			{
				abData = Language.GetBufferAsCodePage(string.Format("C41F33,02{0:X4}", item.nNo), nLanguage);
				arrBuffer = new byte[abData.Length + 1];
				Buffer.BlockCopy(abData, 0, arrBuffer, nBufferCnt, abData.Length);

				arrBuffer[abData.Length] = (byte)0x0A;

				if (arrBuffer.Length != 0)
					nResult = 1;
				else
					nResult = 0;

				return arrBuffer;
			}
		}

		/// <summary>
		/// Delete request for one record: "C41F33,02" plus the four-hex-digit record number and a
		/// line feed. Interprete4Delete parses the reply. Record number zero gives -1003 and null.
		/// </summary>
		public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			var arrBuffer = (byte[])null;
			var abData = (byte[])null;
			var version = "";
			if (scaleConnect.GetKind() == 1)
			{
				((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				version = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == 2)
			{
				((Serial.Port)scaleConnect).ScaleInfo.GetModel();
				version = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
			}
			var nBufferCnt = 0;
			var nNation = VERSION.GetNation(version);
			var nDataVer = VERSION.GetIntDataVer(version);
			var nMainVer = VERSION.GetIntMainVer(version);

			var item = (Data.Structure.Customer)sendData;
			if (item.nNo < 1)
			{
				nResult = -1003;
				return arrBuffer;
			}
			else
			{
				abData = Language.GetBufferAsCodePage(string.Format("C41F33,02{0:X4}", item.nNo), nLanguage);
				arrBuffer = new byte[abData.Length + 1];
				Buffer.BlockCopy(abData, 0, arrBuffer, nBufferCnt, abData.Length);

				arrBuffer[abData.Length] = (byte)0x0A;
				if (arrBuffer.Length != 0)
					nResult = 1;
				else
					nResult = 0;

				return arrBuffer;
			}
		}

		/// <summary>
		/// Delete-all request: sendData is not read and there is no record-number check. The packet
		/// is always the fixed text "C41F32,02" plus a line feed.
		/// </summary>
		public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			var arrBuffer = (byte[])null;
			var abData = (byte[])null;
			var version = "";
			if (scaleConnect.GetKind() == 1)
			{
				((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				version = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == 2)
			{
				((Serial.Port)scaleConnect).ScaleInfo.GetModel();
				version = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
			}
			var nBufferCnt = 0;
			var nNation = VERSION.GetNation(version);
			var nDataVer = VERSION.GetIntDataVer(version);
			var nMainVer = VERSION.GetIntMainVer(version);

			abData = Language.GetBufferAsCodePage(string.Format("C41F32,02"), nLanguage);
			arrBuffer = new byte[abData.Length + 1];
			Buffer.BlockCopy(abData, 0, arrBuffer, nBufferCnt, abData.Length);

			arrBuffer[abData.Length] = (byte)0x0A;
			if (arrBuffer.Length != 0)
				nResult = 1;
			else
				nResult = 0;

			return arrBuffer;
		}

		#region Interprete

		/// <summary>
		/// Parses the reply to a write packet. Customer fields stay at their defaults. The result
		/// is carried in nCommState, and nNo is 0 on an 'E' reply.
		/// </summary>
		public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			var item = new Data.Structure.Customer();

			// An empty chunk sets state -97 and returns before the receive buffer is touched.
			// nResult keeps its incoming value.
			if (btNowBuffer == null || nNowSize == 0)
			{
				nCommState = -97;
				return item;
			}

			// Any value but 1 means the reply is still incomplete (8) or the buffer was reset (0).
			// The caller is expected to feed the next chunk.
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != 1)
			{
				return item;
			}

			var btRecvBuffer = (byte[])null;
			var nRecvCurSize = 0;
			if (scaleConnect.GetKind() == 1)
			{
				nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == 2)
			{
				nRecvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			var nLength = 0;
			var arrCode = new byte[nLength];
			var resultCode = 0;
			// RecvHandler.GetDataPosition gives the index of the status byte. If it lies at or
			// past the received size, nothing is set here and nResult stays 1 from
			// CheckRecvPacket.
			var nRecvPosition = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);
			if (nRecvPosition < nRecvCurSize)
			{
				// A status byte of 79 ('O') is followed by four hex digits. Code 1 maps to state
				// 1, 130 to -82 and 153 to -89. Any other code becomes the state as is; for
				// example, "O0002" gives state 2.
				if ((int)btRecvBuffer[nRecvPosition] == 79)
				{
					nRecvPosition++;
					nLength = 4;
					arrCode = new byte[nLength];
					Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrCode, 0, nLength);
					resultCode = Convert.ToInt32(Language.GetStringOfBuffer(arrCode), 16);
					switch (resultCode)
					{
						case 1:
							nCommState = 1;
							break;
						case 130:
							nCommState = -82;
							break;
						case 153:
							nCommState = -89;
							break;
						default:
							nCommState = resultCode;
							break;
					}
				}
				else if ((int)btRecvBuffer[nRecvPosition] == 69)
				{
					// A status byte of 69 ('E') is followed by two hex digits. Code 151 maps to
					// -97 and 254 to -254; for example, "E97" gives -97.
					nRecvPosition++;
					nLength = 2;
					arrCode = new byte[nLength];
					Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrCode, 0, nLength);
					resultCode = Convert.ToInt32(Language.GetStringOfBuffer(arrCode), 16);
					switch (resultCode)
					{
						case 151:
							nCommState = -97;
							break;
						case 254:
							nCommState = -254;
							break;
						default:
							nCommState = resultCode;
							break;
					}
					item.nNo = 0;
				}
				else
				{
					// Any other status byte is treated as state -97.
					nCommState = -97;
				}
				nResult = 1;
			}
			return item;
		}

		/// <summary>
		/// Parses a record reply that starts with 'W', or an error reply that starts with 'R'. The
		/// record is read with a step counter. Step 0 reads the record number after ',' up to 'L'.
		/// Step 1 reads the length up to ':'. Step 2 reads "C=" plus 6 hex digits. Steps 3 to 7
		/// read P, Q, R, S, T as two hex digits, a separator, then that many bytes. Fields must
		/// come in that order, since each step waits only for its own tag.
		/// </summary>
		public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			var item = new Data.Structure.Customer();
			var arrField = (byte[])null;
			var strField = string.Empty;
			var version = string.Empty;
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != 1)
			{
				return item;
			}

			var btRecvBuffer = (byte[])null;
			var nRecvCurSize = 0;
			if (scaleConnect.GetKind() == 1)
			{
				nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == 2)
			{
				nRecvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			if (scaleConnect.GetKind() == 1)
				version = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			else if (scaleConnect.GetKind() == 2)
				version = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
			var nRecvPosition = 0;
			var nFieldSize = 0;
			var nLength = 0;
			var nStep = 0;
			var nNation = VERSION.GetNation(version);
			var nDataVer = VERSION.GetIntDataVer(version);
			var nMainVer = VERSION.GetIntMainVer(version);
			var nErrorCode = 0;
			var bCollect = false;
			// CheckRecvPacket has already required the first byte to be 'W' (87) or 'R' (82) for
			// upload work types, so the else branch handles 'R'.
			if ((int)btRecvBuffer[nRecvPosition] == 87)
			{
				while (nRecvPosition < nRecvCurSize)
				{
					// The position moves forward before each test, so byte 0 ('W') is never looked
					// at inside the loop.
					nRecvPosition++;
					if (nStep == 0)
					{
						// A comma (44) starts the record-number digits. The position moves past it
						// so the first digit is collected in this same pass.
						if ((int)btRecvBuffer[nRecvPosition] == 44)
						{
							bCollect = true;
							strField = "";
							nRecvPosition++;
						}
						else if ((int)btRecvBuffer[nRecvPosition] == 76)
						{
							bCollect = false;
							nStep++;
						}
						if (bCollect)
						{
							strField += Convert.ToChar(btRecvBuffer[nRecvPosition]).ToString();
						}
						// Reaching 'L' (76) ends step 0. The collected hex digits become nNo and
						// are also stored as the connection's LastUploadNo for the next upload-all
						// request. For example, ",000AL" gives record 10.
						if (nStep == 1)
						{
							item.nNo = Convert.ToUInt32(strField, 16);
							if (scaleConnect.GetKind() == 1)
							{
								((Ethernet.Client)scaleConnect).LastUploadNo = (int)item.nNo;
							}
							else if (scaleConnect.GetKind() == 2)
							{
								((Serial.Port)scaleConnect).LastUploadNo = (int)item.nNo;
							}
						}
					}
					// The same 'L' that closed step 0 falls straight into this block and starts
					// collecting the length digits. In the same way, the ':' (58) that closes step
					// 1 is then seen by the step-3 check.
					if (nStep == 1)
					{
						if ((int)btRecvBuffer[nRecvPosition] == 76)
						{
							bCollect = true;
							strField = "";
							nRecvPosition++;
						}
						else if ((int)btRecvBuffer[nRecvPosition] == 58)
						{
							bCollect = false;
							nStep++;
						}
						if (bCollect)
						{
							strField += Convert.ToChar(btRecvBuffer[nRecvPosition]).ToString();
						}
						if (nStep == 2)
						{
							// The length after 'L' is converted only as a format check; a non-hex
							// value throws here. Its value is not kept.
							Convert.ToUInt16(strField, 16);
						}
					}
					// The credit limit is exactly six hex digits after "C=". For example,
					// "C=0003E8" gives 1000. The bounds check returns -97 if those digits would
					// run past the received bytes.
					if (((nStep == 2) && ((int)btRecvBuffer[nRecvPosition] == 67)) && ((int)btRecvBuffer[nRecvPosition + 1] == 0x3d))
					{
						nLength = 6;
						nRecvPosition += 2;
						if (nRecvPosition + nLength > nRecvCurSize)
						{
							nCommState = -97;
							return item;
						}
						arrField = new byte[nLength];
						Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrField, 0, nLength);
						strField = Language.GetStringOfBuffer(arrField);
						item.nCreditLimit = Convert.ToUInt32(strField, 16);
						nRecvPosition += nLength;
						nStep++;
					}
					// Skips the ':' that ends the header and then waits for "P=". The two-digit
					// hex length is followed by one separator byte, which is why the position
					// advances by 3. For example, "P=03.ABC" gives the name "ABC".
					if (nStep == 3)
					{
						if ((int)btRecvBuffer[nRecvPosition] == 58)
						{
							strField = "";
							nRecvPosition++;
						}
						if (((int)btRecvBuffer[nRecvPosition] == 80) && ((int)btRecvBuffer[nRecvPosition + 1] == 61))
						{
							nLength = 2;
							nRecvPosition += 2;
							if (nRecvPosition + nLength > nRecvCurSize)
							{
								nCommState = -97;
								return item;
							}
							arrField = new byte[nLength];
							Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrField, 0, nLength);
							strField = Language.GetStringOfBuffer(arrField);
							nFieldSize = Convert.ToInt32(strField, 16);
							nRecvPosition += 3;
							if (nRecvPosition + nFieldSize > nRecvCurSize)
							{
								nCommState = -97;
								return item;
							}
							arrField = new byte[nFieldSize];
							Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrField, 0, nFieldSize);
							strField = Language.GetStringOfBuffer(arrField);
							item.strName = strField;
							nRecvPosition += nFieldSize;
							nStep++;
						}
					}
					// Q, R, S and T reuse the P layout and fill strAdd1, strAdd2, strAdd3 and
					// strTel. Any tag that is missing stalls the steps, so later fields stay
					// empty.
					if (((nStep == 4) && ((int)btRecvBuffer[nRecvPosition] == 81)) && ((int)btRecvBuffer[nRecvPosition + 1] == 0x3d))
					{
						nLength = 2;
						nRecvPosition += 2;
						if (nRecvPosition + nLength > nRecvCurSize)
						{
							nCommState = -97;
							return item;
						}
						arrField = new byte[nLength];
						Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrField, 0, nLength);
						strField = Language.GetStringOfBuffer(arrField);
						nFieldSize = Convert.ToInt32(strField, 16);
						nRecvPosition += 3;
						if (nRecvPosition + nFieldSize > nRecvCurSize)
						{
							nCommState = -97;
							return item;
						}
						arrField = new byte[nFieldSize];
						Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrField, 0, nFieldSize);
						strField = Language.GetStringOfBuffer(arrField);
						item.strAdd1 = strField;
						nRecvPosition += nFieldSize;
						nStep++;
					}
					if (((nStep == 5) && ((int)btRecvBuffer[nRecvPosition] == 82)) && ((int)btRecvBuffer[nRecvPosition + 1] == 0x3d))
					{
						nLength = 2;
						nRecvPosition += 2;
						if (nRecvPosition + nLength > nRecvCurSize)
						{
							nCommState = -97;
							return item;
						}
						arrField = new byte[nLength];
						Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrField, 0, nLength);
						strField = Language.GetStringOfBuffer(arrField);
						nFieldSize = Convert.ToInt32(strField, 16);
						nRecvPosition += 3;
						if (nRecvPosition + nFieldSize > nRecvCurSize)
						{
							nCommState = -97;
							return item;
						}
						arrField = new byte[nFieldSize];
						Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrField, 0, nFieldSize);
						strField = Language.GetStringOfBuffer(arrField);
						item.strAdd2 = strField;
						nRecvPosition += nFieldSize;
						nStep++;
					}
					if (((nStep == 6) && ((int)btRecvBuffer[nRecvPosition] == 83)) && ((int)btRecvBuffer[nRecvPosition + 1] == 0x3d))
					{
						nLength = 2;
						nRecvPosition += 2;
						if (nRecvPosition + nLength > nRecvCurSize)
						{
							nCommState = -97;
							return item;
						}
						arrField = new byte[nLength];
						Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrField, 0, nLength);
						strField = Language.GetStringOfBuffer(arrField);
						nFieldSize = Convert.ToInt32(strField, 16);
						nRecvPosition += 3;
						if (nRecvPosition + nFieldSize > nRecvCurSize)
						{
							nCommState = -97;
							return item;
						}
						arrField = new byte[nFieldSize];
						Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrField, 0, nFieldSize);
						strField = Language.GetStringOfBuffer(arrField);
						item.strAdd3 = strField;
						nRecvPosition += nFieldSize;
						nStep++;
					}
					if (((nStep == 7) && ((int)btRecvBuffer[nRecvPosition] == 84)) && ((int)btRecvBuffer[nRecvPosition + 1] == 0x3d))
					{
						nLength = 2;
						nRecvPosition += 2;
						if (nRecvPosition + nLength > nRecvCurSize)
						{
							nCommState = -97;
							return item;
						}
						arrField = new byte[nLength];
						Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrField, 0, nLength);
						strField = Language.GetStringOfBuffer(arrField);
						nFieldSize = Convert.ToInt32(strField, 16);
						nRecvPosition += 3;
						if (nRecvPosition + nFieldSize > nRecvCurSize)
						{
							nCommState = -97;
							return item;
						}
						arrField = new byte[nFieldSize];
						Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrField, 0, nFieldSize);
						strField = Language.GetStringOfBuffer(arrField);
						item.strTel = strField;
						nRecvPosition += nFieldSize;
						nStep++;
					}
					// After all fields, an 'R' ends the loop. A 'W' steps back one byte so the
					// next pass lands on it again, and the parser starts a new record at step 0.
					// That record's fields overwrite the same item, and its number replaces
					// LastUploadNo.
					if (nStep == 8)
					{
						if ((int)btRecvBuffer[nRecvPosition] == 82)
						{
							break;
						}
						if ((int)btRecvBuffer[nRecvPosition] == 87)
						{
							nRecvPosition--;
							nStep = 0;
						}
					}
				}
				// Leaving the loop, either at 'R' or at the end of the received bytes, always
				// reports state 1, even if not every field was found.
				nCommState = 1;
			}
			else
			{
				// An error reply has two hex digits after its status byte. Code 130 maps to -82
				// and 153 to -99; any other code is passed through. ChangeStateForUploadAll later
				// turns -99 into 1 for upload-all.
				if ((int)btRecvBuffer[nRecvPosition] == 82)
				{
					var nDataPosition = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);
					item.nNo = 0;
					nDataPosition++;
					nLength = 2;
					arrField = new byte[nLength];
					Buffer.BlockCopy(btRecvBuffer, nDataPosition, arrField, 0, nLength);
					strField = Language.GetStringOfBuffer(arrField);
					nErrorCode = Convert.ToInt32(strField, 16);
					switch (nErrorCode)
					{
						case 130:
							nCommState = -82;
							break;
						case 153:
							nCommState = -99;
							break;
						default:
							nCommState = nErrorCode;
							break;
					}
				}
				else
				{
					nCommState = -97;
				}
			}
			nResult = 1;
			return item;
		}

		/// <summary>
		/// Parses the reply to a single delete. If the status byte is anything other than 'E', the
		/// reply line is kept in strName and the state is 1. An 'E' reply maps its two hex digits
		/// to a state and sets nNo to 0.
		/// </summary>
		public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			var item = new Data.Structure.Customer();

			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != 1)
				return item;

			var btRecvBuffer = (byte[])null;
			var nRecvCurSize = 0;
			if (scaleConnect.GetKind() == 1)
			{
				nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == 2)
			{
				nRecvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			if (btRecvBuffer == null || nRecvCurSize == 0)
			{
				nCommState = -97;
				return item;
			}

			var nLength = 0;
			var arrCode = (byte[])null;
			var resultCode = 0;
			var str = "";
			int nIndex, nStartPosition;
			// Copies the reply text from RecvHandler.GetStartPosition up to the first line feed
			// (10) into str.
			for (nIndex = 0, nStartPosition = RecvHandler.GetStartPosition(btRecvBuffer, nRecvCurSize); (btRecvBuffer[nStartPosition + nIndex] != 10) && ((nStartPosition + nIndex) < nRecvCurSize); nIndex++)
			{
				str = str + ((char)btRecvBuffer[nStartPosition + nIndex]).ToString();
			}
			var nRecvPosition = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);
			if (nRecvPosition < nRecvCurSize)
			{
				// Any status byte other than 69 ('E') counts as success.
				if ((int)btRecvBuffer[nRecvPosition] != 69)
				{
					item.strName = str;
					nCommState = 1;
				}
				else
				{
					nRecvPosition++;
					nLength = 2;
					arrCode = new byte[nLength];
					Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrCode, 0, nLength);
					resultCode = Convert.ToInt32(Language.GetStringOfBuffer(arrCode), 16);
					switch (resultCode)
					{
						case 130:
							nCommState = -82;
							break;
						case 153:
							nCommState = -99;
							break;
						default:
							nCommState = resultCode;
							break;
					}
					item.nNo = 0;
				}
				nResult = 1;
			}
			return item;
		}

		/// <summary>
		/// Parses the delete-all reply the same way as Interprete4Delete, but the result object is
		/// a Data.Structure.SaleMsg, not a Customer. Its strName receives the reply line, and nNo
		/// is not reset on an error.
		/// </summary>
		public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			var item = new Data.Structure.SaleMsg();
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != 1)
				return item;

			var btRecvBuffer = (byte[])null;
			var nRecvCurSize = 0;
			if (scaleConnect.GetKind() == 1)
			{
				nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == 2)
			{
				nRecvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			if (btRecvBuffer == null || nRecvCurSize == 0)
			{
				nCommState = -97;
				return item;
			}

			var nLength = 0;
			var arrCode = (byte[])null;
			var resultCode = 0;
			var str = "";
			int nIndex, nStartPosition;
			for (nIndex = 0, nStartPosition = RecvHandler.GetStartPosition(btRecvBuffer, nRecvCurSize); (btRecvBuffer[nStartPosition + nIndex] != 10) && ((nStartPosition + nIndex) < nRecvCurSize); nIndex++)
			{
				str = str + ((char)btRecvBuffer[nStartPosition + nIndex]).ToString();
			}
			var nRecvPosition = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);
			if (nRecvPosition < nRecvCurSize)
			{
				if ((int)btRecvBuffer[nRecvPosition] != 69)
				{
					item.strName = str;
					nCommState = 1;
				}
				else
				{
					nRecvPosition++;
					nLength = 2;
					arrCode = new byte[nLength];
					Buffer.BlockCopy(btRecvBuffer, nRecvPosition, arrCode, 0, nLength);
					resultCode = Convert.ToInt32(Language.GetStringOfBuffer(arrCode), 16);
					switch (resultCode)
					{
						case 130:
							nCommState = -82;
							break;
						case 153:
							nCommState = -99;
							break;
						default:
							nCommState = resultCode;
							break;
					}
				}
				nResult = 1;
			}
			return item;
		}

		#endregion

		/// <summary>
		/// Adds a received chunk to the connection's m_arrRecvBuffer and updates m_nRecvCurSize. It
		/// returns 1 when a whole reply is present, 8 when more bytes are needed, and 0 when the
		/// buffer was cleared. A cleared buffer leaves both size counters at zero, so the next
		/// chunk starts a new reply.
		/// </summary>
		private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
		{
			// 8 is the "not complete yet" result that is returned when no completion test below
			// succeeds.
			var nResult = 8;
			var nRecvCurSize = 0;
			var nRecvExpectSize = 0;
			var nWorkType = 0;
			var arrRecvBuffer = (byte[])null;
			var i = 0;
			if (scaleConnect.GetKind() == 1)
			{
				nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				nRecvExpectSize = ((Ethernet.Client)scaleConnect).m_nRecvExpectSize;
				nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
				arrRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == 2)
			{
				nRecvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				nRecvExpectSize = ((Serial.Port)scaleConnect).m_nRecvExpectSize;
				nWorkType = ((Serial.Port)scaleConnect).WorkType;
				arrRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			if (nRecvCurSize > 0 && nRecvSize > 0)
			{
				// If the chunk would overflow the buffer, everything received so far is dropped,
				// not truncated.
				if (nRecvCurSize + nRecvSize > arrRecvBuffer.Length)
				{
					Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
					if (scaleConnect.GetKind() == 1)
					{
						((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
						((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
					}
					else if (scaleConnect.GetKind() == 2)
					{
						((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
						((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
					}
					return 0;
				}
				Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nRecvCurSize, nRecvSize);
				nRecvCurSize = nRecvCurSize + nRecvSize;
			}
			else if (nRecvSize > 0)
			{
				// With nothing buffered yet, the chunk starts a new reply at index 0 after the
				// buffer is cleared.
				Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
				Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
				nRecvCurSize = nRecvSize;
			}
			else
			{
				// An empty chunk changes nothing and returns 8.
				return nResult;
			}

			if (scaleConnect.GetKind() == 1)
				((Ethernet.Client)scaleConnect).m_nRecvCurSize = nRecvCurSize;
			else if (scaleConnect.GetKind() == 2)
				((Serial.Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;

			// Upload replies must start with 'W' (0x57) or 'R' (0x52). Any other first byte clears
			// the buffer and returns 0.
			if (nWorkType == 2000 ||
				nWorkType == 2001 ||
				nWorkType == 2002)
			{
				if(arrRecvBuffer[0] != 0x57 && arrRecvBuffer[0] != 0x52)
				{
					Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
					if (scaleConnect.GetKind() == 1)
					{
						((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
						((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
					}
					else if (scaleConnect.GetKind() == 2)
					{
						((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
						((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
					}
					return 0;
				}
				if (arrRecvBuffer[0] == 0x57)
				{
					// Once at least 16 bytes are in, the four characters at offsets 11 to 14 are
					// read as hex and 17 is added. That gives the total reply size, which is
					// stored on the connection so later chunks reuse it. For example, "0020" gives
					// 32 + 17 = 49 bytes.
					if ((nRecvExpectSize == 0) && (nRecvCurSize >= 0x10))
					{
						var arrSize = new byte[4];
						Buffer.BlockCopy(arrRecvBuffer, 11, arrSize, 0, 4);
						nRecvExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(arrSize), 0x10);
						nRecvExpectSize += 0x11;

						if (scaleConnect.GetKind() == 1)
							((Ethernet.Client)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
						else if (scaleConnect.GetKind() == 2)
							((Serial.Port)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
					}
				}
				else if (arrRecvBuffer[0] == 0x52)
				{
					// An 'R' upload reply is complete at 8 bytes. This value is not stored on the
					// connection.
					nRecvExpectSize = 8;
				}

				if ((nRecvCurSize >= nRecvExpectSize) && (nRecvExpectSize > 0))
				{
					nResult = 1;
				}
			}
			else
			{
				// Other replies must start with '^' (0x5E), 'C' (0x43) or 'R' (0x52). Completion
				// is found by scanning instead of by a size.
				if (nRecvCurSize > 0)
				{
					if (arrRecvBuffer[0] != 0x5E && arrRecvBuffer[0] != 0x43 && arrRecvBuffer[0] != 0x52)
					{
						if (scaleConnect.GetKind() == 1)
						{
							Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
							((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
							((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
						}
						else if (scaleConnect.GetKind() == 2)
						{
							Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
							((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
							((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
						}
						return 0;
					}
					// A reply is complete once some ':' is followed by a run of ASCII letters or
					// digits that ends in any other byte. For example, ":O0001\n" completes at the
					// line feed. If the buffered bytes end while still inside that run, the result
					// stays 8.
					for (i = 0; i < nRecvCurSize; i++)
					{
						if (arrRecvBuffer[i] == 0x3a)
						{
							i++;
							for (; i < nRecvCurSize; i++)
							{
								var c = (char)arrRecvBuffer[i];
								if ((c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
									continue;

								nResult = 1;
								return nResult;
							}
						}
					}
				}
			}

			return nResult;
		}
	}
}
