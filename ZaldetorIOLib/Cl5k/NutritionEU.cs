/*
 * Builds short ASCII text command packets for nutrition records and reads the scale's replies,
 * picking the operation from the connection's WorkType: 1000 sends one record's fields, 2000 and
 * 2002 request a record by number and parse the returned fields, and 5000 and 5001 send a command
 * with or without a record number. MakePacket and RecvPacket are the entry points, and each routes
 * to a Make4 builder or an Interprete4 parser. Replies can arrive in chunks, so every parser first
 * calls CheckRecvPacket, which gathers them in the device's receive buffer and counters and
 * reports 1 once a frame is complete. Only connections whose GetKind is 1 or 2 are read, both
 * through GaltaViaDevice, and in 2002 mode LastUploadNo, written by the upload parser, picks the
 * next record to request.
 */
namespace  Cl5k
{
	public static class  NutritionEU
	{
		/// <summary>
		/// Returns the bytes to send for the device's current WorkType and sets nResult through the
		/// chosen builder. Kinds 1 and 2 are read the same way. Any other kind leaves the work type
		/// at 0, so no case matches.
		/// </summary>
		public static byte[] MakePacket(int nLanguage, global::Zaldetor.IConnect scaleConnect, global::GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] array = null;
			int num = 0;
			bool flag = scaleConnect.GetKind() == 1;
			if (flag)
			{
				num = ((global::GaltaViaDevice)scaleConnect).WorkType;
			}
			else
			{
				bool flag2 = scaleConnect.GetKind() == 2;
				if (flag2)
				{
					num = ((global::GaltaViaDevice)scaleConnect).WorkType;
				}
			}
			switch (num)
			{
			case 1000:
				array = NutritionEU.Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                return array;
			case 2000:
				array = NutritionEU.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                return array;
			case 2001:
				array = NutritionEU.Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                return array;
			case 2002:
				// In 2002 mode the record number in sendData is replaced before building, so each
				// request asks for the record after the last one parsed. It also switches the
				// request to the R31 form.
				NutritionEU.SetNextUploadNo(scaleConnect, ref sendData);
				array = NutritionEU.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                return array;
			case 5000:
				array = NutritionEU.Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                return array;
			case 5001:
				array = NutritionEU.Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                return array;
			}
			// An unmatched work type returns null and leaves nResult as the caller passed it.
			return array;
		}

		/// <summary>
		/// Feeds one received chunk to the parser for the current WorkType. nResult is 1 only when
		/// a complete frame was parsed, and nCommState carries the reply's outcome code. 2000 and
		/// 2001 share the single-record upload parser.
		/// </summary>
		public static global::GaltaVia.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref global::Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			global::GaltaVia.Data.IData result = null;
			int num = 0;
			bool flag = scaleConnect.GetKind() == 1;
			if (flag)
			{
				num = ((global::GaltaViaDevice)scaleConnect).WorkType;
			}
			else
			{
				bool flag2 = scaleConnect.GetKind() == 2;
				if (flag2)
				{
					num = ((global::GaltaViaDevice)scaleConnect).WorkType;
				}
			}
			switch (num)
			{
			case 1000:
				result = NutritionEU.Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                return result;
			case 2000:
			case 2001:
				result = NutritionEU.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                return result;
			case 2002:
				result = NutritionEU.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
				// Only 2002 remaps the state, so the record-by-record loop can treat the scale's
				// end codes as success and a parsed record as a signal to continue.
				nCommState = NutritionEU.ChangeStateForUploadAll(nCommState);
                return result;
			case 5000:
				result = NutritionEU.Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                return result;
			case 5001:
				result = NutritionEU.Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                return result;
			}
			return result;
		}

		/// <summary>
		/// Prepares an upload-all request by setting nNo to one past the device's LastUploadNo,
		/// which Interprete4Upload stores from each parsed record. For a connection of any other
		/// kind the last number stays 0, so the request starts at record 1.
		/// </summary>
		private static void SetNextUploadNo(global::Zaldetor.IConnect scaleConnect, ref global::GaltaVia.Data.IData sendData)
		{
			int num = 0;
			bool flag = scaleConnect.GetKind() == 1;
			if (flag)
			{
				num = ((global::GaltaViaDevice)scaleConnect).LastUploadNo;
			}
			else
			{
				bool flag2 = scaleConnect.GetKind() == 2;
				if (flag2)
				{
					num = ((global::GaltaViaDevice)scaleConnect).LastUploadNo;
				}
			}
            global::GaltaVia.Data.Structure.NutritionEU nutritionEU = (global::GaltaVia.Data.Structure.NutritionEU)sendData;
			// For example, a LastUploadNo of 7 makes this request ask for record 8.
			nutritionEU.nNo = (uint)(num + 1);
            // Sub data 251 is one of the two values that make Make4Upload emit the R31F02 command
            // instead of R30F02.
            nutritionEU.SetSubData(251);
		}

		/// <summary>
		/// Swaps states for 2002 mode: -99 and -82, which Interprete4Upload produces from reply
		/// codes 153 and 130, become 1, and a normal 1 becomes -101. Every other state passes
		/// through unchanged.
		/// </summary>
		private static int ChangeStateForUploadAll(int nCommState)
		{
			int result = nCommState;
			bool flag = nCommState == -99 || nCommState == -82;
			if (flag)
			{
				result = 1;
			}
			else
			{
				bool flag2 = nCommState == 1;
				if (flag2)
				{
					result = -101;
				}
			}
			return result;
		}

		/// <summary>
		/// Serialises one record into a W30F02 write packet: a 16-byte ASCII header with the record
		/// number and body length, the body of tagged fields, then one BCC byte. A record number
		/// below 1 is rejected with nResult -1003 and a null return. On success nResult is 1.
		/// </summary>
		public static byte[] Make4Download(int nLanguage, global::Zaldetor.IConnect scaleConnect, global::GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			// The body is assembled in this fixed 4096-byte scratch area, and only the filled part
			// is copied out at the end.
			byte[] array3 = new byte[4096];
			string text = "";
			bool flag = scaleConnect.GetKind() == 1;
			if (flag)
			{
				((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
				text = ((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
			}
			else
			{
				bool flag2 = scaleConnect.GetKind() == 2;
				if (flag2)
				{
					((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
					text = ((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
				}
			}
			int num = 0;
			int num2 = 0;
			global::Zaldetor.VERSION.GetIntDataVer(text);
			global::Zaldetor.VERSION.GetStrFwVer(text);
			global::GaltaVia.Data.Structure.NutritionEU nutritionEU = (global::GaltaVia.Data.Structure.NutritionEU)sendData;
			bool flag3 = nutritionEU.nNo < 1u;
			if (flag3)
			{
				nResult = -1003;
				return array2;
			}
			// Each text field is written only when it is non-empty, as a tag, two hex digits of
			// the encoded byte length, a dot, then the bytes with no closing separator. For
			// example, a name of AB in a single-byte code page becomes D=02.AB.
			bool flag4 = !string.IsNullOrEmpty(nutritionEU.strName);
			if (flag4)
			{
				byte[] bufferAsCodePage = global::GaltaVia.Language.GetBufferAsCodePage(nutritionEU.strName, nLanguage);
				num = bufferAsCodePage.Length;
				// The length is counted after code page encoding, so a multi-byte code page gives
				// a byte count that can differ from the character count.
				array = global::GaltaVia.Language.GetBufferAsCodePage(string.Format("D={0:X2}.", num), nLanguage);
				System.Buffer.BlockCopy(array, 0, array3, num2, array.Length);
				num2 += array.Length;
				System.Buffer.BlockCopy(bufferAsCodePage, 0, array3, num2, num);
				num2 += num;
			}
			bool flag5 = !string.IsNullOrEmpty(nutritionEU.strServingSize);
			if (flag5)
			{
				byte[] bufferAsCodePage2 = global::GaltaVia.Language.GetBufferAsCodePage(nutritionEU.strServingSize, nLanguage);
				num = bufferAsCodePage2.Length;
				array = global::GaltaVia.Language.GetBufferAsCodePage(string.Format("S={0:X2}.", num), nLanguage);
				System.Buffer.BlockCopy(array, 0, array3, num2, array.Length);
				num2 += array.Length;
				System.Buffer.BlockCopy(bufferAsCodePage2, 0, array3, num2, num);
				num2 += num;
			}
			bool flag6 = !string.IsNullOrEmpty(nutritionEU.strServingPer);
			if (flag6)
			{
				byte[] bufferAsCodePage3 = global::GaltaVia.Language.GetBufferAsCodePage(nutritionEU.strServingPer, nLanguage);
				num = bufferAsCodePage3.Length;
				array = global::GaltaVia.Language.GetBufferAsCodePage(string.Format("P={0:X2}.", num), nLanguage);
				System.Buffer.BlockCopy(array, 0, array3, num2, array.Length);
				num2 += array.Length;
				System.Buffer.BlockCopy(bufferAsCodePage3, 0, array3, num2, num);
				num2 += num;
			}
			// The type is always written, even when every text field was skipped, so the body is
			// never empty.
			array = global::GaltaVia.Language.GetBufferAsCodePage(string.Format("T={0:X2}.", nutritionEU.nType), nLanguage);
			System.Buffer.BlockCopy(array, 0, array3, num2, array.Length);
			num2 += array.Length;
			// Main version 131 and above expects 42 value slots, where slots 00 to 02 carry
			// serving unit, serving size and base size and the 39 array values start at slot 03.
			// Older versions get 39 slots holding only the array values from slot 00.
			bool flag7 = global::Zaldetor.VERSION.GetIntMainVer(text) >= 131;
			if (flag7)
			{
				array = global::GaltaVia.Language.GetBufferAsCodePage(string.Format("Z=00:{0:X8}.Z=01:{1:X8}.Z=02:{2:X8}.Z=03:{3:X8}.Z=04:{4:X8}.Z=05:{5:X8}.Z=06:{6:X8}.Z=07:{7:X8}.Z=08:{8:X8}.Z=09:{9:X8}.Z=0A:{10:X8}.Z=0B:{11:X8}.Z=0C:{12:X8}.Z=0D:{13:X8}.Z=0E:{14:X8}.Z=0F:{15:X8}.Z=10:{16:X8}.Z=11:{17:X8}.Z=12:{18:X8}.Z=13:{19:X8}.Z=14:{20:X8}.Z=15:{21:X8}.Z=16:{22:X8}.Z=17:{23:X8}.Z=18:{24:X8}.Z=19:{25:X8}.Z=1A:{26:X8}.Z=1B:{27:X8}.Z=1C:{28:X8}.Z=1D:{29:X8}.Z=1E:{30:X8}.Z=1F:{31:X8}.Z=20:{32:X8}.Z=21:{33:X8}.Z=22:{34:X8}.Z=23:{35:X8}.Z=24:{36:X8}.Z=25:{37:X8}.Z=26:{38:X8}.Z=27:{39:X8}.Z=28:{40:X8}.Z=29:{41:X8}.", new object[]
				{
					nutritionEU.nServingUnit,
					nutritionEU.nServingSize,
					nutritionEU.nBaseSize,
					nutritionEU.arrValue[0],
					nutritionEU.arrValue[1],
					nutritionEU.arrValue[2],
					nutritionEU.arrValue[3],
					nutritionEU.arrValue[4],
					nutritionEU.arrValue[5],
					nutritionEU.arrValue[6],
					nutritionEU.arrValue[7],
					nutritionEU.arrValue[8],
					nutritionEU.arrValue[9],
					nutritionEU.arrValue[10],
					nutritionEU.arrValue[11],
					nutritionEU.arrValue[12],
					nutritionEU.arrValue[13],
					nutritionEU.arrValue[14],
					nutritionEU.arrValue[15],
					nutritionEU.arrValue[16],
					nutritionEU.arrValue[17],
					nutritionEU.arrValue[18],
					nutritionEU.arrValue[19],
					nutritionEU.arrValue[20],
					nutritionEU.arrValue[21],
					nutritionEU.arrValue[22],
					nutritionEU.arrValue[23],
					nutritionEU.arrValue[24],
					nutritionEU.arrValue[25],
					nutritionEU.arrValue[26],
					nutritionEU.arrValue[27],
					nutritionEU.arrValue[28],
					nutritionEU.arrValue[29],
					nutritionEU.arrValue[30],
					nutritionEU.arrValue[31],
					nutritionEU.arrValue[32],
					nutritionEU.arrValue[33],
					nutritionEU.arrValue[34],
					nutritionEU.arrValue[35],
					nutritionEU.arrValue[36],
					nutritionEU.arrValue[37],
					nutritionEU.arrValue[38]
				}), nLanguage);
				// Each slot is Z=, a two-digit hex slot index, a colon, eight hex digits and a
				// dot. For example, the value 30 in slot 05 is written as Z=05:0000001E.
				System.Buffer.BlockCopy(array, 0, array3, num2, array.Length);
				num2 += array.Length;
			}
			else
			{
				// In this older layout arrValue[k] sits in slot k, so slot numbers here are three
				// lower than in the newer layout for the same value.
				array = global::GaltaVia.Language.GetBufferAsCodePage(string.Format("Z=00:{0:X8}.Z=01:{1:X8}.Z=02:{2:X8}.Z=03:{3:X8}.Z=04:{4:X8}.Z=05:{5:X8}.Z=06:{6:X8}.Z=07:{7:X8}.Z=08:{8:X8}.Z=09:{9:X8}.Z=0A:{10:X8}.Z=0B:{11:X8}.Z=0C:{12:X8}.Z=0D:{13:X8}.Z=0E:{14:X8}.Z=0F:{15:X8}.Z=10:{16:X8}.Z=11:{17:X8}.Z=12:{18:X8}.Z=13:{19:X8}.Z=14:{20:X8}.Z=15:{21:X8}.Z=16:{22:X8}.Z=17:{23:X8}.Z=18:{24:X8}.Z=19:{25:X8}.Z=1A:{26:X8}.Z=1B:{27:X8}.Z=1C:{28:X8}.Z=1D:{29:X8}.Z=1E:{30:X8}.Z=1F:{31:X8}.Z=20:{32:X8}.Z=21:{33:X8}.Z=22:{34:X8}.Z=23:{35:X8}.Z=24:{36:X8}.Z=25:{37:X8}.Z=26:{38:X8}.", new object[]
				{
					nutritionEU.arrValue[0],
					nutritionEU.arrValue[1],
					nutritionEU.arrValue[2],
					nutritionEU.arrValue[3],
					nutritionEU.arrValue[4],
					nutritionEU.arrValue[5],
					nutritionEU.arrValue[6],
					nutritionEU.arrValue[7],
					nutritionEU.arrValue[8],
					nutritionEU.arrValue[9],
					nutritionEU.arrValue[10],
					nutritionEU.arrValue[11],
					nutritionEU.arrValue[12],
					nutritionEU.arrValue[13],
					nutritionEU.arrValue[14],
					nutritionEU.arrValue[15],
					nutritionEU.arrValue[16],
					nutritionEU.arrValue[17],
					nutritionEU.arrValue[18],
					nutritionEU.arrValue[19],
					nutritionEU.arrValue[20],
					nutritionEU.arrValue[21],
					nutritionEU.arrValue[22],
					nutritionEU.arrValue[23],
					nutritionEU.arrValue[24],
					nutritionEU.arrValue[25],
					nutritionEU.arrValue[26],
					nutritionEU.arrValue[27],
					nutritionEU.arrValue[28],
					nutritionEU.arrValue[29],
					nutritionEU.arrValue[30],
					nutritionEU.arrValue[31],
					nutritionEU.arrValue[32],
					nutritionEU.arrValue[33],
					nutritionEU.arrValue[34],
					nutritionEU.arrValue[35],
					nutritionEU.arrValue[36],
					nutritionEU.arrValue[37],
					nutritionEU.arrValue[38]
				}), nLanguage);
				System.Buffer.BlockCopy(array, 0, array3, num2, array.Length);
				num2 += array.Length;
			}
			// num is fixed to the body length before the checksum byte is added. The BCC therefore
			// covers only the body, and the header's L field counts the body without the checksum.
			num = num2;
			array3[num2] = global::Zaldetor.CHECKSUM.GetBcc(array3, 0, num);
			num2++;
			// The header is always 16 characters while nNo fits in four hex digits and the length
			// in three. For example, record 1 with a 0x2A-byte body gives W30F02,0001L02A:
			// followed by 43 bytes of body plus BCC.
			string s = string.Format("W30F02,{0:X4}L{1:X3}:", nutritionEU.nNo, num);
			num = num2;
			num2 = 0;
			array = global::GaltaVia.Language.GetBufferAsCodePage(s, nLanguage);
			bool flag8 = array2 == null;
			if (flag8)
			{
				// array2 is still null at this point, so the packet is sized to the header length
				// plus the body and its checksum byte.
				array2 = new byte[num + array.Length];
			}
			System.Buffer.BlockCopy(array, 0, array2, num2, array.Length);
			num2 += array.Length;
			System.Buffer.BlockCopy(array3, 0, array2, num2, num);
			num2 += num;
			nResult = 1;
			return array2;
		}

		/// <summary>
		/// Builds a read request carrying nNo as four hex digits and ending in a line feed. A
		/// number below 1 gives nResult -1003 and a null return.
		/// </summary>
		public static byte[] Make4Upload(int nLanguage, global::Zaldetor.IConnect scaleConnect, global::GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			string text = "";
			bool flag = scaleConnect.GetKind() == 1;
			if (flag)
			{
				((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
				text = ((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
			}
			else
			{
				bool flag2 = scaleConnect.GetKind() == 2;
				if (flag2)
				{
					((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
					text = ((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
				}
			}
			int num = 0;
			global::Zaldetor.VERSION.GetNation(text);
			global::Zaldetor.VERSION.GetIntDataVer(text);
			global::Zaldetor.VERSION.GetIntMainVer(text);
			global::GaltaVia.Data.Structure.NutritionEU nutritionEU = (global::GaltaVia.Data.Structure.NutritionEU)sendData;
			bool flag3 = nutritionEU.nNo < 1u;
			if (flag3)
			{
				nResult = -1003;
				return array;
			}
			int subData = nutritionEU.GetSubData();
			// Sub data 121 or 251 selects the R31F02 command, and every other value selects
			// R30F02. SetNextUploadNo sets 251, so 2002 mode always uses R31F02.
			bool flag4 = subData == 121 || subData == 251;
			if (flag4)
			{
				array2 = global::GaltaVia.Language.GetBufferAsCodePage(string.Format("R31F02,{0:X4}", nutritionEU.nNo), nLanguage);
			}
			else
			{
				array2 = global::GaltaVia.Language.GetBufferAsCodePage(string.Format("R30F02,{0:X4}", nutritionEU.nNo), nLanguage);
			}
			array = new byte[array2.Length + 1];
			System.Buffer.BlockCopy(array2, 0, array, num, array2.Length);
			// Byte 10 is a line feed and ends the command.
			array[array2.Length] = 10;
			bool flag5 = array.Length != 0;
			if (flag5)
			{
				nResult = 1;
			}
			else
			{
				nResult = 0;
			}
			return array;
		}

		public static byte[] Make4UploadOne(int nLanguage, global::Zaldetor.IConnect scaleConnect, global::GaltaVia.Data.IData sendData, ref int nResult)
		{
			return null;
		}

		public static byte[] Make4Delete(int nLanguage, global::Zaldetor.IConnect scaleConnect, global::GaltaVia.Data.IData sendData, ref int nResult)
		{
			return null;
		}

		/// <summary>
		/// Sends C41F31,02 followed by nNo as four hex digits and a line feed. It rejects numbers
		/// below 1 with -1003, as the other builders do.
		/// </summary>
		public static byte[] Make4DeleteOne(int nLanguage, global::Zaldetor.IConnect scaleConnect, global::GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			string text = "";
			bool flag = scaleConnect.GetKind() == 1;
			if (flag)
			{
				((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
				text = ((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
			}
			else
			{
				bool flag2 = scaleConnect.GetKind() == 2;
				if (flag2)
				{
					((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
					text = ((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
				}
			}
			int num = 0;
			global::Zaldetor.VERSION.GetNation(text);
			global::Zaldetor.VERSION.GetIntDataVer(text);
			global::Zaldetor.VERSION.GetIntMainVer(text);
			global::GaltaVia.Data.Structure.NutritionEU nutritionEU = (global::GaltaVia.Data.Structure.NutritionEU)sendData;
			bool flag3 = nutritionEU.nNo < 1u;
			if (flag3)
			{
				nResult = -1003;
				return array;
			}
			array2 = global::GaltaVia.Language.GetBufferAsCodePage(string.Format("C41F31,02{0:X4}", nutritionEU.nNo), nLanguage);
			array = new byte[array2.Length + 1];
			System.Buffer.BlockCopy(array2, 0, array, num, array2.Length);
			array[array2.Length] = 10;
			bool flag4 = array.Length != 0;
			if (flag4)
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
		/// Unlike the single-record command, this one takes no record number from sendData, so
		/// sendData is never read and no -1003 check applies.
		/// </summary>
		public static byte[] Make4DeleteAll(int nLanguage, global::Zaldetor.IConnect scaleConnect, global::GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] array = null;
			byte[] array2 = null;
			string text = "";
			bool flag = scaleConnect.GetKind() == 1;
			if (flag)
			{
				((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
				text = ((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
			}
			else
			{
				bool flag2 = scaleConnect.GetKind() == 2;
				if (flag2)
				{
					((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
					text = ((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
				}
			}
			int num = 0;
			global::Zaldetor.VERSION.GetNation(text);
			global::Zaldetor.VERSION.GetIntDataVer(text);
			global::Zaldetor.VERSION.GetIntMainVer(text);
			array2 = global::GaltaVia.Language.GetBufferAsCodePage(string.Format("C41F30,02", new object[0]), nLanguage);
			array = new byte[array2.Length + 1];
			System.Buffer.BlockCopy(array2, 0, array, num, array2.Length);
			array[array2.Length] = 10;
			bool flag3 = array.Length != 0;
			if (flag3)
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
		/// Parses the scale's answer to a write packet into a reply code only. The returned
		/// structure is always a fresh, unfilled one. The code is taken from the accumulated device
		/// buffer, not from btNowBuffer, once CheckRecvPacket says the frame is complete.
		/// </summary>
		public static global::GaltaVia.Data.IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref global::Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			global::GaltaVia.Data.Structure.NutritionEU nutritionEU = new global::GaltaVia.Data.Structure.NutritionEU();
			// An empty chunk sets state -97 and returns without touching nResult or the receive
			// buffer.
			bool flag = btNowBuffer == null || nNowSize == 0;
			global::GaltaVia.Data.Structure.NutritionEU result;
			if (flag)
			{
				nCommState = -97;
				result = nutritionEU;
			}
			else
			{
				// A result other than 1 means the frame is partial (8) or was discarded (0). That
				// value is passed back in nResult with nCommState unchanged, so the caller keeps
				// feeding chunks.
				nResult = NutritionEU.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
				bool flag2 = nResult != 1;
				if (flag2)
				{
					result = nutritionEU;
				}
				else
				{
					byte[] array = null;
					int num = 0;
					bool flag3 = scaleConnect.GetKind() == 1;
					if (flag3)
					{
						num = ((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize;
						array = ((global::GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
					}
					else
					{
						bool flag4 = scaleConnect.GetKind() == 2;
						if (flag4)
						{
							num = ((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize;
							array = ((global::GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
						}
					}
					int num2 = 0;
					byte[] array2 = null;
					int num3 = 0;
					// GetDataPosition gives the index of the reply's code byte. If it is past the
					// data, nResult stays 1 from CheckRecvPacket and nCommState is not changed.
					int num4 = RecvHandler.GetDataPosition(array, num);
					bool flag5 = num4 < num;
					if (flag5)
					{
						// Byte 79 (O) must be followed by four hex digits inside the received
						// size. For example, O0001 gives state 1, O0082 is 130 and maps to -82,
						// O0099 is 153 and maps to -89, and any other value is passed through as
						// is.
						bool flag6 = array[num4] == 79 && NutritionEU.IsInRange(num4 + 1, 4, num);
						if (flag6)
						{
							num4++;
							num2 = 4;
							array2 = new byte[num2];
							System.Buffer.BlockCopy(array, num4, array2, 0, num2);
							// Characters that are not hex digits make Convert.ToInt32 throw a
							// FormatException, and nothing in this method catches it.
							num3 = System.Convert.ToInt32(global::GaltaVia.Language.GetStringOfBuffer(array2), 16);
							bool flag7 = num3 == 1;
							if (flag7)
							{
								nCommState = 1;
							}
							else
							{
								bool flag8 = num3 == 130;
								if (flag8)
								{
									nCommState = -82;
								}
								else
								{
									bool flag9 = num3 == 153;
									if (flag9)
									{
										nCommState = -89;
									}
									else
									{
										nCommState = num3;
									}
								}
							}
						}
						else
						{
							// Byte 69 (E) is followed by a two-hex-digit code. Code 151 maps to
							// -97 and 254 to -254, and every other value is passed through as is.
							bool flag10 = array[num4] == 69 && NutritionEU.IsInRange(num4 + 1, 2, num);
							if (flag10)
							{
								num4++;
								num2 = 2;
								array2 = new byte[num2];
								System.Buffer.BlockCopy(array, num4, array2, 0, num2);
								num3 = System.Convert.ToInt32(global::GaltaVia.Language.GetStringOfBuffer(array2), 16);
								bool flag11 = num3 == 151;
								if (flag11)
								{
									nCommState = -97;
								}
								else
								{
									bool flag12 = num3 == 254;
									if (flag12)
									{
										nCommState = -254;
									}
									else
									{
										nCommState = num3;
									}
								}
							}
							else
							{
								// A code byte that is neither form, or that is too short for its
								// digits, is reported as -97.
								nCommState = -97;
							}
						}
						nResult = 1;
					}
					result = nutritionEU;
				}
			}
			return result;
		}

		/// <summary>
		/// Decodes a record sent back by the scale. A reply starting with W carries the fields, and
		/// one starting with R carries only a two-hex-digit status. Each record's number is stored
		/// in the device's LastUploadNo, which drives the next 2002 request.
		/// </summary>
		public static global::GaltaVia.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref global::Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			int i = 0;
            global::GaltaVia.Data.Structure.NutritionEU nutritionEU = new global::GaltaVia.Data.Structure.NutritionEU();
			byte[] array = null;
			string text = "";
			string text2 = "";
			nResult = NutritionEU.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			bool flag = nResult != 1;
			global::GaltaVia.Data.Structure.NutritionEU result;
			if (flag)
			{
				result = nutritionEU;
			}
			else
			{
				byte[] array2 = null;
				int cursize = 0;
				bool flag2 = scaleConnect.GetKind() == 1;
				if (flag2)
				{
					cursize = ((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize;
					array2 = ((global::GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
				}
				else
				{
					bool flag3 = scaleConnect.GetKind() == 2;
					if (flag3)
					{
						cursize =  ((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize;
						array2 =  ((global::GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
					}
				}
				bool flag4 = scaleConnect.GetKind() == 1;
				if (flag4)
				{
					text2 = ((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
				}
				else
				{
					bool flag5 = scaleConnect.GetKind() == 2;
					if (flag5)
					{
						text2 = ((global::GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
					}
				}
				int num = 0;
				int num2 = 0;
				int num3 = 0;
				int num4 = 0;
				int num5 = 0;
				global::Zaldetor.VERSION.GetNation(text2);
				global::Zaldetor.VERSION.GetIntDataVer(text2);
				// Only the main version affects parsing: it decides how Z slot indices map to the
				// structure's fields.
				int intMainVer = global::Zaldetor.VERSION.GetIntMainVer(text2);
				int num6 = 0;
				bool flagOverrun = false;
				// Byte 87 (W) starts a data frame. The parse starts at index 1, because the loop
				// advances the index before looking at a byte.
				bool flag6 = array2[num2] == 87;
				if (flag6)
				{
					// num5 counts how far the parse has reached: 0 is the record number, 1 the
					// length, 2 the D field, 3 T, 4 S, 5 P, 6 to 47 the Z slots, and 48 the end of
					// the record. A stage moves on only when its tag is found at the current
					// index, so fields must arrive in this order. Each stage scans forward one
					// byte per pass until its tag appears.
					while (num2 < cursize)
					{
						num2++;
						bool flag7 = num5 == 0;
						if (flag7)
						{
							// A comma (44) starts the record number. The index is stepped past it
							// and the first digit is appended in the same pass.
							bool flag8 = array2[num2] == 44;
							if (flag8)
							{
								i = 1;
								text = "";
								num2++;
							}
							else
							{
								bool flag9 = array2[num2] == 76;
								if (flag9)
								{
									i = 0;
									num5++;
								}
							}
							bool flag10 = i == 1;
							if (flag10)
							{
								text += System.Convert.ToChar(array2[num2]).ToString();
							}
							// The L (76) that ends the number moves the stage to 1, so the hex
							// digits collected so far become nNo. For example, 0008 gives record
							// 8.
							bool flag11 = num5 == 1;
							if (flag11)
							{
								nutritionEU.nNo = System.Convert.ToUInt32(text, 16);
								bool flag12 = scaleConnect.GetKind() == 1;
								if (flag12)
								{
									((global::GaltaViaDevice)scaleConnect).LastUploadNo =(int) nutritionEU.nNo;
								}
								else
								{
									bool flag13 = scaleConnect.GetKind() == 2;
									if (flag13)
									{
										((global::GaltaViaDevice)scaleConnect).LastUploadNo =(int) nutritionEU.nNo;
									}
								}
							}
						}
						bool flag14 = num5 == 1;
						if (flag14)
						{
							// The length between L and the colon (58) is parsed but its value is
							// not kept. CheckRecvPacket already sized the frame from the header.
							bool flag15 = array2[num2] == 76;
							if (flag15)
							{
								i = 1;
								text = "";
								num2++;
							}
							else
							{
								bool flag16 = array2[num2] == 58;
								if (flag16)
								{
									i = 0;
									num5++;
								}
							}
							bool flag17 = i == 1;
							if (flag17)
							{
								text += System.Convert.ToChar(array2[num2]).ToString();
							}
							bool flag18 = num5 == 2;
							if (flag18)
							{
								System.Convert.ToUInt16(text, 16);
							}
						}
						bool flag19 = num5 == 2;
						if (flag19)
						{
							bool flag20 = array2[num2] == 58;
							if (flag20)
							{
								text = "";
								num2++;
							}
							// After the colon, D= (68, 61) must follow. The two hex digits after
							// the tag give the name's byte length, and the 3 skipped after them
							// cover those digits plus the dot.
							bool flag21 = array2[num2] == 68 && array2[num2 + 1] == 61;
							if (flag21)
							{
								num = 2;
								num2 += 2;
								if (!NutritionEU.IsInRange(num2, num, cursize))
								{
									flagOverrun = true;
									break;
								}
								array = new byte[num];
								System.Buffer.BlockCopy(array2, num2, array, 0, num);
								text = global::GaltaVia.Language.GetStringOfBuffer(array);
								num4 = System.Convert.ToInt32(text, 16);
								num2 += 3;
								// IsInRange stops any length read from the reply from running past
								// the received data. A failure ends the parse with the fields
								// filled so far and state -97.
								if (!NutritionEU.IsInRange(num2, num4, cursize))
								{
									flagOverrun = true;
									break;
								}
								array = new byte[num4];
								System.Buffer.BlockCopy(array2, num2, array, 0, num4);
								text = global::GaltaVia.Language.GetStringOfBuffer(array);
								nutritionEU.strName = text;
								num2 += num4;
								num5++;
							}
						}
						// T= takes a fixed two-hex-digit type. The index then sits on the dot,
						// which the next pass's increment skips.
						bool flag22 = num5 == 3 && array2[num2] == 84 && array2[num2 + 1] == 61;
						if (flag22)
						{
							num = 2;
							num2 += 2;
							if (!NutritionEU.IsInRange(num2, num, cursize))
							{
								flagOverrun = true;
								break;
							}
							array = new byte[num];
							System.Buffer.BlockCopy(array2, num2, array, 0, num);
							text = global::GaltaVia.Language.GetStringOfBuffer(array);
							nutritionEU.nType = System.Convert.ToUInt16(text, 16);
							num2 += num;
							num5++;
						}
						// S= uses the same length-prefixed form as D=, for the serving size text.
						bool flag23 = num5 == 4 && array2[num2] == 83 && array2[num2 + 1] == 61;
						if (flag23)
						{
							num = 2;
							num2 += 2;
							if (!NutritionEU.IsInRange(num2, num, cursize))
							{
								flagOverrun = true;
								break;
							}
							array = new byte[num];
							System.Buffer.BlockCopy(array2, num2, array, 0, num);
							text = global::GaltaVia.Language.GetStringOfBuffer(array);
							num4 = System.Convert.ToInt32(text, 16);
							num2 += 3;
							if (!NutritionEU.IsInRange(num2, num4, cursize))
							{
								flagOverrun = true;
								break;
							}
							array = new byte[num4];
							System.Buffer.BlockCopy(array2, num2, array, 0, num4);
							text = global::GaltaVia.Language.GetStringOfBuffer(array);
							nutritionEU.strServingSize = text;
							num2 += num4;
							num5++;
						}
						// P= uses the same length-prefixed form as D=, for the serving per text.
						bool flag24 = num5 == 5 && array2[num2] == 80 && array2[num2 + 1] == 61;
						if (flag24)
						{
							num = 2;
							num2 += 2;
							if (!NutritionEU.IsInRange(num2, num, cursize))
							{
								flagOverrun = true;
								break;
							}
							array = new byte[num];
							System.Buffer.BlockCopy(array2, num2, array, 0, num);
							text = global::GaltaVia.Language.GetStringOfBuffer(array);
							num4 = System.Convert.ToInt32(text, 16);
							num2 += 3;
							if (!NutritionEU.IsInRange(num2, num4, cursize))
							{
								flagOverrun = true;
								break;
							}
							array = new byte[num4];
							System.Buffer.BlockCopy(array2, num2, array, 0, num4);
							text = global::GaltaVia.Language.GetStringOfBuffer(array);
							nutritionEU.strServingPer = text;
							num2 += num4;
							num5++;
						}
						// Up to 42 Z entries are taken, at stages 6 to 47. Each one reads a
						// two-hex-digit slot index, skips the index and colon, and then reads the
						// value.
						bool flag25 = num5 >= 6 && num5 <= 47 && array2[num2] == 90 && array2[num2 + 1] == 61;
						if (flag25)
						{
							num = 2;
							num2 += 2;
							if (!NutritionEU.IsInRange(num2, num, cursize))
							{
								flagOverrun = true;
								break;
							}
							array = new byte[num];
							System.Buffer.BlockCopy(array2, num2, array, 0, num);
							text = global::GaltaVia.Language.GetStringOfBuffer(array);
							num3 = System.Convert.ToInt32(text, 16);
							num2 += 3;
							if (!NutritionEU.IsInRange(num2, 5, cursize))
							{
								flagOverrun = true;
								break;
							}
							int num7;
							// The value width comes from the data: a dot (46) four bytes after the
							// colon means a 4-digit value, and otherwise 8 digits are read. At
							// least five bytes must remain before that byte is looked at.
							bool flag26 = array2[num2 + 4] == 46;
							if (flag26)
							{
								num7 = 4;
							}
							else
							{
								num7 = 8;
							}
							if (!NutritionEU.IsInRange(num2, num7, cursize))
							{
								flagOverrun = true;
								break;
							}
							array = new byte[num7];
							System.Buffer.BlockCopy(array2, num2, array, 0, num7);
							text = global::GaltaVia.Language.GetStringOfBuffer(array);
							// Before main version 131, slot k fills arrValue[k] for k from 0 to
							// 40. From 131 on, slots 0 to 2 fill the serving unit, serving size
							// and base size, and slot k from 3 to 41 fills arrValue[k-3]. For
							// example, slot 05 goes to arrValue[2]. A slot outside these ranges is
							// skipped but still consumes its field.
							bool flag27 = intMainVer < 131;
							if (flag27)
							{
								bool flag28 = num3 >= 0 && num3 < 41;
								if (flag28)
								{
									nutritionEU.arrValue[num3] = System.Convert.ToUInt32(text, 16);
								}
							}
							else
							{
								bool flag29 = num3 >= 0 && num3 < 3;
								if (flag29)
								{
									bool flag30 = num3 == 0;
									if (flag30)
									{
										nutritionEU.nServingUnit = System.Convert.ToUInt32(text, 16);
									}
									else
									{
										bool flag31 = num3 == 1;
										if (flag31)
										{
											nutritionEU.nServingSize = System.Convert.ToUInt32(text, 16);
										}
										else
										{
											bool flag32 = num3 == 2;
											if (flag32)
											{
												nutritionEU.nBaseSize = System.Convert.ToUInt32(text, 16);
											}
										}
									}
								}
								else
								{
									bool flag33 = num3 >= 3 && num3 < 42;
									if (flag33)
									{
										nutritionEU.arrValue[num3 - 3] = System.Convert.ToUInt32(text, 16);
									}
								}
							}
							num2 += num7;
							num5++;
						}
						// Stage 48 is reached only after 42 Z entries. An R (82) then ends the
						// parse.
						bool flag34 = num5 == 48;
						if (flag34)
						{
							bool flag35 = array2[num2] == 82;
							if (flag35)
							{
								break;
							}
							bool flag36 = array2[num2] == 87;
							if (flag36)
							{
								// Another W means a further record follows. Stepping back one byte
								// lets the next pass's increment land on that W, and the stage
								// restarts at 0, so later records overwrite the structure's fields
								// and LastUploadNo.
								num2--;
								num5 = 0;
							}
						}
					}
					// Running out of data without an overrun still counts as success, with
					// whatever fields were found.
					nCommState = flagOverrun ? -97 : 1;
				}
				else
				{
					// An R reply holds no record. nNo is set to 0, and the two hex digits after
					// the code position become the state: 130 maps to -82, 153 maps to -99, and
					// anything else is passed through.
					bool flag37 = array2[num2] == 82;
					if (flag37)
					{
						int num8 = RecvHandler.GetDataPosition(array2, cursize);
						nutritionEU.nNo = 0u;
						num8++;
						num = 2;
						if (!NutritionEU.IsInRange(num8, num, cursize))
						{
							nCommState = -97;
							nResult = 1;
							return nutritionEU;
						}
						array = new byte[num];
						System.Buffer.BlockCopy(array2, num8, array, 0, num);
						text = global::GaltaVia.Language.GetStringOfBuffer(array);
						num6 = System.Convert.ToInt32(text, 16);
						bool flag38 = num6 == 130;
						if (flag38)
						{
							nCommState = -82;
						}
						else
						{
							bool flag39 = num6 == 153;
							if (flag39)
							{
								nCommState = -99;
							}
							else
							{
								nCommState = num6;
							}
						}
					}
					else
					{
						// A frame starting with neither W nor R is reported as -97.
						nCommState = -97;
					}
				}
				nResult = 1;
				result = nutritionEU;
			}
			return result;
		}

		/// <summary>
		/// Parses the answer to a single-record command. A reply whose code byte is not E (69) is
		/// success: the reply's first line is kept in strName and the state is 1. An E reply gives
		/// a two-hex-digit error code mapped as in the upload parser, and nNo is reset to 0.
		/// </summary>
		public static global::GaltaVia.Data.IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref global::Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			global::GaltaVia.Data.Structure.NutritionEU nutritionEU = new global::GaltaVia.Data.Structure.NutritionEU();
			nResult = NutritionEU.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			bool flag = nResult != 1;
			global::GaltaVia.Data.Structure.NutritionEU result;
			if (flag)
			{
				result = nutritionEU;
			}
			else
			{
				byte[] array = null;
				int cursize = 0;
				bool flag2 = scaleConnect.GetKind() == 1;
				if (flag2)
				{
					cursize = ((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize;
					array = ((global::GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
				}
				else
				{
					bool flag3 = scaleConnect.GetKind() == 2;
					if (flag3)
					{
						cursize =((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize;
						array =((global::GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
					}
				}
				bool flag4 = array == null || cursize == 0;
				if (flag4)
				{
					nCommState = -97;
					result = nutritionEU;
				}
				else
				{
					int num = 0;
					byte[] array2 = null;
					int num2 = 0;
					string text = "";
					int num3 = 0;
					// The first line is copied byte by byte from GetStartPosition up to the line
					// feed (10) or the end of the data, before the code byte is examined.
					int num4 = RecvHandler.GetStartPosition(array, cursize);
					while (num4 + num3 < cursize && array[num4 + num3] != 10)
					{
						text += ((char)array[num4 + num3]).ToString();
						num3++;
					}
					int num5 = RecvHandler.GetDataPosition(array, cursize);
					bool flag5 = num5 < cursize;
					if (flag5)
					{
						bool flag6 = array[num5] != 69;
						if (flag6)
						{
							nutritionEU.strName = text;
							nCommState = 1;
						}
						else
						{
							num5++;
							num = 2;
							if (!NutritionEU.IsInRange(num5, num, cursize))
							{
								nCommState = -97;
								nResult = 1;
								return nutritionEU;
							}
							array2 = new byte[num];
							System.Buffer.BlockCopy(array, num5, array2, 0, num);
							num2 = System.Convert.ToInt32(global::GaltaVia.Language.GetStringOfBuffer(array2), 16);
							bool flag7 = num2 == 130;
							if (flag7)
							{
								nCommState = -82;
							}
							else
							{
								bool flag8 = num2 == 153;
								if (flag8)
								{
									nCommState = -99;
								}
								else
								{
									nCommState = num2;
								}
							}
							nutritionEU.nNo = 0u;
						}
						// nResult is set to 1 here only when the code position lies inside the
						// data. Otherwise it keeps CheckRecvPacket's 1 with nCommState unchanged.
						nResult = 1;
					}
					result = nutritionEU;
				}
			}
			return result;
		}

		/// <summary>
		/// Handles the answer to the command without a record number in the same way as
		/// Interprete4Delete. The one difference is that an E reply leaves nNo as constructed
		/// instead of setting it to 0.
		/// </summary>
		public static global::GaltaVia.Data.IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref global::Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			global::GaltaVia.Data.Structure.NutritionEU nutritionEU = new global::GaltaVia.Data.Structure.NutritionEU();
			nResult = NutritionEU.CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			bool flag = nResult != 1;
			global::GaltaVia.Data.Structure.NutritionEU result;
			if (flag)
			{
				result = nutritionEU;
			}
			else
			{
				byte[] array = null;
				int cursize = 0;
				bool flag2 = scaleConnect.GetKind() == 1;
				if (flag2)
				{
					cursize =((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize;
					array =((global::GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
				}
				else
				{
					bool flag3 = scaleConnect.GetKind() == 2;
					if (flag3)
					{
						cursize = ((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize;
						array = ((global::GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
					}
				}
				bool flag4 = array == null || cursize == 0;
				if (flag4)
				{
					nCommState = -97;
					result = nutritionEU;
				}
				else
				{
					int num = 0;
					byte[] array2 = null;
					int num2 = 0;
					string text = "";
					int num3 = 0;
					int num4 = RecvHandler.GetStartPosition(array, cursize);
					while (num4 + num3 < cursize && array[num4 + num3] != 10)
					{
						text += ((char)array[num4 + num3]).ToString();
						num3++;
					}
					int num5 = RecvHandler.GetDataPosition(array, cursize);
					bool flag5 = num5 < cursize;
					if (flag5)
					{
						bool flag6 = array[num5] != 69;
						if (flag6)
						{
							nutritionEU.strName = text;
							nCommState = 1;
						}
						else
						{
							num5++;
							num = 2;
							if (!NutritionEU.IsInRange(num5, num, cursize))
							{
								nCommState = -97;
								nResult = 1;
								return nutritionEU;
							}
							array2 = new byte[num];
							System.Buffer.BlockCopy(array, num5, array2, 0, num);
							num2 = System.Convert.ToInt32(global::GaltaVia.Language.GetStringOfBuffer(array2), 16);
							bool flag7 = num2 == 130;
							if (flag7)
							{
								nCommState = -82;
							}
							else
							{
								bool flag8 = num2 == 153;
								if (flag8)
								{
									nCommState = -99;
								}
								else
								{
									nCommState = num2;
								}
							}
						}
						nResult = 1;
					}
					result = nutritionEU;
				}
			}
			return result;
		}

		/// <summary>
		/// Appends one received chunk to the device's receive buffer and decides whether a whole
		/// frame is present. It returns 1 when complete, 8 when more data is needed or nothing
		/// arrived, and 0 when the buffer was cleared and both counters were reset to 0 because the
		/// chunk would not fit or the first byte is not a valid frame start. Callers must go
		/// through this first, because the parsers read the device buffer and not the chunk.
		/// </summary>
		private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref global::Zaldetor.IConnect scaleConnect)
		{
			int result = 8;
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			byte[] array = null;
			bool flag = scaleConnect.GetKind() == 1;
			if (flag)
			{
				num = ((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize;
				num2 = ((global::GaltaViaDevice)scaleConnect).m_nRecvExpectSize;
				num3 = ((global::GaltaViaDevice)scaleConnect).WorkType;
				array = ((global::GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
			}
			else
			{
				bool flag2 = scaleConnect.GetKind() == 2;
				if (flag2)
				{
					num = ((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize;
					num2 = ((global::GaltaViaDevice)scaleConnect).m_nRecvExpectSize;
					num3 = ((global::GaltaViaDevice)scaleConnect).WorkType;
					array = ((global::GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
				}
			}
			int nStart = num > 0 ? num : 0;
			// nStart is the current fill level. A chunk longer than the free space left after it
			// clears the buffer rather than being truncated.
			bool flagOverflow = nRecvSize > 0 && nRecvSize > array.Length - nStart;
			if (flagOverflow)
			{
				System.Array.Clear(array, 0, array.Length);
				((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize = 0;
				((global::GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;
				return 0;
			}
			// With data already pending the chunk is appended, and otherwise it starts a fresh
			// frame at index 0 in a cleared buffer. An empty chunk returns 8 with no state
			// changed.
			bool flag3 = num > 0 && nRecvSize > 0;
			if (flag3)
			{
				System.Array.Copy(btRecvBuffer, 0, array, num, nRecvSize);
				num += nRecvSize;
			}
			else
			{
				bool flag4 = nRecvSize > 0;
				if (flag4)
				{
					System.Array.Clear(array, 0, array.Length);
					System.Array.Copy(btRecvBuffer, 0, array, 0, nRecvSize);
					num = nRecvSize;
				}
				else
				{
					return result;
				}
			}
			bool flag5 = scaleConnect.GetKind() == 1;
			if (flag5)
			{
				((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize = num;
			}
			else
			{
				bool flag6 = scaleConnect.GetKind() == 2;
				if (flag6)
				{
					((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize = num;
				}
			}
			// Upload replies are sized by length. A frame must start with W (87) or R (82), and
			// other first bytes discard everything received so far.
			bool flag7 = num3 == 2000 || num3 == 2001 || num3 == 2002;
			if (flag7)
			{
				bool flag8 = array[0] != 87 && array[0] != 82;
				if (flag8)
				{
					System.Array.Clear(array, 0, array.Length);
					((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize = 0;
					((global::GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;
					result = 0;
				}
				else
				{
					bool flag9 = array[0] == 87;
					if (flag9)
					{
						// The expected size is computed once, when 16 or more bytes have arrived,
						// from the four hex characters at offset 11 plus 17. For example, 0120
						// gives 288 + 17 = 305 bytes. The 17 equals the 16-byte header and one BCC
						// byte that Make4Download puts around its counted body.
						bool flag10 = num2 == 0 && num >= 16;
						if (flag10)
						{
							byte[] array2 = new byte[4];
							System.Buffer.BlockCopy(array, 11, array2, 0, 4);
							num2 = System.Convert.ToInt32(global::GaltaVia.Language.GetStringOfBuffer(array2), 16);
							num2 += 17;
							bool flag11 = scaleConnect.GetKind() == 1;
							if (flag11)
							{
								((global::GaltaViaDevice)scaleConnect).m_nRecvExpectSize = num2;
							}
							else
							{
								bool flag12 = scaleConnect.GetKind() == 2;
								if (flag12)
								{
									((global::GaltaViaDevice)scaleConnect).m_nRecvExpectSize = num2;
								}
							}
						}
					}
					else
					{
						bool flag13 = array[0] == 82;
						if (flag13)
						{
							// An R reply is complete at 8 bytes. This size is only kept locally
							// and is never stored on the device.
							num2 = 8;
						}
					}
					// Until the fill level reaches a known, non-zero expected size the result
					// stays 8, and the next chunk is appended.
					bool flag14 = num >= num2 && num2 > 0;
					if (flag14)
					{
						result = 1;
					}
				}
			}
			else
			{
				bool flag19 = num > 0;
				if (flag19)
				{
					// Other work types accept frames starting with ^ (94), C (67) or R (82) and
					// discard anything else.
					bool flag20 = array[0] != 94 && array[0] != 67 && array[0] != 82;
					if (flag20)
					{
						bool flag21 = scaleConnect.GetKind() == 1;
						if (flag21)
						{
							System.Array.Clear(array, 0, array.Length);
							((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize = 0;
							((global::GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;
						}
						else
						{
							bool flag22 = scaleConnect.GetKind() == 2;
							if (flag22)
							{
								System.Array.Clear(array, 0, array.Length);
								((global::GaltaViaDevice)scaleConnect).m_nRecvCurSize = 0;
								((global::GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;
							}
						}
						result = 0;
					}
					else
					{
						// These frames have no length field, so a frame counts as complete once
						// some colon (58) is followed by a byte that is not an ASCII letter or
						// digit, such as a line feed. For example, C...:O0001 followed by a line
						// feed completes on the line feed.
						for (int i = 0; i < num; i++)
						{
							bool flag23 = array[i] == 58;
							if (flag23)
							{
								for (i++; i < num; i++)
								{
									char c = (char)array[i];
									bool flag24 = (c < '0' || c > '9') && (c < 'a' || c > 'z') && (c < 'A' || c > 'Z');
									if (flag24)
									{
										result = 1;
										return result;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Checks that nCount bytes starting at nPos fit within nSize. The comparison nCount &lt;=
		/// nSize - nPos avoids the int overflow that nPos + nCount could cause. For example, (6, 2,
		/// 8) is true and (7, 2, 8) is false, and a zero count at nPos == nSize is true.
		/// </summary>
		private static bool IsInRange(int nPos, int nCount, int nSize)
		{
			return nPos >= 0 && nCount >= 0 && nPos <= nSize && nCount <= nSize - nPos;
		}
	}
}
