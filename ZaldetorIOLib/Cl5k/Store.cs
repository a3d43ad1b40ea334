/*
 * Builds and parses the text packets that register, read back and delete store records on a scale
 * reached through either an Ethernet client or a serial port. MakePacket and RecvPacket both read
 * the WorkType held on the connection and pick the matching builder or interpreter, so that value
 * must be set before either call and stay the same from send to reply. Replies can arrive in
 * pieces: each interpreter first hands the new bytes to CheckRecvPacket, which appends them to the
 * connection's own receive buffer and size counters and reports success only once a whole reply is
 * there. For upload-all, the interpreter records the last store number on the connection, and the
 * next MakePacket call asks for that number plus one.
 */
using System;
using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Ethernet = Zaldetor.Ethernet;
using Serial = Zaldetor.Serial;



namespace Cl5k
{
    /// <summary>
    /// Holds no state of its own; every method is static, and the receive buffer, counters, work
    /// type and last uploaded number all live on the IConnect passed in, so each connection keeps
    /// its own.
    /// </summary>
    public static class Store
    {
        /// <summary>
        /// Chooses a packet builder from the connection's WorkType and returns the bytes to send,
        /// or null; nResult is set by the chosen builder.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;

            // GetKind 1 is treated as Ethernet.Client and 2 as Serial.Port throughout this class;
            // any other kind leaves the work type at 0.
            int nWorkType = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nWorkType = ((Serial.Port)scaleConnect).WorkType;
            }

            // When no case matches, the method returns null and leaves nResult as the caller
            // passed it.
            switch (nWorkType)
            {
                case (int)WorkType.WRITE_STORE_DOWNLOAD:
                    btSendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)WorkType.WRITE_STORE_UPLODAD:
                    btSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)WorkType.WRITE_STORE_UPLODAD_ONE:
                    btSendBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                // Upload-all reuses the single-record upload packet, but first replaces the
                // requested number with the last number received plus one, so repeated calls step
                // through the records in turn.
                case (int)WorkType.WRITE_STORE_UPLOAD_ALL: 
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)WorkType.WRITE_STORE_DELETE:
                    btSendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)WorkType.WRITE_STORE_DELETE_ALL:
                    btSendBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return btSendBuffer;
        }


        /// <summary>
        /// Chooses an interpreter from the same WorkType that MakePacket used, so the connection
        /// must not be switched to another job between sending and receiving.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData interpreteData = null;

            int nWorkType = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nWorkType = ((Serial.Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case (int)WorkType.WRITE_STORE_DOWNLOAD:
                    interpreteData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)WorkType.WRITE_STORE_UPLODAD:
                // Both single-record upload kinds share one interpreter, since the reply format
                // does not depend on how the request was made.
                case (int)WorkType.WRITE_STORE_UPLODAD_ONE:
                    interpreteData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)WorkType.WRITE_STORE_UPLOAD_ALL:
                    interpreteData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // The mapping is applied after the interpreter has set nCommState, so it
                    // rewrites the interpreter's result only for upload-all.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case (int)WorkType.WRITE_STORE_DELETE:
                    interpreteData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)WorkType.WRITE_STORE_DELETE_ALL:
                    interpreteData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return interpreteData;
        }


        #region 전체 업로드를 위한 함수
        /// <summary>
        /// Reads LastUploadNo, which Interprete4Upload writes on the connection, and sets nNo on
        /// the outgoing Store object to that value plus one; for example, after record 4 was
        /// received, the next request is for record 5, and a fresh connection with LastUploadNo 0
        /// starts at 1.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nValue = 0;
            if (scaleConnect.GetKind() == 1)
            {
                nValue = ((Ethernet.Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nValue = ((Serial.Port)scaleConnect).LastUploadNo;
            }
            ((GaltaVia.Data.Structure.Store)sendData).nNo = (uint)(++nValue);
        }

        /// <summary>
        /// Any state other than -99 and 1 is returned unchanged.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int nChangeCommState = nCommState;
            
            switch (nCommState)
            {
                case -99:
                    nChangeCommState = 1; //원인 : 변환 코드를 추가해도 데이타가 없다고 저울이 응답을 보내게 된다. 때문에 성공이라고 생각한다. 실제 데이타가 없다는 것은 오류가 아니다.
                    break;
                case 1:
                    nChangeCommState = -101; //원인 : 하나씩 요청하지 않기 때문에 -101을 임의로 붙여준다.
                    break;
            }

            return nChangeCommState;
        }
        #endregion

        #region 1000 - WRITE_STORE_UPDATE - 등록/수정

        /// <summary>
        /// Builds a register/update packet: a body of tagged fields followed by a one-byte BCC,
        /// preceded by an ASCII header carrying the store number and the body length. It returns
        /// null with STORE_ERROR_REGISTERNO_NOT_DEFINE when nNo is 0, and SUCCESS otherwise.
        /// </summary>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendTotalArray = null;
            // The name, phone and description, with their prefixes and the BCC byte, must all fit
            // in this fixed 4096-byte scratch buffer, because BlockCopy writes into it without
            // growing it.
            byte[] btSendBuffer = new byte[4096];

            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nSubLength = 0;
            int nTotalLength = 0;

            int nDataVersion;
            int nMainVersion;
            VERSION.GetNation(strVersion);
            nDataVersion = VERSION.GetIntDataVer(strVersion);
            nMainVersion = VERSION.GetIntMainVer(strVersion);

            // The nation code read from the version string selects how the name and description
            // are converted from Unicode.
            int nNation = VERSION.GetNation(strVersion);

            GaltaVia.Data.Structure.Store sendStore = (GaltaVia.Data.Structure.Store)sendData;
            // Store number 0 is rejected before anything is built, as the header needs a number of
            // at least 1.
            if (sendStore.nNo < 1)
            {
                nResult = (int)WriteResult.STORE_ERROR_REGISTERNO_NOT_DEFINE;
                return btSendTotalArray;
            }

            // Each non-empty field is written as a tag, two hex length digits and a dot, then the
            // raw bytes; for a name that encodes to 10 bytes the prefix is "P=0A.". Empty or null
            // fields are left out entirely.
            if (!string.IsNullOrEmpty(sendStore.strName))
            {
                byte[] btNamePacket = Language.GetBufferFromUniCode(sendStore.strName, nLanguage, nNation);
                nSubLength = btNamePacket.Length;
                byte[] btSendPrefix = Language.GetBufferAsCodePage(string.Format("P={0:X2}.", nSubLength), nLanguage);

                Buffer.BlockCopy(btSendPrefix, 0, btSendBuffer, nTotalLength, btSendPrefix.Length);
                nTotalLength += btSendPrefix.Length;

                Buffer.BlockCopy(btNamePacket, 0, btSendBuffer, nTotalLength, nSubLength);
                nTotalLength += nSubLength;
            }

            if (!string.IsNullOrEmpty(sendStore.strTel))
            {
                // The phone number goes through the plain code-page conversion rather than the
                // nation-aware one used for the name and description.
                byte[] btTelPacket = Language.GetBufferAsCodePage(sendStore.strTel, nLanguage);
                nSubLength = btTelPacket.Length;
                byte[] btSendPrefix = Language.GetBufferAsCodePage(string.Format("T={0:X2}.", nSubLength), nLanguage);

                Buffer.BlockCopy(btSendPrefix, 0, btSendBuffer, nTotalLength, btSendPrefix.Length);
                nTotalLength += btSendPrefix.Length;

                Buffer.BlockCopy(btTelPacket, 0, btSendBuffer, nTotalLength, nSubLength);
                nTotalLength += nSubLength;
            }

            if (!string.IsNullOrEmpty(sendStore.strDescription))
            {
                byte[] btCommentPacket = Language.GetBufferFromUniCode(sendStore.strDescription, nLanguage, nNation);
                nSubLength = btCommentPacket.Length;

                byte[] btSendPrefix = Language.GetBufferAsCodePage(string.Format("S={0:X2}.", nSubLength), nLanguage);

                Buffer.BlockCopy(btSendPrefix, 0, btSendBuffer, nTotalLength, btSendPrefix.Length);
                nTotalLength += btSendPrefix.Length;

                Buffer.BlockCopy(btCommentPacket, 0, btSendBuffer, nTotalLength, nSubLength);
                nTotalLength += nSubLength;
            }

            // The body length is saved before the BCC is appended, so the header states the length
            // of the fields alone and not the checksum byte.
            nSubLength = nTotalLength;
            // The BCC covers only the field bytes at offsets 0 to nTotalLength-1, not the header
            // that is added afterwards.
            btSendBuffer[nTotalLength] = CHECKSUM.GetBcc(btSendBuffer, 0, nTotalLength);

            nTotalLength += 1;

            // For example, store 5 with only a two-byte name gives a body "P=02." plus 2 bytes, 7
            // in total, so the header is "W32F01,0005L007:", followed by those 7 bytes and the BCC
            // byte.
            string strPacketPrefix = string.Format("W32F01,{0:X4}L{1:X3}:", sendStore.nNo, nSubLength);

            // From here nSubLength is the body length including the BCC, which is the number of
            // bytes copied after the header.
            nSubLength = nTotalLength;
            nTotalLength = 0;
            byte[] btSendPrefix22 = Language.GetBufferAsCodePage(strPacketPrefix, nLanguage);
            if (btSendTotalArray == null)
            {
                btSendTotalArray = new byte[nSubLength + btSendPrefix22.Length];
            }
            Buffer.BlockCopy(btSendPrefix22, 0, btSendTotalArray, nTotalLength, btSendPrefix22.Length);
            nTotalLength += btSendPrefix22.Length;

            Buffer.BlockCopy(btSendBuffer, 0, btSendTotalArray, nTotalLength, nSubLength);
            nTotalLength += nSubLength;

            nResult = (int)WriteResult.SUCCESS;
            return btSendTotalArray;
        }
        #endregion

        #region 2000 - WRITE_STORE_UPLODAD - 업로드
        /// <summary>
        /// Builds the request to read one store record back: "R33F01," with the number in at least
        /// four hex digits, then a line feed. It returns null with
        /// STORE_ERROR_REGISTERNO_NOT_DEFINE when nNo is 0.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;

            byte[] btTotalBuffer = null;

            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nTotalLength = 0;

            int nDataVersion;
            int nMainVersion;
            VERSION.GetNation(strVersion);
            nDataVersion = VERSION.GetIntDataVer(strVersion);
            nMainVersion = VERSION.GetIntMainVer(strVersion);

            GaltaVia.Data.Structure.Store sendStore = (GaltaVia.Data.Structure.Store)sendData;
            if (sendStore.nNo < 1)
            {
                nResult = (int)WriteResult.STORE_ERROR_REGISTERNO_NOT_DEFINE;
                return btTotalBuffer;
            }

            // For example, nNo 26 gives "R33F01,001A".
            btSendBuffer = Language.GetBufferAsCodePage(string.Format("R33F01,{0:X4}", sendStore.nNo), nLanguage);

            btTotalBuffer = new byte[btSendBuffer.Length + 1];

            Buffer.BlockCopy(btSendBuffer, 0, btTotalBuffer, nTotalLength, btSendBuffer.Length);
            nTotalLength += btSendBuffer.Length;

            // The extra byte allocated above holds the line feed that ends the request.
            btTotalBuffer[btSendBuffer.Length] = (byte)0x0A;

            if (btTotalBuffer.Length == 0)
                nResult = (int)WriteResult.FAIL;
            else
                nResult = (int)WriteResult.SUCCESS;

            return btTotalBuffer;
        }
        #endregion

        #region 2001 - WRITE_STORE_UPLODAD_ONE - 단일업로드
        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }
        #endregion

        #region 5000 - WRITE_STORE_DELETE_ONE - 단일삭제
        /// <summary>
        /// Builds the request to delete one store record: "C41F33,01" followed by the number in at
        /// least four hex digits and a line feed; for example, nNo 26 gives "C41F33,01001A". A
        /// number of 0 is rejected as in the other builders.
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;

            byte[] btTotalBuffer = null;

            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nTotalLength = 0;

            int nDataVersion;
            int nMainVersion;
            VERSION.GetNation(strVersion);
            nDataVersion = VERSION.GetIntDataVer(strVersion);
            nMainVersion = VERSION.GetIntMainVer(strVersion);

            GaltaVia.Data.Structure.Store sendStore = (GaltaVia.Data.Structure.Store)sendData;
            if (sendStore.nNo < 1)
            {
                nResult = (int)WriteResult.STORE_ERROR_REGISTERNO_NOT_DEFINE;
                return btTotalBuffer;
            }

            btSendBuffer = Language.GetBufferAsCodePage(string.Format("C41F33,01{0:X4}", sendStore.nNo), nLanguage);

            btTotalBuffer = new byte[btSendBuffer.Length + 1];

            Buffer.BlockCopy(btSendBuffer, 0, btTotalBuffer, nTotalLength, btSendBuffer.Length);
            nTotalLength += btSendBuffer.Length;

            btTotalBuffer[btSendBuffer.Length] = (byte)0x0A;

            if (btTotalBuffer.Length == 0)
                nResult = (int)WriteResult.FAIL;
            else
                nResult = (int)WriteResult.SUCCESS;

            return btTotalBuffer;
        }
        #endregion

        #region 5001 - WRITE_STORE_DELETE_ALL - 전체삭제
        /// <summary>
        /// Builds the fixed delete-all request "C41F32,01" plus a line feed. sendData is never
        /// read, so no store number is needed and the result is always SUCCESS.
        /// </summary>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;

            byte[] btTotalBuffer = null;

            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == 1)
            {
                strModel = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strModel = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nTotalLength = 0;

            int nDataVersion;
            int nMainVersion;
            VERSION.GetNation(strVersion);
            nDataVersion = VERSION.GetIntDataVer(strVersion);
            nMainVersion = VERSION.GetIntMainVer(strVersion);

            btSendBuffer = Language.GetBufferAsCodePage(string.Format("C41F32,01"), nLanguage);

            btTotalBuffer = new byte[btSendBuffer.Length + 1];

            Buffer.BlockCopy(btSendBuffer, 0, btTotalBuffer, nTotalLength, btSendBuffer.Length);
            nTotalLength += btSendBuffer.Length;

            btTotalBuffer[btSendBuffer.Length] = (byte)0x0A;

            if (btTotalBuffer.Length == 0)
                nResult = (int)WriteResult.FAIL;
            else
                nResult = (int)WriteResult.SUCCESS;

            return btTotalBuffer;
        }
        #endregion





        /// <summary>
        /// Interprets the reply to a register/update packet. nResult reports whether a complete
        /// reply has been assembled, and nCommState carries the scale's answer; the returned Store
        /// is empty except that nNo is reset to 0 on an 'E' reply.
        /// </summary>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Store interpreteData = new GaltaVia.Data.Structure.Store();

            // An empty read sets nCommState to STORE_RECV_FAIL and returns without touching
            // nResult or the connection's receive buffer.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = (int)WriteResult.STORE_RECV_FAIL; //D 9.11 - TimeOut Err
                return interpreteData;
            }

            // While the reply is still incomplete, CheckRecvPacket returns a non-success value and
            // the method returns an empty Store with nCommState untouched.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != (int)WriteResult.SUCCESS)
            {
                return interpreteData;
            }

            byte[] btPacket = null;
            int nRecvSize = 0;

            // Parsing works on the accumulated buffer held by the connection, not on btNowBuffer,
            // which may hold only the last fragment.
            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btPacket = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                btPacket = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            int nSize = 0;
            byte[] btStrCheck;

            // The reply code is read from the index GetDataPosition returns; if that index is past
            // the received size, nCommState is left unchanged and nResult stays as CheckRecvPacket
            // set it.
            int i = RecvHandler.GetDataPosition(btPacket, nRecvSize);
            if (i < nRecvSize)
            {
                // An 'O' reply carries a four-hex-digit status; a value equal to
                // WriteResult.SUCCESS is reported as success, and any value without its own case
                // is passed through as read.
                if (btPacket[i] == 0x4F) //'O'
                {
                    i++;
                    nSize = 4;
                    btStrCheck = new byte[nSize];
                    Buffer.BlockCopy(btPacket, i, btStrCheck, 0, nSize);
                    int nCurStatus = Convert.ToInt32(Language.GetStringOfBuffer(btStrCheck), 16);
                    switch (nCurStatus)
                    {
                        case (int)WriteResult.SUCCESS:
                            nCommState = (int)WriteResult.SUCCESS;
                            break;
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -89;
                            break;
                        default:
                            nCommState = nCurStatus;
                            break;
                    }
                }
                else if (btPacket[i] == 0x45) //'E'
                {
                    // An 'E' reply carries only two hex digits, so a code of 0x97 becomes
                    // STORE_RECV_FAIL and 0xFE becomes -254.
                    i++;
                    nSize = 2;
                    btStrCheck = new byte[nSize];
                    Buffer.BlockCopy(btPacket, i, btStrCheck, 0, nSize);
                    int nCurStatus = Convert.ToInt32(Language.GetStringOfBuffer(btStrCheck), 16);
                    switch (nCurStatus)
                    {
                        case 0x97:
                            nCommState = (int)WriteResult.STORE_RECV_FAIL;
                            break;
                        case 0xFE:
                            nCommState = -254;
                            break;
                        default:
                            nCommState = nCurStatus;
                            break;
                    }
                    interpreteData.nNo = 0;
                }
                else //D 10.11 - Recv other packet must be invalid
                {
                    nCommState = (int)WriteResult.STORE_RECV_FAIL;
                }
                // Once a reply code was read, nResult is SUCCESS even when nCommState reports an
                // error from the scale, so callers must check nCommState for the outcome.
                nResult = (int)WriteResult.SUCCESS;
            }

            return interpreteData;
        }

        /// <summary>
        /// Parses the reply to an upload request. A reply that starts with 'W' holds one or more
        /// records, and the method fills one Store from them; a reply that starts with 'R' holds
        /// only a two-hex-digit status. For upload-all, the number of each record parsed is stored
        /// as LastUploadNo on the connection.
        /// </summary>
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Store interpreteData = new GaltaVia.Data.Structure.Store();

            byte[] btTempBuffer = null;
            string strText = "";

            // Unlike the download and delete interpreters, this one has no empty-buffer check of
            // its own and relies on CheckRecvPacket to return early when nNowSize is 0.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != (int)WriteResult.SUCCESS)
            {
                return interpreteData;
            }

            byte[] btPacket = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btPacket = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                btPacket = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            string strVersion = "";

            if (scaleConnect.GetKind() == 1)
            {
                strVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            string strTemp = "";

            int nSize = 0;
            int nPosition = 0;
            int i = 0;
            int nStatus = 0;

            int nDataVersion;
            int nMainVersion;

            byte[] btStrCheck = null;
            int nNation = VERSION.GetNation(strVersion);
            nDataVersion = VERSION.GetIntDataVer(strVersion);
            nMainVersion = VERSION.GetIntMainVer(strVersion);

            int nCurStatus = 0;
            bool bUse = false;
            bool bValid = true;
            // A 'W' reply is walked by a small state machine: stage 0 reads the number after ','
            // up to 'L', stage 1 the length after 'L' up to ':', stages 2 to 4 the "P=", "T=" and
            // "S=" fields, and stage 5 looks for the end or the next record.
            if (btPacket[0] == 0x57) //'W' (ASCII)
            {
                while (i < nRecvSize)
                {
                    // i is advanced before the first test, so byte 0, the 'W' that chose this
                    // branch, is never fed to the stage logic.
                    i++;
                    // Several stage blocks can run in one pass, because each one tests nStatus
                    // after the block before it may have raised it.
                    if (nStatus == 0)
                    {
                        if (btPacket[i] == 0x2C) //',' (ASCII)
                        {
                            bUse = true;
                            strTemp = "";
                            i++;
                        }
                        else if (btPacket[i] == 0x4C) //'L' (ASCII)
                        {
                            bUse = false;
                            ++nStatus;
                        }
                        // Characters are collected only between ',' and 'L'; on the ',' pass, i
                        // was already moved past the comma, so the first digit is taken in the
                        // same pass.
                        if (bUse)
                        {
                            strTemp += Convert.ToChar(btPacket[i]).ToString();
                        }
                        // When 'L' ends the number, the collected hex digits become nNo, and the
                        // same value is written to the connection so SetNextUploadNo can ask for
                        // the next record.
                        if (nStatus == 1)
                        {
                            interpreteData.nNo = Convert.ToUInt32(strTemp, 16);
                            if (scaleConnect.GetKind() == 1)
                            {
                                ((Ethernet.Client)scaleConnect).LastUploadNo = (int)interpreteData.nNo;
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {
                                ((Serial.Port)scaleConnect).LastUploadNo = (int)interpreteData.nNo;
                            }
                        }
                    }
                    if (nStatus == 1)
                    {
                        if (btPacket[i] == 0x4C) //'L' (ASCII)
                        {
                            bUse = true;
                            strTemp = "";
                            i++;
                        }
                        else if (btPacket[i] == 0x3A) //':' (ASCII)
                        {
                            bUse = false;
                            ++nStatus;
                        }
                        if (bUse)
                        {
                            strTemp += Convert.ToChar(btPacket[i]).ToString();
                        }
                        if (nStatus == 2)
                        {
                            Convert.ToUInt16(strTemp, 16);
                        }
                    }
                    // Stages 2 to 4 each advance only when their tag is found at the current byte,
                    // so a stage whose tag is absent keeps scanning forward until the loop ends.
                    if (nStatus == 2)
                    {
                        if (btPacket[i] == 0x3A) //':' (ASCII)
                        {
                            strTemp = "";
                            i++;
                        }
                        // The i + 1 test stops a tag at the very end of the buffer from being read
                        // past its end.
                        if (i + 1 < nRecvSize && btPacket[i] == 0x50 && btPacket[i + 1] == 0x3D) //P= (ASCII)
                        {
                            nPosition = 2;
                            i += 2;
                            // For "P=03." followed by 3 bytes: i moves from 'P' to the first
                            // length digit, "03" is read as 3, i += 3 skips both digits and the
                            // dot, and the 3 bytes are decoded as the name.
                            if (i + nPosition > nRecvSize)
                            {
                                bValid = false;
                                break;
                            }
                            btStrCheck = new byte[nPosition];
                            Buffer.BlockCopy(btPacket, i, btStrCheck, 0, nPosition);
                            strTemp = Language.GetStringOfBuffer(btStrCheck);
                            nSize = Convert.ToInt32(strTemp, 16);

                            i += 3;

                            // A length that would run past the received bytes stops the scan and
                            // marks the reply invalid, instead of copying out of range.
                            if (nSize < 0 || i + nSize > nRecvSize)
                            {
                                bValid = false;
                                break;
                            }
                            btTempBuffer = new byte[nSize];
                            Buffer.BlockCopy(btPacket, i, btTempBuffer, 0, nSize);
                            strText = Language.GetUnicodStringOfBuffer(btTempBuffer, nLanguage, nNation);
                            interpreteData.strName = strText;
                            i += nSize;
                            ++nStatus;
                        }
                    }
                    if (nStatus == 3)
                    {
                        if (i + 1 < nRecvSize && btPacket[i] == 0x54 && btPacket[i + 1] == 0x3D) //'T=' (ASCII)
                        {
                            nPosition = 2;
                            i += 2;
                            if (i + nPosition > nRecvSize)
                            {
                                bValid = false;
                                break;
                            }
                            btStrCheck = new byte[nPosition];
                            Buffer.BlockCopy(btPacket, i, btStrCheck, 0, nPosition);
                            strTemp = Language.GetStringOfBuffer(btStrCheck);
                            nSize = Convert.ToInt32(strTemp, 16);

                            i += 3;

                            if (nSize < 0 || i + nSize > nRecvSize)
                            {
                                bValid = false;
                                break;
                            }
                            btTempBuffer = new byte[nSize];
                            Buffer.BlockCopy(btPacket, i, btTempBuffer, 0, nSize);
                            // The phone field is decoded as a plain string, while the name and
                            // description use the nation-aware Unicode conversion, matching how
                            // Make4Download encodes them.
                            strText = Language.GetStringOfBuffer(btTempBuffer);
                            interpreteData.strTel = strText;
                            i += nSize;
                            ++nStatus;
                        }
                    }
                    if (nStatus == 4)
                    {
                        if (i + 1 < nRecvSize && btPacket[i] == 0x53 && btPacket[i + 1] == 0x3D) //'S=' (ASCII)
                        {
                            nPosition = 2;
                            i += 2;
                            if (i + nPosition > nRecvSize)
                            {
                                bValid = false;
                                break;
                            }
                            btStrCheck = new byte[nPosition];
                            Buffer.BlockCopy(btPacket, i, btStrCheck, 0, nPosition);
                            strTemp = Language.GetStringOfBuffer(btStrCheck);
                            nSize = Convert.ToInt32(strTemp, 16);

                            i += 3;

                            if (nSize < 0 || i + nSize > nRecvSize)
                            {
                                bValid = false;
                                break;
                            }
                            btTempBuffer = new byte[nSize];
                            Buffer.BlockCopy(btPacket, i, btTempBuffer, 0, nSize);
                            strText = Language.GetUnicodStringOfBuffer(btTempBuffer, nLanguage, nNation);
                            interpreteData.strDescription = strText;
                            i += nSize;
                            ++nStatus;
                        }
                    }
                    // After the description, an 'R' ends the scan, while a 'W' starts another
                    // record; that record's fields overwrite the ones already parsed into the same
                    // Store.
                    if (nStatus == 5)
                    {
                        if (btPacket[i] == 0x52) //'R' (ASCII)
                        {
                            break;
                        }
                        else if (btPacket[i] == 0x57) //'W' (ASCII)
                        {
                            // i is stepped back because the next pass advances it first, so stage
                            // 0 starts scanning from this 'W'.
                            i--;
                            nStatus = 0;
                        }
                    }
                }
                // A length check that failed in any stage reports STORE_RECV_FAIL; otherwise the
                // reply counts as a success whether or not every field was found.
                nCommState = bValid ? (int)WriteResult.SUCCESS : (int)WriteResult.STORE_RECV_FAIL;
            }
            else
            {
                // An 'R' reply means no record was returned: nNo is cleared and the two hex digits
                // after the data position become nCommState, with 0x82 mapped to -82 and 0x99 to
                // -99.
                if (btPacket[0] == 0x52) //'R' (ASCII)
                {
                    // nStart is moved one byte past the index GetDataPosition returns before the
                    // two status digits are copied.
                    int nStart = RecvHandler.GetDataPosition(btPacket, nRecvSize);
                    interpreteData.nNo = 0;

                    nStart++;
                    nSize = 2;
                    btStrCheck = new byte[nSize];
                    Buffer.BlockCopy(btPacket, nStart, btStrCheck, 0, nSize);
                    nCurStatus = Convert.ToInt32(Language.GetStringOfBuffer(btStrCheck), 16);
                    switch (nCurStatus)
                    {
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nCurStatus;
                            break;
                    }
                }
                else //D 10.11 - Recv other packet must be invalid
                {
                    nCommState = (int)WriteResult.STORE_RECV_FAIL;
                }
            }
            nResult = (int)WriteResult.SUCCESS;
            return interpreteData;
        }

        /// <summary>
        /// Interprets the reply to a single delete. On success the whole reply line is returned in
        /// strName; on an 'E' reply the two-hex-digit code becomes nCommState and nNo is cleared.
        /// </summary>
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            int nSize = 0;
            GaltaVia.Data.Structure.Store interpreteData = new GaltaVia.Data.Structure.Store();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != (int)WriteResult.SUCCESS)
            {
                return interpreteData;
            }

            byte[] btPacket = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btPacket = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                btPacket = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            // This check runs after CheckRecvPacket has accepted the reply, so it looks at the
            // connection's accumulated buffer rather than the last fragment.
            if (btPacket == null || nRecvSize == 0)
            {
                nCommState = (int)WriteResult.STORE_RECV_FAIL; //D 9.11 - TimeOut Err
                return interpreteData;
            }

            byte[] btStrCheck;

            string strCheck = "";

            // The reply text is taken from the index GetStartPosition returns up to the first line
            // feed or the end of the data, whichever comes first.
            int nPos = 0, nReadPos = RecvHandler.GetStartPosition(btPacket, nRecvSize);

            for (nPos = 0; nReadPos + nPos < nRecvSize && btPacket[nReadPos + nPos] != 0x0A; nPos++)
            {
                strCheck += Convert.ToChar(btPacket[nReadPos + nPos]).ToString();
            }
            int i = RecvHandler.GetDataPosition(btPacket, nRecvSize);
            if (i < nRecvSize)
            {
                // Any byte other than 'E' at the data position counts as success; the code does
                // not check what that byte is.
                if (btPacket[i] != 0x45) //'E' (ascii)
                {
                    interpreteData.strName = strCheck;
                    nCommState = (int)WriteResult.SUCCESS;
                }
                else //D 10.11 - Recv other packet must be invalid
                {
                    // The two characters after 'E' are read as hex, so "E99" gives 0x99 and
                    // nCommState -99, while a code without its own case is passed through as its
                    // numeric value.
                    ++i;
                    nSize = 2;
                    btStrCheck = new byte[nSize];
                    Buffer.BlockCopy(btPacket, i, btStrCheck, 0, nSize);
                    int nCode = Convert.ToInt32(Language.GetStringOfBuffer(btStrCheck), 16);
                    switch (nCode)
                    {
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nCode;
                            break;
                    }
                    interpreteData.nNo = 0;
                }
                nResult = (int)WriteResult.SUCCESS;
            }

            return interpreteData;
        }

        /// <summary>
        /// Interprets the reply to delete-all in the same way as Interprete4Delete, but returns a
        /// SaleMsg and leaves it empty on an 'E' reply apart from nCommState.
        /// </summary>
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // The result is built as a SaleMsg, and only its strName is filled, with the raw reply
            // line.
            GaltaVia.Data.Structure.SaleMsg interpreteData = new GaltaVia.Data.Structure.SaleMsg();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != (int)WriteResult.SUCCESS)
            {
                return interpreteData;
            }

            byte[] btPacket = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btPacket = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                btPacket = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (btPacket == null || nRecvSize == 0)
            {
                nCommState = (int)WriteResult.STORE_RECV_FAIL; //D 9.11 - TimeOut Err
                return interpreteData;
            }

            int nStart = 0;
            byte[] btCode;

            int nPosition = 0, nReadPosition = RecvHandler.GetStartPosition(btPacket, nRecvSize);

            string strMessage = "";
            // The loop stops at the line feed, so a reply with no line feed is copied up to the
            // end of the received bytes.
            for (nPosition = 0; nReadPosition + nPosition < nRecvSize && btPacket[nReadPosition + nPosition] != 0x0A; nPosition++)
            {
                strMessage += Convert.ToChar(btPacket[nReadPosition + nPosition]).ToString();
            }

            int i = RecvHandler.GetDataPosition(btPacket, nRecvSize);
            if (i < nRecvSize)
            {
                // As in Interprete4Delete, only an 'E' at the data position is an error; on
                // success nCommState is SUCCESS and the message text is kept.
                if (btPacket[i] != 0x45) //45 == 'E' (ascii)
                {
                    interpreteData.strName = strMessage;
                    nCommState = (int)WriteResult.SUCCESS;
                }
                else //D 10.11 - Recv other packet must be invalid
                {
                    ++i;
                    nStart = 2;
                    btCode = new byte[nStart];
                    Buffer.BlockCopy(btPacket, i, btCode, 0, nStart);
                    int code = Convert.ToInt32(Language.GetStringOfBuffer(btCode), 16);
                    switch (code)
                    {
                        case 0x82:
                            nCommState = -82;
                            break;
                        case 0x99:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = code;
                            break;
                    }
                }
                nResult = (int)WriteResult.SUCCESS;
            }

            return interpreteData;
        }



        /// <summary>
        /// Appends a received fragment to the connection's receive buffer and decides whether a
        /// whole reply is now present. It returns SUCCESS when complete, ERROR while more bytes are
        /// needed or nothing arrived, and FAIL after it has cleared the buffer and both size
        /// counters because of an overflow or an unexpected first byte.
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // The default result is ERROR, meaning incomplete: the collected bytes are kept so the
            // next call can add to them.
            int nStatus = (int)WriteResult.ERROR;
            int nCurSize = 0;
            int nExpectSize = 0;
            int nWorkType = 0;
            byte[] btRecvSrc = null;

            if (scaleConnect.GetKind() == 1)
            {
                nCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Ethernet.Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
                btRecvSrc = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Serial.Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Serial.Port)scaleConnect).WorkType;
                btRecvSrc = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            // A fragment that would not fit after the bytes already held, or a negative stored
            // size, discards everything collected so far and resets both counters, so the next
            // fragment starts a new reply.
            if (nRecvSize > 0 && (nCurSize < 0 || nCurSize + nRecvSize > btRecvSrc.Length || nRecvSize > btRecvBuffer.Length))
            {
                Array.Clear(btRecvSrc, 0, btRecvSrc.Length);
                if (scaleConnect.GetKind() == 1)
                {
                    ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                    ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == 2)
                {
                    ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                    ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                }

                return (int)WriteResult.FAIL;
            }

            // A stored size above 0 means a reply is in progress and the fragment is appended; at
            // 0 the buffer is cleared first, so stale bytes past the new data cannot be read as
            // part of this reply.
            if (nCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, btRecvSrc, nCurSize, nRecvSize);
                nCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(btRecvSrc, 0, btRecvSrc.Length);
                Array.Copy(btRecvBuffer, 0, btRecvSrc, 0, nRecvSize);
                nCurSize = nRecvSize;
            }
            else
            {
                // A call with no new bytes returns ERROR without changing the buffer or counters.
                return nStatus;
            }

            // The new size is stored on the connection before completeness is checked, so later
            // calls and the interpreters see every byte received so far.
            if (scaleConnect.GetKind() == 1)
            {
                ((Ethernet.Client)scaleConnect).m_nRecvCurSize = nCurSize;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((Serial.Port)scaleConnect).m_nRecvCurSize = nCurSize;
            }

            // Upload replies have their own rules for completeness: a 'W' reply states its own
            // length, and an 'R' reply has a fixed size.
            if (nWorkType== (int)WorkType.WRITE_STORE_UPLODAD || nWorkType== (int)WorkType.WRITE_STORE_UPLODAD_ONE || nWorkType== (int)WorkType.WRITE_STORE_UPLOAD_ALL)
            {
                // A first byte that is neither 'W' nor 'R' cannot be an upload reply, so the
                // buffer is dropped and FAIL is returned.
                if (btRecvSrc[0] != 0x57 && btRecvSrc[0] != 0x52) //W = 87, R = 82
                {
                    Array.Clear(btRecvSrc, 0, btRecvSrc.Length);
                    if (scaleConnect.GetKind() == 1)
                    {
                        ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == 2)
                    {
                        ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                    }

                    return (int)WriteResult.FAIL;
                }

                if (btRecvSrc[0] == 0x57) // W
                {
                    // The expected size of a 'W' reply is worked out once, after at least 16 bytes
                    // have arrived, and kept on the connection so later fragments only need to
                    // compare against it.
                    if (nExpectSize == 0)
                    {
                        if (nCurSize >= 16)
                        {
                            byte[] btSizeArray = new byte[4];
                            // The four characters at offset 11 are read as a hex count, and 17 is
                            // added to it; for example, if they are "0010", the reply is complete
                            // at 16 + 17 = 33 bytes.
                            Buffer.BlockCopy(btRecvSrc, 11, btSizeArray, 0, 4);

                            nExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(btSizeArray), 16);
                            nExpectSize += 17;
                            if (scaleConnect.GetKind() == 1)
                            {
                                ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {
                                ((Serial.Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
                            }
                        }
                    }
                }
                else if (btRecvSrc[0] == 0x52) // R
                {
                    // An 'R' reply is complete at 8 bytes; this value is not stored on the
                    // connection and is set again on each call.
                    nExpectSize = 8;
                }

                // With the expected size still 0, because fewer than 16 bytes of a 'W' reply have
                // arrived, the result stays ERROR.
                if (nCurSize >= nExpectSize && nExpectSize > 0)
                {
                    nStatus = (int)WriteResult.SUCCESS;
                }
            }
            else
            {
                if (nCurSize > 0)
                {
                    // For the other work types, a reply must start with '^', 'C' or 'R'; anything
                    // else drops the buffer and returns FAIL.
                    if (btRecvSrc[0] != 0x5E && btRecvSrc[0] != 0x43 && btRecvSrc[0] != 0x52) //^ = 94, C = 67, R = 82
                    {

                        if (scaleConnect.GetKind() == 1)
                        {
                            Array.Clear(btRecvSrc, 0, btRecvSrc.Length);
                            ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            Array.Clear(btRecvSrc, 0, btRecvSrc.Length);
                            ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                        }

                        return (int)WriteResult.FAIL;
                    }

                    // nExpectSize is used here only as a scan index: the reply is complete once a
                    // ':' has been followed by a run of letters and digits and then any other
                    // byte, such as a line feed.
                    nExpectSize = 0;
                    for (; nExpectSize < nCurSize; nExpectSize++)
                    {
                        if (btRecvSrc[nExpectSize] == 0x3A) //: = 58
                        {
                            nExpectSize++;
                            for (; nExpectSize < nCurSize; nExpectSize++)
                            {
                                char ch = (char)btRecvSrc[nExpectSize];
                                // If the bytes end inside that run of letters and digits, both
                                // loops finish without success and the result stays ERROR until
                                // more bytes arrive.
                                if (ch >= '0' && ch <= '9')
                                    continue;
                                else if (ch >= 'a' && ch <= 'z')
                                    continue;
                                else if (ch >= 'A' && ch <= 'Z')
                                    continue;
                                else
                                {
                                    nStatus = (int)WriteResult.SUCCESS;
                                    return nStatus;
                                }
                            }
                        }
                    }
                }
            }

            // This returns ERROR for an incomplete reply and SUCCESS for an upload reply that has
            // reached its expected size.
            return nStatus;
        }


    }
}
