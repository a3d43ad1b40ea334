/*
 * Builds and parses the packets that carry keypad layouts between this library and a connected
 * scale. There are two paths: a version-2 path for keypad, category and page records, and an older
 * path for function keys, PLU tables, clerks, key designs and product numbers. MakePacket and
 * RecvPacket dispatch on the device's WorkType to GetSendPacket or GetRecvPacket, or to one of the
 * Interprete4* parsers and GetRecvData. Progress across request/reply rounds lives on the
 * ScaleDevice (SendStep, SendCountInOneStep, SendKeyCategory, TotalSendCount), which builders and
 * parsers read and advance in turn, so calls must alternate build, send and parse. Incoming chunks
 * are gathered in the device's m_arrRecvBuffer by CheckRecvPacket or CheckRecvKeyV2Pack until the
 * hex length after 'L' is satisfied. Most framed data is followed by one checksum byte from
 * CHECKSUM.GetBcc.
 */
using System;
using System.Collections.Generic;
using System.Text;

using SerializeableKeyPad;
using Zaldetor;
using Zaldetor.Interpreter;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

using ScaleKey = GaltaVia.Data.Structure.Key;

namespace Cl5k
{
    public static class Key
    {
        /// <summary>
        /// Fixed byte width of a key's name inside each key record: GetByteKeyData pads or
        /// truncates the encoded name to exactly this size, and GetKeyData reads exactly this many
        /// bytes back before stripping zero padding.
        /// </summary>
        private const int KEY_SPEED_KEY_NAME_MAX_SIZE   = 60;

        /// <summary>
        /// Value of the first header field in a keypad reply for which GetKeyData also reads the
        /// product number after the name; any other value stops each record at the name.
        /// </summary>
        private const int KEY_PROTOCOL_VERSION_2        = 2;

        /// <summary>
        /// Number of keys per alphabet-keypad packet. Step n covers key indexes n*64 up to
        /// (n+1)*64, the start and count are written as hex in the reply address, and an alphabet
        /// category's page array gets this many slots.
        /// </summary>
        private const int SCALE_ALPHABET_SEND_KEY_COUNT = 64;
        /// <summary>
        /// Bytes per small-keypad key record, as GetByteKeyData writes it: 1 id + 1 type + 4 value
        /// + 4 style bytes + 6 RGB bytes + 60 name bytes = 76.
        /// </summary>
        private const int TOTAL_DATA_SIZE_PER_KEY       = 76;
        /// <summary>
        /// Bytes per alphabet key record: the 76-byte layout plus the 4-byte product number that
        /// GetByteKeyData appends only for the alphabet scale type.
        /// </summary>
        private const int ALPHABET_TOTAL_DATA_SIZE_PER_KEY = 80;

        /// <summary>
        /// Values compared with ScaleDevice.WorkType by MakePacket, RecvPacket and both receive
        /// checks to choose between sending, receiving and deleting.
        /// </summary>
        private const int WORK_TYPE_SEND            = 1000;
        private const int WORK_TYPE_RECEIVE         = 2000;
        /// <summary>
        /// Both receive checks treat RECEIVE_NEXT and RECEIVE_EXTRA like RECEIVE. RecvPacket sends
        /// RECEIVE and RECEIVE_NEXT to GetRecvData, while MakePacket builds requests only for
        /// RECEIVE.
        /// </summary>
        private const int WORK_TYPE_RECEIVE_NEXT    = 2001;
        private const int WORK_TYPE_RECEIVE_EXTRA   = 2002;
        private const int WORK_TYPE_DELETE          = 5000;
        private const int WORK_TYPE_DELETE_ALL      = 5001;

        /// <summary>
        /// One of the WorkData values for which GetRecvData stays on the version-2 path instead of
        /// handing the reply to Interprete4Upload.
        /// </summary>
        private const int CONFIG_KEY_V2             = 3000;

        /// <summary>
        /// RESULT_CONTINUE tells the caller another packet round follows, and RESULT_RECEIVE_MORE
        /// asks for more bytes of the same frame. GetRecvData writes COMM_STATE_NEXT or
        /// COMM_STATE_END to nCommState to request the next sequence item or to stop.
        /// </summary>
        private const int RESULT_CONTINUE           = 6;
        private const int RESULT_RECEIVE_MORE       = 8;
        private const int COMM_STATE_NEXT           = -101;
        private const int COMM_STATE_END            = -99;

        /// <summary>
        /// Interprete4Delete alone accepts error 50 as success. Interprete4Download maps a reply
        /// error equal to 254 to the negative RESULT_FIRMWARE_CHECK_ERROR instead of passing the
        /// raw value through.
        /// </summary>
        private const int ERROR_KEY_ALREADY_SET     = 50;
        private const int ERROR_FIRMWARE_CHECK      = 254;
        private const int RESULT_FIRMWARE_CHECK_ERROR = -254;

        /// <summary>
        /// On a CL5200, key type 10 is written as 8 in the classic write headers, and
        /// Interprete4Upload maps a received 8 back to 10 for that model.
        /// </summary>
        private const int KEY_TYPE_EXT_POLE         = 10;
        private const int KEY_TYPE_CL5200_EXT_POLE  = 8;

        /// <summary>
        /// Make send packet
        /// </summary>
        /// <param name="nCodePage"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="data"></param>
        /// <param name="nResult"></param>
        /// <returns></returns>
        public static byte[] GetSendPacket(int nCodePage, IConnect scaleConnect, IData data, ref int nResult)
        {
            // Builds the next outgoing packet for send or delete work by switching on the data's
            // code. For sequenced data the item at index SendCountInOneStep is fetched first, so
            // the caller must have set that counter. It returns null or an empty array, with
            // nResult set to INVALID_PARAM, when no case produces bytes.
            byte[] bRet = null;
            ScaleDevice device = (ScaleDevice)scaleConnect;
            int nSendCountInOneStep = device.SendCountInOneStep;
            object oData = null;
            int nDeptCode = 0;
            int nPageCode = 0;

            nResult = RESULT.COMPLETE;

            // Only ISeq data yields an item. The two delete cases below unbox that item as int, so
            // for them data must be an ISeq whose item is a boxed int.
            if( data is ISeq)
                oData = ((ISeq)data).GetSeqData( nSendCountInOneStep );

            switch( data.GetCode() )
            {
            // Classic key sets go to the multi-step builder, which chooses its own step from the
            // device's SendStep and stores it back.
            case KeyParam.CONFIG_KEY_CLASSIC: bRet = Make4Download( nCodePage, scaleConnect, data, ref nResult ); break;
            case KeyParam.CONFIG_KEY_V2_KEYPAD:
                    // The page is the sequence item at SendCountInOneStep. A null page leaves bRet
                    // null, which ends the call with INVALID_PARAM.
                    SerializeablePageData page = (SerializeablePageData)oData;
                    if( page != null )
                    {
                        SerializableKeyData[] keyData = page.KeyData;
                        
                        int nTotalSendCount = 0;

                        // Over ethernet or serial, alphabet keypads are sent in 64-key blocks.
                        // SendStep selects the block, and TotalSendCount is set once to the number
                        // of whole blocks, e.g. 192 keys give 3 and 100 keys give 1. Other
                        // connection kinds keep step 0 and send only the first block.
                        if( page.Category.Keypad.Type == KeyParam.KEY_METRIC_ALPHABET)
                        {
                            if( scaleConnect.GetKind() == CONNECT_KIND.ETHERNET || scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                            {
                                nTotalSendCount = device.SendStep;
                                // TotalSendCount is computed only while it is still zero, so later
                                // rounds of the same page keep the first value.
                                if(device.TotalSendCount == 0 && keyData != null)
                                {
                                    device.TotalSendCount = keyData.Length / SCALE_ALPHABET_SEND_KEY_COUNT;
                                }
                            }
                        }
                        
                        if( keyData != null && keyData.Length != 0 )
                        {
                            // Scale type and layout are read from the keypad of the first key's
                            // page, and every key in the array is packed with that one type.
                            int nScaleType = KeyV2SendData.GetScaleType( keyData[0].Page.Category.Keypad );
                            byte nKeyLayout = KeyV2SendData.GetKeyLayout( keyData[0].Page.Category.Keypad );

                            // Category and page codes also come from the first key and are written
                            // into the header as two hex digits each.
                            nDeptCode = (int)keyData[0].Page.Category.Code;
                            nPageCode = (int)keyData[0].Page.Code;
                            bRet = GetKeypadSendPacket( keyData, nScaleType, nKeyLayout, nCodePage, nDeptCode, nPageCode, nTotalSendCount);

                            // SendStep is advanced only after the packet is built, so the next
                            // call builds the next 64-key block. Interprete4Download compares the
                            // advanced SendStep with TotalSendCount to decide whether another
                            // round follows.
                            if( page.Category.Keypad.Type == KeyParam.KEY_METRIC_ALPHABET)
                            {
                                if( scaleConnect.GetKind() == CONNECT_KIND.ETHERNET || scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                                {
                                    device.SendStep += 1;
                                }
                            }
                        }
                    } 
                break;

            // Category records are sent as a W32F08 packet with tagged name and image-name fields.
            // A null sequence item builds nothing.
            case KeyParam.CONFIG_KEY_V2_CATEGORY:
                    SerializableCategoryData category = (SerializableCategoryData)oData;
                    if( category != null)
                    {
                        bRet = GetCategorySendPacket( (int)category.Code, category.Name, category.ImageName, nCodePage );
                    }
                break;

            // Page records are sent as a W32F09 packet carrying the page's own code and its
            // category's code.
            case KeyParam.CONFIG_KEY_V2_PAGE:
                    page = (SerializeablePageData)oData;
                    if( page != null)
                    {
                        bRet = GetPageSendPacket( page.Name, (int)page.Code, (int)page.Category.Code, nCodePage );
                    }
                break;

            case KeyParam.CONFIG_KEY_V2_CATEGORY_DELETE:
                // The sequence item is unboxed directly as the category code to delete.
                nDeptCode = (int)oData;
                bRet = GetCategoryDeletePacket( nDeptCode, nCodePage );
                break;

            case KeyParam.CONFIG_KEY_V2_PAGE_DELETE_BY_CATEGORY:
                nPageCode = (int)oData;
                // Category 0 is passed together with the sequence value as the page code, so the
                // packet names the page code only.
                bRet = GetPageDeletePacket( 0, nPageCode, nCodePage );
                break;

            case KeyParam.CONFIG_KEY_V2_CATEGORY_DELETE_ALL:
                bRet = GetCategoryDeleteAllPacket( nCodePage );
                break;

            default: break;
            }

            // An empty array counts as a failure too; GetKeypadSendPacket returns one when it has
            // no key bytes.
            if( bRet == null || bRet.Length == 0 )
                nResult = RESULT.INVALID_PARAM;

            return bRet;
        }

        /// <summary>
        /// Make recv packet
        /// </summary>
        /// <param name="nCodePage"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="data"></param>
        /// <param name="nResult"></param>
        /// <returns></returns>
        public static byte[] GetRecvPacket(int nCodePage, IConnect scaleConnect, IData data, ref int nResult)            
        {
            // Builds a read request for receive work. data must be either a KeyV2RecvData, whose
            // current item is taken from GetData(), or a classic ScaleKey. The packet's code then
            // selects which request to build, and a null or empty result is reported as
            // INVALID_PARAM.
            byte[] bRet = null;
            ScaleDevice device = (ScaleDevice)scaleConnect;
            int nSendCountInOneStep = device.SendCountInOneStep;

            int nDeptCode = 0;
            KeyV2RecvData keyData = null;
            IData packet          = null;
            ISeq seqData          = null;            

            if( data is KeyV2RecvData)
            {
                keyData     = data as KeyV2RecvData;
                packet      = keyData.GetData();
            }
            else if( data is ScaleKey )
            {
                packet = data as ScaleKey;
            }
            
            nResult     = RESULT.COMPLETE;

            switch( packet.GetCode() )
            {
            // Classic key sets are read step by step by Make4Upload.
            case KeyParam.CONFIG_KEY_CLASSIC: bRet = Make4Upload( nCodePage, scaleConnect, packet, ref nResult ); break;
            case KeyParam.CONFIG_KEY_V2_CATEGORY: 

                    if (packet is ISeq)
                    {
                        // The category to ask for is the sequence item at SendCountInOneStep. If
                        // the sequence returns RECEIVE_PARAM_INVALID no request is built, and the
                        // call reports INVALID_PARAM.
                        nDeptCode = (int)((ISeq)packet).GetSeqData( nSendCountInOneStep );

                        if( nDeptCode != RESULT.RECEIVE_PARAM_INVALID )
                            bRet = GetCategoryRecvPacket( nDeptCode, nCodePage );
                    }

                break;

            case KeyParam.CONFIG_KEY_V2_PAGE:

                // Pages are requested per category: CurrentCategorySequence walks the category
                // list, and GetRecvData advances it and resets SendCountInOneStep to -1 when a
                // category's pages run out.
                seqData = keyData.GetData(KeyV2RecvData.ReceiveType.CATEGORY) as ISeq;

                if (seqData != null && seqData.IsAvailable(keyData.CurrentCategorySequence))
                {
                    nDeptCode = (int)seqData.GetSeqData(keyData.CurrentCategorySequence);

                    if( nDeptCode != RESULT.RECEIVE_PARAM_INVALID )
                        bRet = GetPageRecvPacketSeq( nDeptCode, device.SendCountInOneStep + 1, nCodePage );
                }

                break;
            case KeyParam.CONFIG_KEY_V2_KEYPAD:

                // Keys are requested for the page at SendCountInOneStep in the page sequence. A
                // missing or unavailable sequence builds nothing.
                seqData = keyData.GetData(KeyV2RecvData.ReceiveType.PAGE) as ISeq;

                if (seqData != null && seqData.IsAvailable(device.SendCountInOneStep))
                {
                    SerializeablePageData page = seqData.GetSeqData(device.SendCountInOneStep) as SerializeablePageData;

                    if (page != null)
                    {
                        SerializableKeyData[] keys = page.KeyData;
                        int nTotalSendCount = 0;

                        // Over ethernet or serial, alphabet keypads are read in 64-key blocks with
                        // TotalSendCount fixed at 3 while it is zero. Steps 0, 1 and 2 therefore
                        // cover keys 0 to 191.
                        if( page.Category.Keypad.Type == KeyParam.KEY_METRIC_ALPHABET)
                        {
                            if( scaleConnect.GetKind() == CONNECT_KIND.ETHERNET || scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                            {
                                nTotalSendCount = device.SendStep;
                                if(device.TotalSendCount == 0)
                                {
                                    device.TotalSendCount = 3;
                                }
                            }
                        }

                        int nScaleType = KeyV2SendData.GetScaleType(page.Category.Keypad);
                        byte nKeyLayout = KeyV2SendData.GetKeyLayout(page.Category.Keypad);

                        // The request carries the category and page codes. For alphabet keypads it
                        // also carries the start of the block and the count of 64.
                        bRet = GetKeypadRecvPacket((int)page.Category.Code, (int)page.Code, nCodePage, nScaleType, nKeyLayout, nTotalSendCount );

                        if( page.Category.Keypad.Type == KeyParam.KEY_METRIC_ALPHABET)
                        {
                            if( scaleConnect.GetKind() == CONNECT_KIND.ETHERNET || scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                            {
                                // SendStep is advanced after the request is built. GetRecvData
                                // then compares it with TotalSendCount and sees the number of
                                // blocks already requested.
                                device.SendStep += 1;
                            }

                        }
                    }
                }
                break;

            case KeyParam.CONFIG_KEY_PLU_IMG_FILENAME_CLASSIC:
                if( packet is ISeq)
                {
                    // PLU image names are requested one at a time through
                    // PluImageName.Make4UploadOne, using the sequence item at SendCountInOneStep.
                    Plu_ImageName imageName = ((ISeq)packet).GetSeqData( nSendCountInOneStep ) as Plu_ImageName;
                    if( imageName != null )
                    {
                        bRet = PluImageName.Make4UploadOne( nCodePage, null, imageName, ref nResult );
                    }
                }
                break;

            default:
                break;
            }

            if( bRet == null || bRet.Length == 0 )
                nResult = RESULT.INVALID_PARAM;

            return bRet;
        }

        #region Send (Key)

        /// <summary>
        /// Frames one keypad write packet. The ASCII header is W11F followed by device type, scale
        /// type, layout, category and page as two hex digits each, a comma, the reply address, 'L',
        /// the key-data length as four hex digits and ':'. The packed key records and one checksum
        /// byte over them follow. For the alphabet type nSendStep selects the block, e.g. step 1
        /// packs keys 64 to 127 with address 00400040. An empty array is returned when no key bytes
        /// are produced.
        /// </summary>
        public static byte[] GetKeypadSendPacket( SerializableKeyData[] keyData, int nScaleType, byte nKeyLayout, int nCodePage, int nCategoryCode, int nPageCode, int nSendStep)
        {
            List<byte> sendPacket = new List<byte>();
            int nKeyCount = 0;
            int nStartKeyCount = 0;
            int nDeviceType = 0;
            string strReplyAddress = string.Empty;

            switch (nScaleType)
            {
                case KeyParam.KEY_METRIC_TYPE.SMALL: 
                    nDeviceType = KeyParam.KEY_DEVICE_TYPE.SMALL; 
                    // The small keypad sends every key in one packet with reply address 0000.
                    nKeyCount = keyData.Length; 
                    strReplyAddress = string.Format("{0:X4}", 0 );
                    break;

                case KeyParam.KEY_METRIC_TYPE.ALPHABEMT: 
                    nDeviceType = KeyParam.KEY_DEVICE_TYPE.ALPHABET;
                    // nKeyCount is passed on as an exclusive end index, not a count. Step n covers
                    // indexes n*64 up to (n+1)*64, so keyData must hold at least that many
                    // entries.
                    nKeyCount = SCALE_ALPHABET_SEND_KEY_COUNT * (nSendStep + 1);
                    nStartKeyCount = (nSendStep) * SCALE_ALPHABET_SEND_KEY_COUNT;
                    strReplyAddress = string.Format("{0:X4}{1:X4}", nStartKeyCount, SCALE_ALPHABET_SEND_KEY_COUNT);
                    break;

                // Any other scale type leaves the start and end at 0, so no keys are packed and an
                // empty array comes back.
                default: break;
            }

            byte[] bKeyData = GetByteKeyDataArray( keyData, nCodePage, nStartKeyCount, nKeyCount, nScaleType );

            if( bKeyData.Length != 0 )
            {
                StringBuilder sb = new StringBuilder(SCALE_ALPHABET_SEND_KEY_COUNT);

                sb.AppendFormat( "W11F{0:X2}", nDeviceType                                      ); //keypad device type
                sb.AppendFormat( "{0:X2}",  nScaleType                                          ); //keypad metric code
                sb.AppendFormat( "{0:X2}",  nKeyLayout                                          ); //keypad layout code
                sb.AppendFormat( "{0:X2}",  nCategoryCode                                       ); //category code
                // The comma after the page code separates the fixed fields from the reply address;
                // GetKeypadRecvData skips the page digits and this comma together.
                sb.AppendFormat( "{0:X2},", nPageCode                                           ); //page code
                // The address is passed to AppendFormat as a format string. It holds only hex
                // digits, so it is appended unchanged.
                sb.AppendFormat( strReplyAddress                                                  ); //reply address
                // The length counts only the key records, not the header or the checksum byte. For
                // example, 64 alphabet keys of 80 bytes give 5120 bytes, written as L1400:.
                sb.AppendFormat( "L{0:X4}:", bKeyData.Length);

                // The header is encoded with the caller's code page. The key bytes were already
                // encoded record by record and are appended as they are.
                sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(sb.ToString()));
                sendPacket.AddRange(bKeyData);
                // The checksum covers only the key records, which is the same range
                // GetKeypadRecvData checks on a reply.
                sendPacket.Add(CHECKSUM.GetBcc(bKeyData, 0, bKeyData.Length));
            }

            return sendPacket.ToArray();
        }

        /// <summary>
        /// Parses a keypad reply in the W11F layout that GetKeypadSendPacket writes. It reads five
        /// two-hex-digit fields (the first one into nVersion), a comma, the reply address, 'L', the
        /// length, ':', the data and a checksum byte. It returns 0 for a missing or foreign header
        /// and RESULT_RECEIVE_MORE when nRecvSize is shorter than the frame. It returns
        /// RESULT.RECEIVE on a bad length or checksum, and RESULT.COMPLETE with the decoded keys.
        /// </summary>
        public static int GetKeypadRecvData(byte[] bArrKeyData, int nRecvSize, int nCodePage, out SerializableKeyData[] keyData, out int nVersion, out int nScaleType, out byte nKeyLayout, out int nCategoryCode, out int nPageCode)
        {
            string strHeader = "W11F";
            int nRet = 0;
            int nDataLength = -1;
            byte bChecksum = 0;
            int nPosition = 0;
            int nKeyDataSize = 0;

            keyData         = null;
            nVersion        = -1;
            nScaleType      = -1;
            nKeyLayout      = 0;
            nCategoryCode   = -1;
            nPageCode       = -1;

            // A buffer no longer than the four-character header cannot be parsed, and the out
            // values keep their -1 or 0 defaults.
            if (bArrKeyData == null || bArrKeyData.Length <= strHeader.Length)
                return nRet;

            string strPrefix = Encoding.GetEncoding(nCodePage).GetString(bArrKeyData, 0, strHeader.Length);

            if (strPrefix != strHeader)
                return nRet;

            ///analisis --- begin
            nPosition = strHeader.Length;
            // Each header field is two hex characters at a fixed offset from the header: version
            // at 4, scale type at 6, layout at 8, category at 10 and page at 12.
            nVersion = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrKeyData, nPosition, 2), -1);

            nPosition += 2;
            nScaleType = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrKeyData, nPosition, 2), -1);

            nPosition += 2;
            nKeyLayout = Extensions.ConvertHexStringTo<byte>(Encoding.GetEncoding(nCodePage).GetString(bArrKeyData, nPosition, 2), 0x00);

            nPosition += 2;
            // Category and page codes are parsed as bytes, so only 0 to 255 can come back.
            nCategoryCode = Extensions.ConvertHexStringTo<byte>(Encoding.GetEncoding(nCodePage).GetString(bArrKeyData, nPosition, 2), 0x00);

            nPosition += 2;
            nPageCode = Extensions.ConvertHexStringTo<byte>(Encoding.GetEncoding(nCodePage).GetString(bArrKeyData, nPosition, 2), 0x00);

            // Skips the page code's two digits and the comma that follows them.
            nPosition += 3;

            switch( nScaleType)
            {
            // Small keypads carry a four-digit address plus 'L' (5 characters) and use 76-byte
            // records. The address value is read but not used further.
            case KeyParam.KEY_METRIC_TYPE.SMALL:
                int replyAddress = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrKeyData, nPosition, 4), 0x00);

                nPosition += 5;

                nKeyDataSize = TOTAL_DATA_SIZE_PER_KEY;
                break;

            case KeyParam.KEY_METRIC_TYPE.ALPHABEMT:
                // Alphabet keypads carry start and count as eight hex digits plus 'L' (9
                // characters) and use 80-byte records. Any other scale type skips no address and
                // leaves the record size 0, so GetKeyDataArray returns no keys.
                int startAddress = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrKeyData, nPosition, 8), 0x00);
                nPosition += 9;

                nKeyDataSize = ALPHABET_TOTAL_DATA_SIZE_PER_KEY;
                break;
            }
            
            nDataLength = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrKeyData, nPosition, 4), 0x00);

            // Skips the four length digits and the ':' so that nPosition is the first data byte:
            // 25 for small keypads and 29 for alphabet ones.
            nPosition += 5;

            // The data and its checksum byte need nPosition + length + 1 received bytes. For
            // example, an alphabet reply with 5120 data bytes needs 29 + 5120 + 1 = 5150 bytes
            // before it is parsed.
            if (nRecvSize < (nDataLength + nPosition + 1))
                return RESULT_RECEIVE_MORE;

            // A negative length, or a buffer shorter than the frame, ends the parse as
            // RESULT.RECEIVE.
            if (nDataLength < 0 || bArrKeyData.Length < (nDataLength + nPosition + 1))
                return RESULT.RECEIVE;

            // The checksum byte sits immediately after the data, and it is compared with the
            // checksum computed over the data region only.
            bChecksum = bArrKeyData[nPosition + nDataLength];

            if( CHECKSUM.GetBcc(bArrKeyData, nPosition, nDataLength) != bChecksum)
                return RESULT.RECEIVE;

            // Keys are cut from the data region in fixed-size records. The version decides whether
            // each record's product number is read.
            keyData = GetKeyDataArray( bArrKeyData, nPosition, nDataLength, nCodePage, nKeyDataSize, nVersion);
            
            nRet = RESULT.COMPLETE;
            ///analisis --- end
            
            return nRet;
        }

        /// <summary>
        /// Builds a keypad read request ended by a 0x0A byte. Small keypads send R11F with only
        /// category, page and address 0000. Alphabet keypads send the full header like the write
        /// packet plus the block for nSendStep, e.g. step 2 gives address 00800040. Any other scale
        /// type produces only the 0x0A byte.
        /// </summary>
        public static byte[] GetKeypadRecvPacket( int nCategoryCode, int nPageCode, int nCodePage, int nScaleType, byte nKeyLayout, int nSendStep )
        {
            List<byte> sendPacket = new List<byte>();
            StringBuilder sb = new StringBuilder(16);
            int nDeviceType = 0;
            int nStartKeyCount = 0;
            string strReplyAddress = string.Empty;

            switch (nScaleType)
            {
                case KeyParam.KEY_METRIC_TYPE.SMALL:
                    strReplyAddress = string.Format("{0:X4}", 0 );
                    sb.AppendFormat("R11F{0:X2}", nCategoryCode);                          //category code
                    sb.AppendFormat("{0:X2},", nPageCode);                                 //page code
                    sb.AppendFormat( strReplyAddress);                                  ////read start key index, size
                    break;

                case KeyParam.KEY_METRIC_TYPE.ALPHABEMT:
                    nStartKeyCount = (nSendStep) * SCALE_ALPHABET_SEND_KEY_COUNT;
                    strReplyAddress = string.Format("{0:X4}{1:X4}", nStartKeyCount, SCALE_ALPHABET_SEND_KEY_COUNT);
                    nDeviceType = KeyParam.KEY_DEVICE_TYPE.ALPHABET;

                    sb.AppendFormat("R11F{0:X2}", nDeviceType);
                    sb.AppendFormat("{0:X2}", nScaleType);
                    sb.AppendFormat("{0:X2}", nKeyLayout);
                    sb.AppendFormat("{0:X2}", nCategoryCode);
                    sb.AppendFormat("{0:X2},", nPageCode);
                    sb.AppendFormat( strReplyAddress);
                    break;
            }

            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(sb.ToString()));
            
            sendPacket.Add(0x0A);
            

            return sendPacket.ToArray();
        }

        /// <summary>
        /// Concatenates the packed records of data[nStartIndex] up to but not including
        /// data[nLength]; nLength is an end index, not a count. A null array gives an empty result,
        /// and an end beyond data.Length throws IndexOutOfRangeException.
        /// </summary>
        public static byte[] GetByteKeyDataArray(SerializableKeyData[] data, int nCodePage, int nStartIndex, int nLength, int nScaleType)
        {
            List<byte> bRet = new List<byte>();

            if (data != null)
            {
                for (int i = nStartIndex; i < nLength; i++)
                {
                    bRet.AddRange(GetByteKeyData(data[i], nCodePage, nScaleType));
                }
            }

            return bRet.ToArray();
        }

        /// <summary>
        /// Packs one key record in the field order GetKeyData reads back: id and type, the
        /// four-byte value, four style bytes, then the font and background RGB triples. The name
        /// follows in a zero-filled 60-byte field. Alphabet keys add the product number as four
        /// bytes. A null key contributes no bytes.
        /// </summary>
        public static byte[] GetByteKeyData(SerializableKeyData key, int nCodePage, int nScaleType)
        {
            List<byte> bRet = new List<byte>();

            if (key != null)
            {
                byte[] bStrBuffer = null;
                byte[] bSpeedKeyName = null;

                bRet.Add(key.KeyID);
                bRet.Add(key.KeyType);
                // BitConverter writes the value in the machine's byte order, and GetKeyData reads
                // it back with the same class.
                bRet.AddRange(BitConverter.GetBytes(key.KeyValue));
                bRet.Add(key.FontSize);
                bRet.Add(key.KeySize);
                bRet.Add(key.FontColor);
                bRet.Add(key.BackGroundColor);
                bRet.Add(key.FontColorRGB.R);
                bRet.Add(key.FontColorRGB.G);
                bRet.Add(key.FontColorRGB.B);
                bRet.Add(key.BackGroundColorRGB.R);
                bRet.Add(key.BackGroundColorRGB.G);
                bRet.Add(key.BackGroundColorRGB.B);

                // A null name is sent as empty. The encoded name is cut to 60 bytes, so a
                // multibyte character can be split at the edge, and shorter names leave trailing
                // zero bytes.
                bStrBuffer = Encoding.GetEncoding(nCodePage).GetBytes(key.SpeedKeyName ?? "");
                bSpeedKeyName = new byte[KEY_SPEED_KEY_NAME_MAX_SIZE];

                Buffer.BlockCopy(bStrBuffer, 0, bSpeedKeyName, 0, Math.Min(bStrBuffer.Length, bSpeedKeyName.Length));
                bRet.AddRange(bSpeedKeyName);

                // Only the alphabet type appends the product number, which is why its record size
                // is 80 instead of 76.
                if (nScaleType == KeyParam.KEY_METRIC_TYPE.ALPHABEMT)
                {
                    bRet.AddRange(BitConverter.GetBytes((int)key.ProductNo));
                }
            }

            return bRet.ToArray();
        }

        #endregion

        #region Recv (Key)
        /// <summary>
        /// Walks the data region in steps of nKeySize from nStartIdx up to nStartIdx + nLength and
        /// decodes one key per step, skipping any step GetKeyData cannot decode. A null buffer or a
        /// non-positive size gives an empty array. For example, 5120 bytes at 80 per key give 64
        /// keys.
        /// </summary>
        public static SerializableKeyData[] GetKeyDataArray(byte[] data, int nStartIdx, int nLength, int nCodePage, int nKeySize, int nVersion)
        {
            List<SerializableKeyData> keys = new List<SerializableKeyData>();

            if (data != null && nKeySize > 0)
            {
                SerializableKeyData key = null;
                int nEndIdx = nStartIdx + nLength;

                for (int i = nStartIdx; i < nEndIdx; i+= nKeySize )
                {
                    key = GetKeyData(data, i, nCodePage, nKeySize, nVersion);

                    if (key != null)
                    {
                        keys.Add(key);
                    }
                }
            }

            return keys.ToArray();
        }

        /// <summary>
        /// Decodes one record at nStartIndex in the order GetByteKeyData writes. The record is read
        /// only when nStartIndex + nKeySize is strictly less than data.Length, otherwise null comes
        /// back. In a framed reply the checksum byte after the data keeps the last record inside
        /// that bound.
        /// </summary>
        public static SerializableKeyData GetKeyData(byte[] data, int nStartIndex, int nCodePage, int nKeySize, int nVersion)
        {
            SerializableKeyData key = null;

            if (nStartIndex + nKeySize < data.Length)
            {
                int nIndex = nStartIndex;
                // The first byte of the record is the key id and goes to the constructor.
                key = new SerializableKeyData(data[nIndex++]);

                key.KeyType = data[nIndex++];
                key.KeyValue = BitConverter.ToInt32(data, nIndex);
                nIndex += 4;

                key.FontSize = data[nIndex++];
                key.KeySize = data[nIndex++];
                key.FontColor = data[nIndex++];
                key.BackGroundColor = data[nIndex++];

                key.FontColorRGB.R = data[nIndex++];
                key.FontColorRGB.G = data[nIndex++];
                key.FontColorRGB.B = data[nIndex++];

                key.BackGroundColorRGB.R = data[nIndex++];
                key.BackGroundColorRGB.G = data[nIndex++];
                key.BackGroundColorRGB.B = data[nIndex++];

                // Reads the fixed 60-byte name, drops the zero padding and trims surrounding
                // spaces. nIndex is moved past the name only on the version-2 path, the one path
                // that reads further.
                key.SpeedKeyName = Encoding.GetEncoding(nCodePage).GetString(data, nIndex, KEY_SPEED_KEY_NAME_MAX_SIZE).Replace("\0", string.Empty).Trim();

                if (nVersion == KEY_PROTOCOL_VERSION_2)
                {
                    nIndex += KEY_SPEED_KEY_NAME_MAX_SIZE;

                    GetKeyDataV2(ref key, data, nIndex);
                }
            }

            return key;
        }

        private static void GetKeyDataV2(ref SerializableKeyData key, byte[] data, int nIndex)
        {
            // Reads the product number as an unsigned 16-bit value from the two bytes right after
            // the name.
            key.ProductNo = BitConverter.ToUInt16(data, nIndex);
        }

        #endregion

        #region Send (Category)
        /// <summary>
        /// Builds a category write. The body is B=1. (visible flag), P= with the name length as two
        /// hex digits and '.' then the name bytes, and Q= with the image name length and bytes. A
        /// checksum over the body follows, and the header W32F08,&lt;3-digit code&gt;L&lt;4-digit
        /// length&gt;: is put in front. For example, code 5, name Fish and an empty image name give
        /// W32F08,005L0012: for 4 + 5 + 4 + 5 = 18 body bytes. Both names must be non-null, because
        /// Encoding.GetBytes rejects a null string.
        /// </summary>
        public static byte[] GetCategorySendPacket(int nCategoryCode, string strCategoryName, string strCategoryImageName, int nCodePage)
        {
            List<byte> sendPacket = new List<byte>(); //data packet

            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(string.Format("B={0:X1}.", 1))); //category visible enable
            byte[] bCategoryName = Encoding.GetEncoding(nCodePage).GetBytes(strCategoryName);
            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(string.Format("P={0:X2}.", bCategoryName.Length))); //category name
            sendPacket.AddRange(bCategoryName);

            byte[] bCategoryImageName = Encoding.GetEncoding(nCodePage).GetBytes(strCategoryImageName);
            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(string.Format("Q={0:X2}.", bCategoryImageName.Length))); //category image file name
            sendPacket.AddRange(bCategoryImageName);

            // The checksum is computed before the header is inserted, so it covers only the tagged
            // fields.
            sendPacket.Add(CHECKSUM.GetBcc(sendPacket, 0, sendPacket.Count));
            // Count - 1 leaves the checksum byte out of the advertised length.
            sendPacket.InsertRange(0, Encoding.GetEncoding(nCodePage).GetBytes(string.Format("W32F08,{0:X3}L{1:X4}:", nCategoryCode, sendPacket.Count - 1))); //category code

            return sendPacket.ToArray();
        }

        /// <summary>
        /// Builds C00F33,08 followed by the category code as four hex digits and a 0x0A byte; for
        /// example, code 3 gives C00F33,080003.
        /// </summary>
        public static byte[] GetCategoryDeletePacket(int nCategoryCode, int nCodePage )
        {
            List<byte> sendPacket = new List<byte>();
            StringBuilder sb = new StringBuilder(16);
            
            sb.AppendFormat("C00F33,08{0:X4}", nCategoryCode);
            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(sb.ToString()));
            
            sendPacket.Add(0x0A);
            

            return sendPacket.ToArray();
        }

        /// <summary>
        /// Builds the fixed text C00F32,08 and a 0x0A byte. No code is sent, and the code page only
        /// encodes the text.
        /// </summary>
        public static byte[] GetCategoryDeleteAllPacket(int nCodePage)
        {
            List<byte> sendPacket = new List<byte>();
            StringBuilder sb = new StringBuilder(16);

            sb.AppendFormat("C00F32,08");
            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(sb.ToString()));

            sendPacket.Add(0x0A);


            return sendPacket.ToArray();
        }
        #endregion

        #region Recv (Category)
        /// <summary>
        /// Asks for one category with R32F08, followed by the code as four hex digits and 0x0A; for
        /// example, code 12 gives R32F08,000C.
        /// </summary>
        public static byte[] GetCategoryRecvPacket(int nCategoryCode, int nCodePage)
        {
            List<byte> sendPacket = new List<byte>();
            StringBuilder sb = new StringBuilder(16);

            sb.AppendFormat("R32F08,{0:X4}", nCategoryCode);
            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(sb.ToString()));
            
            sendPacket.Add(0x0A);
            

            return sendPacket.ToArray();
        }

        /// <summary>
        /// Same shape as GetCategoryRecvPacket, but with R33F08 and the given sequence value in
        /// place of the code.
        /// </summary>
        public static byte[] GetCategoryRecvPacketSeq(int nCategorySeq, int nCodePage)
        {
            List<byte> sendPacket = new List<byte>();
            StringBuilder sb = new StringBuilder(16);

            sb.AppendFormat("R33F08,{0:X4}", nCategorySeq);
            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(sb.ToString()));

            sendPacket.Add(0x0A);


            return sendPacket.ToArray();
        }

        /// <summary>
        /// Parses a category reply W32F08,&lt;hex code&gt;L&lt;hex length&gt;:&lt;tagged
        /// fields&gt;&lt;checksum&gt;. The code runs up to the first 'L' and the length up to the
        /// next ':'. After the size and checksum checks, the field loop reads P= (name), B= (use
        /// flag) and Q= (image name) in any order and steps over unknown bytes. It returns 0 for a
        /// missing header, RESULT_RECEIVE_MORE when short, RESULT.RECEIVE on framing errors and
        /// RESULT.COMPLETE otherwise.
        /// </summary>
        public static int GetCategoryRecvData(byte[] bArrData, int nRecvSize, int nCodePage, out SerializableCategoryData category, int nType)
        {
            string strHeader    = "W32F08,";
            int nRet            = 0;
            int nBeginPosition  = -1;
            int nEndPosition    = -1;
            int nDataEndPosition = -1;
            int nDataLength     = -1; 
            string strParser    = string.Empty;
            string strName      = string.Empty;

            category = null;

            if (bArrData == null || bArrData.Length <= strHeader.Length)
                return nRet;

            string strPrefix = Encoding.GetEncoding(nCodePage).GetString(bArrData, 0, strHeader.Length);

            if (strPrefix != strHeader)
                return nRet;
            
            nBeginPosition = strHeader.Length;

            // The category object is created before the frame is checked, so on a RESULT.RECEIVE
            // return below the out parameter holds a partly filled object rather than null.
            category = new SerializableCategoryData();
            if(nType == KeyParam.KEY_METRIC_ALPHABET)
            {
                // The empty page array gets 64 slots for the alphabet keypad type and 20 for any
                // other type; GetRecvData later stores pages into it by page code.
                category.PageData = new SerializeablePageData[SCALE_ALPHABET_SEND_KEY_COUNT];
            }
            else
            {
                category.PageData = new SerializeablePageData[20];//KEY_METRIC_SMALL
            }

            // The 'L' search starts after the header, so the code is all the hex digits between
            // the comma and 'L', whatever their count; for example, W32F08,00CL gives code 12.
            nEndPosition = Array.IndexOf<byte>(bArrData, 0x4C, nBeginPosition); /* 0x4C - 'L' */

            if (nEndPosition == -1)
            {
                return RESULT.RECEIVE;
            }

            category.Code = Extensions.ConvertHexStringTo<uint>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, nEndPosition - nBeginPosition), 0);
            // DepartmentNo takes the same value as the code.
            category.DepartmentNo = (int)category.Code;

            nBeginPosition = nEndPosition + 1;

            nEndPosition = Array.IndexOf<byte>(bArrData, 0x3A, nBeginPosition); /* 0x3A - ':' */

            if (nEndPosition == -1)
            {
                return RESULT.RECEIVE;
            }

            nDataLength = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, nEndPosition - nBeginPosition), -1);

            nBeginPosition = nEndPosition + 1;

            // Marks one past the checksum byte; the field loop stops once its position passes
            // this.
            nDataEndPosition = nBeginPosition + nDataLength + 1;

            // For example, data starting at 14 with length 18 needs 14 + 18 + 1 = 33 received
            // bytes.
            if (nRecvSize < (nDataLength + nBeginPosition + 1))
                return RESULT_RECEIVE_MORE;

            if (nDataLength < 0 || bArrData.Length < (nDataLength + nBeginPosition + 1))
                return RESULT.RECEIVE;

            if (CHECKSUM.GetBcc(bArrData, nBeginPosition, nDataLength) != bArrData[nBeginPosition + nDataLength])
                return RESULT.RECEIVE;

            // Each pass reads a two-character tag at nBeginPosition. The loop continues while that
            // position is within the data end and two bytes remain in the buffer.
            do
            {
                strParser = Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, 2);

                switch (strParser)
                {
                    case "P=":
                        if (bArrData.Length > nBeginPosition + strParser.Length)
                        {
                            nBeginPosition += strParser.Length;

                            // The length digits end at the first '.' after the tag, and the name
                            // bytes start right after it; for example, P=04.Fish gives length 4
                            // and name Fish.
                            nEndPosition = Array.IndexOf<byte>(bArrData, 0x2E, nBeginPosition); /* 0x2E - '.' */

                            if (nEndPosition == -1)
                            {
                                return RESULT.RECEIVE;
                            }

                            nDataLength = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, nEndPosition - nBeginPosition), -1);

                            if (nDataLength >= 0 && bArrData.Length > nEndPosition + nDataLength)
                            {
								strName = Encoding.GetEncoding(nCodePage).GetString(bArrData, nEndPosition + 1, nDataLength);
                                
                                category.Name = strName;
                            }
                            else
                            {
                                return RESULT.RECEIVE;
                            }

                            // Moves to the last name byte. The next pass reads a pair that is not
                            // a tag there, and the default case steps one byte forward onto the
                            // next tag.
                            nBeginPosition = nEndPosition + nDataLength;
                        }
                        else
                        {
                            return RESULT.RECEIVE;
                        }
                        break;

                    case "B=":
                        if (bArrData.Length > nBeginPosition + strParser.Length)
                        {
                            nBeginPosition += strParser.Length;

                            // Only the one character after B= is read: '1' sets Use and anything
                            // else clears it.
                            strName = Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, 1);

                            category.Use = (strName == "1") ? true : false;

                            // Skips the flag character and the '.' after it, landing on the next
                            // tag.
                            nBeginPosition += 2;
                        }
                        else
                        {
                            return RESULT.RECEIVE;
                        }
                        break;

                    case "Q=":
                        if (bArrData.Length > nBeginPosition + strParser.Length)
                        {
                            nBeginPosition += strParser.Length;

                            // Same layout as the P= field, but the bytes are stored as the image
                            // file name.
                            nEndPosition = Array.IndexOf<byte>(bArrData, 0x2E, nBeginPosition); /* 0x2E - '.' */

                            if (nEndPosition == -1)
                            {
                                return RESULT.RECEIVE;
                            }

                            nDataLength = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, nEndPosition - nBeginPosition), -1);

                            if (nDataLength >= 0 && bArrData.Length > nEndPosition + nDataLength)
                            {
								strName = Encoding.GetEncoding(nCodePage).GetString(bArrData, nEndPosition + 1, nDataLength);
                                category.ImageName = strName;
                            }
                            else
                            {
                                return RESULT.RECEIVE;
                            }

                            nBeginPosition = nEndPosition + nDataLength;
                        }
                        else
                        {
                            return RESULT.RECEIVE;
                        }
                        break;

                    default:
                        ++nBeginPosition; // strPaser가 비정상적인 경우 다음 캐릭터 부터 다시 찾는다
                        break;
                }
            } while (nDataEndPosition >= nBeginPosition && bArrData.Length >= nBeginPosition + 2);

            nRet = RESULT.COMPLETE;

            return nRet;
        }
        #endregion

        #region Send (Page)
        #region Common (Page)

        /// <summary>
        /// Builds a page write. The body is P=&lt;2-digit length&gt;.&lt;name bytes&gt; with a
        /// checksum over it, and W32F09,&lt;category&gt;&lt;page&gt;L&lt;4-digit length&gt;: goes
        /// in front, with category and page as two hex digits each. For example, category 1, page 2
        /// and name Top give W32F09,0102L0008:P=03.Top and the checksum. The name must be non-null.
        /// </summary>
        public static byte[] GetPageSendPacket(string strPageName, int nPageCode, int nCategoryCode, int nCodePage)
        {
            List<byte> sendPacket = new List<byte>(); //data packet

            byte[] bPageName = Encoding.GetEncoding(nCodePage).GetBytes(strPageName);
            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(string.Format("P={0:X2}.", bPageName.Length))); //page name
            sendPacket.AddRange(bPageName);

            sendPacket.Add(CHECKSUM.GetBcc(sendPacket, 0, sendPacket.Count));
            sendPacket.InsertRange(0, Encoding.GetEncoding(nCodePage).GetBytes(string.Format("W32F09,{0:X2}{1:X2}L{2:X4}:", nCategoryCode, nPageCode, sendPacket.Count - 1))); //page code

            return sendPacket.ToArray();
        }

        /// <summary>
        /// Builds C00F33,09 followed by category and page as two hex digits each, then a 0x0A byte.
        /// GetSendPacket passes category 0, so page 7 gives C00F33,090007.
        /// </summary>
        public static byte[] GetPageDeletePacket(int nCategoryCode, int nPageCode, int nCodePage)
        {
            List<byte> sendPacket = new List<byte>();
            StringBuilder sb = new StringBuilder(16);

            sb.AppendFormat("C00F33,09{0:X2}{1:X2}", nCategoryCode, nPageCode );
            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(sb.ToString()));

            sendPacket.Add(0x0A);


            return sendPacket.ToArray();
        }
        #endregion

        #endregion

        #region Recv (Page)
        /// <summary>
        /// Requests one page by category and page code with R32F09, two hex digits each, ended by
        /// 0x0A.
        /// </summary>
        public static byte[] GetPageRecvPacket(int nCategoryCode, int nPageCode, int nCodePage)
        {
            List<byte> sendPacket = new List<byte>();
            StringBuilder sb = new StringBuilder(16);

            sb.AppendFormat("R32F09,{0:X2}{1:X2}", nCategoryCode, nPageCode);
            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(sb.ToString()));

            sendPacket.Add(0x0A);

            return sendPacket.ToArray();
        }

        /// <summary>
        /// Requests with R33F09 followed by the category code and nPageSeq as two hex digits each;
        /// GetRecvPacket passes SendCountInOneStep + 1 as nPageSeq.
        /// </summary>
        public static byte[] GetPageRecvPacketSeq(int nCategoryCode, int nPageSeq, int nCodePage)
        {
            List<byte> sendPacket = new List<byte>();
            StringBuilder sb = new StringBuilder(16);

            sb.AppendFormat("R33F09,{0:X2}{1:X2}", nCategoryCode, nPageSeq);
            sendPacket.AddRange(Encoding.GetEncoding(nCodePage).GetBytes(sb.ToString()));

            sendPacket.Add(0x0A);

            return sendPacket.ToArray();
        }

        /// <summary>
        /// Parses a page reply W32F09,&lt;2-digit keyset&gt;&lt;2-digit page&gt;L&lt;hex
        /// length&gt;:P=&lt;2-digit length&gt;.&lt;name&gt;&lt;checksum&gt;. The keyset number is
        /// returned so GetRecvData can find the owning category. It returns RESULT.COMPLETE as soon
        /// as a P= field is read, 0 for a missing header, RESULT_RECEIVE_MORE when short and
        /// RESULT.RECEIVE on framing errors.
        /// </summary>
        public static int GetPageRecvData(byte[] bArrData, int nRecvSize, int nCodePage, out SerializeablePageData page, out int nKeysetNo)
        {
            string strHeader = "W32F09,";
            int nRet = 0;
            int nBeginPosition = -1;
            int nEndPosition = -1;
            int nDataLength = -1;
            string strParser = string.Empty;
            string strName = string.Empty;

            page = null;
            nKeysetNo = -1;

            if (bArrData == null || bArrData.Length <= strHeader.Length)
                return nRet;

            string strPrefix = Encoding.GetEncoding(nCodePage).GetString(bArrData, 0, strHeader.Length);

            if (strPrefix != strHeader)
                return nRet;

            nBeginPosition = strHeader.Length;

            nEndPosition = Array.IndexOf<byte>(bArrData, 0x4C, nBeginPosition); /* 0x4C - 'L' */
            
            // Exactly four characters must lie between the comma and 'L'; for example,
            // W32F09,0203L gives keyset 2 and page 3.
            if (nEndPosition == -1 || (nEndPosition - nBeginPosition) != 4)
            {
                return RESULT.RECEIVE;
            }

            nKeysetNo = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, 2), -1);
            nBeginPosition += 2;
            int nPageCode = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, 2), -1);

            nBeginPosition = nEndPosition + 1;

            nEndPosition = Array.IndexOf<byte>(bArrData, 0x3A, nBeginPosition); /* 0x3A - ':' */

            if (nEndPosition == -1)
            {
                return RESULT.RECEIVE;
            }

            nDataLength = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, nEndPosition - nBeginPosition), -1);

            nBeginPosition = nEndPosition + 1;

            // nEndPosition now marks one past the checksum byte and bounds the search for the P=
            // tag.
            nEndPosition = nBeginPosition + nDataLength + 1;

            if (nRecvSize < (nDataLength + nBeginPosition + 1))
                return RESULT_RECEIVE_MORE;

            if (nDataLength < 0 || bArrData.Length < (nDataLength + nBeginPosition + 1))
                return RESULT.RECEIVE;

            if (CHECKSUM.GetBcc(bArrData, nBeginPosition, nDataLength) != bArrData[nBeginPosition + nDataLength])
                return RESULT.RECEIVE;

            // The page is created only after the frame checks pass, so the earlier error returns
            // leave it null.
            page = new SerializeablePageData();
            page.Code = (uint)nPageCode;

            do
            {
                strParser = Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, 2);

                // Only the P= tag is looked for. The first one found completes the parse, and any
                // other pair moves the search on by one byte.
                if (strParser == "P=")
                {
                    if (bArrData.Length > nBeginPosition + strParser.Length)
                    {
                        nBeginPosition += strParser.Length;

                        nEndPosition = Array.IndexOf<byte>(bArrData, 0x2E, nBeginPosition); /* 0x2E - '.' */

                        if (nEndPosition == -1)
                        {
                            return RESULT.RECEIVE;
                        }

                        nDataLength = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, nEndPosition - nBeginPosition), -1);

                        if (nDataLength >= 0 && bArrData.Length > nEndPosition + nDataLength)
                        {
							strName = Encoding.GetEncoding(nCodePage).GetString(bArrData, nEndPosition + 1, nDataLength);

                            page.Name = strName;
                            return RESULT.COMPLETE;
                        }
                        else
                        {
                            return RESULT.RECEIVE;
                        }
                    }
                    else
                    {
                        return RESULT.RECEIVE;
                    }
                }
				else
				{
	                ++nBeginPosition; // strPaser가 비정상적인 경우 다음 캐릭터 부터 다시 찾는다
				}
            } while (nEndPosition >= nBeginPosition);

            // When no P= tag is found before the data end, the page is returned without a name and
            // the result is still RESULT.COMPLETE.
            nRet = RESULT.COMPLETE;

            return nRet;
        }
        #endregion

        #region Recv (PluImageFile Name)

        /// <summary>
        /// Parses a PLU image-name reply W02A&lt;hex PLU&gt;,&lt;hex department&gt;L&lt;hex
        /// length&gt;:&lt;data&gt;&lt;checksum&gt;. In the data it finds the marker F=65., skips to
        /// the next ',', reads a two-hex-digit name length and then takes the name three characters
        /// later with zero bytes removed. It returns RESULT.COMPLETE with the name, 0 for a missing
        /// header, RESULT_RECEIVE_MORE when short and RESULT.RECEIVE on framing errors.
        /// </summary>
        public static int GetPLUImageFileName(byte[] bArrData, int nRecvSize, int nCodePage, out int nDeptNo, out int nPLUNo, out string strImageFileName)
        {
            string strHeader    = "W02A";
            int nRet            = 0;
            int nBeginPosition  = -1;
            int nEndPosition    = -1;
            int nDataLength     = -1;
            string strParser    = string.Empty;
            string strName      = string.Empty;

            strImageFileName    = string.Empty;
            nDeptNo             = -1;
            nPLUNo              = -1;

            if (bArrData == null || bArrData.Length <= strHeader.Length)
                return nRet;

            string strPrefix = Encoding.GetEncoding(nCodePage).GetString(bArrData, 0, strHeader.Length);

            if (strPrefix != strHeader)
                return nRet;

            nBeginPosition = strHeader.Length;

            // The PLU number runs from after W02A up to the first ','; for example, W02A1F,3L
            // gives PLU 31 and department 3.
            nEndPosition = Array.IndexOf<byte>(bArrData, 0x2C, nBeginPosition); /* 0x2C - ',' */

            if (nEndPosition == -1)
            {
                return RESULT.RECEIVE;
            }

            nPLUNo = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, nEndPosition - nBeginPosition), -1);

            nBeginPosition = nEndPosition + 1;

            nEndPosition = Array.IndexOf<byte>(bArrData, 0x4C, nBeginPosition); /* 0x4C - 'L' */

            if (nEndPosition == -1)
            {
                return RESULT.RECEIVE;
            }

            nDeptNo = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, nEndPosition - nBeginPosition), -1);

            nBeginPosition = nEndPosition + 1;

            nEndPosition = Array.IndexOf<byte>(bArrData, 0x3A, nBeginPosition); /* 0x3A - ':' */

            if (nEndPosition == -1)
            {
                return RESULT.RECEIVE;
            }

            nDataLength = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, nEndPosition - nBeginPosition), -1);

            nBeginPosition = nEndPosition + 1;

            // nEndPosition now marks one past the checksum byte and bounds the marker search.
            nEndPosition = nBeginPosition + nDataLength + 1;

            if (nRecvSize < (nDataLength + nBeginPosition + 1))
                return RESULT_RECEIVE_MORE;

            if (nDataLength < 0 || bArrData.Length < (nDataLength + nBeginPosition + 1))
                return RESULT.RECEIVE;

            if (CHECKSUM.GetBcc(bArrData, nBeginPosition, nDataLength) != bArrData[nBeginPosition + nDataLength])
                return RESULT.RECEIVE;

            do
            {
                // Each pass compares five characters at nBeginPosition with the marker and
                // otherwise moves on by one byte.
                strParser = Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, 5);

                if (strParser == "F=65.")
                {
                    if (bArrData.Length > nBeginPosition + strParser.Length)
                    {
                        nBeginPosition += strParser.Length;

                        nEndPosition = Array.IndexOf<byte>(bArrData, 0x2C, nBeginPosition); /* 0x2C - ',' */

                        if (nEndPosition == -1)
                        {
                            return RESULT.RECEIVE;
                        }

                        // Everything between the marker and the next ',' is skipped without being
                        // read.
                        nBeginPosition = nEndPosition + 1;

                        nDataLength = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, 2), -1);

                        // The two length digits, one more character and the whole name must fit in
                        // the buffer. For example, at position 40 with length 8 the name fills 43
                        // to 50, so at least 51 bytes are needed.
                        if (nDataLength >= 0 && bArrData.Length >= nBeginPosition + 3 + nDataLength)
                        {
                            nBeginPosition +=   3;
							strImageFileName = Encoding.GetEncoding(nCodePage).GetString(bArrData, nBeginPosition, nDataLength).Replace("\0", string.Empty);

                            return RESULT.COMPLETE;
                        }
                        else
                        {
                            return RESULT.RECEIVE;
                        }
                    }
                    else
                    {
                        return RESULT.RECEIVE;
                    }
                }
                else
                {
                    ++nBeginPosition; // strPaser가 비정상적인 경우 다음 캐릭터 부터 다시 찾는다
                }
            } while (nEndPosition >= nBeginPosition);

            nRet = RESULT.COMPLETE;

            return nRet;
        }

        #endregion

        #region Recv (Key V2)

        /// <summary>
        /// Handles one receive event for version-2 keypad work on a CL7200. Other models, and
        /// CL7200 work whose WorkData is not one of the listed version-2 codes, go to
        /// Interprete4Upload. Chunks are gathered by CheckRecvKeyV2Pack, and a complete frame is
        /// copied out before the device buffer is reset. The command number then selects the
        /// parser: 11 keypad keys, 2 PLU image name, 32 or 33 category or page. Results go into the
        /// KeyV2RecvData at TempData.arrData[0], and nCommState tells the caller to request the
        /// next item or stop.
        /// </summary>
        public static IData GetRecvData(int nLanguage, byte[] bArrData, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            int nModel = 0;
            IData recvData = null;
            ScaleDevice device = (ScaleDevice)scaleConnect;
            ISeq seqData = null;
            // A local copy of the frame; the device buffer is copied whole into it, so that buffer
            // must not exceed 10240 bytes.
            byte[] bRecvData = new byte[10240];

            // A null connection leaves nModel at 0 and is handed to Interprete4Upload.
            if (device != null)
            {
                nModel = device.ScaleInfo.GetModel();
            }

            if (nModel != SCALE.MODEL.CL7200)
            {
                return Interprete4Upload(nLanguage, bArrData, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            }

            if (device.WorkData != CONFIG_KEY_V2 &&
                device.WorkData != KeyParam.CONFIG_KEY_V2_KEYPAD &&
                device.WorkData != KeyParam.CONFIG_KEY_V2_PAGE_DELETE_BY_CATEGORY &&
                device.WorkData != KeyParam.CONFIG_KEY_V2_CATEGORY_DELETE_ALL &&
                device.WorkData != KeyParam.CONFIG_KEY_V2_CATEGORY_DELETE)
            {
                return Interprete4Upload(nLanguage, bArrData, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
            }

            // The receive state sits at TempData.arrData[0] and is the object returned by every
            // branch below except the unknown-command case.
            KeyV2RecvData keyRecvData = device.TempData.arrData[0] as KeyV2RecvData;
            recvData = keyRecvData;

            nResult = CheckRecvKeyV2Pack(bArrData, nRecvSize, nLanguage, ref scaleConnect);

            // Until the frame is complete the call reports RESULT_RECEIVE_MORE with nCommState 0.
            // This holds even when the check returned RESULT.RECEIVE after discarding bytes.
            if (nResult != RESULT.COMPLETE)
            {
                nResult = RESULT_RECEIVE_MORE;
                nCommState = 0;
                return recvData;
            }

            // The frame is copied out before the device buffer is cleared because the parsers
            // below read from this copy. The size is taken from m_nRecvCurSize, not from the last
            // chunk.
            Buffer.BlockCopy(device.m_arrRecvBuffer, 0, bRecvData, 0, device.m_arrRecvBuffer.Length);
            nRecvSize = device.m_nRecvCurSize;

            // Resetting both sizes makes the next chunk start a new frame in CheckRecvKeyV2Pack.
            Array.Clear(device.m_arrRecvBuffer, 0, device.m_arrRecvBuffer.Length);
            device.m_nRecvCurSize = 0;
            device.m_nRecvExpectSize = 0;

            int nCommand = LibCl5k.GetCommand(bRecvData);

            switch (nCommand)
            {
                case 11: //keypad
                    {
                        int nErrorCode = LibCl5k.GetErrorCode(bRecvData);

                        // Error 82 ends this page's keys: the state becomes NEXT if the page
                        // sequence has an item at SendCountInOneStep + 1, else END. Any other
                        // value except -1 fails with result 0, and -1 leads to parsing the keys.
                        if (nErrorCode == 82)
                        {
                            seqData = keyRecvData.GetData(KeyV2RecvData.ReceiveType.PAGE) as ISeq;

                            if (seqData != null && seqData.IsAvailable(device.SendCountInOneStep + 1))
                            {
                                nCommState = COMM_STATE_NEXT;
                            }
                            else
                            {
                                nCommState = COMM_STATE_END;
                            }
                            nResult = RESULT.COMPLETE;
                        }
                        else if (nErrorCode != -1)
                        {
                            nCommState = 0;
                            nResult = 0;
                        }
                        else
                        {
                            SerializableKeyData[] keys = null;
                            int nVersion = -1;
                            int nScaleType = -1;
                            byte nKeyLayout = 0;
                            int nCategoryCode = -1;
                            int nPageCode = -1;

                            nResult = GetKeypadRecvData(bRecvData, nRecvSize, nLanguage, out keys, out nVersion, out nScaleType, out nKeyLayout, out nCategoryCode, out nPageCode);

                            if (nResult != RESULT.COMPLETE)
                            {
                                nCommState = 0;
                                break;
                            }

                            // Keys are attached to the page found by the reply's category and page
                            // codes. For block-wise alphabet reads each block is merged into the
                            // keys already stored, and a page that is not found drops the keys.
                            SerializeablePageData page = keyRecvData.KeypadData.GetPage(nCategoryCode, nPageCode);

                            if (page != null)
                            {
                                if (page.KeyData == null)
                                {
                                    page.KeyData = keys;
                                }
                                else
                                {
                                    page.KeyData = Function.MergeArrays<SerializableKeyData>(page.KeyData, keys);
                                }

                                // Each key gets a back-reference to its page, which GetSendPacket
                                // later reads through keyData[0].Page.
                                foreach (SerializableKeyData key in keys)
                                {
                                    key.Page = page;
                                }
                            }

                            // Alphabet keypads request another 64-key block while SendStep,
                            // already advanced by GetRecvPacket, is below TotalSendCount. For
                            // example, after the second block SendStep is 2 and the total 3,
                            // giving NEXT with RESULT_CONTINUE.
                            if (nScaleType == KeyParam.KEY_METRIC_TYPE.ALPHABEMT)
                            {
                                int nNowStep = 0;
                                int nTotalStep = 0;

                                if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET || scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                                {
                                    nNowStep = device.SendStep;
                                    nTotalStep = device.TotalSendCount;
                                }

                                if (nNowStep < nTotalStep)
                                {
                                    nCommState = COMM_STATE_NEXT;
                                    nResult = RESULT_CONTINUE;
                                    break;
                                }
                            }

                            // Once all blocks are in, the next item in the page sequence decides
                            // between NEXT and END.
                            seqData = keyRecvData.GetData(KeyV2RecvData.ReceiveType.PAGE) as ISeq;

                            if (seqData != null && seqData.IsAvailable(device.SendCountInOneStep + 1))
                            {
                                nCommState = COMM_STATE_NEXT;
                            }
                            else
                            {
                                nCommState = COMM_STATE_END;
                            }
                            nResult = RESULT.COMPLETE;
                        }
                    }
                    break;

                case 2: //plu image file name
                    {
                        int nDeptNo = -1;
                        int nPLUNo = -1;
                        string strImageFileName = string.Empty;

                        nResult = GetPLUImageFileName(bRecvData, nRecvSize, nLanguage, out nDeptNo, out nPLUNo, out strImageFileName);

                        if (nResult != RESULT.COMPLETE)
                        {
                            nCommState = 0;
                            break;
                        }

                        // An image name is added only when it is non-empty and no entry for the
                        // same department and PLU pair exists yet.
                        if (!string.IsNullOrEmpty(strImageFileName) &&
                            !keyRecvData.ImageNameList.Exists(image => image.nDepart == (ushort)nDeptNo && (int)image.nPLU == nPLUNo))
                        {
                            keyRecvData.ImageNameList.Add(new Plu_ImageName() { nDepart = (ushort)nDeptNo, nPLU = (uint)nPLUNo, strPictureFile = strImageFileName });
                        }

                        seqData = keyRecvData.GetData(KeyV2RecvData.ReceiveType.IMAGE_NAME) as ISeq;

                        if (seqData != null && seqData.IsAvailable(device.SendCountInOneStep + 1))
                        {
                            nCommState = COMM_STATE_NEXT;
                        }
                        else
                        {
                            nCommState = COMM_STATE_END;
                        }
                        nResult = RESULT.COMPLETE;
                    }
                    break;

                case 32: //category, page
                case 33:
                    {
                        int nErrorCode = LibCl5k.GetErrorCode(bRecvData);

                        // Errors 82 and 99 end the current listing. During a category read, the
                        // next category item decides NEXT or END. During a per-category page read,
                        // CurrentCategorySequence moves to the next category and
                        // SendCountInOneStep goes to -1, so the page request restarts at sequence
                        // 0.
                        if (nErrorCode == 82 || nErrorCode == 99)
                        {
                            switch (keyRecvData.CurrentDataType)
                            {
                                case KeyV2RecvData.ReceiveType.CATEGORY:
                                    seqData = keyRecvData.GetData(KeyV2RecvData.ReceiveType.CATEGORY) as ISeq;

                                    if (seqData != null && seqData.IsAvailable(device.SendCountInOneStep + 1))
                                    {
                                        nCommState = COMM_STATE_NEXT;
                                    }
                                    else
                                    {
                                        nCommState = COMM_STATE_END;
                                    }
                                    nResult = RESULT.COMPLETE;
                                    break;

                                case KeyV2RecvData.ReceiveType.CATEGORY_PAGE:
                                    seqData = keyRecvData.GetData(KeyV2RecvData.ReceiveType.CATEGORY) as ISeq;

                                    if (seqData != null && seqData.IsAvailable(keyRecvData.CurrentCategorySequence + 1))
                                    {
                                        keyRecvData.CurrentCategorySequence += 1;
                                        device.SendCountInOneStep = -1;
                                        nCommState = COMM_STATE_NEXT;
                                    }
                                    else
                                    {
                                        nCommState = COMM_STATE_END;
                                    }
                                    nResult = RESULT.COMPLETE;
                                    break;

                                default:
                                    break;
                            }
                        }
                        else if (nErrorCode != -1)
                        {
                            nCommState = 0;
                            nResult = 0;
                        }
                        else
                        {
                            // Without an error, the sub-command tells a category reply (8) from a
                            // page reply (9).
                            switch (LibCl5k.GetSubCommand(bRecvData))
                            {
                                case 8: //category
                                    {
                                        SerializableCategoryData category = null;

                                        nResult = GetCategoryRecvData(bRecvData, nRecvSize, nLanguage, out category, keyRecvData.KeypadData.KeypadData.Type);

                                        if (nResult != RESULT.COMPLETE)
                                        {
                                            nCommState = 0;
                                            break;
                                        }

                                        // Category codes are 1-based and must fit the keypad's
                                        // CategoryData array. For example, code 3 is stored at
                                        // index 2, while code 0 or a code past the array length
                                        // fails with result 0.
                                        if (category.Code < 1 || category.Code > keyRecvData.KeypadData.KeypadData.CategoryData.Length)
                                        {
                                            nCommState = 0;
                                            nResult = 0;
                                            break;
                                        }

                                        category.Keypad = keyRecvData.KeypadData.KeypadData;
                                        keyRecvData.KeypadData.KeypadData.CategoryData[(int)(category.Code - 1)] = category;

                                        seqData = keyRecvData.GetData(KeyV2RecvData.ReceiveType.CATEGORY) as ISeq;

                                        if (seqData != null && seqData.IsAvailable(device.SendCountInOneStep + 1))
                                        {
                                            nCommState = COMM_STATE_NEXT;
                                        }
                                        else
                                        {
                                            nCommState = COMM_STATE_END;
                                        }
                                        nResult = RESULT.COMPLETE;
                                    }
                                    break;

                                case 9: //page
                                    {
                                        int nKeysetNo = -1;
                                        SerializeablePageData page = null;

                                        nResult = GetPageRecvData(bRecvData, nRecvSize, nLanguage, out page, out nKeysetNo);

                                        if (nResult != RESULT.COMPLETE)
                                        {
                                            nCommState = 0;
                                            break;
                                        }

                                        SerializableCategoryData category = keyRecvData.KeypadData.GetCategory(nKeysetNo);

                                        // An unknown keyset number leaves the page unstored,
                                        // nResult at COMPLETE and nCommState as it came in.
                                        if (category == null)
                                        {
                                            break;
                                        }

                                        // Page codes are also 1-based and must fit the category's
                                        // PageData array.
                                        if (page.Code < 1 || page.Code > category.PageData.Length)
                                        {
                                            nCommState = 0;
                                            nResult = 0;
                                            break;
                                        }

                                        category.PageData[(int)(page.Code - 1)] = page;
                                        page.Category = category;

                                        // The counter becomes the page code minus one, and
                                        // GetRecvPacket next asks for sequence counter + 1. For
                                        // example, page 4 sets the counter to 3 and the next
                                        // request carries 4.
                                        device.SendCountInOneStep = (int)page.Code;
                                        device.SendCountInOneStep -= 1;
                                        nCommState = COMM_STATE_NEXT;
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    break;

                default:
                    // Unknown commands fall back to the classic parser with the original chunk and
                    // nRecvSize, which now holds the assembled size. The device buffer was reset
                    // above, so CheckRecvPacket treats this as a fresh frame.
                    recvData = Interprete4Upload(nLanguage, bArrData, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
            }

            return recvData;
        }

        /// <summary>
        /// Gathers a chunk into the device's receive buffer. It reports RESULT.COMPLETE once the
        /// buffered bytes reach the expected size, RESULT_RECEIVE_MORE while short, and
        /// RESULT.RECEIVE after clearing the buffer on overflow or a bad first byte. The expected
        /// size is derived once per frame from the four hex digits after the first 'L', plus the
        /// position after the first ':' and one checksum byte. For example, L0012 with ':' at index
        /// 14 gives 18 + 15 + 1 = 34.
        /// </summary>
        private static int CheckRecvKeyV2Pack(byte[] bArrRecvBuffer, int nRecvSize, int nCodePage, ref IConnect scaleConnect)
        {
            int nRet = RESULT_RECEIVE_MORE;
            int nCurrentSize = 0, nExpectedSize = 0, nConnWorkType = 0;
            byte[] btBuffer = null;
            int nDataPosition = 0;
            int nLengthPosition = 0;

            ScaleDevice device = (ScaleDevice)scaleConnect;

            nCurrentSize = device.m_nRecvCurSize;
            nExpectedSize = device.m_nRecvExpectSize;
            nConnWorkType = device.WorkType;
            btBuffer = device.m_arrRecvBuffer;

            // With bytes already buffered the chunk is appended; a chunk that would not fit throws
            // everything away.
            if (nCurrentSize > 0 && nRecvSize > 0)
            {
                if (nRecvSize > btBuffer.Length - nCurrentSize)
                {
                    Array.Clear(btBuffer, 0, btBuffer.Length);
                    device.m_nRecvCurSize = 0;
                    device.m_nRecvExpectSize = 0;
                    return RESULT.RECEIVE;
                }

                Array.Copy(bArrRecvBuffer, 0, btBuffer, nCurrentSize, nRecvSize);

                nCurrentSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(btBuffer, 0, btBuffer.Length);

                if (nRecvSize > btBuffer.Length)
                {
                    device.m_nRecvCurSize = 0;
                    device.m_nRecvExpectSize = 0;
                    return RESULT.RECEIVE;
                }

                Array.Copy(bArrRecvBuffer, 0, btBuffer, 0, nRecvSize);

                nCurrentSize = nRecvSize;
            }
            else
            {
                // A size of zero or less leaves all state untouched and reports that more is
                // needed.
                return nRet;
            }

            device.m_nRecvCurSize = nCurrentSize;

            // Only receive work types are length-checked; for any other work type the result stays
            // RESULT_RECEIVE_MORE.
            if (nConnWorkType == WORK_TYPE_RECEIVE || nConnWorkType == WORK_TYPE_RECEIVE_NEXT || nConnWorkType == WORK_TYPE_RECEIVE_EXTRA)
            {
                // The first byte must be ASCII 'W', 'R' or 'C', the letters that open the packets
                // built in this file.
                if (btBuffer[0] != 0x57 && btBuffer[0] != 0x52 && btBuffer[0] != 0x43)
                {
                    Array.Clear(btBuffer, 0, btBuffer.Length);
                    device.m_nRecvCurSize = 0;
                    device.m_nRecvExpectSize = 0;
                    return RESULT.RECEIVE;
                }

                // IndexOf returns -1 when the marker is absent, so nDataPosition stays 0 until ':'
                // arrives and the length is not read before that.
                nDataPosition = Array.IndexOf<byte>(btBuffer, 0x3A) + 1;   /* 0x3A - ':' */
                nLengthPosition = Array.IndexOf<byte>(btBuffer, 0x4C) + 1; /* 0x4C - 'L' */

                // The length is read only once per frame, while the expected size is still 0 and
                // the ':' has been received.
                if (nExpectedSize == 0 && nDataPosition > 0 && nCurrentSize >= nDataPosition && nLengthPosition <= btBuffer.Length - 4)
                {
                    byte[] btLength = new byte[4];
                    Buffer.BlockCopy(btBuffer, nLengthPosition, btLength, 0, 4);

                    nExpectedSize = Extensions.ConvertHexStringTo<int>(Encoding.GetEncoding(nCodePage).GetString(btLength), 0);
                    nExpectedSize += nDataPosition + 1;

                    device.m_nRecvExpectSize = nExpectedSize;
                }

                if (nCurrentSize >= nExpectedSize && nExpectedSize > 0)
                {
                    nRet = RESULT.COMPLETE;
                }
            }

            return nRet;
        }

        #endregion

        /// <summary>
        /// Entry point for building an outgoing packet. The device's WorkType picks GetSendPacket
        /// for send and delete work, or GetRecvPacket for receive work. Connections other than
        /// ethernet or serial, and other work types including RECEIVE_NEXT, return null with
        /// nResult unchanged.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] bRet = null;
            int nWorkType = 0;
            int nKind = scaleConnect.GetKind();

            if (nKind == CONNECT_KIND.ETHERNET || nKind == CONNECT_KIND.SERIAL)
            {
                nWorkType = ((ScaleDevice)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case WORK_TYPE_SEND:
                case WORK_TYPE_DELETE:
                case WORK_TYPE_DELETE_ALL:
                    bRet = GetSendPacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case WORK_TYPE_RECEIVE:
                    bRet = GetRecvPacket(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return bRet;
        }

        /// <summary>
        /// Entry point for a received chunk. WorkType routes write replies to Interprete4Download,
        /// receive replies (RECEIVE or RECEIVE_NEXT) to GetRecvData and delete replies to
        /// Interprete4Delete. Any other type, or a connection that is not a ScaleDevice, returns
        /// null.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData nowData = null;
            int nWorkType = 0;

            if (scaleConnect is ScaleDevice)
            {
                nWorkType = ((ScaleDevice)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case WORK_TYPE_SEND:
                    nowData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case WORK_TYPE_RECEIVE:
                case WORK_TYPE_RECEIVE_NEXT:
                    nowData = GetRecvData(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case WORK_TYPE_DELETE:
                case WORK_TYPE_DELETE_ALL:
                    nowData = Interprete4Delete(nLanguage, scaleConnect, btRecvBuffer, nRecvSize, ref nResult, ref nCommState);
                    break;
            }

            return nowData;
        }

        #region Old
        /// <summary>
        /// Make send buffer
        /// </summary>
        /// <param name="scaleConnect"></param>
        /// <param name="nLanguage"></param>
        /// <param name="sendData"></param>
        /// <param name="nResult"></param>
        /// <returns></returns>
        private static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {

            // Builds the next classic keypad write for the step GetNextStep picks after the
            // device's SendStep. The step can be the function-key table, a category's PLU table,
            // the clerk list, one key's design record or the product numbers. The data goes into a
            // 4096-byte work buffer with a checksum byte after it, behind an ASCII W04F or W60F
            // header carrying a packed hex code and the data length. The step, and on the first
            // call the category, are stored on the device for Interprete4Download.
            byte[] bRet = null;
            byte[] bSendBuffer = null;

            byte[] bPrepareBuffer = new byte[4096];
            string strPrepare = "";
            int nStep = 0;
            int nCategory = 0;
            int nPage = 0;
            int nSentCount = 0;
            int nLastStep = 0;
            int nKeyIndex = 0;
            int nMax = 0;
            // Each design record is 10 bytes: four style bytes and two RGB triples.
            int nDesignDataSize = 10;
            int nKeysPerPage = 0;
            int nNumber = 0;
            int nClerkCount = 0;
            int nMetricType = 0;
            // Total key slots across pages for the CL7200 Dual_BENCH layout; it becomes 1000 when
            // the session's country string is UA.
            int nMaxKey = 200;

            int i;
            int j;
            int nLength = 0;
            int dataSize = 0;

            ScaleKey key = (ScaleKey)sendData;
            int nModel = 0;
            string strVersion = "";

            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
            {
                nModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
            }
            else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                nModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
            }

            int nKeyType = key.GetSubData();

            // CL7200 Dual_BENCH sends neither function keys nor clerks. Its grid per page is
            // nPluCategory x nPluPage, and the page count is nMaxKey divided by that grid. For
            // example, CODE_5x6_0 gives 8 x 5 = 40 keys and 200 / 40 = 5 pages.
            if (nModel == SCALE.MODEL.CL7200 && nKeyType == KEY.KEY_TYPE.Dual_BENCH)
            {
                key.m_blSendFunction = false;
                key.m_blSendClerk = false;
                int nPluCategory = 0;
                int nPluPage = 0;

                nMetricType = key.nSelfMetrixType;

                switch (key.nSelfMetrixType)
                {
                    case KEY.SELF_METRIC_TYPE.CODE_4x5_5:
                        nPluCategory = 6;
                        nPluPage = 3;
                        break;

                    case KEY.SELF_METRIC_TYPE.CODE_5x5_0:
                        nPluCategory = 7;
                        nPluPage = 4;
                        break;

                    case KEY.SELF_METRIC_TYPE.CODE_5x6_0:
                        nPluCategory = 8;
                        nPluPage = 5;
                        break;

                    case KEY.SELF_METRIC_TYPE.CODE_6x7_0:
                        nPluCategory = 9;
                        nPluPage = 6;
                        break;

                    default:
                        // Other metric types take GetKeyMax keys per page in a single row.
                        nPluCategory = GetKeyMax(nKeyType, nMetricType);
                        nPluPage = 1;
                        break;
                }

                if(scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                {
                   if ( ((Zaldetor.Ethernet.Client)scaleConnect).Session.mStrCountry.Equals("UA"))
                   {
                       nMaxKey = 1000;
                   }
                }
                else if(scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                {
                    if ( ((Zaldetor.Serial.Port)scaleConnect).Session.mStrCountry.Equals("UA"))
                    {
                        nMaxKey = 1000;
                    }
                }

                nKeysPerPage = nPluCategory * nPluPage;
                nNumber = nMaxKey / nKeysPerPage;
            }
            else if (nKeyType == KEY.KEY_TYPE.SELF)
            {
                // SELF keys on a CL5000 or CL5500 skip the function-key step.
                if (nModel == SCALE.MODEL.CL5000 || nModel == SCALE.MODEL.CL5500)
                {
                    key.m_blSendFunction = false;
                }
            }

            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
            {
                strVersion = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();

                // The first call picks the first used category (1-based) and stores it on the
                // device; later calls reuse it until Interprete4Download moves on.
                if (((ScaleDevice)scaleConnect).SendKeyCategory < 1)
                {
                    nCategory = GetNextCategory(0, key);
                    ((ScaleDevice)scaleConnect).SendKeyCategory = nCategory;
                }
                else
                {
                    nCategory = ((ScaleDevice)scaleConnect).SendKeyCategory;
                }

                nLastStep = ((ScaleDevice)scaleConnect).SendStep;
                // When the next step is KEY_DESIGN or KEY_PLUIMAGE and differs from the last one,
                // SendCountInOneStep restarts at 0. nSentCount is then the index of the record to
                // send.
                nStep = GetNextStep(nModel, ((ScaleDevice)scaleConnect).SendStep, ((ScaleDevice)scaleConnect).SendCountInOneStep, key, nMaxKey);

                if (nStep == KEY.SEND_STEP.KEY_DESIGN || nStep == KEY.SEND_STEP.KEY_PLUIMAGE)
                {
                    if (nLastStep != nStep)
                    {
                        ((ScaleDevice)scaleConnect).SendCountInOneStep = 0;
                    }

                    nSentCount = ((ScaleDevice)scaleConnect).SendCountInOneStep;
                }
            }
            else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                // The serial branch does the same work through the serial port type.
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();

                if (((Zaldetor.Serial.Port)scaleConnect).SendKeyCategory < 1)
                {
                    nCategory = GetNextCategory(0, key);
                    ((Zaldetor.Serial.Port)scaleConnect).SendKeyCategory = nCategory;
                }
                else
                {
                    nCategory = ((Zaldetor.Serial.Port)scaleConnect).SendKeyCategory;
                }

                nLastStep = ((Zaldetor.Serial.Port)scaleConnect).SendStep;
                nStep = GetNextStep(nModel, ((Zaldetor.Serial.Port)scaleConnect).SendStep, ((Zaldetor.Serial.Port)scaleConnect).SendCountInOneStep, key, nMaxKey);

                if (nStep == KEY.SEND_STEP.KEY_DESIGN || nStep == KEY.SEND_STEP.KEY_PLUIMAGE)
                {
                    if (nLastStep != nStep)
                    {
                        ((Zaldetor.Serial.Port)scaleConnect).SendCountInOneStep = 0;
                    }

                    nSentCount = ((Zaldetor.Serial.Port)scaleConnect).SendCountInOneStep;
                }
            }
            int nDataVer = VERSION.GetIntDataVer(strVersion);
            string sSVersion = VERSION.GetStrFwVer(strVersion);

            // A key set number below 1 is rejected before any data is built.
            if (key.nNo < 1)
            {
                nResult = RESULT.INVALID_PARAM;
                return bSendBuffer;
            }

            ushort nKeyHard = 0;

            ushort[] arrConvData;

            arrConvData = new ushort[256];

            // Keys per page for this key type, e.g. 72 for POLE or 48 for BENCH.
            int nMaxPLUPerPage = GetKeyMax(nKeyType, nMetricType);

            switch (nStep)
            {
                case WorkHandler.STEP.KEY:
                    ///prepare data for download key function
                    for (i = 0; i < 128; i++)
                    {
                        arrConvData[i] = 0xFFFF;
                        arrConvData[i + 128] = 0xFFFF;
                    }

                    for (i = 0; i < nMaxPLUPerPage; i++)
                    {
                        switch (nKeyType)
                        {
                            case KEY.KEY_TYPE.SELF: nKeyHard = KeyHardMap.SELF100_KEY_HARDMAP[i]; break;
                            case KEY.KEY_TYPE.CL5200_BENCH: nKeyHard = KeyHardMap.CL5200_BENCH_KEY_HARDMAP[i]; break;
                            case KEY.KEY_TYPE.BENCH: nKeyHard = KeyHardMap.BENCH_KEY_HARDMAP[i]; break;
                            case KEY.KEY_TYPE.POLE:
                            case KEY.KEY_TYPE.Kitchen_POLE:
                            case KEY.KEY_TYPE.DIRECTION_CONTROL:
                                nKeyHard = KeyHardMap.POLE_KEY_HARDMAP[i]; break;
                            case KEY.KEY_TYPE.HANGIG: nKeyHard = KeyHardMap.HANGING_KEY_HARDMAP[i]; break;
                            case KEY.KEY_TYPE.DOUBLE_KEYBOARD: nKeyHard = KeyHardMap.DOUBLE_KEY_HARDMAP[i]; break;
                        }

                        // Codes from 0x400 up to 0x4FF are sent as 0xFFFF.
                        if (key.arrFunctionPage[nPage].arrFunction[i] >= 0x400 && key.arrFunctionPage[nPage].arrFunction[i] < 0x500)
                        {
                            arrConvData[nKeyHard] = 0xFFFF;
                        }
                        else
                        {
                            arrConvData[nKeyHard] = (ushort)key.arrFunctionPage[nPage].arrFunction[i];
                        }

                        if (key.arrFunctionPage[nPage + 1].arrFunction[i] >= 0x400 && key.arrFunctionPage[nPage + 1].arrFunction[i] < 0x500)
                        {
                            arrConvData[nKeyHard + 128] = 0xFFFF;
                        }
                        else
                        {
                            // A zero code on the second page falls back to the first page's code
                            // for the same key.
                            if (key.arrFunctionPage[nPage + 1].arrFunction[i] == 0)
                            {
                                arrConvData[nKeyHard + 128] = (ushort)key.arrFunctionPage[nPage].arrFunction[i];
                            }
                            else
                            {
                                arrConvData[nKeyHard + 128] = (ushort)key.arrFunctionPage[nPage + 1].arrFunction[i];
                            }
                        }
                    }

                    // CL5500 double keyboards have ten extra keys after the regular ones, and they
                    // are taken from function page 0 only.
                    if (nModel == SCALE.MODEL.CL5500 && nKeyType == KEY.KEY_TYPE.DOUBLE_KEYBOARD)
                    {
                        int nKeyOffset = 0;

                        for (i = 0; i < 10; i++)
                        {
                            nKeyOffset = nMaxPLUPerPage + i;
                            nKeyHard = KeyHardMap.DOUBLE_KEY_HARDMAP[nKeyOffset];
                            if (key.arrFunctionPage[0].arrFunction[nKeyOffset] >= 0x400 && key.arrFunctionPage[0].arrFunction[nKeyOffset] < 0x500)
                            {
                                arrConvData[nKeyHard] = 0xFFFF;
                            }
                            else
                            {
                                arrConvData[nKeyHard] = (ushort)key.arrFunctionPage[0].arrFunction[nKeyOffset];
                            }
                        }
                    }
                    // 256 entries of 2 bytes give 512 data bytes in BitConverter's byte order.
                    for (i = 0; i < 256; i++)
                    {
                        Buffer.BlockCopy(BitConverter.GetBytes(arrConvData[i]), 0, bPrepareBuffer, nLength, 2);
                        nLength += 2;
                    }
                    if (nKeyType == KEY_TYPE_EXT_POLE)
                    {
                        if (nModel == SCALE.MODEL.CL5200)
                        {
                            nKeyType = KEY_TYPE_CL5200_EXT_POLE;
                        }
                    }

                    // The header code puts the key type above the low byte 10. For example, key
                    // type 3 gives 0x030A, written as W04F030A,0000L200: for the 512-byte table.
                    nMax = 10;
                    nKeyType <<= 8;
                    nMax |= nKeyType;
                    dataSize = nLength;
                    // The checksum covers only the data and is stored right after it; dataSize
                    // then grows by one so the copy below includes it.
                    bPrepareBuffer[nLength++] = CHECKSUM.GetBcc(bPrepareBuffer, 0, dataSize);
                    
                    strPrepare = string.Format("W04F{0:X4},0000L{1:X3}:", nMax, dataSize);
                    
                    dataSize = nLength;

                    // Single-packet steps leave the per-step counter at 0.
                    if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                    {
                        ((Zaldetor.Ethernet.Client)scaleConnect).SendCountInOneStep = 0;
                    }
                    else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                    {
                        ((Zaldetor.Serial.Port)scaleConnect).SendCountInOneStep = 0;
                    }
                    break;
                    
                case WorkHandler.STEP.PLU:
                    // CL7200 Dual_BENCH writes all pages of the category in one packet. Each PLU
                    // number is 4 bytes at (page * keysPerPage + key) * 4, and the length covers
                    // nMaxKey slots, e.g. 200 * 4 = 800 bytes, written L320.
                    if( nModel == SCALE.MODEL.CL7200 && nKeyType == KEY.KEY_TYPE.Dual_BENCH)
                    {
                        for (j = 0; j < nNumber; j++)
                        {
                            for (i = 0; i < nKeysPerPage; i++)
                            {
                                nLength = (j * nKeysPerPage + i) * 4;
                                Buffer.BlockCopy(BitConverter.GetBytes(key.arrPLUCategory[nCategory - 1].arrPLUPage[j].arrPlu[i]), 0, bPrepareBuffer, nLength, 4);
                            }
                        }
                        // The code packs category + 20 in the low byte, the key type in the next
                        // byte and the metric type above it, written as six hex digits.
                        nMax = nCategory + 20;
                        nKeyType <<= 8;
                        nMax |= nKeyType;
                        nMetricType <<= 16;
                        nMax |= nMetricType;
                        nLength = nMaxKey * 4;
                        dataSize = nLength;
                        bPrepareBuffer[nLength++] = CHECKSUM.GetBcc(bPrepareBuffer, 0, dataSize);

                        strPrepare = string.Format("W04F{0:X6},0000L{1:X3}:", nMax, dataSize);
                        dataSize = nLength;
                    }
                    else
                    {
                        // Other layouts send two pages: nMaxPLUPerPage 4-byte PLU numbers from
                        // page nPage, then the same count from page nPage + 1.
                        for (i = 0; i < nMaxPLUPerPage; i++)
                        {
                            nLength = i * 4;
                            Buffer.BlockCopy(BitConverter.GetBytes(key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrPlu[i]), 0, bPrepareBuffer, nLength, 4);
                            nLength = (i + nMaxPLUPerPage) * 4;
                            Buffer.BlockCopy(BitConverter.GetBytes(key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage + 1].arrPlu[i]), 0, bPrepareBuffer, nLength, 4);
                        }
                        // SELF on CL5000/CL5500 is sent as Dual_BENCH with code Dual_BENCH + 21
                        // instead of category + 20.
                        if (nKeyType == KEY.KEY_TYPE.SELF && (nModel == SCALE.MODEL.CL5000 || nModel == SCALE.MODEL.CL5500))
                        {
                            nKeyType = KEY.KEY_TYPE.Dual_BENCH;
                            nMax = nKeyType + 21;
                        }
                        else
                        {
                            nMax = nCategory + 20;
                        }

                        if (nKeyType == KEY_TYPE_EXT_POLE)
                        {
                            if (nModel == SCALE.MODEL.CL5200)
                            {
                                nKeyType = KEY_TYPE_CL5200_EXT_POLE;
                            }
                        }
                        
                        nKeyType <<= 8;
                        nMax |= nKeyType;
                        // The data length is fixed at 640 bytes whatever the key count. For
                        // example, two pages of 72 POLE keys fill 576 bytes and the rest stays
                        // zero from the fresh work buffer.
                        nLength = 1280 / 2;
                        dataSize = nLength;
                        bPrepareBuffer[nLength++] = CHECKSUM.GetBcc(bPrepareBuffer, 0, dataSize);
                        
                        strPrepare = string.Format("W04F{0:X4},0000L{1:X3}:", nMax, dataSize);
                        
                        dataSize = nLength;
                    }

                    if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                    {
                        ((Zaldetor.Ethernet.Client)scaleConnect).SendCountInOneStep = 0;
                    }
                    else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                    {
                        ((Zaldetor.Serial.Port)scaleConnect).SendCountInOneStep = 0;
                    }
                    break;
                    
                case WorkHandler.STEP.CLERK:
                    // Clerk numbers are 2 bytes each, and the length runs to the last nonzero
                    // clerk. For example, clerks 5, 0, 7, 0 send 6 bytes with a zero gap.
                    for (i = 0; i < key.arrClerk.Length; i++)
                    {
                        nLength = i * 2;
                        if (key.arrClerk[i] > 0)
                        {
                            nClerkCount = i + 1;
                            Buffer.BlockCopy(BitConverter.GetBytes(key.arrClerk[i]), 0, bPrepareBuffer, nLength, 2);
                        }
                    }
                    if (nKeyType == KEY_TYPE_EXT_POLE)
                    {
                        if (nModel == SCALE.MODEL.CL5200)
                        {
                            nKeyType = KEY_TYPE_CL5200_EXT_POLE;
                        }
                    }

                    // Code 31 goes in the low byte with the key type above it.
                    nMax = 31;
                    nKeyType <<= 8;
                    nMax |= nKeyType;
                    nLength = nClerkCount * 2;
                    dataSize = nLength;
                    bPrepareBuffer[nLength++] = CHECKSUM.GetBcc(bPrepareBuffer, 0, dataSize);

                    strPrepare = string.Format("W04F{0:X4},0000L{1:X3}:", nMax, dataSize);
                    dataSize = nLength;

                    if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                    {
                        ((Zaldetor.Ethernet.Client)scaleConnect).SendCountInOneStep = 0;
                    }
                    else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                    {
                        ((Zaldetor.Serial.Port)scaleConnect).SendCountInOneStep = 0;
                    }
                    break;

                case WorkHandler.STEP.DESIGN:
                    // Design steps send one key's 10-byte record per packet, chosen by nSentCount,
                    // with the 1-based key index in the header.
                    nLength = 0;
                    nKeyIndex = 0;
                    if( nModel == SCALE.MODEL.CL7200 && nKeyType == KEY.KEY_TYPE.Dual_BENCH)
                    {
                        // nSentCount is split into page and key; for example, 45 with 40 keys per
                        // page gives page 1, key 5.
                        nPage = nSentCount / nKeysPerPage;
                        nKeyIndex = nSentCount % nKeysPerPage;

                        bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].nFontSize;
                        bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].nKeySize;
                        bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].nFontColorCode;
                        bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].nBackColorCode;
                        for (i = 0; i < 3; i++)
                        {
                            bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].arrFontColorRGB[i];
                        }
                        for (i = 0; i < 3; i++)
                        {
                            bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].arrBackColorRGB[i];
                        }

                        nMax = nCategory + 20;
                        nKeyType <<= 8;
                        nMax |= nKeyType;
                        nMetricType <<= 16;
                        nMax |= nMetricType;

                        nLength  = nDesignDataSize;
                        dataSize = nLength;
                        bPrepareBuffer[nLength++] = CHECKSUM.GetBcc(bPrepareBuffer, 0, dataSize);

                        // For example, nSentCount 45 is written as index 002E, the 46th record.
                        strPrepare = string.Format("W60F{0:X6},{1:X4}L{2:X3}:", nMax, nSentCount + 1, dataSize);
                        dataSize = nLength;
                    }
                    else
                    {
                        // Other layouts index across two pages: 0 to max-1 from page nPage and max
                        // to 2*max-1 from page nPage + 1. Double keyboards, and counts past both
                        // pages, send a zeroed 10-byte record.
                        if (nKeyType != KEY.KEY_TYPE.DOUBLE_KEYBOARD)
                        {
                            nLength = 0;

                            if(nSentCount < nMaxPLUPerPage )
                            {
                                nKeyIndex = nSentCount;

                                bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].nFontSize;
                                bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].nKeySize;
                                bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].nFontColorCode;
                                bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].nBackColorCode;
                                for (i = 0; i < 3; i++)
                                {
                                    bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].arrFontColorRGB[i];
                                }
                                for (i = 0; i < 3; i++)
                                {
                                    bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage].arrDesign[nKeyIndex].arrBackColorRGB[i];
                                }
                            }
                            else if (nSentCount < nMaxPLUPerPage * 2)
                            {
                                nKeyIndex = nSentCount - nMaxPLUPerPage;

                                bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage+1].arrDesign[nKeyIndex].nFontSize;
                                bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage+1].arrDesign[nKeyIndex].nKeySize;
                                bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage+1].arrDesign[nKeyIndex].nFontColorCode;
                                bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage+1].arrDesign[nKeyIndex].nBackColorCode;
                                for (i = 0; i < 3; i++)
                                {
                                    bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage + 1].arrDesign[nKeyIndex].arrFontColorRGB[i];
                                }
                                for (i = 0; i < 3; i++)
                                {
                                    bPrepareBuffer[nLength++] = key.arrPLUCategory[nCategory - 1].arrPLUPage[nPage + 1].arrDesign[nKeyIndex].arrBackColorRGB[i];
                                }
                            }
                        }
                        if (nKeyType == KEY_TYPE_EXT_POLE)
                        {
                            if (nModel == SCALE.MODEL.CL5200)
                            {
                                nKeyType = KEY_TYPE_CL5200_EXT_POLE;
                            }
                        }

                        nMax = nCategory + 20;
                        nKeyType <<= 8;
                        nMax |= nKeyType;
                        nLength = nDesignDataSize;
                        dataSize = nLength;
                        bPrepareBuffer[nLength++] = CHECKSUM.GetBcc(bPrepareBuffer, 0, dataSize);

                        strPrepare = string.Format("W60F{0:X4},{1:X4}L{2:X3}:", nMax, nSentCount + 1, dataSize);
                        dataSize = nLength;

                    }
                    break;

                case WorkHandler.STEP.PRODUCT:
                    nLength = 0;
                    nKeyIndex = 0;
                    
                    // Only CL7200 Dual_BENCH builds product data: 2 bytes per key for every page
                    // of the category, with category + 50 in the low byte of the code.
                    if( nModel == SCALE.MODEL.CL7200 && nKeyType == KEY.KEY_TYPE.Dual_BENCH)
                    {
                        for (j = 0; j < nNumber; j++)
                        {
                            for (i = 0; i < nKeysPerPage; i++)
                            {
                                nLength = (j * nKeysPerPage + i) * 2;
                                Buffer.BlockCopy(BitConverter.GetBytes(key.arrPLUCategory[nCategory - 1].arrPLUPage[j].arrProductNo[i]), 0, bPrepareBuffer, nLength, 2);
                            }
                        }
                        nMax = nCategory + 50;
                        nKeyType <<= 8;
                        nMax |= nKeyType;
                        nMetricType <<= 16;
                        nMax |= nMetricType;
                        nLength = nMaxKey * 2;
                        dataSize = nLength;
                        bPrepareBuffer[nLength++] = CHECKSUM.GetBcc(bPrepareBuffer, 0, dataSize);

                        strPrepare = string.Format("W04F{0:X6},0000L{1:X3}:", nMax, dataSize);
                        dataSize = nLength;
                    }
                    break;
            }


            nLength = 0;
            // The header is encoded with the caller's language setting and followed by dataSize
            // bytes of the work buffer, checksum included.
            bRet = Language.GetBufferAsCodePage(strPrepare, nLanguage);
            if (bSendBuffer == null)
            {
                bSendBuffer = new byte[dataSize + bRet.Length];
            }

            Buffer.BlockCopy(bRet, 0, bSendBuffer, nLength, bRet.Length);
            nLength += bRet.Length;

            Buffer.BlockCopy(bPrepareBuffer, 0, bSendBuffer, nLength, dataSize);
            nLength += dataSize;
            

            // Storing the step lets the next call's GetNextStep continue after it.
            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
            {
                ((Zaldetor.Ethernet.Client)scaleConnect).SendStep = nStep;
            }
            else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                ((Zaldetor.Serial.Port)scaleConnect).SendStep = nStep;
            }

            nResult = RESULT.COMPLETE;

            return bSendBuffer;
        }

        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds a classic keypad read request for the step after the device's SendStep. R04F
            // carries a two-hex-digit table code: 11 for function keys, category + 20 for PLUs, 31
            // for clerks or category + 50 for products. R60F carries the table code and a 1-based
            // key index for one design record. The text ends with 0x0A, and the step is stored on
            // the device for Interprete4Upload.
            byte[] bRet = null;
            byte[] bSendBuffer = null;

            string strPrepare = "";
            int nStep = 0;
            int nCategory = 0;
            int nPage = 0;
            int nSentCount = 0;
            int nMax = 10;
            int nMaxKey = 200;
            
            ScaleKey key = (ScaleKey)sendData;
            int nModel = 0;
            int nKeyType = key.GetSubData();

            string strVersion = "";

            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
            {
                nModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
            }
            else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                nModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
            }

            // CL7200 Dual_BENCH reads no function or clerk tables, and the UA session setting
            // raises the key total to 1000.
            if (nModel == SCALE.MODEL.CL7200 && nKeyType == KEY.KEY_TYPE.Dual_BENCH)
            {
                key.m_blSendFunction = false;
                key.m_blSendClerk = false;

                if(scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                {
                   if ( ((Zaldetor.Ethernet.Client)scaleConnect).Session.mStrCountry.Equals("UA"))
                   {
                       nMaxKey = 1000;
                   }
                }
                else if(scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                {
                    if ( ((Zaldetor.Serial.Port)scaleConnect).Session.mStrCountry.Equals("UA"))
                    {
                        nMaxKey = 1000;
                    }
                }
            }
            else if (nKeyType == KEY.KEY_TYPE.SELF)
            {
                // SELF on CL5000/CL5500 is read as Dual_BENCH, with function keys and clerks
                // skipped.
                if (nModel == SCALE.MODEL.CL5000 || nModel == SCALE.MODEL.CL5500)
                {
                    key.m_blSendClerk = false;
                    key.m_blSendFunction = false;

                    nKeyType = KEY.KEY_TYPE.Dual_BENCH;
                }
            }

            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
            {
                strVersion = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();

                if (((Zaldetor.Ethernet.Client)scaleConnect).SendKeyCategory < 1)
                {
                    nCategory = GetNextCategory(0, key);
                    ((Zaldetor.Ethernet.Client)scaleConnect).SendKeyCategory = nCategory;
                }
                else
                {
                    nCategory = ((Zaldetor.Ethernet.Client)scaleConnect).SendKeyCategory;
                }

                ((Zaldetor.Ethernet.Client)scaleConnect).SendKeyCategory = nCategory;

                // nPage holds the previous step here and serves only to detect a step change.
                nPage = ((Zaldetor.Ethernet.Client)scaleConnect).SendStep;
                nStep = GetNextStep(nModel, ((Zaldetor.Ethernet.Client)scaleConnect).SendStep, ((Zaldetor.Ethernet.Client)scaleConnect).SendCountInOneStep, key, nMaxKey);

                if (nStep == KEY.SEND_STEP.KEY_DESIGN || nStep == KEY.SEND_STEP.KEY_PLUIMAGE)
                {
                    if (nPage != nStep)
                    {
                        ((Zaldetor.Ethernet.Client)scaleConnect).SendCountInOneStep = 0;
                    }

                    nSentCount = ((Zaldetor.Ethernet.Client)scaleConnect).SendCountInOneStep;
                }
            }
            else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                strVersion = ((Zaldetor.Serial.Port)scaleConnect).ScaleInfo.GetVersion();

                if (((Zaldetor.Serial.Port)scaleConnect).SendKeyCategory < 1)
                {
                    nCategory = GetNextCategory(0, key);
                    ((Zaldetor.Serial.Port)scaleConnect).SendKeyCategory = nCategory;
                }
                else
                {
                    nCategory = ((Zaldetor.Serial.Port)scaleConnect).SendKeyCategory;
                }

                ((Zaldetor.Serial.Port)scaleConnect).SendKeyCategory = nCategory;

                nPage = ((Zaldetor.Serial.Port)scaleConnect).SendStep;
                nStep = GetNextStep(nModel, ((Zaldetor.Serial.Port)scaleConnect).SendStep, ((Zaldetor.Serial.Port)scaleConnect).SendCountInOneStep, key, nMaxKey);

                if (nStep == KEY.SEND_STEP.KEY_DESIGN || nStep == KEY.SEND_STEP.KEY_PLUIMAGE)
                {
                    if (nPage != nStep)
                    {
                        ((Zaldetor.Serial.Port)scaleConnect).SendCountInOneStep = 0;
                    }

                    nSentCount = ((Zaldetor.Serial.Port)scaleConnect).SendCountInOneStep;
                }
            }
            
            
            int nDataVer = VERSION.GetIntDataVer(strVersion);
            string sSVersion = VERSION.GetStrFwVer(strVersion);
                    
            if (key.nNo < 1)
            {
                nResult = RESULT.INVALID_PARAM;
                return bSendBuffer;
            }

            // Design requests go on while the key index is below keys per page times pages, e.g.
            // 48 x 2 = 96 for BENCH.
            int nMaxPLUPerPage = GetKeyMax(nKeyType, key.nSelfMetrixType);
            int nTotalPage = GetMaxPage(nModel, nKeyType, key.nSelfMetrixType, nMaxKey);

            switch (nStep)
            {
                case WorkHandler.STEP.KEY:
                    nMax = 11;
                    strPrepare = string.Format("R04F{0:X2},0000", nMax);
                    break;

                case WorkHandler.STEP.PLU:
                    // SELF read as Dual_BENCH on CL5000/CL5500 uses the fixed code Dual_BENCH +
                    // 21, as the write side does.
                    if (nKeyType == KEY.KEY_TYPE.Dual_BENCH && (nModel == SCALE.MODEL.CL5000 || nModel == SCALE.MODEL.CL5500))
                    {
                        nMax = nKeyType + 21;
                    }
                    else
                    {
                        nMax = nCategory + 20;
                    }
                    strPrepare = string.Format("R04F{0:X2},0000", nMax);
                    break;

                case WorkHandler.STEP.CLERK:
                    nMax = 31;
                    strPrepare = string.Format("R04F{0:X2},0000", nMax);
                    break;

                case WorkHandler.STEP.DESIGN:
                    // Once every design record has been requested, strPrepare stays empty.
                    if (nSentCount < nMaxPLUPerPage * nTotalPage)
                    {
                        nMax = nCategory + 20;
                        strPrepare = string.Format("R60F{0:X2},{1:X4}", nMax, nSentCount + 1);
                    }
                    break;
                case WorkHandler.STEP.PRODUCT:
                    if( nModel == SCALE.MODEL.CL7200 && nKeyType == KEY.KEY_TYPE.Dual_BENCH)
                    {
                        nMax = nCategory + 50;
                        strPrepare = string.Format("R04F{0:X2},0000", nMax);
                    }
                    break;
            }

            
            bRet = Language.GetBufferAsCodePage(strPrepare, nLanguage);
            
            if (bSendBuffer == null)
            {
                bSendBuffer = new byte[bRet.Length + 1];
            }

            Buffer.BlockCopy(bRet, 0, bSendBuffer, 0, bRet.Length);
            // Every request ends with 0x0A after the encoded text.
            bSendBuffer[bRet.Length] = 0x0A;

            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
            {
                ((Zaldetor.Ethernet.Client)scaleConnect).SendStep = nStep;
            }
            else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                ((Zaldetor.Serial.Port)scaleConnect).SendStep = nStep;
            }

            nResult = RESULT.COMPLETE;

            return bSendBuffer;
        }

        /// <summary>
        /// Returns null for every input, as do Make4Delete and Make4DeleteOne below.
        /// </summary>
        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        public static byte[] Make4Delete(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        /// <summary>
        /// Parse recieved buffer
        /// </summary>
        /// <param name="btNowBuffer"></param>
        /// <param name="nNowSize"></param>
        /// <param name="scaleConnect"></param>
        /// <param name="nResult"></param>
        /// <param name="nCommState"></param>
        /// <returns></returns>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Parses the scale's reply to a write. After CheckRecvPacket completes the frame, the
            // byte at the data position decides: ASCII 'O' carries a four-hex-digit status, 'E' a
            // two-hex-digit error, and anything else is a NACK. On a good status it decides
            // whether more packets follow and reports RESULT_CONTINUE or RESULT.SUCCESS. Classic
            // keys ask GetNextStep and then GetNextCategory, while version-2 alphabet keypads
            // compare SendStep with TotalSendCount. The returned ScaleKey is a new empty object,
            // and progress lives on the device.
            ScaleKey key = new ScaleKey();

            // An empty reply sets a NACK state and leaves nResult as it came in.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = RESULT.NACK;
                return key;
            }

            int nSizePerKey = 0;

            // Until the frame is complete the check's result goes back to the caller unchanged.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref nSizePerKey, ref scaleConnect);

            if (nResult != RESULT.COMPLETE)
                return key;

            byte[] btNewBuffer = null;
            int nNewSize = 0;

            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET || scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                ScaleDevice scale = (ScaleDevice)scaleConnect;

                nNewSize = scale.m_nRecvCurSize;
                btNewBuffer = scale.m_arrRecvBuffer;
            }

            int nModel = 0;
            int idx = 0;
            int nLength = 0;
            byte[] btValue;
            int nValue = 0;
            int nCategory = 0;

            // RecvHandler.GetDataPosition finds the status byte in the assembled buffer; a
            // position at or past the end changes nothing.
            idx = RecvHandler.GetDataPosition(btNewBuffer, nNewSize);

            if (idx < nNewSize)
            {
                if (btNewBuffer[idx] == 0x4F)
                {
                    idx++;
                    nLength = 4;
                    btValue = new byte[nLength];
                    Buffer.BlockCopy(btNewBuffer, idx, btValue, 0, nLength);
                    nValue = Convert.ToInt32(Language.GetStringOfBuffer(btValue).Trim(), 16);

                    // Success and the SELF_NOT_SET error are both treated as success; other status
                    // codes go to nCommState as they are.
                    if (nValue == RESULT.SUCCESS || nValue == ERROR.SELF_NOT_SET)
                    {
                        nCommState = RESULT.SUCCESS;
                    }
                    else
                    {
                        nCommState = nValue;
                    }

                    ScaleKey sendKey = null;

                    int nMaxKey = 200;

                    nCategory = 0;

                    if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET || scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                    {
                        IData nowData = ((ScaleDevice)scaleConnect).TempData.arrData[0];

                        // The category, step and count just sent are read back as Make4Download
                        // stored them.
                        nCategory = ((ScaleDevice)scaleConnect).SendKeyCategory;
                        int nSendStep = ((ScaleDevice)scaleConnect).SendStep;
                        int nSendCount = ((ScaleDevice)scaleConnect).SendCountInOneStep;

                        nModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();

                        #region Just Modify CL7200   
                        // Only the CL7200 raises the key total to 1000 for the step check, when
                        // the session's country string is UA.
                        if (nModel == SCALE.MODEL.CL7200)
                        {
                            if(scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                            {
                                if ( ((Zaldetor.Ethernet.Client)scaleConnect).Session.mStrCountry.Equals("UA"))
                                {
                                    nMaxKey = 1000;
                                }
                            }
                            else if(scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                            {
                                if ( ((Zaldetor.Serial.Port)scaleConnect).Session.mStrCountry.Equals("UA"))
                                {
                                    nMaxKey = 1000;
                                }
                            }
                        }
                        #endregion

                        if (nowData is ScaleKey)
                        {
                            sendKey = (ScaleKey)nowData;

                            // The flag for the step just confirmed is cleared so GetNextStep does
                            // not offer it again; function keys and clerks are therefore sent
                            // once, not per category.
                            if (nSendStep == WorkHandler.STEP.KEY)
                            {
                                sendKey.m_blSendFunction = false;
                            }
                            else if (nSendStep == WorkHandler.STEP.CLERK)
                            {
                                sendKey.m_blSendClerk = false;
                            }

                            // A positive next step means more data for this category. Otherwise
                            // the next used category is looked up from the current 1-based number
                            // (category 2 searches from the third entry) and restarts at step 0
                            // with its counter at 0.
                            if (GetNextStep(nModel, nSendStep, nSendCount, sendKey, nMaxKey) > 0)
                            {
                                nResult = RESULT_CONTINUE;
                            }
                            else
                            {
                                nCategory = GetNextCategory(nCategory, sendKey);

                                if (nCategory > 0)
                                {
                                    nResult = RESULT_CONTINUE;
                                    if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET || scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                                    {
                                        ((ScaleDevice)scaleConnect).SendKeyCategory = nCategory;
                                        ((ScaleDevice)scaleConnect).SendStep = 0;
                                        ((ScaleDevice)scaleConnect).SendCountInOneStep = 0;
                                    }
                                }
                                else
                                {
                                    nResult = RESULT.SUCCESS;
                                }
                            }
                        }
                        else
                        {
                            int nDataType = nowData.GetCode();

                            switch (nDataType)
                            {
                                case KeyParam.CONFIG_KEY_V2_KEYPAD:
                                    
                                    int nKeyType = ((KeyV2KeyData)nowData).KeyData.KeypadData.Type;

                                    // Version-2 keypads continue only for the alphabet type, while
                                    // SendStep is below TotalSendCount; other keypad types leave
                                    // nResult at COMPLETE.
                                    if( nKeyType == KeyParam.KEY_METRIC_ALPHABET )
                                    {
                                        int nNowStep = 0;
                                        int nTotalStep = 0;

                                        if( scaleConnect.GetKind() == CONNECT_KIND.ETHERNET || scaleConnect.GetKind() == CONNECT_KIND.SERIAL )
                                        {
                                            nNowStep    = ((ScaleDevice)scaleConnect).SendStep;
                                            nTotalStep  = ((ScaleDevice)scaleConnect).TotalSendCount;
                                        }

                                        if( nNowStep < nTotalStep)
                                        {
                                            nResult = RESULT_CONTINUE;
                                        }
                                        else
                                        {
                                            nResult = RESULT.SUCCESS;
                                        }
                                    }

                                    break;
                                default:break;
                            }                            
                        }
                    }
                }
                else if (btNewBuffer[idx] == 0x45)
                {
                    // Error replies carry two hex digits after 'E'. Model mismatch and
                    // pole-not-set get their own result codes, 254 becomes
                    // RESULT_FIRMWARE_CHECK_ERROR and other values pass through. The returned
                    // key's nNo is set to 0.
                    idx++;
                    nLength = 2;
                    btValue = new byte[nLength];
                    Buffer.BlockCopy(btNewBuffer, idx, btValue, 0, nLength);
                    nValue = Convert.ToInt32(Language.GetStringOfBuffer(btValue), 16);

                    switch (nValue)
                    {
                        case ERROR.MODEL_NOT_MATCH: nCommState = RESULT.FAIL_MODEL_NOT_MATCH; break;
                        case ERROR.KEY_POLE_NOT_SET: nCommState = RESULT.FAIL_KEY_POLE_NOT_SET; break;
                        default:
                            if (nValue == ERROR_FIRMWARE_CHECK)
                            {
                                nCommState = RESULT_FIRMWARE_CHECK_ERROR;
                            }
                            else
                            {
                                nCommState = nValue;
                            }
                            break;
                    }
                    key.nNo = 0;
                    nResult = RESULT.COMPLETE;
                }
                else
                {
                    nCommState = RESULT.NACK;
                    nResult = RESULT.COMPLETE;
                }
            }
            else
            {
                // 상태 코드가 아닌 값이 들어 왔을 경우 패킷이 전부 입수 되지 않은 코드이기 때문에 오류로 판단하지 않는다.
            }

            return key;
        }

        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {

            // Parses a classic read reply into the ScaleKey held at TempData.arrData[0]. A reply
            // starting with 'W' has a header with the operation (60 for one design record, else a
            // table), a packed key-type code, an index and a length, then data and a checksum. The
            // data is unpacked into the function, PLU, clerk, design or product arrays. A reply
            // starting with 'R' carries only a status. After a success it picks the next step, the
            // next category or the end, and resets the device counters on a category change.
            IData iKey = null;
            ScaleKey key = null;

            byte[] btBuffer = null;

            string strVersion = "";

            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
            {
                strVersion = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                strVersion = ((ScaleDevice)scaleConnect).ScaleInfo.GetVersion();
            }

            int nModel = 0, nKeyType = 0, nDataIndex = 0;

            VERSION.GetNation(strVersion);
            VERSION.GetIntDataVer(strVersion);
            VERSION.GetIntMainVer(strVersion);

            int nCategory2 = 0;
            int nPage = 0;
            int nSize = 0;
            int nMaxKey = 200;
            
            byte nBcc = 0x00;

            int i = 0; int j = 0;

            int nTemSize = 0;

            int nOldBcc = 0;

            int nMaxPLU = 0;

            int nStateCode;
            byte[] btStateCode;

            // nTemSize comes back as 6 or 4, the width of the key-type field found in the header,
            // and it selects the layout used below.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref nTemSize, ref scaleConnect);

            if (nResult != RESULT.COMPLETE)
            {
                return key;
            }

            byte[] btNewBuffer = null;
            int nNewSize = 0;

            int nCurCategory = 0, nCurStep = 0;

            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
            {
                nNewSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                btNewBuffer = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;

                nCurCategory = ((ScaleDevice)scaleConnect).SendKeyCategory;
                nCurStep = ((ScaleDevice)scaleConnect).SendStep;
            }
            else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                nNewSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                btNewBuffer = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;

                nCurCategory = ((ScaleDevice)scaleConnect).SendKeyCategory;
                nCurStep = ((ScaleDevice)scaleConnect).SendStep;
            }

            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
            {
                iKey = ((ScaleDevice)scaleConnect).TempData.arrData[0];

                nModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
            }
            else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                iKey = ((ScaleDevice)scaleConnect).TempData.arrData[0];

                nModel = ((ScaleDevice)scaleConnect).ScaleInfo.GetModel();
            }

            key = (ScaleKey)iKey;

            // i is still 0 here, so this tests the first byte of the assembled buffer for ASCII
            // 'W'.
            if (btNewBuffer[i] == 0x57)
            {
                i = 1;

                byte[] btTemp = new byte[4];

                byte[] btConvert = new byte[6];
                Buffer.BlockCopy(btNewBuffer, i, btTemp, 0, 2);
                // The two hex digits after the first byte give the operation, e.g. 60 for design
                // records.
                uint nOper = Convert.ToUInt32(Encoding.ASCII.GetString(btTemp, 0, 2), 16);

                int nReceivedKeyTypeCode = 0;

                i = 4;

                // Six-digit codes pack metric type, key type and index as bytes from high to low.
                // For example, 0x031416 gives metric 3, key type 0x14 and index 0x16 (22).
                if (nTemSize == ((int)WorkHandler.KEY_TYPE_SIZE.lenKeyType6))
                {
                    Buffer.BlockCopy(btNewBuffer, i, btConvert, 0, 6);
                    uint nRecCode = Convert.ToUInt32(Encoding.ASCII.GetString(btConvert, 0, 6), 16);

                    uint nRecCode2 = (uint)(nRecCode >> 8);
                    nReceivedKeyTypeCode = (int)(nRecCode2 >> 8);

                    nKeyType = (int)(nRecCode2 & 0x000000FF);
                    nDataIndex = (int)(nRecCode & 0x000000FF);

                    // A metric type other than the one the key set expects ends the parse with
                    // FAIL_KEY_POLE_NOT_SET.
                    if (key.nSelfMetrixType != nReceivedKeyTypeCode)
                    {
                        nCommState = RESULT.FAIL_KEY_POLE_NOT_SET;
                        nResult = RESULT.COMPLETE;
                        return key;
                    }

                    i += ((int)WorkHandler.KEY_TYPE_SIZE.lenKeyType6);
                }
                else
                {
                    // Four-digit codes hold key type and index; for example, 0x030B gives key type
                    // 3 and index 11.
                    Buffer.BlockCopy(btNewBuffer, i, btTemp, 0, 4);
                    uint nRecCode = Convert.ToUInt32(Encoding.ASCII.GetString(btTemp, 0, 4), 16);

                    nKeyType = (int)(nRecCode >> 8);
                    nDataIndex = (int)(nRecCode & 0x000000FF);

                    if (nKeyType == KEY_TYPE_CL5200_EXT_POLE)
                    {
                        if (nModel == SCALE.MODEL.CL5200)
                        {
                            nKeyType = KEY_TYPE_EXT_POLE;
                        }
                    }

                    i += ((int)WorkHandler.KEY_TYPE_SIZE.lenKeyType4);

                    if (nKeyType == KEY.KEY_TYPE.Dual_BENCH)
                    {
                        // Dual_BENCH on CL5000/CL5500 is sized with metric code 6 when keys per
                        // page are looked up below.
                        if (nModel == SCALE.MODEL.CL5000 || nModel == SCALE.MODEL.CL5500)
                        {
                            nReceivedKeyTypeCode = 6;
                        }
                    }
                }

                // Skips the ',' after the key-type field.
                i++;

                if (nModel == SCALE.MODEL.CL7200 && nKeyType == KEY.KEY_TYPE.Dual_BENCH)
                {

                    if(scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                    {
                        if (((Zaldetor.Ethernet.Client)scaleConnect).Session.mStrCountry.Equals("UA"))
                        {
                            nMaxKey = 1000;
                        }
                    }
                    else if(scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                    {
                          if (((Zaldetor.Serial.Port)scaleConnect).Session.mStrCountry.Equals("UA"))
                          {
                              nMaxKey = 1000;
                          }
                    }
                }

                // The four hex digits after the comma are read into nOldBcc; design replies use
                // this value as the 1-based key index.
                Buffer.BlockCopy(btNewBuffer, i, btTemp, 0, 4);

                nOldBcc = Convert.ToInt32(Encoding.ASCII.GetString(btTemp, 0, 4), 16);
                
                i += 4;
                i++;

                Array.Clear(btTemp, 0, btTemp.Length);
                Buffer.BlockCopy(btNewBuffer, i, btTemp, 0, 4);
                // After skipping 'L', four hex digits give the data length.
                nSize = Convert.ToUInt16(Encoding.ASCII.GetString(btTemp, 0, 4), 16);
                i += 4;

                nMaxPLU = GetKeyMax(nKeyType, nReceivedKeyTypeCode);
                
                btBuffer = new byte[nSize];

                i++;

                // The data and its checksum byte must lie inside the assembled bytes, or the reply
                // is NACKed.
                if (i + nSize >= nNewSize)
                {
                    nCommState = RESULT.NACK;
                    nResult = RESULT.COMPLETE;
                    return key;
                }

                Buffer.BlockCopy(btNewBuffer, i, btBuffer, 0, nSize);
                nBcc = CHECKSUM.GetBcc(btBuffer, 0, nSize);
                if (btNewBuffer[i + nSize] != nBcc)
                {
                    nCommState = RESULT.NACK;
                    nResult = RESULT.COMPLETE;
                    return key;
                }

                if (nOper == 0x60) //Design
                {
                    // The index byte holds category + 20, so index 21 is category 1. Categories
                    // beyond KEY_MAX_CATEGORY and key indexes below 1 are NACKed.
                    nCategory2 = nDataIndex - 21 + 1;

                    if (nCategory2 < 1 || nCategory2 > WorkParam.KEY_MAX_CATEGORY || nOldBcc < 1)
                    {
                        nCommState = RESULT.NACK;
                        nResult = RESULT.COMPLETE;
                        return key;
                    }
                    int nStartIdx = 0;
                    j = 0;

                    if (nTemSize == ((int)WorkHandler.KEY_TYPE_SIZE.lenKeyType6))
                    {
                        int nStartKeyIndex = 0;

                        if (nMaxPLU < 1 || (nOldBcc - 1) / nMaxPLU >= GetMaxPage(nModel, nKeyType, nReceivedKeyTypeCode, nMaxKey))
                        {
                            nCommState = RESULT.NACK;
                            nResult = RESULT.COMPLETE;
                            return key;
                        }

                        // The 1-based key index is split into page and key; for example, index 45
                        // with 40 keys per page gives page 1, key 4 counted from 0.
                        nPage = (nOldBcc - 1) / nMaxPLU;
                        nStartKeyIndex = nOldBcc - ((nPage * nMaxPLU) + 1);

                        key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartKeyIndex].nFontSize = btBuffer[j++];
                        key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartKeyIndex].nKeySize = btBuffer[j++];
                        key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartKeyIndex].nFontColorCode = btBuffer[j++];
                        key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartKeyIndex].nBackColorCode = btBuffer[j++];
                        for (int t = 0; t < 3; t++)
                        {
                            key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartKeyIndex].arrFontColorRGB[t] = btBuffer[j++];
                        }
                        for (int t = 0; t < 3; t++)
                        {
                            key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartKeyIndex].arrBackColorRGB[t] = btBuffer[j++];
                        }
                    }
                    else if (nKeyType != KEY.KEY_TYPE.DOUBLE_KEYBOARD)
                    {
                        j=0;
                        
                        // Other layouts put indexes 1 to max on page nPage (0 here) and max+1 to
                        // 2*max on page nPage + 1; double keyboards store nothing.
                        if (nOldBcc <= nMaxPLU)
                        {
                            nStartIdx = nOldBcc - 1;

                            key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartIdx].nFontSize = btBuffer[j++];
                            key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartIdx].nKeySize = btBuffer[j++];
                            key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartIdx].nFontColorCode = btBuffer[j++];
                            key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartIdx].nBackColorCode = btBuffer[j++];
                            for (int t = 0; t < 3; t++)
                            {
                                key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartIdx].arrFontColorRGB[t] = btBuffer[j++];
                            }
                            for (int t = 0; t < 3; t++)
                            {
                                key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrDesign[nStartIdx].arrBackColorRGB[t] = btBuffer[j++];
                            }
                        }
                        else if (nOldBcc <= nMaxPLU * 2)
                        {
                            nStartIdx = nOldBcc - nMaxPLU - 1;

                            key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage+1].arrDesign[nStartIdx].nFontSize = btBuffer[j++];
                            key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage+1].arrDesign[nStartIdx].nKeySize = btBuffer[j++];
                            key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage+1].arrDesign[nStartIdx].nFontColorCode = btBuffer[j++];
                            key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage+1].arrDesign[nStartIdx].nBackColorCode = btBuffer[j++];
                            for (int t = 0; t < 3; t++)
                            {
                                key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage+1].arrDesign[nStartIdx].arrFontColorRGB[t] = btBuffer[j++];
                            }
                            for (int t = 0; t < 3; t++)
                            {
                                key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage+1].arrDesign[nStartIdx].arrBackColorRGB[t] = btBuffer[j++];
                            }
                        }
                    }

                    // The stored key index becomes SendCountInOneStep, so Make4Upload next asks
                    // for the index after it.
                    if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                    {
                        ((Zaldetor.Ethernet.Client)scaleConnect).SendCountInOneStep = nOldBcc;
                    }
                    else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                    {
                        ((Zaldetor.Serial.Port)scaleConnect).SendCountInOneStep = nOldBcc;
                    }
                }
                else //Key, Plu, Clerk, Product
                {
                    switch (nDataIndex)
                    {
                        case 11: //key
                            // Function-key table: each hard-map position supplies one 16-bit code
                            // at position * 2 for page nPage and one at (128 + position) * 2 for
                            // page nPage + 1. Codes strictly between 0x400 and 0x500 become
                            // 0xFFFF, and positions mapped to 0 are skipped.
                            key.SetSubData(nKeyType);
                            int nIdx = 0;
                            ushort nTempVal = 0;
                            
                            for (j = 0; j < nMaxPLU; j++)
                            {
                                switch (nKeyType)
                                {
                                    case KEY.KEY_TYPE.SELF: nIdx = KeyHardMap.SELF100_KEY_HARDMAP[j]; break;
                                    case KEY.KEY_TYPE.CL5200_BENCH: nIdx = KeyHardMap.CL5200_BENCH_KEY_HARDMAP[j]; break;
                                    case KEY.KEY_TYPE.BENCH: nIdx = KeyHardMap.BENCH_KEY_HARDMAP[j]; break;
                                    case KEY.KEY_TYPE.POLE:
                                    case KEY.KEY_TYPE.Kitchen_POLE:
                                    case KEY.KEY_TYPE.DIRECTION_CONTROL:
                                        nIdx = KeyHardMap.POLE_KEY_HARDMAP[j];
                                        break;
                                    case KEY.KEY_TYPE.HANGIG: nIdx = KeyHardMap.HANGING_KEY_HARDMAP[j]; break;
                                    case KEY.KEY_TYPE.DOUBLE_KEYBOARD: nIdx = KeyHardMap.DOUBLE_KEY_HARDMAP[j]; break;
                                    // Key types without a hard map read nothing.
                                    default: continue;
                                }

                                if (nIdx > 0)
                                {
                                    nTempVal = BitConverter.ToUInt16(btBuffer, nIdx * 2);

                                    if (nTempVal > 0x400 && nTempVal < 0x500)
                                    {
                                        key.arrFunctionPage[nPage].arrFunction[j] = 0xFFFF;
                                    }
                                    else
                                    {
                                        key.arrFunctionPage[nPage].arrFunction[j] = BitConverter.ToUInt16(btBuffer, nIdx * 2);
                                    }

                                    nTempVal = BitConverter.ToUInt16(btBuffer, (128 + nIdx) * 2);

                                    if (nTempVal > 0x400 && nTempVal < 0x500)
                                    {
                                        key.arrFunctionPage[nPage + 1].arrFunction[j] = 0xFFFF;
                                    }
                                    else
                                    {
                                        key.arrFunctionPage[nPage + 1].arrFunction[j] = BitConverter.ToUInt16(btBuffer, (128 + nIdx) * 2);
                                    }
                                }
                            }
                            if (nModel == SCALE.MODEL.CL5500 && nKeyType == KEY.KEY_TYPE.DOUBLE_KEYBOARD)
                            {
                                for (j = 0; j < 10; j++)
                                {
                                    nIdx = KeyHardMap.DOUBLE_KEY_HARDMAP[(nMaxPLU + j)];
                                    if (nIdx > 0)
                                    {

                                        nTempVal = BitConverter.ToUInt16(btBuffer, nIdx * 2);

                                        if (nTempVal > 0x400 && nTempVal < 0x500)
                                        {
                                            key.arrFunctionPage[0].arrFunction[nMaxPLU + j] = 0xFFFF;
                                        }
                                        else
                                        {
                                            key.arrFunctionPage[0].arrFunction[nMaxPLU + j] = BitConverter.ToUInt16(btBuffer, nIdx * 2);
                                        }

                                        nTempVal = BitConverter.ToUInt16(btBuffer, (128 + nIdx) * 2);

                                        if (nTempVal > 0x400 && nTempVal < 0x500)
                                        {
                                            key.arrFunctionPage[1].arrFunction[nMaxPLU + j] = 0xFFFF;
                                        }
                                        else
                                        {
                                            key.arrFunctionPage[1].arrFunction[nMaxPLU + j] = BitConverter.ToUInt16(btBuffer, (128 + nIdx) * 2);
                                        }
                                    }
                                }
                            }
                           break;

                        case 21: //plu
                        case 22:
                        case 23:
                        case 24:
                        case 25:
                            // PLU tables 21 to 25 map to categories 1 to 5. Six-digit layouts read
                            // nMaxKey 4-byte numbers page by page, e.g. 200 keys at 40 per page
                            // fill pages 0 to 4; other layouts read two pages of nMaxPLU numbers.
                            nCategory2 = nDataIndex - 21 + 1;

                            if (nTemSize == ((int)WorkHandler.KEY_TYPE_SIZE.lenKeyType6))
                            {
                                int nNumber = 0;
                                int nIdx2 = 0;
                                nNumber = nMaxKey / nMaxPLU;

                                for (j = 0; j < nMaxKey; j++)
                                {
                                    nPage = j / nMaxPLU;
                                    if (nPage > (nNumber - 1))
                                    {
                                        break;
                                    }

                                    nIdx2 = j + 1 - ((nPage * nMaxPLU) + 1);
                                    key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrPlu[nIdx2] = BitConverter.ToUInt32(btBuffer, j * 4);
                                } 
                            }
                            else
                            {
                                // Dual_BENCH on CL5000/CL5500 stores a single page into the first
                                // category.
                                if (nKeyType == KEY.KEY_TYPE.Dual_BENCH && (nModel == SCALE.MODEL.CL5000 || nModel == SCALE.MODEL.CL5500))
                                {
                                    for (j = 0; j < nMaxPLU; j++)
                                    {
                                        key.arrPLUCategory[0].arrPLUPage[nPage].arrPlu[j] = BitConverter.ToUInt32(btBuffer, j * 4);
                                    }
                                }
                                else
                                {
                                    for (j = 0; j < nMaxPLU; j++)
                                    {
                                        key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrPlu[j] = BitConverter.ToUInt32(btBuffer, j * 4);
                                        key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage + 1].arrPlu[j] = BitConverter.ToUInt32(btBuffer, (nMaxPLU + j) * 4);
                                    }
                                }

                                // CL5500 double keyboards read the ten extra PLUs that follow both
                                // pages into the first category's page 0.
                                if (nModel == SCALE.MODEL.CL5500 && nKeyType == KEY.KEY_TYPE.DOUBLE_KEYBOARD)
                                {
                                    for (j = 0; j < 10; j++)
                                    {
                                        key.arrPLUCategory[0].arrPLUPage[0].arrPlu[nMaxPLU + j] = BitConverter.ToUInt32(btBuffer, ((nMaxPLU * 2) + j) * 4);
                                    }
                                }
                            }
                            break;

                        case 31: //clerk

                            // Reads at most nSize / 2 clerks and never more than the array holds.
                            for (j = 0; j < nSize / 2 && j < key.arrClerk.Length; j++)
                            {
                                key.arrClerk[j] = BitConverter.ToUInt16(btBuffer, j * 2);
                            }
                            break;

                        case 51: //product
                        case 52:
                        case 53:
                        case 54:
                        case 55:
                            // Product tables 51 to 55 map to categories 1 to 5. Only the six-digit
                            // layout reads them, 2 bytes per key.
                            nCategory2 = nDataIndex - 51 + 1;

                            if (nTemSize == ((int)WorkHandler.KEY_TYPE_SIZE.lenKeyType6))
                            {
                                int nNumber = 0;
                                int nIdx2 = 0;
                                nNumber = nMaxKey  / nMaxPLU;

                                for (j = 0; j < nMaxKey; j++)
                                {
                                    nPage = j / nMaxPLU;
                                    if (nPage > (nNumber - 1))
                                    {
                                        break;
                                    }

                                    nIdx2 = j + 1 - ((nPage * nMaxPLU) + 1);
                                    key.arrPLUCategory[nCategory2 - 1].arrPLUPage[nPage].arrProductNo[nIdx2] = BitConverter.ToUInt16(btBuffer, j * 2);
                                }
                            }
                            break;
                    }
                }
                // Any 'W' reply that gets this far counts as success.
                nCommState = RESULT.SUCCESS;
            }
            else if (btNewBuffer[i] == 0x52)
            {
                // An 'R' reply carries a two-hex-digit status right after the data position, and
                // key.nNo is cleared.
                int nNextIdx = RecvHandler.GetDataPosition(btNewBuffer, nNewSize);
                key.nNo = 0;

                nNextIdx++;
                nStateCode = 2;
                btStateCode = new byte[nStateCode];
                Buffer.BlockCopy(btNewBuffer, nNextIdx, btStateCode, 0, nStateCode);
                nStateCode = Convert.ToInt32(Language.GetStringOfBuffer(btStateCode), 16);

                nCommState = nStateCode;

            }
            else
            {
                nCommState = RESULT.NACK;
            }

            // On success the confirmed step's flag is cleared as in Interprete4Download. A further
            // step keeps the category with RESULT.SUCCESS_ONLY_SELFMETRIC. Otherwise the next used
            // category restarts at step 0 with RESULT_CONTINUE, or the read ends with
            // RESULT.SUCCESS.
            if (nCommState == RESULT.SUCCESS)
            {
                if (nCurStep == WorkHandler.STEP.KEY)
                {
                    key.m_blSendFunction = false;
                }
                else if (nCurStep == WorkHandler.STEP.CLERK)
                {
                    key.m_blSendClerk = false;
                }

                // nOldBcc is passed as the count in the step, the key index of the design record
                // just read.
                if (GetNextStep(nModel, nCurStep, nOldBcc, key, nMaxKey) > 0)
                {
                    nResult = RESULT.SUCCESS_ONLY_SELFMETRIC;
                }
                else
                {
                    int nCur = 0;
                    if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                    {
                        nCur = ((ScaleDevice)scaleConnect).SendKeyCategory;
                    }
                    else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                    {
                        nCur = ((ScaleDevice)scaleConnect).SendKeyCategory;
                    }

                    int nCategory3 = GetNextCategory(nCur, key);
                    if (nCategory3 > 0)
                    {
                        nResult = RESULT_CONTINUE;

                        if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                        {
                            ((ScaleDevice)scaleConnect).SendKeyCategory = nCategory3;
                            ((ScaleDevice)scaleConnect).SendStep = 0;
                            ((ScaleDevice)scaleConnect).SendCountInOneStep = 0;
                        }
                        else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                        {
                            ((ScaleDevice)scaleConnect).SendKeyCategory = nCategory3;
                            ((ScaleDevice)scaleConnect).SendStep = 0;
                            ((ScaleDevice)scaleConnect).SendCountInOneStep = 0;
                        }
                    }
                    else
                    {
                        nResult = RESULT.SUCCESS;
                    }
                }
            }
            else
            {
                // A NACK or a status-only reply still reports RESULT.SUCCESS in nResult, and the
                // outcome is carried in nCommState.
                nResult = RESULT.SUCCESS;
            }
                        
            return key;
        }

        public static IData Interprete4Delete(int nLanguage, IConnect scaleConnect, byte[] btNowBuffer, int nNowSize, ref int nResult, ref int nCommState)
        {
            // Parses the reply to a delete. After the frame is complete, an 'O' status of success,
            // ERROR_KEY_ALREADY_SET or SELF_NOT_SET sets nCommState to success, and other codes
            // pass through. An empty reply is a NACK, and without an 'O' status nCommState is left
            // as it was. The returned ScaleKey is a new empty object.
            ScaleKey key = new ScaleKey();
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = RESULT.NACK;
                return key;
            }

            int nSizePerKey = 0;
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref nSizePerKey, ref scaleConnect);

            if (nResult != RESULT.COMPLETE)
                return key;

            byte[] btNewBuffer = null;
            int nNewSize = 0;

            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET || scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                ScaleDevice scale = (ScaleDevice)scaleConnect;

                nNewSize = scale.m_nRecvCurSize;
                btNewBuffer = scale.m_arrRecvBuffer;
            }

            int nLength = 0;
            byte[] btValue;
            int nValue = 0;

            int idx = RecvHandler.GetDataPosition(btNewBuffer, nNewSize);

            if (idx < nNewSize && btNewBuffer[idx] == 0x4F)
            {
                idx++;
                nLength = 4;
                btValue = new byte[nLength];
                Buffer.BlockCopy(btNewBuffer, idx, btValue, 0, nLength);
                nValue = Convert.ToInt32(Language.GetStringOfBuffer(btValue).Trim(), 16);

                if (nValue == RESULT.SUCCESS || nValue == ERROR_KEY_ALREADY_SET || nValue == ERROR.SELF_NOT_SET)
                {
                    nCommState = RESULT.SUCCESS;
                }
                else
                {
                    nCommState = nValue;
                }
            }

            return key;
        }

        /// <summary>
        /// Analize recv packet
        /// </summary>
        /// <param name="btRecvBuffer"></param>
        /// <param name="nRecvSize"></param>
        /// <param name="nKeyTypeSize">Size of per key item</param>
        /// <param name="scaleConnect"></param>
        /// <returns></returns>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref int nKeyTypeSize, ref IConnect scaleConnect)
        {
            // Classic counterpart of CheckRecvKeyV2Pack: appends the chunk to the device buffer
            // and decides when a frame is complete. For receive work the header width is detected
            // from byte 10, the frame size comes from the length digits, and nKeyTypeSize returns
            // that width as 6 or 4. For other work a reply is complete once a ':' is followed by a
            // byte that is not an ASCII letter or digit.
            int nRet = RESULT_RECEIVE_MORE;

            int nCurrentSize = 0, nExpectedSize = 0, nConnWorkType = 0;
            byte[] btBuffer = null;

            int nKeyTypeValueSize = 0;
            int nKeyTypeValueIndex = 0;
            int nKeyTypeIndex = 0;

            // Only ethernet and serial connections supply the buffer and the sizes.
            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
            {
                nCurrentSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                nExpectedSize = ((ScaleDevice)scaleConnect).m_nRecvExpectSize;
                nConnWorkType = ((ScaleDevice)scaleConnect).WorkType;
                btBuffer = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                nCurrentSize = ((ScaleDevice)scaleConnect).m_nRecvCurSize;
                nExpectedSize = ((ScaleDevice)scaleConnect).m_nRecvExpectSize;
                nConnWorkType = ((ScaleDevice)scaleConnect).WorkType;
                btBuffer = ((ScaleDevice)scaleConnect).m_arrRecvBuffer;
            }

            // Chunks are handled as in CheckRecvKeyV2Pack: appended, started fresh, or the whole
            // buffer is discarded on overflow.
            if (nCurrentSize > 0 && nRecvSize > 0)
            {
                if (nRecvSize > btBuffer.Length - nCurrentSize)
                {
                    Array.Clear(btBuffer, 0, btBuffer.Length);
                    ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                    ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                    return RESULT.RECEIVE;
                }

                Array.Copy(btRecvBuffer, 0, btBuffer, nCurrentSize, nRecvSize);

                nCurrentSize += nRecvSize;
            }
            else if( nRecvSize > 0)
            {
                Array.Clear( btBuffer, 0, btBuffer.Length);

                if (nRecvSize > btBuffer.Length)
                {
                    ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                    ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                    return RESULT.RECEIVE;
                }

                Array.Copy(btRecvBuffer, 0, btBuffer, 0, nRecvSize);

                nCurrentSize = nRecvSize;
            }
            else
            {
                return nRet;
            }

            if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
            {
                ((ScaleDevice)scaleConnect).m_nRecvCurSize = nCurrentSize;
            }
            else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
            {
                ((ScaleDevice)scaleConnect).m_nRecvCurSize = nCurrentSize;
            }

            if (nConnWorkType == WORK_TYPE_RECEIVE || nConnWorkType == WORK_TYPE_RECEIVE_NEXT || nConnWorkType == WORK_TYPE_RECEIVE_EXTRA)//upload
            {
                // The first-byte test matches CheckRecvKeyV2Pack: only 'W', 'R' or 'C' can open a
                // receive reply.
                if (btBuffer[0] != 0x57 && btBuffer[0] != 0x52 && btBuffer[0] != 0x43)
                {
                    Array.Clear(btBuffer, 0, btBuffer.Length);

                    if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                    {
                        ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                        ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                    {
                        ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                        ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    return RESULT.RECEIVE;
                }

                // A ',' at index 10 marks the six-digit key-type field (W, two operation digits,
                // F, six digits), with length digits at 16 and data at 21. Otherwise the length is
                // at 14 and the data at 19.
                if (nCurrentSize > 11 && btBuffer[10] == 0x2C)
                {
                    nKeyTypeValueIndex = 21;
                    nKeyTypeIndex = 16;
                    nKeyTypeSize = 6;
                }
                else
                {
                    nKeyTypeValueIndex = 19;
                    nKeyTypeIndex = 14;
                    nKeyTypeSize = 4;
                }

                // The expected size is set once per frame, once the data start has arrived: data
                // start + length + 1 checksum byte. For example, 19 + 0x200 + 1 = 532.
                if (nExpectedSize == 0)
                {
                    if (nCurrentSize >= nKeyTypeValueIndex)
                    {
                        byte[] btTemp = new byte[4];
                        Buffer.BlockCopy(btBuffer, nKeyTypeIndex, btTemp, 0, 4);
                        nKeyTypeValueSize = Convert.ToInt32(Language.GetStringOfBuffer(btTemp), 16);

                        nKeyTypeValueSize = nKeyTypeValueIndex + nKeyTypeValueSize + 1;
                        nExpectedSize = nKeyTypeValueSize;

                        if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                        {
                            ((ScaleDevice)scaleConnect).m_nRecvExpectSize = nKeyTypeValueSize;
                        }
                        else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                        {
                            ((ScaleDevice)scaleConnect).m_nRecvExpectSize = nKeyTypeValueSize;
                        }
                    }
                }

                if (nCurrentSize >= nExpectedSize && nExpectedSize > 0)
                {
                    nRet = RESULT.COMPLETE;
                }
            }
            else
            {
                if (nCurrentSize > 0)
                {
                    // For write and delete replies the first byte must be 0x5E, 0x43 or 0x52 ('^',
                    // 'C' or 'R').
                    if (btBuffer[0] != 0x5E && btBuffer[0] != 0x43 && btBuffer[0] != 0x52)
                    {
                        if (scaleConnect.GetKind() == CONNECT_KIND.ETHERNET)
                        {
                            Array.Clear(btBuffer, 0, btBuffer.Length);
                            ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == CONNECT_KIND.SERIAL)
                        {
                            Array.Clear(btBuffer, 0, btBuffer.Length);
                            ((ScaleDevice)scaleConnect).m_nRecvCurSize = 0;
                            ((ScaleDevice)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return RESULT.RECEIVE;
                    }

                    // Completion needs a ':' followed later by a byte outside 0-9, a-z and A-Z; a
                    // ':' followed only by letters and digits keeps the check waiting.
                    for (int i = 0; i < nCurrentSize; i++)
                    {
                        if (btBuffer[i] == 0x3A)
                        {
                            i++;

                            for (int h = i; h < nCurrentSize; h++)
                            {
                                char key = (char)btBuffer[h];

                                if ((key < '0' || key > '9') && (key < 'a' || key > 'z') && (key < 'A' || key > 'Z'))
                                {
                                    nRet = RESULT.COMPLETE;
                                    return nRet;
                                }
                            }
                        }
                    }
                }

            }
            return nRet;
        }
        #endregion

        #region Sub Function
        /// <summary>
        /// Returns the 1-based number of the first used category at or after 0-based index
        /// nNowCategory, or 0 if none is used. Passing the current 1-based category therefore finds
        /// the next one, e.g. 2 searches from the third entry, and negative input starts from the
        /// first.
        /// </summary>
        private static int GetNextCategory(int nNowCategory, ScaleKey curKey)
        {
            int nRet = 0;
            int j = WorkParam.KEY_MAX_CATEGORY;


            if (nNowCategory < 0)
            {
                nNowCategory = 0;
            }

            for (int i = nNowCategory; i < j; i++)
            {
                if (curKey.arrPLUCategory[i].blUseCategory)
                {
                    nRet = i + 1;
                    break;
                }
            }

            return nRet;
        }

        /// <summary>
        /// Returns the first enabled step after nNowStep, scanning step values from nNowStep up to
        /// DESIGN; each case tests the flag of the step that follows it, and 0 means nothing is
        /// left. At DESIGN, design repeats while nCountInStep is below keys per page times pages,
        /// then moves to PRODUCT if product sending is on. For example, two 48-key pages keep
        /// counts 0 to 95 in DESIGN.
        /// </summary>
        private static int GetNextStep(int nModel, int nNowStep, int nCountInStep, ScaleKey curKey, int nMaxPLU)
        {
            int nRet = 0;
            int j = WorkHandler.STEP.DESIGN;

            for (int i = nNowStep; i <= j; i++)
            {
                switch (i)
                {
                    case 0: //start
                        if (curKey.m_blSendFunction)
                        {
                            nRet = WorkHandler.STEP.KEY;
                            return nRet;
                        }
                        break;

                    case WorkHandler.STEP.KEY: //after key
                        if (curKey.m_blSendPlu)
                        {
                            nRet = WorkHandler.STEP.PLU;
                            return nRet;
                        }
                        break;

                    case WorkHandler.STEP.PLU: //after plu
                        if (curKey.m_blSendClerk)
                        {
                            nRet = WorkHandler.STEP.CLERK;
                            return nRet;
                        }
                        break;

                    case WorkHandler.STEP.CLERK: //after clerk
                        if (curKey.m_blSendDesign)
                        {
                            nRet = WorkHandler.STEP.DESIGN;
                            return nRet;
                        }
                        break;

                    case WorkHandler.STEP.DESIGN: //design
                        if (curKey.m_blSendDesign)
                        {
                            int nMAXPage = GetMaxPage(nModel, curKey.GetSubData(), curKey.nSelfMetrixType, nMaxPLU);
                            int nMaxPLUPerPage = GetKeyMax(curKey.GetSubData(), curKey.nSelfMetrixType);

                            if (nCountInStep < (nMaxPLUPerPage * nMAXPage))
                            {
                                nRet = WorkHandler.STEP.DESIGN;
                            }
                            else if (curKey.m_blSendProduct)
                            {
                                nRet = WorkHandler.STEP.PRODUCT;
                            }
                            return nRet;
                        }

                        if (curKey.m_blSendProduct)
                        {
                            nRet = WorkHandler.STEP.PRODUCT;
                            return nRet;
                        }
                        break;
                }
            }

            return nRet;
        }

        /// <summary>
        /// Counts enabled flags in step order from KEY to PRODUCT and returns the step at which the
        /// count reaches nSentCount, or 0. For example, with only PLU and DESIGN enabled,
        /// nSentCount 2 gives DESIGN.
        /// </summary>
        private static int GetNowStep(int nSentCount, ScaleKey curKey)
        {
            int nRet = 0;
            int nCount = 0;
            for (int i = WorkHandler.STEP.PRODUCT, j = 1; j <= i; j++)
            {
                switch (j)
                {
                    case WorkHandler.STEP.KEY: //key
                        if (curKey.m_blSendFunction)
                        {
                            nCount++;
                        }
                        break;

                    case WorkHandler.STEP.PLU: //plu
                        if (curKey.m_blSendPlu)
                        {
                            nCount++;
                        }
                        break;

                    case WorkHandler.STEP.CLERK: //clerk
                        if (curKey.m_blSendClerk)
                        {
                            nCount++;
                        }
                        break;

                    case WorkHandler.STEP.DESIGN: //design
                        if (curKey.m_blSendDesign)
                        {
                            nCount++;
                        }
                        break;

                    case WorkHandler.STEP.PRODUCT: //product
                        if (curKey.m_blSendProduct)
                        {
                            nCount++;
                        }
                        break;
                }

                if (nCount == nSentCount)
                {
                    nRet = j;
                    break;
                }
            }

            return nRet;
        }

        /// <summary>
        /// Derives a step from the send flags. The second check, on clerk, PLU and function flags,
        /// overrides the first, so CLERK, PLU or KEY wins when set, and PRODUCT comes back only
        /// when design is on and those three are off.
        /// </summary>
        private static int GetLastStep(ScaleKey curKey)
        {
            int nRet = 0;

            if (curKey.m_blSendDesign)
            {
                nRet = WorkHandler.STEP.PRODUCT;
            }
            else if (curKey.m_blSendDesign)
            {
                nRet = WorkHandler.STEP.DESIGN;
            }

            if (curKey.m_blSendClerk)
            {
                nRet = WorkHandler.STEP.CLERK;
            }
            else if (curKey.m_blSendPlu)
            {
                nRet = WorkHandler.STEP.PLU;
            }
            else if (curKey.m_blSendFunction)
            {
                nRet = WorkHandler.STEP.KEY;
            }

            return nRet;
        }

        /// <summary>
        /// Keys per page by key type: 100 for SELF, 54 for CL5200_BENCH, 48 for BENCH and 72 for
        /// the pole, hanging, double and related types. Dual_BENCH takes a value from 18 to 100 by
        /// metric code, 40 by default. Unknown types give 0, which the six-digit design path in
        /// Interprete4Upload rejects.
        /// </summary>
        private static int GetKeyMax(int nKeyType, int nKeyMetrixCode = 0)
        {
            int nRet = 0;
            
            switch (nKeyType)
            {
                case KEY.KEY_TYPE.SELF:
                    nRet = 100;
                    break;
                case KEY.KEY_TYPE.CL5200_BENCH:
                    nRet = 54;
                    break;
                case KEY.KEY_TYPE.BENCH:
                    nRet = 48;
                    break;
                case KEY.KEY_TYPE.POLE:
                case KEY.KEY_TYPE.HANGIG:
                case KEY.KEY_TYPE.DOUBLE_KEYBOARD:
                case KEY.KEY_TYPE.Kitchen_POLE:
                case KEY.KEY_TYPE.DIRECTION_CONTROL:
                    nRet = 72;
                    break;
                case KEY.KEY_TYPE.Dual_BENCH:
                    switch( nKeyMetrixCode )
                    {
                    case KeyParam.SELF_METRIC_TYPE.CODE_4x5_5:
                        nRet = 18;
                        break;
                    case KeyParam.SELF_METRIC_TYPE.CODE_5x5_0:
                        nRet = 28;
                        break;
                    case KeyParam.SELF_METRIC_TYPE.CODE_5x6_0:
                        nRet = 40;
                        break;
                    case KeyParam.SELF_METRIC_TYPE.CODE_6x7_0:
                        nRet = 54;
                        break;
                    case KeyParam.SELF_METRIC_TYPE.CODE_10_0:
                        nRet = 100;
                        break;
                    default:
                        nRet = 40;
                        break;
                    }
                    break;
            }

            return nRet;
        }

        /// <summary>
        /// Pages per category. For CL7200 Dual_BENCH it is nMaxPLU divided by the grid size, e.g.
        /// 1000 keys on a 9 x 6 grid give 1000 / 54 = 18. Every other model or type has 2 pages.
        /// </summary>
        private static int GetMaxPage(int nModel, int nScaleType, int nSelfMetrixType = 0, int nMaxPLU = 200)
        {
            int nRet = 0;

            int nColumns = 0; int nRows = 0;
            int nKeysPerPage = 0;

            if (nModel == SCALE.MODEL.CL7200 && nScaleType == KEY.KEY_TYPE.Dual_BENCH)
            {
                switch (nSelfMetrixType)
                {
                    case KEY.SELF_METRIC_TYPE.CODE_4x5_5:
                        nColumns = 6;
                        nRows = 3;
                        break;

                    case KEY.SELF_METRIC_TYPE.CODE_5x5_0:
                        nColumns = 7;
                        nRows = 4;
                        break;

                    case KEY.SELF_METRIC_TYPE.CODE_5x6_0:
                        nColumns = 8;
                        nRows = 5;
                        break;

                    case KEY.SELF_METRIC_TYPE.CODE_6x7_0:
                        nColumns = 9;
                        nRows = 6;
                        break;

                    default:
                        nColumns = 8;
                        nRows = 5;
                        break;
                }
                nKeysPerPage = nColumns * nRows;

                nRet = nMaxPLU / nKeysPerPage;
            }
            else
            {
                nRet = 2;
            }

            return nRet;
        }
        #endregion
    }
}
