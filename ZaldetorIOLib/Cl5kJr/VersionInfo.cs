/*
 * Builds the version-query request for a scale and decodes its reply, choosing between a text
 * protocol (CL5K family, command R88A) and a binary frame (CL5KJ) by scale model. MakePacket and
 * RecvPacket act only when the connection's WorkType is USB_TYPE2, then hand off to Make4Upload
 * and Interprete4Upload. CheckRecvPacket appends incoming chunks to the receive buffer and
 * counters held on the connection object (m_arrRecvBuffer, m_nRecvCurSize, m_nRecvExpectSize), so
 * state persists across calls and a reply may arrive in several pieces. Only when it reports a
 * complete packet does a parser run, and both parsers read that shared buffer, not the chunk just
 * passed in, reporting the outcome through nCommState.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using GaltaVia;
using Zaldetor;
 
 
namespace Cl5kJr
{
	class VersionInfo
	{
		private int UserLevel;

		public VersionInfo (int nUserLevel) {
			UserLevel = nUserLevel;
		}
		/// <summary>
		/// Casts the connection to its transport class and then to GaltaViaDevice to read WorkType;
		/// any other connection kind leaves the work type at 0, and any work type other than
		/// USB_TYPE2 returns null without touching nResult.
		/// </summary>
		public byte[] MakePacket(int nLanguage,IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult) {
			byte[] btSendBuffer = null;
			int nRunCommand = 0;
			if (scaleConnect.GetKind () == (int)DEVICE_KIND.TCPIP_Client) {
				nRunCommand = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).WorkType;
			} else if (scaleConnect.GetKind () == (int)DEVICE_KIND.Serial) {
				nRunCommand = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).WorkType;
			}

			switch (nRunCommand) {
				case (int)WORKTYPE.USB_TYPE2:
					btSendBuffer = Make4Upload (nLanguage, scaleConnect, sendData, ref nResult);
					break;
			}
			return btSendBuffer;
		}

		/// <summary>
		/// Mirrors MakePacket: for USB_TYPE2 it passes the received chunk to Interprete4Upload,
		/// otherwise it returns null and leaves nResult and nCommState as they were.
		/// </summary>
		public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState) {
			IData recvData = null;
			int nRunCommand = 0;
			if (scaleConnect.GetKind () == (int)DEVICE_KIND.TCPIP_Client) {
				nRunCommand = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).WorkType;
			} else if (scaleConnect.GetKind () == (int)DEVICE_KIND.Serial) {
				nRunCommand = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).WorkType;
			}

			switch (nRunCommand) {
				case (int)WORKTYPE.USB_TYPE2:
				    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);

				    break;
			}
			return recvData;
		}

        /// <summary>
        /// CL5KJ 장비에 보내는 패킷 생성
        /// </summary>
		public byte[] Make4UploadToCL5KJ(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult) {
			// Builds a 13-byte binary request: 'R' 'V' at offsets 0-1, a zero UInt32 at 2-5, ','
			// at 6, a zero UInt16 at 7-8, ':' at 9 and 10, the BCC at 11 and CR at 12.
			byte[] btSendBuffer = null;
            // Scratch area; only the first 13 bytes are filled and copied out.
            byte[] tempSendBuffer = new byte[4096]; 

			int offset = 0;
			int length = 0;

			GaltaVia.Data.Structure.VersionInfo data = (GaltaVia.Data.Structure.VersionInfo)sendData;
            #region [- CL5KJ # RE00:00 0A 24 kk -]
            //	'R'
			length = 1; Buffer.BlockCopy(BitConverter.GetBytes((Char)(Byte)'R'), 0, tempSendBuffer, offset, length); offset += length;
			//	'V'
			length = 1; Buffer.BlockCopy(BitConverter.GetBytes((Char)(Byte)'V'), 0, tempSendBuffer, offset, length); offset += length;

			// 0h(UINT32)
			uint nData = 0;
			// GetBytes on a Char returns two bytes in machine order, so copying one byte takes the
			// low byte, the ASCII code, on little-endian hosts; these four zero bytes put the ','
			// at offset 6, where CheckRecvPacket looks for it in a 'W' 'V' reply.
			length = 4; Buffer.BlockCopy(BitConverter.GetBytes((uint)nData), 0, tempSendBuffer, offset, length); offset += length;

			// ","
			length = 1; Buffer.BlockCopy(BitConverter.GetBytes((Char)(Byte)','), 0, tempSendBuffer, offset, length); offset += length;
			
			// 0h(UINT16)
			ushort nData2 = 0;
			// In replies the UInt16 at this same offset 7 is read by CheckRecvPacket (expected
			// size = value + 13) and by the CL5KJ error path.
			length = 2; Buffer.BlockCopy(BitConverter.GetBytes((ushort)nData2), 0, tempSendBuffer, offset, length); offset += length;

			// ":"
			length = 1; Buffer.BlockCopy(BitConverter.GetBytes((Char)(Byte)':'), 0, tempSendBuffer, offset, length); offset += length;

            // ":"
            length = 1; Buffer.BlockCopy(BitConverter.GetBytes((Char)(Byte)':'), 0, tempSendBuffer, offset, length); offset += length;

			// [SUM]
			int nLength = 0;
			nLength = offset;
			// nLength is 11 here, so the BCC covers offsets 2 through 10, nine bytes skipping the
			// 'R' 'V' prefix, and lands at offset 11; replies are checked from the same start
			// index.
			tempSendBuffer [offset] = Zaldetor.CHECKSUM.GetBccSum (tempSendBuffer, 2, nLength - 2);	// 체크섬.
			offset++;

			// 0dh
			tempSendBuffer [offset] = 0x0d;
			offset++;

            // btSendBuffer is still null here, so the output is sized to exactly offset, 13 bytes.
            if (btSendBuffer == null)
            {
				btSendBuffer = new byte[offset];
			}
			Buffer.BlockCopy (tempSendBuffer, 0, btSendBuffer, 0, offset);
            #endregion
			// The length is 13 at this point, so nResult ends as SUCCESS.
			if(btSendBuffer.Length != 0) {
				nResult = (int)RESULT.SUCCESS;
			} else {
				nResult = (int)RESULT.FAILURE;
			}
			
			return btSendBuffer;
		}

        /// <summary>
        /// CL5K 장비에 보내는 패킷 생성
        /// </summary>
		public byte[] Make4UploadToCL5K(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult) {
			// Sends the ASCII text command "R88A", encoded for nLanguage by
			// Language.GetBufferAsCodePage, followed by one LF byte; Interprete4UploadFromCL5K
			// accepts only a reply beginning 'W' '8'.
			byte[] btSendBuffer = null;
			byte[] temp = null;
			string strVer = "";
			if (scaleConnect.GetKind () == (int)DEVICE_KIND.TCPIP_Client) {
				((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).ScaleInfo.GetModel ();	// 기존 CL-5K는 C5
				strVer = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).ScaleInfo.GetVersion ();
			} else if (scaleConnect.GetKind () == (int)DEVICE_KIND.Serial) {
				((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).ScaleInfo.GetModel ();	// 기존 CL-5K는 C5
				strVer = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).ScaleInfo.GetVersion ();
			}

			// 버전 체크
			int offset = 0;
			VERSION.GetNation(strVer);
			VERSION.GetIntDataVer(strVer);
			VERSION.GetIntMainVer(strVer);

			temp = Language.GetBufferAsCodePage("R88A", nLanguage);
			// One byte longer than the encoded command so the LF fits at index temp.Length.
			btSendBuffer = new byte[temp.Length + 1];

			Buffer.BlockCopy (temp, 0, btSendBuffer, offset, temp.Length);
			btSendBuffer [temp.Length] = 0x0a;	// LF

			// The buffer holds at least the LF byte, so nResult is set to SUCCESS.
			if(btSendBuffer.Length != 0) {
				nResult = (int)RESULT.SUCCESS;
			} else {
				nResult = (int)RESULT.FAILURE;
			}
			
			return btSendBuffer;
		}

        /// <summary>
        /// 장비 모델에 따라 패킷 생성
        /// </summary>
		public byte[] Make4Upload(int nLanguage,IConnect scaleConnect, IData sendData, ref int nResult) {
			// Picks the request format from sendData.GetSubData(): the four CL5K-family models get
			// the text command, the two CL5KJ values get the binary frame, and any other model
			// returns null with nResult unchanged; Interprete4Upload uses the same model list to
			// choose the reply parser.
			byte[] btSendBuffer = null;
			switch (sendData.GetSubData()) {
				case (int)SCALE_MODEL.CL5K:		// 5000
				case (int)SCALE_MODEL.CL5KA:	// 5200
				case (int)SCALE_MODEL.CL5KE:	// 5500
				case (int)SCALE_MODEL.CL7KE:	// 7200
					btSendBuffer = Make4UploadToCL5K (nLanguage, scaleConnect, sendData, ref nResult);
					break;
				case (int)SCALE_MODEL.CL5KJ:
				case (int)SCALE_MODEL.CL_5KJ:
					btSendBuffer = Make4UploadToCL5KJ(nLanguage,scaleConnect,sendData,ref nResult);
					break;
			}
			return btSendBuffer;
		}

        /// <summary>
        /// Maps the two-character nation code from a CL5KJ reply to a numeric nNation; only "EU"
        /// (3) and "RU" (5) are listed, and other codes leave nNation unset by this table.
        /// </summary>
        static Dictionary<String, uint> m_dicScaleNationNo = new Dictionary<string, uint> {
            {"EU",3 },
            {"RU" ,5 }
        };

        /// <summary>
        /// CL5K 회신 패킷 해석
        /// </summary>
		public IData Interprete4UploadFromCL5K(int nLanguage, ref IConnect scaleConnect, ref int nResult, ref int nCommState) {
            // Walks the 'W' '8' text reply byte by byte as a state machine: in mode 0 a capital
            // letter picks a field, the next byte must be '=', then digits accumulate until '.',
            // which stores the field and returns to mode 0. V, S and W give nMainVer, nSubVer and
            // nDataVer, C gives nNation, ^ gives nScaleId, M supplies processor text that picks
            // the model, L holds hex digits ended by ':' and D is skipped up to ':'.
            GaltaVia.Data.Structure.VersionInfo tagData = new GaltaVia.Data.Structure.VersionInfo();

            // Now, W8  W8 909.107.909.cl 결과
            string strVer = "";
            byte[] btRecvBuf = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == (int)DEVICE_KIND.TCPIP_Client)
            {
                nRecvSize = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize;
                btRecvBuf = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)DEVICE_KIND.Serial)
            {
                nRecvSize = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize;
                btRecvBuf = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_arrRecvBuffer;
            }

            int sign = 1;
            int value = 0;
            int hex = 0;
            int i = 0;
            // Mode 0 selects a field, 1 skips to the next '.', 10 reads the 'L' hex digits, 70
            // skips the 'D' field, 20 to 60 and 100 wait for '=', and the value modes 21, 31, 41,
            // 51, 61 and 101 collect the field.
            int mode = 0;
            string strProcessor = "";

            // 0x57 0x38 is "W8"; any other start leaves tagData empty and sets OFF_FAILURE, yet
            // nResult is still SUCCESS. The model starts as CL5K unless an 'M' field later chooses
            // another.
            if(btRecvBuf[0]==0x57 && btRecvBuf[1]==0x38) // W8
            {
                tagData.nScaleModel = (uint)SCALE_MODEL.CL5K;
                // The scan starts at index 0, so the header is read as a field too: 'W' enters
                // mode 50, '8' is not '=', and mode falls back to 0 for the next byte.
                for (i = 0; i < nRecvSize; i++)
                {
                    byte c = btRecvBuf[i];

                    switch (mode)
                    {
                        case 0: // skip

                            // Reset on every byte seen in mode 0, so each field starts from zero
                            // with a positive sign.
                            value = 0;
                            sign = 1;

                            switch ((char)c)
                            {
                                case 'L':
                                    mode = 10;  // l:00000 
                                    break;
                                case 'V':
                                    mode = 20;  // v=b50.202.482.cl
                                    break;
                                case 'C':
                                    mode = 30;  // c=ABBBBBBBBBBBBBB
                                    break;
                                case 'S':
                                    mode = 40;  // s=320kg-ce
                                    break;
                                case 'W':
                                    mode = 50;  // w=600
                                    break;
                                case 'M':
                                    mode = 60;  // main=202
                                    break;
                                case 'D':
                                    mode = 70;  //d=SN
                                    break;
                                case '^':
                                    mode = 100; //  id=2
                                    break;
                                default:
                                    // Lower-case letters, spaces and any other byte make the
                                    // parser ignore everything up to and including the next '.'.
                                    mode = 1;   // skip this character
                                    break;
                            }
                            break;
                        case 1:

                            if (c == 0x2e) // "."
                            {
                                mode = 0;
                            }

                            break;

                        case 10:    // l:00000
                            if (c == ':')
                            {
                                mode = 0;
                            }
                            else
                            {
                                // Each hex digit shifts the total four bits, so "0012" gives 0x12
                                // = 18; Char2HexInt throws FormatException on a non-hex byte.
                                hex <<= 4;
                                hex |= Char2HexInt(c);
                            }
                            break;
                        case 20:    // v=b50.202.482.cl
                        case 30:    // c=ABBBBBBBBBBBBBB
                        case 40:    // s=320kg-ce
                        case 50:    // w=600
                        case 60:
                        case 100:

                            // '=' must be the very next byte; otherwise that byte is consumed and
                            // the field is dropped.
                            if (c == '=')
                            {
                                mode++;
                            }
                            else
                            {
                                mode = 0;
                            }
                            break;
                        case 70:     // d=SN

                            // No '=' check here: every byte up to ':' belongs to the skipped 'D'
                            // field.
                            if (c == ':')
                            {
                                mode = 0;
                            }

                            break;

                        case 21:    // v=b50(왼쪽7)
                        case 31:    // c=ABBBBBBBBBBBBBB
                        case 41:    // s=320kg-ce
                        case 51:    // w=600
                        case 101:   // id=>2

                            // Digits are collected as decimal, so every non-digit character but
                            // '-', which only sets this field's sign, is also folded in as c - '0'.
                            if (c == '.')
                            {
                                // Applied once at the terminating '.', so a '-' anywhere in the
                                // field negates the whole value.
                                value *= sign;
                                switch (mode)
                                {
                                    case 101:   // id=2
                                        tagData.nScaleId = (uint)value;
                                        break;
                                    case 21:    // v=b50.202.482

                                        strVer = string.Format("{0}", value);
                                        // The digits are ASCII codes written as hex: bytes "3230"
                                        // give value 3230, HexStrToIntStr turns 32 and 30 into
                                        // "20", so nMainVer becomes 20.
                                        tagData.nMainVer = Convert.ToUInt32(HexStrToIntStr(strVer));

                                        break;
                                    case 31:    // c=ABBBBBBBBBBBBBB
                                        // Unlike the version fields, the nation number is stored
                                        // as the decimal value read, without pair conversion.
                                        tagData.nNation = (uint)value;
                                        break;
                                    case 41:    // s=320kg-ce
                                        strVer = string.Format("{0}", value);
                                        tagData.nSubVer = Convert.ToUInt32(HexStrToIntStr(strVer));

                                        break;
                                    case 51:    // w=600
                                        strVer = string.Format("{0}", value);
                                        tagData.nDataVer = Convert.ToUInt32(HexStrToIntStr(strVer));

                                        break;
                                    default:
                                        break;
                                }

                                mode = 0;    // skip
                            }
                            else if (c == '-')
                            {
                                sign = -1;
                            }
                            else
                            {
                                value *= 10;
                                value += (c - '0');
                            }
                            break;

                        case 61:	// main=202
                            // Collects processor text until '.', then sets the model; the
                            // CL5K/CL5KE split compares nMainVer, so it reflects the version only
                            // when the 'V' field came earlier in the reply, otherwise nMainVer
                            // still holds its starting value.
                            if (c == '.')
                            {
                                if (mode == 61)
                                {
                                    // Processor codes not listed leave the model as set so far,
                                    // CL5K from the header check.
                                    if (strProcessor == "CL" || strProcessor == "C5")
                                    {
                                        if (tagData.nMainVer > 250)
                                        {
                                            tagData.nScaleModel = (uint)SCALE_MODEL.CL5KE;
                                        }
                                        else
                                        {
                                            tagData.nScaleModel = (uint)SCALE_MODEL.CL5K;
                                        }

                                    }
                                    else if (strProcessor == "LN")
                                    {
                                        tagData.nScaleModel = (uint)SCALE_MODEL.CBK_2KA;
                                    }
                                    else if (strProcessor == "7000")
                                    {
                                        tagData.nScaleModel = (uint)SCALE_MODEL.CBK_2KB;
                                    }
                                    else if (strProcessor == "C3")
                                    {
                                        tagData.nScaleModel = (uint)SCALE_MODEL.CL3K;
                                    }
                                    else if (strProcessor == "C4")
                                    {
                                        tagData.nScaleModel = (uint)SCALE_MODEL.CL5KA;
                                    }
                                    else if (strProcessor == "C7")
                                    {
                                        tagData.nScaleModel = (uint)SCALE_MODEL.CL7KE;
                                    }
                                }

                                mode = 0;
                            }
                            else
                            {
                                // Convert.ToChar on a byte gives the character with that code, so
                                // the bytes are read as single-byte text.
                                strProcessor += Convert.ToChar(c);
                            }
                            break;
                        default:
                            mode = 0;
                            break;
                    }


                }

                // Set whenever the header matched, however many fields were found.
                nCommState = (int)CommandState.OFF_SUCCESS;
            }
            else
            {
                nCommState = (int)CommandState.OFF_FAILURE;
            }
            nResult = (int)RESULT.SUCCESS;
            return tagData;
		}

        /// <summary>
        /// CL5KJ 회신 패킷 해석
        /// </summary>
		public IData Interprete4UploadFromCL5KJ(int nLanguage,ref IConnect scaleConnect, ref int nResult, ref int nCommState) {
            // Decodes the binary CL5KJ reply in the connection's buffer; after the checksum check
            // it reads fixed fields from offset 10: class byte, UInt16 model at 11, type byte at
            // 13, then UInt16 id, main, sub and data versions at 14, 16, 18 and 20, a 2-byte name
            // at 22 and a 2-byte nation code at 24.
            GaltaVia.Data.Structure.VersionInfo tagData = new GaltaVia.Data.Structure.VersionInfo();
            byte bcc = 0;
            byte[] btRecvData = null;
            byte[] recvBuf = null;
            int nRecvSize = 0;
            int pos = 0;
            uint nNation = 0;

            if (scaleConnect.GetKind() == (int)DEVICE_KIND.TCPIP_Client)
            {
                nRecvSize = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize;
                recvBuf = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)DEVICE_KIND.Serial)
            {
                nRecvSize = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize;
                recvBuf = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_arrRecvBuffer;
            }
            if (recvBuf[pos] == 0x57)    // 정상 'W'
            {
                // nRecvSize of at least 4 keeps the checksum range non-negative, and a buffer
                // capacity of at least 28 keeps the fixed reads up to offset 25 inside the array.
                if (nRecvSize >= 4 && nRecvSize <= recvBuf.Length && recvBuf.Length >= 28)
                {

                    // BCC over indices 2 to nRecvSize - 3, compared with the byte at nRecvSize -
                    // 2, so the last byte is outside both; for a 29-byte reply that is bytes 2-26
                    // against byte 27.
                    bcc = CHECKSUM.GetBccSum(recvBuf, 2, (nRecvSize - 4));
                    if ((recvBuf[(nRecvSize - 2)] & 0xFF) == bcc)
                    {
                        // nNo is 1 only after the checksum matched; both failure branches set it
                        // to 0.
                        tagData.nNo = 1;
                        pos = 10;

                        tagData.nScaleClass = recvBuf[pos];
                        pos++;

                        // BitConverter reads in machine byte order, low byte first on
                        // little-endian hosts.
                        tagData.nScaleModel = BitConverter.ToUInt16(recvBuf, pos);
                        pos += 2;

                        tagData.nScaleType = recvBuf[pos];
                        pos++;

                        tagData.nScaleId = BitConverter.ToUInt16(recvBuf, pos);
                        pos += 2;

                        tagData.nMainVer = BitConverter.ToUInt16(recvBuf, pos);
                        // Main versions below 20 are scaled by ten: 12 becomes 120, while 20 and
                        // above are kept.
                        if (tagData.nMainVer < 20)
                        {
                            tagData.nMainVer *= 10;
                        }
                        pos += 2;

                        tagData.nSubVer = BitConverter.ToUInt16(recvBuf, pos);
                        pos += 2;
                        tagData.nDataVer = BitConverter.ToUInt16(recvBuf, pos);
                        pos += 2;

                        btRecvData = new byte[2];
                        Array.Copy(recvBuf, pos, btRecvData, 0, 2);
                        // The two name bytes are decoded for nLanguage with NUL padding trimmed
                        // from both ends; the nation bytes below are not trimmed.
                        tagData.strName = Language.GetStringOfBuffer(btRecvData, nLanguage).Trim(new char[] { '\0' });
                        pos += 2;

                        // The nation code at offset 24 is read only while both strReserve and
                        // strNation are null or empty on the new tagData.
                        if ((String.IsNullOrEmpty(tagData.strReserve)) && (String.IsNullOrEmpty(tagData.strNation)))
                        {
                            btRecvData = new byte[2];
                            Array.Copy(recvBuf, pos, btRecvData, 0, 2);
                            tagData.strNation = Language.GetStringOfBuffer(btRecvData, nLanguage);
                            pos += 2;
                        }

                        if (!string.IsNullOrEmpty(tagData.strNation))
                        {
                            // Exact match against the table, so a nation string carrying a NUL or
                            // other padding is not mapped and nNation is left as is.
                            if (m_dicScaleNationNo.ContainsKey(tagData.strNation))
                            {
                                if (m_dicScaleNationNo.TryGetValue(tagData.strNation, out nNation))
                                    tagData.nNation = nNation;                // EU or RU
                            }
                        }

                        nCommState = (int)CommandState.OFF_SUCCESS;

                    }
                    else
                    {
                        nCommState = (int)CommandState.OFF_FAILURE;
                        tagData.nNo = 0;
                    }
                }
                else
                {
                    nCommState = (int)CommandState.OFF_SIZE_ERROR;
                    tagData.nNo = 0;
                }
                // nResult is SUCCESS for every 'W' reply; callers must read nCommState to learn
                // whether the checksum or size check failed.
                nResult = (int)RESULT.SUCCESS;
            }
            else
            {
                int nErrorCode;
                // For a non-'W' reply, when the UInt16 at offset 7 equals 5 the error code is the
                // byte at offset 14; otherwise the reply counts as COM_INVALID_RESPONSE.
                if (BitConverter.ToUInt16(recvBuf, 7) == 5)
                    nErrorCode = (int)recvBuf[14];
                else
                    nErrorCode = (int)CommandState.COM_INVALID_RESPONSE;

                // 153 maps to PS_KEYLOCK, 149 to COM_BUFFER_OVERFLOW and 254 to OFF_WAIT; any
                // other code, including COM_INVALID_RESPONSE, becomes nCommState unchanged.
                switch (nErrorCode)
                {
                    case 153:   // key lock
                        nCommState = (int)CommandState.PS_KEYLOCK;
                        break;
                    case 149:   // buffer error
                        nCommState = (int)CommandState.COM_BUFFER_OVERFLOW;
                        break;
                    default:
                        if (nErrorCode == 254)
                            nCommState = (int)CommandState.OFF_WAIT;
                        else
                            nCommState = nErrorCode;
                        break;

                }
                // Zeroed so the returned record carries no scale class or model after an error
                // reply.
                tagData.nScaleClass = 0;
                tagData.nScaleModel = 0;
                nResult = (int)RESULT.SUCCESS;
            }
            return tagData;
		}

		public IData Interprete4Upload(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState) {
			IData oRecvData = null;
			ushort nModel = 0;

			// Returns null until CheckRecvPacket reports a complete packet; nModel is the model it
			// detected from the frame header.
			nResult = CheckRecvPacket (btRecvBuffer, nRecvSize, ref scaleConnect, out nModel);
			if (nResult != (int)RESULT.SUCCESS) {
				return oRecvData;
			}
			

			int nSubData = 0;

			if (scaleConnect.GetKind () == (int)DEVICE_KIND.TCPIP_Client) {
				// The model of the request being answered comes from the first entry of the
				// connection's BackupSendData; a value above 0 takes precedence over the model
				// detected in the reply.
				nSubData = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).BackupSendData.arrData [0].GetSubData ();
			} else if (scaleConnect.GetKind () == (int)DEVICE_KIND.Serial) {
				nSubData = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).BackupSendData.arrData [0].GetSubData ();
			}

			if (nSubData > 0) {
				switch (nSubData) {
					case (int)SCALE_MODEL.CL5K:		// 5000
					case (int)SCALE_MODEL.CL5KA:	// 5200
					case (int)SCALE_MODEL.CL5KE:	// 5500
					case (int)SCALE_MODEL.CL7KE:	// 7200
						oRecvData = Interprete4UploadFromCL5K (nLanguage, ref scaleConnect, ref nResult, ref nCommState);
						break;
					case (int)SCALE_MODEL.CL5KJ:
					case (int)SCALE_MODEL.CL_5KJ:
						oRecvData = Interprete4UploadFromCL5KJ (nLanguage, ref scaleConnect, ref nResult, ref nCommState);
						break;
				}
			} else {
				// Fallback on the detected model; this list also accepts CL5KA2, which the
				// request-model list above does not. An unmatched model returns null while nResult
				// keeps CheckRecvPacket's SUCCESS.
				switch (nModel) {
					case (int)SCALE_MODEL.CL5K:		// 5000
					case (int)SCALE_MODEL.CL5KA:	// 5200
					case (int)SCALE_MODEL.CL5KA2:	// 5210
					case (int)SCALE_MODEL.CL5KE:	// 5500
					case (int)SCALE_MODEL.CL7KE:	// 7200
						oRecvData = Interprete4UploadFromCL5K (nLanguage, ref scaleConnect, ref nResult, ref nCommState);
						break;
					case (int)SCALE_MODEL.CL5KJ:
					case (int)SCALE_MODEL.CL_5KJ:
						oRecvData = Interprete4UploadFromCL5KJ (nLanguage, ref scaleConnect, ref nResult, ref nCommState);
						break;
				}
			}
			return oRecvData;
		}

		public int Char2HexInt(Byte cc)
		{
			// Parses the single character in base 16: '7' gives 7, 'a' or 'A' gives 10; any other
			// character throws FormatException.
			return Convert.ToInt32(String.Format("{0}",(Char)cc),16);
		}

        /// <summary>
        /// (ex) 3132
        ///      => 31 32
        ///      => 31 - 30, 32 - 30 => "12"
        /// </summary>
		public string HexStrToIntStr(string strHex){
			// Each pair is parsed in base 10, not 16, then reduced by 30: "3938" gives 9 and 8, so
			// "98". A trailing single character is dropped, and a pair below 30 appends a negative
			// number to the text.
			int pos = 0;
			string strHighValue = "";
			string strHV = "";
            for (int i = 0; i < strHex.Length; i++)
            {
                pos++;
                strHighValue += strHex.Substring(i, 1);

                if (pos == 2)
                {
                    strHV += Convert.ToInt32(strHighValue) - 30;
                    pos = 0;
                    strHighValue = "";
                }
            }
			return strHV;
		}

		/// <summary>
		/// Returns INVALID_DATA while the packet is incomplete or the chunk was empty, FAILURE
		/// after resetting the connection's buffer state, and SUCCESS once the accumulated size
		/// reaches a known expected size.
		/// </summary>
		private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize,ref IConnect scaleConnect, out ushort nScaleModel) {
			int nPacketSuccess = (int)RESULT.INVALID_DATA;
			int nRunCommand = 0;
			int nCurSize = 0;
			int nExpectSize = 0;
			byte[] recvBuf = null;
			byte[] saveBuf = null;
			int nBufIdx = 0;
			int nSize = 0;
			ushort nModel = 0;
			nScaleModel = 0;

			if (scaleConnect.GetKind () == (int)DEVICE_KIND.TCPIP_Client) {
				nCurSize = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize;
				nExpectSize = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvExpectSize;
				nRunCommand = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).WorkType;
				recvBuf = ((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
			} else if (scaleConnect.GetKind () == (int)DEVICE_KIND.Serial) {
				nCurSize = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize;
				nExpectSize = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvExpectSize;
				nRunCommand = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).WorkType;
				recvBuf = ((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_arrRecvBuffer;
			}

			// 수신된 데이터를 버퍼에 이어 붙인다.
			if (nRecvSize > 0 && (btRecvBuffer == null || recvBuf == null || nRecvSize > btRecvBuffer.Length
				|| nRecvSize > recvBuf.Length - (nCurSize > 0 ? nCurSize : 0))) {
				// If either buffer is missing or the chunk doesn't fit after the nCurSize bytes
				// already held (for example 30 bytes with 24 free), the buffer and both counters
				// are reset so the next chunk starts a new packet.
				if (recvBuf != null) {
					Array.Clear (recvBuf, 0, recvBuf.Length);
				}
				if (scaleConnect.GetKind () == (int)DEVICE_KIND.TCPIP_Client) {
					((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize = 0;
					((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvExpectSize = 0;
				} else if (scaleConnect.GetKind () == (int)DEVICE_KIND.Serial) {
					((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize = 0;
					((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvExpectSize = 0;
				}
				return (int)RESULT.FAILURE;
			}
			// A positive nCurSize means a packet is in progress, so the chunk is appended;
			// otherwise the buffer is cleared first, and header reads beyond the received bytes
			// then see zeros.
			if (nCurSize > 0 && nRecvSize > 0) {
				Array.Copy (btRecvBuffer, 0, recvBuf, nCurSize, nRecvSize);
				nCurSize += nRecvSize;
			} else if (nRecvSize > 0) {
				Array.Clear (recvBuf, 0, recvBuf.Length);
				Array.Copy (btRecvBuffer, 0, recvBuf, 0, nRecvSize);
				nCurSize = nRecvSize;
			} else {
				// An empty or negative chunk leaves all state untouched.
				return nPacketSuccess;
			}

			saveBuf = new byte[recvBuf.Length];

			// Stored before the header search so the grown size persists even if the packet is
			// still incomplete.
			if (scaleConnect.GetKind () == (int)DEVICE_KIND.TCPIP_Client) {
				((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize = nCurSize;
			} else if (scaleConnect.GetKind () == (int)DEVICE_KIND.Serial) {
				((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize = nCurSize;
			}

			// 다운로드 정상 수신('W' or 'R')
			switch (nRunCommand) {
				// Only USB_TYPE2 and the two values after it are checked; any other work type
				// returns INVALID_DATA after the append.
				case (int)WORKTYPE.USB_TYPE2:
				case (int)WORKTYPE.USB_TYPE2 + 1:
				case (int)WORKTYPE.USB_TYPE2 + 2:
					if (recvBuf [0] == 'W' || recvBuf [0] == 'R') {
						// Looks for the first 'W' followed by 'V' (binary) or '8' (text) and
						// shifts it to index 0 so later absolute offsets hold; an 'R', or a 'W'
						// followed by another byte, is passed over.
						for (int i = 0; i < nCurSize; i++) {
							if (recvBuf [i] == 'W' || recvBuf [i] == 'R') {
								nSize = nCurSize - i;
								if (nSize >= 2) {
									// 5K type
									if (recvBuf [i] == 'W' && recvBuf [i + 1] == 'V') {
										// A ',' at offset 6 marks the binary frame; the model is
										// the UInt16 at offset 11, where
										// Interprete4UploadFromCL5KJ also reads it, and bytes not
										// yet received read as zero.
										if (nSize >= 6 && i + 12 < recvBuf.Length && recvBuf [i + 6] == ',') {
											nModel = BitConverter.ToUInt16 (recvBuf, i + 11);
										}

										Array.Copy (recvBuf, i, saveBuf, 0, nSize);
										Array.Clear (recvBuf, 0, recvBuf.Length);
										Array.Copy (saveBuf, 0, recvBuf, 0, nSize);
										nCurSize = nSize;

										break;
									} else if (recvBuf [i] == 'W' && recvBuf [i + 1] == '8') {
										// A text reply is always treated as CL5K, so its length
										// comes from the 'L' field.
										nModel = (int)SCALE_MODEL.CL5K;

										Array.Copy (recvBuf, i, saveBuf, 0, nSize);
										Array.Clear (recvBuf, 0, recvBuf.Length);
										Array.Copy (saveBuf, 0, recvBuf, 0, nSize);
										nCurSize = nSize;
										break;
									}
								} else {
									// Only one byte remains from this 'W' or 'R', so it is moved
									// to the front to wait for the next chunk.
									Array.Copy (recvBuf, i, saveBuf, 0, nSize);
									Array.Clear (recvBuf, 0, recvBuf.Length);
									Array.Copy (saveBuf, 0, recvBuf, 0, nSize);
									nCurSize = nSize;
								}
							} else {
								// nBufIdx stays 0, so reaching a last byte that is neither 'W' nor
								// 'R' discards the whole buffer.
								if (i == (nCurSize - 1) && nBufIdx == 0) {
									Array.Clear (recvBuf, 0, recvBuf.Length);
									nCurSize = 0;
								}
							}
						}
						if (scaleConnect.GetKind () == (int)DEVICE_KIND.TCPIP_Client) {
							((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize = nCurSize;
						} else if (scaleConnect.GetKind () == (int)DEVICE_KIND.Serial) {
							((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize = nCurSize;
						}

						nScaleModel = nModel;

					switch (nModel) {
						case (int)SCALE_MODEL.CBK_3500:
						case (int)SCALE_MODEL.CL5K:
						case (int)SCALE_MODEL.CL5KA:
						case (int)SCALE_MODEL.CL5KA2:
						case (int)SCALE_MODEL.CL5KE:
							// Waits for more than 18 bytes, then takes the four hex characters
							// after the first 'L' as the expected size: "L0040" gives 64.
							if (nCurSize > 18) {
								for (int i = 0; i < nCurSize; i++) {
									if (recvBuf [i] == 'L' && i + 5 <= recvBuf.Length) {
										i++;
										byte[] btTemp = new byte[4];
										Buffer.BlockCopy (recvBuf, i, btTemp, 0, 4);

										byte[] temp = new byte[4];
										Array.Copy(btTemp, 0, temp, 0, 4);
                                        nExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(temp), 16);
										break;
									}
								}
							}
							break;
                        case (int)SCALE_MODEL.CL5KJ:
                        case (int)SCALE_MODEL.CL_5KJ:
                            // Expected size is the UInt16 at offset 7 plus 13, so 16 gives 29; it
                            // is computed only after more than 10 bytes, once offsets 7-8 have
                            // arrived.
                            if (nCurSize > 10)
                                nExpectSize = BitConverter.ToInt16(recvBuf, 7) + 10 + 3;
                            break;
					}
					// Saved on the connection even when 0, meaning no size rule applied.
					if (scaleConnect.GetKind () == (int)DEVICE_KIND.TCPIP_Client) {
						((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvExpectSize = nExpectSize;
					} else if (scaleConnect.GetKind () == (int)DEVICE_KIND.Serial) {
						((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvExpectSize = nExpectSize;
					}
						// When no expected size is known, for example for CL7KE models,
						// SUCCESS is never reported.
						if (nCurSize >= nExpectSize && nExpectSize > 0) {
							nPacketSuccess = (int)RESULT.SUCCESS;
						}
					} else {
						// The first byte is neither 'W' nor 'R', so everything is discarded and
						// FAILURE makes Interprete4Upload return null.
						Array.Clear (recvBuf, 0, recvBuf.Length);
						if (scaleConnect.GetKind () == (int)DEVICE_KIND.TCPIP_Client) {
							((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvCurSize = 0;
							((GaltaViaDevice)((Zaldetor.Ethernet.Client)scaleConnect)).m_nRecvExpectSize = 0;
						} else if (scaleConnect.GetKind () == (int)DEVICE_KIND.Serial) {
							((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvCurSize = 0;
							((GaltaViaDevice)((Zaldetor.Serial.Port)scaleConnect)).m_nRecvExpectSize = 0;
						}
						return (int)RESULT.FAILURE;
					}
					break;
			}



			return nPacketSuccess;
		}
    }
}
