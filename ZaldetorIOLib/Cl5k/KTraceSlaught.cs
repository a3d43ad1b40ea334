/*
 * Builds and parses the text command packets that write, read and delete Ktrace_slaught records on
 * a scale reached over either an Ethernet Client or a serial Port. MakePacket and RecvPacket both
 * read the connection's WorkType and send the call to the Make4 or Interprete4 routine for that
 * job, so WorkType must stay the same from building a request until its reply is parsed.
 * CheckRecvPacket gathers each incoming chunk into the connection's own receive buffer and
 * counters, and the interpreters then read that shared buffer rather than the chunk they were
 * given. In upload-all mode every parsed 'W' reply stores its record number in the connection's
 * LastUploadNo, and the next request built in that mode asks for that number plus one.
 */
using System;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Ethernet;
using Zaldetor.Serial;




namespace Cl5k
{
    public static class KTraceSlaught
    {
        /// <summary>
        /// Picks the builder from the connection's WorkType. A connection of any other kind leaves
        /// nWorkType at 0, and for that or any work type not listed below the method returns null
        /// and leaves nResult as the caller passed it.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btRetBuffer = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }


            switch (nWorkType)
            {
                case GaltaVia.INFO.SCMD_T_DOWNLOAD:
                    btRetBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case GaltaVia.INFO.SCMD_T_UPLOAD:
                    btRetBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case GaltaVia.INFO.SCMD_T_UPLOAD_ONE:
                    btRetBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case GaltaVia.INFO.SCMD_T_UPLOAD_ALL:
                    // SetNextUploadNo must run before Make4Upload because it overwrites nNo on the
                    // caller's record with LastUploadNo + 1, so in this mode any number the caller
                    // set is ignored.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btRetBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case GaltaVia.INFO.SCMD_T_DELETE:
                    btRetBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case GaltaVia.INFO.SCMD_T_DELETE_ALL:
                    btRetBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return btRetBuffer;
        }

        /// <summary>
        /// Call this once per received chunk. The chosen interpreter first passes the chunk to
        /// CheckRecvPacket, and parsing happens only when that call reports a complete packet;
        /// until then nResult holds CheckRecvPacket's code and a mostly empty record is returned.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {           
            IData poRetData = null;
            int nWorkType = 0;

            if ( scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH )
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if ( scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM )
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            switch ( nWorkType )
            {
                case GaltaVia.INFO.SCMD_T_DOWNLOAD:
                    poRetData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case GaltaVia.INFO.SCMD_T_UPLOAD:
                case GaltaVia.INFO.SCMD_T_UPLOAD_ONE:
                    // A reply to a single upload and to upload-one is parsed the same way; both
                    // may arrive as 'W' record data or as an 'R' status reply.
                    poRetData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);                
                    break;

                case GaltaVia.INFO.SCMD_T_UPLOAD_ALL:
                    poRetData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);   
                    // The remap is applied after parsing, so the caller sees the upload-all loop
                    // states rather than the raw HD_UPLOAD_DONE.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;

                case GaltaVia.INFO.SCMD_T_DELETE:
                    poRetData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case GaltaVia.INFO.SCMD_T_DELETE_ALL:
                    // Delete-all replies come back as a SaleMsg object, not a Ktrace_slaught, so
                    // callers must not cast this result to Ktrace_slaught.
                    poRetData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;


            }


         

            return poRetData;
        }

        /// <summary>
        /// Reads LastUploadNo from whichever connection type is in use and writes the next number
        /// into the record in place through the cast reference. For example, LastUploadNo 7 makes
        /// nNo 8. A sendData that is not a Ktrace_slaught makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nLastUploadNo = 0;

            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                nLastUploadNo = ((Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                nLastUploadNo = ((Port)scaleConnect).LastUploadNo;
            } 

            Ktrace_slaught ksData = (Ktrace_slaught)sendData;
            ksData.nNo = (uint)(nLastUploadNo + 1);
        }

        //_UPLOAD_ALL
        private static int ChangeStateForUploadAll(int nCommState)
        {
            // HD_UPLOAD_DONE becomes 1, and 1 becomes -101; every other state passes through
            // unchanged. The 1 case is reached when the caller passes back the 1 from an earlier
            // call and the parser leaves nCommState alone, for instance while CheckRecvPacket is
            // still waiting for more bytes.
            int nRetState = nCommState;

            switch (nCommState)
            {
                case GaltaVia.INFO.HD_UPLOAD_DONE:
                    nRetState = 1;
                    break;

                case 1:
                    nRetState = -101;
                    break;
            }

            return nRetState;
        }

        /// <summary>
        /// Builds a write request of the form "W30F09,&lt;no&gt;L&lt;len&gt;:" followed by the data
        /// section and one BCC byte. The data section is "D=&lt;hex byte count&gt;." plus the
        /// encoded name. A record number of 0 is rejected before anything is built.
        /// </summary>
        public static byte[] Make4Download(
            int nLanguage, 
            IConnect scaleConnect, 
            IData sendData, 
            ref int nResult)
        {
            byte[] btHeader = null;
            byte[] btReturn = null;
            // This fixed scratch area holds the data section and its BCC; the result array is
            // sized exactly afterwards from nCurPos.
            byte[] btMessage = new byte[ 4096 ];
            string strModel = "";
            string strVersion = "";
            

            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                strModel = ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                strModel = ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }


            int nIntDataVer = 0;

            nIntDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            Zaldetor.VERSION.GetStrFwVer(strVersion);

            Ktrace_slaught ksData = (Ktrace_slaught)sendData;

            // nNo is unsigned, so this rejects only record number 0; the method then returns null
            // with RESULT_FAIL_PARAM.
            if (ksData.nNo < 1)
            {
                nResult = GaltaVia.RET.RESULT_FAIL_PARAM;
                return btReturn;     
            }

  


            int nCurPos = 0;
            int nLength = 0;
            int nSplitLength = 0;

            // With a null or empty name the data section stays empty, nLength is 0, and the packet
            // carries only the header "L000:" and a BCC taken over zero bytes.
            if (!string.IsNullOrEmpty(ksData.strName))
            {
                byte[] bufName;

		{
			// The name is encoded with the code page selected by nLanguage, so the length written
			// after "D=" counts encoded bytes, not characters. For example, "ABC" in a single-byte
			// code page gives 3 bytes and the prefix "D=03.".
			bufName = GaltaVia.Language.GetBufferAsCodePage(ksData.strName, nLanguage);
			nSplitLength = bufName.Length;
			btHeader = GaltaVia.Language.GetBufferAsCodePage(String.Format("D={0:X2}.", nSplitLength), nLanguage);

			Buffer.BlockCopy(btHeader, 0, btMessage, nCurPos, btHeader.Length );
			nCurPos += btHeader.Length;

			Buffer.BlockCopy(bufName, 0, btMessage, nCurPos, nSplitLength );
			nCurPos += nSplitLength;
		}
            }

            nLength = nCurPos;
            // The BCC covers bytes 0 to nLength-1, the data section only. It is written just after
            // them and is not counted in the length placed in the header.
            btMessage[nCurPos] = Zaldetor.CHECKSUM.GetBcc(btMessage, 0, nLength);
            nCurPos += 1;


            // Record number and data length go in upper-case hex, at least 4 and 3 digits. With
            // nNo 5 and name "ABC": the data is "D=03.ABC" (8 bytes), so the header is
            // "W30F09,0005L008:" (16 bytes).
            string strAdd = string.Format("W30F09,{0:X4}L{1:X3}:", ksData.nNo, nLength);
            // From here nLength counts the BCC too. In the example it becomes 9, so the result is
            // 16 + 9 = 25 bytes.
            nLength = nCurPos;
            nCurPos = 0;

            btHeader = GaltaVia.Language.GetBufferAsCodePage(strAdd, nLanguage);

            if (btReturn == null)
            {
                btReturn = new byte[nLength + btHeader.Length];
            }

            // Final layout: the header text, then the data section with its trailing BCC copied
            // from the scratch area.
            Buffer.BlockCopy(btHeader, 0, btReturn, nCurPos, btHeader.Length);
            nCurPos += btHeader.Length;

            Buffer.BlockCopy(btMessage, 0, btReturn, nCurPos, nLength);
            nCurPos += nLength;


            nResult = GaltaVia.RET.RESULT_SUCCESS;

            return btReturn;
        }

        /// <summary>
        /// Builds a read request "R31F09,&lt;no&gt;" with the record number in at least 4
        /// upper-case hex digits, ended by a line feed. For example, nNo 5 gives "R31F09,0005" plus
        /// 0x0A, 12 bytes. A record number of 0 returns null with RESULT_FAIL_PARAM.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btHeader = null;
            byte[] btReturn = null;
            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                strModel = ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                strModel = ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }     
            
            int nNation = 0;
            int nIntDataVer = 0;
            int nIntMainVer = 0;

            nNation = Zaldetor.VERSION.GetNation(strVersion);
            nIntDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            nIntMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);

            Ktrace_slaught ksData = (Ktrace_slaught)sendData;

            if (ksData.nNo < 1)
            {
                nResult = GaltaVia.RET.RESULT_FAIL_PARAM;
                return btReturn;
            }

            btReturn = GaltaVia.Language.GetBufferAsCodePage(String.Format("R31F09,{0:X4}", ksData.nNo), nLanguage);
            // One extra byte is reserved so the line-feed terminator can follow the encoded
            // command.
            btHeader = new byte[btReturn.Length + 1];

            Buffer.BlockCopy(btReturn, 0, btHeader, 0, btReturn.Length);
            btHeader[btReturn.Length] = 0x0a;
            

            //==
            if (btHeader.Length != 0)
            {
                // btHeader holds at least the terminator byte, so a request that got this far
                // reports RESULT_SUCCESS.
                nResult = GaltaVia.RET.RESULT_SUCCESS;
            }
            else
            {
                nResult = GaltaVia.RET.RESULT_FAIL;
            }
            //==


            return btHeader;
        }

        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        /// <summary>
        /// Builds a delete request for one record. The number follows "C41F31,09" with no
        /// separator, for example nNo 5 gives "C41F31,090005" plus a line feed. Record number 0
        /// returns null with RESULT_FAIL_PARAM.
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btHeader = null;
            byte[] btReturn = null;
            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                strModel = ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                strModel = ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }            
            
            int nNation = 0;
            int nIntDataVer = 0;
            int nIntMainVer = 0;

            nNation = Zaldetor.VERSION.GetNation(strVersion);
            nIntDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            nIntMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);

            Ktrace_slaught ksData = (Ktrace_slaught)sendData;

            if (ksData.nNo < 1)
            {
                nResult = GaltaVia.RET.RESULT_FAIL_PARAM;
                return btReturn;
            }
            //004	C41F31,09	Delete One PLU
            btReturn = GaltaVia.Language.GetBufferAsCodePage(string.Format("C41F31,09{0:X4}", ksData.nNo), nLanguage);
            btHeader = new byte[btReturn.Length + 1];
            
            Buffer.BlockCopy(btReturn, 0, btHeader, 0, btReturn.Length);
            btHeader[btReturn.Length] = 0x0a;
            //==
            if (btHeader.Length != 0)
            {
                nResult = GaltaVia.RET.RESULT_SUCCESS;
            }
            else
            {
                nResult = GaltaVia.RET.RESULT_FAIL;
            }
            //==


            return btHeader;
        }

        /// <summary>
        /// Builds the fixed delete-all command "C41F30,09" ended by a line feed. sendData is not
        /// read, so any record, or none, may be passed.
        /// </summary>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btHeader = null;
            byte[] btReturn = null;
            string strModel = "";
            string strVersion = "";

            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                strModel = ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                strModel = ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }       
            
            int nNation = 0;
            int nIntDataVer = 0;
            int nIntMainVer = 0;

            nNation = Zaldetor.VERSION.GetNation(strVersion);
            nIntDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            nIntMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);

            btReturn = GaltaVia.Language.GetBufferAsCodePage(string.Format("C41F30,09"), nLanguage);
            btHeader = new byte[btReturn.Length + 1];
            
            Buffer.BlockCopy(btReturn, 0, btHeader, 0, btReturn.Length);
            btHeader[btReturn.Length] = 0x0a;
            //==
            if (btHeader.Length != 0)
            {
                nResult = GaltaVia.RET.RESULT_SUCCESS;
            }
            else
            {
                nResult = GaltaVia.RET.RESULT_FAIL;
            }
            //==


            return btHeader;
        }

        /// <summary>
        /// Turns the scale's reply to a write request into a comm state. An 'O' reply carries a
        /// 4-digit hex code and an 'E' reply a 2-digit one; known codes map to HD_ states and
        /// unknown codes pass through as their numeric value.
        /// </summary>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Ktrace_slaught ksData = new Ktrace_slaught();

            // An empty or null chunk sets SCALE_STATE_RECV_NULL and returns at once, without
            // touching the receive buffer or nResult.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = GaltaVia.INFO.SCALE_STATE_RECV_NULL;
                return ksData;
            }

            // Until CheckRecvPacket reports a complete reply this returns an empty record and
            // leaves nCommState unchanged, so the caller keeps feeding chunks.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != GaltaVia.RET.RESULT_SUCCESS)
            {
                return ksData;
            }

            byte[] btArray = null;
            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                // Parsing works on the connection's accumulated buffer, which can hold several
                // chunks, not on btNowBuffer alone.
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                btArray = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                btArray = ((Port)scaleConnect).m_arrRecvBuffer;
            }          
            
            
            int nLength = 0;
            byte[] btTemp;
            int nPos = 0;

            int nCurPos = RecvHandler.GetDataPosition(btArray, nRecvCurSize);    
                
            // If RecvHandler.GetDataPosition returns a position at or past the received size,
            // nothing is parsed and nCommState is left unchanged.
            if (nCurPos < nRecvCurSize)
            {
                if (btArray[nCurPos] == 0x4F /*'O'*/)
                {
                    nCurPos++;
                    nLength = 4;
                    btTemp = new byte[nLength];
                    
                    Buffer.BlockCopy(btArray, nCurPos, btTemp, 0, nLength);
                    // The four characters after 'O' are read as hex. For example, "O0001" gives 1
                    // and HD_DOWNLOAD_WRITE_DONE. Non-hex characters make Convert.ToInt32 throw a
                    // FormatException, which is not caught here.
                    nPos = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTemp), 16);
                    
                    switch (nPos)
                    {
                        case 0x0001:
                            nCommState = GaltaVia.INFO.HD_DOWNLOAD_WRITE_DONE;
                            break;

                        case 0x0082:
                            nCommState = GaltaVia.INFO.HD_ERR_FULL_BUF;
                            break;

                        case 0x0099:
                            nCommState = GaltaVia.INFO.HD_ERR_FULL_LIST;
                            break;

                        default:
                            nCommState = nPos;
                            break;


                    }
                }
                else if (btArray[nCurPos] == 0x45 /*'E'*/)
                {
                    nCurPos++;
                    nLength = 2;
                    btTemp = new byte[nLength];
                    
                    Buffer.BlockCopy(btArray, nCurPos, btTemp, 0, nLength);
                    // Only two characters follow 'E'. For example, "EFE" gives 0xFE and
                    // HD_RESPONSE_NAK, and "E97" gives HD_DOWNLOAD_WRITE_ERR.
                    nPos = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTemp), 16);
                    
                    
                    switch (nPos)
                    {
                        case 0x0097:
                            nCommState = GaltaVia.INFO.HD_DOWNLOAD_WRITE_ERR;
                            break;

                        case 0x00FE:
                            nCommState = GaltaVia.INFO.HD_RESPONSE_NAK;
                            break;

                        default:
                            nCommState = nPos;
                            break;
                    }

                    ksData.nNo = 0;

                }
                else
                {
                    // Any reply that starts with neither 'O' nor 'E' counts as a failed write.
                    nCommState = GaltaVia.INFO.HD_DOWNLOAD_WRITE_ERR;
                }

                nResult = GaltaVia.RET.RESULT_SUCCESS;
            } 

            return ksData;
        }

        /// <summary>
        /// Parses an upload reply from the connection's accumulated buffer. A 'W' reply carries
        /// records in the form ",&lt;no hex&gt;L&lt;len hex&gt;:D=&lt;2 hex&gt;.&lt;name&gt;", and
        /// the number and name are copied into the returned record. An 'R' reply carries a 2-digit
        /// status code instead.
        /// </summary>
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Ktrace_slaught ksData = new Ktrace_slaught();

            byte[] btTemp = null;
            string strValue = "";
            string strModel = "";
   


            // A zero-size chunk makes CheckRecvPacket return its initial code, so the method
            // returns an empty record before any parsing.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != GaltaVia.RET.RESULT_SUCCESS)
            {
                return ksData;
            }

            byte[] btArray = null;
            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                btArray = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                btArray = ((Port)scaleConnect).m_arrRecvBuffer;
            }               
            
            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                // strModel actually receives the version string, and the three version helpers
                // below read it.
                strModel = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                strModel = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }            
            
            
            int nLength = 0;
            int nPos = 0;
            int nSplitLength = 0;
            int nCnt = 0;
            
            int nNation = 0;
            int nIntDataVer = 0;
            int nIntMainVer = 0;
            
            nNation = Zaldetor.VERSION.GetNation(strModel);
            nIntDataVer = Zaldetor.VERSION.GetIntDataVer(strModel);
            nIntMainVer = Zaldetor.VERSION.GetIntMainVer(strModel);
            
            bool bRcv = false;


            // 0x57 is 'W', a reply that carries record data; any other first byte is handled as a
            // status reply in the else branch.
            if (btArray[nPos] == 0x57)
            {
                // nCnt tracks the field being read: 0 is the record number after ',', 1 is the
                // length after 'L', 2 is the "D=" name block after ':', and 3 is the search for
                // the next record or the end. nPos is advanced at the top of each pass, so a
                // branch that also steps nPos skips the delimiter it found.
                while (nPos < nRecvCurSize)
                {
                    nPos++;
                    if (nCnt == 0)
                    {
                        // A ',' starts collecting the record number. nPos is stepped so the comma
                        // itself is not appended; the first hex digit is appended in this same
                        // pass.
                        if (btArray[nPos] == 0x2c)
                        {
                            bRcv = true;
                            strValue = "";
                            nPos++;
                        }
                        else if (btArray[nPos] == 0x4C /*'L'*/)
                        {
                            bRcv = false;
                            nCnt++;
                        }

                        if (bRcv)
                        {
                            strValue += System.Convert.ToChar(btArray[nPos]).ToString();
                        }

                        if (nCnt == 1)
                        {
                            // For example, ",0005L" gives nNo 5. The number is also saved as
                            // LastUploadNo on the connection, which SetNextUploadNo reads to build
                            // the next upload-all request.
                            ksData.nNo = Convert.ToUInt32(strValue, 16);

                            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
                            {
                                ((Client)scaleConnect).LastUploadNo = (int)ksData.nNo;
                            }
                            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
                            {
                                ((Port)scaleConnect).LastUploadNo = (int)ksData.nNo;
                            }                           
                            
                        }
                    }

                    if (nCnt == 1)
                    {
                        // In the same pass that closed the number, the 'L' restarts collection for
                        // the length digits that run up to ':'.
                        if (btArray[nPos] == 0x4C /*'L'*/)
                        {
                            bRcv = true;
                            strValue = "";
                            nPos++;
                        }
                        else if (btArray[nPos] == 0x3A /*':'*/)
                        {
                            bRcv = false;
                            nCnt++;
                        }

                        if (bRcv)
                        {
                            strValue += System.Convert.ToChar(btArray[nPos]).ToString();
                        }

                        if (nCnt == 2)
                        {
                            Convert.ToUInt16(strValue, 16);
                        }

                    }

                    if (nCnt == 2)
                    {
                        // Steps past ':' so the "D=" check below looks at the first two characters
                        // of the name block.
                        if (btArray[nPos] == 0x3A /*':'*/)
                        {
                            strValue = "";
                            nPos++;
                        }


                        if (btArray[nPos] == 'D' && btArray[nPos + 1] == '=')
                        {
                            nLength = 2;
                            nPos += 2;
                            btTemp = new byte[nLength];
                            Buffer.BlockCopy(btArray, nPos, btTemp, 0, nLength);
                            strValue = GaltaVia.Language.GetStringOfBuffer(btTemp);

                            nSplitLength = 0;
                            nSplitLength = Convert.ToInt32(strValue, 16);

                            // Skips the two hex length digits and the '.' that follows them. For
                            // example, "D=03.ABC" gives a name length of 3 and a name of "ABC".
                            nPos += 3;
                            // A declared name length that runs past the received bytes or the
                            // buffer ends parsing with RESULT_FAIL and HD_DOWNLOAD_WRITE_ERR.
                            if (nPos + nSplitLength > nRecvCurSize || nPos + nSplitLength > btArray.Length)
                            {
                                nResult = GaltaVia.RET.RESULT_FAIL;
                                nCommState = GaltaVia.INFO.HD_DOWNLOAD_WRITE_ERR;
                                return ksData;
                            }
                            btTemp = new byte[nSplitLength];
                            Buffer.BlockCopy(btArray, nPos, btTemp, 0, nSplitLength);
                            strValue = GaltaVia.Language.GetStringOfBuffer(btTemp);

                            ksData.strName = strValue;

                            nPos += nSplitLength;
                            nCnt++;


                        }
                    }

                    // After a name the loop scans forward until an 'R' ends parsing or a 'W'
                    // starts another record. nPos is stepped back so the next pass lands on that
                    // 'W' with nCnt reset. Each later record overwrites nNo and strName, so only
                    // the last record is returned.
                    if (nCnt == 3)
                    {
                        if (btArray[nPos] == 'R')
                        {
                            break;
                        }
                        else if (btArray[nPos] == 'W')
                        {
                            nPos--;
                            nCnt = 0;
                        }
                    }

                }

                // After a 'W' reply is walked the state becomes ACK, even if no complete record
                // was found in it.
                nCommState = GaltaVia.INFO.HD_RESPONSE_ACK;
            } 
            else
            {
            	if( btArray[nPos] != 'R' ){
            		nCommState = GaltaVia.INFO.HD_DOWNLOAD_WRITE_ERR; /* wrong response */
            	}
            	else{
	                // An 'R' status reply: the two characters after the data position are read as
	                // hex. For example, "99" maps to HD_UPLOAD_DONE, which the upload-all path
	                // then turns into 1, and "82" maps to HD_ERR_FULL_BUF.
	                int nCurPos = RecvHandler.GetDataPosition(btArray, nRecvCurSize);
	
	                ksData.nNo = 0;
	                nCurPos++;
	                nLength = 2;
	                btTemp = new byte[nLength];
	                Buffer.BlockCopy(btArray, nCurPos, btTemp, 0, nLength);
	                strValue = GaltaVia.Language.GetStringOfBuffer(btTemp);
	                nPos = 0;
	                nPos = Convert.ToInt32(strValue, 16);
	
	                switch (nPos)
	                {
	                    case 0x0082:
	                        nCommState = GaltaVia.INFO.HD_ERR_FULL_BUF;
	                        break;
	
	                    case 0x0099:
	                        nCommState = GaltaVia.INFO.HD_UPLOAD_DONE;
	                        break;
	
	                    default:
	                        nCommState = nPos;
	                        break;
	                }

	                nResult = GaltaVia.RET.RESULT_SUCCESS;
            	}
            }

            return ksData;
        }

        /// <summary>
        /// Interprets a reply to a single delete. An 'E' at the data position carries a 2-digit hex
        /// error code; any other reply is treated as success, and its text line is kept in strName.
        /// </summary>
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Ktrace_slaught ksData = new Ktrace_slaught();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != GaltaVia.RET.RESULT_SUCCESS)
            {
                return ksData;
            }

            byte[] btArray = null;
            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                btArray = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                btArray = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            // This test runs only after CheckRecvPacket has reported success.
            if ( btNowBuffer == null || nNowSize == 0 )
            {              
                nCommState = GaltaVia.INFO.SCALE_STATE_RECV_NULL;
                return ksData;
            }

            int nLength = 0;
            byte[] btTemp;
            int nPos = 0;
            string strData = "";

            int nI, nCurPos;

            // Collects the reply text from RecvHandler.GetStartPosition up to the first line feed
            // or the end of the received bytes, one byte per char.
            nCurPos = RecvHandler.GetStartPosition(btArray, nRecvCurSize);
            for (nI = 0; btArray[nCurPos + nI] != 0x0a && (nCurPos + nI) < nRecvCurSize; nI++)
            {
                strData += ((char)btArray[nCurPos + nI]).ToString();
            }
            
            int nPosition = RecvHandler.GetDataPosition(btArray, nRecvCurSize);

            if (nPosition < nRecvCurSize)
            {
                // For example, "E82" gives HD_ERR_FULL_BUF. Codes not listed are passed to the
                // caller as their raw numeric value.
                if (btArray[nPosition] == 0x45 /*'E'*/)
                {
                    nPosition++;
                    nLength = 2;
                    btTemp = new byte[nLength];

                    Buffer.BlockCopy(btArray, nPosition, btTemp, 0, nLength);
                    nPos = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTemp), 16);


                    switch (nPos)
                    {
                        case 0x0082:
                            nCommState = GaltaVia.INFO.HD_ERR_FULL_BUF;
                            break;

                        case 0x0099:
                            nCommState = GaltaVia.INFO.HD_UPLOAD_DONE;
                            break;

                        default:
                            nCommState = nPos;
                            break;
                    }

                    ksData.nNo = 0;
                }
                else
                {
                    // Any reply not starting with 'E' at the data position counts as a completed
                    // delete; the raw reply line is returned in strName.
                    ksData.strName = strData;
                    nCommState = GaltaVia.INFO.HD_DELETE_DONE;
                }

                nResult = GaltaVia.RET.RESULT_SUCCESS;
            }

            return ksData;
        }

        /// <summary>
        /// Same reply handling as Interprete4Delete, but a SaleMsg carries the result, and nNo is
        /// not reset on an 'E' reply.
        /// </summary>
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.SaleMsg ksData = new GaltaVia.Data.Structure.SaleMsg();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != GaltaVia.RET.RESULT_SUCCESS)
            {
                return ksData;
            }

            byte[] btArray = null;
            int nRecvCurSize = 0;

            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                btArray = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                btArray = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            
            // Unlike the other interpreters, this tests the accumulated buffer and its size rather
            // than the incoming chunk.
            if (btArray == null || nRecvCurSize == 0)
            {
                nCommState = GaltaVia.INFO.SCALE_STATE_RECV_NULL;
                return ksData;
            }

            int nLength = 0;
            byte[] btTemp;
            int nPos = 0;
            string strData = "";
            int i;

            int nCurPos = RecvHandler.GetStartPosition(btArray, nRecvCurSize);
            // 10 is the line feed, the same terminator tested as 0x0a in Interprete4Delete.
            for (i = 0; btArray[nCurPos + i] != 10 && (nCurPos + i) < nRecvCurSize; i++)
            {
                strData += ((char)btArray[nCurPos + i]).ToString();
            }

            int nPosition = RecvHandler.GetDataPosition(btArray, nRecvCurSize);

            if (nPosition < nRecvCurSize)
            {
                if (btArray[nPosition] == 0x45 /*'E'*/)
                {
                    nPosition++;
                    nLength = 2;
                    btTemp = new byte[nLength];

                    Buffer.BlockCopy(btArray, nPosition, btTemp, 0, nLength);
                    nPos = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTemp), 16);


                    switch (nPos)
                    {
                        case 0x0082:
                            nCommState = GaltaVia.INFO.HD_ERR_FULL_BUF;
                            break;

                        case 0x0099:
                            nCommState = GaltaVia.INFO.HD_UPLOAD_DONE;
                            break;

                        default:
                            nCommState = nPos;
                            break;
                    }
                }
                else
                {
                    ksData.strName = strData;
                    nCommState = GaltaVia.INFO.HD_DELETE_DONE;
                }

                nResult = GaltaVia.RET.RESULT_SUCCESS;
            }

            return ksData;
        }

        /// <summary>
        /// Adds a chunk to the connection's receive buffer and reports RESULT_SUCCESS once a whole
        /// reply is present. On a bad first byte or an overflowing chunk it clears the buffer,
        /// zeroes both counters and returns RESULT_FAIL. Otherwise it returns its initial code,
        /// which callers treat as "keep waiting".
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // This starting code is returned when the chunk is empty or the reply is not yet
            // complete.
            int nRet = 8;
            int nRecvCurSize = 0;
            int nRecvExpectSize = 0;
            int nWorkType = 0;
            byte[] btArray = null;

            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Client)scaleConnect).WorkType;
                btArray = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Port)scaleConnect).WorkType;
                btArray = ((Port)scaleConnect).m_arrRecvBuffer;
            }             

            // A chunk that will not fit after the bytes already held resets everything. For
            // example, a 1024-byte buffer holding 1000 bytes cannot take a 30-byte chunk, since 30
            // > 24.
            if (nRecvSize > 0 && (nRecvCurSize < 0 || nRecvSize > btArray.Length - nRecvCurSize))
            {
                Array.Clear(btArray, 0, btArray.Length);

                if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
                {
                    ((Client)scaleConnect).m_nRecvCurSize = 0;
                    ((Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
                {
                    ((Port)scaleConnect).m_nRecvCurSize = 0;
                    ((Port)scaleConnect).m_nRecvExpectSize = 0;
                }

                return GaltaVia.RET.RESULT_FAIL;
            }

            // When bytes are already held, the chunk is appended after them.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, btArray, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0) //nRecvCurSize = 0 && nRecvSize > 0
            {
                // An empty buffer marks the start of a new reply, so stale bytes are cleared
                // before the chunk is copied to offset 0.
                Array.Clear(btArray, 0, btArray.Length);

                Array.Copy(btRecvBuffer, 0, btArray, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else
            {
                return nRet;
            }
            
            // The new size is stored before the completeness checks, so a reply that arrives over
            // several calls keeps growing.
            if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
            {
                ((Client)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
            {
                ((Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }            
            
            
            string strData = string.Empty;
            int nCurPos = 0;

            if (nWorkType == GaltaVia.INFO.SCMD_T_UPLOAD || 
                nWorkType == GaltaVia.INFO.SCMD_T_UPLOAD_ONE ||
                nWorkType == GaltaVia.INFO.SCMD_T_UPLOAD_ALL)
            {
                // Upload replies must start with 'W' or 'R' (0x57, 0x52); anything else discards
                // the whole buffer.
                if (btArray[nCurPos] != 0x57 && btArray[nCurPos] != 0x52)
                {
                    Array.Clear(btArray, 0, btArray.Length);

                    if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
                    {
                        ((Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
                    {
                        ((Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Port)scaleConnect).m_nRecvExpectSize = 0;
                    }

                    return GaltaVia.RET.RESULT_FAIL;
                }
                

                if (btArray[nCurPos] == 0x57)
                {
                    // The expected size for a 'W' reply is worked out once, after at least 16
                    // bytes arrive. The four characters after the first 'L' are read as hex and 17
                    // is added; for example "L0010" gives 16 + 17 = 33 bytes. The total is stored
                    // on the connection for later chunks.
                    if (nRecvExpectSize == 0 && nRecvCurSize >= 16 )
                    {
                        byte[] btTemp = new byte[4];
                        strData = GaltaVia.Language.GetStringOfBuffer(btArray);
                        Buffer.BlockCopy(btArray, (strData.IndexOf('L') + 1), btTemp, 0, 4 );
                        nRecvExpectSize = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(btTemp), 16);

                        nRecvExpectSize += 17;

                        if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
                        {
                            ((Client)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                        }
                        else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
                        {
                            ((Port)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                        }             
                    }
                }
                else if (btArray[nCurPos] == 0x52)
                {
                    // An 'R' status reply is taken as complete at 8 bytes. This value is local and
                    // is not stored on the connection.
                    nRecvExpectSize = 8;
                }

                // An expected size of 0 (a 'W' reply still under 16 bytes) never counts as
                // complete.
                if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0 )
                {
                    nRet = GaltaVia.RET.RESULT_SUCCESS;
                }

            }
            else
            {
                if (nRecvCurSize > 0)
                {
                    // Replies to writes and deletes must start with '^', 'C' or 'R' (0x5E, 0x43,
                    // 0x52); anything else resets the buffer and fails.
                    if (btArray[nCurPos] != 0x5E && btArray[nCurPos] != 0x43 && btArray[nCurPos] != 0x52)
                    {
                        if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_ETH)
                        {
                            Array.Clear(btArray, 0, btArray.Length);

                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == Zaldetor.INFO.CONNET_KIND_COM)
                        {
                            Array.Clear(btArray, 0, btArray.Length);

                            ((Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Port)scaleConnect).m_nRecvExpectSize = 0;
                        }                        

                        return GaltaVia.RET.RESULT_FAIL;
                    }                

                    //==
                    for (int nI = 0; nI < nRecvCurSize; nI++)
                    {
                        // A reply counts as complete once some byte after a ':' is not an ASCII
                        // letter or digit, such as the closing line feed. For example, "...:O0001"
                        // followed by 0x0A succeeds; without such a byte the initial code is
                        // returned.
                        if (btArray[nI] == 0x3A)
                        {
                            nI++;

                            for (; nI < nRecvCurSize; nI++)
                            {
                                char chData = (char)btArray[nI];

                                if ((chData < 0x30 || chData > 0x39) &&
                                    (chData < 0x61 || chData > 0x7A) &&
                                    (chData < 0x41 || chData > 0x5A))
                                {
                                    nRet = GaltaVia.RET.RESULT_SUCCESS;
                                    return nRet;
                                }
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    //==
                }       
                
            }
            
            
            return nRet;
        }
    }
}
