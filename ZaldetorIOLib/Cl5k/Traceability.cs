/*
 * Builds ASCII command frames that read, write and delete a scale's traceability records, and
 * turns the scale's replies back into Traceability values and communication states. MakePacket and
 * RecvPacket both read the connection's WorkType and dispatch to a matching Make4 or Interprete4
 * method, so the work type must be set before either call and must not change until the reply is
 * handled. They cast the IConnect to Client or Port by GetKind. Replies can arrive in pieces:
 * CheckRecvPacket appends each piece to the connection's own receive buffer and counters, and an
 * interpreter parses only once it reports the frame complete. During upload-all, each record
 * number the scale returns is kept in LastUploadNo, and the next MakePacket call requests that
 * number plus one.
 */
using System;
using System.Diagnostics;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Ethernet;
using Zaldetor.Serial;

namespace Cl5k
{
    /// <summary>
    /// 2D계량대의 이력추적 및 연산저울 정보 다운로드 기능을 제공합니다.
    /// </summary>
    public static class Traceability
    {
        /// <summary>
        /// 이력추적 정보에 대한 정보 송신을 위한 패킷을 생성합니다
        /// </summary>
        /// <param name="nLanguage">0-Korean,1-English, 2-China, 3-Russia</param>
        /// <param name="scaleConnect">저울 연결 인스턴스</param>
        /// <param name="sendData">송신할 이력정보 구조체 데이터</param>
        /// <param name="nResult">결과값(1:Success, 0:Fail, &lt; 0:Error)</param>
        /// <returns>패킷</returns>
        public static byte[] MakePacket(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btSendPack = null;
            int nWorkType = 0;
            // Only RS232 and TCPIP connections supply a work type, read from the concrete Port or
            // Client that GetKind names. Any other kind leaves nWorkType at 0.
            if (scaleConnect.GetKind() == Zaldetor.Def.RS232)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == Def.TCPIP)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }

            // A work type that matches no case leaves the returned packet null and nResult as the
            // caller passed it.
            switch (nWorkType)
            {
                case Def.MEMORY_DOWN: //connectinstance
                    btSendPack = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Def.MEMORY_UP: //connectinstance
                    btSendPack = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Def.MEMORY_UP_ONE: //connectinstance
                    btSendPack = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Def.MEMORY_UP_ALL:
                    // Upload-all reuses the single-record upload frame. SetNextUploadNo first
                    // overwrites sendData.nNo with the last number the scale returned plus one, so
                    // repeated calls step through the stored records in order.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btSendPack = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Def.MEMORY_DELETE_ONE:
                    btSendPack = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Def.MEMORY_DELETE_ALL:
                    btSendPack = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return btSendPack;
        }

        /// <summary>
        /// 수신한 버퍼를 분석하여 이력추적 정보에 대한 device data를 반환합니다
        /// </summary>
        /// <param name="nLanguage">0-Korean,1-English, 2-China, 3-Russia</param>
        /// <param name="btRecvBuffer">수신 데이터</param>
        /// <param name="nRecvSize">수신 데이터 크기</param>
        /// <param name="nResult">(In-out)분석 결과(return 1:success, 0:fail, &lt;0:error</param>
        /// <param name="nCommState">통신상황</param>
        /// <returns>응답 데이터</returns>
        public static GaltaVia.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData ret = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            // Single-record and one-shot uploads share Interprete4Upload. Only upload-all remaps
            // the resulting state afterwards.
            switch (nWorkType)
            {
                case Def.MEMORY_DOWN:
                    ret = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case Def.MEMORY_UP_ONE:
                case Def.MEMORY_UP:
                    ret = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case Def.MEMORY_UP_ALL:
                    ret = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Applied after parsing, so for upload-all the caller sees a state that
                    // differs from a plain upload for the same reply.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case Def.MEMORY_DELETE_ONE:
                    ret = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case Def.MEMORY_DELETE_ALL:
                    ret = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Writes LastUploadNo + 1 into the request's nNo. For example, after the scale returned
        /// record 0x0007, the next request asks for record 8. A connection of neither kind counts
        /// as 0, so record 1 is requested. sendData must be a Traceability, or the cast throws. In
        /// the code shown, only Interprete4Upload updates LastUploadNo.
        /// </summary>
        private static void SetNextUploadNo(Zaldetor.IConnect scaleConnect, ref GaltaVia.Data.IData sendData)
        {
            int nLastUploadNo = 0;
            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                nLastUploadNo = ((Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                nLastUploadNo = ((Port)scaleConnect).LastUploadNo;
            }

            ((GaltaVia.Data.Structure.Traceability)sendData).nNo = (uint)(nLastUploadNo + 1);
        }

        /// <summary>
        /// 전체 업로드 시 통신 상태를 변환합니다
        /// </summary>
        /// <param name="nCommState">통신 상태</param>
        /// <returns>변환된 통신 상태</returns>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            // -99 and -82 ("no more data") become CMS_OK and CMS_OK becomes -101. Every other
            // state passes through unchanged.
            int ret = nCommState;

            // Interprete4Upload reports -82 when the scale answers status 0x82. Under upload-all
            // that end reply therefore reads as CMS_OK, while each record actually received reads
            // as -101.
            switch (nCommState)
            {
                case -82:
                case -99:
                    ret = Def.CMS_OK;
                    break;
                case Def.CMS_OK:
                    ret = -101;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// 이력추적(Make 이력정보 -> 통신 데이터)<br></br>
        /// </summary>
        /// <param name="nLanguage">0-Korean,1-English, 2-China, 3-Russia</param>
        /// <param name="scaleConnect">저울 연결 인스턴스</param>
        /// <param name="sendData">송신할 이력정보 구조체, 양 끝의 null ("" no data)</param>
        /// <param name="nResult">(Out)결과값(1:Success, 0:Fail, &lt;0:Error>)</param>
        /// <returns>이력정보 메시지</returns>
        public static byte[] Make4Download(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btTmp = null;
            byte[] btPacket = null;
            // The body is assembled in a fixed 4096-byte scratch buffer. nSeek is the write
            // position and ends as the body length.
            byte[] btData = new byte[4096];
            string strVersion = "";
            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nPacketSize = 0;
            int nSeek = 0;
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetStrFwVer(strVersion);
            // sendData must be a Traceability; any other IData makes this cast throw.
            GaltaVia.Data.Structure.Traceability stTrace = (GaltaVia.Data.Structure.Traceability)sendData;
            // nNo is unsigned, so this rejects only record number 0. No frame is built and null is
            // returned.
            if (stTrace.nNo < 1)
            {
                nResult = Def.ERR_INVALID_PARAM;
                return btPacket;
            }

            // The name field is 'D=', the encoded byte length as two hex digits, and '.', followed
            // by the name bytes. The length is measured after encoding with the language's code
            // page, so it counts bytes rather than characters. For example, a two-byte name gives
            // 'D=02.' followed by those two bytes. An empty or null name omits the field.
            if (!String.IsNullOrEmpty(stTrace.strName))
            {
                byte[] btName = Language.GetBufferAsCodePage(stTrace.strName, nLanguage);
                nPacketSize = btName.Length;
                btTmp = Language.GetBufferAsCodePage(String.Format("D={0:X2}.", nPacketSize), nLanguage);
                System.Buffer.BlockCopy(btTmp, 0, btData, nSeek, btTmp.Length);
                nSeek += btTmp.Length;
                System.Buffer.BlockCopy(btName, 0, btData, nSeek, nPacketSize);
                nSeek += nPacketSize;
            }

            // Each nonzero code becomes 'Z=', its index, ':', its value as four hex digits, and
            // '.'. The indexes are 00 for nBornNation, 01 for nBredNation, 02 for nSlaughtHouse
            // and 03 for nCuttingHall. Zero fields are left out entirely. For example, nBornNation
            // 1040 gives 'Z=00:0410.'.
            if (stTrace.nBornNation > 0)
            {
                btTmp = Language.GetBufferAsCodePage(String.Format("Z=00:{0:X4}.", stTrace.nBornNation), nLanguage);
                System.Buffer.BlockCopy(btTmp, 0, btData, nSeek, btTmp.Length);
                nSeek += btTmp.Length;
            }

            if (stTrace.nBredNation > 0)
            {
                btTmp = Language.GetBufferAsCodePage(String.Format("Z=01:{0:X4}.", stTrace.nBredNation), nLanguage);
                System.Buffer.BlockCopy(btTmp, 0, btData, nSeek, btTmp.Length);
                nSeek += btTmp.Length;
            }

            if (stTrace.nSlaughtHouse > 0)
            {
                btTmp = Language.GetBufferAsCodePage(String.Format("Z=02:{0:X4}.", stTrace.nSlaughtHouse), nLanguage);
                System.Buffer.BlockCopy(btTmp, 0, btData, nSeek, btTmp.Length);
                nSeek += btTmp.Length;
            }

            if (stTrace.nCuttingHall > 0)
            {
                btTmp = Language.GetBufferAsCodePage(String.Format("Z=03:{0:X4}.", stTrace.nCuttingHall), nLanguage);
                System.Buffer.BlockCopy(btTmp, 0, btData, nSeek, btTmp.Length);
                nSeek += btTmp.Length;
            }

            if (stTrace.nSlaughtHouse > 0)
            {
                btTmp = Language.GetBufferAsCodePage(String.Format("Z=04:{0:X4}.", 65535), nLanguage);
                System.Buffer.BlockCopy(btTmp, 0, btData, nSeek, btTmp.Length);
                nSeek += btTmp.Length;
            }

            // The BCC covers only the body bytes and is stored right after them. The length in the
            // header is captured before the BCC byte is counted.
            nPacketSize = nSeek;
            btData[nSeek] = CHECKSUM.GetBcc(btData, 0, nPacketSize);
            nSeek++;
            // The header is 'W30F03,', nNo as four hex digits, 'L', the body length as three hex
            // digits, and ':'. Traced: nNo 1 with name 'AB' and nBornNation 1040 gives the 17-byte
            // body 'D=02.AB' plus 'Z=00:0410.'. The header is then 'W30F03,0001L011:', and the
            // frame is those 16 bytes, the 17 body bytes and one BCC byte.
            string strCommand = String.Format("W30F03,{0:X4}L{1:X3}:", stTrace.nNo, nPacketSize);
            // From here nPacketSize is the body length including the BCC, which is exactly what is
            // copied after the header.
            nPacketSize = nSeek;
            nSeek = 0;
            btTmp = Language.GetBufferAsCodePage(strCommand, nLanguage);
            // btPacket is always null at this point, so the frame is sized as header plus body
            // plus BCC.
            if (btPacket == null)
                btPacket = new byte[nPacketSize + btTmp.Length];

            System.Buffer.BlockCopy(btTmp, 0, btPacket, nSeek, btTmp.Length);
            nSeek += btTmp.Length;
            System.Buffer.BlockCopy(btData, 0, btPacket, nSeek, nPacketSize);
            nSeek += nPacketSize;
            nResult = Def.SUCCESS;

            return btPacket;
        }

        /// <summary>
        /// 이력추적(Make 이력정보 -> 통신 데이터)<br></br>
        /// </summary>
        /// <param name="nLanguage">0-Korean,1-English, 2-China, 3-Russia</param>
        /// <param name="scaleConnect">저울 연결 인스턴스</param>
        /// <param name="sendData">송신할 이력정보 구조체, 양 끝의 null ("" no data)</param>
        /// <param name="nResult">(Out)결과값(1:Success, 0:Fail, &lt;0:Error>)</param>
        /// <returns>이력정보 메시지</returns>
        public static byte[] Make4Upload(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btUpload = null;
            byte[] btPacket = null;
            string strVersion = "";
            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nSeek = 0;
            VERSION.GetNation(strVersion);
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetIntMainVer(strVersion);
            GaltaVia.Data.Structure.Traceability stTrace = (GaltaVia.Data.Structure.Traceability)sendData;
            // As in Make4Download, only record number 0 is rejected, and null is returned without
            // building a frame.
            if (stTrace.nNo < 1)
            {
                nResult = Def.ERR_INVALID_PARAM;
                return btPacket;
            }

            // The request is 'R31F03,' plus nNo as four hex digits, closed by an EOT byte with no
            // checksum. For example, nNo 5 gives 'R31F03,0005' followed by EOT.
            btUpload = Language.GetBufferAsCodePage(String.Format("R31F03,{0:X4}", stTrace.nNo), nLanguage);
            btPacket = new byte[btUpload.Length + 1];
            System.Buffer.BlockCopy(btUpload, 0, btPacket, nSeek, btUpload.Length);
            btPacket[btUpload.Length] = Def.CMD_EOT;

            if (btPacket.Length > 0)
                nResult = Def.SUCCESS; //1
            else
                nResult = Def.FAIL;     //0

            return btPacket;
        }

        /// <summary>
        /// 이력추적 정보 수신 보류 (ExA 업로드 시 타입 : 지정 1건, 전체 이력정보 데이터 업로드)
        /// </summary>
        /// <param name="nLanguage">표시 언어</param>
        /// <param name="scaleConnect">연결 인스턴스</param>
        /// <param name="sendData">송신 데이터</param>
        /// <param name="nResult">생성 결과</param>
        /// <returns></returns>
        public static byte[] Make4UploadOne(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            return null;
        }

        #region not define command
        /// <summary>
        /// 이력추적 정보 삭제 (C41F31 : 1건 해당 지정번호 이력정보 데이터 삭제)
        /// </summary>
        /// <param name="nLanguage">0-Korean,1-English, 2-China, 3-Russia</param>
        /// <param name="scaleConnect">저울 연결 인스턴스</param>
        /// <param name="sendData">검사 패킷 데이터</param>
        /// <param name="nResult">생성 결과</param>
        /// <returns>삭제 패킷</returns>
        public static byte[] Make4DeleteOne(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btPacket = null;
            byte[] btCommand = null;
            string strVersion = "";
            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nSeek = 0;
            VERSION.GetNation(strVersion);
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetIntMainVer(strVersion);
            GaltaVia.Data.Structure.Traceability stTrace = (GaltaVia.Data.Structure.Traceability)sendData;
            if (stTrace.nNo < 1)
            {
                nResult = Def.ERR_INVALID_PARAM;
                return btPacket;
            }

            // A single delete is 'C41F31,03' followed directly by nNo in four hex digits, then
            // EOT. For example, nNo 0x1A gives 'C41F31,03001A'. Unlike the upload request, no
            // comma separates the number.
            btCommand = Language.GetBufferAsCodePage(String.Format("C41F31,03{0:X4}", stTrace.nNo), nLanguage);
            btPacket = new byte[btCommand.Length + 1];
            System.Buffer.BlockCopy(btCommand, 0, btPacket, nSeek, btCommand.Length);
            btPacket[btCommand.Length] = Def.CMD_EOT;

            if (btPacket.Length > 0)
                nResult = Def.SUCCESS; //1
            else
                nResult = Def.FAIL;     //0

            return btPacket;
        }

        /// <summary>
        /// 이력추적 정보 전체삭제 (C41F30 : 전체 이력정보 데이터 삭제)
        /// </summary>
        /// <param name="nLanguage">0-Korean,1-English, 2-China, 3-Russia</param>
        /// <param name="scaleConnect">연결 인스턴스</param>
        /// <param name="sendData">검사 패킷 데이터</param>
        /// <param name="nResult">생성 결과</param>
        /// <returns>삭제 패킷 데이터</returns>
        public static byte[] Make4DeleteAll(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btPacket = null;
            byte[] btCommand = null;
            string strVersion = "";
            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nSeek = 0;
            VERSION.GetNation(strVersion);
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetIntMainVer(strVersion);
            // Delete-all carries no record number. sendData is never read here, and the frame is
            // always the fixed text 'C41F30,03' plus EOT.
            btCommand = Language.GetBufferAsCodePage(String.Format("C41F30,03"), nLanguage);
            btPacket = new byte[btCommand.Length + 1];
            System.Buffer.BlockCopy(btCommand, 0, btPacket, nSeek, btCommand.Length);
            btPacket[btCommand.Length] = Def.CMD_EOT;

            if (btPacket.Length > 0)
                nResult = Def.SUCCESS; //1
            else
                nResult = Def.FAIL;     //0

            return btPacket;
        }
        #endregion //not define command

        #region For Down/Up/Delete
        /// <summary>
        /// 수신한 데이터를 Interprete (저울 응답 -> 상위 시스템 형식)
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btNowBuffer"></param>
        /// <param name="nNowSize"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
        public static GaltaVia.Data.IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // A new, empty Traceability is returned on every path. Only the error branch writes to
            // it, and then only nNo = 0, so the useful output is nCommState.
            GaltaVia.Data.Structure.Traceability stRet = new GaltaVia.Data.Structure.Traceability();
            
            // Empty input is a failed exchange. nResult is left as the caller passed it.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = Def.CMS_FAIL_COMM;
                return stRet;
            }

            // Adds this piece to the connection buffer. Anything but SUCCESS means the frame is
            // incomplete or was discarded. In that case nCommState is left untouched, so the
            // caller can feed the next piece.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != Def.SUCCESS)
            {
                // Logs how many bytes are buffered so far while the frame is still incomplete.
                Debug.WriteLine(String.Format("packet count:{0}", scaleConnect.GetKind() == Def.TCPIP ? ((Client)scaleConnect).m_nRecvCurSize : ((Port)scaleConnect).m_nRecvCurSize));
                return stRet;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;
            // Parsing reads the accumulated connection buffer, not btNowBuffer, because one reply
            // may span several reads.
            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                nRecvSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                nRecvSize = ((Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            int nPacketSize = 0;
            byte[] btTmp;
            int nStat = 0;
            // GetDataPosition gives the offset of the reply's status character. If that offset is
            // not inside the received bytes, nothing is decoded and nCommState keeps its incoming
            // value.
            int nSeek = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (nSeek < nRecvSize)
            {
                #region RESPONCE
                // 'O' is followed by a four-hex-digit status. For example, '0001' parses to 1 and
                // reports CMS_OK. Any value not listed is passed through unchanged as the state.
                if (btRecvBuffer[nSeek] == 79) //'O'
                {
                    nSeek++;
                    nPacketSize = 4;
                    btTmp = new byte[nPacketSize];
                    System.Buffer.BlockCopy(btRecvBuffer, nSeek, btTmp, 0, nPacketSize);
                    nStat = Convert.ToInt32(Language.GetStringOfBuffer(btTmp), Def.CHAR_TO_BASE_H);

                    switch (nStat)
                    {
                        case 1:
                            nCommState = Def.CMS_OK;
                            break;
                        case Def.CS_CANT_DELETE_FOR_PRND: //cant edit
                            nCommState = Def.CMS_FAIL_PRND_MEM;
                            break;
                        case Def.CS_CMD_CANT_FOR_SERRING: //cant edit
                            nCommState = -89;
                            break;
                        default: //error code
                            nCommState = nStat;
                            break;
                    }
                }
                else if (btRecvBuffer[nSeek] == Def.RES_ERROR)
                {
                    // The error reply carries only two hex digits. For example, 'FE' is 254 and
                    // becomes -254, and '97' is 151 and becomes CMS_FAIL_COMM.
                    nSeek++;
                    nPacketSize = 2;
                    btTmp = new byte[nPacketSize];
                    System.Buffer.BlockCopy(btRecvBuffer, nSeek, btTmp, 0, nPacketSize);
                    nStat = Convert.ToInt32(Language.GetStringOfBuffer(btTmp), Def.CHAR_TO_BASE_H);
                    switch (nStat)
                    {
                        case 151:
                            nCommState = Def.CMS_FAIL_COMM;
                            break;
                        case 254:
                            nCommState = -254; //edit error
                            break;
                        default:
                            nCommState = nStat; //error code
                            break;
                    }
                    stRet.nNo = 0;
                }
                else
                {
                    // Any other leading character counts as a failed exchange.
                    nCommState = Def.CMS_FAIL_COMM;
                }
                #endregion
                nResult = Def.SUCCESS; //1
            }

            return stRet;
        }

        /// <summary>
        /// 수신한 데이터를 Interprete (저울 응답 -> 상위 시스템 형식)
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btNowBuffer"></param>
        /// <param name="nNowSize"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
        public static GaltaVia.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Handles two reply shapes, both read from the accumulated buffer. A frame starting
            // with CMD_DOWN is decoded field by field into stRet. An 'R' status reply only sets
            // nCommState.
            GaltaVia.Data.Structure.Traceability stRet = new GaltaVia.Data.Structure.Traceability();

            byte[] btTmp = null;
            string strTmp = "";
            string strVersion = "";
            // Same accumulation step as in Interprete4Download. An incomplete frame returns an
            // empty result and leaves nCommState alone.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != Def.SUCCESS)
            {
                return stRet;
            }
            
            #region ParsingProc
            byte[] btNowData = null;
            int nDataSize = 0;
            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                nDataSize = ((Client)scaleConnect).m_nRecvCurSize;
                btNowData = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                nDataSize = ((Port)scaleConnect).m_nRecvCurSize;
                btNowData = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            
            if (scaleConnect.GetKind() == Def.TCPIP) 
            {
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nPacketSize = 0;
            int nSeek = 0;
            int nLastPos = 0;
            int nDataPos = 0;
            int nDataSeq = 0;
            VERSION.GetNation(strVersion);
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetIntMainVer(strVersion);
            #region digit hole traceablecode
            int nStat = 0;
            bool bParsingFlag = false;
            // Parsing is a small state machine driven by nDataSeq: 0 reads the record number, 1
            // the length, 2 the 'D=' name, 3 to 7 up to five 'Z=' codes, and 8 looks for the frame
            // end. Each loop pass first advances nSeek by one. Every step that consumes a field
            // therefore stops on the delimiter after it, and the next pass steps over that
            // delimiter.
            if (btNowData[nSeek] == Def.CMD_DOWN)
            {
                while (nSeek < nDataSize)
                {
                    nSeek++; //skip "["

                    #region data number

                    // Characters after ',' are collected until 'L'. The comma is skipped, and 'L'
                    // is never appended because bParsingFlag is cleared before the append check.
                    if (nDataSeq == 0)
                    {
                        if (btNowData[nSeek] == 44) //','
                        {
                            bParsingFlag = true;
                            strTmp = "";
                            nSeek++;//skip
                        }
                        else if (btNowData[nSeek] == 76) //'L'
                        {
                            bParsingFlag = false;
                            nDataSeq++;
                        }

                        if (bParsingFlag)
                        {
                            strTmp += Convert.ToChar(btNowData[nSeek]).ToString();
                        }

                        // The record number is hex, so '0007' gives 7. It is stored as
                        // LastUploadNo so an upload-all sequence can request the following record
                        // next. This conversion must run before the length step below resets
                        // strTmp in the same pass.
                        if (nDataSeq == 1)
                        {
                            stRet.nNo = Convert.ToUInt32(strTmp, Def.CHAR_TO_BASE_H);
                            //for getting set user no in buffer
                            if (scaleConnect.GetKind() == Def.TCPIP) 
                            {
                                ((Client)scaleConnect).LastUploadNo = (int)stRet.nNo;
                            }
                            else if (scaleConnect.GetKind() == Def.RS232)
                            {
                                ((Port)scaleConnect).LastUploadNo = (int)stRet.nNo;
                            }
                        }

                    }
                    #endregion

                    #region data length
                    // Same pattern for the text between 'L' and ':'. When ':' is found, nDataSeq
                    // becomes 2 in the same pass, so the name step below sees that ':' and skips
                    // it.
                    if (nDataSeq == 1)
                    {
                        if (btNowData[nSeek] == 76) //'L'
                        {
                            bParsingFlag = true;
                            strTmp = "";
                            nSeek++; //skip
                        }
                        else if (btNowData[nSeek] == 58) //':'
                        {
                            bParsingFlag = false;
                            nDataSeq++;
                        }
                        if (bParsingFlag)
                        {
                            strTmp += Convert.ToChar(btNowData[nSeek]).ToString();
                        }

                        if (nDataSeq == 2)
                        {
                            Convert.ToUInt16(strTmp, Def.CHAR_TO_BASE_H);
                        }
                    }
                    #endregion

                    #region data name
                    if (nDataSeq == 2)
                    {
                        if (btNowData[nSeek] == 58 /*':'*/)
                        {
                            strTmp = "";
                            nSeek++; //skip
                        }

                        // The name field is 'D=', a two-hex-digit byte length, one delimiter, then
                        // the name. For example, 'D=02.AB' reads 2, skips '02.' and takes 'AB'. A
                        // frame too short for either copy ends parsing with CMS_FAIL_COMM. If no
                        // 'D=' is present, the step stays at 2 and the loop keeps scanning forward
                        // one byte per pass.
                        if (btNowData[nSeek] == 68 /*'D'*/ && btNowData[nSeek + 1] == 61 /*'='*/)
                        {
                            nPacketSize = 2;
                            nSeek += 2; //skip
                            if (nSeek + nPacketSize > nDataSize)
                            {
                                nCommState = Def.CMS_FAIL_COMM;
                                return stRet;
                            }
                            btTmp = new byte[nPacketSize];
                            System.Buffer.BlockCopy(btNowData, nSeek, btTmp, 0, nPacketSize);
                            strTmp = Language.GetStringOfBuffer(btTmp);
                            nLastPos = Convert.ToInt32(strTmp, Def.CHAR_TO_BASE_H);

                            nSeek += (1 + 2);
                            // nLastPos holds the name length here. A negative or oversized length
                            // is rejected before any copy is made.
                            if (nLastPos < 0 || nSeek + nLastPos > nDataSize)
                            {
                                nCommState = Def.CMS_FAIL_COMM;
                                return stRet;
                            }
                            btTmp = new byte[nLastPos];
                            System.Buffer.BlockCopy(btNowData, nSeek, btTmp, 0, nLastPos);
                            strTmp = Language.GetStringOfBuffer(btTmp);
                            stRet.strName = strTmp;
                            nSeek += nLastPos;
                            nDataSeq++;
                        }
                    }
                    #endregion

                    #region zcode
                    // Each 'Z=' entry holds a two-hex-digit index, a ':' and a value. The step
                    // counter rises once per entry, so five entries bring it to 8. Five is also
                    // how many Z entries Make4Download can write.
                    if (nDataSeq >= 3 && nDataSeq <= 7)
                    {
                        if (btNowData[nSeek] == 90 /*'Z'*/&& btNowData[nSeek + 1] == 61 /*'='*/)
                        {
                            nPacketSize = 2;
                            nSeek += 2; //skip
                            if (nSeek + nPacketSize > nDataSize)
                            {
                                nCommState = Def.CMS_FAIL_COMM;
                                return stRet;
                            }
                            btTmp = new byte[nPacketSize];
                            System.Buffer.BlockCopy(btNowData, nSeek, btTmp, 0, nPacketSize);
                            strTmp = Language.GetStringOfBuffer(btTmp);
                            nDataPos = Convert.ToInt32(strTmp, Def.CHAR_TO_BASE_H);

                            nSeek += (1 + 2);
                            // Requires that the byte at nSeek + 4 exists, because that byte
                            // decides the value width below.
                            if (nSeek + 4 >= nDataSize)
                            {
                                nCommState = Def.CMS_FAIL_COMM;
                                return stRet;
                            }
                            int nValueSize = 0;
                            // The value width is taken from the delimiter: a '.' four bytes ahead
                            // means four hex digits; otherwise eight are read. For example,
                            // 'Z=00:0410.' yields index 0 and value 0x0410 = 1040 in nBornNation.
                            if (btNowData[nSeek + 4] == 46) //'.'
                                nValueSize = 4;
                            else
                                nValueSize = 8;
                            if (nSeek + nValueSize > nDataSize)
                            {
                                nCommState = Def.CMS_FAIL_COMM;
                                return stRet;
                            }
                            btTmp = new byte[nValueSize];
                            System.Buffer.BlockCopy(btNowData, nSeek, btTmp, 0, nValueSize);
                            strTmp = Language.GetStringOfBuffer(btTmp);

                            // Indexes above 3 are consumed but not stored. The 'Z=04' entry that
                            // Make4Download writes therefore never reaches stRet.
                            switch (nDataPos)
                            {
                                case 0:
                                    stRet.nBornNation = Convert.ToUInt32(strTmp, Def.CHAR_TO_BASE_H);
                                    break;
                                case 1:
                                    stRet.nBredNation = Convert.ToUInt32(strTmp, Def.CHAR_TO_BASE_H);
                                    break;
                                case 2:
                                    stRet.nSlaughtHouse = Convert.ToUInt32(strTmp, Def.CHAR_TO_BASE_H);
                                    break;
                                case 3:
                                    stRet.nCuttingHall = Convert.ToUInt32(strTmp, Def.CHAR_TO_BASE_H);
                                    break;
                                default: //skip
                                    break;
                            }
                            nSeek += nValueSize;
                            nDataSeq++;
                        }
                    }
                    #endregion

                    #region data end
                    // At step 8, an 'R' ends the loop. A 'W' resets the step to 0 and steps nSeek
                    // back one, so the next pass lands on the 'W' and scans on from there. A
                    // following record's fields then overwrite the ones it carries in the same
                    // stRet.
                    if (nDataSeq == 8)
                    {
                        if (btNowData[nSeek] == 82) //'R'
                            break;
                        else if (btNowData[nSeek] == 87) //'W'
                        {
                            nSeek -= 1;
                            nDataSeq = 0;
                        }
                    }
                    #endregion
                }
                // Both leaving the loop on 'R' and running out of bytes report CMS_OK.
                nCommState = Def.CMS_OK;
            }
            #endregion
            #region response
            else if (btNowData[nSeek] == 82) //'R'
            {
                // In the 'R' status reply, the two hex digits after the data position are the
                // status. For example, '82' is 130 and becomes -82, which ChangeStateForUploadAll
                // turns into CMS_OK during upload-all.
                nLastPos = RecvHandler.GetDataPosition(btNowData, nDataSize);
                stRet.nNo = 0;
                nLastPos++;

                nPacketSize = 2;
                btTmp = new byte[nPacketSize];
                System.Buffer.BlockCopy(btNowData, nLastPos, btTmp, 0, nPacketSize);
                strTmp = Language.GetStringOfBuffer(btTmp);
                nStat = Convert.ToInt32(strTmp, Def.CHAR_TO_BASE_H);
                switch (nStat)
                {
                    case 130:  //end without data(no-blank, no data) 
                        nCommState = -82;
                        break;
                    case Def.CS_CMD_CANT_FOR_SERRING: //cant edit
                        nCommState = Def.CMS_ERR_SEAL;
                        break;
                    default: //error code
                        nCommState = nStat;
                        break;
                }
            }
            #endregion
            else
            {
                // For upload work types, CheckRecvPacket already discards frames that start with
                // any other byte. This branch is therefore reached only when the connection holds
                // a different work type.
                nCommState = Def.CMS_FAIL_COMM;
            }
            #endregion

            return stRet;
        }

        /// <summary>
        /// 수신한 데이터를 Interprete (저울 응답 -> 상위 시스템 형식)
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btNowBuffer"></param>
        /// <param name="nNowSize"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
        public static GaltaVia.Data.IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // On success, strName receives the reply text from the start position up to EOT. On an
            // error reply, nNo is set to 0 and the two-hex-digit code is mapped to a state.
            GaltaVia.Data.Structure.Traceability stRet = new GaltaVia.Data.Structure.Traceability();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != Def.SUCCESS)
            {
                return stRet;
            }

            byte[] btRecvBuffer = null;
            int nBuffSize = 0;
            int nDataSize = 0;
            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                nBuffSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
                nDataSize = ((Client)scaleConnect).m_nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                nBuffSize = ((Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
                nDataSize = ((Port)scaleConnect).m_nRecvCurSize;
            }
            // An empty accumulated buffer counts as a failed exchange.
            if (btRecvBuffer == null || nBuffSize == 0)
            {
                nCommState = Def.CMS_FAIL_COMM;
                return stRet;
            }

            int nPacketSize = 0;
            byte[] btTmp;
            int nCommand = 0;
            string strTmp = "";
            int nNo, nStatus;
            // Copies bytes one by one as characters, from GetStartPosition until EOT or the end of
            // the data. A reply with no EOT is taken whole.
            for (nNo = 0, nStatus = RecvHandler.GetStartPosition(btRecvBuffer, nBuffSize); 
                nStatus + nNo < nBuffSize && btRecvBuffer[nStatus + nNo] != Def.CMD_EOT; nNo++)
            {
                strTmp += Convert.ToChar(btRecvBuffer[nStatus + nNo]).ToString();
            }
            int nSeek = RecvHandler.GetDataPosition(btRecvBuffer, nBuffSize);
            #region RESPONCE
            // If the data position is not inside the received bytes, nCommState keeps its incoming
            // value. nResult already equals SUCCESS from the check above.
            if (nSeek < nDataSize)
            {
                // Any reply not starting with RES_ERROR counts as a completed delete.
                if (btRecvBuffer[nSeek] != Def.RES_ERROR)
                {
                    stRet.strName = strTmp;
                    nCommState = Def.CMS_OK;
                }
                else
                {

                    nSeek++;
                    nPacketSize = 2;
                    btTmp = new byte[nPacketSize];
                    System.Buffer.BlockCopy(btRecvBuffer, nSeek, btTmp, 0, nPacketSize);
                    // The two hex digits after RES_ERROR are the code. CS_CANT_DELETE_FOR_PRND
                    // maps to CMS_FAIL_PRND_MEM and CS_CMD_CANT_FOR_SERRING maps to CMS_ERR_SEAL.
                    // Any other code is passed through as its numeric value.
                    nCommand = Convert.ToInt32(Language.GetStringOfBuffer(btTmp), Def.CHAR_TO_BASE_H);
                    switch (nCommand)
                    {
                        case Def.CS_CANT_DELETE_FOR_PRND:
                            nCommState = Def.CMS_FAIL_PRND_MEM;
                            break;
                        case Def.CS_CMD_CANT_FOR_SERRING:
                            nCommState = Def.CMS_ERR_SEAL;
                            break;
                        default: //error code
                            nCommState = nCommand;
                            break;
                    }
                    stRet.nNo = 0;
                }
                nResult = Def.SUCCESS;
            }
            #endregion

            return stRet;
        }

        /// <summary>
        /// 수신한 데이터를 Interprete (저울 응답 -> 상위 시스템 형식)
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btNowBuffer"></param>
        /// <param name="nNowSize"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
        public static GaltaVia.Data.IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Decodes the reply the same way as Interprete4Delete, but the result object is a
            // SaleMsg. An error reply leaves all its fields as created, so only a successful reply
            // fills strName.
            GaltaVia.Data.Structure.SaleMsg stRet = new GaltaVia.Data.Structure.SaleMsg();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != Def.SUCCESS)
            {
                return stRet;
            }

            byte[] btRecvBuffer = null;
            int nBuffSize = 0;
            int nDataSize = 0;
            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                nBuffSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
                nDataSize = ((Client)scaleConnect).m_nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                nBuffSize = ((Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
                nDataSize = ((Port)scaleConnect).m_nRecvCurSize;
            }
            if (btRecvBuffer == null || nBuffSize == 0)
            {
                nCommState = Def.CMS_FAIL_COMM;
                return stRet;
            }

            int nPacketSize = 0;
            byte[] btTmp;
            int nCommand = 0;
            string strTmp = "";
            int nNo, nStatus;
            // Same EOT-bounded text capture as in Interprete4Delete.
            for (nNo = 0, nStatus = RecvHandler.GetStartPosition(btRecvBuffer, nBuffSize); nStatus + nNo < nBuffSize && btRecvBuffer[nStatus + nNo] != Def.CMD_EOT; nNo++)
            {
                strTmp += Convert.ToChar(btRecvBuffer[nStatus + nNo]).ToString();
            }
            int nSeek = RecvHandler.GetDataPosition(btRecvBuffer, nBuffSize);
            #region RESPONCE
            if (nSeek < nDataSize)
            {
                if (btRecvBuffer[nSeek] != Def.RES_ERROR) 
                {
                    stRet.strName = strTmp;
                    nCommState = Def.CMS_OK;
                }
                else
                {
                    nSeek++;
                    nPacketSize = 2;
                    btTmp = new byte[nPacketSize];
                    System.Buffer.BlockCopy(btRecvBuffer, nSeek, btTmp, 0, nPacketSize);
                    nCommand = Convert.ToInt32(Language.GetStringOfBuffer(btTmp), Def.CHAR_TO_BASE_H);
                    switch (nCommand)
                    {
                        case Def.CS_CANT_DELETE_FOR_PRND:
                            nCommState = Def.CMS_FAIL_PRND_MEM;
                            break;
                        case Def.CS_CMD_CANT_FOR_SERRING:
                            nCommState = Def.CMS_ERR_SEAL;
                            break;
                        default: //error code
                            nCommState = nCommand;
                            break;
                    }
                }
                nResult = Def.SUCCESS;
            }
            #endregion

            return stRet;
        }

        /// <summary>
        /// 수신한 패킷의 상태를 점검하여 분석 필요 유무를 알림
        /// </summary>
        /// <param name="btRecvBuffer">수신한 패킷</param>
        /// <param name="nRecvSize">수신 데이터 크기</param>
        /// <param name="scaleConnect">연결 인스턴스</param>
        /// <returns></returns>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect)
        {
            // 8 means the frame is not complete yet. It differs from SUCCESS (1) and FAIL (0) as
            // commented above. Every interpreter returns early on anything but SUCCESS, and the
            // bytes stay buffered for the next call.
            int nResult = 8;
            #region current recv data
            int nCur = 0;
            int nExpect = 0;
            int nWorkType = 0;
            byte[] btRecvData = null;
            int nRet = 0;
            // Reads the connection's running byte count, expected frame size, work type and
            // receive buffer. These persist between calls and are the only state tying together
            // the pieces of one reply.
            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                nCur = ((Client)scaleConnect).m_nRecvCurSize;
                nExpect = ((Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Client)scaleConnect).WorkType;
                btRecvData = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                nCur = ((Port)scaleConnect).m_nRecvCurSize;
                nExpect = ((Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Port)scaleConnect).WorkType;
                btRecvData = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            // A piece longer than its own array, or one that would not fit after the bytes already
            // held, clears the buffer and both counters and returns FAIL. The next reply then
            // starts fresh. For example, if the buffer holds 4096 bytes and 4000 are stored, a
            // 200-byte piece is rejected.
            if (nRecvSize > 0 && (nRecvSize > btRecvBuffer.Length || (nCur > 0 ? nCur : 0) + nRecvSize > btRecvData.Length))
            {
                System.Array.Clear(btRecvData, 0, btRecvData.Length);
                if (scaleConnect.GetKind() == Def.TCPIP)
                {
                    ((Client)scaleConnect).m_nRecvCurSize = 0;
                    ((Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == Def.RS232)
                {
                    ((Port)scaleConnect).m_nRecvCurSize = 0;
                    ((Port)scaleConnect).m_nRecvExpectSize = 0;
                }
                return Def.FAIL;
            }
            // Later pieces are appended at nCur. The first piece of a reply clears the whole
            // buffer before copying, so bytes left from an earlier frame cannot be read as part of
            // this one. A zero-length piece changes nothing and reports incomplete.
            if (nCur > 0 && nRecvSize > 0)
            {
                System.Array.Copy(btRecvBuffer, 0, btRecvData, nCur, nRecvSize);
                nCur += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                System.Array.Clear(btRecvData, 0, btRecvData.Length);
                System.Array.Copy(btRecvBuffer, 0, btRecvData, 0, nRecvSize);
                nCur = nRecvSize;
            }
            else
            {
                return nResult;
            }
            // The new count is saved before any completeness test, so an incomplete frame resumes
            // from here on the next call.
            if (scaleConnect.GetKind() == Def.TCPIP)
            {
                ((Client)scaleConnect).m_nRecvCurSize = nCur;
            }
            else if (scaleConnect.GetKind() == Def.RS232)
            {
                ((Port)scaleConnect).m_nRecvCurSize = nCur;
            }
            // Upload replies are complete by size: a record frame by its length field, an 'R'
            // status at eight bytes. A first byte that is neither clears the buffer and both
            // counters and returns FAIL.
            if (nWorkType == Def.MEMORY_UP 
                || nWorkType == Def.MEMORY_UP_ONE 
                || nWorkType == Def.MEMORY_UP_ALL)
            {
                if (btRecvData[0] != Def.CMD_DOWN && btRecvData[0] != 82 /*'R'*/)
                {
                    System.Array.Clear(btRecvData, 0, btRecvData.Length);
                    if (scaleConnect.GetKind() == Def.TCPIP)
                    {
                        ((Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == Def.RS232)
                    {
                        ((Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return Def.FAIL;
                }

                Debug.WriteLine(String.Format("expectsize:{0}  cursize:{1}", nExpect, nCur));
                if (btRecvData[0] == Def.CMD_DOWN)
                {
                    // The length is read once, when no size is known yet and at least 16 bytes are
                    // present. It is four hex digits at offsets 11 to 14, plus 17. For example,
                    // '0020' gives 32 + 17 = 49 bytes expected. The size is saved on the
                    // connection, so later pieces do not parse it again.
                    if (nExpect == 0 && nCur >= 16)
                    {
                        byte[] btTmp = new byte[4];
                        System.Buffer.BlockCopy(btRecvData, 11, btTmp, 0, 4);
                        nExpect = Convert.ToInt32(Language.GetStringOfBuffer(btTmp), Def.CHAR_TO_BASE_H);
                        nExpect += 17;
                        if (scaleConnect.GetKind() == Def.TCPIP)
                        {
                            ((Client)scaleConnect).m_nRecvExpectSize = nExpect;
                        }
                        else if (scaleConnect.GetKind() == Def.RS232)
                        {
                            ((Port)scaleConnect).m_nRecvExpectSize = nExpect;
                        }
                    }
                }
                else if (btRecvData[0] == 82) //'R'
                {
                    // An 'R' status frame is complete at eight bytes. This size is used only for
                    // this call and is not saved on the connection.
                    nExpect = 8;
                }
                // nExpect stays 0 until known, so a record frame shorter than 16 bytes is always
                // reported incomplete.
                if (nCur >= nExpect && nExpect > 0)
                {
                    nResult = Def.SUCCESS;
                }
            }
            else
            {
                // Other work types accept only frames starting with '^', 'C' or 'R', and judge
                // completeness by content rather than size.
                Debug.WriteLine(String.Format("check count:{0}", nCur));
                if (nCur > 0)
                {
                    if (btRecvData[0] != 94 /*'^'*/ && btRecvData[0] != 67 /*'C'*/ && btRecvData[0] != 82 /*'R'*/)
                    {
                        if (scaleConnect.GetKind() == Def.TCPIP)
                        {
                            System.Array.Clear(btRecvData, 0, btRecvData.Length);
                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == Def.RS232)
                        {
                            System.Array.Clear(btRecvData, 0, btRecvData.Length);
                            ((Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return Def.FAIL;
                    }
                    // A frame is complete once some ':' is followed, at any distance, by a byte
                    // that is not an ASCII digit or letter. For example, ':', '0', '1' then EOT
                    // completes at the EOT, while ':', '0', '1' alone stays incomplete. A second
                    // ':' also completes it, since only letters and digits are passed over.
                    for (nRet = 0; nRet < nCur; nRet++)
                    {
                        if (btRecvData[nRet] == 58) //':'
                        {
                            nRet++;
                            for (; nRet < nCur; nRet++)
                            {
                                char t = (char)btRecvData[nRet];
                                if (!(t >= 48 && t <= 57))
                                {
                                    if(!(t >= 97 && t <= 122))
                                    {
                                        if (!(t >= 65 && t <= 90))
                                        {
                                            nResult = Def.SUCCESS;
                                            return nResult;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            // Returns SUCCESS only if an upload size test or the terminator scan succeeded; every
            // other path that reaches here returns 8.
            return nResult;
        }
        #endregion
    }
}
