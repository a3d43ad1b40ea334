/*
 * Builds outgoing command packets for department records (a number, a name and a speed key) and
 * parses the scale's replies, over either an Ethernet client or a serial port connection.
 * MakePacket and RecvPacket both read the connection's current WorkType and pass the call to a
 * matching Make4* builder or Interprete4* parser. The caller must set the work type before
 * building a request and keep it unchanged until the reply has been parsed. Every parser first
 * gives each received chunk to CheckRecvPacket, which gathers bytes in the connection's own
 * receive buffer and reports RecvContinue until a whole reply has arrived. In read-all mode, each
 * parsed record number is stored on the connection as LastUploadNo, and the next request asks for
 * that number plus one.
 */
namespace Cl5k
{
    using System;
    using Zaldetor;
    using GaltaVia;
    using GaltaVia.Data;
    using GaltaVia.Data.Structure;
    using Scale = GaltaVia;
    using Ethernet = Zaldetor.Ethernet;
    using Serial = Zaldetor.Serial;

    /// <summary>
    /// Holds only static methods and no fields. All state that must last across calls (work type,
    /// receive buffer, received and expected sizes, last uploaded number) lives on the
    /// Ethernet.Client or Serial.Port object passed in.
    /// </summary>
    class Depart
    {
        /// <summary>
        /// Chooses a request builder from the connection's work type and returns that builder's
        /// bytes and result code. A work type with no matching case returns null and leaves nResult
        /// untouched.
        /// </summary>
        public static Byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            Byte[] btSendBuffer = null;
            int nWorkType = 0;
            // The work type lives on the concrete connection class, so the interface is cast to
            // Ethernet.Client or Serial.Port. Any other device kind leaves nWorkType at 0.
            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                nWorkType = ((Serial.Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case Scale.WorkType.Write:
                    btSendBuffer = Make4Download(nLanguage,scaleConnect, sendData, ref nResult);
                    break;
                case Scale.WorkType.Read:
                    btSendBuffer = Make4Upload(nLanguage,scaleConnect, sendData, ref nResult);
                    break;
                case Scale.WorkType.ReadOne:
                    btSendBuffer = Make4UploadOne(nLanguage,scaleConnect, sendData, ref nResult);
                    break;
                // Read-all reuses the single-record upload request, but first overwrites
                // sendData's number with the connection's LastUploadNo + 1. The caller therefore
                // does not have to advance the number between rounds.
                case Scale.WorkType.ReadAll:
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Scale.WorkType.DeleteAll:
                    btSendBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case Scale.WorkType.DeleteOne:
                    btSendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }
            return btSendBuffer;
        }
        
        /// <summary>
        /// Parses one received chunk with the parser for the current work type. It returns a Depart
        /// whose fields are filled only when a whole, well-formed reply is present; the outcome is
        /// reported through nResult and nCommState.
        /// </summary>
        public static IData RecvPacket(int nLanguage, Byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData currData = null;
            int nWorkType = 0;
            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                nWorkType = ((Serial.Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case Scale.WorkType.Write:
                    currData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case Scale.WorkType.Read:
                // Read and ReadOne replies have the same layout, so both use the upload parser.
                case Scale.WorkType.ReadOne:
                    currData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case Scale.WorkType.ReadAll:
                    currData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // In read-all mode the state from the upload parser is remapped so that the
                    // caller's loop keeps going after each record and stops at the end marker.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case Scale.WorkType.DeleteOne:
                    currData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case Scale.WorkType.DeleteAll:
                    currData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }
            return currData;
        }

        /// <summary>
        /// Writes LastUploadNo + 1 into sendData's number. For example, after record 0x0005 has
        /// been parsed, the next read-all request asks for 6. sendData must be a Scale Depart, or
        /// the cast throws.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nextNo = 0;
            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                nextNo = ((Ethernet.Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                nextNo = ((Serial.Port)scaleConnect).LastUploadNo;

            }
            ((Scale.Data.Structure.Depart)sendData).nNo = (uint)(nextNo + 1);
        }

        /// <summary>
        /// Maps AllEnd to Ready and Ready to RecvData. Any other state, such as NoData or
        /// IllegalFormat, is returned unchanged. In read-all, a parsed record (Ready) therefore
        /// means "more to receive", and the end marker (AllEnd) becomes the finishing Ready.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int newCommState = nCommState;

            switch (nCommState)
            {
                case (int)CommState.AllEnd:
                    newCommState = (int)CommState.Ready;
                    break;
                case (int)CommState.Ready:
                    newCommState = (int)CommState.RecvData;
                    break;
            }
            return newCommState;
        }

        /// <summary>
        /// Builds a write request: a header "W20F01,&lt;number as 4 hex&gt;L&lt;body length as 3
        /// hex&gt;:", followed by the body fields and a BCC byte. The result is InputRange with a
        /// null buffer when the number is below 1.
        /// </summary>
        public static Byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            Byte[] btSendBuffer = null;
            Byte[] btIndexBuffer = null;
            Byte[] btBuf = new Byte[4096];
            string strVer = "";
            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                string model = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVer = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                string model = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVer = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int btSendLen = 0;
            int offset = 0;
            
            // These version values are read but play no part in the packet built below.
            Int32 lDataVer = VERSION.GetIntDataVer(strVer);
            string strFwVer = VERSION.GetStrFwVer(strVer);

            Scale.Data.Structure.Depart depart = (Scale.Data.Structure.Depart)sendData;

            if (depart.nNo < 1)
            {
                nResult = ScaleResultCode.InputRange;
                return btSendBuffer;
            }
            // A speed key of 0 is treated as absent and is not sent. Otherwise it is written as
            // "K=" plus two or more hex digits and a dot.
            if (depart.nSpeedKey > 0)
            {
                btSendLen = 2;
                btIndexBuffer = Language.GetBufferAsCodePage(string.Format("K={0:X2}.", depart.nSpeedKey), nLanguage);
                Buffer.BlockCopy(btIndexBuffer, 0, btBuf, offset, btIndexBuffer.Length);
                offset += btIndexBuffer.Length;
            }
            // The name field is "D=" plus the encoded byte length in hex and a dot, then the raw
            // encoded name bytes. An empty or null name is left out entirely.
            if (!String.IsNullOrEmpty(depart.strName))
            {
                var btTemp = Language.GetBufferAsCodePage(depart.strName, nLanguage);
                btSendLen = btTemp.Length;
                btIndexBuffer = Language.GetBufferAsCodePage(string.Format("D={0:X2}.", btSendLen), nLanguage);
                Buffer.BlockCopy(btIndexBuffer, 0, btBuf, offset, btIndexBuffer.Length);
                offset += btIndexBuffer.Length;
                Buffer.BlockCopy(btTemp, 0, btBuf, offset, btSendLen);
                offset += btSendLen;
            }

            // The body length is fixed here, before the checksum byte is added. The L value in the
            // header therefore counts the fields but not the BCC.
            btSendLen = offset;

            // The BCC covers only the body bytes at indexes 0 to btSendLen - 1, not the header
            // prepended later.
            btBuf[offset] = CHECKSUM.GetBcc(btBuf, 0, btSendLen);
            offset++;

            // Worked example: number 5, speed key 3 and a name that encodes to 2 bytes give the
            // body "K=03." + "D=02." + 2 bytes = 12 bytes. The header is "W20F01,0005L00C:" (16
            // bytes), and the packet is 16 + 12 + 1 BCC = 29 bytes.
            string strIndex = string.Format("W20F01,{0:X4}L{1:X3}:", depart.nNo, btSendLen);
            // From here btSendLen means the body plus the BCC byte, which is what gets copied
            // after the header.
            btSendLen = offset;
            offset = 0;
            btIndexBuffer = Language.GetBufferAsCodePage(strIndex, nLanguage);
            if (btSendBuffer == null)
            {
                btSendBuffer = new Byte[btSendLen + btIndexBuffer.Length];
            }
            Buffer.BlockCopy(btIndexBuffer, 0, btSendBuffer, offset, btIndexBuffer.Length);
            offset += btIndexBuffer.Length;
            Buffer.BlockCopy(btBuf, 0, btSendBuffer, offset, btSendLen);
            offset += btSendLen;

            nResult = ScaleResultCode.Success;
            return btSendBuffer;
        }
        /// <summary>
        /// Builds a single-record read request "R21F01,&lt;number as 4 hex&gt;" ended by LF. For
        /// example, number 26 gives "R21F01,001A" plus LF, 12 bytes in all. A number below 1 gives
        /// InputRange and null.
        /// </summary>
        public static Byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            Byte[] btSendBuffer = null;
            Byte[] btIndexBuffer = null;
            string strVer = "";
            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                string model = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVer = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                string model = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVer = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int btSendLen = 0;
            int offset = 0;

            string strNation = VERSION.GetNation(strVer);
            Int32 lDataVer = VERSION.GetIntDataVer(strVer);
            Int32 lMainVer = VERSION.GetIntMainVer(strVer);
            
            Scale.Data.Structure.Depart depart = (Scale.Data.Structure.Depart)sendData;

            if (depart.nNo < 1)
            {
                nResult = ScaleResultCode.InputRange;
                return btSendBuffer;
            }
            btIndexBuffer = Language.GetBufferAsCodePage(string.Format("R21F01,{0:X4}", depart.nNo), nLanguage);
           
            // One extra byte is reserved for the LF terminator written after the index text.
            btSendBuffer = new Byte[btIndexBuffer.Length + 1];          
            Buffer.BlockCopy(btIndexBuffer, 0, btSendBuffer, offset, btIndexBuffer.Length);
            btSendBuffer[btIndexBuffer.Length] = Convert.ToByte(ChArCode.LF);
            
            if(btSendBuffer.Length != 0)
            {
                nResult = ScaleResultCode.Success;
            }
            else
            {
                nResult = ScaleResultCode.Fail;
            }
            return btSendBuffer;
        }
        public static Byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }
        /// <summary>
        /// Builds the fixed request "C41F20,001" plus LF, 11 bytes. The cast means sendData must be
        /// a Scale Depart, though none of its fields go into the command.
        /// </summary>
        public static Byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            Byte[] btSendBuffer = null;
            Byte[] btTemp = null;
            Byte[] btBuf = new Byte[4096];
            Scale.Data.Structure.Depart depart = (Scale.Data.Structure.Depart)sendData;
            int btSendLen = 0;

            btTemp = Language.GetBufferAsCodePage(string.Format("C41F20,001"), nLanguage);
            Buffer.BlockCopy(btTemp, 0, btBuf, btSendLen, btTemp.Length);
            btSendLen += btTemp.Length;
            btBuf[btSendLen++] = Convert.ToByte(ChArCode.LF);

            btSendBuffer = new Byte[btSendLen];
            Buffer.BlockCopy(btBuf, 0, btSendBuffer, 0, btSendLen);
            if (btSendBuffer.Length != 0)
            {
                nResult = ScaleResultCode.Success;
            }
            else
            {
                nResult = ScaleResultCode.Fail;
            }
            return btSendBuffer;
        }
        /// <summary>
        /// Builds a single-record delete request "C41F21,01" followed by the number as 4 hex digits
        /// and LF. For example, number 300 gives "C41F21,01012C" plus LF. A number below 1 gives
        /// InputRange and null.
        /// </summary>
        public static Byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            Byte[] btSendBuffer = null;
            Byte[] btTemp = null;
            Byte[] btBuf = new Byte[4096];
            int btSendLen = 0;

            Scale.Data.Structure.Depart depart = (Scale.Data.Structure.Depart)sendData;
            if (depart.nNo < 1)
            {
                nResult = ScaleResultCode.InputRange;
                return btSendBuffer;
            }

            btTemp = Language.GetBufferAsCodePage(string.Format("C41F21,01{0:X4}", depart.nNo), nLanguage);
            Buffer.BlockCopy(btTemp, 0, btBuf, btSendLen, btTemp.Length);
            btSendLen += btTemp.Length;
            btBuf[btSendLen++] = Convert.ToByte(ChArCode.LF);

            btSendBuffer = new Byte[btSendLen];
            Buffer.BlockCopy(btBuf, 0, btSendBuffer, 0, btSendLen);
            if (btSendBuffer.Length != 0)
            {
                nResult = ScaleResultCode.Success;
            }
            else
            {
                nResult = ScaleResultCode.Fail;
            }
            return btSendBuffer;
        }

        /// <summary>
        /// Parses the scale's answer to a write request. No record data comes back; only nCommState
        /// tells the caller whether the write was accepted, and the returned Depart stays empty.
        /// </summary>
        public static Scale.Data.IData Interprete4Download(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Scale.Data.Structure.Depart depart = new Scale.Data.Structure.Depart();

            // An empty chunk is rejected before CheckRecvPacket, so no buffer state changes.
            // nResult keeps whatever value the caller passed in.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = (int)CommState.IllegalFormat;
                depart.nNo = 0;
                return depart;
            }
            // Until the whole reply has arrived, nResult carries CheckRecvPacket's code (for
            // example RecvContinue) and nCommState is left as it was.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != CommRet.Success)
            {
                return depart;
            }
            Byte[] btRecvBuffer = null;
            Int32 nRecvSize = 0;
            // Parsing uses the connection's gathered buffer, not btNowBuffer, because a reply may
            // have arrived over several chunks.
            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            int nDumLen = 0;
            Byte[] btDumBuffer = null;
            Int32 nResultCode = 0;
            // Parsing starts at the data position given by RecvHandler. If that position is at or
            // past the received size, neither nCommState nor nResult is changed here.
            Int32 nTempLen = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (nTempLen < nRecvSize)
            {
                // A result marker is followed by a 4-hex-digit code. Known codes map to CommState
                // values; any other code is passed to nCommState as its raw number.
                if (btRecvBuffer[nTempLen] == PacketArCode.Result)
                {
                    nTempLen++;
                    nDumLen = 4;
                    btDumBuffer = new Byte[nDumLen];
                    Buffer.BlockCopy(btRecvBuffer, nTempLen, btDumBuffer, 0, nDumLen);
                    nResultCode = Convert.ToInt32(Language.GetStringOfBuffer(btDumBuffer), Word_Radix.Hexa);
                    switch (nResultCode)
                    {
                        case ScaleResultCode.Success:
                            nCommState = (int)CommState.Ready;
                            break;
                        case ScaleResultCode.InputLength:
                            nCommState = (int)CommState.IllegalSize;
                            break;
                        case ScaleResultCode.InputFormat:
                            nCommState = (int)CommState.IllegalFormat;
                            break;
                        case ScaleResultCode.ReadWrite:
                            nCommState = (int)CommState.WriteReadError;
                            break;
                        default:
                            nCommState = (int)nResultCode;
                            break;
                    }
                }
                else if (btRecvBuffer[nTempLen] == PacketArCode.Error)
                {
                    nTempLen++;
                    nDumLen = 2;
                    btDumBuffer = new Byte[nDumLen];
                    Buffer.BlockCopy(btRecvBuffer, nTempLen, btDumBuffer, 0, nDumLen);
                    nResultCode = Convert.ToInt32(Language.GetStringOfBuffer(btDumBuffer), Word_Radix.Hexa);
                    switch (nResultCode)
                    {
                        case ScaleResultCode.InputFormat:
                            nCommState = (int)CommState.IllegalFormat;
                            break;
                        case ScaleResultCode.Reserved:
                            nCommState = (int)CommState.InvalidScale;
                            break;
                        default:
                            nCommState = (int)nResultCode;
                            break;
                    }
                }
                else
                {
                    nCommState = (int)CommState.IllegalFormat;
                }
                // nResult reports that a complete reply was parsed even when nCommState holds an
                // error. Callers must check nCommState for the scale's verdict.
                nResult = ScaleResultCode.Success;
            }
            return depart;
        }

        /// <summary>
        /// Parses a read reply. It either holds one or more records that begin with the Write
        /// marker, or a short status reply that begins with the Read marker. It fills the number,
        /// name and speed key, and records the number on the connection for read-all.
        /// </summary>
        public static Scale.Data.IData Interprete4Upload(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Scale.Data.Structure.Depart depart = new Scale.Data.Structure.Depart();
            Byte[] btDumBuffer = null;
            string strDum = "";
            string strVer = "";
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != CommRet.Success)
            {
                return depart;
            }
            Int32 nStartPos = 0;

            Byte[] btRecvBuffer = null;
            Int32 nRecvSize = 0;
            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                strVer = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                strVer = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nDumLen = 0;
            Int32 nTempLen = 0;   
            int nNo = 0;
            int nKeyLen = 0;
            string strNation = VERSION.GetNation(strVer);
            Int32 lDataVer = VERSION.GetIntDataVer(strVer);
            Int32 lMainVer = VERSION.GetIntMainVer(strVer);
            int nRet = 0;

            bool bNumberFlag = false;
            // The record parser moves through stages kept in nRet. Stage 0 collects the number
            // between ',' and 'L'. Stage 1 collects the length between 'L' and ':'. Stage 2 reads
            // the name field. Stage 3 reads the speed key. Stage 4 looks for the end of the reply
            // or the start of another record.
            if (btRecvBuffer[nStartPos] == PacketArCode.Write)
            {        
                while (nStartPos < nRecvSize)
                {
                    // The index moves forward at the top of each pass, so the first byte checked
                    // is the one after the leading marker.
                    nStartPos++;
                    if(nRet == 0)
                    {
                        if (btRecvBuffer[nStartPos] == Convert.ToByte(ChArCode.Comma))
                        {
                            bNumberFlag = true;
                            strDum = "";
                            nStartPos++;
                        }
                        else if (btRecvBuffer[nStartPos] == Convert.ToByte('L'))
                        {
                            bNumberFlag = false;
                            nRet++;
                        }
                        if (bNumberFlag)
                        {
                            strDum += Convert.ToChar(btRecvBuffer[nStartPos]).ToString();
                        }

                        // The number is stored on the connection as soon as 'L' ends it.
                        // SetNextUploadNo relies on this to ask for the following record in
                        // read-all mode.
                        if (nRet == 1)
                        {
                            depart.nNo = Convert.ToUInt32(strDum, Word_Radix.Hexa);
                            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
                            {
                                ((Ethernet.Client)scaleConnect).LastUploadNo = (int)depart.nNo;
                            }
                            else if (scaleConnect.GetKind() == DeviceKind.Serial)
                            {
                                ((Serial.Port)scaleConnect).LastUploadNo = (int)depart.nNo;
                            }

                        }
                    }

                    if (nRet == 1)
                    {
                        if (btRecvBuffer[nStartPos] == Convert.ToByte('L'))
                        {
                            bNumberFlag = true;
                            strDum = "";
                            nStartPos++;
                        }
                        else if (btRecvBuffer[nStartPos] == (byte)ChArCode.Colon)
                        {
                            bNumberFlag = false;
                            nRet++;
                        }
                        if (bNumberFlag)
                        {
                            strDum += Convert.ToChar(btRecvBuffer[nStartPos]).ToString();
                        }
                        if (nRet == 2)
                        {
                            Convert.ToUInt16(strDum, Word_Radix.Hexa);
                        }
                    }
                    if (nRet == 2)
                    {
                        if (btRecvBuffer[nStartPos] == (byte)ChArCode.Colon)
                        {
                            strDum = "";
                            nStartPos++;
                        }

                        // The name field is the Name key byte, then '=', two hex length digits and
                        // one separator byte, then that many name bytes. Example: "=02." followed
                        // by "AB" moves the index 2 + 3 + 2 = 7 bytes past the key byte.
                        if (btRecvBuffer[nStartPos] == CarCode.Department.Name && btRecvBuffer[nStartPos + 1] == Convert.ToByte(ChArCode.Equal))
                        {
                            nKeyLen = 2;
                            nStartPos = nStartPos + 2;
                            btDumBuffer = new Byte[nKeyLen];
                            Buffer.BlockCopy(btRecvBuffer, nStartPos, btDumBuffer, 0, nKeyLen);
                            strDum = Language.GetStringOfBuffer(btDumBuffer);
                            nTempLen = Convert.ToInt32(strDum, Word_Radix.Hexa);
                            nStartPos += 3;
                            // A length that would run past the gathered data ends parsing with
                            // IllegalFormat. nResult is still Success because the reply itself was
                            // complete.
                            if (nTempLen < 0 || nStartPos + nTempLen > nRecvSize)
                            {
                                nCommState = (int)CommState.IllegalFormat;
                                nResult = ScaleResultCode.Success;
                                return depart;
                            }
                            btDumBuffer = new Byte[nTempLen];
                            Buffer.BlockCopy(btRecvBuffer, nStartPos, btDumBuffer, 0, nTempLen);
                            strDum = Language.GetStringOfBuffer(btDumBuffer);

                            depart.strName = strDum;
                            nStartPos += nTempLen;
                            nRet++;
                        }
                    }

                    // The speed key is read only after a name field has been parsed, which moves
                    // the stage to 3. 'K' is skipped together with the byte after it, and the next
                    // two hex digits are the key.
                    if (nRet == 3 && btRecvBuffer[nStartPos] == Convert.ToByte('K'))
                    {
                        nKeyLen = 2;
                        nStartPos += 2;
                        if (nStartPos + nKeyLen > nRecvSize)
                        {
                            nCommState = (int)CommState.IllegalFormat;
                            nResult = ScaleResultCode.Success;
                            return depart;
                        }
                        btDumBuffer = new Byte[nKeyLen];
                        Buffer.BlockCopy(btRecvBuffer, nStartPos, btDumBuffer, 0, nKeyLen);
                        strDum = Language.GetStringOfBuffer(btDumBuffer);
                        depart.nSpeedKey = Convert.ToUInt32(strDum, Word_Radix.Hexa);
                        nStartPos += nKeyLen;
                        nRet++;
                    }

                    // In stage 4 a Read marker ends the reply. A Write marker begins another
                    // record, so the index steps back one (the loop moves it forward again) and
                    // the stages restart. Each later record overwrites the fields of the same
                    // Depart.
                    if (nRet == 4)
                    {
                        if (btRecvBuffer[nStartPos] == PacketArCode.Read)
                        {
                            break;
                        }
                        else if (btRecvBuffer[nStartPos] == PacketArCode.Write)
                        {
                            nStartPos--;
                            nRet = 0;
                        }
                    }

                }
                nCommState = (int)CommState.Ready;
            }
            else
            {
                // A reply that starts with the Read marker carries no record: the number and speed
                // key are cleared, and a 2-hex-digit code after the data position sets the state.
                // NoData and the end code (AllEnd) are mapped, and other codes pass through raw.
                if (btRecvBuffer[nStartPos] == PacketArCode.Read)
                {
                    Int32 nDataStart = 0;
                    nDataStart = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
                    depart.nNo = 0;
                    depart.nSpeedKey = 0;
                    nDataStart++;
                    nDumLen = 2;
                    btDumBuffer = new Byte[nDumLen];
                    Buffer.BlockCopy(btRecvBuffer, nDataStart, btDumBuffer, 0, nDumLen);
                    strDum = Language.GetStringOfBuffer(btDumBuffer);
                    Int32 nResultCode = Convert.ToInt32(strDum, Word_Radix.Hexa);
                    switch (nResultCode)
                    {
                        case SendArCode.NoData:
                            nCommState = (int)CommState.NoData;
                            break;
                        case SendArCode.Reserved:
                            nCommState = (int)CommState.AllEnd;
                            break;
                        default:
                            nCommState = nResultCode;
                            break;
                    }
                }
                else
                {
                    depart.nSpeedKey = 0;
                    nCommState = (int)CommState.IllegalFormat;
                }
            }
            nResult = ScaleResultCode.Success;
            return depart;
        }


        /// <summary>
        /// Parses the reply to a single-record delete. On success the text of the reply, from its
        /// start position up to the LF, is returned in strName. On an error reply the number is
        /// zeroed and the code is mapped to a state.
        /// </summary>
        public static Scale.Data.IData Interprete4Delete(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Scale.Data.Structure.Depart depart = new Scale.Data.Structure.Depart();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != CommRet.Success)
            {
                return depart;
            }
            Byte[] btRecvBuffer = null;
            Int32 nRecvSize = 0;

            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (btRecvBuffer == null || nRecvSize == 0)
            {
                nCommState = (int)CommState.IllegalFormat;
                return depart;
            }

            int nDumLen = 0;
            Byte[] btDumBuffer = null;
            string strData = "";
            // Gathers the reply characters one byte at a time, starting at RecvHandler's start
            // position and stopping at the first LF.
            for (int i = 0, j = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize); btRecvBuffer[j + i] != (byte)ChArCode.LF && j + i < nRecvSize; i++)
            {
                strData += ((char)btRecvBuffer[j + i]).ToString();
            }
            Int32 nTempLen = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (nTempLen < nRecvSize)
            {
                // Any byte other than the error marker at the data position counts as success.
                // Only the error form carries a code, which is two hex digits long.
                if (btRecvBuffer[nTempLen] != PacketArCode.Error)
                {
                    depart.strName = strData;
                    nCommState = (int)CommState.Ready; // ok : depart.strName <- result
                }
                else
                {
                    nTempLen++;
                    nDumLen = 2;
                    btDumBuffer = new Byte[nDumLen];
                    Buffer.BlockCopy(btRecvBuffer, nTempLen, btDumBuffer, 0, nDumLen);
                    int nResultCode = Convert.ToInt32(Language.GetStringOfBuffer(btDumBuffer), Word_Radix.Hexa);
                    switch (nResultCode)
                    {
                        case SendArCode.NoData:
                            nCommState = (int)CommState.NoData;
                            break;
                        case SendArCode.Locked:
                            nCommState = (int)CommState.Locked;
                            break;
                        // The Reserved code is reported as AllEnd, the same mapping the upload
                        // parser uses.
                        case SendArCode.Reserved:
                            nCommState = (int)CommState.AllEnd;
                            break;
                        default:
                            nCommState = (int)nResultCode;
                            break;
                    }
                    depart.nNo = 0;
                }
                nResult = ScaleResultCode.Success;
            }
            return depart;
        }


        /// <summary>
        /// Parses the reply to a delete-all request with the same steps and state mapping as the
        /// single delete. The reply text goes into strName on success, and an error code leaves the
        /// number at 0.
        /// </summary>
        public static Scale.Data.IData Interprete4DeleteAll(int nLanguage, Byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Scale.Data.Structure.Depart depart = new Scale.Data.Structure.Depart();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != CommRet.Success)
            {
                return depart;
            }
            Byte[] btRecvBuffer = null;
            Int32 nRecvSize = 0;

            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (btRecvBuffer == null || nRecvSize == 0)
            {
                nCommState = (int)CommState.IllegalFormat;
                return depart;
            }

            int nDumLen = 0;
            Byte[] btDumBuffer = null;
            string strData = "";
            for (int i = 0, j = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize); btRecvBuffer[j + i] != (byte)ChArCode.LF && j + i < nRecvSize; i++)
            {
                strData += ((char)btRecvBuffer[j + i]).ToString();
            }
            Int32 nTempLen = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            // As in the other parsers, nothing is changed when the data position lies at or past
            // the received size.
            if (nTempLen < nRecvSize)
            {
                if (btRecvBuffer[nTempLen] != PacketArCode.Error)
                {
                    depart.strName = strData;
                    nCommState = (int)CommState.Ready; // ok : depart.strName <- result
                }
                else
                {
                    nTempLen++;
                    nDumLen = 2;
                    btDumBuffer = new Byte[nDumLen];
                    Buffer.BlockCopy(btRecvBuffer, nTempLen, btDumBuffer, 0, nDumLen);
                    int nResultCode = Convert.ToInt32(Language.GetStringOfBuffer(btDumBuffer), Word_Radix.Hexa);
                    switch (nResultCode)
                    {
                        case SendArCode.NoData:
                            nCommState = (int)CommState.NoData;
                            break;
                        case SendArCode.Locked:
                            nCommState = (int)CommState.Locked;
                            break;
                        case SendArCode.Reserved:
                            nCommState = (int)CommState.AllEnd;
                            break;
                        default:
                            nCommState = (int)nResultCode;
                            break;
                    }
                    depart.nNo = 0;
                }
                nResult = ScaleResultCode.Success;
            }
            return depart;
        }


        /// <summary>
        /// Adds one received chunk to the connection's receive buffer and decides whether a full
        /// reply is present. It returns Success when complete, RecvContinue when more bytes are
        /// needed, or RecvError after clearing the buffer and resetting both the received and
        /// expected sizes to 0.
        /// </summary>
        private static int CheckRecvPacket(Byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nRet = CommRet.RecvContinue;
            Int32 nRecvCurSize = 0;
            Int32 nRecvExpectSize = 0;
            Int32 nWorkType = 0;
            Byte[] recvBuf = null;
            int count = 0;
            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Ethernet.Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
                recvBuf = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                nRecvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Serial.Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Serial.Port)scaleConnect).WorkType;
                recvBuf = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }


            // Rejects a chunk that is larger than its own array or that would overflow the
            // gathered buffer. The sum is computed as a long so a very large size cannot wrap
            // around and pass the check. A chunk of zero or negative size is not checked here.
            if (nRecvSize > 0 && (btRecvBuffer == null || nRecvSize > btRecvBuffer.Length || (long)(nRecvCurSize > 0 ? nRecvCurSize : 0) + nRecvSize > recvBuf.Length))
            {
                Array.Clear(recvBuf, 0, recvBuf.Length);
                if (scaleConnect.GetKind() == DeviceKind.Ethernet)
                {
                    ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                    ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == DeviceKind.Serial)
                {
                    ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                    ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                }
                return CommRet.RecvError;
            }

            // When bytes are already waiting, the chunk is appended after them. Otherwise the
            // buffer is cleared first, so leftovers from an earlier reply cannot be mistaken for
            // the new one.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, recvBuf, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(recvBuf, 0, recvBuf.Length);
                Array.Copy(btRecvBuffer, 0, recvBuf, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else
            {
                // An empty chunk returns RecvContinue without touching the stored sizes.
                return nRet;
            }

            if (scaleConnect.GetKind() == DeviceKind.Ethernet)
            {
                ((Ethernet.Client)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == DeviceKind.Serial)
            {
                ((Serial.Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            // Read-type replies must start with the Write marker (record data) or the Read marker
            // (status). Any other first byte throws away everything gathered so far.
            if (nWorkType == Scale.WorkType.Read || nWorkType == Scale.WorkType.ReadOne || nWorkType == Scale.WorkType.ReadAll)
            {
                if ((recvBuf[0] != PacketArCode.Write) && (recvBuf[0] != PacketArCode.Read))
                {
                    Array.Clear(recvBuf, 0, recvBuf.Length);
                    if (scaleConnect.GetKind() == DeviceKind.Ethernet)
                    {
                        ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == DeviceKind.Serial)
                    {
                        ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return CommRet.RecvError;
                }
                string.Format("expectsize:{0}  cursize:{1}",nRecvExpectSize,nRecvCurSize);
                if (recvBuf[0] == PacketArCode.Write)
                {
                    // The expected size is worked out once, after at least 18 bytes are present:
                    // four hex characters from offset 11 are read and 17 is added. For example,
                    // "000C" gives 12 + 17 = 29 bytes. The result is stored so later chunks skip
                    // this step.
                    if (nRecvExpectSize == 0 && nRecvCurSize >= 18)
                    {
                        Byte[] btArrBuf = new Byte[4];
                        Buffer.BlockCopy(recvBuf, 11, btArrBuf, 0, 4);
                        nRecvExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(btArrBuf), Word_Radix.Hexa);
                        nRecvExpectSize += 17;
                        if (scaleConnect.GetKind() == DeviceKind.Ethernet)
                        {
                            ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                        }
                        else if (scaleConnect.GetKind() == DeviceKind.Serial)
                        {
                            ((Serial.Port)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                        }
                    }
                }
                else if (recvBuf[0] == PacketArCode.Read)
                {
                    // A status reply is taken as complete at 8 bytes. This value is not stored on
                    // the connection, so it is set again on each call.
                    nRecvExpectSize = 8;
                }
                // A record reply whose expected size is still 0 (fewer than 18 bytes so far) stays
                // RecvContinue.
                if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0)
                {
                    nRet = CommRet.Success;
                }
            }
            else
            {
                string.Format("check count:{0}", nRecvCurSize);
                if (nRecvCurSize > 0)
                {
                    // Write and delete replies must begin with '^', 'C' or the Read marker. Any
                    // other first byte resets the buffer and gives RecvError.
                    if ((recvBuf[0] != (byte)'^') && (recvBuf[0] != (byte)'C') && (recvBuf[0] != PacketArCode.Read))
                    {
                        if (scaleConnect.GetKind() == DeviceKind.Ethernet)
                        {
                            Array.Clear(recvBuf, 0, recvBuf.Length);
                            ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == DeviceKind.Serial)
                        {
                            Array.Clear(recvBuf, 0, recvBuf.Length);
                            ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return CommRet.RecvError;
                    }
                    count = 0;
                    // A write or delete reply is complete once a colon has been seen and is later
                    // followed by a byte that is not an ASCII letter or digit. If the data after
                    // the colon is still all letters and digits, or there is no colon yet,
                    // RecvContinue is returned.
                    while (count < nRecvCurSize)
                    {
                        if (recvBuf[count] == (byte)ChArCode.Colon)
                        {
                            count++;
                            while (count < nRecvCurSize)
                            {
                                char ch = (char)recvBuf[count];
                                if ((ch < '0' || ch > '9') && (ch < 'a' || ch > 'z') && (ch < 'A' || ch > 'Z'))
                                {
                                    nRet = CommRet.Success;
                                    return nRet;
                                }
                                count++;
                            }
                            break;
                        }
                        count++;
                    }
                }
            }

            return nRet;

        }


    }
}
