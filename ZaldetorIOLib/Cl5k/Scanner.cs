/*
 * Builds command frames for scanner-mapping records and parses the scale's replies, over either
 * Ethernet or serial connections represented by ScaleDevice. MakePacket and RecvPacket dispatch on
 * the device's WorkType to the matching Make4 builder or Interprete4 parser, so both sides depend
 * on the same WorkType being set on the device. The parsers first pass the received chunk through
 * CheckRecvPacket, which appends it to the device's m_arrRecvBuffer and m_nRecvCurSize and returns
 * 1 only once a whole reply has arrived; the parsers then read that shared buffer rather than the
 * chunk. Bulk upload chains requests through the device's LastUploadNo, which Interprete4Upload
 * writes and SetNextUploadNo reads to ask for the next record.
 */
using System;
using Zaldetor;
using Zaldetor.Ethernet;
using Zaldetor.Serial;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Scale = GaltaVia;

namespace Cl5k
{
    partial class Scanner
    {
        int UserLevel;
        /// <summary>
        /// Keeps nUserLevel in UserLevel; no connection or buffer state is created here, because
        /// all receive state lives on the ScaleDevice passed to each call.
        /// </summary>
        public Scanner(int nUserLevel) 
        {
            UserLevel = nUserLevel;
        }

        /// <summary>
        /// Returns the bytes to send for the job selected by the device's WorkType, or null when
        /// that value matches no case. nResult is set by the chosen builder (1 on success, -1003
        /// when the record number is below 1) and is left as passed when no builder runs. sendData
        /// must be a ScannerMap for every builder that reads it, since they cast it directly.
        /// </summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendBuffer = null;

            int nCmdKind = 0;

            // Both connection kinds read WorkType the same way through ScaleDevice; for any other
            // kind nCmdKind stays 0.
            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                nCmdKind = (scaleConnect as ScaleDevice).WorkType;
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                nCmdKind = (scaleConnect as ScaleDevice).WorkType;
            }

            switch (nCmdKind)
            {
                case (int)Scanner.JOB.DOWNLOAD:
                    sendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)Scanner.JOB.UPLOAD:
                    sendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)Scanner.JOB.UPLOADONE:
                    sendBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                // Bulk upload reuses the single-upload frame but first overwrites sendData's nNo
                // with the device's LastUploadNo plus one, so each call asks for the record after
                // the one last parsed; for example, after record 5 was received the frame requests
                // record 6.
                case (int)Scanner.JOB.UPLOADALL:
                    // for no
                    SetNextUploadNo(scaleConnect, ref sendData);

                    sendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)Scanner.JOB.DELETE:
                    sendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case (int)Scanner.JOB.DELETEALL:
                    sendBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return sendBuffer;
        }

        /// <summary>
        /// Feeds one received chunk to the parser for the device's current WorkType and returns
        /// what it decoded, or null when WorkType matches no case. nResult tells whether a complete
        /// reply has been assembled (1) and nCommState carries the outcome the scale reported;
        /// scaleConnect is passed by ref because the parsers update its receive buffer, sizes and
        /// LastUploadNo.
        /// </summary>
        public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData recvData = null;

            int nCmdKind = 0;

            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                nCmdKind = (scaleConnect as ScaleDevice).WorkType;
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                nCmdKind = (scaleConnect as ScaleDevice).WorkType;
            }

            switch (nCmdKind)
            {
                case (int)Scanner.JOB.DOWNLOAD:
                    recvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                // UPLOAD and UPLOADONE replies share one parser.
                case (int)Scanner.JOB.UPLOAD:
                case (int)Scanner.JOB.UPLOADONE:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case (int)Scanner.JOB.UPLOADALL:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);

                    // After parsing, the state is remapped for the bulk loop: a record reply
                    // (state 1) becomes -101, and a reply that the upload parser mapped to -99
                    // becomes 1.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;

                case (int)Scanner.JOB.DELETE:
                    recvData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case (int)Scanner.JOB.DELETEALL:
                    recvData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return recvData;
        }

        /// <summary>
        /// Computes the next record number for bulk upload from the device's LastUploadNo and
        /// writes it into sendData, which must be a ScannerMap. For a connection that is neither
        /// Ethernet nor serial the last number stays 0, so record 1 is requested.
        /// </summary>
        private void SetNextUploadNo(IConnect scaleConnect, ref IData sendData) 
        {
            int nLastUploadNo = 0;

            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                nLastUploadNo = (scaleConnect as ScaleDevice).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                nLastUploadNo = (scaleConnect as ScaleDevice).LastUploadNo;
            }

            ScannerMap scannerMap = (ScannerMap)sendData;
            scannerMap.nNo = (uint)(nLastUploadNo + 1);
        }

        /// <summary>
        /// Swaps two states for the bulk-upload loop and passes every other value through
        /// unchanged: -99 becomes 1 and 1 becomes -101, while for instance 5 stays 5. Each input is
        /// tested once, so a 1 produced from -99 is not turned into -101 in the same call.
        /// </summary>
        private int ChangeStateForUploadAll(int nCommState)
        {
            int nRetCommState = nCommState;

            switch(nCommState)
            {
                case -99:
                    nRetCommState = 1;
                    break;

                case 1:
                    nRetCommState = -101;
                    break;
            }

            return nRetCommState;
        }

        /// <summary>
        /// Builds a write frame for one ScannerMap record: a body of optional fields is assembled
        /// first in a scratch buffer, a BCC byte over that body is appended, and an ASCII header
        /// carrying the record number and body length is put in front. All text is encoded with
        /// nLanguage's code page through Language.GetBufferAsCodePage. Returns null with nResult
        /// -1003 when nNo is below 1; otherwise nResult is 1.
        /// </summary>
        public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            Byte[] byCommand = null;
            Byte[] byStrSend = null;
            // The body is built here before the header because the header's L field needs its
            // final length; fields that together exceed these 4096 bytes make Buffer.BlockCopy
            // throw.
            Byte[] byTotalBuffer = new Byte[4096];

            string strVersion = "";

            // get model-info and version-info
            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                (scaleConnect as ScaleDevice).ScaleInfo.GetModel();
                strVersion = (scaleConnect as ScaleDevice).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                (scaleConnect as ScaleDevice).ScaleInfo.GetModel();
                strVersion = (scaleConnect as ScaleDevice).ScaleInfo.GetVersion();
            }

            int nTotalSize = 0;
            int nCommandPos = 0;

            int nDataVersion = VERSION.GetIntDataVer(strVersion);
            VERSION.GetStrFwVer(strVersion);

            // for data pointer
            ScannerMap sendScannerMap = (ScannerMap)sendData;

            // checking send-data
            if (sendScannerMap.nNo < 1) {
                // A record number of 0 is rejected before anything is built, leaving byCommand
                // null.
                nResult = -1003;
                return byCommand;
            }

            // model mapping code
            if (!string.IsNullOrEmpty(sendScannerMap.strMappingCode)) {
                // The mapping code is encoded first so that its byte count goes into the P field,
                // written as hex followed by '.' and then the raw bytes; a 3-byte code gives
                // "P=03." followed by the 3 bytes.
                Byte[] tempData = Language.GetBufferAsCodePage(sendScannerMap.strMappingCode, nLanguage);
                nTotalSize = tempData.Length;

                // "P = " all data ASCII
                byStrSend = Language.GetBufferAsCodePage(string.Format("P={0:X2}.", nTotalSize), nLanguage);
                System.Buffer.BlockCopy(byStrSend, 0, byTotalBuffer, nCommandPos, byStrSend.Length);
                nCommandPos += byStrSend.Length;

                System.Buffer.BlockCopy(tempData, 0, byTotalBuffer, nCommandPos, nTotalSize);
                nCommandPos += nTotalSize; 
            }

            // department
            if (sendScannerMap.nDeptNo > 0) {
                // Department is written only when above 0, as four hex digits plus '.', e.g. 26
                // gives "h=001A.".
                byStrSend = Language.GetBufferAsCodePage(string.Format("h={0:X4}.", sendScannerMap.nDeptNo), nLanguage);
                System.Buffer.BlockCopy(byStrSend, 0, byTotalBuffer, nCommandPos, byStrSend.Length);
                nCommandPos += byStrSend.Length;
            }

            // plu
            if (sendScannerMap.nPlu > 0) {
                // PLU is written only when above 0, as six hex digits plus '.', e.g. 300 gives
                // "j=00012C.".
                byStrSend = Language.GetBufferAsCodePage(string.Format("j={0:X6}.", sendScannerMap.nPlu), nLanguage);
                System.Buffer.BlockCopy(byStrSend, 0, byTotalBuffer, nCommandPos, byStrSend.Length);
                nCommandPos += byStrSend.Length;
            }

            // nTotalSize now holds the body length without the checksum; this is the value the
            // header's L field reports.
            nTotalSize = nCommandPos;

            // The BCC is computed over body bytes 0 to nTotalSize-1 and stored right after them;
            // nCommandPos then counts the checksum too.
            byTotalBuffer[nCommandPos] = CHECKSUM.GetBcc(byTotalBuffer, 0, nTotalSize);
            nCommandPos++;

            // "W32F06,XXXXLXXX:" ASCII
            string strTemp = string.Format("W32F06,{0:X4}L{1:X3}:", sendScannerMap.nNo, nTotalSize);
            // Worked example: nNo 5 with only department 26 and PLU 300 gives a 16-byte body, so
            // the header is "W32F06,0005L010:" and byCommand holds those 16 header bytes, the 16
            // body bytes and one BCC byte, 33 in all.
            nTotalSize = nCommandPos;
            nCommandPos = 0;

            byStrSend = Language.GetBufferAsCodePage(strTemp, nLanguage);

            if (byCommand == null) {
                byCommand = new Byte[nTotalSize + byStrSend.Length];
            }

            System.Buffer.BlockCopy(byStrSend, 0, byCommand, nCommandPos, byStrSend.Length);
            nCommandPos += byStrSend.Length;

            System.Buffer.BlockCopy(byTotalBuffer, 0, byCommand, nCommandPos, nTotalSize);
            nCommandPos += nTotalSize;

            nResult = 1;
            return byCommand;
        }

        /// <summary>
        /// Builds the read request for one record: "R33F06," followed by nNo as four hex digits and
        /// a line feed, e.g. nNo 10 gives "R33F06,000A" plus the line feed. No record data is sent.
        /// Returns null with nResult -1003 when nNo is below 1.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            Byte[] byCommand = null;
            Byte[] byStrSend = null;

            string strVersion = "";

            // get model-info and version-info
            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                (scaleConnect as ScaleDevice).ScaleInfo.GetModel();
                strVersion = (scaleConnect as ScaleDevice).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                (scaleConnect as ScaleDevice).ScaleInfo.GetModel();
                strVersion = (scaleConnect as ScaleDevice).ScaleInfo.GetVersion();
            }

            // compare version
            int nCommandPos = 0;

            string strNation = VERSION.GetNation(strVersion);
            int nDataVersion = VERSION.GetIntDataVer(strVersion);
            int nMainVersion = VERSION.GetIntMainVer(strVersion);

            // for data pointer
            ScannerMap sendScannerMap = (ScannerMap)sendData;

            // checking send-data
            if (sendScannerMap.nNo < 1) {
                nResult = -1003;
                return byCommand;
            }

            // "R33F06,0xXXXX,L0xXXXX:" -> "R33F06,0xXXXX" .. upload didnt convey data info
            byStrSend = Language.GetBufferAsCodePage(string.Format("R33F06,{0:X4}", sendScannerMap.nNo), nLanguage);
            byCommand = new Byte[byStrSend.Length+1];
            System.Buffer.BlockCopy(byStrSend, 0, byCommand, nCommandPos, byStrSend.Length);
            byCommand[byStrSend.Length] = (Byte)('\n');

            // The array always holds at least the line feed, so this branch sets nResult to 1.
            if (byCommand.Length != 0) {
                nResult = 1;
            }
            else {
                nResult = 0;
            }

            return byCommand;
        }

        /// <summary>
        /// Returns null and leaves nResult as the caller passed it, so an UPLOADONE job produces no
        /// frame.
        /// </summary>
        public byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        /// <summary>
        /// Builds the delete request for one record: "C41F33,06" followed by nNo as four hex digits
        /// and a line feed, e.g. nNo 10 gives "C41F33,06000A". Rejects nNo below 1 with nResult
        /// -1003 and a null result; otherwise nResult is 1 because the array is never empty.
        /// </summary>
        public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            Byte[] byCommand = null;
            Byte[] byStrSend = null;

            string strVersion = "";

            // get model-info and version-info
            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                (scaleConnect as ScaleDevice).ScaleInfo.GetModel();
                strVersion = (scaleConnect as ScaleDevice).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                (scaleConnect as ScaleDevice).ScaleInfo.GetModel();
                strVersion = (scaleConnect as ScaleDevice).ScaleInfo.GetVersion();
            }

            // compare version
            int nCommandPos = 0;

            string strNation = VERSION.GetNation(strVersion);
            int nDataVersion = VERSION.GetIntDataVer(strVersion);
            int nMainVersion = VERSION.GetIntMainVer(strVersion);

            // for data pointer
            ScannerMap sendScannerMap = (ScannerMap)sendData;

            // checking send-data
            if (sendScannerMap.nNo < 1) {
                nResult = -1003;
                return byCommand;
            }

            // "C41F33,06XXXX" .. delete only one
            byStrSend = Language.GetBufferAsCodePage(string.Format("C41F33,06{0:X4}", sendScannerMap.nNo), nLanguage);
            byCommand = new Byte[byStrSend.Length+1];
            System.Buffer.BlockCopy(byStrSend, 0, byCommand, nCommandPos, byStrSend.Length);
            byCommand[byStrSend.Length] = (Byte)('\n');

            if (byCommand.Length != 0) {
                nResult = 1;
            }
            else {
                nResult = 0;
            }

            return byCommand;
        }

        /// <summary>
        /// Builds the fixed delete-all request "C41F32,06" plus a line feed; sendData is not read,
        /// so no record number is checked and nResult is 1 whenever the method returns.
        /// </summary>
        public byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            Byte[] byCommand = null;
            Byte[] byStrSend = null;

            string strVersion = "";

            // get model-info and version-info
            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                (scaleConnect as ScaleDevice).ScaleInfo.GetModel();
                strVersion = (scaleConnect as ScaleDevice).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                (scaleConnect as ScaleDevice).ScaleInfo.GetModel();
                strVersion = (scaleConnect as ScaleDevice).ScaleInfo.GetVersion();
            }

            // compare version
            int nCommandPos = 0;

            string strNation = VERSION.GetNation(strVersion);
            int nDataVersion = VERSION.GetIntDataVer(strVersion);
            int nMainVersion = VERSION.GetIntMainVer(strVersion);

            // "C41F32,06" .. delete all
            byStrSend = Language.GetBufferAsCodePage(string.Format("C41F32,06"), nLanguage);
            byCommand = new Byte[byStrSend.Length+1];
            System.Buffer.BlockCopy(byStrSend, 0, byCommand, nCommandPos, byStrSend.Length);
            byCommand[byStrSend.Length] = (Byte)('\n');

            if (byCommand.Length != 0) {
                nResult = 1;
            }
            else {
                nResult = 0;
            }

            return byCommand;
        }

        /// <summary>
        /// Parses the scale's answer to a write frame. Null or empty input sets nCommState -97
        /// without touching the receive buffer; otherwise the chunk is appended by CheckRecvPacket
        /// and parsing waits until that returns 1. At the data position, 'O' is followed by a
        /// four-hex-digit result code and 'E' by a two-hex-digit error code, both mapped to
        /// nCommState; any other byte gives -97. The returned ScannerMap is always empty.
        /// </summary>
        public IData Interprete4Download(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            ScannerMap recvScannerMap = new ScannerMap();

            if (btNowBuffer == null || nNowSize == 0) {
                nCommState = -97;
                return recvScannerMap;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            // An incomplete reply returns here with nResult 8, or 0 after a reset, and nCommState
            // unchanged, so the caller keeps feeding chunks.
            if (nResult != 1) {
                return recvScannerMap;
            }

            Byte[] btDataBuffer = null;
            int nRecvCurSize = 0;

            // Parsing reads the device's accumulated buffer and size, not btNowBuffer, since a
            // reply may have arrived in several chunks.
            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                nRecvCurSize = (scaleConnect as ScaleDevice).m_nRecvCurSize;
                btDataBuffer = (scaleConnect as ScaleDevice).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                nRecvCurSize = (scaleConnect as ScaleDevice).m_nRecvCurSize;
                btDataBuffer = (scaleConnect as ScaleDevice).m_arrRecvBuffer;
            }

            int nByteSize = 0;
            int nDataPos = 0;
            Byte[] btTemp = null;

            int nResultCode = 0;

            // GetDataPosition locates the reply byte; when it is at or past the end of the
            // received bytes the method returns with nResult 1 and nCommState unchanged.
            nDataPos = RecvHandler.GetDataPosition(btDataBuffer, nRecvCurSize);

            // 0x252 "%R",0x0D,0x0A down
            if (nDataPos >= nRecvCurSize)
            {
                return recvScannerMap;
            }

            // The command is command success or fail. Return code is not base
            if (btDataBuffer[nDataPos] == 'O')
            {
                // Checking code of return code
                ++nDataPos;

                // Four hex characters must follow 'O'; a short reply sets -97 rather than reading
                // past nRecvCurSize.
                nByteSize = 4;
                if (nDataPos + nByteSize > nRecvCurSize) {
                    nCommState = -97;
                    return recvScannerMap;
                }

                btTemp = new Byte[nByteSize];
                Buffer.BlockCopy(btDataBuffer, nDataPos, btTemp, 0, nByteSize);

                // The code is parsed as hex, so "O0001" gives 1 and state 1, "O0082" gives 130 and
                // state -82, and 153 maps to -89; a code with no case is passed through as its
                // positive value. Non-hex characters make Convert.ToInt32 throw.
                nResultCode = Convert.ToInt32(Language.GetStringOfBuffer(btTemp), 16);
                switch (nResultCode)
                {
                    case 1:
                        nCommState = 1;
                        break;

                    case 130:
                        nCommState = -82;
                        break;

                    case 153:
                        nCommState = -89;
                        break;

                    default:
                        nCommState = nResultCode;
                        break;
                }
            }
            // This is error code
            else if (btDataBuffer[nDataPos] == 'E')
            {
                // Checking code of return code
                ++nDataPos;

                nByteSize = 2;
                if (nDataPos + nByteSize > nRecvCurSize) {
                    nCommState = -97;
                    return recvScannerMap;
                }
                btTemp = new Byte[nByteSize];
                Buffer.BlockCopy(btDataBuffer, nDataPos, btTemp, 0, nByteSize);

                // Error codes use two hex digits: "E97" parses to 151 and maps to -97, "EFE" to
                // 254 and -254; other values pass through unchanged.
                nResultCode = Convert.ToInt32(Language.GetStringOfBuffer(btTemp), 16);
                switch (nResultCode)
                {
                    case 151:
                        nCommState = -97;
                        break;

                    case 254:
                        nCommState = -254;
                        break;

                    default:
                        nCommState = nResultCode;
                        break;
                }
            }
            else {
                nCommState = -97;
            }

            // nResult 1 only means a complete reply was parsed; whether the scale accepted the
            // write is in nCommState.
            nResult = 1;
            return recvScannerMap;
        }

        /// <summary>
        /// Parses the scale's answer to a read request. A reply starting with 'W' is walked byte by
        /// byte with nState as a state machine: state 0 collects the record number between ',' and
        /// 'L', state 1 the length between 'L' and ':', and the later states, compared against
        /// ModelInfo.ScannerSection values, pick out the P=, h= and j= fields into the returned
        /// ScannerMap. A reply starting with 'R' carries only a two-hex-digit code that is mapped
        /// to nCommState; any other first byte gives -97.
        /// </summary>
        public IData Interprete4Upload(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            ScannerMap recvScannerMap = new ScannerMap();

            string strValue = "";
            Byte[] btTemp = null;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != 1) {
                return recvScannerMap;
            }

            Byte[] btDataBuffer = null;
            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                nRecvCurSize = (scaleConnect as ScaleDevice).m_nRecvCurSize;
                btDataBuffer = (scaleConnect as ScaleDevice).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                nRecvCurSize = (scaleConnect as ScaleDevice).m_nRecvCurSize;
                btDataBuffer = (scaleConnect as ScaleDevice).m_arrRecvBuffer;
            }

            string strVersion = "";

            // get model-info and version-info
            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                strVersion = (scaleConnect as ScaleDevice).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                strVersion = (scaleConnect as ScaleDevice).ScaleInfo.GetVersion();
            }

            int nResultCode = 0;
            int nCnt1 = 0;
            int nCnt2 = 0;
            int nByteSize = 0;
            int nState = 0;

            string strNation = VERSION.GetNation(strVersion);
            int nDataVersion = VERSION.GetIntDataVer(strVersion);
            int nMainVersion = VERSION.GetIntMainVer(strVersion);
            int nNowPos = 0;

            bool fTemp = false;

            // btDataBuffer[0] is the first byte of the assembled reply; for upload jobs
            // CheckRecvPacket has already discarded buffers that start with anything other than
            // 'W' or 'R'.
            if (btDataBuffer[nCnt2] == 'W') {
                while (nCnt2 < nRecvCurSize)
                {
                    // nCnt2 is advanced at the top of every pass, so index 0 ('W') is never stored
                    // and each state branch sees the next byte.
                    ++nCnt2;

                    if (nCnt2 >= nRecvCurSize) {
                        break;
                    }

                    if (nState == 0) {
                        // A ',' starts collecting the record number from the following byte;
                        // characters are appended as hex text until 'L' is seen.
                        if (btDataBuffer[nCnt2] == ',') {
                            fTemp = true;
                            strValue = "";
                            ++nCnt2;

                            if (nCnt2 >= nRecvCurSize) {
                                break;
                            }
                        }
                        else if (btDataBuffer[nCnt2] == 'L') {
                            fTemp = false;
                            ++nState;
                        }

                        if (fTemp == true) {
                            strValue += Convert.ToChar(btDataBuffer[nCnt2]).ToString();
                        }

                        // On reaching 'L' the number is parsed as hex and also stored as the
                        // device's LastUploadNo, which SetNextUploadNo uses for the next request;
                        // e.g. ",0005L" gives nNo 5 and the next bulk request asks for 6.
                        if (nState == 1) {
                            recvScannerMap.nNo = Convert.ToUInt32(strValue, 16);

                            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                                (scaleConnect as ScaleDevice).LastUploadNo = (int)(recvScannerMap.nNo);
                            }
                            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                                (scaleConnect as ScaleDevice).LastUploadNo = (int)(recvScannerMap.nNo);
                            }
                        }
                    }

                    // The same pass that left state 0 on 'L' falls into this branch with the same
                    // byte, so the length text starts right after 'L' and ends at ':'.
                    if (nState == 1) {
                        if (btDataBuffer[nCnt2] == 'L') {
                            fTemp = true;
                            strValue = "";
                            ++nCnt2;

                            if (nCnt2 >= nRecvCurSize) {
                                break;
                            }
                        }

                        else if (btDataBuffer[nCnt2] == ':') {
                            fTemp = false;
                            ++nState;
                        }

                        if (fTemp == true) {
                            strValue += Convert.ToChar(btDataBuffer[nCnt2]).ToString();
                        }

                        // nNowPos receives the parsed length as hex, e.g. "L010:" gives 16.
                        if (nState == 2) {
                            nNowPos = Convert.ToUInt16(strValue, 16);
                        }
                    }

                    // From here the checks run in the order mapping code, department, PLU, end,
                    // each advancing nState by one after it reads its field; a field is looked for
                    // only while nState equals its section value.
                    if (nState == (int)ModelInfo.ScannerSection.DATASTART) {
                        if (btDataBuffer[nCnt2] == ':') {
                            strValue = "";
                            ++nCnt2;
                        }

                        // The P length is two hex digits; nCnt2 += 3 then skips those digits and
                        // the '.' after them, so "P=03." followed by three bytes yields those
                        // three bytes as the mapping code. A length that would run past
                        // nRecvCurSize ends the scan.
                        if (nCnt2 + 1 < nRecvCurSize && btDataBuffer[nCnt2] == 'P' && btDataBuffer[nCnt2+1] == '=') {
                            nCnt1 = 2;
                            nCnt2 += 2;

                            if (nCnt2 + nCnt1 > nRecvCurSize) {
                                break;
                            }

                            btTemp = new Byte[nCnt1];
                            Buffer.BlockCopy(btDataBuffer, nCnt2, btTemp, 0, nCnt1);

                            strValue = Language.GetStringOfBuffer(btTemp);
                            nByteSize = Convert.ToInt32(strValue, 16);

                            nCnt2 += 3;
                            if (nByteSize < 0 || nCnt2 + nByteSize > nRecvCurSize) {
                                break;
                            }

                            btTemp = new Byte[nByteSize];
                            Buffer.BlockCopy(btDataBuffer, nCnt2, btTemp, 0, nByteSize);

                            strValue = Language.GetStringOfBuffer(btTemp);
                            recvScannerMap.strMappingCode = strValue;

                            nCnt2 += nByteSize; 

                            nState++;
                        }
                    }

                    if (nState == (int)ModelInfo.ScannerSection.DEPARTNO) {
                        // Six characters after "h=" are read as one hex number into nDeptNo; fewer
                        // than six remaining bytes end the scan.
                        if (nCnt2 + 1 < nRecvCurSize && btDataBuffer[nCnt2] == 'h' && btDataBuffer[nCnt2 + 1] == '=') {
                            nCnt1 = 6;
                            nCnt2 += 2;

                            if (nCnt2 + nCnt1 > nRecvCurSize) {
                                break;
                            }

                            btTemp = new Byte[nCnt1];
                            Buffer.BlockCopy(btDataBuffer, nCnt2, btTemp, 0, nCnt1);

                            strValue = Language.GetStringOfBuffer(btTemp);
                            recvScannerMap.nDeptNo = Convert.ToUInt16(strValue, 16);

                            nCnt2 += nCnt1; 

                            nState++;
                        }
                    }

                    if (nState == (int)ModelInfo.ScannerSection.PLUNO) {
                        // Likewise six characters after "j=" are read as one hex number into nPlu.
                        if (nCnt2 + 1 < nRecvCurSize && btDataBuffer[nCnt2] == 'j' && btDataBuffer[nCnt2 + 1] == '=') {
                            nCnt1 = 6;
                            nCnt2 += 2;

                            if (nCnt2 + nCnt1 > nRecvCurSize) {
                                break;
                            }

                            btTemp = new Byte[nCnt1];
                            Buffer.BlockCopy(btDataBuffer, nCnt2, btTemp, 0, nCnt1);

                            strValue = Language.GetStringOfBuffer(btTemp);
                            recvScannerMap.nPlu = Convert.ToUInt16(strValue, 16);

                            nCnt2 += nCnt1; 

                            nState++;
                        }
                    }


                    // At the end state an 'R' stops the scan, while a 'W' starts another record:
                    // stepping nCnt2 back one lets the loop's increment land on the 'W' again with
                    // nState reset to 0, so a later record's fields overwrite earlier ones in the
                    // same ScannerMap.
                    if (nState == (int)ModelInfo.ScannerSection.DATAEND) {
                        if (nCnt2 >= nRecvCurSize) {
                            break;
                        }

                        if (btDataBuffer[nCnt2] == 'R') {
                            break;
                        }
                        else if (btDataBuffer[nCnt2] == 'W') {
                            --nCnt2; 

                            nState = 0; 
                        }
                    }
                }

                // A 'W' reply always ends with state 1, even if the scan stopped early on a short
                // field; nResult stays 1 from CheckRecvPacket.
                nCommState = 1;
            }
            else 
            {
                if (btDataBuffer[nCnt2] == 'R') {
                    // For an 'R' reply the two characters after the byte at the data position are
                    // the hex result code; nNo is cleared to 0 and a short reply gives -97. For
                    // instance "99" parses to 153 and maps to -99, which bulk upload then turns
                    // into 1.
                    int nNextPos = RecvHandler.GetDataPosition(btDataBuffer, nRecvCurSize);

                    recvScannerMap.nNo = 0;
                    ++nNextPos;
                    nCnt1 = 2;
                    if (nNextPos < 0 || nNextPos + nCnt1 > nRecvCurSize) {
                        nCommState = -97;
                        return recvScannerMap;
                    }

                    btTemp = new Byte[nCnt1];
                    Buffer.BlockCopy(btDataBuffer, nNextPos, btTemp, 0, nCnt1);

                    strValue = Language.GetStringOfBuffer(btTemp);
                    nResultCode = Convert.ToInt32(strValue, 16);

                    switch (nResultCode)
                    {
                        case 130:
                            nCommState = -82;
                            break;

                        case 153:
                            nCommState = -99;
                            break;

                        default:
                            nCommState = nResultCode;
                            break;
                    }
                }
                else {
                    nCommState = -97;
                }
            }

            return recvScannerMap;
        }

        /// <summary>
        /// Parses the answer to a single delete. The text from RecvHandler.GetStartPosition up to
        /// the first line feed is gathered as strName before the reply is inspected; if the byte at
        /// the data position is 'E', the next two hex characters give an error code (130 to -82,
        /// 153 to -99, others unchanged), otherwise strName is stored in the returned ScannerMap
        /// and nCommState is 1.
        /// </summary>
        public IData Interprete4Delete(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            ScannerMap recvScannerMap = new ScannerMap();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != 1) {
                return recvScannerMap;
            }

            Byte[] btDataBuffer = null;
            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                nRecvCurSize = (scaleConnect as ScaleDevice).m_nRecvCurSize;
                btDataBuffer = (scaleConnect as ScaleDevice).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                nRecvCurSize = (scaleConnect as ScaleDevice).m_nRecvCurSize;
                btDataBuffer = (scaleConnect as ScaleDevice).m_arrRecvBuffer;
            }

            if (btDataBuffer == null || nRecvCurSize == 0) {
                nCommState = -97;
                return recvScannerMap;
            }

            int nByteSize = 0;
            int nDataPos = 0;
            Byte[] btTemp = null;

            int nResultCode = 0;

            // jump "%R", packet-size, ','
            int nCnt = 0;
            // strName collects bytes one by one as chars from the start position until a line feed
            // or the end of the received bytes; with no line feed it takes everything up to
            // nRecvCurSize.
            string strName = "";
            for (int i = RecvHandler.GetStartPosition(btDataBuffer, nRecvCurSize); // data start position, data length, data start position+data length .. calculate position
                i+nCnt < nRecvCurSize && btDataBuffer[i+nCnt] != (char)(ASCII.LF);       // first data must be string. when data listed last, it is end-code as 0x0A
                nCnt++)
            {
                strName += Convert.ToChar(btDataBuffer[i + nCnt]);
            }

            // As in the download parser, a data position past the end returns with nResult 1 and
            // nCommState unchanged, and the gathered name is dropped.
            nDataPos = RecvHandler.GetDataPosition(btDataBuffer, nRecvCurSize);

            // 0x252 "%R",0x0D,0x0A down
            if (nDataPos >= nRecvCurSize) {
                return recvScannerMap;
            }

            // This is error code
            if (btDataBuffer[nDataPos] == 'E')
            {
                // Checking code of return code
                ++nDataPos;

                nByteSize = 2;
                if (nDataPos + nByteSize > nRecvCurSize) {
                    nCommState = -97;
                    return recvScannerMap;
                }

                btTemp = new Byte[nByteSize];
                Buffer.BlockCopy(btDataBuffer, nDataPos, btTemp, 0, nByteSize);

                nResultCode = Convert.ToInt32(Language.GetStringOfBuffer(btTemp), 16);
                switch (nResultCode)
                {
                    case 130:
                        nCommState = -82;
                        break;

                    case 153:
                        nCommState = -99;
                        break;

                    default:
                        nCommState = nResultCode;
                        break;
                }
            }
            else {
                // save name value
                recvScannerMap.strName = strName;
                // Any byte other than 'E' at the data position counts as success.
                nCommState = 1;
            }

            nResult = 1;
            return recvScannerMap;
        }

        /// <summary>
        /// Parses the answer to delete-all with the same steps and error mapping as
        /// Interprete4Delete, but returns a GaltaVia SaleMsg instead of a ScannerMap, with strName
        /// set only on success.
        /// </summary>
        public IData Interprete4DeleteAll(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.SaleMsg recvDataMap = new GaltaVia.Data.Structure.SaleMsg();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != 1) {
                return recvDataMap;
            }

            Byte[] btDataBuffer = null;
            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                nRecvCurSize = (scaleConnect as ScaleDevice).m_nRecvCurSize;
                btDataBuffer = (scaleConnect as ScaleDevice).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                nRecvCurSize = (scaleConnect as ScaleDevice).m_nRecvCurSize;
                btDataBuffer = (scaleConnect as ScaleDevice).m_arrRecvBuffer;
            }

            if (btDataBuffer == null || nRecvCurSize == 0) {
                nCommState = -97;
                return recvDataMap;
            }

            int nByteSize = 0;
            int nDataPos = 0;
            Byte[] btTemp = null;

            int nResultCode = 0;

            int nCnt = 0;
            string strName = "";
            for (int i = RecvHandler.GetStartPosition(btDataBuffer, nRecvCurSize);
                i + nCnt < nRecvCurSize && btDataBuffer[i + nCnt] != (char)(ASCII.LF); // first data must be string. when data listed last, it is end-code as 0x0A
                nCnt++) {
                strName += Convert.ToChar(btDataBuffer[i + nCnt]);
            }

            nDataPos = RecvHandler.GetDataPosition(btDataBuffer, nRecvCurSize);

            // 0x252 "%R",0x0D,0x0A down
            if (nDataPos >= nRecvCurSize) {
                return recvDataMap;
            }

            // This is error code
            if (btDataBuffer[nDataPos] == 'E') {
                // Checking code of return code
                ++nDataPos;

                nByteSize = 2;
                if (nDataPos + nByteSize > nRecvCurSize) {
                    nCommState = -97;
                    return recvDataMap;
                }

                btTemp = new Byte[nByteSize];
                Buffer.BlockCopy(btDataBuffer, nDataPos, btTemp, 0, nByteSize);

                nResultCode = Convert.ToInt32(Language.GetStringOfBuffer(btTemp), 16);

                switch (nResultCode)
                {
                    case 130:
                        nCommState = -82;
                        break;

                    case 153:
                        nCommState = -99;
                        break;

                    default:
                        nCommState = nResultCode;
                        break;
                }
            }
            else {
                // save name value
                recvDataMap.strName = strName;
                nCommState = 1;
            }

            nResult = 1;
            return recvDataMap;
        }

        /// <summary>
        /// Appends a received chunk to the device's m_arrRecvBuffer and decides whether a whole
        /// reply is present. Returns 1 when complete, 0 after discarding the buffer and resetting
        /// the device's current and expected sizes, and 8 while more bytes are needed or when the
        /// chunk is empty. Upload jobs are measured by an expected size; other jobs are complete
        /// once a ':' is followed by a byte that is not an ASCII letter or digit.
        /// </summary>
        private int CheckRecvPacket(Byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nRetCode = 8;

            int nRecvCurSize = 0;
            int nRecvExpectSize = 0;
            int nCmdKind = 0;
            byte[] btDataBuffer = null;

            int nCnt = 0;

            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                nRecvCurSize = (scaleConnect as ScaleDevice).m_nRecvCurSize;
                nRecvExpectSize = (scaleConnect as ScaleDevice).m_nRecvExpectSize;
                nCmdKind = (scaleConnect as ScaleDevice).WorkType;
                btDataBuffer = (scaleConnect as ScaleDevice).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                nRecvCurSize = (scaleConnect as ScaleDevice).m_nRecvCurSize;
                nRecvExpectSize = (scaleConnect as ScaleDevice).m_nRecvExpectSize;
                nCmdKind = (scaleConnect as ScaleDevice).WorkType;
                btDataBuffer = (scaleConnect as ScaleDevice).m_arrRecvBuffer;
            }

            // A chunk that cannot be appended (null source, size larger than its array, negative
            // held size, or held size plus chunk beyond the device buffer) clears everything and
            // returns 0, so the next chunk starts a new reply. A non-positive nRecvSize skips this
            // check.
            if (nRecvSize > 0 &&
                (btRecvBuffer == null || nRecvSize > btRecvBuffer.Length || nRecvCurSize < 0 || nRecvCurSize + nRecvSize > btDataBuffer.Length))
            {
                Array.Clear(btDataBuffer, 0, btDataBuffer.Length);

                if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                    (scaleConnect as ScaleDevice).m_nRecvCurSize = 0;
                    (scaleConnect as ScaleDevice).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                    (scaleConnect as ScaleDevice).m_nRecvCurSize = 0;
                    (scaleConnect as ScaleDevice).m_nRecvExpectSize = 0;
                }

                return 0;
            }

            // With bytes already held, the chunk goes after them; otherwise the buffer is wiped
            // and the chunk becomes the start of a new reply. E.g. 10 held bytes plus a 6-byte
            // chunk give nRecvCurSize 16.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, btDataBuffer, nRecvCurSize, nRecvSize);

                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0) 
            {
                Array.Clear(btDataBuffer, 0, btDataBuffer.Length);
                Array.Copy(btRecvBuffer, 0, btDataBuffer, 0, nRecvSize);

                nRecvCurSize = nRecvSize;
            }
            else {
                return nRetCode;
            }

            // The new size is written back before any completeness check so that the parsers,
            // which read m_nRecvCurSize, see the full count.
            if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                (scaleConnect as ScaleDevice).m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                (scaleConnect as ScaleDevice).m_nRecvCurSize = nRecvCurSize;
            }

            // Upload replies must start with 'W' (a record) or 'R' (a short result); anything else
            // is discarded and 0 returned.
            if (nCmdKind == (int)(Scanner.JOB.UPLOAD) ||
                nCmdKind == (int)(Scanner.JOB.UPLOADONE) ||
                nCmdKind == (int)(Scanner.JOB.UPLOADALL)) 
            {
                //first data is error
                if (btDataBuffer[0] != 'W' && btDataBuffer[0] != 'R') 
                {
                    Array.Clear(btDataBuffer, 0, btDataBuffer.Length);

                    if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                        (scaleConnect as ScaleDevice).m_nRecvCurSize = 0;
                        (scaleConnect as ScaleDevice).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                        (scaleConnect as ScaleDevice).m_nRecvCurSize = 0;
                        (scaleConnect as ScaleDevice).m_nRecvExpectSize = 0;
                    }

                    return 0;
                }

                string strTemp = string.Format("expectsize:{0}  cursize:{1}", nRecvExpectSize, nRecvCurSize);

                // checking expect & current size
                if (btDataBuffer[0] == 'W') {
                    // The expected size of a 'W' reply is computed once, when 16 or more bytes are
                    // present and none was stored yet: the four characters at offset 11 are read
                    // as hex and 17 is added, e.g. "0010" gives 16 + 17 = 33. It is stored on the
                    // device so later chunks reuse it.
                    if (nRecvExpectSize == 0 && nRecvCurSize >= 16) {
                        Byte[] btTemp = new Byte[4];
                        Buffer.BlockCopy(btDataBuffer, 11, btTemp, 0, 4);

                        nRecvExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(btTemp), 16);
                        nRecvExpectSize += 17;

                        if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                            (scaleConnect as ScaleDevice).m_nRecvExpectSize = nRecvExpectSize;
                        }
                        else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                            (scaleConnect as ScaleDevice).m_nRecvExpectSize = nRecvExpectSize;
                        }
                    }
                } else if (btDataBuffer[0] == 'R') {
                    // An 'R' reply is treated as complete at 8 bytes; this value is local and not
                    // stored on the device.
                    nRecvExpectSize = 8;
                }

                // A zero expected size, as when a 'W' reply has fewer than 16 bytes, keeps the
                // result at 8.
                if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0) {
                    nRetCode = 1;
                }
            }
            else {
                string strTemp = string.Format("check count:{0}", nRecvCurSize);

                // Other jobs accept replies starting with '^', 'C' or 'R'; any other first byte
                // clears the buffer and sizes and returns 0.
                if (nRecvCurSize > 0)
                {
                    //first data is error
                    if (btDataBuffer[0] != '^' && btDataBuffer[0] != 'C' && btDataBuffer[0] != 'R') 
                    {
                        if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.ETHERNET)) {
                            Array.Clear(btDataBuffer, 0, btDataBuffer.Length);

                            (scaleConnect as ScaleDevice).m_nRecvCurSize = 0;
                            (scaleConnect as ScaleDevice).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)(Scale.DEVICEKIND.SERIAL)) {
                            Array.Clear(btDataBuffer, 0, btDataBuffer.Length);

                            (scaleConnect as ScaleDevice).m_nRecvCurSize = 0;
                            (scaleConnect as ScaleDevice).m_nRecvExpectSize = 0;
                        }

                        return 0;
                    }

                    // Completion is found by scanning for ':' and then for the first byte after it
                    // that is not 0-9, a-z or A-Z, such as a line feed; e.g. "...:O0001" followed
                    // by a line feed returns 1 at the line feed. If every byte after ':' is
                    // alphanumeric the scan reaches the end and 8 is returned.
                    for (nCnt = 0; nCnt < nRecvCurSize; ++nCnt)
                    {
                        if (btDataBuffer[nCnt] == ':' /*0x3A*/)
                        {
                            ++nCnt;
                            for (; nCnt < nRecvCurSize; ++nCnt)
                            {
                                if (btDataBuffer[nCnt] < '0' || btDataBuffer[nCnt] > '9')
                                {
                                    if (btDataBuffer[nCnt] < 'a' || btDataBuffer[nCnt] > 'z')
                                    {
                                        if (btDataBuffer[nCnt] < 'A' || btDataBuffer[nCnt] > 'Z')
                                        {
                                            nRetCode = 1;
                                            return nRetCode;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return nRetCode;
        }
    }
}
