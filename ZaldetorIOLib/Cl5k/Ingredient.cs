/*
 * Builds the ASCII command frames sent to a scale for ingredient text records and parses the
 * scale's replies. MakePacket and RecvPacket are the entry points; each reads WorkType from the
 * connection, which must be an Ethernet.Client or Serial.Port that is also a ScaleDevice, and
 * dispatches to a matching Make4* or Interprete4* method. Each interpreter calls CheckRecvPacket
 * first, which appends the incoming chunk to the device's receive buffer and returns OK only once
 * a whole reply has gathered, so reply bytes build up on the device across calls. Long texts
 * travel in fixed-size pieces: downloads pick the piece from the device's send count, uploads
 * gather pieces in the device's back buffer until the last one, and UploadAll derives the next
 * record number from LastUploadNo and RecvCountInOneData.
 */
using System;

using Zaldetor;
using Scale = GaltaVia;
using Ethernet = Zaldetor.Ethernet;
using Serial = Zaldetor.Serial;

namespace Cl5k
{
	/// <summary>
	/// Holds no state of its own; every counter and buffer it reads or writes lives on the
	/// ScaleDevice behind the connection, so calls for one device must not interleave with a
	/// different work type.
	/// </summary>
	public static class Ingredient
	{
		#region Packet function.
		/// <summary>
		/// Returns the frame for the current work type and sets nResult through the chosen builder;
		/// a work type that none of the cases match returns null and leaves nResult as it was.
		/// </summary>
		public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			byte[] btRtnBuffer = null;
			int nWorkType = 0;

			// A connection of any other kind leaves nWorkType at 0, and the cast chain throws if
			// the object is not the expected concrete type.
			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
				nWorkType = ((ScaleDevice)(Ethernet.Client)scaleConnect).WorkType;
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
				nWorkType = ((ScaleDevice)(Serial.Port)scaleConnect).WorkType;

			switch (nWorkType)
			{
				case ((int)ScaleSetup.WorkType.Download):
					btRtnBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
					break;

				case ((int)ScaleSetup.WorkType.Upload):
					btRtnBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
					break;

				case ((int)ScaleSetup.WorkType.UploadOne):
					btRtnBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
					break;

                case ((int)ScaleSetup.WorkType.UploadAll):
                    // UploadAll first overwrites the record number in sendData from the device's
                    // upload progress, then reuses the plain Upload request builder.
                    Ingredient.SetNextUploadNo(scaleConnect, ref sendData);
                    btRtnBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case ((int)ScaleSetup.WorkType.DeleteOne):
					btRtnBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
					break;

				case ((int)ScaleSetup.WorkType.DeleteAll):
					btRtnBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
					break;
			}

			return btRtnBuffer;
		}
		/// <summary>
		/// Upload and UploadOne share one parser; UploadAll uses the same parser and then remaps
		/// the comm state so the caller keeps asking for more.
		/// </summary>
		public static Scale.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			Scale.Data.IData rtnData = null;
			int nWorkType = 0;

			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
				nWorkType = ((ScaleDevice)(Ethernet.Client)scaleConnect).WorkType;
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
				nWorkType = ((ScaleDevice)(Serial.Port)scaleConnect).WorkType;

			switch (nWorkType)
			{
				case ((int)ScaleSetup.WorkType.Download):
					rtnData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;
                case ((int)ScaleSetup.WorkType.Upload):
                case ((int)ScaleSetup.WorkType.UploadOne):
				    rtnData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;

                case ((int)ScaleSetup.WorkType.UploadAll):
                    rtnData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Remapping happens after parsing, so the parser's OK or DATA_ERR is what gets
                    // translated; every other state passes through unchanged.
                    nCommState = Ingredient.ChangeStateForUploadAll(nCommState);
                    break;
                case ((int)ScaleSetup.WorkType.DeleteOne):
					rtnData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;

				case ((int)ScaleSetup.WorkType.DeleteAll):
					rtnData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
					break;
			}

			return rtnData;
		}
        /// <summary>
        /// LastUploadNo is written by Interprete4Upload when it parses a reply's record number, and
        /// RecvCountInOneData counts pieces gathered for a record that is not yet finished (reset
        /// to 0 when it finishes). Example: last number 7 with count 0 requests record 8; count 2
        /// requests record 7 again, and Make4Upload sends the count so the scale returns its third
        /// piece. sendData must be an Ingredient or the casts throw.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref Scale.Data.IData sendData)
        {
            int nLastUploadNo = 0;
            int nSize = 0;

            if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
            {
                nLastUploadNo = ((ScaleDevice)(Ethernet.Client)scaleConnect).LastUploadNo;
                nSize = ((ScaleDevice)(Ethernet.Client)scaleConnect).RecvCountInOneData;
            }
            else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
            {
                nLastUploadNo = ((ScaleDevice)(Serial.Port)scaleConnect).LastUploadNo;
                nSize = ((ScaleDevice)(Serial.Port)scaleConnect).RecvCountInOneData;
            }

            // RecvCount초기화에 의한 0
            if (nSize == 0)
                ((Scale.Data.Structure.Ingredient)sendData).nNo = (UInt16)(nLastUploadNo + 1);	// 다음 번호
            else
                ((Scale.Data.Structure.Ingredient)sendData).nNo = (UInt16)nLastUploadNo;	// 받지 못한 이전번 품목부터 다시 처리
        }
        /// <summary>
        /// DATA_ERR, the state Interprete4Upload sets for an ingredient-data error reply, becomes
        /// OK, and a successfully parsed reply becomes RETRY_ACK; all other states are returned
        /// unchanged.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int nRtnState = nCommState;

            switch (nCommState)
            {
                case Defines.CommState.DATA_ERR:
                    nRtnState = Defines.CommState.OK;
                    break;
                case Defines.CommState.OK:
                    nRtnState = Defines.CommState.RETRY_ACK;	// 응답제어로 재송신합니다.
                    break;
            }

            return nRtnState;
        }
		#endregion

		#region Make packet function.
		/// <summary>
		/// Builds one download frame: header "W30F01,{number:X4}L{bodyLength:X3}:", then a body of
		/// "X={piece:X2}.D={pieceLength:X2}." plus that piece of the encoded name, then one BCC
		/// byte. Example with a piece size of 100 and a 250-byte name: SendCountInOneData 0 sends
		/// bytes 0–99 with OK_CONT, 1 sends 100–199 with OK_CONT, 2 sends the last 50 with OK. The
		/// piece index is only read here, so a following call sends the next piece only once that
		/// count has advanced.
		/// </summary>
		public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			byte[] btConvBuffer;
			byte[] btTmpBuffer;
			byte[] btRtnBuffer = null;
			// The body, meaning prefix, one piece and BCC, is assembled here, so the model's piece
			// size plus the prefix and BCC must fit in BASIC_BUFFER_SIZE.
			byte[] btSendBuffer = new byte[(int)ScaleSetup.Memory.BASIC_BUFFER_SIZE];
			int nScaleModel = 0, nSendCount = 0;
			string strVersion = "";

			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
			{
				nScaleModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				nSendCount = ((ScaleDevice)(Ethernet.Client)scaleConnect).SendCountInOneData;
				strVersion = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
			{
				nScaleModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetModel();
				nSendCount = ((ScaleDevice)(Serial.Port)scaleConnect).SendCountInOneData;
				strVersion = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetVersion();
			}

			int nSplitLen = 0, nSendLength = 0, nNotSendLen = 0;
			// Per-model piece size; every piece but the last carries exactly this many bytes.
			int nFixLength = Scale.Model.GetIngredientSendSize(nScaleModel);

			int nDataVer = VERSION.GetIntDataVer(strVersion);
			int nNation = VERSION.GetNation(strVersion);
			string strFwVer = VERSION.GetStrFwVer(strVersion);
			Scale.Data.Structure.Ingredient strMsg = (Scale.Data.Structure.Ingredient)sendData;

			string strCrLf = "\r\n";
			string strLf = "\n";

			// Numbers below the minimum are refused with INVALID_UPLOAD_NO and a null frame,
			// before any bytes are built.
			if (strMsg.nNo < (int)ScaleSetup.Limit.INGREDIENTS_NO_MIN)
			{
				nResult = (int)Defines.FormatError.INVALID_UPLOAD_NO;
				return btRtnBuffer;
			}
			// An empty or null name sends no prefix or text: the body is only the BCC byte, the
			// header says L000, and nNotSendLen stays 0 so the result is OK.
			if (!String.IsNullOrEmpty(strMsg.strName))
			{
				// CRLF is collapsed to LF before encoding; Interprete4Upload expands LF back to
				// CRLF on the way in, so texts round-trip.
				btConvBuffer = Scale.Language.GetBufferFromUniCode(strMsg.strName.Replace(strCrLf,strLf), nLanguage, nNation); 
				int nConvLen = btConvBuffer.Length;
				int nTmpLen = nSendCount * nFixLength;
				// Bytes still unsent before this piece; nSendCount * nFixLength must not pass the
				// encoded length, or this goes negative and the copy below gets a negative count.
				nNotSendLen =  nConvLen - nTmpLen;

				// More than one piece left means this piece is full-size; otherwise it is the
				// remainder.
				if (nNotSendLen > nFixLength)
					nSplitLen = nFixLength;
				else
					nSplitLen = nNotSendLen;

				// Example for the third 50-byte piece: "X=02.D=32." is 10 bytes, so the body
				// becomes 60 bytes before the BCC.
				btTmpBuffer = Scale.Language.GetBufferAsCodePage(string.Format("X={0:X2}.D={1:X2}.", nSendCount, nSplitLen), nLanguage);
				Buffer.BlockCopy(btTmpBuffer, 0, btSendBuffer, nSendLength, btTmpBuffer.Length);
				nSendLength += btTmpBuffer.Length;

				Buffer.BlockCopy(btConvBuffer, nTmpLen, btSendBuffer, nSendLength, nSplitLen);
				nSendLength += nSplitLen;
			}


			// The length sent in the header counts the body without the BCC byte; in the example
			// above it is 60, written as L03C.
			nSplitLen = nSendLength;
			// The checksum covers the body from BCC_START up to its current end and is appended as
			// the last body byte.
			btSendBuffer[nSendLength] = CHECKSUM.GetBcc(btSendBuffer, (int)ScaleSetup.Memory.BCC_START, nSplitLen);
			nSendLength++;

			string strMake = string.Format("W30F01,{0:X4}L{1:X3}:", strMsg.nNo, nSplitLen);

			// nSplitLen now holds the body length including the BCC, and nSendLength restarts at 0
			// to index the output frame.
			nSplitLen = nSendLength;
			nSendLength = 0;
			btConvBuffer = Scale.Language.GetBufferAsCodePage(strMake, nLanguage);
			// btRtnBuffer is still null at this point, so the frame is sized exactly header plus
			// body plus BCC.
			if (btRtnBuffer == null)
				btRtnBuffer = new byte[nSplitLen + btConvBuffer.Length];
			Buffer.BlockCopy(btConvBuffer, 0, btRtnBuffer, nSendLength, btConvBuffer.Length);
			nSendLength += btConvBuffer.Length;

			Buffer.BlockCopy(btSendBuffer, 0, btRtnBuffer, nSendLength, nSplitLen);
			nSendLength += nSplitLen;

			// OK_CONT tells the caller that at least one more piece remains after this one.
			if (nNotSendLen > nFixLength)
				nResult = (int)Defines.CommState.OK_CONT;
			else
				nResult = (int)Defines.CommState.OK;

			return btRtnBuffer;
		}
		/// <summary>
		/// Builds the request "R31F01,{number:X4}{piece:X2}" followed by the tRN byte; the piece
		/// index is the count of pieces already gathered on the device, so repeated calls walk
		/// through a long text. Example: record 7 with two pieces gathered gives "R31F01,000702".
		/// </summary>
		public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			byte[] btTmpBuffer;
			byte[] btRtnBuffer = null;

			int nScaleModel = 0,
				nRecvCount = 0;

			string strVersion = "";
			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
			{
					nScaleModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
					nRecvCount = ((ScaleDevice)(Ethernet.Client)scaleConnect).RecvCountInOneData;
					strVersion = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
			{
					nScaleModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetModel();
					nRecvCount = ((ScaleDevice)(Serial.Port)scaleConnect).RecvCountInOneData;
					strVersion = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetVersion();
			}

			int nSendLength = 0;
			int nNation = VERSION.GetNation(strVersion);
			int nDataVer = VERSION.GetIntDataVer(strVersion);
			int nMainVer = VERSION.GetIntMainVer(strVersion);
			Scale.Data.Structure.Ingredient strMsg = (Scale.Data.Structure.Ingredient)sendData;

			// Same lower bound as downloads; a refused number yields a null frame and
			// INVALID_UPLOAD_NO.
			if (strMsg.nNo < (int)ScaleSetup.Limit.INGREDIENTS_NO_MIN)
			{
				nResult = (int)Defines.FormatError.INVALID_UPLOAD_NO;
				return btRtnBuffer;
			}

			btTmpBuffer = Scale.Language.GetBufferAsCodePage(string.Format("R31F01,{0:X4}{1:X2}", strMsg.nNo, nRecvCount), nLanguage);

			btRtnBuffer = new byte[btTmpBuffer.Length + 1];
			Buffer.BlockCopy(btTmpBuffer, 0, btRtnBuffer, nSendLength, btTmpBuffer.Length);
			btRtnBuffer[btTmpBuffer.Length] = (byte)ScaleSetup.Control.tRN;

			if (btRtnBuffer.Length != 0)
				nResult = (int)Defines.CommState.OK;
			else
				nResult = (int)Defines.CommState.ERR;

			return btRtnBuffer;
		}
		public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			return null;
		}
		public static byte[] Make4Delete(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			return null;
		}
		/// <summary>
		/// Builds "C41F31,01{number:X4}" plus the tRN byte to delete one record. Example: record 12
		/// gives "C41F31,01000C".
		/// </summary>
		public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			byte[] btTmpBuffer;
			byte[] btRtnBuffer = null;

			int	 nScaleModel = 0;
			string strVersion = "";
            
			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
			{
				nScaleModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
				strVersion = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
			{
				nScaleModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetModel();
				strVersion = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetVersion();
			}

			int nSendLength = 0;
			int nNation = VERSION.GetNation(strVersion);
			int nDataVer = VERSION.GetIntDataVer(strVersion);
			int nMainVer = VERSION.GetIntMainVer(strVersion);
			Scale.Data.Structure.Ingredient strMsg = (Scale.Data.Structure.Ingredient)sendData;

			if (strMsg.nNo < (int)ScaleSetup.Limit.INGREDIENTS_NO_MIN)
			{
				nResult = (int)Defines.FormatError.INVALID_UPLOAD_NO;
				return btRtnBuffer;
			}

			btTmpBuffer = Scale.Language.GetBufferAsCodePage(string.Format("C41F31,01{0:X4}", strMsg.nNo), nLanguage);

			btRtnBuffer = new byte[btTmpBuffer.Length + 1];
			Buffer.BlockCopy(btTmpBuffer, 0, btRtnBuffer, nSendLength, btTmpBuffer.Length);
			btRtnBuffer[btTmpBuffer.Length] = (byte)ScaleSetup.Control.tRN;

			if (btRtnBuffer.Length != 0)
				nResult = (int)Defines.CommState.OK;
			else
				nResult = (int)Defines.CommState.ERR;

			return btRtnBuffer;
		}
		/// <summary>
		/// Builds the fixed command "C41F30,01" plus the tRN byte; nothing from sendData is read,
		/// so every record is targeted.
		/// </summary>
		public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, Scale.Data.IData sendData, ref int nResult)
		{
			byte[] btTmpBuffer;
			byte[] btRtnBuffer = null;

			int nScaleModel = 0;
			string strVersion = "";

			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
			{
					nScaleModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetModel();

					strVersion = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			}
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
			{
					nScaleModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetModel();

					strVersion = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetVersion();
			}

			int nSendLength = 0;
			int nNation = VERSION.GetNation(strVersion);
			int nDataVer = VERSION.GetIntDataVer(strVersion);
			int nMainVer = VERSION.GetIntMainVer(strVersion);

			btTmpBuffer = Scale.Language.GetBufferAsCodePage(string.Format("C41F30,01"), nLanguage);

			btRtnBuffer = new byte[btTmpBuffer.Length + 1];
			Buffer.BlockCopy(btTmpBuffer, 0, btRtnBuffer, nSendLength, btTmpBuffer.Length);
			btRtnBuffer[btTmpBuffer.Length] = (byte)ScaleSetup.Control.tRN;

			if (btRtnBuffer.Length != 0)
				nResult = (int)Defines.CommState.OK;
			else
				nResult = (int)Defines.CommState.ERR;

			return btRtnBuffer;
		}
		#endregion

		#region Interprete packet function.
		/// <summary>
		/// Parses the scale's answer to a download frame into nCommState and always returns an
		/// empty Ingredient. A null or empty chunk asks for a retry without touching the device
		/// buffer; an incomplete reply returns with CheckRecvPacket's value in nResult and
		/// nCommState unchanged.
		/// </summary>
		public static Scale.Data.IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			Scale.Data.Structure.Ingredient rtnMsg = new Scale.Data.Structure.Ingredient();
			if (btNowBuffer == null || nNowSize == 0)
			{
				nCommState = Defines.CommState.RETRY_ENQ;
				return rtnMsg;
			}

			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != (int)Defines.CommState.OK)
			{
				return rtnMsg;
			}

			// Parsing reads the device's accumulated buffer, not the chunk passed in, because a
			// reply can arrive over several calls.
			byte[] tmpBuffer = null;
			int nRecvLen = 0;
			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
			{
				nRecvLen = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize;
				tmpBuffer = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
			{
				nRecvLen = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize;
				tmpBuffer = ((ScaleDevice)(Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			int nPos = 0;
			byte[] pMsg;
			int nResult4Scale = 0;
			int nDataPos = RecvHandler.GetDataPosition(tmpBuffer, nRecvLen);	//모델명이후 위치 반환
			// If the reply ends before the data position, nCommState is left as it was and nResult
			// keeps CheckRecvPacket's OK.
			if (nDataPos < nRecvLen)
			{
				// An ACK is followed by a four-hex-digit result code; codes not named below are
				// passed through as their raw number in nCommState.
				if (tmpBuffer[nDataPos] == ((int)ScaleSetup.Action4Scale.ACK))
				{
					nDataPos++;
					nPos = 4;
					pMsg = new byte[nPos];
					Buffer.BlockCopy(tmpBuffer, nDataPos, pMsg, 0, nPos);
					nResult4Scale = Convert.ToInt32(Scale.Language.GetStringOfBuffer(pMsg), 16);

					switch (nResult4Scale)
					{
						case ((int)Defines.OK.ACK):
							nCommState = Defines.CommState.OK;
							break;

						case ((int)Defines.SystemError.ACK_NOT_ALLOWED):
							nCommState = Defines.CommState.SYSTEM_ERR;
							break;

						case ((int)Defines.SystemError.DATA_ALREADY_EXIST):
							nCommState = Defines.CommState.OVER;
							break;

						case ((int)Defines.SystemError.OUT_OF_MEMORY):
							nCommState = Defines.CommState.MEM_FULL;
							break;

						default:
							nCommState = nResult4Scale;
							break;
					}
				}
				else if (tmpBuffer[nDataPos] == ((int)ScaleSetup.Action4Scale.ENQ))
				{
					nDataPos++;
					nPos = 2;
					pMsg = new byte[nPos];
					Buffer.BlockCopy(tmpBuffer, nDataPos, pMsg, 0, nPos);
					nResult4Scale = Convert.ToInt32(Scale.Language.GetStringOfBuffer(pMsg), 16);

					switch (nResult4Scale)
					{
						case ((int)Defines.OK.ENQ):
							nCommState = Defines.CommState.RETRY_ENQ;
							break;

						case ((int)Defines.SystemError.ENQ_CONFLICT):
							nCommState = Defines.CommState.PROC_ERR;
							break;

						default:
							nCommState = nResult4Scale;
							break;
					}

				}
				else
				{
					// Any other byte at the data position is treated as a request to retry.
					nCommState = (int)Defines.CommState.RETRY_ENQ;
				}

				nResult = (int)Defines.CommState.OK;	// CheckRecvPacket()를 통과했음.
			}

			return rtnMsg;
		}
		/// <summary>
		/// Parses an upload reply from the device's accumulated buffer. An RX frame is walked in
		/// steps: record number after ',' up to 'L', text length from 'L' up to ':', a
		/// two-hex-digit "X=" field, then "D=" with a three-hex-digit piece length followed by the
		/// piece bytes, which are appended to the device's back buffer. Step 4 stops at RS or
		/// restarts at step 0 on another RX. An RS frame carries an error code instead.
		/// </summary>
		public static Scale.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			Scale.Data.Structure.Ingredient saleMsg = new Scale.Data.Structure.Ingredient();
			byte[] pMsg = null;
			string strMsg = "";
			string strVersion = "";

			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != (int)Defines.CommState.OK)
				return saleMsg;

			byte[] tmpBuffer = null;
			int nRecvLen = 0;
			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
			{
				nRecvLen = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize;
				tmpBuffer = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
			{
				nRecvLen = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize;
				tmpBuffer = ((ScaleDevice)(Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
				strVersion = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
				strVersion = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetVersion();

			int nPos = 0;
			int nTmpPos = 0;
			int nUploadPos = 0;
			int nDataLength = 0;
			int nNation = VERSION.GetNation(strVersion);
			int nDataVer = VERSION.GetIntDataVer(strVersion);
			int nMainVer = VERSION.GetIntMainVer(strVersion);
			int nResult4Scale = 0;
			int nUploadStep = 0;
			bool bMsgCat = false;

			// CheckRecvPacket has already rejected upload replies whose first byte is neither RX
			// nor RS.
			if (tmpBuffer[nPos] == ((int)ScaleSetup.Action4Scale.RX))
			{
				while (nPos < nRecvLen)
				{
					// The index moves before each read, so the leading RX byte at index 0 is never
					// parsed as a field.
					nPos++;

					if (nUploadStep == 0)
					{
						if (tmpBuffer[nPos] == ',')
						{
							bMsgCat = true;
							strMsg = "";
							nPos++;
						}
						else if (tmpBuffer[nPos] == 'L')
						{
							bMsgCat = false;
							nUploadStep++;
						}
						if (bMsgCat)
							strMsg += Convert.ToChar(tmpBuffer[nPos]).ToString();

						if (nUploadStep == 1)
						{
							// The parsed number is stored as LastUploadNo, which SetNextUploadNo
							// reads to choose the next request in UploadAll.
							saleMsg.nNo = Convert.ToUInt32(strMsg, 16);
							if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
								((ScaleDevice)(Ethernet.Client)scaleConnect).LastUploadNo = (int)saleMsg.nNo;
							else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
								((ScaleDevice)(Serial.Port)scaleConnect).LastUploadNo = (int)saleMsg.nNo;	
						}
					}

					if (nUploadStep == 1)/*저울 수신커맨드및 품목번호*/
					{
						if (tmpBuffer[nPos] == 'L')
						{
							bMsgCat = true;
							strMsg = "";
							nPos++;
						}
						else if (tmpBuffer[nPos] == ':')
						{
							bMsgCat = false;
							nUploadStep++;
						}
						if (bMsgCat)
							strMsg += Convert.ToChar(tmpBuffer[nPos]).ToString();

						if (nUploadStep == 2)
							Convert.ToUInt16(strMsg, 16);
					}

					if (nUploadStep == 2)
					{
						if (tmpBuffer[nPos] == ((int)ScaleSetup.Action4Scale.X) && tmpBuffer[nPos + 1] == '=')
						{
							nTmpPos = 2;
							nPos += 2;
							pMsg = new byte[nTmpPos];
							System.Buffer.BlockCopy(tmpBuffer, nPos, pMsg, 0, nTmpPos);
							strMsg = Scale.Language.GetStringOfBuffer(pMsg);
							// The X field's value is kept and compared with 255 after the loop to
							// detect the final piece.
							nResult4Scale = Convert.ToUInt16(strMsg, 16);
							nPos += nTmpPos;
							nUploadStep++;
						}
					}

					if (nUploadStep == 3)/*저울 데이터길이*/
					{
						if (tmpBuffer[nPos] == ':')
						{
							strMsg = "";
							nPos++;
						}
						if (tmpBuffer[nPos] == ((int)ScaleSetup.Action4Scale.D) && tmpBuffer[nPos + 1] == '=')
						{
							nPos += 2;
							nTmpPos = 3;
							pMsg = new byte[nTmpPos];
							System.Buffer.BlockCopy(tmpBuffer, nPos, pMsg, 0, nTmpPos);
							strMsg = Scale.Language.GetStringOfBuffer(pMsg);
							nDataLength = Convert.ToInt32(strMsg, 16);
							// Skips the three length digits plus the one separator byte that
							// precedes the piece data.
							nPos += 4;

							if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
							{
								// The back buffer is created on first use with MAX_DOWNLOAD_LEN
								// bytes and keeps pieces between calls; RecvDataSize is its write
								// offset.
								if (((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrBackBuffer == null)
									((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrBackBuffer = new byte[(int)ScaleSetup.Memory.MAX_DOWNLOAD_LEN];

								// A piece that would run past either buffer aborts with ERR,
								// leaving the pieces gathered so far and the counters as they
								// were.
								if (!IsCopyInRange(tmpBuffer, nPos, ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrBackBuffer
									, ((ScaleDevice)(Ethernet.Client)scaleConnect).RecvDataSize, nDataLength))
								{
									nResult = (int)Defines.CommState.ERR;
									return saleMsg;
								}

								System.Buffer.BlockCopy(tmpBuffer, nPos, ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrBackBuffer
									, ((ScaleDevice)(Ethernet.Client)scaleConnect).RecvDataSize, nDataLength);
								((ScaleDevice)(Ethernet.Client)scaleConnect).RecvCountInOneData++;
								((ScaleDevice)(Ethernet.Client)scaleConnect).RecvDataSize += nDataLength;
							}

							else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
							{
								if (((ScaleDevice)(Serial.Port)scaleConnect).m_arrBackBuffer == null)
									((ScaleDevice)(Serial.Port)scaleConnect).m_arrBackBuffer = new byte[(int)ScaleSetup.Memory.MAX_DOWNLOAD_LEN];

								if (!IsCopyInRange(tmpBuffer, nPos, ((ScaleDevice)(Serial.Port)scaleConnect).m_arrBackBuffer
									, ((ScaleDevice)(Serial.Port)scaleConnect).RecvDataSize, nDataLength))
								{
									nResult = (int)Defines.CommState.ERR;
									return saleMsg;
								}

								System.Buffer.BlockCopy(tmpBuffer, nPos, ((ScaleDevice)(Serial.Port)scaleConnect).m_arrBackBuffer
									, ((ScaleDevice)(Serial.Port)scaleConnect).RecvDataSize, nDataLength);
								((ScaleDevice)(Serial.Port)scaleConnect).RecvCountInOneData++;
								((ScaleDevice)(Serial.Port)scaleConnect).RecvDataSize += nDataLength;
							}
							
							// After the data the parser sits on the byte following the piece,
							// which step 4 checks in the same pass.
							nPos += nDataLength;
							nUploadStep++;
						}
					}

					if (nUploadStep == 4)
					{
						if (tmpBuffer[nPos] == ((int)ScaleSetup.Action4Scale.RS))
						{
							break;
						}
						else if (tmpBuffer[nPos] == ((int)ScaleSetup.Action4Scale.RX))	//Error
						{
							// Another RX frame follows: stepping back one lets the loop's
							// increment land on it, and step 0 starts parsing the next piece.
							--nPos;
							nUploadStep = 0;
						}
					}
				}

				nCommState = Defines.CommState.OK;
				
				// The text is complete when the X field reads FF or the last piece is shorter than
				// 512 bytes. Example: a 1100-byte text arriving as 512, 512 and 76 bytes gives
				// SHORT_RECV_TEXT twice, then the name. A text whose last piece is exactly 512
				// bytes ends only on an FF X field.
				if (nResult4Scale == 255 || nDataLength < 512)/*End Code*/
				{

					string strCrLf = "\r\n";
					string strLf = "\n";
					string strTemp = "";

					if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
					{
						// The whole back buffer is decoded, not just RecvDataSize bytes, and
						// trailing tNull characters are trimmed off.
						strMsg = Scale.Language.GetUnicodStringOfBuffer(((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrBackBuffer, nLanguage, nNation);

						strTemp = strMsg.Trim(new char[] { (char)ScaleSetup.Control.tNull });
						saleMsg.strName = strTemp.Replace(strLf, strCrLf);

						// Clearing matters because the next record is decoded from the whole
						// buffer; bytes left from a longer earlier text would otherwise trail the
						// new one.
						Array.Clear(((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrBackBuffer, 0, ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrBackBuffer.Length);
						((ScaleDevice)(Ethernet.Client)scaleConnect).RecvCountInOneData = 0;
						((ScaleDevice)(Ethernet.Client)scaleConnect).RecvDataSize = 0;
					}
					else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
					{
						strMsg = Scale.Language.GetUnicodStringOfBuffer(((ScaleDevice)(Serial.Port)scaleConnect).m_arrBackBuffer, nLanguage, nNation);

						strTemp = strMsg.Trim(new char[] { (char)ScaleSetup.Control.tNull });
						saleMsg.strName = strTemp.Replace(strLf, strCrLf);

						Array.Clear(((ScaleDevice)(Serial.Port)scaleConnect).m_arrBackBuffer, 0, ((ScaleDevice)(Serial.Port)scaleConnect).m_arrBackBuffer.Length);
						((ScaleDevice)(Serial.Port)scaleConnect).RecvCountInOneData = 0;
						((ScaleDevice)(Serial.Port)scaleConnect).RecvDataSize = 0;
					}

					nResult = Defines.CommState.OK;
				}
				else
					nResult = (int)Defines.CommState.SHORT_RECV_TEXT;
			}
			else if (tmpBuffer[nPos] == ((int)ScaleSetup.Action4Scale.RS))	//Error
			{
				int nTemp = RecvHandler.GetDataPosition(tmpBuffer, nRecvLen);
				saleMsg.nNo = 0;
				nTemp++;
				nPos = 2;/*error code*/
				nTmpPos = nPos;
				pMsg = new byte[nTmpPos];
				Buffer.BlockCopy(tmpBuffer, nTemp, pMsg, 0, nTmpPos);
				strMsg = Scale.Language.GetStringOfBuffer(pMsg);
				nResult4Scale = Convert.ToInt32(strMsg, 16);

				switch (nResult4Scale)
				{
					case ((int)Defines.SystemError.ACK_NOT_ALLOWED):
						nCommState = Defines.CommState.SYSTEM_ERR;
						break;

					case ((int)Defines.WriteError.INGREDIENT_DATA):
						nCommState = Defines.CommState.DATA_ERR;
						break;

					case ((int)Defines.FormatError.ENQ_LIMIT_OVER):
						nCommState = Defines.CommState.OVER;
						break;

					default:
						nCommState = nResult4Scale;
						break;
				}

				nResult = Defines.CommState.OK;
			}
			else
			{
				nCommState = (int)Defines.CommState.RETRY_ENQ;
				nResult = (int)Defines.CommState.OK;
			}

			return saleMsg;
		}
		/// <summary>
		/// Parses the reply to a single delete. The text from the start position up to the first LF
		/// byte becomes the name when the byte at the data position is anything but ENQ; an ENQ is
		/// followed by a two-hex-digit error code that is mapped into nCommState, and the record
		/// number is then zeroed.
		/// </summary>
		public static Scale.Data.IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			Scale.Data.Structure.Ingredient rtnMsg = new Scale.Data.Structure.Ingredient();

			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != (int)Defines.CommState.OK)
				return rtnMsg;

			byte[] rBuf = null;
			int nRecvLen = 0;
			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
			{
				nRecvLen = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize;
				rBuf = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
			{
				nRecvLen = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize;
				rBuf = ((ScaleDevice)(Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			// An empty device buffer asks for a retry instead of being parsed.
			if (rBuf == null || nRecvLen == 0)
			{
				nCommState = Defines.CommState.RETRY_ENQ;
				return rtnMsg;
			}

			int pos = 0;
			int nTmpPos = 0;
			byte[] pMsg;
			int nResult4Scale = 0;

			string strMsg = "";
			// Collects the reply line one byte at a time, stopping at the LF byte (10) or at the
			// end of the received bytes.
			for (int i = 0, nTemp = RecvHandler.GetStartPosition(rBuf, nRecvLen); (rBuf[nTemp + i] != 10) && ((nTemp + i) < nRecvLen); i++)
			{
				strMsg += ((char)(rBuf[nTemp + i])).ToString();
			}
			int nDataPos = RecvHandler.GetDataPosition(rBuf, nRecvLen);	//모델명이후 위치 반환
			if (nDataPos < nRecvLen)
			{
				if (rBuf[nDataPos] != ((int)ScaleSetup.Action4Scale.ENQ))	//Normal
				{
					rtnMsg.strName = strMsg;
					nCommState = Defines.CommState.OK;
				}
				else																			//Error
				{
					nDataPos += 1;
					pos = 2;
					pMsg = new byte[pos];
					System.Buffer.BlockCopy(rBuf, nDataPos, pMsg, 0, pos);
					nResult4Scale = Convert.ToInt32(Scale.Language.GetStringOfBuffer(pMsg), 16);

					switch (nResult4Scale)
					{
						case ((int)Defines.SystemError.ACK_NOT_ALLOWED):
							nCommState = Defines.CommState.SYSTEM_ERR;
							break;

						case ((int)Defines.WriteError.INGREDIENT_DATA):
							nCommState = Defines.CommState.DATA_ERR;
							break;

						default:
							nCommState = nResult4Scale;
							break;
					}

					rtnMsg.nNo = 0;
				}
				nResult = (int)Defines.CommState.OK;	// CheckRecvPacket()를 통과했음.
			}

			return rtnMsg;
		}
		/// <summary>
		/// Same parsing as Interprete4Delete, but it returns a Scale.Data.Structure.SaleMsg rather
		/// than an Ingredient, and an error reply does not zero a record number.
		/// </summary>
		public static Scale.Data.IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			Scale.Data.Structure.SaleMsg rtnMsg = new Scale.Data.Structure.SaleMsg();

			nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
			if (nResult != (int)Defines.CommState.OK)
				return rtnMsg;

			byte[] rBuf = null;
			int nRecvLen = 0;
			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
			{
				nRecvLen = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize;
				rBuf = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
			{
				nRecvLen = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize;
				rBuf = ((ScaleDevice)(Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			if (rBuf == null || nRecvLen == 0)
			{
				nCommState = Defines.CommState.RETRY_ENQ;
				return rtnMsg;
			}

			int pos = 0;
			int nTmpPos = 0;
			byte[] pMsg;
			int nResult4Scale = 0;

			string strMsg = "";
			for (int i = 0, nTemp = RecvHandler.GetStartPosition(rBuf, nRecvLen); (rBuf[nTemp + i] != 10) && ((nTemp + i) < nRecvLen); i++)
			{
				strMsg += ((char)(rBuf[nTemp + i])).ToString();
			}
			int nDataPos = RecvHandler.GetDataPosition(rBuf, nRecvLen);	//모델명이후 위치 반환
			if (nDataPos < nRecvLen)
			{
				if (rBuf[nDataPos] != ((int)ScaleSetup.Action4Scale.ENQ))	//Normal
				{
					rtnMsg.strName = strMsg;
					nCommState = Defines.CommState.OK;
				}
				else																			//Error
				{
					nDataPos += 1;
					pos = 2;
					pMsg = new byte[pos];
					System.Buffer.BlockCopy(rBuf, nDataPos, pMsg, 0, pos);
					nResult4Scale = Convert.ToInt32(Scale.Language.GetStringOfBuffer(pMsg), 16);

					switch (nResult4Scale)
					{
						case ((int)Defines.SystemError.ACK_NOT_ALLOWED):
							nCommState = Defines.CommState.SYSTEM_ERR;
							break;

						case ((int)Defines.WriteError.INGREDIENT_DATA):
							nCommState = Defines.CommState.DATA_ERR;
							break;

						default:
							nCommState = nResult4Scale;
							break;
					}
				}
				nResult = (int)Defines.CommState.OK;	// CheckRecvPacket()를 통과했음.
			}

			return rtnMsg;
		}
		#endregion

		#region Check & Convert function.
		/// <summary>
		/// True only when both arrays exist, all values are non-negative and the copy fits both
		/// arrays. Comparing against Length - nLength avoids the int overflow that nSrcPos +
		/// nLength could hit. Example: a 100-byte source, position 90 and length 20 gives 90 &lt;=
		/// 80, which is false.
		/// </summary>
		private static bool IsCopyInRange(byte[] btSrc, int nSrcPos, byte[] btDst, int nDstPos, int nLength)
		{
			return btSrc != null && btDst != null
				&& nLength >= 0 && nSrcPos >= 0 && nDstPos >= 0
				&& nSrcPos <= btSrc.Length - nLength
				&& nDstPos <= btDst.Length - nLength;
		}
		/// <summary>
		/// Appends the new chunk to the device's receive buffer, stores the new size, and returns
		/// OK only once a whole reply is present; an incomplete reply returns 8 unchanged, and a
		/// chunk of zero or negative size returns 8 without touching the device. A frame that
		/// overflows the buffer or starts with a byte that doesn't fit the work type wipes the
		/// buffer and both size counters and returns ERR.
		/// </summary>
		private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
		{
			int nRtnValue = 8;
			int nCurSize = 0;
			int nExpectSize = 0;
			int nWorkType = 0;
			byte[] rBuf = null;
			int i;

			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
			{
				nCurSize = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize;
				nExpectSize = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvExpectSize;
				nWorkType = ((ScaleDevice)(Ethernet.Client)scaleConnect).WorkType;
				rBuf = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
			{
				nCurSize = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize;
				nExpectSize = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvExpectSize;
				nWorkType = ((ScaleDevice)(Serial.Port)scaleConnect).WorkType;
				rBuf = ((ScaleDevice)(Serial.Port)scaleConnect).m_arrRecvBuffer;
			}


			if (nCurSize > 0 && nRecvSize > 0)
			{
				// The size check is written as a subtraction so it cannot overflow; an overflowing
				// chunk discards everything gathered, not just the new bytes.
				if (nCurSize > rBuf.Length || nRecvSize > rBuf.Length - nCurSize)
				{
					Array.Clear(rBuf, 0, rBuf.Length);
					if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
					{
						((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
						((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
					}
					else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
					{
						((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize = 0;
						((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
					}
					return (int)Defines.CommState.ERR;
				}
				Array.Copy(btRecvBuffer, 0, rBuf, nCurSize, nRecvSize);
				nCurSize += nRecvSize;
			}
			else if (nRecvSize > 0)
			{
				// With nothing gathered yet, the chunk starts a fresh frame and leftovers from
				// earlier replies are cleared first.
				Array.Clear(rBuf, 0, rBuf.Length);
				Array.Copy(btRecvBuffer, 0, rBuf, 0, nRecvSize);
				nCurSize = nRecvSize;
			}
			else
				return nRtnValue;

			// The size is stored before the checks so the next call appends after these bytes; the
			// rejecting branches below set it back to 0.
			if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
				((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize = nCurSize;
			else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
				((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize = nCurSize;

			if ((nWorkType == (int)ScaleSetup.WorkType.Upload) ||
				(nWorkType == (int)ScaleSetup.WorkType.UploadOne) ||
				(nWorkType == (int)ScaleSetup.WorkType.UploadAll))
			{
				if (rBuf[0] != (byte)ScaleSetup.Action4Scale.RX && rBuf[0] != (byte)ScaleSetup.Action4Scale.RS)
				{
					Array.Clear(rBuf, 0, rBuf.Length);
					if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
					{
						((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
						((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
					}
					else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
					{
						((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize = 0;
						((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
					}
					return (int)Defines.CommState.ERR;
				}

				if (rBuf[0] == (byte)ScaleSetup.Action4Scale.RX)
				{
					// The expected size is worked out once per frame, after at least 16 bytes have
					// arrived, and stored on the device for later chunks. It reads the four
					// characters after the first 'L' as hex; for example "0100" gives 256 + 17 =
					// 273 bytes.
					if (nExpectSize == 0 && nCurSize >= 16)//W30F01,0001L0e0:x=00.XX.
					{
						byte[] btTmp = new byte[4];
						System.Buffer.BlockCopy(rBuf, Array.FindIndex(rBuf, s => s == 'L') + 1, btTmp, 0, 4);

						nExpectSize = Convert.ToInt32(Scale.Language.GetStringOfBuffer(btTmp), 16);

						nExpectSize += 17; // 명령어 1(W or R)+7(30F01,XXXX)+4byte(XXXX:x=)+5byte(.D=XXXX.)이다. 합 17byte

						if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
							((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
						else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
							((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
					}
				}
				else if (rBuf[0] == (byte)ScaleSetup.Action4Scale.RS)
				{
					// An RS reply is taken as complete at 8 bytes; this value is local and is not
					// stored on the device.
					nExpectSize = 8;
				}

				// A zero expected size never counts as complete, so an RX frame shorter than 16
				// bytes keeps returning 8.
				if (nCurSize >= nExpectSize && nExpectSize > 0)
				{
					nRtnValue = (int)Defines.CommState.OK;
				}
			}
			else
			{
				if (nCurSize > 0)
				{
					// Replies to every other work type must start with '^', C or RS, or the buffer
					// is wiped and ERR returned.
					if (rBuf[0] != '^' &&
						rBuf[0] != (byte)ScaleSetup.Action4Scale.C &&
						rBuf[0] != (byte)ScaleSetup.Action4Scale.RS)
					{
						if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Ethernet)
						{
							Array.Clear(rBuf, 0, rBuf.Length);
							((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
							((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
						}
						else if (scaleConnect.GetKind() == (int)ScaleSetup.ProcKind.Serial)
						{
							Array.Clear(rBuf, 0, rBuf.Length);
							((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize = 0;
							((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
						}
						
						return (int)Defines.CommState.ERR;
					}

					// The reply counts as complete once a ':' is followed, anywhere later, by a
					// byte that is not an ASCII letter or digit. Example: ":00" followed by
					// nothing keeps returning 8; one more byte such as '.' after it returns OK.
					for (i = 0; i < nCurSize; i++)
					{
						if (rBuf[i] == 58/*':'*/)
						{
							i++;
							for (; i < nCurSize; i++)
							{
								if ((rBuf[i] < 0x30/*'0'*/) || (rBuf[i] > 0x39/*'9'*/))
								{
									if ((rBuf[i] < 0x61/*'a'*/) || (rBuf[i] > 0x7A/*'z'*/))
									{
										if ((rBuf[i] < 0x41/*'A'*/) || (rBuf[i] > 0x5A/*'Z'*/))
										{
											nRtnValue = (int)Defines.CommState.OK;
											return nRtnValue;
										}
									}
								}
							}
						}
					}
				}
			}
			return nRtnValue;
		}
		#endregion
	}
}
