/*
 * Builds the text commands that ask a scale for report totals and decodes the scale's replies into
 * Report_* records, over either a network Client or a serial Port. MakePacket and RecvPacket
 * choose a path from the connection's WorkType, and the helpers behind them branch on its WorkData
 * to pick the record type, the command fields and the parser. Replies may arrive in pieces:
 * CheckRecvPacket appends each piece to the connection's m_arrRecvBuffer and tracks m_nRecvCurSize
 * and m_nRecvExpectSize there, and a parser only walks the buffer once a whole reply is present.
 * Every upload parser writes the record number it read into the connection's LastUploadNo, which
 * SetNextUploadNo and ChangeStateForUploadAll read back to request the next record and to decide
 * when a sweep over all records has ended.
 */
using System;
using Zaldetor;
using Zaldetor.Ethernet;
using GaltaVia;
using GaltaVia.Data.Structure;
using GaltaVia.Data;
using Zaldetor.Serial;

namespace Cl5k
{
    /// <summary>
    /// Holds no state of its own. Everything that must survive between a send and the pieces of its
    /// reply lives on the IConnect object, so the same connection has to be passed to MakePacket
    /// and to every RecvPacket call of one exchange.
    /// </summary>
    public static class Report
    {
        private const int NETWORK_TYPE_NETWORK = 3;

        /// <summary>
        /// Returns the bytes to send for the connection's current work type, or null when no case
        /// matches. An IConnect that is neither network nor serial leaves the work type at 0, so it
        /// also ends in the default. nResult is written only by the builder that runs, so on the
        /// null default path it keeps whatever value the caller passed in.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btPacket = null;
            int nWorkType = 0;
            // The cast follows GetKind. A connection reporting KIND_NETWORK must be a Client and
            // one reporting KIND_SERIAL must be a Port; otherwise the cast throws
            // InvalidCastException before anything is built.
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            //	Serial Work type set
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }
            switch (nWorkType)
            {
                case IRecordNetwork.TYPE_UPLOAD_BY_TIME:				// Upload per time(using no.)
                    btPacket = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case IRecordNetwork.TYPE_UPLOAD_ONE:					// Part upload per one time(using no.)
                    btPacket = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                // Both 5000 and 5001 build the same single-part delete command from a
                // Report_delete. RecvPacket sends the replies for both values to
                // Interprete4Delete.
                case 5000:
                case 5001:												// Part upload per delete
                    btPacket = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                // Differs from upload by time only in its first step: SetNextUploadNo overwrites
                // sendData's nNo from the connection's counters. The number the caller put into
                // sendData is therefore ignored in this mode.
                case IRecordNetwork.TYPE_UPLOAD_BY_NEXT_NO:				// Upload per time(using no)
                    // Has to run before Make4Upload, because the builder checks nNo against the
                    // minimum for its kind and encodes it into the command.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    btPacket = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                default:
                    break;
            }

            return btPacket;
        }

        /// <summary>
        /// Hands one received piece (the first nRecvSize bytes of btRecvBuffer) to the parser for
        /// the connection's work type and returns the decoded record, or null for a work type with
        /// no case. The parsers accumulate pieces on the connection, so a piece that does not
        /// complete the reply returns an empty record with nResult other than PASS. The partial
        /// bytes stay on the connection for later calls.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData clRtnData = null;
            int nWorkType = 0;
            // Reads the work type the same way MakePacket does. A reply is therefore parsed by the
            // mode that built the request only if WorkType is not changed between the two calls.
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            //	Serial Work type set
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }
            switch (nWorkType)
            {
                case IRecordNetwork.TYPE_UPLOAD_BY_TIME:				// Upload per time(using no.)
                case IRecordNetwork.TYPE_UPLOAD_ONE:					// Part upload per one time(using no.)
                    // Upload by time and upload of one record share one parser and keep the state
                    // it sets. Only the next-number mode post-processes nCommState.
                    clRtnData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case IRecordNetwork.TYPE_UPLOAD_BY_NEXT_NO:				// Upload per time(using no)
                    clRtnData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Runs after parsing so that LastUploadNo already holds the number just
                    // received. It also runs when the piece did not complete a reply; it then
                    // works on the state the caller passed in, because the parser left nCommState
                    // untouched.
                    nCommState = ChangeStateForUploadAll(nCommState, scaleConnect, clRtnData);
                    break;

                case 5000:
                case 5001:												// Part upload per delete
                    // Delete replies are judged complete by a terminator rather than by a length,
                    // because CheckRecvPacket applies its length rule only to the three upload
                    // work types.
                    clRtnData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                default:
                    break;
            }

            return clRtnData;
        }

        /// <summary>
        /// Writes the number of the record to request next into sendData's nNo, using the
        /// connection's LastUploadNo and CountOnMultiSend. sendData must already be the Report_*
        /// type that matches WorkData, or the cast throws; an unknown WorkData leaves it unchanged.
        /// The ref parameter is never reassigned; only the object it refers to is changed.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nLastNo = 0;
            int nWorkData = 0;
            int nCountOnMultiSend = 0;
            // Both values come from the connection, so every call on the same Client or Port
            // continues the same sweep.
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nLastNo = ((Client)scaleConnect).LastUploadNo;
                nCountOnMultiSend = ((Client)scaleConnect).CountOnMultiSend;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nLastNo = ((Port)scaleConnect).LastUploadNo;
                nCountOnMultiSend = ((Port)scaleConnect).CountOnMultiSend;
            }
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nWorkData = ((Client)scaleConnect).WorkData;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nWorkData = ((Port)scaleConnect).WorkData;
            }

            // A CountOnMultiSend of 0 marks the first request, which uses a fixed start number
            // instead of LastUploadNo. The start is 1 for scale, department, non-PLU, tax and
            // delete records, and 0 for clerk, PLU, group and hourly records.
            if (nCountOnMultiSend == 0)
            {
                switch (nWorkData)
                {
                    case IRecordNetwork.DATA_SCALE:
                        ((Report_scale)sendData).nNo = 1;
                        break;
                    case IRecordNetwork.DATA_CLERK:
                        ((Report_clerk)sendData).nNo = 0;
                        break;
                    case IRecordNetwork.DATA_PLU:
                        ((Report_plu)sendData).nNo = 0;
                        break;
                    case IRecordNetwork.DATA_DEPT:
                        ((Report_depart)sendData).nNo = 1;
                        break;
                    case IRecordNetwork.DATA_GROUP:
                        ((Report_group)sendData).nNo = 0;
                        break;
                    case IRecordNetwork.DATA_NONPLU:
                        ((Report_nonplu)sendData).nNo = 1;
                        break;
                    case IRecordNetwork.DATA_TIME:
                        ((Report_hourly)sendData).nNo = 0;
                        break;
                    case IRecordNetwork.DATA_TAX:
                        ((Report_tax)sendData).nNo = 1;
                        break;
                    case IRecordNetwork.DATA_DELETE:
                        ((Report_delete)sendData).nNo = 1;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Every later request asks for one past the number the last parsed reply carried;
                // e.g. LastUploadNo 7 gives nNo 8. Because the reply's number is used rather than
                // a local counter, a reply numbered higher than requested moves the sweep forward:
                // asking for 8 and receiving 12 makes the next request 13.
                switch (nWorkData)
                {
                    case IRecordNetwork.DATA_SCALE:
                        ((Report_scale)sendData).nNo = nLastNo + 1;
                        break;
                    case IRecordNetwork.DATA_CLERK:
                        ((Report_clerk)sendData).nNo = nLastNo + 1;
                        break;
                    case IRecordNetwork.DATA_PLU:
                        ((Report_plu)sendData).nNo = nLastNo + 1;
                        break;
                    case IRecordNetwork.DATA_DEPT:
                        ((Report_depart)sendData).nNo = nLastNo + 1;
                        break;
                    case IRecordNetwork.DATA_GROUP:
                        ((Report_group)sendData).nNo = nLastNo + 1;
                        break;
                    case IRecordNetwork.DATA_NONPLU:
                        ((Report_nonplu)sendData).nNo = nLastNo + 1;
                        break;
                    case IRecordNetwork.DATA_TIME:
                        ((Report_hourly)sendData).nNo = nLastNo + 1;
                        break;
                    case IRecordNetwork.DATA_TAX:
                        ((Report_tax)sendData).nNo = nLastNo + 1;
                        break;
                    case IRecordNetwork.DATA_DELETE:
                        ((Report_delete)sendData).nNo = nLastNo + 1;
                        break;
                    default:
                        break;
                }
            }
            
        }

        /// <summary>
        /// Turns the state a parser left during a next-number sweep into the next state and returns
        /// it. The reply record is only read for scale work, and only to test its nScaleMode.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState, IConnect scaleConnect, IData clRtnData)
        {
            // Starts from the incoming state, so any state other than -99 and nUPLOAD_PER_TIME,
            // for example nCANCEL_COMMAND, is returned unchanged.
            int intNextCommStatus = nCommState;
            int nLastNo = 0;
            int nMaxNo = 0;
            int nCountOnMultiSend = 0;
            int nWorkData = 0;

            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nLastNo = ((Client)scaleConnect).LastUploadNo;
                nCountOnMultiSend = ((Client)scaleConnect).CountOnMultiSend;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nLastNo = ((Port)scaleConnect).LastUploadNo;
                nCountOnMultiSend = ((Port)scaleConnect).CountOnMultiSend;
            }
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nWorkData = ((Client)scaleConnect).WorkData;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nWorkData = ((Port)scaleConnect).WorkData;
            }

            // Highest record number of each kind; when LastUploadNo reaches it the sweep ends.
            // PLU, non-PLU and delete keep 0, which turns the limit off, so for them the sweep
            // only stops through a parser state other than nUPLOAD_PER_TIME.
            switch (nWorkData)
            {
                case IRecordNetwork.DATA_SCALE:
                    nMaxNo = 31;
                    break;
                case IRecordNetwork.DATA_CLERK:
                    nMaxNo = 99;
                    break;
                case IRecordNetwork.DATA_DEPT:
                    nMaxNo = 99;
                    break;
                case IRecordNetwork.DATA_GROUP:
                    nMaxNo = 99;
                    break;
                case IRecordNetwork.DATA_TIME:
                    nMaxNo = 23;
                    break;
                case IRecordNetwork.DATA_TAX:
                    nMaxNo = 9;
                    break;
                case IRecordNetwork.DATA_DELETE:
                    break;
                default:
                    break;
            }

            // -99 is the state the PLU parser sets when the reply's E= field is 1; here it becomes
            // 1.
            if (nCommState == -99)
            {
                intNextCommStatus = 1;
            }
            else if (nCommState == IRecordNetwork.nUPLOAD_PER_TIME)
            {
                // Example: in a clerk sweep, LastUploadNo 99 against the limit 99 gives 9, while
                // 40 gives -101. An hourly sweep ends at 23 and a tax sweep at 9. A scale reply
                // with nScaleMode 3 also ends the sweep: scale record 5 in mode 3 gives 9 although
                // 5 is below 31. The && keeps the Report_scale cast from being evaluated for other
                // kinds, whose reply object is of another type or null.
                if( (nMaxNo > 0 && nLastNo >= nMaxNo) || ((nWorkData == IRecordNetwork.DATA_SCALE)
                    && ((Report_scale)clRtnData).nScaleMode == 3) )
                    intNextCommStatus = 9;	// completing transformation;
                else
                    intNextCommStatus = -101;	// next record send !!
            }
                
            return intNextCommStatus;
        }

        /// <summary>
        /// Builds the report request for the record kind in WorkData from sendData's nPeriodType
        /// and nNo, converts it with the code page for nLanguage and ends it with CHAR_LF. The text
        /// is R43F, the period type as two hex digits, the kind's data code as two hex digits, a
        /// comma, and the number as at least four hex digits; e.g. period 1, a data code of 0x11
        /// and number 26 give R43F0111,001A. A number below the kind's minimum returns null with
        /// ERROR_EMPTY_COMMAND_DATA before anything is encoded.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
		{
            byte[] arrPacket = null;
            byte[] arrSend = null;
            string strText = "";
            int nWorkData = 0;
            string strScaleVer = "";
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                int nScaleModel = ((Client)scaleConnect).ScaleInfo.GetModel();
                strScaleVer = ((Client)scaleConnect).ScaleInfo.GetVersion();
                nWorkData = ((Client)scaleConnect).WorkData;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                int nScaleModel = ((Port)scaleConnect).ScaleInfo.GetModel();
                strScaleVer = ((Port)scaleConnect).ScaleInfo.GetVersion();
                nWorkData = ((Port)scaleConnect).WorkData;
            }

            int nOffset = 0;

            string strScaleNation = VERSION.GetNation(strScaleVer);
            int nScaleDataVer = VERSION.GetIntDataVer(strScaleVer);
            int nScaleMainVer = VERSION.GetIntMainVer(strScaleVer);			

            // only send command !!
            switch( nWorkData )
            {
            // Each case casts sendData to the record type of its kind, so passing a record of
            // another type throws InvalidCastException instead of returning an error code.
            case IRecordNetwork.DATA_SCALE:
                {
                    Report_scale data = (Report_scale)sendData;
                    if (data.nNo < IRecordNetwork.MIN_SCALE_NO)
				    {
					    nResult = IRecordNetwork.ERROR_EMPTY_COMMAND_DATA;
					    return arrPacket;
				    }
				    // X2 and X4 only set a minimum width. A period type above 0xFF or a number
				    // above 0xFFFF prints with more digits and shifts everything after it.
				    strText = string.Format("R43F{0:X2}{1:X2},{2:X4}", data.nPeriodType, IRecordNetwork.DATA_SCALE_CODE, data.nNo);
                }
                break;

            case IRecordNetwork.DATA_CLERK:
                {
                    Report_clerk data = (Report_clerk)sendData;
                    if (data.nNo < IRecordNetwork.MIN_CLERK_NO)
				    {
					    nResult = IRecordNetwork.ERROR_EMPTY_COMMAND_DATA;
					    return arrPacket;
				    }
				    strText = string.Format("R43F{0:X2}{1:X2},{2:X4}", data.nPeriodType, IRecordNetwork.DATA_CLERK_CODE, data.nNo);
                }
                break;

            case IRecordNetwork.DATA_PLU:
                {
                    Report_plu data = (Report_plu)sendData;
                    if (data.nNo < IRecordNetwork.MIN_PLU)
				    {
					    nResult = IRecordNetwork.ERROR_EMPTY_COMMAND_DATA;
					    return arrPacket;
				    }
				    strText = string.Format("R43F{0:X2}{1:X2},{2:X4}", data.nPeriodType, IRecordNetwork.DATA_PLU_CODE, data.nNo);
                }
                break;

            case IRecordNetwork.DATA_NONPLU:
                {
                    Report_nonplu data = (Report_nonplu)sendData;
                    if (data.nNo < IRecordNetwork.MIN_NONPLU_NO)
				    {
					    nResult = IRecordNetwork.ERROR_EMPTY_COMMAND_DATA;
					    return arrPacket;
				    }
				    strText = string.Format("R43F{0:X2}{1:X2},{2:X4}", data.nPeriodType, IRecordNetwork.DATA_NONPLU_CODE, data.nNo);
                }
                break;

            case IRecordNetwork.DATA_GROUP:
                {
                    Report_group data = (Report_group)sendData;
                    if (data.nNo < IRecordNetwork.MIN_GROUP_NO)
				    {
					    nResult = IRecordNetwork.ERROR_EMPTY_COMMAND_DATA;
					    return arrPacket;
				    }
				    strText = string.Format("R43F{0:X2}{1:X2},{2:X4}", data.nPeriodType, IRecordNetwork.DATA_GROUP_CODE, data.nNo);
                }
                break;

            case IRecordNetwork.DATA_DEPT:
                {
                    Report_depart data = (Report_depart)sendData;
                    if (data.nNo < IRecordNetwork.MIN_DEPT_NO)
				    {
					    nResult = IRecordNetwork.ERROR_EMPTY_COMMAND_DATA;
					    return arrPacket;
				    }
				    strText = string.Format("R43F{0:X2}{1:X2},{2:X4}", data.nPeriodType, IRecordNetwork.DATA_DEPT_CODE, data.nNo);
                }
                break;

            case IRecordNetwork.DATA_TIME:
                {
                    Report_hourly data = (Report_hourly)sendData;
                    if (data.nNo < IRecordNetwork.MIN_SEQ_NO)
				    {
					    nResult = IRecordNetwork.ERROR_EMPTY_COMMAND_DATA;
					    return arrPacket;
				    }
				    strText = string.Format("R43F{0:X2}{1:X2},{2:X4}", data.nPeriodType, IRecordNetwork.DATA_TIME_CODE, data.nNo);
                }
                break;

            case IRecordNetwork.DATA_TAX:
                {
                    Report_tax data = (Report_tax)sendData;
                    if (data.nNo < IRecordNetwork.MIN_TAX_NO)
				    {
					    nResult = IRecordNetwork.ERROR_EMPTY_COMMAND_DATA;
					    return arrPacket;
				    }
				    strText = string.Format("R43F{0:X2}{1:X2},{2:X4}", data.nPeriodType, IRecordNetwork.DATA_TAX_CODE, data.nNo);
                }
                break;

            default:
                break;
            }

		    // The packet is sized from the byte count the code-page conversion returns, plus one
		    // byte for the terminator.
		    arrSend = Language.GetBufferAsCodePage(strText, nLanguage);
            arrPacket = new byte[arrSend.Length + 1];
            Buffer.BlockCopy(arrSend, 0, arrPacket, nOffset, arrSend.Length);
            // The terminator goes into the last slot, directly after the copied text.
            arrPacket[arrSend.Length] = IRecordNetwork.CHAR_LF;
            
		    if(arrPacket.Length > 0)	nResult = IRecordNetwork.PASS;
		    else						nResult = IRecordNetwork.ERROR_EMPTY_PACKET;

		    return arrPacket;
	    }

        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
	    }

	    public static byte[] Make4Delete(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
	    {
            return null;
	    }

        /// <summary>
        /// Builds the single-part delete command from a Report_delete: C00F43, a comma, then the
        /// period type and the part number as two hex digits each, ended by CHAR_LF. For example,
        /// period 1 and part 3 give C00F43,0103. No range check is made here, so values above 0xFF
        /// widen their field.
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
	    {
            byte[] arrPacket = null;
            byte[] arrSend = null;
            // sendData must be a Report_delete, or this cast throws InvalidCastException before
            // any bytes are produced.
            Report_delete data = (Report_delete)sendData;
            arrSend = Language.GetBufferAsCodePage(string.Format("C00F43,{0:X2}{1:X2}", data.nPeriodType, data.nPart), nLanguage);

            arrPacket = new byte[arrSend.Length + 1];
            Buffer.BlockCopy(arrSend, 0, arrPacket, 0, arrSend.Length);
            arrPacket[arrSend.Length] = IRecordNetwork.CHAR_LF;

            if (arrPacket.Length > 0) nResult = IRecordNetwork.PASS;
            else nResult = IRecordNetwork.ERROR_EMPTY_PACKET;

            return arrPacket;
	    }

	    /// <summary>
	    /// Picks the parser for the connection's WorkData. Non-PLU and delete records have no
	    /// parser here and yield null, leaving nResult and nCommState as the caller passed them.
	    /// </summary>
	    public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
	    {
		    IData clRtnData = null;
            int nWorkData = 0;
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nWorkData = ((Client)scaleConnect).WorkData;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nWorkData = ((Port)scaleConnect).WorkData;
            }
		    switch( nWorkData )
		    {
		    case IRecordNetwork.DATA_SCALE:
                clRtnData = Interprete4Upload_scale(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
			    break;

		    case IRecordNetwork.DATA_CLERK:
                clRtnData = Interprete4Upload_clerk(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
			    break;

		    case IRecordNetwork.DATA_PLU:
                clRtnData = Interprete4Upload_plu(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
			    break;

		    case IRecordNetwork.DATA_DEPT:
                clRtnData = Interprete4Upload_dept(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
			    break;

		    case IRecordNetwork.DATA_GROUP:
                clRtnData = Interprete4Upload_group(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
			    break;

		    case IRecordNetwork.DATA_TIME:
                clRtnData = Interprete4Upload_hourly(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
			    break;

		    case IRecordNetwork.DATA_TAX:
                clRtnData = Interprete4Upload_tax(nLanguage, btNowBuffer, nNowSize, ref scaleConnect, ref nResult, ref nCommState);
                break;

		    default:
			    break;
		    }
		    return clRtnData;
	    }

	    /// <summary>
	    /// Parses a scale-total reply into a Report_scale. It reads the connection's accumulated
	    /// m_arrRecvBuffer rather than btNowBuffer, so it must go through CheckRecvPacket first,
	    /// which appends this piece. The walk expects CMD_RESPONSE, a format byte whose following
	    /// field starts with the period type, a comma, the record number up to CHAR_L, a field up
	    /// to CHAR_CTRL, a one-digit scale mode after '?', and then tagged fields that each leave
	    /// one separator byte behind them.
	    /// </summary>
	    public static IData Interprete4Upload_scale(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
	    {
		    Report_scale clRtnData = new Report_scale();

		    byte[] arrBuff = null;
		    string strPacket = "";
		    string strScaleVer = "";

		    // check parameter !!
		    nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect );
            // An incomplete or rejected reply returns the empty record at once with nCommState
            // unchanged, so later pieces can still complete the same reply.
            if (nResult != IRecordNetwork.PASS)
			    return clRtnData;

		    byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;
            // The buffer and its size are read only after CheckRecvPacket, because that call may
            // have appended to the buffer, changed m_nRecvCurSize or cleared both.
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer ;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                strScaleVer = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                strScaleVer = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }
		    int nCountRelative = 0;
		    int nAmountCount = 0;
		    int nAmount = 0;
		    int nWeightCount = 0;
		    int nWeightQty = 0;
		    int nCount = 0;
		    int nData = 0;
		    int nWeight = 0;
		    int nAddPluStock1 = 0;
		
		    string strScaleNation = VERSION.GetNation(strScaleVer);
		    int nScaleDataVer = VERSION.GetIntDataVer(strScaleVer);
		    int nScaleMainVer = VERSION.GetIntMainVer(strScaleVer);

		    // nLoop indexes the accumulated buffer, nExitLoop is the parse stage, and
		    // bIncludeChild marks whether the current byte belongs to the field being collected in
		    // strPacket.
		    int nLoop = 0;
		    int nExitLoop = 0;
		    bool bIncludeChild = false;

		    // Only a reply that starts with CMD_RESPONSE is walked. One that starts with
		    // CMD_RESULT passes CheckRecvPacket but ends with nCANCEL_COMMAND below.
		    if(arrRecvBuffer[nLoop] == IRecordNetwork.CMD_RESPONSE)
		    {
			    // nLoop is raised before each test, so byte 0 is never examined inside the loop.
			    // Each tagged-field handler leaves nLoop on the byte right after its value, and
			    // this increment then steps over that one separator byte onto the next tag.
			    while(nLoop < nRecvCurSize)
			    {
				    nLoop ++;
                    // The stages are: 0 the period field, 1 the record number, 2 the field before
                    // CHAR_CTRL, 3 the search for the mode marker, 4 the tagged fields. The stage
                    // blocks are separate ifs run in order, so the delimiter that closes one stage
                    // is seen again in the same pass by the next block, which opens its own field
                    // and steps past that delimiter. Chaining them as else-if would need another
                    // way to consume the delimiter.
                    if (nExitLoop == 0)
                    {
                        // Collection starts at the byte after the format byte, so the format byte
                        // itself never enters strPacket, and bytes before it are skipped.
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_FORMAT)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        // Only the first two characters count; e.g. a field 02A1 gives period type
                        // 2. A field shorter than two characters makes Substring throw
                        // ArgumentOutOfRangeException.
                        if (nExitLoop == 1)
                        {
                            clRtnData.nPeriodType = Convert.ToUInt16(strPacket.Substring(0, 2), 16);
                        }
                    }
                    if (nExitLoop == 1)
                    {
                        // The comma that ended stage 0 opens the record-number field here, and
                        // CHAR_L closes it.
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        // The record number is hexadecimal; e.g. 1F gives 31. It is also stored as
                        // the connection's LastUploadNo, which is what the next SetNextUploadNo
                        // and ChangeStateForUploadAll read.
                        if (nExitLoop == 2)
                        {
                            clRtnData.nNo = Convert.ToInt32(strPacket, 16);
                            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
                            {
                                ((Client)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
                            {
                                ((Port)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                        }
                    }
                    if (nExitLoop == 2)
                    {
                        // CHAR_L opens the last prefix field and CHAR_CTRL closes it, moving the
                        // walk to stage 3.
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 3)
                        {
                            Convert.ToUInt16(strPacket, 16);
                        }
                    }
                    // The mode marker '?' is followed by one more byte and then a single hex
                    // digit, so nScaleMode is 0 to 15. Bytes between CHAR_CTRL and the marker are
                    // skipped by the loop.
                    if (nExitLoop == 3 && arrRecvBuffer[nLoop] == '?')
                    {
                        nLoop += 2;
                        nWeightCount = 1;
                        arrBuff = new byte[nWeightCount];
                        Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                        strPacket = Language.GetStringOfBuffer(arrBuff);
                        clRtnData.nScaleMode = Convert.ToUInt16(strPacket, 16);
                        // After the digit, nLoop points at the next byte, and the stage 4 block
                        // below examines it in the same pass.
                        nLoop += nWeightCount;
                        nExitLoop++;
                    }
                    // Tagged fields may come in any order, and bytes that start no known tag are
                    // passed over one at a time by the loop increment. Single-letter tags are
                    // recognised by '=' one byte later. Category tags are recognised by '=' three
                    // bytes later: the letter, two hex digits for the category, then '='.
                    if (nExitLoop == 4)
                    {
                        // b= holds the scale ID as two hex digits; e.g. b=1A gives 26.
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_b && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nScaleID = Convert.ToUInt16(strPacket, 16);
                            nLoop += nWeightCount;
                            continue;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_N && arrRecvBuffer[nLoop + 3] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // An N tag carries a count and an amount for one category: two hex
                            // digits choose the category, '=' follows, then the count, a comma,
                            // and the amount ended by CHAR_DOT. Example: N01=3,1F4. gives category
                            // 1, count 3 and amount 500.
                            nLoop++;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCountRelative = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            // Called with nLoop on the first count digit. It returns the count's
                            // length up to the comma and the amount's length from the comma to the
                            // dot, 1 and 3 in the example.
                            GetLengthOfValueByComma(nLoop, arrRecvBuffer, out nAmountCount, out nAmount);
                            nWeightCount = nAmountCount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCount = Convert.ToInt32(strPacket, 16);
                            // Moves past the count and its comma so nLoop rests on the first
                            // amount digit.
                            nLoop += nWeightCount;
                            nLoop += 1;
                            nWeightCount = nAmount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nData = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            // A category with no case here is read and dropped, which still leaves
                            // nLoop on the dot, ready for the next tag.
                            switch (nCountRelative)
                            {
                                case IRecordNetwork.AMOUNT_DATA:
                                    clRtnData.nAmountCount = nCount;
                                    clRtnData.nAmount = nData;
                                    break;
                                case IRecordNetwork.VOID_DATA:
                                    clRtnData.nVoidCount = nCount;
                                    clRtnData.nVoid = nData;
                                    break;
                                case IRecordNetwork.REPACK_DATA:
                                    clRtnData.nRepackCount = nCount;
                                    clRtnData.nRepack = nData;
                                    break;
                                case IRecordNetwork.OVERRIDE_DATA:
                                    clRtnData.nOverrideCount = nCount;
                                    clRtnData.nOverride = nData;
                                    break;
                                case IRecordNetwork.DISCOUNT_DATA:
                                    clRtnData.nDiscountCount = nCount;
                                    clRtnData.nDiscount = nData;
                                    break;
                                case IRecordNetwork.PREPACK_DATA:
                                    clRtnData.nPrepackCount = nCount;
                                    clRtnData.nPrepack = nData;
                                    break;
                                case IRecordNetwork.RETURN_DATA:
                                    clRtnData.nReturnCount = nCount;
                                    clRtnData.nReturn = nData;
                                    break;
                                case IRecordNetwork.CHANGE_DATA:
                                    clRtnData.nChangeCount = nCount;
                                    clRtnData.nChange = nData;
                                    break;
                                case IRecordNetwork.CUST_COUNT:
                                    clRtnData.nCustomerCount = nCount;
                                    clRtnData.nCustomer = nData;
                                    break;
                            }
                            continue;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_W && arrRecvBuffer[nLoop + 3] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // A W tag holds the category's weight as exactly eight hex digits;
                            // e.g. W01=000003E8 stores 1000. Values of 80000000 and above read as
                            // negative because Convert.ToInt32 takes them as two's complement, so
                            // FFFFFFFF gives -1.
                            nLoop++;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCountRelative = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            nWeightCount = 8;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nWeight = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            switch (nCountRelative)
                            {
                                case IRecordNetwork.AMOUNT_DATA:
                                    clRtnData.nAmountWeight = nWeight;
                                    break;
                                case IRecordNetwork.VOID_DATA:
                                    clRtnData.nVoidWeight = nWeight;
                                    break;
                                case IRecordNetwork.REPACK_DATA:
                                    clRtnData.nRepackWeight = nWeight;
                                    break;
                                case IRecordNetwork.OVERRIDE_DATA:
                                    clRtnData.nOverrideWeight = nWeight;
                                    break;
                                case IRecordNetwork.DISCOUNT_DATA:
                                    clRtnData.nDiscountWeight = nWeight;
                                    break;
                                case IRecordNetwork.PREPACK_DATA:
                                    clRtnData.nPrepackWeight = nWeight;
                                    break;
                                case IRecordNetwork.RETURN_DATA:
                                    clRtnData.nReturnWeight = nWeight;
                                    break;
                                case IRecordNetwork.CHANGE_DATA:
                                    clRtnData.nChangeWeight = nWeight;
                                    break;
                                case IRecordNetwork.CUST_COUNT:
                                    clRtnData.nCustomerWeight = nWeight;
                                    break;
                            }
                            continue;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_Q && arrRecvBuffer[nLoop + 3] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // A Q tag has the W layout and stores the category's quantity.
                            nLoop++;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCountRelative = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            nWeightCount = 8;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nWeightQty = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            switch (nCountRelative)
                            {
                                case IRecordNetwork.AMOUNT_DATA:
                                    clRtnData.nAmountQty = nWeightQty;
                                    break;
                                case IRecordNetwork.VOID_DATA:
                                    clRtnData.nVoidQty = nWeightQty;
                                    break;
                                case IRecordNetwork.REPACK_DATA:
                                    clRtnData.nRepackQty = nWeightQty;
                                    break;
                                case IRecordNetwork.OVERRIDE_DATA:
                                    clRtnData.nOverrideQty = nWeightQty;
                                    break;
                                case IRecordNetwork.DISCOUNT_DATA:
                                    clRtnData.nDiscountQty = nWeightQty;
                                    break;
                                case IRecordNetwork.PREPACK_DATA:
                                    clRtnData.nPrepackQty = nWeightQty;
                                    break;
                                case IRecordNetwork.RETURN_DATA:
                                    clRtnData.nReturnQty = nWeightQty;
                                    break;
                                case IRecordNetwork.CHANGE_DATA:
                                    clRtnData.nChangeQty = nWeightQty;
                                    break;
                                case IRecordNetwork.CUST_COUNT:
                                    clRtnData.nCustomerQty = nWeightQty;
                                    break;
                            }
                            continue;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_S && arrRecvBuffer[nLoop + 3] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // An S tag has the N layout (count, comma, amount up to a dot) but
                            // selects among the P-prefixed category constants, filling the
                            // matching nP count and amount pair. PCREDIT2SALE_CODE fills the
                            // credit-sale pair.
                            nLoop++;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCountRelative = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            // Same length measurement as for N tags: the count's length up to the
                            // comma, and the amount's length from the comma to the dot.
                            GetLengthOfValueByComma(nLoop, arrRecvBuffer, out nAmountCount, out nAmount);
                            nWeightCount = nAmountCount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            nWeightCount = nAmount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nData = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            switch (nCountRelative)
                            {
                                case IRecordNetwork.PCASH_DATA:
                                    clRtnData.nPCashCount = nCount;
                                    clRtnData.nPCash = nData;
                                    break;
                                case IRecordNetwork.PPIN_DATA:
                                    clRtnData.nPPinCount = nCount;
                                    clRtnData.nPPin = nData;
                                    break;
                                case IRecordNetwork.PCHECK_DATA:
                                    clRtnData.nPCheckCount = nCount;
                                    clRtnData.nPCheck = nData;
                                    break;
                                case IRecordNetwork.PCREDIT_DATA:
                                    clRtnData.nPCreditCount = nCount;
                                    clRtnData.nPCredit = nData;
                                    break;
                                case IRecordNetwork.PNOTE_DATA:
                                    clRtnData.nPNoteCount = nCount;
                                    clRtnData.nPNote = nData;
                                    break;
                                case IRecordNetwork.PCOUPON_DATA:
                                    clRtnData.nPCouponCount = nCount;
                                    clRtnData.nPCoupon = nData;
                                    break;
                                case IRecordNetwork.PBONUS_DATA:
                                    clRtnData.nPBonusCount = nCount;
                                    clRtnData.nPBonus = nData;
                                    break;
                                case IRecordNetwork.PCREDIT2SALE_CODE:
                                    clRtnData.nPCreditSaleCount = nCount;
                                    clRtnData.nPCreditSale = nData;
                                    break;
                            }
                            continue;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_K && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // K= holds exactly four hex digits for nKCash; e.g. K=00FF gives 255.
                            nLoop += 2;
                            nWeightCount = 4;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nKCash = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            continue;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_y && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // y= holds three bytes of two hex digits each, stored in order in
                            // arrResetDate; e.g. 180C1F gives 24, 12 and 31.
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_h && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // h= uses the same three two-digit layout and fills arrResetTime in
                            // order.
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                    }
			    }
			    // Reached once the whole accumulated reply has been walked. In a next-number
			    // sweep, ChangeStateForUploadAll turns this state into 9 or -101.
			    nCommState = IRecordNetwork.nUPLOAD_PER_TIME;
		    }
		    else 
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;


		    if(nAddPluStock1 == 1)
			    nCommState = -99;
		    else if(nAddPluStock1 == 2)
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

		    // nResult is PASS for every complete reply, including one whose first byte was not
		    // CMD_RESPONSE. nCommState is what tells a cancelled reply from a parsed one.
		    nResult = IRecordNetwork.PASS;
		    return clRtnData;
	    }

	    /// <summary>
	    /// Parses a PLU-total reply into a Report_plu. The prefix stages are those of the scale
	    /// parser, with two differences. Stage 3 moves on at the CHAR_CTRL that closed stage 2. The
	    /// tagged values have variable length, each running up to the next CHAR_DOT as measured by
	    /// GetLengthOfValueByDot.
	    /// </summary>
	    public static IData Interprete4Upload_plu(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
	    {
		    Report_plu clRtnData = new Report_plu();

		    byte[] arrBuff = null;
		    string strPacket = "";
		    string strScaleVer = "";
		    // check parameter !!
		    nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect );
            // As in every parser, an incomplete reply returns an empty Report_plu and leaves
            // nCommState as it was.
            if (nResult != IRecordNetwork.PASS)
			    return clRtnData;

		    byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer ;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                strScaleVer = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                strScaleVer = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }
		    int nExistCountNo = 0;
		    int nWeightCount = 0;

            string strScaleNation = VERSION.GetNation(strScaleVer);
            int nScaleDataVer = VERSION.GetIntDataVer(strScaleVer);
            int nScaleMainVer = VERSION.GetIntMainVer(strScaleVer);

		    int nLoop = 0;
		    int nExitLoop = 0;
		    bool bIncludeChild = false;

            // Same first-byte gate as the scale parser: anything but CMD_RESPONSE ends with
            // nCANCEL_COMMAND.
            if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_RESPONSE)
		    {
			    while(nLoop < nRecvCurSize)
			    {
				    nLoop ++;
                    if (nExitLoop == 0)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_FORMAT)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 1)
                        {
                            clRtnData.nPeriodType = Convert.ToUInt16(strPacket.Substring(0, 2), 16);
                        }
                    }
                    if (nExitLoop == 1)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        // Stored as LastUploadNo so that a next-number sweep asks for the
                        // following PLU number next. The PLU sweep has no upper limit in
                        // ChangeStateForUploadAll.
                        if (nExitLoop == 2)
                        {
                            clRtnData.nNo = Convert.ToInt32(strPacket, 16);
                            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
                            {
                                ((Client)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
                            {
                                ((Port)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                        }
                    }
                    if (nExitLoop == 2)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 3)
                        {
                            Convert.ToUInt16(strPacket, 16);
                        }
                    }
                    // This reply has no mode marker. The CHAR_CTRL that closed stage 2 is seen
                    // again here and stepped over, and the tagged fields start on the following
                    // byte in the same pass.
                    if (nExitLoop == 3 && arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                    {
                        strPacket = "";
                        nLoop++;
                        nExitLoop++;
                    }
                    // Each value runs from after its tag to the next CHAR_DOT. The handler leaves
                    // nLoop on that dot, and the loop increment steps over it.
                    if (nExitLoop == 4)
                    {
                        // ^= and E= are read as decimal, unlike the hexadecimal fields after them;
                        // e.g. ^=12. gives scale ID 12, where a hex reading would give 18.
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CARET && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nScaleID = Convert.ToUInt16(strPacket);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_E && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // The E= value decides the final state below. A value of 1 gives -99,
                            // which ChangeStateForUploadAll turns into 1, and 2 gives
                            // nCANCEL_COMMAND.
                            nLoop += 2;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nExistCountNo = Convert.ToInt32(strPacket);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_n && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // n= sets both the total count and the sale count. A later C1= field
                            // overwrites the sale count, so the field order in the reply decides
                            // which value remains.
                            nLoop += 2;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nTotalCount = Convert.ToInt32(strPacket, 16);
                            clRtnData.nSaleCount = clRtnData.nTotalCount;
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_P && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // P= holds the PLU number in hex; e.g. P=3E8. gives 1000.
                            nLoop += 2;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nPluNo = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_D && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // D= and, below, T= are hex values converted to 16 bits, so a value
                            // longer than four digits makes Convert.ToUInt16 throw
                            // OverflowException.
                            nLoop += 2;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nDeptNo = Convert.ToUInt16(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_T && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nPluType = Convert.ToUInt16(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_V && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_ONE && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Tags with a digit suffix are three characters long, with '=' two
                            // bytes after the letter. Suffix 1 fills the sale values in hex: V1=
                            // price, W1= weight, Q1= pieces and C1= count.
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nSalePrice = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_W && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_ONE && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nSaleWeight = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_Q && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_ONE && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nSalePCS = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_C && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_ONE && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nSaleCount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_V && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_TWO && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // V2=, W2=, Q2= and C2= fill the label price, weight, pieces and
                            // count, each as a hex value up to the dot.
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nLabelPrice = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_W && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_TWO && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nLabelWeight = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_Q && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_TWO && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nLabelPCS = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_C && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_TWO && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nLabelCount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_V && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_THREE && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // V3=, W3=, Q3= and C3= fill the prepack price, weight, pieces and
                            // count in the same way.
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nPrepackPrice = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_W && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_THREE && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nPrepackWeight = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_Q && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_THREE && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nPrepackPCS = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_C && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_THREE && arrRecvBuffer[nLoop + 2] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 3;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nPrepackCount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_X && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // X= holds the tax value in hex, with a variable length up to the dot.
                            nLoop += 2;
                            nWeightCount = GetLengthOfValueByDot(nLoop, arrRecvBuffer);
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nTax = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_y && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Unlike the tagged values above, y= and h= have a fixed width of six
                            // digits and do not search for a dot; nLoop ends right after the sixth
                            // digit.
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_h && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                    }
                }
                // Set after the walk; the E= check below may still replace it.
                nCommState = IRecordNetwork.nUPLOAD_PER_TIME;
		    }
		    else
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

		    // An E= value of 1 or 2 overrides the state chosen above. Any other value, or no E=
		    // field at all, keeps it.
		    if( nExistCountNo == 1)
			    nCommState = -99;

		    else if( nExistCountNo == 2)
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

		    nResult = IRecordNetwork.PASS;
		    return clRtnData;
	    }

	    /// <summary>
	    /// Parses a clerk-total reply into a Report_clerk. The prefix stages match the PLU parser,
	    /// while the tagged fields use the scale parser's layouts (b, N, W, Q, S, K, y, h).
	    /// NEGATIVE_DATA takes the place of the customer category.
	    /// </summary>
	    public static IData Interprete4Upload_clerk(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
	    {
		    Report_clerk clRtnData = new Report_clerk();
		    byte[] arrBuff = null;
		    string strPacket = "";
		    string strScaleVer = "";
		    // check parameter !!
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            // An incomplete reply returns the empty Report_clerk and leaves the partial bytes on
            // the connection.
            if (nResult != IRecordNetwork.PASS)
			    return clRtnData;

            byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                strScaleVer = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                strScaleVer = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }
		    int nCountRelative = 0;
		    int nAmountCount = 0;
		    int nAmount = 0;
		    int nWeightCount = 0;
		    int nWeightQty = 0;
		    int nVoidCount = 0;
		    int nCount = 0;
		    int nData = 0;
		    int nWeight = 0;

		    string strScaleNation = VERSION.GetNation(strScaleVer);
		    int nScaleDataVer = VERSION.GetIntDataVer(strScaleVer);
		    int nScaleMainVer = VERSION.GetIntMainVer(strScaleVer);

		    // interpretation for codes !!!

		    int nLoop = 0;
		    int nExitLoop = 0;
		    bool bIncludeChild = false;

            // Replies that do not start with CMD_RESPONSE skip the walk and end as nCANCEL_COMMAND
            // with an empty record.
            if(arrRecvBuffer[nLoop] == IRecordNetwork.CMD_RESPONSE)
		    {
			    while(nLoop < nRecvCurSize)
			    {
				    nLoop ++;
                    if (nExitLoop == 0)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_FORMAT)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 1)
                        {
                            clRtnData.nPeriodType = Convert.ToUInt16(strPacket.Substring(0, 2), 16);
                        }
                    }
                    if (nExitLoop == 1)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        // The record number is also the clerk number. The ushort cast keeps only
                        // the low 16 bits; e.g. 0x10005 becomes 5.
                        if (nExitLoop == 2)
                        {
                            clRtnData.nNo = Convert.ToInt32(strPacket, 16);
                            clRtnData.nClerk = (ushort)clRtnData.nNo;
                            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
                            {
                                ((Client)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
                            {
                                ((Port)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                        }
                    }
                    if (nExitLoop == 2)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 3)
                        {
                            Convert.ToUInt16(strPacket, 16);
                        }
                    }
                    // The CHAR_CTRL that ended stage 2 is stepped over here, so the tagged fields
                    // start on the next byte.
                    if (nExitLoop == 3 && arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                    {
                        strPacket = "";
                        nLoop++;
                        nExitLoop++;
                    }
                    if (nExitLoop == 4)
                    {
                        // Here b= is read as two decimal digits, whereas the scale parser reads it
                        // as hex, so b=12 gives 12 here and 18 there.
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_b && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nScaleID = Convert.ToUInt16(strPacket);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_N && arrRecvBuffer[nLoop + 3] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Same count-comma-amount layout as in the scale parser; e.g.
                            // N02=A,64. gives category 2, count 10 and amount 100.
                            nLoop++;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCountRelative = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            // Lengths are measured from the first count digit; a missing comma
                            // gives 0 for both.
                            GetLengthOfValueByComma(nLoop, arrRecvBuffer, out nAmountCount, out nAmount);
                            nWeightCount = nAmountCount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            nWeightCount = nAmount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nData = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            // NEGATIVE_DATA is handled here, and any category without a case is
                            // consumed and dropped.
                            switch (nCountRelative)
                            {
                                case IRecordNetwork.AMOUNT_DATA:
                                    clRtnData.nAmountCount = nCount;
                                    clRtnData.nAmount = nData;
                                    break;
                                case IRecordNetwork.VOID_DATA:
                                    clRtnData.nVoidCount = nCount;
                                    clRtnData.nVoid = nData;
                                    break;
                                case IRecordNetwork.REPACK_DATA:
                                    clRtnData.nRepackCount = nCount;
                                    clRtnData.nRepack = nData;
                                    break;
                                case IRecordNetwork.OVERRIDE_DATA:
                                    clRtnData.nOverrideCount = nCount;
                                    clRtnData.nOverride = nData;
                                    break;
                                case IRecordNetwork.DISCOUNT_DATA:
                                    clRtnData.nDiscountCount = nCount;
                                    clRtnData.nDiscount = nData;
                                    break;
                                case IRecordNetwork.PREPACK_DATA:
                                    clRtnData.nPrepackCount = nCount;
                                    clRtnData.nPrepack = nData;
                                    break;
                                case IRecordNetwork.RETURN_DATA:
                                    clRtnData.nReturnCount = nCount;
                                    clRtnData.nReturn = nData;
                                    break;
                                case IRecordNetwork.CHANGE_DATA:
                                    clRtnData.nChangeCount = nCount;
                                    clRtnData.nChange = nData;
                                    break;
                                case IRecordNetwork.NEGATIVE_DATA:
                                    clRtnData.nNegativeCount = nCount;
                                    clRtnData.nNegative = nData;
                                    break;
                            }
                            continue;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_W && arrRecvBuffer[nLoop + 3] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Exactly eight hex digits of weight for the selected category;
                            // NEGATIVE_DATA fills nNegativeWeight.
                            nLoop++;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCountRelative = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            nWeightCount = 8;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nWeight = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            switch (nCountRelative)
                            {
                                case IRecordNetwork.AMOUNT_DATA:
                                    clRtnData.nAmountWeight = nWeight;
                                    break;
                                case IRecordNetwork.VOID_DATA:
                                    clRtnData.nVoidWeight = nWeight;
                                    break;
                                case IRecordNetwork.REPACK_DATA:
                                    clRtnData.nRepackWeight = nWeight;
                                    break;
                                case IRecordNetwork.OVERRIDE_DATA:
                                    clRtnData.nOverrideWeight = nWeight;
                                    break;
                                case IRecordNetwork.DISCOUNT_DATA:
                                    clRtnData.nDiscountWeight = nWeight;
                                    break;
                                case IRecordNetwork.PREPACK_DATA:
                                    clRtnData.nPrepackWeight = nWeight;
                                    break;
                                case IRecordNetwork.RETURN_DATA:
                                    clRtnData.nReturnWeight = nWeight;
                                    break;
                                case IRecordNetwork.CHANGE_DATA:
                                    clRtnData.nChangeWeight = nWeight;
                                    break;
                                case IRecordNetwork.NEGATIVE_DATA:
                                    clRtnData.nNegativeWeight = nWeight;
                                    break;
                            }
                            continue;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_Q && arrRecvBuffer[nLoop + 3] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Exactly eight hex digits of quantity for the selected category.
                            nLoop++;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCountRelative = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            nWeightCount = 8;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nWeightQty = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            switch (nCountRelative)
                            {
                                case IRecordNetwork.AMOUNT_DATA:
                                    clRtnData.nAmountQty = nWeightQty;
                                    break;
                                case IRecordNetwork.VOID_DATA:
                                    clRtnData.nVoidQty = nWeightQty;
                                    break;
                                case IRecordNetwork.REPACK_DATA:
                                    clRtnData.nRepackQty = nWeightQty;
                                    break;
                                case IRecordNetwork.OVERRIDE_DATA:
                                    clRtnData.nOverrideQty = nWeightQty;
                                    break;
                                case IRecordNetwork.DISCOUNT_DATA:
                                    clRtnData.nDiscountQty = nWeightQty;
                                    break;
                                case IRecordNetwork.PREPACK_DATA:
                                    clRtnData.nPrepackQty = nWeightQty;
                                    break;
                                case IRecordNetwork.RETURN_DATA:
                                    clRtnData.nReturnQty = nWeightQty;
                                    break;
                                case IRecordNetwork.CHANGE_DATA:
                                    clRtnData.nChangeQty = nWeightQty;
                                    break;
                                case IRecordNetwork.NEGATIVE_DATA:
                                    clRtnData.nNegativeQty = nWeightQty;
                                    break;
                            }
                            continue;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_S && arrRecvBuffer[nLoop + 3] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // S tags fill the nP count and amount pairs exactly as in the scale
                            // parser.
                            nLoop++;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCountRelative = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            GetLengthOfValueByComma(nLoop, arrRecvBuffer, out nAmountCount, out nAmount);
                            nWeightCount = nAmountCount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nCount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            nWeightCount = nAmount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nData = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            switch (nCountRelative)
                            {
                                case IRecordNetwork.PCASH_DATA:
                                    clRtnData.nPCashCount = nCount;
                                    clRtnData.nPCash = nData;
                                    break;
                                case IRecordNetwork.PPIN_DATA:
                                    clRtnData.nPPinCount = nCount;
                                    clRtnData.nPPin = nData;
                                    break;
                                case IRecordNetwork.PCHECK_DATA:
                                    clRtnData.nPCheckCount = nCount;
                                    clRtnData.nPCheck = nData;
                                    break;
                                case IRecordNetwork.PCREDIT_DATA:
                                    clRtnData.nPCreditCount = nCount;
                                    clRtnData.nPCredit = nData;
                                    break;
                                case IRecordNetwork.PNOTE_DATA:
                                    clRtnData.nPNoteCount = nCount;
                                    clRtnData.nPNote = nData;
                                    break;
                                case IRecordNetwork.PCOUPON_DATA:
                                    clRtnData.nPCouponCount = nCount;
                                    clRtnData.nPCoupon = nData;
                                    break;
                                case IRecordNetwork.PBONUS_DATA:
                                    clRtnData.nPBonusCount = nCount;
                                    clRtnData.nPBonus = nData;
                                    break;
                                case IRecordNetwork.PCREDIT2SALE_CODE:
                                    clRtnData.nPCreditSaleCount = nCount;
                                    clRtnData.nPCreditSale = nData;
                                    break;
                            }
                            continue;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_K && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Four hex digits for nKCash. This handler ends by falling through to
                            // the loop increment, which has the same effect as the continue used
                            // by the N, W, Q, S and y= handlers.
                            nLoop += 2;
                            nWeightCount = 4;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nKCash = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_y && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Reset date: three two-digit hex bytes, as in the scale parser.
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            continue;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_h && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Reset time: three two-digit hex bytes.
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                    }
                }
			    // Reached after the walk. ChangeStateForUploadAll ends a clerk sweep once
			    // LastUploadNo reaches 99.
			    nCommState = IRecordNetwork.nUPLOAD_PER_TIME;
		    }
		    else 
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

            if (nVoidCount == 1)
			    nCommState = -99;

            else if (nVoidCount == 2)
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

		    nResult = IRecordNetwork.PASS;
		    return clRtnData;
	    }

        /// <summary>
        /// Parses a department-total reply into a Report_depart. The prefix matches the PLU parser.
        /// The tagged fields are M= (count, comma, amount up to a dot), W= and Q= (eight hex digits
        /// each), and the y= and h= reset stamps.
        /// </summary>
        public static IData Interprete4Upload_dept(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
		    Report_depart clRtnData = new Report_depart();

		    byte[] arrBuff = null;
		    string strPacket = "";
		    string strScaleVer = "";
		    // check parameter !!
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect );
			
            // An incomplete reply returns the empty record, leaving the partial bytes on the
            // connection.
            if (nResult != IRecordNetwork.PASS)
			    return clRtnData;

		    byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                strScaleVer = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                strScaleVer = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }
		    int nExistCountNo = 0;
		    int nAmountCount = 0;
		    int nAmount = 0;
		    int nWeightCount = 0;
            string strScaleNation = VERSION.GetNation(strScaleVer);
            int nScaleDataVer = VERSION.GetIntDataVer(strScaleVer);
            int nScaleMainVer = VERSION.GetIntMainVer(strScaleVer);

		    // interpretation for codes !!!

		    int nLoop = 0;
		    int nExitLoop = 0;
		    bool bIncludeChild = false;

            // Only a CMD_RESPONSE reply is walked; others give nCANCEL_COMMAND.
            if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_RESPONSE)
		    {
			    while(nLoop < nRecvCurSize)
			    {
				    nLoop ++;
                    if (nExitLoop == 0)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_FORMAT)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 1)
                        {
                            clRtnData.nPeriodType = Convert.ToUInt16(strPacket.Substring(0, 2), 16);
                        }
                    }
                    if (nExitLoop == 1)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        // The record number doubles as the department number, keeping its low 16
                        // bits.
                        if (nExitLoop == 2)
                        {
                            clRtnData.nNo = Convert.ToInt32(strPacket, 16);
                            clRtnData.nDeptNo = (ushort)clRtnData.nNo;
                            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
                            {
                                ((Client)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
                            {
                                ((Port)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                        }
                    }
                    if (nExitLoop == 2)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 3)
                        {
                            Convert.ToUInt16(strPacket, 16);
                        }
                    }
                    // Steps over the CHAR_CTRL that closed stage 2 and moves to the tagged fields.
                    if (nExitLoop == 3 && arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                    {
                        strPacket = "";
                        nLoop++;
                        nExitLoop++;
                    }
                    if (nExitLoop == 4)
                    {
                        // M= has no category digits, so the count and amount go straight to
                        // nAmountCount and nAmount; e.g. M=5,3E8. gives 5 and 1000.
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_M && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            // Measured from the first count digit, right after the '='.
                            GetLengthOfValueByComma(nLoop, arrRecvBuffer, out nAmountCount, out nAmount);
                            nWeightCount = nAmountCount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmountCount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            nWeightCount = nAmount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_W && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // A single-letter W= here, unlike the category W tags of the scale and
                            // clerk parsers. The weight is always eight hex digits.
                            nLoop += 2;
                            nWeightCount = 8;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmountWeight = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_Q && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Q= has the same fixed eight-digit layout and fills nAmountQty.
                            nLoop += 2;
                            nWeightCount = 8;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmountQty = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_y && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // y= and h= fill the reset date and time with three two-digit hex
                            // bytes each.
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_h && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                    }
                }
			    // A department sweep ends in ChangeStateForUploadAll once LastUploadNo reaches 99.
			    nCommState = IRecordNetwork.nUPLOAD_PER_TIME;
		    }
		    else 
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

		    if(nExistCountNo == 1)
			    nCommState = -99;

		    else if(nExistCountNo == 2)
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

		    nResult = IRecordNetwork.PASS;
		    return clRtnData;
	    }

	    /// <summary>
	    /// Parses a group-total reply into a Report_group. The layout and tags are those of the
	    /// department parser, and the record number is copied into nGroupNo.
	    /// </summary>
	    public static IData Interprete4Upload_group(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
	    {
		    Report_group clRtnData = new Report_group();

		    byte[] arrBuff = null;
		    string strPacket = "";
		    string strScaleVer = "";

		    // check parameter !!
		    nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect );
            if (nResult != IRecordNetwork.PASS)
			    return clRtnData;

		    byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                strScaleVer = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                strScaleVer = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }
		    int nExistCountNo = 0;
		    int nAmountCount = 0;
		    int nAmount = 0;
		    int nWeightCount = 0;

            string strScaleNation = VERSION.GetNation(strScaleVer);
            int nScaleDataVer = VERSION.GetIntDataVer(strScaleVer);
            int nScaleMainVer = VERSION.GetIntMainVer(strScaleVer);

		    // interpretation for codes !!!

		    int nLoop = 0;
		    int nExitLoop = 0;
		    bool bIncludeChild = false;

            // Same first-byte gate: only CMD_RESPONSE replies are walked.
            if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_RESPONSE)
		    {
			    while(nLoop < nRecvCurSize)
			    {
				    nLoop ++;
                    if (nExitLoop == 0)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_FORMAT)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 1)
                        {
                            clRtnData.nPeriodType = Convert.ToUInt16(strPacket.Substring(0, 2), 16);
                        }
                    }
                    if (nExitLoop == 1)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 2)
                        {
                            // Stored as LastUploadNo; a group sweep stops once this number reaches
                            // 99.
                            clRtnData.nNo = Convert.ToInt32(strPacket, 16);
                            clRtnData.nGroupNo = (ushort)clRtnData.nNo;
                            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
                            {
                                ((Client)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
                            {
                                ((Port)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                        }
                    }
                    if (nExitLoop == 2)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 3)
                        {
                            Convert.ToUInt16(strPacket, 16);
                        }
                    }
                    // Steps over CHAR_CTRL so the tags are read from the next byte.
                    if (nExitLoop == 3 && arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                    {
                        strPacket = "";
                        nLoop++;
                        nExitLoop++;
                    }
                    if (nExitLoop == 4)
                    {
                        // Example: M=C,1F4. gives count 12 and amount 500. The handler stops on
                        // the dot, which the loop increment skips.
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_M && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            GetLengthOfValueByComma(nLoop, arrRecvBuffer, out nAmountCount, out nAmount);
                            nWeightCount = nAmountCount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmountCount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            nWeightCount = nAmount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_W && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Eight hex digits of group weight; values of 80000000 and above read
                            // as negative.
                            nLoop += 2;
                            nWeightCount = 8;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmountWeight = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_Q && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Eight hex digits of group quantity.
                            nLoop += 2;
                            nWeightCount = 8;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmountQty = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_y && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Reset date: three two-digit hex bytes.
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_h && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                    }
			    }
                nCommState = IRecordNetwork.nUPLOAD_PER_TIME;
		    }
		    else 
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

            if (nExistCountNo == 1)
			    nCommState = -99;

            else if (nExistCountNo == 2)
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

		    nResult = IRecordNetwork.PASS;
		    return clRtnData;
	    }

        /// <summary>
        /// Parses an hourly-total reply into a Report_hourly with the department parser's layout.
        /// The record number becomes nHour, and a next-number sweep stops once it reaches 23.
        /// </summary>
        public static IData Interprete4Upload_hourly(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
	    {
		    Report_hourly clRtnData = new Report_hourly();

		    byte[] arrBuff = null;
		    string strPacket = "";
		    string strScaleVer = "";

		    // check parameter !!
		    nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect );
            if (nResult != IRecordNetwork.PASS)
			    return clRtnData;

		    byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                strScaleVer = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                strScaleVer = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }
		    int nExistCountNo = 0;
		    int nAmountCount = 0;
		    int nAmount = 0;
		    int nWeightCount = 0;

            string strScaleNation = VERSION.GetNation(strScaleVer);
            int nScaleDataVer = VERSION.GetIntDataVer(strScaleVer);
            int nScaleMainVer = VERSION.GetIntMainVer(strScaleVer);

		    // process !!!

		    int nLoop = 0;
		    int nExitLoop = 0;
		    bool bIncludeChild = false;

            // Replies that do not start with CMD_RESPONSE end as nCANCEL_COMMAND.
            if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_RESPONSE)
		    {
			    while(nLoop < nRecvCurSize)
			    {
				    nLoop ++;
                    if (nExitLoop == 0)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_FORMAT)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 1)
                        {
                            clRtnData.nPeriodType = Convert.ToUInt16(strPacket.Substring(0, 2), 16);
                        }
                    }
                    if (nExitLoop == 1)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 2)
                        {
                            // Hex record number; e.g. 0D gives hour 13. nHour keeps its low 16
                            // bits.
                            clRtnData.nNo = Convert.ToInt32(strPacket, 16);
                            clRtnData.nHour = (ushort)clRtnData.nNo;
                            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
                            {
                                ((Client)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
                            {
                                ((Port)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                        }
                    }
                    if (nExitLoop == 2)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 3)
                        {
                            Convert.ToUInt16(strPacket, 16);
                        }
                    }
                    if (nExitLoop == 3 && arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                    {
                        strPacket = "";
                        nLoop++;
                        nExitLoop++;
                    }
                    if (nExitLoop == 4)
                    {
                        // Count and amount for the hour; e.g. M=2,64. gives 2 and 100.
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_M && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            GetLengthOfValueByComma(nLoop, arrRecvBuffer, out nAmountCount, out nAmount);
                            nWeightCount = nAmountCount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmountCount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                            nLoop += 1;
                            nWeightCount = nAmount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmount = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_W && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // Eight-digit hex weight for the hour, and below it the quantity in
                            // the same layout.
                            nLoop += 2;
                            nWeightCount = 8;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmountWeight = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_Q && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = 8;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.nAmountQty = Convert.ToInt32(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_y && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_h && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                    }
			    }
                nCommState = IRecordNetwork.nUPLOAD_PER_TIME;
		    }
		    else 
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

            if (nExistCountNo == 1)
			    nCommState = -99;

            else if (nExistCountNo == 2)
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

		    nResult = IRecordNetwork.PASS;
		    return clRtnData;
    	}

	    /// <summary>
	    /// Parses a tax-total reply into a Report_tax. The prefix matches the PLU parser, and the
	    /// record number goes into both nNo and nScaleID. The tagged fields are Y entries, one per
	    /// tax kind, plus the y= and h= reset stamps.
	    /// </summary>
	    public static IData Interprete4Upload_tax(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
	    {
		    Report_tax clRtnData = new Report_tax();

		    byte[] arrBuff = null;
		    string strPacket = "";
		    string strScaleVer = "";

		    // check parameter !!
		    nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect );
            if (nResult != IRecordNetwork.PASS)
			    return clRtnData;


		    byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                strScaleVer = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                strScaleVer = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }
		    int nExistCountNo = 0;
		    int nAmountCount = 0;
		    int nAmount = 0;
		    int nWeightCount = 0;

            string strScaleNation = VERSION.GetNation(strScaleVer);
            int nScaleDataVer = VERSION.GetIntDataVer(strScaleVer);
            int nScaleMainVer = VERSION.GetIntMainVer(strScaleVer);
            int nTaxKind = 0;

		    // interpretation for codes !!!

		    int nLoop = 0;
		    int nExitLoop = 0;
		    bool bIncludeChild = false;

            // Only CMD_RESPONSE replies are walked.
            if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_RESPONSE)
		    {
			    while(nLoop < nRecvCurSize)
			    {
				    nLoop ++;
                    if (nExitLoop == 0)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CMD_FORMAT)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 1)
                        {
                            clRtnData.nPeriodType = Convert.ToUInt16(strPacket.Substring(0, 2), 16);
                        }
                    }
                    if (nExitLoop == 1)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_COMMA)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 2)
                        {
                            // A tax sweep ends in ChangeStateForUploadAll once this number reaches
                            // 9.
                            clRtnData.nNo = Convert.ToInt32(strPacket, 16);
                            clRtnData.nScaleID = (ushort)clRtnData.nNo;
                            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
                            {
                                ((Client)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
                            {
                                ((Port)scaleConnect).LastUploadNo = clRtnData.nNo;
                            }
                        }
                    }
                    if (nExitLoop == 2)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_L)
                        {
                            bIncludeChild = true;
                            strPacket = "";
                            nLoop++;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                        {
                            bIncludeChild = false;
                            nExitLoop++;
                        }
                        if (bIncludeChild)
                            strPacket += Convert.ToChar(arrRecvBuffer[nLoop]).ToString();

                        if (nExitLoop == 3)
                        {
                            Convert.ToUInt16(strPacket, 16);
                        }
                    }
                    // Steps over CHAR_CTRL to the tagged fields.
                    if (nExitLoop == 3 && arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_CTRL)
                    {
                        strPacket = "";
                        nLoop++;
                        nExitLoop++;
                    }
                    if (nExitLoop == 4)
                    {
                        if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_Y && arrRecvBuffer[nLoop + 3] == IRecordNetwork.CHAR_EQUAL)
                        {
                            // A Y entry is Y, two hex digits for the tax kind, '=', one hex digit
                            // for the type, then the rate up to a comma and the price up to a dot,
                            // with no separator between type and rate. Example: Y02=1A,3E8. stores
                            // type 1, rate 10 and price 1000 at index 1.
                            nLoop++;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            nTaxKind = Convert.ToInt32(strPacket, 16);
                            // Kinds are 1-based. A kind of 0, or one beyond the length of any of
                            // the three arrays, is still read through so nLoop stays aligned, but
                            // nothing is stored.
                            bool bTaxKindInRange = nTaxKind >= 1 &&
                                nTaxKind <= clRtnData.arrTaxType.Length &&
                                nTaxKind <= clRtnData.arrTaxRate.Length &&
                                nTaxKind <= clRtnData.arrTaxPrice.Length;
                            // Skips the two kind digits and the '=' to reach the type digit.
                            nLoop += nWeightCount + 1;
                            nWeightCount = 1;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            if (bTaxKindInRange)
                                clRtnData.arrTaxType[nTaxKind - 1] = Convert.ToUInt16(strPacket, 16);
                            nLoop += nWeightCount;
                            // Measured from the first rate digit, directly after the type digit.
                            GetLengthOfValueByComma(nLoop, arrRecvBuffer, out nAmountCount, out nAmount);
                            nWeightCount = nAmountCount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            if (bTaxKindInRange)
                                clRtnData.arrTaxRate[nTaxKind - 1] = Convert.ToInt32(strPacket, 16);
                            // Skips the rate and its comma to reach the first price digit.
                            nLoop += nWeightCount + 1;
                            nWeightCount = nAmount;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            if (bTaxKindInRange)
                                clRtnData.arrTaxPrice[nTaxKind - 1] = Convert.ToInt32(strPacket, 16);
                            // Leaves nLoop on the dot, which the loop increment skips.
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_y && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetDate[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                        else if (arrRecvBuffer[nLoop] == IRecordNetwork.CHAR_h && arrRecvBuffer[nLoop + 1] == IRecordNetwork.CHAR_EQUAL)
                        {
                            nLoop += 2;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[0] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[1] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                            nWeightCount = 2;
                            arrBuff = new byte[nWeightCount];
                            Buffer.BlockCopy(arrRecvBuffer, nLoop, arrBuff, 0, nWeightCount);
                            strPacket = Language.GetStringOfBuffer(arrBuff);
                            clRtnData.arrResetTime[2] = Convert.ToByte(strPacket, 16);
                            nLoop += nWeightCount;
                        }
                    }
			    }

                nCommState = IRecordNetwork.nUPLOAD_PER_TIME;
		    }
		    else 
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

            if (nExistCountNo == 1)
			    nCommState = -99;

            else if (nExistCountNo == 2)
			    nCommState = IRecordNetwork.nCANCEL_COMMAND;

		    nResult = IRecordNetwork.PASS;
		    return clRtnData;
	    }

	    /// <summary>
	    /// Decodes the scale's reply to a delete command into a Report_delete and sets nCommState
	    /// from it. Like the upload parsers, it reads the connection's accumulated buffer, and only
	    /// after CheckRecvPacket has found a terminator after CHAR_CTRL.
	    /// </summary>
	    public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
	    {
		    Report_delete clRtnData = new Report_delete();

		    // check parameter !!
		    nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect );
            // An incomplete reply returns the empty record with nCommState unchanged.
            if (nResult != IRecordNetwork.PASS)
			    return clRtnData;

		    // process !!!
            byte[] arrRecvBuffer = null;
            int nRecvCurSize = 0;
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

		    // With no received data, the command is cancelled.
		    if(arrRecvBuffer == null || nRecvCurSize == 0)
		    {
                nCommState = IRecordNetwork.nCANCEL_COMMAND;
			    return clRtnData;
		    }

		    int nLoop = 0;
            byte[] arrBuff;
            int nCommTestCode = 0;
		    string strCode = "";
            // Collects the reply text from the position RecvHandler.GetStartPosition returns up
            // to, but not including, the next CHAR_LF.
            for (int i = 0, nResultCmd = RecvHandler.GetStartPosition(arrRecvBuffer, nRecvCurSize); arrRecvBuffer[nResultCmd + i] != IRecordNetwork.CHAR_LF && nResultCmd + i < nRecvCurSize; i++)
		    {
                strCode += ((char)arrRecvBuffer[nResultCmd + i]).ToString();
		    }

		    int nRecvDataPos = RecvHandler.GetDataPosition(arrRecvBuffer, nRecvCurSize);
            // If the data position lies past the received bytes, neither strName nor nCommState is
            // set.
            if (nRecvDataPos < nRecvCurSize)
		    {
                // A data byte other than CHAR_E means success: the reply text is kept in strName
                // and the state becomes 1.
                if (arrRecvBuffer[nRecvDataPos] != IRecordNetwork.CHAR_E)
			    {
				    clRtnData.strName = strCode;
                    nCommState = 1;
			    }
			    else
			    {
                    // The two hex digits after CHAR_E become the state; e.g. E05 gives 5.
                    nRecvDataPos += 1;
                    nLoop = 2;
                    arrBuff = new byte[nLoop];
                    Buffer.BlockCopy(arrRecvBuffer, nRecvDataPos, arrBuff, 0, nLoop);
                    nCommTestCode = Convert.ToInt32(Language.GetStringOfBuffer(arrBuff), 16);

				    if(nCommTestCode == 0x82)				// result '2 = scale load
					    nCommState = -82;
				    else
					    nCommState = nCommTestCode;
			    }
			    nResult = IRecordNetwork.PASS;
		    }
		    return clRtnData;
	    }

	    /// <summary>
	    /// Appends a new piece to the connection's receive buffer and returns PASS only when the
	    /// accumulated bytes form a whole reply. The connection's m_arrRecvBuffer, m_nRecvCurSize
	    /// and m_nRecvExpectSize carry a partial reply between calls. Every rejection clears the
	    /// buffer and both counters, so the next piece starts a new reply. Returns
	    /// ERROR_RCODE_CANCEL while more bytes are needed or a piece cannot be stored, and 0 when
	    /// the first byte cannot start a reply.
	    /// </summary>
	    private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect )
	    {
		    int nResult = IRecordNetwork.ERROR_RCODE_CANCEL;

            int nRecvCurSize = 0;
            int nRecvExpectSize = 0;
            int nWorkType = 0;
            byte[] arrRecvBuffer = null;
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Client)scaleConnect).WorkType;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                nRecvExpectSize = ((Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Port)scaleConnect).WorkType;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            // A piece must fit both its own array and the space left after the bytes already held.
            // For example, a 512-byte buffer holding 500 bytes rejects a 20-byte piece, drops the
            // partial reply and returns ERROR_RCODE_CANCEL.
            if (nRecvSize > 0)
            {
                int nAppendStart = nRecvCurSize > 0 ? nRecvCurSize : 0;
                if (btRecvBuffer == null || arrRecvBuffer == null ||
                    nRecvSize > btRecvBuffer.Length ||
                    nRecvSize > arrRecvBuffer.Length - nAppendStart)
                {
                    // The buffer is cleared only if there is one; the counters are reset in either
                    // case.
                    if (arrRecvBuffer != null)
                        Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                    if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
                    {
                        ((Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
                    {
                        ((Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return nResult;
                }
            }

		    // A non-empty buffer means a reply is in progress, so the piece is appended after it.
		    // A piece of size 0 or less returns ERROR_RCODE_CANCEL with nothing changed.
		    if(nRecvCurSize > 0 && nRecvSize > 0)
		    {
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nRecvCurSize, nRecvSize);
			    nRecvCurSize += nRecvSize;
		    }
		    else if(nRecvSize > 0)
		    {
                // A new reply clears the whole buffer first. This way the comma and dot searches,
                // which scan to the end of the array, cannot meet delimiters left from an earlier
                // reply.
                Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length );
                Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
			    nRecvCurSize = nRecvSize;
		    }
		    else
			    return nResult;

            // The new size is stored before the completeness checks, so a partial reply survives
            // until the next call.
            if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
            {
                ((Client)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
            {
                ((Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }

            string strTestMsg;
            // Upload replies are judged complete by length. All other work types, such as the
            // delete ones, are judged by a terminator after CHAR_CTRL.
            if (nWorkType == IRecordNetwork.TYPE_UPLOAD_BY_TIME || nWorkType == IRecordNetwork.TYPE_UPLOAD_ONE || nWorkType == IRecordNetwork.TYPE_UPLOAD_BY_NEXT_NO)
            {
                // A first byte other than CMD_RESPONSE or CMD_RESULT cannot start a reply, so the
                // bytes are dropped. Since any later piece then starts a fresh reply, a reply is
                // only recognised when one piece begins with its first byte.
                if ((arrRecvBuffer[0] != IRecordNetwork.CMD_RESPONSE) && (arrRecvBuffer[0] != IRecordNetwork.CMD_RESULT))
                {
                    Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);

                    if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
                    {
                        ((Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
                    {
                        ((Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return 0;
                }
                strTestMsg = string.Format("expectsize:{0}  cursize:{1}", nRecvExpectSize, nRecvCurSize);
                // Once at least 21 bytes are in and no length is known, the four hex digits at
                // offset 16 give a length, to which 22 is added. For example, 0040 there gives 64
                // + 22 = 86, so PASS waits for 86 bytes. The total is kept on the connection, so
                // later pieces skip this step.
                if (nRecvExpectSize == 0 &&					// report
                    nRecvCurSize >= 21)
                {
                    byte[] arrBuff = new byte[4];
                    Buffer.BlockCopy(arrRecvBuffer, 16, arrBuff, 0, 4);
                    nRecvExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(arrBuff), 16);
                    nRecvExpectSize += 22;
                    if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
                    {
                        ((Client)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                    }
                    else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
                    {
                        ((Port)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
                    }
                }

                // More bytes than expected are accepted. With fewer than 21 bytes so far, the
                // expected size is still 0 and the check cannot pass.
                if (nRecvCurSize >= nRecvExpectSize &&
                    nRecvExpectSize > 0)
                {
                    nResult = IRecordNetwork.PASS;
                }
            }
            else
            {
                strTestMsg = string.Format("check count:{0}", nRecvCurSize);
                if (nRecvCurSize > 0)
                {
                    // For the other work types, the reply must start with CHAR_CARET, CHAR_C or
                    // CHAR_R; otherwise the buffer and counters are reset.
                    if ((arrRecvBuffer[0] != IRecordNetwork.CHAR_CARET) && (arrRecvBuffer[0] != IRecordNetwork.CHAR_C) && (arrRecvBuffer[0] != IRecordNetwork.CHAR_R))
                    {
                        if (scaleConnect.GetKind() == IConnect.KIND_NETWORK)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == IConnect.KIND_SERIAL)
                        {
                            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length );
                            ((Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }
                    // Finds the first CHAR_CTRL and scans the letters and digits after it; the
                    // reply passes when a byte outside 0-9, a-z and A-Z follows them. For example,
                    // CHAR_CTRL then 3F is still incomplete, while CHAR_CTRL, 3F and a line feed
                    // pass. Without any CHAR_CTRL yet, the result stays ERROR_RCODE_CANCEL.
                    for(int iChecksum = 0;iChecksum < nRecvCurSize;iChecksum++)
                    {
                        if(arrRecvBuffer[iChecksum] == IRecordNetwork.CHAR_CTRL)
                        {
                            iChecksum++;
                            // Check CHECKSUM only to !!!
                            for( ; iChecksum < nRecvCurSize; iChecksum++ )
                            {
                                if( ((char)arrRecvBuffer[iChecksum] < '0' || (char)arrRecvBuffer[iChecksum] > '9') &&
                                    ((char)arrRecvBuffer[iChecksum] < 'a' || (char)arrRecvBuffer[iChecksum] > 'z') &&
                                    ((char)arrRecvBuffer[iChecksum] < 'A' || (char)arrRecvBuffer[iChecksum] > 'Z'))
                                {
                                    nResult = IRecordNetwork.PASS;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }

		    return nResult;
	    }

		// return length : value : right +1 ; 
	    private static void GetLengthOfValueByComma(int nOffset, byte[] btRecvBuffer, out int nLeftLength, out int nRightLength )
	    {
            // Measures the two parts of a count,amount value starting at nOffset. nLeftLength is
            // the distance to the first CHAR_COMMA, and nRightLength is the number of bytes
            // between that comma and the next CHAR_DOT; e.g. at 3,1F4. it gives 1 and 3. Both stay
            // 0 when no comma follows or nOffset lies outside the array, and nRightLength stays 0
            // when no dot follows the comma.
            int nDelimiter = 0;
            int nDot = 0;
            int nSubLength = 0;

            nLeftLength = 0;
            nRightLength = 0;

            if (nOffset >= 0 && btRecvBuffer.Length >= nOffset)
            {
                nSubLength = btRecvBuffer.Length - nOffset;
                if (btRecvBuffer.Length == nOffset + nSubLength)
                {
                    // The search covers every byte from nOffset to the end of the array, not just
                    // up to the received size.
                    nDelimiter = Array.IndexOf<byte>(btRecvBuffer, IRecordNetwork.CHAR_COMMA, nOffset, nSubLength);
                    if (nDelimiter < 0)
                        return;
                    nLeftLength = nDelimiter - nOffset;
                    // Moves nOffset onto the comma, so the dot search starts there.
                    nOffset += (nDelimiter - nOffset);

                    nSubLength = btRecvBuffer.Length - nOffset;
                    if (btRecvBuffer.Length == nOffset + nSubLength)
                    {
                        nDot = Array.IndexOf<byte>(btRecvBuffer, IRecordNetwork.CHAR_DOT, nOffset, nSubLength);
                        if (nDot > nDelimiter)
                            nRightLength = nDot - nDelimiter - 1;
                    }
                }
            }
	    }
		
	    /// <summary>
	    /// Returns the distance from nOffset to the next CHAR_DOT, which is the length of a
	    /// dot-ended value; e.g. at 1F4. it returns 3. It returns 0 when no dot follows, when the
	    /// dot sits at nOffset, or when nOffset is past the end of the array.
	    /// </summary>
	    private static int GetLengthOfValueByDot(int nOffset, byte[] btRecvBuffer)
	    {
            int nDot = 0;
            int nSubLength = 0;

            if (nOffset >= 0 && btRecvBuffer.Length >= nOffset)
            {
                nSubLength = btRecvBuffer.Length - nOffset;
                if (btRecvBuffer.Length == nOffset + nSubLength)
                {
                    // IndexOf returns -1 when there is no dot, which makes the difference
                    // negative; it is then clamped to 0.
                    nDot = Array.IndexOf<byte>(btRecvBuffer, IRecordNetwork.CHAR_DOT, nOffset, nSubLength) - nOffset;
                    if (nDot < 0)
                        nDot = 0;
                }
            }
            return nDot;
	    }
    }
}
