using System;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor;

namespace Cl5k
{
    /// <summary>
    /// Keeps no fields of its own. State that must last between calls (WorkType, LastUploadNo,
    /// receive buffer, current and expected sizes) lives on the connection object, reached by
    /// casting on GetKind().
    /// </summary>
    public static class Origin
    {

        #region item handler
        /// <summary>
        /// Picks the builder for the connection's WorkType and returns its bytes. The builders
        /// report through nResult: 1 when a packet was built, -1003 when the record number is below
        /// 1. For a WorkType with no case, or a connection kind other than 1 or 2, the method
        /// returns null and leaves nResult untouched.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btBuffer = null;

            int nFunc = 0;

            // Kind 1 is cast to the Ethernet client and kind 2 to the serial port. Any other kind
            // leaves nFunc at 0, so no case matches.
            if (scaleConnect.GetKind() == 1)
                nFunc = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType; 
            else if (scaleConnect.GetKind() == 2)
                nFunc = ((Zaldetor.Serial.Port)scaleConnect).WorkType;

            switch (nFunc)
            {
                case 1000: // download
                    btBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2000: // get file
                    btBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2001: // get one
                    btBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2002: // get all
                    // Get-all overwrites the caller's record number with LastUploadNo + 1 before
                    // the upload request is formatted, so each round asks for the record after the
                    // last one parsed.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 5000: // delete one
                    btBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 5001: // delete all
                    btBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }
            return btBuffer;
        }

        /// <summary>
        /// Mirrors MakePacket's dispatch. It may be called once per received chunk; until
        /// CheckRecvPacket reports a full reply, the interpreter returns an empty record and
        /// nCommState is not updated.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData recvData = null;
            int nFunc = 0;

            if (scaleConnect.GetKind() == 1)
                nFunc = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == 2)
                nFunc = ((Zaldetor.Serial.Port)scaleConnect).WorkType;

            switch (nFunc)
            {
                case 1000: // download
                    recvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2000: // get file
                case 2001: // get one
                    // Get-file and get-one replies share one parser, since both are answered in
                    // the same W/R reply format.
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2002: // get all
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Get-all remaps the parsed state after parsing, so callers of this case see
                    // the remapped value instead of the raw one.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case 5000: // delete one
                    recvData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 5001: // delete all
                    recvData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return recvData;
        }
        #endregion

        #region pilot code emulator
        /// <summary>
        /// Reads LastUploadNo from the connection, which Interprete4Upload sets from each parsed
        /// record, and sets the request's nNo one higher. For example, a LastUploadNo of 7 gives a
        /// request for record 8, and a LastUploadNo of 0 gives record 1.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nLastUploadNo = 0;
            if (scaleConnect.GetKind() == 1)
                nLastUploadNo = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
            else if (scaleConnect.GetKind() == 2)
                nLastUploadNo = ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo;

            GaltaVia.Data.Structure.Origin data = (GaltaVia.Data.Structure.Origin)sendData;
            data.nNo = (uint)(nLastUploadNo + 1);
        }

        /// <summary>
        /// Remaps only two states for get-all. -99 (the error code 0x99 from an 'R' reply) becomes
        /// 1, and 1 (a record parsed) becomes -101. Any other value passes through unchanged.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int nChanged = nCommState;

            if (nCommState == -99)
                nChanged = 1;
            else if (nCommState == 1)
                nChanged = -101;

            return nChanged;
        }
        #endregion

        #region Make packets (not param, caller care)
        /// <summary>
        /// Builds a write packet in two parts. The first is the body: an optional "D=" + 2 hex
        /// digits of name length + "." + name bytes, then one BCC byte. The second is the header
        /// "W20F04," + 4 hex digits of nNo + "L" + 3 hex digits of the body length without the BCC
        /// + ":". The header goes in front of the body in a new array.
        /// </summary>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btNow = null, btRet = null;
            // The body is staged in a fixed 4096-byte scratch buffer. The encoded name plus its
            // prefix and the BCC byte must fit in it.
            byte[] arrEncoded = new byte[4096];
            string strModel = "", strScaleVer = "";
            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strScaleVer = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strScaleVer = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nMaking = 0, nIndex = 0;
            int iData = VERSION.GetIntDataVer(strScaleVer);
            int nNation = VERSION.GetNation(strScaleVer);
            VERSION.GetStrFwVer(strScaleVer);
            GaltaVia.Data.Structure.Origin data = (GaltaVia.Data.Structure.Origin)sendData;
            // Record numbers start at 1. Zero is refused with nResult -1003 and a null packet.
            if (data.nNo < 1)
            {
                nResult = -1003;
                return btRet;
            }

            // With a null or empty name no "D=" field is written. The body is then only the BCC
            // byte, and the header length field reads 000.
            if (!string.IsNullOrEmpty(data.strName))
            {
                // The name is encoded for the chosen language and the nation read from the device
                // version. The hex length prefix counts encoded bytes, not characters.
                byte[] btName = Language.GetBufferFromUniCode(data.strName, nLanguage, nNation);
                nMaking = btName.Length;
                btNow = Language.GetBufferAsCodePage(string.Format("D={0:X2}.", nMaking), nLanguage);
                System.Buffer.BlockCopy(btNow, 0, arrEncoded, nIndex, btNow.Length);
                nIndex += btNow.Length;
                System.Buffer.BlockCopy(btName, 0, arrEncoded, nIndex, nMaking);
                nIndex += nMaking;
            }

            // Captures the body length before the BCC is added. This value is what goes into the
            // header's L field.
            nMaking = nIndex;
            // The check byte covers only body bytes 0..nMaking-1. The header is built after this
            // step, so it is not included in the check byte.
            arrEncoded[nIndex] = CHECKSUM.GetBcc(arrEncoded, 0, nMaking);
            nIndex += 1;

            // Worked example: nNo 5 and a 2-byte name, with a one-byte-per-character prefix
            // encoding, give body "D=02." + 2 bytes = 7, so the header is "W20F04,0005L007:". The
            // total with the BCC is 16 + 8 = 24 bytes.
            string strHeader = string.Format("W20F04,{0:X4}L{1:X3}:", data.nNo, nMaking);

            nMaking = nIndex;
            nIndex = 0;

            btNow = Language.GetBufferAsCodePage(strHeader, nLanguage);
            // btRet is still null on this path, so the array is sized exactly as header plus body
            // plus BCC.
            if (btRet == null)
                btRet = new byte[nMaking + btNow.Length];
            System.Buffer.BlockCopy(btNow, 0, btRet, nIndex, btNow.Length);
            nIndex += btNow.Length;
            System.Buffer.BlockCopy(arrEncoded, 0, btRet, nIndex, nMaking);
            nIndex += nMaking;

            nResult = 1;

            return btRet;
        }

        /// <summary>
        /// Builds a read request: "R21F04," + 4 hex digits of nNo + a newline byte. For example,
        /// nNo 10 gives "R21F04,000A\n". Get-file and get-all both use it; get-all has already
        /// replaced nNo by then.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btNow = null, btRet = null;
            string strModel = "";
            string strScaleVer = "";
            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strScaleVer = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strScaleVer = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nIndex = 0;
            int nNation = VERSION.GetNation(strScaleVer);
            int iData = VERSION.GetIntDataVer(strScaleVer);

            int iMain = VERSION.GetIntMainVer(strScaleVer);


            GaltaVia.Data.Structure.Origin data = (GaltaVia.Data.Structure.Origin)sendData;
            if (data.nNo < 1)
            {
                nResult = -1003;
                return btRet;
            }

            btNow = Language.GetBufferAsCodePage(string.Format("R21F04,{0:X4}", data.nNo), nLanguage);
            // The array is one byte longer than the encoded text so that the newline can go at the
            // end.
            btRet = new byte[btNow.Length + 1];
            System.Buffer.BlockCopy(btNow, 0, btRet, nIndex, btNow.Length);
            btRet[btNow.Length] = (byte)'\n';

            // The array always holds at least the newline, so this path sets nResult to 1.
            if (btRet.Length > 0)
                nResult = 1;
            else
                nResult = 0;

            return btRet;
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
        /// Builds a delete-one request: "C41F21,04" + 4 hex digits of nNo + newline. For example,
        /// nNo 255 gives "C41F21,0400FF\n". Like the other builders, it refuses nNo below 1 with
        /// -1003.
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btNow = null, btRet = null;
            string strModel = "";
            string strScaleVer = "";
            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strScaleVer = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strScaleVer = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nIndex = 0;
            int nNation = VERSION.GetNation(strScaleVer);
            int iData = VERSION.GetIntDataVer(strScaleVer);

            int iMain = VERSION.GetIntMainVer(strScaleVer);


            GaltaVia.Data.Structure.Origin data = (GaltaVia.Data.Structure.Origin)sendData;
            if (data.nNo < 1)
            {
                nResult = -1003;
                return btRet;
            }

            btNow = Language.GetBufferAsCodePage(string.Format("C41F21,04{0:X4}", data.nNo), nLanguage);
            btRet = new byte[btNow.Length + 1];
            System.Buffer.BlockCopy(btNow, 0, btRet, nIndex, btNow.Length);
            btRet[btNow.Length] = (byte)'\n';

            if (btRet.Length > 0)
                nResult = 1;
            else
                nResult = 0;

            return btRet;
        }

        /// <summary>
        /// Builds the fixed delete-all request "C41F20,04\n". It reads no record number, so
        /// sendData is not used and -1003 is never returned.
        /// </summary>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btNow = null, btRet = null;
            string strModel = "";
            string strScaleVer = "";
            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strScaleVer = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strScaleVer = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nIndex = 0;
            int nNation = VERSION.GetNation(strScaleVer);
            int iData = VERSION.GetIntDataVer(strScaleVer);

            int iMain = VERSION.GetIntMainVer(strScaleVer);

            btNow = Language.GetBufferAsCodePage(("C41F20,04"), nLanguage);
            btRet = new byte[btNow.Length + 1];
            System.Buffer.BlockCopy(btNow, 0, btRet, nIndex, btNow.Length);
            btRet[btNow.Length] = (byte)'\n';

            if (btRet.Length > 0)
                nResult = 1;
            else
                nResult = 0;

            return btRet;
        }
        #endregion

        #region Interprete packets (not param, caller care)
        /// <summary>
        /// Parses the reply to a write. An empty chunk sets state -97. An incomplete reply returns
        /// with CheckRecvPacket's code in nResult. A complete reply is read from the connection's
        /// accumulated buffer at RecvHandler's data position.
        /// </summary>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Origin data = new GaltaVia.Data.Structure.Origin();

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                return data;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            // On any result other than 1 the returned record stays empty and nCommState stays
            // unchanged, so the caller should wait for more bytes.
            if (nResult != 1) //  1 means RECEIVED
            {
                return data;
            }

            int nLimit = 0;
            byte[] arrBackup = null;

            if (scaleConnect.GetKind() == 1)
            {
                nLimit = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                arrBackup = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nLimit = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                arrBackup = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            int nCount = 0;
            byte[] arrData = null;
            int nPos = 0;
            int nDataPos = RecvHandler.GetDataPosition(arrBackup, nLimit);

            // If the data position is at or past the received length, nothing is parsed and
            // nCommState keeps its previous value.
            if (nDataPos < nLimit)
            {
                // An 'O' byte is followed by 4 hex digits. Code 1 maps to state 1. A few known
                // codes map to negative states, and any other code is passed through as its
                // numeric value.
                if (arrBackup[nDataPos] == 0x4f)
                {
                    nDataPos++;
                    nCount = 4;
                    arrData = new byte[nCount];
                    System.Buffer.BlockCopy(arrBackup, nDataPos, arrData, 0, nCount);
                    // The digits are read as hex. For example, "0097" parses to 0x97 = 151, which
                    // the switch maps to -97.
                    nPos = Convert.ToInt32(Language.GetStringOfBuffer(arrData), 16);
                    switch (nPos)
                    {
                        case 0x0001: nCommState = 1; break;
                        case 0x0096: nCommState = -96; break;
                        case 0x0097: nCommState = -97; break;
                        case 0x0099: nCommState = -89; break;
                        default: nCommState = nPos; break;
                    }
                }
                else if (arrBackup[nDataPos] == 0x45)
                {
                    // An 'E' byte is followed by only 2 hex digits. For example, "FE" gives 0xFE,
                    // mapped to -254. The record number is zeroed so the result is not taken for a
                    // stored record.
                    nDataPos++;
                    nCount = 2;
                    arrData = new byte[nCount];
                    System.Buffer.BlockCopy(arrBackup, nDataPos, arrData, 0, nCount);
                    nPos = Convert.ToInt32(Language.GetStringOfBuffer(arrData), 16);
                    switch (nPos)
                    {
                        case 0x0097:
                            nCommState = -97;
                            break;
                        case 0x00FE:
                            nCommState = -254;
                            break;
                        default:
                            nCommState = nPos;
                            break;
                    }
                    data.nNo = 0;
                }
                else
                    nCommState = -97;

                nResult = 1;
            }

            return data;
        }

        /// <summary>
        /// Parses the reply to a read. A reply starting with 'W' holds one or more records. Each
        /// record is "...," + hex number + "L" + hex length + ":" + "D=" + 2 hex digits + separator
        /// + name bytes. A reply starting with 'R' carries a 2-hex-digit error code. When several
        /// records follow one another, the returned object holds the last number and name parsed.
        /// </summary>
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Origin data = new GaltaVia.Data.Structure.Origin();
            string strScaleInfo = "";
            string strLocateBuffer = "";
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != 1) // 1 means RECEIVED
                return data;

            byte[] btBackup = null;
            int nLimit = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nLimit = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btBackup = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nLimit = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btBackup = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == 1)
                strScaleInfo = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            else if (scaleConnect.GetKind() == 2)
                strScaleInfo = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();

            int nCount = 0, nPos = 0, nMatch = 0, nNoLength = 0;
            int nVarLength = 0;
            int nNamePos = 0, iLen = 0;
            int nNation = VERSION.GetNation(strScaleInfo);
            int iData = VERSION.GetIntDataVer(strScaleInfo);
            int iMain = VERSION.GetIntMainVer(strScaleInfo);

            byte[] arrData = null;

            bool isCollecting = false;
            int nErrCode = 0;
            // Only byte 0 decides the reply shape. CheckRecvPacket already cleared any upload
            // buffer that starts with anything other than 'W' or 'R'.
            nPos = (int)btBackup[nNamePos];
            if (nPos == 0x57) // W
            {
                // nMatch walks through four phases: 0 = number, 1 = length, 2 = name, 3 = after
                // name. The index is advanced before each read, so the leading 'W' at index 0 is
                // never examined as a field byte.
                while (nNamePos < nLimit)
                {
                    nNamePos++;

                    if (nMatch == 0)
                    {
                        // A comma starts the record number. The index steps past it so that the
                        // comma itself is not collected.
                        if (btBackup[nNamePos] == 0x2c)
                        {
                            isCollecting = true;
                            strLocateBuffer = "";
                            nNamePos++;
                        }
                        else if (btBackup[nNamePos] == 0x4c)
                        {
                            // 'L' ends the number. Because nMatch becomes 1 in the same pass, the
                            // next block sees this same 'L' and starts collecting the length
                            // field.
                            isCollecting = false;
                            nMatch += 1;
                        }

                        if (isCollecting)
                        {
                            strLocateBuffer += Convert.ToChar(btBackup[nNamePos]).ToString();
                        }

                        if (nMatch == 1)
                        {
                            // The collected text is parsed as hex. For example, "000A" gives 10,
                            // which is stored as the connection's LastUploadNo for the next
                            // get-all request.
                            data.nNo = Convert.ToUInt32(strLocateBuffer, 0x10);
                            if (scaleConnect.GetKind() == 1)
                                ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = (int)data.nNo;
                            else if (scaleConnect.GetKind() == 2)
                                ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = (int)data.nNo;
                        }
                    }

                    if (nMatch == 1)
                    {
                        // Same pattern as the number field: 'L' opens the length field, and ':'
                        // closes it and moves on to the name phase in the same pass.
                        if (btBackup[nNamePos] == 0x4c)
                        {
                            isCollecting = true;
                            strLocateBuffer = "";
                            nNamePos++;
                        }
                        else if (btBackup[nNamePos] == 0x3A)
                        {
                            isCollecting = false;
                            nMatch += 1;
                        }

                        if (isCollecting)
                        {
                            strLocateBuffer += Convert.ToChar(btBackup[nNamePos]).ToString();
                        }

                        if (nMatch == 2)
                        {
                            nNoLength = Convert.ToUInt16(strLocateBuffer, 0x10);
                        }
                    }

                    if (nMatch == 2) // D=xxxxx ...
                    {
                        // The ':' that ended the length field is stepped over, so the "D=" check
                        // below looks at the byte right after it.
                        if (btBackup[nNamePos] == 0x3a)
                        {
                            strLocateBuffer = "";
                            nNamePos++;
                        }
                        // The name field starts with "D=". If these bytes are not there yet, the
                        // loop keeps advancing until they appear or the received length is
                        // reached.
                        if (btBackup[nNamePos] == 0x44 && btBackup[nNamePos + 1] == 0x3d)
                        {
                            nVarLength = 2;
                            nNamePos += 2;
                            arrData = new byte[nVarLength];
                            System.Buffer.BlockCopy(btBackup, nNamePos, arrData, 0, nVarLength);
                            strLocateBuffer = Language.GetStringOfBuffer(arrData);

                            // Two hex digits give the encoded name length. For example, "0C" gives
                            // 12 bytes.
                            iLen = Convert.ToInt32(strLocateBuffer, 16);
                            // Skips the two length digits and one more byte, which matches the
                            // "D=xx." layout written by Make4Download.
                            nNamePos += 3;
                            // A length running past the received bytes or the buffer ends parsing
                            // with state -97, and the record keeps only its number.
                            if (iLen < 0 || nNamePos + iLen > nLimit || nNamePos + iLen > btBackup.Length)
                            {
                                nCommState = -97;
                                return data;
                            }
                            arrData = new byte[iLen];
                            System.Buffer.BlockCopy(btBackup, nNamePos, arrData, 0, iLen);
                            // The name bytes are decoded with the same language and nation that
                            // the encoder used.
                            strLocateBuffer = Language.GetUnicodStringOfBuffer(arrData, nLanguage, nNation);
                            data.strName = strLocateBuffer;
                            nNamePos += iLen;
                            nMatch += 1;
                        }
                    }

                    // After a name, an 'R' byte ends the reply. A 'W' starts another record: the
                    // index is stepped back one because the loop pre-increments, and the phases
                    // restart at number.
                    if (nMatch == 3)
                    {
                        if (btBackup[nNamePos] == 0x52)
                            break;
                        else if (btBackup[nNamePos] == 0x57)
                        {
                            nNamePos--;
                            nMatch = 0;
                        }
                    }
                }
                // Reached after the loop ends, whether through 'R' or by running out of bytes, so
                // a 'W' reply always ends with state 1.
                nCommState = 1;
            }
            else
            {
                // An 'R' reply is an error report. Its 2 hex digits after the data position map
                // 0x82 to -82 and 0x99 to -99, and pass any other code through as its numeric
                // value.
                if (btBackup[nNamePos] == 0x52)
                {
                    int nDataPos = RecvHandler.GetDataPosition(btBackup, nLimit);
                    data.nNo = 0;
                    nDataPos++;
                    nCount = 2;
                    arrData = new byte[nCount];
                    System.Buffer.BlockCopy(btBackup, nDataPos, arrData, 0, nCount);
                    strLocateBuffer = Language.GetStringOfBuffer(arrData);
                    nErrCode = Convert.ToInt32(strLocateBuffer, 16);
                    switch (nErrCode)
                    {
                        case 0x0082:
                            nCommState = -82;
                            break;
                        case 0x0099:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nErrCode;
                            break;
                    }
                }
                else
                {
                    // Any first byte other than 'W' or 'R' is treated as unreadable, state -97.
                    nCommState = -97;
                }
            }

            // Reached for both 'W' and 'R' replies. It repeats the 1 that CheckRecvPacket already
            // returned.
            nResult = 1;

            return data;
        }

        /// <summary>
        /// Parses the reply to a delete-one. Unless the byte at the data position is 'E', the reply
        /// counts as success: state 1, with the reply line copied into the record's name.
        /// </summary>
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Origin data = new GaltaVia.Data.Structure.Origin();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != 1) // 1 means RECEIVED
                return data;

            int nLimit = 0;
            byte[] arrBackup = null;

            if (scaleConnect.GetKind() == 1)
            {
                nLimit = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                arrBackup = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nLimit = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                arrBackup = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            // Guards against a connection kind that supplied no buffer, or a buffer with nothing
            // accumulated, before any indexing.
            if (arrBackup == null || nLimit == 0)
            {
                nCommState = -97;
                return data;
            }

            int nCount = 0;
            byte[] arrData = null;
            int nPos = 0;
            string strName = "";
            // Copies bytes from RecvHandler's start position up to the first newline, one char per
            // byte, so the raw reply line can be returned as text.
            for (int i = 0, j = RecvHandler.GetStartPosition(arrBackup, nLimit);
                 (arrBackup[j + i] != (byte)'\n') && (j + i) < nLimit; 
                 i++)
            {
                strName += ((char)arrBackup[j + i]).ToString();
            }
            int nDataPos = RecvHandler.GetDataPosition(arrBackup, nLimit);

            if (nDataPos < nLimit)
            {
                // Any byte other than 'E' at the data position counts as success.
                if (arrBackup[nDataPos] != 0x45)
                {
                    data.strName = strName;
                    nCommState = 1;
                }
                else
                {
                    // For 'E', the 2 hex digits after it give the error code. 0x82 maps to -82,
                    // 0x99 to -99, and others pass through as their numeric value.
                    nDataPos++;
                    nCount = 2;
                    arrData = new byte[nCount];
                    System.Buffer.BlockCopy(arrBackup, nDataPos, arrData, 0, nCount);
                    nPos = Convert.ToInt32(Language.GetStringOfBuffer(arrData), 16);
                    switch (nPos)
                    {
                        case 0x0082:
                            nCommState = -82;
                            break;
                        case 0x0099:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nPos;
                            break;
                    }
                    data.nNo = 0;
                }

                nResult = 1;
            }

            return data;
        }

        /// <summary>
        /// Same parsing as Interprete4Delete for the delete-all reply, except that the result is a
        /// SaleMsg and no record number is zeroed on error.
        /// </summary>
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.SaleMsg data = new GaltaVia.Data.Structure.SaleMsg();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != 1) // 1 means RECEIVED
                return data;

            int nLimit = 0;
            byte[] arrBackup = null;

            if (scaleConnect.GetKind() == 1)
            {
                nLimit = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                arrBackup = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nLimit = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                arrBackup = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (arrBackup == null || nLimit == 0)
            {
                nCommState = -97;
                return data;
            }

            int nCount = 0;
            byte[] arrData = null;
            int nPos = 0;
            string strName = "";
            for (int i = 0, j = RecvHandler.GetStartPosition(arrBackup, nLimit);
                 (arrBackup[j + i] != (byte)'\n') && (j + i) < nLimit;
                 i++)
            {
                strName += ((char)arrBackup[j + i]).ToString();
            }
            int nDataPos = RecvHandler.GetDataPosition(arrBackup, nLimit);

            if (nDataPos < nLimit)
            {
                if (arrBackup[nDataPos] != 0x45)
                {
                    data.strName = strName;
                    nCommState = 1;
                }
                else
                {
                    nDataPos++;
                    nCount = 2;
                    arrData = new byte[nCount];
                    System.Buffer.BlockCopy(arrBackup, nDataPos, arrData, 0, nCount);
                    nPos = Convert.ToInt32(Language.GetStringOfBuffer(arrData), 16);
                    switch (nPos)
                    {
                        case 0x0082:
                            nCommState = -82;
                            break;
                        case 0x0099:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nPos;
                            break;
                    }
                }

                nResult = 1;
            }

            return data;
        }
        #endregion

        #region MISC
        /// <summary>
        /// Accumulates received chunks in the connection's m_arrRecvBuffer and m_nRecvCurSize.
        /// Returns 1 when a whole reply is present, 8 when more bytes are needed, and 0 after
        /// throwing away an overflowing or malformed buffer. Every 0 path also resets both size
        /// fields so the next chunk starts a fresh reply.
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // 8 is the default "incomplete" code. It is returned as is for an empty chunk and
            // whenever no completion rule below matches.
            int nRet = 8;

            int nCurSize = 0;
            int nExpectSize = 0;
            int nWorkType = 0;
            byte[] btRecv = null;

            if (scaleConnect.GetKind() == 1)
            {
                nCurSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
                btRecv = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nCurSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
                btRecv = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            // A chunk larger than its source array, or one that would push the accumulated data
            // past the receive buffer, discards everything received so far.
            if (nRecvSize > 0 &&
                (nRecvSize > btRecvBuffer.Length || (nCurSize > 0 ? nCurSize : 0) + nRecvSize > btRecv.Length))
            {
                Array.Clear(btRecv, 0, btRecv.Length);
                if (scaleConnect.GetKind() == 1)
                {
                    ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                    ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == 2)
                {
                    ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                    ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                }
                return 0;
            }

            // A non-zero current size means a reply is in progress, so the chunk is appended. A
            // zero-size chunk returns 8 without changing any state.
            if ((nCurSize > 0) && (nRecvSize > 0))
            {
                Array.Copy(btRecvBuffer, 0, btRecv, nCurSize, nRecvSize);
                nCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                // With nothing accumulated, the buffer is cleared first so that bytes from an
                // earlier reply cannot be read past the new data.
                Array.Clear(btRecv, 0, btRecv.Length);

                Array.Copy(btRecvBuffer, 0, btRecv, 0, nRecvSize);
                nCurSize = nRecvSize;
            }
            else
                return nRet;

            if (scaleConnect.GetKind() == 1)
                ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = nCurSize;
            else if (scaleConnect.GetKind() == 2)
                ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = nCurSize;

            // Read replies (work types 2000–2002) are sized from their contents. Every other work
            // type is judged by the first byte and a terminator scan.
            if (nWorkType == 2000 || nWorkType == 2001 || nWorkType == 2002)
            {
                // A read reply must start with 'W' or 'R'. Anything else is dropped at once, so a
                // stray byte cannot hold the buffer forever.
                if (btRecv[0] != 0x57 && btRecv[0] != 0x52) // not 'W'...
                {
                    Array.Clear(btRecv, 0, btRecv.Length);
                    if (scaleConnect.GetKind() == 1)
                    {
                        ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == 2)
                    {
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return 0;
                }

                if (btRecv[0] == 0x57) // 'W'
                {
                    // The expected size is worked out once, as soon as 16 bytes are present: the 4
                    // hex digits at offset 11, plus 17. For example, "0007" gives 7 + 17 = 24
                    // bytes. The value is stored on the connection so that later chunks reuse it.
                    if (nExpectSize == 0 && nCurSize >= 16)
                    {
                        byte[] btTemp = new byte[4];
                        System.Buffer.BlockCopy(btRecv, 11, btTemp, 0, 4);
                        nExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(btTemp), 0x10);
                        nExpectSize += 17;

                        if (scaleConnect.GetKind() == 1)
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
                        else if (scaleConnect.GetKind() == 2)
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
                    }
                }
                else if (btRecv[0] == 0x52) // 'R'
                {
                    // An 'R' reply has a fixed length of 8 bytes. This value is not stored,
                    // because it is recomputed from the first byte on every call.
                    nExpectSize = 8;
                }

                // Complete only when an expected size is known and has been reached. A 'W' reply
                // with fewer than 16 bytes stays incomplete.
                if (nCurSize >= nExpectSize && nExpectSize > 0)
                    nRet = 1; // 1 means RECEIVED
            }
            else
            {
                if (nCurSize > 0)
                {
                    //for check first-byte..
                    if (btRecv[0] != 0x5e && btRecv[0] != 0x43 && btRecv[0] != 0x52)
                    {
                        if (scaleConnect.GetKind() == 1)
                        {
                            Array.Clear(btRecv, 0, btRecv.Length);
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            Array.Clear(btRecv, 0, btRecv.Length);
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return 0; // no mean...
                    }

                    // The reply counts as complete once some byte after a ':' is neither an ASCII
                    // digit nor a letter, for example a trailing newline. Letters and digits alone
                    // after the colon mean more bytes are still expected.
                    for (int i = 0; i < nCurSize; i++)
                    {
                        if (btRecv[i] == 0x3a)
                        {
                            for (i++; i < nCurSize; i++)
                            {
                                char ch = (char)btRecv[i];
                                if ((ch < '0') || (ch > '9'))
                                {
                                    if ((ch < 'a') || (ch > 'z'))
                                    {
                                        if ((ch < 'A') || (ch > 'Z'))
                                        {
                                            nRet = 1;
                                            return nRet;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return nRet;
        }
        #endregion
    }
}
