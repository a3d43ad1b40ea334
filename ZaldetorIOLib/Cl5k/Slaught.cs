/*
 * Builds the byte commands sent to a scale for one record type and decodes the scale's replies,
 * with the operation picked by the device's WorkType. MakePacket sends each request to one of the
 * Make4 builders, and RecvPacket sends each reply to one of the Interprete4 parsers. Each parser
 * first passes the received chunk to CheckRecvPacket, which gathers chunks in the ScaleDevice's
 * receive buffer and size fields, and it decodes only once a whole reply has arrived. The device
 * also carries LastUploadNo: the upload parser writes it, and SetNextUploadNo reads it for
 * WorkType 2002, so a request and its reply must go through the same connection object. Outcomes
 * come back through the ref values nResult and nCommState rather than through exceptions.
 */
using System;

using Zaldetor;
using Zaldetor.Serial;
using Zaldetor.Ethernet;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

namespace Cl5k
{
    /// <summary>
    /// Holds no fields of its own; everything that must survive between a request and its reply
    /// lives on the ScaleDevice reached through the IConnect argument: the receive buffer, its
    /// current and expected sizes, and LastUploadNo.
    /// </summary>
    public static class Slaught
    {
        /// <summary>
        /// Picks a packet builder from the device's WorkType and returns the bytes to send, or
        /// null. WorkType is read only for connection kinds 1 and 2; any other kind keeps type 0
        /// and falls to the default branch, as does any unlisted WorkType, returning null with
        /// nResult untouched. Type 2001 also yields null, because Make4UploadOne builds nothing.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect,
                            IData sendData, ref int nResult)
        {
            byte[] retBytes = null;

            int type = 0;
            // Both kinds are handled the same way: the IConnect is cast to ScaleDevice, and that
            // cast throws InvalidCastException for an object of another class.
            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
            {
                type = ((ScaleDevice)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
            {
                type = ((ScaleDevice)scaleConnect).WorkType;
            }
            switch (type)
            {
                case 1000:
                    {
                        retBytes = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    } break;
                case 2000:
                    {
                        retBytes = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    } break;
                case 2001:
                    {
                        retBytes = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    } break;
                // Type 2002 uses the single-record read request but first overwrites the number in
                // sendData with one more than the device's LastUploadNo, so repeated calls step
                // forward one record at a time; after a reply for record 7, the next request asks
                // for 8.
                case 2002:
                    {
                        SetNextUploadNo(scaleConnect, ref sendData);
                        retBytes = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    } break;
                case 5000:
                    {
                        retBytes = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    } break;
                case 5001:
                    {
                        retBytes = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    } break;
                default: break;
            }

            return retBytes;
        }

        /// <summary>
        /// Mirror of MakePacket for replies: the same WorkType picks the interpreter. Unknown types
        /// or connection kinds return null and leave nResult and nCommState as they were.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, 
                            ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData retData = null;

            int type = 0;
            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
            {
                type = ((ScaleDevice)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
            {
                type = ((ScaleDevice)scaleConnect).WorkType;
            }
            switch (type)
            {
                case 1000:
                    {
                        retData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    } break;
                // 2001 and 2000 are decoded by the same parser.
                case 2001:
                case 2000:
                    {
                        retData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    } break;
                case 2002:
                    {
                        retData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                        // The state is remapped after decoding, so an upload-all sequence sees
                        // different codes than a single upload; see ChangeStateForUploadAll.
                        nCommState = ChangeStateForUploadAll(nCommState);
                    } break;
                case 5000:
                    {
                        retData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    } break;
                case 5001:
                    {
                        retData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    } break;
                default: break;
            }

            return retData;
        }

        /// <summary>
        /// Sets the request number to LastUploadNo + 1. For a connection of neither kind the last
        /// number counts as 0, so the request asks for record 1. The cast assumes sendData is the
        /// GaltaVia Slaught structure. A LastUploadNo of -1 would give 0, which Make4Upload then
        /// rejects with -1003.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nLastUploadNo = 0;
            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
            {
                nLastUploadNo = ((ScaleDevice)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
            {
                nLastUploadNo = ((ScaleDevice)scaleConnect).LastUploadNo;
            }
            uint no = (uint)(nLastUploadNo + 1);
            ((GaltaVia.Data.Structure.Slaught)sendData).nNo = no;
        }

        /// <summary>
        /// Remaps two state codes for the upload-all sequence. -99, which comes from an 'R' reply
        /// carrying error 0x99, becomes 1. 1, which is set after a 'W' record has been parsed,
        /// becomes -101. Every other value, such as -82 or -97, passes through unchanged.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int tmp = nCommState;
            switch (nCommState)
            {
                case -99:   tmp = 1;     break;
                case 1:     tmp = -101;  break;
            }
            return tmp;
        }

        #region -- Download --
        /// <summary>
        /// Builds a write request for one record. It is an ASCII header ('W30F05,', the number as
        /// four hex digits, 'L', the body length as three hex digits, ':'), then the body, then one
        /// check byte that CHECKSUM.GetBcc computes over the body alone. Returns null with nResult
        /// -1003 when the number is below 1.
        /// </summary>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect,
                            IData sendData, ref int nResult)
        {
            byte[] retBytes = null;
            byte[] cmdData = null;
            // The body is assembled in this scratch buffer first, because its length must be known
            // before the header that states it can be formatted.
            byte[] bufData = new byte[4096];
            string strSw = "";

            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
            {
                string strModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
                strSw = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
            {
                string strModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
                strSw = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            int nIndex = 0;
            int nCreatedSize = 0;
            int nTotalSize = 0;
            int nSwInt = VERSION.GetIntDataVer(strSw);
            string strSwMainVer = VERSION.GetStrFwVer(strSw);

            GaltaVia.Data.Structure.Slaught data = (GaltaVia.Data.Structure.Slaught)sendData;
            // Numbers start at 1; 0 is refused before anything is encoded.
            if (data.nNo < 1)
            {
                nResult = -1003;
                return retBytes;
            }
            else
            {
                byte[] tagBytes = null;
                // Each tag is written only when it has a value, so an empty name and a nation of 0
                // give an empty body, a header ending in 'L000:', and just the check byte.
                if (!String.IsNullOrEmpty(data.strName))  // 기능키이름
                {
                    // The name is encoded in the code page chosen by nLanguage, and its byte
                    // count, not its character count, goes into the tag; a name that encodes to 4
                    // bytes yields 'D=04.'.
                    byte[] strBytes = Language.GetBufferAsCodePage(data.strName, nLanguage);
                    nCreatedSize = strBytes.Length;
                    tagBytes = Language.GetBufferAsCodePage(string.Format("D={0:X2}.", nCreatedSize), nLanguage);
                    System.Buffer.BlockCopy(tagBytes, 0, bufData, nIndex, tagBytes.Length);
                    nIndex += tagBytes.Length;
                    System.Buffer.BlockCopy(strBytes, 0, bufData, nIndex, nCreatedSize);
                    nIndex += nCreatedSize;
                }
                if (data.nNation > 0)  // 국가
                {
                    tagBytes = Language.GetBufferAsCodePage(string.Format("C={0:X2}.", data.nNation), nLanguage);
                    System.Buffer.BlockCopy(tagBytes, 0, bufData, nIndex, tagBytes.Length);
                    nIndex += tagBytes.Length;
                }

                // Worked example: name 'AB' encoded as 2 bytes and nation 3 give the body
                // 'D=02.AB' followed by 'C=03.', 12 bytes in all. nCreatedSize is then 12 and the
                // header reads 'L00C'. The check byte goes to index 12 and is counted only in
                // nTotalSize, which becomes 13.
                nCreatedSize = nIndex;
                //체크섬
                bufData[nIndex] = CHECKSUM.GetBcc(bufData, 0, nCreatedSize);
                nIndex += 1;

                // With nNo 1 and the 12-byte body above, the header is 'W30F05,0001L00C:'; the
                // stated length leaves out the check byte.
                string strTemp = string.Format("W30F05,{0:X4}L{1:X3}:", data.nNo, nCreatedSize); //전체 Size
                nTotalSize = nIndex;

                nIndex = 0;
                byte[] tempStrBytes = Language.GetBufferAsCodePage(strTemp, nLanguage);

                // cmdData is still null at this point, so this always allocates room for the
                // header, the body and the check byte.
                if (cmdData == null)
                {
                    cmdData = new byte[nTotalSize + tempStrBytes.Length];
                }
                System.Buffer.BlockCopy(tempStrBytes, 0, cmdData, nIndex, tempStrBytes.Length);
                nIndex += tempStrBytes.Length;

                System.Buffer.BlockCopy(bufData, 0, cmdData, nIndex, nTotalSize);
                nIndex += nTotalSize;
            }

            // Reached only on the valid-number path, so success is reported only after the packet
            // is assembled.
            nResult = 1;
            return cmdData;
        }
        #endregion

        #region -- Upload --
        /// <summary>
        /// Builds a read request for one record: 'R31F05,' plus the number as four hex digits and a
        /// line feed; number 300 gives 'R31F05,012C' followed by 0x0a. A number below 1 returns
        /// null with nResult -1003.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect,
                            IData sendData, ref int nResult)
        {
            byte[] retBytes = null;
            string strModel = "";
            string strSw = "";
            byte[] result = null;

            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
            {
                strModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
                strSw = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
            {
                strModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
                strSw = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            int nIndex = 0;
            int nNation = VERSION.GetNation(strSw);
            int nSwDate = VERSION.GetIntDataVer(strSw);
            int nSwMainVer = VERSION.GetIntMainVer(strSw);
            
            GaltaVia.Data.Structure.Slaught funkey = (GaltaVia.Data.Structure.Slaught)sendData;
            if (funkey.nNo < 1)
            {
                nResult = -1003;
                return retBytes;
            }
            else
            {
                result = GaltaVia.Language.GetBufferAsCodePage(string.Format("R31F05,{0:X4}", funkey.nNo), nLanguage);
                retBytes = new byte[result.Length + 1];
                System.Buffer.BlockCopy(result, 0, retBytes, nIndex, result.Length);
                retBytes[result.Length] = 0x0a;
            }
            // The array always holds at least the line feed, so this sets nResult to 1 whenever a
            // packet was built.
            if (retBytes.Length > 0)
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
            }


            return retBytes;
        }
        #endregion

        #region -- UploadOne --
        /// <summary>
        /// Returns null and leaves nResult untouched, so a WorkType of 2001 sends nothing through
        /// MakePacket.
        /// </summary>
        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect,
                            IData sendData, ref int nResult)
        {
            byte[] retBytes = null;

            return retBytes;
        }
        #endregion

        #region -- Delete --
        /// <summary>
        /// Builds a delete request for one record: 'C41F31,05' followed by the number as four hex
        /// digits and a line feed; number 5 gives 'C41F31,050005'. A number below 1 returns null
        /// with nResult -1003.
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect,
                            IData sendData, ref int nResult)
        {
            byte[] retBytes = null;
            string strModel = "";
            string strSw = "";
            byte[] result = null;

            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
            {
                strModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
                strSw = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
            {
                strModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
                strSw = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            int nIndex = 0;
            int nNation = VERSION.GetNation(strSw);
            int nSwDate = VERSION.GetIntDataVer(strSw);
            int nSwMainVer = VERSION.GetIntMainVer(strSw);

            GaltaVia.Data.Structure.Slaught funkey = (GaltaVia.Data.Structure.Slaught)sendData;
            if (funkey.nNo < 1)
            {
                nResult = -1003;
                return retBytes;
            }
            else
            {
                result = GaltaVia.Language.GetBufferAsCodePage(string.Format("C41F31,05{0:X4}", funkey.nNo), nLanguage);
                retBytes = new byte[result.Length + 1];
                System.Buffer.BlockCopy(result, 0, retBytes, nIndex, result.Length);
                retBytes[result.Length] = 0x0a;
            }
            if (retBytes.Length > 0)
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
            }

            return retBytes;
           
        }

        /// <summary>
        /// Builds the delete-everything request, the fixed text 'C41F30,05' plus a line feed.
        /// sendData is not read, and nResult always ends as 1.
        /// </summary>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect,
                            IData sendData, ref int nResult)
        {
            byte[] retBytes = null;
            string strModel = "";
            string strSw = "";
            byte[] result = null;

            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
            {
                strModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
                strSw = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
            {
                strModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
                strSw = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            int nIndex = 0;
            int nNation = VERSION.GetNation(strSw);
            int nSwDate = VERSION.GetIntDataVer(strSw);
            int nSwMainVer = VERSION.GetIntMainVer(strSw);

            result = GaltaVia.Language.GetBufferAsCodePage(string.Format("C41F30,05"), nLanguage);
            retBytes = new byte[result.Length + 1];
            System.Buffer.BlockCopy(result, 0, retBytes, nIndex, result.Length);
            retBytes[result.Length] = 0x0a;
            

            if (retBytes.Length > 0)
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
            }

            return retBytes;
        }
        #endregion

        #region -- Interprete Serial Data --
        /// <summary>
        /// Decodes the reply to a write request and reports the outcome through nCommState. It
        /// returns a fresh structure whose fields change only on an 'E' reply. Until
        /// CheckRecvPacket returns 1, the method returns with nResult holding that value and
        /// nCommState unchanged. It decodes from the device's accumulated buffer rather than from
        /// btNowBuffer, which holds only the latest chunk.
        /// </summary>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, 
                        int nNowSize, ref IConnect scaleConnect,
                            ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Slaught uploadedData = new GaltaVia.Data.Structure.Slaught();
            // An empty chunk counts as a failed exchange, -97, and the receive buffer is left
            // alone.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                return uploadedData;
            }

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult == 1)
            {
                {
                    byte[] data = null;
                    int tempRecvSize = 0;

                    if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
                    {
                        tempRecvSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                        data = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
                    }
                    else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
                    {
                        tempRecvSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                        data = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
                    }

                    int nIndex = 0;
                    byte[] cmdData;
                    int nCount = 0;


                    // Decoding starts at the index returned by RecvHandler.GetDataPosition; if
                    // that index is at or past the received size, nothing is decoded and
                    // nCommState keeps its previous value.
                    int nPositionW = RecvHandler.GetDataPosition(data, tempRecvSize);
                    if (nPositionW < tempRecvSize)
                    {
                        // 'O' is followed by four hex digits; 'O0001' gives 1, and 'O0082' gives
                        // 0x82, which is mapped to -82.
                        if (data[nPositionW] == 'O')
                        {
                            nPositionW++;
                            nCount = 4;
                            cmdData = new byte[nCount];
                            System.Buffer.BlockCopy(data, nPositionW, cmdData, 0, nCount);
                            int nW = Convert.ToInt32(Language.GetStringOfBuffer(cmdData), 16);
                            switch (nW)
                            {
                                // 0x01 becomes 1, 0x82 becomes -82 and 0x99 becomes -89; any other
                                // value is stored as its positive number, so 'O0010' leaves 16.
                                case 0x01: nCommState = 1; break;
                                case 0x82: nCommState = -82; break;
                                case 0x99: nCommState = -89; break;
                                default: nCommState = nW; break;
                            }
                        }
                        else if (data[nPositionW] == 'E')
                        {
                            // 'E' is followed by two hex digits: 0x97 maps to -97 and 0xFE to
                            // -254, and other codes pass through as positive values.
                            nPositionW++;
                            nCount = 2;
                            cmdData = new byte[nCount];
                            System.Buffer.BlockCopy(data, nPositionW, cmdData, 0, nCount);
                            int nE = Convert.ToInt32(Language.GetStringOfBuffer(cmdData), 16);
                            switch (nE)
                            {
                                case 0x97: nCommState = -97; break;
                                case 0xfe: nCommState = -254; break;
                                default: nCommState = nE; break;
                            }
                            uploadedData.nNo = 0;
                        }
                        else
                        {
                            // Any other reply letter counts as the -97 failure.
                            nCommState = -97;
                        }
                        // nResult stays 1 even for error replies; callers must read nCommState to
                        // tell success from failure.
                        nResult = 1;
                    }
                }
            }
            return uploadedData;
        }


        /// <summary>
        /// Decodes the reply to a read request from the device's accumulated buffer, once
        /// CheckRecvPacket reports it complete. A buffer starting with 'W' holds one or more
        /// records, one starting with 'R' holds an error code, and anything else gives -97. Each
        /// record number found is also written to the device's LastUploadNo, which SetNextUploadNo
        /// uses for the next upload-all request.
        /// </summary>
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer,
                        int nNowSize, ref IConnect scaleConnect,
                            ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Slaught uploadedData = new GaltaVia.Data.Structure.Slaught();
            byte[] data = null;
            string strTmp = "";
            string strSw = "";
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return uploadedData;
            }
            byte[] result = null;
            int tempRecvSize = 0;

            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
            {
                tempRecvSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                result = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
            {
                tempRecvSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                result = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
            {
                strSw = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
            {
                strSw = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            int nNation = VERSION.GetNation(strSw);
            int nSwDate = VERSION.GetIntDataVer(strSw);
            int nSwMainVer = VERSION.GetIntMainVer(strSw);
            int nIndex = 0;
            int nCount = 0;
            nNation = 0;
            int nLenghOfName = 0;
            int nResponse = 0;
            bool bCollect = false;
            // A small state machine on nResponse parses the record. Stage 0 reads the number
            // between ',' and 'L', stage 1 the length between 'L' and ':', stage 2 the 'D=' name
            // tag, stage 3 the 'C=' tag, and stage 4 looks for another 'W' or a closing 'R'.
            // Several stages can run in one pass, because each checks the current index after the
            // stage before it has advanced it.
            if (result[nIndex] == 'W')
            {
                while (nIndex < tempRecvSize)
                {
                    // The index is advanced before it is read, so the leading 'W' at index 0 is
                    // skipped.
                    nIndex++;
                    if (nResponse == 0)
                    {
                        // Characters after ',' are collected until 'L'; ',001A' followed by 'L'
                        // yields the text '001A'.
                        if (result[nIndex] == ',')
                        {
                            bCollect = true;
                            strTmp = "";
                            nIndex++;
                        }
                        else if (result[nIndex] == 'L')
                        {
                            bCollect = false;
                            nResponse++;
                        }
                        if (bCollect)
                        {
                            strTmp += Convert.ToChar(result[nIndex]);
                        }
                        if (nResponse == 1)	// 2자리 문자열로 변환 (F0등 숫자 문자 방식)
                        {
                            // The collected text is read as hex, so '001A' gives record 26, and
                            // the same number is stored on the device as LastUploadNo.
                            uploadedData.nNo = Convert.ToUInt32(strTmp, 16);
                            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
                            {
                                ((ScaleDevice)scaleConnect).LastUploadNo = (int)uploadedData.nNo;
                            }
                            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
                            {
                                ((ScaleDevice)scaleConnect).LastUploadNo = (int)uploadedData.nNo;
                            }
                        }
                    }
                    // This stage runs in the same pass that found 'L'; it resets the text and
                    // steps past 'L' so that the length digits are collected.
                    if (nResponse == 1)
                    {
                        if (result[nIndex] == 'L')
                        {
                            bCollect = true;
                            strTmp = "";
                            nIndex++;
                        }
                        else if (result[nIndex] == ':')
                        {
                            bCollect = false;
                            nResponse++;
                        }
                        if (bCollect)
                        {
                            strTmp += Convert.ToChar(result[nIndex]);	// 1,2 자리 문자열
                        }
                        if (nResponse == 2)	// 3자리 문자열로 변환 (000등 숫자 문자 방식)
                        {
                            Convert.ToUInt16(strTmp, 16);
                        }
                    }
                    if (nResponse == 2)
                    {
                        if (result[nIndex] == ':')
                        {
                            strTmp = "";
                            nIndex++;
                        }
                        // 'D=' is followed by two hex digits, a '.', and then that many name
                        // bytes. For 'D=02.AB' the index moves 2 past 'D=', reads '02', moves 3
                        // past the digits and the '.', and then copies 'AB'.
                        if (result[nIndex] == 'D' && result[nIndex + 1] == '=')
                        {
                            nCount = 2;
                            nIndex += 2;
                            data = new byte[nCount];
                            System.Buffer.BlockCopy(result, nIndex, data, 0, nCount);
                            strTmp = Language.GetStringOfBuffer(data);
                            nLenghOfName = Convert.ToInt32(strTmp, 16);
                            nIndex += 3;
                            // A negative length, or one that would run past the received bytes,
                            // ends decoding with -97; the number already parsed stays in the
                            // returned structure.
                            if (nLenghOfName < 0 || nIndex > tempRecvSize || nLenghOfName > tempRecvSize - nIndex)
                            {
                                nCommState = -97;
                                return uploadedData;
                            }
                            data = new byte[nLenghOfName];
                            System.Buffer.BlockCopy(result, nIndex, data, 0, nLenghOfName);
                            strTmp = Language.GetStringOfBuffer(data);
                            uploadedData.strName = strTmp;
                            nIndex += nLenghOfName;
                            nResponse++;
                        }
                        else if (result[nIndex] == 'C' && result[nIndex + 1] == '=')
                        {
                            nResponse++;
                        }
                    }
                    if (nResponse == 3)
                    {
                        // The three characters after 'C=' are read as hex into nNation.
                        if (result[nIndex] == 'C' && result[nIndex + 1] == '=')
                        {
                            nCount = 3;
                            nIndex += 2;
                            data = new byte[nCount];
                            System.Buffer.BlockCopy(result, nIndex, data, 0, nCount);
                            strTmp = Language.GetStringOfBuffer(data);
                            uploadedData.nNation = Convert.ToUInt16(strTmp, 16);
                            nIndex += nCount;
                            nResponse++;
                        }
                    }
                    if (nResponse == 4)
                    {
                        // 'R' ends the loop. Another 'W' sends the parser back to stage 0, and
                        // stepping back one byte lets the loop's increment land on that 'W'. A
                        // later record overwrites the fields and LastUploadNo, so the last record
                        // in the buffer wins.
                        if (result[nIndex] == 'R')
                        {
                            break;
                        }
                        else if (result[nIndex] == 'W')
                        {
                            nIndex--;
                            nResponse = 0;
                        }
                    }
                }
                // Every 'W' reply that the name-length check does not cut short ends with state 1.
                nCommState = 1;
            }
            else if (result[nIndex] == 'R')
            {
                // For 'R', the two hex digits after the data position are the error code: 0x82
                // becomes -82, 0x99 becomes -99, and others stay positive. nNo is cleared so that
                // no record number is reported.
                int nPositionR = RecvHandler.GetDataPosition(result, tempRecvSize);

                uploadedData.nNo = 0;
                nPositionR++;
                nCount = 2;
                data = new byte[nCount];
                System.Buffer.BlockCopy(result, nPositionR, data, 0, nCount);
                strTmp = Language.GetStringOfBuffer(data);
                int nE = Convert.ToInt32(strTmp, 16);
                switch (nE)
                {
                    case 0x82: nCommState = -82; break;
                    case 0x99: nCommState = -99; break;
                    default: nCommState = nE; break;
                }
            }
            else
            {
                nCommState = -97;
            }

            return uploadedData;
        }

        /// <summary>
        /// Decodes the reply to a one-record delete. The bytes from RecvHandler.GetStartPosition up
        /// to the first line feed are copied as text. A reply whose data position does not hold 'E'
        /// returns that text in strName with state 1, while an 'E' reply maps its two hex digits to
        /// nCommState and clears nNo.
        /// </summary>
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer,
                        int nNowSize, ref IConnect scaleConnect,
                            ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Slaught data = new GaltaVia.Data.Structure.Slaught();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return data;
            }
            byte[] result = null;
            int tempRecvSize = 0;

            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
            {
                tempRecvSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                result = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
            {
                tempRecvSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                result = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
            }

            // With no buffered bytes the method returns an error text instead of setting
            // nCommState: Math.Abs(-97) formatted as two digits gives 'C41F31,05:E97'.
            if (result == null || tempRecvSize == 0)
            {
                data.strName = string.Format("C41F31,05:E{0:D2}", Math.Abs(-97));
                data.nNo = 0;
                return data;
            }

            int nNation = 0;
            int nSwDate = 0;
            int nSwMainVer = 0;
            int nIndex = 0;
            int nD = 0;
            int nCount = 0;
            byte[] cmdData;
            nNation = 0;
            Int32 nSize;											// 전체 Size
            string strModel = "";
            string strTmp;
            // Each byte becomes one char on its own, so the text is not decoded through a code
            // page here.
            for (nSize = 0, nD = RecvHandler.GetStartPosition(result, tempRecvSize); result[nD + nSize] != 0x0a && nD + nSize < tempRecvSize; nSize++)
            {
                strModel += ((Char)result[nD + nSize]).ToString();
            }


            int nPositionR = RecvHandler.GetDataPosition(result, tempRecvSize);
            if (nPositionR < tempRecvSize)
            {
                if (result[nPositionR] != 'E')
                {
                    data.strName = strModel;
                    nCommState = 1;
                }
                else
                {
                    nPositionR++;
                    nCount = 2;
                    cmdData = new byte[nCount];
                    System.Buffer.BlockCopy(result, nPositionR, cmdData, 0, nCount);
                    int nE = Convert.ToInt32(Language.GetStringOfBuffer(cmdData), 16);
                    switch (nE)
                    {
                        // Same mapping as the upload 'R' branch: 0x82 becomes -82, 0x99 becomes
                        // -99, and anything else is kept as its positive value.
                        case 0x82: nCommState = -82; break;
                        case 0x99: nCommState = -99; break;
                        default: nCommState = nE; break;
                    }
                    data.nNo = 0;
                }
                // As in the other interpreters, nResult is 1 whenever a reply was decoded, error
                // or not.
                nResult = 1;
            }
            return data;
        }

        /// <summary>
        /// Same decoding as Interprete4Delete, with three differences: the result is a SaleMsg, an
        /// empty buffer sets nCommState to -97 instead of writing an error text, and an 'E' reply
        /// leaves the structure's fields as constructed.
        /// </summary>
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer,
                        int nNowSize, ref IConnect scaleConnect,
                            ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.SaleMsg data = new GaltaVia.Data.Structure.SaleMsg();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return data;
            }

            byte[] result = null;
            int tempRecvSize = 0;

            if (scaleConnect.GetKind() == 1)  // Kind.ETHERNET
            {
                tempRecvSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                result = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)  // Kind.SERIAL
            {
                tempRecvSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                result = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
            }

            if (result == null || tempRecvSize == 0)
            {
                nCommState = -97;
                return data;
            }

            int nNation = 0;
            int nSwDate = 0;
            int nSwMainVer = 0;
            int nIndex = 0;
            int nD = 0;
            int nCount = 0;
            byte[] cmdData;
            nNation = 0;
            Int32 nSize;											// 전체 Size
            string strModel = "";
            string strTmp;
            for (nSize = 0, nD = RecvHandler.GetStartPosition(result, tempRecvSize); result[nD + nSize] != 0x0a && nD + nSize < tempRecvSize; nSize++)
            {
                strModel += ((Char)result[nD + nSize]).ToString();
            }


            int nPositionR = RecvHandler.GetDataPosition(result, tempRecvSize);
            if (nPositionR < tempRecvSize)
            {
                if (result[nPositionR] != 'E')
                {
                    data.strName = strModel;
                    nCommState = 1;
                }
                else
                {
                    nPositionR++;
                    nCount = 2;
                    cmdData = new byte[nCount];
                    System.Buffer.BlockCopy(result, nPositionR, cmdData, 0, nCount);
                    int nE = Convert.ToInt32(Language.GetStringOfBuffer(cmdData), 16);
                    switch (nE)
                    {
                        case 0x82: nCommState = -82; break;
                        case 0x99: nCommState = -99; break;
                        default: nCommState = nE; break;
                    }
                }
                nResult = 1;
            }
            return data;
        }
        #endregion

        /// <summary>
        /// Appends the latest chunk to the device's receive buffer and reports whether a whole
        /// reply is present: 1 when complete, 8 when more bytes are needed, 0 when the buffer was
        /// discarded. On discard the buffer is zeroed and both the current and expected sizes on
        /// the device are reset to 0, so the next chunk starts a new reply.
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // 8 is the default "not yet complete" answer; the interpreters decode only on 1.
            int retVal = 8;

			int tempRecvSize = 0;
			int tempExpectSize = 0;

            int nHeaderSize = 8;

            int nType = 0;
			byte[] data = null;
            int nIndex = 0;
            int nReadIndex = 0;
            switch (scaleConnect.GetKind())
            {
                case 1:  // Kind.ETHERNET
                {
                    tempRecvSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                    tempExpectSize = ((ScaleDevice)scaleConnect).m_nRecvExpectSize;
                    nType = ((ScaleDevice)scaleConnect).WorkType;
                    data = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
                } break;
                case 2:  // Kind.SERIAL
                {
                    tempRecvSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                    tempExpectSize = ((ScaleDevice)scaleConnect).m_nRecvExpectSize;
                    nType = ((ScaleDevice)scaleConnect).WorkType;
                    data = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
                } break;
                default: break;
            }

            // A negative stored size counts as 0 for the fit test. A chunk that would overrun the
            // device buffer discards everything; 100 bytes arriving in a 4096-byte buffer that
            // already holds 4000 is one such case.
            int nStartSize = tempRecvSize > 0 ? tempRecvSize : 0;
            if (nRecvSize > 0 && (nStartSize > data.Length || nRecvSize > data.Length - nStartSize))
            {
                System.Array.Clear(data, 0, data.Length);
                switch (scaleConnect.GetKind())
                {
                    case 1:  // Kind.ETHERNET
                        {
                            ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                        } break;
                    case 2:  // Kind.SERIAL
                        {
                            ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                        } break;
                    default: break;
                }
                return 0;
            }

            // A stored size above 0 means a reply is in progress, so the chunk is appended.
            // Otherwise the buffer is cleared and the chunk becomes its start. A chunk of 0 or
            // fewer bytes changes nothing and returns 8.
            if (tempRecvSize > 0 && nRecvSize > 0)
            {
                System.Array.Copy(btRecvBuffer, 0, data, tempRecvSize, nRecvSize);
                tempRecvSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                System.Array.Clear(data, 0, data.Length);
                System.Array.Copy(btRecvBuffer, 0, data, 0, nRecvSize);
                tempRecvSize = nRecvSize;
            }
            else
            {
                return nHeaderSize;
            }

            switch (scaleConnect.GetKind())
            {
                case 1:  // Kind.ETHERNET
                    {
                        ((ScaleDevice)scaleConnect).m_nRecvCurSize = tempRecvSize;
                    } break;
                case 2:  // Kind.SERIAL
                    {
                        ((ScaleDevice)scaleConnect).m_nRecvCurSize = tempRecvSize;
                    } break;
                default: break;
            }
            // Replies to read requests are judged complete by their first byte and a length field;
            // replies for all other work types are judged by what follows the first ':'.
            if (   nType == 2000
                || nType == 2001
                || nType == 2002)
            {
                // A read reply must start with 'W' or 'R'; anything else is dropped and 0
                // returned.
                if (data[0] != 'W' && data[0] != 'R')
                {
                    System.Array.Clear(data, 0, data.Length);
                    switch (scaleConnect.GetKind())
                    {
                        case 1:  // Kind.ETHERNET
                            {
                                ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                                ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                            } break;
                        case 2:  // Kind.SERIAL
                            {
                                ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                                ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                            } break;
                        default: break;
                    }
                    return 0;
                }
                if (data[0] == 'W')
                {
                    // The expected size is computed once, when at least 16 bytes have arrived, and
                    // kept on the device for later chunks. It is the four ASCII hex digits at
                    // offsets 11 to 14 plus 17; '0020' gives 32 + 17 = 49 bytes.
                    if (tempExpectSize == 0)
                    {
                        if (tempRecvSize >= 16)
                        {
                            byte[] cmdData = new byte[4];
                            System.Buffer.BlockCopy(data, 11, cmdData, 0, 4);
                            tempExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(cmdData), 16);
                            tempExpectSize += 17;

                            switch (scaleConnect.GetKind())
                            {
                                case 1:  // Kind.ETHERNET
                                    {
                                        ((ScaleDevice)scaleConnect).m_nRecvExpectSize = tempExpectSize;
                                    } break;
                                case 2:  // Kind.SERIAL
                                    {
                                        ((ScaleDevice)scaleConnect).m_nRecvExpectSize = tempExpectSize;
                                    } break;
                                default: break;
                            }
                        }
                    }
                }
                else if (data[0] == 'R')
                {
                    // An 'R' reply is complete at 8 bytes.
                    tempExpectSize = 8;
                }

                // A 'W' reply shorter than 16 bytes still has an expected size of 0, so it stays
                // incomplete.
                if (tempRecvSize >= tempExpectSize && tempExpectSize > 0)
                {
                    retVal = 1;
                }
            }
            else
            {
                if (tempRecvSize > 0)
                {
                    // Other replies must start with 0x5E, 'C' or 'R'; any other first byte
                    // discards the buffer.
                    if (data[0] != 0x5e && data[0] != 'C' && data[0] != 'R')
                    {
                        switch (scaleConnect.GetKind())
                        {
                            case 1:  // Kind.ETHERNET
                                {
                                    System.Array.Clear(data, 0, data.Length);
                                    ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                                    ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                                } break;
                            case 2:  // Kind.SERIAL
                                {
                                    System.Array.Clear(data, 0, data.Length);
                                    ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                                    ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                                } break;
                            default: break;
                        }

                        return 0;
                    }
                    // After a ':' the bytes are scanned, and the reply counts as complete at the
                    // first byte that is not an ASCII digit or letter, such as a line feed. If
                    // every byte after ':' is alphanumeric, or no ':' has arrived yet, 8 is
                    // returned and more data is awaited.
                    for (nIndex = 0; nIndex < tempRecvSize; nIndex++)
                    {
                        
                        if (data[nIndex] == ':')
                        {
                            nIndex++;
                            Char cTmp;
                            for (; nIndex < tempRecvSize; nIndex++)
                            {
                                cTmp = (Char)data[nIndex];
                                if ((cTmp < '0' || cTmp > '9'))
                                {
                                    if (cTmp < 'a' || cTmp > 'z')
                                    {
                                        if (cTmp < 'A' || cTmp > 'Z')
                                        {
                                            retVal = 1;
                                            return retVal;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            return retVal;
            
        }
    }
}
