using System;
using System.IO.Ports;
using System.Text;

using Zaldetor;
using Zaldetor.Ethernet;
using Zaldetor.Serial;
using GaltaVia;
using GaltaVia.Data;

namespace Cl5kJr
{
    /// <summary>
    /// CL-5000J Recipe라고 부르는 Ingredient 프로토콜 연동 클래스
    /// </summary>
    class Ingredient
    {
        /// <summary>
        /// Stored by the constructor; nothing shown in this class reads it.
        /// </summary>
        private int UserLevel;

        /// <summary>
        /// These size constants are not used by the packet builders, which write their byte counts
        /// inline.
        /// </summary>
        private const int m_nSizeOfByte     = 1;
        private const int m_nSizeOfUInt16   = 2;
        private const int m_nSizeOfUInt32   = 4;

        public Ingredient(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }

        /// <summary>
        /// Chooses the builder by the connection's WorkType: 1000 download, 2002 upload, 5000
        /// delete one. Any other WorkType returns null and leaves nResult unchanged. GetKind 1 is
        /// read as Client and 2 as Port; any other kind leaves WorkType at 0.
        /// </summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrPacket = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case 1000:
                    arrPacket = this.Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case 2002:
                    // Upload fills nNo from the multi-send counter before building, so the packet
                    // asks for entry CountOnMultiSend + 1. With a count of 0 the first request is
                    // for entry 1.
                    this.SetNextUploadNo(scaleConnect, ref sendData);
                    arrPacket = this.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case 5000:
                    arrPacket = this.Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return arrPacket;
        }

        /// <summary>
        /// Decodes a received chunk for the job that is in progress. The chunk may be partial, and
        /// CheckRecvPacket gathers chunks into the connection's own receive buffer until the
        /// expected size is reached.
        /// </summary>
        public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize,
            ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData resultData = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case 1000:
                    resultData = this.Interprete4Dowlnoad(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case 2002:
                    resultData = this.Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Upload results are remapped after decoding so that the caller's upload-all
                    // loop sees -101 for a normal record and 1 for the -99 state.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;

                case 5000:
                    resultData = this.Interprete4DeleteOne(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return resultData; 
        }

        /// <summary>
        /// The number is cast to ushort, so a count of 65535 or more wraps. For example, 65535 + 1
        /// becomes 0.
        /// </summary>
        private void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nCount = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nCount = ((Client)scaleConnect).CountOnMultiSend;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nCount = ((Port)scaleConnect).CountOnMultiSend;
            }

            ((GaltaVia.Data.Structure.Ingredient)sendData).nNo = (ushort)(nCount + 1);
        }

        /// <summary>
        /// Maps only two states. 1 becomes -101 and -99 becomes 1; every other state passes through
        /// unchanged.
        /// </summary>
        private int ChangeStateForUploadAll(int nCommState)
        {
            int nHighProtocolState = nCommState;

            switch (nCommState)
            {
                case 1:
                    nHighProtocolState = -101;
                    break;

                case -99:
                    nHighProtocolState = 1;
                    break;
            }

            return nHighProtocolState;
        }

        #region make packet for each job.

        /// <summary>
        /// Builds the write packet that stores one ingredient name. The layout is 'W','M', 4 zero
        /// bytes, ',', code 0x194 as a little-endian uint16, ':', a uint32 number, a 400-byte name,
        /// ':', a BCC byte and 0x0D, for 418 bytes in all.
        /// </summary>
        public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] resultBuffer = null;
            byte[] tempBuffer1 = null;
            byte[] tempBuffer2 = new byte[4096];

            uint nNo = 0;
            int nK = 0, nTemp = 0;
            int nIndex = 0;


            GaltaVia.Data.Structure.Ingredient Data = (GaltaVia.Data.Structure.Ingredient)sendData;

            #region Line 1.
            // 전송 데이터 St	1 byte(BIN) 'W'
            // 전송 데이터 Ms	1 byte(BIN) 'M' 
            // 전송 데이터 Data1	4 byte(BIN) All '0'
            // 전송 데이터 Mode	1 byte(BIN) ','
            // 전송 데이터 Code	2 byte(BIN) COM_MAT(0x194)
            // 전송 데이터 : 	1 byte(BIN) ':'
            // 전송 데이터 No	4 byte(BIN)  0,1 ~ 999999999
            nNo = Data.nNo;
            // A number of 0 is rejected with -1003 and a null buffer, so the scale never receives
            // entry 0.
            if (Data.nNo < 1)
            {
                nResult = -1003;
                return resultBuffer;
            }

            // 1. 전송 데이터 St	1 byte(BIN)	'W'
            System.Buffer.BlockCopy(BitConverter.GetBytes('W'), 0, tempBuffer2, nIndex, 1);
            // Index
            nIndex += 1;


            // 2. 전송 데이터 Ms	1 byte(BIN)	'M'
            System.Buffer.BlockCopy(BitConverter.GetBytes('M'), 0, tempBuffer2, nIndex, 1);
            // Index
            nIndex += 1;


            // 3. 전송 데이터 Data1	4 byte(BIN)	All '0'
            nTemp = 0;
            // BitConverter writes in host byte order, which is little-endian on .NET Framework
            // x86/x64. Every multi-byte field here therefore goes out low byte first.
            nK = 4;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nTemp), 0, tempBuffer2, nIndex, nK);
            // Index
            nIndex += nK;


            // 4. 전송 데이터 Mode	1 byte(BIN)	','
            System.Buffer.BlockCopy(BitConverter.GetBytes(','), 0, tempBuffer2, nIndex, 1);
            // Index
            nIndex += 1;


            // 5. 전송 데이터 Code	2 byte(BIN)	COM_MAT(0x194)
            nTemp = 0x194;
            nK = 2;
            // 0x194 goes out as the two bytes 0x94, 0x01.
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nTemp), 0, tempBuffer2, nIndex, nK);
            // Index
            nIndex += nK;


            // 6. 전송 데이터 : 		1 byte(BIN)	':'
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, tempBuffer2, nIndex, 1);
            // Index
            nIndex += 1;


            // 7. 전송 데이터 No	4 byte(BIN)	0,1~999999999
            nK = 4;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, tempBuffer2, nIndex, nK);
            // Index
            nIndex += nK;

            #endregion


            #region Line 2.

            // 8. 전송 데이터 Name	400 byte(UNICOD) '\0'
            //////////////////////////////////////////////////
            //  Set name.
            nTemp = 400;
            // A null or empty name leaves the 400 bytes as zeros, because the fresh buffer is
            // zero-filled. The index still moves past the whole field either way.
            if (!String.IsNullOrEmpty(Data.strName))
            {
                tempBuffer1 = GaltaVia.Language.GetBufferAsCodePage(Data.strName, nLanguage);
                // An encoded name of 400 bytes or more is cut to 400 bytes, and its last byte is
                // forced to 0 so the field stays terminated. A shorter name is padded with the
                // buffer's zeros.
                if (tempBuffer1.Length >= nTemp)
                {
                    // This write changes the array returned by GetBufferAsCodePage, not a copy.
                    tempBuffer1[(UInt16)(nTemp - 1)] = 0x00;

                    System.Buffer.BlockCopy(tempBuffer1, 0, tempBuffer2, nIndex, nTemp);
                }
                else
                {
                    System.Buffer.BlockCopy(tempBuffer1, 0, tempBuffer2, nIndex, tempBuffer1.Length);
                }
            }
            nIndex += nTemp;
            //  Set name.
            //////////////////////////////////////////////////


            // 9. 전송 데이터 :		1 byte(BIN)	':'
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, tempBuffer2, nIndex, 1);
            // Index
            nIndex += 1;


            #endregion


            #region Line 3.


            // Here the index is 416. The BCC covers bytes 2 up to that point, so the 'W','M' lead
            // bytes are left out.
            nTemp = nIndex;

            // 10. 전송 데이터 SumChk	1 byte(BIN)	SUM Check
            tempBuffer2[nIndex] = CHECKSUM.GetBccSum(tempBuffer2, 2, nTemp);
            // Index
            nIndex += 1;


            // 11. 전송 데이터 End	1 byte(BIN)	0x0d
            tempBuffer2[nIndex] = 0x0d;
            // Index
            nIndex += 1;


            #endregion

            // resultBuffer is always null at this point. The output is trimmed from the 4096-byte
            // scratch buffer to the bytes actually written.
            if (resultBuffer == null)
            {
                resultBuffer = new byte[nIndex];
            }

            System.Buffer.BlockCopy(tempBuffer2, 0, resultBuffer, 0, nIndex);

            nResult = 1;
            return resultBuffer;
        }


        /// <summary>
        /// Builds the read request for one entry. The layout is 'R','M', 4 zero bytes, ',', code
        /// 0x0004, ':', a uint32 number, ':', a BCC byte and 0x0D, for 18 bytes in all. Unlike
        /// download and delete, a number of 0 is not rejected here.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] resultBuffer = null;
            byte[] tempBuffer2 = new byte[4096];

            int nIndex = 0, nK = 0, nTemp = 0;
            GaltaVia.Data.Structure.Ingredient Data = (GaltaVia.Data.Structure.Ingredient)sendData;

            #region Line 1.

            // 전송 데이터 St	1 byte(BIN) 'R'
            // 전송 데이터 Ms	1 byte(BIN) 'M' 
            // 전송 데이터 Data1	4 byte(BIN) All '0'
            // 전송 데이터 Mode	1 byte(BIN) ','
            // 전송 데이터 Code	2 byte(BIN) 0x0004
            // 전송 데이터 : 	1 byte(BIN) ':'
            // 전송 데이터 No
            // 전송 데이터 : 	1 byte(BIN) ':'
            // 전송 데이터 SumChk	1 byte(BIN)	SUM Check
            // 전송 데이터 End	1 byte(BIN)	0x0d

            // 1. 전송 데이터 St	1 byte(BIN)	'R'
            System.Buffer.BlockCopy(BitConverter.GetBytes('R'), 0, tempBuffer2, nIndex, 1);
            // Index
            nIndex += 1;


            // 2. 전송 데이터 Ms	1 byte(BIN)	'M'
            System.Buffer.BlockCopy(BitConverter.GetBytes('M'), 0, tempBuffer2, nIndex, 1);
            // Index
            nIndex += 1;


            // 3. 전송 데이터 Data1	4 byte(BIN)	All '0'
            nTemp = 0;
            nK = 4;
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt32)nTemp), 0, tempBuffer2, nIndex, nK);
            // Index
            nIndex += nK;


            // 4. 전송 데이터 Mode	1 byte(BIN)	','
            System.Buffer.BlockCopy(BitConverter.GetBytes(','), 0, tempBuffer2, nIndex, 1);
            // Index
            nIndex += 1;


            // 5. 전송 데이터 Code	2 byte(BIN)	0x0004
            nTemp = 4;
            nK = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nTemp), 0, tempBuffer2, nIndex, nK);
            // Index
            nIndex += nK;


            // 6. 전송 데이터 : 		1 byte(BIN)	':'
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, tempBuffer2, nIndex, 1);
            // Index
            nIndex += 1;


            // 7. 전송 데이터 No	4 byte(BIN)	0,1~999999999
            nTemp = (int)Data.nNo;
            nK = 4;
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt32)nTemp), 0, tempBuffer2, nIndex, nK);
            // Index
            nIndex += nK;


            // 8. 전송 데이터 :		1 byte(BIN)	':'
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, tempBuffer2, nIndex, 1);
            // Index
            nIndex += 1;

            #endregion


            #region Line 2.

            // Here the index is 16, but the length passed to the BCC is nTemp - 2 = 14, where
            // download and delete pass the full index. Keep this value matched to what the scale
            // expects for reads.
            nTemp = nIndex;

            // 9. 전송 데이터 SumChk	1 byte(BIN)	SUM Check
            tempBuffer2[nIndex] = CHECKSUM.GetBccSum(tempBuffer2, 2, nTemp - 2);
            // Index
            nIndex += 1;


            // 10. 전송 데이터 End	1 byte(BIN)	0x0d
            tempBuffer2[nIndex] = 0x0d;
            // Index
            nIndex += 1;


            #endregion

            if (resultBuffer == null)
            {
                resultBuffer = new byte[nIndex];
            }

            System.Buffer.BlockCopy(tempBuffer2, 0, resultBuffer, 0, nIndex);

            // The buffer always holds 18 bytes at this point, so nResult ends up as 1.
            if (resultBuffer.Length != 0)
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
            }

            return resultBuffer;
        }


        /// <summary>''%%''%% xxxx에서 1건 개체 정보를 삭제한다. 시작%%''%%<p>
        /// -- CL-5000J ('10.01.26.)
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="sendData"></param>
        /// <param name="nResult"></param>
        /// <returns></returns>
        public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] resultBuffer = null;
            byte[] tempBuffer = new byte[4096];

            int nIndex = 0, nK = 0, nTemp = 0;
            GaltaVia.Data.Structure.Ingredient Data = (GaltaVia.Data.Structure.Ingredient)sendData;

            #region Line 1.
            // 1-1. [로직체크] 데이터번호가 0이상인지 체크	
            if (Data.nNo < 1)
            {
                nResult = -1003;
                return resultBuffer;
            }
            UInt32 nNo = Data.nNo;


            // 전송 데이터 St	1 byte(BIN)	  "W"
            // 전송 데이터 Ms	1 byte(BIN)	  "M"
            // 전송 데이터 Data1	4 byte(BIN)	   --
            // 전송 데이터 Mode	1 byte(BIN)	  ","
            // 전송 데이터 Code	2 byte(BIN)	  0x0004
            // 전송 데이터 : 	1 byte(BIN)           ":"
            // 전송 데이터 No	4 byte(BIN)	  0,1~999999999


            // 1-2. 전송 데이터 St	1 byte(BIN)    "W"                                     
            System.Buffer.BlockCopy(BitConverter.GetBytes('W'), 0, tempBuffer, nIndex, 1);
            // Index
            nIndex += 1;


            // 1-3. 전송 데이터 Ms	1 byte(BIN)    'M'    
            nTemp = 'M';
            nK = 1;
            // Only the low byte of the int is copied. On a little-endian host that byte is the
            // character's code.
            System.Buffer.BlockCopy(BitConverter.GetBytes(nTemp), 0, tempBuffer, nIndex, nK);
            // Index
            nIndex += nK;


            // 1-4. 전송 데이터 Data1	4 byte(BIN)    --
            nTemp = 0;
            nK = 4;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nTemp), 0, tempBuffer, nIndex, nK);
            // Index
            nIndex += nK;


            // 1-5. 전송 데이터 Mode	1 byte(BIN)    ','    
            nTemp = ',';
            nK = 1;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nTemp), 0, tempBuffer, nIndex, nK);
            // Index
            nIndex += nK;


            // 1-6. 전송 데이터 Code	2 byte(BIN)     0x0004
            nTemp = 4;
            nK = 2;
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)nTemp), 0, tempBuffer, nIndex, nK);
            // Index
            nIndex += nK;


            // 1-7. 전송 데이터 :       1 byte(BIN)    ':'
            nTemp = ':';
            nK = 1;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nTemp), 0, tempBuffer, nIndex, nK);
            // Index
            nIndex += nK;


            // 1-8. 전송 데이터 No	4 byte(BIN)	0,1-999999999
            nK = 4;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, tempBuffer, nIndex, nK);
            // Index
            nIndex += nK;


            // 전송 데이터 :	1 byte(BIN)	':'  
            nTemp = ':';
            nK = 1;
            System.Buffer.BlockCopy(BitConverter.GetBytes(nTemp), 0, tempBuffer, nIndex, nK);
            // Index
            nIndex += nK;

            #endregion

            // 쓸데없는 라인이 없다.

            #region Line 3.

            nTemp = nIndex;


            // 2-1. 전송 데이터 SumChk	1 byte(BIN)	SUM Check
            tempBuffer[nIndex] = CHECKSUM.GetBccSum(tempBuffer, 2, nTemp);
            // Index
            nIndex += 1;


            // 전송 데이터 End	1 byte(BIN)	0x0d
            tempBuffer[nIndex] = 0x0d;
            // Index
            nIndex += 1;


            #endregion

            if (resultBuffer == null)
            {
                resultBuffer = new byte[nIndex];
            }

            System.Buffer.BlockCopy(tempBuffer, 0, resultBuffer, 0, nIndex);

            nResult = 1;
            return resultBuffer;
        }


        #endregion

        #region interprete packet for each job.

        /// <summary>
        /// 지정된 재료(1건)의 수신처리	 시작
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="nResult"></param>
        public IData Interprete4Dowlnoad(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Ingredient Data = new GaltaVia.Data.Structure.Ingredient();

            // An empty read returns before CheckRecvPacket, so the partial buffer and its counters
            // are kept for the next chunk.
            if (btNowBuffer == null || nNowSize == 0) // 장비를 꺼놓은 경우에 버퍼가 NULL이 되는 주요 원인이 된다.
            {
                nCommState = -97;
                Data.nNo = 0;

                return Data;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            // When the packet is not complete yet, Data goes back with its default nNo and
            // nCommState is untouched. nResult is 8 or 0, so the caller can tell that nothing was
            // decided.
            if (nResult != 1)
            {
                return Data;
            }



            byte btSumChk;

            byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            if ((arrRecvBuffer[0] == 'G') && (arrRecvBuffer[1] == 'M'))
            {
                #region Success.

                // The BCC covers bytes 2 through size-3 (the length passed is size - 4). The
                // received sum sits at size-2, just before the 0x0D terminator.
                btSumChk = CHECKSUM.GetBccSum(arrRecvBuffer, 2, nRecvCurSize - 4);
                if ((arrRecvBuffer[nRecvCurSize - 2] & 0xff) == btSumChk)
                {
                    nCommState = 1;
                    Data.nNo = 1;
                }
                else
                {
                    nCommState = -254;
                    Data.nNo = 0;
                    nResult = 1;
                }

                #endregion
            }
            else
            {
                #region Failed.

                ushort nPacketSize = BitConverter.ToUInt16(arrRecvBuffer, 7);
                // The control byte at offset 14 is trusted only when the 16-bit length at offset 7
                // equals 5. Any other length is reported as -84.
                int btCtrl = (nPacketSize == 5 ? arrRecvBuffer[14] : -84);

                switch (btCtrl)
                {
                    case 153:
                        nCommState = -89;
                        break;

                    case 149:
                        nCommState = -95;
                        break;

                    default:
                        // 153 and 149 get their own states, and 254 becomes -254. Any other
                        // control byte is passed through as a positive state value.
                        nCommState = (btCtrl == 254 ? -254 : btCtrl);
                        break;
                }

                Data.nNo = 0;
                nResult = 1;

                #endregion
            }

            return Data;
        }


        /// <summary>
        /// Decodes one uploaded record into the object that was sent, which is taken from
        /// BackupSendData.arrData[0]. Because the request object itself is filled in, the caller
        /// gets back the same instance.
        /// </summary>
        public IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize,
            ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData recvData = null;

            GaltaVia.Data.Structure.Ingredient resultData = null;
            byte[] tempBuffer = null; // for data.
            byte btSumChk = 0;
            uint dwRecvdNo = 0;
            UInt16 strWord = 0;
            int nOffset = 0;


            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                // This returns null, not an empty Ingredient, when the packet is incomplete or
                // invalid.
                return resultData;
            }

            byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
                recvData = ((Client)scaleConnect).BackupSendData.arrData[0];
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
                recvData = ((Port)scaleConnect).BackupSendData.arrData[0];
            }
            resultData = (GaltaVia.Data.Structure.Ingredient)recvData;

            int nKgPos = 0;


            if (arrRecvBuffer[0] == 'W')
            {
                #region Header ok.


                #region Line 1.
                // 전송 데이터 Header	1 byte(BIN)	'W'
                strWord = BitConverter.ToUInt16(arrRecvBuffer, 7);

                // 전송 데이터 SumChk	1 byte(BIN)	SUM Check
                btSumChk = CHECKSUM.GetBccSum(arrRecvBuffer, 2, nRecvCurSize - 4);

                // A mismatched sum gives -254 with nResult = 1, so the caller resends instead of
                // waiting for more bytes.
                if ((arrRecvBuffer[nRecvCurSize - 2] & 0xff) == btSumChk)
                {
                    // [230, CL-5000J] [Card] 배합표[Mat] 정보 업로드 패킷 [CL-5000J]
                    nCommState = 1;  // 일단, 첫 번째 패킷이니까...

                    if (arrRecvBuffer[1] == 'M') // Card Ok.
                    {
                        // The record number is a uint32 at offset 10. Convert.ToUInt16 throws
                        // OverflowException when the number is above 65535.
                        dwRecvdNo = BitConverter.ToUInt32(arrRecvBuffer, 10);

                        resultData.nNo = Convert.ToUInt16(dwRecvdNo);

                        // 전송 데이터 Name	400 byte(UNICOD)	과자류
                        nKgPos = 400;
                        tempBuffer = new byte[nKgPos];
                        nOffset = 14;
                        // Takes up to 400 name bytes from offset 14. This is clamped to the buffer
                        // length, so a short buffer leaves the rest as zeros instead of throwing.
                        int nCopySize = Math.Min(nKgPos, Math.Max(0, arrRecvBuffer.Length - nOffset));
                        System.Array.Copy(arrRecvBuffer, nOffset, tempBuffer, 0, nCopySize);
                        resultData.strName = GaltaVia.Language.GetUnicodStringOfBuffer(tempBuffer, nLanguage, -1).Trim('\0');


                        // nNo 0 marks an empty slot and 0xFFFF marks another terminal case.
                        if (resultData.nNo == 0)
                        {
                            nCommState = -99;
                        }
                        else if (resultData.nNo == 0xffff)
                        {
                            nCommState = -95;
                        }
                    }
                }
                else // CheckSum error.
                {
                    nCommState = -254;  // 재전송
                    nResult = 1;

                    // ※ 참고 ('09.11.24)
                    //
                    //  정상으로 수행이 끝나지 않고 마지막 패킷을 전송전에 에러가 발생하여 패킷이
                    //  짤린 경우에 대한 보완사항 : ex) CL-5000J에서의 1개 재료(데이타1~4)를 텍스트에디터로 읽었을 때
                    //      데이타2(QUOTE) 부분이 짤려서 400byte만 전송되었을 때, 에러 발생한다.
                }

                #endregion

                #endregion

            }
            else // Header error.
            {
                #region Failed.


                // 수신 데이타 코드	2 byte(BIN)	CL-5000J	COM_MAT	0x194
                strWord = BitConverter.ToUInt16(arrRecvBuffer, 7);
                // With a 16-bit length of 5 at offset 7, the control byte at 14 is returned
                // negated; otherwise the result is -84. Unlike the download path there is no
                // remapping of 153, 149 or 254 here.
                nCommState = (strWord == 0x0005 ? -arrRecvBuffer[14] : -84); // arrRecvBuffer[14] 값은 ACK(06), NAK(15), ENQ(05)등이 있음
                resultData.nNo = 0;
                nResult = 1;


                #endregion
            }

            return resultData;
        }



        /// <summary>
        /// 지정된 xxxx에서 1건 정보의 수신 처리	 시작<p>
        /// -- CL-5000J ('10.01.26.)
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btNowBuffer"></param>
        /// <param name="nNowSize"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
        public IData Interprete4DeleteOne(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Ingredient Data = new GaltaVia.Data.Structure.Ingredient();

            #region Line 1.

            if (btNowBuffer == null || nNowSize == 0) // 장비를 꺼놓은 경우에 버퍼가 NULL이 되는 주요 원인이 된다.
            {
                nCommState = -97;
                Data.nNo = 0;

                return Data;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return Data;
            }



            byte btSumChk;

            byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            if ((arrRecvBuffer[0] == 'G') && (arrRecvBuffer[1] == 'M'))
            {
                #region Success.

                btSumChk = CHECKSUM.GetBccSum(arrRecvBuffer, 2, nRecvCurSize - 4);
                if ((arrRecvBuffer[nRecvCurSize - 2] & 0xff) == btSumChk)
                {
                    nCommState = 1;
                    Data.nNo = 1;
                }
                else
                {
                    nCommState = -254;
                    Data.nNo = 0;
                    nResult = 1;
                }

                #endregion
            }
            else
            {
                #region Failed.

                ushort nPacketSize = BitConverter.ToUInt16(arrRecvBuffer, 7);
                int btCtrl = (nPacketSize == 5 ? arrRecvBuffer[14] : -84);

                switch (btCtrl)
                {
                    case 153:
                        nCommState = -89;
                        break;

                    case 149:
                        nCommState = -95;
                        break;

                    default:
                        nCommState = (btCtrl == 254 ? -254 : btCtrl);
                        break;
                }

                Data.nNo = 0;
                nResult = 1;

                #endregion
            }

            #endregion

            // 쓸데없는 라인이 없다.

            return Data;
        }


        #endregion




        /// <summary>
        /// Ulta에서는 RecvPacket의 결과가 true이면, 다음 데이터인 body를 처리하는 동작으로 처리되는 듯...
        /// </summary>
        /// <param name="btRecvBuffer"></param>
        /// <param name="nRecvSize"></param>
        /// <returns></returns>
        int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nResult = 8; // invalid packet : 8
            int nRecvCurSize = 0;
            int nRecvExpectSize = 0;
            int nWorkType = 0;
            byte[] arrRecvBuffer = null;
            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Client)scaleConnect).WorkType;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Port)scaleConnect).WorkType;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }


            #region merge packet.

            // A chunk that would not fit after the bytes already held, or whose size is beyond its
            // own array, clears the whole buffer state. Partial data is dropped instead of written
            // out of bounds.
            if (nRecvSize > 0 &&
                (btRecvBuffer == null || arrRecvBuffer == null ||
                 nRecvSize > btRecvBuffer.Length || nRecvCurSize < 0 ||
                 nRecvSize > arrRecvBuffer.Length - nRecvCurSize))
            {
                ResetRecvBuffer(scaleConnect, arrRecvBuffer);
                return nResult; // invalid packet
            }

            // While bytes are pending, the chunk is appended. When nothing is pending, the buffer
            // is cleared first so leftovers from an earlier packet cannot leak into checks at
            // fixed offsets.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                System.Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                System.Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else
            {
                return nResult; // invalid packet
            }
            if (scaleConnect.GetKind() == 1)
            {
                ((Client)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            #endregion


            #region verify incomming packet.

            // The expected size is worked out once, only after more than 10 bytes are in and while
            // no size has been set yet. Until then nRecvExpectSize stays 0 and the packet counts
            // as incomplete.
            if (nRecvExpectSize == 0)
            {
                // 패킷의 헤더 검사////
                // 헤더 + 명령  + 데이터   SumCheck + END
                //  W    Ms  Data1  Mode   Code  N   :    :

                // 최소 8byte 는 받아야 Transfer Size + 2 값을 읽을 수 있다.
                if (nRecvCurSize > 10)
                {
                    // For the upload-family work types (2000 to 2002), replies must start with 'W'
                    // or 'N'. For every other job they must start with 'G' or 'N'.
                    if (nWorkType == 2000 ||
                        nWorkType == 2001 ||
                        nWorkType == 2002)
                    {
                        if ((arrRecvBuffer[0] != 'W') &&
                            (arrRecvBuffer[0] != 'N'))
                        {
                            if (scaleConnect.GetKind() == 1)
                            {
                                System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                                ((Client)scaleConnect).m_nRecvCurSize = 0;
                                ((Client)scaleConnect).m_nRecvExpectSize = 0;
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {
                                System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                                ((Port)scaleConnect).m_nRecvCurSize = 0;
                                ((Port)scaleConnect).m_nRecvExpectSize = 0;
                            }

                            return 0; // invalid packet
                        }
                    }
                    else
                    {
                        if ((arrRecvBuffer[0] != 'G') &&
                            (arrRecvBuffer[0] != 'N'))
                        {
                            if (scaleConnect.GetKind() == 1)
                            {
                                System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                                ((Client)scaleConnect).m_nRecvCurSize = 0;
                                ((Client)scaleConnect).m_nRecvExpectSize = 0;
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {
                                System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                                ((Port)scaleConnect).m_nRecvCurSize = 0;
                                ((Port)scaleConnect).m_nRecvExpectSize = 0;
                            }

                            return 0; // invalid packet
                        }
                    }

                    int DATA_EQ = 3;    // "PMS" 3개
                    ushort nTransferSize = 0;

                    // The transfer size is the little-endian uint16 at offset 7.
                    nTransferSize = BitConverter.ToUInt16(arrRecvBuffer, 7);
                    if ((nWorkType == 2000 || nWorkType == 2001 || nWorkType == 2002))
                    {
                        // An 'RM' reply counts as complete at 404 bytes only if its size field is
                        // above 404; otherwise the bytes already held become the expected size, and
                        // the packet counts as complete at once.
                        if ((arrRecvBuffer[0] == 0x52) && (arrRecvBuffer[1] == 0x4d))
                        {
                            //[read 동작시]
                            //결과응답시 배합표 정보 사이즈 초과시 CL-5000J 가 전송하는 패킷길이는 404 bytes이고 
                            //또한 배합표 정보 사이즈 이하라면 비정상패킷으로 간주한다.
                            if (nTransferSize > 404)
                            {
                                // Mat 전송 data 갯수는 1개 이므로 패킷 크기는   3 + 4 + 400 + 3 이다.
                                // 그리고 PMS 관련 3개의 byte 는 추가로 받아줘야함.
                                nRecvExpectSize = 404;
                            }
                            else
                            {
                                nRecvExpectSize = nRecvCurSize; // invalid packet
                            }
                        }
                        else
                        {
                            //[write 동작시]
                            //전송시 배합표 정보 사이즈 보다 작을 시 CL-5000J 가 전송하는 패킷길이는 그대로 받아들이고
                            //또한 배합표 정보 사이즈 이상이라면 CL-5000J 는 사이즈 제한 외의 데이터는 그대로 방치한다.
                            nRecvExpectSize = nTransferSize + 10 + DATA_EQ;
                        }
                    }
                    else
                    {
                        // Expected total = transfer size + 10 framing bytes + 3 extra bytes. For
                        // example, a size byte of 5 means 18 bytes.
                        nRecvExpectSize = nTransferSize + 10 + DATA_EQ;
                    }

                    if (scaleConnect.GetKind() == 1)
                    {
                        ((Client)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                    }
                    else if (scaleConnect.GetKind() == 2)
                    {
                        ((Port)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                    }
                }

            }
            #endregion


            #region Finished ?

            // Completion needs a positive expected size, so a packet whose size was never set is
            // never reported valid.
            if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0)
            {
                nResult = 1; // valid packet
            }
            #endregion

            return nResult;
        }

        /// <summary>
        /// Clears the data and both counters, so the next chunk is treated as the start of a new
        /// packet.
        /// </summary>
        private void ResetRecvBuffer(IConnect scaleConnect, byte[] arrRecvBuffer)
        {
            if (arrRecvBuffer != null)
            {
                System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
            }
            if (scaleConnect.GetKind() == 1)
            {
                ((Client)scaleConnect).m_nRecvCurSize = 0;
                ((Client)scaleConnect).m_nRecvExpectSize = 0;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((Port)scaleConnect).m_nRecvCurSize = 0;
                ((Port)scaleConnect).m_nRecvExpectSize = 0;
            }
        }

    }
}
