/*
 * Builds the text command packets sent to a scale for scroll-message jobs (download, upload,
 * delete one, delete all) and turns the scale's replies into ScrollMsg records and communication
 * states. MakePacket and RecvPacket read the job type from the connection, which is cast to Client
 * or Port depending on GetKind, and hand off to the matching Make4 or Interprete4 method. Replies
 * can arrive in several chunks, so every interpreter first calls CheckRecvPacket, which appends
 * the chunk to the connection's m_arrRecvBuffer and size fields; parsing goes on only when it
 * returns 1, and it works on that accumulated buffer rather than the chunk passed in. Upload
 * parsers write each parsed record number to LastUploadNo, and SetNextUploadNo reads it back so
 * that an upload-all job asks for the following record on its next round.
 */
using System;
using Zaldetor;
using Zaldetor.Ethernet;
using System.Diagnostics.CodeAnalysis;
using Zaldetor.Serial;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

namespace Cl5k
{
    /// <summary>
    /// 스크롤 메시지에 관한 기능 구현 Class
    /// </summary>
    [SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "m_arrRecvBufferRe")]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "m_arrRecvBufferRe"), SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "m_arrRecvBufferRe")]
    public static class ScrollMsg
    {
        /// <summary>
        /// 메시지 작업 관련 Packet을 만든다.
        /// </summary>
        /// <param name="nLanguage">코드페이지</param>
        /// <param name="scaleConnect">연결정보</param>
        /// <param name="sendData">전송할 데이터 내용</param>
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>
        /// <returns>전송 Packet</returns>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Picks one of the packet builders from the job type stored on the connection. It
            // returns null and leaves nResult as the caller passed it when the work type matches
            // no case; otherwise the chosen builder returns the packet and sets nResult itself.
            byte[] body = null;

            // Stays 0 when GetKind returns neither ETHERNET nor RS232C, and 0 then goes through
            // the switch like any value read from a device.
            int nWorkType = 0;
            if (scaleConnect.GetKind() == ((int)EnumData.ConnType.ETHERNET))
            {
                // The double cast goes through Client (or Port below) and then to ScaleDevice to
                // reach WorkType; if the object is not of that class the cast throws
                // InvalidCastException rather than falling through to the default case.
                nWorkType = ((ScaleDevice)(Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == ((int)EnumData.ConnType.RS232C))
            {
                nWorkType = ((ScaleDevice)(Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case ((int)EnumData.JobType.DOWNLOAD):
                    body = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case ((int)EnumData.JobType.UPLOAD):
                    body = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // Make4UploadOne returns null without touching nResult, so this job type produces
                // no packet here.
                case ((int)EnumData.JobType.UPLOAD_ONE):
                    body = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case ((int)EnumData.JobType.UPLOAD_ALL):
                    // Overwrites nNo in the caller's ScrollMsg with LastUploadNo + 1 before
                    // building, so each upload-all round asks for the record after the last one
                    // parsed; the request text itself is built exactly as for a plain upload.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    body = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case ((int)EnumData.JobType.DELETE_ONE):
                    body = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case ((int)EnumData.JobType.DELETE_ALL):
                    // Delete-all needs no record number, unlike the other builders, which refuse
                    // nNo below 1.
                    body = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                default:
                    break;
            }
            return body;
        }

        /// <summary>
        /// 메시지 작업 관련 수신한 packet을 해석한다.
        /// </summary>
        /// <param name="nLanguage">코드페이지</param>
        /// <param name="btRecvBuffer">수신버퍼</param>
        /// <param name="nRecvSize">수신 받은 데이터 사이즈</param>
        /// <param name="scaleConnect">연결정보</param>
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>
        /// <param name="nCommState">수신 데이터 성공 : 1 , 다음데이터 수신 완료 : 2, 실패 : 0 </param>
        /// <returns>처리결과</returns>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Chooses the reply parser from the same WorkType that MakePacket used, so the job
            // type must not change between sending a request and reading its reply. It returns
            // null, with nResult and nCommState untouched, for an unmatched work type.
            IData clData = null;
            int nWorkType = 0;
            if (scaleConnect.GetKind() == ((int)EnumData.ConnType.ETHERNET))
            {
                nWorkType = ((ScaleDevice)(Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == ((int)EnumData.ConnType.RS232C))
            {
                nWorkType = ((ScaleDevice)(Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case ((int)EnumData.JobType.DOWNLOAD):
                    clData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case ((int)EnumData.JobType.UPLOAD):
                // UPLOAD and UPLOAD_ONE share one parser because both replies use the same record
                // layout.
                case ((int)EnumData.JobType.UPLOAD_ONE):
                    clData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case ((int)EnumData.JobType.UPLOAD_ALL):
                    clData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Applies the upload-all remapping after parsing, so in this job the state the
                    // caller sees differs from the one Interprete4Upload set.
                    nCommState = ChangeStateForUploadAll(nCommState);

                    break;
                case ((int)EnumData.JobType.DELETE_ONE):
                    clData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case ((int)EnumData.JobType.DELETE_ALL):
                    clData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                default:
                    break;
            }

            return clData;
        }


        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            // Kind 1 reads Client.LastUploadNo and kind 2 reads Port.LastUploadNo; for any other
            // kind lastno stays 0 and the request asks for record 1. Example: after a reply for
            // record 0x1A (26) is parsed, the next request uses nNo 27. The cast of sendData to
            // ScrollMsg throws InvalidCastException if another IData type is passed.
            int lastno = 0;
            if (scaleConnect.GetKind() == 1)
            {
                lastno = ((Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                lastno = ((Port)scaleConnect).LastUploadNo;
            }
            ((GaltaVia.Data.Structure.ScrollMsg)sendData).nNo = (uint)(lastno + 1);
        }

        private static int ChangeStateForUploadAll(int nCommState)
        {
            // Used only for upload-all. A record error reply ('R' with code 153, mapped to
            // RECV_MESSAGE_ERR by Interprete4Upload) becomes RECV_OK, and a parsed record
            // (RECV_OK) becomes NEXT_RECV_WAIT, so the walk goes on to the next number. Every
            // other state passes through unchanged.
            int rst = nCommState;

            if (nCommState == (int)EnumData.CommState.RECV_MESSAGE_ERR)
            {
                rst = (int)EnumData.CommState.RECV_OK;
            }
            else if (nCommState == (int)EnumData.CommState.RECV_OK)
            {
                rst = (int)EnumData.CommState.NEXT_RECV_WAIT;
            }

            return rst;
        }
        #region MakePacket()
        /// <summary>
        /// Packet을 생성한다. Message 데이터 다운로드
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="scaleConnect">연결정보</param>
        /// <param name="sendData">전송데이터 packet</param>
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>
        /// <returns>성공시 packet 문자열</returns>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds a download (write) packet: a body of "key=hex." fields, then one BCC check
            // byte over that body, all behind a header that carries the record number and the body
            // length. The fields written depend on GetSubData: the 0xE1 code writes only a wait
            // time, and every other code writes the message fields, with B skipped for 0x1C and
            // four extra fields added for 0xCB.
            byte[] body = null;
            byte[] buffer = null;
            // The body is assembled in this fixed 4096-byte scratch area; if the encoded fields
            // plus the check byte do not fit, Buffer.BlockCopy throws ArgumentException or the
            // check-byte store throws IndexOutOfRangeException.
            byte[] msgBuffer = new byte[4096];
            string strCmd = "";
            string pdata = "";
            if (scaleConnect.GetKind() == 1)
            {
                ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetModel();
                // The version string from the scale's info gives the nation code that
                // GetBufferFromUniCode uses to encode the message text; for a connection kind
                // other than 1 or 2 the empty string is passed to the VERSION helpers.
                pdata = ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetModel();
                pdata = ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nSubNameLen = 0;
            int nMsgLen = 0;
            int nDataVer = VERSION.GetIntDataVer(pdata);
            int nNation = VERSION.GetNation(pdata);
            string strModel = VERSION.GetStrFwVer(pdata);

            GaltaVia.Data.Structure.ScrollMsg clMsg = (GaltaVia.Data.Structure.ScrollMsg)sendData;
            // Record numbers start at 1; for 0 the method returns null with DATA_NO_ERR and builds
            // nothing.
            if (clMsg.nNo < 1)
            {
                nResult = (int)EnumData.AppStateRead.DATA_NO_ERR;
                return buffer;
            }

            if (clMsg.GetSubData() != 0xE1)
            {
                // Every field follows the same pattern: format "key=value.", convert it to bytes
                // in the code page, copy it at nMsgLen, and advance nMsgLen by the copied length.
                // Example: nEffect 3 gives "E=03.".
                strCmd = string.Format("E={0:X2}.", clMsg.nEffect);
                body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                nMsgLen += body.Length;

                if (!string.IsNullOrEmpty(clMsg.strMessage))
                {
                    // The S length is the encoded byte count, not the character count, because
                    // multi-byte code pages can make the two differ; a null or empty message
                    // writes no S field at all.
                    byte[] mbuffer = GaltaVia.Language.GetBufferFromUniCode(clMsg.strMessage, nLanguage, nNation);
                    
                    nSubNameLen = mbuffer.Length;
                    strCmd = string.Format("S={0:X2}.", nSubNameLen);
                    body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                    System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                    nMsgLen += body.Length;
                    // The message bytes follow "S=xx." with no closing dot, so the stated length
                    // is the only thing that marks where the text ends; the upload parsers read
                    // exactly that many bytes back for the same reason.
                    System.Buffer.BlockCopy(mbuffer, 0, msgBuffer, nMsgLen, nSubNameLen);
                    nMsgLen += nSubNameLen;

                }
                //A
                if (clMsg.blDateSetting)
                {
                    // The date/time display flag is written as two hex digits, "A=01." or "A=00.".
                    strCmd = string.Format("A={0:X2}.", (int)1);
                }
                else
                {
                    strCmd = string.Format("A={0:X2}.", (int)0);
                }
                body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                nMsgLen += body.Length;

                // B (use flag) is left out for sub-data 0x1C and, unlike the other fields, is
                // written as a single hex digit, "B=1." or "B=0.".
                if (clMsg.GetSubData() != 0x1C)
                {
                    //B
                    if (clMsg.blUse)
                    {
                        strCmd = string.Format("B={0:X}.", (int)1);
                    }
                    else
                    {
                        strCmd = string.Format("B={0:X}.", (int)0);
                    }
                    body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                    System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                    nMsgLen += body.Length;
                }

                //w(반복 요일) : 7일에 해당하는 비트의 바이트
                byte btWeek = 0x00;
                // Packs one bit per day: a set day XORs bit 0 on, then the byte shifts left, so
                // each entry moves up one bit per later day and bit 0 always ends clear. With
                // seven entries, entry 0 ends at 0x80 and entry 6 at 0x02; with only entries 0 and
                // 6 set the result is 0x82, written "w=82.", which the upload parsers decode back
                // to MON and SUN.
                for (int i = 0; i < ((int)EnumData.WeekNum.MAX); i++)
                {
                    //0번째 bit가 1일때
                    if (clMsg.arrWeek[i])
                    {
                        btWeek = (byte)(btWeek ^ 0x01);
                    }
                    btWeek = (byte)(btWeek << 1);
                }
                strCmd = string.Format("w={0:X2}.", btWeek);
                body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                nMsgLen += body.Length;


                //h(반복구간 시작일) :YYMMDD
                if (clMsg.arrStartDate != null)
                {
                    // Each of the three bytes is written as two hex digits, not as decimal, so
                    // values 1, 2, 3 give "h=010203."; the field is left out when the array is
                    // null.
                    strCmd = string.Format("h={0:X2}{1:X2}{2:X2}.",
                        clMsg.arrStartDate[0],
                        clMsg.arrStartDate[1],
                        clMsg.arrStartDate[2]);
                    body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                    System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                    nMsgLen += body.Length;
                }

                //i(반복구간 마지막일) :YYMMDD
                if (clMsg.arrEndDate != null)
                {
                    // End date, same layout as h: three two-digit hex bytes, left out when the
                    // array is null.
                    strCmd = string.Format("i={0:X2}{1:X2}{2:X2}.",
                        clMsg.arrEndDate[0],
                        clMsg.arrEndDate[1],
                        clMsg.arrEndDate[2]);
                    body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                    System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                    nMsgLen += body.Length;
                }

                //j(메세지 시작시간) :hhmmss
                if (clMsg.arrStartTime != null)
                {
                    // Times follow the same hex rule: hour 12, minute 30, second 0 give
                    // "j=0C1E00.", not "j=123000.".
                    strCmd = string.Format("j={0:X2}{1:X2}{2:X2}.",
                        clMsg.arrStartTime[0],
                        clMsg.arrStartTime[1],
                        clMsg.arrStartTime[2]);
                    body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                    System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                    nMsgLen += body.Length;
                }
                //k(메세지 끝시간) :hhmmss
                if (clMsg.arrEndTime != null)
                {
                    // End time, same layout as j; left out when the array is null.
                    strCmd = string.Format("k={0:X2}{1:X2}{2:X2}.",
                        clMsg.arrEndTime[0],
                        clMsg.arrEndTime[1],
                        clMsg.arrEndTime[2]);
                    body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                    System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                    nMsgLen += body.Length;
                }

                // Only sub-data 0xCB adds these four fields, each as two hex digits in the order
                // o, p, q, r; the Interprete4Upload_V03 parser reads them back in that order.
                if (clMsg.GetSubData() == 0xCB)
                {
                    strCmd = string.Format("o={0:X2}.", clMsg.nBlinkCt);
                    body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                    System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                    nMsgLen += body.Length;

                    strCmd = string.Format("p={0:X2}.", clMsg.nFontSize);
                    body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                    System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                    nMsgLen += body.Length;

                    strCmd = string.Format("q={0:X2}.", clMsg.nImageId);
                    body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                    System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                    nMsgLen += body.Length;

                    strCmd = string.Format("r={0:X2}.", clMsg.nSpeed);
                    body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                    System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                    nMsgLen += body.Length;
                }
            }
            else
            {
                // For sub-data 0xE1 the body is only the wait time as four hex digits; for example
                // 30 gives "W=001E.".
                strCmd = string.Format("W={0:X4}.", clMsg.nWaitTime);
                body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
                System.Buffer.BlockCopy(body, 0, msgBuffer, nMsgLen, body.Length);
                nMsgLen += body.Length;
            }

            // nSubNameLen is reused here as the body length without the check byte; that length
            // goes into the header.
            nSubNameLen = nMsgLen;

            // The BCC covers only the body bytes collected so far; the header built below is not
            // included in it.
            msgBuffer[nMsgLen] = Zaldetor.CHECKSUM.GetBcc(msgBuffer, 0, nSubNameLen);
            nMsgLen += 1;

            // Record headers carry the record number as four hex digits and the body length,
            // without the check byte, as three hex digits. Example: nNo 5 and a 20-byte body give
            // "W32F03,0005L014:", exactly 16 characters, followed by the body and the check byte.
            if (clMsg.GetSubData() != 0xE1)
            {
                //버퍼에 쌓은 데이터의 양을 나타내는 3자리 16진법의 숫자
                strCmd = string.Format("W32F03,{0:X4}L{1:X3}:", clMsg.nNo, nSubNameLen);
            }
            else
            {
                // The 0xE1 header carries no record number, only the body length.
                strCmd = string.Format("W45F10,00L{0:X3}:", nSubNameLen);
            }

            // From here nSubNameLen is body plus check byte, and nMsgLen is reused as the write
            // offset into the final packet.
            nSubNameLen = nMsgLen;
            nMsgLen = 0;
            body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);
            if (buffer == null)
            {
                // buffer is still null on this path, so it is sized to header + body + check byte
                // exactly.
                buffer = new byte[nSubNameLen + body.Length ];
            }

            System.Buffer.BlockCopy(body, 0, buffer, nMsgLen, body.Length);
            nMsgLen += body.Length;
            System.Buffer.BlockCopy(msgBuffer, 0, buffer, nMsgLen, nSubNameLen);
            nMsgLen += nSubNameLen;

            // The finished packet is header, body and BCC in that order, with no line feed at the
            // end, unlike the read and delete requests.
            nResult = (int)EnumData.AppStateRead.PACKET_OK;
            return buffer;
        }

        /// <summary>
        /// Packet을 생성한다. Message 데이터 업로드
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="scaleConnect">연결정보</param>
        /// <param name="sendData">전송데이터 packet</param>
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>
        /// <returns>성공시 packet 문자열</returns>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds a read request for one record: a short ASCII command followed by a line feed.
            // Only nNation, nDataVer and nMainVer come from the version string, and the request
            // text does not depend on them.
            byte[] body = null;
            byte[] buffer = null;
            string strCmd = "";
            string pdata = "";
            if (scaleConnect.GetKind() == 1)
            {
                ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetModel();
                pdata = ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetModel();
                pdata = ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nMsgLen = 0;
            int nNation = VERSION.GetNation(pdata);
            int nDataVer = VERSION.GetIntDataVer(pdata);
            int nMainVer = VERSION.GetIntMainVer(pdata);

            GaltaVia.Data.Structure.ScrollMsg clMsg = (GaltaVia.Data.Structure.ScrollMsg)sendData;
            // As with downloads, a record number below 1 returns null with DATA_NO_ERR.
            if (clMsg.nNo < 1)
            {
                nResult = (int)EnumData.AppStateRead.DATA_NO_ERR;
                return buffer;
            }

            if (clMsg.GetSubData() != 0xE1)
            {
                // The record number goes in as four hex digits; nNo 26 gives "R33F03,001A" and
                // then the line feed.
                strCmd = string.Format("R33F03,{0:X4}", clMsg.nNo);
                
            }
            else
            {
                // The 0xE1 sub-data reads a fixed entry with no record number.
                strCmd = string.Format("R45F10,00");
            }


            body = GaltaVia.Language.GetBufferAsCodePage(strCmd, nLanguage);

            buffer = new byte[body.Length + 1];
            System.Buffer.BlockCopy(body, 0, buffer, nMsgLen, body.Length);
            // The request ends with a line feed (0x0A), placed right after the command bytes.
            buffer[body.Length] = 0x0A;

            // buffer holds at least the line feed, so this branch sets PACKET_OK.
            if (buffer.Length != 0)
            {
                nResult = (int)EnumData.AppStateRead.PACKET_OK;
            }
            else
            {
                nResult = (int)EnumData.AppStateRead.PACKET_NG;
            }
            return buffer;
        }

        /// <summary>
        /// Packet을 생성한다. Message 데이터 업로드
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="scaleConnect">연결정보</param>
        /// <param name="sendData">전송데이터 packet</param>
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>
        /// <returns>성공시 packet 문자열</returns>
        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Returns null and leaves nResult as the caller set it; MakePacket routes UPLOAD_ONE
            // here.
            return null;
        }

        /// <summary>
        /// Packet을 생성한다. Message 데이터 삭제
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="scaleConnect">연결정보</param>
        /// <param name="sendData">전송데이터 packet</param>
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>
        /// <returns>성공시 packet 문자열</returns>
        public static byte[] Make4Delete(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds a delete request for one record number, using the same command text as
            // Make4DeleteOne; MakePacket calls Make4DeleteOne for DELETE_ONE.
            byte[] body = null;
            byte[] buffer = null;
            string pdata = "";
            if (scaleConnect.GetKind() == 1)
            {
                ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetModel();
                pdata = ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetModel();
                pdata = ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nMsgLen = 0;
            int nNation = VERSION.GetNation(pdata);
            int nDataVer = VERSION.GetIntDataVer(pdata);
            int nMainVer = VERSION.GetIntMainVer(pdata);
            
            GaltaVia.Data.Structure.ScrollMsg clMsg = (GaltaVia.Data.Structure.ScrollMsg)sendData;
            // A record number below 1 returns null with DATA_NO_ERR.
            if (clMsg.nNo < 1)
            {
                nResult = (int)EnumData.AppStateRead.DATA_NO_ERR;
                return buffer;
            }

            // The number is appended as four hex digits straight after "03"; nNo 26 gives
            // "C41F33,03001A" and then the line feed.
            string msg = string.Format("C41F33,03{0:X4}", clMsg.nNo);
            body = GaltaVia.Language.GetBufferAsCodePage(msg, nLanguage);

            buffer = new byte[body.Length + 1];
            System.Buffer.BlockCopy(body, 0, buffer, nMsgLen, body.Length);
            buffer[body.Length] = 0x0A;


            // The buffer always holds at least the line feed, so PACKET_OK is set.
            if (buffer.Length != 0)
            {
                nResult = (int)EnumData.AppStateRead.PACKET_OK;
            }
            else
            {
                nResult = (int)EnumData.AppStateRead.PACKET_NG;
            }
            return buffer;
        }

        /// <summary>
        /// Packet을 생성한다. Message 데이터 삭제
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="scaleConnect">연결정보</param>
        /// <param name="sendData">전송데이터 packet</param>
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>
        /// <returns>성공시 packet 문자열</returns>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds the single-record delete request that MakePacket sends for DELETE_ONE; the
            // reply is read by Interprete4Delete.
            byte[] body = null;
            byte[] buffer = null;
            string pdata = "";
            if (scaleConnect.GetKind() == 1)
            {
                ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetModel();
                pdata = ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetModel();
                pdata = ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nMsgLen = 0;
            int nNation = VERSION.GetNation(pdata);
            int nDataVer = VERSION.GetIntDataVer(pdata);
            int nMainVer = VERSION.GetIntMainVer(pdata);

            GaltaVia.Data.Structure.ScrollMsg clMsg = (GaltaVia.Data.Structure.ScrollMsg)sendData;
            // Record numbers below 1 are refused with DATA_NO_ERR and no packet.
            if (clMsg.nNo < 1)
            {
                nResult = (int)EnumData.AppStateRead.DATA_NO_ERR;
                return buffer;
            }

            // Example: nNo 0x1F4 (500) gives "C41F33,0301F4" and then a line feed.
            string msg = string.Format("C41F33,03{0:X4}", clMsg.nNo);
            body = GaltaVia.Language.GetBufferAsCodePage(msg, nLanguage);

            buffer = new byte[body.Length + 1];
            System.Buffer.BlockCopy(body, 0, buffer, nMsgLen, body.Length);
            buffer[body.Length] = 0x0A;


            // The buffer is never empty at this point, so the result is PACKET_OK.
            if (buffer.Length != 0)
            {
                nResult = (int)EnumData.AppStateRead.PACKET_OK;
            }
            else
            {
                nResult = (int)EnumData.AppStateRead.PACKET_NG;
            }
            return buffer;
        }

        /// <summary>
        /// Packet을 생성한다. Message 데이터 모두 삭제
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="scaleConnect">연결정보</param>
        /// <param name="sendData">전송데이터 packet</param>
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>
        /// <returns>성공시 packet 문자열</returns>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds the delete-all request; no record data is read, so sendData may be any IData
            // here and is not cast.
            byte[] body = null;
            byte[] buffer = null;
            string pdata = "";
            if (scaleConnect.GetKind() == 1)
            {
                ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetModel();
                pdata = ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetModel();
                pdata = ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nMsgLen = 0;
            int nNation = VERSION.GetNation(pdata);
            int nDataVer = VERSION.GetIntDataVer(pdata);
            int nMainVer = VERSION.GetIntMainVer(pdata);

            // The command is fixed text followed by a line feed; Interprete4DeleteAll reads the
            // reply.
            string msg = string.Format("C41F32,03");
            body = GaltaVia.Language.GetBufferAsCodePage(msg, nLanguage);

            buffer = new byte[body.Length + 1];
            System.Buffer.BlockCopy(body, 0, buffer, nMsgLen, body.Length);
            buffer[body.Length] = 0x0A;


            // buffer always has the command plus the line feed, so PACKET_OK is set.
            if (buffer.Length != 0)
            {
                nResult = (int)(EnumData.AppStateRead.PACKET_OK);
            }
            else
            {
                nResult = (int)EnumData.AppStateRead.PACKET_NG;
            }
            return buffer;
        }
        #endregion

        #region RecvPacket()
        /// <summary>
        /// Packet을 해석한다.Message 다운로드
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="btNowBuffer">수신 데이터 배열</param>
        /// <param name="nNowSize">수신 데이터 배열의 size</param>
        /// <param name="scaleConnect">연결정보</param>
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>
        /// <param name="nCommState">수신 데이터 성공 : 1 , 다음데이터 수신 완료 : 2, 실패 : 0 </param>   
        /// <returns>처리결과 수신 데이타</returns>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Reads the scale's answer to a download packet. The returned object carries no parsed
            // fields; the outcome is reported only through nResult and nCommState.
            GaltaVia.Data.Structure.ScrollMsg clBack = new GaltaVia.Data.Structure.ScrollMsg();
            // A null or empty chunk is not passed to CheckRecvPacket: the state becomes
            // SKIP_NONEWRITE, nNo is 0, and nResult stays as the caller passed it.
            if ((btNowBuffer == null) || (nNowSize == 0))
            {
                nCommState = (int)EnumData.CommState.SKIP_NONEWRITE;
                clBack.nNo = 0;
                return clBack;
            }

            // Returns at once with an empty object until the accumulated reply is complete; the
            // bytes stay on the connection for the next call.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                string.Format("packet count:{0}", ((ScaleDevice)scaleConnect).m_nRecvCurSize);
                return clBack;
            }
            // Parsing uses the accumulated buffer on the connection, not btNowBuffer, because the
            // reply may have been put together from several chunks.
            byte[] btRecvBuffer = null;
            int nSize = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nSize = ((Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            int nPos = 0;
            byte[] response2;
            int returnCode = 0;
            int nNumber = 0;

            // The byte at the data position decides the reply form: 'O' with a four-digit decimal
            // code, 'E' with a two-digit hex code, or anything else. If the data position is at or
            // past nSize, nCommState is not changed and nResult keeps CheckRecvPacket's value.
            nPos = RecvHandler.GetDataPosition(btRecvBuffer, nSize);

            if (nPos < nSize)
            {

                // The code after 'O' is four decimal digits: "O0001" gives 1, which becomes
                // communication state 1; text that does not parse as a number gives 0.
                if (btRecvBuffer[nPos] == 'O')
                {
                    nPos++;
                    returnCode = 4;
                    response2 = new byte[returnCode];
                    System.Buffer.BlockCopy(btRecvBuffer, nPos, response2, 0, returnCode);
                    // returnCode is reused as the TryParse output, and on failure the code falls
                    // back to 0, which goes through the default case.
                    nNumber = int.TryParse(GaltaVia.Language.GetStringOfBuffer(response2), out returnCode) ? returnCode : 0;
                    // 130 maps to RECV_MEMORY_OVER and 153 to RECV_NAME_ERR; any other code is
                    // stored in nCommState as it is.
                    switch (nNumber)
                    {
                        case 1:
                            nCommState = 1;
                            break;
                        case 130:
                            nCommState = (int)EnumData.CommState.RECV_MEMORY_OVER;
                            break;
                        case 153:
                            nCommState = (int)EnumData.CommState.RECV_NAME_ERR;
                            break;
                        default:
                            nCommState = nNumber;
                            break;
                    }
                }
                else if (btRecvBuffer[nPos] == 'E')
                {
                    nPos++;
                    returnCode = 2;
                    response2 = new byte[returnCode];
                    System.Buffer.BlockCopy(btRecvBuffer, nPos, response2, 0, returnCode);
                    // The 'E' code is two hex digits, so values run from 0 to 255: "E97" gives
                    // 151, which maps to PACKET_ERR. Non-hex text makes Convert.ToInt32 throw
                    // FormatException out of this method.
                    nNumber = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(response2), 16);
                    switch (nNumber)
                    {
                        case 151:
                            nCommState = (int)EnumData.CommState.PACKET_ERR;
                            break;
                        case 254:
                            nCommState = (int)EnumData.CommState.SCALE_WRITE_STATE_ERR_WRITING;
                            break;
                        default:
                            nCommState = nNumber;
                            break;
                    }
                }
                else
                {
                    // Any other lead byte counts as a malformed reply.
                    nCommState = (int)EnumData.CommState.PACKET_ERR;
                }
                // READ_OK is set whenever a data byte was present, even if the scale reported an
                // error; the error is only in nCommState.
                nResult = (int)EnumData.AppStateRead.READ_OK;
            }
            return clBack;
        }

        /// <summary>
        /// Packet을 해석한다.Message 업로드
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="btNowBuffer">수신 데이터 배열</param>
        /// <param name="nNowSize">수신 데이터 배열의 size</param>
        /// <param name="scaleConnect">연결정보</param>         
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>       
        /// <param name="nCommState">수신 데이터 성공 : 1 , 다음데이터 수신 완료 : 2, 실패 : 0 </param>  
        /// <returns>처리결과 Message데이터</returns>
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Reads the answer to a read request. A 'W' reply carries a record and is parsed into
            // a new ScrollMsg, and an 'R' reply carries an error code. The record layout depends
            // on the sub-data of the request kept in BackupUploadData.
            GaltaVia.Data.Structure.ScrollMsg clRtnData = new GaltaVia.Data.Structure.ScrollMsg();
            byte[] body = null;
            int nCurPos = 0;
            // Until CheckRecvPacket reports a complete reply, an empty ScrollMsg comes back and
            // nCommState is not changed.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return clRtnData;
            }

            // Works on the accumulated connection buffer; btNowBuffer was only the latest chunk.
            byte[] btRecvBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = ((Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            string pData = "";
            if (scaleConnect.GetKind() == 1)
            {
                pData = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                pData = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nWorkType = 0;
            if (scaleConnect.GetKind() == 1)
            {
                // The parser is chosen from the sub-data of the first item of the request stored
                // on the connection, not from the reply, so BackupUploadData must hold the
                // matching request; a sub-data with no case leaves clRtnData empty but still
                // reports RECV_OK.
                nWorkType = ((GaltaVia.Data.Structure.ScrollMsg)((Client)scaleConnect).BackupUploadData.arrData[0]).GetSubData();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nWorkType = ((GaltaVia.Data.Structure.ScrollMsg)((Port)scaleConnect).BackupUploadData.arrData[0]).GetSubData();
            }
            int returnCode = 0;
            int nNation = VERSION.GetNation(pData);
            int nDataVer = VERSION.GetIntDataVer(pData);
            int nMainVer = VERSION.GetIntMainVer(pData);
            int nNumber = 0;

            // Tests byte 0 of the buffer directly; CheckRecvPacket has already cleared any buffer
            // whose first byte is neither 'W' nor 'R' for these work types.
            if (btRecvBuffer[nCurPos] == 'W')
            {
                switch (nWorkType)
                {
                    case ((int)EnumData.JobTypeDetail.MESSAGE_BASIC):
                        Interprete4Upload_V01(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref clRtnData);
                        break;
                    case ((int)EnumData.JobTypeDetail.MESSAGE_EFFECT):
                        Interprete4Upload_V02(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref clRtnData);
                        break;
                    case ((int)EnumData.JobTypeDetail.MESSAGE_STREAM):
                        Interprete4Upload_V03(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref clRtnData);
                        break;
                    case (int)EnumData.JobTypeDetail.WAIT_TIME:
                        Interprete4Upload_WaitTime(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref clRtnData);
                        break;
                }

                // RECV_OK is reported whenever a 'W' reply arrives, even if the parser found none
                // of the fields.
                nCommState = (int)EnumData.CommState.RECV_OK;
            }
            else if (btRecvBuffer[nCurPos] == 'R')
            {
                // Error replies keep a two-hex-digit code just after the data position; "R" data
                // of "99" gives 153, mapped to RECV_MESSAGE_ERR, which upload-all turns back into
                // RECV_OK through ChangeStateForUploadAll.
                nCurPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
                nCurPos++;
                returnCode = 2;
                body = new byte[returnCode];
                System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, returnCode);
                nNumber = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(body, nLanguage), 16);


                // 130 maps to RECV_MEMORY_OVER and 153 to RECV_MESSAGE_ERR; other codes are stored
                // as they are.
                switch (nNumber)
                {
                    case 130:
                        nCommState = (int)EnumData.CommState.RECV_MEMORY_OVER;
                        break;
                    case 153:
                        nCommState = (int)EnumData.CommState.RECV_MESSAGE_ERR;
                        break;
                    default:
                        nCommState = nNumber;
                        break;
                }
            }
            else
            {
                // A first byte other than 'W' or 'R' gives PACKET_ERR.
                nCommState = (int)EnumData.CommState.PACKET_ERR;
            }

            // READ_OK is set on every path past the completeness check, whatever state was
            // reported.
            nResult = (int)EnumData.AppStateRead.READ_OK;

            return clRtnData;
        }

        /// <summary>
        /// Packet을 해석한다.Message 업로드
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="btRecvBuffer">수신 데이터 배열</param>
        /// <param name="nRecvSize">수신 데이터 배열의 size</param>
        /// <param name="scaleConnect">연결정보</param>         
        /// <param name="clRtnData">출력 메세지 데이터 구조체</param>
        /// <returns></returns>
        public static int Interprete4Upload_V01(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref GaltaVia.Data.Structure.ScrollMsg clRtnData)
        {
            // Walks the record reply one byte at a time with a step counter: step 0 collects the
            // record number between ',' and 'L', step 1 moves past the length digits to ':', step
            // 2 takes the S text, and later steps take E, A, w, h, i, j and k. Each field check
            // needs the step above a threshold and each parsed field raises it, so a missing field
            // blocks every later field that needs it. Returns 1 on every path.
            byte[] body = null;
            string strTemp = "";
            int nLen = 0;
            int nCurPos = 0;
            int nSearchStep = 0;
            bool bFlag = false;

            // The position is raised at the top of each pass, so byte 0 (the 'W') is never
            // examined, and any bytes a field parse did not consume are skipped one per pass until
            // the next key matches.
            while (nCurPos < nRecvSize)
            {
                nCurPos++;

                if (nSearchStep == 0)
                {

                    // At the comma, capture starts with the first byte after it; the bytes up to
                    // 'L' form the hex record number.
                    if (btRecvBuffer[nCurPos] == ',')
                    {
                        bFlag = true;
                        strTemp = "";
                        nCurPos++;
                    }
                    else if (btRecvBuffer[nCurPos] == 'L')
                    {
                        // The step moves to 1 in this same pass, so the step-1 block below sees
                        // the same 'L' at once and starts collecting the length digits.
                        bFlag = false;
                        nSearchStep++;
                    }

                    if (bFlag)
                    {
                        strTemp += Convert.ToChar(btRecvBuffer[nCurPos]);
                    }

                    //LXXXX를 찾은 상태
                    if (nSearchStep == 1)
                    {
                        // Example: ",001AL" collects "001A", which gives nNo 26; that number is
                        // also written to LastUploadNo so upload-all asks for 27 next. Non-hex
                        // text throws FormatException.
                        clRtnData.nNo = Convert.ToUInt32(strTemp, 16);
                        if (scaleConnect.GetKind() == 1)
                        {
                            ((Client)scaleConnect).LastUploadNo = (int)(clRtnData.nNo);
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            ((Port)scaleConnect).LastUploadNo = (int)(clRtnData.nNo);
                        }
                    }
                }

                if (nSearchStep == 1)
                {
                    // At 'L' the collected text restarts with the byte after it, and collection
                    // stops at ':', which moves the step to 2.
                    if (btRecvBuffer[nCurPos] == 'L')
                    {
                        bFlag = true;
                        strTemp = "";
                        nCurPos++;
                    }
                    else if (btRecvBuffer[nCurPos] == ':')
                    {
                        bFlag = false;
                        nSearchStep++;
                    }

                    if (bFlag)
                    {
                        strTemp += Convert.ToChar(btRecvBuffer[nCurPos]);
                    }


                    if (nSearchStep == 2)
                    {
                        Convert.ToUInt16(strTemp, 16);
                    }
                }


                if (nSearchStep == 2)
                {
                    // Skips the ':' so the S key can be tested on the next byte in this same pass.
                    if (btRecvBuffer[nCurPos] == ':')
                    {
                        strTemp = "";
                        nCurPos++;
                    }

                    //S 발견
                    if (btRecvBuffer[nCurPos] == 'S' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        // The S field is "S=" + two hex digits + "." + the text: "S=05.HELLO"
                        // gives a length of 5, and the position moves past the digits and the dot
                        // (+3) to read exactly five bytes of text in the code page.
                        nLen = 2;
                        nCurPos += 2;
                        body = new byte[nLen];

                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);

                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        var nameLength = Convert.ToInt32(strTemp, 16);

                        nCurPos += 3;
                        body = new byte[nameLength];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nameLength);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.strMessage = strTemp;

                        nCurPos += nameLength;

                        nSearchStep++;

                    }
                }
                //e(효과 종류)
                if (nSearchStep > 2)
                {
                    // E is read as one hex digit only; if the field holds two digits, the second
                    // and the dot are skipped by the per-pass advance before the next key is
                    // tested.
                    if (btRecvBuffer[nCurPos] == 'E' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 1;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.nEffect = Convert.ToByte(strTemp, 16);
                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //A(날짜/시각 표시)
                if (nSearchStep > 3)
                {
                    // A is also read as one digit; a value of 1 sets blDateSetting, and any other
                    // value clears it.
                    if (btRecvBuffer[nCurPos] == 'A' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 1;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        if (Convert.ToByte(strTemp, 16) == 1)
                        {
                            clRtnData.blDateSetting = true;
                        }
                        else
                        {
                            clRtnData.blDateSetting = false;
                        }

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //w(반복 요일)
                if (nSearchStep > 4)
                {
                    // The day byte is decoded from 0x80 (MON) down to 0x02 (SUN), matching the
                    // packing in Make4Download; bit 0 is ignored. Flags are only set, never
                    // cleared, so the array keeps any values already in it.
                    if (btRecvBuffer[nCurPos] == 'w' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);

                        byte bWeek = Convert.ToByte(strTemp, 16);
                        if ((bWeek & 0x80) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.MON] = true;
                        }
                        if ((bWeek & 0x40) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.TUE] = true;
                        }
                        if ((bWeek & 0x20) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.WED] = true;
                        }
                        if ((bWeek & 0x10) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.THR] = true;
                        }
                        if ((bWeek & 0x08) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.FRI] = true;
                        }
                        if ((bWeek & 0x04) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.SAT] = true;
                        }
                        if ((bWeek & 0x02) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.SUN] = true;
                        }

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //h(반복구간 시작일) :YYMMDD
                if (nSearchStep > 5)
                {
                    // The three date bytes are read as consecutive two-digit hex pairs after "h=",
                    // each raising the step once, so the step grows by three here. Example:
                    // "h=010C1F" gives 1, 12, 31.
                    if (btRecvBuffer[nCurPos] == 'h' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartDate[(int)EnumData.DateHandling.YEAR] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        // body is cleared and refilled for each pair; each pair is cast to a byte
                        // after parsing as a 16-bit value.
                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartDate[(int)EnumData.DateHandling.MONTH] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartDate[(int)EnumData.DateHandling.DAY] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //i(반복구간 마지막일) :YYMMDD
                if (nSearchStep > 6)
                {
                    // Because h raised the step by three, the i, j and k checks are all open once
                    // h is parsed, so those three no longer depend on each other.
                    if (btRecvBuffer[nCurPos] == 'i' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndDate[(int)EnumData.DateHandling.YEAR] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndDate[(int)EnumData.DateHandling.MONTH] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndDate[(int)EnumData.DateHandling.DAY] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //j(메세지 시작시간) :hhmmss
                if (nSearchStep > 7)
                {
                    // Start time: hours, minutes and seconds as three hex pairs; "j=0C1E00" gives
                    // 12, 30, 0.
                    if (btRecvBuffer[nCurPos] == 'j' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartTime[(int)EnumData.TimeHandling.HOURS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartTime[(int)EnumData.TimeHandling.MINUTES] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartTime[(int)EnumData.TimeHandling.SECONDS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //k(메세지 끝시간) :hhmmss
                if (nSearchStep > 8)
                {
                    // End time, same three-pair layout as j.
                    if (btRecvBuffer[nCurPos] == 'k' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndTime[(int)EnumData.TimeHandling.HOURS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndTime[(int)EnumData.TimeHandling.MINUTES] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndTime[(int)EnumData.TimeHandling.SECONDS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }

                // After each pass, an 'R' at the current position ends parsing with 1; a 'W' steps
                // back one byte and resets the step to 0, so the next pass starts a new record
                // whose fields overwrite the ones already in clRtnData.
                if (nRecvSize >= nCurPos)
                {
                    if (btRecvBuffer[nCurPos] == 'R')
                    {
                        return 1;
                    }
                    else if (btRecvBuffer[nCurPos] == 'W')
                    {
                        nCurPos--;
                        nSearchStep = 0;
                    }
                }
            }
            return 1;
        }


        /// <summary>
        /// Packet을 해석한다.Message 업로드(Effect type)
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="btRecvBuffer">수신 데이터 배열</param>
        /// <param name="nRecvSize">수신 데이터 배열의 size</param>
        /// <param name="scaleConnect">연결정보</param>         
        /// <param name="clRtnData">출력 메세지 데이터 구조체</param>
        /// <returns></returns>
        public static int Interprete4Upload_V02(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref GaltaVia.Data.Structure.ScrollMsg clRtnData)
        {
            // Same walk as Interprete4Upload_V01, with a B (use flag) field after A; every
            // threshold from w onward is one higher to make room for it. Returns 1 on every path.
            byte[] body = null;
            string strTemp = "";
            int nLen = 0;
            int nCurPos = 0;
            int nSearchStep = 0;
            bool bFlag = false;

            while (nCurPos < nRecvSize)
            {
                nCurPos++;

                if (nSearchStep == 0)
                {

                    // Record-number capture works as in V01: the bytes after ',' up to 'L' are
                    // hex, and the value also goes to LastUploadNo.
                    if (btRecvBuffer[nCurPos] == ',')
                    {
                        bFlag = true;
                        strTemp = "";
                        nCurPos++;
                    }
                    else if (btRecvBuffer[nCurPos] == 'L')
                    {
                        bFlag = false;
                        nSearchStep++;
                    }

                    if (bFlag)
                    {
                        strTemp += Convert.ToChar(btRecvBuffer[nCurPos]);
                    }

                    //LXXXX를 찾은 상태
                    if (nSearchStep == 1)
                    {
                        clRtnData.nNo = Convert.ToUInt32(strTemp, 16);
                        if (scaleConnect.GetKind() == 1)
                        {
                            ((Client)scaleConnect).LastUploadNo = (int)(clRtnData.nNo);
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            ((Port)scaleConnect).LastUploadNo = (int)(clRtnData.nNo);
                        }
                    }
                }

                if (nSearchStep == 1)
                {
                    // The length digits between 'L' and ':' are passed over; only the S length
                    // inside the body is used.
                    if (btRecvBuffer[nCurPos] == 'L')
                    {
                        bFlag = true;
                        strTemp = "";
                        nCurPos++;
                    }
                    else if (btRecvBuffer[nCurPos] == ':')
                    {
                        bFlag = false;
                        nSearchStep++;
                    }

                    if (bFlag)
                    {
                        strTemp += Convert.ToChar(btRecvBuffer[nCurPos]);
                    }


                    if (nSearchStep == 2)
                    {
                        Convert.ToUInt16(strTemp, 16);
                    }
                }


                if (nSearchStep == 2)
                {
                    if (btRecvBuffer[nCurPos] == ':')
                    {
                        strTemp = "";
                        nCurPos++;
                    }

                    //S 발견
                    if (btRecvBuffer[nCurPos] == 'S' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        // Two hex digits of length, then the dot, then exactly that many bytes of
                        // text, as in V01.
                        nLen = 2;
                        nCurPos += 2;
                        body = new byte[nLen];

                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);

                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        var nameLength = Convert.ToInt32(strTemp, 16);

                        nCurPos += 3;
                        body = new byte[nameLength];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nameLength);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.strMessage = strTemp;

                        nCurPos += nameLength;

                        nSearchStep++;

                    }
                }
                //e(효과 종류)
                if (nSearchStep > 2)
                {
                    if (btRecvBuffer[nCurPos] == 'E' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 1;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.nEffect = Convert.ToByte(strTemp, 16);
                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //A(날짜/시각 표시)
                if (nSearchStep > 3)
                {
                    if (btRecvBuffer[nCurPos] == 'A' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 1;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        if (Convert.ToByte(strTemp, 16) == 1)
                        {
                            clRtnData.blDateSetting = true;
                        }
                        else
                        {
                            clRtnData.blDateSetting = false;
                        }

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //B(메세지 사용할/사용하지 않을)
                if (nSearchStep > 4)
                {
                    // B is read as a single hex digit: 1 sets blUse and any other value clears it;
                    // it must follow A, because its check needs the step A sets.
                    if (btRecvBuffer[nCurPos] == 'B' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 1;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        if (Convert.ToByte(strTemp, 16) == 1)
                        {
                            clRtnData.blUse = true;
                        }
                        else
                        {
                            clRtnData.blUse = false;
                        }
                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //w(반복 요일)
                if (nSearchStep > 5)
                {
                    // The day byte needs step above 5 here (above 4 in V01) because B takes step
                    // 5.
                    if (btRecvBuffer[nCurPos] == 'w' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);

                        byte bWeek = Convert.ToByte(strTemp, 16);
                        if ((bWeek & 0x80) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.MON] = true;
                        }
                        if ((bWeek & 0x40) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.TUE] = true;
                        }
                        if ((bWeek & 0x20) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.WED] = true;
                        }
                        if ((bWeek & 0x10) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.THR] = true;
                        }
                        if ((bWeek & 0x08) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.FRI] = true;
                        }
                        if ((bWeek & 0x04) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.SAT] = true;
                        }
                        if ((bWeek & 0x02) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.SUN] = true;
                        }

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //h(반복구간 시작일) :YYMMDD
                if (nSearchStep > 6)
                {
                    // Start date, three hex pairs; the step rises by three, which opens the i, j
                    // and k checks at once.
                    if (btRecvBuffer[nCurPos] == 'h' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartDate[(int)EnumData.DateHandling.YEAR] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartDate[(int)EnumData.DateHandling.MONTH] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartDate[(int)EnumData.DateHandling.DAY] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //i(반복구간 마지막일) :YYMMDD
                if (nSearchStep > 7)
                {
                    // End date, three hex pairs in year, month, day order.
                    if (btRecvBuffer[nCurPos] == 'i' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndDate[(int)EnumData.DateHandling.YEAR] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndDate[(int)EnumData.DateHandling.MONTH] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndDate[(int)EnumData.DateHandling.DAY] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //j(메세지 시작시간) :hhmmss
                if (nSearchStep > 8)
                {
                    // Start time, three hex pairs.
                    if (btRecvBuffer[nCurPos] == 'j' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartTime[(int)EnumData.TimeHandling.HOURS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartTime[(int)EnumData.TimeHandling.MINUTES] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartTime[(int)EnumData.TimeHandling.SECONDS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //k(메세지 끝시간) :hhmmss
                if (nSearchStep > 9)
                {
                    // End time, three hex pairs; the threshold is one higher than in V01.
                    if (btRecvBuffer[nCurPos] == 'k' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndTime[(int)EnumData.TimeHandling.HOURS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndTime[(int)EnumData.TimeHandling.MINUTES] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndTime[(int)EnumData.TimeHandling.SECONDS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }

                // As in V01, 'R' ends parsing and 'W' resets the step so a following record can be
                // parsed into the same object.
                if (nRecvSize >= nCurPos)
                {
                    if (btRecvBuffer[nCurPos] == 'R')
                    {
                        return 1;
                    }
                    else if (btRecvBuffer[nCurPos] == 'W')
                    {
                        nCurPos--;
                        nSearchStep = 0;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Packet을 해석한다.Message 업로드(Stream type)
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="btRecvBuffer">수신 데이터 배열</param>
        /// <param name="nRecvSize">수신 데이터 배열의 size</param>
        /// <param name="scaleConnect">연결정보</param>         
        /// <param name="clRtnData">출력 메세지 데이터 구조체</param>
        /// <returns></returns>
        public static int Interprete4Upload_V03(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref GaltaVia.Data.Structure.ScrollMsg clRtnData)
        {
            // Parses the 0xCB layout: the V02 fields plus o (blink count), p (font size), q (image
            // id) and r (speed), and an S length of any number of hex digits ended by '.'. There
            // is no reset on 'W', and S needs step exactly 2, so only the first record's text is
            // taken. Returns 1 on every path.
            byte[] body = null;
            string strTemp = "";
            int nLen = 0;
            int nCurPos = 0;
            int messageLen = 0;
            int nSearchStep = 0;
            bool bFlag = false;

            

            while (nCurPos < nRecvSize)
            {
                nCurPos++;

                if (nSearchStep == 0)
                {

                    // Record number between ',' and 'L', stored in nNo and LastUploadNo as in the
                    // other parsers.
                    if (btRecvBuffer[nCurPos] == ',')
                    {
                        bFlag = true;
                        strTemp = "";
                        nCurPos++;
                    }
                    else if (btRecvBuffer[nCurPos] == 'L')
                    {
                        bFlag = false;
                        nSearchStep++;
                    }

                    if (bFlag)
                    {
                        strTemp += Convert.ToChar(btRecvBuffer[nCurPos]);
                    }

                    //LXXXX를 찾은 상태
                    if (nSearchStep == 1)
                    {
                        clRtnData.nNo = Convert.ToUInt32(strTemp, 16);
                        if (scaleConnect.GetKind() == 1)
                        {
                            ((Client)scaleConnect).LastUploadNo = (int)(clRtnData.nNo);
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            ((Port)scaleConnect).LastUploadNo = (int)(clRtnData.nNo);
                        }
                    }
                }

                if (nSearchStep == 1)
                {
                    if (btRecvBuffer[nCurPos] == 'L')
                    {
                        bFlag = true;
                        strTemp = "";
                        nCurPos++;
                    }
                    else if (btRecvBuffer[nCurPos] == ':')
                    {
                        bFlag = false;
                        nSearchStep++;
                    }

                    if (bFlag)
                    {
                        strTemp += Convert.ToChar(btRecvBuffer[nCurPos]);
                    }


                    if (nSearchStep == 2)
                    {
                        Convert.ToUInt16(strTemp, 16);
                    }
                }


                if (nSearchStep == 2)
                {
                    if (btRecvBuffer[nCurPos] == ':')
                    {
                        strTemp = "";
                        nCurPos++;
                    }

                    //S 발견 : S=길이(16진수).메시지
                    if (btRecvBuffer[nCurPos] == 'S' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        // Counts the length digits up to the '.' instead of assuming two, stopping
                        // at nRecvSize if no dot follows. Example: "S=1A." gives messageLen 2 and
                        // nameLength 26.
                        messageLen = 0;
                        nCurPos += 2;
                        var startOfMsgPos = nCurPos;

                        while (startOfMsgPos < nRecvSize && btRecvBuffer[startOfMsgPos] != '.')
                        {
                            messageLen++;
                            startOfMsgPos++;
                        }

                        body = new byte[messageLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, messageLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        // An empty digit run makes Convert.ToInt32 throw for the empty string;
                        // non-hex digits throw FormatException.
                        var nameLength = Convert.ToInt32(strTemp, 16);

                        // Moves past the digits and the dot to the first text byte.
                        nCurPos += messageLen + 1;
                        // A length that is negative or longer than the bytes left ends parsing
                        // with 1, keeping only the fields parsed so far and no message text.
                        if (nameLength < 0 || nameLength > nRecvSize - nCurPos)
                        {
                            return 1;
                        }
                        body = new byte[nameLength];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nameLength);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.strMessage = strTemp;

                        nCurPos += nameLength;

                        nSearchStep++;

                    }
                }
                //e(효과 종류)
                if (nSearchStep > 2)
                {
                    // E, A and B are one hex digit each, read as in V02.
                    if (btRecvBuffer[nCurPos] == 'E' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 1;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.nEffect = Convert.ToByte(strTemp, 16);
                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //A(날짜/시각 표시)
                if (nSearchStep > 3)
                {
                    if (btRecvBuffer[nCurPos] == 'A' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 1;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        if (Convert.ToByte(strTemp, 16) == 1)
                        {
                            clRtnData.blDateSetting = true;
                        }
                        else
                        {
                            clRtnData.blDateSetting = false;
                        }

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //B(메세지 사용할/사용하지 않을)
                if (nSearchStep > 4)
                {
                    if (btRecvBuffer[nCurPos] == 'B' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 1;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        if (Convert.ToByte(strTemp, 16) == 1)
                        {
                            clRtnData.blUse = true;
                        }
                        else
                        {
                            clRtnData.blUse = false;
                        }
                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //w(반복 요일)
                if (nSearchStep > 5)
                {
                    // Day byte decoded with the same 0x80 (MON) to 0x02 (SUN) masks.
                    if (btRecvBuffer[nCurPos] == 'w' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);

                        byte bWeek = Convert.ToByte(strTemp, 16);
                        if ((bWeek & 0x80) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.MON] = true;
                        }
                        if ((bWeek & 0x40) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.TUE] = true;
                        }
                        if ((bWeek & 0x20) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.WED] = true;
                        }
                        if ((bWeek & 0x10) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.THR] = true;
                        }
                        if ((bWeek & 0x08) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.FRI] = true;
                        }
                        if ((bWeek & 0x04) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.SAT] = true;
                        }
                        if ((bWeek & 0x02) > 0)
                        {
                            clRtnData.arrWeek[(int)EnumData.WeekNum.SUN] = true;
                        }

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //h(반복구간 시작일) :YYMMDD
                if (nSearchStep > 6)
                {
                    // Start date, three hex pairs; the step rises by three, to 10, which already
                    // opens the o check below.
                    if (btRecvBuffer[nCurPos] == 'h' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartDate[(int)EnumData.DateHandling.YEAR] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartDate[(int)EnumData.DateHandling.MONTH] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartDate[(int)EnumData.DateHandling.DAY] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //i(반복구간 마지막일) :YYMMDD
                if (nSearchStep > 7)
                {
                    if (btRecvBuffer[nCurPos] == 'i' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndDate[(int)EnumData.DateHandling.YEAR] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndDate[(int)EnumData.DateHandling.MONTH] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndDate[(int)EnumData.DateHandling.DAY] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //j(메세지 시작시간) :hhmmss
                if (nSearchStep > 8)
                {
                    // Start time, three hex pairs.
                    if (btRecvBuffer[nCurPos] == 'j' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartTime[(int)EnumData.TimeHandling.HOURS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartTime[(int)EnumData.TimeHandling.MINUTES] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrStartTime[(int)EnumData.TimeHandling.SECONDS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }
                //k(메세지 끝시간) :hhmmss
                if (nSearchStep > 9)
                {
                    if (btRecvBuffer[nCurPos] == 'k' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndTime[(int)EnumData.TimeHandling.HOURS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndTime[(int)EnumData.TimeHandling.MINUTES] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;

                        Array.Clear(body, 0, nLen);
                        Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.arrEndTime[(int)EnumData.TimeHandling.SECONDS] = ((Byte)Convert.ToInt16(strTemp, 16));

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }

                //o(Blink count)
                if (nSearchStep > 10)
                {
                    // Blink count, two hex digits; like p, q and r it is parsed whenever its key
                    // appears after the step passes its threshold.
                    if (btRecvBuffer[nCurPos] == 'o' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.nBlinkCt = Convert.ToByte(strTemp, 16);

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }

                //p(Font size)
                if (nSearchStep > 11)
                {
                    // Font size, two hex digits.
                    if (btRecvBuffer[nCurPos] == 'p' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.nFontSize = Convert.ToByte(strTemp, 16);

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }

                //q(Image id)
                if (nSearchStep > 12)
                {
                    // Image id, two hex digits.
                    if (btRecvBuffer[nCurPos] == 'q' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.nImageId = Convert.ToByte(strTemp, 16);

                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }

                //r(Moving speed)
                if (nSearchStep > 13)
                {
                    // Moving speed, two hex digits.
                    if (btRecvBuffer[nCurPos] == 'r' && btRecvBuffer[nCurPos + 1] == '=')
                    {
                        nCurPos += 2;
                        nLen = 2;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        clRtnData.nSpeed = Convert.ToByte(strTemp, 16);
                        nCurPos += nLen;
                        nSearchStep++;
                    }
                }

                // The early return fires only when the step is exactly 14 and the byte is 'R';
                // otherwise the loop runs to nRecvSize.
                if (nSearchStep == 14)
                {
                    if (btRecvBuffer[nCurPos] == 'R')
                    {
                        return 1;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Packet을 해석한다.Message 업로드
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="btRecvBuffer">수신 데이터 배열</param>
        /// <param name="RecvSize">수신 데이터 배열의 size</param>
        /// <param name="scaleConnect">연결정보</param>         
        /// <param name="clRtnData">출력 메세지 데이터 구조체</param>
        /// <returns></returns>
        public static int Interprete4Upload_WaitTime(int nLanguage, byte[] btRecvBuffer, int RecvSize, ref IConnect scaleConnect, ref GaltaVia.Data.Structure.ScrollMsg clRtnData)
        {
            // Parses a wait-time record: the record number between ',' and 'L' as in the other
            // parsers, then after ':' a "W=" key followed by four hex digits. Returns 1 on every
            // path.
            byte[] body = null;
            string strTemp = string.Empty;
            int nLen = 0;
            int nCurPos = 0;
            int nSearchStep = 0;
            bool bFlag = false;

            while (nCurPos < RecvSize)
            {
                nCurPos++;

                if (nSearchStep == 0)
                {

                    // Record number capture; the value is also written to LastUploadNo.
                    if (btRecvBuffer[nCurPos] == ',')
                    {
                        bFlag = true;
                        strTemp = "";
                        nCurPos++;
                    }
                    else if (btRecvBuffer[nCurPos] == 'L')
                    {
                        bFlag = false;
                        nSearchStep++;
                    }

                    if (bFlag)
                    {
                        strTemp += Convert.ToChar(btRecvBuffer[nCurPos]);
                    }

                    //LXXXX를 찾은 상태
                    if (nSearchStep == 1)
                    {
                        clRtnData.nNo = Convert.ToUInt32(strTemp, 16);
                        if (scaleConnect.GetKind() == 1)
                        {
                            ((Client)scaleConnect).LastUploadNo = (int)(clRtnData.nNo);
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            ((Port)scaleConnect).LastUploadNo = (int)(clRtnData.nNo);
                        }
                    }
                }

                if (nSearchStep == 1)
                {
                    if (btRecvBuffer[nCurPos] == 'L')
                    {
                        bFlag = true;
                        strTemp = "";
                        nCurPos++;
                    }
                    else if (btRecvBuffer[nCurPos] == ':')
                    {
                        bFlag = false;
                        nSearchStep++;
                    }

                    if (bFlag)
                    {
                        strTemp += Convert.ToChar(btRecvBuffer[nCurPos]);
                    }

                    if (nSearchStep == 2)
                    {
                        Convert.ToUInt16(strTemp, 16);
                    }
                }

                if (nSearchStep == 2)
                {
                    if (btRecvBuffer[nCurPos] == ':')
                    {
                        strTemp = "";
                        nCurPos++;
                    }

                    // The wait time is the only field in this layout, matching the 0xE1 branch of
                    // Make4Download.
                    if (btRecvBuffer[nCurPos] == 'W' && btRecvBuffer[nCurPos + 1] == '=')  
                    {
                        nCurPos += 2;
                        nLen = 4;
                        body = new byte[nLen];
                        System.Buffer.BlockCopy(btRecvBuffer, nCurPos, body, 0, nLen);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(body, nLanguage);
                        // Four hex digits: "W=001E" gives 30. The position is not moved past the
                        // digits; the step is now 3, so the rest of the buffer is only scanned.
                        clRtnData.nWaitTime = Convert.ToUInt32(strTemp, 16);
                        nSearchStep++;
                    }
                }

                // The step stops at 3 in this parser, so this test does not end the loop and
                // parsing runs to RecvSize.
                if (nSearchStep == 14)
                {
                    if (btRecvBuffer[nCurPos] == 'R')
                    {
                        return 1;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Packet을 해석한다.Message 삭제
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="btNowBuffer">수신 데이터 배열</param>
        /// <param name="nNowSize">수신 데이터 배열의 size</param>
        /// <param name="scaleConnect">연결정보</param>         
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>       
        /// <param name="nCommState">수신 데이터 성공 : 1 , 다음데이터 수신 완료 : 2, 실패 : 0 </param> 
        /// <returns>처리결과 Message데이터</returns>
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Reads the reply to a single-record delete. On success the reply line is kept in
            // strName; on an 'E' reply the hex error code is mapped into nCommState.
            GaltaVia.Data.Structure.ScrollMsg clRtnData = new GaltaVia.Data.Structure.ScrollMsg();
            // Returns an empty ScrollMsg while the reply is incomplete.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return clRtnData;
            }
            byte[] btRecvBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = ((Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            // When no bytes are held, strName gets the delete command text with an error suffix
            // built from the absolute value of SKIP_NONEWRITE as two decimal digits, and nNo is 0;
            // nCommState is not changed.
            if ((btRecvBuffer == null) || (nRecvSize == 0))
            {
                clRtnData.strName = string.Format("C41F33,03:E{0:D2}", Math.Abs((int)EnumData.CommState.SKIP_NONEWRITE));
                clRtnData.nNo = (uint)(0);
                return clRtnData;
            }
            int returnCode = 0;
            int nNumber = 0;
            string response1String = "";
            byte[] response2;

            // Copies the reply from the position RecvHandler.GetStartPosition returns up to the
            // line feed into a string, byte by byte as characters.
            int nPos = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize);
            for (int i = 0; btRecvBuffer[nPos + i] != 0x0A && (nPos + i) < nRecvSize; ++i)
            {
                response1String += ((char)btRecvBuffer[nPos + i]);
            }

            // The data position decides success: any byte other than 'E' there means the scale
            // accepted the delete.
            nPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (nPos < nRecvSize)
            {

                // On success strName holds the whole reply line and nCommState is 1.
                if (btRecvBuffer[nPos] != 'E')
                {
                    clRtnData.strName = response1String;
                    nCommState = 1;
                }
                else
                {
                    nPos++;
                    returnCode = 2;
                    response2 = new byte[returnCode];
                    System.Buffer.BlockCopy(btRecvBuffer, nPos, response2, 0, returnCode);
                    // Two hex digits after 'E': 130 maps to RECV_MEMORY_OVER and 153 to
                    // RECV_MESSAGE_ERR; other codes are passed through as they are.
                    nNumber = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(response2), 16);

                    switch (nNumber)
                    {
                        case 130:
                            nCommState = (int)EnumData.CommState.RECV_MEMORY_OVER;
                            break;
                        case 153:
                            nCommState = (int)EnumData.CommState.RECV_MESSAGE_ERR;
                            break;
                        default:
                            nCommState = nNumber;
                            break;
                    }
                }
        
                // READ_OK means a reply was read, not that the delete succeeded; nCommState tells
                // which.
                nResult = (int)EnumData.AppStateRead.READ_OK;
            }
            return clRtnData;
        }

        /// <summary>
        /// Packet을 해석한다.Message 모두 삭제
        /// </summary>
        /// <param name="nLanguage">Code Page</param>
        /// <param name="btNowBuffer">수신 데이터 배열</param>
        /// <param name="nNowSize">수신 데이터 배열의 size</param>
        /// <param name="scaleConnect">연결정보</param>         
        /// <param name="nResult">전송데이터 packet 성공 : 1 , 실패 : 0</param>       
        /// <param name="nCommState">수신 데이터 성공 : 1 , 다음데이터 수신 완료 : 2, 실패 : 0 </param> 
        /// <returns>처리결과 Message데이터</returns>
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Reads the reply to delete-all with the same logic as Interprete4Delete, but returns
            // a SaleMsg, which callers receive only as IData.
            GaltaVia.Data.Structure.SaleMsg clRtnData = new GaltaVia.Data.Structure.SaleMsg();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return clRtnData;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = ((Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            // With no bytes held the state becomes SKIP_NONEWRITE, unlike Interprete4Delete, which
            // writes an error text into strName instead.
            if ((btRecvBuffer == null) || (nRecvSize == 0))
            {
                nCommState = (int)EnumData.CommState.SKIP_NONEWRITE; 
               return clRtnData;
            }
            int returnCode = 0;
            int nNumber = 0;
            string response1String = "";
            byte[] response2;

            // The reply line up to the line feed is kept as text for the success case.
            int nPos = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize);
            for (int i = 0; btRecvBuffer[nPos + i] != 0x0A && (nPos + i) < nRecvSize; ++i)
            {
                response1String += ((char)btRecvBuffer[nPos + i]);
            }

            nPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);

            if (nPos < nRecvSize)
            {

                // Any byte other than 'E' at the data position is success, reported as state 1
                // with the reply line in strName.
                if (btRecvBuffer[nPos] != 'E')
                {
                    clRtnData.strName = response1String;
                    nCommState = 1;
                }
                else
                {
                    nPos++;
                    returnCode = 2;
                    response2 = new byte[returnCode];
                    System.Buffer.BlockCopy(btRecvBuffer, nPos, response2, 0, returnCode);
                    // Error codes are two hex digits, mapped as in Interprete4Delete.
                    nNumber = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(response2), 16);

                    switch (nNumber)
                    {
                        case 130:
                            nCommState = (int)EnumData.CommState.RECV_MEMORY_OVER;
                            break;
                        case 153:
                            nCommState = (int)EnumData.CommState.RECV_MESSAGE_ERR;
                            break;
                        default:
                            nCommState = nNumber;
                            break;
                    }
                }
                // Set once a data byte was present, whatever the scale answered.
                nResult = (int)EnumData.AppStateRead.READ_OK;
            }
            return clRtnData;
        }
        #endregion

        /// <summary>
        ///  Packet을 검증한다.
        /// </summary>
        /// <param name="btRecvBuffer">수신 데이터 배열</param>
        /// <param name="nRecvSize">수신 데이터 배열의 size</param>
        /// <param name="scaleConnect">연결정보</param>  
        /// <returns>검증결과</returns>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // Gathers reply chunks on the connection and reports whether a complete reply is held.
            // It returns PACKET_OK when complete, PACKET_NG after discarding the buffer, and
            // otherwise PACKET_VALIDATE_FAILED, meaning more bytes are needed; callers go on only
            // when the result is 1.
            int nReturn = (int)EnumData.AppStateRead.PACKET_VALIDATE_FAILED;
        
            int nCurSize = 0;
            int nExpectSize = 0;
            int nWorkType = 0;
            byte[] arrBuff = null;
            int i = 0;

            // The running size, the expected size, the job type and the buffer all live on the
            // connection object, so successive calls for one reply must pass the same connection.
            if (scaleConnect.GetKind() == 1)
            {
                nCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Client)scaleConnect).WorkType;
                arrBuff = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Port)scaleConnect).WorkType;
                arrBuff = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            
            // A chunk longer than its own array or than the room left in the connection buffer
            // clears the buffer and both sizes; for example 120 bytes arriving with 100 bytes free
            // discards everything gathered so far.
            if (nRecvSize > 0 && (nRecvSize > btRecvBuffer.Length || nRecvSize > arrBuff.Length - nCurSize))
            {
                if (scaleConnect.GetKind() == 1)
                {
                    Array.Clear(arrBuff, 0, arrBuff.Length); ((Client)scaleConnect).m_nRecvCurSize = 0; ((Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == 2)
                {
                    Array.Clear(arrBuff, 0, arrBuff.Length); ((Port)scaleConnect).m_nRecvCurSize = 0; ((Port)scaleConnect).m_nRecvExpectSize = 0;
                }
                return (int)EnumData.AppStateRead.PACKET_NG;
            }

            if (nCurSize > 0 && nRecvSize > 0)
            {
                // With bytes already held, the chunk is appended after them.
                Array.Copy(btRecvBuffer, 0, arrBuff, nCurSize, nRecvSize);
                nCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                // A first chunk clears the whole buffer before copying, so stale bytes past the
                // new data read as zero.
                Array.Clear(arrBuff, 0, arrBuff.Length);
                Array.Copy(btRecvBuffer, 0, arrBuff, 0, nRecvSize);
                nCurSize = nRecvSize;
            }
            else
            {
                // An empty or negative chunk changes nothing and reports that the reply is not
                // complete yet.
                return nReturn;
            }

            // The new running size is stored back so the next call appends after it.
            if (scaleConnect.GetKind() == 1)
            {
                ((Client)scaleConnect).m_nRecvCurSize = nCurSize;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((Port)scaleConnect).m_nRecvCurSize = nCurSize;
            }
            

            // For work types 2000, 2001 and 2002 the length comes from the packet itself; all
            // other work types use the scan in the else branch below.
            if (nWorkType == 2000 || nWorkType == 2001 || nWorkType == 2002)
            {
                //패킷이 W, R으로 시작하지 않으면, 수신버퍼를 초기화하고 exit
                if (arrBuff[0] != 'W' && arrBuff[0] != 'R')
                {
                    // A buffer whose first byte is neither 'W' nor 'R' is thrown away, so the next
                    // chunk starts a new reply.
                    if (scaleConnect.GetKind() == 1)
                    {
                        Array.Clear(arrBuff, 0, arrBuff.Length); ((Client)scaleConnect).m_nRecvCurSize = 0; ((Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == 2)
                    {
                        Array.Clear(arrBuff, 0, arrBuff.Length); ((Port)scaleConnect).m_nRecvCurSize = 0; ((Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return (int)EnumData.AppStateRead.PACKET_NG;
                }
                string.Format("expectsize:{0}  cursize:{1}", nExpectSize, nCurSize);
                
                if (arrBuff[0] == 'W')
                {
                    if (nExpectSize == 0)
                    {
                        // The expected size is worked out once, when at least 16 bytes are held,
                        // and stored on the connection; later chunks reuse it until the buffer is
                        // reset.
                        if (nCurSize >= 16)
                        {
                            byte[] bytes;

                            // When bytes 1 and 2 are "45", three hex digits at offsets 11 to 13
                            // give the data length and 16 is added; for example "020" expects 32 +
                            // 16 = 48 bytes.
                            if (arrBuff[1] == '4' && arrBuff[2] == '5')     
                            {
                                bytes = new byte[3];
                                Buffer.BlockCopy(arrBuff, 11, bytes, 0, 3);
                                nExpectSize = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(bytes), 16) + 16;
                            }
                            else
                            {
                                // Otherwise four hex digits at offsets 11 to 14 are read and 17 is
                                // added; for example "0020" expects 32 + 17 = 49 bytes. Non-hex
                                // digits make Convert.ToInt32 throw FormatException.
                                bytes = new byte[4];
                                Buffer.BlockCopy(arrBuff, 11, bytes, 0, 4);
                                nExpectSize = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(bytes), 16) + 17;
                            }

                            if (scaleConnect.GetKind() == 1)
                            {
                                ((Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {
                                ((Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
                            }
                            
                        }
                    }
                }
                else if (arrBuff[0] == 'R')
                {
                    // An 'R' reply is treated as complete at 8 bytes; this value is not stored on
                    // the connection.
                    nExpectSize = 8;

                }
                // Complete only when an expected size is known and at least that many bytes are
                // held; a 'W' reply shorter than 16 bytes keeps an expected size of 0 and stays
                // incomplete.
                if ((nCurSize >= nExpectSize) && (nExpectSize > 0))
                {
                    nReturn = (int)EnumData.AppStateRead.PACKET_OK;
                }
            }
            else
            {
                string.Format("check count:{0}", nCurSize);
                if (nCurSize > 0)
                {
                    // For the other work types the first byte must be one of three accepted lead
                    // bytes; any other clears the buffer and reports PACKET_NG.
                    if (arrBuff[0] != 0x5E && arrBuff[0] != 0x43 && arrBuff[0] != 0x52)
                    {
                        if (scaleConnect.GetKind() == 1)
                        {
                            Array.Clear(arrBuff, 0, arrBuff.Length); ((Client)scaleConnect).m_nRecvCurSize = 0; ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            Array.Clear(arrBuff, 0, arrBuff.Length); ((Port)scaleConnect).m_nRecvCurSize = 0; ((Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return (int)EnumData.AppStateRead.PACKET_NG;
                    }

                    // The reply counts as complete once a ':' is followed, somewhere after it, by
                    // a byte that is not an ASCII letter or digit; for example ":E00" followed by
                    // a line feed is complete at the line feed.
                    for (i = 0; i < nCurSize; ++i)
                    {
                        if (arrBuff[i] == ':')
                        {
                            i++;
                            for (; i < nCurSize; ++i)
                            {
                                char ch = (char)arrBuff[i];

                                // Letters and digits after ':' are the reply payload; the first
                                // byte outside those ranges is taken as the end of the reply.
                                if (ch < '0' || ch > '9')
                                {
                                    if (ch < 'a' || ch > 'z')
                                    {
                                        if (ch < 'A' || ch > 'Z')
                                        {
                                            nReturn = (int)EnumData.AppStateRead.PACKET_OK;
                                            return nReturn;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when the reply is still incomplete, or for work types 2000 to 2002 after the
            // completeness test, which may have set PACKET_OK.
            return nReturn;
        }
    }
}
