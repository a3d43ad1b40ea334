/*
 * Builds ASCII command packets for Nation records and decodes the scale's replies, routing both by
 * the work type held on a Client (KIND_ETH) or Port (KIND_COM) connection. MakePacket formats a
 * write, read or clear command from the record number and name. RecvPacket passes each received
 * chunk to an interpreter, which first calls CheckRecvPacket to append the chunk to the
 * connection's receive buffer and size fields until the reply looks complete, then decodes that
 * accumulated buffer into a record and a communication-state code. For work type 2002 the two
 * sides share the connection's LastUploadNo: parsing a record stores its number there, and the
 * next request asks for the number after it.
 */
using System;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Serial;
using Zaldetor.Ethernet;

using NationData = GaltaVia.Data.Structure.Nation;

namespace Cl5k
{
    public static class Nation
    {
        /// <summary>
        /// Work types 2000 and 2001 both build the single-record read. 2002 builds the same read
        /// but first overwrites the record number with LastUploadNo + 1, so the caller's number is
        /// replaced. An unknown connection kind falls to work type 0 and, like any unknown code,
        /// returns null with nResult unchanged.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] results = null;

            int nWorkType = 0;
            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case 1000:
                    results = Nation.Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 5000:
                    results = Nation.Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2000:
                case 2001:
                    results = Nation.Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2002:
                    // The cast writes through to the caller's object, so the replaced number stays
                    // in sendData after the call returns.
                    Nation.SetNextUploadNo(scaleConnect, ref sendData);

                    results = Nation.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 5001:
                    results = Nation.Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return results;
        }

        /// <summary>
        /// The interpreters take nResult from CheckRecvPacket. When it is not RESULT.OK they return
        /// an empty record without setting nCommState. The one exception is Interprete4Download,
        /// which reports -97 for a null or empty chunk before that check runs.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData results = null;

            int nWorkType = 0;
            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case 1000:
                    results = Nation.Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 5000:
                    results = Nation.Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2000:
                case 2001:
                    results = Nation.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2002:
                    results = Nation.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // In upload-all mode the state is remapped after parsing, so a parsed record
                    // (state 1) is reported as -101 and a read reply carrying 0x99 (state -99) is
                    // reported as 1.
                    nCommState = Nation.ChangeStateForUploadAll(nCommState);
                    break;
                case 5001:
                    results = Nation.Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return results;
        }

        /// <summary>
        /// Other connection kinds leave the base at 0, giving number 1. Example: LastUploadNo 7
        /// gives nNo 8, so Make4Upload sends R31F04,0008.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nNextUploadNo = 0;
            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                nNextUploadNo = ((Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                nNextUploadNo = ((Port)scaleConnect).LastUploadNo;
            }

            ((NationData)sendData).nNo = (UInt32)(nNextUploadNo + 1);
        }

        /// <summary>
        /// Only -99 and 1 are remapped and every other state passes through. After this step a
        /// result of 1 can only have come from -99.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int results = nCommState;

            switch (nCommState)
            {
                case -99:
                    results = 1;
                    break;
                case 1:
                    results = -101;
                    break;
            }

            return results;
        }

        /// <summary>
        /// Builds one write command: the header W30F04, then the number as at least 4 hex digits,
        /// then L and the data length as at least 3 hex digits, then ':'. The data block follows,
        /// then a single BCC byte computed over the data block only, so the L field does not count
        /// the BCC. Example: number 5 and name ABC in a single-byte code page give data D=03.ABC (8
        /// bytes), header W30F04,0005L008: (16 bytes) and a 25-byte packet.
        /// </summary>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] results = null;

            byte[] btData = null;
            byte[] btSend = new byte[4096];
            int nLen = 0;
            int nOffset = 0;

            NationData scaleData = (NationData)sendData;

            // nNo is unsigned, so this rejects only 0, returning null with nResult -1003.
            if (scaleData.nNo < 1)
            {
                nResult = -1003;
                return results;
            }

            //1DATA 적재
            if (String.IsNullOrEmpty(scaleData.strName) == false)
            {
                // The field is D=, the encoded byte length as at least two uppercase hex digits, a
                // period, then the name bytes in nLanguage's code page. The length counts encoded
                // bytes, not characters. A null or empty name sends no field, leaving the header
                // with L000: followed by just the BCC byte.
                btData = Language.GetBufferAsCodePage(scaleData.strName, nLanguage);
                nLen = btData.Length;

                Byte[] btTmpLen = Language.GetBufferAsCodePage(String.Format("D={0:X2}.", nLen), nLanguage);
                Buffer.BlockCopy(btTmpLen, 0, btSend, nOffset, btTmpLen.Length);
                nOffset += btTmpLen.Length;

                Buffer.BlockCopy(btData, 0, btSend, nOffset, nLen);
                nOffset += nLen;
            }

            // nLen now holds the data-block length, which serves both as the BCC range and as the
            // L field of the header.
            nLen = nOffset;

            //Verify byte(BCC)
            btSend[nOffset] = CHECKSUM.GetBcc(btSend, 0, nLen);
            nOffset += 1;

            // The header is formatted here so it uses the data length taken before the BCC byte
            // was added. nOffset, which does include the BCC, becomes the copy length below.
            String strTmp = String.Format("W30F04,{0:X4}L{1:X3}:", scaleData.nNo, nLen);

            nLen = nOffset;
            nOffset = 0;
            btData = null;
            btData = Language.GetBufferAsCodePage(strTmp, nLanguage);
            if (results == null)
            {
                results = new byte[nLen + btData.Length];
            }

            Buffer.BlockCopy(btData, 0, results, nOffset, btData.Length);
            nOffset += btData.Length;

            Buffer.BlockCopy(btSend, 0, results, nOffset, nLen);

            nOffset += nLen;

            nResult = RESULT.OK;
            return results;
        }

        /// <summary>
        /// Sends R31F04, the number as at least 4 hex digits, and LF, the same bytes as
        /// Make4UploadOne. For work type 2002 the number has already been replaced by
        /// SetNextUploadNo. Example: number 0x1A gives R31F04,001A followed by LF.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] results = null;
            byte[] btData = null;

            int nOffset = 0;

            NationData scaleData = (NationData)sendData;

            if (scaleData.nNo < 1)
            {
                nResult = -1003;
                return results;
            }

            btData = Language.GetBufferAsCodePage(String.Format("R31F04,{0:X4}", scaleData.nNo), nLanguage);
            results = new byte[btData.Length + 1];
            Buffer.BlockCopy(btData, 0, results, nOffset, btData.Length);
            results[btData.Length] = CONTROLCODE.LF;

            //3.정상 처리
            if (results.Length > 0)
            {
                nResult = RESULT.OK;
            }
            else
            {
                nResult = 0;
            }
            return results;
        }

        /// <summary>
        /// Builds the same read request as Make4Upload, used for work types 2000 and 2001 with the
        /// caller's own number. Number 0 is rejected with -1003.
        /// </summary>
        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] results = null;
            byte[] btData = null;

            int nOffset = 0;

            NationData scaleData = (NationData)sendData;

            if (scaleData.nNo < 1)
            {
                nResult = -1003;
                return results;
            }


            btData = Language.GetBufferAsCodePage(String.Format("R31F04,{0:X4}", scaleData.nNo), nLanguage);
            results = new byte[btData.Length + 1];
            Buffer.BlockCopy(btData, 0, results, nOffset, btData.Length);
            results[btData.Length] = CONTROLCODE.LF;

            //3.정상 처리
            if (results.Length > 0)
            {
                nResult = RESULT.OK;
            }
            else
            {
                nResult = 0;
            }
            return results;
        }

        /// <summary>
        /// Builds C41F31,04, the number as at least 4 hex digits, and LF. Example: number 5 gives
        /// C41F31,040005. Number 0 returns null with -1003.
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] results = null;
            byte[] btData = null;

            int nOffset = 0;

            NationData scaleData = (NationData)sendData;

            if (scaleData.nNo < 1)
            {
                nResult = -1003;
                return results;
            }

            btData = Language.GetBufferAsCodePage(String.Format("C41F31,04{0:X4}", scaleData.nNo), nLanguage);
            results = new byte[btData.Length + 1];
            Buffer.BlockCopy(btData, 0, results, nOffset, btData.Length);
            results[btData.Length] = CONTROLCODE.LF;

            //3.정상 처리
            if (results.Length > 0)
            {
                nResult = RESULT.OK;
            }
            else
            {
                nResult = 0;
            }
            return results;
        }

        /// <summary>
        /// Builds the fixed command C41F30,04 plus LF. The contents of sendData are not read and no
        /// number is checked, so this builder never reports -1003.
        /// </summary>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] results = null;
            byte[] btData = null;
            string strVersion = "";

            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nOffset = 0;

            VERSION.GetNation(strVersion);
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetIntMainVer(strVersion);

            btData = Language.GetBufferAsCodePage(String.Format("C41F30,04"), nLanguage);
            results = new byte[btData.Length + 1];
            Buffer.BlockCopy(btData, 0, results, nOffset, btData.Length);
            results[btData.Length] = CONTROLCODE.LF;

            //3.정상 처리
            if (results.Length > 0)
            {
                nResult = RESULT.OK;
            }
            else
            {
                nResult = 0;
            }

            return results;
        }

        /// <summary>
        /// Decodes the reply to a write. A null or empty chunk sets state -97 before anything is
        /// buffered. Otherwise CheckRecvPacket must report RESULT.OK first, and decoding then reads
        /// the connection's accumulated buffer rather than btNowBuffer. The byte at the data
        /// position selects the form: O followed by four hex digits, E followed by two, or anything
        /// else, which gives -97.
        /// </summary>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            NationData results = new NationData();

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                return results;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != RESULT.OK)
            {
                string strError = String.Format("packet count:{0}", ((ScaleDevice)scaleConnect).m_nRecvCurSize);
                return results;
            }

            byte[] packet = null;
            int packetsize = 0;
            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                packetsize = ((Client)scaleConnect).m_nRecvCurSize;
                packet = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                packetsize = ((Port)scaleConnect).m_nRecvCurSize;
                packet = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            int nDataLen = 0;
            byte[] btField;

            //checking method
            //1.checking ACK or NAK
            int nDataPosition = RecvHandler.GetDataPosition(packet, packetsize);
            // If the data position lies at or past the received size, nothing is decoded and
            // nCommState keeps the caller's value.
            if (nDataPosition < packetsize)
            {
                int nTemp = 0;

                // In an O reply, 0x82 maps to -82, 0x99 maps to -89, and any other value becomes
                // the state as it is. Example: O0001 gives state 1.
                if (packet[nDataPosition] == 'O')
                {
                    nDataPosition++;

                    //OK
                    nDataLen = 4;

                    btField = new byte[nDataLen];
                    Buffer.BlockCopy(packet, nDataPosition, btField, 0, nDataLen);
                    nTemp = Convert.ToInt32(Language.GetStringOfBuffer(btField), 16);

                    switch (nTemp)
                    {
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -89;
                            break;
                        default:
                            nCommState = nTemp;
                            break;
                    }
                }
                else if (packet[nDataPosition] == 'E')
                {
                    // In an E reply, 0x97 maps to -97, 0xFE maps to -254, and other values pass
                    // through; E10 gives 16. The returned record keeps number 0.
                    nDataPosition++;

                    //ERROR
                    nDataLen = 2;

                    btField = new byte[nDataLen];
                    Buffer.BlockCopy(packet, nDataPosition, btField, 0, nDataLen);
                    nTemp = Convert.ToInt32(Language.GetStringOfBuffer(btField), 16);

                    switch (nTemp)
                    {
                        case 0x97:
                            nCommState = -97;
                            break;
                        case 0xFE:
                            nCommState = -254;
                            break;
                        default:
                            nCommState = nTemp;
                            break;
                    }

                    results.nNo = 0;
                }
                else
                {
                    nCommState = -97;
                }
                nResult = RESULT.OK;
            }
            return results;
        }

        /// <summary>
        /// Decodes a read reply from the accumulated buffer. A buffer starting with W carries
        /// records and is walked by a small state machine. One starting with R carries a
        /// two-hex-digit status. Any other first byte gives -97. A null or empty chunk stops at the
        /// CheckRecvPacket test, because nothing is checked before it.
        /// </summary>
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            NationData results = new NationData();
            byte[] btField = null;
            string strTemp = "";
            string strVersion = "";
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != RESULT.OK)
            {
                return results;
            }

            byte[] packet = null;
            int packetsize = 0;
            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                packetsize = ((Client)scaleConnect).m_nRecvCurSize;
                packet = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                packetsize = ((Port)scaleConnect).m_nRecvCurSize;
                packet = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nDataLen = 0;
            int nDataLen2 = 0;
            int nTemp = 0;

            VERSION.GetNation(strVersion);
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetIntMainVer(strVersion);

            //checking method
            //1.checking ACK or NAK
            int nOffset = 0;
            bool bNumberArr = false;
            // The phase is kept in nTemp: 0 collects the number between ',' and L, 1 collects the
            // length between L and ':', 2 reads the D= field, and 3 looks for the next record's W
            // or a closing R. nOffset advances at the top of every pass, so the leading W itself
            // is never examined.
            if (packet[nOffset] == 'W')
            {
                #region Upload All
                while (nOffset < packetsize)
                {
                    //next row
                    nOffset++;
                    // At the comma the offset moves onto the first digit in the same pass, and
                    // digits are appended until L. The L itself is never appended.
                    if (nTemp == 0)
                    {
                        if (packet[nOffset] == ',') //CMD CMD TYPE , NO(TYPE) NO NO NO NO L DATALEN DATADATA:
                        {
                            bNumberArr = true;
                            strTemp = "";
                            nOffset++;
                        }
                        else if (packet[nOffset] == 'L')
                        {
                            bNumberArr = false;
                            nTemp++;
                        }

                        if (bNumberArr == true)
                        {
                            strTemp += Convert.ToChar(packet[nOffset]);
                        }

                        // The collected digits are parsed as hex and stored in the connection's
                        // LastUploadNo for SetNextUploadNo; ,0005L gives number 5.
                        if (nTemp == 1) //NO
                        {
                            results.nNo = Convert.ToUInt32(strTemp, 16);
                            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
                            {
                                ((Client)scaleConnect).LastUploadNo = (int)results.nNo;
                            }
                            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
                            {
                                ((Port)scaleConnect).LastUploadNo = (int)results.nNo;
                            }
                        }
                    }

                    // Phase 1 starts in the same pass that saw L. The L is stepped over, and the
                    // hex length digits are gathered until ':' sets phase 2.
                    if (nTemp == 1) //DATALEN
                    {
                        if (packet[nOffset] == 'L')
                        {
                            strTemp = "";
                            nOffset++;
                            bNumberArr = true;
                        }
                        else if (packet[nOffset] == ':')
                        {
                            bNumberArr = false;
                            nTemp++;
                        }

                        if (bNumberArr == true)
                        {
                            strTemp += Convert.ToChar(packet[nOffset]);
                        }
                        if (nTemp == 2)
                        {
                            nDataLen2 = Convert.ToUInt16(strTemp, 16);
                        }
                    }

                    // Phase 2 steps over ':' and expects D=, two hex digits and one separator
                    // byte, then reads that many name bytes; the += 3 skips the two digits and the
                    // separator. Example: D=03.ABC gives name ABC and leaves nOffset on the
                    // following byte. A length that would run past the received size sets -97 and
                    // returns what has been parsed so far.
                    if ((nTemp == 2)) //Data
                    {
                        //next row DATA
                        if (packet[nOffset] == ':')
                        {
                            strTemp = "";
                            nOffset++;
                        }

                        //D=
                        if (nOffset + 1 < packetsize && packet[nOffset] == 'D' && packet[nOffset + 1] == '=')
                        {
                            nDataLen = 2;
                            nOffset += 2;
                            if (nOffset + nDataLen > packetsize)
                            {
                                nCommState = -97;
                                return results;
                            }
                            btField = new byte[nDataLen];
                            Buffer.BlockCopy(packet, nOffset, btField, 0, nDataLen);
                            strTemp = Language.GetStringOfBuffer(btField);
                            nDataLen = (Int32)Convert.ToInt32(strTemp, 16);

                            nOffset += 3;
                            if (nDataLen < 0 || nOffset + nDataLen > packetsize)
                            {
                                nCommState = -97;
                                return results;
                            }
                            btField = new byte[nDataLen];
                            Buffer.BlockCopy(packet, nOffset, btField, 0, nDataLen);
                            strTemp = Language.GetStringOfBuffer(btField);

                            results.strName = strTemp;
                            nOffset += nDataLen;

                            nTemp++;
                        }
                    }

                    // Checked in the same pass on the byte right after the name. An R ends the
                    // walk. A W is stepped back over, so the next pass lands on it again and
                    // restarts at phase 0; the next record's number and name then overwrite the
                    // earlier ones.
                    if (nTemp == 3)
                    {
                        if (packet[nOffset] == 'R')
                        {
                            //last row R, dought
                            break;
                        }
                        else if (packet[nOffset] == 'W')
                        {
                            nOffset--;
                            nTemp = 0;
                        }
                    }
                }
                // The state is set to 1 however the loop ends: by R, by reaching the received
                // size, or before any D= field was found.
                nCommState = 1;
                #endregion
            }
            else
            {
                // In a read reply, the two hex digits right after the data position are the
                // status. 0x82 becomes -82, 0x99 becomes -99 (which ChangeStateForUploadAll turns
                // into 1 for work type 2002), and other values pass through. The record number is
                // set to 0.
                if (packet[nOffset] == 'R')
                {
                    nTemp = RecvHandler.GetDataPosition(packet, packetsize);
                    results.nNo = 0;

                    nOffset = nTemp;

                    nOffset += 1;

                    nDataLen2 = 2;
                    if (nOffset < 0 || nOffset + nDataLen2 > packetsize)
                    {
                        nCommState = -97;
                        return results;
                    }
                    btField = new byte[nDataLen2];
                    Buffer.BlockCopy(packet, nOffset, btField, 0, nDataLen2);
                    strTemp = Language.GetStringOfBuffer(btField);
                    nDataLen = (int)Convert.ToInt32(strTemp, 16);

                    switch (nDataLen)
                    {
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nDataLen;
                            break;
                    }
                }
                else
                {
                    nCommState = -97;
                }
            }

            return results;
        }

        /// <summary>
        /// Decodes the reply to a single delete. The null check on btNowBuffer runs only after
        /// CheckRecvPacket has already buffered the chunk. Any byte other than E at the data
        /// position counts as success: the text line collected below is stored as the record's name
        /// and the state becomes 1.
        /// </summary>
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            NationData results = new NationData();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != RESULT.OK)
            {
                return results;
            }

            byte[] packet = null;
            int packetsize = 0;
            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                packetsize = ((Client)scaleConnect).m_nRecvCurSize;
                packet = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                packetsize = ((Port)scaleConnect).m_nRecvCurSize;
                packet = ((Port)scaleConnect).m_arrRecvBuffer;
            }



            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                return results;
            }

            int nDataLen = 0;
            byte[] btField;
            int nTemp;

            string strTemp = "";

            int nStartPosition = RecvHandler.GetStartPosition(packet, packetsize);
            int nCount = 0;

            // Copies bytes from the start position up to, but not including, the first LF or the
            // end of the received bytes. Each byte becomes one char, so multi-byte text is not
            // decoded by code page here.
            for (nCount = 0; nStartPosition + nCount < packetsize && packet[nStartPosition + nCount] != CONTROLCODE.LF; nCount++)
            {
                strTemp += Convert.ToChar(packet[nStartPosition + nCount]);
            }

            //checking method
            //1.checking ACK or NAK
            int nDataPosition = RecvHandler.GetDataPosition(packet, packetsize);
            if (nDataPosition < packetsize)
            {
                if (packet[nDataPosition] != 'E')
                {
                    results.strName = strTemp;

                    nCommState = 1;
                }
                else
                {
                    // In an E reply, two hex digits follow. 0x82 becomes -82, 0x99 becomes -99,
                    // other values pass through, and the record number is set to 0.
                    nDataPosition++;

                    nDataLen = 2;
                    //ERROR

                    btField = new byte[nDataLen];
                    Buffer.BlockCopy(packet, nDataPosition, btField, 0, nDataLen);
                    nTemp = Convert.ToInt32(Language.GetStringOfBuffer(btField), 16);

                    switch (nTemp)
                    {
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nTemp;
                            break;
                    }

                    results.nNo = 0;
                }
                nResult = RESULT.OK;
            }
            return results;
        }

        /// <summary>
        /// Decodes like Interprete4Delete but returns a SaleMsg, and it checks the accumulated
        /// buffer rather than the chunk for null or zero size. On success the collected line goes
        /// into strName. An E reply changes only the state.
        /// </summary>
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.SaleMsg results = new GaltaVia.Data.Structure.SaleMsg();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != RESULT.OK)
            {
                return results;
            }

            byte[] packet = null;
            int packetsize = 0;
            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                packetsize = ((Client)scaleConnect).m_nRecvCurSize;
                packet = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                packetsize = ((Port)scaleConnect).m_nRecvCurSize;
                packet = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            if (packet == null || packetsize == 0)
            {
                nCommState = -97;
                return results;
            }

            int nDataLen = 0;
            byte[] btField;
            int nTemp;

            string strTemp = "";

            int nStartPosition = RecvHandler.GetStartPosition(packet, packetsize);
            int nCount = 0;

            for (nCount = 0; nStartPosition + nCount < packetsize && packet[nStartPosition + nCount] != CONTROLCODE.LF; nCount++)
            {
                strTemp += Convert.ToChar(packet[nStartPosition + nCount]);
            }

            //checking method
            //1.checking ACK or NAK
            int nDataPosition = RecvHandler.GetDataPosition(packet, packetsize);
            if (nDataPosition < packetsize)
            {
                if (packet[nDataPosition] != 'E')
                {
                    results.strName = strTemp;

                    nCommState = 1;
                }
                else
                {
                    nDataPosition++;

                    nDataLen = 2;
                    btField = new byte[nDataLen];
                    Buffer.BlockCopy(packet, nDataPosition, btField, 0, nDataLen);
                    nTemp = Convert.ToInt32(Language.GetStringOfBuffer(btField), 16);

                    switch (nTemp)
                    {
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nTemp;
                            break;
                    }
                }
                nResult = RESULT.OK;
            }

            return results;
        }

        /// <summary>
        /// Appends each chunk to the receive buffer held on the connection and decides whether the
        /// bytes form a complete reply. It returns RESULT.OK when complete, 0 after discarding the
        /// buffer, and the starting value 8 otherwise. The buffer, m_nRecvCurSize and
        /// m_nRecvExpectSize persist on the connection between calls, which is how a reply split
        /// across several reads is assembled.
        /// </summary>
        private static Int32 CheckRecvPacket(byte[] btRecvBuffer, Int32 nRecvSize, ref IConnect scaleConnect)
        {
            int nResult = 8;
            int nCurSize = 0;
            int nExpectSize = 0;
            int nWorkType = 0;
            byte[] recvbuffer = null;
            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                nCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Client)scaleConnect).WorkType;
                recvbuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                nCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Port)scaleConnect).WorkType;
                recvbuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            // A chunk that is null, that claims more bytes than its array holds, or that would not
            // fit after the bytes already held resets the buffer and both sizes, then returns 0.
            // Example: with a 4096-byte buffer holding 4000 bytes, a 200-byte chunk is rejected.
            if (nRecvSize > 0 && (btRecvBuffer == null || nRecvSize > btRecvBuffer.Length || nCurSize < 0 || nCurSize > recvbuffer.Length - nRecvSize))
            {
                Array.Clear(recvbuffer, 0, recvbuffer.Length);
                if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
                {
                    ((Client)scaleConnect).m_nRecvCurSize = 0;
                    ((Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
                {
                    ((Port)scaleConnect).m_nRecvCurSize = 0;
                    ((Port)scaleConnect).m_nRecvExpectSize = 0;
                }
                return 0;
            }

            // With bytes already held the chunk is appended; otherwise the buffer is cleared and
            // the chunk starts a new reply. A size of 0 or less returns 8 without changing
            // anything.
            if (nCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, recvbuffer, nCurSize, nRecvSize);
                nCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(recvbuffer, 0, recvbuffer.Length);
                Array.Copy(btRecvBuffer, 0, recvbuffer, 0, nRecvSize);
                nCurSize = nRecvSize;
            }
            else
            {
                return nResult;
            }

            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                ((Client)scaleConnect).m_nRecvCurSize = nCurSize;
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                ((Port)scaleConnect).m_nRecvCurSize = nCurSize;
            }

            //byte[0] == 'R', save data length, if current (receive) data length >= expected data length then getstatus data
            if (nWorkType == 2000 || nWorkType == 2001 || nWorkType == 2002)
            {
                // Upload replies must start with W or R. Anything else discards the buffer and
                // returns 0.
                if (recvbuffer[0] != 'W' && recvbuffer[0] != 'R')//start byte
                {
                    Array.Clear(recvbuffer, 0, recvbuffer.Length);
                    if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
                    {
                        ((Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
                    {
                        ((Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return 0;
                }

                string strTemp = String.Format("expectsize:{0}  cursize:{1}", nExpectSize, nCurSize);

                if (recvbuffer[0] == 'W') //write cmd
                {
                    // The W header's length is read only once 16 bytes have arrived: four hex
                    // digits at offset 11, plus 17. It is then stored, so later calls skip this
                    // step. Example: 0008 gives an expected size of 25.
                    if (nExpectSize == 0 && nCurSize >= 16)
                    {
                        byte[] btField = new byte[4]; //4byte
                        Buffer.BlockCopy(recvbuffer, 11, btField, 0, 4);
                        nExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(btField), 16);
                        nExpectSize += 17;

                        if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
                        {
                            ((Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
                        }
                        else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
                        {
                            ((Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
                        }
                    }
                }
                else if (recvbuffer[0] == 'R') //read cmd
                {
                    // R replies count as complete at 8 bytes. This value is not stored on the
                    // connection.
                    nExpectSize = 8;
                }

                // Completion needs a positive expected size, so a W reply still under 16 bytes
                // keeps waiting.
                if (nCurSize >= nExpectSize && nExpectSize > 0)
                {
                    nResult = RESULT.OK;
                }
            }
            else
            {
                string strTemp = String.Format("check count:{0}", nCurSize);

                if (nCurSize > 0)
                {
                    // Other work types accept replies starting with ^, C or R. Any other first
                    // byte resets the buffer and returns 0.
                    if (recvbuffer[0] != '^' && recvbuffer[0] != 'C' && recvbuffer[0] != 'R') //CMD LENGTH
                    {
                        if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
                        {
                            Array.Clear(recvbuffer, 0, recvbuffer.Length);
                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
                        {
                            Array.Clear(recvbuffer, 0, recvbuffer.Length);
                            ((Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }

                    // Completion is found by locating the first ':' and then any later byte
                    // outside 0-9, a-z and A-Z. Example: ...:0000 followed by LF completes at the
                    // LF, while ...:0000 alone keeps waiting. A reply with no ':' never completes
                    // here.
                    int nStart = 0;
                    for (nStart = 0; nStart < nCurSize; nStart++)
                    {
                        if (recvbuffer[nStart] == ':') //Read XX OXXOO,1234:DATA
                        {
                            nStart++;
                            for (; nStart < nCurSize; nStart++)
                            {
                                char cTemp = (char)(recvbuffer[nStart]);
                                if ((cTemp < '0' || cTemp > '9') && (cTemp < 'a' || cTemp > 'z') && (cTemp < 'A' || cTemp > 'Z'))
                                {
                                    return RESULT.OK;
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
