/*
 * Builds and decodes the F40 exchange that sends an IP address and a port to a scale over either a
 * TCP client or a serial port. MakePacket and RecvPacket read the WorkType stored on the
 * connection and dispatch to a Make4 or Interprete4 method, so the caller must set WorkType before
 * each call and keep the same value while the reply is decoded. The SetMode send path writes the
 * address frame, and replies to SetMode and DelInfoOne go through Interprete4Download. Outcomes
 * come back through the ref nResult argument together with the returned buffer or record.
 */
using System;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;

namespace Cl5k
{
    internal class ScaleConfig
    {
        private int UserLevel;

        public ScaleConfig(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }

        public byte[] MakePacket(int nLanguage, IConnect scaleConnect,
            IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;
            int nWorkType = 0;

            // Connection kinds other than Tcp or Serial leave nWorkType at 0. The as casts assume
            // a Tcp kind is an Ethernet.Client and a Serial kind is a Serial.Port.
            if (scaleConnect.GetKind() == ConnectKind.Tcp)
                nWorkType = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;
            else if (scaleConnect.GetKind() == ConnectKind.Serial)
                nWorkType = (scaleConnect as Zaldetor.Serial.Port).WorkType;

            // A work type that matches no case leaves btSendBuffer null and nResult untouched.
            switch (nWorkType)
            {
                case (int)ScaleCmd.SetMode:
                    btSendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)ScaleCmd.GetInfo:
                    btSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)ScaleCmd.GetInfoOne:
                    btSendBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)ScaleCmd.DelInfo:
                    btSendBuffer = Make4Delete(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)ScaleCmd.DelInfoOne:
                    btSendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return btSendBuffer;
        }

        public IData RecvPacket(int nLanguage, IConnect scaleConnect,
            byte[] btRecvBuffer, int nRecvSize, ref int nResult)
        {
            IData recvData = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == ConnectKind.Tcp)
                nWorkType = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;
            else if (scaleConnect.GetKind() == ConnectKind.Serial)
                nWorkType = (scaleConnect as Zaldetor.Serial.Port).WorkType;

            switch (nWorkType)
            {
                // SetMode and DelInfoOne replies share the same decoder.
                case (int)ScaleCmd.SetMode:
                case (int)ScaleCmd.DelInfoOne:
                    recvData = Interprete4Download(nLanguage, scaleConnect,
                        btRecvBuffer, nRecvSize, ref nResult);
                    break;

                case (int)ScaleCmd.GetInfo:
                case (int)ScaleCmd.GetInfoOne:
                    recvData = Interprete4Upload(nLanguage, scaleConnect,
                        btRecvBuffer, nRecvSize, ref nResult);
                    break;

                case (int)ScaleCmd.DelInfo:
                    recvData = Interprete4Delete(nLanguage, scaleConnect,
                        btRecvBuffer, nRecvSize, ref nResult);
                    break;
            }

            return recvData;
        }

        public byte[] Make4Download
        (
            int nLanguage,
            IConnect scaleConnect,
            IData sendData,
            ref int nResult
        )
        {
            byte[] btSendBuffer = null;
            byte[] tmpBuffer = null;
            // The body is assembled here first so that its length is known before the header is
            // formatted.
            byte[] data = new byte[4096];

            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == ConnectKind.Tcp)
            {
                strModel = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == ConnectKind.Serial)
            {
                strModel = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            int nPacketLen = 0;  // TCP IP Packet 길이
            int nIndex = 0;   // Packet Index

            int nForeignVer = VERSION.GetIntDataVer(strVersion);

            string[] arrFirmwareVer = VERSION.GetStrFwVer(strVersion).Split('.');

            // sendData must be a GaltaVia.Data.Structure.ScaleConfig. Any other type makes
            // sendInfo null, and the nNo check below then throws NullReferenceException.
            GaltaVia.Data.Structure.ScaleConfig sendInfo = sendData as GaltaVia.Data.Structure.ScaleConfig;

            // A record number of 0 is rejected: nResult becomes -1003 and null is returned before
            // anything is encoded.
            if (sendInfo.nNo == 0)
            {
                nResult = -1003;

                return btSendBuffer;
            }

            /* F40 Packet */
            tmpBuffer = GaltaVia.Language.GetBufferAsCodePage(
                String.Format("I={0:X2}{1:X2}{2:X2}{3:X2}.",
                sendInfo.nIP1, sendInfo.nIP2, sendInfo.nIP3, sendInfo.nIP4), nLanguage);
            // Each IP octet is written as two uppercase hex digits followed by a dot, so 192
            // becomes C0. A value above 255 would produce more digits and lengthen the body.
            Buffer.BlockCopy(tmpBuffer, 0, data, nIndex, tmpBuffer.Length);
            nIndex += tmpBuffer.Length;

            tmpBuffer = GaltaVia.Language.GetBufferAsCodePage(
                String.Format("P={0:X4}.", sendInfo.nPort), nLanguage);
            // The port goes out as four hex digits with a dot terminator; 8080 becomes P=1F90.
            Buffer.BlockCopy(tmpBuffer, 0, data, nIndex, tmpBuffer.Length);
            nIndex += tmpBuffer.Length;

            // The BCC is computed over the body bytes only and appended after them, and nPacketLen
            // still excludes it when the header is formatted.
            nPacketLen = nIndex;
            data[nIndex] = CHECKSUM.GetBcc(data, 0, nPacketLen);
            nIndex++;

            // The length field is the body length without the BCC, in three hex digits; 18 becomes
            // 012.
            string strHeader = String.Format("i00F40,001L{0:X3}:", nPacketLen);

            // From here on, nPacketLen counts the body plus the BCC, which is exactly what gets
            // copied into the frame.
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

        public byte[] Make4Upload
        (
            int nLanguage,
            IConnect scaleConnect,
            IData sendData,
            ref int nResult
        )
        {
            return null;
        }

        public byte[] Make4UploadOne
        (
            int nLanguage,
            IConnect scaleConnect,
            IData sendData,
            ref int nResult
        )
        {
            return null;
        }

        public byte[] Make4Delete
        (
            int nLanguage,
            IConnect scaleConnect,
            IData sendData,
            ref int nResult
        )
        {
            return null;
        }

        public byte[] Make4DeleteOne
        (
            int nLanguage,
            IConnect scaleConnect,
            IData sendData,
            ref int nResult
        )
        {
            return null;
        }

        /// <summary>
        /// Turns the scale's reply to an F40 send into a ScaleConfig record. nNo 1 with the header
        /// line as strName means the reply was accepted. nNo 0 with the text i00F40:E97 means a
        /// failure or no data.
        /// </summary>
        public IData Interprete4Download
        (
            int nLanguage,
            IConnect scaleConnect,
            byte[] btRecvBuffer,
            int nRecvSize,
            ref int nResult
        )
        {
            GaltaVia.Data.Structure.ScaleConfig recvInfo = new GaltaVia.Data.Structure.ScaleConfig();

            // Null or empty input returns the failure record without touching nResult.
            if (btRecvBuffer == null || nRecvSize == 0)
            {
                recvInfo.strName = String.Format("i00F40:E{0:D2}", Math.Abs(-97));
                recvInfo.nNo = 0;

                return recvInfo;
            }

            // Clamps the reported size so that indexing never runs past the array.
            if (nRecvSize > btRecvBuffer.Length)
                nRecvSize = btRecvBuffer.Length;

            string strHeader = "";

            int nIndex = 0;

            int nStartPos = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize);

            // Copies the header text from the position RecvHandler.GetStartPosition reports, up to
            // but not including the first newline or the end of the data.
            while (nStartPos + nIndex < nRecvSize &&
                btRecvBuffer[nStartPos + nIndex] != '\n')
            {
                strHeader += ((char)btRecvBuffer[nStartPos + nIndex]).ToString();
                nIndex++;
            }

            nIndex = 0;

            byte[] tmpBuffer = null;
            string strData = "";

            // Scans for r= followed by two hex digits. nIndex is incremented before each test, so
            // index 0 is never examined. The nIndex + 4 <= nRecvSize test keeps the two-digit read
            // inside the data.
            while (nIndex < nRecvSize)
            {
                nIndex++;
                if (nIndex + 4 <= nRecvSize &&
                    btRecvBuffer[nIndex] == 'r' && btRecvBuffer[nIndex + 1] == '=')
                {
                    nIndex += 2;

                    tmpBuffer = new byte[2];
                    Buffer.BlockCopy(btRecvBuffer, nIndex, tmpBuffer, 0, 2);
                    strData = GaltaVia.Language.GetStringOfBuffer(tmpBuffer);
                    // Convert.ToUInt16 with base 16 throws FormatException if the two bytes are
                    // not hex digits. A value read here survives only when the data-position check
                    // below returns early; otherwise both branches overwrite nNo.
                    recvInfo.nNo = Convert.ToUInt16(strData, 16);

                    nIndex += 2;
                }
            }

            int nDataPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);

            // When no byte exists at the data position, the record is returned as parsed so far
            // and nResult is left unchanged.
            if (nDataPos >= nRecvSize)
                return recvInfo;

            // Any first data byte other than E counts as acceptance.
            if (btRecvBuffer[nDataPos] != 'E')
            {
                recvInfo.nNo = 1;
                recvInfo.strName = strHeader;
            }
            else
            {
                recvInfo.strName = String.Format("i00F40:E{0:D2}", Math.Abs(-97));
                recvInfo.nNo = 0;
            }

            // nResult 1 means a reply was decoded, not that the scale accepted it; recvInfo.nNo
            // carries that.
            nResult = 1;
            return recvInfo;
        }

        public IData Interprete4Upload
        (
            int nLanguage,
            IConnect scaleConnect,
            byte[] btRecvBuffer,
            int nRecvSize,
            ref int nResult
        )
        {
            return new GaltaVia.Data.Structure.ScaleConfig();
        }

        public IData Interprete4Delete
        (
            int nLanguage,
            IConnect scaleConnect,
            byte[] btRecvBuffer,
            int nRecvSize,
            ref int nResult
        )
        {
            return new GaltaVia.Data.Structure.ScaleConfig();
        }
    }
}
