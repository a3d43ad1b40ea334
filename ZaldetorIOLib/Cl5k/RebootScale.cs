/*
 * Builds the outgoing command for work type 1000 and turns the scale's replies into a Reboot_scale
 * result, over an Ethernet client (kind 1) or a serial port (kind 2). MakePacket and RecvPacket
 * read the work type from the connection and pass control to Make4Download and
 * Interprete4Download. Replies may arrive in pieces. CheckRecvPacket appends each piece to the
 * connection's own receive buffer and counters, which persist between calls, and reports success
 * only once a whole reply is held. Interprete4Download then parses that accumulated buffer, not
 * the piece it was passed, and maps the reply's status code into nCommState.
 */
using System;
using Zaldetor;

namespace Cl5k
{
    /// <summary>
    /// 해제처리
    /// </summary>
    public static class RebootScale
    {
        /// <summary>
        /// 전송 패킷 작성
        /// </summary>
        /// <param name="nLanguage">국가코드</param>
        /// <param name="scaleConnect">저울접속자</param>
        /// <param name="sendData">전송할 data</param>
        /// <param name="nResult">[out] 제어결과</param>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;
            int nWorkType = 0;

            // Only kinds 1 and 2 are read. Any other kind leaves nWorkType at 0, so no case
            // matches, null is returned and nResult is left as the caller passed it.
            if (scaleConnect.GetKind() == 1)
            {
                nWorkType = ((Zaldetor.Ethernet.Client)(scaleConnect)).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nWorkType = ((Zaldetor.Serial.Port)(scaleConnect)).WorkType;
            }

            switch (nWorkType)
            {
                case 1000:   // 해제-Download
                    btSendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return btSendBuffer;
        }

        /// <summary>
        /// 수신 패킷을 데이터로 반환
        /// </summary>
        /// <param name="nLanguage">국가코드</param>
        /// <param name="btRecvBuffer">수신버퍼</param>
        /// <param name="nRecvSize">수신크기</param>
        /// <param name="scaleConnect">저울접속자</param>
        /// <param name="nResult">[out] 제어결과</param>
        /// <param name="nCommState">[out] 통신결과</param>
        /// <returns>결과데이터</returns>
        public static GaltaVia.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData rtnData = null;
            int nWorkType = 0;

            // This dispatches the same way as MakePacket. An unmatched work type or connection
            // kind yields null, so callers must handle a null result.
            if (scaleConnect.GetKind() == 1)
            {
                nWorkType = ((Zaldetor.Ethernet.Client)(scaleConnect)).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nWorkType = ((Zaldetor.Serial.Port)(scaleConnect)).WorkType;
            }

            switch (nWorkType)
            {
                case 1000:   //해제-download
                    rtnData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return rtnData;
        }



        /// <summary>
        /// 전송(Download) 패킷작성
        /// </summary>
        /// <param name="nLanguage">국가코드</param>
        /// <param name="scaleConnect">저울 기본 data</param>
        /// <param name="sendData">전송할 data</param>
        /// <param name="nResult">[out] 제어결과</param>
        /// <returns>전송 buffer</returns>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            // The command text is fixed. sendData and scaleConnect are not used, and nLanguage
            // only selects the code page for the conversion to bytes.
            byte[] btSendBuffer = GaltaVia.Language.GetBufferAsCodePage("W89A0001,09L0001:..", nLanguage);
            nResult = GaltaVia.Convert.DefineResult.DEFINE_RESULT_SUCCESS;

            return btSendBuffer;
        }

        /// <summary>
        /// 010(download)작업의 수신 data로부터 data를 구한다.
        /// </summary>
        /// <param name="nLanguage">국가코드</param>
        /// <param name="btNowBuffer">수신버퍼</param>
        /// <param name="nNowSize">수신크기</param>
        /// <param name="nResult">[out] 제어결과</param>
        /// <param name="nCommState">[out] 통신결과</param>
        /// <returns>결과data</returns>
        public static GaltaVia.Data.IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // A fresh result object is returned on every path, never null. Callers read the
            // outcome from nResult and nCommState.
            GaltaVia.Data.Structure.Reboot_scale sq = new GaltaVia.Data.Structure.Reboot_scale();

            // A null or empty piece sets nCommState to -97 and leaves nResult as the caller passed
            // it.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                return sq;
            }

            // This call also appends the piece to the connection's accumulated buffer. Any value
            // other than success returns the empty result: 0 after a bad or rejected frame, 8
            // while the reply is still incomplete. The caller can then keep receiving.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != GaltaVia.Convert.DefineResult.DEFINE_RESULT_SUCCESS)
            {
                return sq;
            }


            // From here the accumulated buffer held by the connection is parsed, since the reply
            // may span several pieces.
            byte[] btRecvBuffer = null;
            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Zaldetor.Ethernet.Client)(scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Ethernet.Client)(scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Zaldetor.Serial.Port)(scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Serial.Port)(scaleConnect)).m_arrRecvBuffer;
            }
            
            int nCount = 0;
            byte[] btData;

            // The size is clamped so that the indexing below can't run past the array.
            if (btRecvBuffer != null && nRecvCurSize > btRecvBuffer.Length)
            {
                nRecvCurSize = btRecvBuffer.Length;
            }

            // A status is decoded only when the data position lies inside the received bytes.
            // Otherwise nCommState is left unchanged.
            int nDataPosition = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);
            if (btRecvBuffer != null && nDataPosition >= 0 && nDataPosition < nRecvCurSize)
            {
                // OK
                if (btRecvBuffer[nDataPosition] == 'O' && nDataPosition + 4 < nRecvCurSize && btRecvBuffer[nDataPosition + 4] == '1')
                {
                    // The four bytes after 'O' are read as hex, including the '1' just checked at
                    // offset 4. For example, "O0001" gives 1, which maps to nCommState 12, while
                    // "O0011" gives 0x11 = 17, which is passed through as is.
                    nDataPosition = nDataPosition + 1;
                    nCount = 4;
                    btData = new byte[nCount];
                    Buffer.BlockCopy(btRecvBuffer, nDataPosition, btData, 0, nCount);

                    int value;
                    value = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btData), 16);
                    switch (value)
                    {
                        case 1:
                            nCommState = 12;
                            break;
                        case 151:
                            nCommState = -97;
                            break;
                        default:
                            nCommState = value;
                            break;
                    }
                }
                // error
                else if (btRecvBuffer[nDataPosition] == 'O' && nDataPosition + 4 < nRecvCurSize && btRecvBuffer[nDataPosition + 4] == '0')
                {
                    nCommState = -97;
                }
                // E
                else if (btRecvBuffer[nDataPosition] == 'E' && nDataPosition + 2 < nRecvCurSize)
                {
                    // The two characters after 'E' are read as a hex error code. For example,
                    // "E97" is 151 and becomes -97, "EFE" is 254 and becomes -254, and any other
                    // code is passed through unchanged.
                    nDataPosition = nDataPosition + 1;
                    nCount = 2;
                    btData = new byte[nCount];
                    Buffer.BlockCopy(btRecvBuffer, nDataPosition, btData, 0, nCount);

                    int value = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btData), 16);
                    if (value == 151)
                    {
                        nCommState = -97;
                    }
                    else if (value == 254)   // 재전송요청
                    {
                        nCommState = -254;
                    }
                    else
                    {
                        nCommState = value;
                    }

                    sq.nNo = 0;
                }
                else
                {
                    // Any other lead byte is treated the same as a failed reply.
                    nCommState = -97;
                }
                
                // Once a status is decoded, nResult reports success even for an error reply, so
                // the reply's outcome is carried only by nCommState.
                nResult = GaltaVia.Convert.DefineResult.DEFINE_RESULT_SUCCESS;
            }

            return sq;
        }

        /// <summary>
        /// 수신 데이터 정상 체크 및 전체 데이터 수신체크
        /// </summary>
        /// <param name="btRecvBuffer">수신버퍼</param>
        /// <param name="nRecvSize">수신크기</param>
        /// <param name="scaleConnect">저울연결 데이터</param>
        /// <returns>수신상태</returns>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // 8 is returned whenever none of the completion tests below passes, meaning more bytes
            // are needed. 0 is returned after the accumulated buffer has been discarded.
            int nResult = 8;

            byte[] btRecvBufferTemp = null;
            int nRecvCurSize = 0, nRecvExpectSize = 0, nWorkType = 0;
            // The connection's buffer and counters are the state shared across calls. A kind other
            // than 1 or 2 leaves the buffer null, which the guard below turns into a reset
            // returning 0.
            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Zaldetor.Ethernet.Client)(scaleConnect)).m_nRecvCurSize;
                nRecvExpectSize = ((Zaldetor.Ethernet.Client)(scaleConnect)).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Ethernet.Client)(scaleConnect)).WorkType;
                btRecvBufferTemp = ((Zaldetor.Ethernet.Client)(scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Zaldetor.Serial.Port)(scaleConnect)).m_nRecvCurSize;
                nRecvExpectSize = ((Zaldetor.Serial.Port)(scaleConnect)).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Serial.Port)(scaleConnect)).WorkType;
                btRecvBufferTemp = ((Zaldetor.Serial.Port)(scaleConnect)).m_arrRecvBuffer;
            }

            // A piece that cannot fit is not partially copied. Instead the whole accumulated reply
            // is cleared and both counters reset. The sum is taken as long so that a large current
            // size can't overflow int and slip past the check.
            if (nRecvSize > 0 && (btRecvBuffer == null || btRecvBufferTemp == null || nRecvSize > btRecvBuffer.Length
                || nRecvCurSize < 0 || (long)nRecvCurSize + nRecvSize > btRecvBufferTemp.Length))
            {
                if (btRecvBufferTemp != null)
                {
                    Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                }
                if (scaleConnect.GetKind() == 1)
                {
                    ((Zaldetor.Ethernet.Client)(scaleConnect)).m_nRecvCurSize = 0;
                    ((Zaldetor.Ethernet.Client)(scaleConnect)).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == 2)
                {
                    ((Zaldetor.Serial.Port)(scaleConnect)).m_nRecvCurSize = 0;
                    ((Zaldetor.Serial.Port)(scaleConnect)).m_nRecvExpectSize = 0;
                }
                return 0;
            }

            // When bytes are already held, the piece is appended after them. When none are held,
            // the buffer is cleared first so stale bytes from an earlier reply can't be read as
            // part of this one.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, btRecvBufferTemp, nRecvCurSize, nRecvSize);
                nRecvCurSize = nRecvCurSize + nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                Array.Copy(btRecvBuffer, 0, btRecvBufferTemp, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else
            {
                // A size of zero or less leaves all state untouched and reports the reply as
                // incomplete.
                return nResult;
            }

            // Only the current size is written back here. The expected size is stored only when a
            // W frame's header is parsed below.
            if (scaleConnect.GetKind() == 1)
            {
                ((Zaldetor.Ethernet.Client)(scaleConnect)).m_nRecvCurSize = nRecvCurSize;       // 저장
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((Zaldetor.Serial.Port)(scaleConnect)).m_nRecvCurSize = nRecvCurSize;
            }

            // 해제처리의 경우는 첫 byte가 "W"로 시작한다.
            if (nWorkType == 2000 || nWorkType == 2001 || nWorkType == 2002)
            {
                // 첫byte가 "W", "R"이 아니면 수신Buffer을 Clear한다.
                if (btRecvBufferTemp[0] != 'W' && btRecvBufferTemp[0] != 'R')
                {
                    Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                    if (scaleConnect.GetKind() == 2)
                    {
                        ((Zaldetor.Serial.Port)(scaleConnect)).m_nRecvCurSize = 0;
                        ((Zaldetor.Serial.Port)(scaleConnect)).m_nRecvExpectSize = 0;
                    }
                    else
                    {
                        ((Zaldetor.Ethernet.Client)(scaleConnect)).m_nRecvCurSize = 0;
                        ((Zaldetor.Ethernet.Client)(scaleConnect)).m_nRecvExpectSize = 0;
                    }
                    return 0;
                }

                string.Format("expectsize:{0}  cursize:{1}", nRecvExpectSize, nRecvCurSize);

                if (btRecvBufferTemp[0] == 'W')
                {
                    //expectsize가 0이고, return값이 최소한 W 1 89 1 (0) 2 ST 으로 시작할 때 만 expectsize를 변경
                    if (nRecvExpectSize == 0 && nRecvCurSize >= 16)
                    {
                        // The length is taken from bytes 12 to 15 read as hex, plus 18. For
                        // example, "0010" gives 16 + 18 = 34, so the frame is complete once 34
                        // bytes are held; the value is stored so later pieces reuse it.
                        byte[] btExpectSize = new byte[4];
                        Buffer.BlockCopy(btRecvBufferTemp, 12, btExpectSize, 0, 4);
                        nRecvExpectSize = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btExpectSize), 16);
                        nRecvExpectSize = nRecvExpectSize + 18;

                        // 수신완료사이즈 변경
                        if (scaleConnect.GetKind() == 1)
                        {
                            ((Zaldetor.Ethernet.Client)(scaleConnect)).m_nRecvExpectSize = nRecvExpectSize;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            ((Zaldetor.Serial.Port)(scaleConnect)).m_nRecvExpectSize = nRecvExpectSize;
                        }
                    }
                }
                else if (btRecvBufferTemp[0] == 'R')
                {
                    //minimum 데이터 수신 확인용으로 사용, 실제 데이터가 아님
                    nRecvExpectSize = 8;
                }

                // expected size 확인
                if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0)
                {
                    // A W frame's expected size stays 0 until at least 16 bytes have arrived, so a
                    // W frame shorter than that never completes here.
                    nResult = GaltaVia.Convert.DefineResult.DEFINE_RESULT_SUCCESS;     //0 : Fail, 1 : Success
                }
            }
            else
            {
                string.Format("check count:{0}", nRecvCurSize);
                if (nRecvCurSize > 0)
                {
                    // Work type 1000 from this class takes this branch. A frame must start with
                    // '^', 'C' or 'R'; anything else is discarded and 0 returned.
                    if (((btRecvBufferTemp[0] != '^') && (btRecvBufferTemp[0] != 'C') && (btRecvBufferTemp[0] != 'R')))
                    {
                        if (scaleConnect.GetKind() == 1)
                        {
                            Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                            ((Zaldetor.Ethernet.Client)(scaleConnect)).m_nRecvCurSize = 0;
                            ((Zaldetor.Ethernet.Client)(scaleConnect)).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                            ((Zaldetor.Serial.Port)(scaleConnect)).m_nRecvCurSize = 0;
                            ((Zaldetor.Serial.Port)(scaleConnect)).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }

                    // The frame is complete once a ':' is followed, before the end, by a byte that
                    // is not an ASCII letter or digit. For example, "R00:12AB\r" succeeds at the
                    // carriage return, while "R00:12AB" returns 8 and waits for more bytes.
                    for (int count = 0; count < nRecvCurSize; count++)
                    {
                        if (btRecvBufferTemp[count] == ':')
                        {
                            count++;
                            // 문자열의 끝까지 :data를 확인한다.
                            for (; count < nRecvCurSize; count++)
                            {
                                // Convert.ToChar on a byte yields the character with that code, so
                                // these are plain ASCII range tests.
                                if (Convert.ToChar(btRecvBufferTemp[count]) < '0' || Convert.ToChar(btRecvBufferTemp[count]) > '9')
                                {
                                    if (Convert.ToChar(btRecvBufferTemp[count]) < 'a' || Convert.ToChar(btRecvBufferTemp[count]) > 'z')
                                    {
                                        if (Convert.ToChar(btRecvBufferTemp[count]) < 'A' || Convert.ToChar(btRecvBufferTemp[count]) > 'Z')
                                        {
                                            nResult = GaltaVia.Convert.DefineResult.DEFINE_RESULT_SUCCESS;       //0 : Fail, 1 : Success
                                            return nResult;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reaching here returns 8 when no terminator has arrived yet. The bytes stay held in
            // the connection's buffer for the next call.
            return nResult;
        }
    }
}
