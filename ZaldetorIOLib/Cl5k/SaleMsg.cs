/*
 * Builds sale-message command packets and interprets the scale's replies, dispatching both on the
 * connection's WorkType. MakePacket picks a builder that renders the command as code-page text; a
 * download packet also carries a name field and a BCC byte. RecvPacket picks an interpreter that
 * first calls CheckRecvPacket to append each chunk to the connection's own receive buffer until a
 * whole reply is there, then parses that accumulated buffer and reports the answer through
 * nCommState. State shared across calls lives on the connection: the receive buffer, its current
 * and expected sizes, and LastUploadNo, which lets work type 2002 request the next record.
 */
using System;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using System.Net.Sockets;
using Zaldetor;
using GaltaVia;
using Zaldetor.Ethernet;
using Zaldetor.Serial;

namespace Cl5k
{
	/// <summary>
	/// Builds and parses sale-message packets for a scale connection. The connection's WorkType
	/// picks the operation: 1000 download, 2000/2001/2002 upload, 5000 delete one, 5001 delete all.
	/// Kind 1 is a Zaldetor.Ethernet.Client and kind 2 a Port; any other kind gives WorkType 0, so no
	/// packet is built and no reply is read.
	/// </summary>
	public static class SaleMsg
	{
		///<summary>
		///Make buffer to send.
		///</summary>
		///<param name="scaleConnect">connect class data</param>
		///<param name="sendData">last send data</param>
		public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
		{
			byte[] array = null;
			int workType;
			// Only kind 1 (Ethernet client) and kind 2 (Port) carry a WorkType; each cast must
			// match the runtime type or it throws InvalidCastException.
			if (scaleConnect.GetKind() == 1)
			{
				workType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
			}
			else if (scaleConnect.GetKind() == 2)
			{
				workType = ((Port)scaleConnect).WorkType;
			}
			else
			{
				workType = 0;
			}
			// Unlisted work types leave array null and nResult untouched, so the caller gets null
			// with no error code.
			switch (workType)
			{
				case 1000:
					array = SaleMsg.Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
					break;
				case 2000:
					array = SaleMsg.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
					break;
				case 2001:
					array = SaleMsg.Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
					break;
				case 2002:
					// Work type 2002 first overwrites nNo on sendData with LastUploadNo + 1 and
					// then builds an ordinary upload request; for example, LastUploadNo 7 requests
					// record 8.
					SaleMsg.SetNextUploadNo(scaleConnect, ref sendData);
					array = SaleMsg.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
					break;
				case 5000:
					array = SaleMsg.Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
					break;
				case 5001:
					array = SaleMsg.Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
					break;
			}
			return array;
		}

		/// <summary>
		/// Mirrors MakePacket's dispatch so each reply is read by the interpreter matching the
		/// request sent under the same WorkType, with 2000 and 2001 sharing one interpreter.
		/// Unknown work types return null and leave nResult and nCommState as they were.
		/// </summary>
		public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			IData result = null;
			int workType;
			if (scaleConnect.GetKind() == 1)
			{
				workType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
			}
			else if (scaleConnect.GetKind() == 2)
			{
				workType = ((Port)scaleConnect).WorkType;
			}
			else
			{
				workType = 0;
			}
			switch (workType)
			{
				case 1000:
					result = SaleMsg.Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;
				case 2000:
				case 2001:
					result = SaleMsg.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;
				case 2002:
					result = SaleMsg.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					// For upload-all the interpreted state is remapped afterwards by
					// ChangeStateForUploadAll.
					nCommState = SaleMsg.ChangeStateForUploadAll(nCommState);
					break;
				case 5000:
					result = SaleMsg.Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;
				case 5001:
					result = SaleMsg.Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;
			}
			return result;
		}

		/// <summary>
		/// Kinds other than 1 and 2 leave num at 0, so the request falls back to record 1.
		/// LastUploadNo is written by Interprete4Upload whenever it parses a 'W' reply.
		/// </summary>
		private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
		{
			int num = 0;
			if (scaleConnect.GetKind() == 1)
			{
				num = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
			}
			else if (scaleConnect.GetKind() == 2)
			{
				num = ((Port)scaleConnect).LastUploadNo;
			}
			((GaltaVia.Data.Structure.SaleMsg)sendData).nNo = (uint)(num + 1);
		}

		/// <summary>
		/// Swaps two states for the upload-all sequence: -99 (which Interprete4Upload sets for an
		/// 'R' reply with code 153) becomes 1, and 1 (a parsed 'W' record) becomes -101. Every
		/// other state passes through unchanged.
		/// </summary>
		private static int ChangeStateForUploadAll(int nCommState)
		{
			int result = nCommState;
			if (nCommState != -99)
			{
				if (nCommState == 1)
				{
					result = -101;
				}
			}
			else
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// The packet is the header "W20F03,{nNo:X4}L{len:X3}:", then the body, then one BCC byte.
		/// The body is "D={n:X2}." plus the name, encoded using the nation taken from the scale's
		/// version string; it is empty when strName is null or empty. len counts the body without
		/// the BCC.
		/// </summary>
		public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			// This is a fixed-size scratch buffer for the body, so the encoded name plus its
			// 5-byte prefix and the BCC must fit in 4096 bytes.
			byte[] array3 = new byte[4096];
			string text = "";
			if (scaleConnect.GetKind() == 1)
			{
				((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				text = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == 2)
			{
				((Port)scaleConnect).ScaleInfo.GetModel();
				text = ((Port)scaleConnect).ScaleInfo.GetVersion();
			}
			int num = 0;
			int num2 = 0;
			VERSION.GetIntDataVer(text);
			int nation = VERSION.GetNation(text);
			VERSION.GetStrFwVer(text);
			GaltaVia.Data.Structure.SaleMsg saleMsg = (GaltaVia.Data.Structure.SaleMsg)sendData;
			// A record number of 0 is rejected with -1003, and the method returns null.
			if (saleMsg.nNo < 1u)
			{
				nResult = -1003;
				return array2;
			}
			if (!string.IsNullOrEmpty(saleMsg.strName))
			{
				byte[] bufferFromUniCode = Language.GetBufferFromUniCode(saleMsg.strName, nLanguage, nation);
				num = bufferFromUniCode.Length;
				// This is the length prefix; for example, a 6-byte name gives "D=06.". The length
				// counts bytes after encoding, not characters.
				array = Language.GetBufferAsCodePage(string.Format("D={0:X2}.", num), nLanguage);
				Buffer.BlockCopy(array, 0, array3, num2, array.Length);
				num2 += array.Length;
				Buffer.BlockCopy(bufferFromUniCode, 0, array3, num2, num);
				num2 += num;
			}
			// The BCC covers only body bytes 0..num-1 and is computed before the header exists, so
			// the header is outside the checksum.
			num = num2;
			array3[num2] = CHECKSUM.GetBcc(array3, 0, num);
			num2++;
			// For example, nNo 5 with a 6-byte name gives a body of "D=06." plus 6 bytes, 11 in
			// all. The header is then "W20F03,0005L00B:", and the packet is 16 + 11 + 1 = 28
			// bytes. An empty name gives "L000:" followed by the BCC of zero bytes.
			string s = string.Format("W20F03,{0:X4}L{1:X3}:", saleMsg.nNo, num);
			// num now holds the body length plus the BCC byte, which is the amount copied after
			// the header.
			num = num2;
			num2 = 0;
			array = Language.GetBufferAsCodePage(s, nLanguage);
			if (array2 == null)
			{
				array2 = new byte[num + array.Length];
			}
			Buffer.BlockCopy(array, 0, array2, num2, array.Length);
			num2 += array.Length;
			Buffer.BlockCopy(array3, 0, array2, num2, num);
			num2 += num;
			nResult = 1;
			return array2;
		}

		/// <summary>
		/// Builds the read request "R21F03,{nNo:X4}" terminated by a line feed, with no checksum;
		/// for example, nNo 0x1A gives "R21F03,001A" plus a line feed. An nNo below 1 yields null
		/// and -1003.
		/// </summary>
		public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			string text = "";
			if (scaleConnect.GetKind() == 1)
			{
				((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				text = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == 2)
			{
				((Port)scaleConnect).ScaleInfo.GetModel();
				text = ((Port)scaleConnect).ScaleInfo.GetVersion();
			}
			int num = 0;
			VERSION.GetNation(text);
			VERSION.GetIntDataVer(text);
			VERSION.GetIntMainVer(text);
			GaltaVia.Data.Structure.SaleMsg saleMsg = (GaltaVia.Data.Structure.SaleMsg)sendData;
			if (saleMsg.nNo < 1u)
			{
				nResult = -1003;
				return array;
			}
			array2 = Language.GetBufferAsCodePage(string.Format("R21F03,{0:X4}", saleMsg.nNo), nLanguage);
			array = new byte[array2.Length + 1];
			Buffer.BlockCopy(array2, 0, array, num, array2.Length);
			// Byte 10 is the line feed that ends the command text.
			array[array2.Length] = 10;
			if (array.Length != 0)
			{
				nResult = 1;
			}
			else
			{
				nResult = 0;
			}
			return array;
		}

		public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
		{
			return null;
		}

		public static byte[] Make4Delete(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
		{
			return null;
		}

		/// <summary>
		/// Has the same shape as Make4Upload but uses the command text "C41F21,03" followed by four
		/// hex digits of nNo; for example, nNo 3 gives "C41F21,030003" plus a line feed.
		/// </summary>
		public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			string text = "";
			if (scaleConnect.GetKind() == 1)
			{
				((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				text = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == 2)
			{
				((Port)scaleConnect).ScaleInfo.GetModel();
				text = ((Port)scaleConnect).ScaleInfo.GetVersion();
			}
			int num = 0;
			VERSION.GetNation(text);
			VERSION.GetIntDataVer(text);
			VERSION.GetIntMainVer(text);
			GaltaVia.Data.Structure.SaleMsg saleMsg = (GaltaVia.Data.Structure.SaleMsg)sendData;
			if (saleMsg.nNo < 1u)
			{
				nResult = -1003;
				return array;
			}
			array2 = Language.GetBufferAsCodePage(string.Format("C41F21,03{0:X4}", saleMsg.nNo), nLanguage);
			array = new byte[array2.Length + 1];
			Buffer.BlockCopy(array2, 0, array, num, array2.Length);
			array[array2.Length] = 10;
			if (array.Length != 0)
			{
				nResult = 1;
			}
			else
			{
				nResult = 0;
			}
			return array;
		}

		/// <summary>
		/// Never reads sendData, so it cannot fail with -1003, and it always produces "C41F20,03"
		/// followed by a line feed.
		/// </summary>
		public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			string text = "";
			if (scaleConnect.GetKind() == 1)
			{
				((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				text = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == 2)
			{
				((Port)scaleConnect).ScaleInfo.GetModel();
				text = ((Port)scaleConnect).ScaleInfo.GetVersion();
			}
			int num = 0;
			VERSION.GetNation(text);
			VERSION.GetIntDataVer(text);
			VERSION.GetIntMainVer(text);
			array2 = Language.GetBufferAsCodePage(string.Format("C41F20,03", new object[0]), nLanguage);
			array = new byte[array2.Length + 1];
			Buffer.BlockCopy(array2, 0, array, num, array2.Length);
			array[array2.Length] = 10;
			if (array.Length != 0)
			{
				nResult = 1;
			}
			else
			{
				nResult = 0;
			}
			return array;
		}

		/// <summary>
		/// Returns an empty SaleMsg in every case; the outcome is carried only in nCommState.
		/// nResult is the CheckRecvPacket result, and a result of 0 or 8 (reply discarded or still
		/// incomplete) leaves nCommState unchanged.
		/// </summary>
		public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.SaleMsg saleMsg = new GaltaVia.Data.Structure.SaleMsg();
			byte[] array = null;
			int num = 0;
			byte[] array2 = null;
			int num2 = 0;
			// An empty chunk is reported as -97 without touching nResult or the receive buffer.
			if (btNowBuffer == null || nNowSize == 0)
			{
				nCommState = -97;
				return saleMsg;
			}
			nResult = SaleMsg.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult == 1)
			{
				if (scaleConnect.GetKind() == 1)
				{
					// Parsing uses the connection's accumulated buffer rather than btNowBuffer,
					// because one reply may arrive over several chunks.
					num = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
					array2 = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
				}
				else if (scaleConnect.GetKind() == 2)
				{
					num = ((Port)scaleConnect).m_nRecvCurSize;
					array2 = ((Port)scaleConnect).m_arrRecvBuffer;
				}
				int num4 = 0;
				// If GetDataPosition returns num or more, nothing is parsed and nCommState keeps
				// its previous value.
				int i = RecvHandler.GetDataPosition(array2, num);
				if (i < num)
				{
					// Byte 79 is ASCII 'O' and must be followed by four hex digits; the i + 5
					// check makes sure all four are already buffered.
					if (array2[i] == 79 && i + 5 <= num)
					{
						i++;
						num2 = 4;
						array = new byte[num2];
						Buffer.BlockCopy(array2, i, array, 0, num2);
						// Convert.ToInt32 with base 16 throws FormatException if these bytes are
						// not hex digits.
						num4 = Convert.ToInt32(Language.GetStringOfBuffer(array), 16);
						// Codes map to states as follows: 1 gives 1, 150 gives -96, 151 gives -97
						// and 153 gives -89. Any other code passes through as is; for example,
						// "0020" becomes 32.
						switch (num4)
						{
							case 1:
								nCommState = 1;
								break;
							case 150:
								nCommState = -96;
								break;
							case 151:
								nCommState = -97;
								break;
							case 153:
								nCommState = -89;
								break;
							default:
								nCommState = num4;
								break;
						}
					}
					else if (array2[i] == 69 && i + 3 <= num)
					{
						// Byte 69 ('E') carries a two-hex-digit code instead: 151 gives -97, 254
						// gives -254, and any other code passes through as is.
						i++;
						num2 = 2;
						array = new byte[num2];
						Buffer.BlockCopy(array2, i, array, 0, num2);
						num4 = Convert.ToInt32(Language.GetStringOfBuffer(array), 16);
						switch (num4)
						{
							case 151:
								nCommState = -97;
								break;
							case 254:
								nCommState = -254;
								break;
							default:
								nCommState = num4;
								break;
						}
					}
					else
					{
						// Any other first data byte, or too few bytes after 'O' or 'E', is
						// reported as -97.
						nCommState = -97;
					}
					nResult = 1;
				}
			}
			return saleMsg;
		}

		/// <summary>
		/// Picks one of two reply forms by the first buffered byte: 87 ('W') carries a record with
		/// a number and a name, and 82 ('R') carries a two-hex-digit status. A parsed record number
		/// is saved as LastUploadNo on the connection for the next 2002 request.
		/// </summary>
		public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.SaleMsg saleMsg = new GaltaVia.Data.Structure.SaleMsg();
			byte[] array = null;
			string text = "";
			string text2 = "";
			// There is no separate empty check here, because CheckRecvPacket returns 8 for any
			// chunk of size 0 or less.
			nResult = SaleMsg.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult == 1)
			{
				byte[] array2 = null;
				int num = 0;
				if (scaleConnect.GetKind() == 1)
				{
					num = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
					array2 = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
				}
				else if (scaleConnect.GetKind() == 2)
				{
					num = ((Port)scaleConnect).m_nRecvCurSize;
					array2 = ((Port)scaleConnect).m_arrRecvBuffer;
				}
				if (scaleConnect.GetKind() == 1)
				{
					text2 = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
				}
				else if (scaleConnect.GetKind() == 2)
				{
					text2 = ((Port)scaleConnect).ScaleInfo.GetVersion();
				}
				int num2 = 0;
				int num3 = 0;
				int num4 = 0;
				int num5 = 0;
				VERSION.GetNation(text2);
				VERSION.GetIntDataVer(text2);
				VERSION.GetIntMainVer(text2);
				int num6 = 0;
				bool flag = false;
				// The record form is parsed by a state machine in which num5 counts fields. State
				// 0 reads hex between ',' and 'L' as nNo, and state 1 reads hex between 'L' and
				// ':' as a length that is parsed and then discarded. State 2 reads "D=", two hex
				// digits, one skipped byte and then that many name bytes. State 3 looks for 'R'
				// (stop) or 'W' (another record).
				if (array2[num3] == 87)
				{
					while (num3 < num)
					{
						num3++;
						if (num3 >= num)
						{
							break;
						}
						// One iteration can pass through several states, because the later
						// if-blocks see num5 and num3 as updated in the same pass.
						if (num5 == 0)
						{
							// Byte 44 is ',' and the hex digits start after it; byte 76 is 'L',
							// which ends the number.
							if (array2[num3] == 44)
							{
								flag = true;
								text = "";
								num3++;
							}
							else if (array2[num3] == 76)
							{
								flag = false;
								num5++;
							}
							if (flag)
							{
								text += Convert.ToChar(array2[num3]).ToString();
							}
							if (num5 == 1)
							{
								// For example, the bytes ",0005L" give text "0005" and nNo 5.
								saleMsg.nNo = Convert.ToUInt32(text, 16);
								if (scaleConnect.GetKind() == 1)
								{
									((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = (int)saleMsg.nNo;
								}
								else if (scaleConnect.GetKind() == 2)
								{
									((Port)scaleConnect).LastUploadNo = (int)saleMsg.nNo;
								}
							}
						}
						if (num5 == 1)
						{
							// Byte 58 is ':', which ends the length field. The 'L' test here
							// matches because the state-0 block leaves num3 on that 'L'.
							if (array2[num3] == 76)
							{
								flag = true;
								text = "";
								num3++;
							}
							else if (array2[num3] == 58)
							{
								flag = false;
								num5++;
							}
							if (flag)
							{
								text += Convert.ToChar(array2[num3]).ToString();
							}
							if (num5 == 2)
							{
								Convert.ToUInt16(text, 16);
							}
						}
						if (num5 == 2)
						{
							if (array2[num3] == 58)
							{
								text = "";
								num3++;
							}
							// Bytes 68 and 61 are 'D' and '='. The next two hex digits give the
							// name length, and num3 += 3 skips them plus the byte that follows;
							// for example, "D=06." is followed by 6 name bytes.
							if (num3 + 1 < num && array2[num3] == 68 && array2[num3 + 1] == 61)
							{
								num2 = 2;
								num3 += 2;
								// These bounds checks end parsing, instead of throwing, when the
								// length field or the name runs past the buffered data; nCommState
								// is still set to 1 below.
								if (num3 + num2 > num)
								{
									break;
								}
								array = new byte[num2];
								Buffer.BlockCopy(array2, num3, array, 0, num2);
								text = Language.GetStringOfBuffer(array);
								num4 = Convert.ToInt32(text, 16);
								num3 += 3;
								if (num4 < 0 || num3 + num4 > num)
								{
									break;
								}
								array = new byte[num4];
								Buffer.BlockCopy(array2, num3, array, 0, num4);
								text = Language.GetStringOfBuffer(array);
								saleMsg.strName = text;
								num3 += num4;
								num5++;
							}
						}
						if (num5 == 3)
						{
							// An 'R' ends the scan. A 'W' steps back one byte so the loop's
							// increment lands on it again and parsing restarts at state 0, which
							// means a later record overwrites nNo and strName.
							if (array2[num3] == 82)
							{
								break;
							}
							if (array2[num3] == 87)
							{
								num3--;
								num5 = 0;
							}
						}
					}
					// This state is set whether or not every field was found.
					nCommState = 1;
				}
				else if (array2[num3] == 82)
				{
					// In the status form, nNo is forced to 0 and the two hex digits after the data
					// position map 130 to -82 and 153 to -99, with any other code passed through
					// as is. ChangeStateForUploadAll later turns that -99 into 1 for work type
					// 2002.
					int dataPosition = RecvHandler.GetDataPosition(array2, num);
					saleMsg.nNo = 0u;
					dataPosition++;
					num2 = 2;
					array = new byte[num2];
					Buffer.BlockCopy(array2, dataPosition, array, 0, num2);
					text = Language.GetStringOfBuffer(array);
					num6 = Convert.ToInt32(text, 16);
					if (num6 != 130)
					{
						if (num6 != 153)
						{
							nCommState = num6;
						}
						else
						{
							nCommState = -99;
						}
					}
					else
					{
						nCommState = -82;
					}
				}
				else
				{
					// Any other first byte yields -97 with an empty record.
					nCommState = -97;
				}
				nResult = 1;
			}
			return saleMsg;
		}

		/// <summary>
		/// Keeps the reply line, from GetStartPosition up to but not including the first line feed,
		/// as text. An 'E' (69) at the data position carries a two-hex-digit code: 130 gives -82,
		/// 153 gives -99, and any other code passes through as is. Any other byte there counts as
		/// success, giving state 1 with the line text in strName.
		/// </summary>
		public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.SaleMsg saleMsg = new GaltaVia.Data.Structure.SaleMsg();
			nResult = SaleMsg.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult == 1)
			{
				byte[] array = null;
				int num = 0;
				if (scaleConnect.GetKind() == 1)
				{
					num = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
					array = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
				}
				else if (scaleConnect.GetKind() == 2)
				{
					num = ((Port)scaleConnect).m_nRecvCurSize;
					array = ((Port)scaleConnect).m_arrRecvBuffer;
				}
				// A zero buffered size is reported as -97.
				if (array == null || num == 0)
				{
					nCommState = -97;
					return saleMsg;
				}
				int num2 = 0;
				string text = "";
				int num3 = RecvHandler.GetStartPosition(array, num);
				for (int i = 0; num3 + i < num; i++)
				{
					if (array[num3 + i] == 10)
					{
						break;
					}
					text += ((char)array[num3 + i]).ToString();
				}
				int num4 = RecvHandler.GetDataPosition(array, num);
				// When the data position is at or past the buffered end, nResult stays 1 from
				// CheckRecvPacket but nCommState is left unchanged.
				if (num4 < num)
				{
					if (array[num4] == 69)
					{
						int num5 = num4 + 1;
						num2 = 2;
						byte[] array2 = new byte[num2];
						Buffer.BlockCopy(array, num5, array2, 0, num2);
						string stringOfBuffer = Language.GetStringOfBuffer(array2);
						int num6 = Convert.ToInt32(stringOfBuffer, 16);
						if (num6 != 130)
						{
							if (num6 != 153)
							{
								nCommState = num6;
							}
							else
							{
								nCommState = -99;
							}
						}
						else
						{
							nCommState = -82;
						}
					}
					else
					{
						saleMsg.strName = text;
						nCommState = 1;
					}
					nResult = 1;
				}
			}
			return saleMsg;
		}

		/// <summary>
		/// Parses exactly as Interprete4Delete does, with the same code mapping, and serves work
		/// type 5001.
		/// </summary>
		public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.SaleMsg saleMsg = new GaltaVia.Data.Structure.SaleMsg();
			nResult = SaleMsg.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult == 1)
			{
				byte[] array = null;
				int num = 0;
				if (scaleConnect.GetKind() == 1)
				{
					num = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
					array = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
				}
				else if (scaleConnect.GetKind() == 2)
				{
					num = ((Port)scaleConnect).m_nRecvCurSize;
					array = ((Port)scaleConnect).m_arrRecvBuffer;
				}
				if (array == null || num == 0)
				{
					nCommState = -97;
					return saleMsg;
				}
				int num2 = 0;
				string text = "";
				int num3 = RecvHandler.GetStartPosition(array, num);
				for (int i = 0; num3 + i < num; i++)
				{
					if (array[num3 + i] == 10)
					{
						break;
					}
					text += ((char)array[num3 + i]).ToString();
				}
				int num4 = RecvHandler.GetDataPosition(array, num);
				if (num4 < num)
				{
					if (array[num4] == 69)
					{
						int num5 = num4 + 1;
						num2 = 2;
						byte[] array2 = new byte[num2];
						Buffer.BlockCopy(array, num5, array2, 0, num2);
						string stringOfBuffer = Language.GetStringOfBuffer(array2);
						int num6 = Convert.ToInt32(stringOfBuffer, 16);
						if (num6 != 130)
						{
							if (num6 != 153)
							{
								nCommState = num6;
							}
							else
							{
								nCommState = -99;
							}
						}
						else
						{
							nCommState = -82;
						}
					}
					else
					{
						saleMsg.strName = text;
						nCommState = 1;
					}
					nResult = 1;
				}
			}
			return saleMsg;
		}

		/// <summary>
		/// Appends the new chunk to the connection's receive buffer and decides whether a whole
		/// reply is present. It returns 1 when the reply is complete, 8 when more bytes are needed
		/// or nothing arrived, and 0 after discarding the buffer because of overflow or an
		/// unexpected first byte. The completeness rule depends on WorkType.
		/// </summary>
		private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
		{
			int result = 8;
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			byte[] array = null;
			int i;
			if (scaleConnect.GetKind() == 1)
			{
				num = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
				num2 = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize;
				num3 = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
				array = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == 2)
			{
				num = ((Port)scaleConnect).m_nRecvCurSize;
				num2 = ((Port)scaleConnect).m_nRecvExpectSize;
				num3 = ((Port)scaleConnect).WorkType;
				array = ((Port)scaleConnect).m_arrRecvBuffer;
			}
			// A non-zero current size means a reply is in progress, so the chunk is appended;
			// otherwise the chunk starts a fresh reply at offset 0 after the buffer is cleared.
			if (num > 0 && nRecvSize > 0)
			{
				// A chunk that would not fit drops everything collected so far, and 0 is returned.
				if (num + nRecvSize > array.Length)
				{
					SaleMsg.ResetRecvBuffer(scaleConnect, array);
					return 0;
				}
				Array.Copy(btRecvBuffer, 0, array, num, nRecvSize);
				num += nRecvSize;
			}
			else
			{
				// Any chunk of size 0 or less returns 8 without changing the buffer or counters.
				if (nRecvSize <= 0)
				{
					return result;
				}
				if (nRecvSize > array.Length)
				{
					SaleMsg.ResetRecvBuffer(scaleConnect, array);
					return 0;
				}
				Array.Clear(array, 0, array.Length);
				Array.Copy(btRecvBuffer, 0, array, 0, nRecvSize);
				num = nRecvSize;
			}
			// The new size is written back before the checks so that the next call appends after
			// it.
			if (scaleConnect.GetKind() == 1)
			{
				((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = num;
			}
			else if (scaleConnect.GetKind() == 2)
			{
				((Port)scaleConnect).m_nRecvCurSize = num;
			}
			// For non-upload replies, the first byte must be 94 ('^'), 67 ('C') or 82 ('R'). The
			// reply is complete once a ':' is followed by any byte that is not an ASCII letter or
			// digit; for example, ":00" followed by a line feed.
			if (num3 != 2000 && num3 != 2001 && num3 != 2002)
			{
				string.Format("check count:{0}", num);
				if (num > 0)
				{
					if (array[0] != 94 && array[0] != 67 && array[0] != 82)
					{
						if (scaleConnect.GetKind() == 1)
						{
							Array.Clear(array, 0, array.Length);
							((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
							((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
						}
						else if (scaleConnect.GetKind() == 2)
						{
							Array.Clear(array, 0, array.Length);
							((Port)scaleConnect).m_nRecvCurSize = 0;
							((Port)scaleConnect).m_nRecvExpectSize = 0;
						}
						return 0;
					}
					for (i = 0; i < num; i++)
					{
						if (array[i] == 58)
						{
							for (i++; i < num; i++)
							{
								if (((char)array[i] < '0' || (char)array[i] > '9') && ((char)array[i] < 'a' || (char)array[i] > 'z') && ((char)array[i] < 'A' || (char)array[i] > 'Z'))
								{
									result = 1;
									return result;
								}
							}
						}
					}
				}
			}
			else
			{
				// For upload replies, the first byte must be 87 ('W') or 82 ('R'); otherwise the
				// buffer and both counters are reset and 0 is returned.
				if (array[0] != 87 && array[0] != 82)
				{
					Array.Clear(array, 0, array.Length);
					if (scaleConnect.GetKind() == 1)
					{
						((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
						((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
					}
					else if (scaleConnect.GetKind() == 2)
					{
						((Port)scaleConnect).m_nRecvCurSize = 0;
						((Port)scaleConnect).m_nRecvExpectSize = 0;
					}
					return 0;
				}
				string.Format("expectsize:{0}  cursize:{1}", num2, num);
				if (array[0] == 87)
				{
					// A 'W' reply's total size is learned once at least 16 bytes are in: the four
					// hex digits at offsets 11 to 14, plus 17. For example, "000B" gives 28. The
					// size is stored in m_nRecvExpectSize so later chunks skip this step.
					if (num2 == 0 && num >= 16)
					{
						byte[] array2 = new byte[4];
						Buffer.BlockCopy(array, 11, array2, 0, 4);
						num2 = Convert.ToInt32(Language.GetStringOfBuffer(array2), 16);
						num2 += 17;
						if (scaleConnect.GetKind() == 1)
						{
							((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = num2;
						}
						else if (scaleConnect.GetKind() == 2)
						{
							((Port)scaleConnect).m_nRecvExpectSize = num2;
						}
					}
				}
				else if (array[0] == 82)
				{
					// An 'R' reply is treated as complete at 8 bytes, and this value is not
					// stored.
					num2 = 8;
				}
				// While the expected size is still 0, the reply counts as incomplete and 8 is
				// returned.
				if (num >= num2 && num2 > 0)
				{
					result = 1;
				}
			}
			return result;
		}

		/// <summary>
		/// Zeroes the whole buffer and both counters, so the next chunk starts a new reply at
		/// offset 0.
		/// </summary>
		private static void ResetRecvBuffer(IConnect scaleConnect, byte[] array)
		{
			Array.Clear(array, 0, array.Length);
			if (scaleConnect.GetKind() == 1)
			{
				((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
				((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
			}
			else if (scaleConnect.GetKind() == 2)
			{
				((Port)scaleConnect).m_nRecvCurSize = 0;
				((Port)scaleConnect).m_nRecvExpectSize = 0;
			}
		}
	}
}
