/*
 * Builds and parses the packets that move PLU records between this library and a scale, over
 * either an Ethernet client or a serial port. MakePacket and RecvPacket choose a builder or parser
 * from the connection's WorkType. Every step casts the IConnect to Ethernet.Client or Serial.Port
 * to read and write per-connection counters such as TotalSendCount, SendStep, SendCountInOneStep
 * and LastUploadNo, and the receive buffers. A download sends one W02 record first; when the
 * direct ingredient text or the direct nutrition data must follow, each later call sends one W46
 * or W47 packet until SendStep reaches TotalSendCount. An upload requests a record with R02 or
 * R13, then R46 blocks and an R47 nutrition request, and parses each reply into a Plu or a
 * Dt_nutrition. The static m_onDtNutri flag and the connection's TempData carry the record from
 * one of these calls to the next, so the calls for one PLU must run in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zaldetor;
using GaltaVia;
using Scale = GaltaVia;
using Ethernet = Zaldetor.Ethernet;
using Serial = Zaldetor.Serial;


namespace Cl5k
{
	/// <summary>
	/// CL5K Plu 
	/// </summary>
	public static class Plu
	{  
        #region variable

        /// <summary>
        /// Callback that supplies the direct nutrition text for a department and PLU number.
        /// Make4Download invokes it at the nutrition step, so it must be set through
        /// SetDtNutriReceiveDelegate before such a download runs; invoking a null delegate throws
        /// NullReferenceException.
        /// </summary>
        private static GaltaVia.DtNutriDataRecvFromDBDelegate dgtDtNutriDataReceiveFromDB;
        /// <summary>
        /// Static flag, shared by every connection, that holds 1 while a direct nutrition exchange
        /// is pending for the current PLU. Make4Download and MakeProtocol4UploadAll set it, and
        /// GetCommStepForUploadAll reads it to choose an R47 request. The end of a download, an R47
        /// request and the end of an upload-all clear it.
        /// </summary>
        private static int m_onDtNutri = 0;
		/// <summary>
		/// Version thresholds for the model gate in Make4Download and Interprete4Upload. A model in
		/// a family qualifies when its main version is above the family's threshold, or equal to it
		/// with a sub version of 8 or more.
		/// </summary>
		private const int SCALE_MAINVERSION_194 = 194 ;
        private const int SCALE_MAINVERSION_294 = 294 ;
        private const int SCALE_MAINVERSION_301 = 301 ;
        private const int SCALE_SUBVERSION_8 = 8 ;
        /// <summary>
        /// A scale that reports this data version passes that gate whatever its model.
        /// </summary>
        private const int SCALE_DATA_VERSION = 109 ;

		/// <summary>
		/// Upper bound in bytes for the whole encoded direct ingredient text; a longer encoding is
		/// cut to this size before it is split into chunks.
		/// </summary>
		private const int CL5X_DIRECTING_MAX_FULL =	2100; 		
		/// <summary>
		/// Bytes per direct ingredient chunk in W46 download packets. It is also the size above
		/// which an upload request advances the block counter.
		/// </summary>
		private const int CL5X_DIRECTING_MAX_ONLY_ING = 600;
		/// <summary>
		/// The remaining-part step allocates this size plus one byte and writes every byte of it,
		/// so a shorter remainder is followed by zero bytes.
		/// </summary>
		private const int CL5X_DIRECTING_MAX_ONLY_ING2 = 300;
		/// <summary>
		/// Cap applied when the direct ingredient text goes inline inside the W02 record, on scales
		/// that fail the split-send gate.
		/// </summary>
		private const int DIRECTING_LENGTH = 300;			
		private const int DIRECT_NUTRIFACT_USE_OFF = 0;
		private const int DIRECT_NUTRIFACT_USE_ON = 1;

		//comm step for plu
		private const int COMM_TYPE_PLU = 3000;
		//comm step for direct
		private const int COMM_TYPE_DIRECT_INGREIDENT = 3001;

		//comm step for direct
		private const int COMM_TYPE_DIRECT_NUTRIFACT = 3002;

		//comm step nex direct
		private const int COMM_TYPE_NEXT_DIRECT_NUTRIFACT = 3003;

		//comm step error
		private const int COMM_TYPE_ERROR = 3004;

		//step for direct ingredient
		private const int STEP_DIRECT_INGREDIENT = 4000;

		//step for direct ingredient remain
		private const int STEP_DIRECT_INGREDIENT_REMAIN = 4001;

		//step for nutrifacted direct 		
		private const int STEP_DIRECT_NUTRIFACT = 4002; 

		//comm step error
		private const int STEP_TYPE_ERROR = 4003;

		/// <summary>
		/// Current user level from LibConfig. An optional field is sent only when its schema level
		/// is above 0 and not above this value.
		/// </summary>
		private static int UserLevel
		{
			get { return LibConfig.Instance.UserLevel; }
		}
        #endregion

		/// <summary>
		/// Field schema of the PLU table, keyed by field id and fetched from LibConfig on every
		/// access. Make4Download writes no record for a field id that is missing from it.
		/// </summary>
		public static Dictionary<int, FieldInfo> PluSchema
		{
			get { return LibConfig.Instance.GetTableSchema(DBTable.Plu); }
		}

        /// <summary>
        /// Replaces any earlier callback. Because the field is static, the callback is shared by
        /// all connections.
        /// </summary>
        public static void SetDtNutriReceiveDelegate(Scale.DtNutriDataRecvFromDBDelegate dgtDtNutriDataReceive)
        {
            dgtDtNutriDataReceiveFromDB = dgtDtNutriDataReceive;
        }

		/// <summary>
		/// make packet for plu process.
		/// </summary>
		/// <param name="nLanguage"></param>
		/// <param name="scaleConnect"></param>
		/// <param name="sendData"></param>
		/// <param name="nResult"></param>
		/// <returns>data that will send to scale</returns>
		public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			byte[] RtnBuffer = null;

			int nWorkType = 0;

			// A connection that is neither Ethernet nor Serial leaves the work type at 0.
			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				nWorkType = ((Serial.Port)scaleConnect).WorkType;
			}

			// A work type with no case here returns null and leaves nResult untouched.
			switch (nWorkType)
			{
				case WorkingTask.TASKID_DOWNLOAD:					
					RtnBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
					break;

				case WorkingTask.TASKID_UPLOAD:
					RtnBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
					break;
				// Upload-all first points the record's nNo at the entry after the last one
				// uploaded, then builds the same request as a plain upload.
				case WorkingTask.TASKID_UPLOADALL:
					SetNextUploadNo(scaleConnect, ref sendData);
					RtnBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
					break;
				case WorkingTask.TASKID_UPLOADONE:					
					RtnBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
					break;

				case WorkingTask.TASKID_DELETEALL:
					RtnBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
					break;

				case WorkingTask.TASKID_DELETEONE:
					RtnBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
					break;
			}
			return RtnBuffer;
		}

        /// <summary>
        /// Confirm receive packet
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btRecvBuffer"></param>
        /// <param name="nRecvSize"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns>array that indicate data struct</returns>
		public static Scale.Data.IData RecvPacket(
			int nLanguage, byte[] btRecvBuffer,	int nRecvSize, 
			ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{			
			Scale.Data.IData RtnData = null;

			int nWorkType = 0;

			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				nWorkType = ((Serial.Port)scaleConnect).WorkType;
			}

			// Upload and upload-one use the same parser. Download, delete-one and delete-all each
			// have their own parser.
			switch (nWorkType)
			{
				case WorkingTask.TASKID_DOWNLOAD:
					RtnData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;
				case WorkingTask.TASKID_UPLOAD:
				case WorkingTask.TASKID_UPLOADONE:
					RtnData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;
				// After parsing, the state is remapped so that a finished record restarts the
				// request loop and the end-of-list marker ends it.
				case WorkingTask.TASKID_UPLOADALL:
					RtnData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					nCommState = ChangeStateForUploadAll(nCommState);
					break;
				case WorkingTask.TASKID_DELETEONE:
					RtnData = Interprete4DeleteOne(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;				
				case WorkingTask.TASKID_DELETEALL:
					RtnData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;
			}
			return RtnData;
		}

        /// <summary>
        /// Next Upload Number
        /// </summary>
        /// <param name="scaleConnect"></param>
        /// <param name="sendData"></param>
		private static void SetNextUploadNo(IConnect scaleConnect, ref Scale.Data.IData sendData)
		{
			// Example: a LastUploadNo of 4 makes nNo 5. Interprete4Upload advances LastUploadNo
			// when a record finishes, so each call asks for the next entry. The ushort cast wraps
			// values above 65535.
			int nLastUploadNo = 0;
			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				nLastUploadNo = ((Ethernet.Client)scaleConnect).LastUploadNo;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				nLastUploadNo = ((Serial.Port)scaleConnect).LastUploadNo;
			}

			((Scale.Data.Structure.Plu)sendData).nNo = (ushort)(nLastUploadNo + 1);			
		}

        /// <summary>
        /// Change nCommState for UploadAll
        /// </summary>
        /// <param name="nCommState"></param>
        /// <returns></returns>
		private static int ChangeStateForUploadAll(int nCommState)
		{
			// Only two states are remapped. Each case returns on its own, so -99 becomes COMM_END
			// and does not go on into the restart case below it.
			int nReturn = nCommState;

			switch (nCommState)
			{
				case -99: // no more PLU on the scale
					 nReturn = ScaleComm.COMM_END;
					 // Clears any pending nutrition request, so a later upload-all does not start
					 // with an R47.
					 m_onDtNutri = 0;
					 break;
				// A completed record (COMM_END) becomes COMM_UPLOADALL_STEP1, so the caller
				// requests the next entry instead of stopping.
				case ScaleComm.COMM_END:
					 nReturn = ScaleComm.COMM_UPLOADALL_STEP1;
					 break;
			}

			return nReturn;
		}

		/// <summary>
		/// Make packet for download PLU
		/// </summary>
		/// <param name="nLanguage"></param>
		/// <param name="scaleConnect"></param>
		/// <param name="sendData"></param>
		/// <param name="nResult"></param>
		/// <returns></returns>
		public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			// Builds one download packet per call. With TotalSendCount at 0 it writes the W02
			// record: the header is 'W02A', the PLU in 5 hex digits, ',', the department in 2 hex
			// digits, 'L', the record length in 4 hex digits and ':'. The field records follow,
			// then one BCC checksum byte. With TotalSendCount above 0 it writes the next W46
			// ingredient chunk or the W47 nutrition block instead.
			byte[] btRtnBuffer = null;

			//if field not shown
			byte[] btPacketBuffer = null;
			byte[] btTemp = null;
			// Staging buffer for the field records. It is new and zero-filled on every call, and
			// the empty direct-ingredient-length case below relies on that.
			byte[] btValueTemp = new byte[4096];

			string strTemp = "";
			FieldInfo clTempFieldInfo = null;
			int nTotalSendCount = 0;
			byte[] btlstrPrefixBuffer = null;
			byte[] lstrBuffer = null;
			byte[] strDirectTemporary = null;
			byte[] strDirectTemporary2 = null;
			int nScaleMode=0;
			string tempFwVer = "";
			int DataVersion = 0;
			string pFWVersion="";
			int pnationNo=0;
			int pMainNo = 0;
			int pSubNo=0;
									
			// The model, the firmware version string and the pending send count all come from the
			// connection. The send count decides which of the two main branches runs.
			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				nScaleMode		= ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();				
				tempFwVer		= ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();				
				nTotalSendCount	= ((Ethernet.Client)scaleConnect).TotalSendCount;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				nScaleMode = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
				tempFwVer = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
				nTotalSendCount = ((Serial.Port)scaleConnect).TotalSendCount;
			}
			int w_index = 0;
			int o_index = 0;
			int SubVal = 0;
			// Every version-dependent choice below comes from these five values, parsed out of the
			// firmware version string.
			DataVersion = VERSION.GetIntDataVer(tempFwVer);
			pFWVersion = VERSION.GetStrFwVer(tempFwVer);
			pnationNo = VERSION.GetNation(tempFwVer);
			pMainNo = VERSION.GetIntMainVer(tempFwVer);
			pSubNo = VERSION.GetIntSubVer(tempFwVer);

			Scale.Data.Structure.Plu data = (Scale.Data.Structure.Plu)sendData;
			nResult = GaltaViaComm.RESULT_PACKET_OK;
			// Department and PLU number must both be at least 1. Otherwise no packet is built, the
			// method returns null and nResult holds RESULT_SEND_DEPARTNO_ERROR.
			if (data.nDepart < 1 || data.nPLU < 1)
			{
				nResult = GaltaViaComm.RESULT_SEND_DEPARTNO_ERROR;
				return btRtnBuffer;
			}

			//
			// PLU
			//
			if (nTotalSendCount == 0)
			{
				//
				// Step 1 : DEPART
				//
				SubVal = (int)PLUField.DEPART;
				// Each field record has the form 'F=', the field id in 2 hex digits, '.', a type
				// tag, ',', the width in hex and ':', followed by that many raw bytes. Department,
				// PLU number and PLU type are always written. Later fields first pass the schema
				// and level check.
				w_index = 2;
				// {1:X1} sets a minimum of one hex digit, so a width of 2 is written as '2' and a
				// width of 54 as '36'.
				strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index); //Dpeartment
				btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
				Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
				o_index += btTemp.Length;

				// BitConverter writes the value in machine byte order, which is little-endian on
				// common platforms, so department 3 becomes the bytes 03 00. Only w_index bytes of
				// the result are copied.
				Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nDepart)), 0, btValueTemp, o_index, w_index);
				o_index += w_index;

				//
				// Step 2 : PLU No
				// 
				//Value
				SubVal = (int)PLUField.PLUNO;	
				// The PLU number goes out as 4 bytes taken from nPLU.
				w_index = 4;

				strTemp = string.Format("F={0:X2}.4C,{1:X1}:", SubVal, w_index);
				btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
				Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
				o_index += btTemp.Length;

				//Value				
				Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nPLU)), 0, btValueTemp, o_index, w_index);
				o_index += w_index;
				
				//
				//Step 3: PLU Type
				//
				SubVal = (int)PLUField.PLUTYPE;
				// A width of 1 copies only the first byte of the Int16, which on little-endian
				// platforms is the low byte; every width-1 field below behaves the same way.
				w_index = 1;

				strTemp = string.Format("F={0:X2}.4D,{1:X1}:", SubVal, w_index);
				btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
				Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
				o_index += btTemp.Length;

				//Value
				Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nPLUType)), 0, btValueTemp, o_index, w_index);
				o_index += w_index;

				//
				//Step6: WeightUnit
				//
				SubVal = (int)PLUField.WEIGHTUNIT;
				// From here on, each optional field is written only if its id is in PluSchema and
				// its level is above 0 and not above UserLevel. A level of 0 hides the field, and
				// a skipped field leaves no record at all.
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
                        strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nWeightUnit)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step7: Price
				//
				SubVal = (int)PLUField.UNITPRICE;
				// The unit price goes out as an Int32. A uint price above Int32.MaxValue keeps its
				// bit pattern through the unchecked cast.
				w_index = 4;
				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.4C,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nUnitPrice)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step8: Tax No
				//					
				SubVal = (int)PLUField.TAXNO;
				// The tax number is a single byte.
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nTaxNo)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step9: Group
				//					
				SubVal = (int)PLUField.GROUPNO;
				// The group number is 2 bytes.
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nGroup)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}
				//
				//Step11-Item code(SPECIAL CASE)
				//
				SubVal = (int)PLUField.ITEMCODE;
				// The item code is 4 bytes, taken from nItemCode.
				w_index = 4;

				if (PluSchema.ContainsKey(SubVal))
                {
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.4C,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nItemCode)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}
				//
				//Step12-Tare No (SPECIAL CASE)
				//
				SubVal = (int)PLUField.TARENO;
				// The tare number is a single byte, and the tare value that follows is 4 bytes.
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nTareNo)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step13-Tare (SPECIAL CASE)
				//
				SubVal = (int)PLUField.TARE;
				w_index = 4;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.4C,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nTare)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step14-Pieces (SPECIAL CASE) : 1
				//
				SubVal = (int)PLUField.PIECE;					
				// The piece count is 2 bytes.
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{					
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nPieces)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step15-Symbol(SPECIAL CASE)
				//
				SubVal = (int)PLUField.QTSYMBOL;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{					
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((short)data.nQuatSymbol), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}
				//
				//Step16-SellDate (SPECIAL CASE)
				//
				SubVal = (int)PLUField.SELLDATE;
				// The sell date is 4 bytes, taken from nSellDate.
				w_index = 4;

				if (PluSchema.ContainsKey(SubVal))
                {
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.4C,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nSellDate)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}
				//
				//Step17-SellTime (SPECIAL CASE: CL5200 Trace)
				//
				SubVal = (int)PLUField.SELLTIME;
				// Data versions 107 and 202 carry the sell time as a 2-byte value. Every other
				// version sends the same field id with width 1, so only the first byte of
				// nSellTime goes out.
				if (DataVersion == 107 || DataVersion == 202) // CL5210 data versions
				{
					w_index = 2;
					if (PluSchema.ContainsKey(SubVal))
                    {
						clTempFieldInfo = PluSchema[SubVal];
						if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
						{
							strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nSellTime)), 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
					}
				}
				else 
				{
					//Step17-SellDays (SPECIAL CASE)
					w_index = 1;
					if (PluSchema.ContainsKey(SubVal))
					{
						clTempFieldInfo = PluSchema[SubVal];
						if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
						{
							strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nSellTime)), 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
					}
				}

				//
				//Step18-PackDate (Special Case : Macaw Plus)
				//
				SubVal = (int)PLUField.PACKDATE;
				// The pack date is always 2 bytes, unlike the pack time below, whose width depends
				// on the data version.
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nPackDate)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step19-Pack Time(SPECIAL CASE)
				//
				SubVal = (int)PLUField.PACKTIME;
				// Same width rule as the sell time: 2 bytes for data versions 107 and 202,
				// otherwise 1 byte.
				if (DataVersion == 107 || DataVersion == 202) // CL5210 data versions
				{
					w_index = 2;
					if (PluSchema.ContainsKey(SubVal))
					{
				 		clTempFieldInfo = PluSchema[SubVal];
				 		if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
				 		{
							strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						 	btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						 	Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						 	o_index += btTemp.Length;

						 	//Value
						 	Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nPackTime)), 0, btValueTemp, o_index, w_index);
						 	o_index += w_index;
				 		}
					}
				}
				else 
				{
					//Step19-PackDays (SPECIAL CASE: Macaw Plus)
					w_index = 1;
					if (PluSchema.ContainsKey(SubVal))
					{
						clTempFieldInfo = PluSchema[SubVal];
						if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
						{
							strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nPackTime)), 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
					}
				}


				//
				//Step20-Produce Date (SPECIAL CASE)
				//
				SubVal = (int)PLUField.PRODUCEDATE;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nProduceDate)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step21-Cook Date (SPECIAL CASE)
				//					
				SubVal = (int)PLUField.COOKDATE;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
                {
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nCookDate)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step22-TareLimit (SPECIAL CASE)
				//
				SubVal = (int)PLUField.TARELIMIT;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nTareLimit)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step23-Per Tare
				//
				SubVal = (int)PLUField.PERTARE;
				w_index = 4;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nPerTare)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step24-Ingeridient
				//
				SubVal = (int)PLUField.INGREDIENT;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nIngredient)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step25-SpecialInfo
				//
				SubVal = (int)PLUField.SPECIALINFO;
				// This field id carries nPriceType.
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nPriceType)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step35-Trace
				//					
				SubVal = (int)PLUField.TRACE;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nTraceability)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step36-Picture (SPECIAL CASE)
				//
				SubVal = (int)PLUField.PICTURE;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
                {
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nPicture)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step50-Bonus Point    (special case:modified cl3500,cl5000)                 
				//
				SubVal = (int)PLUField.BONUS;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nBonus)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step55-Origin  (special case)                
				//
				SubVal = (int)PLUField.ORIGIN;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nOrigin)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step60-NumberOfLinkedPlu
				//					
				SubVal = (int)PLUField.LINKEDPLUCOUNET;
				// The linked PLU count is 1 byte. The linked PLU departments follow as 2 bytes
				// each and their numbers as 4 bytes each.
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nLinkPLUCount)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step61-LinkedPluDept1
				//					
				SubVal = (int)PLUField.LINKEDPLUDEPT1;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nLinkPLUDept1)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step62-LinkedPluDept2
				//					
				SubVal = (int)PLUField.LINKEDPLUDEPT2;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nLinkPLUDept2)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}
                //
                //Step64-CouplePLUDept
                //					
                SubVal = (int)PLUField.COUPLEPLUDEPT;
                w_index = 2;

                if (PluSchema.ContainsKey(SubVal))
                {
                    clTempFieldInfo = PluSchema[SubVal];
                    if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
                    {
                        strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
                        btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                        Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                        o_index += btTemp.Length;

                        //Value
                        Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nCouplePLUDept)), 0, btValueTemp, o_index, w_index);
                        o_index += w_index;
                    }
                }
                //
                //Step65-LinkedPluNo
                //					
                SubVal = (int)PLUField.LINKEDPLUNO1;
				w_index = 4;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.4C,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nLinkPLUNo1)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step66-LinkedPluNo
				//					
				SubVal = (int)PLUField.LINKEDPLUNO2;
				w_index = 4;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.4C,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nLinkPLUNo2)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step68-CouplePluNo
				//					
				SubVal = (int)PLUField.COUPLEPLUNO;
				w_index = 4;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.4C,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nCouplePLUNo)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step69-RefPluNo
				//					
				SubVal = (int)PLUField.REFPLUNO;
				w_index = 4;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.4C,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nRefPLUNo)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step70-Nutrfact
				//					
				SubVal = (int)PLUField.NUTRIFACT;
				// The nutrition fact number is 2 bytes.
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nNutrifact)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step71-RefDepart
				//					
				SubVal = (int)PLUField.REFPLUDEPT;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nRefPLUDept)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step80-Label1 (SPECIAL CASE)
				//
				SubVal = (int)PLUField.LABEL1;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
                {
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nLabel1)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step81-Label2 (SPECIAL CASE)
				//
				SubVal = (int)PLUField.LABEL2;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
                {
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nLabel2)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}
				//
				//Step85-Barcode1 (SPECIAL CASE)
				//
				SubVal = (int)PLUField.BARCODE1;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
                {
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nBarcode1)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}
				//
				//Step86-Barcode2 (SPECIAL CASE)
				//
				SubVal = (int)PLUField.BARCODE2;
				w_index = 2;

				if (PluSchema.ContainsKey(SubVal))
                {
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nBarcode2)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step90-MSG
				//
				SubVal = (int)PLUField.MSG;
				// This record carries nSaleMSG as a single byte.
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nSaleMSG)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step91-Special Price
				//
				SubVal = (int)PLUField.SPECIALPRICE;
				w_index = 4;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nSpecialPrice)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step100-FixedWeight
				//
				SubVal = (int)PLUField.FIXEDWEIGHT;
				// The fixed weight is 4 bytes, taken from nFixWeight.
				w_index = 4;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.4C,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int32)(data.nFixWeight)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step3-Store Prefix
				//
				SubVal = (int)PLUField.PREFIX;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					// The prefix is sent only when its text is non-empty, so an empty prefix
					// leaves no record rather than an empty one.
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel && !string.IsNullOrEmpty(data.strPrefix))
					{
						// For nation 1 on any model except ModelInfo.ID_CL7200, the prefix text is
						// parsed as a decimal number and sent as 2 binary bytes. Convert.ToInt16
						// throws if the text is not a number within Int16 range. SetField reverses
						// this on upload by formatting the number back to text.
						if (pnationNo == 1 && nScaleMode != GaltaVia.ModelInfo.ID_CL7200)
                        {
							w_index = 2;

							//Field Id
							strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToInt16(data.strPrefix)), 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
						else
						{
							btlstrPrefixBuffer = Language.GetBufferAsCodePage(data.strPrefix, nLanguage);
							// Otherwise the encoded text goes out as a string record of at most 2
							// bytes; a longer encoding keeps only its first 2 bytes.
							w_index = ((btlstrPrefixBuffer.Length > 2) ? 2 : btlstrPrefixBuffer.Length);

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(btlstrPrefixBuffer, 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
					}
				}

				//
				//Step76-Sell By Date Flag(SPECIAL CASE)
				//
				SubVal = (int)PLUField.SELLBYDATEFLAG;
				// The four date and time flags below are single-byte records.
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nSellByDateFlag)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step77-Sell By Time Flag(SPECIAL CASE)
				//
				SubVal = (int)PLUField.SELLBYTIMEFLAG;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nSellByTimeFlag)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step78-Packed Date Flag(SPECIAL CASE)
				//
				SubVal = (int)PLUField.PACKEDDATEFLAG;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nPackedDateFlag)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step79-Packed Time Flag(SPECIAL CASE)
				//
				SubVal = (int)PLUField.PACKEDTIMEFLAG;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nPackedTimeFlag)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step39-Name Font Size1(SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAMEFONTSIZE1;
				// Name font sizes 1 to 8 each take one single-byte record.
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nNameFontSize1)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step40-Name Font Size2(SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAMEFONTSIZE2;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nNameFontSize2)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step41-Name Font Size3(SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAMEFONTSIZE3;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nNameFontSize3)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step42-Name Font Size4(SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAMEFONTSIZE4;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nNameFontSize4)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step43-Name Font Size5(SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAMEFONTSIZE5;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nNameFontSize5)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}				

				//
				//Step44-Name Font Size6(SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAMEFONTSIZE6;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nNameFontSize6)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step45-Name Font Size7(SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAMEFONTSIZE7;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nNameFontSize7)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step46-Name Font Size8(SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAMEFONTSIZE8;
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nNameFontSize8)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step51-Trace Item Flag(SPECIAL CASE)
				//
				SubVal = (int)PLUField.TRACE_ITEM_FLAG;
				// The trace item flag is a single byte.
				w_index = 1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
						btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
						Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
						o_index += btTemp.Length;

						//Value
						Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.nTraceItemFlag)), 0, btValueTemp, o_index, w_index);
						o_index += w_index;
					}
				}

				//
				//Step10-Name1(SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAME1;

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						// Name fields differ from numeric ones. A non-empty name writes its
						// encoded bytes. An empty or null name still writes a record, with width 0
						// and no value bytes.
						if (!string.IsNullOrEmpty(data.strName1))
						{
							// For this language the name is first cut to 20 characters and its
							// encoded bytes to 60; other languages allow 54 bytes. Example: a
							// 30-character name keeps 20 characters, and if those encode to 40
							// bytes the width is 40, written as hex '28'.
							if (Language.GetISOCode(17) == nLanguage)  // Chinese: CL5200, CL7200, not CL3500,CL5000
							{
								if (data.strName1.Length > 20)
								{
									lstrBuffer = Language.GetBufferFromUniCode(data.strName1.Substring(0,20), nLanguage, pnationNo);
								}
								else
								{
									lstrBuffer = Language.GetBufferFromUniCode(data.strName1, nLanguage, pnationNo);
								}
								w_index = ((lstrBuffer.Length > 60) ? 60 : lstrBuffer.Length);
							}
							else
							{
								lstrBuffer = Language.GetBufferFromUniCode(data.strName1, nLanguage, pnationNo);
								w_index = ((lstrBuffer.Length > 54) ? 54 : lstrBuffer.Length);
							}

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
						else
						{
							w_index = 0;

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;
						}
					}
				}
				
				//
				//Step30-Name2(SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAME2;
				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						if (!string.IsNullOrEmpty(data.strName2))
						{
							lstrBuffer = Language.GetBufferFromUniCode(data.strName2, nLanguage, pnationNo);
							
							// Names 2 to 8 use the 54-byte cap with no cut by characters.
							w_index = ((lstrBuffer.Length > 54) ? 54 : lstrBuffer.Length);

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
						else
						{
							w_index = 0;

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;
						}
					}
				}

				//
				//Step31-Name3(SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAME3;
				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						if (!string.IsNullOrEmpty(data.strName3))
						{
							lstrBuffer = Language.GetBufferFromUniCode(data.strName3, nLanguage, pnationNo);
							
							w_index = ((lstrBuffer.Length > 54) ? 54 : lstrBuffer.Length);

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
						else
						{
							w_index = 0;

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;
						}
					}
				}
				
				//
				//Step92-Name 4 (SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAME4;
				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						if (!string.IsNullOrEmpty(data.strName4))
						{
							lstrBuffer = Language.GetBufferFromUniCode(data.strName4, nLanguage, pnationNo);
							
							w_index = ((lstrBuffer.Length > 54) ? 54 : lstrBuffer.Length);

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
						else
						{
							w_index = 0;

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;
						}
					}
				}

				//
				//Step93-Name 5 (SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAME5;
				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						if (!string.IsNullOrEmpty(data.strName5))
						{
							lstrBuffer = Language.GetBufferFromUniCode(data.strName5, nLanguage, pnationNo);
							
							w_index = ((lstrBuffer.Length > 54) ? 54 : lstrBuffer.Length);

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
						else
						{
							w_index = 0;

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;
						}
					}
				}

				//
				//Step94-Name 6 (SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAME6;
				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						if (!string.IsNullOrEmpty(data.strName6))
						{
							lstrBuffer = Language.GetBufferFromUniCode(data.strName6, nLanguage, pnationNo);
							
							w_index = ((lstrBuffer.Length > 54) ? 54 : lstrBuffer.Length);

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
						else
						{
							w_index = 0;

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;
						}
					}
				}

				//
				//Step95-Name 7 (SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAME7;
				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						if (!string.IsNullOrEmpty(data.strName7))
						{
							lstrBuffer = Language.GetBufferFromUniCode(data.strName7, nLanguage, pnationNo);
							
							w_index = ((lstrBuffer.Length > 54) ? 54 : lstrBuffer.Length);

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
						else
						{
							w_index = 0;

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;
						}
					}
				}

				//
				//Step96-Name 8 (SPECIAL CASE)
				//
				SubVal = (int)PLUField.NAME8;
				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						if (!string.IsNullOrEmpty(data.strName8))
						{
							lstrBuffer = Language.GetBufferFromUniCode(data.strName8, nLanguage, pnationNo);
							
							w_index = ((lstrBuffer.Length > 54) ? 54 : lstrBuffer.Length);

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
						else
						{
							w_index = 0;

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;
						}
					}
				}

				//
				//Step49-BarcodeEx (special case)                
				//
				SubVal = (int)PLUField.BARCODEEX;
				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						if (!string.IsNullOrEmpty(data.strBarcodeEx))
						{
							lstrBuffer = Language.GetBufferFromUniCode(data.strBarcodeEx, nLanguage, pnationNo);
							// The extended barcode text is capped at 20 encoded bytes.
							w_index = ((lstrBuffer.Length > 20) ? 20 : lstrBuffer.Length);

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
						else
						{
							w_index = 0;

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;
						}
					}
				}

				//
				//Step99-DirectIngredient(SPECIAL CASE)				
				//
				SubVal = (int)PLUField.DIRECTINGREDIENT;				

				if (PluSchema.ContainsKey(SubVal))
				{
					clTempFieldInfo = PluSchema[SubVal];
					if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
					{
						// Scales that pass this gate receive only the ingredient length here; the
						// text itself follows in later W46 packets. The gate passes for model 3000
						// with nation 2 or 5, and for ModelInfo.ID_CL6000. It passes for
						// ModelInfo.ID_CL5000 at version 194.8 or later, and for ID_CL5500,
						// ID_CL5200 and ID_CL5210 at 294.8 or later. It passes for ID_CL7200 at
						// main version 301 or later, and for any model with data version 109.
						if ((pnationNo == 2 || pnationNo == 5) && nScaleMode == 3000 ||
							(nScaleMode == GaltaVia.ModelInfo.ID_CL6000 ) ||
							(nScaleMode == GaltaVia.ModelInfo.ID_CL5000 && ((pMainNo > SCALE_MAINVERSION_194) || (pMainNo == SCALE_MAINVERSION_194 && pSubNo >= SCALE_SUBVERSION_8))) ||
                            ((nScaleMode == GaltaVia.ModelInfo.ID_CL5500 || nScaleMode == GaltaVia.ModelInfo.ID_CL5200 || nScaleMode == GaltaVia.ModelInfo.ID_CL5210) && ((pMainNo > SCALE_MAINVERSION_294) || (pMainNo == SCALE_MAINVERSION_294 && pSubNo >= SCALE_SUBVERSION_8))) ||
							(nScaleMode == GaltaVia.ModelInfo.ID_CL7200 && pMainNo >= SCALE_MAINVERSION_301 || DataVersion == SCALE_DATA_VERSION /* TM-2786 */))
						{
							w_index = 2;
							// Here the record uses the DIRECTINGREDIENT_LEN field id, not
							// DIRECTINGREDIENT.
							SubVal = (int)PLUField.DIRECTINGREDIENT_LEN;

							// The split send is used when a size is known or a second ingredient
							// text exists. Otherwise the else branch below writes a zero length.
							if (data.nDirectSize > 0 || !string.IsNullOrEmpty(data.strDirectIngredient2))
							{
								// When a second text exists, the two encodings are joined with one
								// 0x0C byte between them; MakeFullPluData splits on that same byte
								// during upload. The chunk count is computed from the joined
								// length.
								if (!string.IsNullOrEmpty(data.strDirectIngredient2))
								{
									strDirectTemporary = Language.GetBufferFromUniCode(data.strDirectIngredient, nLanguage, pnationNo);
									strDirectTemporary2 = Language.GetBufferFromUniCode(data.strDirectIngredient2, nLanguage, pnationNo);
									byte[] temp = new byte[strDirectTemporary.Length + strDirectTemporary2.Length + 1];
									Array.Copy(strDirectTemporary, 0, temp, 0, strDirectTemporary.Length);
									temp[strDirectTemporary.Length] = 0x0C;
									Array.Copy(strDirectTemporary2, 0, temp, strDirectTemporary.Length + 1, strDirectTemporary2.Length);
									// Example: 700 + 1 + 299 = 1000 joined bytes give 2 chunks.
									nTotalSendCount = GetDirectIngredientDivideCount(temp.Length);
								}
								else
								{
									strDirectTemporary = Language.GetBufferFromUniCode(data.strDirectIngredient, nLanguage, pnationNo);
									nTotalSendCount = GetDirectIngredientDivideCount(strDirectTemporary.Length);
								}

								// The chunk count is stored on the connection. Later calls
								// therefore take the follow-up branch, and Interprete4Download
								// keeps returning 6 until the count is used up.
								if (scaleConnect.GetKind() == (int) ConnectType.Ethernet)
								{
									((Ethernet.Client)scaleConnect).TotalSendCount = nTotalSendCount;								
								}
								else if (scaleConnect.GetKind() == (int) ConnectType.Serial)
								{
									((Serial.Port)scaleConnect).TotalSendCount = nTotalSendCount;								
								}

								//Field Id
								strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
								btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
								Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
								o_index += btTemp.Length;

								//Value
								Buffer.BlockCopy(BitConverter.GetBytes(data.nDirectSize), 0, btValueTemp, o_index, w_index);
								o_index += w_index;
							}
							else
							{
								// With no ingredient text the length record is still written,
								// holding two zero bytes. The first byte is set here; the second
								// is already zero in the new buffer.
								strTemp = string.Format("F={0:X2}.57,{1:X1}:", SubVal, w_index);
								btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
								Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
								o_index += btTemp.Length;
								btValueTemp[o_index] = 0;
								o_index += w_index;
							}
						}
						else if (!string.IsNullOrEmpty(data.strDirectIngredient))
						{
							// Scales outside the gate receive the text inline, capped at
							// DIRECTING_LENGTH.
							w_index = ((data.strDirectIngredient.Length > DIRECTING_LENGTH) ? DIRECTING_LENGTH : data.strDirectIngredient.Length);
							lstrBuffer = Language.GetBufferFromUniCode(data.strDirectIngredient, nLanguage, pnationNo);

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;

							//Value
							Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
							o_index += w_index;
						}
						else
						{
							w_index = 0;

							//Field Id
							strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
							btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
							Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
							o_index += btTemp.Length;
						}
					}
				}
				// direct nutrition fact field: one more send step when it is in use
				SubVal = 400;
				// Field 400 counts as in use when getFieldLevel returns less than 3; a field
				// absent from the schema returns 3. Being in use adds one more send, for the W47
				// nutrition block after any ingredient chunks, and marks both the connection and
				// the static flag. Example: 3 ingredient chunks plus this step give a
				// TotalSendCount of 4.
				if (getFieldLevel(SubVal) < 3)
				{
					nTotalSendCount += 1;
					m_onDtNutri = 1;

					if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
					{
						((Ethernet.Client)scaleConnect).TotalSendCount = nTotalSendCount;
						((Ethernet.Client)scaleConnect).useDtNutri = true;
					}
					else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
					{
						((Serial.Port)scaleConnect).TotalSendCount = nTotalSendCount;
						((Serial.Port)scaleConnect).useDtNutri = true;
					}
				}
                //
                // Step121 : NutrifactPlus  
                //
                if (pnationNo == 2 && DataVersion >= 208)
                {
                        // For nation 2 with data version 208 or later, the GTIN type and net
                        // weight decimal records are written without the schema and level check.
                        // GTIN code, unit contained, LOT number and serial number still use that
                        // check, with caps of 18, 8, 20 and 20 bytes.
                        SubVal = (int)PLUField.GTINTYPE;
                        w_index = 1;

                        strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
                        btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                        Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                        o_index += btTemp.Length;

                        //Value
                        Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.btGTINType)), 0, btValueTemp, o_index, w_index);
                        o_index += w_index;

                        //
                        //Step122-GTIN Code
                        //
                        SubVal = (int)PLUField.GTIN;

                        if (PluSchema.ContainsKey(SubVal))
                        {
                            clTempFieldInfo = PluSchema[SubVal];
                            if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
                            {
                                if (!string.IsNullOrEmpty(data.strGTINCode))
                                {
                                    lstrBuffer = Language.GetBufferFromUniCode(data.strGTINCode, nLanguage, pnationNo);
                                    w_index = ((lstrBuffer.Length > 18) ? 18 : lstrBuffer.Length);

                                    //Field Id
                                    strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
                                    btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                                    Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                                    o_index += btTemp.Length;

                                    //Value
                                    Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
                                    o_index += w_index;
                                }
                                else
                                {
                                    w_index = 0;

                                    //Field Id
                                    strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
                                    btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                                    Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                                    o_index += btTemp.Length;
                                }
                            }
                        }

                        SubVal = (int)PLUField.NETWEIGHTDECIMAL;
                        w_index = 2;

                        strTemp = string.Format("F={0:X2}.42,{1:X1}:", SubVal, w_index);
                        btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                        Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                        o_index += btTemp.Length;

                        //Value
                        Buffer.BlockCopy(BitConverter.GetBytes((Int16)(data.btNetWeightDecimal)), 0, btValueTemp, o_index, w_index);
                        o_index += w_index;
                       
                        //
                        //Step124-Unit Contained
                        //
                        SubVal = (int)PLUField.UNITCONTAINED;

                        if (PluSchema.ContainsKey(SubVal))
                        {
                            clTempFieldInfo = PluSchema[SubVal];
                            if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
                            {
                                if (!string.IsNullOrEmpty(data.strUnitContained))
                                {
                                    lstrBuffer = Language.GetBufferFromUniCode(data.strUnitContained, nLanguage, pnationNo);
                                    w_index = ((lstrBuffer.Length > 8) ? 8 : lstrBuffer.Length);

                                    //Field Id
                                    strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
                                    btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                                    Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                                    o_index += btTemp.Length;

                                    //Value
                                    Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
                                    o_index += w_index;
                                }
                                else
                                {
                                    w_index = 0;

                                    //Field Id
                                    strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
                                    btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                                    Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                                    o_index += btTemp.Length;
                                }
                            }
                        }

                        //
                        //Step125-LOT No
                        //
                        SubVal = (int)PLUField.LOTNO;

                        if (PluSchema.ContainsKey(SubVal))
                        {
                            clTempFieldInfo = PluSchema[SubVal];
                            if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
                            {
                                if (!string.IsNullOrEmpty(data.strLOTNo))
                                {
                                    lstrBuffer = Language.GetBufferFromUniCode(data.strLOTNo, nLanguage, pnationNo);
                                    w_index = ((lstrBuffer.Length > 20) ? 20 : lstrBuffer.Length);

                                    //Field Id
                                    strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
                                    btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                                    Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                                    o_index += btTemp.Length;

                                    //Value
                                    Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
                                    o_index += w_index;
                                }
                                else
                                {
                                    w_index = 0;

                                    //Field Id
                                    strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
                                    btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                                    Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                                    o_index += btTemp.Length;
                                }
                            }
                        }

                        //
                        //Step126-Serial Number
                        //
                        SubVal = (int)PLUField.SERIAL_NUMBER;

                        if (PluSchema.ContainsKey(SubVal))
                        {
                            clTempFieldInfo = PluSchema[SubVal];
                            if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
                            {
                                if (!string.IsNullOrEmpty(data.strSerialNumber))
                                {
                                    lstrBuffer = Language.GetBufferFromUniCode(data.strSerialNumber, nLanguage, pnationNo);
                                    w_index = ((lstrBuffer.Length > 20) ? 20 : lstrBuffer.Length);

                                    //Field Id
                                    strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
                                    btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                                    Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                                    o_index += btTemp.Length;

                                    //Value
                                    Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
                                    o_index += w_index;
                                }
                                else
                                {
                                    w_index = 0;

                                    //Field Id
                                    strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
                                    btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                                    Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                                    o_index += btTemp.Length;
                                }
                            }
                        }
                }
                //
                // Step101: Picture File
                //
                SubVal = (int)PLUField.PICTUREFILE;
                if (PluSchema.ContainsKey(SubVal))
                {
                    clTempFieldInfo = PluSchema[SubVal];
                    if (clTempFieldInfo.nLevel > 0 && clTempFieldInfo.nLevel <= UserLevel)
                    {
                        if (!string.IsNullOrEmpty(data.strPictureFile))
                        {
                            // The picture file name is capped at 50 encoded bytes.
                            lstrBuffer = Language.GetBufferFromUniCode(data.strPictureFile, nLanguage, pnationNo);
                            w_index = ((lstrBuffer.Length > 50) ? 50 : lstrBuffer.Length);

                            //Field Id
                            strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
                            btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                            Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                            o_index += btTemp.Length;

                            //Value
                            Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, w_index);
                            o_index += w_index;
                        }
                        else
                        {
                            w_index = 0;

                            //Field Id
                            strTemp = string.Format("F={0:X2}.53,{1:X1}:", SubVal, w_index);
                            btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
                            Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
                            o_index += btTemp.Length;
                        }
                    }
                }

				// The length in the header counts the field records only; it is taken before the
				// checksum byte is appended. Example: 120 bytes of fields give 'L0078' and a
				// 121-byte body.
				w_index = o_index;
				// GetBcc runs over all the field records, and its result is stored as one byte
				// after them.
				int chksum = CHECKSUM.GetBcc(btValueTemp, 0, w_index);
				btValueTemp[o_index++] = (byte)chksum;

				// Example header for PLU 25 in department 1 with 120 bytes of fields:
				// 'W02A00019,01L0078:'. A value wider than its format prints extra digits rather
				// than being cut.
				strTemp = string.Format("W02A{0:X5},{1:X2}L{2:X4}:", data.nPLU, data.nDepart, w_index);

				w_index = o_index;
				o_index = 0;

				btPacketBuffer = Language.GetBufferAsCodePage(strTemp, nLanguage);


				// The returned buffer is exactly the header followed by the body, including the
				// checksum byte.
				if (btRtnBuffer == null)
				{
					btRtnBuffer = new byte[w_index + btPacketBuffer.Length];
				}

				Buffer.BlockCopy(btPacketBuffer, 0, btRtnBuffer, o_index, btPacketBuffer.Length);
				o_index += btPacketBuffer.Length;
				Buffer.BlockCopy(btValueTemp, 0, btRtnBuffer, o_index, w_index);
				o_index += w_index;
			}
			else
			{
				// Follow-up call, reached because an earlier W02 record left TotalSendCount above
				// 0. The text is encoded again from the passed record on every call, so each call
				// of one download must pass the same PLU record.
				int nDirectSize1 = 0;
				int nDirectSize2 = 0;
				int nDirectSize3 = 0;
				int dt_spl = 0;
				int nStep = 0;

				if (!string.IsNullOrEmpty(data.strDirectIngredient2))
				{
					strDirectTemporary = Language.GetBufferFromUniCode(data.strDirectIngredient, nLanguage, pnationNo);
					strDirectTemporary2 = Language.GetBufferFromUniCode(data.strDirectIngredient2, nLanguage, pnationNo);
					byte[] temp = new byte[strDirectTemporary.Length + strDirectTemporary2.Length + 1];
					Array.Copy(strDirectTemporary, 0, temp, 0, strDirectTemporary.Length);
					temp[strDirectTemporary.Length] = 0x0C;
					Array.Copy(strDirectTemporary2, 0, temp, strDirectTemporary.Length + 1, strDirectTemporary2.Length);
					strDirectTemporary = temp;
					nDirectSize3 = temp.Length;
				}
				else
				{
					strDirectTemporary = Language.GetBufferFromUniCode(data.strDirectIngredient, nLanguage, pnationNo);
					nDirectSize3 = strDirectTemporary.Length;
				}

				// Caps the length at 2100 bytes, the same cap GetDirectIngredientDivideCount uses.
				if (nDirectSize3 > CL5X_DIRECTING_MAX_FULL)
				{
					nDirectSize3 = CL5X_DIRECTING_MAX_FULL;
				}

				if (scaleConnect.GetKind() == (int) ConnectType.Ethernet)
				{
					// The chunk offset is SendStep times 600. SendStep counts the follow-up
					// packets already sent for this PLU.
					nDirectSize1 = ((Ethernet.Client)scaleConnect).SendStep * CL5X_DIRECTING_MAX_ONLY_ING;
					nStep = ((Ethernet.Client)scaleConnect).SendStep;
				}
				else if (scaleConnect.GetKind() == (int) ConnectType.Serial)
				{
					nDirectSize1 = ((Serial.Port)scaleConnect).SendStep * CL5X_DIRECTING_MAX_ONLY_ING;
					nStep = ((Serial.Port)scaleConnect).SendStep;
				}

				// nDirectSize2 is the number of bytes left from that offset; it reaches zero or
				// goes negative once all the text has been sent. dt_spl is the chunk length, at
				// most 600.
				nDirectSize2 = nDirectSize3 - nDirectSize1;
				if (nDirectSize2 > CL5X_DIRECTING_MAX_ONLY_ING)
				{
					dt_spl = CL5X_DIRECTING_MAX_ONLY_ING;
				}
				else
				{
					dt_spl = nDirectSize2;
				}

				int nStepBuff;
				// Trace for 2100 bytes with nutrition in use (TotalSendCount 5). Steps 0 to 2 send
				// 600-byte chunks. At step 3, 300 bytes are left and SendStep is not below 3, so
				// the remaining-part case runs. At step 4, -300 are left, so the nutrition block
				// is sent.
				int Step = GetStepDtIngreNutri(nDirectSize2, nStep, nDirectSize3);
				switch (Step)
				{
					case STEP_DIRECT_INGREDIENT:
					     // The header is 'X=' with the step in 2 hex digits, 'A=' with the total
					     // length in 4 hex digits and 'D=' with the chunk length in 4 hex digits,
					     // each followed by '.', then the chunk bytes. Example: step 1 of 1300
					     // bytes gives 'X=01.A=0514.D=0258.' followed by 600 bytes taken from
					     // offset 600.
					     btPacketBuffer = new byte[601]; //CL5X_DIRECTING_MAX_ONLY_ING + 1
					     Buffer.BlockCopy(strDirectTemporary, nDirectSize1, btPacketBuffer, 0, dt_spl);
					     strTemp = string.Format("X={0:X2}.A={1:X4}.D={2:X4}.", nStep, nDirectSize3, dt_spl);

					     btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
					     Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
					     o_index += btTemp.Length;

					     nStepBuff = dt_spl;
					     Buffer.BlockCopy(btPacketBuffer, 0, btValueTemp, o_index, nStepBuff);
					     o_index += nStepBuff;
					     break;

					case STEP_DIRECT_INGREDIENT_REMAIN:
					     // This case writes the whole buffer, so the chunk is followed by zero
					     // bytes up to the buffer's length while the D= value still states dt_spl.
					     btPacketBuffer = new byte[CL5X_DIRECTING_MAX_ONLY_ING2 + 1]; //CL5X_DIRECTING_MAX_ONLY_ING2 + 1
					     Buffer.BlockCopy(strDirectTemporary, nDirectSize1, btPacketBuffer, 0, dt_spl);

					     strTemp = string.Format("X={0:X2}.A={1:X4}.D={2:X4}.", nStep, nDirectSize3, dt_spl);

					     btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
					     Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
					     o_index += btTemp.Length;

					     nStepBuff = btPacketBuffer.Length;
					     Buffer.BlockCopy(btPacketBuffer, 0, btValueTemp, o_index, nStepBuff);
					     o_index += nStepBuff;
					     break;

					// Nutrition step: the callback returns a dictionary for this department and
					// PLU. Description, serving size text and serving per each go out as a marker
					// ('D=', 'S=' or 'P='), a 2-hex byte length and '.', followed by the bytes.
					// The 'remainDataToquery' text is appended last as it is, with no marker and
					// no length.
					case STEP_DIRECT_NUTRIFACT:
						int nSizeTmp;
					     int nDepart = data.nDepart;
					     int nPLU = (int)data.nPLU;
					     Dictionary<string,string> dicNutriInfo = dgtDtNutriDataReceiveFromDB.Invoke(nDepart, nPLU);

						 string l_Description;
					     dicNutriInfo.TryGetValue("description", out l_Description);
					     lstrBuffer = Language.GetBufferAsCodePage(l_Description, nLanguage);
					     nSizeTmp = lstrBuffer.Length;

					     // Example: a 12-byte description gives 'D=0C.'.
					     strTemp = strTemp = string.Format("D={0:X2}.", nSizeTmp);

					     btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
					     Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
					     o_index += btTemp.Length;

					     Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, nSizeTmp);
					     o_index += nSizeTmp;
					     
					     string lstrSSText;
					     dicNutriInfo.TryGetValue("servingSizeText", out lstrSSText);
					     lstrBuffer = Language.GetBufferAsCodePage(lstrSSText, nLanguage);
					     nSizeTmp = lstrBuffer.Length;

					     strTemp = string.Format("S={0:X2}.", nSizeTmp);

					     btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
					     Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
					     o_index += btTemp.Length;

					     Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, nSizeTmp);
					     o_index += nSizeTmp;

					     string lstrSP;
					     dicNutriInfo.TryGetValue("servingPer", out lstrSP);
					     lstrBuffer = Language.GetBufferAsCodePage(lstrSP, nLanguage);
					     nSizeTmp = lstrBuffer.Length;

					     strTemp = string.Format("P={0:X2}.", nSizeTmp);

					     btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
					     Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
					     o_index += btTemp.Length;

					     Buffer.BlockCopy(lstrBuffer, 0, btValueTemp, o_index, nSizeTmp);
					     o_index += nSizeTmp;

						 string lstrAdditionalData;
						 dicNutriInfo.TryGetValue("remainDataToquery", out lstrAdditionalData);
					     btTemp = Language.GetBufferAsCodePage(lstrAdditionalData, nLanguage);
					     Buffer.BlockCopy(btTemp, 0, btValueTemp, o_index, btTemp.Length);
					     o_index += btTemp.Length;
					     break;
				}

				w_index = o_index;
				int chksum = CHECKSUM.GetBcc(btValueTemp, 0, w_index);
				btValueTemp[o_index++] = (byte)chksum;

				// The header is W47 for the nutrition block (a negative remainder) or when there
				// is no ingredient text at all, and W46 otherwise. PLU, department and length use
				// the same layout as the W02 header.
				if (dt_spl < 0 || nDirectSize3 == 0)
				{
					strTemp = string.Format("W47A{0:X5},{1:X2}L{2:X4}:", data.nPLU, data.nDepart, w_index);
				}
				else
				{
					strTemp = string.Format("W46A{0:X5},{1:X2}L{2:X4}:", data.nPLU, data.nDepart, w_index);					
				}

				w_index = o_index;
				o_index = 0;

				btPacketBuffer = Language.GetBufferAsCodePage(strTemp, nLanguage);
				if (btRtnBuffer == null)
				{
					btRtnBuffer = new byte[w_index + btPacketBuffer.Length];
				}

				Buffer.BlockCopy(btPacketBuffer, 0, btRtnBuffer, o_index, btPacketBuffer.Length);
				o_index += btPacketBuffer.Length;
				Buffer.BlockCopy(btValueTemp, 0, btRtnBuffer, o_index, w_index);
				o_index += w_index;

				// SendStep advances only on follow-up packets, never on the W02 record.
				if (scaleConnect.GetKind() == (int) ConnectType.Ethernet)
				{
					((Ethernet.Client)scaleConnect).SendStep++;
					nStep = ((Ethernet.Client)scaleConnect).SendStep;
					nTotalSendCount = ((Ethernet.Client)scaleConnect).TotalSendCount;
				}
				else if (scaleConnect.GetKind() == (int) ConnectType.Serial)
				{
					((Serial.Port)scaleConnect).SendStep++;
					nStep = ((Serial.Port)scaleConnect).SendStep;
					nTotalSendCount = ((Serial.Port)scaleConnect).TotalSendCount;
				}

				int nSendCount = nTotalSendCount;
				// Once the last planned packet is built, TotalSendCount goes back to 0 so the next
				// call for a new PLU starts with a W02 record, and the nutrition flag is cleared.
				// Example: with TotalSendCount 3, packets for steps 0, 1 and 2 are sent and the
				// reset happens after the third.
				if (nStep == nSendCount)
				{
					if (scaleConnect.GetKind() == (int) ConnectType.Ethernet)
					{
						((Ethernet.Client)scaleConnect).TotalSendCount = 0;
					}
					else if (scaleConnect.GetKind() == (int) ConnectType.Serial)
					{
						((Serial.Port)scaleConnect).TotalSendCount = 0;
					}
					m_onDtNutri = 0;
				}
			}

			// Both branches end with RESULT_PACKET_OK; only the department and PLU check above
			// returns an error.
			nResult = GaltaViaComm.RESULT_PACKET_OK;
			return btRtnBuffer;
		}

		private static int getFieldLevel(int fieldId)
		{
			// Returns 3 for a field missing from the PLU schema, otherwise the field's configured
			// level. Callers treat a value below 3 as the field being in use.
			int level = 3;

			if(LibConfig.Instance.GetTableSchema(DBTable.Plu).ContainsKey(fieldId))
			{
				level = LibConfig.Instance.GetFieldInfo(fieldId).nLevel;
			}
			return level;
		}

		private static int GetStepDtIngreNutri(int nRemain, int nSendCount, int nTotal)
		{
			// Chooses the follow-up packet kind from the bytes left, the current step and the
			// total length. A positive remainder at step 0, 1 or 2 sends a normal chunk. A
			// negative remainder, or a total of 0, sends the nutrition block. Anything else,
			// including step 3 or later or a remainder of exactly 0, takes the remaining-part
			// case.
			int Step = STEP_TYPE_ERROR;
			if (nRemain > 0 && nSendCount < 3 && nTotal != 0)
			{			
				Step = STEP_DIRECT_INGREDIENT;
			}
			else if(nRemain < 0 || nTotal == 0)
			{			
				Step = STEP_DIRECT_NUTRIFACT;
			}
			else
			{			
				Step = STEP_DIRECT_INGREDIENT_REMAIN;
			}
			return Step;
		}
		/// <summary>
		/// Get Comm Step For UploadAll
		/// </summary>
		/// <param name="curPlu"></param>
		/// <returns></returns>
		public static int GetCommStepForUploadAll(Scale.Data.Structure.Plu curPlu)
		{
			// Chooses the next upload request for the record. A known direct ingredient size comes
			// first, then a pending nutrition request, otherwise a plain record request. The three
			// branches cover every case, so the starting COMM_TYPE_ERROR is always replaced.
			int nCommStepNo = COMM_TYPE_ERROR;

			if (curPlu.nDirectSize > 0)
			{
				nCommStepNo = COMM_TYPE_DIRECT_INGREIDENT;
			}
			else if (m_onDtNutri == 1)
			{
				nCommStepNo = COMM_TYPE_DIRECT_NUTRIFACT;
			}
			else
			{
				nCommStepNo = COMM_TYPE_PLU;
			}

			return nCommStepNo;
		}

		/// <summary>
		/// Make Protocol For Upload All
		/// </summary>
		/// <param name="nLanguage"></param>
		/// <param name="curPlu"></param>
		/// <param name="strTemp"></param>
		/// <param name="btTemp"></param>
		/// <param name="btRtnBuffer"></param>
		/// <param name="nOffset"></param>
		/// <param name="dwBlockNumber"></param>
		/// <param name="scaleConnect"></param>
		/// <returns></returns>
		public static byte[] MakeProtocol4UploadAll(int nLanguage,
			Scale.Data.Structure.Plu curPlu,
			ref string strTemp,
			ref byte[] btTemp,
			byte[] btRtnBuffer,
			int nOffset,
			UInt32 dwBlockNumber,
			IConnect scaleConnect)
		{
			// Builds the request text, encodes it and appends '\n'. No case handles
			// COMM_TYPE_ERROR, and GetCommStepForUploadAll never returns it.
			switch (GetCommStepForUploadAll(curPlu))
			{
				case COMM_TYPE_PLU:
					// Requests by the upload index nNo, not by PLU number. Example: department 1
					// with nNo 5 gives 'R02F01000005,00'. When field 400 is in use the flag is set
					// here, so a following request for this record without ingredient text becomes
					// R47.
					strTemp = string.Format("R02F{0:X2}{1:X6},00", curPlu.nDepart, curPlu.nNo);
					if (getFieldLevel(400) < 3) // direct nutrition fact field
					{
						//reset 
						m_onDtNutri = 1;
					}
					break;

				case COMM_TYPE_DIRECT_INGREIDENT:					
					// Asks for ingredient block dwBlockNumber of this PLU; the block number is the
					// connection's SendCountInOneStep. A text longer than 600 bytes advances that
					// counter, so the next R46 asks for the next block.
					strTemp = string.Format("R46F{0:X2}{1:X6},{2:X2}", curPlu.nDepart, curPlu.nPLU, dwBlockNumber);

					// for increase send data count
					if (curPlu.nDirectSize > CL5X_DIRECTING_MAX_ONLY_ING)
					{					
						if (scaleConnect.GetKind() == (int) ConnectType.Ethernet)
						{
							 ((Ethernet.Client)scaleConnect).SendCountInOneStep++;					
						}
						else if (scaleConnect.GetKind() == (int) ConnectType.Serial)
						{
							((Serial.Port)scaleConnect).SendCountInOneStep++;
						}
					}
					break;

				// nutrifacted data down
				case COMM_TYPE_DIRECT_NUTRIFACT:					
					// Requests the nutrition data by the PLU and department numbers stored for it,
					// and clears the flag so the request is made only once.
					strTemp = string.Format("R47F{0:X5},{1:X2}", curPlu.pluNo4DirectNutri, curPlu.deptNo4DirectNutri);
					
					m_onDtNutri = 0;					
					break;				
			}

			btTemp = Language.GetBufferAsCodePage(strTemp, nLanguage);
			// The btRtnBuffer argument is replaced. The result holds the encoded text followed by
			// one newline byte, so it always has at least one byte.
			btRtnBuffer = new byte[btTemp.Length + 1];
			Buffer.BlockCopy(btTemp, 0, btRtnBuffer, nOffset, btTemp.Length);
			btRtnBuffer[btTemp.Length] = (byte)'\n';

            return btRtnBuffer;
		}

		/// <summary>
		/// make packet for upload PLU
		/// </summary>
		/// <param name="nLanguage"></param>
		/// <param name="sendData"></param>
		/// <param name="nResult"></param>
		/// <returns></returns>
		public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			byte[] btRtnBuffer = null;

			byte[] btTemp = null;

			string strTemp = "";
			int nOffset = 0;

			uint dwBlockNumber = 0;

			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				string cVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
				// The block number for an R46 request comes from the connection's
				// SendCountInOneStep.
				dwBlockNumber = Convert.ToUInt32(((Ethernet.Client)scaleConnect).SendCountInOneStep);
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				string cVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
				dwBlockNumber = Convert.ToUInt32(((Serial.Port)scaleConnect).SendCountInOneStep);
			}

			Scale.Data.Structure.Plu data = (Scale.Data.Structure.Plu)sendData;
			nResult = GaltaViaComm.RESULT_PACKET_OK;
			
			// A plain upload checks nNo, the upload index, where the other builders check nPLU.
			if (data.nDepart < 1 || data.nNo < 1)
			{
				nResult = GaltaViaComm.RESULT_SEND_DEPARTNO_ERROR;
				return btRtnBuffer;
			}

			btRtnBuffer = MakeProtocol4UploadAll(nLanguage, data, 
				ref strTemp, 
				ref btTemp, 
				btRtnBuffer, 
				nOffset,
				dwBlockNumber,
				scaleConnect);

			// MakeProtocol4UploadAll always returns at least the newline byte, so this branch
			// always sets RESULT_PACKET_OK.
			if (btRtnBuffer.Length != 0)
			{
				nResult = ScaleComm.RESULT_PACKET_OK;
			}
            else
            {
                nResult = ScaleComm.RESULT_PACKET_FAIL;
            }

			return btRtnBuffer;
		}

		/// <summary>
		/// make packet for upload one PLU
		/// </summary>
		/// <param name="nLanguage"></param>
		/// <param name="scaleConnect"></param>
		/// <param name="sendData"></param>
		/// <param name="nResult"></param>
		/// <returns></returns>
		public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			byte[] btRtnBuffer = null;

			//if field not shown
			byte[] lstrBuffer = null;

			uint dwBlockNumber = 0;
			string cVersion = "";

			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				int nModel = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				cVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
				dwBlockNumber = Convert.ToUInt32(((Ethernet.Client)scaleConnect).SendCountInOneStep);
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				int nModel = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
				cVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
				dwBlockNumber = Convert.ToUInt32(((Serial.Port)scaleConnect).SendCountInOneStep);
			}

			int nOffset = 0;
			int nCountry = VERSION.GetNation(cVersion);
			int nModelNo = VERSION.GetIntDataVer(cVersion); 
			int nDataVer = VERSION.GetIntMainVer(cVersion);

			Scale.Data.Structure.Plu data = (Scale.Data.Structure.Plu)sendData;
			nResult = ScaleComm.RESULT_PACKET_OK;
			
			// Upload-one requests by PLU number, so nPLU must be at least 1.
			if (data.nDepart < 1 || data.nPLU < 1)
			{
				nResult = ScaleComm.RESULT_SEND_DEPARTNO_ERROR;
				return btRtnBuffer;
			}			

			// A record already known to carry direct ingredient text is requested block by block
			// with R46; otherwise it is requested once with R13. Example: department 2 with PLU
			// 100 gives 'R13F02000064,00' followed by a newline.
			if (data.nDirectSize > 0)
			{			
				lstrBuffer = Language.GetBufferAsCodePage(string.Format("R46F{0:X2}{1:X6},{2:X2}", data.nDepart, data.nPLU, dwBlockNumber), nLanguage);
				btRtnBuffer = new byte[lstrBuffer.Length + 1];
				Buffer.BlockCopy(lstrBuffer, 0, btRtnBuffer, nOffset, lstrBuffer.Length);
				btRtnBuffer[lstrBuffer.Length] = (byte)'\n';

				// for increase send data count
				if (data.nDirectSize > CL5X_DIRECTING_MAX_ONLY_ING)
				{
					if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
					{
						((Ethernet.Client)scaleConnect).SendCountInOneStep++;
					}
					else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
					{
						((Serial.Port)scaleConnect).SendCountInOneStep++;
					}
				}
			}
			else
			{
				lstrBuffer = Language.GetBufferAsCodePage(string.Format("R13F{0:X2}{1:X6},00", data.nDepart, data.nPLU), nLanguage);
				btRtnBuffer = new byte[lstrBuffer.Length + 1];
				Buffer.BlockCopy(lstrBuffer, 0, btRtnBuffer, nOffset, lstrBuffer.Length);
				btRtnBuffer[lstrBuffer.Length] = (byte)'\n';
			}

			if (btRtnBuffer.Length != 0)
			{
				nResult = ScaleComm.RESULT_PACKET_OK;
			}
            else
            {
                nResult = ScaleComm.RESULT_PACKET_FAIL;

            }
            return btRtnBuffer;
		}

		/// <summary>
		/// make packet for delete all PLU
		/// </summary>
		/// <param name="nLanguage"></param>
		/// <param name="scaleConnect"></param>
		/// <param name="sendData"></param>
		/// <param name="nResult"></param>
		/// <returns></returns>
		public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
		{
			byte[] btRtnBuffer = null;

			string tempFwVer = "";
			int nTotalSendCount = 0;

			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				tempFwVer = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
				nTotalSendCount = ((Ethernet.Client)scaleConnect).TotalSendCount;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				((Serial.Port)scaleConnect).ScaleInfo.GetModel();
				tempFwVer = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
				nTotalSendCount = ((Serial.Port)scaleConnect).TotalSendCount;
			}

			// A trimmed version string shorter than 5 characters ends the call with null and
			// leaves nResult unchanged.
			tempFwVer = tempFwVer.Trim();
			if (tempFwVer.Length < 5)
			{
				return btRtnBuffer;
			}

			int nMainVer = VERSION.GetIntMainVer(tempFwVer);
			int nSubVer = VERSION.GetIntSubVer(tempFwVer);

			nResult = 0;
			// The first call sends 'C43A02\n' and reports 6 if field 400 is in the schema, or 1 if
			// it is not. A later call with TotalSendCount above 0 sends 'C43F48,02\n' and reports
			// 1. Both packets need main version 134 with sub version 4 or later, or a main version
			// above 134. On older firmware the allocated buffer is returned with no bytes written
			// and nResult 0.
			if (nTotalSendCount == 0)
			{
				btRtnBuffer = new byte[7];
				if ((nMainVer == 134 && nSubVer >= 4) || nMainVer > 134)
				{
					int nOffset = 0;
					btRtnBuffer[nOffset++] = (byte)'C';
					btRtnBuffer[nOffset++] = (byte)'4';
					btRtnBuffer[nOffset++] = (byte)'3';
					btRtnBuffer[nOffset++] = (byte)'A';
					btRtnBuffer[nOffset++] = (byte)'0';
					btRtnBuffer[nOffset++] = (byte)'2';
					btRtnBuffer[nOffset++] = (byte)'\n';

					// Only the field's presence in the schema is checked here, not its level as
					// getFieldLevel does.
					if (PluSchema.ContainsKey(400)) // direct nutrition fact field
					{
						nTotalSendCount++;					

						if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
						{
							((Ethernet.Client)scaleConnect).TotalSendCount = nTotalSendCount;						
						}
						else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
						{
							((Serial.Port)scaleConnect).TotalSendCount = nTotalSendCount;						
						}

						if (btRtnBuffer.Length != 0)
						{
							nResult = 6;
						}
                        else
                        {
                            nResult = ScaleComm.RESULT_PACKET_FAIL;

                        }
                    }
					else
					{
						nResult = 1;
					}
				}
			}
			else
			{
				btRtnBuffer = new byte[10];
				if ((nMainVer == 134 && nSubVer >= 4) || nMainVer > 134)
				{
					int nOffset = 0;
					btRtnBuffer[nOffset++] = (byte)'C';
					btRtnBuffer[nOffset++] = (byte)'4';
					btRtnBuffer[nOffset++] = (byte)'3';
					btRtnBuffer[nOffset++] = (byte)'F';
					btRtnBuffer[nOffset++] = (byte)'4';
					btRtnBuffer[nOffset++] = (byte)'8';
					btRtnBuffer[nOffset++] = (byte)',';
					btRtnBuffer[nOffset++] = (byte)'0';
					btRtnBuffer[nOffset++] = (byte)'2';
					btRtnBuffer[nOffset++] = (byte)'\n';
					nResult = 1;
				}
			}

			return btRtnBuffer;
		}

		/// <summary>
		/// make packet for delete one PLU
		/// </summary>
		/// <param name="nLanguage"></param>
		/// <param name="scaleConnect"></param>
		/// <param name="sendData"></param>		
		/// <returns></returns>
		public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			byte[] btRtnBuffer =null;

			//if field not shown
			byte[] btLocalBuffer = null;
			
			// Scratch buffer that the command and its newline are staged in before they are copied
			// to an exactly sized result.
			byte[] btTempBuffer = new byte[1024 * 4];

			int nTotalSendCount = 0;

			int nOffset = 0;
			Scale.Data.Structure.Plu data = (Scale.Data.Structure.Plu)sendData;
			
			if (data.nDepart < 1 || data.nPLU < 1)
			{
				nResult = ScaleComm.RESULT_SEND_DEPARTNO_ERROR;
				return btRtnBuffer;
			}

			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				nTotalSendCount = ((Ethernet.Client)scaleConnect).TotalSendCount;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				nTotalSendCount = ((Serial.Port)scaleConnect).TotalSendCount;
			}

			// The first call sends 'C43F13,' with the department in 2 hex digits and the PLU in 6.
			// If field 400 is in the schema, TotalSendCount is raised, and the next call sends
			// 'C43F47,' with the PLU first and the department second. Example: department 1 with
			// PLU 25 gives 'C43F13,01000019', then 'C43F47,00001901', each ending in a newline.
			if (nTotalSendCount == 0)
			{
				btLocalBuffer = Language.GetBufferAsCodePage(string.Format("C43F13,{0:X2}{1:X6}", data.nDepart, data.nPLU), nLanguage);
				Buffer.BlockCopy(btLocalBuffer, 0, btTempBuffer, nOffset, btLocalBuffer.Length);
				nOffset += btLocalBuffer.Length;
				btTempBuffer[nOffset++] = (byte)'\n';

				btRtnBuffer = new byte[nOffset];
				Buffer.BlockCopy(btTempBuffer, 0, btRtnBuffer, 0, nOffset);

				if (PluSchema.ContainsKey(400)) // direct nutrition fact field
				{
					nTotalSendCount++;					
			

					if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
					{
						((Ethernet.Client)scaleConnect).TotalSendCount = nTotalSendCount;						
					}
					else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
					{
						((Serial.Port)scaleConnect).TotalSendCount = nTotalSendCount;						
					}

					if (btRtnBuffer.Length != 0)
					{
						nResult = ScaleComm.RESULT_PACKET_OK;
					}
                    else
                    {
                        nResult = ScaleComm.RESULT_PACKET_FAIL;
                    }
                }
				else
				{
					if (btRtnBuffer.Length != 0)
					{
						nResult = ScaleComm.RESULT_PACKET_OK;
					}
					else
					{
						nResult = ScaleComm.RESULT_PACKET_FAIL;
					}
				}
			}
			else
			{
				int nIndix = 0;
				btLocalBuffer = Language.GetBufferAsCodePage(string.Format("C43F47,{0:X6}{1:X2}", data.nPLU, data.nDepart), nLanguage);
				Buffer.BlockCopy(btLocalBuffer, 0, btTempBuffer, nIndix, btLocalBuffer.Length);
				nIndix += btLocalBuffer.Length;
				btTempBuffer[nIndix++] = (byte)'\n';

				btRtnBuffer = new byte[nIndix];
				Buffer.BlockCopy(btTempBuffer, 0, btRtnBuffer, nOffset, nIndix);

				// The buffer always holds at least the newline, so the result is always
				// RESULT_PACKET_OK.
				if (btRtnBuffer.Length != 0)
				{
					nResult = ScaleComm.RESULT_PACKET_OK;
				}
				else
				{
					nResult = ScaleComm.RESULT_PACKET_FAIL;
				}
			}

			return btRtnBuffer;
		}
        /// <summary>
        /// PLU Download
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btNowBuffer"></param>
        /// <param name="nNowSize"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
		public static Scale.Data.IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, 
			ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
		    Scale.Data.Structure.Plu data = new Scale.Data.Structure.Plu();

			int nIndex = 0;
			int nTotalSendCount = 0;

			// A null or empty reply stops the exchange; the returned record has department and PLU
			// 0.
			if (btNowBuffer == null || nNowSize == 0)
			{
				nCommState = ScaleComm.COMM_STOP;
				data.nDepart = 0;
				data.nPLU =0;
				return data;
			}

			// CheckRecvPacket appends this fragment to the connection's receive buffer. Until it
			// reports a whole packet, this method returns an empty record and leaves nCommState
			// unchanged, so the caller waits for more data.
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != ScaleComm.RESULT_PACKET_OK)
			{
				return data;
			}

			byte[] btRecvBuffer = null;
			int nRecvCurSize = 0;
			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				nRecvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			string model = "";
			int chr_index = 0;
			char temp_chr;
			// Collects the reply text from its start position up to the newline; on success it is
			// returned in strName1.
			for (chr_index = 0, nIndex = RecvHandler.GetStartPosition(btRecvBuffer, nRecvCurSize); (btRecvBuffer[nIndex + chr_index] != '\n') && (nIndex + chr_index < nRecvCurSize); chr_index++)
            {
				temp_chr = (char)btRecvBuffer[nIndex + chr_index];
				model = model + temp_chr;
            }
			
			// GetDataPosition finds where the reply data starts, and the byte there decides
			// between success and error.
			nIndex = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);
			if (nIndex < nRecvCurSize)
			{
				// Any reply whose data does not start with 'E' counts as success: COMM_END, with
				// department, PLU, type and price all set to 1.
				if (btRecvBuffer[nIndex] != 'E')
				{
					nCommState = ScaleComm.COMM_END;
					data.nDepart = 1;
					data.nPLU =1;
					data.nPLUType = 1;
					data.nUnitPrice = 1;
					data.strName1 = model;
				}
				else
				{
					// An error reply carries two hex digits after 'E'. 0x99 maps to state -89,
					// 0xFE maps to -254, and any other code becomes the state itself; for example
					// 'E1A' gives 26.
					int str = Convert.ToInt32(string.Format("{0}{1}", Convert.ToChar(btRecvBuffer[nIndex + 1]), Convert.ToChar(btRecvBuffer[nIndex + 2])), 16);
					switch (str)
					{
						case 0x99:
							nCommState = -89;
							break;
						
						case 0xFE:
							nCommState = -254;
							break;

						default:
							nCommState = str;
							break;
					}

					data.nDepart = 0;
					data.nPLU = 0;
				}
				
				if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
				{
					nTotalSendCount = ((Ethernet.Client)scaleConnect).TotalSendCount;
					nIndex = ((Ethernet.Client)scaleConnect).SendStep;
				}
				else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
				{
					nTotalSendCount = ((Serial.Port)scaleConnect).TotalSendCount;
					nIndex = ((Serial.Port)scaleConnect).SendStep;
				}

				// While planned packets remain (TotalSendCount above SendStep) the result is 6.
				// Make4DeleteAll and Interprete4Upload use the same value when another packet of
				// the same item is still due.
				if (nTotalSendCount > nIndex)
				{
					nResult = 6;
				}
				else
				{
					nResult = ScaleComm.RESULT_PACKET_OK;
				}
			}

			return data;
		}

        /// <summary>
        /// for Upload / UploadOne
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btNowBuffer"></param>
        /// <param name="nNowSize"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
		public static Scale.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, 
			ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
		    // Parses an upload reply by its command byte and the two characters after it: '02' is
		    // a full PLU record, '46' an ingredient block and '47' a nutrition block. '46' and
		    // '47' replies continue the record that SaveRecvData left in the connection's
		    // TempData. A '47' reply returns a Dt_nutrition instead of a Plu.
		    Scale.Data.Structure.Plu data = new Scale.Data.Structure.Plu();
			
			Scale.Data.Structure.Dt_nutrition clTempDtNutriData = new Scale.Data.Structure.Dt_nutrition();

			byte[] lstrBuffer = null;
			byte[] btMakeBuffer = new byte[2];
			byte[] INBuffer = new byte[4];
			string lstrTemp = "";
			string tempFwVer = "";
			int nResultStep = 0;
			int nFieldId = 0;
			int nValueType = 0;
			int nOutLen	= 0;
			int total_nutri_len = 0;
			
			
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			

			// An 'R47:E95' reply (RESULT_DIRECT_SEND_NO_ACK) is let through here. When its first
			// byte is not PLU_WRITE_INPUT, the final else branch turns it into COMM_END with
			// RESULT_PACKET_OK.
			if (nResult != ScaleComm.RESULT_PACKET_OK && nResult != ScaleComm.RESULT_DIRECT_SEND_NO_ACK)
			{
				return data;
			}

			byte[] btRecvBuffer = null;
			int nRecvCurSize = 0;
			int nModel = 0;

			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
				nModel = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				nRecvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
				nModel = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
			}

			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				tempFwVer = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				tempFwVer = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
			}

			int nIndex = 0;
			int nValIndex	= 0;
			int nDataLen = 0;
			int pnationNo = VERSION.GetNation(tempFwVer);
			int pDataVer = VERSION.GetIntDataVer(tempFwVer);
			int pMainVer = VERSION.GetIntMainVer(tempFwVer);
			int nKindPrefix = 0;
			int nNutriFact= 0;
			string tempData = "";
			UInt32[] nutr_val = null;
			int pnslNo = VERSION.GetNation(tempFwVer);
			int pSubVer = VERSION.GetIntSubVer(tempFwVer);

			// Encoding.Default decodes the two bytes after the command byte; they select the kind
			// of reply.
			tempData = Encoding.Default.GetString(btRecvBuffer, 1, 2);
			if (btRecvBuffer[nIndex].CompareTo((byte)ScaleCommand.PLU_WRITE_INPUT) == 0)
			{
				if (tempData == "02")
				{
					// Field parser for a '02' reply. The loop advances one byte per pass, and each
					// parsing step leaves nIndex one byte short of the next token so that the next
					// pass lands on it.
					while (nIndex < nRecvCurSize)
					{
						nIndex++;
					
						//Plu No
						if (nResultStep == 0 && btRecvBuffer[nIndex] == Convert.ToByte('A'))
						{
							// 'A' is followed by the PLU number in 5 hex digits.
							nIndex++;
							lstrBuffer = new byte[5];
							Buffer.BlockCopy(btRecvBuffer, nIndex, lstrBuffer, 0, 5);
							lstrTemp = Language.GetStringOfBuffer(lstrBuffer);
							data.nPLU = Convert.ToUInt32(lstrTemp, 16);
							nIndex += 5;
							nFieldId = 0;
							nResultStep++;
						}

						// read length
						if ((nResultStep == 1) && (btRecvBuffer[nIndex] == Convert.ToByte('L')))
						{
							nIndex++;
							Array.Clear(INBuffer, 0, INBuffer.Length);
							Buffer.BlockCopy(btRecvBuffer, nIndex, INBuffer, 0, 4);
							lstrTemp = Language.GetStringOfBuffer(INBuffer);
							// The 4-digit length after 'L' is converted and the result discarded;
							// CheckRecvPacket has already used it to size the packet.
							Convert.ToInt32(lstrTemp, 16);
							nIndex += 4;
							nFieldId = 0;
							nResultStep++;
						}

						// read field nCount
						if ((nResultStep == 2) && (btRecvBuffer[nIndex] == Convert.ToByte('N')) && (btRecvBuffer[nIndex + 1] == Convert.ToByte('=')))
						{
							nIndex += 2;

							Array.Clear(INBuffer, 0, INBuffer.Length);
							Buffer.BlockCopy(btRecvBuffer, nIndex, INBuffer, 0, 4);
							lstrTemp = Language.GetStringOfBuffer(INBuffer);

							nNutriFact  = Convert.ToInt32(lstrTemp, 16);
							nIndex += 4;
							nFieldId = 0;
							nResultStep++;

							// A field count of 0 ends the list with state -99, which
							// ChangeStateForUploadAll turns into COMM_END. A count of 65535 (FFFF)
							// sets COMM_UPLOADONE_NOECIST. Both clear nPLU, so the final check
							// does not override them.
							if (nNutriFact == 0)
							{
								nCommState = -99; // no more PLU on the scale
								data.nPLU = 0;
								break;
							}
							else if (nNutriFact == 65535)
							{
								nCommState = ScaleComm.COMM_UPLOADONE_NOECIST;
								data.nPLU = 0;
								break;
							}
						}

						if (nResultStep == 3)
						{						
							if ( nFieldId == 0 )
							{							
								// A field starts at 'F='. The next pass lands on '=', and the
								// branch below reads from the byte after it.
								if ( btRecvBuffer[ nIndex ] == Convert.ToByte( 'F' ) && btRecvBuffer[ nIndex + 1 ] == Convert.ToByte( '=' ) )
								{
									nFieldId++;
								}
							} 
							else if ( nFieldId == 1 )
							{							
								// Reads the field id (2 hex digits), the type (2 hex digits) and
								// the value length, skipping one separator after each. Field id 99
								// has a 4-digit length and skips 5 bytes; all other ids have 2
								// digits and skip 3. Example: for a 2-digit length the value
								// starts 10 bytes after '='.
								++nIndex;

								Array.Clear(btMakeBuffer, 0, btMakeBuffer.Length);
								Buffer.BlockCopy(btRecvBuffer, nIndex, btMakeBuffer, 0, 2);

								lstrTemp = Language.GetStringOfBuffer(btMakeBuffer);
								nKindPrefix = Convert.ToInt32(lstrTemp, 16);
								nIndex += 3;

								Array.Clear(btMakeBuffer, 0, btMakeBuffer.Length);
								Buffer.BlockCopy(btRecvBuffer, nIndex, btMakeBuffer, 0, 2);

								lstrTemp = Language.GetStringOfBuffer(btMakeBuffer);
								nValueType = Convert.ToInt32(lstrTemp, 16);
								nIndex += 3;

								if (nKindPrefix != 99)
								{							
									Array.Clear(btMakeBuffer, 0, btMakeBuffer.Length);
									Buffer.BlockCopy(btRecvBuffer, nIndex, btMakeBuffer, 0, 2);

									lstrTemp = Language.GetStringOfBuffer(btMakeBuffer);
									nValIndex = Convert.ToInt32(lstrTemp, 16);
									nIndex += 3;
								} 
								else
								{
									Array.Clear(INBuffer, 0, INBuffer.Length);
									Buffer.BlockCopy(btRecvBuffer, nIndex, INBuffer, 0, 4);

									lstrTemp = Language.GetStringOfBuffer(INBuffer);
									nValIndex = Convert.ToInt32(lstrTemp, 16);
									nIndex += 5;
								}
														
								// A length that runs past the received data is clipped to what is
								// left, never below 0.
								if (nValIndex > nRecvCurSize - nIndex)
								{
									nValIndex = Math.Max(0, nRecvCurSize - nIndex);
								}
								lstrBuffer = new byte[nValIndex];
								Buffer.BlockCopy(btRecvBuffer, nIndex, lstrBuffer, 0, nValIndex);

								// A zero-length value leaves the field at its default.
								if (nValIndex > 0)
								{
									SetField(VERSION.GetNation(tempFwVer), 
										nLanguage, nKindPrefix, nValueType, 
										nValIndex, 
										nModel, 
										lstrBuffer, 
										ref data);

									nIndex += nValIndex;
								}
							
								// Steps back one byte so the loop's increment lands on the byte
								// right after the value.
								nIndex--;
								nFieldId = 0;
							}
						}
					}

					// This is the same gate as the download split send. On scales that pass it, a
					// record with direct ingredient text, or one whose nutrition is in use and not
					// yet fetched, is saved on the connection, and RESULT_DIRECT_SEND tells the
					// caller to continue with R46 or R47. Otherwise nResult keeps the value
					// CheckRecvPacket returned.
					if ((pnslNo == 2 || pnslNo == 5) && nModel == 3000 ||
							(nModel == GaltaVia.ModelInfo.ID_CL6000 ) ||
							(nModel == GaltaVia.ModelInfo.ID_CL5000 && ((pMainVer > SCALE_MAINVERSION_194) || (pMainVer == SCALE_MAINVERSION_194 && pSubVer >= SCALE_SUBVERSION_8))) ||
                            ((nModel == GaltaVia.ModelInfo.ID_CL5500 || nModel == GaltaVia.ModelInfo.ID_CL5200 || nModel == GaltaVia.ModelInfo.ID_CL5210) && ((pMainVer > SCALE_MAINVERSION_294) || (pMainVer == SCALE_MAINVERSION_294 && pSubVer >= SCALE_SUBVERSION_8))) ||
							(nModel == GaltaVia.ModelInfo.ID_CL7200 && pMainVer >= SCALE_MAINVERSION_301 || pDataVer == SCALE_DATA_VERSION)) // TM-2786
					{
						int flag_direct = getFieldLevel(400); // direct nutrition fact field
						if (data.nDirectSize > 0)
						{
							SaveRecvData(scaleConnect, data); 						  
							nResult = GaltaViaComm.RESULT_DIRECT_SEND;								
						}
						else if( flag_direct < 3 && m_onDtNutri == 0)
						{
							SaveRecvData(scaleConnect, data); 						  
							nResult = GaltaViaComm.RESULT_DIRECT_SEND;							
						}
					}
					else
					{
						nResult = ScaleComm.RESULT_PACKET_OK;
					}

					// Only a record that finishes here advances LastUploadNo, so SetNextUploadNo
					// asks for the next entry.
					if (nResult == ScaleComm.RESULT_PACKET_OK)
					{
						if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
						{
							((Ethernet.Client)scaleConnect).LastUploadNo++;
						}
						else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
						{
							((Serial.Port)scaleConnect).LastUploadNo++;
						}
					}
				}
				else if (tempData == "46")
				{
					// '46' reply: the record being rebuilt is the one SaveRecvData stored in
					// TempData.arrData[0].
					if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
					{
						int nSendSize = ((Ethernet.Client)scaleConnect).RecvDataSize;
												
						data = (GaltaVia.Data.Structure.Plu)((Ethernet.Client)scaleConnect).TempData.arrData[0];
					}
					else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
					{
						int nSendSize = ((Serial.Port)scaleConnect).RecvDataSize;						
						data = (GaltaVia.Data.Structure.Plu)((Serial.Port)scaleConnect).TempData.arrData[0];
					}
			
					// Tokens are read in order: 'A' with the PLU number, 'L' with the length, 'X='
					// with the transfer number, 'A=' with the full ingredient length, then 'D'
					// with the chunk.
					while (nIndex < nRecvCurSize)
					{
						nIndex++;
					
						//Plu No
						if (nFieldId == 0 && btRecvBuffer[nIndex] == Convert.ToByte('A'))
						{
							nIndex++;
							lstrBuffer = new byte[5];
							Buffer.BlockCopy(btRecvBuffer, nIndex, lstrBuffer, 0, 5);
							lstrTemp = Language.GetStringOfBuffer(lstrBuffer);
							data.nPLU = Convert.ToUInt32(lstrTemp, 16);
							nIndex += 5;
							nResultStep = 0;
							nFieldId++;
						}

						// length
						if (nFieldId == 1 && btRecvBuffer[nIndex] == Convert.ToByte('L'))
						{
							nIndex++;
							Array.Clear(INBuffer, 0, INBuffer.Length);
							Buffer.BlockCopy(btRecvBuffer, nIndex, INBuffer, 0, 4);
							lstrTemp = Language.GetStringOfBuffer(INBuffer);
							Convert.ToInt32(lstrTemp, 16);
							nIndex += 4;
							nResultStep = 0;
							nFieldId++;
						}

						// Trans 
						if (nFieldId == 2 && btRecvBuffer[nIndex] == Convert.ToByte('X') && btRecvBuffer[nIndex + 1] == Convert.ToByte('='))
						{
							// The transfer number after 'X=' is read as 2 hex digits and
							// discarded.
							nIndex += 2;

							Array.Clear(INBuffer, 0, btMakeBuffer.Length);
							Buffer.BlockCopy(btRecvBuffer, nIndex, btMakeBuffer, 0, 2);
							lstrTemp = Language.GetStringOfBuffer(btMakeBuffer);
							Convert.ToInt32(lstrTemp, 16);
							nIndex += 2;
							nResultStep = 0;
							nFieldId++;
						}

						// length of ingredient
						if (nFieldId == 3 && btRecvBuffer[nIndex] == Convert.ToByte('A') && btRecvBuffer[nIndex + 1] == Convert.ToByte('='))
						{
							// 'A=' holds the full ingredient length in 4 hex digits; it is the
							// target the accumulated size must reach.
							nIndex += 2;

							Array.Clear(INBuffer, 0, INBuffer.Length);
							Buffer.BlockCopy(btRecvBuffer, nIndex, INBuffer, 0, 4);
							lstrTemp = Language.GetStringOfBuffer(INBuffer);
							nOutLen = Convert.ToInt32(lstrTemp, 16);
							nIndex += 4;
							nResultStep = 0;
							nFieldId++;
						}

						//ingredient
						if (nFieldId == 4)
						{
							if (nResultStep == 0)
							{
								if (btRecvBuffer[nIndex] == Convert.ToByte('D'))
								{
									nResultStep++;
								}
							}
							else if (nResultStep == 1)
							{
								// Starting from 'D', the read begins 3 bytes later and takes 3 hex
								// digits, then skips those digits and one more byte to reach the
								// text. For 'D=0258.' it reads '258', which is 600 bytes, and the
								// text starts right after the '.'.
								nIndex+=2;
								Array.Clear(INBuffer, 0, INBuffer.Length);
								Buffer.BlockCopy(btRecvBuffer, nIndex, INBuffer, 0, 3);
								lstrTemp = Language.GetStringOfBuffer(INBuffer).Trim(new char[] { '\0' });
								nDataLen = Convert.ToInt32(lstrTemp, 16);
								nIndex+=4;
								if (nDataLen > nRecvCurSize - nIndex)
								{
									nDataLen = Math.Max(0, nRecvCurSize - nIndex);
								}
								lstrBuffer = new byte[nDataLen];
								Buffer.BlockCopy(btRecvBuffer, nIndex, lstrBuffer, 0, nDataLen);
								// MakeFullPluData appends this chunk to the record's ingredient
								// texts and returns the bytes counted on the connection so far,
								// including this chunk.
								total_nutri_len = MakeFullPluData(scaleConnect, nDataLen, lstrBuffer, data, nLanguage, pnslNo);
								// Once that total reaches the 'A=' length, the record is complete:
								// the back buffer is cleared, LastUploadNo advances and the block
								// counter restarts at 0. Otherwise the result is 6 and another R46
								// block is due. Example: with 1200 bytes already counted, a
								// 100-byte chunk against A=0514 (1300) completes the record.
								if (nOutLen <= total_nutri_len)
								{
									if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
									{
										Array.Clear(((Ethernet.Client)scaleConnect).m_arrBackBuffer, 0, ((Ethernet.Client)scaleConnect).m_arrBackBuffer.Length);
										((Ethernet.Client)scaleConnect).LastUploadNo++;
										((Ethernet.Client)scaleConnect).SendCountInOneStep = 0;
									}
									else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
									{
										Array.Clear(((Serial.Port)scaleConnect).m_arrBackBuffer, 0, ((Serial.Port)scaleConnect).m_arrBackBuffer.Length);
										((Serial.Port)scaleConnect).LastUploadNo++;
										((Serial.Port)scaleConnect).SendCountInOneStep = 0;
									}
									nResult = ScaleComm.RESULT_PACKET_OK;
								}
                                else 
                                {
                                    nResult = 6;
                                }

                                // Moves past the chunk and its terminator.
                                nIndex += nDataLen;
								nIndex++;
							}
						}
					}
				}
				else if(tempData == "47")
				{
					// '47' reply: nutrition values go into clTempDtNutriData, and the record
					// restored from TempData is used only for the final PLU check.
					if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
					{
						int nSendSize = ((Ethernet.Client)scaleConnect).RecvDataSize;
						
						data= (GaltaVia.Data.Structure.Plu)((Ethernet.Client)scaleConnect).TempData.arrData[0];
					}
					else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
					{
						int nSendSize = ((Serial.Port)scaleConnect).RecvDataSize;
						data= (GaltaVia.Data.Structure.Plu)((Serial.Port)scaleConnect).TempData.arrData[0];
							
					}
			
					while (nIndex < nRecvCurSize)
					{
						nIndex++;
					
						//Plu No
						if (nFieldId == 0 && btRecvBuffer[nIndex] == Convert.ToByte('F'))
						{
							// 'F' is followed by the PLU number in 6 hex digits, then ',' with the
							// department in 2 hex digits, then 'L' with a 4-hex length that is
							// discarded.
							nIndex++;
							lstrBuffer = new byte[6];
							Buffer.BlockCopy(btRecvBuffer, nIndex, lstrBuffer, 0, lstrBuffer.Length);
							lstrTemp = Language.GetStringOfBuffer(lstrBuffer);
							int word = Convert.ToInt32(lstrTemp, 16);
							clTempDtNutriData.SetPluNo(word);
							nIndex += lstrBuffer.Length;
							nResultStep = 0;
							nFieldId++;
						}

						// Set Dept
						
						if (nFieldId == 1 && btRecvBuffer[nIndex] == Convert.ToByte(','))
						{
							nIndex++;
							lstrBuffer = new byte[2];
							Buffer.BlockCopy(btRecvBuffer, nIndex, lstrBuffer, 0, lstrBuffer.Length);
							lstrTemp = Language.GetStringOfBuffer(lstrBuffer);
							int word = Convert.ToInt32(lstrTemp, 16);
							clTempDtNutriData.SetDeptNo(word);
							nIndex += lstrBuffer.Length;
							nResultStep = 0;
							nFieldId++;
						}

						// Set length
						if (nFieldId == 2 && btRecvBuffer[nIndex] == Convert.ToByte('L'))
						{
							nIndex++;
							Array.Clear(INBuffer, 0, INBuffer.Length);
							Buffer.BlockCopy(btRecvBuffer, nIndex, INBuffer, 0, 4);
							lstrTemp = Language.GetStringOfBuffer(INBuffer);
							Convert.ToInt32(lstrTemp, 16);							
							nIndex += 4;
							nResultStep = 0;
							nFieldId++;
						}

						// Step: 3 for data value
						if (nFieldId == 3)
						{							
							// Value markers: 'D=', 'S=' and 'P=' carry a 2-hex length and a text
							// for the name, the serving size and the serving per. 'Z=' carries one
							// numeric nutrient value.
							if (nResultStep == 0)
							{
								if (btRecvBuffer[nIndex] == Convert.ToByte('D') && btRecvBuffer[nIndex+1] == Convert.ToByte('='))
								{
									nValueType = 'D';
									nResultStep++;
								}
								else if (btRecvBuffer[nIndex] == Convert.ToByte('S') && btRecvBuffer[nIndex+1] == Convert.ToByte('='))
								{
									nValueType = 'S';
									nResultStep++;
								}
								else if (btRecvBuffer[nIndex] == Convert.ToByte('P') && btRecvBuffer[nIndex+1] == Convert.ToByte('='))
								{
									nValueType = 'P';
									nResultStep++;
								}
								else if (btRecvBuffer[nIndex] == Convert.ToByte('Z') && btRecvBuffer[nIndex+1] == Convert.ToByte('='))
								{
									nValueType = 'Z';
									nResultStep++;
								}
							}
							else if (nResultStep == 1)
							{
								nIndex++;

								switch (nValueType)
								{
									case 'D':
									case 'P':
									case 'S':
									    Array.Clear(btMakeBuffer, 0, btMakeBuffer.Length);
									    Buffer.BlockCopy(btRecvBuffer, nIndex, btMakeBuffer, 0, 2);
									    lstrTemp = Language.GetStringOfBuffer(btMakeBuffer);
									    nOutLen = Convert.ToInt32(lstrTemp, 16);
									    nIndex += 3;

									    if (nOutLen > nRecvCurSize - nIndex)
									    {
									        nOutLen = Math.Max(0, nRecvCurSize - nIndex);
									    }
									    lstrBuffer = new byte[nOutLen];
									    Buffer.BlockCopy(btRecvBuffer, nIndex, lstrBuffer, 0, nOutLen);
									    nIndex += nOutLen;

									    lstrTemp = Language.GetStringOfBuffer(lstrBuffer);
									    if (nValueType == 'D')
									    {
									        clTempDtNutriData.SetStrName(lstrTemp);
									        nIndex--;
									    } 
									    else if (nValueType == 'S')
									    {
									        clTempDtNutriData.SetStrServingSize(lstrTemp);
									        nIndex--;
									    } 
									    else if (nValueType == 'P')
									    {
									        clTempDtNutriData.SetStrServingPer(lstrTemp);
									        nIndex--;
									    }

									    break;

									// 'Z=' layout: an index in 2 hex digits, one separator, then a
									// hex value of 4 digits when a '.' follows them, otherwise 8
									// digits. Unlike the text markers there is no step back, so
									// the loop's increment skips the byte after the value.
									case 'Z':									
										nDataLen = 2;
										lstrBuffer = new byte[nDataLen];
										Buffer.BlockCopy(btRecvBuffer, nIndex, lstrBuffer, 0, nDataLen);
										lstrTemp = Language.GetStringOfBuffer(lstrBuffer);										
										nValIndex = Convert.ToInt32(lstrTemp, 16);
										nIndex += 3;

										nDataLen = 0;
										if (btRecvBuffer[nIndex + 4] == 0x2e)
										{
											nDataLen = 4;
										}
										else
										{
											nDataLen = 8;
										}

										lstrBuffer = new byte[nDataLen];
										Buffer.BlockCopy(btRecvBuffer, nIndex, lstrBuffer, 0, nDataLen);
										lstrTemp = Language.GetStringOfBuffer(lstrBuffer);

										if (nutr_val == null)
										{
											// The 46-slot value array is created on the first 'Z='
											// and shared by later ones; SetArrValue receives the
											// same array each time.
											nutr_val = new UInt32[46];
										}

										// From main version 131, indexes 0 to 2 set the serving
										// unit, serving size and base size, and indexes 3 to 22
										// fill slots 0 to 19. Older firmware puts indexes 0 to 17
										// straight into slots 0 to 17. Other indexes are skipped.
										// Example: index 5 on version 131 goes to slot 2.
										if (pMainVer >= 131)
										{
											if (nValIndex >= 0 && nValIndex < 3)
											{
												if (nValIndex == 0)
												{
													clTempDtNutriData.SetServingUnit(Convert.ToInt32(lstrTemp, 16));
												}
												else if (nValIndex == 1)
												{
													clTempDtNutriData.SetServingSize(Convert.ToInt32(lstrTemp, 16));
												}
												else if (nValIndex == 2)
												{
													clTempDtNutriData.SetBaseSize(Convert.ToInt32(lstrTemp, 16));
												}
											}
											else if (nValIndex >= 3 && nValIndex < 23)
											{
												nutr_val[nValIndex - 3] = Convert.ToUInt32(lstrTemp, 16);
											}
										}
										else if (nValIndex >= 0 && nValIndex < 18)
										{
											nutr_val[nValIndex] = Convert.ToUInt32(lstrTemp, 16);
										}
										 
										nIndex += nDataLen;
										clTempDtNutriData.SetArrValue(nutr_val);
									    break;
									default:
									    break;
								}

								nResultStep = 0;
							}
						}
					}
				}
			}
			else
			{
				// A reply whose first byte is not PLU_WRITE_INPUT stops the exchange, unless
				// CheckRecvPacket flagged the 'R47:E95' reply.
				data.nDepart = 0;
				data.nPLU = 0;
				nCommState = ScaleComm.COMM_STOP;

				if (nResult == ScaleComm.RESULT_DIRECT_SEND_NO_ACK)
				{
					nCommState = ScaleComm.COMM_END;
					nResult = ScaleComm.RESULT_PACKET_OK;
				}
			}

			// Any record with a PLU number from 1 to 999999 ends this exchange with COMM_END,
			// overriding states set above. This includes '46' and '47' replies, whose restored
			// record already holds a number.
			if (data.nPLU > 0 && data.nPLU <= 999999)
			{
				nCommState = ScaleComm.COMM_END;
			}

			// A '47' reply returns the nutrition data instead of the PLU record.
			if(tempData == "47")
			{
				return clTempDtNutriData;
			}
			
			return data;
		}

        /// <summary>
        /// For Delete All
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btNowBuffer"></param>
        /// <param name="nNowSize"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
		public static Scale.Data.IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, 
			ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
		    Scale.Data.Structure.Plu data = new Scale.Data.Structure.Plu();

			// Delete-all parses only a complete packet, as reported by CheckRecvPacket.
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != ScaleComm.RESULT_PACKET_OK)
			{
				return data;
			}

			byte[] btRecvBuffer = null;
			int nRecvCurSize = 0;
			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				nRecvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			// A missing or empty receive buffer stops the exchange with an empty record.
			if (btRecvBuffer == null || nRecvCurSize == 0)
			{
				nCommState = ScaleComm.COMM_STOP;
				data.nDepart = 0;
				data.nPLU = 0;
				return data;
			}
			
			nResult = ScaleComm.RESULT_PACKET_OK;

			// A reply longer than 8 bytes is judged by its byte at index 9. A newline there means
			// done (COMM_END). 'N' or 'S' gives COMM_DELETEALL_NOT_PROCESS and clears the receive
			// buffer and its counters for the next reply. Any other byte stops. A shorter reply
			// also stops.
			if (nRecvCurSize > 8)
			{
				switch ( btRecvBuffer[ 9 ] )
				{
					case (byte)'\n':
					    data.nDepart = 1;
					    data.nPLU = 1;
					    nCommState = ScaleComm.COMM_END;
					    break;

					case (byte)'N':
					case (byte)'S':
					    data.nDepart = 1;
					    data.nPLU = 1;
					    nCommState = ScaleComm.COMM_DELETEALL_NOT_PROCESS;
					    if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
					    {
						    Array.Clear(((Ethernet.Client)scaleConnect).m_arrRecvBuffer, 0, ((Ethernet.Client)scaleConnect).m_arrRecvBuffer.Length);
						    ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
						    ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
					    }
					    else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
					    {
						    Array.Clear(((Serial.Port)scaleConnect).m_arrRecvBuffer, 0, ((Serial.Port)scaleConnect).m_arrRecvBuffer.Length);
						    ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
						    ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
					    }
					    break;

					default:
					    data.nDepart = 1;
					    data.nPLU = 1;
					    nCommState = ScaleComm.COMM_STOP;
					    break;
				}
			}
			else
			{
				nCommState = ScaleComm.COMM_STOP;
				data.nDepart = 0;
				data.nPLU = 0;
			}

			return data;
		}

        /// <summary>
        /// For Delete One
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btNowBuffer"></param>
        /// <param name="nNowSize"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
		public static Scale.Data.IData Interprete4DeleteOne(int nLanguage, byte[] btNowBuffer, int nNowSize, 
			ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
		    Scale.Data.Structure.Plu data = new Scale.Data.Structure.Plu();

			// Delete-one parses only a complete packet, as reported by CheckRecvPacket.
			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != ScaleComm.RESULT_PACKET_OK)
			{
				return data;
			}

			byte[] btRecvBuffer = null;
			int nRecvCurSize = 0;

			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				nRecvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			if (btRecvBuffer == null || nRecvCurSize == 0)
			{
				nCommState = ScaleComm.COMM_STOP;
				data.nDepart = 0;
				data.nPLU = 0;
				return data;
			}

			// search data position
			int nIndex = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);
			
			int nSubIndex = 0;

			string INBufferCode = "";
			char temp_chr;

			// Same reply handling as Interprete4Download. On success the reply text up to the
			// newline is returned in strName1, and an 'E' reply maps its code to the state in the
			// same way.
			for (; (btRecvBuffer[nIndex + nSubIndex] != '\n') && (nIndex + nSubIndex < nRecvCurSize); nSubIndex++)
			{
				temp_chr = (char)btRecvBuffer[nIndex + nSubIndex];
				INBufferCode = INBufferCode + temp_chr;
			}

			nIndex = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);
			if (nIndex < nRecvCurSize)
			{
				// check error
				if (btRecvBuffer[nIndex] != 'E')
				{
					nCommState = ScaleComm.COMM_END;
					data.nDepart = 1;
					data.nPLU = 1;
					data.nPLUType = 1;
					data.nUnitPrice = 1;
					data.strName1 = INBufferCode;
				}
				else
				{
					int nErrorCode = Convert.ToInt32(string.Format("{0}{1}", Convert.ToChar(btRecvBuffer[nIndex + 1]), Convert.ToChar(btRecvBuffer[nIndex + 2])), 16);
					switch (nErrorCode)
					{
						case 0x99:
							nCommState = -89;
							break;
						
						case 0xFE:
							nCommState = -254;
							break;

						default:
							nCommState = nErrorCode;
							break;
					}

					data.nDepart = 0;
					data.nPLU = 0;
				}

                nResult = ScaleComm.RESULT_PACKET_OK;
			}

			return data;
		}

        /// <summary>
        /// Set Field
        /// </summary>
        /// <param name="nCountry"></param>
        /// <param name="nLanguage"></param>
        /// <param name="nId"></param>
        /// <param name="nType"></param>
        /// <param name="nSize"></param>
        /// <param name="nScaleModel"></param>
        /// <param name="btValue"></param>
        /// <param name="clResult"></param>
        /// <returns>Success == 1</returns>
		private static int SetField(int nCountry,int nLanguage, int nId,int nType,int nSize, int nScaleModel, byte[] btValue, ref Scale.Data.Structure.Plu clResult)
		{
			// Maps one parsed field to the record by field id. Ids not listed are ignored, and the
			// method returns 1 in every case. Numbers are decoded by LibConfig.GetInteager from
			// the type, size and bytes, then narrowed by a cast that keeps only the low bits; for
			// example, 300 cast to byte is 44.
			switch (nId)
			{
				case GaltaVia.Plu.DEPARTMENT:
						clResult.nDepart = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
						break;

				// Mirrors the download side. For nation 1 on models other than ModelInfo.ID_CL7200
				// the prefix arrives as a number and is stored as its decimal text; otherwise it
				// arrives as text.
				case GaltaVia.Plu.PREFIX:
				    // prefix UL macaw plus
				    if (nCountry == 1)
				    {
				       if (nScaleModel == GaltaVia.ModelInfo.ID_CL7200)
				       {
				           clResult.strPrefix = GaltaVia.Language.GetStringOfBuffer(btValue);
				       }
				       else
				       {
				           clResult.strPrefix = string.Format("{0}", LibConfig.GetInteager(nType, nSize, btValue));
				       }
				     } 
				    else
				    {
				        clResult.strPrefix = GaltaVia.Language.GetStringOfBuffer(btValue);
				    }
				    break;

				case GaltaVia.Plu.PLUTYPE: // 4
				    clResult.nPLUType = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.WEIGHTUNIT: // 5
				    clResult.nWeightUnit = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.UNITPRICE: // 6
				    clResult.nUnitPrice = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.TAXNO: // 8
				    clResult.nTaxNo = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.GROUPNO: // 9
				    clResult.nGroup = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.NAME1: // 10
				    // Names, the ingredient text, the GTIN, unit contained, LOT number and serial
				    // number are decoded with the language and country. BARCODEEX and PICTUREFILE
				    // use the decoder that takes only the language.
				    clResult.strName1 = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
				    break;

				case GaltaVia.Plu.ITEMCODE: // 11
				    clResult.nItemCode = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.TARENO: // 12
				    clResult.nTareNo = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.TARE: // 13
				    clResult.nTare = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.PIECE: // 14
				    clResult.nPieces = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.QTSYMBOL: // 15
				    clResult.nQuatSymbol = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.SELLDATE: // 16
				    clResult.nSellDate = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.SELLTIME: // 17
				    clResult.nSellTime = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.PACKDATE: // 18
				    clResult.nPackDate = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.PACKTIME: // 19
				    clResult.nPackTime = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.PRODUCEDATE: // 20
				    clResult.nProduceDate = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.COOKDATE: // 22
				    clResult.nCookDate = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.TARELIMIT: // 23
				    clResult.nTareLimit = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.PERTARE: // 24
				    clResult.nPerTare = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.INGREDIENT: // 25
				    clResult.nIngredient = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.SPECIALINFO: // 26
				    clResult.nPriceType = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.NAME2: // 30
				    clResult.strName2 = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
				    break;

				case GaltaVia.Plu.NAME3: // 31
				    clResult.strName3 = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
				    break;

				case GaltaVia.Plu.TRACE: // 35
				    clResult.nTraceability = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.PICTURE: // 36
				    clResult.nPicture = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.NAMEFONTSIZE1: // 39
				    clResult.nNameFontSize1 = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.NAMEFONTSIZE2: // 40
				    clResult.nNameFontSize2 = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.NAMEFONTSIZE3: // 41
				    clResult.nNameFontSize3 = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.NAMEFONTSIZE4: // 42
				    clResult.nNameFontSize4 = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.NAMEFONTSIZE5: // 43
				    clResult.nNameFontSize5 = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.NAMEFONTSIZE6: // 44
				    clResult.nNameFontSize6 = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.NAMEFONTSIZE7: // 45
				    clResult.nNameFontSize7 = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.NAMEFONTSIZE8: // 46
				    clResult.nNameFontSize8 = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.BARCODEEX: // 49
				    clResult.strBarcodeEx = GaltaVia.Language.GetStringOfBuffer(btValue, nLanguage);
				    break;

				case GaltaVia.Plu.BONUS: // 50
				    clResult.nBonus = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.TRACE_ITEM_FLAG: // 51
				    clResult.nTraceItemFlag = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.ORIGIN: // 55
				    clResult.nOrigin = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.LINKEDPLUCOUNET: // 60
				    clResult.nLinkPLUCount = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.LINKEDPLUDEPT1: // 61
				    clResult.nLinkPLUDept1 = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.LINKEDPLUDEPT2: // 62
				    clResult.nLinkPLUDept2 = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;
				case GaltaVia.Plu.COUPLEPLUDEPT: // 64
				    clResult.nCouplePLUDept = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;
				case GaltaVia.Plu.LINKEDPLUNO1: // 65
				    clResult.nLinkPLUNo1 = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.LINKEDPLUNO2: // 66
				    clResult.nLinkPLUNo2 = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.COUPLEPLUNO: // 68
				    clResult.nCouplePLUNo = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.REFPLUDEPT: // 71
				    clResult.nRefPLUDept = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;
                 case GaltaVia.Plu.NUTRIFACT: // 70
				    clResult.nNutrifact = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.REFPLUNO: // 69
				    clResult.nRefPLUNo = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.SELLBYDATEFLAG: // 76
				    clResult.nSellByDateFlag = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.SELLBYTIMEFLAG: // 77
				    clResult.nSellByTimeFlag = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.PACKEDDATEFLAG: // 78
				    clResult.nPackedDateFlag = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.PACKEDTIMEFLAG: // 79
				    clResult.nPackedTimeFlag = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.LABEL1: // 80
				    clResult.nLabel1 = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.LABEL2: // 81
				    clResult.nLabel2 = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.BARCODE1: // 85
				    clResult.nBarcode1 = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.BARCODE2: // 86
				    clResult.nBarcode2 = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.MSG: // 90
				    clResult.nSaleMSG = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.SPECIALPRICE: // 91
				    clResult.nSpecialPrice = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.NAME4: // 92
				    clResult.strName4 = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
				    break;

				case GaltaVia.Plu.NAME5: // 93
				    clResult.strName5 = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
				    break;

				case GaltaVia.Plu.NAME6: // 94
				    clResult.strName6 = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
				    break;

				case GaltaVia.Plu.NAME7: // 95
				    clResult.strName7 = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
				    break;

				case GaltaVia.Plu.NAME8: // 96
				    clResult.strName8 = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
				    break;

				// DIRECTINGREDIENT_LEN sets nDirectSize. Interprete4Upload and
				// GetCommStepForUploadAll use that value to decide that R46 blocks follow.
				case GaltaVia.Plu.DIRECTINGREDIENT_LEN: // 98
				    clResult.nDirectSize = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.DIRECTINGREDIENT: // 99
				    clResult.strDirectIngredient = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
				    break;

				case GaltaVia.Plu.FIXEDWEIGHT: // 100
				    clResult.nFixWeight = (uint)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
				    break;

				case GaltaVia.Plu.PICTUREFILE: // 101
				    clResult.strPictureFile = GaltaVia.Language.GetStringOfBuffer(btValue, nLanguage);
				    break;

                case GaltaVia.Plu.GTINTYPE: // 121
                    clResult.btGTINType = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
                    break;

                case GaltaVia.Plu.GTIN: // 122
                    clResult.strGTINCode = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
                    break;
                case GaltaVia.Plu.NETWEIGHTDECIMAL: //123
                    clResult.btNetWeightDecimal = (byte)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
                    break;

                case GaltaVia.Plu.UNITCONTAINED: // 124
                    clResult.strUnitContained = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
                    break;

                case GaltaVia.Plu.LOTNO: // 125
                    clResult.strLOTNo = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
                    break;

                case GaltaVia.Plu.SERIAL_NUMBER: // 126
                    clResult.strSerialNumber = GaltaVia.Language.GetUnicodStringOfBuffer(btValue, nLanguage, nCountry);
                    break;
            }

			return 1;
		}

        /// <summary>
        /// Check Recv Packet
        /// </summary>
        /// <param name="btRecvBuffer"></param>
        /// <param name="nRecvSize"></param>
        /// <param name="scaleConnect"></param>
        /// <returns>Success == GaltaViaComm.RESULT_PACKET_OK == 1</returns>
		private static int CheckRecvPacket(
			byte[] btRecvBuffer, 
			int nRecvSize, 
			ref IConnect scaleConnect)
		{
			// Accumulates reply fragments in the connection's receive buffer and reports whether a
			// whole packet has arrived. It returns RESULT_CHKPACKET_ERROR while the packet is
			// incomplete or the input is empty. It returns 0 after discarding data with an
			// unexpected first byte. It returns RESULT_PACKET_OK or RESULT_DIRECT_SEND_NO_ACK once
			// the packet is complete.
			int nRes = GaltaViaComm.RESULT_CHKPACKET_ERROR;
			int nRecvCurPos = 0;
			int nRecvExpectSize = 0;
			int nWorkType = 0;
			byte[] arrRecvBuffer = null;

			int nIndex = 0;

			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				nRecvCurPos = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				nRecvExpectSize = ((Ethernet.Client)scaleConnect).m_nRecvExpectSize;
				nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
				arrRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				nRecvCurPos = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				nRecvExpectSize = ((Serial.Port)scaleConnect).m_nRecvExpectSize;
				nWorkType = ((Serial.Port)scaleConnect).WorkType;
				arrRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			//Receive Pakcet
			if (nRecvCurPos > 0 && nRecvSize > 0)
			{
				if (nRecvCurPos > arrRecvBuffer.Length - nRecvSize)
				{
					Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
					if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
					{
						((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
						((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
					}
					else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
					{
						((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
						((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
					}
					return nRes;
				}

				//Receive bufer using buffer plus count.
				Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nRecvCurPos, nRecvSize);
				nRecvCurPos += nRecvSize;
			}
			else if (nRecvSize > 0)
			{
				// With nothing held, the fragment starts a new packet.
				Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
				Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
				nRecvCurPos = nRecvSize;
			}
			else
			{
				return nRes;
			}

			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				((Ethernet.Client)scaleConnect).m_nRecvCurSize = nRecvCurPos;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				((Serial.Port)scaleConnect).m_nRecvCurSize = nRecvCurPos;
			}

			//Check Packet
			switch (nWorkType)
			{
				case WorkingTask.TASKID_UPLOAD:
				case WorkingTask.TASKID_UPLOADONE:
				case WorkingTask.TASKID_UPLOADALL:
					// Upload replies must start with PLU_WRITE_INPUT or PLU_READ_INPUT. Anything
					// else clears the buffer and returns 0.
					if ((arrRecvBuffer[0] != ScaleCommand.PLU_WRITE_INPUT) && (arrRecvBuffer[0] != ScaleCommand.PLU_READ_INPUT))
					{
						Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
						if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
						{
							((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
							((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
						}
						else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
						{
							((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
							((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
						}
						return 0;
					}

					// The expected size is computed once, after at least 18 bytes have arrived:
					// the 4 hex digits after the first 'L', plus 19. Example: 'L0100' gives 256 +
					// 19 = 275 bytes.
					if (nRecvExpectSize == 0 && nRecvCurPos >= 18)
					{
						var tempByteArray = new byte[4];
						var tempPos = 0;
						// tempPos ends one past the 'L', because it is incremented before the
						// match is tested.
						for (var i = 0; i < arrRecvBuffer.Length; i++)
						{
							tempPos++;
							if (arrRecvBuffer[i] == Convert.ToByte('L'))
							{
								break;
							}
						}
					
						Buffer.BlockCopy(arrRecvBuffer, tempPos, tempByteArray, 0, 4);
						nRecvExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(tempByteArray), 16);
						nRecvExpectSize += 19;
						if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
						{
							((Ethernet.Client)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
						}
						else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
						{
							((Serial.Port)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
						}
					}

					if (nRecvCurPos >= nRecvExpectSize && nRecvExpectSize > 0)
					{
						nRes = ScaleComm.RESULT_PACKET_OK;
					}

					for (var i = 0; i < arrRecvBuffer.Length; i++)
					{
						// An 'R47:E95' sequence anywhere in the buffer sets the result to
						// RESULT_DIRECT_SEND_NO_ACK, whether or not the packet is complete.
						if (arrRecvBuffer[i] == Convert.ToByte('R') &&
							arrRecvBuffer[i+1] == Convert.ToByte('4') &&
							arrRecvBuffer[i+2] == Convert.ToByte('7') &&
							arrRecvBuffer[i+3] == Convert.ToByte(':') &&
							arrRecvBuffer[i+4] == Convert.ToByte('E') && 
							arrRecvBuffer[i+5] == Convert.ToByte('9') && 
							arrRecvBuffer[i+6] == Convert.ToByte('5'))
						{
							nRes = ScaleComm.RESULT_DIRECT_SEND_NO_ACK;
							break;
						}
					}

					break;

				default:
					if (nRecvCurPos > 0)
					{
						// Other work types expect an ACK, an inquiry or an ENQ byte first.
						// Anything else clears the buffer and returns 0.
						if (arrRecvBuffer[0] != ScaleCommand.SERVER_ACK &&
							arrRecvBuffer[0] != ScaleCommand.SERVER_INQUIRY && 
							arrRecvBuffer[0] != ScaleCommand.SERVER_ENQ)
						{
							if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
							{
								Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
								((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
								((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
							}
							else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
							{
								Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
								((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
								((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
							}

							return 0;
						}
						nIndex = 0;
						// The packet counts as complete once some byte after a ':' is not an ASCII
						// letter or digit, such as a newline. Example: '...:0A' stays incomplete
						// until a terminator arrives.
						while (nIndex < nRecvCurPos)//end search
						{
							if (arrRecvBuffer[nIndex] == ':')
							{
								nIndex++;
								while (nIndex < nRecvCurPos)
								{
									char ch = (char)arrRecvBuffer[nIndex];
									if (ch < '0' || '9' < ch)
									{
										if (ch < 'a' || 'z' < ch)
										{
											if (ch < 'A' || 'Z' < ch)
											{
												nRes = ScaleComm.RESULT_PACKET_OK;
												return nRes;
											}
										}
									}
									nIndex++;
								}
							}
							nIndex++;
						}
					}
					break;
			}

			return nRes;
		}

        /// <summary>
        /// Split Ingredient
        /// </summary>
        /// <param name="nDirectSize"></param>
        /// <returns>Calculated divided count for direct ingred</returns>
		private static int GetDirectIngredientDivideCount(int nDirectSize)
		{
			// Number of 600-byte chunks for the text after capping it at 2100 bytes, rounded up.
			// Examples: 1300 gives 3 (600, 600 and 100), 600 gives 1, 0 gives 0, and 5000 is
			// capped to 2100 and gives 4.
			int nCount = 0;
			int nTotalSize = nDirectSize;
			if (nTotalSize > CL5X_DIRECTING_MAX_FULL)
			{
				nTotalSize = CL5X_DIRECTING_MAX_FULL;
			}

			nCount = (nTotalSize / CL5X_DIRECTING_MAX_ONLY_ING);
			if (nTotalSize % CL5X_DIRECTING_MAX_ONLY_ING != 0)
			{
				nCount++;
			}

			return nCount;
		}

        /// <summary>
        /// Get the length value of string.
        /// </summary>
        /// <param name="arrData"></param>
        /// <param name="nStart"></param>
        /// <param name="nEnd"></param>
        /// <returns>Count for string.</returns>
		private static int GetStrLenByNull(byte[] arrData, int nStart, int nEnd)
		{
			// Counts bytes from nStart up to the first zero byte or nEnd, whichever comes first.
			// For the bytes 41 42 00 43 over the range 0 to 4 it returns 2.
			int nCount = 0;

			for (var i = nStart; i < nEnd; i++)
			{
				if (arrData[i] == 0) { break; }
				nCount++;
			}

			return nCount;
		}

        /// <summary>
        /// Save Recv data
        /// </summary>
        /// <param name="scaleConnect"></param>
        /// <param name="clRtnData"></param>
		private static void SaveRecvData(IConnect scaleConnect, GaltaVia.Data.Structure.Plu clRtnData)
		{
			// Stores the record parsed from a '02' reply on the connection, so that '46' and '47'
			// replies can continue it.
			byte[] btData;
			int nPacketSize;
			int nLen;

			// nLen is the character count of the first ingredient text. It is added to
			// RecvDataSize, to which MakeFullPluData later adds the chunk sizes.
			if (string.IsNullOrEmpty(clRtnData.strDirectIngredient)) { nLen = 0; }
			else { nLen = clRtnData.strDirectIngredient.Length; }

			// The copy into the back buffer is limited to 600 bytes or nDirectSize, whichever is
			// smaller.
			if (clRtnData.nDirectSize >= CL5X_DIRECTING_MAX_ONLY_ING)
			{
				nPacketSize = CL5X_DIRECTING_MAX_ONLY_ING;
				btData = new byte[nPacketSize];
			}
			else
			{
				nPacketSize = clRtnData.nDirectSize;
				btData = new byte[nPacketSize];
			}

			// When the text exists, btData is replaced by its Encoding.Default bytes.
			if(clRtnData.strDirectIngredient != null) { btData = System.Text.Encoding.Default.GetBytes(clRtnData.strDirectIngredient); }

			// save data
			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				//Initialize
				if (((Ethernet.Client)scaleConnect).m_arrBackBuffer == null)
				{
					((Ethernet.Client)scaleConnect).m_arrBackBuffer = new byte[10 * 1024];
				}

				((Ethernet.Client)scaleConnect).TempData.arrData[0] = clRtnData;
						
				// The back buffer is allocated at 10 KiB on first use, and the record is placed in
				// TempData.arrData[0] before the first chunk is copied.
				Buffer.BlockCopy(btData, 0, ((Ethernet.Client)scaleConnect).m_arrBackBuffer, 0, nPacketSize);
				((Ethernet.Client)scaleConnect).RecvDataSize		+= nLen;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				//Initialize
				if (((Serial.Port)scaleConnect).m_arrBackBuffer == null)
				{
					((Serial.Port)scaleConnect).m_arrBackBuffer = new byte[10 * 1024];
				}
				((Serial.Port)scaleConnect).TempData.arrData[0] = clRtnData;
						
				Buffer.BlockCopy(btData, 0, ((Serial.Port)scaleConnect).m_arrBackBuffer, 0, nPacketSize);
				((Serial.Port)scaleConnect).RecvDataSize		+= nLen;
			}	
		}

        /// <summary>
        /// Save Recv data for UITA Download
        /// </summary>
        /// <param name="scaleConnect"></param>
        /// <param name="btDirectLength"></param>
        /// <param name="DirectText"></param>
        /// <param name="clRtnData"></param>
        /// <param name="nLanguage"></param>
        /// <param name="nCountry"></param>
        /// <returns></returns>
		private static int MakeFullPluData(
			IConnect scaleConnect,int btDirectLength,
			byte[] DirectText, 
			GaltaVia.Data.Structure.Plu clRtnData, 
			int nLanguage,
			int nCountry)
		{
			// Adds one received ingredient chunk to the record and returns the bytes received so
			// far including it: the previous RecvDataSize plus the chunk size.
			int nSize;
			int nRecvDataSize = 0;
			int nRecvCountInOneData = 0;

			byte[] btData = null;

			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				nRecvDataSize = ((Ethernet.Client)scaleConnect).RecvDataSize;
				nRecvCountInOneData = ((Ethernet.Client)scaleConnect).RecvCountInOneData;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				nRecvDataSize = ((Serial.Port)scaleConnect).RecvDataSize;
				nRecvCountInOneData = ((Serial.Port)scaleConnect).RecvCountInOneData;
			}
			
			nSize = btDirectLength;
			btData = DirectText;

			int nTotalSize = nRecvDataSize + nSize;
			// A 0x0C byte separates the first ingredient text from the second. RecvCountInOneData
			// set to 1 means the separator has been seen, and later text belongs to
			// strDirectIngredient2.
			byte[][] arrSubByteArray = ByteArrySplit(btData, 0x0C);
			// With a separator in this chunk, the text before it goes to the first text (unless
			// the separator was already passed) and the text after it goes to the second, and the
			// flag is set. A chunk that starts with the separator sends only its second part to
			// the second text. Only the first two parts are used.
			if (arrSubByteArray.Length > 1)
			{
				if (arrSubByteArray[0].Length != 0)
				{
					if (nRecvCountInOneData == 1)
					{
						clRtnData.strDirectIngredient2 += GaltaVia.Language.GetUnicodStringOfBuffer(arrSubByteArray[0], nLanguage, nCountry);
					}
					else
					{
						clRtnData.strDirectIngredient  += GaltaVia.Language.GetUnicodStringOfBuffer(arrSubByteArray[0], nLanguage, nCountry);
						clRtnData.strDirectIngredient2 += GaltaVia.Language.GetUnicodStringOfBuffer(arrSubByteArray[1], nLanguage, nCountry);
						if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
						{
							((Ethernet.Client)scaleConnect).RecvCountInOneData = 1;
						}
						else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
						{
							((Serial.Port)scaleConnect).RecvCountInOneData = 1;
						}
					}
				}
				else
				{
					clRtnData.strDirectIngredient2 += GaltaVia.Language.GetUnicodStringOfBuffer(arrSubByteArray[1], nLanguage, nCountry);
					if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
					{
						((Ethernet.Client)scaleConnect).RecvCountInOneData = 1;
					}
					else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
					{
						((Serial.Port)scaleConnect).RecvCountInOneData = 1;
					}
				}
			}
			else
			{
				// Without a separator, the whole chunk goes to whichever text is current. A chunk
				// that ends with the separator also lands here, because ByteArrySplit drops the
				// empty trailing part.
				if (nRecvCountInOneData == 1)
				{
					clRtnData.strDirectIngredient2 += GaltaVia.Language.GetUnicodStringOfBuffer(arrSubByteArray[0], nLanguage, nCountry);
				}
				else
				{
					clRtnData.strDirectIngredient += GaltaVia.Language.GetUnicodStringOfBuffer(btData, nLanguage, nCountry);
				}
			}

			// The Ethernet branch copies the chunk into the back buffer at the previous received
			// size when it fits. The Serial branch copies it to the start of its back buffer. Both
			// advance RecvDataSize by the chunk size.
			if (scaleConnect.GetKind() == (int)ConnectType.Ethernet)
			{
				((Ethernet.Client)scaleConnect).RecvDataSize		+=	nSize;
				byte[] arrEthBackBuffer = ((Ethernet.Client)scaleConnect).m_arrBackBuffer;
				if (arrEthBackBuffer != null && nSize >= 0 && nSize <= btData.Length &&
					nRecvDataSize >= 0 && nRecvDataSize <= arrEthBackBuffer.Length - nSize)
				{
					Buffer.BlockCopy(btData, 0, arrEthBackBuffer, nRecvDataSize, nSize);
				}
				return nTotalSize;
			}
			else if (scaleConnect.GetKind() == (int)ConnectType.Serial)
			{
				((Serial.Port)scaleConnect).RecvDataSize		+=	nSize;
				byte[] arrSerialBackBuffer = ((Serial.Port)scaleConnect).m_arrBackBuffer;
				if (arrSerialBackBuffer != null && nSize >= 0 && nSize <= btData.Length &&
					nSize <= arrSerialBackBuffer.Length)
				{
					Buffer.BlockCopy(btData, 0, arrSerialBackBuffer, 0, nSize);
				}
			}
			
			return nTotalSize;
		}
		
        /// <summary>
        /// Byte Array Split
        /// </summary>
        /// <param name="btArryDirectText"></param>
        /// <param name="btValue"></param>
        /// <returns>Array of the split parts.</returns>
		private static byte[][] ByteArrySplit(byte[] btArryDirectText, byte btValue)
		{
			// Splits the bytes on every separator byte and drops the separators. A leading
			// separator gives an empty first part; a trailing one gives no empty last part.
			// Examples: 01 02 0C 03 gives [01 02] and [03]; 0C 03 gives [] and [03]; 01 0C gives
			// only [01]; empty input gives no parts.
			List<byte[]> arrRtnPartByteArray = new List<byte[]>();
			List<byte> lstTempPartByte = new List<byte>();

			foreach (var indivByte in btArryDirectText)
			{
				if (indivByte == btValue)
				{
					arrRtnPartByteArray.Add(lstTempPartByte.ToArray());
					lstTempPartByte.Clear();
				}
				else
				{
					lstTempPartByte.Add(indivByte);
				}
			}

			if (lstTempPartByte.Count > 0)
			{
				arrRtnPartByteArray.Add(lstTempPartByte.ToArray());
			}

			return arrRtnPartByteArray.ToArray();
		}
	}
}
