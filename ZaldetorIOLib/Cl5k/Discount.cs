/*
 * Builds the text frames that write, read and delete discount records on a scale, and turns the
 * scale's replies into Discount objects and communication-state codes. MakePacket and RecvPacket
 * are the entry points. Each reads the WorkType held on the connection, which is either an
 * Ethernet client or a serial port, and hands off to the matching builder or interpreter. Every
 * interpreter first passes the incoming chunk to CheckRecvPacket, which appends it to the
 * connection's receive buffer and reports a frame only once it is complete; parsing then reads
 * that accumulated buffer. State that must survive between calls lives on the connection: the
 * receive buffer, its current and expected sizes, and LastUploadNo, which Interprete4Upload writes
 * and SetNextUploadNo reads to step through records one request at a time.
 */
using Zaldetor;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using System;

namespace Cl5k
{
    /// <summary>
    /// The class keeps no fields of its own. Every value that links a request to its reply is
    /// reached by casting the IConnect to Zaldetor.Ethernet.Client or Zaldetor.Serial.Port
    /// according to GetKind, and both branches read members of the same names. For a connection of
    /// any other kind, the locals read from it keep their initial values.
    /// </summary>
    public static class Discount
    {
        /*
        *   frame type        pc -> scale       scale -> pc
        *   1. download frame    1000             1000
        *   2. upload frame      2000             2000
        *   3. upload one frame  2001             2001
        *   4. upload next frame 2002             2002
        *   5. delete one frame  5000             5000
        *   6. deletel all frame 5001             5001
        */
        #region Operator makepacket and recvpacket

        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            // Stays null when the work type matches none of the branches below; nResult is then
            // left as the caller passed it.
            byte[] btSendBuffer = null;

            int nWorkType = 0;

            // The work type is read from the connection, not passed in, so the caller must set
            // WorkType on the connection before calling; for any other connection kind it stays 0.
            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER)
            {
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM)
            {
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
            }

            // Upload-one and next-one requests differ from upload-all only in how sendData is
            // prepared, which is why next-one also ends in Make4Upload.
            if (nWorkType == ZaldetorDefine.TCP_STATE_RECV_ALL_DATA)
            {
                btSendBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
            }
            else if (nWorkType == ZaldetorDefine.TCP_STATE_SEND_ALL_DATA_MULTIPLE)
            {
                btSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
            }
            else if (nWorkType == ZaldetorDefine.TCP_STATE_SEND_ONE_DATA_MULTIPLE)
            {
                btSendBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
            }
            else if (nWorkType == ZaldetorDefine.TCP_STATE_SEND_NEXT_ONE_DATA_MULTIPLE)
            {
                // SetNextUploadNo must run before Make4Upload because it rewrites the sub data and
                // nNo that the builder reads. On successive calls the requested number becomes 1,
                // then LastUploadNo + 1, so each request follows the record parsed from the
                // previous reply.
                SetNextUploadNo(scaleConnect, ref sendData);
                btSendBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
            }
            else if (nWorkType == ZaldetorDefine.TCP_STATE_DEL_ONE_DATA)
            {
                btSendBuffer = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
            }
            else if (nWorkType == ZaldetorDefine.TCP_STATE_DEL_ALL_DATA)
            {
                btSendBuffer = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
            }
            // The buffer is ready to send as is: either a complete write frame with its checksum,
            // or a request line ended by a line feed.
            return btSendBuffer;
        }

        /// <summary>
        /// Hands a received chunk to the interpreter for the connection's current work type.
        /// scaleConnect is passed by ref because the interpreters update its receive-buffer size
        /// fields. Returns null when no branch matches, leaving nResult and nCommState as they
        /// were.
        /// </summary>
        public static GaltaVia.Data.IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.IData recvData = null;

            int nWorkType = 0;

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
            }

            // Write replies carry only a status code, so Interprete4Download returns an empty
            // Discount and reports through nCommState.
            if (nWorkType == ZaldetorDefine.TCP_STATE_RECV_ALL_DATA) {
                recvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            }
            else if (nWorkType == ZaldetorDefine.TCP_STATE_SEND_ALL_DATA_MULTIPLE || nWorkType == ZaldetorDefine.TCP_STATE_SEND_ONE_DATA_MULTIPLE) {
                recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            }
            else if (nWorkType == ZaldetorDefine.TCP_STATE_SEND_NEXT_ONE_DATA_MULTIPLE) {
                recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                // Only next-one mode remaps the parsed state, after parsing; upload-all and
                // upload-one keep the state Interprete4Upload produced.
                nCommState = ChangeStateForUploadAll(nCommState);
            }
            else if (nWorkType == ZaldetorDefine.TCP_STATE_DEL_ONE_DATA) {
                recvData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            }
            else if (nWorkType == ZaldetorDefine.TCP_STATE_DEL_ALL_DATA) {
                recvData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            }
            // Null when the work type is not one of the handled values; otherwise a Discount,
            // possibly empty, whose meaning depends on nCommState.
            return recvData;
        }

        /// <summary>
        /// Prepares sendData for the next read in next-one mode. LastUploadNo is the record number
        /// Interprete4Upload took from the last W reply. While it is 0 the sub data is left alone
        /// and nNo becomes 1. Once it is positive, each call moves the sub data one step along 000,
        /// 001, 002, TABLE_SORT, leaves any other sub data unchanged, and sets nNo to LastUploadNo
        /// + 1. Example: a last reply for record 5 gives nNo 6. Of the requests Make4Upload builds,
        /// only TABLE and TABLE_END put nNo into the frame.
        /// </summary>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nLastUploadNo = 0;

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                nLastUploadNo = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                nLastUploadNo = ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo;
            }

            // The sub data advances on every call once a record has been seen, not only when a
            // section ends, so the number of calls decides how far along the sequence the request
            // moves.
            if (nLastUploadNo > 0) {
                // The explicit cast requires sendData to be a GaltaVia.Data.Structure.Discount;
                // any other IData type throws InvalidCastException here.
                switch (((GaltaVia.Data.Structure.Discount)sendData).GetSubData()) {
                    case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_000:
                        ((GaltaVia.Data.Structure.Discount)sendData).SetSubData(ZaldetorDefine.DATA_SUB_NO_DISCOUNT_001);
                        break;
                    case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_001:
                        ((GaltaVia.Data.Structure.Discount)sendData).SetSubData(ZaldetorDefine.DATA_SUB_NO_DISCOUNT_002);
                        break;
                    case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_002:
                        ((GaltaVia.Data.Structure.Discount)sendData).SetSubData(ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE_SORT);
                        break;
                }
            }
            ((GaltaVia.Data.Structure.Discount)sendData).nNo = (uint)nLastUploadNo + 1;
        }

        /// <summary>
        /// Remaps the state Interprete4Upload produced for next-one mode. STATE_OK becomes -101.
        /// -99, which that parser sets for reply codes 153 and 149, becomes STATE_OK. Every other
        /// value passes through unchanged, including the 9 set after a sub data 002 reply and the
        /// -82 set for code 130.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int nState = nCommState;
            if(nCommState == ZaldetorDefine.STATE_OK) {
                nState = -101;
            }
            else if(nCommState == -99) {
                nState = ZaldetorDefine.STATE_OK;
            }

            return nState;
        }

        #endregion

        #region Operator ProtocolSetting

        /// <summary>
        /// Members are numbered from 1, so the default value 0 of an unassigned variable of this
        /// type matches no member.
        /// </summary>
        public enum PluType
        {
            Weight = 1,
            Count = 2,
            Pcs = 3,
        }

        /// <summary>
        /// Maps a (PLU type, discount type) pair to the code Make4Download writes into the c=
        /// field. It scans all of DiscountDefine.mapDiscTypeInfo without stopping early, so when
        /// several entries match, the last one wins. It returns 0 when nothing matches, which is
        /// then sent as c=0000.
        /// </summary>
        private static int Get5xCodeFormDiscType(ushort nPluType, ushort nDiscType)
        {
            int nCode = 0;

            foreach (DiscountDefine.DiscTypeInfo info in DiscountDefine.mapDiscTypeInfo)
            {
                if (info.DiscType == nDiscType && info.PluType == nPluType)
                {
                    nCode = info.CL5xCode;
                }
            }

            return nCode;
        }

        /// <summary>
        /// Reverse lookup of Get5xCodeFormDiscType keyed on the code alone. If several entries
        /// share a code, the discount type of the last one is returned. The PLU type is not
        /// recovered, so Interprete4Upload never sets nPluType. Returns 0 for an unknown code.
        /// </summary>
        private static int GetDiscTypeForm5xCode(ushort n5xCode)
        {
            int nCode = 0;

            foreach (DiscountDefine.DiscTypeInfo info in DiscountDefine.mapDiscTypeInfo)
            {
                if (info.CL5xCode == n5xCode)
                {
                    nCode = info.DiscType;
                }
            }

            return nCode;
        }

        #endregion

        /// <summary>
        /// Builds a write frame in three parts: a header naming table, record and body length; the
        /// body of field text; and one BCC byte computed over that body. It returns null with
        /// RESULT_ERROR_NULL_DATA when nNo is below 1 or any of the four date and time arrays is
        /// null, because the h to k fields index all four.
        /// </summary>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btPacketHeader = null;
            byte[] btSendBuffer = null;

            // The body is assembled here first, at the running offset nPacketDataSize, because the
            // header's length field can only be formatted once the total body size is known.
            byte[] btPacketData = new byte[4096];
            string strSendHeader = "";
            string strSendData = "";
            string strVersion = "";

            int nState = 0;
            int nPacketHeaderSize = 0;
            int nPacketDataSize = 0;

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                string strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                string strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            string strFwVer = Zaldetor.VERSION.GetStrFwVer(strVersion);

            // As in SetNextUploadNo, the cast throws InvalidCastException for any other IData
            // type.
            GaltaVia.Data.Structure.Discount data = (GaltaVia.Data.Structure.Discount)sendData;

            if (data.nNo < 1 || data.arrStartDate == null || data.arrStartTime == null || data.arrEndDate == null || data.arrEndTime == null)
            {
                nResult = ZaldetorDefine.RESULT_ERROR_NULL_DATA;
                return btSendBuffer;
            }

            // TABLE, TABLE_END and the three numbered sub data share one field layout, a= through
            // l=, and all but TABLE add m=. The sort sub data writes only U=. Dept, PLU and target
            // sub data write no fields and no header text, so their frame holds only the byte
            // GetBcc returns for an empty range.
            switch (data.GetSubData())
            {
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE:
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE_END:
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_000:
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_001:
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_002:
                    {
                        //Department field
                        strSendData = string.Format("a={0:X2}.", data.nDeptNo);
                        // Each field is formatted as letter, '=', hex digits and '.', converted to
                        // bytes in the chosen code page, and appended; the offset grows by the
                        // byte count. Example: department 1 gives "a=01.", five bytes. The X
                        // widths are minimums, so a larger value writes more digits, and the
                        // length in the header grows with it.
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //PLU Number field
                        strSendData = string.Format("b={0:X6}.", data.nPluNo);
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //Discount type field
                        strSendData = string.Format("c={0:X4}.", Get5xCodeFormDiscType(data.nPluType, data.nDiscountType));
                        // The value sent is the table code for the PLU type and discount type
                        // pair, not nDiscountType itself, so a pair missing from the table is sent
                        // as 0.
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //Target quantity field
                        strSendData = string.Format("d={0:X3}.", data.nTarget1);
                        // d to g use at least three hex digits; Interprete4Upload reads each of
                        // them up to its '.' rather than by width, so longer values still parse
                        // back.
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //Discount Target quantity field
                        strSendData = string.Format("e={0:X3}.", data.nTarget2);
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //Discount value1 field
                        strSendData = string.Format("f={0:X3}.", data.nValue1);
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //Discount value2 field
                        strSendData = string.Format("g={0:X3}.", data.nValue2);
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //Start date field
                        strSendData = string.Format("h={0:X2}{1:X2}{2:X2}.", data.arrStartDate[0], data.arrStartDate[1], data.arrStartDate[2]);
                        // Each date and time is three bytes written as six hex digits, two per
                        // byte. Example: bytes 10, 2 and 3 give "h=0A0203.". Interprete4Upload
                        // reads exactly two digits per byte, so each element must be below 256,
                        // which a byte always is.
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //Start time field
                        strSendData = string.Format("i={0:X2}{1:X2}{2:X2}.", data.arrStartTime[0], data.arrStartTime[1], data.arrStartTime[2]);
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //End date field
                        strSendData = string.Format("j={0:X2}{1:X2}{2:X2}.", data.arrEndDate[0], data.arrEndDate[1], data.arrEndDate[2]);
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //End time field
                        strSendData = string.Format("k={0:X2}{1:X2}{2:X2}.", data.arrEndTime[0], data.arrEndTime[1], data.arrEndTime[2]);
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //Weeks field
                        byte bytWeek;
                        // The day flags are packed with day 0 in the highest bit. Each flag is
                        // ORed into bit 0 and the byte is then shifted left, so after seven passes
                        // day 0 is in bit 7, day 6 in bit 1, and bit 0 is always clear. Example:
                        // all seven set gives 0xFE, sent as "l=FE."; only day 0 set gives 0x80.
                        // arrWeek must hold at least seven elements.
                        bytWeek = 0x00;
                        for (int i = 0; i < 7; i++)
                        {
                            if (data.arrWeek[i] == true)
                            {
                                bytWeek |= 0x01;
                            }
                            // The shift comes after the OR on every pass, including the last,
                            // which is what leaves bit 0 clear and puts day 6 in bit 1 rather than
                            // bit 0.
                            bytWeek = (byte)(bytWeek << 1);
                        }
                        strSendData = string.Format("l={0:X2}.", bytWeek);
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;

                        //FSP field
                        if (data.GetSubData() != ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE)
                        {
                            // Written as "m=01." or "m=00."; the reader parses these two digits as
                            // decimal.
                            if (data.blFSP == true)
                            {
                                strSendData = string.Format("m={0:X2}.", 1);
                            }
                            else
                            {
                                strSendData = string.Format("m={0:X2}.", 0);
                            }
                            btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                            Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                            nPacketDataSize += btSendBuffer.Length;
                        }
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE_SORT:
                    {
                        //Priority field
                        strSendData = string.Format("U={0:X2}.", data.nPriority);
                        btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendData, nLanguage);
                        Buffer.BlockCopy(btSendBuffer, 0, btPacketData, nPacketDataSize, btSendBuffer.Length);
                        nPacketDataSize += btSendBuffer.Length;
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DEPT:
                    {
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_PLU:
                    {
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TARGET_ARTICLE:
                    {
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TARGET_BILL:
                    {
                        break;
                    }
            }

            // The header's length counts the body only, taken before the BCC byte is added.
            // Example: a TABLE record whose values fit their minimum widths gives 86 body bytes (a
            // 5, b 9, c 7, d to g 6 each, h to k 9 each, l 5). The header then reads L056, and 87
            // bytes follow it. Any other record sub data adds five bytes for m=, giving L05B.
            nPacketHeaderSize = nPacketDataSize;
            // The BCC covers body bytes 0 up to the body length and is stored just after them, so
            // it is not included in its own range.
            btPacketData[nPacketDataSize] = Zaldetor.CHECKSUM.GetBcc(btPacketData, 0, nPacketHeaderSize);
            nPacketDataSize++;

            // The header names table 09 with the record number in at least two hex digits and a
            // section code: ,00 for TABLE and TABLE_END, ,01 to ,03 for 000 to 002. Sort uses the
            // fixed table 45, record 08, with no record number. Example: record 3, TABLE:
            // "W09F03,00L056:".
            switch (data.GetSubData())
            {
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE:
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE_END:
                    {
                        strSendHeader = string.Format("W09F{0:X2},00L{1:X3}:", data.nNo, nPacketHeaderSize);
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_000:
                    {
                        strSendHeader = string.Format("W09F{0:X2},01L{1:X3}:", data.nNo, nPacketHeaderSize);
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_001:
                    {
                        strSendHeader = string.Format("W09F{0:X2},02L{1:X3}:", data.nNo, nPacketHeaderSize);
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_002:
                    {
                        strSendHeader = string.Format("W09F{0:X2},03L{1:X3}:", data.nNo, nPacketHeaderSize);
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE_SORT:
                    {
                        strSendHeader = string.Format("W45F08,00L{0:X3}:", nPacketHeaderSize);
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DEPT:
                    {
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_PLU:
                    {
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TARGET_ARTICLE:
                    {
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TARGET_BILL:
                    {
                        break;
                    }
            }

            // From here on, nPacketHeaderSize is reused as the body length including the BCC, and
            // nPacketDataSize restarts at 0 as the write offset into the final frame.
            nPacketHeaderSize = nPacketDataSize;

            nPacketDataSize = 0;

            btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendHeader, nLanguage);
            if (btPacketHeader == null)
            {
                // Sized exactly for the header bytes plus the body and BCC, so the frame carries
                // no trailing padding from the 4096-byte work buffer.
                btPacketHeader = new byte[nPacketHeaderSize + btSendBuffer.Length];
            }
            Buffer.BlockCopy(btSendBuffer, 0, btPacketHeader, nPacketDataSize, btSendBuffer.Length);
            nPacketDataSize += btSendBuffer.Length;

            // Copies only the body and BCC bytes from the work buffer; the rest of the 4096 bytes
            // is never sent.
            Buffer.BlockCopy(btPacketData, 0, btPacketHeader, nPacketDataSize, nPacketHeaderSize);
            nPacketDataSize += nPacketHeaderSize;

            // Set without checking the sub data, so the dept, PLU and target cases also come back
            // as RESULT_OK.
            nResult = ZaldetorDefine.RESULT_OK;

            return btPacketHeader;
        }

        /// <summary>
        /// Builds a read request: a header string followed by a line feed (0x0A), with no body and
        /// no checksum. It needs nNo of at least 1 even for sub data whose request does not include
        /// it, and otherwise returns null with RESULT_ERROR_NULL_DATA.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;
            byte[] btPacketHeader = null;

            string strSendHeader = "";
            string strVersion = "";

            int nState = 0;
            int nPacketHeaderSize = 0;

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER)
            {
                string strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM)
            {
                string strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }
            string strNation = Zaldetor.VERSION.GetNation(strVersion);
            int nDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);

            GaltaVia.Data.Structure.Discount sendData2 = (GaltaVia.Data.Structure.Discount)sendData;

            if (sendData2.nNo < 1)
            {
                nResult = ZaldetorDefine.RESULT_ERROR_NULL_DATA;
                return btSendBuffer;
            }

            // TABLE and TABLE_END request record nNo in at least four hex digits; for example, nNo
            // 5 gives "R10F0005,00". Sub data 000 to 002 always request record 1 with section
            // codes 01 to 03. Sort requests the fixed "R45F08,00".
            switch (sendData2.GetSubData())
            {
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE:
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE_END:
                    {
                        strSendHeader = string.Format("R10F{0:X4},00",
                            sendData2.nNo);
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_000:
                    {
                        strSendHeader = string.Format("R10F{0:X4},01",
                            1);
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_001:
                    {
                        strSendHeader = string.Format("R10F{0:X4},02",
                            1);
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_002:
                    {
                        strSendHeader = string.Format("R10F{0:X4},03",
                            1);
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE_SORT:
                    {
                        strSendHeader = string.Format("R45F08,00");
                        break;
                    }
                // Dept, PLU and target sub data leave the header empty, so the request built below
                // is only the line feed.
                case ZaldetorDefine.DATA_SUB_NO_DEPT:
                    {
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_PLU:
                    {
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TARGET_ARTICLE:
                    {
                        break;
                    }
                case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TARGET_BILL:
                    {
                        break;
                    }
            }

            int nPacketDataSize = 0;

            btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendHeader, nLanguage);
            // One byte longer than the header, to hold the line feed that ends the request.
            btPacketHeader = new byte[btSendBuffer.Length + 1];
            Buffer.BlockCopy(btSendBuffer, 0, btPacketHeader, nPacketDataSize, btSendBuffer.Length);
            btPacketHeader[btSendBuffer.Length] = 0x0A;

            if (btPacketHeader.Length != 0)
            {
                nResult = ZaldetorDefine.RESULT_OK;
            }
            else
            {
                nResult = 0;
            }
            return btPacketHeader;
        }

        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        /// <summary>
        /// Builds a delete command for one discount, keyed by department and PLU rather than by
        /// record number: "C41F09," then department in at least two hex digits and PLU in at least
        /// six, then a line feed. Example: department 1 and PLU 4660 (0x1234) give
        /// "C41F09,01001234". A department or PLU below 1 returns null with RESULT_ERROR_NULL_DATA.
        /// </summary>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;
            byte[] btPacketHeader = null;

            string strVersion = "";

            int nState = 0;
            int nPacketDataSize = 0;

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                string strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                string strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }
            string strNation = Zaldetor.VERSION.GetNation(strVersion);
            int nDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);

            GaltaVia.Data.Structure.Discount sendData2 = (GaltaVia.Data.Structure.Discount)sendData;

            if (sendData2.nDeptNo < 1 || sendData2.nPluNo < 1)
            {
                nResult = ZaldetorDefine.RESULT_ERROR_NULL_DATA;
                return btSendBuffer;
            }

            // The two keys are written back to back with no separator, so the scale side can only
            // split them at a fixed width; values wider than two or six digits shift the PLU
            // digits.
            string strSendHeader = string.Format("C41F09,{0:X2}{1:X6}",
                    sendData2.nDeptNo,
                    sendData2.nPluNo);

            btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendHeader, nLanguage);
            btPacketHeader = new byte[btSendBuffer.Length + 1];
            Buffer.BlockCopy(btSendBuffer, 0, btPacketHeader, nPacketDataSize, btSendBuffer.Length);
            btPacketHeader[btSendBuffer.Length] = 0x0A;

            if (btPacketHeader.Length != 0) {
                nResult = ZaldetorDefine.RESULT_OK;
            }
            else {
                nResult = 0;
            }
            return btPacketHeader;
        }

        /// <summary>
        /// Builds the fixed command C41A10 plus a line feed. sendData is not read, so no validation
        /// applies and nResult is always RESULT_OK.
        /// </summary>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btSendBuffer = null;
            byte[] btPacketHeader = null;

            string strVersion = "";

            int nState = 0;
            int nPacketDataSize = 0;

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                string strModel = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                string strModel = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }
            string strNation = Zaldetor.VERSION.GetNation(strVersion);
            int nDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            int nMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);
            
            string strSendHeader = string.Format("C41A10");

            btSendBuffer = GaltaVia.Language.GetBufferAsCodePage(strSendHeader, nLanguage);
            btPacketHeader = new byte[btSendBuffer.Length + 1];
            Buffer.BlockCopy(btSendBuffer, 0, btPacketHeader, nPacketDataSize, btSendBuffer.Length);
            btPacketHeader[btSendBuffer.Length] = 0x0A;

            if (btPacketHeader.Length != 0) {
                nResult = ZaldetorDefine.RESULT_OK;
            }
            else {
                nResult = 0;
            }
            return btPacketHeader;
        }

        /// <summary>
        /// Parses the reply to a write frame. It always returns an empty Discount; the outcome
        /// travels only in nCommState. A null or zero-size chunk sets -97 before anything is
        /// buffered. An incomplete frame returns early, with nResult holding CheckRecvPacket's
        /// value and nCommState left unchanged.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Discount recvData = new GaltaVia.Data.Structure.Discount();

            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                return recvData;
            }

            // Must run before any parsing: it appends this chunk to the connection's buffer, and
            // everything below reads that buffer and its size, not btNowBuffer.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ZaldetorDefine.RESULT_OK) {
                return recvData;
            }

            byte[] btRecvBuffer = null; ;
            int nRecvSize = 0;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                nRecvSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                nRecvSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            int bytelen = 0;
            byte[] bytebuf;
            int result = 0;

            // The byte at the position from RecvHandler.GetDataPosition is a status letter, and
            // the two characters after it are a hex reply code.
            int nDataPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (nDataPos < nRecvSize)
            {
                // 0x4F status. Example: code text "82" parses to 130 and maps to -82, and "99"
                // parses to 153 and maps to -89. A code equal to STATE_OK keeps that value, and
                // any other code is passed on as its positive number.
                if (btRecvBuffer[nDataPos] == 0x4F)
                {
                    nDataPos++;
                    bytelen = 2;
                    bytebuf = new byte[bytelen];
                    Array.Copy(btRecvBuffer, nDataPos, bytebuf, 0, bytelen);

                    Int32 test;
                    test = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(bytebuf), 16);
                    result = (int)test;

                    if (result == ZaldetorDefine.STATE_OK)
                    {
                        nCommState = ZaldetorDefine.STATE_OK;
                    }
                    else if (result == 130)
                    {
                        nCommState = -82;
                    }
                    else if (result == 153)
                    {
                        nCommState = -89;
                    }
                    else
                    {
                        nCommState = result;
                    }
                }
                else if(btRecvBuffer[nDataPos] == 0x45)
                {
                    nDataPos++;
                    bytelen = 2;
                    bytebuf = new byte[bytelen];
                    Array.Copy(btRecvBuffer, nDataPos, bytebuf, 0, bytelen);

                    Int32 test;
                    test = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(bytebuf), 16);
                    result = (int)test;

                    if (result == 151) {
                        nCommState = -97;
                    }
                    else if(result == 254)
                    {
                        nCommState = -254;
                    }
                    else {
                        nCommState = result;
                    }
                }
                else {
                    // Any other status byte is reported as -97, the same state as an empty chunk.
                    nCommState = -97;
                }
                // Reached only when the status position lies inside the data. Otherwise nCommState
                // is not set, and nResult keeps CheckRecvPacket's RESULT_OK.
                nResult = ZaldetorDefine.RESULT_OK;
            }

            return recvData;
        }

        /// <summary>
        /// Parses the reply to a read request into a new Discount. A W frame is walked byte by byte
        /// by a state machine in which nState counts the parts already read: 0 is the record
        /// number, 1 the length, and each state from 2 on is one field, in the order Make4Download
        /// writes them. An R frame carries an error code, and any other first byte sets -97.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Discount recvData = new GaltaVia.Data.Structure.Discount();

            byte[] bytebuf = null;

            string checkbuf = "";
            string strVersion = "";

            int bytelen = 0;
            int nState = 0;
            int nAddress = 0;
            int nTemp = 0;
            int nDataVer = 0;
            int nMainVer = 0;
            int result = 0;

            // As in the other interpreters, this must come first, because parsing reads the
            // connection's accumulated buffer and the size CheckRecvPacket stored.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ZaldetorDefine.RESULT_OK) {
                return recvData;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                nRecvSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                nRecvSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                strVersion = ((Zaldetor.Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nTotalSendingCount = 0;
            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                nTotalSendingCount = ((Zaldetor.Ethernet.Client)scaleConnect).CountOnMultiSend;
                // The layout is chosen by the sub data of the first entry in BackupSendData on the
                // connection, that is, the request being answered. It is copied onto recvData
                // below, so the caller can see which layout was parsed.
                nWorkType = ((GaltaVia.Data.Structure.Discount)((Zaldetor.Ethernet.Client)scaleConnect).BackupSendData.arrData[0]).GetSubData();
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                nTotalSendingCount = ((Zaldetor.Serial.Port)scaleConnect).CountOnMultiSend;
                nWorkType = ((GaltaVia.Data.Structure.Discount)((Zaldetor.Serial.Port)scaleConnect).BackupSendData.arrData[0]).GetSubData();
            }

            string strNation = Zaldetor.VERSION.GetNation(strVersion);
            nDataVer = Zaldetor.VERSION.GetIntDataVer(strVersion);
            nMainVer = Zaldetor.VERSION.GetIntMainVer(strVersion);
            
            int nNo = 0;

            recvData.SetSubData(nWorkType);
            // The date and time arrays are allocated here because the field parsers write into
            // them by index; arrWeek is indexed below without being allocated here.
            recvData.arrStartDate = new byte[3];
            recvData.arrStartTime = new byte[3];
            recvData.arrEndDate = new byte[3];
            recvData.arrEndTime = new byte[3];

            bool isWriteChar = false;
            // Parsing starts at index 0 of the accumulated buffer: 0x57 ('W') is a data reply and
            // 0x52 ('R') an error reply. For a data reply, nNo starts at 1 and is replaced once
            // the header number is read.
            if (btRecvBuffer[nAddress] == 0x57)
            {
                recvData.nNo = 1;
                // Each pass first advances nAddress, so byte 0 is not examined again. The state
                // blocks then test the new byte, and a block that matches may move nAddress
                // further within the same pass. Bytes that match nothing are skipped, so text
                // between fields is passed over until the expected letter appears.
                while (nAddress < nRecvSize)
                {
                    nAddress++;
                    if (nState == 0)
                    {
                        // State 0: the first 'A' or 'F' not directly followed by ',' starts the
                        // record number. The pointer steps past that letter, and characters are
                        // collected until ','. isWriteChar stops a hex digit A or F inside the
                        // number from restarting the collection. Example: "W10F0005,00" collects
                        // "0005", so nNo becomes 5.
                        if (isWriteChar == false &&
                            btRecvBuffer[nAddress + 1] != 0x2C &&
                            (btRecvBuffer[nAddress] == 0x41 ||
                             btRecvBuffer[nAddress] == 0x46))
                        {
                            isWriteChar = true;
                            checkbuf = "";
                            nAddress++;
                        }
                        else if (btRecvBuffer[nAddress] == 0x2C)
                        {
                            isWriteChar = false;
                            nState++;
                        }

                        if (isWriteChar == true)
                        {
                            checkbuf += Convert.ToChar(btRecvBuffer[nAddress]).ToString();
                        }

                        if (nState == 1)
                        {
                            // The parsed number is also stored as LastUploadNo on the connection;
                            // SetNextUploadNo reads it to form the next request in next-one mode.
                            recvData.nNo = Convert.ToUInt32(checkbuf, 16);
                            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                                ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo = (int)recvData.nNo;
                            }
                            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                                ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo = (int)recvData.nNo;
                            }
                        }
                    }
                    if (nState == 1)
                    {
                        // State 1: the text between 'L' and ':' is the body length. It is parsed
                        // into nTemp when ':' is reached; the field parsers below stop at '.' and
                        // the end of the data, not at this length.
                        if (btRecvBuffer[nAddress] == 0x4C)
                        {
                            isWriteChar = true;
                            checkbuf = "";
                            nAddress++;
                        }
                        else if (btRecvBuffer[nAddress] == 0x3A )
                        {
                            isWriteChar = false;
                            nState++;
                        }

                        if (isWriteChar == true)
                        {
                            checkbuf += Convert.ToChar(btRecvBuffer[nAddress]).ToString();
                        }
                        if (nState == 2)
                        {
                            nTemp = Convert.ToUInt16(checkbuf, 16);
                        }
                    }

                    // From state 2 on, the fields depend on the sub data of the request, taken
                    // from BackupSendData above.
                    switch (nWorkType)
                    {
                        case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE:
                        case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE_END:
                        case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_000:
                        case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_001:
                        case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_002:
                            {
                                if (nState == 2)
                                {
                                    // Skips the ':' that ended the length within the same pass, so
                                    // "a=" (0x61, 0x3D) can be tested at once.
                                    if (btRecvBuffer[nAddress] == 0x3A)
                                    {
                                        checkbuf = "";
                                        nAddress++;
                                    }
                                    // Fixed-width fields (a, h to k, l, m) read exactly their
                                    // digit count and leave nAddress on the '.' that follows; the
                                    // next pass's increment steps over it. Their widths must match
                                    // what Make4Download writes: two digits for department, three
                                    // pairs for each date and time, and two each for week and FSP.
                                    if (btRecvBuffer[nAddress] == 0x61 && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        nAddress += 2;
                                        bytelen = 2;
                                        bytebuf = new byte[bytelen];
                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.nDeptNo = Convert.ToUInt32(checkbuf, 16);

                                        nAddress += bytelen;
                                        nState++;
                                    }
                                }
                                if (nState == 3)
                                {
                                    // Variable fields b to g collect characters up to '.' or the
                                    // end of the data, then step past the '.' themselves, so the
                                    // next field's letter is tested in the same pass. Example:
                                    // "b=001234." gives PLU 4660.
                                    if (btRecvBuffer[nAddress] == 0x62 && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        bytelen = 0;
                                            nAddress += 2;
                                            checkbuf = "";
                                            while (nAddress < nRecvSize && btRecvBuffer[nAddress] != 0x2E)
                                            {
                                                if (bytelen == 0) {
                                                    checkbuf = string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                                }
                                                else {
                                                    checkbuf += string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                                }
                                                nAddress++;
                                                bytelen++;
                                            }
                                            recvData.nPluNo = Convert.ToUInt32(checkbuf, 16);
                                            nAddress++;
                                        nState++;
                                    }
                                }
                                if (nState == 4)
                                {
                                    if (btRecvBuffer[nAddress] == 0x63 && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        bytelen = 0;
                                        nAddress += 2;
                                        checkbuf = "";
                                        while (nAddress < nRecvSize && btRecvBuffer[nAddress] != 0x2E)
                                        {
                                            if (bytelen == 0) {
                                                checkbuf = string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                            }
                                            else {
                                                checkbuf += string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                            }
                                            nAddress++;
                                            bytelen++;
                                        }
                                        // The code is mapped back through GetDiscTypeForm5xCode,
                                        // so a code missing from the table becomes discount type
                                        // 0. More than four hex digits throws OverflowException in
                                        // Convert.ToUInt16.
                                        recvData.nDiscountType = Convert.ToUInt16(GetDiscTypeForm5xCode((Convert.ToUInt16(checkbuf,16))));
                                        nAddress++;
                                        nState++;
                                    }
                                }
                                if (nState == 5)
                                {
                                    if (btRecvBuffer[nAddress] == 0x64 && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        bytelen = 0;
                                        nAddress += 2;
                                        checkbuf = "";
                                        while (nAddress < nRecvSize && btRecvBuffer[nAddress] != 0x2E)
                                        {
                                            if (bytelen == 0) {
                                                checkbuf = string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                            }
                                            else {
                                                checkbuf += string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                            }
                                            nAddress++;
                                            bytelen++;
                                        }
                                        // Target values are parsed as 16-bit; "d=00A." gives 10,
                                        // and more than four hex digits throws OverflowException.
                                        recvData.nTarget1 = Convert.ToUInt16(checkbuf, 16);
                                        nAddress++;
                                        nState++;
                                    }
                                }
                                if (nState == 6)
                                {
                                    if (btRecvBuffer[nAddress] == 0x65 && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        bytelen = 0;
                                        nAddress += 2;
                                        checkbuf = "";
                                        while (nAddress < nRecvSize && btRecvBuffer[nAddress] != 0x2E)
                                        {
                                            if (bytelen == 0) {
                                                checkbuf = string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                            }
                                            else {
                                                checkbuf += string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                            }
                                            nAddress++;
                                            bytelen++;
                                        }
                                        recvData.nTarget2 = Convert.ToUInt16(checkbuf, 16);
                                        nAddress++;
                                        nState++;
                                    }
                                }
                                if (nState == 7)
                                {
                                    if (btRecvBuffer[nAddress] == 0x66 && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        bytelen = 0;
                                        nAddress += 2;
                                        checkbuf = "";
                                        while (nAddress < nRecvSize && btRecvBuffer[nAddress] != 0x2E)
                                        {
                                            if (bytelen == 0) {
                                                checkbuf = string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                            }
                                            else {
                                                checkbuf += string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                            }
                                            nAddress++;
                                            bytelen++;
                                        }
                                        // The value fields are parsed as 32-bit, so up to eight
                                        // hex digits are accepted here.
                                        recvData.nValue1 = Convert.ToUInt32(checkbuf, 16);
                                        nAddress++;
                                        nState++;
                                    }
                                }
                                if (nState == 8)
                                {
                                    if (btRecvBuffer[nAddress] == 0x67 && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        bytelen = 0;
                                        nAddress += 2;
                                        checkbuf = "";
                                        while (nAddress < nRecvSize && btRecvBuffer[nAddress] != 0x2E)
                                        {
                                            if (bytelen == 0) {
                                                checkbuf = string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                            }
                                            else {
                                                checkbuf += string.Format("{0}", Convert.ToChar(btRecvBuffer[nAddress]));
                                            }
                                            nAddress++;
                                            bytelen++;
                                        }
                                        recvData.nValue2 = Convert.ToUInt32(checkbuf, 16);
                                        nAddress++;
                                        nState++;
                                    }
                                }
                                if (nState == 9)
                                {
                                    // Each date and time field is read as three two-digit hex
                                    // bytes, the inverse of Make4Download. Example: "h=0A0203"
                                    // fills 10, 2 and 3, leaving nAddress on the '.'.
                                    if (btRecvBuffer[nAddress] == 0x68 && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        bytelen = 2;
                                        nAddress += 2;
                                        bytebuf = new byte[bytelen];
                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.arrStartDate[0] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;

                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.arrStartDate[1] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;

                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.arrStartDate[2] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;
                                        nState++;
                                    }
                                }
                                if (nState == 10)
                                {
                                    if (btRecvBuffer[nAddress] == 0x69 && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        bytelen = 2;
                                        nAddress += 2;
                                        bytebuf = new byte[bytelen];
                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.arrStartTime[0] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;

                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.arrStartTime[1] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;

                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf); 
                                        recvData.arrStartTime[2] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;
                                        nState++;
                                    }
                                }
                                if (nState == 11)
                                {
                                    if (btRecvBuffer[nAddress] == 0x6A && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        bytelen = 2;
                                        nAddress += 2;
                                        bytebuf = new byte[bytelen];
                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.arrEndDate[0] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;

                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.arrEndDate[1] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;

                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.arrEndDate[2] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;
                                        nState++;
                                    }
                                }
                                if (nState == 12)
                                {
                                    if (btRecvBuffer[nAddress] == 0x6B && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        bytelen = 2;
                                        nAddress += 2;
                                        bytebuf = new byte[bytelen];
                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.arrEndTime[0] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;

                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.arrEndTime[1] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;

                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.arrEndTime[2] = Convert.ToByte(checkbuf, 16);
                                        nAddress += bytelen;
                                        nState++;
                                    }
                                }
                                if (nState == 13)
                                {
                                    if (btRecvBuffer[nAddress] == 0x6C && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        byte btWeek;
                                        bytelen = 2;
                                        nAddress += 2;
                                        bytebuf = new byte[bytelen];
                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        btWeek = Convert.ToByte(checkbuf, 16);
                                        // Bit 7 maps to day 0, down to bit 1 for day 6, matching
                                        // how Make4Download packs the flags, and bit 0 is ignored.
                                        // Example: FE sets all seven days, 80 only day 0. Flags
                                        // are only ever set true here, never cleared, so arrWeek
                                        // keeps any true values it already held.
                                        if ((btWeek & 0x80) > 0)
                                        {
                                            recvData.arrWeek[0] = true;
                                        }
                                        if ((btWeek & 0x40) > 0)
                                        {
                                            recvData.arrWeek[1] = true;
                                        }
                                        if ((btWeek & 0x20) > 0)
                                        {
                                            recvData.arrWeek[2] = true;
                                        }
                                        if ((btWeek & 0x10) > 0)
                                        {
                                            recvData.arrWeek[3] = true;
                                        }
                                        if ((btWeek & 0x08) > 0)
                                        {
                                            recvData.arrWeek[4] = true;
                                        }
                                        if ((btWeek & 0x04) > 0)
                                        {
                                            recvData.arrWeek[5] = true;
                                        }
                                        if ((btWeek & 0x02) > 0)
                                        {
                                            recvData.arrWeek[6] = true;
                                        }
                                        nAddress += bytelen;
                                        nState++;
                                    }
                                }
                                // m= is expected for every record sub data except TABLE, mirroring
                                // Make4Download. For TABLE, the check for a following record runs
                                // at state 14 instead of 15.
                                if (recvData.GetSubData() != ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE)
                                {
                                    if (nState == 14)
                                    {
                                        if (btRecvBuffer[nAddress] == 0x6D && btRecvBuffer[nAddress + 1] == 0x3D)
                                        {
                                            bytelen = 2;
                                            nAddress += 2;
                                            bytebuf = new byte[bytelen];
                                            Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                            checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                            // The FSP digits are parsed as decimal, not hex: "00"
                                            // gives false and "01" gives true, while a hex letter
                                            // throws FormatException.
                                            recvData.blFSP = Convert.ToBoolean(Convert.ToInt32(checkbuf));
                                            nAddress += bytelen;
                                            nState++;
                                        }
                                    }
                                    if (nState == 15)
                                    {
                                        // After the last field, a later 'W' begins another record
                                        // in the same buffer. Stepping back one lets the next
                                        // pass's increment land on that 'W' again with state 0, so
                                        // the following record is parsed into the same recvData.
                                        // Its fields and LastUploadNo overwrite the earlier ones,
                                        // and the last record in the buffer wins.
                                        if (btRecvBuffer[nAddress] != 0x52 && btRecvBuffer[nAddress] == 0x57)
                                        {
                                            nAddress--;
                                            nState = 0;
                                        }
                                    }
                                }
                                else
                                {
                                    if (nState == 14)
                                    {
                                        if (btRecvBuffer[nAddress] != 0x52 && btRecvBuffer[nAddress] == 0x57)
                                        {
                                            nAddress--;
                                            nState = 0;
                                        }
                                    }
                                }
                                break;
                            }
                        case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TABLE_SORT:
                            {
                                // Sort replies carry only "U=" (0x55, 0x3D) with two hex digits;
                                // for example, "U=03" sets priority 3, and state 3 then watches
                                // for a following 'W' as above.
                                if (nState == 2)
                                {
                                    if (btRecvBuffer[nAddress] == 0x55 && btRecvBuffer[nAddress + 1] == 0x3D)
                                    {
                                        bytelen = 2;
                                        nAddress += 2;
                                        bytebuf = new byte[bytelen];
                                        Array.Copy(btRecvBuffer, nAddress, bytebuf, 0, bytelen);
                                        checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);
                                        recvData.nPriority = Convert.ToUInt32(checkbuf, 16);
                                        nAddress += bytelen;
                                        nState++;
                                    }
                                }
                                if (nState == 3)
                                {
                                    if (btRecvBuffer[nAddress] != 0x52 && btRecvBuffer[nAddress] == 0x57)
                                    {
                                        nAddress--;
                                        nState = 0;
                                    }
                                }
                                break;
                            }
                        case ZaldetorDefine.DATA_SUB_NO_DEPT:
                            {
                                break;
                            }
                        case ZaldetorDefine.DATA_SUB_NO_PLU:
                            {
                                break;
                            }
                        case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TARGET_ARTICLE:
                            {
                                break;
                            }
                        case ZaldetorDefine.DATA_SUB_NO_DISCOUNT_TARGET_BILL:
                            {
                                break;
                            }
                    }
                }
                // A reply to sub data 002 sets state 9, and other sub data set STATE_OK. In
                // next-one mode, ChangeStateForUploadAll then leaves 9 as it is and turns STATE_OK
                // into -101.
                if (recvData.GetSubData() == ZaldetorDefine.DATA_SUB_NO_DISCOUNT_002)
                {
                    nCommState = 9;
                }
                else
                {
                    nCommState = ZaldetorDefine.STATE_OK;
                }
            }
            else if (btRecvBuffer[nAddress] == 0x52)
            {
                // Error reply: nNo is 0 here, unlike the 1 or parsed number of a W reply. The two
                // hex digits after the status byte are the code, and nResult temporarily holds
                // that code before it is overwritten with RESULT_OK below.
                int nLastAddress = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
                recvData.nNo = 0;

                nLastAddress++;
                bytelen = 2;
                bytebuf = new byte[bytelen];
                Array.Copy(btRecvBuffer, nLastAddress, bytebuf, 0, bytelen);
                checkbuf = GaltaVia.Language.GetStringOfBuffer(bytebuf);

                nResult = Convert.ToInt32(checkbuf, 16);
                // Example: "82" parses to 130 and maps to -82; "99" (153) and "95" (149) both map
                // to -99, which ChangeStateForUploadAll turns into STATE_OK in next-one mode.
                if (nResult == 130)
                {
                    nCommState = -82;
                }
                else if(nResult == 153)
                {
                    nCommState = -99;
                }
                else if (nResult == 149)
                {
                    nCommState = -99;
                }
                else
                {
                    nCommState = nResult;
                }
            }
            else
            {
                // Any first byte other than W or R is reported as -97.
                nCommState = -97;
            }

            // Reached for every complete frame, so nResult is RESULT_OK for data and error replies
            // alike; the outcome is in nCommState and nNo.
            nResult = ZaldetorDefine.RESULT_OK;

            return recvData;
        }

        /// <summary>
        /// Parses the reply to Make4DeleteOne. The reply line, from RecvHandler.GetStartPosition up
        /// to the first line feed, is kept in strName, and nNo reports the outcome: 1 for success,
        /// 0 for an error.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Discount recvData = new GaltaVia.Data.Structure.Discount();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ZaldetorDefine.RESULT_OK) {
                return recvData;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                nRecvSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                nRecvSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if(btRecvBuffer == null || nRecvSize == 0) {
                // With nothing buffered, strName gets "C41F09:E97" (Math.Abs(-97) in two digits)
                // and nNo 0, while nCommState is left unchanged on this path.
                recvData.strName= string.Format("C41F09:E{0:D2}", Math.Abs(-97));
                recvData.nNo = 0;
                return recvData;
            }

            int bytelen = 0;
            byte[] bytebuf;
            int result = 0;

            string strCivicWriteData = "";

            // Copies bytes one char per byte, stopping at the first line feed (0x0A) or at the end
            // of the data, whichever comes first.
            for (int i = 0, nStartPos = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize); (nStartPos + i < nRecvSize && btRecvBuffer[nStartPos + i] != 0x0A); i++)
            {
                strCivicWriteData += ((char)btRecvBuffer[nStartPos + i]).ToString();
            }

            int nDataPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (nDataPos < nRecvSize)
            {
                // Any status byte other than 0x45 counts as success, so the reply line stored in
                // strName is the only detail kept.
                if (btRecvBuffer[nDataPos] != 0x45)
                {
                    recvData.nNo = 1;
                    recvData.strName= strCivicWriteData;
                    nCommState = ZaldetorDefine.STATE_OK;
                }
                else
                {
                    nDataPos++;
                    bytelen = 2;
                    bytebuf = new byte[bytelen];
                    Array.Copy(btRecvBuffer, nDataPos, bytebuf, 0, bytelen);
                    Int32 test;
                    test = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(bytebuf), 16);
                    result = (int)test;

                    // Example: "82" parses to 130 and maps to -82, and "99" parses to 153 and maps
                    // to -99; other codes pass through as their positive value.
                    if (result == 130)
                    {
                        nCommState = -82;
                    }
                    else if (result == 153)
                    {
                        nCommState = -99;
                    }
                    else
                    {
                        nCommState = result;
                    }
                    recvData.nNo = 0;
                }
                // As in Interprete4Download, a status position at or past the end leaves
                // nCommState unset and nNo at its default.
                nResult = ZaldetorDefine.RESULT_OK;
            }

            return recvData;
        }

        /// <summary>
        /// Same flow as Interprete4Delete for the reply to Make4DeleteAll, with two differences:
        /// nNo is never set, and an empty buffer is reported through nCommState -97 rather than
        /// through strName.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Discount recvData = new GaltaVia.Data.Structure.Discount();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != ZaldetorDefine.RESULT_OK) {
                return recvData;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                nRecvSize = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                nRecvSize = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            if (btRecvBuffer == null || nRecvSize == 0) {
                nCommState = -97;
                return recvData;
            }

            int bytelen = 0;
            byte[] bytebuf;
            int result = 0;

            string strCivicWriteData = "";

            for (int i = 0, nStartPos = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize); (nStartPos + i < nRecvSize && btRecvBuffer[nStartPos + i] != 0x0A); i++)
            {
                strCivicWriteData += ((char)btRecvBuffer[nStartPos + i]).ToString();
            }

            int nDataPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);
            if (nDataPos < nRecvSize)
            {
                if (btRecvBuffer[nDataPos] != 0x45)
                {
                    // On success, the echoed reply line is the only content of the returned
                    // Discount.
                    recvData.strName= strCivicWriteData;
                    nCommState = ZaldetorDefine.STATE_OK;
                }
                else
                {
                    nDataPos++;
                    bytelen = 2;
                    bytebuf = new byte[bytelen];
                    Array.Copy(btRecvBuffer, nDataPos, bytebuf, 0, bytelen);
                    Int32 test;
                    test = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(bytebuf), 16);
                    result = (int)test;

                    if (result == 130)
                    {
                        nCommState = -82;
                    }
                    else if (result == 153)
                    {
                        nCommState = -99;
                    }
                    else
                    {
                        nCommState = result;
                    }
                }
                nResult = ZaldetorDefine.RESULT_OK;
            }

            return recvData;
        }

        /// <summary>
        /// Appends a received chunk to the connection's buffer and decides whether a whole frame is
        /// present. It returns RESULT_OK once the frame is complete. Otherwise it returns nCount's
        /// starting value of 8 while more bytes are needed or when the chunk is empty, and 0 after
        /// discarding the buffer. Callers return early on anything but RESULT_OK and wait for the
        /// next chunk, so the sizes stored on the connection carry a partial frame across calls.
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nCount = 8;

            int nCurCount = 0;
            int nExpectCount = 0;
            int nWorkType = 0;

            byte[] btCopyBuffer = null;

            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER)
            {
                nCurCount = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize;
                nExpectCount = ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
                btCopyBuffer = ((Zaldetor.Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM)
            {
                nCurCount = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize;
                nExpectCount = ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
                btCopyBuffer = ((Zaldetor.Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            // The chunk is dropped and the buffer and both sizes are reset when the array passed
            // in is null or shorter than nRecvSize, or when the chunk would not fit after the
            // bytes already held. Example: a 100-byte chunk on top of 4000 held bytes in a
            // 4096-byte buffer resets everything.
            if (nRecvSize > 0 && (btRecvBuffer == null || nRecvSize > btRecvBuffer.Length || nCurCount + nRecvSize > btCopyBuffer.Length))
            {
                Array.Clear(btCopyBuffer, 0, btCopyBuffer.Length);
                if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                    ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                    ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                    ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                    ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                }
                return 0;
            }

            // A current size above zero means a frame is in progress, so the chunk is appended
            // after it; otherwise the buffer is cleared first, so bytes left from an earlier frame
            // cannot be read as part of this one.
            if (nCurCount > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, btCopyBuffer, nCurCount, nRecvSize);
                nCurCount += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(btCopyBuffer, 0, btCopyBuffer.Length);
                Array.Copy(btRecvBuffer, 0, btCopyBuffer, 0, nRecvSize);
                nCurCount = nRecvSize;
            }
            else
            {
                // An empty chunk stores nothing and resets nothing, so a partial frame already
                // held survives.
                return nCount;
            }

            // The new size is stored before the checks below, so a frame that turns out incomplete
            // keeps its bytes for the next call.
            if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER)
            {
                ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = nCurCount;
            }
            else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM)
            {
                ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = nCurCount;
            }

            // Read replies are framed by a length carried in their header; all other replies are
            // framed by their text.
            if (nWorkType == ZaldetorDefine.TCP_STATE_SEND_ALL_DATA_MULTIPLE
                || nWorkType == ZaldetorDefine.TCP_STATE_SEND_ONE_DATA_MULTIPLE
                || nWorkType == ZaldetorDefine.TCP_STATE_SEND_NEXT_ONE_DATA_MULTIPLE)
            {
                // For reads, the first byte must be 'W' (0x57), 'R' (0x52) or 'C' (0x43); anything
                // else discards the whole buffer and returns 0.
                if (btCopyBuffer[0] != 0x57 && btCopyBuffer[0] != 0x52 && btCopyBuffer[0] != 0x43)
                {
                    Array.Clear(btCopyBuffer, 0, btCopyBuffer.Length);
                    if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                        ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return 0;
                }
                string tmpstr = string.Format("expectsize:{0}  cursize:{1}", nExpectCount, nCurCount);
                System.Diagnostics.Debug.WriteLine(tmpstr);
                if (btCopyBuffer[0] == 0x57)
                {
                    // The expected size is computed once, when at least 17 bytes are held and none
                    // is stored yet, and is then saved on the connection for later chunks. When
                    // bytes 1 and 2 are "45", three hex digits at offset 11 plus 16 give the size;
                    // otherwise four digits at offset 12 plus 18. Example: "0056" at offset 12
                    // gives 86 + 18 = 104 bytes.
                    if(nExpectCount == 0 && nCurCount >= 17)
                    {
                        int iLength;
                        byte[] bytebuf = new byte[4];
                        if(btCopyBuffer[1] == 0x34 && btCopyBuffer[2] == 0x35)
                        {
                            Buffer.BlockCopy(btCopyBuffer, 11, bytebuf, 0, 3);
                            // Only three of the four bytes in bytebuf are filled, so the zero
                            // fourth byte is stripped before the hex parse.
                            iLength = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(bytebuf).Replace("\0", string.Empty), 16);
                            nExpectCount = iLength + 16;
                        }
                        else
                        {
                            Buffer.BlockCopy(btCopyBuffer, 12, bytebuf, 0, 4);
                            iLength = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(bytebuf).Replace("\0", string.Empty), 16);
                            nExpectCount = iLength + 18;
                        }
                        if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = nExpectCount;
                        }
                        else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = nExpectCount;
                        }
                    }
                }
                else if(btCopyBuffer[0] == 0x52)
                {
                    // An R reply counts as complete at 8 bytes. This value is local only and is
                    // not stored on the connection.
                    nExpectCount = 8;
                }

                // Complete only once an expected size is known and reached. A W frame under 17
                // bytes, or a C frame with no size stored from before, keeps waiting.
                if (nCurCount >= nExpectCount && nExpectCount > 0)
                {
                    nCount = ZaldetorDefine.RESULT_OK;
                }                
            }
            else
            {
                string tmpstr2 = string.Format("check count:{0}", nCurCount);
                System.Diagnostics.Debug.WriteLine(tmpstr2);
                if (nCurCount > 0)
                {
                    // In other modes, only '^' (0x5E), 'C' or 'R' may start a frame; anything else
                    // discards the buffer and returns 0.
                    if (btCopyBuffer[0] != 0x5E && btCopyBuffer[0] != 0x43 && btCopyBuffer[0] != 0x52)
                    {
                        if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_ETHER) {
                            Array.Clear(btCopyBuffer, 0, btCopyBuffer.Length);
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Zaldetor.Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == ZaldetorDefine.SOCK_TYPE_COMM) {
                            Array.Clear(btCopyBuffer, 0, btCopyBuffer.Length);
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Zaldetor.Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }

                    // Text framing: the frame is complete as soon as, after the first ':', a byte
                    // arrives that is not an ASCII letter or digit, such as a line feed. Example:
                    // "...:O00" keeps waiting, and one more line feed completes it. If no such
                    // byte is present yet, the loops run to the end and 8 is returned.
                    for (int i = 0; i < nCurCount; i++)
                    {
                        if (btCopyBuffer[i] == 0x3A)
                        {
                            i++;
                            for (; i < nCurCount; i++)
                            {
                                char ch = (char)btCopyBuffer[i];
                                if (ch >= '0' && ch <= '9')
                                    continue;
                                else if (ch >= 'a' && ch <= 'z')
                                    continue;
                                else if (ch >= 'A' && ch <= 'Z')
                                    continue;
                                else
                                {
                                    nCount = ZaldetorDefine.RESULT_OK;
                                    return nCount;
                                }
                            }
                        }
                    }
                }
            }

            // Still 8 here, meaning incomplete, unless a branch above set RESULT_OK.
            return nCount;
        }

    }
}
