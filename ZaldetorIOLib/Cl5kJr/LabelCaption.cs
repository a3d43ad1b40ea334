/*
 * Builds request frames for writing, reading back and deleting label captions on a scale device,
 * and parses the replies. MakePacket and RecvPacket read the work type from the connection's
 * ScaleDevice and pass the call to the matching Make4 or Interprete4 method. Before parsing, each
 * Interprete4 method hands the received bytes to CheckRecvPacket. That method gathers fragments in
 * the device's own receive buffer and size fields, and the parser then reads that gathered buffer
 * rather than the chunk passed in. During an upload of all captions, SetNextUploadNo and
 * ChangeStateForUploadAll step through caption numbers using the device's CountOnMultiSend and the
 * state returned for each reply.
 */
using System;
using System.Text;
using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Ethernet = Zaldetor.Ethernet;
using Serial = Zaldetor.Serial;

namespace Cl5kJr
{
    /// <summary>
    /// Keeps no receive progress of its own; the buffer, sizes and work type all live on the
    /// ScaleDevice behind the IConnect passed to each call.
    /// </summary>
    internal class LabelCaption
    {
        private int UserLevel = 0;  
        /// <summary>
        /// Byte widths used as copy counts for Buffer.BlockCopy when fields are written into a
        /// frame.
        /// </summary>
        const int m_nSizeOfByte = 1;
        const int m_nSizeOfUInt16 = 2;
        const int m_nSizeOfUInt32 = 4;

        public LabelCaption(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }

        /// <summary>
        /// Picks the frame builder from the WorkType of the connection's ScaleDevice. A connection
        /// that is neither Ethernet nor serial leaves the work type at 0, and any work type without
        /// a case returns null with nResult untouched.
        /// </summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendPacket = null;
            int nWorkType = 0;

            // The connection is cast to Ethernet.Client or Serial.Port and then to ScaleDevice to
            // reach device state; every method here that needs that state repeats this pattern.
            if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
                nWorkType = ((ScaleDevice)((Ethernet.Client)scaleConnect)).WorkType;
            else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
                nWorkType = ((ScaleDevice)((Serial.Port)scaleConnect)).WorkType;

            switch (nWorkType)
            {
                case GlobalDef.WT_DOWNLOAD_CAPTION:
                    {
                        arrSendPacket = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;

                case GlobalDef.WT_UPLOAD_ALL_CAPTION:
                    {
                        // Must run before Make4Upload so the frame asks for the caption after
                        // those already counted on the device; it writes the number into the same
                        // sendData object.
                        SetNextUploadNo(scaleConnect, ref sendData);
                        arrSendPacket = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;

                case GlobalDef.WT_DELETE_ONE_CAPTION:
                    {
                        arrSendPacket = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
            }

            return arrSendPacket;
        }

        /// <summary>
        /// Dispatches by the device's WorkType like MakePacket; unmatched work types return null
        /// and leave nResult and nCommState untouched.
        /// </summary>
        public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData receiveData = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
                nWorkType = ((ScaleDevice)((Ethernet.Client)scaleConnect)).WorkType;
            else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
                nWorkType = ((ScaleDevice)((Serial.Port)scaleConnect)).WorkType;

            switch (nWorkType)
            {
                case GlobalDef.WT_DOWNLOAD_CAPTION:
                    {
                        receiveData = Interprete4Dowlnoad(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    break;

                case GlobalDef.WT_UPLOAD_ALL_CAPTION:
                    {
                        receiveData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                        // Rewrites the per-reply state from Interprete4Upload into the state for
                        // the whole multi-caption run; see ChangeStateForUploadAll.
                        nCommState = ChangeStateForUploadAll(nCommState);
                    }
                    break;

                case GlobalDef.WT_DELETE_ONE_CAPTION:
                    {
                        receiveData = Interprete4DeleteOne(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    }
                    break;
            }

            return receiveData;
        }

        /// <summary>
        /// Sets the caption number to CountOnMultiSend plus one, so a count of 0 requests caption 1
        /// and a count of 3 requests caption 4. sendData must be a Label_Caption, and it is changed
        /// in place.
        /// </summary>
        private void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nSuccessCount = 0;

            if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
                nSuccessCount = ((ScaleDevice)((Ethernet.Client)scaleConnect)).CountOnMultiSend;
            else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
                nSuccessCount = ((ScaleDevice)((Serial.Port)scaleConnect)).CountOnMultiSend;

            ((Label_Caption)sendData).nNo = (UInt16)(nSuccessCount + 1);
        }

        /// <summary>
        /// Maps NO_MORE_DATA, the state for caption number 0, to COMMUNICATION_SUCCEED, so the end
        /// marker is reported as success. A plain COMMUNICATION_SUCCEED becomes
        /// MULTI_COMMUNICATION_PROGRESS, so a single received caption reads as a run still in
        /// progress. Any other state, such as a CRC error or MEMORY_FULL, passes through unchanged.
        /// </summary>
        private int ChangeStateForUploadAll(int nCommState)
        {
            int nChangedCommState = nCommState;

            switch (nCommState)
            {
                case GlobalDef.NO_MORE_DATA:
                    nChangedCommState = GlobalDef.COMMUNICATION_SUCCEED;
                    break;

                case GlobalDef.COMMUNICATION_SUCCEED:
                    nChangedCommState = GlobalDef.MULTI_COMMUNICATION_PROGRESS;
                    break;
            }

            return nChangedCommState;
        }

        /// <summary>
        /// Builds the write frame: 'W','X', the 4-byte PC source id, ',', a 2-byte length of 24,
        /// ':', the 4-byte caption number, a 20-byte name field, ':', the BCC byte and CR, 37 bytes
        /// in all. Multi-byte fields follow BitConverter's byte order. A caption number below 1
        /// sets INVALID_PLU_NUMBER and returns null.
        /// </summary>
        public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendPacket = null;//송신 버퍼
            byte[] arrTemp = null;

            byte[] btNowBuffer = new byte[GlobalDef.MAX_PACKET_SIZE];//현재 전송 데이터 버퍼
            UInt32 dwNo = 0;        //번호
            int nSize = 0;
            int nIndex = 0;

            Label_Caption LabelCaption = (Label_Caption)sendData;
            dwNo = LabelCaption.nNo;

            if (LabelCaption.nNo < 1)
            {
                nResult = GlobalDef.INVALID_PLU_NUMBER;
                return arrSendPacket;
            }

            // BitConverter.GetBytes(char) yields two UTF-16 bytes and only the first is copied; on
            // a little-endian machine that byte is the character code of these ASCII markers.
            System.Buffer.BlockCopy(System.BitConverter.GetBytes('W'), 0, btNowBuffer, nIndex, m_nSizeOfByte);//W
            nIndex++;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes('X'), 0, btNowBuffer, nIndex, m_nSizeOfByte);//X
            nIndex++;
            int nSrcID = (int)GlobalDef.DEVICE_PC;

            nSize = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(nSrcID), 0, btNowBuffer, nIndex, nSize);//SID PC
            nIndex += nSize;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes(','), 0, btNowBuffer, nIndex, m_nSizeOfByte);//,
            nIndex++;

            //---------------------------------------------------------------------
            //data field

            UInt16 wLenght = 24;
            // The length counts the data field between the two colons: 4 bytes of number plus 20
            // bytes of name gives 24.
            nSize = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(wLenght), 0, btNowBuffer, nIndex, nSize);//Lenght
            nIndex += nSize;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, btNowBuffer, nIndex, m_nSizeOfByte);//:
            nIndex++;

            nSize = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(dwNo), 0, btNowBuffer, nIndex, nSize);//No
            nIndex += nSize;

            // The name always takes 20 bytes. A null or empty name leaves the field as the zeros
            // of the freshly allocated buffer, and a shorter name is followed by zeros.
            nSize = 20;

            if (!String.IsNullOrEmpty(LabelCaption.strName))
            {
                arrTemp = Language.GetBufferAsCodePage(LabelCaption.strName, nLanguage);

                // An encoded name of 20 bytes or more is cut to its first 19 bytes plus NULL_CHAR
                // at index 19, so a 25-byte name keeps bytes 0 to 18 and nothing spills past the
                // field.
                if (arrTemp.Length >= nSize)
                {
                    arrTemp[19] = GlobalDef.NULL_CHAR;
                    System.Buffer.BlockCopy(arrTemp, 0, btNowBuffer, nIndex, nSize);
                }
                else
                    System.Buffer.BlockCopy(arrTemp, 0, btNowBuffer, nIndex, arrTemp.Length);
            }

            // Advancing by the full 20, whatever the name's length, keeps the closing ':' at
            // offset 34.
            nIndex += nSize;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, btNowBuffer, nIndex, m_nSizeOfByte);//:
            nIndex = nIndex + 1;

            //data field
            //-----------------------------------------------------------------------

            nSize = nIndex;
            // The BCC goes right after the closing ':', at offset 35, and GetBccSum starts at
            // offset 2 so the two command letters are left out; CR follows at offset 36.
            btNowBuffer[nIndex] = Zaldetor.CHECKSUM.GetBccSum(btNowBuffer, 2, nSize);
            nIndex++;

            btNowBuffer[nIndex] = Zaldetor.GlobalDef.CR_CHAR;
            nIndex++;

            if (arrSendPacket == null)
                arrSendPacket = new byte[nIndex];

            // Only the nIndex bytes written are copied out, trimming the MAX_PACKET_SIZE work
            // buffer down to the frame length.
            System.Buffer.BlockCopy(btNowBuffer, 0, arrSendPacket, 0, nIndex);
            nResult = GlobalDef.SUCCESS;

            return arrSendPacket;
        }

        /// <summary>
        /// Builds the read request: 'R','X', the PC source id, ',', a length of 4, ':', the 4-byte
        /// caption number, ':', BCC and CR, 17 bytes in all. No range check is made on the number;
        /// in an upload-all run, MakePacket has set it through SetNextUploadNo.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendPacket = null;//송신 버퍼

            byte[] btNowBuffer = new byte[GlobalDef.MAX_PACKET_SIZE];//현재 전송 데이터 버퍼
            int nIndex = 0;
            int nSize = 0;

            Label_Caption LabelCaption = (Label_Caption)sendData;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes('R'), 0, btNowBuffer, nIndex, m_nSizeOfByte);//R
            nIndex++;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes('X'), 0, btNowBuffer, nIndex, m_nSizeOfByte);//X
            nIndex++;

            int nSrcID = (int)GlobalDef.DEVICE_PC;

            nSize = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(nSrcID), 0, btNowBuffer, nIndex, nSize);//SID PC
            nIndex += nSize;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes(','), 0, btNowBuffer, nIndex, m_nSizeOfByte);//,
            nIndex++;

            // A length of 4 covers only the caption number between the colons.
            int nLength = m_nSizeOfUInt32;
            nSize = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes((UInt16)nLength), 0, btNowBuffer, nIndex, nSize);//Lenght
            nIndex += nSize;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, btNowBuffer, nIndex, m_nSizeOfByte);//:
            nIndex = nIndex + 1;

            UInt32 dwNo = LabelCaption.nNo;
            nSize = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(dwNo), 0, btNowBuffer, nIndex, nSize);//No
            nIndex += nSize;

            // ':'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, btNowBuffer, nIndex, m_nSizeOfByte);
            nIndex = nIndex + 1;

            nSize = nIndex;
            // The BCC lands at offset 15, after the second ':', and is summed from offset 2 so
            // 'R','X' are left out.
            btNowBuffer[nIndex] = Zaldetor.CHECKSUM.GetBccSum(btNowBuffer, 2, nSize - 2);//BCC
            nIndex++;

            btNowBuffer[nIndex] = Zaldetor.GlobalDef.CR_CHAR; //CR
            nIndex++;

            if (arrSendPacket == null)
                arrSendPacket = new byte[nIndex];

            System.Buffer.BlockCopy(btNowBuffer, 0, arrSendPacket, 0, nIndex);

            if (arrSendPacket.Length != 0)
                nResult = GlobalDef.SUCCESS;
            else
                nResult = GlobalDef.FAIL;

            return arrSendPacket;
        }

        /// <summary>
        /// Builds the delete frame, which has the same 17-byte layout as the upload request but
        /// starts with 'W','X': source id, ',', length 4, ':', the 4-byte number, ':', BCC, CR.
        /// Unlike the write frame, it has a length of 4 and no name field. A number below 1 sets
        /// INVALID_PLU_NUMBER and returns null.
        /// </summary>
        public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendPacket = null;//송신 버퍼

            byte[] btNowBuffer = new byte[GlobalDef.MAX_PACKET_SIZE];//현재 전송 데이터 버퍼
            int nIndex = 0;
            int nSize = 0;

            Label_Caption LabelCaption = (Label_Caption)sendData;

            if (LabelCaption.nNo < 1)
            {
                nResult = GlobalDef.INVALID_PLU_NUMBER;
                return arrSendPacket;
            }

            UInt32 dwNo = LabelCaption.nNo;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes('W'), 0, btNowBuffer, nIndex, m_nSizeOfByte);//W
            nIndex++;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes('X'), 0, btNowBuffer, nIndex, m_nSizeOfByte);//X
            nIndex++;
            int nSrcID = (int)GlobalDef.DEVICE_PC;

            nSize = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(nSrcID), 0, btNowBuffer, nIndex, nSize);//SID PC
            nIndex += nSize;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes(','), 0, btNowBuffer, nIndex, m_nSizeOfByte);//,
            nIndex++;

            //---------------------------------------------------------------------
            //data field

            UInt16 wLenght = m_nSizeOfUInt32;
            nSize = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(wLenght), 0, btNowBuffer, nIndex, nSize);//Lenght
            nIndex += nSize;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, btNowBuffer, nIndex, m_nSizeOfByte);//:
            nIndex++;

            nSize = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(dwNo), 0, btNowBuffer, nIndex, nSize);//No
            nIndex += nSize;

            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, btNowBuffer, nIndex, m_nSizeOfByte);//:
            nIndex++;

            nSize = nIndex;
            btNowBuffer[nIndex] = Zaldetor.CHECKSUM.GetBccSum(btNowBuffer, 2, nSize);
            nIndex++;

            btNowBuffer[nIndex] = Zaldetor.GlobalDef.CR_CHAR;
            nIndex++;

            if (arrSendPacket == null)
                arrSendPacket = new byte[nIndex];

            System.Buffer.BlockCopy(btNowBuffer, 0, arrSendPacket, 0, nIndex);
            nResult = GlobalDef.SUCCESS;

            return arrSendPacket;
        }

        /// <summary>
        /// Parses the write acknowledgement and reports the outcome through the returned caption's
        /// nNo: 1 for a 'G','X' reply whose BCC matches, 0 otherwise. A null or empty chunk gives
        /// COMMUNICATION_FAIL and leaves nResult untouched. An incomplete packet returns with
        /// nResult holding CheckRecvPacket's value and nCommState untouched. On a BCC match nResult
        /// stays RECV_ENOUGH, while the CRC-error and NAK paths set it to SUCCESS.
        /// </summary>
        public IData Interprete4Dowlnoad(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Label_Caption LabelCaption = new Label_Caption();

            if ((btNowBuffer == null) || (nNowSize == 0))
            {
                nCommState = GlobalDef.COMMUNICATION_FAIL;
                LabelCaption.nNo = 0;
                return LabelCaption;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != GlobalDef.RECV_ENOUGH)
            {
                return LabelCaption;
            }

            byte[] btRecvBuffer = null;
            int nBufferSize = 0;
            byte Bcc = 0;

            // Reads the device's gathered buffer and size, which CheckRecvPacket has just updated,
            // not btNowBuffer, so a reply split over several reads is parsed whole.
            if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
            {
                nBufferSize = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
            {
                nBufferSize = ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Serial.Port)scaleConnect)).m_arrRecvBuffer;
            }


            // 'G','X' is the positive reply and carries no data beyond its checksum.
            if (btRecvBuffer[0] == 'G' && btRecvBuffer[1] == 'X')
            {
                // The BCC byte is second from the end, and the sum starts at offset 2, past the
                // two reply letters. For a 20-byte reply, GetBccSum gets 2 and 16, and its result
                // is compared with byte 18.
                Bcc = Zaldetor.CHECKSUM.GetBccSum(btRecvBuffer, 2, nBufferSize - 2 - 2);
                if ((btRecvBuffer[nBufferSize - 2] & 0xFF) == Bcc)
                {
                    nCommState = GlobalDef.COMMUNICATION_SUCCEED;
                    LabelCaption.nNo = 1;
                }
                else
                {
                    nCommState = GlobalDef.PACKET_CRC_ERROR;
                    LabelCaption.nNo = 0;
                    nResult = GlobalDef.SUCCESS;
                }
            }
            else
            {
                // Any other lead byte, such as 'N', is read as a NAK. When the 2-byte length at
                // PACKET_LENGTH_OFFSET equals ACKNAK_SIZE, the error code is byte 14; otherwise
                // the code is SEND_FAIL.
                UInt16 ushLength = 0;
                int nErrCode;
                ushLength = BitConverter.ToUInt16(btRecvBuffer, GlobalDef.PACKET_LENGTH_OFFSET);

                if (ushLength == Format.ACKNAK_SIZE)
                    nErrCode = btRecvBuffer[14];
                else
                    nErrCode = GlobalDef.SEND_FAIL;

                // Modified-abort and memory-full NAKs become ALREADY_STARTED and MEMORY_FULL, and
                // a CRC NAK becomes PACKET_CRC_ERROR. Any other code is handed back unchanged as
                // the state.
                switch (nErrCode)
                {
                    case GlobalDef.NAK_MODIFIED_ABORT:
                        nCommState = GlobalDef.ALREADY_STARTED;
                        break;

                    case GlobalDef.NAK_MEMORYFULL:
                        nCommState = GlobalDef.MEMORY_FULL;
                        break;

                    default:
                        {
                            if (nErrCode == GlobalDef.NAK_PACKET_CRC_ERROR)
                                nCommState = GlobalDef.PACKET_CRC_ERROR;
                            else
                                nCommState = nErrCode;
                        }
                        break;
                }

                LabelCaption.nNo = 0;
                nResult = GlobalDef.SUCCESS;
            }

            return LabelCaption;
        }

        /// <summary>
        /// Parses one caption reply into the object held at the device's BackupSendData.arrData[0],
        /// so the returned caption is that same object with its number and name overwritten. Null
        /// or empty input is left to CheckRecvPacket, which returns 0 for a null chunk with a
        /// positive size and 8 for size 0; either way this method then returns null.
        /// </summary>
        public IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData receiveData = null;
            Label_Caption receiveLabel_Caption = null;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != GlobalDef.RECV_ENOUGH)
                return receiveLabel_Caption;

            byte[] btRecvBuffer = null;
            int nBufferSize = 0;

            if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
            {
                nBufferSize = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
                receiveData = ((ScaleDevice)((Ethernet.Client)scaleConnect)).BackupSendData.arrData[0];
            }
            else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
            {
                nBufferSize = ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Serial.Port)scaleConnect)).m_arrRecvBuffer;
                receiveData = ((ScaleDevice)((Serial.Port)scaleConnect)).BackupSendData.arrData[0];
            }
            
            // The backed-up send item must be a Label_Caption; its fields are what the parse below
            // fills in.
            receiveLabel_Caption = (Label_Caption)receiveData;

            int nIndex = 0;
            byte Bcc = 0;
            UInt16 ushLength = 0;
            UInt32 dwNo = 0;
            int nArrayLength = 0;
            byte[] arrTemp = null;
            
            // A 'W' lead marks a data reply; any other lead, such as 'N', takes the NAK branch
            // below.
            if (btRecvBuffer[0] == 'W')
            {
                ushLength = BitConverter.ToUInt16(btRecvBuffer, GlobalDef.PACKET_LENGTH_OFFSET);
                Bcc = Zaldetor.CHECKSUM.GetBccSum(btRecvBuffer, 2, nBufferSize - 2 - 2);
                if ((btRecvBuffer[nBufferSize - 2] & 0xFF) == Bcc)
                {
                    nCommState = GlobalDef.COMMUNICATION_SUCCEED;

                    // Only a 'W','X' reply carries fields. A matching BCC with another second
                    // letter sets COMMUNICATION_SUCCEED but leaves the caption unchanged.
                    if (btRecvBuffer[1] == 'X')
                    {
                        // The number is read as 4 bytes and narrowed with Convert.ToUInt16, which
                        // throws OverflowException above 65535. The 20-byte name starts at offset
                        // 14, is decoded by Language.GetStringOfBuffer for nLanguage, and has NUL
                        // padding trimmed from both ends.
                        dwNo = BitConverter.ToUInt32(btRecvBuffer, GlobalDef.PACKET_NO_OFFSET);
                        receiveLabel_Caption.nNo = Convert.ToUInt16(dwNo);
                        nIndex = 14;
                        nArrayLength = 20;
                        arrTemp = new byte[nArrayLength];
                        Array.Copy(btRecvBuffer, nIndex, arrTemp, 0, nArrayLength);
                        receiveLabel_Caption.strName = Language.GetStringOfBuffer(arrTemp, nLanguage).Trim('\0');

                        // Number 0 marks the end of the captions (NO_MORE_DATA), and 65535 gives
                        // MEMORY_FULL. RecvPacket then passes these states through
                        // ChangeStateForUploadAll.
                        if (receiveLabel_Caption.nNo == 0)//last label
                            nCommState = GlobalDef.NO_MORE_DATA;
                        else if (receiveLabel_Caption.nNo == UInt16.MaxValue)
                            nCommState = GlobalDef.MEMORY_FULL;
                    }
                }
                else
                {
                    nCommState = GlobalDef.PACKET_CRC_ERROR;
                    nResult = GlobalDef.SUCCESS;
                }
            }
            else
            {
                // A NAK's state is the negated error byte at offset 14 when the length equals
                // ACKNAK_SIZE, so an error byte of 5 gives -5; otherwise the state is SEND_FAIL.
                // Unlike the download and delete parsers, no NAK code is remapped here, and nNo is
                // cleared on the shared caption object.
                ushLength = BitConverter.ToUInt16(btRecvBuffer, GlobalDef.PACKET_LENGTH_OFFSET);
                nCommState = ushLength == Format.ACKNAK_SIZE ? (-((int)(btRecvBuffer[14]))) : GlobalDef.SEND_FAIL;

                receiveLabel_Caption.nNo = 0;
                nResult = GlobalDef.SUCCESS;
            }

            return receiveLabel_Caption;
        }


        /// <summary>
        /// Parses the delete acknowledgement by the same rules as Interprete4Dowlnoad: nNo is 1 for
        /// a 'G','X' reply with a matching BCC, and 0 for a CRC error, a NAK, or a null or empty
        /// chunk. NAK codes are mapped the same way.
        /// </summary>
        public IData Interprete4DeleteOne(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Label_Caption LabelCaption = new Label_Caption();

            if ((btNowBuffer == null) || (nNowSize == 0))
            {
                nCommState = GlobalDef.COMMUNICATION_FAIL;
                LabelCaption.nNo = 0;
                return LabelCaption;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != GlobalDef.RECV_ENOUGH)
            {
                return LabelCaption;
            }

            byte[] btRecvBuffer = null;
            int nBufferSize = 0;
            byte Bcc = 0;

            if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
            {
                nBufferSize = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
            {
                nBufferSize = ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize;
                btRecvBuffer = ((ScaleDevice)((Serial.Port)scaleConnect)).m_arrRecvBuffer;
            }


            if (btRecvBuffer[0] == 'G' && btRecvBuffer[1] == 'X')
            {
                Bcc = Zaldetor.CHECKSUM.GetBccSum(btRecvBuffer, 2, nBufferSize - 2 - 2);//All CRC
                if ((btRecvBuffer[nBufferSize - 2] & 0xFF) == Bcc)
                {
                    nCommState = GlobalDef.COMMUNICATION_SUCCEED;
                    LabelCaption.nNo = 1;
                }
                else
                {
                    nCommState = GlobalDef.PACKET_CRC_ERROR;
                    LabelCaption.nNo = 0;
                    nResult = GlobalDef.SUCCESS;
                }
            }
            else
            {
                UInt16 ushLength = 0;
                int nErrCode;
                ushLength = BitConverter.ToUInt16(btRecvBuffer, GlobalDef.PACKET_LENGTH_OFFSET);

                if (ushLength == Format.ACKNAK_SIZE)
                    nErrCode = btRecvBuffer[14];
                else
                    nErrCode = GlobalDef.SEND_FAIL;

                switch (nErrCode)
                {
                    case GlobalDef.NAK_MODIFIED_ABORT:
                        nCommState = GlobalDef.ALREADY_STARTED;
                        break;

                    case GlobalDef.NAK_MEMORYFULL:
                        nCommState = GlobalDef.MEMORY_FULL;
                        break;

                    default:
                        {
                            if (nErrCode == GlobalDef.NAK_PACKET_CRC_ERROR)
                                nCommState = GlobalDef.PACKET_CRC_ERROR;
                            else
                                nCommState = nErrCode;
                        }
                        break;
                }

                LabelCaption.nNo = 0;
                nResult = GlobalDef.SUCCESS;
            }

            return LabelCaption;
        }

        /// <summary>
        /// Appends a received chunk to the device's m_arrRecvBuffer and tracks progress in
        /// m_nRecvCurSize and m_nRecvExpectSize, which persist on the ScaleDevice between calls. It
        /// returns RECV_ENOUGH once the gathered bytes reach the expected frame size. It returns 0
        /// after discarding everything on bad input or an unexpected lead byte, and its initial
        /// value of 8 while more bytes are needed or when the chunk size is zero or less.
        /// </summary>
        private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nRet = 8;

            int nRecvCurSize = 0;
            int nRecvExpectSize = 0;
            int nWorkType = 0;
            byte[] btRecvBufferTemp = null;

            if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
            {
                nRecvCurSize = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize;
                nRecvExpectSize = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvExpectSize;
                nWorkType = ((ScaleDevice)((Ethernet.Client)scaleConnect)).WorkType;
                btRecvBufferTemp = ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
            {
                nRecvCurSize = ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize;
                nRecvExpectSize = ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvExpectSize;
                nWorkType = ((ScaleDevice)((Serial.Port)scaleConnect)).WorkType;
                btRecvBufferTemp = ((ScaleDevice)((Serial.Port)scaleConnect)).m_arrRecvBuffer;
            }
            

            // Rejects a positive chunk that is null, shorter than its claimed size, or too big for
            // the space left, and also a negative held size. For example, 100 bytes with 1000 held
            // in a 1024-byte buffer is rejected. The device buffer and both sizes are then reset
            // and 0 is returned.
            if ((nRecvSize > 0) && ((btRecvBuffer == null) || (nRecvSize > btRecvBuffer.Length) || (nRecvCurSize < 0) || (nRecvSize > btRecvBufferTemp.Length - nRecvCurSize)))
            {
                if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
                {
                    Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                    ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize = 0;
                    ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
                {
                    Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                    ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize = 0;
                    ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvExpectSize = 0;
                }

                return 0;
            }

            // A held size above 0 means a frame is in progress, so the chunk is appended after it.
            // Otherwise the buffer is cleared first so stale bytes from an earlier frame cannot
            // trail the new one. A chunk size of zero or less changes nothing.
            if ((nRecvCurSize > 0) && (nRecvSize > 0))
            {
                // 이전 패킷 + 현재 패킷
                Array.Copy(btRecvBuffer, 0, btRecvBufferTemp, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                // 첫번째 패킷 수신
                Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                Array.Copy(btRecvBuffer, 0, btRecvBufferTemp, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else     // nRecvSize == 0
            {
                return nRet;
            }

            // The new total is stored on the device before the header checks so the next call
            // appends after it.
            if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
                ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize = nRecvCurSize;
            else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
                ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize = nRecvCurSize;

            // The expected size is worked out only while it is still 0 and more than
            // PACKET_FORMAT_NOT_RECEIVED bytes are held; once it is set, later chunks skip the
            // lead-byte check.
            if (nRecvExpectSize == 0)
            {
                if (nRecvCurSize > GlobalDef.PACKET_FORMAT_NOT_RECEIVED)
                {
                    // Work types 2000 to 2002 accept only 'W' or 'N' as the first byte, and all
                    // others accept only 'G' or 'N'. Any other lead byte discards the buffer and
                    // returns 0.
                    switch (nWorkType)
                    {
                        case 2000:
                        case 2001:
                        case 2002:
                            if ((btRecvBufferTemp[0] != 'W') && (btRecvBufferTemp[0] != 'N'))
                            {
                                if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
                                {
                                    Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                                    ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize = 0;
                                    ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvExpectSize = 0;
                                }
                                else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
                                {
                                    Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                                    ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize = 0;
                                    ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvExpectSize = 0;
                                }

                                return 0;
                            }
                            break;

                        default:
                            if ((btRecvBufferTemp[0] != 'G') && (btRecvBufferTemp[0] != 'N'))
                            {
                                if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
                                {
                                    Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                                    ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvCurSize = 0;
                                    ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvExpectSize = 0;
                                }
                                else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
                                {
                                    Array.Clear(btRecvBufferTemp, 0, btRecvBufferTemp.Length);
                                    ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvCurSize = 0;
                                    ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvExpectSize = 0;
                                }

                                return 0;
                            }
                            break;
                    }

                    int nPacketStxLength = 3;
                    UInt16 wLenght = 0;
                    // Only the single byte at PACKET_LENGTH_OFFSET is used as the length. The
                    // expected size adds PACKET_FORMAT_EXCEPT_LENGTH_SIZE and 3 to it, so a length
                    // byte of 24 gives 27 plus PACKET_FORMAT_EXCEPT_LENGTH_SIZE.
                    wLenght = Convert.ToUInt16(btRecvBufferTemp[GlobalDef.PACKET_LENGTH_OFFSET]);

                    // For a 'W','X' reply on work types 2000 to 2002, the expected size is capped
                    // at PACKET_FORMAT_SIZE, or sized from the length as for other replies.
                    if ((nWorkType == 2000 || nWorkType == 2001 || nWorkType == 2002) && (btRecvBufferTemp[0] == 'W' && btRecvBufferTemp[1] == 'X'))
                    {
                        if (wLenght > GlobalDef.PACKET_FORMAT_SIZE)
                            nRecvExpectSize = GlobalDef.PACKET_FORMAT_SIZE;
                        else
                            nRecvExpectSize = wLenght + GlobalDef.PACKET_FORMAT_EXCEPT_LENGTH_SIZE + nPacketStxLength;
                    }
                    else
                        nRecvExpectSize = wLenght + GlobalDef.PACKET_FORMAT_EXCEPT_LENGTH_SIZE + nPacketStxLength;
                    
                    // Storing the expectation on the device lets later calls go straight to the
                    // size comparison.
                    if (scaleConnect.GetKind() == GlobalDef.PORT_ETHERNET)
                        ((ScaleDevice)((Ethernet.Client)scaleConnect)).m_nRecvExpectSize = nRecvExpectSize;
                    else if (scaleConnect.GetKind() == GlobalDef.PORT_SERIAL)
                        ((ScaleDevice)((Serial.Port)scaleConnect)).m_nRecvExpectSize = nRecvExpectSize;
                }
            }

            // A just-computed expectation is used at once, so a single chunk holding a whole frame
            // returns RECV_ENOUGH on its first call. While the expectation is still 0, the method
            // returns 8 even though the held size is not below it.
            if ((nRecvCurSize >= nRecvExpectSize))
            {
                if (nRecvExpectSize > 0)
                    nRet = GlobalDef.RECV_ENOUGH;
            }

            return nRet;
        }
    }
}
