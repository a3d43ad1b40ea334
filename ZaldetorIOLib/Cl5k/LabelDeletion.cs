/*
 * Builds the text command that deletes one label or all labels on a scale, and reads the scale's
 * reply to it. MakePacket and RecvPacket look up the device's work type through its Ethernet or
 * serial connection, and only NORMALMODE goes on to Make4Download or Interprete4Download. On the
 * receive side, each incoming chunk is appended to the device's own receive buffer and counters
 * (m_arrRecvBuffer, m_nRecvCurSize, m_nRecvExpectSize) by CheckRecvPacket, which decides whether a
 * whole reply has arrived. Because that state lives on the connection object across calls, the
 * chunks of one reply must be passed in order through the same connection. Outcomes come back
 * through the ref parameters nResult and nCommState, not through the returned object.
 */
using System;
using System.Globalization;
using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Ethernet;
using Zaldetor.Serial;

namespace Cl5k
{
    public static class LabelDeletion
    {
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btBuffer = null;

            // Stays -1 for any connection kind other than SCALE_ETHERNET or SCALE_COM, so no
            // packet is built and null is returned with nResult unchanged.
            int nWorkType = -1;
            if (scaleConnect.GetKind() == (int)CONNECT.SCALE_ETHERNET)
            {
                nWorkType = ((ScaleDevice)(Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == (int)CONNECT.SCALE_COM)
            {
                nWorkType = ((ScaleDevice)(Port)scaleConnect).WorkType;
            }

            // Any work type other than NORMALMODE also yields null and leaves nResult as the
            // caller passed it.
            if (nWorkType == (int)TYPE.NORMALMODE)
            {
                btBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
            }

            return btBuffer;
        }

        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btBuffer = null;
            byte[] btTempBuffer = null;
            string strVersion = "";

            if (scaleConnect.GetKind() == (int)CONNECT.SCALE_ETHERNET)
            {
                ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((ScaleDevice)(Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)CONNECT.SCALE_COM)
            {
                ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((ScaleDevice)(Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nVersion = VERSION.GetIntDataVer(strVersion);
            string strConvertVersion = VERSION.GetStrFwVer(strVersion);

            // sendData must be a Label_Deletion_Info, or the cast throws InvalidCastException.
            Label_Deletion_Info data = (Label_Deletion_Info)sendData;
            // A single-label delete needs a label number of 1 or more. For example, nNo 0 with
            // blAllDelete false returns null with COMM_INVALID_PARAMETER.
            if (data.nNo < 1 && data.blAllDelete == false)
            {
                nResult = RESULT.COMM_INVALID_PARAMETER;
                return btTempBuffer;
            }

            // When blAllDelete is set, nNo is ignored and the fixed all-delete command is sent.
            if (data.blAllDelete == true)
            {
                btBuffer = Language.GetBufferAsCodePage(
                    string.Format("C41F06,01"), nLanguage);
            }
            else
            {
                // The label number is written as four uppercase hex digits. For example, nNo 26
                // becomes "001A", giving "C41F07,01001A"; values above 0xFFFF produce more than
                // four digits.
                btBuffer = Language.GetBufferAsCodePage(
                    string.Format("C41F07,01{0:X4}", data.nNo), nLanguage);
            }

            if (btTempBuffer == null)
            {
                // One extra byte is allocated for the terminator added below.
                btTempBuffer = new byte[btBuffer.Length + 1];
            }
            Buffer.BlockCopy(btBuffer, 0, btTempBuffer, 0, btBuffer.Length);

            // The command ends with a line feed (0x0A) after the encoded text.
            btTempBuffer[btBuffer.Length] = 0x0A;

            nResult = RESULT.COMM_SUCCESS;

            return btTempBuffer;
        }

        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData retData = null;

            int nWorkType = -1;
            if (scaleConnect.GetKind() == (int)CONNECT.SCALE_ETHERNET)
            {
                nWorkType = ((ScaleDevice)(Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == (int)CONNECT.SCALE_COM)
            {
                nWorkType = ((ScaleDevice)(Port)scaleConnect).WorkType;
            }

            // As in MakePacket, replies are interpreted only in NORMALMODE; otherwise null is
            // returned and both ref results are left untouched.
            if (nWorkType == (int)TYPE.NORMALMODE)
            {
                retData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            }

            return retData;
        }

        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Ingredient data = new GaltaVia.Data.Structure.Ingredient();

            // An empty or null chunk sets nCommState to ERROR_ABNORMAL_OPERATION and leaves
            // nResult unchanged.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = RESULT.ERROR_ABNORMAL_OPERATION;
                return data;
            }

            // CheckRecvPacket appends this chunk to the device buffer before its result is tested.
            // The reply is parsed only when that result equals ACK_OK; otherwise the empty data
            // object is returned with nResult holding the check result.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != RESULT.ACK_OK)
            {
                return data;
            }

            byte[] btRecvBuffer = null;
            int nRecvCurSize = 0;

            // The reply is read from the device's accumulated buffer, not from btNowBuffer,
            // because CheckRecvPacket has already merged the new chunk into it.
            if (scaleConnect.GetKind() == (int)CONNECT.SCALE_ETHERNET)
            {
                nRecvCurSize = ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)(Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)CONNECT.SCALE_COM)
            {
                nRecvCurSize = ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)(Port)scaleConnect).m_arrRecvBuffer;
            }

            int nParamSize = 0;
            byte[] btParam;

            int nNowStartPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvCurSize);

            // An index outside 0 to nRecvCurSize-1 skips parsing, so nResult keeps the check
            // result and nCommState is not set.
            if (nNowStartPos >= 0 && nNowStartPos < nRecvCurSize)
            {
                // An 'O' reply needs two more bytes after the letter, which hold the status code
                // in hex. For example, "O0A" gives status 10. Characters that are not hex make
                // Convert.ToInt32 throw FormatException.
                if (btRecvBuffer[nNowStartPos] == 'O' && nNowStartPos + 2 < nRecvCurSize)
                {
                    nNowStartPos++;
                    nParamSize = 2;
                    btParam = new byte[nParamSize];
                    Buffer.BlockCopy(btRecvBuffer, nNowStartPos, btParam, 0, nParamSize);

                    int nNowStatus = Convert.ToInt32(Language.GetStringOfBuffer(btParam), 16);

                    if (nNowStatus == (int)STATUS.NORMAL
                        || nNowStatus == (int)STATUS.RCV_COMMAND_DATA)
                    {
                        nCommState = RESULT.COMM_SUCCESS;
                    }
                    else if (nNowStatus == (int)STATUS.BUSY_OTHERS)
                    {
                        nCommState = RESULT.ACK_BUSY;
                    }
                    else if (nNowStatus == (int)STATUS.CONDITION_OTHER_1)
                    {
                        nCommState = RESULT.ERROR_INSUFFICIENT_CONDITION_OTHER1;
                    }
                    else if (nNowStatus == (int)STATUS.CONDITION_OTHER_2)
                    {
                        nCommState = RESULT.ERROR_INSUFFICIENT_CONDITION_OTHER2;
                    }
                    else
                    {
                        // Status codes not listed above are passed through as the raw number.
                        nCommState = nNowStatus;
                    }
                }
                else if (btRecvBuffer[nNowStartPos] == 'E' && nNowStartPos + 2 < nRecvCurSize)
                {
                    nNowStartPos++;
                    nParamSize = 2;
                    btParam = new byte[nParamSize];
                    Buffer.BlockCopy(btRecvBuffer, nNowStartPos, btParam, 0, nParamSize);

                    int nNowError = Convert.ToInt32(Language.GetStringOfBuffer(btParam), 16);

                    if (nNowError == (int)ERRORCODE.UNKNOWN_CMD)
                    {
                        nCommState = RESULT.ERROR_ABNORMAL_OPERATION;
                    }
                    else if (nNowError == (int)ERRORCODE.FLOW_CONTROL)
                    {
                        nCommState = RESULT.NAK_FLOWCONTROL_UNKNOWN_CMD;
                    }
                    else
                    {
                        nCommState = nNowError;
                    }
                }
                else
                {
                    // Any other lead byte, or an 'O' or 'E' without two following bytes, counts as
                    // an abnormal operation.
                    nCommState = RESULT.ERROR_ABNORMAL_OPERATION;
                }

                // nResult becomes COMM_SUCCESS whenever a data position was found, even when
                // nCommState reports an error. Callers must check both values.
                nResult = RESULT.COMM_SUCCESS;
            }

            return data;
        }

        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // This default means "keep waiting for more bytes" and is returned when no
            // completeness rule matches.
            int nResult = RESULT.COMM_EXPECT_COUNT_REPEAT;

            int nNowSize = 0;
            int nExpectSize = 0;
            int nWorkType = -1;
            
            byte[] btNowBuffer = null;
            int i = 0;

            if (scaleConnect.GetKind() == (int)CONNECT.SCALE_ETHERNET)
            {
                nNowSize = ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((ScaleDevice)(Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((ScaleDevice)(Client)scaleConnect).WorkType;
                btNowBuffer = ((ScaleDevice)(Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)CONNECT.SCALE_COM)
            {
                nNowSize = ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((ScaleDevice)(Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((ScaleDevice)(Port)scaleConnect).WorkType;
                btNowBuffer = ((ScaleDevice)(Port)scaleConnect).m_arrRecvBuffer;
            }

            // Free space is the buffer length minus the bytes already held. For example, a
            // 1024-byte buffer holding 1000 bytes has 24 free, so a 30-byte chunk goes to the
            // overflow branch.
            int nFreeSize = nNowSize > 0 ? btNowBuffer.Length - nNowSize : btNowBuffer.Length;
            // On overflow, or when nRecvSize is larger than the source array, everything gathered
            // so far is discarded and the counters are reset to 0. COMM_REPEAT then tells the
            // caller to start over.
            if (nRecvSize > 0 && (nRecvSize > btRecvBuffer.Length || nRecvSize > nFreeSize))
            {
                Array.Clear(btNowBuffer, 0, btNowBuffer.Length);
                if (scaleConnect.GetKind() == (int)CONNECT.SCALE_ETHERNET)
                {
                    ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize = 0;
                    ((ScaleDevice)(Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == (int)CONNECT.SCALE_COM)
                {
                    ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize = 0;
                    ((ScaleDevice)(Port)scaleConnect).m_nRecvExpectSize = 0;
                }

                return RESULT.COMM_REPEAT;
            }

            // With data already pending, the chunk is appended after it. Otherwise the buffer is
            // cleared and the chunk starts a new reply at offset 0.
            if (nNowSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, btNowBuffer, nNowSize, nRecvSize);
                nNowSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(btNowBuffer, 0, btNowBuffer.Length);
                Array.Copy(btRecvBuffer, 0, btNowBuffer, 0, nRecvSize);
                nNowSize = nRecvSize;
            }
            else
            {
                // A zero or negative nRecvSize returns COMM_EXPECT_COUNT_REPEAT without touching
                // the buffer or the counters.
                return nResult;
            }

            // The new byte count is stored back on the device so the next call appends after it.
            if (scaleConnect.GetKind() == (int)CONNECT.SCALE_ETHERNET)
            {
                ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize = nNowSize;
            }
            else if (scaleConnect.GetKind() == (int)CONNECT.SCALE_COM)
            {
                ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize = nNowSize;
            }

            // In the module work types, a reply must begin with 'W' or 'R'. Anything else discards
            // the buffer.
            if (nWorkType == (int)TYPE.SMARTHACCPMODULEMODE
                || nWorkType == (int)TYPE.SMARTHACCPMAINMODULEMODE
                || nWorkType == (int)TYPE.DEFORMATIONMODULEMODE)
            {
                if (btNowBuffer[0] != 'W' && btNowBuffer[0] != 'R')
                {
                    Array.Clear(btNowBuffer, 0, btNowBuffer.Length);
                    if (scaleConnect.GetKind() == (int)CONNECT.SCALE_ETHERNET)
                    {
                        ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize = 0;
                        ((ScaleDevice)(Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == (int)CONNECT.SCALE_COM)
                    {
                        ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize = 0;
                        ((ScaleDevice)(Port)scaleConnect).m_nRecvExpectSize = 0;
                    }

                    return RESULT.COMM_REPEAT;
                }

                if (btNowBuffer[0] == 'W')
                {
                    // The search is limited to the bytes received so far, so stale bytes past
                    // nNowSize are not matched.
                    int nLengthPos = Array.FindIndex(btNowBuffer, 0, nNowSize, s => s == 'L');
                    // The expected length is worked out only once per reply (nExpectSize 0), and
                    // only when at least 16 bytes are present and four bytes follow the 'L'.
                    if (nExpectSize == 0 && nNowSize >= 16 && nLengthPos >= 0 && nLengthPos + 5 <= nNowSize)
                    {
                        byte[] btParam = new byte[4];
                        Buffer.BlockCopy(btNowBuffer, nLengthPos + 1, btParam, 0, 4);

                        int nDataLength;
                        if (int.TryParse(Language.GetStringOfBuffer(btParam), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out nDataLength))
                        {
                            // Four hex digits after 'L' give the data length, plus 17 bytes of
                            // framing. For example, "L0010" means 16 + 17 = 33 bytes expected. If
                            // the digits do not parse, the expected size stays 0 and the reply
                            // keeps waiting.
                            nExpectSize = nDataLength + 17;

                            if (scaleConnect.GetKind() == (int)CONNECT.SCALE_ETHERNET)
                            {
                                ((ScaleDevice)(Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
                            }
                            else if (scaleConnect.GetKind() == (int)CONNECT.SCALE_COM)
                            {
                                ((ScaleDevice)(Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
                            }
                        }
                    }
                }
                else if (btNowBuffer[0] == 'R')
                {
                    // An 'R' reply is treated as 8 bytes long. This value is used only for this
                    // check and is not stored on the device.
                    nExpectSize = 8;
                }

                // The reply is complete once the bytes held reach a known expected size. With the
                // size still 0, the method keeps waiting.
                if (nNowSize >= nExpectSize && nExpectSize > 0)
                {
                    nResult = RESULT.COMM_EXPECT_COUNT_OK;
                }
            }
            else
            {
                if (nNowSize > 0)
                {
                    // In the other work types, a reply must begin with '^', 'C' or 'R'. Anything
                    // else clears the buffer and counters and returns COMM_REPEAT.
                    if (btNowBuffer[0] != '^' && btNowBuffer[0] != 'C' && btNowBuffer[0] != 'R')
                    {
                        if (scaleConnect.GetKind() == (int)CONNECT.SCALE_ETHERNET)
                        {
                            Array.Clear(btNowBuffer, 0, btNowBuffer.Length);
                            ((ScaleDevice)(Client)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)(Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)CONNECT.SCALE_COM)
                        {
                            Array.Clear(btNowBuffer, 0, btNowBuffer.Length);
                            ((ScaleDevice)(Port)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)(Port)scaleConnect).m_nRecvExpectSize = 0;
                        }

                        return RESULT.COMM_REPEAT;
                    }

                    // A reply counts as complete once a ':' is followed by letters or digits and
                    // then any other byte. For example, "…:01AB\n" is complete at the '\n'. If
                    // only alphanumerics follow the last ':' so far, the loop ends and the reply
                    // keeps waiting.
                    for (i = 0; i < nNowSize; i++)
                    {
                        if (btNowBuffer[i] == ':')
                        {
                            i++;
                            for (; i < nNowSize; i++)
                            {
                                char chCh = (char)btNowBuffer[i];
                                if (!((chCh >= '0' && chCh <= '9') || (chCh >= 'a' && chCh <= 'z') || (chCh >= 'A' && chCh <= 'Z')))
                                {
                                    return RESULT.COMM_EXPECT_COUNT_OK;
                                }
                            }
                        }
                    }
                }
            }

            return nResult;
        }
    }
}
