/*
 * Builds the request bytes that ask a scale for its version information and turns the reply into a
 * GaltaVia VersionInfo record, over a connection that is either a LAN TCP client or an RS-232
 * port. MakePacket reads the connection's WorkType, and Make4Upload then picks a request format
 * from the sub-data code of the item being sent. On receipt, RecvPacket passes the bytes to
 * Interprete4Upload, which first calls CheckRecvPacket. CheckRecvPacket appends the bytes to the
 * connection's own receive buffer, realigns that buffer on a frame start and decides whether the
 * frame is complete. Only when it reports CONNECTED does a format-specific parser read the frame
 * from the connection's buffer. The received size, the expected size and the buffer itself are
 * state kept on the connection object between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Zaldetor;
using GaltaVia.Data.Structure;
using Ethernet = Zaldetor.Ethernet;
using Serial = Zaldetor.Serial;

namespace Cl5k
{
    //Check PCB Version
    public static class VersionInfo
    {
        /// <summary>
        /// Chooses the request builder from the WorkType stored on the connection. Only
        /// VERSION_UPLOAD and VERSION_UPLOAD_ONE produce a result; any other work type returns null
        /// and leaves nResult as the caller set it.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] abyResult = null;
            int nWorkType = 0;

            // The connection is cast to its concrete type to read WorkType. Because `as` yields
            // null on a mismatch, the code returned by GetKind must agree with the object's real
            // type, or the property access throws NullReferenceException.
            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nWorkType = (scaleConnect as Ethernet.Client).WorkType;
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nWorkType = (scaleConnect as Serial.Port).WorkType;
            }

            switch ((WorkTypeInfo)nWorkType)
            {
                case WorkTypeInfo.VERSION_UPLOAD:
                    abyResult = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case WorkTypeInfo.VERSION_UPLOAD_ONE:
                    abyResult = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return abyResult;
        }

        /// <summary>
        /// The reply side of MakePacket. WorkType is read from the connection again here, so it
        /// must still hold the value it had when the request was built. Any other work type returns
        /// null and leaves nResult and nCommState untouched.
        /// </summary>
        public static GaltaVia.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData dataResult = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nWorkType = (scaleConnect as Ethernet.Client).WorkType;
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nWorkType = (scaleConnect as Serial.Port).WorkType;
            }
            switch ((WorkTypeInfo)nWorkType)
            {
                case WorkTypeInfo.VERSION_UPLOAD:
                case WorkTypeInfo.VERSION_UPLOAD_ONE:
                    // Both upload work types share one reply path; the format is chosen later from
                    // the sent sub-data code or the detected model.
                    dataResult = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return dataResult;
        }

        /// <summary>
        /// Builds a 13-byte binary request: 'R', 'V', four zero bytes, ',', two zero bytes, ':',
        /// ':', a BCC checksum byte, then CR. Every byte is either a constant or derived from
        /// constants, so each call yields the same frame whatever sendData and nLanguage hold.
        /// </summary>
        public static byte[] Make4UploadToCL5KJ(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] abyResult = null;
            // This is a scratch area; only the first nByteCount bytes are copied into the returned
            // array.
            byte[] btBuffer = new byte[4096];
            int nLength = 0;
            int nByteCount = 0;
            GaltaVia.Data.Structure.VersionInfo sendData1 = sendData as GaltaVia.Data.Structure.VersionInfo;

            // BitConverter.GetBytes(char) gives the two UTF-16 bytes in host byte order. Copying
            // one byte keeps the low byte on a little-endian host, which is the ASCII code of
            // these characters.
            System.Buffer.BlockCopy(System.BitConverter.GetBytes((char)'R'), 0, btBuffer, nByteCount, 1);
            nByteCount++;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes((char)'V'), 0, btBuffer, nByteCount, 1);
            nByteCount++;

            uint nValue0 = 0x00000000;
            nLength = 4;
            // This is a four-byte zero field. Its byte order would follow
            // BitConverter.IsLittleEndian if a nonzero value were placed here.
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(nValue0), 0, btBuffer, nByteCount, nLength);
            nByteCount += nLength;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes((char)','), 0, btBuffer, nByteCount, 1);
            nByteCount++;

            ushort nValue5 = 0x0000;
            nLength = 2;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(nValue5), 0, btBuffer, nByteCount, nLength);
            nByteCount += nLength;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes((char)':'), 0, btBuffer, nByteCount, 1);
            nByteCount++;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes((char)':'), 0, btBuffer, nByteCount, 1);
            nByteCount++;

            // nLength is 11 at this point (2+4+1+2+1+1). The BCC therefore covers the nine bytes
            // at indices 2 to 10, leaving out the 'R','V' lead. The checksum lands at index 11 and
            // CR at index 12. Interprete4UploadFromCL5KJ checks replies the same way, starting the
            // BCC at index 2.
            nLength = nByteCount;
            btBuffer[nByteCount] = CHECKSUM.GetBccSum(btBuffer, 2, nLength - 2);
            nByteCount++;

            btBuffer[nByteCount] = (byte)CODE.CR;
            nByteCount++;

            // abyResult is still null here, so the result is sized exactly to nByteCount, which is
            // 13.
            if (abyResult == null)
            {
                abyResult = new byte[nByteCount];
            }
            System.Buffer.BlockCopy(btBuffer, 0, abyResult, 0, nByteCount);

            // The array built above is never empty, so nResult is set to CONNECTED, meaning a
            // packet is ready to send.
            if ((abyResult != null) && (abyResult.Length > 0))
            {
                nResult = (int)ErrorInfo.CONNECTED;
            }
            else
            {
                nResult = (int)ErrorInfo.CONNECT_ERROR;
            }

            return abyResult;
        }

        /// <summary>
        /// Sends the text command "R88A", encoded in the code page selected by nLanguage and ended
        /// with LF. The model and version read from ScaleInfo do not change the bytes produced.
        /// </summary>
        public static byte[] Make4UploadToCL5K(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] abyResult = null;
            byte[] btTemp = null;
            string strLanguage = "";
            int nLength = 0;
            int nScaleModel = 0;
            string strScaleVersion = "";

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nScaleModel = (scaleConnect as Ethernet.Client).ScaleInfo.GetModel();
                strScaleVersion = (scaleConnect as Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nScaleModel = (scaleConnect as Serial.Port).ScaleInfo.GetModel();
                strScaleVersion = (scaleConnect as Serial.Port).ScaleInfo.GetVersion();
            }

            int nBufferCount = 0;
            string strNation = Zaldetor.VERSION.GetNation(strScaleVersion);
            int nMainVer = Zaldetor.VERSION.GetIntDataVer(strScaleVersion);
            int nSubVer = Zaldetor.VERSION.GetIntMainVer(strScaleVersion);

            strLanguage = "R88A";
            btTemp = GaltaVia.Language.GetBufferAsCodePage(strLanguage, nLanguage);
            // The array is sized as the encoded text length plus one byte for the LF terminator.
            // nLength and the final nBufferCount both equal the array length.
            abyResult = new byte[nLength = (btTemp.Length + 1)];
            Buffer.BlockCopy(btTemp, 0, abyResult, nBufferCount, btTemp.Length);
            nBufferCount += btTemp.Length;
            abyResult[nBufferCount] = (byte)CODE.LF;
            nBufferCount++;

            if ((abyResult != null) && (abyResult.Length > 0))
            {
                nResult = (int)ErrorInfo.CONNECTED;
            }
            else
            {
                nResult = (int)ErrorInfo.CONNECT_ERROR;
            }

            return abyResult;
        }

        /// <summary>
        /// Builds the three-byte text request 'R', 'V', CR, with no checksum. The reply is read by
        /// Interprete4UploadFromLP17, which expects a frame starting with 'W'.
        /// </summary>
        public static byte[] Make4UploadToLP17(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            int nScaleModel = 0;
            string strScaleVersion = "";

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nScaleModel = (scaleConnect as Ethernet.Client).ScaleInfo.GetModel();
                strScaleVersion = (scaleConnect as Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nScaleModel = (scaleConnect as Serial.Port).ScaleInfo.GetModel();
                strScaleVersion = (scaleConnect as Serial.Port).ScaleInfo.GetVersion();
            }

            int nBufferCount = 0;
            string strNation = Zaldetor.VERSION.GetNation(strScaleVersion);
            int nMainVer = Zaldetor.VERSION.GetIntDataVer(strScaleVersion);
            int nSubVer = Zaldetor.VERSION.GetIntMainVer(strScaleVersion);

            byte[] btTemp = null;
            byte[] abyResult = null;

            btTemp = new byte[3];
            btTemp[nBufferCount++] = (byte)'R';
            btTemp[nBufferCount++] = (byte)'V';
            btTemp[nBufferCount++] = (byte)CODE.CR;

            abyResult = new byte[btTemp.Length];
            System.Buffer.BlockCopy(btTemp, 0, abyResult, 0, btTemp.Length);

            if ((abyResult != null) && (abyResult.Length > 0))
            {
                nResult = (int)ErrorInfo.CONNECTED;
                return abyResult;
            }
            else
            {
                nResult = (int)ErrorInfo.CONNECT_ERROR;
                return abyResult;
            }
        }

        /// <summary>
        /// Copies seven constant bytes into a fresh array; nothing from the connection or sendData
        /// enters the frame. CheckRecvPacket recognises the reply by a leading "PO" and waits for
        /// 20 bytes before parsing.
        /// </summary>
        public static byte[] Make4UploadToPOSCALE(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            int nScaleModel = 0;
            string strScaleVersion = "";

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nScaleModel = (scaleConnect as Ethernet.Client).ScaleInfo.GetModel();
                strScaleVersion = (scaleConnect as Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nScaleModel = (scaleConnect as Serial.Port).ScaleInfo.GetModel();
                strScaleVersion = (scaleConnect as Serial.Port).ScaleInfo.GetVersion();
            }

            int nBufferCount = 0;
            string strNation = Zaldetor.VERSION.GetNation(strScaleVersion);
            int nMainVer = Zaldetor.VERSION.GetIntDataVer(strScaleVersion);
            int nSubVer = Zaldetor.VERSION.GetIntMainVer(strScaleVersion);

            byte[] btTemp = null;
            byte[] abyResult = null;

            btTemp = new byte[7];
            btTemp[nBufferCount++] = (byte)0xC3;
            btTemp[nBufferCount++] = (byte)0x04;
            btTemp[nBufferCount++] = (byte)0x00;
            btTemp[nBufferCount++] = (byte)0x01;
            btTemp[nBufferCount++] = (byte)0x01;
            btTemp[nBufferCount++] = (byte)0xC3;
            btTemp[nBufferCount++] = (byte)0x02;

            abyResult = new byte[btTemp.Length];
            System.Buffer.BlockCopy(btTemp, 0, abyResult, 0, btTemp.Length);

            if ((abyResult != null) && (abyResult.Length > 0))
            {
                nResult = (int)ErrorInfo.CONNECTED;
                return abyResult;
            }
            else
            {
                nResult = (int)ErrorInfo.CONNECT_ERROR;
                return abyResult;
            }
        }

        /// <summary>
        /// Picks one of three text commands from the sub-data code and appends LF. 1010 sends
        /// "I00A06", 1011 sends "I00A07" and 1012 sends "I00A08". Interprete4UploadRemainData maps
        /// the returned types 6, 7 and 8 back to these same three codes.
        /// </summary>
        public static byte[] Make4UploadRemainData(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] abyResult = null;
            byte[] btTemp = null;
            string strLanguage = "";
            int nLength = 0;
            int nScaleModel = 0;
            string strScaleVersion = "";

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nScaleModel = (scaleConnect as Ethernet.Client).ScaleInfo.GetModel();
                strScaleVersion = (scaleConnect as Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nScaleModel = (scaleConnect as Serial.Port).ScaleInfo.GetModel();
                strScaleVersion = (scaleConnect as Serial.Port).ScaleInfo.GetVersion();
            }

            int nBufferCount = 0;
            string strNation = Zaldetor.VERSION.GetNation(strScaleVersion);
            int nMainVer = Zaldetor.VERSION.GetIntDataVer(strScaleVersion);
            int nSubVer = Zaldetor.VERSION.GetIntMainVer(strScaleVersion);

            // sendData must be a GaltaVia.Data.Structure.VersionInfo, because `as` yields null for
            // any other type and GetSubData would then throw. Make4Upload routes only codes 1010,
            // 1011 and 1012 here. With any other code btTemp stays null, and btTemp.Length below
            // throws.
            GaltaVia.Data.Structure.VersionInfo info = sendData as GaltaVia.Data.Structure.VersionInfo;
            switch (info.GetSubData())
            {
                case 1011:
                    btTemp = GaltaVia.Language.GetBufferAsCodePage("I00A07", nLanguage);
                    break;
                case 1010:
                    btTemp = GaltaVia.Language.GetBufferAsCodePage("I00A06", nLanguage);
                    break;
                case 1012:
                    btTemp = GaltaVia.Language.GetBufferAsCodePage("I00A08", nLanguage);
                    break;
            }
            abyResult = new byte[nLength = (btTemp.Length + 1)];
            Buffer.BlockCopy(btTemp, 0, abyResult, nBufferCount, btTemp.Length);
            nBufferCount += btTemp.Length;
            abyResult[nBufferCount] = (byte)CODE.LF;
            nBufferCount++;

            if ((abyResult != null) && (abyResult.Length > 0))
            {
                nResult = (int)ErrorInfo.CONNECTED;
            }
            else
            {
                nResult = (int)ErrorInfo.CONNECT_ERROR;
            }

            return abyResult;
        }

        /// <summary>
        /// Routes on the sub-data code of the outgoing item. Code 17 and code 90 each have their
        /// own format. Codes 3000, 5000, 5200, 5210, 5500, 6000 and 7200 share the text command,
        /// and 100 and 5010 share the checksummed binary frame. Codes 1010 to 1012 use the
        /// remaining-data query. Any unlisted code returns null and leaves nResult unchanged.
        /// Interprete4Upload uses the same table on the reply side, so a new code must be added to
        /// both switches.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] abyResult = null;

            int nSubData = sendData.GetSubData();
            switch (nSubData)
            {
                case 17://LP17
                    abyResult = Make4UploadToLP17(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 90://POSCALE
                    abyResult = Make4UploadToPOSCALE(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 3000://CL3
                case 5000://CL5000
                case 5200://CL5200
                case 5210://CL5210
                case 5500://CL5500
                case 6000://CL6000
                case 7200://CL7200
                    abyResult = Make4UploadToCL5K(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 100://CL5000J
                case 5010://CL5000J
                    abyResult = Make4UploadToCL5KJ(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 1010:
                case 1011:
                case 1012:
                    abyResult = Make4UploadRemainData(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }
            return abyResult;
        }

        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            return null;
        }

        /// <summary>
        /// Returns null until CheckRecvPacket reports a complete frame. Until then nResult holds
        /// its status: RECVING_CONTINUE while more bytes are needed, or CONNECT_ERROR after an
        /// overflow or a bad lead byte. Once the frame is complete, nResult is CONNECTED and a
        /// parser is chosen.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4Upload(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData dataResult = null;

            ushort nScaleModel = 0;
            nResult = CheckRecvPacket(btRecvBuffer, nRecvSize, ref scaleConnect, out nScaleModel);

            if (nResult != (int)ErrorInfo.CONNECTED) return dataResult;

            // Dispatch goes first by what was sent, using the sub-data code of the first item in
            // BackupSendData. That item must therefore still be the request this reply answers.
            int nSubData = 0;
            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nSubData = (scaleConnect as Ethernet.Client).BackupSendData.arrData[0].GetSubData();
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nSubData = (scaleConnect as Serial.Port).BackupSendData.arrData[0].GetSubData();
            }

            // A code of zero or less falls back to the model that CheckRecvPacket detected from
            // the reply header. That is 5000 for "W8" and 17 for a text "WV" or an 'N', any byte,
            // CR reply. A binary "WV" frame gives its model field, and "PO" gives 90. The fallback
            // switch has no case for 1010 to 1012, so remaining-data replies are parsed only when
            // the sent code names them.
            if (nSubData > 0)
            {
                switch (nSubData)
                {
                    case 3000://CL3
                    case 5000://CL5000
                    case 5200://CL5200
                    case 5210://CL5210
                    case 5500://CL5500
                    case 6000://CL6000
                    case 7200://CL7200
                        dataResult = Interprete4UploadFromCL5K(nLanguage, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                    case 17://LP17
                        dataResult = Interprete4UploadFromLP17(nLanguage, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                    case 100://CL5000J
                    case 5010://CL5000J
                        dataResult = Interprete4UploadFromCL5KJ(nLanguage, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                    case 90://POSCALE
                        dataResult = Interprete4UploadFromPOSCALE(nLanguage, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                    case 1010:
                    case 1011:
                    case 1012:
                        dataResult = Interprete4UploadRemainData(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                }
            }
            else
            {
                switch (nScaleModel)
                {
                    case 3000://CL3
                    case 5000://CL5000
                    case 5200://CL5200
                    case 5210://CL5210
                    case 5500://CL5500
                    case 6000://CL6000
                    case 7200://CL7200
                        dataResult = Interprete4UploadFromCL5K(nLanguage, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                    case 17://LP17
                        dataResult = Interprete4UploadFromLP17(nLanguage, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                    case 100://CL5000J
                    case 5010://CL5000J
                        dataResult = Interprete4UploadFromCL5KJ(nLanguage, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                    case 90://POSCALE
                        dataResult = Interprete4UploadFromPOSCALE(nLanguage, ref scaleConnect, ref nResult, ref nCommState);
                        break;
                }
            }

            return dataResult;
        }

        /// <summary>
        /// Converts one ASCII hex digit to its value by formatting the byte as a character and
        /// parsing it in base 16. For example, 'F' gives 15 and 'a' gives 10. A byte that is not a
        /// hex digit makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public static int Char2HexInt(byte cc)
        {
            return Convert.ToInt32(String.Format("{0}", (char)cc), 16);
        }

        /// <summary>
        /// Reads the string two characters at a time, parses each pair as a decimal number,
        /// subtracts 30 and appends the result as text. Pairs 30 to 39 thus become the digits 0 to
        /// 9: "3235" splits into "32" and "35", giving "25". A trailing odd character is dropped,
        /// and a non-numeric pair throws FormatException.
        /// </summary>
        public static string HexStrToIntStr(string strHex)
        {
            int nChar = 0;
            string strTemp = "";
            string strRes = "";

            for (int nLoop = 0; nLoop < strHex.Length; nLoop++)
            {
                nChar++;
                strTemp += strHex.Substring(nLoop, 1);
                if (nChar == 2)
                {
                    strRes += (Convert.ToInt32(strTemp) - 30);
                    nChar = 0;
                    strTemp = "";
                }
            }

            return strRes;
        }

        /// <summary>
        /// Reads the connection's accumulated buffer, which CheckRecvPacket has already shifted so
        /// the frame starts at index 0. nResult is always set to CONNECTED. nCommState is SUCCESS
        /// whenever byte 0 is 'W', and -97 otherwise.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4UploadFromLP17(int nLanguage, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.VersionInfo dataResult = new GaltaVia.Data.Structure.VersionInfo();

            byte[] btTemp = null;
            string strTemp = "";
            string strCurScaleVersion = "";
            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nRecvSize = (scaleConnect as Ethernet.Client).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nRecvSize = (scaleConnect as Serial.Port).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Serial.Port).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                strCurScaleVersion = (scaleConnect as Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                strCurScaleVersion = (scaleConnect as Serial.Port).ScaleInfo.GetVersion();
            }

            int nOffset = 0;
            int nSize = 0;
            string strNation = Zaldetor.VERSION.GetNation(strCurScaleVersion);
            int nDataVer = Zaldetor.VERSION.GetIntDataVer(strCurScaleVersion);
            int nMainVer = Zaldetor.VERSION.GetIntMainVer(strCurScaleVersion);

            int nLoop = 0;
            if (btRecvBuffer[nLoop] == (byte)'W')
            {
                // A 'W' reply of 16 bytes or fewer skips field parsing but still reports SUCCESS,
                // returning the record with only its defaults. The fields read are: model in hex
                // at offsets 2–3, four bytes stepped over at 4–7, nation at 8–10, single bytes at
                // 11, 12 and 13, and main version in hex at 14–16. That is 17 bytes in all.
                if (nRecvSize > 16)
                {
                    dataResult.nNo = 1;
                    dataResult.strName = "WV";
                    dataResult.nScaleId = 0;
                    dataResult.nScaleClass = 1;
                    // This default model is replaced by the two hex digits at offsets 2–3; for
                    // example, "11" gives 17.
                    dataResult.nScaleModel = 17;
                    dataResult.nScaleType = 1;

                    nOffset = 2;
                    nSize = 2;
                    btTemp = new byte[nSize];
                    System.Buffer.BlockCopy(btRecvBuffer, nOffset, btTemp, 0, nSize);
                    strTemp = GaltaVia.Language.GetStringOfBuffer(btTemp);
                    dataResult.nScaleModel = Convert.ToUInt16(strTemp, 16);
                    nOffset += nSize;

                    nSize = 4;
                    btTemp = new byte[nSize];
                    System.Buffer.BlockCopy(btRecvBuffer, nOffset, btTemp, 0, nSize);
                    strTemp = GaltaVia.Language.GetStringOfBuffer(btTemp);
                    nOffset += nSize;

                    nSize = 3;
                    btTemp = new byte[nSize];
                    System.Buffer.BlockCopy(btRecvBuffer, nOffset, btTemp, 0, nSize);
                    strTemp = GaltaVia.Language.GetStringOfBuffer(btTemp);
                    // Only these two three-letter codes set nNation. Any other text is kept in
                    // strNation, and nNation keeps its default.
                    if (strTemp == "KOR")
                        dataResult.nNation = 1;
                    else if (strTemp == "CHN")
                        dataResult.nNation = 156;
                    else
                        dataResult.strNation = strTemp;
                    nOffset += nSize;

                    nSize = 1;
                    // The bytes at offsets 11 and 12 only advance nOffset. The data version at
                    // offset 13 is stored as the raw byte value, not as a parsed character.
                    byte btSubVer = btRecvBuffer[nOffset];
                    nOffset += nSize;

                    nSize = 1;
                    byte btVer = btRecvBuffer[nOffset];
                    nOffset += nSize;

                    nSize = 1;
                    dataResult.nDataVer = btRecvBuffer[nOffset];
                    nOffset += nSize;

                    nSize = 3;
                    btTemp = new byte[nSize];
                    System.Buffer.BlockCopy(btRecvBuffer, nOffset, btTemp, 0, nSize);
                    strTemp = GaltaVia.Language.GetStringOfBuffer(btTemp);
                    // Three hex characters give the main version; for example, "0FA" gives 250.
                    dataResult.nMainVer = Convert.ToUInt16(strTemp, 16);
                    nOffset += nSize;
                }

                nCommState = (int)CommInfo.SUCCESS;
            }
            else
            {
                nCommState = -97;
            }

            nResult = (int)ErrorInfo.CONNECTED;
            return dataResult;
        }

        /// <summary>
        /// Parses a text reply made of key=value tokens, each ended by '.', with a state machine
        /// that reads one byte at a time. The reply is accepted only when bytes 0–1 are "W8";
        /// otherwise nCommState is -97. nResult is CONNECTED in both cases.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4UploadFromCL5K(int nLanguage, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.VersionInfo dataResult = new GaltaVia.Data.Structure.VersionInfo();

            string strData = "";
            string strCurScaleVersion = "";

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nRecvSize = (scaleConnect as Ethernet.Client).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nRecvSize = (scaleConnect as Serial.Port).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Serial.Port).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                strCurScaleVersion = (scaleConnect as Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                strCurScaleVersion = (scaleConnect as Serial.Port).ScaleInfo.GetVersion();
            }

            int nSign = 1;
            int nValue = 0;
            int nHexa = 0;
            string strNation = Zaldetor.VERSION.GetNation(strCurScaleVersion);
            int nDataVer = Zaldetor.VERSION.GetIntDataVer(strCurScaleVersion);
            int nMainVer = Zaldetor.VERSION.GetIntMainVer(strCurScaleVersion);

            byte ch;
            int nLoop = 0;
            int nState = 0;
            string strModel = "";

            if ((btRecvBuffer[0] == (byte)'W') && (btRecvBuffer[1] == (byte)'8'))
            {
                // This model value stands unless an M token maps to another one below.
                dataResult.nScaleModel = 5000;

                // nRecvSize is the connection's m_nRecvCurSize, so the whole accumulated frame is
                // scanned, including any bytes past the expected length.
                for (; nLoop < nRecvSize; nLoop++)
                {
                    ch = btRecvBuffer[nLoop];
                    switch (nState)
                    {
                        // A new key resets the value and sign. The keys are '^' for scale id, 'L'
                        // for a hex length up to ':', 'V' for main version, 'C' for nation, 'S'
                        // for sub version, 'W' for data version, 'M' for model text, and 'D',
                        // which is skipped up to ':'. Any other byte goes to state 1, which
                        // discards input until the next '.'. The leading "W8" is consumed this
                        // way: 'W' enters state 50, and '8' is not '=', so the state returns to 0.
                        case 0:
                            nValue = 0;
                            nSign = 1;
                            switch ((char)ch)
                            {
                                case '^': nState = 100; break;
                                case 'L': nState = 10; break;
                                case 'V': nState = 20; break;
                                case 'C': nState = 30; break;
                                case 'S': nState = 40; break;
                                case 'W': nState = 50; break;
                                case 'M': nState = 60; break;
                                case 'D': nState = 70; break;
                                default: nState = 1; break;
                            }
                            break;
                        case 1:
                            if (ch == '.') nState = 0;
                            break;
                        // The 'L' digits only build up in nHexa, and no result field is set from
                        // them. CheckRecvPacket reads the same 'L' field as the frame length.
                        case 10:
                            if (ch == ':') nState = 0;
                            else
                            {
                                nHexa = (nHexa << 4);
                                nHexa |= Char2HexInt(ch);
                            }
                            break;
                        // Each value key must be followed directly by '='. Otherwise the key is
                        // abandoned, and the byte after it is read as a new key.
                        case 20:
                            if (ch == '=') nState = 21;
                            else nState = 0;
                            break;
                        case 30:
                            if (ch == '=') nState = 31;
                            else nState = 0;
                            break;
                        case 40:
                            if (ch == '=') nState = 41;
                            else nState = 0;
                            break;
                        case 50:
                            if (ch == '=') nState = 51;
                            else nState = 0;
                            break;
                        case 60:
                            if (ch == '=') nState = 61;
                            else nState = 0;
                            break;
                        case 100:
                            if (ch == '=') nState = 101;
                            else nState = 0;
                            break;
                        case 70:
                            if (ch == ':') nState = 0;
                            break;
                        case 21:
                        case 31:
                        case 41:
                        case 51:
                        case 101:
                            // Digits build up in decimal, '-' sets a negative sign and '.' commits
                            // the value. For example, "V=3235." gives nValue 3235, which
                            // HexStrToIntStr turns into "25", so nMainVer becomes 25. Sub version
                            // and data version take the same conversion.
                            if (ch == '.')
                            {
                                nValue *= nSign;
                                switch (nState)
                                {
                                    case 101://DDS3
                                        // The scale id and nation are stored as the plain decimal
                                        // value, cast to uint.
                                        dataResult.nScaleId = (uint)nValue;
                                        break;
                                    case 21://Main Version
                                        strData = String.Format("{0}", nValue);
                                        dataResult.nMainVer = Convert.ToUInt32(HexStrToIntStr(strData));
                                        break;
                                    case 31://Nation
                                        dataResult.nNation = (uint)nValue;
                                        break;
                                    case 41:
                                        strData = String.Format("{0}", nValue);
                                        dataResult.nSubVer = Convert.ToUInt32(HexStrToIntStr(strData));
                                        break;
                                    case 51://Data Ver
                                        strData = String.Format("{0}", nValue);
                                        dataResult.nDataVer = Convert.ToUInt32(HexStrToIntStr(strData));
                                        break;
                                }
                                nState = 0;
                            }
                            else if (ch == '-') nSign = -1;
                            else
                            {
                                nValue *= 10;
                                nValue += (ch - '0');
                            }
                            break;
                        // Model text builds up until '.'. The mapping reads nMainVer, so the V
                        // token must come before M for its version tests to apply. "CL" gives 5500
                        // above version 250 and 5000 otherwise; "C5" gives 5210 above 300 and 5500
                        // otherwise. Unmatched text keeps the current nScaleModel.
                        case 61://MODEL
                            if (ch == '.')
                            {
                                if (strModel == "CL")
                                {
                                    if (dataResult.nMainVer > 250) dataResult.nScaleModel = 5500;
                                    else dataResult.nScaleModel = 5000;
                                }
                                else if (strModel == "LN")
                                    dataResult.nScaleModel = 210;
                                else if (strModel == "7000")
                                    dataResult.nScaleModel = 7000;
                                else if (strModel == "CA")
                                    dataResult.nScaleModel = 3000;
                                else if (strModel == "C3")
                                    dataResult.nScaleModel = 3500;
                                else if (strModel == "C4")
                                    dataResult.nScaleModel = 5200;
                                else if (strModel == "C5")
                                {
                                    if (dataResult.nMainVer > 300) dataResult.nScaleModel = 5210;
                                    else dataResult.nScaleModel = 5500;
                                }
                                else if (strModel == "CN" || strModel == "C6")
                                    dataResult.nScaleModel = 6000;
                                else if (strModel == "C7")
                                    dataResult.nScaleModel = 7200;

                                nState = 0;
                            }
                            else strModel += Convert.ToChar(ch);
                            break;
                    }
                }

                // SUCCESS is set after the scan whatever tokens were found; fields with no token
                // keep their defaults.
                nCommState = (int)CommInfo.SUCCESS;
            }
            else
            {
                nCommState = -97;
            }
            nResult = (int)ErrorInfo.CONNECTED;
            return dataResult;
        }

        /// <summary>
        /// Parses a binary reply. A reply starting with 'W' is checksum-verified and then read as
        /// fixed fields. Any other lead is treated as a status reply whose response code is mapped
        /// to nCommState. nResult is CONNECTED in both cases.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4UploadFromCL5KJ(int nLanguage, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.VersionInfo dataResult = new GaltaVia.Data.Structure.VersionInfo();

            byte bChecksum = 0;
            byte[] btTemp = null;
            byte[] btRecvBuffer = null;
            int nRecvSize = 0;
            int nIndex = 0;

            int nNationCode = 0;
            uint nKey;

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nRecvSize = (scaleConnect as Ethernet.Client).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nRecvSize = (scaleConnect as Serial.Port).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Serial.Port).m_arrRecvBuffer;
            }

            if (btRecvBuffer[nIndex] == 'W')
            {
                // nRecvSize is the whole accumulated frame. The BCC covers indices 2 to
                // nRecvSize-3 and is compared with the byte at nRecvSize-2; the last byte is the
                // terminator. For a 30-byte reply, the sum runs over bytes 2–27 and is checked
                // against byte 28.
                if (nRecvSize > 0)
                {
                    // Check the checksum
                    bChecksum = CHECKSUM.GetBccSum(btRecvBuffer, 2, (nRecvSize - 4));

                    // A packet is a good.
                    if ((btRecvBuffer[nRecvSize - 2] & 0xFF) == bChecksum)
                    {
                        dataResult.nNo = 1;

                        // Fields sit at fixed offsets: 10 class, 11–12 model, 13 type, 14–15 id,
                        // 16–17 main version, 18–19 sub version, 20–21 data version, 22–23 name,
                        // 24–25 nation. BitConverter reads the 16-bit fields in host byte order.
                        nIndex = 10;
                        dataResult.nScaleClass = btRecvBuffer[nIndex]; // Scale Class (Type800 or Micro)
                        nIndex++;

                        dataResult.nScaleModel = BitConverter.ToUInt16(btRecvBuffer, nIndex); // Scale Model (900 or 808)
                        nIndex += 2;

                        dataResult.nScaleType = btRecvBuffer[nIndex]; // standard or legal/none (1 or 2)
                        nIndex++;

                        dataResult.nScaleId = BitConverter.ToUInt16(btRecvBuffer, nIndex); // DDS3 Industrial (2250 or 2260)
                        nIndex += 2;

                        // A main version below 20 is multiplied by ten on the next line, so 12
                        // becomes 120; values of 20 and above are kept as they are.
                        dataResult.nMainVer = BitConverter.ToUInt16(btRecvBuffer, nIndex); // Main Version
                        if (dataResult.nMainVer < 20) dataResult.nMainVer *= 10;//Main Version Conversion
                        nIndex += 2;

                        dataResult.nSubVer = BitConverter.ToUInt16(btRecvBuffer, nIndex); // Sub Version
                        nIndex += 2;

                        dataResult.nDataVer = BitConverter.ToUInt16(btRecvBuffer, nIndex); // Data Version
                        nIndex += 2;

                        btTemp = new byte[2];
                        Array.Copy(btRecvBuffer, nIndex, btTemp, 0, 2);
                        // The two-byte name is decoded with nLanguage's code page and stripped of
                        // NUL padding.
                        dataResult.strName = GaltaVia.Language.GetStringOfBuffer(btTemp, nLanguage).Trim(new char[] { '\0' });
                        nIndex += 2;

                        // The nation pair at offsets 24–25 is read only when strReserve and
                        // strNation are both empty on the new record.
                        if (String.IsNullOrEmpty(dataResult.strReserve) && String.IsNullOrEmpty(dataResult.strNation))
                        {
                            btTemp = new byte[2];
                            Array.Copy(btRecvBuffer, nIndex, btTemp, 0, 2);
                            dataResult.strNation = GaltaVia.Language.GetStringOfBuffer(btTemp, nLanguage);
                            nIndex += 2;
                        }

                        // Only the codes present in m_dicScaleNationNo set nNation. Other codes
                        // keep their text in strNation and leave nNation at its default.
                        if (!String.IsNullOrEmpty(dataResult.strNation))
                        {
                            if (m_dicScaleNationNo.ContainsKey(dataResult.strNation) && m_dicScaleNationNo.TryGetValue(dataResult.strNation, out nKey))
                            {
                                dataResult.nNation = nKey;
                            }
                        }
                        nCommState = (int)CommInfo.SUCCESS;
                    }
                    else
                    {
                        // On a checksum mismatch the record is returned with nNo set to 0 and
                        // nCommState set to -97.
                        nCommState = -97;
                        dataResult.nNo = 0;
                    }
                }
                else { nCommState = -98; dataResult.nNo = 0; }
                nResult = (int)ErrorInfo.CONNECTED;
            }
            else
            {
                // For a status reply, byte 14 holds the response code when the 16-bit value at
                // offset 7 equals 5; otherwise the code is set to -84. MAIN_EXIST and
                // SUBSERVICE_NONSUPPORT are translated to their RespSubInfo values, 0xFE becomes
                // DISCONNECTED, and any other code is passed through as nCommState.
                int res;
                if (BitConverter.ToUInt16(btRecvBuffer, 7) == 5)
                {
                    res = (btRecvBuffer[14]);
                }
                else
                {
                    res = -84;
                }

                switch (res)
                {
                    case (int)RespMainInfo.MAIN_EXIST:
                        nCommState = (int)RespSubInfo.MAIN_NOT_MOUNTED;
                        break;
                    case (int)RespMainInfo.SUBSERVICE_NONSUPPORT:
                        nCommState = (int)RespSubInfo.SUBSERVICE_SUPPORT_NONE;
                        break;
                    case 0xFE://Service Disconnect
                        nCommState = (int)CommInfo.DISCONNECTED;
                        break;
                    default:
                        nCommState = res;
                        break;
                }

                // Class and model are zeroed so that callers can tell a status reply from a
                // version record.
                dataResult.nScaleClass = 0;
                dataResult.nScaleModel = 0;
                nResult = (int)ErrorInfo.CONNECTED;
            }

            return dataResult;
        }

        /// <summary>
        /// Accepts a reply whose bytes 0–1 are "PO" and fills fixed identity fields. Only the main
        /// version comes from the frame: three hex characters at offsets 13–15, so "0A3" gives 163.
        /// CheckRecvPacket waits for 20 bytes before this parser runs, so these offsets are already
        /// held.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4UploadFromPOSCALE(int nLanguage, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.VersionInfo dataResult = new GaltaVia.Data.Structure.VersionInfo();

            byte[] btTemp = null;
            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            string strTemp = "";
            string strCurScaleVersion = "";

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nRecvSize = (scaleConnect as Ethernet.Client).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nRecvSize = (scaleConnect as Serial.Port).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Serial.Port).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                strCurScaleVersion = (scaleConnect as Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                strCurScaleVersion = (scaleConnect as Serial.Port).ScaleInfo.GetVersion();
            }

            int nOffset = 0;
            int nSize = 0;
            string strNation = Zaldetor.VERSION.GetNation(strCurScaleVersion);
            int nDataVer = Zaldetor.VERSION.GetIntDataVer(strCurScaleVersion);
            int nMainVer = Zaldetor.VERSION.GetIntMainVer(strCurScaleVersion);

            int nLoop = 0;
            if ((btRecvBuffer[nLoop] == (byte)'P') && (btRecvBuffer[nLoop + 1] == (byte)'O'))
            {
                dataResult.nNo = 1;
                dataResult.strName = "R88:O01";
                dataResult.nScaleId = 0;
                dataResult.nScaleClass = 1;
                dataResult.nScaleModel = 90;
                dataResult.nScaleType = 2;

                nOffset = 13;
                nSize = 3;
                btTemp = new byte[nSize];
                System.Buffer.BlockCopy(btRecvBuffer, nOffset, btTemp, 0, nSize);
                strTemp = GaltaVia.Language.GetStringOfBuffer(btTemp);
                dataResult.nMainVer = Convert.ToUInt16(strTemp, 16);
                nOffset += nSize;

                // Sub version, data version and reserve are set to empty values, because this
                // reply carries only a main version.
                dataResult.nSubVer = 0;
                dataResult.nDataVer = 0;
                dataResult.strReserve = "";

                nCommState = (int)CommInfo.SUCCESS;
            }
            else
            {
                nCommState = -97;
            }

            nResult = (int)ErrorInfo.CONNECTED;
            return dataResult;
        }

        /// <summary>
        /// Reads the connection's accumulated buffer and size (m_arrRecvBuffer, m_nRecvCurSize)
        /// rather than btNowBuffer. The reply must start with "I0". Because 'I' is not a known key,
        /// the first token up to '.' is discarded.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4UploadRemainData(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.VersionInfo dataResult = new GaltaVia.Data.Structure.VersionInfo();

            string strData = "";
            string strCurScaleVersion = "";

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nRecvSize = (scaleConnect as Ethernet.Client).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nRecvSize = (scaleConnect as Serial.Port).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Serial.Port).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                strCurScaleVersion = (scaleConnect as Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                strCurScaleVersion = (scaleConnect as Serial.Port).ScaleInfo.GetVersion();
            }

            byte ch;
            int nLoop = 0;
            int nState = 0;
            string strNation = Zaldetor.VERSION.GetNation(strCurScaleVersion);
            int nDataVer = Zaldetor.VERSION.GetIntDataVer(strCurScaleVersion);
            int nMainVer = Zaldetor.VERSION.GetIntMainVer(strCurScaleVersion);

            if ((btRecvBuffer[0] == (byte)'I') && (btRecvBuffer[1] == (byte)'0'))
            {
                for (; nLoop < nRecvSize; nLoop++)
                {
                    ch = btRecvBuffer[nLoop];
                    switch (nState)
                    {
                        // 'V' selects the count and lower-case 'c' selects the type. Any other key
                        // is skipped up to '.'.
                        case 0:
                            switch ((char)ch)
                            {
                                case 'V': nState = 20; break;
                                case 'c': nState = 10; break;
                                default: nState = 1; break;
                            }
                            break;
                        case 1:
                            if (ch == '.') nState = 0;
                            break;
                        // '=' clears the field and each following hex digit shifts it left by four
                        // bits. "c=07." gives type 7, and "V=1A." gives a count of 26. A byte that
                        // is not a hex digit makes Char2HexInt throw.
                        case 10:
                            if (ch == '.') nState = 0;
                            else if (ch == '=') dataResult.nRemainType = 0;
                            else
                            {
                                dataResult.nRemainType = (dataResult.nRemainType << 4);
                                dataResult.nRemainType |= (uint)Char2HexInt(ch);
                            }
                            break;
                        case 20:
                            if (ch == '.') nState = 0;
                            else if (ch == '=') dataResult.nRemainCt = 0;
                            else
                            {
                                dataResult.nRemainCt = (dataResult.nRemainCt << 4);
                                dataResult.nRemainCt |= (uint)Char2HexInt(ch);
                            }
                            break;
                    }
                }
                dataResult.nNo = 1;
                dataResult.strName = "I00:O01";

                // Types 6, 7 and 8 map back to sub-data codes 1010, 1011 and 1012, the codes
                // Make4UploadRemainData sent. Any other type leaves the sub data unset.
                switch (dataResult.nRemainType)
                {
                    case 6:
                        dataResult.SetSubData(1010);
                        break;
                    case 7:
                        dataResult.SetSubData(1011);
                        break;
                    case 8:
                        dataResult.SetSubData(1012);
                        break;
                }

                nCommState = (int)CommInfo.SUCCESS;
            }
            else
            {
                nCommState = -97;
            }

            nResult = (int)ErrorInfo.CONNECTED;
            return dataResult;
        }

        #region Private Area

        /// <summary>
        /// Appends a new chunk to the connection's receive buffer and finds the frame start. It
        /// records the detected model and works out the expected frame length, then writes
        /// m_nRecvCurSize and m_nRecvExpectSize back to the connection. It returns RECVING_CONTINUE
        /// while the frame is incomplete, CONNECT_ERROR after a full reset, and CONNECTED once the
        /// bytes held reach a positive expected size.
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, out ushort nScaleModel)
        {
            int nReturn = (int)ErrorInfo.RECVING_CONTINUE;

            int nCurSize = 0;
            int nExpectSize = 0;
            int nWorkType = 0;

            byte[] btCurRecvBuffer = null;
            byte[] btNewRecvBuffer = null;

            nScaleModel = 0;

            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                nCurSize = (scaleConnect as Ethernet.Client).m_nRecvCurSize;
                nExpectSize = (scaleConnect as Ethernet.Client).m_nRecvExpectSize;
                nWorkType = (scaleConnect as Ethernet.Client).WorkType;
                btCurRecvBuffer = (scaleConnect as Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                nCurSize = (scaleConnect as Serial.Port).m_nRecvCurSize;
                nExpectSize = (scaleConnect as Serial.Port).m_nRecvExpectSize;
                nWorkType = (scaleConnect as Serial.Port).WorkType;
                btCurRecvBuffer = (scaleConnect as Serial.Port).m_arrRecvBuffer;
            }

            // The chunk must fit in the passed buffer and, together with the bytes already held,
            // in the connection buffer. Otherwise all state is cleared so the next reply starts
            // fresh. For example, a 1024-byte buffer holding 1000 bytes that receives 30 more is
            // reset.
            if ((nRecvSize > 0) && ((nRecvSize > btRecvBuffer.Length)
                || (((nCurSize > 0) ? nCurSize : 0) + nRecvSize > btCurRecvBuffer.Length)))
            {
                Array.Clear(btCurRecvBuffer, 0, btCurRecvBuffer.Length);
                if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
                {
                    (scaleConnect as Ethernet.Client).m_nRecvCurSize = 0;
                    (scaleConnect as Ethernet.Client).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
                {
                    (scaleConnect as Serial.Port).m_nRecvCurSize = 0;
                    (scaleConnect as Serial.Port).m_nRecvExpectSize = 0;
                }

                return (int)ErrorInfo.CONNECT_ERROR;
            }

            // With bytes already held, the chunk is appended at nCurSize. With none, the buffer is
            // cleared first so no stale bytes remain past the new data. An empty chunk returns
            // before any state changes.
            if ((nCurSize > 0) && (nRecvSize > 0))
            {
                Array.Copy(btRecvBuffer, 0, btCurRecvBuffer, nCurSize, nRecvSize);
                nCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(btCurRecvBuffer, 0, btCurRecvBuffer.Length);
                Array.Copy(btRecvBuffer, 0, btCurRecvBuffer, 0, nRecvSize);
                nCurSize = nRecvSize;
            }
            else
            {
                return nReturn;
            }

            // This scratch array is used to shift a found frame down to index 0.
            btNewRecvBuffer = new byte[btCurRecvBuffer.Length];

            // The new size is stored before the frame checks, which may overwrite it again below.
            if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
            {
                (scaleConnect as Ethernet.Client).m_nRecvCurSize = nCurSize;
            }
            else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
            {
                (scaleConnect as Serial.Port).m_nRecvCurSize = nCurSize;
            }

            // Framing and completeness checks run only for work types 2000 to 2002. For any other
            // work type the bytes are kept, and RECVING_CONTINUE is returned.
            if ((nWorkType >= 2000) && (nWorkType <= 2002))
            {
                // Since the first chunk is copied to index 0, this checks the lead byte of the
                // accumulated data. Anything other than 'W', 'R', 'P' or 'N' clears all state.
                if ((btCurRecvBuffer[0] != (byte)('W')) && (btCurRecvBuffer[0] != (byte)('R'))
                    && (btCurRecvBuffer[0] != (byte)('P')) && (btCurRecvBuffer[0] != (byte)('N')))
                {
                    Array.Clear(btCurRecvBuffer, 0, btCurRecvBuffer.Length);
                    if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
                    {
                        (scaleConnect as Ethernet.Client).m_nRecvCurSize = 0;
                        (scaleConnect as Ethernet.Client).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
                    {
                        (scaleConnect as Serial.Port).m_nRecvCurSize = 0;
                        (scaleConnect as Serial.Port).m_nRecvExpectSize = 0;
                    }

                    return (int)ErrorInfo.CONNECT_ERROR;
                }

                int nIndex = 0;
                int nCurRemainSize = 0;
                int nModel = 0;
                int nXModel = 0;

                // Scans for the first byte that can start a frame and classifies it. For "WV",
                // "W8" and "PO" the frame is shifted to index 0 and the scan stops, so the parsers
                // can read it from offset 0.
                for (nIndex = 0; nIndex < nCurSize; nIndex++)
                {
                    if ((btCurRecvBuffer[nIndex] == (byte)'W') || (btCurRecvBuffer[nIndex] == (byte)'N')
                        || (btCurRecvBuffer[nIndex] == (byte)'R') || (btCurRecvBuffer[nIndex] == (byte)'P'))
                    {
                        nCurRemainSize = (nCurSize - nIndex);
                        if (nCurRemainSize >= 2)
                        {
                            // For "WV", a byte at offset 6 that is not ',' (0x2C) marks the text
                            // reply, giving model 17 with nXModel 1. A ',' marks the binary frame,
                            // whose model is the 16-bit value at offset 11.
                            if ((btCurRecvBuffer[nIndex] == (byte)'W') && (btCurRecvBuffer[nIndex + 1] == (byte)'V'))
                            {
                                // The bounds test keeps ToUInt16 at offset 11 inside the buffer.
                                // With fewer than six bytes held the model stays 0, but the frame
                                // is still shifted.
                                if ((nCurRemainSize >= 6) && (nIndex + 12 < btCurRecvBuffer.Length))
                                {
                                    if (btCurRecvBuffer[nIndex + 6] != 0x2C)
                                    {
                                        nModel = 17;
                                        nXModel = 1;
                                    }
                                    else
                                    {
                                        nModel = BitConverter.ToUInt16(btCurRecvBuffer, nIndex + 11);
                                    }
                                }
                                Array.Copy(btCurRecvBuffer, nIndex, btNewRecvBuffer, 0, nCurRemainSize);
                                Array.Clear(btCurRecvBuffer, 0, btCurRecvBuffer.Length);
                                Array.Copy(btNewRecvBuffer, 0, btCurRecvBuffer, 0, nCurRemainSize);
                                nCurSize = nCurRemainSize;
                                break;
                            }
                            else if ((btCurRecvBuffer[nIndex] == (byte)'W') && (btCurRecvBuffer[nIndex + 1] == (byte)'8'))
                            {
                                nModel = 5000;
                                Array.Copy(btCurRecvBuffer, nIndex, btNewRecvBuffer, 0, nCurRemainSize);
                                Array.Clear(btCurRecvBuffer, 0, btCurRecvBuffer.Length);
                                Array.Copy(btNewRecvBuffer, 0, btCurRecvBuffer, 0, nCurRemainSize);
                                nCurSize = nCurRemainSize;
                                break;
                            }
                            else if (btCurRecvBuffer[nIndex] == (byte)'N')
                            {
                                // An 'N' counts only when a CR follows one byte later; this gives
                                // model 17 with nXModel 2. The buffer is not shifted, and scanning
                                // continues.
                                if (nCurRemainSize < 3) continue;
                                if (btCurRecvBuffer[nIndex + 2] != (byte)CODE.CR) continue;
                                nModel = 17;
                                nXModel = 2;
                            }
                            else if ((btCurRecvBuffer[nIndex] == (byte)'P') && (btCurRecvBuffer[nIndex + 1] == (byte)'O'))
                            {
                                nModel = 90;
                                Array.Copy(btCurRecvBuffer, nIndex, btNewRecvBuffer, 0, nCurRemainSize);
                                Array.Clear(btCurRecvBuffer, 0, btCurRecvBuffer.Length);
                                Array.Copy(btNewRecvBuffer, 0, btCurRecvBuffer, 0, nCurRemainSize);
                                nCurSize = nCurRemainSize;
                                break;
                            }
                            else
                            {
                                // An 'R', a 'P' not followed by 'O', or a 'W' followed by anything
                                // else is not a frame start, so the scan moves on.
                                continue;
                            }
                        }
                        else
                        {
                            // A candidate byte at the last position is moved to index 0 and kept
                            // as a one-byte partial frame, to be completed by the next chunk.
                            Array.Copy(btCurRecvBuffer, nIndex, btNewRecvBuffer, 0, nCurRemainSize);
                            Array.Clear(btCurRecvBuffer, 0, btCurRecvBuffer.Length);
                            Array.Copy(btNewRecvBuffer, 0, btCurRecvBuffer, 0, nCurRemainSize);
                            nCurSize = nCurRemainSize;
                        }
                    }
                    else
                    {
                        // Reaching the last byte without a frame start discards everything, unless
                        // a text reply with nXModel 1 was found earlier.
                        if (nIndex == (nCurSize - 1))
                        {
                            if (nXModel == 0)
                            {
                                Array.Clear(btCurRecvBuffer, 0, btCurRecvBuffer.Length);
                                nCurSize = 0;
                            }
                        }
                    }
                }
                if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
                {
                    (scaleConnect as Ethernet.Client).m_nRecvCurSize = nCurSize;
                }
                else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
                {
                    (scaleConnect as Serial.Port).m_nRecvCurSize = nCurSize;
                }

                // The model is 0 when no header was recognised.
                nScaleModel = (ushort)nModel;

                switch (nScaleModel)
                {
                    case 3000:
                    case 3500:
                    case 5000:
                    case 5200:
                    case 5210:
                    case 5500:
                    case 6000:
                        // For text replies longer than 18 bytes, the first 'L' followed by four
                        // bytes gives the frame length in hex. For example, "L0040" means 64
                        // bytes.
                        if (nCurSize > 18)
                        {
                            for (nIndex = 0; nIndex < nCurSize; nIndex++)
                            {
                                if ((btCurRecvBuffer[nIndex] == (byte)'L') && (nIndex + 1 + 4 <= nCurSize))
                                {
                                    nIndex++;
                                    byte[] btTemp = new byte[4];
                                    System.Buffer.BlockCopy(btCurRecvBuffer, nIndex, btTemp, 0, 4);
                                    nExpectSize = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTemp), 16);
                                    break;
                                }
                            }
                        }
                        break;
                    // For a binary frame, the length is the 16-bit value at offset 7 plus 13, read
                    // in host byte order. For example, 20 gives 33 bytes.
                    case 5010://CL5000J
                        if (nCurSize > 10)
                        {
                            nExpectSize = (BitConverter.ToInt16(btCurRecvBuffer, 7) + 10 + 3);
                        }
                        break;
                    case 100://CL5000J(2015 Upper)
                        if (nCurSize > 10)
                        {
                            nExpectSize = (BitConverter.ToInt16(btCurRecvBuffer, 7) + 10 + 3);
                        }
                        break;
                    case 17:
                        // The text "WV" reply is 20 bytes once more than three are held. The 'N',
                        // any byte, CR reply is exactly 3 bytes.
                        if (nXModel == 1)
                        {
                            if (nCurSize > 03)
                            {
                                nExpectSize = 20;
                            }
                        }
                        else if (nXModel == 2)
                        {
                            nExpectSize = 3;
                        }
                        break;
                    case 90:
                        nExpectSize = 20;
                        break;
                }

                // When no case applies, nExpectSize keeps the value stored on the connection by an
                // earlier call.
                if (scaleConnect.GetKind() == (int)ConnType.LAN_TCP_CLIENT)
                {
                    (scaleConnect as Ethernet.Client).m_nRecvExpectSize = nExpectSize;
                }
                else if (scaleConnect.GetKind() == (int)ConnType.SERIAL_RS232)
                {
                    (scaleConnect as Serial.Port).m_nRecvExpectSize = nExpectSize;
                }

                // Bytes held beyond the expected size stay in the buffer, and the parsers scan all
                // m_nRecvCurSize bytes.
                if ((nCurSize >= nExpectSize) && (nExpectSize > 0))
                {
                    nReturn = (int)ErrorInfo.CONNECTED;
                }
            }
            return nReturn;
        }
        //Scale Maker Nation
        private static Dictionary<string, uint> m_dicScaleNationNo = new Dictionary<string, uint>()
        {
            { "EU", (uint)SCE_NATION.EU },
            { "RU", (uint)SCE_NATION.RU }
        };

        #endregion

    }
}
