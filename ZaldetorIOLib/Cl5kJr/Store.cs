/*
 * Builds and parses the byte packets that exchange one kind of user record (a number plus name,
 * telephone and description text fields) with a scale over a Client (kind 1) or Port (kind 2)
 * connection. MakePacket and RecvPacket pick the packet by the connection's WorkType: 1000 writes
 * a record, 2002 reads the next record and 5000 deletes one. Every received chunk goes first
 * through CheckRecvPacket, which gathers it into the connection's own receive buffer and size
 * counters and signals when a whole reply is present. Because that progress lives on the
 * connection, the chunks of one reply must arrive through repeated calls with the same connection.
 * Results come back through ref integers: nResult for packet status and nCommState for the scale's
 * state or error.
 */
using System;
using System.Text;

using GaltaVia.Data;
using GaltaVia.Data.Structure;

using Zaldetor;
using Zaldetor.Serial;
using Zaldetor.Ethernet;
using GaltaVia;

using StoreData = GaltaVia.Data.Structure.Store;

namespace Cl5kJr
{
    /// <summary>
    /// Holds no receive state of its own; every partial-packet counter lives on the connection
    /// passed in, so one instance can serve several connections.
    /// </summary>
    class Store
    {
        private int UserLevel;

        /// <summary>
        /// Byte widths used with BitConverter: 2 for the user level and data length fields, 4 for
        /// the reserved block and the record number.
        /// </summary>
        private const int m_nSizeOfByte = 1;
        private const int m_nSizeOfUInt16 = 2;
        private const int m_nSizeOfUInt32 = 4;

        #region 생성자
        public Store(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }
        #endregion

        #region [Packet]
        #region make packet

        /// <summary>
        /// Reads WorkType from the connection, casting to Client for kind 1 and to Port for kind 2.
        /// Any other kind leaves it 0, and the method returns null without touching nResult.
        /// WorkType 1000 builds a write packet and 5000 a delete packet. 2002 builds a read request
        /// after setting the record number from the connection's multi-send counter.
        /// </summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrBuffer = null;
            int nWorkType = 0;			// send data type
            #region workTime 추츨
            if (scaleConnect.GetKind() == 1)
                nWorkType = (scaleConnect as Client).WorkType;
            else if (scaleConnect.GetKind() == 2)
                nWorkType = (scaleConnect as Port).WorkType;
            if (nWorkType == 0)
                return null;
            #endregion

            switch (nWorkType)
            {
                #region
                case 1000:
                    arrBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2002:
                    // Must run before Make4Upload, because it overwrites sendData's nNo, which
                    // Make4Upload places at offsets 10-13.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    arrBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 5000:
                    arrBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                #endregion
            }

            // Null here means either WorkType 0 or a WorkType not handled above; in both cases
            // nResult keeps the caller's value.
            return arrBuffer;
        }

        #endregion

        #region interprete packet

        /// <summary>
        /// Dispatches on the same WorkType values as MakePacket. The interpreter merges the chunk
        /// into the connection's receive buffer, so nResult other than 1 means the reply is still
        /// incomplete (8) or was discarded (0).
        /// </summary>
        public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData rvBuffer = null;
            int nWorkTime = 0;

            #region workTime 추츨
            if (scaleConnect.GetKind() == 1)
                nWorkTime = (scaleConnect as Client).WorkType;
            else if (scaleConnect.GetKind() == 2)
                nWorkTime = (scaleConnect as Port).WorkType;
            if (nWorkTime == 0)
                return null;
            #endregion

            switch (nWorkTime)
            {
                #region
                case 1000:
                    rvBuffer = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2002:
                    rvBuffer = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Runs whether or not the reply was complete. An incomplete reply leaves
                    // nCommState as passed in, and that value is still remapped here.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case 5000:
                    rvBuffer = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                #endregion
            }

            return rvBuffer;
        }

        #endregion
        #endregion

        #region etc

        /// <summary>
        /// Sets the request number to one past the connection's CountOnMultiSend: a count of 0 asks
        /// for number 1, a count of 4 asks for number 5. The ushort cast wraps, so a count of 65535
        /// gives 0. A connection of another kind leaves the count 0 and so requests number 1.
        /// sendData must be a StoreData, or the `as` cast yields null and the assignment throws.
        /// </summary>
        private void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nCountOfMultiSend = 0;

            if (scaleConnect.GetKind() == 1)
                nCountOfMultiSend = (scaleConnect as Client).CountOnMultiSend;
            else if (scaleConnect.GetKind() == 2)
                nCountOfMultiSend = (scaleConnect as Port).CountOnMultiSend;

            (sendData as StoreData).nNo = (ushort)(nCountOfMultiSend + 1);
        }

        /// <summary>
        /// Maps -99 (the record read had number 0) to 1, and 1 (a record with another number) to
        /// -101. Every other state, including -95 for the 0xFFFF number and the error states, is
        /// returned unchanged.
        /// </summary>
        private int ChangeStateForUploadAll(int nCommState)
        {
            int rvCommState = nCommState;

            switch (nCommState)
            {
                #region
                case -99:
                    rvCommState = 1;
                    break;
                case 1:
                    rvCommState = -101;
                    break;
                #endregion
            }

            return rvCommState;
        }

        #endregion

        #region [Low level packet functions make or interpret]
        #region ※ make packet ※

        #region Download packet (make)
        /// <summary>
        /// caller : Make
        /// _comment_
        /// Make Download Store packet
        /// </summary>
        /// <param name="nLanguage">language of scale(comport, ethernet)</param>
        /// <param name="scaleConnect">inforamtion of scale(comport, ethernet)</param>
        /// <param name="sendData">data for sending</param>
        /// <param name="nResult">out parameter for return value</param>
        /// <returns>null is failed</returns>
        public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds a fixed 143-byte write packet in a 4096-byte scratch buffer and returns a
            // copy of the used part. Zero-based layout: 'W' 0, 'S' 1, zero reserved bytes 2-5, ','
            // 6, level 7-8, ':' 9, number 10-13, name 14-39, telephone 40-59, description 60-139,
            // ':' 140, check byte 141, CR 142. A record number of 0 returns null with nResult
            // -1003. Otherwise nResult is 1.
            byte[] btSendBuffer = null;
            byte[] arrTemp = null;
            byte[] arrSendBuffer = new byte[4096];
            uint nNo = 0;
            int nSize = 0;
            int nOffset = 0;

            //sendData는 무조건 entity(전체구조체)
            StoreData store = (StoreData)sendData;
            // Copied into a uint so the number field is always four bytes wide, written lowest
            // byte first on little-endian hosts, as BitConverter uses host order.
            nNo = store.nNo;

            #region validity of parameter of function
            //sendData는 무조건 entity(전체구조체)
            if (store.nNo < 1)
            {
                // The number is unsigned here, so the test rejects only 0, before any bytes are
                // built.
                nResult = -1003;
                return btSendBuffer;
            }

            #endregion

            #region ZALDETOR PROTOCOL [Write User Data Command]
            //--------------------------------------------------------------
            //Column  Description
            //1" W" - 1 BYTE Command ID
            //2" S" - 1 BYTE User Data Type
            //3:0x00 - 4 BYTES Reserved 
            //7 0x2C Data Comma 
            //8 0x82 User Level 
            //9 : - 1 BYTE colon 
            //10 User Data Number - LSB first in byte order(4 BYTE)
            //14 Name 26 8-Bit binary Ended by 0x00, Zero Fill 
            //40 Tel. Number 20 8-Bit binary Ended by 0x00, Zero Fill 
            //60 Description 80 8-Bit binary Ended by 0x00, Zero Fill 
            //140 :
            //141 B.C.C 2 Hex ASCII 
            //143 CR(Carriage Return)
            //--------------------------------------------------------------
            #endregion

            #region make ZALDETOR packet

            // zaldetor protokol cmd      'W'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes('W'), 0, arrSendBuffer, nSize, sizeof(byte));
            // BitConverter.GetBytes(char) yields two bytes. Copying only the first takes the low
            // byte on little-endian hosts, which is the ASCII code for these command and separator
            // characters.
            nSize = nSize + sizeof(byte);

            // zaldetor protokol type      'S'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes('S'), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // zaldetor protokol reserved  4byte
            uint sReserved = 0x00;
            nOffset = m_nSizeOfUInt32;
            // Four zero bytes fill offsets 2-5. The scratch buffer is already zero, so this keeps
            // the offset count explicit.
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(sReserved), 0, arrSendBuffer, nSize, nOffset);
            nSize = nSize + nOffset;

            // zaldetor protokol split     ','
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(','), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // zaldetor protokol user level
            System.UInt16 usLevel = 130;
            // The fixed level 130 (0x82) is written as two bytes, 0x82 then 0x00 on little-endian
            // hosts, which places the colon at offset 9 and the number at 10.
            nOffset = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(usLevel), 0, arrSendBuffer, nSize, nOffset);
            nSize = nSize + nOffset;

            // zaldetor protokol ':'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // zaldetor protokol number      "SIZE_NO 4BYTE"							// 4 byte
            nOffset = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(nNo), 0, arrSendBuffer, nSize, nOffset);
            nSize = nSize + nOffset;

            // arrTemp is still null at this point. The same clear-and-drop block is repeated
            // before each text field, so every field starts from a fresh encoding.
            if (arrTemp != null)
            {
                System.Array.Clear(arrTemp, 0, arrTemp.Length);
                arrTemp = null;
            }

            // zaldetor protokol name
            nOffset = 26;
            // Text fields have a fixed width. An encoding of at least 26 bytes keeps 25 bytes plus
            // a 0 terminator; for example, 30 bytes keep bytes 0-24 and byte 25 becomes 0. A
            // shorter encoding is copied whole and followed by 0, and the rest of the field stays
            // zero because the scratch buffer is new. A null name leaves all 26 bytes zero.
            if (store.strName != null)
            {
                arrTemp = Language.GetBufferAsCodePage(store.strName, nLanguage);
                if (arrTemp.Length >= nOffset)
                {
                    // The terminator is written into arrTemp itself before the copy, so the
                    // field's last byte is 0 whenever the text fills it.
                    arrTemp[nOffset - 1] = 0x00;
                    System.Buffer.BlockCopy(arrTemp, 0, arrSendBuffer, nSize, nOffset);
                }
                else
                {
                    System.Buffer.BlockCopy(arrTemp, 0, arrSendBuffer, nSize, arrTemp.Length);
                    arrSendBuffer[nSize + arrTemp.Length] = 0x00;
                }
            }
            // Advances by the full field width whether or not a name was written, which keeps the
            // telephone field at offset 40.
            nSize = nSize + nOffset;

            // Zeroes and drops the name encoding so the next field gets its own array from
            // Language.GetBufferAsCodePage.
            if (arrTemp != null)
            {
                System.Array.Clear(arrTemp, 0, arrTemp.Length);
                arrTemp = null;
            }

            // zaldetor protokol tel
            nOffset = 20;
            // Same rule as the name with width 20: at most 19 encoded bytes are kept, then 0, at
            // offsets 40-59.
            if (store.strTel != null)
            {
                arrTemp = Language.GetBufferAsCodePage(store.strTel, nLanguage);
                if (arrTemp.Length >= nOffset)
                {
                    arrTemp[nOffset - 1] = 0x00;
                    System.Buffer.BlockCopy(arrTemp, 0, arrSendBuffer, nSize, nOffset);
                }
                else
                {
                    System.Buffer.BlockCopy(arrTemp, 0, arrSendBuffer, nSize, arrTemp.Length);
                    arrSendBuffer[nSize + arrTemp.Length] = 0x00;
                }
            }
            // Telephone ends at offset 59, so the description starts at 60 even when strTel is
            // null.
            nSize = nSize + nOffset;

            if (arrTemp != null)
            {
                System.Array.Clear(arrTemp, 0, arrTemp.Length);
                arrTemp = null;
            }

            // zaldetor protokol description
            nOffset = 80;
            // Width 80: at most 79 encoded bytes are kept, then 0, at offsets 60-139, which puts
            // the closing colon at 140.
            if (store.strDescription != null)
            {
                arrTemp = Language.GetBufferAsCodePage(store.strDescription, nLanguage);
                if (arrTemp.Length >= nOffset)
                {
                    arrTemp[nOffset - 1] = 0x00;
                    System.Buffer.BlockCopy(arrTemp, 0, arrSendBuffer, nSize, nOffset);
                }
                else
                {
                    System.Buffer.BlockCopy(arrTemp, 0, arrSendBuffer, nSize, arrTemp.Length);
                    arrSendBuffer[nSize + arrTemp.Length] = 0x00;
                }
            }
            nSize = nSize + nOffset;

            // zaldetor protokol ':'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // nSize is 141 here, so CHECKSUM.GetBccSum is given start 2 and 141. Its result is
            // written at offset 141, right after the colon.
            int nCountSum = nSize;
            arrSendBuffer[nSize] = CHECKSUM.GetBccSum(arrSendBuffer, 2, nCountSum);
            // CR (13) follows at offset 142, giving a total length of 143.
            nSize = nSize + sizeof(byte);

            // zaldetor protokol CR
            arrSendBuffer[nSize] = 13;
            nSize = nSize + sizeof(byte);

            #endregion
            //--

            #region Maked Packet

            if (btSendBuffer == null)
            {
                btSendBuffer = new byte[nSize];
            }

            // Only the nSize used bytes leave the method; the 4096-byte scratch buffer stays
            // local.
            System.Buffer.BlockCopy(arrSendBuffer, 0, btSendBuffer, 0, nSize);

            #endregion
            //--

            nResult = 1;

            return btSendBuffer;
        }
        #endregion

        #region upload packet (make)
        /// <summary>
        /// Builds a 17-byte read request for store.nNo: 'R' 0, 'S' 1, zero reserved bytes 2-5, ','
        /// 6, data length 4 at 7-8, ':' 9, number 10-13, ':' 14, check byte 15, CR 16. The number
        /// is not validated here; MakePacket sets it just before through SetNextUploadNo. The
        /// copied array always has 17 bytes, so the length test at the end sets nResult to 1.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;
            byte[] arrSendBuffer = new byte[4096];
            int nOffset = 0;
            int nSize = 0;

            //sendData는 무조건 entity(전체구조체)
            StoreData store = (StoreData)sendData;

            #region ZALDETOR PROTOCOL [Upload User Data Command]
            //--------------------------------------------------------------
            //Column  Description
            //1" R" - 1 BYTE Command ID
            //2" S" - 1 BYTE User Data Type
            //3:0x00 - 4 BYTES Reserved 
            //7 0x2C Data Comma 
            //8 0x04 Byte length (LSD first in byte order) 
            //10 : colon 
            //11 User Data Number - LSB first in byte order(4 BYTE)
            //15 : 1 BYTE colon 
            //16 B.C.C 2 Hex ASCII 
            //18 CR (Carriage Return) 
            //--------------------------------------------------------------
            #endregion

            #region make ZALDETOR packet

            // zaldetor protokol cmd      'R'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes('R'), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // zaldetor protokol type      'S'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes('S'), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // zaldetor protokol reserved  4byte
            uint sReserved = 0x00;
            nOffset = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(sReserved), 0, arrSendBuffer, nSize, nOffset);
            nSize = nSize + nOffset;

            // zaldetor protokol split     ','
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(','), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // zaldetor protokol data length code
            System.UInt16 usDataLength = 4;
            nOffset = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(usDataLength), 0, arrSendBuffer, nSize, nOffset);
            nSize = nSize + nOffset;

            //zaldetor protokol ':'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // zaldetor protokol number      "SIZE_NO 4BYTE"					// 4 byte
            uint sNo = store.nNo;
            nOffset = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(sNo), 0, arrSendBuffer, nSize, nOffset);
            nSize = nSize + nOffset;

            // zaldetor protokol ':'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // nSize is 15 here, so nCountSum becomes 13. GetBccSum is given start 2 and 13, and
            // its byte is stored at offset 15.
            int nCountSum = nSize;
            nCountSum = nCountSum - 2;
            arrSendBuffer[nSize] = CHECKSUM.GetBccSum(arrSendBuffer, 2, nCountSum);
            nSize = nSize + sizeof(byte);

            // zaldetor protokol CR
            arrSendBuffer[nSize] = 13;
            nSize = nSize + sizeof(byte);

            if (btSendBuffer == null)
            {
                btSendBuffer = new byte[nSize];
            }

            // Copies the 17 used bytes out of the scratch buffer.
            System.Buffer.BlockCopy(arrSendBuffer, 0, btSendBuffer, 0, nSize);
            //--
            if (btSendBuffer.Length != 0)
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
            }

            #endregion
            //--

            return btSendBuffer;
        }
        #endregion

        #region delete one packet (make)
        /// <summary>
        /// caller : Make
        /// _comment_
        /// Make Delete one Store packet
        /// </summary>
        /// <param name="nLanguage">language of scale(comport, ethernet)</param>
        /// <param name="scaleConnect">inforamtion of scale(comport, ethernet)</param>
        /// <param name="sendData">data for sending</param>
        /// <param name="nResult">out parameter for return value</param>
        /// <returns>packet of array type, null is failed</returns>
        public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds a 17-byte delete packet with the read request's layout but command byte 'W':
            // zero reserved bytes 2-5, ',' 6, length 4 at 7-8, ':' 9, number 10-13, ':' 14, check
            // byte 15, CR 16. Record number 0 returns null with nResult -1003. Otherwise nResult
            // is 1.
            byte[] btSendBuffer = null;
            byte[] arrSendBuffer = new byte[4096];
            int nSize = 0;
            int nOffset = 0;

            //sendData는 무조건 entity(전체구조체)
            StoreData store = (StoreData)sendData;
            #region validity of parameter of function
            //sendData는 무조건 entity(전체구조체)
            if (store.nNo < 1)
            {
                nResult = -1003;
                return btSendBuffer;
            }

            #endregion

            // Widened to uint so BitConverter writes four bytes for the number at offsets 10-13.
            uint nNo = store.nNo;

            #region ZALDETOR PROTOCOL [Write User Data Command]
            //--------------------------------------------------------------
            //Column  Description
            //1" W" - 1 BYTE Command ID
            //2" S" - 1 BYTE User Data Type
            //3:0x00 - 4 BYTES Reserved 
            //7 0x2C Data Comma
            //8 0x04 Byte length (LSD first in byte order) 
            //10 : colon 
            //11 User Data Number - LSB first in byte order(4 BYTE)
            //15 : 1 BYTE colon 
            //16 B.C.C 2 Hex ASCII 
            //18 CR (Carriage Return) 
            //--------------------------------------------------------------
            #endregion

            #region make ZALDETOR packet

            // zaldetor protokol cmd      'W'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes('W'), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // zaldetor protokol type      'S'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes('S'), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // zaldetor protokol reserved  4byte
            uint sReserved = 0x00;
            nOffset = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(sReserved), 0, arrSendBuffer, nSize, nOffset);
            nSize = nSize + nOffset;

            // zaldetor protokol split     ','
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(','), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // zaldetor protokol data length code
            System.UInt16 usDataLength = 4;
            nOffset = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(usDataLength), 0, arrSendBuffer, nSize, nOffset);
            nSize = nSize + nOffset;

            // zaldetor protokol ':'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // zaldetor protokol number      "SIZE_NO 4BYTE"					// 4 byte
            nOffset = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(nNo), 0, arrSendBuffer, nSize, nOffset);
            nSize = nSize + nOffset;

            // zaldetor protokol ':'
            System.Buffer.BlockCopy(System.BitConverter.GetBytes(':'), 0, arrSendBuffer, nSize, sizeof(byte));
            nSize = nSize + sizeof(byte);

            // nSize is 15 here, so GetBccSum is given start 2 and 15, and the result is written at
            // offset 15.
            int nCountSum = nSize;		// for base point
            arrSendBuffer[nSize] = CHECKSUM.GetBccSum(arrSendBuffer, 2, nCountSum);
            nSize = nSize + sizeof(byte);

            // zaldetor protokol CR
            arrSendBuffer[nSize] = 13;
            nSize = nSize + sizeof(byte);

            #endregion
            //--

            #region Maked Packet

            if (btSendBuffer == null)
            {
                btSendBuffer = new byte[nSize];
            }

            // Returns exactly the 17 used bytes.
            System.Buffer.BlockCopy(arrSendBuffer, 0, btSendBuffer, 0, nSize);

            #endregion

            nResult = 1;

            return btSendBuffer;
        }
        #endregion
        #endregion

        #region ※ Interpreter packet ※


        #region make downlaod packet (Pase)
        /// <summary>
        /// caller : Recv
        /// _comment_
        /// Interpreter Download packet from scales.
        /// </summary>
        /// <param name="nLanguage">language of scale(comport, ethernet)</param>
        /// <param name="btNowBuffer">packet of reading(byte array)</param>
        /// <param name="nNowSize">length of packet(byte array)</param>
        /// <param name="scaleConnect">inforamtion of scale(comport, ethernet)</param>
        /// <param name="nResult">out parameter for return value</param>
        /// <param name="nCommState">out parameter for return value(state of scale)</param>
        /// <returns>type of IData</returns>
        public IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Turns the scale's reply to a write packet into a new StoreData whose nNo acts as a
            // success flag. It is 1 when a 'G','S' reply matches its check byte, and 0 when
            // parsing finds a failure. The reason is placed in nCommState. Every parsed path
            // leaves nResult at 1, so the caller knows the reply was complete.
            StoreData store = new StoreData();
            byte bcc = 0;
            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            // An empty chunk sets state -97 and returns before CheckRecvPacket, so nResult and the
            // connection's receive buffer are untouched.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                store.nNo = 0;
                return store;
            }

            #region checking of packet
            // Merges this chunk into the connection's buffer. A result other than 1 (0 discarded,
            // 8 incomplete) returns the fresh StoreData, with nResult carrying that code and
            // nCommState unchanged.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (1 != nResult)
            {
                System.Diagnostics.Debug.WriteLine("packet count:{0}", (scaleConnect as ScaleDevice).m_nRecvCurSize);
                return store;
            }
            #endregion

            #region paser of packet

            // Parsing reads the accumulated buffer and size held on the connection, not
            // btNowBuffer, because the reply may have arrived in several chunks.
            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = (scaleConnect as Client).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = (scaleConnect as Port).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Port).m_arrRecvBuffer;
            }

            //normal
            if ((btRecvBuffer[0] == (byte)'G') && (btRecvBuffer[1] == (byte)'S'))
            {
                // The check byte sits just before the trailing CR, at nRecvSize-2. It is compared
                // with GetBccSum from offset 2 with nRecvSize-4; for a 17-byte reply, 13 is passed
                // and byte 15 is compared.
                bcc = CHECKSUM.GetBccSum(btRecvBuffer, 2, nRecvSize - 4);
                if ((btRecvBuffer[nRecvSize - 2] & 0xff) == bcc)
                {
                    nCommState = 1;
                    store.nNo = 1;
                }
                else
                {
                    // A mismatch still counts as a complete reply, so nResult is 1 and state -254
                    // reports the mismatch.
                    nCommState = -254;
                    store.nNo = 0;
                    nResult = 1;
                }
            }
            else
            {	//error
                int nErrorCode;
                // An error reply carries a 16-bit result code at offsets 7-8. Code 5 means the
                // scale's error number is the byte at offset 14. Any other code yields -84.
                switch (System.BitConverter.ToUInt16(btRecvBuffer, 7))
                {
                    #region 
                    case 5:
                        nErrorCode = (int)btRecvBuffer[14];
                        break;
                    default:
                        nErrorCode = -84;
                        break;
                    #endregion
                }

                // Error numbers 153, 149 and 254 become -89, -95 and -254. Anything else,
                // including -84, passes through unchanged, so other scale error numbers come back
                // as positive states from 0 to 255.
                switch (nErrorCode)
                {
                    #region
                    case 153:
                        nCommState = -89;
                        break;
                    case 149:
                        nCommState = -95;
                        break;
                    case 254:
                        nCommState = -254;
                        break;
                    default:
                        nCommState = nErrorCode;
                        break;
                    #endregion
                }
                store.nNo = 0;
                nResult = 1;
            }
            #endregion

            return store;
        }
        #endregion

        #region make upload packet (Pase)

        /// <summary>
        /// Parses the reply to a read request into the StoreData held as the first item of the
        /// connection's BackupSendData. The returned object is that stored instance, updated in
        /// place. A 'W' reply with a matching check byte has its number and three text fields read;
        /// any other first byte is handled as an error reply. When CheckRecvPacket does not report
        /// a complete packet, null is returned and nCommState is left unchanged.
        /// </summary>
        public IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData rvBuffer = null;

            StoreData store = null;
            byte[] buffer = null;
            byte bcc;
            uint sNo;
            int nRecvSize = 0;
            byte[] btRecvBuffer = null;
            ushort usResultCode;

            #region checking of packet
            //to validity checking.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (1 != nResult)
            {
                return store;
            }
            #endregion

            #region parser of packet
            // Uses the connection's accumulated bytes, which may span several chunks, together
            // with the request data kept when the packet was sent.
            btRecvBuffer = null;
            nRecvSize = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = (scaleConnect as Client).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Client).m_arrRecvBuffer;
                rvBuffer = (scaleConnect as Client).BackupSendData.arrData[0];
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = (scaleConnect as Port).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Port).m_arrRecvBuffer;
                rvBuffer = (scaleConnect as Port).BackupSendData.arrData[0];
            }

            // The kept item must be a StoreData for this cast to succeed.
            store = (StoreData)rvBuffer;
            //--
            int nOffset = 0;		//cur point

            if (btRecvBuffer[0] == 'W') 
            {
                usResultCode = System.BitConverter.ToUInt16(btRecvBuffer, 7);
                bcc = CHECKSUM.GetBccSum(btRecvBuffer, 2, nRecvSize - 4);
                // Same check-byte position as the other parsers: compares the byte before CR with
                // GetBccSum from offset 2 over nRecvSize-4.
                if ((btRecvBuffer[nRecvSize - 2] & 0xff) == bcc) 
                {
                    nCommState = 1;
                    // Fields are read only for a 'W','S' reply, and only when the receive array is
                    // at least 140 bytes long, which covers offsets 0-139 read below. Otherwise
                    // the state stays 1 and the kept record keeps its previous values.
                    if (btRecvBuffer[1] == 'S' && btRecvBuffer.Length >= 14 + 26 + 20 + 80) 
                    {
                        // The number is read as four bytes at offsets 10-13. Convert.ToUInt16
                        // throws OverflowException for values above 65535.
                        sNo = System.BitConverter.ToUInt32(btRecvBuffer, 10);

                        store.nNo = System.Convert.ToUInt16(sNo);
                        // Offsets mirror the write packet: name 14-39, telephone 40-59,
                        // description 60-139. Each field is decoded for nLanguage, and zero
                        // characters are trimmed from both ends, so an all-zero field becomes an
                        // empty string.
                        nOffset = 14;

                        buffer = new byte[26];
                        System.Array.Copy(btRecvBuffer, nOffset, buffer, 0, 26);
                        store.strName = Language.GetUnicodStringOfBuffer(buffer, nLanguage).Trim('\0');
                        nOffset = nOffset + 26;

                        buffer = new byte[20];
                        System.Array.Copy(btRecvBuffer, nOffset, buffer, 0, 20); 
                        store.strTel = Language.GetUnicodStringOfBuffer(buffer, nLanguage).Trim('\0');
                        nOffset = nOffset + 20;

                        buffer = new byte[80];
                        System.Array.Copy(btRecvBuffer, nOffset, buffer, 0, 80); 
                        store.strDescription = Language.GetUnicodStringOfBuffer(buffer, nLanguage).Trim('\0');
                        nOffset = nOffset + 80;

                        // Number 0 gives -99 and 0xFFFF gives -95.
                        if (store.nNo == 0)
                        {		//not establishment user name
                            nCommState = -99;
                        }
                        else if (store.nNo == 0xFFFF)
                        {	//status => end packet
                            nCommState = -95;
                        }
                    }
                    // Any state other than the two markers is set back to 1. RecvPacket later
                    // turns that 1 into -101, and -99 into 1.
                    if (nCommState != -99 && nCommState != -95)
                        nCommState = 1;
                }
                else 
                {		//error
                    // On a check-byte mismatch the kept record is left as it was, and state -254
                    // is reported with nResult 1.
                    nCommState = -254;
                    nResult = 1;
                }
            }
            else 
            {
                // Error reply: code 5 gives the negated error byte at offset 14, so 149 becomes
                // -149. There is no remapping here as in the download and delete parsers. Any
                // other code gives -84.
                usResultCode = System.BitConverter.ToUInt16(btRecvBuffer, 7);
                switch (usResultCode) 
                {
                    #region
                    case 5:
                        nCommState = -((int)btRecvBuffer[14]);
                        break;
                    default:
                        nCommState = -84;
                        break;
                    #endregion
                }
                // nNo 0 on the kept record marks the failed read.
                store.nNo = 0;
                //--
                nResult = 1;
            }
            #endregion

            return store;
        }

        #endregion

        #region delete one packet (Pase)
        /// <summary>
        /// caller : Recv
        /// _comment_
        /// Interpreter Delete one packet from scales
        /// </summary>
        /// <param name="nLanguage"></param>
        /// <param name="btNowBuffer"></param>
        /// <param name="nNowSize"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
        public IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Handles the reply to a delete packet the same way Interprete4Download handles a
            // write reply. nNo 1 means a 'G','S' reply matched its check byte; 0 means failure,
            // with the reason in nCommState and nResult 1.
            StoreData store = new StoreData();

            // An empty chunk gives state -97 without touching the connection's receive buffer or
            // nResult.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                store.nNo = 0;
                return store;
            }

            #region checking of packet
            // Only a result of 1 goes on to parsing. 0 or 8 returns the fresh StoreData with
            // nCommState unchanged.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (1 != nResult)
            {
                System.Diagnostics.Debug.WriteLine("packet count:{0}", (scaleConnect as ScaleDevice).m_nRecvCurSize);
                return store;
            }
            #endregion

            #region paser of packet
            byte bcc;
            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            // Reads the reply gathered on the connection after CheckRecvPacket has merged the
            // chunk.
            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = (scaleConnect as Client).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = (scaleConnect as Port).m_nRecvCurSize;
                btRecvBuffer = (scaleConnect as Port).m_arrRecvBuffer;
            }

            //normal
            if ((btRecvBuffer[0] == (byte)'G') && (btRecvBuffer[1] == (byte)'S'))
            {
                // For a 17-byte reply this passes 13 and compares the byte at offset 15, just
                // before CR.
                bcc = CHECKSUM.GetBccSum(btRecvBuffer, 2, nRecvSize - 4);
                if ((btRecvBuffer[nRecvSize - 2] & 0xff) == bcc)
                {
                    nCommState = 1;
                    store.nNo = 1;
                }
                else
                {
                    nCommState = -254;
                    store.nNo = 0;
                    nResult = 1;
                }
            }
            else
            {	//error
                int nErrorCode;
                // Result code 5 at offsets 7-8 takes the error number from offset 14. Any other
                // code gives -84, which then falls through the mapping below unchanged.
                switch (System.BitConverter.ToUInt16(btRecvBuffer, 7))
                {
                    #region 
                    case 5:
                        nErrorCode = (int)btRecvBuffer[14];
                        break;
                    default:
                        nErrorCode = -84;
                        break;
                    #endregion
                }

                // 153, 149 and 254 become -89, -95 and -254. Other error numbers are returned as
                // they are.
                switch (nErrorCode)
                {
                    #region
                    case 153:
                        nCommState = -89;
                        break;
                    case 149:
                        nCommState = -95;
                        break;
                    case 254:
                        nCommState = -254;
                        break;
                    default:
                        nCommState = nErrorCode;
                        break;
                    #endregion
                }
                store.nNo = 0;
                nResult = 1;
            }
            #endregion

            return store;
        }
        #endregion
        #endregion

        #region packet check

        /// <summary>
        /// Gathers chunks into the connection's receive buffer and returns 1 once the expected
        /// length is held. It returns 8 while more bytes are needed or when the chunk is empty, and
        /// 0 after discarding the buffer for an out-of-range chunk or a bad first byte. Current and
        /// expected sizes are written back to the Client or Port, so they carry over between calls.
        /// This method leaves them as they are when a packet completes.
        /// </summary>
        private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nResult = 8;
            int nCurSize = 0;
            int nExpectSize = 0;
            int nWorkType = 0;
            byte[] arrRecvBuffer = null;

            if (scaleConnect.GetKind() == 1)
            {
                nCurSize = (scaleConnect as Client).m_nRecvCurSize;
                nExpectSize = (scaleConnect as Client).m_nRecvExpectSize;
                nWorkType = (scaleConnect as Client).WorkType;
                arrRecvBuffer = (scaleConnect as Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nCurSize = (scaleConnect as Port).m_nRecvCurSize;
                nExpectSize = (scaleConnect as Port).m_nRecvExpectSize;
                nWorkType = (scaleConnect as Port).WorkType;
                arrRecvBuffer = (scaleConnect as Port).m_arrRecvBuffer;
            }

            //append received bytes
            if (nRecvSize > 0)
            {
                // Rejects a chunk that exceeds its own array, or that would run past the end of
                // the receive buffer from the current size. For example, with a 4096-byte receive
                // buffer, 30 new bytes after 4080 held are rejected. The buffer is cleared, both
                // counters reset to 0, and 0 is returned.
                int nStart = (nCurSize > 0) ? nCurSize : 0;
                if (btRecvBuffer == null || arrRecvBuffer == null || nRecvSize > btRecvBuffer.Length || nStart > arrRecvBuffer.Length || nRecvSize > arrRecvBuffer.Length - nStart)
                {
                    if (arrRecvBuffer != null)
                        System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                    if (scaleConnect.GetKind() == 1)
                    {
                        (scaleConnect as Client).m_nRecvCurSize = 0;
                        (scaleConnect as Client).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == 2)
                    {
                        (scaleConnect as Port).m_nRecvCurSize = 0;
                        (scaleConnect as Port).m_nRecvExpectSize = 0;
                    }
                    return 0;
                }
            }

            // A nonzero current size means a reply is in progress, so the chunk is appended at
            // that offset. Otherwise a new reply starts at offset 0 in a cleared buffer.
            if (nCurSize > 0 && nRecvSize > 0)
            {
                System.Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nCurSize, nRecvSize);
                nCurSize = nCurSize + nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                System.Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
                nCurSize = nRecvSize;
            }
            else
            {
                // A chunk size of zero or less changes nothing and returns 8.
                return nResult;
            }

            // The new size must be stored before the header check, because a bad header below
            // resets it again.
            if (scaleConnect.GetKind() == 1)
                (scaleConnect as Client).m_nRecvCurSize = nCurSize;
            else if (scaleConnect.GetKind() == 2)
                (scaleConnect as Port).m_nRecvCurSize = nCurSize;

            // The header is examined once, when no length is known yet and more than 10 bytes are
            // held, so offset 7 is present. Later chunks reuse the stored expectation.
            if (nExpectSize == 0 && nCurSize > 10)
            {
                // WorkTypes 2000, 2001 and 2002 expect replies starting with 'W' or 'N'; all
                // others expect 'G' or 'N'. A wrong first byte discards everything gathered and
                // returns 0.
                bool bUpload = (nWorkType == 2000 || nWorkType == 2001 || nWorkType == 2002);
                bool bInvalidHead;
                if (bUpload)
                    bInvalidHead = (arrRecvBuffer[0] != 'W' && arrRecvBuffer[0] != 'N');
                else
                    bInvalidHead = (arrRecvBuffer[0] != 'G' && arrRecvBuffer[0] != 'N');

                if (bInvalidHead)
                {
                    if (scaleConnect.GetKind() == 1)
                    {
                        System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                        (scaleConnect as Client).m_nRecvCurSize = 0;
                        (scaleConnect as Client).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == 2)
                    {
                        System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                        (scaleConnect as Port).m_nRecvCurSize = 0;
                        (scaleConnect as Port).m_nRecvExpectSize = 0;
                    }
                    return 0;
                }

                // The tail is the colon, check byte and CR. The header is the 10 bytes before the
                // data, and only the low byte at offset 7 of the length is used.
                int nTailSize = 3;
                ushort usDataLength = System.Convert.ToUInt16(arrRecvBuffer[7]);
                // A record reply to an upload is capped at 130 bytes when the length byte is
                // larger. Otherwise the header, data and tail sizes are added up.
                if (bUpload && arrRecvBuffer[0] == 'W' && arrRecvBuffer[1] == 'S')
                {
                    // For example, a length byte of 200 gives 130, while 130 gives 130 + 13 = 143.
                    if (usDataLength > 130)
                        nExpectSize = 130;
                    else
                        nExpectSize = usDataLength + 10 + nTailSize;
                }
                else
                {
                    // For example, length byte 4 gives 4 + 10 + 3 = 17, the size of the replies
                    // the parsers read.
                    nExpectSize = usDataLength + 10 + nTailSize;
                }

                if (scaleConnect.GetKind() == 1)
                    (scaleConnect as Client).m_nRecvExpectSize = nExpectSize;
                else if (scaleConnect.GetKind() == 2)
                    (scaleConnect as Port).m_nRecvExpectSize = nExpectSize;
            }

            // Needs a known nonzero expectation, so fewer than 11 bytes never complete a reply.
            // Any count at or above the expectation returns 1.
            if (nCurSize >= nExpectSize && nExpectSize > 0)
            {
                nResult = 1;
            }

            return nResult;
        }

        #endregion
        #endregion
    }
}
