/*
 * Exchanges the F01 date-and-time setting with a scale over a TCP client or a serial port.
 * MakePacket and RecvPacket read the WorkType on the connection and dispatch: SetMode builds a
 * W45F01 write of six hex date fields, GetInfo and GetInfoF04 build an R45F01 read request, and
 * replies are decoded back into a DateInfo record. The write-reply path first passes each received
 * chunk through CheckRecvPacket, which appends it to a receive buffer and counters held on the
 * connection object. Those fields persist between calls and are reset whenever a chunk cannot
 * belong to a valid reply. Scale status codes come back through the ref nCommState argument.
 */
using System;

namespace Cl5k
{
    public static class ScaleDate
    {
        public static byte[] MakePacket(int nLanguage, Zaldetor.IConnect scaleConnect,
            GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;
            int nWorkType = 0;

            // Connection kinds other than Tcp or Serial leave nWorkType at 0.
            if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Tcp)
                nWorkType = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;
            else if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Serial)
                nWorkType = (scaleConnect as Zaldetor.Serial.Port).WorkType;

            // A work type that matches no case returns null and leaves nResult untouched.
            switch (nWorkType)
            {
                case (int)GaltaVia.ScaleCmd.SetMode:
                    btSendBuffer = ScaleDate.Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                // GetInfo and GetInfoF04 send the same read request.
                case (int)GaltaVia.ScaleCmd.GetInfo:
                case (int)GaltaVia.ScaleCmd.GetInfoF04:
                    btSendBuffer = ScaleDate.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)GaltaVia.ScaleCmd.GetInfoOne:
                    btSendBuffer = ScaleDate.Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)GaltaVia.ScaleCmd.DelInfo:
                    btSendBuffer = ScaleDate.Make4Delete(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)GaltaVia.ScaleCmd.DelInfoOne:
                    btSendBuffer = ScaleDate.Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }
            return btSendBuffer;
        }

        /// <summary>
        /// scaleConnect is passed by ref so the decoders can update its receive state, and
        /// nCommState carries the scale's status code out to the caller.
        /// </summary>
        public static GaltaVia.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData recvData = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Tcp)
                nWorkType = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;
            else if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Serial)
                nWorkType = (scaleConnect as Zaldetor.Serial.Port).WorkType;

            switch (nWorkType)
            {
                // SetMode and DelInfoOne replies share the write-reply decoder, and all three read
                // commands share the record parser.
                case (int)GaltaVia.ScaleCmd.SetMode:
                case (int)GaltaVia.ScaleCmd.DelInfoOne:
                    recvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case (int)GaltaVia.ScaleCmd.GetInfo:
                case (int)GaltaVia.ScaleCmd.GetInfoOne:
                case (int)GaltaVia.ScaleCmd.GetInfoF04:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case (int)GaltaVia.ScaleCmd.DelInfo:
                    recvData = Interprete4Delete(nLanguage, scaleConnect, btRecvBuffer, nRecvSize, ref nResult);
                    break;
            }

            return recvData;
        }

        /// <summary>
        /// Builds a W45F01 frame from arrSystemDate[0..5] as the fields Y, M, D, h, m and s. Each
        /// field is two hex digits plus a dot. A BCC byte follows the fields, and a header giving
        /// the body length precedes them. With values below 256, six 5-byte fields make a 30-byte
        /// body and the 14-byte header W45F01,00L01E:, for a 45-byte frame.
        /// </summary>
        public static byte[] Make4Download
        (
            int nLanguage,
            Zaldetor.IConnect scaleConnect,
            GaltaVia.Data.IData sendData,
            ref int nResult
        )
        {
            byte[] btSendBuffer = null;
            byte[] tmpBuffer = null;
            // The body is built here first so that its length is known before the header is
            // formatted.
            byte[] data = new byte[4096];

            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Tcp)
            {
                strModel = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Serial)
            {
                strModel = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            int nPacketLen = 0;  // TCP IP Packet 길이
            int nIndex = 0;   // Packet Index

            int nNational = Zaldetor.VERSION.GetNation(strVersion);           // 각국 버전
            int nForeignVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nFirmwareVer = Zaldetor.VERSION.GetIntMainVer(strVersion);

            // sendData must be a DateInfo; any other type leaves sendInfo null, and the check
            // below then throws NullReferenceException.
            GaltaVia.Data.Structure.DateInfo sendInfo = sendData as GaltaVia.Data.Structure.DateInfo;

            // Rejects a record number of 0, or either date array being null, with nResult -1003
            // and a null buffer. arrSaleDate is checked here even though only arrSystemDate values
            // are encoded.
            if (sendInfo.nNo == 0 || sendInfo.arrSystemDate == null ||
                sendInfo.arrSaleDate == null)
            {
                nResult = -1003;

                return btSendBuffer;
            }

            /* F01 Packet */
            tmpBuffer = GaltaVia.Language.GetBufferAsCodePage(
                String.Format("Y={0:X2}.", sendInfo.arrSystemDate[0]), nLanguage);
            // arrSystemDate must hold at least six entries. A value of 24 is written as Y=18.
            Buffer.BlockCopy(tmpBuffer, 0, data, nIndex, tmpBuffer.Length);
            nIndex += tmpBuffer.Length;

            tmpBuffer = GaltaVia.Language.GetBufferAsCodePage(
                String.Format("M={0:X2}.", sendInfo.arrSystemDate[1]), nLanguage);
            Buffer.BlockCopy(tmpBuffer, 0, data, nIndex, tmpBuffer.Length);
            nIndex += tmpBuffer.Length;

            tmpBuffer = GaltaVia.Language.GetBufferAsCodePage(
                String.Format("D={0:X2}.", sendInfo.arrSystemDate[2]), nLanguage);
            Buffer.BlockCopy(tmpBuffer, 0, data, nIndex, tmpBuffer.Length);
            nIndex += tmpBuffer.Length;

            tmpBuffer = GaltaVia.Language.GetBufferAsCodePage(
                String.Format("h={0:X2}.", sendInfo.arrSystemDate[3]), nLanguage);
            Buffer.BlockCopy(tmpBuffer, 0, data, nIndex, tmpBuffer.Length);
            nIndex += tmpBuffer.Length;

            tmpBuffer = GaltaVia.Language.GetBufferAsCodePage(
                String.Format("m={0:X2}.", sendInfo.arrSystemDate[4]), nLanguage);
            Buffer.BlockCopy(tmpBuffer, 0, data, nIndex, tmpBuffer.Length);
            nIndex += tmpBuffer.Length;

            tmpBuffer = GaltaVia.Language.GetBufferAsCodePage(
                String.Format("s={0:X2}.", sendInfo.arrSystemDate[5]), nLanguage);
            Buffer.BlockCopy(tmpBuffer, 0, data, nIndex, tmpBuffer.Length);
            nIndex += tmpBuffer.Length;

            // The BCC covers the body bytes only and is appended after them, so the header length
            // excludes it.
            nPacketLen = nIndex;
            data[nIndex] = Zaldetor.CHECKSUM.GetBcc(data, 0, nPacketLen);
            nIndex++;

            // The header's length field is three hex digits; a 30-byte body becomes 01E.
            string strHeader = String.Format("W45F01,00L{0:X3}:", nPacketLen);

            // nPacketLen now includes the BCC byte, which is what gets copied into the frame
            // behind the header.
            nPacketLen = nIndex;
            nIndex = 0;

            tmpBuffer = GaltaVia.Language.GetBufferAsCodePage(strHeader, nLanguage);

            if (btSendBuffer == null)
                btSendBuffer = new byte[nPacketLen + tmpBuffer.Length];
            Buffer.BlockCopy(tmpBuffer, 0, btSendBuffer, nIndex, tmpBuffer.Length);
            nIndex += tmpBuffer.Length;

            Buffer.BlockCopy(data, 0, btSendBuffer, nIndex, nPacketLen);
            nIndex += nPacketLen;

            nResult = 1;

            return btSendBuffer;
        }

        /// <summary>
        /// Builds the read request: R45F01, a comma, the record number in four hex digits, and a
        /// newline. nNo 1 gives R45F01,0001 plus a newline, 12 bytes in all.
        /// </summary>
        public static byte[] Make4Upload
        (
            int nLanguage,
            Zaldetor.IConnect     scaleConnect,
            GaltaVia.Data.IData sendData,
            ref int nResult
        )
        {
            byte[] btSendBuffer = null;
            byte[] tmpBuffer = null;

            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Tcp)
            {
                strModel = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Serial)
            {
                strModel = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            int nIndex = 0;   // Packet Index

            int nNational = Zaldetor.VERSION.GetNation(strVersion);           // 각국 버전
            int nForeignVer = Zaldetor.VERSION.GetIntDataVer(strVersion);    // 입력 데이터 버전
            int nFirmwareVer = Zaldetor.VERSION.GetIntMainVer(strVersion);   // 메인 버전

            // sendData must be a DateInfo, or the nNo check throws NullReferenceException. A
            // record number of 0 is rejected with -1003 and a null buffer.
            GaltaVia.Data.Structure.DateInfo sendInfo = sendData as GaltaVia.Data.Structure.DateInfo;

            if (sendInfo.nNo == 0)
            {
                nResult = -1003;
                return btSendBuffer;
            }

            /* F01 Packet */
            tmpBuffer = GaltaVia.Language.GetBufferAsCodePage(
                String.Format("R45F01,{0:X4}", sendInfo.nNo), nLanguage);

            btSendBuffer = new byte[tmpBuffer.Length + 1];
            Buffer.BlockCopy(tmpBuffer, 0, btSendBuffer, nIndex, tmpBuffer.Length);
            btSendBuffer[tmpBuffer.Length] = (byte)'\n';

            if (btSendBuffer.Length != 0)
                nResult = 1;
            else
                nResult = 0;

            return btSendBuffer;
        }

        public static byte[] Make4UploadOne
        (
            int nLanguage,
            Zaldetor.IConnect scaleConnect,
            GaltaVia.Data.IData sendData,
            ref int nResult
        )
        {
            return null;
        }

        public static byte[] Make4Delete
        (
            int nLanguage,
            Zaldetor.IConnect scaleConnect,
            GaltaVia.Data.IData sendData,
            ref int nResult
        )
        {
            return null;
        }

        public static byte[] Make4DeleteOne
        (
            int nLanguage,
            Zaldetor.IConnect scaleConnect,
            GaltaVia.Data.IData sendData,
            ref int nResult
        )
        {
            return null;
        }

        /// <summary>
        /// Decodes the reply to a date write. CheckRecvPacket runs first and its return value
        /// becomes nResult, but parsing continues on the current chunk either way. The byte at the
        /// data position picks the branch: O carries a two-hex-digit completion code, E carries an
        /// error code, and anything else sets nCommState to -97. In the O and E branches, the
        /// returned record ends with nNo 0 and the outcome lives in nCommState.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4Download
        (
            int nLanguage,
            byte[] btNowBuffer,
            int nNowSize,
            ref Zaldetor.IConnect scaleConnect,
            ref int nResult,
            ref int nCommState
        )
        {
            GaltaVia.Data.Structure.DateInfo dataInfo = new GaltaVia.Data.Structure.DateInfo();

            // Null or empty input returns a record named W45F01:E97 with nNo 0, and leaves nResult
            // and nCommState unchanged.
            if (btNowBuffer == null || nNowSize == 0)
            {
                dataInfo.strName = String.Format("W45F01:E{0:D2}", Math.Abs(-97));
                dataInfo.nNo = 0;

                return dataInfo as GaltaVia.Data.IData;
            }

            if (nNowSize > btNowBuffer.Length)
                nNowSize = btNowBuffer.Length;

            // Appends this chunk to the connection's receive buffer; CheckRecvPacket returns 0, 1
            // or 8.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            string strData = "";

            byte[] tmpBuffer;
            int nLen = 0;
            int nNo = 0;

            int nIndex = 0;
            int nStartPos = RecvHandler.GetStartPosition(btNowBuffer, nNowSize);

            // Collects the header text from the start position up to the first newline; the E
            // branch stores it as strName.
            while (nStartPos + nIndex < nNowSize &&
                btNowBuffer[nStartPos + nIndex] != '\n')
            {
                strData += ((char)btNowBuffer[nStartPos + nIndex]).ToString();
                nIndex++;
            }

            // When the data position lies beyond the received bytes, nCommState stays unchanged
            // and the record is returned as built.
            int nDataPos = RecvHandler.GetDataPosition(btNowBuffer, nNowSize);

            if (nDataPos < nNowSize)
            {
                if (btNowBuffer[nDataPos] == 'O')
                {
                    dataInfo.strName = String.Format("W45F01:E{0:D2}", Math.Abs(-97));
                    dataInfo.nNo = 0;

                    ++nDataPos;

                    nLen = 2;

                    // With fewer than two bytes after the O, nCommState becomes -97 and the
                    // failure record is returned.
                    if (nDataPos + nLen > nNowSize)
                    {
                        nCommState = -97;
                        return dataInfo as GaltaVia.Data.IData;
                    }

                    tmpBuffer = new byte[nLen];
                    Buffer.BlockCopy(btNowBuffer, nDataPos, tmpBuffer, 0, nLen);
                    strData = GaltaVia.Language.GetStringOfBuffer(tmpBuffer);
                    // The two hex digits map to a status: 01 gives 1, 96 (150) gives -96, 97 (151)
                    // gives -97, 99 (153) gives -89, and any other value passes through as read.
                    // Convert.ToInt32 throws FormatException on bytes that are not hex digits.
                    nNo = Convert.ToInt32(strData, 16);

                    switch (nNo)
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
                            nCommState = nNo;
                            break;
                    };
                }
                else if (btNowBuffer[nDataPos] == 'E')
                {
                    // strName takes the header text, but nNo is forced back to 0 once the code has
                    // been read.
                    dataInfo.nNo = 1;
                    dataInfo.strName = strData;

                    ++nDataPos;

                    nLen = 2;

                    if (nDataPos + nLen > nNowSize)
                    {
                        dataInfo.nNo = 0;
                        nCommState = -97;
                        return dataInfo as GaltaVia.Data.IData;
                    }

                    tmpBuffer = new byte[nLen];
                    Buffer.BlockCopy(btNowBuffer, nDataPos, tmpBuffer, 0, nLen);
                    strData = GaltaVia.Language.GetStringOfBuffer(tmpBuffer);
                    // E codes map as follows: hex 97 (151) becomes -97, FE (254) becomes -254, and
                    // any other value passes through.
                    nNo = Convert.ToInt32(strData, 16);

                    switch (nNo)
                    {
                        case 151:
                            nCommState = -97;
                            break;
                        case 254:
                            nCommState = -254;
                            break;
                        default:
                            nCommState = nNo;
                            break;
                    };

                    dataInfo.nNo = 0;
                }
                else
                {
                    // A reply byte that is neither O nor E is treated as status -97.
                    nCommState = -97;
                }
            }

            return dataInfo as GaltaVia.Data.IData;
        }

        /// <summary>
        /// Parses a W-led reply to a read request, without going through CheckRecvPacket. nCntData
        /// drives the stages. At 0 it collects hex digits after the comma until L, into nNo. At 1
        /// it collects hex digits after L until the colon, into nIdx. At 2 it skips the colon. Each
        /// later Y=, M=, D=, h=, m= or s= pair raises nCntData by one and stores two hex digits
        /// into arrSystemDate. Input that does not start with W yields nNo 0.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4Upload
        (
            int nLanguage,
            byte[] btNowBuffer,
            int nNowSize,
            ref Zaldetor.IConnect scaleConnect,
            ref int nResult,
            ref int nCommState
        )
        {
            GaltaVia.Data.Structure.DateInfo dataInfo = new GaltaVia.Data.Structure.DateInfo();

            string strData = "";

            byte[] tmpBuffer = null;
            int nIdx = 0;
            int nLen = 0;

            string strVersion = "";

            if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Tcp)
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            else if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Serial)
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();

            int nNational = Zaldetor.VERSION.GetNation(strVersion);
            int nForeignVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nFirmwareVer = Zaldetor.VERSION.GetIntMainVer(strVersion);

            // Clamps nNowSize to the array length when a buffer is present.
            if (btNowBuffer != null && nNowSize > btNowBuffer.Length)
                nNowSize = btNowBuffer.Length;

            int nIndex = 0;
            int nNowPos = 0;
            int nCntData = 0;
            bool bContinue = false;

            // Parsing requires the first byte to be W. nNowPos starts there, and each pass
            // advances it before looking at anything.
            if (btNowBuffer != null && nNowSize > 0 && btNowBuffer[nNowPos] == 'W')
            {
                while (nNowPos < nNowSize)
                {
                    ++nNowPos;

                    if (nNowPos >= nNowSize)
                        break;

                    if (nCntData == 0)
                    {
                        // A comma opens the record number; the cursor moves past it, and the first
                        // digit is appended in this same pass.
                        if (btNowBuffer[nNowPos] == ',')
                        {
                            bContinue = true;
                            strData = "";
                            ++nNowPos;
                        }
                        else if (btNowBuffer[nNowPos] == 'L')
                        {
                            bContinue = false;
                            ++nCntData;
                        }

                        if (bContinue && nNowPos < nNowSize)
                            strData += Convert.ToChar(btNowBuffer[nNowPos]).ToString();

                        // On L, the collected digits become nNo, so 0001 gives 1. Control then
                        // falls into the next stage in the same pass with the cursor still on the
                        // L.
                        if (nCntData == 1)
                            dataInfo.nNo = Convert.ToUInt32(strData, 16);
                    }

                    if (nCntData == 1)
                    {
                        // The same L starts the index field. Digits are gathered until the colon
                        // and parsed into nIdx, so 001E gives 30.
                        if (btNowBuffer[nNowPos] == 'L')
                        {
                            bContinue = true;
                            strData = "";
                            ++nNowPos;
                        }
                        else if (btNowBuffer[nNowPos] == ':')
                        {
                            bContinue = false;
                            ++nCntData;
                        }

                        if (bContinue && nNowPos < nNowSize)
                            strData += Convert.ToChar(btNowBuffer[nNowPos]).ToString();

                        if (nCntData == 2)
                            nIdx = Convert.ToUInt16(strData, 16);
                    }

                    if (nCntData == 2)
                    {
                        // Steps past the colon so that the first field tag can be matched in this
                        // pass.
                        if (btNowBuffer[nNowPos] == ':')
                        {
                            strData = "";
                            ++nNowPos;
                        }
                    }

                    // Each field test needs four bytes: tag, equals sign, and two digits. After a
                    // match the cursor rests on the first digit, and the loop increment walks past
                    // the rest.
                    if (nNowPos + 4 <= nNowSize && btNowBuffer[nNowPos] == 'Y' && btNowBuffer[nNowPos + 1] == '=')
                    {
                        nLen = 2;
                        nNowPos = nNowPos + 2;
                        tmpBuffer = new byte[nLen];
                        Buffer.BlockCopy(btNowBuffer, nNowPos, tmpBuffer, 0, nLen);
                        strData = GaltaVia.Language.GetStringOfBuffer(tmpBuffer);       // 년
                        // This needs dataInfo.arrSystemDate to exist with at least six entries.
                        // Convert.ToByte throws FormatException when the digits are not hex.
                        dataInfo.arrSystemDate[0] = Convert.ToByte(strData, 16);

                        nNowPos = nNowPos + nIndex;
                        ++nCntData;
                    }

                    if (nNowPos + 4 <= nNowSize && btNowBuffer[nNowPos] == 'M' && btNowBuffer[nNowPos + 1] == '=')
                    {
                        nLen = 2;
                        nNowPos = nNowPos + 2;
                        tmpBuffer = new byte[nLen];
                        Buffer.BlockCopy(btNowBuffer, nNowPos, tmpBuffer, 0, nLen);
                        strData = GaltaVia.Language.GetStringOfBuffer(tmpBuffer);       // 월
                        dataInfo.arrSystemDate[1] = Convert.ToByte(strData, 16);

                        nNowPos = nNowPos + nIndex;
                        ++nCntData;
                    }

                    if (nNowPos + 4 <= nNowSize && btNowBuffer[nNowPos] == 'D' && btNowBuffer[nNowPos + 1] == '=')
                    {
                        nLen = 2;
                        nNowPos = nNowPos + 2;
                        tmpBuffer = new byte[nLen];
                        Buffer.BlockCopy(btNowBuffer, nNowPos, tmpBuffer, 0, nLen);
                        strData = GaltaVia.Language.GetStringOfBuffer(tmpBuffer);       // 일
                        dataInfo.arrSystemDate[2] = Convert.ToByte(strData, 16);

                        nNowPos = nNowPos + nIndex;
                        ++nCntData;
                    }

                    if (nNowPos + 4 <= nNowSize && btNowBuffer[nNowPos] == 'h' && btNowBuffer[nNowPos + 1] == '=')
                    {
                        nLen = 2;
                        nNowPos = nNowPos + 2;
                        tmpBuffer = new byte[nLen];
                        Buffer.BlockCopy(btNowBuffer, nNowPos, tmpBuffer, 0, nLen);
                        strData = GaltaVia.Language.GetStringOfBuffer(tmpBuffer);      // 시간
                        dataInfo.arrSystemDate[3] = Convert.ToByte(strData, 16);

                        nNowPos = nNowPos + nIndex;
                        ++nCntData;
                    }

                    if (nNowPos + 4 <= nNowSize && btNowBuffer[nNowPos] == 'm' && btNowBuffer[nNowPos + 1] == '=')
                    {
                        nLen = 2;
                        nNowPos = nNowPos + 2;
                        tmpBuffer = new byte[nLen];
                        Buffer.BlockCopy(btNowBuffer, nNowPos, tmpBuffer, 0, nLen);
                        strData = GaltaVia.Language.GetStringOfBuffer(tmpBuffer);      // 분
                        dataInfo.arrSystemDate[4] = Convert.ToByte(strData, 16);

                        nNowPos = nNowPos + nIndex;
                        ++nCntData;
                    }

                    if (nNowPos + 4 <= nNowSize && btNowBuffer[nNowPos] == 's' && btNowBuffer[nNowPos + 1] == '=')
                    {
                        nLen = 2;
                        nNowPos = nNowPos + 2;
                        tmpBuffer = new byte[nLen];
                        Buffer.BlockCopy(btNowBuffer, nNowPos, tmpBuffer, 0, nLen);
                        strData = GaltaVia.Language.GetStringOfBuffer(tmpBuffer);      // 초
                        dataInfo.arrSystemDate[5] = Convert.ToByte(strData, 16);

                        nNowPos = nNowPos + nIndex;
                        ++nCntData;
                    }

                    // When nCntData is 7, an R at the cursor ends the scan. A W steps the cursor
                    // back one, so the next pass lands on the W and begins stage 0 again.
                    if (nCntData == 7 && nNowPos < nNowSize)
                    {
                        if (btNowBuffer[nNowPos] == 'R')
                            break;
                        else if (btNowBuffer[nNowPos] == 'W')
                        {
                            --nNowPos;
                            nCntData = 0;
                        }
                    }
                }

                // nCommState is set to 9 for any W-led buffer, however far the parse reached.
                nCommState = 9;
            }
            else
                dataInfo.nNo = 0;

            // A positive nNo gives nResult 1. Otherwise nResult is 0, and unless nCntData is 7 the
            // record is cleared and named R45F01:E97.
            if (dataInfo.nNo > 0)
                nResult = 1;
            else if (dataInfo.nNo <= 0 && nCntData == 7)
                nResult = 0;
            else
            {
                dataInfo.nNo = 0;
                dataInfo.strName = String.Format("R45F01:E{0:D2}", Math.Abs(-97));
                nResult = 0;
            }

            return dataInfo as GaltaVia.Data.IData;
        }

        public static GaltaVia.Data.IData Interprete4Delete
        (
            int nLanguage,
            Zaldetor.IConnect scaleConnect,
            byte[] btRecvBuffer,
            int nRecvSize,
            ref int nResult
        )
        {
            return new GaltaVia.Data.Structure.Depart();
        }

        /// <summary>
        /// Assembles a reply across chunks in the connection's m_arrRecvBuffer, m_nRecvCurSize and
        /// m_nRecvExpectSize. It returns 1 when a full reply is present and 0 after discarding the
        /// buffer. It returns 8 when nothing new arrived or when more bytes are still needed.
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect)
        {
            // Starts at 8, which is the value returned by every path that neither completes nor
            // resets.
            int nReady = 8;  // 1: ready, 0: not ready

            int nCurSize    = 0;
            int nExpectSize = 0;
            int nWorkType   = 0;

            byte[] arrRecvBuffer = null;

            if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Tcp)
            {
                nCurSize        = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize;
                nExpectSize     = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize;
                nWorkType       = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;

                arrRecvBuffer   = (scaleConnect as Zaldetor.Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Serial)
            {
                nCurSize        = (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize;
                nExpectSize     = (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize;
                nWorkType       = (scaleConnect as Zaldetor.Serial.Port).WorkType;

                arrRecvBuffer   = (scaleConnect as Zaldetor.Serial.Port).m_arrRecvBuffer;
            }

            // The shared buffer is wiped, both counters are zeroed and 0 is returned in three
            // cases. These are a chunk larger than its own array, a negative stored size, or a
            // chunk that would overflow the shared buffer.
            if (nRecvSize > 0 && (nRecvSize > btRecvBuffer.Length || nCurSize < 0 ||
                nCurSize + nRecvSize > arrRecvBuffer.Length))
            {
                Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);

                if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Tcp)
                {
                    (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize = 0;
                    (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Serial)
                {
                    (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize = 0;
                    (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = 0;
                }

                return 0;
            }

            // When data is already held, the chunk is appended after it; otherwise the buffer is
            // cleared and the chunk becomes its start. A zero-size chunk changes nothing and
            // returns 8.
            if (nCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nCurSize, nRecvSize);

                nCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);

                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);

                nCurSize = nRecvSize;
            }
            else
                return nReady;

            // Stores the new fill level before the completeness checks, so the next chunk appends
            // at the right place.
            if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Tcp)
                (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize = nCurSize;
            else if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Serial)
                (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize = nCurSize;

            // Read commands expect a reply starting with W or R; any other first byte discards
            // everything and returns 0.
            if (nWorkType == (int)GaltaVia.ScaleCmd.GetInfo || nWorkType == (int)GaltaVia.ScaleCmd.GetInfoOne || nWorkType == (int)GaltaVia.ScaleCmd.GetInfoF04)
            {
                if (arrRecvBuffer[0] != (byte)'W' && arrRecvBuffer[0] != (byte)'R')
                {
                    Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);

                    if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Tcp)
                    {
                        (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize    = 0;
                        (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Serial)
                    {
                        (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize = 0;
                        (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = 0;
                    }

                    return 0;
                }

                string.Format("expectsize:{0}  cursize:{1}", nExpectSize, nCurSize);

                if (arrRecvBuffer[0] == (byte)'W')
                {
                    // Once a W reply holds at least 16 bytes and no size is known yet, four hex
                    // digits at offset 11 give the body length. Adding 17 covers the rest of the
                    // frame, so digits 001E give 30 + 17 = 47 bytes. The result is saved on the
                    // connection so later chunks reuse it.
                    if (nExpectSize == 0 && nCurSize >= 16)
                    {
                        byte[] tmpBuffer = new byte[4];

                        Buffer.BlockCopy(arrRecvBuffer, 11, tmpBuffer, 0, 4);

                        nExpectSize = Convert.ToInt32(GaltaVia.Language
                            .GetStringOfBuffer(tmpBuffer), 16);

                        nExpectSize += 17;

                        if(scaleConnect.GetKind() == Zaldetor.ConnectKind.Tcp)
                            (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = nExpectSize;
                        else if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Serial)
                            (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = nExpectSize;
                    }
                }
                else if (arrRecvBuffer[0] == (byte)'R')
                {
                   // An R reply is treated as complete at 8 bytes, and this value is not stored on
                   // the connection.
                   nExpectSize = 8;
                }

                // The reply counts as ready only when a positive expected size has been reached.
                if (nCurSize >= nExpectSize && nExpectSize > 0)
                    nReady = 1;
            }
            else
            {
                string.Format("check count:{0}", nCurSize);

                if (nCurSize > 0)
                {
                    // Other commands accept a buffer that starts with ^, C or R. Anything else is
                    // discarded with both counters zeroed, and 0 is returned.
                    if (arrRecvBuffer[0] != (byte)'^' &&
                        arrRecvBuffer[0] != (byte)'C' &&
                        arrRecvBuffer[0] != (byte)'R')
                    {
                        if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Tcp)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);

                            (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize = 0;
                            (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == Zaldetor.ConnectKind.Serial)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);

                            (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize = 0;
                            (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = 0;
                        }

                        return 0;
                    }

                    // The reply is ready once the first colon is followed, within the held bytes,
                    // by a byte that is not an ASCII letter or digit. For example, :O01 followed
                    // by a newline completes at the newline. If only letters and digits follow up
                    // to the end, the result stays 8.
                    for (int nIdx = 0; nIdx < nCurSize; nIdx++)
                    {
                        if (arrRecvBuffer[nIdx] == (byte)':')
                        {
                            ++nIdx;
                            {
                                for (; nIdx < nCurSize; nIdx++)
                                {
                                    char ch = (char)arrRecvBuffer[nIdx];

                                    if (ch >= '0' && ch <= '9')
                                    {
                                        continue;
                                    }
                                    if (ch >= 'a' && ch <= 'z')
                                    {
                                        continue;
                                    }
                                    if (ch >= 'A' && ch <= 'Z')
                                    {
                                        continue;
                                    }

                                    nReady = 1;
                                    return nReady;
                                }
                            }
                        }
                    }
                }
            }

            return nReady;
        }
    }

}
