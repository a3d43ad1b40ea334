/*
 * Builds the outgoing date-setting packet for a scale connection and interprets the scale's reply.
 * MakePacket and RecvPacket choose a handler from the WorkType held on the connection, which is
 * read from an Ethernet client (kind 1) or a serial port (kind 2). Make4Download writes hex-coded
 * system and sale date fields into a body, appends a check byte from CHECKSUM.GetBcc, and puts a
 * W45F11 header carrying the body length in front. Interprete4Download reads the reply's header
 * line and data marker and reports success, or an error string.
 */
using System;

using Zaldetor;
using Zaldetor.Ethernet;
using GaltaVia;
using GaltaVia.Data;

namespace Cl5k
{
    #region DateInfo 클래스

    /// <summary>
    /// 날짜 설정 값 핸들링.
    /// </summary>
    public static class DateInfo
    {
        /// <summary>
        /// 천칭へ 보낼 패킷을 구성한다.
        /// </summary>
        /// <param name="nLanguage">저울의 언어.</param>
        /// <param name="scaleConnect">연결객체.</param>
        /// <param name="sendData">전송할 데이터.</param>
        /// <param name="nResult"></param>
        /// <returns>패킷.</returns>
        static public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendBuffer = null;

            int nWorkType = 0;
            // Kind 1 is read as an Ethernet client and kind 2 as a serial port. Any other kind
            // leaves nWorkType at 0, so the switch can only match if some WorkType constant equals
            // 0; otherwise null is returned and nResult is left untouched.
            if (scaleConnect.GetKind() == 1) nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == 2) nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;

            // Each branch passes nResult by ref so that the builder's status reaches the caller.
            // The default case leaves the buffer null and nResult unchanged.
            switch (nWorkType)
            {
                case WorkType.DOWNLOAD:
                    arrSendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case WorkType.UPLOAD:
                    arrSendBuffer = Make4Upload(nLanguage, scaleConnect,sendData, ref nResult);
                    break;
                case WorkType.UPLOAD_ONE:
                    arrSendBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case WorkType.DELETE:
                    arrSendBuffer = Make4Delete(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case WorkType.DELETE_ONE:
                    arrSendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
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
        static public IData RecvPacket(int nLanguage, IConnect scaleConnect, byte[] btRecvBuffer, int nRecvSize, ref int nResult)
        {
            IData recvData = null;

            int nWorkType = 0;
            if (scaleConnect.GetKind() == 1) nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == 2) nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;

            // DELETE_ONE replies go to the download interpreter, so they are judged only by the
            // header text and the data marker. UPLOAD and UPLOAD_ONE share one interpreter.
            switch (nWorkType)
            {
                case WorkType.DOWNLOAD:
                case WorkType.DELETE_ONE:
                    recvData = Interprete4Download(nLanguage, scaleConnect, btRecvBuffer, nRecvSize, ref nResult);
                    break;

                case WorkType.UPLOAD:
                case WorkType.UPLOAD_ONE:
                    recvData = Interprete4Upload(nLanguage, scaleConnect, btRecvBuffer, nRecvSize, ref nResult);
                    break;
                case WorkType.DELETE:
                    recvData = Interprete4Delete(nLanguage, scaleConnect, btRecvBuffer, nRecvSize, ref nResult);
                    break;

                default:
                    break;
            }

            return recvData;
        }

        /// <summary>
        /// [전송] 천칭へ 보낼 패킷을 구성한다.
        /// </summary>
        /// <param name="nLanguage">저울의 언어.</param>
        /// <param name="scaleConnect">연결객체.</param>
        /// <param name="sendData">전송할 데이터.</param>
        /// <returns>패킷.</returns>
        static public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrCommon = null;
            byte[] arrSendBuffer = null;
            // Scratch body buffer of DefineSer.SEND_BUFFER_MAX_SIZE bytes. The date fields and the
            // trailing check byte must fit in it, or Buffer.BlockCopy throws.
            byte[] arrSendDetail = new byte[GaltaVia.DefineSer.SEND_BUFFER_MAX_SIZE];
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

            string nation = VERSION.GetNation(strModelVersion);
            string strDataVer = VERSION.GetIntDataVer(strModelVersion);
            string strMainVer = VERSION.GetIntMainVer(strModelVersion);

            GaltaVia.Data.Structure.DateInfo sendstruct = (GaltaVia.Data.Structure.DateInfo)sendData;

            /************************************************************
             *   본문 작성
             ************************************************************/
            if (sendstruct.nNo < DefineValue.MIN || 
                    sendstruct.arrSystemDate == null || 
                    sendstruct.arrSaleDate == null)
            {
                // A number below DefineValue.MIN, or a missing date array, rejects the request:
                // nResult becomes PARAM_ERR and null is returned, because arrCommon has not been
                // assigned yet.
                nResult = GaltaVia.DefineResult.PARAM_ERR;
                return arrCommon;
            }

            // Only a six-element array is written, and only its first three elements are sent.
            // Each is formatted as two uppercase hex digits, so a byte of 36 becomes "Y=24.". An
            // array of any other length adds nothing, and the packet is still built.
            if (sendstruct.arrSystemDate.Length == 6)
            {
                arrCommon = GaltaVia.Language.GetBufferAsCodePage(string.Format("Y={0:X2}.", sendstruct.arrSystemDate[0]), nLanguage);
                Buffer.BlockCopy(arrCommon, 0, arrSendDetail, nHeadSize, (arrCommon).Length);
                nHeadSize += (arrCommon).Length;

                arrCommon = GaltaVia.Language.GetBufferAsCodePage(string.Format("M={0:X2}.", sendstruct.arrSystemDate[1]), nLanguage);
                Buffer.BlockCopy(arrCommon, 0, arrSendDetail, nHeadSize, (arrCommon).Length);
                nHeadSize += (arrCommon).Length;

                arrCommon = GaltaVia.Language.GetBufferAsCodePage(string.Format("D={0:X2}.", sendstruct.arrSystemDate[2]), nLanguage);
                Buffer.BlockCopy(arrCommon, 0, arrSendDetail, nHeadSize, (arrCommon).Length);
                nHeadSize += (arrCommon).Length;
            }

            // Sale date fields use the lowercase keys y, m and d, which keeps them distinct from
            // the system date keys. With both arrays present and one byte per character, the body
            // is six 5-byte fields, 30 bytes in all.
            if (sendstruct.arrSaleDate.Length == 6)
            {
                arrCommon = GaltaVia.Language.GetBufferAsCodePage(string.Format("y={0:X2}.", sendstruct.arrSaleDate[0]), nLanguage);
                Buffer.BlockCopy(arrCommon, 0, arrSendDetail, nHeadSize, (arrCommon).Length);
                nHeadSize += (arrCommon).Length;

                arrCommon = GaltaVia.Language.GetBufferAsCodePage(string.Format("m={0:X2}.", sendstruct.arrSaleDate[1]), nLanguage);
                Buffer.BlockCopy(arrCommon, 0, arrSendDetail, nHeadSize, (arrCommon).Length);
                nHeadSize += (arrCommon).Length;

                arrCommon = GaltaVia.Language.GetBufferAsCodePage(string.Format("d={0:X2}.", sendstruct.arrSaleDate[2]), nLanguage);
                Buffer.BlockCopy(arrCommon, 0, arrSendDetail, nHeadSize, (arrCommon).Length);
                nHeadSize += (arrCommon).Length;
            }

            // nSize keeps the body length without the check byte, and that length is what the
            // header below carries.
            nSize = nHeadSize;

            // The check byte from CHECKSUM.GetBcc covers body bytes 0 to nSize-1 and is stored
            // right after them. From here nHeadSize counts the body plus the check byte.
            arrSendDetail[nHeadSize] = Zaldetor.CHECKSUM.GetBcc(arrSendDetail, 0, nSize);
            nHeadSize += 1;

            /************************************************************
             *  최종 본문 작성.
             ************************************************************/
            string strHead = string.Format("W45F11,00L{0:X3}:", nSize);
            // From this point nSize is the body plus the check byte, and nHeadSize is reused as
            // the write offset into the final buffer. For a 30-byte body the header reads
            // "W45F11,00L01E:", and the final buffer is 14 + 31 = 45 bytes at one byte per
            // character.
            nSize = nHeadSize;
            nHeadSize = 0;

            arrCommon = GaltaVia.Language.GetBufferAsCodePage(strHead, nLanguage);
            // arrSendBuffer is still null here, so it is allocated to exactly the header length
            // plus the body and check byte.
            if (arrSendBuffer == null) arrSendBuffer = new byte[nSize + (arrCommon).Length];

            Buffer.BlockCopy(arrCommon, 0, arrSendBuffer, nHeadSize, (arrCommon).Length);
            nHeadSize += (arrCommon).Length;

            Buffer.BlockCopy(arrSendDetail, 0, arrSendBuffer, nHeadSize, nSize);
            nHeadSize += nSize;

            // DefineValue.MIN in nResult is the success value that the other methods here also
            // report.
            nResult = DefineValue.MIN;
            /***********************************************************/

            return arrSendBuffer;
        }

        static public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }
        static public byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        static public byte[] Make4Delete(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }
        static public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        static public IData Interprete4Download(int nLanguage, IConnect scaleConnect, byte[] btRecvBuffer, int nRecvSize, ref int nResult)
        {
            GaltaVia.Data.Structure.DateInfo recvData = new GaltaVia.Data.Structure.DateInfo();

            /************************************************************
             *  송수신 여부 확인.
             ************************************************************/
            if (btRecvBuffer == null || nRecvSize == 0)
            {
                // With no data, the result carries an error string built from the absolute value
                // of CommState.SYKECHECKERROR as two decimal digits, and nNo is set to ZERO.
                // nResult is not written on this path.
                recvData.strName = "W45F11:E" + string.Format("{0:D2}", Math.Abs(CommState.SYKECHECKERROR));
                recvData.nNo = DefineValue.ZERO;

                return (IData)recvData;
            }

            /************************************************************
             *  수신 데이터 분석.
             ************************************************************/
            string strHead = "";
            int i, nSp;

            // Copies bytes as characters from the position RecvHandler.GetStartPosition reports,
            // stopping at the first line feed (0x0A) or at the received size. The line feed itself
            // is not included.
            for (i = 0, nSp = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize); (nSp + i) < nRecvSize && btRecvBuffer[nSp + i] != 0x0A; i++)
            {
                strHead += Convert.ToChar(btRecvBuffer[nSp + i]);
            }

            // When the data position lies at or past the received size, nothing below runs: the
            // caller gets a blank result and nResult keeps its incoming value.
            int nDp = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (nDp < nRecvSize)
            {
                // Any byte other than DefinePacket.E at the data position counts as acceptance.
                // nNo becomes MIN and the header line is returned as the name.
                if (btRecvBuffer[nDp] != DefinePacket.E)
                {
                    recvData.nNo = DefineValue.MIN;
                    recvData.strName = strHead;
                }
                else
                {
                    // An E marker gives the same error string and ZERO number as the empty-input
                    // path.
                    recvData.strName = "W45F11:E" + string.Format("{0:D2}", Math.Abs(CommState.SYKECHECKERROR));
                    recvData.nNo = DefineValue.ZERO;
                }
                // nResult is MIN for both outcomes, so success and error are told apart by
                // recvData.nNo (MIN or ZERO) and its name.
                nResult = DefineValue.MIN;
            }

            return (IData)recvData;
        }

        static public IData Interprete4Upload(int nLanguage, IConnect scaleConnect, byte[] btRecvBuffer, int nRecvSize, ref int nResult)
        {
            GaltaVia.Data.Structure.Depart recvData = new GaltaVia.Data.Structure.Depart();

            return (IData)recvData;
        }

        static public IData Interprete4Delete(int nLanguage, IConnect scaleConnect, byte[] btRecvBuffer, int nRecvSize, ref int nResult)
        {
            GaltaVia.Data.Structure.Depart recvData = new GaltaVia.Data.Structure.Depart();

            return (IData)recvData;
        }
    }

    #endregion DateInfo 클래스
}
