/*
 * Builds the text commands that move traceability records (an ID, weight, breed, slaughter date
 * and similar fields) between the host and a scale, and interprets the scale's replies. MakePacket
 * and RecvPacket both read the WorkType of the connection, which is either a
 * Zaldetor.Ethernet.Client or a Zaldetor.Serial.Port, and route to the matching Make4 or
 * Interprete4 method for download, upload, upload-all, delete-one or delete-all. Every Interprete4
 * method first passes the new bytes to CheckRecvPacket, which appends them to the receive buffer
 * and counters owned by the connection and reports whether a whole frame has arrived; only then is
 * the frame parsed from that shared buffer. For upload-all, Interprete4Upload stores the record
 * number it read as LastUploadNo, and the next MakePacket asks for that number plus one. Results
 * go back through ref parameters: nResult says whether a packet was built or a frame is complete,
 * and nCommState carries the scale's status.
 */
using System;

namespace Cl5k
{
    /// <summary>
    /// All members are static and keep no state of their own; everything that must survive between
    /// calls (the receive buffer, its fill level, the expected frame size, WorkType and
    /// LastUploadNo) lives on the connection object passed in.
    /// </summary>
    public static class KrTraceability
    {
        /* W33F11,xxxxxxxxxL003:(data)(CR) */
        public static byte[] MakePacket(
            int nLanguage,
            Zaldetor.IConnect scaleConnect,
            GaltaVia.Data.IData sendData,
            ref int nResult)
        {
            // Returns the bytes to send for the connection's current WorkType, or null when the
            // work type matches no case; nResult is set by the chosen builder and is left as the
            // caller passed it for an unknown work type.
            byte[] btRet = null;
            int nWorkType = 0;
            // Only kinds 1 and 2 are read; any other kind keeps nWorkType at 0, which falls to the
            // default case and returns null.
            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
            }

            // Work types 2000 and 2002 build the same read request; 2002 first moves the record
            // number forward so that each call fetches the record after the one last received.
            switch (nWorkType)
            {
                case 1000://downlaod
                    btRet = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2000://uplaod
                    btRet = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2001://upload one
                    btRet = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2002://upload all
                    // Must run before Make4Upload, since it overwrites nNo in sendData with
                    // LastUploadNo + 1; e.g. after record 5 was read, the request asks for record
                    // 6.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btRet = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 5000://remove one
                    btRet = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 5001://remove all
                    btRet = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                default:
                    break;
            }//switch (nWorkType)

            return (btRet);
        }//MakePacket

        
        /// <summary>
        /// Parses one received chunk according to the connection's WorkType and returns the decoded
        /// record; scaleConnect is passed by ref because CheckRecvPacket updates the receive
        /// counters kept on it. With an unknown work type null is returned and nResult and
        /// nCommState stay as the caller set them.
        /// </summary>
        public static GaltaVia.Data.IData RecvPacket(
            int nLanguage,
            byte[] btRecvBuffer,
            int nRecvSize,
            ref Zaldetor.IConnect scaleConnect,
            ref int nResult,
            ref int nCommState)
        {
            GaltaVia.Data.IData retRecvData = null;

            int nWorkType = 0;
            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
            }

            // The parser is chosen from the same WorkType that MakePacket used, so the work type
            // has to stay unchanged between sending a command and reading its reply, or the reply
            // goes through the wrong parser.
            switch (nWorkType)
            {
                case 1000://downlaod
                    retRecvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize,
                        ref scaleConnect, ref nResult, ref nCommState);
                    break;
                // Upload and upload-one replies go through the same parser.
                case 2000://uplaod
                case 2001://upload one
                    retRecvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize,
                        ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2002://uplaod all
                    retRecvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize,
                        ref scaleConnect, ref nResult, ref nCommState);
                    // Applied after parsing, so the upload-all loop sees the state translated by
                    // ChangeStateForUploadAll rather than the raw reply status.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case 5000://remove one
                    retRecvData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize,
                        ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 5001://remove all
                    retRecvData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize,
                        ref scaleConnect, ref nResult, ref nCommState);
                    break;
                default:
                    break;
            }//switch (nWorkType)

            return (retRecvData);
        }//RecvPacket

        /// <summary>
        /// Reads LastUploadNo from the connection, which Interprete4Upload sets from the number in
        /// each received record, and writes the next number into sendData. A connection of another
        /// kind leaves the base at 0, so record 1 is requested; sendData must be a KTraceability or
        /// the cast throws.
        /// </summary>
        private static void SetNextUploadNo(
            Zaldetor.IConnect scaleConnect,
            ref GaltaVia.Data.IData sendData)
        {
            int nLastUploadNo = 0;
            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                nLastUploadNo = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                nLastUploadNo = ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo;
            }//else if (scaleConnect.GetKind() == 2)//connection kind serial

            ((GaltaVia.Data.Structure.KTraceability)sendData).nNo = (uint)(nLastUploadNo + 1);
        }//SetNextUploadNo

        /// <summary>
        /// Translates the status of an upload-all reply: -99 becomes 1 and 1 becomes -101, while
        /// every other value passes through unchanged. So a reply reporting no more data finishes
        /// with the ordinary success state, and a record that did arrive is reported as -101.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int nResultState;
            switch (nCommState)
            {
                case -99://nodata so end
                    nResultState = 1;
                    break;
                case 1://nextdata
                    nResultState = -101;
                    break;
                default:
                    nResultState = nCommState;
                    break;
            }//switch (nCommState)

            return nResultState;
        }//ChangeStateForUploadAll

        /* W 33F11,00010L003:(data)(CR) 02 ack 
         * frame size 8 
         * W 33F11,00010L003:D=04.0001 이력번호01.G=01.W=09.J=JJJJ.B=BMB002.S=SH01.P=04.R=RR
         * (CR) ==> differ sex (0) ==> data
         */
        public static byte[] Make4Download(
            int nLanguage,
            Zaldetor.IConnect scaleConnect,
            GaltaVia.Data.IData sendData,
            ref int nResult)
        {
            // Builds a write frame carrying one record: a header with the record number in four
            // hex digits and the field length in three, then the tagged fields, then one checksum
            // byte. Returns null with nResult -1003 when the record has neither a number nor an
            // ID; otherwise nResult is 1.
            byte[] btTmp = null;
            byte[] btRet = null;

            /* set Max 0x1000 = 4096
             * 전문 크기
             * "Wnn F07,nnnn Lnnn:Data(Checksum)CR" 최소 15 바이트이다.
             * D 및 W 는 끝에 (.)을 추가하였다. (실제는 except (.))
             * 어차피 데이타가 클것이다.
             */
            byte[] btDataBuffer = new byte[4096];
            string strTmp = "";
            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nSendDataSize = 0;
            int nDataOffset = 0;
            // Nation, data version and main version, taken from the scale's version string, choose
            // which optional fields are written and which of the two layouts below is used.
            int nNation = Zaldetor.VERSION.GetNation(strVersion);
            int nIntDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nIntMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);
            GaltaVia.Data.Structure.KTraceability cdKTraceabilityData =
                (GaltaVia.Data.Structure.KTraceability)sendData;

            // Only a record with no number and no ID is refused; a record with an ID and nNo 0 is
            // still sent, with "0000" as the number in the header.
            if ((cdKTraceabilityData.nNo < 1) &&
                (String.IsNullOrEmpty(cdKTraceabilityData.strTraceabilityID)))
            {
                /* never download data */
                nResult = -1003;

                return (btRet);
            }

            /* 이력번호를 ASCII로 변환 한다. */
            if (!String.IsNullOrEmpty(cdKTraceabilityData.strTraceabilityID))
            {
                // The ID is converted with the language's code page and its byte length, not its
                // character count, goes into the two hex digits; e.g. "12345678" gives
                // "D=08.12345678". No dot follows the value, so the next tag starts right after
                // it.
                byte[] btAddData = GaltaVia.Language.GetBufferAsCodePage(cdKTraceabilityData.strTraceabilityID, nLanguage);
                nSendDataSize = btAddData.Length;
                strTmp = String.Format("D={0:X2}.", nSendDataSize);
                btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                nDataOffset += btTmp.Length;
                Buffer.BlockCopy(btAddData, 0, btDataBuffer, nDataOffset, nSendDataSize);
                nDataOffset += nSendDataSize;
            }//if (!String.IsNullOrEmpty(cdKTraceabilityData.strTraceabilityID))

            /* 등급번호 (Pund Version 1.88 and 16.x Version higher) */
            if (nIntMainVer > 188) //1.88
            {
                // The grade number goes as "G=" plus two hex digits with no length field, only for
                // main versions above 188 and only when nonzero; e.g. 10 gives "G=0A.".
                if (cdKTraceabilityData.nGradeNo > 0)
                {
                    strTmp = String.Format("G={0:X2}.", cdKTraceabilityData.nGradeNo);
                    btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                    nDataOffset += btTmp.Length;
                }//if (cdKTraceabilityData.nGradeNo > 0)
            }//if (nIntMainVer > 188)

            /* 무게 */
            if (cdKTraceabilityData.nWeight > 0)
            {
                // Clamps to 9999999 so the decimal text never exceeds seven digits; e.g. 12345678
                // is sent as "W=07.9999999".
                if (cdKTraceabilityData.nWeight > 9999999)
                {
                    cdKTraceabilityData.nWeight = 9999999;
                }

                // The weight is written in decimal, unlike the hex codes around it, and
                // Interprete4Upload parses it back as decimal; e.g. 1500 gives "W=04.1500".
                strTmp = String.Format("{0:D}", cdKTraceabilityData.nWeight);
                byte[] btAddData = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                nSendDataSize = btAddData.Length;
                strTmp = String.Format("W={0:X2}.", nSendDataSize);
                btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                nDataOffset += btTmp.Length;
                Buffer.BlockCopy(btAddData, 0, btDataBuffer, nDataOffset, nSendDataSize);
                nDataOffset += nSendDataSize;
            }//if (cdKTraceabilityData.nWeight > 0)

            /* 품종 */
            if (!String.IsNullOrEmpty(cdKTraceabilityData.strBreed))
            {
                // Breed and slaughterhouse text use the same length-prefixed form as the ID, under
                // B and S.
                byte[] btAddData = GaltaVia.Language.GetBufferAsCodePage(cdKTraceabilityData.strBreed, nLanguage);
                nSendDataSize = btAddData.Length;
                strTmp = String.Format("B={0:X2}.", nSendDataSize);
                btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                nDataOffset += btTmp.Length;
                Buffer.BlockCopy(btAddData, 0, btDataBuffer, nDataOffset, nSendDataSize);
                nDataOffset += nSendDataSize;
            }//if (!String.IsNullOrEmpty(cdKTraceabilityData.strBreed))

            /* 도축장 */
            if (!String.IsNullOrEmpty(cdKTraceabilityData.strSlaughtHouse))
            {
                byte[] btAddData = GaltaVia.Language.GetBufferAsCodePage(cdKTraceabilityData.strSlaughtHouse, nLanguage);
                nSendDataSize = btAddData.Length;
                strTmp = String.Format("S={0:X2}.", nSendDataSize);
                btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                nDataOffset += btTmp.Length;
                Buffer.BlockCopy(btAddData, 0, btDataBuffer, nDataOffset, nSendDataSize);
                nDataOffset += nSendDataSize;
            }//if (!String.IsNullOrEmpty(cdKTraceabilityData.strSlaughtHouse))

            /* 이력 종류 */
            if (cdKTraceabilityData.nType > 0)
            {
                // The record type is a two-hex-digit code without a length, sent only when
                // nonzero; it also takes part in choosing the layout below.
                strTmp = String.Format("L={0:X2}.", cdKTraceabilityData.nType);
                btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                nDataOffset += btTmp.Length;
            }//if (cdKTraceabilityData.nType > 0)

            // The alternative layout is used only when the version reports nation 1 with data
            // version 108 and the record type is 1; it sends the lot part under F and the grade
            // text under M. Every other combination takes the default branch with slaughter date,
            // farm, reserved text, grade, action and harmful codes.
            if ((nNation == 1) && (nIntDataVer == 108) && (cdKTraceabilityData.nType == 1))/* 미국 소 version 10.8,  (0:simple, 1:all) */
            {
                /* 소 (미국)*/
                /* 생산번호 */
                if (!String.IsNullOrEmpty(cdKTraceabilityData.strLotPart))
                {
                    byte[] btAddData = GaltaVia.Language.GetBufferAsCodePage(cdKTraceabilityData.strLotPart, nLanguage);
                    nSendDataSize = btAddData.Length;
                    // F carries the lot part here, while the default branch uses the same tag for
                    // the farm; Interprete4Upload always stores an F value in strFarm.
                    strTmp = String.Format("F={0:X2}.", nSendDataSize);
                    btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                    nDataOffset += btTmp.Length;
                    Buffer.BlockCopy(btAddData, 0, btDataBuffer, nDataOffset, nSendDataSize);
                    nDataOffset += nSendDataSize;
                }//if (!String.IsNullOrEmpty(cdKTraceabilityData.strLotPart))

                /* 등급 */
                if (!String.IsNullOrEmpty(cdKTraceabilityData.strGrade))
                {
                    byte[] btAddData = GaltaVia.Language.GetBufferAsCodePage(cdKTraceabilityData.strGrade, nLanguage);
                    nSendDataSize = btAddData.Length;
                    strTmp = String.Format("M={0:X2}.", nSendDataSize);
                    btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                    nDataOffset += btTmp.Length;
                    Buffer.BlockCopy(btAddData, 0, btDataBuffer, nDataOffset, nSendDataSize);
                    nDataOffset += nSendDataSize;
                }//if (!String.IsNullOrEmpty(cdKTraceabilityData.strGrade))
            }//if ((nNation == 1) && (nIntDataVer == 108) && (cdKTraceabilityData.nType == 1))/* 미국 소 verseion 10.8 ,  (0:simple, 1:all) */  
            else //Default Korea
            {
                /* 도축일자 */
                if ((cdKTraceabilityData.nSlaughtYear > 0) &&
                    (cdKTraceabilityData.nSlaughtMonth > 0) &&
                    (cdKTraceabilityData.nSlaughtDay > 0))
                {
                    // The date goes as three entries Z=0, Z=1 and Z=2 for year, month and day,
                    // each two hex digits, only when all three parts are nonzero. Years after 2000
                    // are sent as an offset: 2023 gives 23, written "Z=0:17."; month 11 gives
                    // "Z=1:0B.". Interprete4Upload adds 2000 back to any year below 2000.
                    if (cdKTraceabilityData.nSlaughtYear > 2000)
                    {
                        strTmp = String.Format("Z=0:{0:X2}.", (cdKTraceabilityData.nSlaughtYear - 2000));
                    }
                    else
                    {
                        strTmp = String.Format("Z=0:{0:X2}.",cdKTraceabilityData.nSlaughtYear);
                    }//if (cdKTraceabilityData.nSlaughtYear > 2000)
                    btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                    nDataOffset += btTmp.Length;
                    strTmp = String.Format("Z=1:{0:X2}.", cdKTraceabilityData.nSlaughtMonth);
                    btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                    nDataOffset += btTmp.Length;
                    strTmp = String.Format("Z=2:{0:X2}.", cdKTraceabilityData.nSlaughtDay);
                    btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                    nDataOffset += btTmp.Length;
                }//if ((cdKTraceabilityData.nSlaughtYear > 0) && (cdKTraceabilityData.nSlaughtMonth > 0) && (cdKTraceabilityData.nSlaughtDay > 0))

                /* 사육장 */
                if (!String.IsNullOrEmpty(cdKTraceabilityData.strFarm))
                {
                    // In this layout F carries the farm text, length-prefixed like the ID.
                    byte[] btAddData = GaltaVia.Language.GetBufferAsCodePage(cdKTraceabilityData.strFarm, nLanguage);
                    nSendDataSize = btAddData.Length;
                    strTmp = String.Format("F={0:X2}.", nSendDataSize);
                    btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                    nDataOffset += btTmp.Length;
                    Buffer.BlockCopy(btAddData, 0, btDataBuffer, nDataOffset, nSendDataSize);
                    nDataOffset += nSendDataSize;
                }//if (!String.IsNullOrEmpty(cdKTraceabilityData.strFarm))

                /* 예비 */
                if (!String.IsNullOrEmpty(cdKTraceabilityData.strReserved))
                {
                    byte[] btAddData = GaltaVia.Language.GetBufferAsCodePage(cdKTraceabilityData.strReserved, nLanguage);
                    nSendDataSize = btAddData.Length;
                    strTmp = String.Format("R={0:X2}.", nSendDataSize);
                    btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                    nDataOffset += btTmp.Length;
                    Buffer.BlockCopy(btAddData, 0, btDataBuffer, nDataOffset, nSendDataSize);
                    nDataOffset += nSendDataSize;
                }//if (!String.IsNullOrEmpty(cdKTraceabilityData.strReserved)) 

                /* 등급 (Pund Version lower than 1.89) */
                if (nIntMainVer < 189) //1.89
                {
                    // Below main version 189 the grade text goes here as M; from 189 on the
                    // nGradeNo code sent as G above takes its place, so this layout uses exactly
                    // one of the two grade forms depending on the version.
                    if (!String.IsNullOrEmpty(cdKTraceabilityData.strGrade))
                    {
                        byte[] btAddData = GaltaVia.Language.GetBufferAsCodePage(cdKTraceabilityData.strGrade, nLanguage);
                        nSendDataSize = btAddData.Length;
                        strTmp = String.Format("M={0:X2}.", nSendDataSize);
                        btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                        Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                        nDataOffset += btTmp.Length;
                        Buffer.BlockCopy(btAddData, 0, btDataBuffer, nDataOffset, nSendDataSize);
                        nDataOffset += nSendDataSize;
                    }//if (!String.IsNullOrEmpty(cdKTraceabilityData.strGrade))
                }

                /* 조치사항 */
                if (cdKTraceabilityData.nAction > 0)
                {
                    // Action and harmful are two-hex-digit codes without a length, each sent only
                    // when nonzero; e.g. an action of 2 gives "A=02.".
                    strTmp = String.Format("A={0:X2}.", cdKTraceabilityData.nAction);
                    btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                    nDataOffset += btTmp.Length;
                }//if (cdKTraceabilityData.nAction > 0)

                /* 유해성 */
                if (cdKTraceabilityData.nHarmful > 0)
                {
                    strTmp = String.Format("H={0:X2}.", cdKTraceabilityData.nHarmful);
                    btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                    nDataOffset += btTmp.Length;
                }//if (cdKTraceabilityData.nHarmful > 0)
            }//else //Default Korea

            // nSendDataSize now counts only the field bytes; this is the value written after L in
            // the header and the span the checksum covers.
            nSendDataSize = nDataOffset;

            /* CHECKSUM */
            btDataBuffer[nDataOffset] = Zaldetor.CHECKSUM.GetBcc(btDataBuffer, 0, nSendDataSize);

            // The checksum byte sits right after the fields and is computed over the field bytes
            // only, not over the header prepended below.
            nDataOffset++;

            // Header example: record 1 with 20 bytes of fields gives "W30F07,0001L014:", so L
            // holds the length without the checksum byte.
            strTmp = String.Format("W30F07,{0:X4}L{1:X3}:", cdKTraceabilityData.nNo, nSendDataSize);
            // From here nSendDataSize includes the checksum byte, so the copy below takes the
            // fields plus checksum; with 20 field bytes and the 16-byte header the frame is 37
            // bytes.
            nSendDataSize = nDataOffset;
            nDataOffset = 0;

            btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);

            // btRet is still null at this point, so a buffer of exactly header plus fields plus
            // checksum is always allocated.
            if (btRet == null)
            {
                btRet = new byte[nSendDataSize + btTmp.Length];
            }//if (btRet == null)

            Buffer.BlockCopy(btTmp, 0, btRet, nDataOffset, btTmp.Length);
            nDataOffset += btTmp.Length;
            Buffer.BlockCopy(btDataBuffer, 0, btRet, nDataOffset, nSendDataSize);
            nDataOffset += nSendDataSize;

            /* success make packet  */
            nResult = 1;

            return (btRet);
        }//Make4Download
        
        /*
         * send R31F07,xxxx
         * recv W02,31F07,xxxxL003:D=04.이력번호.....:checksum
         */
         public static byte[] Make4Upload(
            int nLanguage,
            Zaldetor.IConnect scaleConnect,
            GaltaVia.Data.IData sendData,
            ref int nResult)
        {
            // Builds the read request for one record: "R31F07," plus the record number in four hex
            // digits, then one 0x0A byte. nNo 0 is refused with nResult -1003 and a null result.
            // E.g. nNo 291 gives "R31F07,0123" followed by 0x0A, 12 bytes. Upload-all uses it too,
            // after SetNextUploadNo has set nNo.
            byte[] btTmp = null;
            byte[] btRet = null;
            string strTmp = "";
            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nDataOffset = 0;
            int nNation = Zaldetor.VERSION.GetNation(strVersion);
            int nIntDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nIntMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);
            GaltaVia.Data.Structure.KTraceability cdKTraceabilityData =
                (GaltaVia.Data.Structure.KTraceability)sendData;
            
            if (cdKTraceabilityData.nNo < 1)
            {
                /* never upload data */
                nResult = -1003;

                return (btRet);
            }//if (cdKTraceabilityData.nNo < 1)

            /* R31F07,xxxx */
            btTmp = GaltaVia.Language.GetBufferAsCodePage(String.Format("R31F07,{0:X4}", cdKTraceabilityData.nNo), nLanguage);
            btRet = new byte[btTmp.Length + 1];
            Buffer.BlockCopy(btTmp, 0, btRet, nDataOffset, btTmp.Length); /* add text */
            // The terminator is the single byte 0x0A written at the last index, outside the code
            // page conversion.
            btRet[btTmp.Length] = 0x000A;/* CR */

            if (btRet.Length != 0)
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
            }

            return (btRet);
        }//Make4Upload

         public static byte[] Make4UploadOne(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
         {
             return null;
         }


        /*
         *ONE DELETE (27)
         * send C 41F31,07000123 (14 bytes)
         * recv w03,30F07,xxxxCR
         */
         public static byte[] Make4DeleteOne(
            int nLanguage,
            Zaldetor.IConnect scaleConnect,
            GaltaVia.Data.IData sendData,
            ref int nResult)
        {
            // Builds either a delete command or a rewrite of the record, chosen by nHarmful; a
            // record number below 1 is refused with -1003 and null. Any nHarmful other than 0 or 1
            // returns null and leaves nResult as it was.
            byte[] btTmp = null;
            byte[] btRet = null;
            string strTmp = "";
            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nDataOffset = 0;
            int nNation = Zaldetor.VERSION.GetNation(strVersion);
            int nIntDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nIntMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);
            GaltaVia.Data.Structure.KTraceability cdKTraceabilityData =
                (GaltaVia.Data.Structure.KTraceability)sendData;
            
            if (cdKTraceabilityData.nNo < 1)
            {
                /* never delete data */
                nResult = -1003;

                return (btRet);
            }//if (cdKTraceabilityData.nNo < 1)

            // With nHarmful 0 the command is "C41F31,07" plus the number in four hex digits and
            // 0x0A; e.g. nNo 0x123 gives "C41F31,070123".
            if (cdKTraceabilityData.nHarmful == 0)// all
            {
                /* C41F31,07000123 */
                btTmp = GaltaVia.Language.GetBufferAsCodePage(String.Format("C41F31,07{0:X4}",cdKTraceabilityData.nNo), nLanguage);
                btRet = new byte[btTmp.Length + 1];
                Buffer.BlockCopy(btTmp, 0, btRet, nDataOffset, btTmp.Length); /* add text */
                btRet[btTmp.Length] = 0x000A;/* CR */

                if (btRet.Length != 0)
                {
                    nResult = 1;
                }
                else
                {
                    nResult = 0;
                }
            }//if (cdKTraceabilityData.nHarmful == 0)// all
            else if (cdKTraceabilityData.nHarmful == 1) // modify
            {
                /* 이력번호를 ASCII로 변환 한다. */
                int nSendDataSize = 0;
                // With nHarmful 1 a write frame like Make4Download's is sent instead, holding only
                // the ID and an action flag. btRet first serves as a 4096-byte scratch area for
                // the fields, and btDataBuffer receives the finished frame, which replaces btRet
                // at the end.
                byte[] btDataBuffer = null; 
                if (btRet == null)
                {
                    btRet = new byte[4096];
                }//if (btRet == null)

                /* 이력번호를 ASCII로 변환 한다. */
                if (!String.IsNullOrEmpty(cdKTraceabilityData.strTraceabilityID))
                {
                    byte[] btAddData = GaltaVia.Language.GetBufferAsCodePage(cdKTraceabilityData.strTraceabilityID, nLanguage);
                    nSendDataSize = btAddData.Length;
                    btTmp = GaltaVia.Language.GetBufferAsCodePage(String.Format("D={0:X2}.", nSendDataSize), nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btRet, nDataOffset, btTmp.Length);
                    nDataOffset += btTmp.Length;
                    Buffer.BlockCopy(btAddData, 0, btRet, nDataOffset, nSendDataSize);
                    nDataOffset += nSendDataSize;
                }//if (!String.IsNullOrEmpty(cdKTraceabilityData.strTraceabilityID))

                /* 조치사항 */
                if (cdKTraceabilityData.nAction > 0)
                {
                    // The action is sent as the fixed text "A=1." whenever nAction is nonzero,
                    // whatever its value; the offset moves by the four characters of that text.
                    btTmp = GaltaVia.Language.GetBufferAsCodePage("A=1.", nLanguage);
                    Buffer.BlockCopy(btTmp, 0, btRet, nDataOffset, btTmp.Length);
                    nDataOffset += 4;
                }//if (cdKTraceabilityData.nAction > 0)

                // As in Make4Download, L gets the field length without the checksum byte, and the
                // checksum covers only the fields.
                nSendDataSize = nDataOffset;

                /* CHECKSUM */
                btRet[nDataOffset] = Zaldetor.CHECKSUM.GetBcc(btRet, 0, nSendDataSize);

                nDataOffset++;

                // E.g. record 5 with "D=04.ABCD" and "A=1." (13 field bytes) gives the header
                // "W30F07,0005L00D:".
                strTmp = String.Format("W30F07,{0:X4}L{1:X3}:", cdKTraceabilityData.nNo, nSendDataSize);
                nSendDataSize = nDataOffset;
                nDataOffset = 0;

                btTmp = GaltaVia.Language.GetBufferAsCodePage(strTmp, nLanguage);

                if (btDataBuffer == null)
                {
                    btDataBuffer = new byte[nSendDataSize + btTmp.Length];
                }//if (btDataBuffer == null)

                Buffer.BlockCopy(btTmp, 0, btDataBuffer, nDataOffset, btTmp.Length);
                nDataOffset += btTmp.Length;
                Buffer.BlockCopy(btRet, 0, btDataBuffer, nDataOffset, nSendDataSize);
                nDataOffset += nSendDataSize;

                /* success make packet  */
                nResult = 1;

                btRet = btDataBuffer;

            }//if (cdKTraceabilityData.nHarmful == 1) 

            return (btRet);
        }//Make4DeleteOne

        /*
         * ALL DELETE (29)
         * send C41F30,07
         * recv r03,30F07CR
         */
         public static byte[] Make4DeleteAll(
            int nLanguage,
            Zaldetor.IConnect scaleConnect,
            GaltaVia.Data.IData sendData,
            ref int nResult)
        {
            // Sends the fixed command "C41F30,07" followed by 0x0A, 10 bytes in all; sendData is
            // not read.
            byte[] btTmp = null;
            byte[] btRet = null;
            string strTmp = "";
            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nDataOffset = 0;
            int nNation = Zaldetor.VERSION.GetNation(strVersion);
            int nIntDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nIntMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);

            /* C41F30,07 */
            btTmp = GaltaVia.Language.GetBufferAsCodePage(String.Format("C41F30,07"), nLanguage);
            btRet = new byte[btTmp.Length + 1];
            Buffer.BlockCopy(btTmp, 0, btRet, nDataOffset, btTmp.Length); /* add text */
            btRet[btTmp.Length] = 0x000A;/* CR */

            if (btRet.Length != 0)
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
            }

            return (btRet);
        }//Make4DeleteAll

        /* 
         * 31 W 33F11 02 ack 
         * 26 W33F11,00010L003:D=04.0001 이력번호01.G=01.W=09.J=JJJJ.B=BMB002.S=SH01.P=04.R=RR
         */
        /* from scal correct : W 33F11,00001L003:D=04.1234 */
        public static GaltaVia.Data.IData Interprete4Download(
            int nLanguage,
            byte[] btNowBuffer,
            int nNowSize,
            ref Zaldetor.IConnect scaleConnect,
            ref int nResult,
            ref int nCommState)
        {
            // Decodes the scale's answer to a download. An empty chunk sets nCommState -97 before
            // anything is buffered. Once CheckRecvPacket reports a full frame, the byte at the
            // data position marks an acknowledgement ('O' plus four hex digits) or an error ('E'
            // plus two hex digits). The returned record holds no parsed fields; nCommState and
            // nResult carry the outcome.
            GaltaVia.Data.Structure.KTraceability sales = new GaltaVia.Data.Structure.KTraceability();
            if ((btNowBuffer == null) || (nNowSize == 0))
            {
                nCommState = -97;
                return (sales);
            }

            // nResult 0 means the buffer was reset and 8 means the frame is still incomplete;
            // either way the empty record is returned and nCommState is not touched.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return (sales);
            }

            byte[] btCheckBuffer = null;
            int nCheckPosition = 0;
            int nCheckSize = 0;
            // The frame is parsed from the connection's accumulated buffer, not from btNowBuffer,
            // because a reply can arrive over several chunks.
            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                nCheckPosition = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btCheckBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                nCheckPosition = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btCheckBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            int nOffset = 0;
            byte[] tmpBuff;
            int nData = 0;
            // GetDataPosition locates the status byte; if it lies at or beyond the filled length,
            // nothing is parsed and nCommState keeps its previous value while nResult stays 1.
            int nPs = RecvHandler.GetDataPosition(btCheckBuffer, nCheckPosition);
            if (nPs < nCheckPosition)
            {
                if (btCheckBuffer[nPs] == (byte)0x4F) /* O */
                {                        
                    ++nPs;
                    nOffset = 4;
                    tmpBuff = new byte[nOffset];
                    Buffer.BlockCopy(btCheckBuffer, nPs, tmpBuff, 0, nOffset);
                    // The four characters after 'O' are parsed as hex; "0001" maps to state 1 and
                    // "0082" to -82, and unlisted codes pass through as their numeric value, e.g.
                    // "0010" becomes 16.
                    nData = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(tmpBuff), 16);

                    switch (nData)
                    {
                        case 0x1:
                            nCommState = 1;
                            break;
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -89;
                            break;
                        default:
                            nCommState = nData;
                            break;
                    }//switch (nData)
                    
                }
                else if (btCheckBuffer[nPs] == (byte)0x45) /* E오류 */
                {
                    ++nPs;
                    nOffset = 2;
                    tmpBuff = new byte[nOffset];
                    Buffer.BlockCopy(btCheckBuffer, nPs, tmpBuff, 0, nOffset);
                    // An error code is two hex digits; "97" maps to -97 and "FE" to -254, others
                    // pass through, e.g. "10" gives 16. nNo is zeroed to mark the record as
                    // failed.
                    nData = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(tmpBuff), 16);

                    switch (nData)
                    {
                        case 0x97:
                            nCommState = -97;
                            break;
                        case 0xFE:
                            nCommState = -254;
                            break;
                        default:
                            nCommState = nData;
                            break;
                    }//switch (nData)
                    sales.nNo = 0;
                    
                }
                else
                {
                    // A status byte that is neither 'O' nor 'E' is treated like a missing reply,
                    // -97.
                    nCommState = -97;
                    /* not defined in packet structure. */
                }//if (btCheckBuffer[nPs] == 0x4F)
                /* success */
                nResult = 1;
            }//if (nPs < nCheckPosition)

            return (sales);
        }//Interprete4Download
        
        /*
         * recv W 31F07,XXXXL003:D=04.이력번호.....:checksum
         */        
        public static GaltaVia.Data.IData Interprete4Upload(
            int nLanguage,
            byte[] btNowBuffer,
            int nNowSize,
            ref Zaldetor.IConnect scaleConnect,
            ref int nResult,
            ref int nCommState)
        {
            // Decodes a record returned by the scale. A frame starting with 'W' carries one or
            // more records and is walked byte by byte; a frame starting with 'R' carries an error
            // code. nCommState becomes 1 after a walk, a mapped code after an 'R' frame, and -97
            // on unknown frames or on lengths that run past the received data.
            GaltaVia.Data.Structure.KTraceability sales =
                new GaltaVia.Data.Structure.KTraceability();
            byte[] tmpBuff = null;
            string strTmp = "";
            string strVersion = "";

            // Unlike the download parser, an empty chunk goes straight to CheckRecvPacket, which
            // returns 8 for it, so nCommState stays unchanged.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return (sales);
            }

            byte[] btCheckBuffer = null;
            int nCheckPosition = 0;

            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                nCheckPosition = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btCheckBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                nCheckPosition = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btCheckBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                strVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nOffset = 0;
            int nData = 0;
            int nDataSize = 0;
            int nCheckSum = 0;
            int nNation = Zaldetor.VERSION.GetNation(strVersion);
            int nIntDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nIntMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);
            int nResultData = 0;
            bool isHandleDecimal = false;

            // nCheckSum serves as a stage counter: 0 collects the text after the last comma up to
            // 'L' as the record number, 1 collects the text between 'L' and ':' as the length, 2
            // expects "D=", and each field read after that adds one.
            if ((btCheckBuffer[nOffset] == (byte)0x57))    /* W0X31F07,0003L003:D=08.000123451…..CR */
            {
                // Each pass first steps one byte, so the leading 'W' itself is skipped; the field
                // handlers leave nOffset on the next tag or on a dot, and the step at the top
                // moves on from there.
                while (nOffset < nCheckPosition)
                {
                    ++nOffset;

                    if (nCheckSum == 0)
                    {
                        // A comma restarts collection, so with two commas in the header only the
                        // digits after the last one become the number; e.g. ",31F07,0123L" yields
                        // 0x123 = 291.
                        if (btCheckBuffer[nOffset] == ',')
                        {
                            isHandleDecimal = true;
                            strTmp = "";
                            ++nOffset;
                        }
                        else if (btCheckBuffer[nOffset] == 'L')
                        {
                            isHandleDecimal = false;
                            ++nCheckSum;
                        }

                        if (isHandleDecimal == true)
                        {
                            strTmp += Convert.ToChar(btCheckBuffer[nOffset]);
                        }
                            
                        if (nCheckSum == 1)
                        {
                            // The number is parsed as hex and kept as LastUploadNo on the
                            // connection; SetNextUploadNo reads it to request the next record
                            // during upload-all.
                            sales.nNo = Convert.ToUInt32(strTmp, 16);

                            if (scaleConnect.GetKind() == 1)//connection kind ethernet
                            {
                                ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = (int)sales.nNo;
                            }
                            else if (scaleConnect.GetKind() == 2)//connection kind serial
                            {
                                ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = (int)sales.nNo;
                            }
                        }//if (nCheckSum == 1)
                    }//if (nCheckSum == 0)              

                    if (nCheckSum == 1)
                    {
                        if (btCheckBuffer[nOffset] == 'L')
                        {
                            isHandleDecimal = true;
                            strTmp = "";
                            ++nOffset;
                        }
                        else if (btCheckBuffer[nOffset] == ':')
                        {
                            isHandleDecimal = false;
                            ++nCheckSum;
                        }

                        if (isHandleDecimal == true)
                        {
                            strTmp += Convert.ToChar(btCheckBuffer[nOffset]);
                        }
                            
                        if (nCheckSum == 2)
                        {
                            nDataSize = Convert.ToUInt16(strTmp, 16);
                        }
                    }

                    if (nCheckSum == 2)
                    {
                        if (btCheckBuffer[nOffset] == ':')
                        {
                            strTmp = "";
                            ++nOffset;
                        }

                        // For "D=08." the two hex digits after "D=" give length 8, the offset then
                        // skips those digits and the dot, the 8 ID bytes are read, and nOffset
                        // lands on the byte after them.
                        if ((btCheckBuffer[nOffset] == (byte)'D') && (btCheckBuffer[nOffset + 1] == (byte)'='))
                        {
                            nData = 2;
                            nOffset = nOffset + 2;

                            tmpBuff = new byte[nData];
                            Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                            strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                            nData = Convert.ToInt32(strTmp, 16);
                            nOffset = nOffset + 3;

                            // A length reaching past the filled part of the buffer ends parsing
                            // with -97, keeping the fields already read; nResult is still 1
                            // because the frame itself was complete.
                            if (!IsInRecvRange(nOffset, nData, nCheckPosition))
                            {
                                nCommState = -97;
                                nResult = 1;
                                return sales;
                            }

                            tmpBuff = new byte[nData];
                            Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                            strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                            sales.strTraceabilityID = strTmp;

                            nOffset = nOffset + nData;
                            ++nCheckSum;
                        }//if ((btCheckBuffer[nOffset] == 'D') && (btCheckBuffer[nOffset + 1] == '='))
                    }//if (nCheckSum == 2)

                    // A date entry looks like "Z=0:17.": the character at +2 chooses year, month
                    // or day and the two hex digits at +4 hold the value; afterwards nOffset rests
                    // on the dot. Each entry adds one stage, so the three parts count as three.
                    if ((btCheckBuffer[nOffset] == 'Z') && (btCheckBuffer[nOffset + 1] == '=') && (btCheckBuffer[nOffset + 3] == ':'))
                    {
                        nData = 1;
                        nOffset = nOffset + 2;

                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        nDataSize = Convert.ToInt32(strTmp, 16);

                        nData = 2;
                        nOffset = nOffset + 2;
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);

                        switch (nDataSize)
                        {
                            case 0: // slaugth day => year
                                sales.nSlaughtYear = Convert.ToUInt16(strTmp, 16);
                                // The year arrives as an offset from 2000, so "17" (23) becomes
                                // 2023; a value already at 2000 or above is kept as is.
                                if (sales.nSlaughtYear < 2000)
                                {
                                    sales.nSlaughtYear += 2000;
                                }
                                break;
                            case 1: // slaugth day => month
                                sales.nSlaughtMonth = Convert.ToUInt16(strTmp, 16);
                                break;
                            case 2: // slaugth day => day
                                sales.nSlaughtDay = Convert.ToUInt16(strTmp, 16);
                                break;
                            default:
                                break;
                        }
                        
                        nOffset = nOffset + nData;
                        ++nCheckSum;
                    }//if ((tmp[index] == 'Z') && (tmp[index + 1] == '=') && (tmp[index + 3] == ':'))

                    // The weight length is hex but the value is parsed as decimal text, matching
                    // how Make4Download writes it; e.g. "W=04.1500" sets 1500.
                    if ((btCheckBuffer[nOffset] == 'W') && (btCheckBuffer[nOffset + 1] == '=') && (btCheckBuffer[nOffset + 4] == '.'))
                    {
                        /* 출력 무게 */
                        nData = 2;
                        nOffset = nOffset + 2;
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        nData = Convert.ToInt32(strTmp, 16);
                        nOffset = nOffset + 3;
                        if (!IsInRecvRange(nOffset, nData, nCheckPosition))
                        {
                            nCommState = -97;
                            nResult = 1;
                            return sales;
                        }
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        sales.nWeight = Convert.ToUInt32(strTmp);
                        nOffset = nOffset + nData;
                        ++nCheckSum;
                    }//if ((tmp[index] == 'W') && (tmp[index + 1] == '=') && (tmp[index + 4] == '.'))

                    // Breed, farm, slaughterhouse and grade text share one form: two hex length
                    // digits, a dot checked at +4, then that many bytes, with the same range check
                    // as the ID.
                    if ((btCheckBuffer[nOffset] == 'B') && (btCheckBuffer[nOffset + 1] == '=') && (btCheckBuffer[nOffset + 4] == '.'))
                    {
                        /* 품종 */
                        nData = 2;
                        nOffset = nOffset + 2;
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        nData = Convert.ToInt32(strTmp, 16);
                        nOffset = nOffset + 3;
                        if (!IsInRecvRange(nOffset, nData, nCheckPosition))
                        {
                            nCommState = -97;
                            nResult = 1;
                            return sales;
                        }
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        sales.strBreed = strTmp;
                        nOffset = nOffset + nData;
                        ++nCheckSum;
                    }//if ((tmp[index] == 'B') && (tmp[index + 1] == '=') && (tmp[index + 4] == '.'))

                    if ((btCheckBuffer[nOffset] == 'F') && (btCheckBuffer[nOffset + 1] == '=') && (btCheckBuffer[nOffset + 4] == '.'))
                    {
                        /* 사육장   */
                        nData = 2;
                        nOffset = nOffset + 2;
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        nData = Convert.ToInt32(strTmp, 16);
                        nOffset = nOffset + 3;
                        if (!IsInRecvRange(nOffset, nData, nCheckPosition))
                        {
                            nCommState = -97;
                            nResult = 1;
                            return sales;
                        }
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        sales.strFarm = strTmp;
                        nOffset = nOffset + nData;
                        ++nCheckSum;
                    }//if ((tmp[index] == 'F') && (tmp[index + 1] == '=') && (tmp[index + 4] == '.'))

                    if ((btCheckBuffer[nOffset] == 'S') && (btCheckBuffer[nOffset + 1] == '=') && (btCheckBuffer[nOffset + 4] == '.'))
                    {
                        /* 도축장 */
                        nData = 2;
                        nOffset = nOffset + 2;
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        nData = Convert.ToInt32(strTmp, 16);
                        nOffset = nOffset + 3;
                        if (!IsInRecvRange(nOffset, nData, nCheckPosition))
                        {
                            nCommState = -97;
                            nResult = 1;
                            return sales;
                        }
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        sales.strSlaughtHouse = strTmp;
                        nOffset = nOffset + nData;
                        ++nCheckSum;
                    }//if ((tmp[index] == 'S') && (tmp[index + 1] == '=') && (tmp[index + 4] == '.'))

                    // Type, grade number, action and harmful are fixed two-hex-digit codes; the
                    // offset moves past the digits and the dot, e.g. "L=01." sets nType 1. The L
                    // and G checks do not test for the dot, the A and H checks do.
                    if ((btCheckBuffer[nOffset] == 'L') && (btCheckBuffer[nOffset + 1] == '='))
                    {
                        /* 0:Simple 1:All*/
                        nData = 2;
                        nOffset = nOffset + 2;
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        sales.nType = (ushort)Convert.ToUInt16(strTmp, 16);
                        nOffset = nOffset + nData + 1;
                        ++nCheckSum;
                    }//if ((tmp[index] == 'L') && (tmp[index + 1] == '='))

                    if ((btCheckBuffer[nOffset] == 'G') && (btCheckBuffer[nOffset + 1] == '='))
                    {
                        nData = 2;
                        nOffset = nOffset + 2;
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        sales.nGradeNo = (ushort)Convert.ToUInt16(strTmp, 16);
                        nOffset = nOffset + nData + 1;
                        ++nCheckSum;
                    }//if ((tmp[index] == 'G') && (tmp[index + 1] == '='))

                    if ((btCheckBuffer[nOffset] == 'M') && (btCheckBuffer[nOffset + 1] == '=') && (btCheckBuffer[nOffset + 4] == '.'))
                    {
                        nData = 2;
                        nOffset = nOffset + 2;
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        nData = Convert.ToInt32(strTmp, 16);
                        nOffset = nOffset + 3;
                        if (!IsInRecvRange(nOffset, nData, nCheckPosition))
                        {
                            nCommState = -97;
                            nResult = 1;
                            return sales;
                        }
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        sales.strGrade = strTmp;
                        nOffset = nOffset + nData;
                        ++nCheckSum;
                    }//if ((tmp[index] == 'M') && (tmp[index + 1] == '=') && (tmp[index + 4] == '.'))

                    if ((btCheckBuffer[nOffset] == 'A') && (btCheckBuffer[nOffset + 1] == '=') && (btCheckBuffer[nOffset + 4] == '.'))
                    {
                        nData = 2;
                        nOffset = nOffset + 2;
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        sales.nAction = (ushort)Convert.ToUInt16(strTmp, 16);
                        nOffset = nOffset + nData + 1;
                        ++nCheckSum;
                    }//if ((tmp[index] == 'A') && (tmp[index + 1] == '=') && (tmp[index + 4] == '.'))

                    if ((btCheckBuffer[nOffset] == 'H') && (btCheckBuffer[nOffset + 1] == '=') && (btCheckBuffer[nOffset + 4] == '.'))
                    {
                        nData = 2;
                        nOffset = nOffset + 2;
                        tmpBuff = new byte[nData];
                        Buffer.BlockCopy(btCheckBuffer, nOffset, tmpBuff, 0, nData);
                        strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                        sales.nHarmful = (ushort)Convert.ToUInt16(strTmp, 16);
                        nOffset = nOffset + nData + 1;
                        ++nCheckSum;
                    }//if ((tmp[index] == 'H') && (tmp[index + 1] == '=') && (tmp[index + 4] == '.'))

                    // Stage 15 is reached only after the ID (stage 3) plus all twelve field
                    // entries: three date parts and W, B, F, S, L, G, M, A, H. Then 'R' ends the
                    // walk, and 'W' starts another record, stepping back one byte so the step at
                    // the top lands on that 'W'. Because the handlers are tried in this fixed
                    // order within a pass, fields are read in full only when they arrive in that
                    // order.
                    if (nCheckSum == 15)	/* 전문 check 가 끝나면 */
                    {
                        if (btCheckBuffer[nOffset] == 'R')
                        {
                            break;
                        }
                        else if (btCheckBuffer[nOffset] == 'W')
                        {
                            --nOffset;
                            nCheckSum = 0;
                            continue;
                        }
                    }//if (nCheckSum == 15)
                }//while (nOffset < nCheckPosition)

                // Set after the walk whatever stage was reached, so a frame missing some fields
                // still reports 1 with those fields left at their defaults.
                nCommState = 1;
            }
            else    /* 전문 server error msg R0X31F07CR일 경우 이력번호가 0 이 들어가 있다. */
            {
                // An 'R' frame is a failure reply: nNo is set to 0 and the two hex digits after
                // the data position give the code, "82" becoming -82, "99" becoming -99 and others
                // passing through; ChangeStateForUploadAll turns -99 into the end of an
                // upload-all.
                if (btCheckBuffer[nOffset] == 'R')
                {
                    int nPS = RecvHandler.GetDataPosition(btCheckBuffer, nCheckPosition);

                    sales.nNo = 0;  /* is failth packet */
                    // Skips the byte at the data position so the two code digits after it are
                    // read.
                    ++nPS;
                    nData = 2;

                    if (!IsInRecvRange(nPS, nData, nCheckPosition))
                    {
                        nCommState = -97;
                        nResult = 1;
                        return sales;
                    }

                    tmpBuff = new byte[nData];
                    Buffer.BlockCopy(btCheckBuffer, nPS, tmpBuff, 0, nData);
                    strTmp = GaltaVia.Language.GetStringOfBuffer(tmpBuff);
                    nResultData = Convert.ToInt32(strTmp, 16);

                    switch (nResultData)
                    {
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nResultData;
                            break;
                    }//switch (nResultData)
                    
                }
                else
                {
                    // For upload work types CheckRecvPacket already discards frames starting with
                    // anything but 'W' or 'R', so this gives -97 only for frames that slip past
                    // that check.
                    nCommState = -97;
                    /* not defined in packet structure. */
                }//if (btCheckBuffer[nOffset] == 'R')
            }//else */ 전문 server error msg R0X31F07CR일 경우 이력번호가 0 이 들어가 있다. */
            
            /* success */
            nResult = 1;

            return sales;

        }//Interprete4Upload
        
        /*
         *send C 41F31,00010007 (14 bytes)
         *recv w03,30F07,xxxxCR
         */
        public static GaltaVia.Data.IData Interprete4Delete(
            int nLanguage,
            byte[] btNowBuffer,
            int nNowSize,
            ref Zaldetor.IConnect scaleConnect,
            ref int nResult,
            ref int nCommState)
        {
            // Decodes the reply to a delete-one command. The text from the frame start up to the
            // first 0x0A is kept and, when the byte at the data position is not 'E', returned in
            // strName with nCommState 1. An 'E' byte is followed by two hex digits: "82" gives
            // -82, "99" gives -99, others their value, and nNo is zeroed.
            GaltaVia.Data.Structure.KTraceability sales = new GaltaVia.Data.Structure.KTraceability();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return (sales);
            }

            byte[] btCheckBuffer = null;
            int nCheckPosition = 0;
            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                nCheckPosition = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btCheckBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                nCheckPosition = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btCheckBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            /* check timeout 
             */
            if ((btNowBuffer == null) || (nNowSize == 0))
            {
                nCommState = -97;
                return (sales);
            }

            int nOffset = 0;
            byte[] tmpBuff = null;
            int nData = 0;
            int nPs = 0;
            string strNameEx = "";
            int nLoop = 0;
            int nIndex = 0;
            



            /* localization name separate put localization name*/
            for (nLoop = 0, nIndex = RecvHandler.GetStartPosition(btCheckBuffer, nCheckPosition); ((nIndex + nLoop) < nCheckPosition) && (btCheckBuffer[nIndex + nLoop] != (byte)0x0A); nLoop++)
            {
                // Collects bytes one at a time as characters from GetStartPosition until 0x0A or
                // the end of the filled buffer; each byte becomes one char, so bytes of a
                // multi-byte encoding are not combined.
                strNameEx += Convert.ToChar(btCheckBuffer[nIndex + nLoop]);
            }
            
            nPs = RecvHandler.GetDataPosition(btCheckBuffer, nCheckPosition);
            if (nPs < nCheckPosition)
            {
                if (btCheckBuffer[nPs] != 0x45)  /* have not error*/
                {
                    sales.strName = strNameEx;
                    nCommState = 1;               /* packet is ok */
                }
                else                    /* is error (E) byte */
                {
                    ++nPs;
                    nOffset = 2;
                    tmpBuff = new byte[nOffset];
                    Buffer.BlockCopy(btCheckBuffer, nPs, tmpBuff, 0, nOffset);
                    nData = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(tmpBuff), 16);

                    switch (nData)
                    {
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nData;
                            break;
                    }//switch (nData)
                    sales.nNo = 0;
                }//if (btCheckBuffer[nPs] != 0x45) 
                
                /* success */
                nResult = 1;
            }//if (nPs < nCheckPosition)

            return (sales);
        }//Interprete4Delete
        
        /* recv key (0x0A) W03,30F07CR*/
        public static GaltaVia.Data.IData Interprete4DeleteAll(
            int nLanguage,
            byte[] btNowBuffer,
            int nNowSize,
            ref Zaldetor.IConnect scaleConnect,
            ref int nResult,
            ref int nCommState)
        {
            // Same decoding as Interprete4Delete but returns a SaleMsg, and an 'E' reply sets only
            // nCommState, with no record number to clear.
            GaltaVia.Data.Structure.SaleMsg sales = new GaltaVia.Data.Structure.SaleMsg();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return (sales);
            }

            byte[] btCheckBuffer = null;
            int nCheckPosition = 0;
            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                nCheckPosition = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btCheckBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                nCheckPosition = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btCheckBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }


            /* check timeout 
             */
            if ((btCheckBuffer == null) || (nCheckPosition == 0))
            {
                nCommState = -97;
                return (sales);
            }

            
            int nOffset = 0;
            byte[] tmpBuff = null;
            int nData = 0;
            int nPs = 0;
            string strNameEx = "";
            int nLoop = 0;
            int nIndex = 0;
            




            /* localization name separate put localization name*/
            for (nLoop = 0, nIndex = RecvHandler.GetStartPosition(btCheckBuffer, nCheckPosition); ((nIndex + nLoop) < nCheckPosition) && (btCheckBuffer[nIndex + nLoop] != (byte)0x0A); nLoop++)
            {
                strNameEx += Convert.ToChar(btCheckBuffer[nIndex + nLoop]);
            }

            nPs = RecvHandler.GetDataPosition(btCheckBuffer, nCheckPosition);
            if (nPs < nCheckPosition)
            {
                if (btCheckBuffer[nPs] != 0x45)  /* have not error*/
                {
                    sales.strName = strNameEx;
                    nCommState = 1;               /* packet is ok */
                }
                else                    /* is error (E) byte */
                {
                    ++nPs;
                    nOffset = 2;
                    tmpBuff = new byte[nOffset];
                    Buffer.BlockCopy(btCheckBuffer, nPs, tmpBuff, 0, nOffset);
                    nData = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(tmpBuff), 16);

                    switch (nData)
                    {
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nData;
                            break;
                    }//switch (nData)
                }//if (btCheckBuffer[nPs] != 0x45)

                /* success */
                nResult = 1;
            }//if (nPs < nCheckPosition)

            return (sales);
        }//Interprete4DeleteAll

        /// <summary>
        /// True when nCount bytes starting at nOffset fit inside the first nLimit bytes; e.g.
        /// offset 20 with count 8 needs a limit of at least 28, so 27 fails.
        /// </summary>
        private static bool IsInRecvRange(int nOffset, int nCount, int nLimit)
        {
            return (nOffset >= 0) && (nCount >= 0) && (nOffset + nCount <= nLimit);
        }

        /*
         * ret: 0 - error
         * 1 - ok
         * 8 - timeout / incomplete
        */
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect)
        {
            /* Packet Result */
            int nRet = 8;
            // Appends a received chunk to the connection's buffer and decides whether a whole
            // frame is there: 1 complete, 8 incomplete or nothing received, 0 when the data was
            // discarded and buffer and counters reset. m_nRecvCurSize and m_nRecvExpectSize
            // persist on the connection between calls, so repeated calls with parts of one reply
            // build it up.
            int nPos = 0;
            int nExpectSize = 0;
            int nWorkType = 0;
            byte[] btCheckBuffer = null;
            int nCheckPosition = 0;

            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                nPos = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
                btCheckBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                nPos = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
                btCheckBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            // A chunk that would not fit behind the bytes already held clears everything and
            // returns 0, so the next chunk starts a fresh frame.
            if ((nRecvSize > 0) && (nPos + nRecvSize > btCheckBuffer.Length))
            {
                Array.Clear(btCheckBuffer, 0, btCheckBuffer.Length);

                if (scaleConnect.GetKind() == 1)//connection kind ethernet
                {
                    ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                    ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == 2)//connection kind serial
                {
                    ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                    ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                }

                return (0);
            }

            // With data already held, the chunk is appended at the fill level; otherwise the
            // buffer is cleared and the chunk placed at index 0. A zero-size chunk returns 8
            // before the fill level is written back.
            if ((nPos > 0) && (nRecvSize > 0))// prev. packet exist
            {
                Array.Copy(btRecvBuffer, 0, btCheckBuffer, nPos, nRecvSize);
                nPos += nRecvSize;
            }
            else if (nRecvSize > 0)// no packet
            {
                Array.Clear(btCheckBuffer, 0, btCheckBuffer.Length);
                Array.Copy(btRecvBuffer, 0, btCheckBuffer, 0, nRecvSize);
                nPos = nRecvSize;
            }
            else
            {
                // timeout
                return (nRet);
            }


            // The new fill level is stored on the connection before any check, so a frame that is
            // still incomplete is kept for the next call.
            if (scaleConnect.GetKind() == 1)//connection kind ethernet
            {
                ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = nPos;
            }
            else if (scaleConnect.GetKind() == 2)//connection kind serial
            {
                ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = nPos;
            }//else if (scaleConnect.GetKind() == 2)//connection kind serial
            
            
            /* check upload */
            if (((nWorkType == 2000) || (nWorkType == 2001)) || (nWorkType == 2002))	/* 이력번호 up/down */
            {
                // For upload work types the frame must start with 'W' or 'R'; anything else clears
                // the buffer and counters and returns 0.
                if (btCheckBuffer[0] != (byte)'W' && btCheckBuffer[0] != (byte)'R')
                {
                    Array.Clear(btCheckBuffer, 0, btCheckBuffer.Length);

                    if (scaleConnect.GetKind() == 1)//connection kind ethernet
                    {
                        ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == 2)//connection kind serial
                    {
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                    }//else if (scaleConnect.GetKind() == 2)//connection kind serial
                    
                    return (0);	/* skip hangul */
                }
                string strMsg = String.Format("expectsize:{0}  cursize:{1}", nExpectSize, nPos);

                if (btCheckBuffer[0] == (byte)'W')
                {
                    if (nExpectSize == 0)
                    {
                        // The expected size is worked out once, when at least 16 bytes are in and
                        // none is stored yet: four hex characters at index 11 are read and 17
                        // added, e.g. "0014" gives 20 + 17 = 37. It is stored on the connection so
                        // later chunks reuse it.
                        if (nPos >= 16)
                        {
                            byte[] btTmp = new byte[4];
                            Buffer.BlockCopy(btCheckBuffer, 11, btTmp, 0, 4);
                            nExpectSize = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTmp), 16);
                            nExpectSize = nExpectSize + 17;
                            if (scaleConnect.GetKind() == 1)//connection kind ethernet
                            {
                                ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
                            }
                            else if (scaleConnect.GetKind() == 2)//connection kind serial
                            {
                                ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
                            }//else if (scaleConnect.GetKind() == 2)//connection kind serial
                        }
                    }//if (nExpectsize == 0)
                }
                else if (btCheckBuffer[0] == (byte)'R')
                {
                    // An 'R' reply is taken as complete at 8 bytes; this value is not stored on
                    // the connection.
                    nExpectSize = 8;
                }

                /* if check size */
                if ((nPos >= nExpectSize) && (nExpectSize > 0))
                {
                    nRet = 1;
                }
            }
            else	/* all download other..., no W31F11 and R31F11 */
            {
                string strMsg = String.Format("check count:{0}", nPos);

                if (nPos > 0)
                {
                    // Other work types accept frames starting with '^', 'C' or 'R' and clear
                    // anything else with result 0.
                    if (btCheckBuffer[0] != (byte)'^' && btCheckBuffer[0] != (byte)'C' && btCheckBuffer[0] != (byte)'R')
                    {
                        if (scaleConnect.GetKind() == 1)//connection kind ethernet
                        {
                            Array.Clear(btCheckBuffer, 0, btCheckBuffer.Length);
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == 2)//connection kind serial
                        {
                            Array.Clear(btCheckBuffer, 0, btCheckBuffer.Length);
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return (0);	/* skip hangul */
                    }
                    else
                    {
                        // Completion here is judged by content: after the first ':' the scan looks
                        // for any byte that is not an ASCII letter or digit, such as '=', '.' or
                        // 0x0A, and reports 1 on finding one. If none follows, or there is no ':',
                        // the result stays 8.
                        for (int i = 0; i < nPos; i++)
                        {
                            if (btCheckBuffer[i] == (byte)':')
                            {
                                ++i;
                                for (; i < nPos; i++)
                                {
                                    char c = Convert.ToChar(btCheckBuffer[i]);
                                    if ((c < '0' || c > '9') && (c < 'a' || c > 'z') && (c < 'A' || c > 'Z'))
                                    {
                                        nRet = 1;
                                        return (nRet);
                                    }
                                }
                            }
                        }
                    }
                }//if (nPos > 0)
            }

            return (nRet);
        }//CheckRecvPacket
    }
}
