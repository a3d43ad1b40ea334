/*
 * Builds ASCII command packets that write, request, or delete clerk records, and interprets the
 * replies. MakePacket and RecvPacket read the work type from the connection, which is cast to
 * Client or Port by GetKind, and dispatch to a matching Make4* or Interprete4* method. Replies
 * arrive in chunks. Each interpreter first calls CheckRecvPacket, which appends the chunk to the
 * connection's m_arrRecvBuffer and m_nRecvCurSize, and parses the accumulated bytes only once that
 * returns PACKET_OK. During upload-all, Interprete4Upload stores each received clerk number in
 * LastUploadNo, and SetNextUploadNo requests that number plus one on the next send.
 */
using System;

using Zaldetor;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Ethernet;
using Zaldetor.Serial;
using GaltaVia;

namespace Cl5k
{
    /// <summary>
    /// The class holds no fields of its own. All state for an exchange lives on the connection
    /// object that is passed in, so the receive buffer, counters and LastUploadNo carry over
    /// between calls for the same connection.
    /// </summary>
    public static class Clerk
    {

        /// <summary>
        /// Returns the bytes to send for the connection's current work type, or null. nResult is
        /// written by the builder that runs, and it is PACKET_OK when a packet was produced.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btResult = null;

            int nWorkType = 0;


            // Only kinds 1 and 2 are cast, to Client and Port. Any other kind leaves nWorkType at
            // 0.
            if (scaleConnect.GetKind() == 1)
                nWorkType = ((Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == 2)
                nWorkType = ((Port)scaleConnect).WorkType;

            // A work type without a case falls through, so null is returned and nResult keeps the
            // value the caller passed in.
            switch (nWorkType)
            {
                case Work.Type.CLERK_DOWNLOAD:		//1000
                    btResult = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Work.Type.CLERK_UPLOAD:		//2000
                    btResult = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Work.Type.CLERK_UPLOAD_ONE:	//2001
                    btResult = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Work.Type.CLERK_UPLOAD_ALL:	//2002
                    // Upload-all replaces the clerk number in sendData with LastUploadNo + 1 and
                    // then sends an ordinary number-wise upload request. Each round therefore asks
                    // for the record after the one received last.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btResult = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Work.Type.CLERK_DELETE:	//5000
                    btResult = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Work.Type.CLERK_DELETE_ALL:	//5001
                    btResult = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }//endof switch

            return btResult;
        }


        /// <summary>
        /// Mirrors MakePacket on the receive side. scaleConnect is passed by ref because the
        /// interpreters read and reset its receive buffer and counters. nResult says whether a
        /// whole reply has accumulated yet, and nCommState carries the protocol outcome, such as
        /// finish, refusal, checksum error or a raw code.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData resultData = null;

            int nWorkType = 0;

            if (scaleConnect.GetKind() == 1)
                nWorkType = ((Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == 2)
                nWorkType = ((Port)scaleConnect).WorkType;

            switch (nWorkType)
            {
                case Work.Type.CLERK_DOWNLOAD:		//1000
                    resultData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case Work.Type.CLERK_UPLOAD:	//2000
                // Both upload kinds share one parser, because their replies have the same layout.
                case Work.Type.CLERK_UPLOAD_ONE:	//2001
                    resultData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case Work.Type.CLERK_UPLOAD_ALL:	//2002
                    resultData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // The state is remapped only for upload-all, after parsing, so the mapping
                    // applies to whatever Interprete4Upload set, including failure states.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case Work.Type.CLERK_DELETE:	//5000
                    resultData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case Work.Type.CLERK_DELETE_ALL:	//5001
                    resultData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }//endof switch

            return resultData;
        }


        /// <summary>
        /// sendData must be a GaltaVia.Data.Structure.Clerk, or the cast throws
        /// InvalidCastException. The object is changed in place. For example, with LastUploadNo 7
        /// the request asks for clerk 8. Before any reply has been parsed, the value read is
        /// whatever the connection already holds.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nLastUploadNo = 0;
            if (scaleConnect.GetKind() == 1)
                nLastUploadNo = ((Client) scaleConnect).LastUploadNo;
            else if (scaleConnect.GetKind() == 2)
                nLastUploadNo = ((Port) scaleConnect).LastUploadNo;

            ((GaltaVia.Data.Structure.Clerk) sendData).nNo = (uint)(nLastUploadNo + 1);
        }


        /// <summary>
        /// Maps -99 to COMMSTATE_FINISH and COMMSTATE_FINISH to -101, and leaves every other state
        /// unchanged. A normally completed upload-all receive therefore reports -101 rather than
        /// FINISH.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int nResultState = nCommState;

            switch (nCommState)
            {
                case -99:
                    nResultState = ConstDefine.COMMSTATE_FINISH;
                    break;

                case ConstDefine.COMMSTATE_FINISH:
                    nResultState = -101;
                    break;
            }

            return nResultState;
        }


        /// <summary>
        /// Builds a write packet of the form header, body, BCC. Body fields appear in the order
        /// name P, nickname Q, password R, level L. Each text field is "X=HH." followed by the
        /// value bytes, where HH is the encoded byte count in hex. Example: nNo 5, name "AB" in a
        /// single-byte code page, level 3 gives body "P=02.AB" plus "L=03.", which is 12 bytes,
        /// then a BCC byte. The header is "W32F04,0005L00C:", and the total is 16 + 13 = 29 bytes.
        /// </summary>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btLength = null;

            byte[] btReturn = null;					// 리턴 값이 들어갈 변수

            // The body is assembled in this fixed 4096-byte scratch buffer. All encoded fields,
            // their prefixes and the checksum byte must fit in it, or BlockCopy or the checksum
            // store will throw.
            byte[] btBuffer = new byte[ConstDefine.BUFFER_SIZE_4096];

            string strModel = "";
            string strFwVer = "";

            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Client) scaleConnect).ScaleInfo.GetModel();
                strFwVer = ((Client) scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Port) scaleConnect).ScaleInfo.GetModel();
                strFwVer = ((Port) scaleConnect).ScaleInfo.GetVersion();
            }

            int nLength = 0;			//데이터 Length 전용 변수
            int nIndex = 0;				//중첩 생성시 index 변수

            // The firmware version is parsed here, but nothing in the packet depends on it.
            int nVesion = VERSION.GetIntDataVer(strFwVer);
            string strVersion = VERSION.GetStrFwVer(strFwVer);

            GaltaVia.Data.Structure.Clerk clerk = (GaltaVia.Data.Structure.Clerk)sendData;

            // nNo is unsigned, so this rejects only 0. The result is -1003 and a null packet, and
            // the rest of the record is not checked.
            if (clerk.nNo < 1)		//값 check - 클럭은 PGM 내에서 임의의 번호를 지정해서 생성함
            {			
                nResult = -1003;	//Clerk의 data가 입력되지 않았습니다.
                return btReturn;
            }
            // Null or empty strings are left out of the body entirely, so the tag for that field
            // does not appear.
            if (clerk.strName != null && clerk.strName != "")
            {
                byte[] btValue = Language.GetBufferAsCodePage(clerk.strName, nLanguage);
                nLength = btValue.Length;
                // The prefix counts encoded bytes, not characters, so a multibyte code page gives
                // a larger HH. X2 sets only a minimum width: a value of 256 or more bytes prints
                // three or more digits and widens the prefix.
                btLength = Language.GetBufferAsCodePage( string.Format("P={0:X2}.", nLength), nLanguage );
                Buffer.BlockCopy(btLength, 0, btBuffer, nIndex, btLength.Length);
                nIndex = nIndex + btLength.Length;
                Buffer.BlockCopy(btValue, 0, btBuffer, nIndex, nLength);
                nIndex = nIndex + nLength;
            }

            if (clerk.strNickName != null && clerk.strNickName != "")
            {
                byte[] btValue = Language.GetBufferAsCodePage(clerk.strNickName, nLanguage);
                nLength = btValue.Length;
                btLength = Language.GetBufferAsCodePage( string.Format("Q={0:X2}.", nLength), nLanguage );
                Buffer.BlockCopy(btLength, 0, btBuffer, nIndex, btLength.Length);
                nIndex = nIndex + btLength.Length;
                Buffer.BlockCopy(btValue, 0, btBuffer, nIndex, nLength);
                nIndex = nIndex + nLength;
            }

            if (clerk.strPassword != null && clerk.strPassword != "")
            {
                byte[] btValue = Language.GetBufferAsCodePage(clerk.strPassword, nLanguage);
                nLength = btValue.Length;
                btLength = Language.GetBufferAsCodePage(string.Format("R={0:X2}.", nLength), nLanguage);
                Buffer.BlockCopy(btLength, 0, btBuffer, nIndex, btLength.Length);
                nIndex = nIndex + btLength.Length;
                Buffer.BlockCopy(btValue, 0, btBuffer, nIndex, nLength);
                nIndex = nIndex + nLength;
            }

            // Level is written only when positive. L carries the level value itself in two hex
            // digits and is not followed by any value bytes.
            if (clerk.nLevel > 0) 
            {
                btLength = Language.GetBufferAsCodePage( string.Format("L={0:X2}.", clerk.nLevel), nLanguage );

                Buffer.BlockCopy(btLength, 0, btBuffer, nIndex, btLength.Length);
                nIndex = nIndex + btLength.Length;
            }

            // The length is captured before the checksum byte is added, so the header's length
            // field counts only the body and excludes the BCC.
            nLength = nIndex;
            // The BCC is computed over body bytes 0 to nLength-1 and stored directly after them.
            // With an empty body it is computed over zero bytes and becomes the only body byte.
            btBuffer[nIndex] = CHECKSUM.GetBcc(btBuffer, 0, nLength);
            nIndex++;

            // NNNN is the clerk number in four hex digits, and LLL is the body length in three.
            // Numbers above 0xFFFF or bodies above 0xFFF print extra digits and shift the header.
            string strPacket = string.Format("W32F04,{0:X4}L{1:X3}:", clerk.nNo, nLength);

            // From here nLength is the body length plus the checksum byte, which is what must be
            // copied after the header.
            nLength = nIndex;
            nIndex = 0;

            btLength = Language.GetBufferAsCodePage(strPacket, nLanguage);
            if (btReturn == null)
            {
                // btReturn is always null at this point, so this always allocates exactly header
                // length plus body plus checksum.
                btReturn = new byte[nLength + btLength.Length];
            }

            Buffer.BlockCopy(btLength, 0, btReturn, nIndex, btLength.Length);
            nIndex = nIndex + btLength.Length;


            Buffer.BlockCopy(btBuffer, 0, btReturn, nIndex, nLength);	//아스키 길이가 아니라 대상 버퍼길이를 넣어줘야 함
            nIndex = nIndex + nLength;

            nResult = ConstDefine.PACKET_OK;

            return btReturn;
        }



        /// <summary>
        /// Builds a number-wise upload request: "R33F04," followed by the clerk number in four hex
        /// digits and a line feed. For example, nNo 26 gives "R33F04,001A" plus 0x0A, which is 12
        /// bytes. The firmware values read below are not used in the packet.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btLength = null;

            byte[] btReturn = null;					// 리턴 값이 들어갈 변수

            string strModel = "";
            string strFwVer = "";

            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Client) scaleConnect).ScaleInfo.GetModel();
                strFwVer = ((Client) scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Port) scaleConnect).ScaleInfo.GetModel();
                strFwVer = ((Port) scaleConnect).ScaleInfo.GetVersion();
            }

            int nLength = 0;			//데이터 Length 전용 변수
            int nIndex = 0;				//중첩 생성시 index 변수

            string strNation = VERSION.GetNation(strFwVer);
            int nDataVersion = VERSION.GetIntDataVer(strFwVer);
            int nFwMainVer = VERSION.GetIntMainVer(strFwVer);

            GaltaVia.Data.Structure.Clerk clerk = (GaltaVia.Data.Structure.Clerk)sendData;

            //값 check  - 번호별 업로드는 번호는 지정해 주어졌어야 함
            if (clerk.nNo < 1)
            {
                nResult = -1003;	//Clerk의 data가 입력되지 않았습니다.
                return btReturn;
            }

            //packet 생성
            //clerk number number-wise로 업로드 요청시
            btLength = Language.GetBufferAsCodePage(string.Format("R33F04,{0:X4}", clerk.nNo), nLanguage);
            // One extra byte is allocated for the trailing line feed written after the command
            // text.
            btReturn = new byte[btLength.Length + 1];
            Buffer.BlockCopy(btLength, 0, btReturn, nIndex, btLength.Length);
            btReturn[btLength.Length] = 0x0A;

            // The array holds at least the line feed, so its length is never 0 and this always
            // sets PACKET_OK.
            if (btReturn.Length > 0)
                nResult = ConstDefine.PACKET_OK;
            else
                nResult = ConstDefine.PACKET_NONE;

            return btReturn;
        }



        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }



        /// <summary>
        /// Builds a single-clerk delete: "C41F33,04" followed by the number in four hex digits and
        /// a line feed. For example, nNo 26 gives "C41F33,04001A\n". A number of 0 is rejected with
        /// -1003 and a null packet.
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btLength = null;

            byte[] btReturn = null;					// 리턴 값이 들어갈 변수

            string strModel = "";
            string strFwVer = "";

            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Client) scaleConnect).ScaleInfo.GetModel();
                strFwVer = ((Client) scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Port) scaleConnect).ScaleInfo.GetModel();
                strFwVer = ((Port) scaleConnect).ScaleInfo.GetVersion();
            }

            int nLength = 0;			//데이터 Length 전용 변수
            int nIndex = 0;				//중첩 생성시 index 변수

            string strNation = VERSION.GetNation(strFwVer);
            int nDataVersion = VERSION.GetIntDataVer(strFwVer);
            int nFwMainVer = VERSION.GetIntMainVer(strFwVer);

            GaltaVia.Data.Structure.Clerk clerk = (GaltaVia.Data.Structure.Clerk)sendData;

            //값 check
            if (clerk.nNo < 1)
            {
                nResult = -1003;	//Clerk의 data가 입력되지 않았습니다.
                return btReturn;
            }

            //packet 생성
            btLength = Language.GetBufferAsCodePage( string.Format("C41F33,04{0:X4}", clerk.nNo), nLanguage );
            // One extra byte is allocated for the line feed terminator.
            btReturn = new byte[btLength.Length + 1];
            
            Buffer.BlockCopy(btLength, 0, btReturn, nIndex, btLength.Length);
            
            btReturn[btLength.Length] = 0x0A;

            if (btReturn.Length > 0)
                nResult = ConstDefine.PACKET_OK;
            else
                nResult = ConstDefine.PACKET_NONE;

            return btReturn;
        }


        /// <summary>
        /// Builds the delete-all command, which is the fixed text "C41F32,04" plus a line feed.
        /// sendData is neither read nor checked, so this succeeds even when no clerk is supplied.
        /// </summary>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btLength = null;

            byte[] btReturn = null;					// 리턴 값이 들어갈 변수

            string strModel = "";
            string strFwVer = "";

            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Client) scaleConnect).ScaleInfo.GetModel();
                strFwVer = ((Client) scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Port) scaleConnect).ScaleInfo.GetModel();
                strFwVer = ((Port) scaleConnect).ScaleInfo.GetVersion();
            }

            int nLength = 0;			//데이터 Length 전용 변수
            int nIndex = 0;				//중첩 생성시 index 변수

            string strNation = VERSION.GetNation(strFwVer);
            int nDataVersion = VERSION.GetIntDataVer(strFwVer);
            int nFwMainVer = VERSION.GetIntMainVer(strFwVer);

            btLength = Language.GetBufferAsCodePage( string.Format("C41F32,04"), nLanguage );
            btReturn = new byte[btLength.Length + 1];

            Buffer.BlockCopy(btLength, 0, btReturn, nIndex, btLength.Length);
            btReturn[btLength.Length] = 0x0A;

            if (btReturn.Length > 0)
                nResult = ConstDefine.PACKET_OK;
            else
                nResult = ConstDefine.PACKET_NONE;

            return btReturn;
        }




        /// <summary>
        /// Parses the reply to a write packet. The status byte 'O' carries four hex digits and 'E'
        /// carries two, and both map to nCommState. The returned Clerk is empty apart from nNo,
        /// which is set to 0 on error replies.
        /// </summary>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Clerk IRecvData = new GaltaVia.Data.Structure.Clerk();
            int jIndex = 0;

            // An empty chunk fails at once without touching the connection buffer or nResult.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = ConstDefine.COMMSTATE_FAIL;
                return IRecvData;
            }

            // The chunk is appended to the connection buffer. Until a whole reply has arrived, an
            // empty Clerk is returned and the caller is expected to feed the next chunk.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ConstDefine.PACKET_OK)
            {
                string.Format("packet count:{0}", ((ScaleDevice)scaleConnect).m_nRecvCurSize);
                return IRecvData;
            }

            byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;

            // Parsing uses the accumulated connection buffer, not btNowBuffer, because a reply may
            // span several chunks.
            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Client) scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client) scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Port) scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port) scaleConnect).m_arrRecvBuffer;
            }

            int dataLength = 0;
            int nLength = 0;
            int nError = 0;

            // Check Error Code
            jIndex = RecvHandler.GetDataPosition(arrRecvBuffer, nRecvCurSize);

            string strValue = "";

            if (jIndex < nRecvCurSize)
            {
                // Example: "O0001" reads "0001" as hex 1 and sets COMMSTATE_FINISH. The range
                // check first confirms that all four digits are inside the received bytes.
                if (arrRecvBuffer[jIndex] == ConstDefine.ASCII_O)
                {
                    jIndex += 1;

                    dataLength = 4;
                    if (!IsInRecvRange(jIndex, dataLength, nRecvCurSize))
                    {
                        nCommState = ConstDefine.COMMSTATE_FAIL;
                        return IRecvData;
                    }
                    byte[] btValue = new byte[dataLength];

                    Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, dataLength);

                    // Convert.ToInt32 with base 16 throws FormatException on a non-hex character.
                    // That exception is not caught here.
                    nError = Convert.ToInt32(Language.GetStringOfBuffer(btValue), 16);
                    switch (nError)
                    {
                        case 1:		// 정상
                            nCommState = ConstDefine.COMMSTATE_FINISH;
                            break;
                        case ConstDefine.SC02_REFUSE:		// 거부(&SC82)
                            nCommState = ConstDefine.COMMSTATE_ERR_CMD;
                            break;
                        case ConstDefine.SC02_ERR_CHECKSUM:	// 체크섬 에러(&SC99)
                            nCommState = -89;
                            break;
                        // Codes without a mapping are passed through as their raw numeric value.
                        default:
                            nCommState = nError;
                            break;

                    }//end of switch (nError)
                }
                else if (arrRecvBuffer[jIndex] == ConstDefine.ASCII_E)	//error
                {
                    // Error replies carry two hex digits after 'E'. For example, "EFE" gives 254,
                    // which is reported as -254.
                    jIndex += 1;

                    dataLength = 2;
                    if (!IsInRecvRange(jIndex, dataLength, nRecvCurSize))
                    {
                        nCommState = ConstDefine.COMMSTATE_FAIL;
                        return IRecvData;
                    }
                    byte[] btValue = new byte[dataLength];

                    Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, dataLength);

                    nError = Convert.ToInt32(Language.GetStringOfBuffer(btValue), 16);
                    switch (nError)
                    {
                        case ConstDefine.EC97_FAIL:		// & s c 97
                            nCommState = ConstDefine.COMMSTATE_FAIL;
                            break;
                        case 254:
                            nCommState = -254;
                            break;
                        default:
                            nCommState = nError;
                            break;

                    }//end of switch (nError)

                    IRecvData.nNo = 0;
                }
                else
                {
                    // Any other status byte counts as failure.
                    nCommState = ConstDefine.COMMSTATE_FAIL;
                    IRecvData.nNo = 0; // Recv는 NO가 넘어올 수 없음.
                }

                // nResult was already PACKET_OK to get here. Setting it again keeps it PACKET_OK
                // in every parsed branch.
                nResult = ConstDefine.PACKET_OK;
            }

            return IRecvData;
        }


        /// <summary>
        /// Parses uploaded clerk records, one or several in a row. It extracts number, level, name,
        /// nickname and password into one Clerk, and also writes the number to the connection's
        /// LastUploadNo. A reply starting with 'R' instead carries a two-hex-digit error code.
        /// </summary>
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            //전달받을 값 객체. Output 변수
            GaltaVia.Data.Structure.Clerk IRecvData = new GaltaVia.Data.Structure.Clerk();

            String strValue = "";
            String strFwVer = "";

            // No null check is done here. CheckRecvPacket with a size of 0 returns without copying
            // anything.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ConstDefine.PACKET_OK)
            {
                return IRecvData;
            }

            byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Client) scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client) scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Port) scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port) scaleConnect).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == 1)
            {
                strFwVer = ((Client) scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strFwVer = ((Port) scaleConnect).ScaleInfo.GetVersion();
            }

            // 1. 클럭 정보 받기
            // buff에서 클럭정보를 뽑아낸후. RecvData에 값을 넣는 작업
            int dataLength = 0; int nLength = 0; int nError = 0;
            int jIndex = 0;
            int saveIndex = 0;
            int checkIndex = 0;
            string strTemp = "";
            byte[] btValue = null;
            Boolean bFlag = false;


            string strNation = VERSION.GetNation(strFwVer);
            int nDataVersion = VERSION.GetIntDataVer(strFwVer);
            int nFwMainVer = VERSION.GetIntMainVer(strFwVer);
            int uploadCount = 0;

            #region 클럭 업로드
            // CheckRecvPacket has already ensured that upload replies start with 'W' or 'R', so
            // the else branch handles the 'R' case.
            if (arrRecvBuffer[jIndex] == ConstDefine.ASCII_W)            //W32F02,NNNNLLL:DATA
            {
                // checkIndex is a stage counter: 0 number, 1 length, 2 level, 3 name, 4 nickname,
                // 5 password, 6 end of record. Every pass first moves jIndex on by one. The stage
                // blocks below run one after another in the same pass, so a stage that finishes
                // hands its current position straight to the next stage. A stage whose tag is not
                // at the current position waits, and the next pass looks one byte later.
                while (jIndex < nRecvCurSize)
                {
                    jIndex += 1;

                    if (checkIndex == 0)
                    {
                        // A comma starts the number digits. The comma itself is skipped so that it
                        // is not collected.
                        if (arrRecvBuffer[jIndex] == 0x2C)  // ',':0x2C
                        {
                            bFlag = true;
                            strValue = "";
                            jIndex += 1;
                        }
                        else if (arrRecvBuffer[jIndex] == 0x4C)  // 'L':0x4C
                        {
                            bFlag = false;
                            checkIndex += 1;
                        }

                        if (bFlag == true)
                        {
                            strValue += Convert.ToChar(arrRecvBuffer[jIndex]);
                        }

                        if (checkIndex == 1)
                        {
                            // Example: ",001AL" collects "001A", which gives 26. It is stored both
                            // in the result and as LastUploadNo, which SetNextUploadNo uses for
                            // the next upload-all request. An empty or non-hex number string
                            // throws here.
                            IRecvData.nNo = Convert.ToUInt32(strValue, 16);
                            if (scaleConnect.GetKind() == 1)
                                ((Client)scaleConnect).LastUploadNo = (int)IRecvData.nNo;
                            else if (scaleConnect.GetKind() == 2)
                                ((Port)scaleConnect).LastUploadNo = (int)IRecvData.nNo;
                        }
                    }

                    if (checkIndex == 1)
                    {
                        // The 'L' that ended stage 0 is consumed here as the start of the length
                        // field. Characters are then collected until ':'.
                        if (arrRecvBuffer[jIndex] == 0x4C)  // 'L':0x4C
                        {
                            bFlag = true;
                            strValue = "";
                            jIndex += 1;
                        }
                        else if (arrRecvBuffer[jIndex] == 0x3A)  // ':':0x3A
                        {
                            bFlag = false;
                            checkIndex += 1;
                        }

                        if (bFlag == true)
                        {
                            strValue += Convert.ToChar(arrRecvBuffer[jIndex]);
                        }

                        if (checkIndex == 2)
                        {
                            Convert.ToUInt16(strValue, 16);
                        }
                    }

                    if (checkIndex == 2)
                    {
                        // Level
                        if (arrRecvBuffer[jIndex] == 0x3A)  // ':':0x3A
                        {
                            strValue = "";
                            jIndex += 1;
                        }
                       
                        // The tag test checks jIndex + 1 first, so a tag split across the end of
                        // the received bytes is never read past nRecvCurSize.
                        if (jIndex + 1 < nRecvCurSize && arrRecvBuffer[jIndex] == 0x4C && arrRecvBuffer[jIndex + 1] == 0x3D)     // "L=": 0x4C3D
                        {
                            // Level is a single hex digit after "L=". For example, "L=3" gives 3.
                            // A second digit would not be read.
                            nLength = 1;
                            jIndex += 2;
                            if (!IsInRecvRange(jIndex, nLength, nRecvCurSize))
                            {
                                nCommState = ConstDefine.COMMSTATE_FAIL;
                                return IRecvData;
                            }
                            btValue = new byte[nLength];

                            Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, nLength);

                            strValue = Language.GetStringOfBuffer(btValue);
                            //Level Check...
                            IRecvData.nLevel = Convert.ToUInt16(strValue, 16);
                            
                            // jIndex now points past the level digit. The name stage runs next in
                            // this same pass at that position.
                            jIndex += nLength;
                            checkIndex += 1;                        
                        }
                    }

                    if (checkIndex == 3)
                    {
                        // Name
                        if (jIndex + 1 < nRecvCurSize && arrRecvBuffer[jIndex] == 0x50 && arrRecvBuffer[jIndex + 1] == 0x3D)     // "P=": 0x503D
                        {
                            nLength = 2;
                            jIndex += 2;
                            if (!IsInRecvRange(jIndex, nLength, nRecvCurSize))
                            {
                                nCommState = ConstDefine.COMMSTATE_FAIL;
                                return IRecvData;
                            }
                            btValue = new byte[nLength];

                            Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, nLength);
                            strValue = Language.GetStringOfBuffer(btValue);
                            nLength = Convert.ToInt32(strValue, 16);    //P= length

                            // The skip of 3 covers the two length digits and the '.' separator.
                            jIndex += 3;                //P=(16 진수 1) .(1)
                            if (!IsInRecvRange(jIndex, nLength, nRecvCurSize))
                            {
                                nCommState = ConstDefine.COMMSTATE_FAIL;
                                return IRecvData;
                            }
                            btValue = new byte[nLength];

                            Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, nLength);

                            strValue = Language.GetStringOfBuffer(btValue);
                            IRecvData.strName = strValue;

                            jIndex += nLength;
                            checkIndex += 1;
                        }
                    }

                    if (checkIndex == 4)
                    {
                        // Nick Name
                        if (jIndex + 1 < nRecvCurSize && arrRecvBuffer[jIndex] == 0x51 && arrRecvBuffer[jIndex + 1] == 0x3D)     // "Q=": 0x513D
                        {
                            nLength = 2;
                            jIndex += 2;
                            if (!IsInRecvRange(jIndex, nLength, nRecvCurSize))
                            {
                                nCommState = ConstDefine.COMMSTATE_FAIL;
                                return IRecvData;
                            }
                            btValue = new byte[nLength];

                            Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, nLength);
                            strValue = Language.GetStringOfBuffer(btValue);
                            nLength = Convert.ToInt32(strValue, 16);    //Q= length

                            jIndex += 3;                //Q=(16 진수 1) .(1)
                            if (!IsInRecvRange(jIndex, nLength, nRecvCurSize))
                            {
                                nCommState = ConstDefine.COMMSTATE_FAIL;
                                return IRecvData;
                            }
                            btValue = new byte[nLength];

                            Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, nLength);

                            strValue = Language.GetStringOfBuffer(btValue);
                            IRecvData.strNickName = strValue;

                            jIndex += nLength;
                            checkIndex += 1;
                        }
                    }

                    if (checkIndex == 5)
                    {
                        // Password
                        if (jIndex + 1 < nRecvCurSize && arrRecvBuffer[jIndex] == 0x52 && arrRecvBuffer[jIndex + 1] == 0x3D)     // "R=": 0x523D
                        {
                            nLength = 2;
                            jIndex += 2;
                            if (!IsInRecvRange(jIndex, nLength, nRecvCurSize))
                            {
                                nCommState = ConstDefine.COMMSTATE_FAIL;
                                return IRecvData;
                            }
                            btValue = new byte[nLength];

                            Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, nLength);

                            strValue = Language.GetStringOfBuffer(btValue);
                            nLength = Convert.ToInt32(strValue, 16);    //R= length

                            jIndex += 3;                //R=(16 진수 1) .(1)
                            if (!IsInRecvRange(jIndex, nLength, nRecvCurSize))
                            {
                                nCommState = ConstDefine.COMMSTATE_FAIL;
                                return IRecvData;
                            }
                            btValue = new byte[nLength];

                            Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, nLength);

                            strValue = Language.GetStringOfBuffer(btValue);
                            IRecvData.strPassword = strValue;

                            jIndex += nLength;
                            checkIndex += 1;
                        }
                    }

                    if (checkIndex == 6)
                    {
                        // After a full record, 'R' ends the stream. 'W' starts another record:
                        // jIndex steps back one so the next pass lands on the 'W' again, and
                        // parsing restarts at stage 0. Later records overwrite the fields they
                        // contain and LastUploadNo, so the result holds the last record's values.
                        if (arrRecvBuffer[jIndex] == 0x52)
                        {
                            break;
                        }
                        else if (arrRecvBuffer[jIndex] == 0x57)
                        {
                            jIndex = jIndex - 1;
                            checkIndex = 0;
                        }
                    }

                }//endof while(jIndex < nRecvCurSize)

                // Finish is reported whenever the loop ends without a range failure, even if not
                // every stage was reached.
                nCommState = ConstDefine.COMMSTATE_FINISH;
            }
            #endregion

            else // Error...
            {
                // An 'R' reply carries a two-hex-digit code after its data position. For example,
                // a code that matches no constant is passed through raw. nNo is cleared because
                // such replies contain no clerk.
                if (arrRecvBuffer[jIndex] == 0x52)
                {
                    jIndex = RecvHandler.GetDataPosition(arrRecvBuffer, nRecvCurSize);

                    IRecvData.nNo = 0;  // Recv는 NO가 넘어올 수 없음.
                    jIndex += 1;
                    dataLength = 2;
                    if (!IsInRecvRange(jIndex, dataLength, nRecvCurSize))
                    {
                        nCommState = ConstDefine.COMMSTATE_FAIL;
                        return IRecvData;
                    }
                    btValue = new byte[dataLength];

                    Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, dataLength);

                    strValue = Language.GetStringOfBuffer(btValue);
                    nError = Convert.ToInt32(strValue, 16);

                    switch (nError)
                    {
                        case ConstDefine.SC02_REFUSE:		// 거부
                            nCommState = ConstDefine.COMMSTATE_ERR_CMD;
                            break;
                        case ConstDefine.SC02_ERR_CHECKSUM:	// 체크섬 에러(&SC99)
                            nCommState = ConstDefine.COMMSTATE_ERR_CHKSUM;
                            break;
                        default:
                            nCommState = nError;
                            break;
                    }//end of switch (nError)
                }
                else //error...
                {
                    // A reply starting with neither 'W' nor 'R' is treated as failure.
                    nCommState = ConstDefine.COMMSTATE_FAIL;
                }
            }

            return IRecvData;
        }

        /// <summary>
        /// Parses the reply to a single-clerk delete. Status byte 'E' plus two hex digits maps to
        /// an error state, and any other status byte means success. On success the reply text is
        /// returned in strName.
        /// </summary>
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            String strValue = "";

            GaltaVia.Data.Structure.Clerk IRecvData = new GaltaVia.Data.Structure.Clerk();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ConstDefine.PACKET_OK)
            {
                return IRecvData;
            }

            byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Client) scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client) scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Port) scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port) scaleConnect).m_arrRecvBuffer;
            }

            // This guards against a connection whose buffer was never set or was just reset to
            // zero bytes.
            if (arrRecvBuffer == null || nRecvCurSize == 0)
            {
                nCommState = ConstDefine.COMMSTATE_FAIL;
                return IRecvData;
            }

            int dataLength = 0;
            int jIndex = 0;
            int nError = 0;
            
            string DataSeq = "";
            int i = 0;

            #region Clerk Name Check
            // Copies from the start position up to the first line feed, or up to the end of the
            // received bytes. Each byte becomes one char by its value, without nLanguage decoding,
            // so multibyte text is not reassembled.
            for (i = 0, jIndex = RecvHandler.GetStartPosition(arrRecvBuffer, nRecvCurSize); jIndex + i < nRecvCurSize && arrRecvBuffer[jIndex + i] != 0x0A; i++)
            {
                DataSeq = DataSeq + Convert.ToChar(arrRecvBuffer[jIndex + i]).ToString();
            }//end of for loop
            #endregion


            // The status byte is looked up separately from the copied text, and the text is kept
            // only for the success branch.
            jIndex = RecvHandler.GetDataPosition(arrRecvBuffer, nRecvCurSize);

            if (jIndex < nRecvCurSize)
            {
                if (arrRecvBuffer[jIndex] == ConstDefine.ASCII_E)	//error
                {
                    // Example: "E86" would read "86" as hex 0x86. Only codes equal to the listed
                    // constants are remapped, and the rest pass through raw.
                    jIndex += 1;
                    dataLength = 2;
                    if (!IsInRecvRange(jIndex, dataLength, nRecvCurSize))
                    {
                        nCommState = ConstDefine.COMMSTATE_FAIL;
                        return IRecvData;
                    }
                    byte[] btValue = new byte[dataLength];
                    Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, dataLength);

                    nError = Convert.ToInt32(Language.GetStringOfBuffer(btValue), 16);
                    switch (nError)
                    {
                        case ConstDefine.EC82_REFUSE:		// 거부 & s c 82
                            nCommState = ConstDefine.COMMSTATE_ERR_CMD;
                            break;
                        case ConstDefine.EC86_NOT_FOUND_NO:	// 클럭 번호를 찾지 못 함
                            nCommState = -86;
                            break;
                        case ConstDefine.EC99_ERR_CHECKSUM:	// 체크섬 에러(&s c 9 9)
                            nCommState = ConstDefine.COMMSTATE_ERR_CHKSUM;
                            break;
                        default:
                            nCommState = nError;
                            break;
                    }//end of switch nError

                    IRecvData.nNo = 0;
                }
                else
                {
                    // Success stores the raw reply line, not a clerk name, in strName.
                    IRecvData.strName = DataSeq;
                    nCommState = ConstDefine.COMMSTATE_FINISH;
                }
                
                nResult = ConstDefine.PACKET_OK;
            }

            return IRecvData;
        }


        /// <summary>
        /// Works like Interprete4Delete but returns a SaleMsg. It has no not-found mapping, and it
        /// does not clear a number on error. Success likewise puts the reply line in strName and
        /// sets finish.
        /// </summary>
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.SaleMsg IRecvData = new GaltaVia.Data.Structure.SaleMsg();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ConstDefine.PACKET_OK)
            {
                return IRecvData;
            }
            byte[] arrRecvBuffer = null;        //Recv용 버퍼 선언
            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Client) scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client) scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Port) scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port) scaleConnect).m_arrRecvBuffer;
            }

            if (arrRecvBuffer == null || nRecvCurSize == 0)
            {
                nCommState = ConstDefine.COMMSTATE_FAIL;
                return IRecvData;
            }

            int dataLength = 0;
            int jIndex = 0;
            int nError = 0;

            string DataSeq = "";
            int i = 0;

            #region Clerk Name Check
            // The same byte-per-char copy up to the first line feed as in Interprete4Delete.
            for (i = 0, jIndex = RecvHandler.GetStartPosition(arrRecvBuffer, nRecvCurSize); jIndex + i < nRecvCurSize && arrRecvBuffer[jIndex + i] != 0x0A; i++)
            {
                DataSeq = DataSeq + Convert.ToChar(arrRecvBuffer[jIndex + i]).ToString();
            }//end of for loop
            #endregion


            jIndex = RecvHandler.GetDataPosition(arrRecvBuffer, nRecvCurSize);

            if (jIndex < nRecvCurSize)
            {
                if (arrRecvBuffer[jIndex] == ConstDefine.ASCII_E)	//error
                {
                    jIndex += 1;
                    dataLength = 2;
                    if (!IsInRecvRange(jIndex, dataLength, nRecvCurSize))
                    {
                        nCommState = ConstDefine.COMMSTATE_FAIL;
                        return IRecvData;
                    }
                    byte[] btValue = new byte[dataLength];
                    Buffer.BlockCopy(arrRecvBuffer, jIndex, btValue, 0, dataLength);

                    // Codes without a mapping, including any not-found code, are passed through as
                    // their raw value.
                    nError = Convert.ToInt32(Language.GetStringOfBuffer(btValue), 16);
                    switch (nError)
                    {
                        case ConstDefine.EC82_REFUSE:		// 거부 & s c 82
                            nCommState = ConstDefine.COMMSTATE_ERR_CMD;
                            break;
                        case ConstDefine.EC99_ERR_CHECKSUM:	// 체크섬 에러(&s c 9 9)
                            nCommState = ConstDefine.COMMSTATE_ERR_CHKSUM;
                            break;
                        default:
                            nCommState = nError;
                            break;
                    }//end of switch nError

                }
                else
                {
                    IRecvData.strName = DataSeq;
                    nCommState = ConstDefine.COMMSTATE_FINISH;
                }
                nResult = ConstDefine.PACKET_OK;
            }

            return IRecvData;
        }


        /// <summary>
        /// True when count bytes starting at index lie within the received data. For example, index
        /// 10 and count 4 pass with 14 bytes received and fail with 13. Negative inputs always
        /// fail, which protects the BlockCopy calls that follow.
        /// </summary>
        private static bool IsInRecvRange(int nIndex, int nCount, int nRecvCurSize)
        {
            return nIndex >= 0 && nCount >= 0 && nIndex + nCount <= nRecvCurSize;
        }


        /// <summary>
        /// Appends a chunk to the connection's receive buffer and decides whether a whole reply is
        /// present. The decision rule depends on the work type. It resets the buffer and both
        /// counters when the data overflows the buffer or starts with an unexpected byte. It
        /// returns PACKET_OK when the reply is complete, PACKET_NONE when the data was discarded,
        /// and otherwise the initial value.
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // This initial value is returned whenever the reply is not yet complete, or when the
            // chunk is empty. Callers compare only against PACKET_OK.
            int nResult = 8;

            int nRecvCurSize = 0;
            int nRecvExpectSize = 0;

            int nWorkType = 0;

            byte[] arrRecvBuffer = null;

            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Client) scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Client) scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Client) scaleConnect).WorkType;
                arrRecvBuffer = ((Client) scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Port) scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Port) scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Port) scaleConnect).WorkType;
                arrRecvBuffer = ((Port) scaleConnect).m_arrRecvBuffer;
            }

            // If the chunk is larger than its source array, or would overflow the connection
            // buffer when appended, everything received so far is discarded and PACKET_NONE is
            // returned.
            if (nRecvSize > 0 &&
                (nRecvSize > btRecvBuffer.Length ||
                 (nRecvCurSize > 0 ? nRecvCurSize : 0) + nRecvSize > arrRecvBuffer.Length))
            {
                Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                if (scaleConnect.GetKind() == 1)
                {
                    ((Client) scaleConnect).m_nRecvCurSize = 0;
                    ((Client) scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == 2)
                {
                    ((Port) scaleConnect).m_nRecvCurSize = 0;
                    ((Port) scaleConnect).m_nRecvExpectSize = 0;
                }
                return ConstDefine.PACKET_NONE;
            }

            // A reply already in progress: the chunk is appended after the bytes held so far.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                //Copy수신 버퍼에 Count 만큼 더해 줌.
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nRecvCurSize, nRecvSize);
                nRecvCurSize = nRecvCurSize + nRecvSize;
            }
            else if (nRecvSize > 0)
            {			//아직 하나도 수신받지 않음.
                // For the first chunk, the buffer is cleared first so that bytes from an earlier,
                // longer reply cannot sit past the new data. A chunk size of 0 or less returns
                // just below without changing any state.
                Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else return nResult;

            //수신패킷 갯수 셋
            if (scaleConnect.GetKind() == 1)
            {
                ((Client) scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((Port) scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }

            //패킷구분 및 Data 카운트 체크
            if (nWorkType == Work.Type.CLERK_UPLOAD ||
                nWorkType == Work.Type.CLERK_UPLOAD_ONE ||
                nWorkType == Work.Type.CLERK_UPLOAD_ALL)
            {
                // Upload replies must begin with 'W' (records) or 'R' (error). Anything else drops
                // the buffer so that the next chunk starts fresh.
                if (arrRecvBuffer[0] != ConstDefine.ASCII_W && arrRecvBuffer[0] != ConstDefine.ASCII_R)
                {
                    Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                    if (scaleConnect.GetKind() == 1)
                    {
                        ((Client) scaleConnect).m_nRecvCurSize = 0;
                        ((Client) scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == 2)
                    {
                        ((Port) scaleConnect).m_nRecvCurSize = 0;
                        ((Port) scaleConnect).m_nRecvExpectSize = 0;
                    }

                    return ConstDefine.PACKET_NONE;
                }

                int nLength;
                string strcheckPacket = string.Format("expectsize:{0}  cursize:{1}", nRecvExpectSize, nRecvCurSize);

                if (arrRecvBuffer[0] == ConstDefine.ASCII_W)
                {
                    //수신 예상 갯수 셋
                    if (nRecvExpectSize == 0)
                    {
                        // The expected size is computed once, when at least 16 bytes are present
                        // and none is stored yet. Four characters at offset 11 are read as hex and
                        // 17 is added. For example, "0020" gives 32 + 17 = 49. The result is
                        // stored on the connection so later chunks reuse it. Non-hex characters
                        // there make Convert throw.
                        if (nRecvCurSize >= 16)
                        {
                            byte[] buffer = new byte[4];
                            Buffer.BlockCopy(arrRecvBuffer, 11, buffer, 0, 4);	//1D 2D 3D 서브FI1 LLLL  또는 1D D2D 3D 서브FI1 NNNNL LLLL
                            nRecvExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(buffer), 16);
                            nRecvExpectSize += 17;

                            if (scaleConnect.GetKind() == 1)
                            {
                                ((Client) scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {
                                ((Port) scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                            }
                        }
                    }
                }
                else if (arrRecvBuffer[0] == ConstDefine.ASCII_R)
                {
                    // 'R' replies have a fixed expected size of 8. It is not stored on the
                    // connection.
                    nRecvExpectSize = 8;
                }

                // The reply is complete once the bytes held reach a known, positive expected size.
                // Until 16 bytes of a 'W' reply have arrived, the expected size stays 0 and the
                // initial value is returned.
                if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0)
                {
                    nResult = ConstDefine.PACKET_OK;
                }
            }
            else
            {
                string strcheckPacket = string.Format("check count:{0}", nRecvCurSize);

                // All other work types accept replies starting with 0x5E, 'C' or 'R'. Any other
                // first byte clears the buffer and returns PACKET_NONE.
                if (nRecvCurSize > 0)
                {
                    if (arrRecvBuffer[0] != 0x5E &&
                        arrRecvBuffer[0] != ConstDefine.ASCII_C &&
                        arrRecvBuffer[0] != ConstDefine.ASCII_R)
                    {
                        if (scaleConnect.GetKind() == 1)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            ((Client) scaleConnect).m_nRecvCurSize = 0;
                            ((Client) scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            ((Port) scaleConnect).m_nRecvCurSize = 0;
                            ((Port) scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return ConstDefine.PACKET_NONE;
                    }

                    //':'(0x3A) 이후에 Command 값이 들어옴. 그 값이 없으면 완료 못함. 
                    for (int jIndex = 0; jIndex < nRecvCurSize; jIndex++)
                    {
                        // Completion means some ':' is followed by a byte that is not an ASCII
                        // digit or letter. For example, ":0001" followed by a line feed completes
                        // at the line feed. If no such byte follows, the outer loop goes on to any
                        // later ':' and otherwise waits for more data.
                        if (arrRecvBuffer[jIndex] == 0x3A)
                        {
                            jIndex++;
                            for (int iIndex = jIndex; iIndex < nRecvCurSize; iIndex++)
                            {
                                char cc = (char)arrRecvBuffer[iIndex];
                                // The ranges 48–57, 65–90 and 97–122 are the ASCII digits,
                                // uppercase letters and lowercase letters. Only a byte outside all
                                // three ends the scan.
                                if (cc < 48 || cc > 57)
                                {
                                    if (cc < 65 || cc > 90)
                                    {
                                        if (cc < 97 || cc > 122) 
                                        {
                                            
                                            nResult = ConstDefine.PACKET_OK;
                                            return nResult;
                                        }
                                    }
                                }
                            }//end of for
                        }//end of if
                    }//end of for
                }
            }//end of if의 else

            return nResult;
        }

    }//endof class Clerk
}//endof namespace Cl5k
