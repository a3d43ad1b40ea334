/*
 * Builds discount-rate packets for a scale connection and parses the replies, both for writing one
 * key and for reading keys one after another. MakePacket and RecvPacket pick the path from the
 * WorkType on the Ethernet client (kind 1) or serial port (kind 2). CheckRecvPacket first gathers
 * incoming chunks into the connection's m_arrRecvBuffer, tracked by m_nRecvCurSize and
 * m_nRecvExpectSize, and interpreters parse only once a whole packet is there. For UPLOAD_ALL,
 * Interprete4Upload saves each received number as LastUploadNo, which SetNextUploadNo turns into
 * the next request.
 */
using System;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using Zaldetor.Ethernet;

namespace Cl5k
{
    #region DiscountKey 클래스

    /// <summary>
    /// 할인키 데이터 핸들링.
    /// </summary>
    public static class DiscountKey
    {
        /// <summary>
        /// 천칭へ 보낼 패킷을 구성한다.
        /// </summary>
        /// <param name="nLanguage">저울의 언어.</param>
        /// <param name="scaleConnect">연결객체.</param>
        /// <param name="sendData">전송할 데이터.</param>
        /// <param name="nResult"></param>
        /// <returns>패킷.</returns>
        static public byte[] MakePacket(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] arrSendBuffer = null;

            int nWorkType = 0;
            if (scaleConnect.GetKind() == 1) nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == 2) nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;

            // Only DOWNLOAD and UPLOAD_ALL build packets. Every other work type, and an unknown
            // connection kind (nWorkType stays 0) unless some WorkType constant is 0, returns null
            // with nResult untouched.
            switch (nWorkType)
            {
                case WorkType.DOWNLOAD:
                    arrSendBuffer = Make4Download(nLanguage, scaleConnect,sendData, ref nResult);
                    break;
                case WorkType.UPLOAD_ALL:
                    // Before each UPLOAD_ALL request, the number in sendData is overwritten with
                    // the connection's LastUploadNo + 1, so any nNo the caller set is ignored on
                    // this path.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    arrSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case WorkType.UPLOAD:
                case WorkType.UPLOAD_ONE:
                case WorkType.DELETE:
                case WorkType.DELETE_ONE:
                default:
                    break;
            }
            return arrSendBuffer;
        }

        /// <summary>
        /// 천칭으로부터 수신된 패킷을 해석한다.
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="btRecvBuffer"></param>
        /// <returns></returns>
        static public GaltaVia.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData recvData = null;

            int nWorkType = 0;
            if (scaleConnect.GetKind() == 1) nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == 2) nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;

            // The connection is passed by ref because the interpreters update its receive buffer,
            // its size counters and LastUploadNo.
            switch (nWorkType)
            {
                case WorkType.DOWNLOAD:
                    recvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case WorkType.UPLOAD_ALL:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // After interpreting, the state is remapped for bulk reading. -99, which
                    // Interprete4Upload sets for reply code 153, becomes DefineValue.MIN, and 1
                    // becomes -101.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case WorkType.UPLOAD:
                case WorkType.UPLOAD_ONE:
                case WorkType.DELETE:
                case WorkType.DELETE_ONE:
                default:
                    break;
            }

            return recvData;
        }

        #region 서브(내부) 함수

        /// <summary>
        /// (내부 함수) 기준으로 다음 번호를 수집(Upload) 시킬때 사용되는 기준 번호를 지정한다.
        /// </summary>
        /// <param name="scaleConnect"></param>
        static private void SetNextUploadNo(IConnect scaleConnect, ref GaltaVia.Data.IData sendData)
        {
            int nLastNo = 0;

            // LastUploadNo is read from the same connection object that Interprete4Upload writes.
            // For example, after key 5 was received, the next request asks for 6, written as
            // "0006" by Make4Upload.
            if (scaleConnect.GetKind() == 1) nLastNo = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
            else if (scaleConnect.GetKind() == 2) nLastNo = ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo;

            ((GaltaVia.Data.Structure.DiscountKey)sendData).nNo = (uint)(nLastNo + 1);
        }

        /// <summary>
        /// Maps a communication state on the UPLOAD_ALL path. Values other than -99 and 1 pass
        /// through unchanged.
        /// </summary>
        static private int ChangeStateForUploadAll(int nCommState)
        {
            int nState = nCommState;

            switch (nCommState)
            {
                case -99:
                    nState = DefineValue.MIN;
                    break;
                case 1:
                    nState = -101;
                    break;
            }

            return nState;
        }

        #endregion 서브(내부) 함수

        #region [전송] 제품, 부서

        /// <summary>
        /// [전송] 천칭へ 보낼 패킷을 구성한다.
        /// </summary>
        /// <param name="nLanguage">저울의 언어.</param>
        /// <param name="scaleConnect">연결객체.</param>
        /// <param name="sendData">전송할 데이터.</param>
        /// <returns>패킷.</returns>
        static public byte[] Make4Download(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] arrCommon = null;
            byte[] arrSendBuffer = null;
            // Scratch body buffer of DefineSer.SEND_BUFFER_MAX_SIZE bytes. This packet writes at
            // most one field and a check byte into it.
            byte[] arrSendDetail = new byte[DefineSer.SEND_BUFFER_MAX_SIZE];
            string strModelVersion = "";

            if (scaleConnect.GetKind() == 1)
            {
                string strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strModelVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                string strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strModelVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nSize = 0, nHeadSize = 0;

            string strDataVer = VERSION.GetIntDataVer(strModelVersion);
            string strFwVer = VERSION.GetStrFwVer(strModelVersion);

            GaltaVia.Data.Structure.DiscountKey sendstruct = (GaltaVia.Data.Structure.DiscountKey)sendData;

            /************************************************************
             *   본문 작성
             ************************************************************/
            if (sendstruct.nNo < DefineValue.MIN)
            {
                // A number below DefineValue.MIN gives PARAM_ERR and a null result, because
                // arrCommon is still unassigned.
                nResult = DefineResult.PARAM_ERR;
                return arrCommon;
            }

            // The rate is written only when it is at least DefineValue.ZERO. It is formatted as at
            // least two uppercase hex digits, so a rate of 10 becomes "V=0A.", and a rate above
            // 255 gives more digits.
            if (sendstruct.nDiscountRate >= DefineValue.ZERO)
            {
                arrCommon = GaltaVia.Language.GetBufferAsCodePage(string.Format("V={0:X2}.", sendstruct.nDiscountRate), nLanguage);
                Buffer.BlockCopy(arrCommon, 0, arrSendDetail, nHeadSize, (arrCommon).Length);
                nHeadSize += (arrCommon).Length;
            }

            // If the rate field was skipped, the body is empty, nSize is 0, and only the check
            // byte follows the header.
            nSize = nHeadSize;

            // The check byte from CHECKSUM.GetBcc over the body bytes sits directly after them. It
            // is not counted in the length written into the header.
            arrSendDetail[nHeadSize] = CHECKSUM.GetBcc(arrSendDetail, 0, nSize);
            nHeadSize += 1;

            /************************************************************
             *  최종 본문 작성.
             ************************************************************/
            string strHead = string.Format("W20F09,{0:X4}L{1:X3}:", sendstruct.nNo, nSize);
            // The header carries the key number as four hex digits and the body length as three.
            // For key 3 with "V=0A." it reads "W20F09,0003L005:", and the buffer is 16 + 6 = 22
            // bytes at one byte per character.
            nSize = nHeadSize;
            nHeadSize = 0;

            arrCommon = GaltaVia.Language.GetBufferAsCodePage(strHead, nLanguage);
            if (arrSendBuffer == null) arrSendBuffer = new byte[nSize + (arrCommon).Length];

            Buffer.BlockCopy(arrCommon, 0, arrSendBuffer, nHeadSize, (arrCommon).Length);
            nHeadSize += (arrCommon).Length;

            Buffer.BlockCopy(arrSendDetail, 0, arrSendBuffer, nHeadSize, nSize);
            nHeadSize += nSize;

            // MIN in nResult marks a built packet.
            nResult = DefineValue.MIN;
            /***********************************************************/

            return arrSendBuffer;
        }

        /// <summary>
        /// [업로드] 천칭へ 보낼 패킷을 구성한다.
        /// </summary>
        /// <param name="nLanguage">저울의 언어.</param>
        /// <param name="scaleConnect">연결객체.</param>
        /// <param name="sendData">전송할 데이터.</param>
        /// <returns>패킷.</returns>
        static public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] arrSendPacket = null;
            byte[] arrSendBuffer = null;
            
            string strModelVersion = "";

            if (scaleConnect.GetKind() == 1)
            {
                string strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strModelVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                string strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strModelVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nHeadSize = 0;

            string nation = VERSION.GetNation(strModelVersion);
            string strDataVer = VERSION.GetIntDataVer(strModelVersion);
            string strMainVer = VERSION.GetIntMainVer(strModelVersion);

            GaltaVia.Data.Structure.DiscountKey sendstruct = (GaltaVia.Data.Structure.DiscountKey)sendData;

            /************************************************************
             *   본문 작성
             ************************************************************/
            if (sendstruct.nNo < DefineValue.MIN)
            {
                // Same lower-bound check as the download path: the still-null buffer is returned
                // with PARAM_ERR.
                nResult = DefineResult.PARAM_ERR;
                return arrSendBuffer;
            }

            // The read request is only header text with the key number as four hex digits, for
            // example "R20F09,0006". It has no body and no check byte.
            arrSendPacket = GaltaVia.Language.GetBufferAsCodePage(string.Format("R20F09,{0:X4}", sendstruct.nNo), nLanguage);

            arrSendBuffer = new byte[(arrSendPacket).Length + 1];
            Buffer.BlockCopy(arrSendPacket, 0, arrSendBuffer, nHeadSize, (arrSendPacket).Length);
            // A line feed (0x0A) ends the request, which is why the buffer is one byte longer than
            // the encoded text.
            arrSendBuffer[(arrSendPacket).Length] = 0x0A;

            if (arrSendBuffer.Length != 0)
                nResult = DefineValue.MIN;
            else
                nResult = DefineValue.ZERO;

            return arrSendBuffer;
        }

        /// <summary>
        /// [수신] 천칭으로부터 수신된 패킷을 해석한다.
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="btNowBuffer"></param>
        /// <returns></returns>
        static public GaltaVia.Data.IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {                
            GaltaVia.Data.Structure.DiscountKey recvData = new GaltaVia.Data.Structure.DiscountKey();

            /************************************************************
             *  송수신 여부 확인.
             ************************************************************/
            if (btNowBuffer == null || nNowSize == DefineValue.ZERO)
            {
                // Empty input sets nCommState to SYKECHECKERROR and returns a blank key, leaving
                // nResult and the connection's receive buffer untouched.
                nCommState = GaltaVia.CommState.SYKECHECKERROR;
                return (IData)recvData;
            }

            /************************************************************
             *  패킷 확인.
             ************************************************************/
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            // Any value other than MIN means the reply is still incomplete or was discarded. The
            // blank key goes back, and more bytes have to be fed in through later calls.
            if (nResult != DefineValue.MIN)
            {
                return (IData)recvData;
            }

            byte[] tempBuffer = null;
            int nSomeSize = 0;

            // Parsing uses the accumulated buffer on the connection, not btNowBuffer, because
            // CheckRecvPacket joins replies that arrive over several reads.
            if (scaleConnect.GetKind() == 1)
            {
                nSomeSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                tempBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nSomeSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                tempBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            int _nCount = 0;
            byte[] _btCount;
            int _nOne = 0;
            // The status code starts right after the marker at the data position. When that
            // position is at or past the accumulated size, nCommState keeps its incoming value.
            int nPoint = RecvHandler.GetDataPosition(tempBuffer,nSomeSize);

            if (nPoint < nSomeSize)
            {
                // A DefinePacket.O marker needs four more bytes, read as hex. "0001" gives 1,
                // which maps to MIN; 150, 151 and 153 map to fixed states; other codes pass
                // through as they are. Non-hex text makes Convert.ToInt32 throw a FormatException.
                if (tempBuffer[nPoint] == DefinePacket.O && nPoint + 4 < nSomeSize)
                {
                    nPoint++;

                    _nCount = 4;
                    _btCount = new byte[_nCount];
                    Buffer.BlockCopy(tempBuffer, nPoint, _btCount, 0, _nCount);
                    _nOne = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(_btCount), 16);

                    switch (_nOne)
                    {
                        case 1:     // 정상 수신.
                            nCommState = DefineValue.MIN;
                            break;
                        case 150:
                            nCommState = -96;
                            break;
                        case 151:
                            nCommState = GaltaVia.CommState.SYKECHECKERROR;
                            break;
                        case 153:
                            nCommState = -89;
                            break;
                        default:
                            nCommState = _nOne;
                            break;
                    }
                }
                else if (tempBuffer[nPoint] == DefinePacket.E && nPoint + 2 < nSomeSize)
                {
                    // A DefinePacket.E marker carries a two-digit hex code, so the value lies
                    // between 0 and 255. 151 and 254 are remapped, others pass through, and nNo is
                    // set to ZERO to mark the failure.
                    nPoint++;

                    _nCount = 2;
                    _btCount = new byte[_nCount];
                    Buffer.BlockCopy(tempBuffer, nPoint, _btCount, 0, _nCount);
                    _nOne = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(_btCount), 16);

                    switch (_nOne)
                    {
                        case 151:
                            nCommState = GaltaVia.CommState.SYKECHECKERROR;
                            break;
                        case 254:
                            nCommState = -254;
                            break;
                        default:
                            nCommState = _nOne;
                            break;
                    }

                    recvData.nNo = DefineValue.ZERO;
                }
                else
                {
                    // Any other marker, or too few bytes after an O or E, is reported as
                    // SYKECHECKERROR.
                    nCommState = GaltaVia.CommState.SYKECHECKERROR;
                }
            }

            return (IData)recvData;
        }

        /// <summary>
        /// [수신] 천칭으로부터 수신된 패킷을 해석한다.
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="btNowBuffer"></param>
        /// <returns></returns>
        static public GaltaVia.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.DiscountKey recvData = new GaltaVia.Data.Structure.DiscountKey();
            byte[] temp = null;
            string strTemp = "", nation = "", strModelVersion = "";

            /************************************************************
             *  패킷 확인.
             ************************************************************/
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            // Until CheckRecvPacket reports a whole packet, the blank key is returned with nResult
            // holding that status, so the caller keeps feeding chunks.
            if (nResult != DefineValue.MIN)
            {
                return (IData)recvData;
            }

            byte[] tempBuffer = null;
            int nSomeSize = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nSomeSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                tempBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nSomeSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                tempBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }


            if (scaleConnect.GetKind() == 1)
            {
                strModelVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModelVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int _nCount = 0;
            int _nloop = 0, _nIndex = 0;

            nation = VERSION.GetNation(strModelVersion);
            string strDataVer = VERSION.GetIntDataVer(strModelVersion);
            string strMainVer = VERSION.GetIntMainVer(strModelVersion);

            int _nOne = 0;
            bool bCollect = false;

            // A reply starting with W is walked byte by byte, with _nloop as the stage. Stage 0
            // reads the key number after the comma, stage 1 the length after L, stage 2 the rate
            // after the colon, and stage 3 looks for the end or a further record.
            if (tempBuffer[_nIndex] == DefinePacket.W)
            {
                while (_nIndex + 1 < nSomeSize)
                {
                    _nIndex++;

                    if (_nloop == 0)
                    {
                        // Stage 0 starts collecting at the character after the comma. When L
                        // arrives, the collected text is read as hex, so ",0003L" gives key 3.
                        if (tempBuffer[_nIndex] == DefinePacket.COMMA)
                        {
                            bCollect = true;
                            strTemp = "";
                            _nIndex++;
                        }
                        else if (tempBuffer[_nIndex] == DefinePacket.L)
                        {
                            bCollect = false;
                            _nloop++;
                        }

                        if (bCollect && _nIndex < nSomeSize)
                        {
                            strTemp += Convert.ToChar(tempBuffer[_nIndex]);
                        }

                        // The key number is stored on the connection as LastUploadNo so that
                        // SetNextUploadNo can request the following key. With several records in
                        // one reply, the last one's number is kept.
                        if (_nloop == 1)
                        {
                            recvData.nNo = Convert.ToUInt32(strTemp, 16);

                            if (scaleConnect.GetKind() == 1)
                            {
                                ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = (int)recvData.nNo;       // 다음 번호 지정할때 쓰인다.
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {
                                ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = (int)recvData.nNo;   // 다음 번호 지정할때 쓰인다.
                            }
                        }
                    }

                    // The same L byte is seen again by stage 1 in the same pass, and stage 1
                    // restarts collection after it. The length text up to the colon is parsed but
                    // its value is dropped, though non-hex text still throws.
                    if (_nloop == 1)
                    {
                        if (tempBuffer[_nIndex] == DefinePacket.L)
                        {
                            bCollect = true;
                            strTemp = "";
                            _nIndex++;
                        }
                        else if (tempBuffer[_nIndex] == DefinePacket.COLON)
                        {
                            bCollect = false;
                            _nloop++;
                        }

                        if (bCollect && _nIndex < nSomeSize)
                        {
                            strTemp += Convert.ToChar(tempBuffer[_nIndex]);
                        }

                        if (_nloop == 2)
                        {
                            Convert.ToUInt16(strTemp, 16);
                        }
                    }

                    // Stage 2 likewise steps past the colon, then looks for "V=" followed by two
                    // hex digits. All four bytes must lie inside the accumulated size.
                    if (_nloop == 2)
                    {
                        if (tempBuffer[_nIndex] == DefinePacket.COLON)
                        {
                            strTemp = "";

                            _nIndex++;
                        }
                        if (_nIndex + 3 < nSomeSize && tempBuffer[_nIndex] == DefinePacket.V && tempBuffer[_nIndex + 1] == DefinePacket.EQ)  // V=에 해당하는 수량을 찾는다.
                        {
                            _nCount = 2;
                            _nIndex += 2;

                            temp = new byte[_nCount];
                            Buffer.BlockCopy(tempBuffer, _nIndex, temp, 0, _nCount);
                            strTemp = GaltaVia.Language.GetStringOfBuffer(temp);

                            // "V=0A" gives a rate of 10. _nIndex then lands on the byte after the
                            // two digits, and stage 3 begins.
                            recvData.nDiscountRate = Convert.ToUInt16(strTemp, 16);

                            _nIndex += _nCount;
                            _nloop++;
                        }
                    }

                    // Stage 3 stops at an R byte. On a W it steps back one byte so that the next
                    // pass lands on that W and restarts at stage 0, overwriting nNo and the rate
                    // with the next record.
                    if (_nloop == 3 && _nIndex < nSomeSize)
                    {
                        if (tempBuffer[_nIndex] == DefinePacket.R)
                        {
                            break;
                        }
                        else if (tempBuffer[_nIndex] == DefinePacket.W)
                        {
                            _nIndex--;
                            _nloop = 0;
                        }
                    }
                }

                // A W reply is always reported as MIN. A record without "V=" leaves the rate at
                // its default value.
                nCommState = DefineValue.MIN;
            }
            else
            {
                // An R reply is an error answer: the two hex digits after the data marker give the
                // code. 130 maps to -82 and 153 to -99, which RecvPacket's UPLOAD_ALL path then
                // maps to DefineValue.MIN.
                if (tempBuffer[_nIndex] == DefinePacket.R)
                {
                    int nPoint = RecvHandler.GetDataPosition(tempBuffer, nSomeSize);
                    recvData.nNo = DefineValue.ZERO;

                    nPoint += 1;
                    _nCount = 2;
                    // The bounds check keeps the two-digit read inside the accumulated bytes;
                    // otherwise the state becomes SYKECHECKERROR.
                    if (nPoint >= 0 && nPoint + _nCount <= nSomeSize)
                    {
                        temp = new byte[_nCount];
                        Buffer.BlockCopy(tempBuffer, nPoint, temp, 0, _nCount);
                        strTemp = GaltaVia.Language.GetStringOfBuffer(temp);
                        _nOne = Convert.ToInt32(strTemp, 16);

                        switch (_nOne)
                        {
                            case 130:
                                nCommState = -82;
                                break;
                            case 153:
                                nCommState = -99;
                                break;
                            default:
                                nCommState = _nOne;
                                break;
                        }
                    }
                    else
                    {
                        nCommState = GaltaVia.CommState.SYKECHECKERROR;
                    }
                }
                else
                {
                    // A reply starting with neither W nor R is reported as SYKECHECKERROR.
                    nCommState = GaltaVia.CommState.SYKECHECKERROR;
                }
            }

            // nResult is MIN on every path that reaches this point, so the outcome is carried by
            // nCommState.
            nResult = DefineValue.MIN;
            /************************************************************************************/

            return (IData)recvData;
        }

        /// <summary>
        /// 검사.
        /// </summary>
        /// <param name="btRecvBuffer"></param>
        /// <param name="nRecvSize"></param>
        /// <param name="scaleConnect"></param>
        /// <returns></returns>
        static private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // The method returns EIGHT while more bytes are awaited, ZERO when the accumulated
            // data was thrown away, and MIN once a whole packet sits in the connection's buffer.
            int nResult = DefineValue.EIGHT;
            int nSomeSize = 0, nExpectSize = 0, nWorkType = 0;
            byte[] tempBuffer = null;

            if (scaleConnect.GetKind() == 1)
            {
                nSomeSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
                tempBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nSomeSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
                tempBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            // If the chunk claims more bytes than its own array holds, or appending it would
            // overrun the connection buffer, the buffer and both size counters are reset and ZERO
            // is returned. The long cast keeps the sum from wrapping.
            if (nRecvSize > DefineValue.ZERO &&
                (nRecvSize > btRecvBuffer.Length || (long)(nSomeSize > 0 ? nSomeSize : 0) + nRecvSize > tempBuffer.Length))
            {
                Array.Clear(tempBuffer, 0, tempBuffer.Length);

                if (scaleConnect.GetKind() == 1)
                {
                    ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = DefineValue.ZERO;
                    ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = DefineValue.ZERO;
                }
                else if (scaleConnect.GetKind() == 2)
                {
                    ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = DefineValue.ZERO;
                    ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = DefineValue.ZERO;
                }

                return DefineValue.ZERO;
            }

            // With bytes already held, the chunk is appended after them, so 10 held plus 6 new
            // gives 16. Otherwise the buffer is cleared and the chunk becomes the start of a new
            // packet.
            if (nSomeSize > DefineValue.ZERO && nRecvSize > DefineValue.ZERO)
            {
                Array.Copy(btRecvBuffer, 0, tempBuffer, (int)nSomeSize, nRecvSize);
                nSomeSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(tempBuffer, 0, tempBuffer.Length);
                Array.Copy(btRecvBuffer, 0, tempBuffer, DefineValue.ZERO, (int)nRecvSize);
                nSomeSize = nRecvSize;
            }
            else
            {
                // A chunk of zero or negative size changes nothing and reports EIGHT.
                return nResult;
            }

            // The new running size is written back before any checks, so the interpreters read the
            // same count from the connection.
            if (scaleConnect.GetKind() == 1)
            {
                ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = nSomeSize;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = nSomeSize;
            }

            // Upload replies must begin with W or R. Any other first byte throws away everything
            // held and returns ZERO.
            if (nWorkType == WorkType.UPLOAD || nWorkType == WorkType.UPLOAD_ONE || nWorkType == WorkType.UPLOAD_ALL)
            {
                if (tempBuffer[DefineValue.ZERO] != DefinePacket.W && tempBuffer[DefineValue.ZERO] != DefinePacket.R)
                {
                    Array.Clear(tempBuffer, 0, tempBuffer.Length);

                    if (scaleConnect.GetKind() == 1)
                    {
                        ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = DefineValue.ZERO;
                        ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = DefineValue.ZERO;
                    }
                    else if (scaleConnect.GetKind() == 2)
                    {
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = DefineValue.ZERO;
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = DefineValue.ZERO;
                    }

                    return DefineValue.ZERO;
                }

                string.Format("expectsize:{0}  cursize:{1}", nExpectSize, nSomeSize);

                // For a W reply, the expected total is computed once, when at least 16 bytes have
                // arrived. The four characters at offset _VALUE.ELEVEN are read as hex,
                // _VALUE.SEVENTEEN is added, and the result is stored on the connection for later
                // calls.
                if (tempBuffer[DefineValue.ZERO] == DefinePacket.W)                  // 개별 업로드인 경우.
                {
                    if (nExpectSize == DefineValue.ZERO)
                    {
                        if (nSomeSize >= 16)
                        {
                            byte[] btByte = new byte[4];
                            Buffer.BlockCopy(tempBuffer, (int)DefinePacket._VALUE.ELEVEN, btByte, 0, 4);

                            nExpectSize = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btByte), 16);
                            nExpectSize += (int)DefinePacket._VALUE.SEVENTEEN;

                            if (scaleConnect.GetKind() == 1)
                            {
                                ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {
                                ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
                            }
                        }
                    }
                }
                else if (tempBuffer[DefineValue.ZERO] == DefinePacket.R)
                {
                    // An R reply counts as complete at EIGHT bytes. This value is not saved on the
                    // connection.
                    nExpectSize = DefineValue.EIGHT;
                }

                // A packet is complete only when the expected size is known and reached; until
                // then EIGHT is returned.
                if (nSomeSize >= nExpectSize && nExpectSize > DefineValue.ZERO)
                {
                    nResult = DefineValue.MIN;
                }
            }
            else
            {
                string.Format("check count:{0}", nSomeSize);

                // For other work types the first byte must be ^, C or R. Otherwise the buffer and
                // both counters are reset and ZERO is returned.
                if (nSomeSize > DefineValue.ZERO)
                {
                    if (tempBuffer[DefineValue.ZERO] != (byte)'^' && tempBuffer[DefineValue.ZERO] != DefinePacket.C && tempBuffer[DefineValue.ZERO] != DefinePacket.R)
                    {
                        if (scaleConnect.GetKind() == 1)
                        {
                            Array.Clear(tempBuffer, 0, tempBuffer.Length);
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = DefineValue.ZERO;
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = DefineValue.ZERO;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            Array.Clear(tempBuffer, 0, tempBuffer.Length);
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = DefineValue.ZERO;
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = DefineValue.ZERO;
                        }
                        return DefineValue.ZERO;
                    }

                    // Here completeness is found from the text rather than a length. After a
                    // colon, the first character that is not an ASCII letter or digit ends the
                    // packet, so ":O0001" followed by a line feed returns MIN.
                    int tpos = 0;

                    for (; tpos < nSomeSize; tpos++)
                    {
                        if (tempBuffer[tpos] == DefinePacket.COLON)
                        {
                            tpos++;

                            // If everything after a colon, up to the current size, is letters and
                            // digits, the loops run out and EIGHT is returned so that more bytes
                            // are awaited.
                            for (; tpos < nSomeSize; tpos++)
                            {
                                char ch = Convert.ToChar(tempBuffer[tpos]);

                                if (ch >= '0' && ch <= '9')
                                    continue;

                                if (ch >= 'a' && ch <= 'z')
                                    continue;

                                if (ch >= 'A' && ch <= 'Z')
                                    continue;

                                nResult = DefineValue.MIN;
                                return nResult;
                            }
                        }
                    }
                }
            }

            return nResult;
        }
        #endregion [전송] 제품, 부서
    }

    #endregion DiscountKey 클래스
}
