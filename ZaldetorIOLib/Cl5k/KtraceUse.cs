/*
 * Builds outgoing command packets for records kept on a scale and interprets the scale's replies,
 * choosing each by the WorkType stored on the connection. MakePacket and RecvPacket read WorkType
 * from the connection and dispatch to a Make4 or Interprete4 method; the connection is cast to
 * Client when GetKind() is 1 and to Port when it is 2. Each Interprete4 method first passes the
 * received chunk to CheckRecvPacket, which appends it to the connection's m_arrRecvBuffer and
 * advances m_nRecvCurSize. Parsing into nCommState and a returned data object happens only once
 * that check reports a whole reply. For work type 2002, Interprete4Upload stores the parsed record
 * number in LastUploadNo, and the next MakePacket call requests the record after it.
 */
using System;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Serial;
using Zaldetor.Ethernet;

namespace Cl5k
{
    /// <summary>
    /// Static helpers with no fields of their own. All state between calls lives on the connection
    /// object (WorkType, LastUploadNo and the receive buffer fields), so the result of each call
    /// depends on the calls made before it on the same connection.
    /// </summary>
    static public class KTraceUse
    {
        /// <summary>
        /// Returns the bytes to send for the connection's current WorkType, or null. nResult is
        /// whatever the chosen builder sets: 1 when a packet is built, -1003 when the record number
        /// is below 1. If the connection kind is neither 1 nor 2, or the WorkType is not listed, no
        /// case matches, null is returned and nResult is not touched.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrPacket = null;       // main packet to make
            
            // Stays 0 when the connection kind is neither 1 nor 2, and 0 matches no case below.
            int nWorkState = 0;

            // Kind 1 is read as a Client and kind 2 as a Port; both expose the same WorkType,
            // ScaleInfo and receive fields, and this two-way branch recurs throughout the file.
            if (scaleConnect.GetKind() == 1)
                nWorkState = (((Client)scaleConnect).WorkType);    ///< 작업 상태
            else if (scaleConnect.GetKind() == 2)
                nWorkState = (((Port)scaleConnect).WorkType);      ///< 작업 상태

            // 1000 sends one record, 2000 and 2002 request one record by number, 2001 goes to
            // Make4UploadOne, 5000 deletes one record and 5001 deletes all of them.
            switch (nWorkState)
            {
                // 파일 다운
                case 1000:
                    arrPacket = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // 파일 리스트 전체 읽기
                case 2000:
                    arrPacket = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // 파일 리스트 중 한 개를 읽는다
                case 2001:
                    arrPacket = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // 파일리스트 중 하나를 변경하는 메시지로 len 이 바뀌어서 온다
                case 2002:
                    // SetNextUploadNo must run before the request is built: it overwrites
                    // sendData's nNo with LastUploadNo + 1. For example, LastUploadNo 4 gives nNo
                    // 5 and a request ending in ",0005".
                    SetNextUploadNo(scaleConnect, ref sendData);
                    arrPacket = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // 파일리스트 중 하나를 삭제한다
                case 5000:
                    arrPacket = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // 파일리스트를 모두 삭제한다
                case 5001:
                    arrPacket = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return arrPacket;
        }

        // recieve packet
        public static IData RecvPacket(int nLanguage, Byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Parses a received chunk with the interpreter for the current WorkType. Returns null
            // when no case matches. Otherwise it returns the interpreter's object, which stays
            // empty while CheckRecvPacket reports an incomplete or discarded buffer (nResult not
            // 1).
            IData recv = null;

            int nWorkState = 0;
            if (scaleConnect.GetKind() == 1)
                nWorkState = (((Client)scaleConnect).WorkType);    ///< 작업 상태
            else if (scaleConnect.GetKind() == 2)
                nWorkState = (((Port)scaleConnect).WorkType);      ///< 작업 상태
                
            // The WorkType must still be the one used when the request was built, because each
            // interpreter expects the layout of that request's reply.
            switch (nWorkState)
            {
                case 1000:
                    recv = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2000:
                // 2000 and 2001 share one interpreter; only 2002 also remaps nCommState
                // afterwards.
                case 2001:
                    recv = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2002:
                    recv = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // After a parsed 'W' record nCommState is 1 and becomes -101. After an 'R'
                    // reply carrying 99 it is -99 and becomes 1. Any other value passes through
                    // unchanged.
                    nCommState = ChangeStateForUploadAll(nCommState);  // to upload
                    break;
                case 5000:
                    recv = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 5001:
                    recv = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }
            
            return recv;
        }

        /// <summary>
        /// Reads LastUploadNo from the connection (0 for an unknown kind) and writes LastUploadNo +
        /// 1 into sendData. sendData must be a Ktrace_Use or the cast throws InvalidCastException;
        /// because the object itself is changed, the caller's instance carries the new number.
        /// </summary>
        static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nLastUploadNo = 0;
            if (scaleConnect.GetKind() == 1)
                nLastUploadNo = (((Client)scaleConnect).LastUploadNo);
            else if (scaleConnect.GetKind() == 2)
                nLastUploadNo = (((Port)scaleConnect).LastUploadNo);

            ((Ktrace_Use)sendData).nNo = (UInt32)(nLastUploadNo + 1);
        }

        /// <summary>
        /// Remaps only two states, -99 to 1 and 1 to -101; every other value is returned as given.
        /// </summary>
        static int ChangeStateForUploadAll(int nCommState)  // to upload
        {
            int nNowState = nCommState;

            switch (nCommState)
            {
                case -99:
                    nNowState = 1;
                    break;

                case 1:
                    nNowState = -101;
                    break;
            }

            return nNowState;
        }


        #region make Packets

        // 전체 파일 1개 - 다운로드
        static public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds a write request: the text header "W30F08,{nNo:X4}L{bodyLength:X3}:", then the
            // body "D={nameLength:X2}." plus the encoded name, then one BCC byte. Example with nNo
            // 1 and name "ABC" in a single-byte code page: the body "D=03.ABC" is 8 bytes and the
            // BCC sits at index 8. The header "W30F08,0001L008:" is 16 bytes, so 25 bytes are
            // returned.
            byte[] headerPacket = null;
            byte[] tagPacket = null;
            byte[] arrPacket = null;           // packet to return
            // Scratch buffer for the body; only the first nSrcIndex bytes are copied into the
            // returned array.
            byte[] mainPacket = new byte[4096]; // main packet to make
            String strModel = "";
            String version = "";

            String strHeader = "";


            if (scaleConnect.GetKind() == 1)
            {
                strModel = (((Client)scaleConnect).ScaleInfo.GetModel());
                version = (((Client)scaleConnect).ScaleInfo.GetVersion());
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = (((Port)scaleConnect).ScaleInfo.GetModel());
                version = (((Port)scaleConnect).ScaleInfo.GetVersion());
            }

            int nPacketSize = 0;               // the total size of the main packet     
            int nSrcIndex = 0;

            VERSION.GetIntDataVer(version);
            VERSION.GetStrFwVer(version);

            Ktrace_Use szMenu = ((Ktrace_Use)sendData);
            // Record numbers start at 1. nNo 0 sets -1003 and returns null before anything is
            // built.
            if (szMenu.nNo < 1)
            {
                nResult = -1003;
                return arrPacket;
            }

            // A null or empty name leaves the body empty, so the packet is the header with L000
            // followed only by the BCC computed over zero bytes.
            if (String.IsNullOrEmpty(szMenu.strName) == false)
            {
                // Encoded with the code page chosen by nLanguage, so the length in the tag counts
                // bytes, not characters. A two-character name encoded at two bytes per character
                // gives "D=04.".
                byte[] btBarCode = Language.GetBufferAsCodePage(szMenu.strName, nLanguage);

                nPacketSize = btBarCode.Length;
                // The tag carries the length as two hex digits, which is exactly how many digits
                // Interprete4Upload reads back.
                tagPacket = Language.GetBufferAsCodePage(String.Format("D={0:X2}.", nPacketSize), nLanguage);
                Buffer.BlockCopy(tagPacket, 0, mainPacket, nSrcIndex, tagPacket.Length);
                nSrcIndex += tagPacket.Length;

                Buffer.BlockCopy(btBarCode, 0, mainPacket, nSrcIndex, nPacketSize);
                nSrcIndex += nPacketSize;
            }

            nPacketSize = nSrcIndex;         // save the total size of the main packet
            // The BCC covers body bytes 0 to nPacketSize - 1 and is stored right after them.
            // nPacketSize still holds the body length without the BCC, and the header's L field
            // uses that value.
            mainPacket[nSrcIndex] = CHECKSUM.GetBcc(mainPacket, 0, nPacketSize);   // calculate and save a checksum to main packet
            nSrcIndex++;

            strHeader = (String.Format("W30F08,{0:X4}L{1:X3}:", szMenu.nNo, nPacketSize));
            
            
            // From here nPacketSize includes the BCC byte, so the body copied below carries its
            // checksum.
            nPacketSize = nSrcIndex;
            nSrcIndex = 0;
            headerPacket = Language.GetBufferAsCodePage(strHeader, nLanguage);
            if (arrPacket == null)
            {
                arrPacket = new byte[nPacketSize + headerPacket.Length];
            }
            // Header first, then body and BCC; the array is sized exactly for both.
            Buffer.BlockCopy(headerPacket, 0, arrPacket, nSrcIndex, headerPacket.Length);
            nSrcIndex += headerPacket.Length;
            
            // 2. copy body packet
            Buffer.BlockCopy(mainPacket, 0, arrPacket, nSrcIndex, nPacketSize);
            nSrcIndex += nPacketSize;

            // Only this path sets 1; the early return above leaves -1003.
            nResult = 1;

            return arrPacket;
        }

        // 전체 파일 리스트 - 업로드
        static public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds a read request "R31F08,{nNo:X4}" ended by '\n'. For example, nNo 10 gives
            // "R31F08,000A\n". nNo below 1 returns null with nResult -1003.
            byte[] btAck = null;
            byte[] szSub = null;
            String strModel = "";
            String version = "";

            if (scaleConnect.GetKind() == 1)
            {
                strModel = (((Client)scaleConnect).ScaleInfo.GetModel());
                version = (((Client)scaleConnect).ScaleInfo.GetVersion());
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = (((Port)scaleConnect).ScaleInfo.GetModel());
                version = (((Port)scaleConnect).ScaleInfo.GetVersion());
            }

            String strNation = VERSION.GetNation(version);
            VERSION.GetIntDataVer(version);
            VERSION.GetIntMainVer(version);

            Ktrace_Use szMenu = ((Ktrace_Use)sendData);

            if (szMenu.nNo < 1)
            {
                nResult = -1003;
                return btAck;
            }
            
            szSub = Language.GetBufferAsCodePage(String.Format("R31F08,{0:X4}", szMenu.nNo), nLanguage);

            // One byte longer than the text, to hold the trailing newline.
            btAck = new byte[szSub.Length + 1];

            int nSrcIndex = 0;
            Buffer.BlockCopy(szSub, 0, btAck, nSrcIndex, szSub.Length);
            btAck[szSub.Length] = (byte)'\n';

            if (btAck.Length != 0)
                nResult = 1;
            else
                nResult = 0;

            return btAck;
        }

        // 전체 파일 1개 - 업로드
        static public byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        // 파일리스트 중 1개 삭제
        static public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds "C41F31,08{nNo:X4}\n" to delete one record. For example, nNo 10 gives
            // "C41F31,08000A\n". A record number below 1 returns null with nResult -1003.
            byte[] btAck = null;
            byte[] szSub = null;
            String strModel = "";
            String version = "";

            if (scaleConnect.GetKind() == 1)
            {
                strModel = (((Client)scaleConnect).ScaleInfo.GetModel());
                version = (((Client)scaleConnect).ScaleInfo.GetVersion());
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = (((Port)scaleConnect).ScaleInfo.GetModel());
                version = (((Port)scaleConnect).ScaleInfo.GetVersion());
            }

            String strNation = VERSION.GetNation(version);
            VERSION.GetIntDataVer(version);
            VERSION.GetIntMainVer(version);

            Ktrace_Use szMenu = ((Ktrace_Use)sendData);

            if (szMenu.nNo < 1)
            {
                nResult = -1003;
                return btAck;
            }
            
            szSub = Language.GetBufferAsCodePage(String.Format("C41F31,08{0:X4}", szMenu.nNo), nLanguage);

            btAck = new byte[szSub.Length + 1];

            int nSrcIndex = 0;
            Buffer.BlockCopy(szSub, 0, btAck, nSrcIndex, szSub.Length);
            btAck[szSub.Length] = (byte)'\n';

            if (btAck.Length != 0)
                nResult = 1;
            else
                nResult = 0;

            return btAck;
        }

        // 파일리스트를 모두 삭제 한다
        static public byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds the fixed command "C41F30,08\n". sendData is not read, so there is no record
            // number check, and the packet and nResult do not depend on it.
            byte[] btAck = null;
            byte[] szSub = null;
            String strModel = "";
            String version = "";

            if (scaleConnect.GetKind() == 1)
            {
                strModel = (((Client)scaleConnect).ScaleInfo.GetModel());
                version = (((Client)scaleConnect).ScaleInfo.GetVersion());
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = (((Port)scaleConnect).ScaleInfo.GetModel());
                version = (((Port)scaleConnect).ScaleInfo.GetVersion());
            }

            String strNation = VERSION.GetNation(version);
            VERSION.GetIntDataVer(version);
            VERSION.GetIntMainVer(version);

            szSub = Language.GetBufferAsCodePage(String.Format("C41F30,08"), nLanguage);

            btAck = new byte[szSub.Length + 1];
            int nSrcIndex = 0;
            Buffer.BlockCopy(szSub, 0, btAck, nSrcIndex, szSub.Length);
            btAck[szSub.Length] = (byte)'\n';

            if (btAck.Length != 0)
                nResult = 1;
            else
                nResult = 0;

            return btAck;
        }

        #endregion

        #region interprete Packets

        // interprete 1Data
        static public IData Interprete4Download(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Parses the reply to a write request. A null or empty chunk sets nCommState to -97 at
            // once without touching the receive buffer. Otherwise nothing is parsed until
            // CheckRecvPacket returns 1; then the result code at the data position decides
            // nCommState.
            Ktrace_Use receive = new Ktrace_Use();

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;  // DATA_ERROR; ACK
                return receive;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return receive;
            }

            Byte[] btMain = null;
            int nStartIndex = 0;
            // m_nRecvCurSize marks the end of the buffered reply and is used as the parse limit,
            // held here as nStartIndex.
            if (scaleConnect.GetKind() == 1)
            {
                nStartIndex = (((Client)scaleConnect).m_nRecvCurSize);
                btMain = (((Client)scaleConnect).m_arrRecvBuffer);
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nStartIndex = (((Port)scaleConnect).m_nRecvCurSize);
                btMain = (((Port)scaleConnect).m_arrRecvBuffer);
            }

            int nSubSize = 0;
            byte[] btSub;

            int nNo = 0;

            // If GetDataPosition returns an index at or past the end of the buffered bytes, no
            // code is read and nCommState keeps its incoming value.
            int nFindIndex = RecvHandler.GetDataPosition(btMain, nStartIndex);

            if (nFindIndex < nStartIndex)
            {
                // 'O' is followed by four hex digits. "O0001" gives 1, "O0082" gives -82 and
                // "O0099" gives -89; any other code passes through as its value, for example
                // "O0005" gives 5.
                if ((byte)btMain[nFindIndex] == 'O')
                {
                    nFindIndex += 1;
                    nSubSize = 4;
                    btSub = new byte[nSubSize];
                    Buffer.BlockCopy(btMain, nFindIndex, btSub, 0, nSubSize);
                    nNo = Convert.ToInt32(Language.GetStringOfBuffer(btSub), 16);

                    switch (nNo)
                    {
                        case 0x0001:            // success
                            nCommState = 1;
                            break;
                        case 0x0082:            // synchronization digits error
                            nCommState = -82;
                            break;
                        case 0x0099:            // save error
                            nCommState = -89;
                            break;
                        default:
                            nCommState = nNo;
                            break;
                    }
                }
                else if ((byte)btMain[nFindIndex] == 'E')
                {
                    // 'E' is followed by two hex digits. "E97" gives -97 and "EFE" gives -254;
                    // other codes pass through as their value. The returned record number is set
                    // to 0.
                    nFindIndex += 1;
                    nSubSize = 2;
                    btSub = new byte[nSubSize];
                    Buffer.BlockCopy(btMain, nFindIndex, btSub, 0, nSubSize);
                    nNo = Convert.ToInt32(Language.GetStringOfBuffer(btSub), 16);

                    switch (nNo)
                    {
                        case 0x0097:            // file NULL
                            nCommState = -97;
                            break;
                        case 0x00FE:
                            nCommState = -254;
                            break;
                        default:                // unknown error 
                            nCommState = nNo;
                            break;
                    }

                    receive.nNo = 0;

                }
                else
                {
                    // Any other byte at the data position is reported as -97.
                    nCommState = -97;
                }
                nResult = 1;
            }

            return receive;
        }

        // interprete 전체 파일리스트 - 업로드
        static public IData Interprete4Upload(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Parses the reply to a read request. A buffer starting with 'W' carries one or more
            // records laid out as ",{no}L{len}:D={nn}.{name}". A buffer starting with 'R' carries
            // a two-digit result code; any other first byte sets -97.
            Ktrace_Use receive = new Ktrace_Use();

            byte[] btMain = null;
            String strSub = "";
            String version = "";
            

            // Parsing starts only when CheckRecvPacket reports the whole reply buffered. Otherwise
            // the empty object is returned and nCommState is untouched.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return receive;
            }

            int nStartIndex = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nStartIndex = (((Client)scaleConnect).m_nRecvCurSize);
                btMain = (((Client)scaleConnect).m_arrRecvBuffer);
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nStartIndex = (((Port)scaleConnect).m_nRecvCurSize);
                btMain = (((Port)scaleConnect).m_arrRecvBuffer);
            }

            if (scaleConnect.GetKind() == 1)
                version = (((Client)scaleConnect).ScaleInfo.GetVersion());
            else if (scaleConnect.GetKind() == 2)
                version = (((Port)scaleConnect).ScaleInfo.GetVersion());


            int nSubSize = 0;
            byte[] btSub = null;


            String strNation = VERSION.GetNation(version);
            VERSION.GetIntDataVer(version);
            VERSION.GetIntMainVer(version);

            int nNo = 0;
            int intValue = 0;
            int nNameSize = 0;
            bool sign = false;
            int idx = 0;
            int nStep = 0;

            // Step-by-step parser. nStep 0 collects the hex digits after ',' up to 'L' (record
            // number). nStep 1 collects the digits after 'L' up to ':'. nStep 2 reads the "D=" tag
            // and the name. nStep 3 looks for a following 'W' or 'R'. idx is advanced at the top
            // of each pass, so byte 0 is never inspected inside the loop.
            if ((byte)btMain[idx] == 'W')
            {
                while (idx < nStartIndex)
                {
                    idx += 1;

                    if (nStep == 0)      // 1st line
                    {
                        // On ',' collection restarts at the next byte, which is appended in this
                        // same pass. On 'L' collection stops and the pass falls through to the
                        // nStep 1 block, which sees the same 'L'.
                        if ((byte)btMain[idx] == ',')
                        {
                            sign = true;
                            strSub = "";
                            idx += 1;
                        }
                        else if ((byte)btMain[idx] == 'L')
                        {
                            sign = false;
                            nStep += 1;
                        }

                        if (sign == true)
                        {
                            strSub += ((Char)btMain[idx]).ToString();
                        }


                        if (nStep == 1)     // no
                        {
                            // Runs only in the pass where nStep first becomes 1. For example,
                            // ",0003L" leaves "0003", giving record 3; that value is also stored
                            // as LastUploadNo, so a following 2002 request asks for 4.
                            receive.nNo = Convert.ToUInt32(strSub, 16);
                            if (scaleConnect.GetKind() == 1)
                                ((Client)scaleConnect).LastUploadNo = (int)receive.nNo; //updated to globally
                            else if (scaleConnect.GetKind() == 2)
                            ((Port)scaleConnect).LastUploadNo = (int)receive.nNo; //updated to globally
                        }
                    }


                    if (nStep == 1)  // 2nd line
                    {
                        // On 'L' idx moves to the first digit, which is appended in this same
                        // pass; ':' ends the field.
                        if ((byte)btMain[idx] == 'L')
                        {
                            sign = true;
                            strSub = "";
                            idx += 1;
                        }
                        else if ((byte)btMain[idx] == ':')
                        {
                            sign = false;
                            nStep += 1;
                        }

                        if (sign == true)
                        {
                            strSub += ((Char)btMain[idx]).ToString();
                        }


                        if (nStep == 2)     // sum byte hex
                        {
                            Convert.ToUInt16(strSub, 16);

                        }
                    }

                    if (nStep == 2)       // 3rd line   
                    {
                        // ':' moves idx to the first body byte, where the "D=" tag is checked in
                        // this same pass.
                        if ((byte)btMain[idx] == ':')
                        {
                            strSub = "";
                            idx += 1;
                        }

                        // attach tagname
                        if ((idx + 1 < nStartIndex) && ((byte)btMain[idx] == 'D') && ((byte)btMain[idx + 1] == '='))
                        {
                            // After "D=", two hex digits give the name length in bytes, and idx
                            // then skips those digits and the '.' separator. For example,
                            // "D=05.HELLO" reads 5 and sets strName to "HELLO". If the two digits
                            // themselves lie past the buffered data, the call ends with -97 and
                            // nResult 1.
                            intValue = 2;
                            idx += 2;
                            if (intValue > nStartIndex - idx)
                            {
                                nCommState = -97;
                                nResult = 1;
                                return receive;
                            }
                            btSub = new byte[intValue];
                            Buffer.BlockCopy(btMain, idx, btSub, 0, intValue);
                            strSub = Language.GetStringOfBuffer(btSub);
                            nNameSize = Convert.ToInt32(strSub, 16);

                            idx += 3;
                            // Two hex digits limit the length to 0 to 255. A name reaching past
                            // the buffered bytes returns -97 with nResult 1, keeping any record
                            // number already parsed.
                            if (nNameSize < 0 || nNameSize > nStartIndex - idx)
                            {
                                nCommState = -97;
                                nResult = 1;
                                return receive;
                            }
                            btSub = new byte[nNameSize];
                            Buffer.BlockCopy(btMain, idx, btSub, 0, nNameSize);
                            strSub = Language.GetStringOfBuffer(btSub);
                            receive.strName = (strSub);

                            // pointer1s
                            idx += nNameSize;
                            // idx now sits on the byte after the name, which the nStep 3 block
                            // inspects in this same pass.
                            nStep += 1;
                        }
                    }

                    if (nStep == 3)       // 4th line   
                    {
                        // 'R' ends the loop. A 'W' sends the parser back to nStep 0, and idx is
                        // stepped back so the next top-of-loop increment lands on that 'W' again.
                        // Each further record overwrites nNo, strName and LastUploadNo, so the
                        // last record parsed wins.
                        if ((byte)btMain[idx] == 'R')        // this message is complete
                            break;

                        // find start char
                        if ((byte)btMain[idx] == 'W')         // a recursive message comes
                        {
                            idx -= 1;
                            nStep = 0;
                        }
                    }
                }

                // Reached whether the loop ended on 'R' or by running out of buffered bytes, so a
                // 'W' reply reports 1 unless a length check returned -97 first.
                nCommState = 1;
            }
            else if ((byte)btMain[idx] == 'R')
            {
                // 'R' reply: two hex digits after the data position. "82" gives -82 and "99" gives
                // -99, which RecvPacket turns into 1 for work type 2002; other codes pass through
                // as their value.
                int nDataIndex = RecvHandler.GetDataPosition(btMain, nStartIndex);

                receive.nNo = 0;

                nDataIndex += 1;
                nSubSize = 2;
                btSub = new byte[nSubSize];
                Buffer.BlockCopy(btMain, nDataIndex, btSub, 0, nSubSize);
                strSub = Language.GetStringOfBuffer(btSub);
                nNo = Convert.ToInt32(strSub, 16);

                switch (nNo)
                {
                    case 0x0082:            // hash value error
                        nCommState = -82;
                        break;
                    case 0x0099:
                        nCommState = -99;
                        break;
                    default:
                        nCommState = nNo;
                        break;
                }
            }
            else
            {
                // uknown error
                nCommState = -97;
            }
            nResult = 1;

            return receive;
        }

        // interprete delete packet
        static public IData Interprete4Delete(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Parses the reply to a single delete. The text from GetStartPosition up to '\n', or
            // to the end of buffered data, is kept. If the byte at the data position is not 'E',
            // that text becomes strName and nCommState is 1.
            Ktrace_Use receive = new Ktrace_Use();

            // 1.check valid packet
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return receive;
            }

            Byte[] btMain = null;
            int nStartIndex = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nStartIndex = (((Client)scaleConnect).m_nRecvCurSize);
                btMain = (((Client)scaleConnect).m_arrRecvBuffer);
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nStartIndex = (((Port)scaleConnect).m_nRecvCurSize);
                btMain = (((Port)scaleConnect).m_arrRecvBuffer);
            }

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;  // DATA_ERROR; ACK
                return receive;
            }
            
            int nSubSize = 0;
            byte[] btSub;

            int nNo = 0;

            String strSub = "";
            int idx = 0;
            int nStartPos = RecvHandler.GetStartPosition(btMain, nStartIndex);

            // Each byte becomes one char by direct cast, not through the nLanguage code page.
            for (idx = 0; (byte)btMain[nStartPos + idx] != '\n' && (nStartPos + idx) < nStartIndex; idx++)
            {

                strSub += ((Char)btMain[nStartPos + idx]).ToString();
            }
            
            int nFindIndex = RecvHandler.GetDataPosition(btMain, nStartIndex);

            if (nFindIndex < nStartIndex)
            {
                if ((byte)btMain[nFindIndex] != 'E')
                {
                    receive.strName = strSub;
                    nCommState = 1;
                }
                else
                {
                    // Error reply with two hex digits: "E82" gives -82 and "E99" gives -99; other
                    // codes pass through as their value, and the record number is set to 0.
                    nFindIndex += 1;
                    nSubSize = 2;
                    btSub = new byte[nSubSize];
                    Buffer.BlockCopy(btMain, nFindIndex, btSub, 0, nSubSize);
                    nNo = Convert.ToInt32(Language.GetStringOfBuffer(btSub), 16);

                    switch (nNo)
                    {
                        // 1. 동기화 숫자 불일치
                        case 0x0082:
                            nCommState = -82;
                            break;
                        // 2. 저장 중 에러
                        case 0x0099:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nNo;
                            break;
                    }

                    receive.nNo = 0;
                }
                nResult = 1;
            }

            return receive;
        }

        // interprete delete all packet
        static public IData Interprete4DeleteAll(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Same parse as Interprete4Delete, but it returns a SaleMsg, tests the buffered data
            // instead of the incoming chunk for emptiness, and leaves nNo alone on error.
            GaltaVia.Data.Structure.SaleMsg receive = new GaltaVia.Data.Structure.SaleMsg();

            // 1.check valid packet
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return receive;
            }

            Byte[] btMain = null;
            int nStartIndex = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nStartIndex = (((Client)scaleConnect).m_nRecvCurSize);
                btMain = (((Client)scaleConnect).m_arrRecvBuffer);
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nStartIndex = (((Port)scaleConnect).m_nRecvCurSize);
                btMain = (((Port)scaleConnect).m_arrRecvBuffer);
            }

            // A missing receive buffer or zero buffered bytes gives -97 before any indexing.
            if (btMain == null || nStartIndex == 0)
            {
                nCommState = -97;  // DATA_ERROR; ACK
                return receive;
            }
            
            int nSubSize = 0;
            byte[] btSub;

            int nNo = 0;

            String strSub = "";
            int idx = 0;
            int nStartPos = RecvHandler.GetStartPosition(btMain, nStartIndex);

            for (idx = 0; (byte)btMain[nStartPos + idx] != '\n' && (nStartPos + idx) < nStartIndex; idx++)
            {

                strSub += ((Char)btMain[nStartPos + idx]).ToString();
            }
            


            int nFindIndex = RecvHandler.GetDataPosition(btMain, nStartIndex);

            if (nFindIndex < nStartIndex)
            {
                // Any byte other than 'E' at the data position counts as success, and the kept
                // line becomes strName.
                if ((byte)btMain[nFindIndex] != 'E')
                {
                    receive.strName = strSub;
                    nCommState = 1;
                }
                else
                {
                    nFindIndex += 1;
                    nSubSize = 2;
                    btSub = new byte[nSubSize];
                    Buffer.BlockCopy(btMain, nFindIndex, btSub, 0, nSubSize);
                    nNo = Convert.ToInt32(Language.GetStringOfBuffer(btSub), 16);

                    switch (nNo)
                    {
                        // 1. 동기화 숫자 불일치
                        case 0x0082:
                            nCommState = -82;
                            break;
                        // 2. 저장 중 에러
                        case 0x0099:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nNo;
                            break;
                    }
                }
                nResult = 1;
            }

            return receive;
        }

        #endregion

        static int CheckRecvPacket(Byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // Collects chunks in the connection's m_arrRecvBuffer and decides whether a whole
            // reply is in. Returns 1 when complete and 0 when the buffer was discarded (overflow
            // or a bad first byte). Returns 8 when the data is kept but incomplete, or when the
            // chunk was empty. m_nRecvCurSize and m_nRecvExpectSize persist on the connection
            // between calls.
            int nResult = 8;                            // result
            int nRecvCurSize = 0;                       // the index of the received packet to copy to zaldetor comm buffer
            int nRecvExpectSize = 0;                    // the size of the expected received packet
            int nWorkType = 0;                          // the state of communication
            int nData = 0;
            Byte[] btRecvMainBuffer = null;             // zaldetor comm main buffer to receive

            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = (((Client)scaleConnect).m_nRecvCurSize);
                nRecvExpectSize = (((Client)scaleConnect).m_nRecvExpectSize);
                nWorkType = (((Client)scaleConnect).WorkType);
                btRecvMainBuffer = (((Client)scaleConnect).m_arrRecvBuffer);
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = (((Port)scaleConnect).m_nRecvCurSize);
                nRecvExpectSize = (((Port)scaleConnect).m_nRecvExpectSize);
                nWorkType = (((Port)scaleConnect).WorkType);
                btRecvMainBuffer = (((Port)scaleConnect).m_arrRecvBuffer);
            }

            // A chunk larger than the free space clears the buffer and both counters and returns
            // 0; Math.Max treats a negative current size as 0. For example, a 100-byte buffer
            // holding 95 bytes cannot take a 10-byte chunk.
            if (nRecvSize > 0 && nRecvSize > btRecvMainBuffer.Length - Math.Max(nRecvCurSize, 0))
            {
                // received data does not fit into the receive buffer: discard and start over
                Array.Clear(btRecvMainBuffer, 0, btRecvMainBuffer.Length);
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

                nResult = 0;
                return nResult;
            }

            // A nonzero m_nRecvCurSize means a reply is in progress, so the chunk is appended.
            // Otherwise the buffer is cleared and the chunk starts a new reply at index 0.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, btRecvMainBuffer, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)             // first data
            {
                Array.Clear(btRecvMainBuffer, 0, btRecvMainBuffer.Length);
                Array.Copy(btRecvBuffer, 0, btRecvMainBuffer, 0, nRecvSize);
                nRecvCurSize = nRecvSize;      // renew current receive size
            }
            else                                // result communication error
            {
                // A chunk of zero or negative size leaves all state untouched and returns 8.
                return nResult;
            }

            // Written back before the checks below, so a partial reply survives until the next
            // call.
            if (scaleConnect.GetKind() == 1)
            {
                ((Client)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }

            // check that error event, transmit our event
            if (nWorkType == 2000 || nWorkType == 2001 || nWorkType == 2002)
            {
                // input and wait important data, until receive fix key and data size
                if (btRecvMainBuffer[0] != 'W' && btRecvMainBuffer[0] != 'R')
                {
                    // Read replies must begin with 'W' or 'R'. Any other first byte drops
                    // everything buffered, resets both counters and returns 0.
                    Array.Clear(btRecvMainBuffer, 0, btRecvMainBuffer.Length);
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

                    nResult = 0;
                    return nResult;
                }

                if (btRecvMainBuffer[0] == 'W')
                {
                    // The expected length is computed once, when it is still 0 and at least 16
                    // bytes are in. Four characters at offset 11 are read as hex and 17 is added,
                    // so "0010" gives 16 + 17 = 33 bytes. The value is stored on the connection,
                    // so later chunks reuse it.
                    if ((nRecvExpectSize == 0) && (nRecvCurSize >= 16))
                    {
                        byte[] btSub = new byte[4];
                        Buffer.BlockCopy(btRecvMainBuffer, 11, btSub, 0, 4);
                        nRecvExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(btSub), 16);
                        nRecvExpectSize += 17;

                        if (scaleConnect.GetKind() == 1)
                        {
                            ((Client)scaleConnect).m_nRecvExpectSize =  nRecvExpectSize;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            ((Port)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                        }
                    }
                }
                else if (btRecvMainBuffer[0] == 'R')
                {
                    // An 'R' reply is complete at 8 bytes; this value is not stored on the
                    // connection.
                    nRecvExpectSize = 8;
                }

                // While the expected length is still 0 the result stays 8, however many bytes have
                // arrived.
                if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0)
                {
                    nResult = 1;
                }
            }
            else
            {
                if (nRecvCurSize > 0)
                {
                    int ch;

                    // input and wait important data, until receive fix key and data size
                    if ((btRecvMainBuffer[0] != '^') && (btRecvMainBuffer[0] != 'C') && (btRecvMainBuffer[0] != 'R'))
                    {
                        // For other work types the reply must start with '^', 'C' or 'R'; any
                        // other first byte clears the buffer and both counters and returns 0.
                        if (scaleConnect.GetKind() == 1)
                        {
                            Array.Clear(btRecvMainBuffer, 0, btRecvMainBuffer.Length);
                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            Array.Clear(btRecvMainBuffer, 0, btRecvMainBuffer.Length);
                            ((Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Port)scaleConnect).m_nRecvExpectSize = 0;

                        }
                        nResult = 0;
                        return nResult;
                    }

                    // The reply is complete once any byte after the first ':' is not an ASCII
                    // letter or digit, so "...:O0001\n" completes at the '\n'. The inner loop runs
                    // to the end of the data, so later ':' bytes are never examined. If every byte
                    // after the first ':' is alphanumeric, the result stays 8 and the next chunk
                    // is awaited.
                    for (nData = 0; nData < nRecvCurSize; nData++)
                    {
                        if (btRecvMainBuffer[nData] == ':')
                        {
                            nData += 1;
                            for (; nData < nRecvCurSize; nData++)
                            {
                                ch = btRecvMainBuffer[nData];
                                if ((('0' <= ch && ch <= '9') == false) &&
                                    (('a' <= ch && ch <= 'z') == false) &&
                                    (('A' <= ch && ch <= 'Z') == false))
                                {
                                    nResult = 1;
                                    return nResult;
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
