/*
 * Builds command packets for tax records sent to a scale over an Ethernet client or a serial port,
 * and turns the scale's replies into tax objects and communication-state codes. MakePacket and
 * RecvPacket both read the WorkType stored on the connection and route to the matching builder or
 * interpreter, so the work type must be set before sending and kept until the reply has been
 * handled. Each reply chunk first goes through CheckRecvPacket, which appends it to a receive
 * buffer and counters kept on the connection and reports whether a whole packet has arrived. The
 * interpreters then parse that accumulated buffer rather than the chunk. For work type 2002, the
 * number read from an upload reply is stored as LastUploadNo, and the next request asks for that
 * number plus one.
 */
using System;

namespace Cl5k
{
    /// <summary>
    /// Holds no state of its own; all receive progress lives in fields of the connection object
    /// passed to each call.
    /// </summary>
    public static class Tax
    {
        /// <summary>
        /// 연동을 위한 패킷을 생성하여 리턴
        /// </summary>
        /// <param name="nLanguage">언어설정</param>
        /// <param name="scaleConnect">접속 연결 객체</param>
        /// <param name="sendData">전송 데이터 객체</param>
        /// <param name="nResult">결과(1:성공, 0:실패)</param>
        /// <returns>결과패킷</returns>
        public static byte[] MakePacket(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            // Stays null when the work type matches no case below, so the caller gets null and
            // nResult keeps the value passed in.
            byte[] btBuffer = null;
            // Only Ethernet clients and serial ports carry a work type; any other connection kind
            // leaves this 0, which matches no case.
            int nWorkType = 0;
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
                nWorkType = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
                nWorkType = (scaleConnect as Zaldetor.Serial.Port).WorkType;

            switch(nWorkType)
            {
                case 1000:
                    {
                        btBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case 2000:
                    {
                        btBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case 2001:
                    {
                        btBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case 2002:
                    {
                    	// Fills tax.nNo from the connection's LastUploadNo before the upload
                    	// packet is built; for example, a LastUploadNo of 7 makes this request ask
                    	// for number 8.
                    	SetNextUploadNo(scaleConnect, ref sendData);
                        btBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case 5000:
                    {
                        btBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
                case 5001:
                    {
                        btBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    }
                    break;
            }
            return btBuffer;
        }

        /// <summary>
        /// 설비연결 객체와 수신버퍼를 이용하여 결과 데이터 객체를 만든다.
        /// 모든 연동객체는 연결객체와 수신버퍼를 이용하여 결과데이터 객체를 만들어 리턴한다.
        /// 연결객체는 경우에 따라 값이 변경될 수 있으므로 참조형태로 넘어온다.
        /// </summary>
        /// <param name="nLanguage">언어설정, 수신버퍼가 언어별 인코딩에 따라 처리되므로 필요하다.</param>
        /// <param name="btRecvBuffer">수신버퍼</param>
        /// <param name="nRecvSize">이번에 수신한 버퍼의 크기(누적되므로 기존에 수신한 버퍼의 크기 + 이번에 수신한 버퍼의 크기 = btRecvBuffer의 총 크기)</param>
        /// <param name="scaleConnect">연결객체, 연결된 설비의 이벤트 발생시 호출되므로 연결된 상황의 연결객체가 넘어온다.</param>
        /// <param name="nResult">처리 결과(1:성공, 0:패킷 사이즈 부족과 잘못된 패킷, 0>:읽기 오류, 0<:쓰기 오류)</param>
        /// <param name="nCommState">통신상태(1:Success, 음수:fail)</param>
        /// <returns>결과데이터</returns>
        public static GaltaVia.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Stays null for a work type with no case, and nResult and nCommState then keep their
            // incoming values.
            GaltaVia.Data.IData data = null;
            int nWorkType = 0;
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
                nWorkType = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
                nWorkType = (scaleConnect as Zaldetor.Serial.Port).WorkType;

            switch (nWorkType)
            {
                case 1000:
                    data = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                // Both upload work types parse their replies with the same interpreter.
                case 2000:
                case 2001:
                    data = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2002:
                    data = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // The parsed state is remapped by ChangeStateForUploadAll: 1 becomes -101 and
                    // -99 becomes 1, while every other state is passed through unchanged.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case 5000:
                    data = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 5001:
                    data = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }
            return data;
        }
        
        #region TAX MAKE

        /// <summary>
        /// scaleConnect에서 마지막 Upload No에 1 증가시킨 값을 nNo 필드에 만든다.  
        /// </summary>
        /// <param name="scaleConnect">current communication information</param>
        /// <param name="sendData">tax data to receive the next no</param>
        private static void SetNextUploadNo(Zaldetor.IConnect scaleConnect, ref GaltaVia.Data.IData sendData)
        {
             // Stays 0 for a connection that is neither Ethernet nor serial, so the request then
             // asks for number 1.
             int nLastUploadNo = 0;
             if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
                 nLastUploadNo = (scaleConnect as Zaldetor.Ethernet.Client).LastUploadNo;
             else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
                 nLastUploadNo = (scaleConnect as Zaldetor.Serial.Port).LastUploadNo;
             
             (sendData as GaltaVia.Data.Structure.Tax).nNo = (uint)(nLastUploadNo + 1);
        }

        /// <summary>
        /// tax객체에 있는 필요 정보로 다운로드 패킷 생성 후 리턴
        /// </summary>
        /// <param name="nLanguage">언어설정</param>
        /// <param name="scaleConnect">접속 연결 객체</param>
        /// <param name="sendData">Tax객체</param>
        /// <param name="nResult">결과(1:성공, -1003:번호 오류)</param>
        /// <returns>다운로드 패킷</returns>
        public static byte[] Make4Download(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btBufferArray = null;
            byte[] btCommand = null;
            // Working buffer for the data fields and the BCC; only the first nIndex bytes are
            // copied into the returned packet.
            byte[] btData = new byte[4096];
            string strVersion = "";
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
            {
                string strModel = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
            {
                string strModel = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            int nNation = 0;
            nNation = Zaldetor.VERSION.GetNation(strVersion);

            int nDataVersion = 0;
            int nMainVersion = 0;
            nDataVersion = Zaldetor.VERSION.GetIntDataVer(strVersion);
            nMainVersion = Zaldetor.VERSION.GetIntMainVer(strVersion);
            
            int nDataSize = 0;
            int nIndex = 0;

            // Direct cast, so sendData of any other type throws InvalidCastException here.
            GaltaVia.Data.Structure.Tax tax = (GaltaVia.Data.Structure.Tax)sendData;

            // 순번
            if (tax.nNo < 1)
            {
                // A number below 1 is rejected with -1003 and a null packet, before anything is
                // written.
                nResult = -1003;
                return btCommand;
            }

            // Each field is written only when it is positive, so a zero type or zero value is left
            // out of the packet entirely.
            if (tax.nType > 0)
            {
                // Formatted as at least two uppercase hex digits and a trailing dot, then encoded
                // with the code page chosen by nLanguage; for example, nType 5 gives 'T=05.'.
                btBufferArray = GaltaVia.Language.GetBufferAsCodePage(string.Format("T={0:X2}.", tax.nType), nLanguage);
                Buffer.BlockCopy(btBufferArray, 0, btData, nIndex, btBufferArray.Length);
                nIndex += btBufferArray.Length;
            }

            if (tax.nValue > 0)
            {
                // Same layout as the type field; for example, nValue 10 gives 'V=0A.'.
                btBufferArray = GaltaVia.Language.GetBufferAsCodePage(string.Format("V={0:X2}.", tax.nValue), nLanguage);
                Buffer.BlockCopy(btBufferArray, 0, btData, nIndex, btBufferArray.Length);
                nIndex += btBufferArray.Length;
            }

            // Length of the fields alone, without the BCC; this is the size the header announces.
            // The BCC byte returned by GetBcc over these bytes is then written right after them.
            nDataSize = nIndex;

            //BCC
            btData[nIndex] = Zaldetor.CHECKSUM.GetBcc(btData, 0, nDataSize);
            nIndex++;

            // The header carries nNo as four hex digits and the field length as three; with nNo 1,
            // 'T=05.' and 'V=0A.', the fields take 10 bytes and the header is 'W20F06,0001L00A:'.
            string strData = string.Format("W20F06,{0:X4}L{1:X3}:", tax.nNo, nDataSize);

            // From here on nDataSize includes the BCC byte (11 in the example), and nIndex
            // restarts for writing the final packet.
            nDataSize = nIndex;
            nIndex = 0;

            btBufferArray = GaltaVia.Language.GetBufferAsCodePage(strData, nLanguage);
            if (btCommand == null)
                btCommand = new byte[nDataSize + btBufferArray.Length];
            Buffer.BlockCopy(btBufferArray, 0, btCommand, nIndex, btBufferArray.Length);
            nIndex += btBufferArray.Length;
            Buffer.BlockCopy(btData, 0, btCommand, nIndex, nDataSize);
            nIndex += nDataSize;

            nResult = 1;
            
            return btCommand;
        }

        /// <summary>
        /// upload tax information from scale.
        /// </summary>
        /// <param name="scaleConnect">current communication information</param>
        /// <param name="sendData">tax to upload</param>
        /// <returns>tax packet</returns>
        public static byte[] Make4Upload(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btBufferArray = null;
            byte[] btCommand = null;
            string strVersion = "";
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
            {
                string strModel = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
            {
                string strModel = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            int nNation = Zaldetor.VERSION.GetNation(strVersion);

            int nDataVersion = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nMainVersion = Zaldetor.VERSION.GetIntMainVer(strVersion);
            
            int nIndex = 0;

            GaltaVia.Data.Structure.Tax tax = (GaltaVia.Data.Structure.Tax)sendData;

            // 'R' No.
            if (tax.nNo < 1)
            {
                // Same number rule as Make4Download: a number below 1 gives -1003 and a null
                // packet.
                nResult = -1003;
                return btBufferArray;
            }

            // The request is 'R21F06,' followed by nNo as four uppercase hex digits; for example,
            // nNo 26 gives 'R21F06,001A'.
            btCommand = GaltaVia.Language.GetBufferAsCodePage(string.Format("R21F06,{0:X4}", tax.nNo), nLanguage);
            // One extra byte holds the line-feed terminator written below.
            btBufferArray = new byte[btCommand.Length + 1];

            Buffer.BlockCopy(btCommand, 0, btBufferArray, nIndex, btCommand.Length);

            // 0x0A is the ASCII line feed that ends the request.
            btBufferArray[btCommand.Length] = 0x0a;

            if (btBufferArray.Length > 0)
                nResult = 1;
            else
                nResult = 0;


            return btBufferArray;
        }

        /// <summary>
        /// upload one tax information from scale.
        /// </summary>
        /// <param name="scaleConnect">current communication information</param>
        /// <param name="sendData">tax to upload</param>
        /// <returns>tax packet</returns>
        public static byte[] Make4UploadOne(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            return null;
        }

        /// <summary>
        /// Delete one tax in scale
        /// </summary>
        /// <param name="scaleConnect">current communication information</param>
        /// <param name="sendData">tax to delete</param>
        /// <returns>delete tax packet</returns>
        public static byte[] Make4Delete(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btBufferArray = null;
            byte[] btCommand = null;
            string strVersion = "";
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
            {
                string strModel = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
            {
                string strModel = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            int nNation = Zaldetor.VERSION.GetNation(strVersion);

            int nDataVersion = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nMainVersion = Zaldetor.VERSION.GetIntMainVer(strVersion);
            
            int nIndex = 0;

            GaltaVia.Data.Structure.Tax tax = (GaltaVia.Data.Structure.Tax)sendData;

            // 'R' No.
            if (tax.nNo < 1)
            {
                // A number below 1 gives -1003 and a null packet.
                nResult = -1003;
                return btBufferArray;
            }

            // 'C41F21,06' followed by nNo as four hex digits and then a line feed; for example,
            // nNo 3 gives 'C41F21,060003' plus 0x0A. Make4DeleteOne builds the same bytes.
            btCommand = GaltaVia.Language.GetBufferAsCodePage(string.Format("C41F21,06{0:X4}", tax.nNo), nLanguage);
            btBufferArray = new byte[btCommand.Length + 1];

            Buffer.BlockCopy(btCommand, 0, btBufferArray, nIndex, btCommand.Length);

            btBufferArray[btCommand.Length] = 0x0a;

            if (btBufferArray.Length > 0)
                nResult = 1;
            else
                nResult = 0;


            return btBufferArray; 
        }

        /// <summary>
        /// Delete one tax in scale
        /// </summary>
        /// <param name="scaleConnect">current communication information</param>
        /// <param name="sendData">tax to delete</param>
        /// <returns>delete tax packet</returns>
        public static byte[] Make4DeleteOne(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btBufferArray = null;
            byte[] btCommand = null;
            string strVersion = "";
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
            {
                string strModel = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
            {
                string strModel = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            int nNation = Zaldetor.VERSION.GetNation(strVersion);

            int nDataVersion = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nMainVersion = Zaldetor.VERSION.GetIntMainVer(strVersion);
            
            int nIndex = 0;

            GaltaVia.Data.Structure.Tax tax = (GaltaVia.Data.Structure.Tax)sendData;

            // 'R' No.
            if (tax.nNo < 1)
            {
                // A number below 1 gives -1003 and a null packet, before the version or command is
                // used.
                nResult = -1003;
                return btBufferArray;
            }

            // Same layout as Make4Delete; for example, nNo 255 gives 'C41F21,0600FF' before the
            // line feed.
            btCommand = GaltaVia.Language.GetBufferAsCodePage(string.Format("C41F21,06{0:X4}", tax.nNo), nLanguage);
            btBufferArray = new byte[btCommand.Length + 1];

            Buffer.BlockCopy(btCommand, 0, btBufferArray, nIndex, btCommand.Length);

            btBufferArray[btCommand.Length] = 0x0a;

            if (btBufferArray.Length > 0)
                nResult = 1;
            else
                nResult = 0;


            return btBufferArray;
        }

        /// <summary>
        /// Delete all taxs in scale
        /// </summary>
        /// <param name="scaleConnect">current communication information</param>
        /// <param name="sendData">not used</param>
        /// <returns>delete all tax packet</returns>
        public static byte[] Make4DeleteAll(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] btBufferArray = null;
            byte[] btCommand = null;
            string strVersion = "";
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
            {
                string strModel = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
            {
                string strModel = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            int nNation = Zaldetor.VERSION.GetNation(strVersion);

            int nDataVersion = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nMainVersion = Zaldetor.VERSION.GetIntMainVer(strVersion);
            int nIndex = 0;

            // This command has no number field, so sendData is never read and no -1003 check
            // applies; the packet is 'C41F20,06' followed by a line feed.
            btCommand = GaltaVia.Language.GetBufferAsCodePage(string.Format("C41F20,06"), nLanguage);
            btBufferArray = new byte[btCommand.Length + 1];

            Buffer.BlockCopy(btCommand, 0, btBufferArray, nIndex, btCommand.Length);

            btBufferArray[btCommand.Length] = 0x0a;

            if (btBufferArray.Length > 0)
                nResult = 1;
            else
                nResult = 0;

            return btBufferArray;
        }

        #endregion

        #region TAX INTREPRETE

        /// <summary>
        /// interprete download tax data from scale.
        /// </summary>
        /// <param name="nResult">Return Value(1:Success, 0:Wrong Packet, 8:Not enough packet received)</param>
        /// <param name="nCommState">Communication state (success or fail)</param>
        public static GaltaVia.Data.IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Returned on every path with its fields unset; this reply carries only a status,
            // which is reported through nCommState.
            GaltaVia.Data.Structure.Tax tax = new GaltaVia.Data.Structure.Tax();

            // An empty call sets nCommState to -97 and leaves nResult unchanged.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                return tax;
            }

            // Appends this chunk to the connection's buffer. For work type 1000, the accumulated
            // reply is kept only if it starts with '^', 'C' or 'R', and it counts as complete once
            // some byte after the first ':' is not a letter or digit. Any result other than 1 is
            // returned as is: 0 means the buffer was reset, and 8 means more bytes are needed.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return tax;
            }

            // Parsing uses the whole accumulated buffer kept on the connection, not btNowBuffer,
            // which may hold only the latest chunk.
            byte[] btBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
            {
                nRecvSize = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize;
                btBuffer = (scaleConnect as Zaldetor.Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
            {
                nRecvSize = (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize;
                btBuffer = (scaleConnect as Zaldetor.Serial.Port).m_arrRecvBuffer;
            }
            
            int nSize = 0;
            byte[] btCopy;
            int nHex = 0;

            // nIndex is the position RecvHandler.GetDataPosition reports within the accumulated
            // bytes; when it is at or past the end, nCommState is left unchanged.
            int nIndex = RecvHandler.GetDataPosition(btBuffer, nRecvSize);
            // 0x4F ('O') must be followed by four bytes and 0x45 ('E') by two; any other byte, or
            // too few bytes after the letter, gives -97.
            if (nIndex < nRecvSize)
            {
                // OK
                if (btBuffer[nIndex] == 0x4F && nIndex + 1 + 4 <= nRecvSize)
                {
                    nIndex++;

                    //return code : 4Byte
                    nSize = 4;
                    btCopy = new byte[nSize];
                    Buffer.BlockCopy(btBuffer, nIndex, btCopy, 0, nSize);
                    // The four ASCII bytes are read as hex: '0001' gives 1 and state 1, '0096' is
                    // 150 and maps to -96, '0097' is 151 and maps to -97, and '0099' is 153 and
                    // maps to -89. Other codes pass through as their positive value. Bytes that
                    // are not hex digits make Convert.ToInt32 throw FormatException.
                    nHex = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btCopy), 16);
                    switch (nHex)
                    {
                        case 1:
                            nCommState = 1;
                            break;
                        case 150:
                            nCommState = -96;
                            break;
                        case 151:
                            nCommState = -97;
                            break;
                        case 153:
                            nCommState = -89;
                            break;
                        default:
                            nCommState = nHex;
                            break;
                    }
                }
                else if (btBuffer[nIndex] == 0x45 && nIndex + 1 + 2 <= nRecvSize)
                {
                    nIndex++;

                    //error code : 2Byte
                    nSize = 2;
                    btCopy = new byte[nSize];
                    Buffer.BlockCopy(btBuffer, nIndex, btCopy, 0, nSize);
                    // Two hex bytes: '97' is 151 and maps to -97, 'FE' is 254 and maps to -254,
                    // and other codes pass through unchanged.
                    nHex = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btCopy), 16);
                    switch (nHex)
                    {
                        case 151:
                            nCommState = -97;
                            break;
                        case 254:
                            nCommState = -254;
                            break;
                        default:
                            nCommState = nHex;
                            break;
                    }
                }
                else
                    nCommState = -97;

                // nResult is 1 whether the status was a success or an error; the outcome is
                // carried only by nCommState.
                nResult = 1;
            }

            return tax;

        }

        /// <summary>
        /// interprete upload tax data from scale.
        /// </summary>
        /// <param name="nResult">Return Value(1:Success, 0:Wrong Packet, 8:Not enough packet received)</param>
        /// <param name="nCommState">Communication state (success or fail)</param>
        public static GaltaVia.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Filled from the reply's number, type and value fields; when a reply holds several
            // records, each later record overwrites the fields of the earlier one.
            GaltaVia.Data.Structure.Tax tax = new GaltaVia.Data.Structure.Tax();

            byte[] btCopy = null;
            // strTime collects the digits of the number field and then the size field as they are
            // scanned.
            string strTime = "";
            string strVersion = "";

            // For upload work types, CheckRecvPacket keeps only replies that start with 'W' or
            // 'R', and returns 1 once the expected length has been reached.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
                return tax;

            byte[] btBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
            {
                nRecvSize = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize;
                btBuffer = (scaleConnect as Zaldetor.Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
            {
                nRecvSize = (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize;
                btBuffer = (scaleConnect as Zaldetor.Serial.Port).m_arrRecvBuffer;
            }
            
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();

            int nSize = 0;
            int nHex = 0;
            int nIndex = 0;
            // nPage tracks the parse stage: 0 is the header up to 'L', 1 is the size up to ':', 2
            // is the type field, 3 is the value field, and 4 is the search for the next record.
            int nPage = 0;

            int nNation = Zaldetor.VERSION.GetNation(strVersion);
            
            int nDataVersion = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nMainVersion = Zaldetor.VERSION.GetIntMainVer(strVersion);

            bool bNumber = false;

            // A 'W' reply carries records. The loop advances one byte before inspecting it on each
            // pass, so byte 0 ('W') itself is never read as a field.
            if (btBuffer[nIndex] == 0x57)   // 'W'
            {
                while (nIndex < nRecvSize)
                {
                    nIndex++;
                    if (nIndex >= nRecvSize)
                        break;

                    if (nPage == 0)
                    {
                        // ',' starts the number digits, and the byte right after it is collected
                        // in the same pass as the first digit.
                        if (btBuffer[nIndex] == 0x2c)   // ','
                        {
                            bNumber = true;
                            strTime = "";
                            nIndex++;
                        }
                        else if (btBuffer[nIndex] == 0x4C)  //'L'
                        {
                            // 'L' ends the number and moves to stage 1 within the same pass, so
                            // the stage-1 block below sees this same 'L'.
                            bNumber = false;
                            nPage++;
                        }

                        if (bNumber == true && nIndex < nRecvSize)
                            strTime += Convert.ToChar(btBuffer[nIndex]).ToString();

                        // The digits are hex, so '0003' sets nNo to 3. The number is also stored
                        // as LastUploadNo on the connection, which SetNextUploadNo reads to build
                        // the next 2002 request.
                        if (nPage == 1)
                        {
                            // 전표번호
                            tax.nNo = Convert.ToUInt32(strTime, 16);

                            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
                                (scaleConnect as Zaldetor.Ethernet.Client).LastUploadNo = (int)tax.nNo;
                            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
                                (scaleConnect as Zaldetor.Serial.Port).LastUploadNo = (int)tax.nNo;
                        }
                    }

                    if (nPage == 1)
                    {
                        // The 'L' that ended the number also starts the size digits, which are
                        // collected up to ':'.
                        if (btBuffer[nIndex] == 0x4C)  //'L'
                        {
                            bNumber = true;
                            strTime = "";
                            nIndex++;
                        }
                        else if (btBuffer[nIndex] == 0x3A)  //':'
                        {
                            bNumber = false;
                            nPage++;
                        }

                        if (bNumber == true && nIndex < nRecvSize)
                            strTime += Convert.ToChar(btBuffer[nIndex]).ToString();

                        if (nPage == 2)
                        {
                            //Size

                            Convert.ToUInt16(strTime, 16);
                        }
                    }

                    if (nPage == 2)
                    {
                        // Skips the ':' so the marker check below starts on the first field byte.
                        if (btBuffer[nIndex] == 0x3A)  //':'
                        {
                            strTime = "";
                            nIndex++;
                        }

                        // Needs 'T=' followed by two hex digits, so 'T=01' sets nType to 1. If the
                        // marker is not at this byte, the stage stays 2 and the next pass looks
                        // one byte further on.
                        if(nIndex + 2 + 2 <= nRecvSize && btBuffer[nIndex]==0x54 && btBuffer[nIndex+1]==0x3D)   // T=
                        {
                            nSize = 2;
                            nIndex += 2;
                            btCopy = new byte[nSize];
                            Buffer.BlockCopy(btBuffer, nIndex, btCopy, 0, nSize);
                            strTime = GaltaVia.Language.GetStringOfBuffer(btCopy);
                            tax.nType = Convert.ToUInt16(strTime, 16);

                            nIndex += nSize;

                            nPage++;
                        }
                    }

                    // Needs 'V=' followed by six hex digits, so '0000C8' sets nValue to 200. As
                    // with 'T=', the search moves forward one byte per pass until the marker is
                    // found or the data ends.
                    if (nPage == 3 && nIndex + 2 + 6 <= nRecvSize && btBuffer[nIndex] == 0x56 && btBuffer[nIndex+1] == 0x3D)  // V= 
                    {
                        nSize = 6;
                        nIndex += 2;
                        btCopy = new byte[nSize];
                        Buffer.BlockCopy(btBuffer, nIndex, btCopy, 0, nSize);
                        strTime = GaltaVia.Language.GetStringOfBuffer(btCopy);
                        tax.nValue = Convert.ToUInt32(strTime, 16);

                        nIndex += nSize;

                        nPage++;
                    }

                    // After the value, the scan goes on byte by byte. An 'R' stops parsing. A 'W'
                    // steps back one byte and resets to stage 0, so the next pass lands on that
                    // 'W' and reads another record into the same tax object.
                    if (nPage == 4 && nIndex < nRecvSize)
                    {
                    	if(btBuffer[nIndex] == 0x52) //  'R'
                    	    break;
                        else if(btBuffer[nIndex] == 0x57)	// 'W'
                        {
                        	nIndex--;
                        	nPage = 0;
                        }
                    }
                }

            
                // A 'W' reply is reported as state 1 once the scan ends, whether or not any field
                // was found.
                nCommState = 1;
            }
            else
            {
                // An 'R' reply reports an error: nNo is set to 0, and the two hex bytes after the
                // data position give the code. '82' is 130 and maps to -82, '99' is 153 and maps
                // to -99, and other codes pass through.
                if (btBuffer[nIndex] == 0x52)    // 'R'
                {
                    int nStartIndex = RecvHandler.GetDataPosition(btBuffer, nRecvSize);
                    tax.nNo = 0;

                    nStartIndex++;
                    
                    //error code : 2Byte - 82, 99
                    nSize = 2;
                    // Too few bytes after the data position gives -97.
                    if (nStartIndex >= 0 && nStartIndex + nSize <= nRecvSize)
                    {
                        btCopy = new byte[nSize];
                        Buffer.BlockCopy(btBuffer, nStartIndex, btCopy, 0, nSize);
                        strTime = GaltaVia.Language.GetStringOfBuffer(btCopy);
                        nHex = Convert.ToInt32(strTime, 16);
                        switch (nHex)
                        {
                            case 130:
                                nCommState = -82;
                                break;
                            case 153:
                                nCommState = -99;
                                break;
                            default:
                                nCommState = nHex;
                                break;
                        }
                    }
                    else
                        nCommState = -97;
                }
                else
                    nCommState = -97;
            }

            return tax;
        }

        /// <summary>
        /// interprete delete tax data from scale.
        /// </summary>
        /// <param name="nResult">Return Value(1:Success, 0:Wrong Packet, 8:Not enough packet received)</param>
        /// <param name="nCommState">Communication state (success or fail)</param>
        public static GaltaVia.Data.IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Only strName can be set, and only when the reply is a success.
            GaltaVia.Data.Structure.Tax retval = new GaltaVia.Data.Structure.Tax();

            // Accumulates the chunk with the same rules as for a download: the reply must start
            // with '^', 'C' or 'R', and it ends at the first non-alphanumeric byte after ':'.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
                return retval;
            byte[] btBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
            {
                nRecvSize = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize;
                btBuffer = (scaleConnect as Zaldetor.Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
            {
                nRecvSize = (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize;
                btBuffer = (scaleConnect as Zaldetor.Serial.Port).m_arrRecvBuffer;
            }
            // Checks the connection's accumulated buffer rather than the chunk; an empty one gives
            // -97.
            if (btBuffer == null || nRecvSize == 0)
            {
                nCommState = -97;
                return retval;
            }
            
            int nSize = 0;
            byte[] btCopy;
            int nHex = 0;

            String strName = "";
            // Copies bytes from RecvHandler.GetStartPosition up to the first line feed or the end
            // of the data. Each byte becomes one char with the same code, without using the
            // nLanguage code page.
            for(int i=0, j=RecvHandler.GetStartPosition(btBuffer, nRecvSize); (j + i) < nRecvSize && btBuffer[j + i] != '\n'; i++)
            {
                strName += ((char)btBuffer[j + i]).ToString();
            }

            int nIndex = RecvHandler.GetDataPosition(btBuffer, nRecvSize);
            if (nIndex < nRecvSize)
            {
                // Any byte other than 'E' at the data position counts as success, and the copied
                // text is kept in strName.
                if (btBuffer[nIndex] != 0x45)
                {
                    retval.strName = strName;
                    nCommState = 1;
                }
                else if (nIndex + 1 + 2 > nRecvSize)
                {
                    // 'E' without two following bytes gives -97.
                    nCommState = -97;
                }
                else
                {
                    nIndex++;

                    //error code : 2Byte
                    nSize = 2;
                    btCopy = new byte[nSize];
                    Buffer.BlockCopy(btBuffer, nIndex, btCopy, 0, nSize);
                    // '82' is 130 and maps to -82, '99' is 153 and maps to -99, and other codes
                    // pass through unchanged.
                    nHex = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btCopy), 16);
                    switch (nHex)
                    {
                        case 130:
                            nCommState = -82;
                            break;
                        case 153:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nHex;
                            break;
                    }
                }

                // nResult is 1 for both success and error replies once a data position was found;
                // nCommState tells them apart.
                nResult = 1;
            }

            return retval; 
        }

        /// <summary>
        /// interprete delete all tax data from scale.
        /// </summary>
        /// <param name="nResult">Return Value(1:Success, 0:Wrong Packet, 8:Not enough packet received)</param>
        /// <param name="nCommState">Communication state (success or fail)</param>
        public static GaltaVia.Data.IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Parses the reply exactly as Interprete4Delete does; only the work type that routes
            // here differs.
            GaltaVia.Data.Structure.Tax retval = new GaltaVia.Data.Structure.Tax();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
                return retval;

            byte[] btBuffer = null;
            int nRecvSize = 0;
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
            {
                nRecvSize = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize;
                btBuffer = (scaleConnect as Zaldetor.Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
            {
                nRecvSize = (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize;
                btBuffer = (scaleConnect as Zaldetor.Serial.Port).m_arrRecvBuffer;
            }
            // An empty accumulated buffer gives -97 with an empty result.
            if (btBuffer == null || nRecvSize == 0)
            {
                nCommState = -97;
                return retval;
            }
            
            int nSize = 0;
            byte[] btCopy;
            int nHex = 0;

            String strName = "";
            // Same copy as in Interprete4Delete: bytes from the start position up to the first
            // line feed, one char per byte.
            for(int i=0, j=RecvHandler.GetStartPosition(btBuffer, nRecvSize); (j + i) < nRecvSize && btBuffer[j + i] != '\n'; i++)
            {
                strName += ((char)btBuffer[j + i]).ToString();
            }

            int nIndex = RecvHandler.GetDataPosition(btBuffer, nRecvSize);
            if (nIndex < nRecvSize)
            {
                // Any byte other than 'E' counts as success and keeps the copied text in strName.
                if (btBuffer[nIndex] != 0x45)
                {
                    retval.strName = strName;
                    nCommState = 1;
                }
                else if (nIndex + 1 + 2 > nRecvSize)
                {
                    nCommState = -97;
                }
                else
                {
                    nIndex++;

                    //error code : 2Byte
                    nSize = 2;
                    btCopy = new byte[nSize];
                    Buffer.BlockCopy(btBuffer, nIndex, btCopy, 0, nSize);
                    // The two hex bytes after 'E' are mapped: 130 gives -82, 153 gives -99, and
                    // others pass through.
                    nHex = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btCopy), 16);
                    switch (nHex)
                    {
                        case 130:
                            nCommState = -82;
                            break;
                        case 153:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nHex;
                            break;
                    }
                }

                nResult = 1;
            }

            return retval;
        }

        /// <summary>
        /// 일괄 업로드 커맨드 상태를 변경한다.
        /// </summary>
        /// <param name="nCommState">통신 상태</param>
        /// <returns>변경된 통신 상태</returns>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            // For example, a parsed 'W' reply gives 1, which is returned as -101, while an 'R'
            // reply with code 153 gives -99, which is returned as 1. Every other state is returned
            // unchanged.
            int nCurState = nCommState;

            switch (nCommState)
            {
                case -99 :
                    nCurState = 1;
                    break;
                case 1 : // Success
                    nCurState = -101; // exist next page
                    break;
                default:
                    break;
            }
            
            return nCurState;
        }

        #endregion
        
        #region 공통

        /// <summary>
        /// 정상패킷인지 여부를 점검함
        /// </summary>
        /// <param name="btRecvBuffer">수신버퍼</param>
        /// <param name="nRecvSize">이번에 수신한 버퍼의 크기</param>
        /// <param name="scaleConnect">현재 연결된 설비 객체</param>
        /// <returns>1(Full Packet Received)/0(Wrong Packet)/8(Waiting for Enough Packet)</returns>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect)
        {
            // 8 is the wait-for-more result, returned when no rule below settles the packet.
            int nResult = 8;
            int nRecvCurSize = 0;
            int nRecvExpectSize = 0;
            int nIndex = 0;
            int nWorkKind = 0;
            byte[] btBuffer = null;

            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
            {
                nRecvCurSize = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize;
                nRecvExpectSize = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize;
                nWorkKind = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;
                btBuffer = (scaleConnect as Zaldetor.Ethernet.Client).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
            {
                nRecvCurSize = (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize;
                nRecvExpectSize = (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize;
                nWorkKind = (scaleConnect as Zaldetor.Serial.Port).WorkType;
                btBuffer = (scaleConnect as Zaldetor.Serial.Port).m_arrRecvBuffer;
            }

            #region receive packet

            // A negative stored size is treated as an empty buffer when checking for room.
            int nBaseSize = nRecvCurSize > 0 ? nRecvCurSize : 0;
            // A chunk longer than its source array, or longer than the room left after the stored
            // bytes, resets the buffer and both counters and returns 0. For example, a 1024-byte
            // buffer that already holds 1000 bytes cannot take a 30-byte chunk.
            if (nRecvSize > 0 && (nRecvSize > btRecvBuffer.Length || nRecvSize > btBuffer.Length - nBaseSize))
            {
                //clear receive buffer
                Array.Clear(btBuffer, 0, btBuffer.Length);

                if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
                {
                    (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize = 0;
                    (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
                {
                    (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize = 0;
                    (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = 0;
                }
                return 0;
            }

            // When bytes are already stored, the chunk is appended after them; otherwise the
            // buffer is cleared and the chunk starts a new packet at offset 0.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, btBuffer, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(btBuffer, 0, btBuffer.Length);
                Array.Copy(btRecvBuffer, 0, btBuffer, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else
            {
                // A chunk size of 0 or less changes nothing and returns 8.
                return nResult;
            }

            // The new size must be written back because the counters live on the connection
            // between calls.
            if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
                (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize = nRecvCurSize;
            else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
                (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize = nRecvCurSize;
            #endregion

            // Upload work types judge completeness by length; the other work types look for a
            // terminating byte.
            if (nWorkKind == 2000 || nWorkKind == 2001 || nWorkKind == 2002)
            {
                // The check is on byte 0 of the accumulated packet, which must be 'W' (0x57) or
                // 'R' (0x52); anything else resets the buffer and counters and returns 0.
                if (btBuffer[nIndex] != 0x57 && btBuffer[nIndex] != 0x52)
                {
                    //clear receive buffer
                    Array.Clear(btBuffer, 0, btBuffer.Length);

                    if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
                    {
                        (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize = 0;
                        (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
                    {
                        (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize = 0;
                        (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = 0;
                    }
                    return 0;
                }

                if (btBuffer[nIndex] == 0x57)//packet 'W'
                {
                    // The expected length is computed once, when at least 16 bytes are in: the
                    // four ASCII hex bytes at offset 11 plus 17. It is stored on the connection so
                    // later chunks skip this step; for example, '0010' there gives 16 + 17 = 33
                    // bytes.
                    if (nRecvExpectSize ==0  && nRecvCurSize >= 16)
                    {
                        byte[] btBuff = new byte[4];

                        Buffer.BlockCopy(btBuffer, 11, btBuff, 0, 4);

                        nRecvExpectSize = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btBuff), 16);
                        nRecvExpectSize += 17;

                        if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
                            (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = nRecvExpectSize;
                        else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
                            (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = nRecvExpectSize;
                    }
                }
                else if (btBuffer[nIndex] == 0x52)// choosed one get fail packet 'R' 
                {
                    // An 'R' reply is taken as 8 bytes long; this value is not stored on the
                    // connection.
                    nRecvExpectSize = 8;
                }

                // The packet is complete only once a positive expected length is reached, so a 'W'
                // reply with fewer than 16 bytes stays at 8. The buffer and counters are not
                // cleared here on success.
                if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0)
                {
                    nResult = 1;
                }
            }
            else
            {
                if (nRecvCurSize > 0) // receive processing.
                {
                    // Other work types accept only '^' (0x5E), 'C' (0x43) or 'R' (0x52) as the
                    // first byte; anything else resets and returns 0.
                    if (btBuffer[nIndex] != 0x5e && btBuffer[nIndex] != 0x43 && btBuffer[nIndex] != 0x52)
                    {
                        if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.ETHERNET)
                        {
                            Array.Clear(btBuffer, 0, btBuffer.Length);
                            (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize = 0;
                            (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == Zaldetor.UserDefine.ConnectDevice.SERIAL)
                        {
                            Array.Clear(btBuffer, 0, btBuffer.Length);
                            (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize = 0;
                            (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = 0;
                        }

                        return 0;
                    }

                    // After the first ':', the first byte that is not an ASCII letter or digit
                    // marks the end of the packet. For example, ':00' followed by a line feed
                    // completes, while ':00' alone returns 8 because the inner loop runs to the
                    // end without finding such a byte.
                    for (int i = 0; i < nRecvCurSize; i++)
                    {
                        if (btBuffer[i] == ':')
                        {
                            for (i++; i < nRecvCurSize; i++)
                            {
                                char ch = (char)btBuffer[i];
                                if ((ch < '0' || ch > '9') && (ch < 'a' || ch > 'z') && (ch < 'A' || ch > 'Z'))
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

        #endregion
    }
}
