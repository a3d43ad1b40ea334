/*
 * Builds and parses the packets that write one category's prompt text, key flag and image name to
 * a scale, or read them back, over an Ethernet client or a serial port. MakePacket and RecvPacket
 * both choose their work from the connection's WorkType; for numbered reads, the request asks for
 * the number after the last one received. Each parser first passes the fragment to
 * CheckRecvPacket, which gathers fragments in the device's receive buffer and answers S_OK only
 * for a whole packet, and then parses that buffer. Outcomes come back through nResult and
 * nCommState, with the parsed record as the return value.
 */
using System;
using System.Linq;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Serializeable;
using SerializeableKeyPad;


namespace Cl5k
{
    /// <summary>
    /// Holds only static helpers. The per-transfer state (work type, receive buffer and sizes, last
    /// upload number) lives on the connection object, so calls for one connection must be kept in
    /// order.
    /// </summary>
    class CategoryName
    {
        #region Interface function
        /// <summary>
        /// Returns null when the work type is neither the write type nor the numbered read type; in
        /// that case nResult is left as the caller passed it.
        /// </summary>
        public static byte[] MakePacket(Int32 nLanguage, IConnect scaleConnect, IData sendData, ref Int32 nResult)
        {
            byte[] btNextBuffer = null;
            Int32 nWorkType = 0;

            // WorkType is read through the concrete Ethernet or serial class. For any other
            // connection kind it stays 0, so no packet is built.
            if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_ETHERNET)
            {
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_SERIAL)
            {
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case (Int32)Defines.WorkType.DATA_DATE_TIME:
                    btNextBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (Int32)Defines.WorkType.DATA_UPLOAD_N:
                    // SetNextUploadNo must run before Make4Upload, because it overwrites the
                    // record's number with the last received number plus one, and that number is
                    // what the request asks for.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btNextBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return btNextBuffer;
        }

        public static IData RecvPacket(Int32 nLanguage, Byte[] btRecvBuffer, Int32 nRecvSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState)
        {
            IData recvData = null;

            Int32 nWorkType = 0;
            Int32 nWorkData = 0;
            // A null connection leaves WorkType at 0, so no case matches and null is returned.
            GaltaViaDevice target = (GaltaViaDevice)scaleConnect;
            if (target != null)
            {
                nWorkType = target.WorkType;
                nWorkData = target.WorkData;
            }


            switch (nWorkType)
            {
                case (Int32)Defines.WorkType.DATA_DATE_TIME:
                    recvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (Int32)Defines.WorkType.DATA_CONT_IN:
                    // Under DATA_CONT_IN, the work data chooses between merging into key-setting
                    // data in GetRecvData and the plain read parser.
                    if (nWorkData == (Int32)Defines.WorkData.DATA_CONT_IN_SA_DATA)
                    {
                        recvData = GetRecvData(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    else
                    {
                        recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    break;
                case (Int32)Defines.WorkType.DATA_UPLOAD_N:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // After each numbered read, the parser's state is translated into the states
                    // that drive reading all categories.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
            }

            return recvData;
        }
        #endregion


        #region Set Function for packet making
        /// <summary>
        /// Changes the CategoryName object in place. For example, a stored LastUploadNo of 127
        /// makes the next request ask for 128; any other connection kind leaves the base at 0, so
        /// the request asks for 1.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            Int32 nUploadNo = 0;
            if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_ETHERNET)
            {
                nUploadNo = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_SERIAL)
            {
                nUploadNo = ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo;
            }

            ((GaltaVia.Data.Structure.CategoryName)sendData).nNo = (UInt32)(nUploadNo + 1);
        }
        #endregion


        #region Function for state control
        /// <summary>
        /// SA_CN_UPLOAD_DONE, which Interprete4Upload sets when the scale rejects the number as not
        /// allowed, becomes CN_UPLOAD_DONE. S_OK becomes SA_CN_DOWNLOAD_YET. Every other state
        /// passes through unchanged.
        /// </summary>
        private static Int32 ChangeStateForUploadAll(Int32 nCommState)
        {
            Int32 nState = nCommState;
            if (nCommState == (Int32)ERROR_STATE.SA_CN_UPLOAD_DONE)
            {
                nState = (Int32)ERROR_STATE.CN_UPLOAD_DONE;
            }
            else if (nCommState == (Int32)ERROR_STATE.S_OK)
            {
                nState = (Int32)ERROR_STATE.SA_CN_DOWNLOAD_YET;
            }
            return nState;
        }
        #endregion


        #region Download packet
        // nLanguage:  ascii(0), euc_kr(1)
        // (SX) Make download packet for category name (Key catch screen, prompt message)
        // Composition : Set function ID and command data field
        public static byte[] Make4Download(Int32 nLanguage, IConnect scaleConnect, IData sendData, ref Int32 nResult)
        {
            byte[] temp1 = null;
            byte[] ret = null;
            // The body is assembled here first, because its length and checksum must be known
            // before the header that carries them can be written.
            byte[] buf = new byte[4096];
            String tmp = "";
            String strVer = "";

            // default value
            if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_ETHERNET)
            {
                Zaldetor.Ethernet.Client target = (Zaldetor.Ethernet.Client)scaleConnect;
                String strModel = target.ScaleInfo.GetModel();
                strVer = target.ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_SERIAL)
            {
                Zaldetor.Serial.Port target = (Zaldetor.Serial.Port)scaleConnect;
                String strModel = target.ScaleInfo.GetModel();
                strVer = target.ScaleInfo.GetVersion();
            }

            int nLength = 0;
            Int32 nPos = 0;

            Int32 nDataVer = VERSION.GetIntDataVer(strVer);
            String strFw = VERSION.GetStrFwVer(strVer);

            // apply parameter
            GaltaVia.Data.Structure.CategoryName inData = (GaltaVia.Data.Structure.CategoryName)sendData;
            // Number 0 is refused before anything is built. ret is still null at this point, so
            // the caller gets null together with SA_CN_INVALID_CODE.
            if (inData.nNo < 1)
            {
                nResult = (Int32)ERROR_STATE.SA_CN_INVALID_CODE;
                return ret;
            }

            // P Prompt message
            if (!String.IsNullOrEmpty(inData.strCategoryName))
            {
                byte[] arrBuf = Language.GetBufferAsCodePage(inData.strCategoryName, nLanguage);
                nLength = arrBuf.Length;
                // The length is the encoded byte count written as two uppercase hex digits, not
                // the character count. For example, a 5-byte name gives "P=05." followed by those
                // 5 bytes.
                tmp = String.Format("P={0:X2}.", nLength);

                temp1 = Language.GetBufferAsCodePage(tmp, nLanguage);
                Buffer.BlockCopy(temp1, 0, buf, nPos, temp1.Length);
                nPos += temp1.Length;

                Buffer.BlockCopy(arrBuf, 0, buf, nPos, nLength);
                nPos += nLength;
            }

            // B Key button available
            if (inData.blCategoryKey)
            {
                // The key flag is always sent, as "B=1." or "B=0.". The prompt and image fields
                // are left out when empty.
                tmp = String.Format("B={0:X}.", 1);
            }
            else
            {
                tmp = String.Format("B={0:X}.", 0);
            }
            temp1 = Language.GetBufferAsCodePage(tmp, nLanguage);
            Buffer.BlockCopy(temp1, 0, buf, nPos, temp1.Length);
            nPos += temp1.Length;

            // M Image file name
            if (!String.IsNullOrEmpty(inData.strCategoryImage))
            {
                byte[] arrBuf = Language.GetBufferAsCodePage(inData.strCategoryImage, nLanguage);
                nLength = arrBuf.Length;
                tmp = String.Format("M={0:X2}.", nLength);

                temp1 = Language.GetBufferAsCodePage(tmp, nLanguage);
                Buffer.BlockCopy(temp1, 0, buf, nPos, temp1.Length);
                nPos += temp1.Length;

                // The image name uses the same length-prefixed layout as the prompt, for example
                // "M=07.cat.png".
                Buffer.BlockCopy(arrBuf, 0, buf, nPos, nLength);
                nPos += nLength;
            }
            
            // The checksum covers only the body fields. The length in the header is this body
            // length, without the checksum byte.
            nLength = nPos;

            // GetBcc's one-byte result is placed directly after the body.
            buf[nPos] = CHECKSUM.GetBcc(buf, 0, nLength);
            ++nPos;

            // The number is written as at least three hex digits and the body length as four. For
            // example, number 5 with a 14-byte body gives "W32F08,005L000E:".
            tmp = String.Format("W32F08,{0:X3}L{1:X4}:", inData.nNo, nLength);

            // From here nLength is body plus checksum, the amount copied after the header.
            nLength = nPos;
            nPos = 0;
            temp1 = Language.GetBufferAsCodePage(tmp, nLanguage);

            // ret is still null on this path, so the result is always allocated at header length
            // plus body plus checksum.
            if (ret == null)
            {
                ret = new byte[nLength + temp1.Length];
            }


            Buffer.BlockCopy(temp1, 0, ret, nPos, temp1.Length);
            nPos += temp1.Length;

            Buffer.BlockCopy(buf, 0, ret, nPos, nLength);
            nPos += nLength;

            nResult = (Int32)ERROR_STATE.S_OK;

            return ret;
        }
        #endregion


        #region Upload packet
        public static byte[] Make4Upload(Int32 nLanguage, IConnect scaleConnect, IData sendData, ref Int32 nResult)
        {
            byte[] temp1 = null;
            byte[] ret = null;
            String tmp = "";
            String strVer = "";

            // default value
            if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_ETHERNET)
            {
                Zaldetor.Ethernet.Client target = (Zaldetor.Ethernet.Client)scaleConnect;
                String strModel = target.ScaleInfo.GetModel();
                strVer = target.ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_SERIAL)
            {
                Zaldetor.Serial.Port target = (Zaldetor.Serial.Port)scaleConnect;
                String strModel = target.ScaleInfo.GetModel();
                strVer = target.ScaleInfo.GetVersion();
            }

            int nLength = 0;
            int nPos = 0;

            Int32 nNationCode = VERSION.GetNation(strVer);
            Int32 nDataVer = VERSION.GetIntDataVer(strVer);
            Int32 nMainVer = VERSION.GetIntMainVer(strVer);

            // apply parameter
            GaltaVia.Data.Structure.CategoryName inData = (GaltaVia.Data.Structure.CategoryName)sendData;
            if (inData.nNo < 1)
            {
                nResult = (Int32)ERROR_STATE.SA_CN_INVALID_CODE;
                return ret;
            }
            
            // The read request carries the number as four hex digits, for example 128 gives
            // "R32F08,0080", followed by a line feed.
            temp1 = Language.GetBufferAsCodePage(String.Format("R32F08,{0:X4}", inData.nNo), nLanguage);
            nLength = temp1.Length + 1;

            ret = new byte[nLength];
            Buffer.BlockCopy(temp1, 0, ret, nPos, temp1.Length);
            ret[temp1.Length] = 0x0a; // <LF>

            if (ret.Length != 0)
            {
                nResult = (Int32)ERROR_STATE.S_OK;
            }
            else
            {
                nResult = (Int32)ERROR_STATE.S_FALSE;
            }

            return ret;
        }
        #endregion

        #region Interprete
        public static IData Interprete4Download(Int32 nLanguage, Byte[] btNowBuffer, Int32 nNowSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState)
        {
            GaltaVia.Data.Structure.CategoryName recvData = new GaltaVia.Data.Structure.CategoryName();

            // An empty delivery leaves nResult untouched and reports CN_COMM_RECV_ZERO through
            // nCommState, with number 0.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = (Int32)ERROR_STATE.CN_COMM_RECV_ZERO;
                recvData.nNo = 0;

                return recvData;
            }

            // CheckRecvPacket returns RECV_DONE while more bytes are expected, or S_FALSE after
            // throwing away a bad buffer. Either way an empty record comes back so the caller can
            // keep receiving.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (Int32)ERROR_STATE.S_OK)
            {
                String s = String.Format("packet count:{0}", ((GaltaViaDevice)scaleConnect).m_nRecvCurSize);
                return recvData;
            }
            
            // 40-byte control code
            byte[] arrCtlBytes = null;
            int nRecvCurSize = 0;

            // Parsing reads the device's accumulated buffer rather than btNowBuffer, because the
            // reply may have arrived in several fragments.
            if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_ETHERNET)
            {
                nRecvCurSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                arrCtlBytes = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_SERIAL)
            {
                nRecvCurSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                arrCtlBytes = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            Int32 nDataLen = 0;
            Byte[] arrBytes;

            Int32 nPos = 0;

            //  Get position starting with 'O' or 'E'
            nPos = RecvHandler.GetDataPosition(arrCtlBytes, nRecvCurSize);
            // A position at or beyond the received size means no 'O' or 'E' flag was found;
            // nCommState is then left unchanged.
            if (nPos >= nRecvCurSize)
            {
                return recvData;
            }

            // Check only fail/succ flag
            if (arrCtlBytes[nPos] == 0x4f)    // 'O' OK
            {
                // After 'O' come four characters that are trimmed and read as hex, for example
                // "0012" parses as 18.
                nPos += 1;

                nDataLen = 4;
                arrBytes = new byte[nDataLen];
                Buffer.BlockCopy(arrCtlBytes, nPos, arrBytes, 0, nDataLen);

                Int32 nRecvError = Convert.ToInt32(Language.GetStringOfBuffer(arrBytes).Trim(), 16);

                // Both S_OK and NEXT_BLOCK_NOT_EXIST count as success. Two reply codes map to
                // category-specific states, and any other code becomes the state as it is.
                switch (nRecvError)
                {
                    case (Int32)ERROR_STATE.S_OK:
                    case (Int32)ERROR_STATE.NEXT_BLOCK_NOT_EXIST:
                        nCommState = (Int32)ERROR_STATE.S_OK;
                        break;
                    case (Int32)ERROR_STATE.CN_COMM_RECV_EXCEEDED:
                        nCommState = (Int32)ERROR_STATE.SA_CN_DATA_TOO_BIG;
                        break;
                    case (Int32)ERROR_STATE.CN_COMM_NOT_ALLOWED_CODE:
                        nCommState = (Int32)ERROR_STATE.SA_CN_NOT_ALLOWED_CODE;
                        break;
                    default:
                        nCommState = nRecvError;
                        break;
                }
            }
            else if (arrCtlBytes[nPos] == 0x45) // 'E' FAIL
            {
                nPos += 1;

                // An 'E' reply carries only two hex characters, read without trimming.
                nDataLen = 2;
                arrBytes = new byte[nDataLen];
                Buffer.BlockCopy(arrCtlBytes, nPos, arrBytes, 0, nDataLen);

                Int32 nRecvError = Convert.ToInt32(Language.GetStringOfBuffer(arrBytes), 16);
                switch (nRecvError)
                {
                    case (Int32)ERROR_STATE.CN_COMM_INVALID_LENGTH:
                        nCommState = (Int32)ERROR_STATE.RECV_FORMAT_ERROR;
                        break;
                    case (Int32)ERROR_STATE.CN_COMM_DATA_ERROR:
                        nCommState = (Int32)ERROR_STATE.RECV_DATA_ERROR;
                        break;
                    default:
                        nCommState = nRecvError;
                        break;
                }

                // Update Category
                recvData.nNo = 0;
            }
            else
            {
                nCommState = (Int32)ERROR_STATE.RECV_FORMAT_ERROR;

                // Update Category
                recvData.nNo = 0;
            }
            // nResult is S_OK whenever a complete packet was parsed, even for a failure reply. The
            // scale's verdict is in nCommState, and nNo is 0 for failures.
            nResult = (Int32)ERROR_STATE.S_OK;
            
            return recvData;
        }

        /// <summary>
        /// Used while reading key settings. The category record decoded by Key.GetCategoryRecvData
        /// is copied into the matching category of the keypad data already held in the device's
        /// TempData, and that KeyV2RecvData container is returned instead of a CategoryName. Unlike
        /// the other parsers, this one skips CheckRecvPacket and works directly on btNowBuffer.
        /// </summary>
        public static IData GetRecvData(Int32 nLanguage, Byte[] btNowBuffer, Int32 nNowSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState)
        {
            // Get key category data from key setting data
            SerializableCategoryData categoryData = null;
            GaltaViaDevice scale = (GaltaViaDevice)scaleConnect;

            // TempData.arrData[0] is expected to hold the KeyV2RecvData gathered earlier in the
            // key-setting read; this method merges into it.
            GaltaVia.Data.Structure.KeyV2RecvData categoryRecvData = (scale.TempData.arrData[0]) as GaltaVia.Data.Structure.KeyV2RecvData;

            if (scale != null)
            {
                String strModel = scale.ScaleInfo.GetModel();

                // The keypad type stored in that data tells Key.GetCategoryRecvData how to decode
                // the record.
                nResult = Key.GetCategoryRecvData(btNowBuffer, nNowSize, nLanguage, out categoryData, categoryRecvData.KeypadData.KeypadData.Type);
                if (nResult == (Int32)ERROR_STATE.S_OK)
                {
                    // The existing category object is looked up by the received code and updated
                    // field by field, so the keypad structure keeps its own instance.
                    SerializableCategoryData category = categoryRecvData.KeypadData.GetCategory((Int32)categoryData.Code);
                    category.Code = categoryData.Code;
                    category.Name = categoryData.Name;
                    category.Use = categoryData.Use;
                    category.ImageName = categoryData.ImageName;
                }
            }

            return categoryRecvData;
        }
        #endregion


        #region Interpret for Upload
        /// <summary>
        /// Parses a read reply. A reply starting with 'W' has the layout of the write packet and is
        /// walked by a stage machine: stage 0 reads the number after ',', stage 1 the length after
        /// 'L', stage 2 the prompt, stage 3 the key flag, stage 4 the image, and stage 5 waits for
        /// 'R' or another 'W'. A reply starting with 'R' is a failure carrying a two-digit hex
        /// code.
        /// </summary>
        public static IData Interprete4Upload(Int32 nLanguage, Byte[] btNowBuffer, Int32 nNowSize, ref IConnect scaleConnect, ref Int32 nResult, ref Int32 nCommState)
        {
            GaltaVia.Data.Structure.CategoryName recvData = new GaltaVia.Data.Structure.CategoryName();
            byte[] temp1 = null;
            
            // 40-byte control code
            byte[] arrCtlBytes = null;
            String strVer = "";
            String tmp = "";

            // As in the write-reply parser, an incomplete packet returns an empty record with
            // nResult as CheckRecvPacket gave it.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (Int32)ERROR_STATE.S_OK)
            {
                return recvData;
            }

            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_ETHERNET)
            {
                nRecvCurSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                arrCtlBytes = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_SERIAL)
            {
                nRecvCurSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                arrCtlBytes = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_ETHERNET)
            {
                Zaldetor.Ethernet.Client target = (Zaldetor.Ethernet.Client)scaleConnect;
                strVer = target.ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_SERIAL)
            {
                Zaldetor.Serial.Port target = (Zaldetor.Serial.Port)scaleConnect;
                strVer = target.ScaleInfo.GetVersion();
            }

            int nDataLen = 0;

            // The nation code from the scale's version string is needed below to decode the prompt
            // text.
            Int32 nNationCode = VERSION.GetNation(strVer);
            Int32 nDataVer = VERSION.GetIntDataVer(strVer);
            Int32 nMainVer = VERSION.GetIntMainVer(strVer);

            Int32 nPos = 0;
            // IsInCodeField is set while characters are being collected into tmp; nStage is the
            // field currently being parsed.
            Boolean IsInCodeField = false;
            Int32 nStage = 0;

            // Check only fail/succ flag, but if none we store category name and description
            if (arrCtlBytes[nPos] == 0x57) // 'W'
            {
                while (nPos < nRecvCurSize)
                {
                    // nPos is advanced at the top of each pass, so the first byte examined is the
                    // one after 'W'.
                    nPos++;

                    if (nStage == 0)    // Category number before CN:XXXXL like a ',051', ',150' in W32F08,150L0012:
                    {
                        // At ',' collection starts with the next character, and at 'L' it stops
                        // and the stage advances, so tmp holds only the number. For example,
                        // "W32F08,150L0012:" leaves "150" in tmp, which is 336 in hex.
                        if (arrCtlBytes[nPos] == 0x2c)  // ','
                        {
                            IsInCodeField = true;
                            tmp = "";
                            nPos += 1;
                        }
                        else if (arrCtlBytes[nPos] == 0x4c) // 'L'
                        {
                            IsInCodeField = false;
                            nStage++;
                        }

                        if (IsInCodeField == true)
                        {
                            tmp += Convert.ToChar(arrCtlBytes[nPos]);
                        }

                        // The number is also stored as the connection's LastUploadNo, which
                        // SetNextUploadNo increments for the next request.
                        if (nStage == 1)
                        {
                            //  target category number
                            recvData.nNo = Convert.ToUInt32(tmp, 16);

                            if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_ETHERNET)
                            {
                                ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = (Int32)recvData.nNo;
                            }
                            else if (scaleConnect.GetKind() == (Int32)ConnectKind.KIND_SERIAL)
                            {
                                ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = (Int32)recvData.nNo;
                            }
                        }
                    }

                    if (nStage == 1)    // CN:XXXX in L32:0128 -> W32F08,128L0158:P=18.BT=01.M=09.AC_kind.jpgR
                    {
                        // Uses the same collection scheme between 'L' and ':', so for "L0012:" tmp
                        // holds "0012".
                        if (arrCtlBytes[nPos] == 0x4c) // 'L'
                        {
                            IsInCodeField = true;
                            tmp = "";
                            nPos += 1;
                        }
                        else if (arrCtlBytes[nPos] == 0x3a) // ':'
                        {
                            IsInCodeField = false;
                            nStage++;
                        }

                        if (IsInCodeField == true)
                        {
                            tmp += Convert.ToChar(arrCtlBytes[nPos]);
                        }

                        if (nStage == 2)
                        {
                            //Group number for cmd
                            Convert.ToUInt16(tmp, 16);
                        }
                    }


                    // From 0x07 when ':' is found like a ':P=18.BT=01.M=09.AC_kind.jpgR' in W32F08,128L0158:P=18.BT=01.M=09.AC_kind.jpgR
                    if (nStage == 2)
                    {
                        // The ':' that ends the header is skipped on entering stage 2.
                        if (arrCtlBytes[nPos] == 0x3A)  // ':'
                        {
                            tmp = "";
                            nPos += 1;
                        }

                        // P prompt
                        if ((arrCtlBytes[nPos] == 0x50) && (arrCtlBytes[nPos + 1] == 0x3d)) // 'P='
                        {
                            // A prompt is "P=", two hex length digits, a '.', and then that many
                            // bytes. The step of three skips the digits and the dot, so
                            // "P=05.Fruit" yields length 5 and the name "Fruit".
                            nDataLen = 2;
                            nPos += 2;

                            // IsWithin checks each copy against the received size. A length out of
                            // range stops parsing with RECV_FORMAT_ERROR while nResult stays S_OK,
                            // so the caller sees a complete but malformed reply.
                            if (!IsWithin(nPos, nDataLen, nRecvCurSize))
                            {
                                nCommState = (Int32)ERROR_STATE.RECV_FORMAT_ERROR;
                                nResult = (Int32)ERROR_STATE.S_OK;
                                return recvData;
                            }

                            temp1 = new byte[nDataLen];
                            System.Buffer.BlockCopy(arrCtlBytes, nPos, temp1, 0, nDataLen);
                            tmp = Language.GetStringOfBuffer(temp1);
                            Int32 nLength = Convert.ToInt32(tmp, 16);

                            nPos += 3;
                            if (!IsWithin(nPos, nLength, nRecvCurSize))
                            {
                                nCommState = (Int32)ERROR_STATE.RECV_FORMAT_ERROR;
                                nResult = (Int32)ERROR_STATE.S_OK;
                                return recvData;
                            }

                            temp1 = new byte[nLength];
                            System.Buffer.BlockCopy(arrCtlBytes, nPos, temp1, 0, nLength);                            
                            // The prompt is decoded using the language and the nation code. The
                            // image name below uses plain decoding.
                            tmp = Language.GetUnicodStringOfBuffer(temp1, nLanguage, nNationCode);
                            recvData.strCategoryName = tmp;

                            nPos += nLength;
                            nStage++;
                        }
                    }

                    // B key
                    if ((nStage == 3) && (arrCtlBytes[nPos] == 0x42) && (arrCtlBytes[nPos+1] == 0x3d)) // 'B='
                    {
                        // The key flag is one hex digit. Only 1 sets blCategoryKey; any other
                        // digit clears it.
                        nPos += 2;

                        nDataLen = 1;
                        temp1 = new byte[nDataLen];
                        System.Buffer.BlockCopy(arrCtlBytes, nPos, temp1, 0, nDataLen);
                        tmp = Language.GetStringOfBuffer(temp1);
                        if (Convert.ToByte(tmp,16) == 1)
                        {
                            recvData.blCategoryKey = true;
                        }
                        else
                        {
                            recvData.blCategoryKey = false;
                        }

                        nPos += nDataLen;
                        nStage++;
                    }

                    // M image
                    if (nStage == 4)
                    {
                        if (arrCtlBytes[nPos] == 0x3A)  // ':'
                        {
                            tmp = "";
                            nPos += 1;
                        }

                        if ((arrCtlBytes[nPos] == 0x4d) && (arrCtlBytes[nPos + 1] == 0x3d)) // 'M='
                        {
                            // The image field has the same layout as the prompt, so "M=07.cat.png"
                            // gives a 7-byte name.
                            nDataLen = 2;
                            nPos += 2;

                            if (!IsWithin(nPos, nDataLen, nRecvCurSize))
                            {
                                nCommState = (Int32)ERROR_STATE.RECV_FORMAT_ERROR;
                                nResult = (Int32)ERROR_STATE.S_OK;
                                return recvData;
                            }

                            temp1 = new byte[nDataLen];
                            System.Buffer.BlockCopy(arrCtlBytes, nPos, temp1, 0, nDataLen);
                            tmp = Language.GetStringOfBuffer(temp1);
                            Int32 nLength = Convert.ToInt32(tmp, 16);

                            nPos += 3;
                            if (!IsWithin(nPos, nLength, nRecvCurSize))
                            {
                                nCommState = (Int32)ERROR_STATE.RECV_FORMAT_ERROR;
                                nResult = (Int32)ERROR_STATE.S_OK;
                                return recvData;
                            }

                            temp1 = new byte[nLength];
                            System.Buffer.BlockCopy(arrCtlBytes, nPos, temp1, 0, nLength);
                            tmp = Language.GetStringOfBuffer(temp1);
                            recvData.strCategoryImage = tmp;

                            nPos += nLength;
                            nStage++;
                        }
                    }

                    // R 0x0d
                    if (nStage == 5)
                    {
                        // 'R' ends the record and the loop. A 'W' means another record follows:
                        // nPos steps back one so the increment at the loop top lands on it again,
                        // parsing restarts at stage 0, and the later record's fields overwrite
                        // recvData and LastUploadNo.
                        if (arrCtlBytes[nPos] == 0x52) // 'R'
                        {
                            break;
                        }

                        if (arrCtlBytes[nPos] == 0x57)
                        {
                            nPos--;
                            nStage = 0;
                        }
                    }
                }

                // Reaching the end of the received bytes without an 'R' is also reported as S_OK.
                nCommState = (Int32)ERROR_STATE.S_OK;
            }
            else
            {
                if (arrCtlBytes[nPos] == 0x52)   // 'R' fail
                {
                    // For an 'R' reply, the two characters after the data position are a hex error
                    // code, and the record number is reported as 0.
                    int nDataPosition = RecvHandler.GetDataPosition(arrCtlBytes, nRecvCurSize);
                    recvData.nNo = 0;

                    nDataPosition += 1;

                    nDataLen = 2;
                    if (!IsWithin(nDataPosition, nDataLen, nRecvCurSize))
                    {
                        nCommState = (Int32)ERROR_STATE.RECV_FORMAT_ERROR;
                        nResult = (Int32)ERROR_STATE.S_OK;
                        return recvData;
                    }
                    temp1 = new byte[nDataLen];
                    System.Buffer.BlockCopy(arrCtlBytes, nDataPosition, temp1, 0, nDataLen);
                    tmp = Language.GetStringOfBuffer(temp1);

                    Int32 nRecvError = Convert.ToInt32(tmp, 16);
                    switch (nRecvError)
                    {
                        case (Int32)ERROR_STATE.CN_COMM_RECV_EXCEEDED : //130:
                            nCommState = (Int32)ERROR_STATE.SA_CN_DATA_TOO_BIG;
                            break;
                        // For reads this code means the requested number does not exist, so it
                        // becomes SA_CN_UPLOAD_DONE, which ChangeStateForUploadAll turns into
                        // CN_UPLOAD_DONE.
                        case (Int32)ERROR_STATE.CN_COMM_NOT_ALLOWED_CODE: //153:
                            nCommState = (Int32)ERROR_STATE.SA_CN_UPLOAD_DONE;
                            break;
                        default:
                            nCommState = nRecvError;
                            break;
                    }
                }
                else
                {
                    nCommState = (Int32)ERROR_STATE.RECV_FORMAT_ERROR;
                }
            }

            nResult = (Int32)ERROR_STATE.S_OK;

            return recvData;
        }
        #endregion

        /// <summary>
        /// Returns true when the range from nStart of nLength bytes fits in nLimit bytes. Comparing
        /// against nLimit - nLength avoids overflowing the sum. For example, start 10, length 6,
        /// limit 16 fits; length 7 does not.
        /// </summary>
        private static Boolean IsWithin(Int32 nStart, Int32 nLength, Int32 nLimit)
        {
            return nStart >= 0 && nLength >= 0 && nStart <= nLimit - nLength;
        }
        
        /// <summary>
        /// Gathers fragments into the device's m_arrRecvBuffer and m_nRecvCurSize and decides
        /// whether a whole packet is present. It returns S_OK when complete, RECV_DONE while more
        /// is expected or when nothing new arrived, and S_FALSE after throwing the buffer away. A
        /// fragment that would not fit, or a first byte that cannot start a packet, clears the
        /// buffer and both size counters so the next fragment starts fresh.
        /// </summary>
        private static Int32 CheckRecvPacket(Byte[] btRecvBuffer, Int32 nRecvSize, ref IConnect scaleConnect)
        {
            Int32 nCheckResult = (Int32)ERROR_STATE.RECV_DONE;
            Int32 nRecvCurSize = 0;
            Int32 nRecvExpectSize = 0;
            Int32 nWorkType = 0;
            Byte[] arrRecvBuffer = null;
            Int32 i = 0;
            GaltaViaDevice device = scaleConnect as GaltaViaDevice;
            if (device != null)
            {
                nRecvCurSize = device.m_nRecvCurSize;
                nRecvExpectSize = device.m_nRecvExpectSize;
                nWorkType = device.WorkType;
                arrRecvBuffer = device.m_arrRecvBuffer;
            }

            // A fragment is rejected if it claims more bytes than btRecvBuffer holds, or if
            // appending it would run past the end of the receive buffer.
            if (nRecvSize > 0)
            {
                Int32 nAppendPos = (nRecvCurSize > 0) ? nRecvCurSize : 0;
                if (btRecvBuffer == null || nRecvSize > btRecvBuffer.Length ||
                    !IsWithin(nAppendPos, nRecvSize, arrRecvBuffer.Length))
                {
                    Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                    device.m_nRecvCurSize = 0;
                    device.m_nRecvExpectSize = 0;
                    nCheckResult = (Int32)ERROR_STATE.S_FALSE;
                    return nCheckResult;
                }
            }

            // When data is already held, the fragment is appended; otherwise it starts a new
            // packet in a cleared buffer.
            if ((nRecvCurSize > 0) && (nRecvSize > 0))
            {
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if ((nRecvSize > 0))
            {
                Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else
            {
                return nCheckResult;
            }

            device.m_nRecvCurSize = nRecvCurSize;
            // Read-style work types use the 'W'/'R' framing with an explicit length; all other
            // types use the terminator scan below.
            if (nWorkType == (Int32)Defines.WorkType.DATA_CONT_IN ||
                nWorkType == (Int32)Defines.WorkType.DATA_CONT_ITEM ||
                nWorkType == (Int32)Defines.WorkType.DATA_UPLOAD_N)
            {
                // First recv data should be started with 'W' or 'R'
                if (arrRecvBuffer[(int)RB110_ASCII_CONSTANT.ADDRESS] != (Byte)RB110_ASCII.W && arrRecvBuffer[(int)RB110_ASCII_CONSTANT.ADDRESS] != (Byte)RB110_ASCII.R)
                {
                    Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                    device.m_nRecvCurSize = 0;
                    device.m_nRecvExpectSize = 0;
                    nCheckResult = (Int32)ERROR_STATE.S_FALSE;
                    return nCheckResult;
                }

                if (arrRecvBuffer[(int)RB110_ASCII_CONSTANT.ADDRESS] == (Byte)RB110_ASCII.W)
                {
                    // The expected size is computed once, as soon as enough header bytes have
                    // arrived: the four hex length digits plus the fixed COMMON size, so "0012"
                    // gives 18 plus COMMON. It is stored on the device so later fragments reuse
                    // it.
                    if (nRecvExpectSize == 0 && nRecvCurSize >= (int)RB110_PACKET_SIZE.HEADER_FOR_CONTROL)
                    {
                        Byte[] arrDataLength = new byte[4];
                        System.Buffer.BlockCopy(arrRecvBuffer, (int)KEYV2_CN_PACKET_DATA.LEN_START, arrDataLength, 0, (int)KEYV2_CN_PACKET_DATA.LEN_SIZE);
                        nRecvExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(arrDataLength), 16);
                        nRecvExpectSize += (int)RB110_PACKET_SIZE.COMMON;
                        device.m_nRecvExpectSize = nRecvExpectSize;
                    }
                }
                else if (arrRecvBuffer[(int)RB110_ASCII_CONSTANT.ADDRESS] == (Byte)RB110_ASCII.R)
                {
                    // An 'R' reply has a fixed header size and no length field.
                    nRecvExpectSize = (int)RB110_PACKET_SIZE.HEADER;
                }

                // An expected size of 0 means the length is not known yet, so the packet cannot be
                // complete.
                if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0)
                {
                    nCheckResult = (Int32)ERROR_STATE.S_OK;
                }
            }
            else
            {
                if (nRecvCurSize > 0 )
                {
                    // Replies outside the read-style types must start with '^', 'C' or 'R'.
                    if (arrRecvBuffer[0] != (Byte)'^' &&
                        arrRecvBuffer[0] != (Byte)RB110_ASCII.C &&
                        arrRecvBuffer[0] != (Byte)RB110_ASCII.R)
                    {
                        Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                        device.m_nRecvCurSize = 0;
                        device.m_nRecvExpectSize = 0;

                        nCheckResult = (Int32)ERROR_STATE.S_FALSE;
                        return nCheckResult;
                    }
                }
                // Completion test for these replies: after a ':', the first byte that is not an
                // ASCII letter or digit marks the end. For example, ":0000" followed by a carriage
                // return completes, while ":00" alone keeps RECV_DONE.
                for (i = 0; i < nRecvCurSize; i++)
                {
                    if (arrRecvBuffer[i] == (Byte)RB110_ASCII.COLON)
                    {
                        i++;
                        for (; i < nRecvCurSize; i++)
                        {
                            char ch = (char)arrRecvBuffer[i];
                            if (!(((ch >= '0') && (ch <= '9')) ||
                                 ((ch >= 'a') && (ch <= 'z')) ||
                                 ((ch >= 'A') && (ch <= 'Z'))))
                            {
                                nCheckResult = (Int32)ERROR_STATE.S_OK;
                                return nCheckResult;
                            }
                        }
                    }
                }
            }
            return nCheckResult;
        }
    }
}
