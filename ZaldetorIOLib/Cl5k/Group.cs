/*
 * Builds command packets for group records on a scale connection and parses the scale's replies,
 * for Ethernet clients (kind 1) and serial ports (kind 2). MakePacket and RecvPacket both dispatch
 * on the connection's WorkType. 1000 sends a number and name, 2000 asks for a record by number,
 * 2002 asks for the record after the last one received, 5000 removes one record and 5001 removes
 * all. Outgoing packets are code-page text ending in LF, or in a BCC byte for 1000. Replies go
 * through CheckRecvPacket, which gathers fragments into the connection's receive buffer and size
 * fields until a reply is complete; the Interprete methods then parse that shared buffer and
 * report through nResult and nCommState. Interprete4Upload writes LastUploadNo and SetNextUploadNo
 * reads it, so repeated 2002 calls step forward through record numbers.
 */
using System;

namespace Cl5k
{
	public static class Group
	{
		/// <summary>
		/// Chooses the builder from the connection's WorkType, read from whichever concrete type
		/// GetKind reports. A kind other than 1 or 2, or an unlisted work type, leaves result null
		/// and nResult unchanged. Work type 2001 always yields null because Make4UploadOne builds
		/// nothing.
		/// </summary>
		public static byte[] MakePacket(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] result = null;
			int num = 0;
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					num = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
				}
			}
			else
			{
				num = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
			}
			switch (num)
			{
			case 1000:
				result = Cl5k.Group.Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			case 2000:
				result = Cl5k.Group.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			case 2001:
				result = Cl5k.Group.Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			case 2002:
				// The caller's record number is overwritten with LastUploadNo + 1 before the same
				// request as 2000 is built. The record object is changed in place, not replaced.
				Cl5k.Group.SetNextUploadNo(scaleConnect, ref sendData);
				result = Cl5k.Group.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			case 5000:
				result = Cl5k.Group.Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			case 5001:
				result = Cl5k.Group.Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
				break;
			}
			return result;
		}

		/// <summary>
		/// Uses the same WorkType dispatch as MakePacket. btRecvBuffer may hold only part of a
		/// reply, and a null result means no branch ran.
		/// </summary>
		public static GaltaVia.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.IData result = null;
			int num = 0;
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					num = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
				}
			}
			else
			{
				num = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
			}
			switch (num)
			{
			case 1000:
				result = Cl5k.Group.Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
				break;
			case 2000:
			case 2001:
				result = Cl5k.Group.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
				break;
			case 2002:
				result = Cl5k.Group.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
				// Only 2002 remaps the state afterwards, so a caller stepping through all records
				// sees ChangeStateForUploadAll's values instead of the raw state.
				nCommState = Cl5k.Group.ChangeStateForUploadAll(nCommState);
				break;
			case 5000:
				result = Cl5k.Group.Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
				break;
			case 5001:
				result = Cl5k.Group.Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
				break;
			}
			return result;
		}

		/// <summary>
		/// If the connection kind is neither 1 nor 2, num stays 0 and nNo becomes 1. sendData must
		/// be a Group.
		/// </summary>
		private static void SetNextUploadNo(Zaldetor.IConnect scaleConnect, ref GaltaVia.Data.IData sendData)
		{
			int num = 0;
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					num = ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo;
				}
			}
			else
			{
				num = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
			}
			((GaltaVia.Data.Structure.Group)sendData).nNo = (uint)(num + 1);
		}

		/// <summary>
		/// Maps -99 to 1 and 1 to -101, and passes every other state through unchanged.
		/// Interprete4Upload sets -99 for an 'R' reply with code "99" (153) and sets 1 after a 'W'
		/// record, so those two outcomes swap meaning here.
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
		/// Lays out the packet as a text header, then an optional name payload, then one BCC byte
		/// over the payload. nResult is -1003 for record number 0 and 1 otherwise.
		/// </summary>
		public static byte[] Make4Download(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			byte[] array3 = new byte[4096];
			string text = "";
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
					text = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
				}
			}
			else
			{
				((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				text = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			// num2 is the write offset into the 4096-byte scratch array3, and num holds the length
			// currently in use.
			int num = 0;
			int num2 = 0;
			Zaldetor.VERSION.GetIntDataVer(text);
			Zaldetor.VERSION.GetStrFwVer(text);
			GaltaVia.Data.Structure.Group group = (GaltaVia.Data.Structure.Group)sendData;
			// Record numbers start at 1; 0 gives -1003 and a null packet.
			if (group.nNo < 1U)
			{
				nResult = -1003;
				return array2;
			}
			// A null or empty name leaves the payload empty. The packet is then only the header
			// with L000, followed by the BCC of zero bytes.
			if (!string.IsNullOrEmpty(group.strName))
			{
				byte[] bufferAsCodePage = GaltaVia.Language.GetBufferAsCodePage(group.strName, nLanguage);
				num = bufferAsCodePage.Length;
				// The length is the name's byte count in the code page, not its character count,
				// written as two uppercase hex digits: a 10-byte name gives "D=0A.".
				array = GaltaVia.Language.GetBufferAsCodePage(string.Format("D={0:X2}.", num), nLanguage);
				Buffer.BlockCopy(array, 0, array3, num2, array.Length);
				num2 += array.Length;
				Buffer.BlockCopy(bufferAsCodePage, 0, array3, num2, num);
				num2 += num;
			}
			// Payload length before the checksum; this value goes into the header's L field.
			num = num2;
			// The BCC covers only the payload bytes and is stored right after them, so the header
			// is outside the checksum.
			array3[num2] = Zaldetor.CHECKSUM.GetBcc(array3, 0, num);
			num2++;
			// Example: nNo 5 with payload "D=02.AB" (7 bytes) gives the 16-character header
			// "W20F02,0005L007:".
			string text2 = string.Format("W20F02,{0:X4}L{1:X3}:", group.nNo, num);
			// num now counts the payload plus its BCC byte, and num2 is reset so it can serve as
			// the write offset in array2.
			num = num2;
			num2 = 0;
			array = GaltaVia.Language.GetBufferAsCodePage(text2, nLanguage);
			if (array2 == null)
			{
				// Sized exactly as header plus payload plus BCC: 16 + 7 + 1 = 24 bytes in the
				// example above.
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
		/// Builds "R21F02," followed by the record number as four hex digits and an LF; nNo 26
		/// gives "R21F02,001A\n". The array always has at least one byte, so a built packet always
		/// sets nResult to 1.
		/// </summary>
		public static byte[] Make4Upload(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			string text = "";
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
					text = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
				}
			}
			else
			{
				((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				text = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			int num = 0;
			Zaldetor.VERSION.GetNation(text);
			Zaldetor.VERSION.GetIntDataVer(text);
			Zaldetor.VERSION.GetIntMainVer(text);
			GaltaVia.Data.Structure.Group group = (GaltaVia.Data.Structure.Group)sendData;
			// Same rule as the other builders: number 0 gives -1003 and a null packet.
			if (group.nNo < 1U)
			{
				nResult = -1003;
				return array;
			}
			array2 = GaltaVia.Language.GetBufferAsCodePage(string.Format("R21F02,{0:X4}", group.nNo), nLanguage);
			array = new byte[array2.Length + 1];
			Buffer.BlockCopy(array2, 0, array, num, array2.Length);
			// LF terminates the request, and no checksum is added.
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
		/// Returns null and leaves nResult unchanged.
		/// </summary>
		public static byte[] Make4UploadOne(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			return null;
		}

		/// <summary>
		/// Sends the fixed text "C41F20,002" plus LF whatever the record holds. The explicit cast
		/// still throws InvalidCastException if sendData is a non-null object of another type.
		/// </summary>
		public static byte[] Make4DeleteAll(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			string text = "";
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
					text = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
				}
			}
			else
			{
				((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				text = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			int num = 0;
			Zaldetor.VERSION.GetNation(text);
			Zaldetor.VERSION.GetIntDataVer(text);
			Zaldetor.VERSION.GetIntMainVer(text);
			_ = (GaltaVia.Data.Structure.Group)sendData;
			array2 = GaltaVia.Language.GetBufferAsCodePage(string.Format("C41F20,002", new object[0]), nLanguage);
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
		/// Builds "C41F21,02" followed by the record number as four hex digits and an LF; nNo 3
		/// gives "C41F21,020003\n". Number 0 is rejected with -1003.
		/// </summary>
		public static byte[] Make4DeleteOne(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			string text = "";
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
					text = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
				}
			}
			else
			{
				((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				text = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			int num = 0;
			Zaldetor.VERSION.GetNation(text);
			Zaldetor.VERSION.GetIntDataVer(text);
			Zaldetor.VERSION.GetIntMainVer(text);
			GaltaVia.Data.Structure.Group group = (GaltaVia.Data.Structure.Group)sendData;
			if (group.nNo < 1U)
			{
				nResult = -1003;
				return array;
			}
			array2 = GaltaVia.Language.GetBufferAsCodePage(string.Format("C41F21,02{0:X4}", group.nNo), nLanguage);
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
		/// Parses the reply to a work-type-1000 packet into nCommState. The returned Group carries
		/// no data from the reply. Null or empty input sets -97 without touching nResult.
		/// </summary>
		public static GaltaVia.Data.IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.Group group = new GaltaVia.Data.Structure.Group();
			if (btNowBuffer == null || nNowSize == 0)
			{
				nCommState = -97;
				return group;
			}
			// CheckRecvPacket returns 1 for a complete reply, 8 while more bytes are needed, and 0
			// after discarding the buffer. Only 1 goes on to parsing.
			nResult = Cl5k.Group.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != 1)
			{
				return group;
			}
			byte[] array = null;
			int num = 0;
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					// Parsing reads the connection's accumulated buffer and size, not btNowBuffer,
					// because a reply can arrive in several fragments.
					num = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
					array = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
				}
			}
			else
			{
				num = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
				array = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			int num2 = 0;
			// If the data position is at or past the stored size, none of the branches below run
			// and nCommState keeps its previous value.
			int num3 = RecvHandler.GetDataPosition(array, num);
			if (num3 < num)
			{
				// An 'O' (79) marker is followed by four hex digits. "0001" maps to 1, "0096"
				// (150) to -96, "0097" to -97 and "0099" (153) to -89; any other code is passed
				// through as its numeric value.
				if (array[num3] == 79)
				{
					num3++;
					num2 = 4;
					if (num2 > num - num3)
					{
						nCommState = -97;
						return group;
					}
					byte[] array2 = new byte[num2];
					Buffer.BlockCopy(array, num3, array2, 0, num2);
					// Non-hex digits make Convert.ToInt32 throw FormatException, which is not
					// caught here.
					int num4 = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(array2), 16);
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
				else if (array[num3] == 69)
				{
					// The 'E' (69) marker carries only two hex digits. "97" maps to -97, "FE"
					// (254) maps to -254, and any other code is passed through; the record number
					// is also cleared.
					num3++;
					num2 = 2;
					if (num2 > num - num3)
					{
						nCommState = -97;
						return group;
					}
					byte[] array3 = new byte[num2];
					Buffer.BlockCopy(array, num3, array3, 0, num2);
					int num4 = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(array3), 16);
					if (num4 != 151)
					{
						if (num4 != 254)
						{
							nCommState = num4;
						}
						else
						{
							nCommState = -254;
						}
					}
					else
					{
						nCommState = -97;
					}
					group.nNo = 0U;
				}
				else
				{
					// Any other marker byte is treated as -97.
					nCommState = -97;
				}
			}
			return group;
		}

		/// <summary>
		/// Parses a reply to 2000/2001/2002. A reply starting with 'W' is read field by field into
		/// nNo and strName; one starting with 'R' carries an error code. Once CheckRecvPacket
		/// reports a complete reply, nResult always ends as 1, so the outcome has to be read from
		/// nCommState.
		/// </summary>
		public static GaltaVia.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.Group group = new GaltaVia.Data.Structure.Group();
			byte[] array = null;
			string text = "";
			string text2 = "";
			nResult = Cl5k.Group.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != 1)
			{
				return group;
			}
			byte[] array2 = null;
			int num = 0;
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					num = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
					array2 = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
				}
			}
			else
			{
				num = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
				array2 = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			int kind2 = scaleConnect.GetKind();
			if (kind2 != 1)
			{
				if (kind2 == 2)
				{
					text2 = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
				}
			}
			else
			{
				text2 = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			int num5 = 0;
			Zaldetor.VERSION.GetNation(text2);
			Zaldetor.VERSION.GetIntDataVer(text2);
			Zaldetor.VERSION.GetIntMainVer(text2);
			// num5 is the parse stage (0 number, 1 length, 2 name, 3 after a record); while flag
			// is set, bytes are appended to text.
			int num6 = 0;
			bool flag = false;
			if (array2[num3] == 87)
			{
				// num3 is advanced at the top of each pass, so the leading 'W' itself is never
				// collected into a field.
				while (num3 < num)
				{
					num3++;
					if (num3 >= num)
					{
						break;
					}
					if (num5 == 0)
					{
						// A ',' opens the number field; num3 moves past the comma so the first
						// digit is appended in the same pass.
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
							// The text collected between ',' and 'L' is read as hex ("0005" gives
							// 5) and stored as LastUploadNo for SetNextUploadNo.
							group.nNo = Convert.ToUInt32(text, 16);
							int kind3 = scaleConnect.GetKind();
							if (kind3 == 1)
							{
								((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = (int)group.nNo;
							}
							else if (kind3 == 2)
							{
								((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = (int)group.nNo;
							}
						}
					}
					// This block runs in the same pass that ended stage 0, so the 'L' that closed
					// the number also opens the length field.
					if (num5 == 1)
					{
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
							// The length between 'L' and ':' is converted but not kept; the name's
							// length comes from the "D=" field instead.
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
						// After ':' the code looks for "D=". For "D=02.AB" it reads "02" as 2,
						// skips the two digits and one separator byte (num3 += 3), and takes "AB"
						// as the name. If "D=" never appears, the stage stays at 2 and strName
						// stays unset.
						if (num3 + 1 < num && array2[num3] == 68 && array2[num3 + 1] == 61)
						{
							num2 = 2;
							num3 += 2;
							if (num2 > num - num3)
							{
								break;
							}
							array = new byte[num2];
							Buffer.BlockCopy(array2, num3, array, 0, num2);
							text = GaltaVia.Language.GetStringOfBuffer(array);
							num4 = Convert.ToInt32(text, 16);
							num3 += 3;
							// A length that runs past the stored bytes stops the loop. nCommState
							// is still set to 1 with whatever was already parsed.
							if (num4 < 0 || num4 > num - num3)
							{
								break;
							}
							array = new byte[num4];
							Buffer.BlockCopy(array2, num3, array, 0, num4);
							text = GaltaVia.Language.GetStringOfBuffer(array);
							group.strName = text;
							num3 += num4;
							num5++;
						}
					}
					// After a name, 'R' ends parsing. 'W' steps back one byte so that the next
					// increment lands on it and stage 0 restarts; each further record overwrites
					// nNo, strName and LastUploadNo on the same object.
					if (num5 == 3)
					{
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
				// Set whenever the reply starts with 'W', even if no field was found.
				nCommState = 1;
			}
			else
			{
				// Error reply: two hex digits follow the data position. "82" (130) maps to -82,
				// "99" (153) maps to -99, and any other code is passed through; nNo is set to 0.
				if (array2[num3] == 82)
				{
					int dataPosition = RecvHandler.GetDataPosition(array2, num);
					group.nNo = 0U;
					dataPosition++;
					num2 = 2;
					if (dataPosition < 0 || num2 > num - dataPosition)
					{
						nCommState = -97;
					}
					else
					{
						array = new byte[num2];
						Buffer.BlockCopy(array2, dataPosition, array, 0, num2);
						text = GaltaVia.Language.GetStringOfBuffer(array);
						num6 = Convert.ToInt32(text, 16);
						switch (num6)
						{
						case 130:
							nCommState = -82;
							break;
						case 153:
							nCommState = -99;
							break;
						default:
							nCommState = num6;
							break;
						}
					}
				}
				else
				{
					nCommState = -97;
				}
			}
			nResult = 1;
			return group;
		}

		/// <summary>
		/// Reads the reply to a single delete. The bytes from the start position up to LF become
		/// strName when the data byte is not 'E'. An 'E' is followed by a two-hex-digit code that
		/// is mapped into nCommState.
		/// </summary>
		public static GaltaVia.Data.IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.Group group = new GaltaVia.Data.Structure.Group();
			nResult = Cl5k.Group.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != 1)
			{
				return group;
			}
			byte[] array = null;
			int num = 0;
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					num = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
					array = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
				}
			}
			else
			{
				num = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
				array = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			// Nothing accumulated on the connection counts as -97.
			if (array == null || num == 0)
			{
				nCommState = -97;
				return group;
			}
			int num2 = 0;
			string text = "";
			int startPosition = RecvHandler.GetStartPosition(array, num);
			int num3 = 0;
			// Copies the reply line byte by byte as characters, stopping at LF or at the end of
			// the stored bytes.
			while (startPosition + num3 < num && array[startPosition + num3] != 10)
			{
				text += ((char)array[startPosition + num3]).ToString();
				num3++;
			}
			int dataPosition = RecvHandler.GetDataPosition(array, num);
			// A data position at or past the end leaves nCommState unchanged, and nResult stays at
			// CheckRecvPacket's 1.
			if (dataPosition < num)
			{
				// Any marker other than 'E' is treated as success.
				if (array[dataPosition] != 69)
				{
					group.strName = text;
					nCommState = 1;
					nResult = 1;
				}
				else
				{
					dataPosition++;
					num2 = 2;
					if (num2 > num - dataPosition)
					{
						nCommState = -97;
						return group;
					}
					byte[] array2 = new byte[num2];
					Buffer.BlockCopy(array, dataPosition, array2, 0, num2);
					int num4 = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(array2), 16);
					// 130 maps to -82 and 153 to -99, the same as upload error replies, so callers
					// can handle both alike.
					switch (num4)
					{
					case 130:
						nCommState = -82;
						break;
					case 153:
						nCommState = -99;
						break;
					default:
						nCommState = num4;
						break;
					}
					nResult = 1;
				}
			}
			return group;
		}

		/// <summary>
		/// Uses the same steps and code mapping as Interprete4Delete, applied to the reply after a
		/// delete-all packet.
		/// </summary>
		public static GaltaVia.Data.IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.Group group = new GaltaVia.Data.Structure.Group();
			nResult = Cl5k.Group.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != 1)
			{
				return group;
			}
			byte[] array = null;
			int num = 0;
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					num = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
					array = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
				}
			}
			else
			{
				num = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
				array = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			if (array == null || num == 0)
			{
				nCommState = -97;
				return group;
			}
			int num2 = 0;
			string text = "";
			int startPosition = RecvHandler.GetStartPosition(array, num);
			int num3 = 0;
			while (startPosition + num3 < num && array[startPosition + num3] != 10)
			{
				text += ((char)array[startPosition + num3]).ToString();
				num3++;
			}
			int dataPosition = RecvHandler.GetDataPosition(array, num);
			if (dataPosition < num)
			{
				if (array[dataPosition] != 69)
				{
					group.strName = text;
					nCommState = 1;
					nResult = 1;
				}
				else
				{
					dataPosition++;
					num2 = 2;
					if (num2 > num - dataPosition)
					{
						nCommState = -97;
						return group;
					}
					byte[] array2 = new byte[num2];
					Buffer.BlockCopy(array, dataPosition, array2, 0, num2);
					int num4 = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(array2), 16);
					switch (num4)
					{
					case 130:
						nCommState = -82;
						break;
					case 153:
						nCommState = -99;
						break;
					default:
						nCommState = num4;
						break;
					}
					nResult = 1;
				}
			}
			return group;
		}

		/// <summary>
		/// Appends a fragment to the connection's m_arrRecvBuffer and updates m_nRecvCurSize, then
		/// decides whether a whole reply is present. It returns 1 when complete, 8 when more bytes
		/// are needed, and 0 after clearing the buffer and both size fields. Callers that get 1
		/// then parse the shared buffer.
		/// </summary>
		private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect)
		{
			// 8 is the default result, meaning the reply is not complete yet.
			int num = 8;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			byte[] array = null;
			int num5 = 0;
			int kind = scaleConnect.GetKind();
			if (kind != 1)
			{
				if (kind == 2)
				{
					num2 = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
					num3 = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize;
					num4 = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
					array = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
				}
			}
			else
			{
				num2 = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
				num3 = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize;
				num4 = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
				array = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			int num6 = (num2 > 0) ? num2 : 0;
			// A fragment that is null, longer than its own array, or too large to fit after the
			// stored bytes clears everything and returns 0, so the next fragment starts a fresh
			// reply.
			if (nRecvSize > 0 && (btRecvBuffer == null || nRecvSize > btRecvBuffer.Length || nRecvSize > array.Length - num6))
			{
				Array.Clear(array, 0, array.Length);
				int kind6 = scaleConnect.GetKind();
				if (kind6 == 1)
				{
					((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
					((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
				}
				else if (kind6 == 2)
				{
					((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
					((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
				}
				return 0;
			}
			// If bytes are already stored, the fragment is appended after them.
			if (num2 > 0 && nRecvSize > 0)
			{
				Array.Copy(btRecvBuffer, 0, array, num2, nRecvSize);
				num2 += nRecvSize;
			}
			else
			{
				// Reached when nothing is stored or the fragment is empty. An empty fragment
				// returns 8 and changes nothing.
				if (nRecvSize <= 0)
				{
					return num;
				}
				// A fragment arriving with nothing stored starts a new reply at offset 0 and wipes
				// any older bytes.
				Array.Clear(array, 0, array.Length);
				Array.Copy(btRecvBuffer, 0, array, 0, nRecvSize);
				num2 = nRecvSize;
			}
			int kind2 = scaleConnect.GetKind();
			if (kind2 != 1)
			{
				if (kind2 == 2)
				{
					((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = num2;
				}
			}
			else
			{
				((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = num2;
			}
			if (num4 == 2000 || num4 == 2001 || num4 == 2002)
			{
				// Replies to upload work types must start with 'W' or 'R'; anything else is
				// discarded.
				if (array[0] != 87 && array[0] != 82)
				{
					Array.Clear(array, 0, array.Length);
					int kind5 = scaleConnect.GetKind();
					if (kind5 == 1)
					{
						((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
						((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
					}
					else if (kind5 == 2)
					{
						((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
						((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
					}
					return 0;
				}
				string.Format("expectsize:{0}  cursize:{1}", num3, num2);
				if (array[0] == 87)
				{
					// The expected size is worked out once, when no size is stored yet and at
					// least 16 bytes have arrived. It is the four hex digits at offsets 11–14 plus
					// 17, so "001A" gives 26 + 17 = 43, and it is saved on the connection for
					// later fragments.
					if (num3 == 0 && num2 >= 16)
					{
						byte[] array2 = new byte[4];
						Buffer.BlockCopy(array, 11, array2, 0, 4);
						num3 = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(array2), 16);
						num3 += 17;
						int kind3 = scaleConnect.GetKind();
						if (kind3 == 1)
						{
							((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = num3;
						}
						else if (kind3 == 2)
						{
							((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = num3;
						}
					}
				}
				else if (array[0] == 82)
				{
					// An 'R' reply is taken to be 8 bytes long; this value is local and is not
					// saved.
					num3 = 8;
				}
				// While the expected size is still 0 (a 'W' reply of fewer than 16 bytes), the
				// result stays 8.
				if (num2 >= num3 && num3 > 0)
				{
					num = 1;
				}
			}
			else
			{
				string.Format("check count:{0}", num2);
				if (num2 > 0)
				{
					// Other replies must start with '^', 'C' or 'R'; anything else is discarded.
					if (array[0] != 94 && array[0] != 67 && array[0] != 82)
					{
						int kind4 = scaleConnect.GetKind();
						if (kind4 == 1)
						{
							Array.Clear(array, 0, array.Length);
							((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
							((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
						}
						else if (kind4 == 2)
						{
							Array.Clear(array, 0, array.Length);
							((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
							((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
						}
						return 0;
					}
					// The reply counts as complete once, after some ':', a byte arrives that is
					// not an ASCII letter or digit, such as LF. A reply with no ':' stays at 8.
					for (num5 = 0; num5 < num2; num5++)
					{
						if (array[num5] == 58)
						{
							num5++;
							while (num5 < num2)
							{
								char c = (char)array[num5];
								if ((c < '0' || c > '9') && (c < 'a' || c > 'z') && (c < 'A' || c > 'Z'))
								{
									num = 1;
									break;
								}
								num5++;
							}
						}
					}
				}
			}
			return num;
		}
	}
}
