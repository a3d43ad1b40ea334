/*
 * Builds the text frames a scale is sent to write, read and delete numbered parameters, and parses
 * its replies, over an Ethernet client (kind 1) or a serial port (kind 2). MakePacket and
 * RecvPacket read the device's WorkType and hand off to one Make4… builder or one Interprete4…
 * parser, so that value must stay the same between a request and its reply. The parsers pass each
 * received chunk to CheckRecvPacket, which gathers it into the device's shared receive buffer and
 * counters. They parse only a complete reply and report the outcome through nCommState. IP
 * parameters travel as the decimal text of a 32-bit integer.
 */
using System;
using System.Net;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Ethernet = Zaldetor.Ethernet;
using Serial = Zaldetor.Serial;

using Cl5k;

namespace Cl5k
{
    /// <summary>
    /// Holds no state beyond constants. Everything it reads or writes lives on the ScaleDevice
    /// behind scaleConnect, so two calls on the same connection share one receive buffer and one
    /// set of counters.
    /// </summary>
    public static class Parameter
    {
        /// <summary>
        /// Parameter numbers whose values ChangeToScaleValue and ChangeToPCValue rescale between
        /// the PC-side number and the number the scale stores. A number that matches no case in a
        /// helper passes through that helper unchanged.
        /// </summary>
        private const int DF_ITEM_PRT_LBLWIDTH = 1753;
        private const int DF_ITEM_PRT_LBLHEIGHT = 1754;
        private const int DF_ITEM_PRT_LBLGAP = 1755;
        private const int DF_ITEM_PRT_TCKWIDTH = 1756;
        private const int DF_ITEM_PRT_TCKHEIGHT = 1757;
        private const int DF_ITEM_PRT_TCKGAP = 1758;
        private const int DF_ITEM_PRT_CLBWIDTH = 1759;
        private const int DF_ITEM_PRT_CLBHEIGHT = 1760;
        private const int DF_ITEM_PRT_CLBGAP = 1761;
        private const int DF_ITEM_PRT_INTENSITY = 1774;
        private const int DF_ITEM_PRT_PREPRTLEN = 1777;

        /// <summary>
        /// Parameter numbers that hold IPv4 addresses. Make4Download and the 'W' branch of
        /// Interprete4Upload send and read them as the decimal text of one 32-bit integer built
        /// from the four octets, not as dotted text. DF_DNS1_IP and DF_DNS2_IP get this handling
        /// there and in ChangeToPCValue.
        /// </summary>
        private const int DF_SCALE_IP = 1910;
        private const int DF_GATEWAY = 1911;
        private const int DF_SUBNET_MASK = 1912;
        private const int DF_REMOTE_IP = 1914;
        private const int DF_REMOTE_IP2 = 1916;
        private const int DF_DNS1_IP = 1920;
        private const int DF_DNS2_IP = 1921;

        //////////////////////////////////////////////////////////////////////////
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Stays null when the work type matches no case below. The caller then gets null, and
            // nResult keeps whatever value it came in with.
            byte[] arrBuffer = null;

            // Kind 1 is cast as an Ethernet.Client and kind 2 as a Serial.Port, each then as a
            // ScaleDevice. For any other kind iWorkType stays 0. The same two-way kind test
            // repeats in every method below that touches the device.
            int iWorkType = 0;
            if (1 == scaleConnect.GetKind())
            {
                iWorkType = ((ScaleDevice)(Ethernet.Client)scaleConnect).WorkType;
            }
            else if (2 == scaleConnect.GetKind())
            {
                iWorkType = ((ScaleDevice)(Serial.Port)scaleConnect).WorkType;
            }

            // WorkType must already be set on the device. It picks the frame builder here, and
            // RecvPacket reads it again to pick the matching parser.
            switch (iWorkType)
            {
                case (int)CommMain.WorkType.Download:
                    arrBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)CommMain.WorkType.UploadAll:
                    arrBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)CommMain.WorkType.UploadOne:
                    arrBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)CommMain.WorkType.UploadNemOne:
                    // Before the frame is built, sendData's number is replaced with the device's
                    // LastUploadNo + 1, so the request asks for the number after the last one the
                    // device recorded.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    arrBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)CommMain.WorkType.DeleteOne:
                    arrBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)CommMain.WorkType.DeleteAll:
                    arrBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return arrBuffer;
        }

        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Stays null when the work type matches no case. nCommState and nResult are then left
            // untouched.
            IData recvData = null;

            int iWorkType = 0;
            if (1 == scaleConnect.GetKind())
            {
                iWorkType = ((ScaleDevice)(Ethernet.Client)scaleConnect).WorkType;
            }
            else if (2 == scaleConnect.GetKind())
            {
                iWorkType = ((ScaleDevice)(Serial.Port)scaleConnect).WorkType;
            }

            // UploadAll and UploadOne replies share one parser, just as their requests share one
            // frame layout.
            switch (iWorkType)
            {
                case (int)CommMain.WorkType.Download:
                    recvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)CommMain.WorkType.UploadAll:
                case (int)CommMain.WorkType.UploadOne:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)CommMain.WorkType.UploadNemOne:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // The parser's state is remapped afterwards for UploadNemOne. A reply the
                    // parser marks 1 is reported as -101, and -99 is reported as 1.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case (int)CommMain.WorkType.DeleteOne:
                    recvData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)CommMain.WorkType.DeleteAll:
                    recvData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return recvData;
        }

        //////////////////////////////////////////////////////////////////////////
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            // Reads LastUploadNo from whichever device type the connection is and writes
            // LastUploadNo + 1 into the Tare's nNo, so 7 becomes 8. For an unknown kind nTareNo
            // stays 0 and nNo becomes 1. The addition is done in int before the cast to uint.
            int nTareNo = 0;

            if (1 == scaleConnect.GetKind())
            {
                nTareNo = ((ScaleDevice)(Ethernet.Client)scaleConnect).LastUploadNo;
            }
            else if (2 == scaleConnect.GetKind())
            {
                nTareNo = ((ScaleDevice)(Serial.Port)scaleConnect).LastUploadNo;
            }

            ((GaltaVia.Data.Structure.Tare)sendData).nNo = (uint)(nTareNo + 1);
        }

        /// <summary>
        /// Remaps exactly two states and passes every other state through unchanged: 1 becomes -101
        /// and -99 becomes 1. For example, 9 stays 9 and -97 stays -97.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int iState = nCommState;

            switch (nCommState)
            {
                case 1:
                    {
                        iState = -101;
                    }
                    break;
                case -99:
                    {
                        iState = 1;
                    }
                    break;
            }

            return iState;
        }

        //////////////////////////////////////////////////////////////////////////
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Payload bytes collect in a fixed 4096-byte scratch buffer. Only the filled part,
            // together with the header and the check byte, is copied into the returned array.
            byte[] arrBuffItem = null;
            byte[] arrBuffer = null;
            byte[] arrSendBuff = new byte[4096];

            string strModel = "";

            if (1 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (2 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nDataSize = 0;

            uint nKey = 0;
            object obValue = null;

            string strLength = String.Empty;

            int iNameLen = 0;
            int iDataLen = 0;
            int iSendIdx = 0;

            VERSION.GetNation(strModel);
            VERSION.GetIntDataVer(strModel);
            VERSION.GetIntMainVer(strModel);

            // sendData must be a Parameter_and_menu; a reference cast to any other type throws
            // InvalidCastException.
            Parameter_and_menu pData = (Parameter_and_menu)sendData;

            // Parameter numbers start at 1. A number of 0 makes the method return null with
            // nResult -1003, and no frame is built.
            if (pData.nNo < 1)
            {
                nResult = -1003;       //보내는 데이터가 없습니다.
                return arrBuffer;
            }

            bool bSpecialExceptionFlag = true;

            // nKey both selects the payload encoding below and goes into the frame header as four
            // hex digits.
            nKey = pData.nNo;
            obValue = pData.obValue;

            if (bSpecialExceptionFlag)//20181206 PC IP -> SCALE IP로 변경 위해 임시로 추가
            {
                // strValue is null when obValue is not a string, for example a boxed int. An IP
                // parameter holding a non-string then adds no payload at all, and the frame goes
                // out with a zero length field.
                string strValue = obValue as String;

                switch (nKey)
                {
                    // IP parameters: the dotted text is turned into four bytes and then into one
                    // unsigned integer, which is sent as decimal text.
                    case DF_SCALE_IP:
                    case DF_GATEWAY:
                    case DF_SUBNET_MASK:
                    case DF_REMOTE_IP:
                    case DF_REMOTE_IP2:
                    case DF_DNS1_IP:
                    case DF_DNS2_IP:
                        {
                            if (strValue != null)
                            {
                                String[] strTemp = strValue.Split('.');
                                // Text that does not split into exactly four dot-separated parts
                                // adds nothing to the payload. byte.Parse throws FormatException
                                // for a non-numeric part and OverflowException for a part above
                                // 255.
                                if(strTemp.Length == 4)
                                {
                                    byte[] btTemp = new byte[4];
                                    btTemp[0] = byte.Parse(strTemp[0]);
                                    btTemp[1] = byte.Parse(strTemp[1]);
                                    btTemp[2] = byte.Parse(strTemp[2]);
                                    btTemp[3] = byte.Parse(strTemp[3]);

                                    strLength = String.Format("{0}", BitConverter.ToUInt32(btTemp, 0));
                                    iNameLen = strLength.Length;

                                    // The field is "D=", the digit count in two hex digits, a dot,
                                    // then the digits. 16820416 has 8 digits, so the field reads
                                    // "D=08.16820416", 13 bytes.
                                    arrBuffItem = Language.GetBufferAsCodePage(String.Format("D={0:X2}.{1}", iNameLen, strLength), nLanguage);

                                    Buffer.BlockCopy(arrBuffItem, 0, arrSendBuff, iSendIdx, arrBuffItem.Length);
                                    iSendIdx += arrBuffItem.Length;
                                }
                            }
                        }
                        break;

                    // Every other parameter sends its value as text encoded in the code page
                    // chosen by nLanguage.
                    default:
                        {
                            byte[] btString = Language.GetBufferAsCodePage(strValue, nLanguage);
                            iDataLen = btString.Length;

                            // The length prefix counts encoded bytes, not characters, because it
                            // is taken from btString. For example, "ABC" encoded as three bytes
                            // gives "D=03." followed by those three bytes.
                            arrBuffItem = Language.GetBufferAsCodePage(String.Format("D={0:X2}.", iDataLen), nLanguage);

                            //데이터 개체이름 삽입
                            Buffer.BlockCopy(arrBuffItem, 0, arrSendBuff, iSendIdx, arrBuffItem.Length);
                            iSendIdx += arrBuffItem.Length;

                            Buffer.BlockCopy(btString, 0, arrSendBuff, iSendIdx, iDataLen);
                            iSendIdx += iDataLen;
                        }
                        break;
                }
            }
            else
            {
                nKey = pData.nNo;
                obValue = pData.obValue;

                if (pData.IsStringTypeParam(nKey))
                {
                    byte[] btData = Language.GetBufferAsCodePage((String)obValue, nLanguage);
                    iDataLen = btData.Length;

                    arrBuffItem = Language.GetBufferAsCodePage(String.Format("D={0:X2}.", iDataLen), nLanguage);

                    Buffer.BlockCopy(arrBuffItem, 0, arrSendBuff, iSendIdx, arrBuffItem.Length);
                    iSendIdx += arrBuffItem.Length;

                    Buffer.BlockCopy(btData, 0, arrSendBuff, iSendIdx, iDataLen);
                    iSendIdx += iDataLen;
                }
                else
                {
                    switch (nKey)
                    {
                        //PC에서 보낸 데이터는 스케일에서 사용하는 값으로 변경해주어야 한다.
                        case 1775:
                            {
                                String strTemp = string.Format("{0}", (int)obValue);
                                short iTemp = 0;
                                ushort iPreLen = 0;
                                if (Int16.TryParse(strTemp, out iTemp))
                                {
                                    iPreLen = (ushort)(~iTemp + 1);
                                }

                                strLength = String.Format("{0}", iPreLen);
                                iNameLen = strLength.Length;
                                arrBuffItem = Language.GetBufferAsCodePage(String.Format("D={0:X2}.{1}", iNameLen, strLength), nLanguage);

                                Buffer.BlockCopy(arrBuffItem, 0, arrSendBuff, iSendIdx, arrBuffItem.Length);
                                iSendIdx += arrBuffItem.Length;
                            }
                            break;
                        case DF_SCALE_IP:
                        case DF_GATEWAY:
                        case DF_SUBNET_MASK:
                        case DF_REMOTE_IP:
                        case DF_REMOTE_IP2:
                            {
                                String strValue = obValue as String;
                                if (strValue != null)
                                {
                                    String[] strTemp = strValue.Split('.');
                                    if (strTemp.Length == 4)
                                    {
                                        byte[] btTemp = new byte[4];
                                        btTemp[0] = byte.Parse(strTemp[0]);
                                        btTemp[1] = byte.Parse(strTemp[1]);
                                        btTemp[2] = byte.Parse(strTemp[2]);
                                        btTemp[3] = byte.Parse(strTemp[3]);

                                        strLength = String.Format("{0}", BitConverter.ToUInt32(btTemp, 0));
                                        iNameLen = strLength.Length;

                                        arrBuffItem = Language.GetBufferAsCodePage(String.Format("D={0:X2}.{1}", iNameLen, strLength), nLanguage);

                                        Buffer.BlockCopy(arrBuffItem, 0, arrSendBuff, iSendIdx, arrBuffItem.Length);
                                        iSendIdx += arrBuffItem.Length;
                                    }
                                }
                            }
                            break;

                        default:
                            {
                                //데이터 개체데이타 두자리. dd.
                                strLength = String.Format("{0}", ChangeToScaleValue(nKey, (int)obValue));
                                iNameLen = strLength.Length;
                                arrBuffItem = Language.GetBufferAsCodePage(String.Format("D={0:X2}.{1}", iNameLen, strLength), nLanguage);

                                Buffer.BlockCopy(arrBuffItem, 0, arrSendBuff, iSendIdx, arrBuffItem.Length);
                                iSendIdx += arrBuffItem.Length;
                            }
                            break;
                    }
                }

            }


            //유효 데이터 개수 두자리. nn
            nDataSize = iSendIdx;
            // The check byte from CHECKSUM.GetBcc covers only payload bytes 0 to nDataSize-1 and
            // is placed right after them. The header is not included in it.
            arrSendBuff[iSendIdx] = CHECKSUM.GetBcc(arrSendBuff, 0, nDataSize);
            iSendIdx++;

            // The header is built after the payload because its L field carries the payload length
            // in four hex digits, without the check byte. For key 1910 and the 13-byte IP field
            // above, it reads "W85A0776,0001L000D:".
            byte[] arrHeader = Language.GetBufferAsCodePage(String.Format("W85A{0:X4},0001L{1:X4}:", nKey, nDataSize), nLanguage);

            // From here on nDataSize includes the check byte (14 in that example). That is how
            // much of arrSendBuff is copied below.
            nDataSize = iSendIdx;
            iSendIdx = 0;

            //arrBuffer 생성
            if (null == arrBuffer)
            {
                // The returned frame is header + payload + check byte. For the example that is 19
                // + 13 + 1 = 33 bytes, when each header character encodes to one byte.
                arrBuffer = new byte[nDataSize + arrHeader.Length];
            }

            //헤더 삽입
            Buffer.BlockCopy(arrHeader, 0, arrBuffer, iSendIdx, arrHeader.Length);
            iSendIdx += arrHeader.Length;

            //버퍼 데이터 삽입
            Buffer.BlockCopy(arrSendBuff, 0, arrBuffer, iSendIdx, nDataSize);
            iSendIdx += nDataSize;

            // A value of 1 only means a frame was built. Whether the scale accepted it is decided
            // later by Interprete4Download.
            nResult = 1;
            return arrBuffer;
        }

        //////////////////////////////////////////////////////////////////////////
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds a read request: "R85A", the parameter number in four hex digits, then a
            // line-feed byte, with no check byte. For example, nNo 1910 gives "R85A0776" plus
            // 0x0a, 9 bytes.
            byte[] arrBuffer = null;
            byte[] arrSendBuff = null;

            string strModel = "";

            if (1 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (2 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int iSendIdx = 0;

            VERSION.GetNation(strModel);
            VERSION.GetIntDataVer(strModel);
            VERSION.GetIntMainVer(strModel);

            // sendData must be a Parameter_and_menu here too; the cast throws otherwise.
            Parameter_and_menu pData = (Parameter_and_menu)sendData;

            // A number of 0 returns null with nResult -1003.
            if (pData.nNo < 1)
            {
                nResult = -1003;       //보내는 데이터가 없습니다.
                return arrBuffer;
            }

            arrSendBuff = Language.GetBufferAsCodePage(String.Format("R85A{0:X4}", pData.nNo), nLanguage);

            //arrBuffer 생성
            if (null == arrBuffer)
            {
                arrBuffer = new byte[arrSendBuff.Length + 1];
            }

            //버퍼 데이터 삽입
            Buffer.BlockCopy(arrSendBuff, 0, arrBuffer, iSendIdx, arrSendBuff.Length);
            iSendIdx += arrSendBuff.Length;
            // The line feed goes into the one extra byte reserved above, at index
            // arrSendBuff.Length.
            arrBuffer[arrSendBuff.Length] = 0x0a;

            // nResult is always 1 at this point, because the buffer holds at least the line-feed
            // byte.
            nResult = (arrBuffer.Length) > 0 ? 1 : 0;
            return arrBuffer;
        }

        /// <summary>
        /// Builds the same frame as Make4Upload: "R85A", nNo in four hex digits, then a line feed.
        /// The two differ only in which work type MakePacket routes to them, and both replies go to
        /// Interprete4Upload.
        /// </summary>
        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrBuffer = null;
            byte[] arrSendBuff = null;

            string strModel = "";

            if (1 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (2 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int iSendIdx = 0;

            VERSION.GetNation(strModel);
            VERSION.GetIntDataVer(strModel);
            VERSION.GetIntMainVer(strModel);

            Parameter_and_menu pData = (Parameter_and_menu)sendData;

            if (pData.nNo < 1)
            {
                nResult = -1003;       //보내는 데이터가 없습니다.
                return arrBuffer;
            }

            arrSendBuff = Language.GetBufferAsCodePage(String.Format("R85A{0:X4}", pData.nNo), nLanguage);

            //arrBuffer 생성
            if (null == arrBuffer)
            {
                arrBuffer = new byte[arrSendBuff.Length + 1];
            }

            //버퍼 데이터 삽입
            Buffer.BlockCopy(arrSendBuff, 0, arrBuffer, iSendIdx, arrSendBuff.Length);
            iSendIdx += arrSendBuff.Length;
            arrBuffer[arrSendBuff.Length] = 0x0a;

            nResult = (arrBuffer.Length) > 0 ? 1 : 0;
            return arrBuffer;
        }

        public static byte[] Make4Delete(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        /// <summary>
        /// Builds the delete-one command: the fixed text "C41F21,07", the Tare's nNo in four hex
        /// digits, then a line feed. For example, nNo 5 gives "C41F21,070005" plus 0x0a, 14 bytes.
        /// nNo 0 returns null with nResult -1003, and sendData must be a Tare.
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrBuffer = null;
            byte[] arrSendBuff = null;

            string strModel = "";

            if (1 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (2 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int iSendIdx = 0;

            VERSION.GetNation(strModel);
            VERSION.GetIntDataVer(strModel);
            VERSION.GetIntMainVer(strModel);

            GaltaVia.Data.Structure.Tare pData = (GaltaVia.Data.Structure.Tare)sendData;

            if (pData.nNo < 1)
            {
                nResult = -1003;       //보내는 데이터가 없습니다.
                return arrBuffer;
            }

            arrSendBuff = Language.GetBufferAsCodePage(String.Format("C41F21,07{0:X4}", pData.nNo), nLanguage);

            //arrBuffer 생성
            if (null == arrBuffer)
            {
                arrBuffer = new byte[arrSendBuff.Length + 1];
            }

            //버퍼 데이터 삽입
            Buffer.BlockCopy(arrSendBuff, 0, arrBuffer, iSendIdx, arrSendBuff.Length);
            iSendIdx += arrSendBuff.Length;
            arrBuffer[arrSendBuff.Length] = 0x0a;

            nResult = (arrBuffer.Length) > 0 ? 1 : 0;
            return arrBuffer;
        }

        /// <summary>
        /// Builds a fixed delete-all command, "C41F20,07" plus a line feed, 10 bytes. sendData is
        /// never read, so any value, even null, gives the same frame.
        /// </summary>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrBuffer = null;
            byte[] arrSendBuff = null;

            string strModel = "";

            if (1 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (2 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int iSendIdx = 0;

            VERSION.GetNation(strModel);
            VERSION.GetIntDataVer(strModel);
            VERSION.GetIntMainVer(strModel);

            arrSendBuff = Language.GetBufferAsCodePage(String.Format("C41F20,07"), nLanguage);

            //arrBuffer 생성
            if (null == arrBuffer)
            {
                arrBuffer = new byte[arrSendBuff.Length + 1];
            }

            //버퍼 데이터 삽입
            Buffer.BlockCopy(arrSendBuff, 0, arrBuffer, iSendIdx, arrSendBuff.Length);
            iSendIdx += arrSendBuff.Length;
            arrBuffer[arrSendBuff.Length] = 0x0a;

            nResult = (arrBuffer.Length) > 0 ? 1 : 0;
            return arrBuffer;
        }

        //////////////////////////////////////////////////////////////////////////    
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Always returns a fresh Parameter_and_menu. The meaning of the reply goes into
            // nCommState, not into the returned object.
            Parameter_and_menu outData = new Parameter_and_menu();

            // A null or empty chunk sets nCommState to -97 and returns before CheckRecvPacket
            // runs. nResult is not changed and the device buffer is untouched.
            if (null == btNowBuffer || nNowSize == 0)
            {
                nCommState = -97;
                return outData;
            }

            // Appends the chunk to the device buffer. Any result other than 1 (0 after a reset, 8
            // while the reply is incomplete) goes back to the caller through nResult, with
            // nCommState unchanged.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (1 != nResult)
            {
                return outData;
            }      

            byte[] arrBuffer = null;
            int iRecvSize = 0;

            // Parsing works on the whole buffer held by the device, not on btNowBuffer, because a
            // reply may arrive over several chunks.
            if (1 == scaleConnect.GetKind())
            {
                iRecvSize = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (2 == scaleConnect.GetKind())
            {
                iRecvSize = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((ScaleDevice)(Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            int iDataSize = 0;
            byte[] arrRdata;

            // Parsing starts at the index RecvHandler.GetDataPosition returns. If that index is
            // not inside the received bytes, nothing below runs and nCommState keeps its earlier
            // value.
            int rAPIndex = RecvHandler.GetDataPosition(arrBuffer, iRecvSize );

            if (rAPIndex < iRecvSize)
            {
                // An 'O' whose fourth following character is '1' is a status reply. The four
                // characters after the 'O' are read as one hex number: "O0001" gives 1 and
                // nCommState 1. Values that are not listed pass through unchanged.
                if (arrBuffer[rAPIndex] == (byte)'O' && arrBuffer[rAPIndex + 4] == (byte)'1')
                {
                    rAPIndex++;
                    iDataSize = 4;

                    arrRdata = new byte[iDataSize];

                    Buffer.BlockCopy(arrBuffer, rAPIndex, arrRdata, 0, iDataSize);

                    // Convert.ToInt32 with base 16 throws FormatException if these characters are
                    // not hex digits.
                    int iModeStatus = Convert.ToInt32(Language.GetStringOfBuffer(arrRdata), 16);

                    switch (iModeStatus)
                    {
                        case 1:
                            {
                                nCommState = 1;     //마침 처리가 완료되었습니다.
                            }
                            break;
                        case 150:
                            {
                                nCommState = -96;        //통신을 개시하지 않았습니다 .
                            }
                            break;
                        case 151:
                            {
                                nCommState = -97;        //무게가 없습니다.
                            }
                            break;
                        case 153:
                            {
                                nCommState = -89;        //대상 스케일이 아님.
                            }
                            break;
                        default:
                            {
                                nCommState = (int)iModeStatus;
                            }
                            break;
                    }
                }
                else if (arrBuffer[rAPIndex] == (byte)'O' && arrBuffer[rAPIndex + 4] == (byte)'0')
                {
                    // An 'O' with '0' at rAPIndex + 4 is reported as -201 without any status value
                    // being read.
                    nCommState = -201;     //개시할 수 없다
                }
                else if ((arrBuffer[rAPIndex + 3] == (byte)'8') && (arrBuffer[rAPIndex + 4] == (byte)'2'))
                {
                    // This test comes before the 'E' test, so any reply with '8' and '2' at
                    // offsets 3 and 4 from the data position gives -202, whatever its first byte
                    // is.
                    nCommState = -202;  //불일치 데이터
                }
                else if (arrBuffer[rAPIndex] == (byte)'E')
                {
                    // An 'E' reply carries a two-hex-digit code. "97" is 0x97 and gives -97, "FE"
                    // is 254 and gives -254, and any other code passes through as its positive
                    // value.
                    rAPIndex++;
                    iDataSize = 2;

                    arrRdata = new byte[iDataSize];

                    Buffer.BlockCopy(arrBuffer, rAPIndex, arrRdata, 0, iDataSize);

                    int iModeStatus = Convert.ToInt32(Language.GetStringOfBuffer(arrRdata), 16);

                    switch (iModeStatus)
                    {
                        case 0x97:
                            {
                                nCommState = -97;       //요구 불가
                            }
                            break;
                        case 254:
                            {
                                nCommState = -254;     //사용할 수 없는 지령
                            }
                            break;
                        default:
                            {
                                nCommState = iModeStatus;
                            }
                            break;
                    }


                    outData.nNo = 0;
                }
                else
                {
                    // Any other first byte is reported as -97.
                    nCommState = -97;       //요구 불가
                }

                // These three values come from the device: the number of items queued in
                // BackupSendData, CountOnMultiSend, and the blRebootScale flag of the first queued
                // item.
                int iSendDataCountOfBuffer = 0;
                int iMultiSendCount = 0;
                bool isLastParam = false;
                if(scaleConnect.GetKind() == 1)
                {
                    iSendDataCountOfBuffer = ((ScaleDevice)(Ethernet.Client)scaleConnect).BackupSendData.arrData.Count;
                    iMultiSendCount = ((ScaleDevice)(Ethernet.Client)scaleConnect).CountOnMultiSend;
                    isLastParam = ((Parameter_and_menu)((ScaleDevice)(Ethernet.Client)scaleConnect).BackupSendData.arrData[0]).blRebootScale;
                }
                else if (scaleConnect.GetKind() == 2)
                {
                    iSendDataCountOfBuffer = ((ScaleDevice)(Serial.Port)scaleConnect).BackupSendData.arrData.Count;
                    iMultiSendCount = ((ScaleDevice)(Serial.Port)scaleConnect).CountOnMultiSend;
                    isLastParam = ((Parameter_and_menu)((ScaleDevice)(Serial.Port)scaleConnect).BackupSendData.arrData[0]).blRebootScale;
                }

                // With more than one queued item, -201 and -202 are turned into 1, so those
                // replies do not stop a multi-item download. A single-item download keeps the
                // negative state.
                if (iSendDataCountOfBuffer > 1)
                {
                    if (nCommState == -201 || nCommState == -202)
                    {
                        nCommState = 1;
                    }
                }

                // When the queue holds no more than CountOnMultiSend + 1 items and the first
                // queued item has blRebootScale set, the state becomes 11, whatever the reply
                // said. For example, with 3 items and CountOnMultiSend 2, 3 <= 3, so the state is
                // 11 when the flag is set. With CountOnMultiSend 1 the state is kept.
                if(iSendDataCountOfBuffer <= (iMultiSendCount + 1))
                {
                    if(isLastParam)
                    {
                        nCommState = 11;
                    }
                }

                nResult = 1;
            }

            return outData;
        }

        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Parses read replies. A reply starting with 'W' carries a parameter record and fills
            // outData.nNo and obValue from it. A reply starting with 'R' carries a two-hex-digit
            // count and sets only nCommState.
            Parameter_and_menu outData = new Parameter_and_menu();

            byte[] arrRdata = null;
            string strModel = "";

            // A result other than 1 returns the empty object at once and leaves nCommState
            // unchanged.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (1 != nResult)
            {
                return outData;
            }

            byte[] arrBuffer = null;
            int iRecvSize = 0;

            // The device's whole buffer and size are used, so every offset below counts from the
            // first byte of the reply.
            if (1 == scaleConnect.GetKind())
            {
                iRecvSize = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (2 == scaleConnect.GetKind())
            {
                iRecvSize = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((ScaleDevice)(Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (1 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (2 == scaleConnect.GetKind())
            {
                strModel = ((ScaleDevice)(Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            string strValue = "";
            int nVal = 0;
            ushort nCommand = 0;

            byte[] arrHValue = new byte[4];
            byte[] arrHValue2 = null;

            int iDataSize = 0;
            int iAPIndex = 0;
            int iFind = 0;
            int iRemainCount = 0;

            int iFinalData = 0;
            bool bOnceFlag = false;

            VERSION.GetNation(strModel);
            VERSION.GetIntDataVer(strModel);
            VERSION.GetIntMainVer(strModel);

            bool bLastUpload = true;

            // The queue size here comes from BackupUploadData, not from BackupSendData as in
            // Interprete4Download. It is paired with CountOnMultiSend.
            int iSendDataCountOfBuffer = 0;
            int iMultiSendCount = 0;
            if (scaleConnect.GetKind() == 1)
            {
                iSendDataCountOfBuffer = ((ScaleDevice)(Ethernet.Client)scaleConnect).BackupUploadData.arrData.Count;
                iMultiSendCount = ((ScaleDevice)(Ethernet.Client)scaleConnect).CountOnMultiSend;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                iSendDataCountOfBuffer = ((ScaleDevice)(Serial.Port)scaleConnect).BackupUploadData.arrData.Count;
                iMultiSendCount = ((ScaleDevice)(Serial.Port)scaleConnect).CountOnMultiSend;
            }

            // The first byte decides the reply kind. For upload work types, CheckRecvPacket has
            // already dropped any buffer that starts with something other than 'W' or 'R'.
            if (arrBuffer[iAPIndex] == (byte)'W')
            {
                if (bLastUpload)
                {
                    bool bFind = false;
                    while (iAPIndex < iRecvSize && !bFind)
                    {
                        iAPIndex++;
                        while (iAPIndex < iRecvSize)
                        {
                            iAPIndex++;

                            // iFind counts the fields parsed so far: 0 is the number after 'A', 1
                            // is the value between ',' and 'L', 2 is the hex length after 'L', 3
                            // is the "D=" field, and 4 means the record is done. Characters are
                            // collected while bOnceFlag is set. Each field is converted when its
                            // closing delimiter raises iFind. For
                            // "W85A0776,0001L000D:D=08.16820416" this gives nNo 0x776 = 1910, nVal
                            // 1 and nCommand 13.
                            if (iFind == 0)
                            {
                                // The number field is recognised only when 'A' sits at offset 3,
                                // as in "W85A…". The index is moved past the 'A' so the first
                                // digit is collected in the same pass.
                                if (arrBuffer[iAPIndex] == (byte)'A' && iAPIndex == 3)
                                {
                                    bOnceFlag = true;
                                    strValue = "";
                                    iAPIndex++;
                                }
                                else if (arrBuffer[iAPIndex] == (byte)',')
                                {
                                    bOnceFlag = false;
                                    iFind++;
                                }
                                if (bOnceFlag == true)
                                    strValue += Convert.ToChar(arrBuffer[iAPIndex]).ToString();

                                // The conversion happens in the same pass that saw the ','. Only
                                // then does the iFind == 1 block below reuse that same ',' as the
                                // start of the next field.
                                if (iFind == 1)
                                {
                                    outData.nNo = Convert.ToUInt32(strValue, 16);
                                }
                            }

                            if (iFind == 1)
                            {
                                if (arrBuffer[iAPIndex] == (byte)',')
                                {
                                    bOnceFlag = true;
                                    strValue = "";
                                    iAPIndex++;
                                }
                                else if (arrBuffer[iAPIndex] == (byte)'L')
                                {
                                    bOnceFlag = false;
                                    iFind++;
                                }
                                if (bOnceFlag == true)
                                    strValue += Convert.ToChar(arrBuffer[iAPIndex]).ToString();

                                // Same pattern: the 'L' that ends this field is then seen by the
                                // iFind == 2 block as the start of the length field.
                                if (iFind == 2)
                                {
                                    nVal = Convert.ToInt32(strValue, 16);
                                    strValue = "";
                                }
                            }

                            if (iFind == 2)
                            {
                                if (arrBuffer[iAPIndex] == (byte)'L')
                                {
                                    bOnceFlag = true;
                                    strValue = "";
                                    iAPIndex++;
                                }
                                else if (arrBuffer[iAPIndex] == (byte)':')
                                {
                                    bOnceFlag = false;
                                    iFind++;
                                }
                                if (bOnceFlag == true)
                                    strValue += Convert.ToChar(arrBuffer[iAPIndex]).ToString();

                                // The ':' that ends the length field is consumed by the iFind == 3
                                // block just below, which moves to the byte after it.
                                if (iFind == 3)
                                {
                                    nCommand = Convert.ToUInt16(strValue, 16);
                                }
                            }

                            if (iFind == 3)
                            {
                                if (arrBuffer[iAPIndex] == (byte)':')
                                {
                                    strValue = "";
                                    iAPIndex++;
                                }

                                // The data field is "D=", two hex digits giving the byte count, a
                                // dot, then the bytes. Adding 3 after the digits skips them and
                                // the dot and lands on the first data byte. "D=08.16820416" gives
                                // iFinalData 8 and the bytes "16820416".
                                if (arrBuffer[iAPIndex] == (byte)'D' && arrBuffer[iAPIndex + 1] == (byte)'=')
                                {
                                    iDataSize = 2;
                                    iAPIndex += 2;
                                    arrRdata = new byte[iDataSize];
                                    Buffer.BlockCopy(arrBuffer, iAPIndex, arrRdata, 0, iDataSize);
                                    strValue = Language.GetStringOfBuffer(arrRdata);
                                    iFinalData = Convert.ToInt32(strValue, 16);
                                    iAPIndex += 3;
                                    // A stated length that is negative or would run past the
                                    // received bytes sets nCommState to -97. outData is returned
                                    // as parsed so far, and nResult is still 1.
                                    if (iFinalData < 0 || iAPIndex > iRecvSize || iFinalData > iRecvSize - iAPIndex)
                                    {
                                        nCommState = -97;
                                        return outData;
                                    }
                                    arrHValue2 = new byte[iFinalData];
                                    Buffer.BlockCopy(arrBuffer, iAPIndex, arrHValue2, 0, iFinalData);

                                    switch (outData.nNo)
                                    {
                                        case DF_SCALE_IP:
                                        case DF_GATEWAY:
                                        case DF_SUBNET_MASK:
                                        case DF_REMOTE_IP:
                                        case DF_REMOTE_IP2:
                                        case DF_DNS1_IP:
                                        case DF_DNS2_IP:
                                            {
                                                string strData = Language.GetStringOfBuffer(arrHValue2, nLanguage);

                                                uint uitmp = 0;
                                                if (uint.TryParse(strData, out uitmp))
                                                {
                                                    IPAddress temp = new IPAddress(uitmp);
                                                    outData.obValue = String.Format("{0}", temp.ToString());
                                                }
                                            }
                                            break;

                                        default:
                                            {
                                                // Every other parameter's value is returned as the
                                                // decoded text, with no unit conversion.
                                                outData.obValue = Language.GetStringOfBuffer(arrHValue2, nLanguage);
                                            }
                                            break;
                                    }

                                    // The index now points at the byte after the value, and iFind
                                    // 4 marks the record as complete.
                                    iAPIndex += iFinalData;
                                    iFind++;
                                }
                            }
                            //OUTER          01234567 890123 45 6789 0123456
                            //              WL85A0005,0001L0022:00DA00E200E5  값
                            //                               PL
                            //옵션으로 왔을경우 DESCRIPTION이 생략되서 옴   
                            if (iFind == 4)
                            {
                                // After a record, an 'R' ends the inner scan. A 'W' steps the
                                // index back one byte and resets iFind to 0, so field parsing
                                // restarts on the next pass. Any other byte is skipped.
                                if (arrBuffer[iAPIndex] == (byte)'R')
                                {
                                    break;
                                }
                                else if (arrBuffer[iAPIndex] == (byte)'W')
                                {
                                    iAPIndex--;
                                    iFind = 0;
                                }
                            }
                        }
                    }

                    // After the scan, the state depends only on the queue: -101 while
                    // BackupUploadData holds more than CountOnMultiSend + 1 items, otherwise 9.
                    // For example, 4 items with CountOnMultiSend 1 gives -101, and with
                    // CountOnMultiSend 3 it gives 9.
                    if (iSendDataCountOfBuffer > (iMultiSendCount + 1))
                    {
                        nCommState = -101;
                    }
                    else
                    {
                        nCommState = 9;
                    }
                }
                else
                {
                    while (iAPIndex < iRecvSize)
                    {
                        iAPIndex++;
                        if (iFind == 0)
                        {
                            if (arrBuffer[iAPIndex] == (byte)'A' && iAPIndex == 3)
                            {
                                bOnceFlag = true;
                                strValue = "";
                                iAPIndex++;
                            }
                            else if (arrBuffer[iAPIndex] == (byte)',')
                            {
                                bOnceFlag = false;
                                iFind++;
                            }
                            if (bOnceFlag == true)
                                strValue += Convert.ToChar(arrBuffer[iAPIndex]).ToString();

                            if (iFind == 1)
                            {
                                outData.nNo = Convert.ToUInt32(strValue, 16);
                            }
                        }
                        if (iFind == 1)
                        {
                            if (arrBuffer[iAPIndex] == (byte)',')
                            {
                                bOnceFlag = true;
                                strValue = "";
                                iAPIndex++;
                            }
                            else if (arrBuffer[iAPIndex] == (byte)'L')
                            {
                                bOnceFlag = false;
                                iFind++;
                            }
                            if (bOnceFlag == true)
                                strValue += Convert.ToChar(arrBuffer[iAPIndex]).ToString();

                            if (iFind == 2)
                            {
                                nVal = Convert.ToInt32(strValue, 16);
                                strValue = "";
                            }
                        }
                        if (iFind == 2)
                        {
                            if (arrBuffer[iAPIndex] == (byte)'L')
                            {
                                bOnceFlag = true;
                                strValue = "";
                                iAPIndex++;
                            }
                            else if (arrBuffer[iAPIndex] == (byte)':')
                            {
                                bOnceFlag = false;
                                iFind++;
                            }
                            if (bOnceFlag == true)
                                strValue += Convert.ToChar(arrBuffer[iAPIndex]).ToString();

                            if (iFind == 3)
                            {
                                nCommand = Convert.ToUInt16(strValue, 16);
                            }
                        }

                        if (iFind == 3)
                        {
                            if (arrBuffer[iAPIndex] == (byte)':')
                            {
                                strValue = "";
                                iAPIndex++;
                            }

                            if (arrBuffer[iAPIndex] == (byte)'D' && arrBuffer[iAPIndex + 1] == (byte)'=')
                            {
                                iDataSize = 2;
                                iAPIndex += 2;
                                arrRdata = new byte[iDataSize];
                                Buffer.BlockCopy(arrBuffer, iAPIndex, arrRdata, 0, iDataSize);
                                strValue = Language.GetStringOfBuffer(arrRdata);
                                iFinalData = Convert.ToInt32(strValue, 16);
                                iAPIndex += 3;
                                if (iFinalData < 0 || iAPIndex > iRecvSize || iFinalData > iRecvSize - iAPIndex)
                                {
                                    nCommState = -97;
                                    return outData;
                                }
                                arrHValue2 = new byte[iFinalData];
                                Buffer.BlockCopy(arrBuffer, iAPIndex, arrHValue2, 0, iFinalData);

                                iAPIndex += iFinalData;
                                iFind++;
                            }
                        }

                        if (iFind == 4 && arrBuffer[iAPIndex] == (byte)'F' && arrBuffer[iAPIndex + 1] == (byte)'=')
                        {
                            iDataSize = 2;
                            iAPIndex += 2;
                            arrRdata = new byte[iDataSize];
                            Buffer.BlockCopy(arrBuffer, iAPIndex, arrRdata, 0, iDataSize);
                            strValue = Language.GetStringOfBuffer(arrRdata);
                            short nFormNumber = Convert.ToInt16(strValue, 16);
                            iAPIndex += iDataSize;
                            iFind++;

                            if (nFormNumber == 3)
                            {
                                string stringHV = Language.GetStringOfBuffer(arrHValue2, nLanguage);
                                outData.obValue = stringHV.Trim('\0');
                            }
                            else
                            {
                                switch (outData.nNo)
                                {
                                    case DF_SCALE_IP:
                                    case DF_GATEWAY:
                                    case DF_SUBNET_MASK:
                                    case DF_REMOTE_IP:
                                    case DF_REMOTE_IP2:
                                        {
                                            outData.obValue = String.Format("{0}.{1}.{2}.{3}", arrHValue2[0], arrHValue2[1], arrHValue2[2], arrHValue2[3]);
                                        }
                                        break;

                                    default:
                                        {
                                            outData.obValue = ChangeToPCValue((uint)outData.nNo, arrHValue2, nLanguage, true);
                                        }
                                        break;
                                }
                            }
                        }

                        if (iFind == 5)
                        {
                            if (arrBuffer[iAPIndex] == (byte)'R')
                            {
                                break;
                            }
                            else if (arrBuffer[iAPIndex] == (byte)'W')
                            {
                                iAPIndex--;
                                iFind = 0;
                            }
                        }
                    }

                    if (iSendDataCountOfBuffer > (iMultiSendCount + 1))
                    {
                        nCommState = -101;
                    }
                    else
                    {
                        nCommState = 9;
                    }
                }
            }
            else if (arrBuffer[iAPIndex] == (byte)'R')
            {
                // An 'R' reply carries no parameter data. nNo is set to 0, and the two hex
                // characters after the data position give iRemainCount.
                int rAPIndex = RecvHandler.GetDataPosition(arrBuffer, iRecvSize);
                outData.nNo = 0;
                rAPIndex++;
                iDataSize = 2;
                arrRdata = new byte[iDataSize];
                Buffer.BlockCopy(arrBuffer, rAPIndex, arrRdata, 0, iDataSize);
                strValue = Language.GetStringOfBuffer(arrRdata);
                // For example, "00" gives 0, and "99" gives 153, which is the case mapped to -99
                // below.
                iRemainCount = Convert.ToInt32(strValue, 16);

                switch (iRemainCount)           //남은 데이터 표시
                {
                    // A count of 0 gives -102 while more than CountOnMultiSend + 1 items are
                    // queued, 1 once that limit is reached, and -201 when at most one item is
                    // queued. For example, 1 item gives -201, and 3 items with CountOnMultiSend 2
                    // give 1.
                    case 0:
                        {
                            if (iSendDataCountOfBuffer > 1)
                            {
                                if (iSendDataCountOfBuffer > (iMultiSendCount + 1))
                                {
                                    nCommState = -102;
                                }
                                else
                                {
                                    nCommState = 1;
                                }
                            }
                            else
                            {
                                nCommState = -201;
                            }
                        }
                        break;
                    case 153:
                        nCommState = -99;      //파라메터가 변경되었으므로 스케일을 재기동해야합니다.
                        break;
                    // Any other count passes through as its positive value, so "05" gives 5.
                    default:
                        nCommState = (int)iRemainCount;
                        break;
                }
            }
            else
            {
                // A first byte that is neither 'W' nor 'R' gives -97.
                nCommState = -97;       //요구 불가
            }
            // nResult is 1 on every path that reaches this line, including the paths that set -97.
            nResult = 1;

            return outData;
        }

        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Parses a delete-one reply. On success the text from the frame start up to the first
            // line feed is returned in strName. An 'E' reply maps its two-hex-digit code into
            // nCommState and zeroes nNo.
            GaltaVia.Data.Structure.Tare outData = new GaltaVia.Data.Structure.Tare();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (1 != nResult)
            {
                return outData;
            }

            byte[] arrBuffer = null;
            int iRecvSize = 0;

            if (1 == scaleConnect.GetKind())
            {
                iRecvSize = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (2 == scaleConnect.GetKind())
            {
                iRecvSize = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((ScaleDevice)(Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            // A device with no buffer or no bytes gives -97 and an empty Tare, with nResult still
            // 1.
            if (arrBuffer == null || iRecvSize == 0)
            {
                nCommState = -97;
                return outData;
            }

            byte[] arrRdata = null;
            int iDataSize = 0;
            // RecvHandler.GetStartPosition gives the index where the reply text begins; csvData
            // collects bytes from there.
            int iExtraStartIndex = RecvHandler.GetStartPosition(arrBuffer, iRecvSize);
            int i = 0;

            string csvData = "";
            // Collection stops at the first 0x0a, at the end of the received bytes or at the end
            // of the array, whichever comes first. Each byte becomes one char by its numeric
            // value, so bytes above 0x7F become Latin-1 characters and are not decoded through
            // nLanguage.
            while (iExtraStartIndex + i < iRecvSize && iExtraStartIndex + i < arrBuffer.Length && arrBuffer[iExtraStartIndex + i] != 0x0a)
            {
                csvData += ((char)arrBuffer[iExtraStartIndex + i]).ToString();
                i++;
            }

            // The reply type is read at the data position, which can differ from the start
            // position used for csvData.
            int rAPIndex = RecvHandler.GetDataPosition(arrBuffer, iRecvSize);
            if (rAPIndex < iRecvSize)
            {
                // A 'W', and also any other byte that is not 'E', counts as success: strName gets
                // csvData and nCommState becomes 1.
                if (arrBuffer[rAPIndex] == (byte)'W')
                {
                    outData.strName = csvData;
                    nCommState = 1;
                }
                else if (arrBuffer[rAPIndex] == (byte)'E')
                {
                    rAPIndex++;
                    iDataSize = 2;
                    arrRdata = new byte[iDataSize];
                    Buffer.BlockCopy(arrBuffer, rAPIndex, arrRdata, 0, iDataSize);
                    // Codes: "82" is 130 and gives -82, and "99" is 153 and gives -99. Any other
                    // code passes through as its positive value.
                    int iModeStatus = Convert.ToInt32(Language.GetStringOfBuffer(arrRdata), 16);
                    switch (iModeStatus)
                    {
                        case 130:
                            {
                                nCommState = -82;
                            }
                            break;
                        case 153:
                            {
                                nCommState = -99;
                            }
                            break;
                        default:
                            {
                                nCommState = (int)iModeStatus;
                            }
                            break;
                    }
                    // nNo is zeroed so the returned Tare carries no number after an error code.
                    outData.nNo = 0;

                }
                else
                {
                    outData.strName = csvData;
                    nCommState = 1;
                }

                // This line is reached only when the data position lies inside the received bytes.
                // Otherwise nCommState is left as it was.
                nResult = 1;
            }

            return outData;
        }

        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Parses the delete-all reply the same way as Interprete4Delete, but returns a
            // SaleMsg, and an 'E' reply zeroes no number field. On success csvData still goes into
            // strName.
            GaltaVia.Data.Structure.SaleMsg outData = new GaltaVia.Data.Structure.SaleMsg();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (1 != nResult)
            {
                return outData;
            }

            byte[] arrBuffer = null;
            int iRecvSize = 0;

            if (1 == scaleConnect.GetKind())
            {
                iRecvSize = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (2 == scaleConnect.GetKind())
            {
                iRecvSize = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((ScaleDevice)(Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (arrBuffer == null || iRecvSize == 0)
            {
                nCommState = -97;
                return outData;
            }

            byte[] arrRdata = null;
            int iDataSize = 0;
            int iExtraStartIndex = RecvHandler.GetStartPosition(arrBuffer, iRecvSize);

            int i = 0;

            string csvData = "";
            while (iExtraStartIndex + i < iRecvSize && iExtraStartIndex + i < arrBuffer.Length && arrBuffer[iExtraStartIndex + i] != 0x0a)
            {
                csvData += ((char)arrBuffer[iExtraStartIndex + i]).ToString();
                i++;
            }

            int rAPIndex = RecvHandler.GetDataPosition(arrBuffer, iRecvSize);
            if (rAPIndex < iRecvSize)
            {
                if (arrBuffer[rAPIndex] == (byte)'W')
                {
                    outData.strName = csvData;
                    nCommState = 1;
                }
                else if (arrBuffer[rAPIndex] == (byte)'E')
                {
                    rAPIndex++;
                    iDataSize = 2;
                    arrRdata = new byte[iDataSize];
                    Buffer.BlockCopy(arrBuffer, rAPIndex, arrRdata, 0, iDataSize);
                    int iModeStatus = Convert.ToInt32(Language.GetStringOfBuffer(arrRdata), 16);
                    // Same code mapping as in Interprete4Delete: 130 gives -82, 153 gives -99, and
                    // any other code passes through unchanged.
                    switch (iModeStatus)
                    {
                        case 130:
                            {
                                nCommState = -82;
                            }
                            break;
                        case 153:
                            {
                                nCommState = -99;
                            }
                            break;
                        default:
                            {
                                nCommState = (int)iModeStatus;
                            }
                            break;
                    }
                }
                else
                {
                    // Any first byte other than 'W' or 'E' is treated as success here as well.
                    outData.strName = csvData;
                    nCommState = 1;
                }

                nResult = 1;
            }

            return outData;
        }
        //////////////////////////////////////////////////////////////////////////
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // Adds the new chunk to the device buffer and decides whether the buffer now holds a
            // complete reply. Returns 1 when complete, 8 while more bytes are needed or the chunk
            // is empty, and 0 after the buffer is discarded. iState starts at 8 for the incomplete
            // case.
            int iState = 8;

            int iRecvSize = 0;
            int iExpectSize = 0;
            int iWorkType = 0;

            byte[] arrBuffer = null;

            if (1 == scaleConnect.GetKind())
            {
                iRecvSize = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize;
                iExpectSize = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvExpectSize;
                iWorkType = ((ScaleDevice)(Ethernet.Client)scaleConnect).WorkType;
                arrBuffer = ((ScaleDevice)(Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (2 == scaleConnect.GetKind())
            {
                iRecvSize = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize;
                iExpectSize = ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvExpectSize;
                iWorkType = ((ScaleDevice)(Serial.Port)scaleConnect).WorkType;
                arrBuffer = ((ScaleDevice)(Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            // When bytes are already held, the chunk is appended after them. The bound test is
            // written as nRecvSize > Length - iRecvSize, so the two sizes are never added
            // together.
            if (iRecvSize > 0 && nRecvSize > 0)
            {
                if (iRecvSize > arrBuffer.Length || nRecvSize > arrBuffer.Length - iRecvSize)
                {
                    // A chunk that does not fit throws away the whole buffer and zeroes both
                    // counters, so the next chunk is treated as the start of a new reply.
                    ResetRecvBuffer(scaleConnect, arrBuffer);
                    return 0;
                }
                Array.Copy(btRecvBuffer, 0, arrBuffer, iRecvSize, nRecvSize);
                iRecvSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                // When nothing is held yet, the chunk starts a new reply. The whole array is
                // cleared first, so no bytes from an earlier reply remain past the new end.
                if (nRecvSize > arrBuffer.Length)
                {
                    ResetRecvBuffer(scaleConnect, arrBuffer);
                    return 0;
                }
                Array.Clear(arrBuffer, 0, arrBuffer.Length);     //최대 버퍼 크기만큼  초기화   기본 버퍼크기 4Kbyte
                Array.Copy(btRecvBuffer, 0, arrBuffer, 0, nRecvSize);
                iRecvSize = nRecvSize;
            }
            else
            {
                // An empty chunk (nRecvSize 0 or less) returns 8 and changes nothing, even if
                // bytes are already held.
                return iState;
            }

            // The size is written back before the framing checks, so even a return of 8 keeps the
            // chunk stored for the next call.
            if (1 == scaleConnect.GetKind())
            {
                ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize = iRecvSize;
            }
            else if (2 == scaleConnect.GetKind())
            {
                ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize = iRecvSize;
            }

            // Upload replies are framed by a length. Every other work type is framed by a
            // terminator byte after ':'.
            if (iWorkType == (int)CommMain.WorkType.UploadAll ||
                iWorkType == (int)CommMain.WorkType.UploadOne ||
                iWorkType == (int)CommMain.WorkType.UploadNemOne)
            {
                // An upload reply must start with 'W' or 'R'. Any other first byte drops the
                // buffer and returns 0.
                if ((arrBuffer[0] != (byte)'W' && arrBuffer[0] != (byte)'R'))
                {
                    Array.Clear(arrBuffer, 0, arrBuffer.Length);     //최대 버퍼 크기만큼  초기화   기본 버퍼크기 4Kbyte
                    if (1 == scaleConnect.GetKind())
                    {
                        ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                        ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (2 == scaleConnect.GetKind())
                    {
                        ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                        ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return 0;
                }

                String strDummy = String.Format("expectsize:{0}  cursize:{1}", iExpectSize, iRecvSize);
                System.Diagnostics.Debug.WriteLine(strDummy);

                if (arrBuffer[0] == (byte)'W')
                {
                    // The expected size is computed once, when at least 16 bytes are present and
                    // no size is stored yet. The four characters at offsets 12 to 15 are read as
                    // hex and 18 is added, so "0022" there gives 34 + 18 = 52 bytes. A size larger
                    // than the array resets the buffer and returns 0.
                    if (iExpectSize == 0 && iRecvSize >= 16)
                    {
                        byte[] arrHeader = new byte[4];
                        Buffer.BlockCopy(arrBuffer, 12, arrHeader, 0, 4);
                        iExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(arrHeader), 16);
                        iExpectSize += 18;
                        if (iExpectSize > arrBuffer.Length)
                        {
                            ResetRecvBuffer(scaleConnect, arrBuffer);
                            return 0;
                        }
                        // The size is stored on the device so later chunks of the same reply skip
                        // this computation. ResetRecvBuffer and the clears above set it back to 0.
                        if (1 == scaleConnect.GetKind())
                        {
                            ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvExpectSize = iExpectSize;
                        }
                        else if (2 == scaleConnect.GetKind())
                        {
                            ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvExpectSize = iExpectSize;
                        }
                    }
                }
                else if (arrBuffer[0] == (byte)'R')
                {
                    // An 'R' reply counts as complete at 8 bytes. This size is not stored on the
                    // device.
                    iExpectSize = 8;
                }

                // The reply is complete once the held bytes reach the expected size. An 'R' reply
                // of 5 bytes returns 8 and one of 9 bytes returns 1. A 'W' reply with fewer than
                // 16 bytes still has an expected size of 0, so it returns 8.
                if (iRecvSize >= iExpectSize && iExpectSize > 0)
                {
                    iState = 1;
                }
            }
            else
            {
                String strDummy = String.Format("check count:{0}", iRecvSize);
                System.Diagnostics.Debug.WriteLine(strDummy);

                if (iRecvSize > 0)
                {
                    // Other work types accept a buffer only if it starts with '^', 'C' or 'R'.
                    // Anything else clears the buffer and returns 0.
                    if (arrBuffer[0] != (byte)'^' && arrBuffer[0] != (byte)'C' && arrBuffer[0] != (byte)'R')//마지막에 Running을 위해 11, R 처리
                    {
                        //                  ^action..............
                        //                 ^model en v1.0-1234567.
                        //                  ^model en v1..

                        if (1 == scaleConnect.GetKind())
                        {
                            Array.Clear(arrBuffer, 0, arrBuffer.Length);     //최대 버퍼 크기만큼  초기화   기본 버퍼크기 4Kbyte
                            ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (2 == scaleConnect.GetKind())
                        {
                            Array.Clear(arrBuffer, 0, arrBuffer.Length);     //최대 버퍼 크기만큼  초기화   기본 버퍼크기 4Kbyte
                            ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                        }

                        return 0;
                    }

                    // The reply is complete once a byte after a ':' is neither an ASCII digit nor
                    // a letter. "…:0001" followed by 0x0a returns 1 at the line feed, while
                    // "…:0001" alone returns 8. The inner loop runs to the end after the first
                    // ':', so only bytes after that colon are tested.
                    for (int i = 0; i < iRecvSize; i++)
                    {
                        if (arrBuffer[i] == (byte)':')
                        {
                            i++;

                            for (; i < iRecvSize; i++)
                            {
                                if (arrBuffer[i] < 0x30 || arrBuffer[i] > 0x39)    //숫자가 아니면
                                {
                                    if (arrBuffer[i] < 0x61 || arrBuffer[i] > 0x7a)    //소문자 아니면
                                    {
                                        if (arrBuffer[i] < 0x41 || arrBuffer[i] > 0x5a)    //대문자 아니면
                                        {
                                            iState = 1;
                                            return iState;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return iState;
        }

        /// <summary>
        /// Clears the device's shared receive array in place and zeroes m_nRecvCurSize and
        /// m_nRecvExpectSize, so the next chunk CheckRecvPacket sees starts a new reply. Every
        /// caller passes that device's own m_arrRecvBuffer.
        /// </summary>
        private static void ResetRecvBuffer(IConnect scaleConnect, byte[] arrBuffer)
        {
            Array.Clear(arrBuffer, 0, arrBuffer.Length);
            if (1 == scaleConnect.GetKind())
            {
                ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                ((ScaleDevice)(Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
            }
            else if (2 == scaleConnect.GetKind())
            {
                ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                ((ScaleDevice)(Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
            }
        }

        /// <summary>
        /// Converts a PC-side value into the number the scale stores for the listed print
        /// parameters; any other number returns nValue unchanged. Widths become (n - 2) * 8, so 40
        /// gives 304. Heights, gaps and DF_ITEM_PRT_PREPRTLEN are multiplied by 8, so 30 gives 240.
        /// Intensity is multiplied by 13, so 5 gives 65.
        /// </summary>
        private static int ChangeToScaleValue(uint nID, int nValue)
        {
            int iValue = 0;

            iValue = nValue;

            switch (nID)
            {
                case DF_ITEM_PRT_LBLWIDTH:
                case DF_ITEM_PRT_TCKWIDTH:
                case DF_ITEM_PRT_CLBWIDTH:
                    {
                        // Both 59 and 60 map to 448, which ChangeToPCValue turns back into 60.
                        if (nValue > 58)       // 60mm
                        {
                            iValue = 448;      //56mm
                        }
                        else
                        {
                            iValue = (nValue - 2) * 8;
                        }
                    }
                    break;
                case DF_ITEM_PRT_LBLHEIGHT:
                case DF_ITEM_PRT_LBLGAP:
                case DF_ITEM_PRT_TCKHEIGHT:
                case DF_ITEM_PRT_TCKGAP:
                case DF_ITEM_PRT_CLBHEIGHT:
                case DF_ITEM_PRT_CLBGAP:
                    {
                        iValue = nValue * 8;
                    }
                    break;
                case DF_ITEM_PRT_INTENSITY:
                    {
                        iValue = nValue * 13;
                    }
                    break;
                case DF_ITEM_PRT_PREPRTLEN:
                    {
                        iValue = nValue * 8;
                    }
                    break;
            }

            return iValue;
        }

        /// <summary>
        /// Turns the text of a scale value into the PC-side value; for the print parameters it
        /// reverses ChangeToScaleValue. The result type depends on the number: uint for the scaled
        /// print parameters (an int 60 for the widest width), a dotted string for IP numbers, an
        /// int for 1775, and the raw text for anything else.
        /// </summary>
        private static object ChangeToPCValue(uint nID, byte[] bArrValue, int nLanguage, bool blMask = true)
        {
            object objValue = 0;

            uint uiValue = 0;
            String strData = Language.GetStringOfBuffer(bArrValue, nLanguage);

            objValue = strData;

            // Text that does not parse as uint leaves uiValue at 0. The print cases then give base
            // results, such as a width of 2 and a height of 0.
            uint.TryParse(strData, out uiValue);

            // With blMask set, the value is first cut down to the bit field that the parameter
            // table describes for this number, before any scaling.
            if (blMask)
            {
                uiValue = PostProcessValue(nID, uiValue);
            }

            switch (nID)
            {
                case DF_ITEM_PRT_LBLWIDTH:
                case DF_ITEM_PRT_TCKWIDTH:
                case DF_ITEM_PRT_CLBWIDTH:
                    {
                        // For example, 304 / 8 = 38 gives 40, and 448 / 8 = 56 hits the special
                        // case and gives 60. Integer division drops the remainder, so 305 also
                        // gives 40.
                        uint iTempValue = uiValue / 8;
                        if (56 == iTempValue)
                        {
                            objValue = 60;
                        }
                        else
                        {
                            objValue = iTempValue + 2;
                        }
                    }
                    break;
                case DF_ITEM_PRT_LBLHEIGHT:
                case DF_ITEM_PRT_LBLGAP:
                case DF_ITEM_PRT_TCKHEIGHT:
                case DF_ITEM_PRT_TCKGAP:
                case DF_ITEM_PRT_CLBHEIGHT:
                case DF_ITEM_PRT_CLBGAP:
                    {
                        objValue = uiValue / 8;
                    }
                    break;
                case DF_ITEM_PRT_INTENSITY:
                    {
                        objValue = uiValue / 13;
                    }
                    break;
                case DF_ITEM_PRT_PREPRTLEN:
                    {
                        objValue = uiValue / 8;
                    }
                    break;
                case DF_SCALE_IP:
                case DF_GATEWAY:
                case DF_SUBNET_MASK:
                case DF_REMOTE_IP:
                case DF_REMOTE_IP2:
                case DF_DNS1_IP:
                case DF_DNS2_IP:
                    {
                        if (uint.TryParse(strData, out uiValue))
                        {
                            IPAddress temp = new IPAddress(uiValue);
                            objValue = String.Format("{0}", temp.ToString());
                        }
                    }
                    break;
                case 1775:
                    {
                        // The low 16 bits are read as a signed short and negated, giving an int.
                        // 65526 (0xFFF6) is -10 as a short and becomes 10.
                        objValue = -(short)uiValue;
                    }
                    break;
            }

            return objValue;
        }

        /// <summary>
        /// Extracts a bit field from the raw value when dicParameterList has an entry for this
        /// number with bBitFlag 4 or 8. Otherwise, including when the number is missing from the
        /// table, the value is returned unchanged. The field is bCountBit bits wide and ends at bit
        /// bStartBit.
        /// </summary>
        private static uint PostProcessValue(uint nID, uint nValue)
        {
            uint nProcessValue = nValue;

            PARAMETER_DATA stParam;

            // The lookup key is the number cast to UInt16, so only the low 16 bits of nID are
            // used.
            if(GaltaVia.Data.Structure.dicParameterList.TryGetValue((UInt16)nID, out stParam))
            {
                if (stParam.bBitFlag == 4 || stParam.bBitFlag == 8)
                {
                    uint nSource = nValue;
                    uint nMask = UInt32.MaxValue;

                    // Operator precedence makes the shift count bStartBit + 1 - bCountBit, which
                    // is the position of the field's lowest bit. With bStartBit 7 and bCountBit 4
                    // the shift is 4 and the mask is 0xF, so 0xAB gives 0xA.
                    uint nProcess = nSource >> stParam.bStartBit + 1 - stParam.bCountBit;
                    // Shifting all ones left by bCountBit and then inverting leaves the low
                    // bCountBit bits set, so a count of 4 gives 0x0000000F.
                    nMask <<= stParam.bCountBit;
                    nMask = ~nMask;

                    nProcessValue = nProcess & nMask;
                }
            }

            return nProcessValue;
        }
    }
}
