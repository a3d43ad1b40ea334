/*
 * Builds the binary request frames that move PLU records to and from a scale, and decodes the
 * scale's replies, over either an Ethernet client or a serial port. MakePacket and RecvPacket read
 * the connection's WorkType and send each call to one builder and its matching interpreter. Long
 * direct-ingredient texts are split across several frames. The connection object therefore carries
 * the state shared between calls: TotalSendCount and SendStep for outgoing chunks,
 * SendCountInOneStep, RecvDataSize and TempData for incoming ones, and the reassembly buffer.
 * Every interpreter first passes the raw chunk through CheckRecvPacket, which reports success only
 * once a whole frame has arrived.
 */
using System;
using System.Collections.Generic;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

namespace Cl5kJr
{
    /// <summary>
    /// Keeps no per-transfer state of its own. Everything that must survive between the frames of
    /// one transfer lives on the IConnect passed to each call, so one instance can serve any
    /// connection as long as the calls for a transfer arrive in order.
    /// </summary>
    internal class Plu
    {
        private int             UserLevel;
        private Dictionary<int, FieldInfo>                   PluSchema;

        private const int m_nSizeOfByte                     = 1;
        private const int m_nSizeOfUInt16                   = 2;
        private const int m_nSizeOfUInt32                   = 4;

        /// <summary>
        /// Keeps the given dictionary reference rather than a copy, so later changes the caller
        /// makes to the dictionary are seen through PluSchema.
        /// </summary>
        public Plu(int nUserLevel, Dictionary<int, FieldInfo> dicPluSchema)
        {
            UserLevel   = nUserLevel;
            PluSchema   = dicPluSchema;
        }

        /// <summary>
        /// Chooses the frame builder from the connection's WorkType, which the caller must set
        /// before calling. The frame comes back as the return value and the outcome goes into
        /// nResult. When the work type matches no case, the method returns null and leaves nResult
        /// as the caller set it.
        /// </summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrSendData = null;
            int nCurState = 0;
            // WorkType is read from the concrete connection classes, not from IConnect, hence the
            // cast chosen by GetKind. The same Ethernet-or-serial pattern repeats for every
            // connection field in this file. A connection of neither kind leaves the state at 0.
            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                nCurState = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                nCurState = (scaleConnect as Zaldetor.Serial.Port).WorkType;
            }
            switch (nCurState)
            {
                case CLProtocol.PLU_DOWNLOAD:
                    arrSendData = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case CLProtocol.PLU_UPLOAD:
                    arrSendData = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case CLProtocol.PLU_UPLOAD_ALL:
                    // Upload-all walks the scale's records by number. The requested number is
                    // recomputed from the connection's multi-send counter before each request, so
                    // the record in sendData is changed in place before the upload frame is built
                    // from it.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    arrSendData = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case CLProtocol.PLU_UPLOAD_ONE:
                    arrSendData = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case CLProtocol.PLU_DELETE_ALL:
                    arrSendData = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                case CLProtocol.PLU_DELETE_ONE:
                    arrSendData = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;

                // Unknown work types build nothing and return null.
                default:
                    break;
            }

            return arrSendData;
        }

        /// <summary>
        /// Mirror of MakePacket for replies: the same WorkType dispatch, passing the raw chunk to
        /// the matching interpreter. The connection is passed by ref because interpreters update
        /// its reassembly and transfer fields. nResult tells the caller whether the frame is
        /// complete and whether another send or read is due; nCommState carries the scale's status
        /// or a local error value.
        /// </summary>
        public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, 
                                ref int nResult, ref int nCommState)
        {
            IData recvData = null;
            int nCurState = 0;
            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                nCurState = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                nCurState = (scaleConnect as Zaldetor.Serial.Port).WorkType;
            }
            switch (nCurState)
            {
                case CLProtocol.PLU_DOWNLOAD:
                    recvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize,
                                                   ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case CLProtocol.PLU_UPLOAD:
                // Upload and upload-one share one interpreter, although upload-one's request is
                // built as text by Make4UploadOne.
                case CLProtocol.PLU_UPLOAD_ONE:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize,
                                                 ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case CLProtocol.PLU_UPLOAD_ALL:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize,
                                                 ref scaleConnect, ref nResult, ref nCommState);
                    // For upload-all the state is remapped after parsing. An empty-record state
                    // becomes CL_ERR_NONE, a success becomes -101, and any other state passes
                    // through unchanged.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;

                case CLProtocol.PLU_DELETE_ONE:
                    recvData = Interprete4DeleteOne(nLanguage, btRecvBuffer, nRecvSize,
                                                 ref scaleConnect, ref nResult, ref nCommState);
                    break;

                case CLProtocol.PLU_DELETE_ALL:
                    recvData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize,
                                                 ref scaleConnect, ref nResult, ref nCommState);
                    break;

                default:
                    break;
            }

            return recvData;
        }




        /// <summary>
        /// Sets the record number to request to one past the connection's CountOnMultiSend. For
        /// example, a count of 0 requests record 1 and a count of 5 requests record 6. sendData
        /// must be a GaltaVia Plu. Convert.ToUInt16 throws OverflowException if the count plus one
        /// exceeds 65535.
        /// </summary>
        private void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            int nSendCount = 0;

            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                nSendCount = (scaleConnect as Zaldetor.Ethernet.Client).CountOnMultiSend;
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                nSendCount = (scaleConnect as Zaldetor.Serial.Port).CountOnMultiSend;
            }
            (sendData as GaltaVia.Data.Structure.Plu).nNo = System.Convert.ToUInt16(nSendCount + 1);
        }

        /// <summary>
        /// Remaps the upload-all status: CL_ERR_SCALE_EMPTY_DATA becomes CL_ERR_NONE, CL_ERR_NONE
        /// becomes the literal -101, and every other value, such as a mapped scale error, is
        /// returned unchanged.
        /// </summary>
        private int ChangeStateForUploadAll(int nCommState)
        {
            int nRetVal = nCommState;

            switch (nCommState)
            {
                case Define.CL_ERR_SCALE_EMPTY_DATA:
                    nRetVal = Define.CL_ERR_NONE;
                    break;

                case Define.CL_ERR_NONE:
                    nRetVal = -101;
                    break;
            }

            return nRetVal;
        }



    #region Make data to send, Make4Download()

        /// <summary>
        /// Picks the frame layout from the data version parsed out of the scale's version string. A
        /// data version equal to Define.CS__UWP206 gets the logistics layout; every other value
        /// gets the basic one. Both builders follow the same multi-frame rule: call again with the
        /// same record while the interpreter reports CL_ERR_SEND_AGAIN.
        /// </summary>
        public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        { 
            byte[] arrRetVal    = null;
            string strVersion   = "";

            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            if (VERSION.GetIntDataVer(strVersion) == Define.CS__UWP206) 
                arrRetVal = Make4LogisticsPLUDownload(nLanguage, scaleConnect, sendData, ref nResult);
            else
                arrRetVal = Make4BasicPLUDownload(nLanguage, scaleConnect, sendData, ref nResult);

            return arrRetVal;
        }

        /// <summary>
        /// Builds one frame of a basic PLU download. When the connection's TotalSendCount is 0, it
        /// builds the record frame ('W','L') with up to 450 ingredient bytes. When TotalSendCount
        /// is nonzero, it builds the continuation frame ('W','l') for the chunk selected by
        /// SendStep. The connection's counters therefore decide which frame comes out, and the
        /// caller must keep passing the same record until the transfer ends.
        /// </summary>
        private byte[] Make4BasicPLUDownload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrRetVal = null;
            byte[] arrName = null, arrDirectIngredient = null;
            byte[] arrDirectIngredient1 = null, arrDirectIngredient2 = null;
            // Scratch frame, zero-filled by allocation. Fields left unwritten, reserved bytes and
            // the unused tail of short names therefore go out as zero bytes. The finished frame is
            // copied out at its real length at the end.
            byte[] btSendData = new byte[4096];
            ushort nPacketSizeField = 0;
            int nPacketSizeLength = 0;
            int nTotalSendCount = 0;
            string strModelName = "";
            int nCursor = 0;
            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                // Only the version string is kept: the second assignment replaces the model, and
                // the version parsers below read the main, sub, data and nation values from that
                // string.
                strModelName = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strModelName = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
                nTotalSendCount = (scaleConnect as Zaldetor.Ethernet.Client).TotalSendCount;
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                strModelName = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strModelName = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
                nTotalSendCount = (scaleConnect as Zaldetor.Serial.Port).TotalSendCount;
            }

            // The version parts choose the packet-length rule (21.7 or later) and the field layout
            // after the unit price (21.8 or later). The nation value is handed to the text encoder
            // for names and ingredient.
            int nMainValue = VERSION.GetIntMainVer(strModelName);
            int nSubValue = VERSION.GetIntSubVer(strModelName);
            int nDataValue = VERSION.GetIntDataVer(strModelName);
            int nNationValue = VERSION.GetNation(strModelName);
            string strFwValue = VERSION.GetStrFwVer(strModelName);

            GaltaVia.Data.Structure.Plu plu = sendData as GaltaVia.Data.Structure.Plu;
            
            //
            // Check input data
            //
            if ( plu.nDepart < 1 || plu.nPLU < 1 )
            {
                // A department or PLU number below 1 is rejected with a null frame before anything
                // is built or any connection counter changes.
                nResult = Define.CL_ERR_PLU_INVALID_PLU;
                return arrRetVal;
            }

            // A TotalSendCount of 0 means no split transfer is in progress, so this call builds
            // the record frame. A nonzero value left by an earlier call means a continuation chunk
            // is due.
            if (0 == nTotalSendCount)
            {
                // A second ingredient text is joined to the first with the single byte value 12
                // between them. GetDirectIngredientBuffer repeats the same join for continuation
                // frames, so the two must stay identical or the chunk offsets drift. Example: 10
                // and 5 encoded bytes give a 16-byte buffer with the separator at index 10.
                if (!string.IsNullOrEmpty(plu.strDirectIngredient2))
                {
                    arrDirectIngredient1 = Language.GetBufferFromUniCode(plu.strDirectIngredient, nLanguage, nNationValue);
                    arrDirectIngredient2 = Language.GetBufferFromUniCode(plu.strDirectIngredient2, nLanguage, nNationValue);

                    arrDirectIngredient = new byte[arrDirectIngredient1.Length + arrDirectIngredient2.Length + 1];

                    Array.Copy(arrDirectIngredient1, 0, arrDirectIngredient, 0, arrDirectIngredient1.Length);

                    arrDirectIngredient[arrDirectIngredient1.Length] = 12;
                    Array.Copy(arrDirectIngredient2, 0, arrDirectIngredient, (arrDirectIngredient1.Length + 1), arrDirectIngredient2.Length);
                }
                else
                {
                    arrDirectIngredient = Language.GetBufferFromUniCode(plu.strDirectIngredient, nLanguage, nNationValue);
                }

                // The length field announces the whole ingredient, not only the part in this
                // frame: 147 bytes of fixed fields plus the ingredient plus its terminating null.
                // On 21.7 or later it is capped at 2248, which is 147 + 2100 + 1. An empty
                // ingredient gives 147. Example: 300 bytes give 448, and 1000 bytes give 1148
                // although only 450 of them travel in this frame.
                if (nMainValue > 21 || (nMainValue == 21 && nSubValue >= 7))
                {
                    if (arrDirectIngredient.Length != 0 && arrDirectIngredient.Length <= 450)
                    {
                        nPacketSizeField = Convert.ToUInt16(147 + arrDirectIngredient.Length + 1);
                    }
                    else if (arrDirectIngredient.Length > 450 && arrDirectIngredient.Length <= 2100)
                    {
                        nPacketSizeField = Convert.ToUInt16(147 + arrDirectIngredient.Length + 1);
                    }
                    else if (arrDirectIngredient.Length > 2100)
                    {
                        nPacketSizeField = Convert.ToUInt16(2248);
                    }
                    else
                    {
                        nPacketSizeField = 147;
                    }

                }
                else
                {
                    // Older firmware gets the same formula without the 2100 cap. Convert.ToUInt16
                    // throws OverflowException once 148 plus the ingredient length passes 65535.
                    if (arrDirectIngredient.Length != 0)
                    {
                        nPacketSizeField = Convert.ToUInt16(147 + arrDirectIngredient.Length + 1);
                    }
                    else
                    {
                        nPacketSizeField = 147;
                    }
                }

                //
                // PLU Download
                //
                // Command
                Buffer.BlockCopy(BitConverter.GetBytes('W'),
                                 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                // Each command letter is written by copying the leading CS_SIZE_COMMAND bytes of
                // BitConverter's two-byte char encoding. On a little-endian host the first of
                // those bytes is the ASCII code.
                nCursor += Define.CS_SIZE_COMMAND;

                Buffer.BlockCopy(BitConverter.GetBytes('L'),
                                 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;

                // message code
                uint nMessageCode = 0;
                // The message code is always 0 in the record frame. Continuation frames put their
                // chunk number in this position instead.
                nPacketSizeLength = Define.CS_SIZE_MESSAGE_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(nMessageCode), 
                                 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COMMA), 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COLON;

                // packet length
                nPacketSizeLength = Define.CS_SIZE_PACKET_LENGTH;
                Buffer.BlockCopy(BitConverter.GetBytes(nPacketSizeField), 
                                 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 0, btSendData, nCursor, Define.CS_SIZE_COLON);
                nCursor += Define.CS_SIZE_COLON;

                // departNum
                ushort departNum = plu.nDepart;
                nPacketSizeLength = Define.CS_SIZE_DEPART_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(departNum), 
                                 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // pluNum
                uint pluNum = plu.nPLU;
                nPacketSizeLength = Define.CS_SIZE_PLU_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(pluNum), 
                                 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // The PLU type is stored as a raw byte in the SELNUM slot, without going through
                // BitConverter.
                btSendData[nCursor] = plu.nPLUType;
                nCursor += Define.CS_SIZE_SELNUM;

                // strName1
                if (arrName != null)
                {
                    Array.Clear(arrName, 0, arrName.Length);
                    arrName = null;
                }
                // Name slots have a fixed width. A longer encoded name is cut at the slot size, a
                // shorter one leaves the rest of the slot zero, and a null name leaves the whole
                // slot zero. The cursor advances by the full slot in every case, so the offsets of
                // later fields never move.
                nPacketSizeLength = Define.CS_SIZE_NAME_PLU;
                if (plu.strName1 != null)
                {
                    arrName = Language.GetBufferFromUniCode(plu.strName1, nLanguage, nNationValue);
                    if (arrName.Length > nPacketSizeLength)
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, nPacketSizeLength);
                    }
                    else
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, arrName.Length);
                    }
                }
                nCursor += nPacketSizeLength;

                // strName2
                if (arrName != null)
                {
                    Array.Clear(arrName, 0, arrName.Length);
                    arrName = null;
                }
                nPacketSizeLength = Define.CS_SIZE_NAME_PLU;
                if (plu.strName2 != null)
                {
                    arrName = Language.GetBufferFromUniCode(plu.strName2, nLanguage, nNationValue);
                    if (arrName.Length > nPacketSizeLength)
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, nPacketSizeLength);
                    }
                    else
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, arrName.Length);
                    }
                }
                nCursor += nPacketSizeLength;

                if (arrName != null)
                {
                    Array.Clear(arrName, 0, arrName.Length);
                    arrName = null;
                }
                // Name 3 gets a 5-byte slot in this layout. The same truncate-or-pad rule applies.
                nPacketSizeLength = 5;
                if (plu.strName3 != null)
                {
                    arrName = Language.GetBufferFromUniCode(plu.strName3, nLanguage, nNationValue);
                    if (arrName.Length > nPacketSizeLength)
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, nPacketSizeLength);
                    }
                    else
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, arrName.Length);
                    }
                }
                nCursor += nPacketSizeLength; 

                // groupNo
                ushort groupNo = plu.nGroup;
                nPacketSizeLength = Define.CS_SIZE_GROUP_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(groupNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // printformat1No
                ushort printformat1No = plu.nLabel1;
                nPacketSizeLength = Define.CS_SIZE_LABEL_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(printformat1No), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // printformat2No
                ushort printformat2No = plu.nLabel2;
                nPacketSizeLength = Define.CS_SIZE_LABEL_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(printformat2No), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // countryNo
                ushort countryNo = plu.nOrigin;
                nPacketSizeLength = Define.CS_SIZE_COUNTRY_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(countryNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // Weight unit, quantity symbol and price type are single bytes written straight
                // into the buffer, each followed by a cursor step of its own size constant.
                btSendData[nCursor] = plu.nWeightUnit;
                nCursor += Define.CS_SIZE_UNIT;

                // fixWeight
                uint fixWeight = plu.nFixWeight;
                nPacketSizeLength = Define.CS_SIZE_FIXED_WEIGHT;
                Buffer.BlockCopy(BitConverter.GetBytes(fixWeight), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // itemCode
                uint itemCode = plu.nItemCode;
                nPacketSizeLength = Define.CS_SIZE_ITEMCODE_PLU;
                Buffer.BlockCopy(BitConverter.GetBytes(itemCode), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // pieceNo
                ushort pieceNo = plu.nPieces;
                nPacketSizeLength = Define.CS_SIZE_PIECES_PLU;
                Buffer.BlockCopy(BitConverter.GetBytes(pieceNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                btSendData[nCursor] = plu.nQuatSymbol;
                nCursor += Define.CS_SIZE_QUAT_SYMBOL;

                btSendData[nCursor] = plu.nPriceType;
                nCursor += Define.CS_SIZE_UNIT_PRICE_UNIT;

                // unitprice
                uint unitprice = plu.nUnitPrice;
                nPacketSizeLength = Define.CS_SIZE_UNIT_PRICE;
                Buffer.BlockCopy(BitConverter.GetBytes(unitprice), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // specialPrice
                if (nMainValue > 21 || (nMainValue == 21 && nSubValue >= 8))
                {
                    // Tax NO 1Byte
                    Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToByte(plu.nTaxNo)),
                                     0, btSendData, nCursor, Define.CS_SIZE_NUM);
                    // On 21.8 or later, the position after the unit price carries the tax number
                    // (1 byte), the per-case tare (2 bytes) and a reserved zero byte.
                    // Interprete4Upload reads these same three fields back for those versions, so
                    // both version thresholds must change together.
                    nCursor += Define.CS_SIZE_NUM;

                    //Per Tare 2Byte
                    ushort nPerTare = Convert.ToUInt16(plu.nPerTare);
                    // Convert.ToUInt16 throws OverflowException if the per-case tare is negative
                    // or above 65535; the tax number's Convert.ToByte above fails the same way
                    // outside 0 to 255.
                    nPacketSizeLength = Define.CS_SIZE_TARE_PERCASE;
                    Buffer.BlockCopy(BitConverter.GetBytes(nPerTare),
                                     0, btSendData, nCursor, nPacketSizeLength);
                    nCursor += nPacketSizeLength;

                    //Reserved 1Byte
                    nCursor += Define.CS_SIZE_NUM;
                }
                else
                {
                    // specialPrice
                    uint specialPrice = plu.nSpecialPrice;
                    // Older firmware receives the 4-byte special price in this position instead of
                    // tax number and per-case tare.
                    nPacketSizeLength = Define.CS_SIZE_SPECIAL_PRICE;
                    Buffer.BlockCopy(BitConverter.GetBytes(specialPrice), 0, btSendData, nCursor, nPacketSizeLength);
                    nCursor += nPacketSizeLength;                 
                }

                // Tare 4Byte
                uint nTare = plu.nTare;
                nPacketSizeLength = Define.CS_SIZE_TARE;
                Buffer.BlockCopy(BitConverter.GetBytes(nTare), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // Tare NO 1Byte
                Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToByte(plu.nTareNo)), 0, btSendData, nCursor, Define.CS_SIZE_NUM);
                nCursor += Define.CS_SIZE_NUM;

                // barcode1No
                ushort barcode1No = plu.nBarcode1;
                nPacketSizeLength = Define.CS_SIZE_BARCODE_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(barcode1No), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // barcode2No
                ushort barcode2No = plu.nBarcode2;
                nPacketSizeLength = Define.CS_SIZE_BARCODE_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(barcode2No), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // producedDateNo
                ushort producedDateNo = plu.nProduceDate;
                nPacketSizeLength = Define.CS_SIZE_PRODUCED_PLU;
                Buffer.BlockCopy(BitConverter.GetBytes(producedDateNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // packedDateNo
                ushort packedDateNo = plu.nPackDate;
                nPacketSizeLength = Define.CS_SIZE_PACKED_PACKED;
                Buffer.BlockCopy(BitConverter.GetBytes(packedDateNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // packedTimeNo
                Buffer.BlockCopy(BitConverter.GetBytes(plu.nPackTime), 0, btSendData, nCursor, Define.CS_SIZE_NUM);
                nCursor += Define.CS_SIZE_NUM;

                // sellDateNo
                uint sellDateNo = plu.nSellDate;
                nPacketSizeLength = Define.CS_SIZE_SELL;
                Buffer.BlockCopy(BitConverter.GetBytes(sellDateNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // sellTimeNo
                Buffer.BlockCopy(BitConverter.GetBytes(plu.nSellTime), 0, btSendData, nCursor, Define.CS_SIZE_NUM);
                nCursor += Define.CS_SIZE_NUM;

                // ingredientNo
                ushort ingredientNo = plu.nIngredient;
                nPacketSizeLength = Define.CS_SIZE_INGREDIENT;
                Buffer.BlockCopy(BitConverter.GetBytes(ingredientNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // traceabilityNo
                ushort traceabilityNo = plu.nTraceability;
                nPacketSizeLength = Define.CS_SIZE_TRACEABILITY;
                Buffer.BlockCopy(BitConverter.GetBytes(traceabilityNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // nutrifactNo
                ushort nutrifactNo = plu.nNutrifact;
                nPacketSizeLength = Define.CS_SIZE_NUTRIFACT;
                Buffer.BlockCopy(BitConverter.GetBytes(nutrifactNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // saleMSG
                Buffer.BlockCopy(BitConverter.GetBytes(plu.nSaleMSG), 0, btSendData, nCursor, Define.CS_SIZE_NUM);
                nCursor += Define.CS_SIZE_NUM;

                // directSize
                if (arrDirectIngredient.Length > 450) // direct size > 450 packet divide
                {
                    // Split transfer: the total frame count is this record frame plus the
                    // continuation chunks counted by GetDirectIngredientDivideCount. Example: 1000
                    // bytes give 1 chunk, so 2 frames; 2100 bytes give 3 chunks, so 4 frames.
                    // Storing the count and setting SendStep to CS_FIRST_SEND on the connection is
                    // what makes the next call build a continuation frame instead of this one.
                    nTotalSendCount = GetDirectIngredientDivideCount(arrDirectIngredient.Length) + 1; // plus 1 for plubase
                    if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                    {
                        (scaleConnect as Zaldetor.Ethernet.Client).TotalSendCount    = nTotalSendCount;
                        (scaleConnect as Zaldetor.Ethernet.Client).SendStep          = Define.CS_FIRST_SEND;
                    }
                    else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                    {
                        (scaleConnect as Zaldetor.Serial.Port).TotalSendCount    = nTotalSendCount;
                        (scaleConnect as Zaldetor.Serial.Port).SendStep          = Define.CS_FIRST_SEND;
                    }

                    // Only the first 450 bytes go into this frame, followed by a null. The rest is
                    // sent by continuation frames starting at that offset.
                    nPacketSizeLength = Define.CS_MAX_DIRECT_IN_PACKET_450_SIZE;
                    Buffer.BlockCopy(arrDirectIngredient, 0, btSendData, nCursor, nPacketSizeLength);
                    nCursor += nPacketSizeLength;
                    btSendData[nCursor] = (byte)CLConstant.CS_NULL;
                    nCursor += Define.CS_SIZE_NULL;
                }
                else if (arrDirectIngredient.Length != 0)
                {
                    // An ingredient of 1 to 450 bytes fits whole in this frame and no continuation
                    // is scheduled. An empty ingredient adds nothing, which matches the length of
                    // 147 computed above.
                    nPacketSizeLength = arrDirectIngredient.Length;
                    Buffer.BlockCopy(arrDirectIngredient, 0, btSendData, nCursor, nPacketSizeLength);
                    nCursor += nPacketSizeLength;
                    btSendData[nCursor] = (byte)CLConstant.CS_NULL;
                    nCursor += Define.CS_SIZE_NULL;
                }

                // ETX
                Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 0, btSendData, nCursor, Define.CS_SIZE_RESERVED);
                nCursor += Define.CS_SIZE_RESERVED;

                // GetBccSum is given start offset 2 and the cursor position, so the two command
                // bytes are left out of the sum. The checksum byte and a CR terminator follow the
                // closing colon.
                nPacketSizeLength = nCursor;

                btSendData[nCursor] = CHECKSUM.GetBccSum(btSendData, 2, nPacketSizeLength);
                nCursor += Define.CS_SIZE_CHECKSUM;
                
                btSendData[nCursor] = (byte)CLConstant.CS_CR;
                nCursor += Define.CS_SIZE_ETX;
                
                // The returned frame is an exact-length copy of the used part of the scratch
                // buffer.
                if (null == arrRetVal) arrRetVal = new byte[nCursor];
                Buffer.BlockCopy(btSendData, 0, arrRetVal, 0, nCursor);
            }
            else
            {
                // Continuation frame for a split ingredient. SendStep was set to CS_FIRST_SEND by
                // the record frame and rises by one on each call here; it selects the chunk. The
                // frame's number field carries SendStep minus 1.
                int nSendStep = 0;
                if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                {
                    nSendStep = (scaleConnect as Zaldetor.Ethernet.Client).SendStep;                    
                }
                else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                {
                    nSendStep = (scaleConnect as Zaldetor.Serial.Port).SendStep;
                }
                // Command
                Buffer.BlockCopy(BitConverter.GetBytes('W'),
                                 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;

                nPacketSizeLength = Define.CS_SIZE_COMMAND;
                Buffer.BlockCopy(BitConverter.GetBytes('l'),
                                 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += Define.CS_SIZE_COMMAND;

                // Convert.ToUInt32 throws OverflowException if SendStep is below 1, which happens
                // if TotalSendCount is nonzero but SendStep was never set.
                uint nSendCmdNo = Convert.ToUInt32(nSendStep - 1);
                nPacketSizeLength = Define.CS_SIZE_COMMAND_NO;
                Buffer.BlockCopy(BitConverter.GetBytes(nSendCmdNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COMMA), 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;

                //
                // Calculate data size by using total send count and current send count
                //
                int nSendDataSize       = 0;
                int nPrevSendTotalSize  = 0;
                int nDataSize           = 0;
                
                // Chunk table for the basic layout. The first continuation sends up to 600 bytes
                // from offset 450, the second up to 600 from offset 1050, and the third up to 450
                // from offset 1650, covering 2100 bytes in all. When SendStep has reached
                // TotalSendCount, or holds any other step, the size and offset stay 0.
                if (nTotalSendCount > nSendStep)
                {
                    switch (nSendStep)
                    {
                        case Define.CS_FIRST_SEND:
                            nSendDataSize = Define.CS_MAX_DIRECT_IN_PACKET_600_SIZE;   // 1st packet
                            nPrevSendTotalSize = Define.CS_MAX_DIRECT_IN_PACKET_450_SIZE;
                            break;

                        case Define.CS_SECOND_SEND:
                            nSendDataSize = Define.CS_MAX_DIRECT_IN_PACKET_600_SIZE;   // 2nd packet
                            nPrevSendTotalSize = Define.CS_MAX_DIRECT_IN_PACKET_450_SIZE + Define.CS_MAX_DIRECT_IN_PACKET_600_SIZE;
                            break;
                        
                        case Define.CS_THIRD_SEND:
                            nSendDataSize = Define.CS_MAX_DIRECT_IN_PACKET_450_SIZE;   // 3rd packet
                            nPrevSendTotalSize = Define.CS_MAX_DIRECT_IN_PACKET_450_SIZE + Define.CS_MAX_DIRECT_IN_PACKET_600_SIZE * 2;
                            break;

                        default:
                            break;
                    }
                }
                    
                // SendStep advances before the frame is finished. Interprete4Download then
                // compares the already-advanced step with TotalSendCount to decide whether another
                // send is due.
                if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                {
                    (scaleConnect as Zaldetor.Ethernet.Client).SendStep = nSendStep + 1;
                }
                else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                {
                    (scaleConnect as Zaldetor.Serial.Port).SendStep = nSendStep + 1;
                }

                // The ingredient is re-encoded from the record on every call, so each continuation
                // must be given the same record, language and nation as the first frame.
                arrDirectIngredient = GetDirectIngredientBuffer(plu, nLanguage, nNationValue);

                // Continuations exist only for ingredients over 450 bytes. A shorter ingredient
                // reaching this branch ends with CL_ERR_PLU_INVALID_PLU and no frame, after
                // SendStep has already been raised.
                if (arrDirectIngredient.Length > 450) // direct size > 450 packet divide
                {
                    if (arrDirectIngredient.Length <= 2100)
                    {
                        // The length field here announces the PLU number (4 bytes), the whole
                        // ingredient and its null, capped at 4 + 2100 + 1 = 2105.
                        nPacketSizeField = Convert.ToUInt16(4 + arrDirectIngredient.Length + 1);
                    }
                    else if (arrDirectIngredient.Length > 2100)
                    {
                        nPacketSizeField = Convert.ToUInt16(4 + 2100 + 1);
                    }

                    nPacketSizeLength = Define.CS_SIZE_PACKET_LENGTH;
                    Buffer.BlockCopy(BitConverter.GetBytes(nPacketSizeField), 
                                     0, btSendData, nCursor, nPacketSizeLength);
                    nCursor += nPacketSizeLength;

                    Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 0, btSendData, nCursor, 1);
                    nCursor += Define.CS_SIZE_COLON;

                    // pluNum
                    uint pluNum = Convert.ToUInt32((plu.nDepart * 1000000) + plu.nPLU);
                    // Continuation frames identify the record by one combined number: department
                    // times 1000000 plus PLU. For example, department 2 and PLU 1234 give 2001234.
                    // Interprete4Download splits the echoed number the same way.
                    nPacketSizeLength = Define.CS_SIZE_PLUNO;
                    Buffer.BlockCopy(BitConverter.GetBytes(pluNum), 0, btSendData, nCursor, nPacketSizeLength);
                    nCursor += nPacketSizeLength;
                    
                    // Direct ingredient
                    nDataSize = arrDirectIngredient.Length - nPrevSendTotalSize; // Ready to send data size
                    // The chunk is the rest of the ingredient after the step's offset, capped at
                    // the step's chunk size. Example: with 1000 bytes at the first continuation,
                    // 1000 - 450 = 550 remain, which is below 600, so all 550 bytes go and this is
                    // the last frame.
                    if(nDataSize > nSendDataSize)
                    {
                        nPacketSizeLength = nSendDataSize;
                    }
                    else
                    {
                        nPacketSizeLength = nDataSize;
                    }
                    arrDirectIngredient = GetDirectIngredientBuffer(plu, nLanguage, nNationValue);
                    Buffer.BlockCopy(arrDirectIngredient, nPrevSendTotalSize, btSendData, nCursor, nPacketSizeLength);
                    nCursor += nPacketSizeLength;

                    // NULL
                    btSendData[nCursor] = (byte)CLConstant.CS_NULL;
                    nCursor += Define.CS_SIZE_NULL;

                    // ETX
                    Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 0, btSendData, nCursor, Define.CS_SIZE_RESERVED);
                    nCursor += Define.CS_SIZE_RESERVED;

                    nPacketSizeLength = nCursor;
                    btSendData[nCursor] = CHECKSUM.GetBccSum(btSendData, 2, nPacketSizeLength);
                    nCursor += Define.CS_SIZE_CHECKSUM;

                    btSendData[nCursor] = (byte)CLConstant.CS_CR;
                    nCursor += Define.CS_SIZE_ETX;

                    if (null == arrRetVal) arrRetVal = new byte[nCursor];
                    Buffer.BlockCopy(btSendData, 0, arrRetVal, 0, nCursor);
                }
                else
                {
                    nResult = Define.CL_ERR_PLU_INVALID_PLU;
                    return arrRetVal;
                }
            }

            // Reached only when a frame was built; every early return has already set its own
            // error code.
            nResult = Define.CL_ERR_NONE;

            return arrRetVal;
        }

        /// <summary>
        /// Builds one frame of a logistics PLU download. With TotalSendCount 0 it sends the
        /// fixed-size record frame ('W','#'), which carries no ingredient text at all. When an
        /// ingredient exists, it schedules continuation frames ('W','$') that carry the text in
        /// chunks of up to 600 bytes from offset 0. Names go through the Unicode conversion with
        /// the nation value; ingredient, GTIN, unit, lot and serial texts are code-page encoded.
        /// </summary>
        private byte[] Make4LogisticsPLUDownload(int nLanguage, IConnect scaleConnect, IData sendData, 
                                                 ref int nResult)
        {
            byte[] arrRetVal = null;
            byte[] arrName = null;
            byte[] arrDirectIngredient = null;
            byte[] btSendData = new byte[4096];
            ushort nPacketSizeField = 0;
            int nPacketSizeLength = 0;
            int nTotalSendCount = 0;
            string strModelName = string.Empty;
            int nCursor = 0;

            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                strModelName = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                // As in the basic builder, strModelName ends up holding the version string, which
                // the version parsers below read.
                strModelName = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
                nTotalSendCount = (scaleConnect as Zaldetor.Ethernet.Client).TotalSendCount;
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                strModelName = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strModelName = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
                nTotalSendCount = (scaleConnect as Zaldetor.Serial.Port).TotalSendCount;
            }

            int nNationValue = VERSION.GetNation(strModelName);
            int nMainValue = VERSION.GetIntMainVer(strModelName);
            int nSubValue = VERSION.GetIntSubVer(strModelName);
            string strFwValue = VERSION.GetStrFwVer(strModelName);

            GaltaVia.Data.Structure.Plu plu = sendData as GaltaVia.Data.Structure.Plu;

            //
            // Check input data
            //
            if (plu.nDepart < 1 || plu.nPLU < 1)
            {
                nResult = Define.CL_ERR_PLU_INVALID_PLU;
                return arrRetVal;
            }

            if (0 == nTotalSendCount)
            {
                // The ingredient is encoded here only to measure it. Unlike the basic layout, no
                // second ingredient text is appended.
                arrDirectIngredient = Language.GetBufferAsCodePage(plu.strDirectIngredient, nLanguage);
                // The length field is fixed at 344 whatever the ingredient size, because the
                // ingredient never travels in this frame.
                nPacketSizeField = Convert.ToUInt16(344);

                //
                // PLU Download
                //

                // Command
                Buffer.BlockCopy(BitConverter.GetBytes('W'),
                                 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;

                Buffer.BlockCopy(BitConverter.GetBytes('#'),
                                 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;

                // message code
                uint nMessageCode = 0;
                nPacketSizeLength = Define.CS_SIZE_MESSAGE_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(nMessageCode),
                                 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COMMA), 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;

                // packet length
                nPacketSizeLength = Define.CS_SIZE_PACKET_LENGTH;
                Buffer.BlockCopy(BitConverter.GetBytes(nPacketSizeField),
                                 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 0, btSendData, nCursor, 1);
                nCursor += Define.CS_SIZE_COLON;

                // departNum
                ushort departNum = plu.nDepart;
                nPacketSizeLength = Define.CS_SIZE_DEPART_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(departNum),
                                 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // pluNum
                uint pluNum = plu.nPLU;
                nPacketSizeLength = Define.CS_SIZE_PLU_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(pluNum),
                                 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                byte nPLUType = plu.nPLUType;
                nPacketSizeLength = Define.CS_SIZE_SELNUM;
                Buffer.BlockCopy(BitConverter.GetBytes(nPLUType), 0, btSendData, nCursor, nPacketSizeLength);
                // From here on, single-byte fields go through BitConverter.GetBytes(byte), which
                // yields a one-byte array, so copying the size constant's width writes that byte.
                nCursor += nPacketSizeLength;

                // strName1
                if (arrName != null)
                {
                    Array.Clear(arrName, 0, arrName.Length);
                    arrName = null;
                }
                nPacketSizeLength = Define.CS_SIZE_NAME_PLU;
                if (plu.strName1 != null)
                {
                    arrName = Language.GetBufferFromUniCode(plu.strName1, nLanguage, nNationValue);
                    if (arrName.Length > nPacketSizeLength)
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, nPacketSizeLength);
                    }
                    else
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, arrName.Length);
                    }
                }
                nCursor += nPacketSizeLength;

                // strName2
                if (arrName != null)
                {
                    Array.Clear(arrName, 0, arrName.Length);
                    arrName = null;
                }
                nPacketSizeLength = Define.CS_SIZE_NAME_PLU;
                if (plu.strName2 != null)
                {
                    arrName = Language.GetBufferFromUniCode(plu.strName2, nLanguage, nNationValue);
                    if (arrName.Length > nPacketSizeLength)
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, nPacketSizeLength);
                    }
                    else
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, arrName.Length);
                    }
                }
                nCursor += nPacketSizeLength;

                if (arrName != null)
                {
                    Array.Clear(arrName, 0, arrName.Length);
                    arrName = null;
                }
                // Name 3 uses the CS_SIZE_NAME_LABELID slot in this layout; truncation and zero
                // padding work as for the other names.
                nPacketSizeLength = Define.CS_SIZE_NAME_LABELID;
                if (plu.strName3 != null)
                {
                    arrName = Language.GetBufferFromUniCode(plu.strName3, nLanguage, nNationValue);
                    if (arrName.Length > nPacketSizeLength)
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, nPacketSizeLength);
                    }
                    else
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, arrName.Length);
                    }
                }
                nCursor += nPacketSizeLength;

                // groupNo
                ushort groupNo = plu.nGroup;
                nPacketSizeLength = Define.CS_SIZE_GROUP_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(groupNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // printformat1No
                ushort printformat1No = plu.nLabel1;
                nPacketSizeLength = Define.CS_SIZE_LABEL_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(printformat1No), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // printformat2No
                ushort printformat2No = plu.nLabel2;
                nPacketSizeLength = Define.CS_SIZE_LABEL_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(printformat2No), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // countryNo
                ushort countryNo = plu.nOrigin;
                nPacketSizeLength = Define.CS_SIZE_COUNTRY_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(countryNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                byte nWeightUnit = plu.nWeightUnit;
                nPacketSizeLength = Define.CS_SIZE_UNIT;
                Buffer.BlockCopy(BitConverter.GetBytes(nWeightUnit), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // fixWeight
                uint fixWeight = plu.nFixWeight;
                nPacketSizeLength = Define.CS_SIZE_FIXED_WEIGHT;
                Buffer.BlockCopy(BitConverter.GetBytes(fixWeight), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // itemCode
                uint itemCode = plu.nItemCode;
                nPacketSizeLength = Define.CS_SIZE_ITEMCODE_PLU;
                Buffer.BlockCopy(BitConverter.GetBytes(itemCode), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // pieceNo
                ushort pieceNo = plu.nPieces;
                nPacketSizeLength = Define.CS_SIZE_PIECES_PLU;
                Buffer.BlockCopy(BitConverter.GetBytes(pieceNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                byte btQuatSymbol = plu.nQuatSymbol;
                nPacketSizeLength = Define.CS_SIZE_QUAT_SYMBOL;
                Buffer.BlockCopy(BitConverter.GetBytes(btQuatSymbol), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                byte btPriceType = plu.nPriceType;
                nPacketSizeLength = Define.CS_SIZE_UNIT_PRICE_UNIT;
                Buffer.BlockCopy(BitConverter.GetBytes(btPriceType), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // unitprice
                uint unitprice = plu.nUnitPrice;
                nPacketSizeLength = Define.CS_SIZE_UNIT_PRICE;
                Buffer.BlockCopy(BitConverter.GetBytes(unitprice), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // TareNo
                byte nTareNo = Convert.ToByte(plu.nTareNo);
                // The tare number fills this one-byte slot and fills the slot after the 4-byte
                // tare again. Interprete4Upload's '#' parser keeps the first copy in nTareNo and
                // skips the second, so both positions must stay.
                nPacketSizeLength = Define.CS_SIZE_PAR_COUNT;
                Buffer.BlockCopy(BitConverter.GetBytes(nTareNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // perTare
                ushort perTare = Convert.ToUInt16(plu.nPerTare);
                nPacketSizeLength = Define.CS_SIZE_TARE_PERCASE;
                Buffer.BlockCopy(BitConverter.GetBytes(perTare), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                //Reserved 1Byte
                nCursor += 1;

                // Tare 4Byte
                uint nTare = plu.nTare;
                nPacketSizeLength = Define.CS_SIZE_TARE;
                Buffer.BlockCopy(BitConverter.GetBytes(nTare), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // Tare NO 1Byte
                byte nTareNO = Convert.ToByte(plu.nTareNo);
                nPacketSizeLength = Define.CS_SIZE_PAR_COUNT;
                Buffer.BlockCopy(BitConverter.GetBytes(nTareNO), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // barcode1No
                ushort barcode1No = plu.nBarcode1;
                nPacketSizeLength = Define.CS_SIZE_BARCODE_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(barcode1No), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // barcode2No
                ushort barcode2No = plu.nBarcode2;
                nPacketSizeLength = Define.CS_SIZE_BARCODE_CODE;
                Buffer.BlockCopy(BitConverter.GetBytes(barcode2No), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // producedDateNo
                ushort producedDateNo = plu.nProduceDate;
                nPacketSizeLength = Define.CS_SIZE_PRODUCED_PLU;
                Buffer.BlockCopy(BitConverter.GetBytes(producedDateNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // packedDateNo
                ushort packedDateNo = plu.nPackDate;
                nPacketSizeLength = Define.CS_SIZE_PACKED_PACKED;
                Buffer.BlockCopy(BitConverter.GetBytes(packedDateNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // packedTimeNo
                byte nPackTime = Convert.ToByte(plu.nPackTime);
                // Several one-byte fields here use CS_SIZE_TIME as their width: pack time, sell
                // time, sale message, GTIN type and net-weight decimal. Convert.ToByte throws
                // OverflowException for values above 255.
                nPacketSizeLength = Define.CS_SIZE_TIME;
                Buffer.BlockCopy(BitConverter.GetBytes(nPackTime), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // sellDateNo
                uint sellDateNo = plu.nSellDate;
                nPacketSizeLength = Define.CS_SIZE_SELL;
                Buffer.BlockCopy(BitConverter.GetBytes(sellDateNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // sellTimeNo
                byte nSellTime = Convert.ToByte(plu.nSellTime);
                nPacketSizeLength = Define.CS_SIZE_TIME;
                Buffer.BlockCopy(BitConverter.GetBytes(nSellTime), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // ingredientNo
                ushort ingredientNo = plu.nIngredient;
                nPacketSizeLength = Define.CS_SIZE_INGREDIENT;
                Buffer.BlockCopy(BitConverter.GetBytes(ingredientNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // traceabilityNo
                ushort traceabilityNo = plu.nTraceability;
                nPacketSizeLength = Define.CS_SIZE_TRACEABILITY;
                Buffer.BlockCopy(BitConverter.GetBytes(traceabilityNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // nutrifactNo
                ushort nutrifactNo = plu.nNutrifact;
                nPacketSizeLength = Define.CS_SIZE_NUTRIFACT;
                Buffer.BlockCopy(BitConverter.GetBytes(nutrifactNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // saleMSG
                byte btSaleMsg = Convert.ToByte(plu.nSaleMSG);
                nPacketSizeLength = Define.CS_SIZE_TIME;
                Buffer.BlockCopy(BitConverter.GetBytes(btSaleMsg), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // GTINType
                byte btGTINType = plu.btGTINType;
                nPacketSizeLength = Define.CS_SIZE_TIME;
                Buffer.BlockCopy(BitConverter.GetBytes(btGTINType), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // GTINCode
                if (arrName != null)
                {
                    Array.Clear(arrName, 0, arrName.Length);
                    arrName = null;
                }
                // The GTIN code is code-page encoded into a fixed CS_SIZE_GTIN_CODE slot,
                // truncated or zero-padded like the names.
                nPacketSizeLength = Define.CS_SIZE_GTIN_CODE;
                if (plu.strGTINCode != null)
                {
                    arrName = Language.GetBufferAsCodePage(plu.strGTINCode, nLanguage);
                    if (arrName.Length > nPacketSizeLength)
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, nPacketSizeLength);
                    }
                    else
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, arrName.Length);
                    }
                }
                nCursor += nPacketSizeLength;

                // NetWeight Decimal
                byte btNetWeightDecimal = plu.btNetWeightDecimal;
                nPacketSizeLength = Define.CS_SIZE_TIME;
                Buffer.BlockCopy(BitConverter.GetBytes(btNetWeightDecimal), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                // Unit Contained
                if (arrName != null)
                {
                    Array.Clear(arrName, 0, arrName.Length);
                    arrName = null;
                }
                // Unit contained has an 8-byte slot; the '#' parser in Interprete4Upload reads the
                // same 8 bytes back.
                nPacketSizeLength = 8;
                if (plu.strUnitContained != null)
                {
                    arrName = Language.GetBufferAsCodePage(plu.strUnitContained, nLanguage);
                    if (arrName.Length > nPacketSizeLength)
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, nPacketSizeLength);
                    }
                    else
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, arrName.Length);
                    }
                }
                nCursor += nPacketSizeLength;

                // LOT No
                if (arrName != null)
                {
                    Array.Clear(arrName, 0, arrName.Length);
                    arrName = null;
                }
                // Lot number and serial number each get a CS_SIZE_NAME_KOREA_PLU slot, code-page
                // encoded and padded or truncated.
                nPacketSizeLength = Define.CS_SIZE_NAME_KOREA_PLU;
                if (plu.strLOTNo != null)
                {
                    arrName = Language.GetBufferAsCodePage(plu.strLOTNo, nLanguage);
                    if (arrName.Length > nPacketSizeLength)
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, nPacketSizeLength);
                    }
                    else
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, arrName.Length);
                    }
                }
                nCursor += nPacketSizeLength;

                // Serial No
                if (arrName != null)
                {
                    Array.Clear(arrName, 0, arrName.Length);
                    arrName = null;
                }
                nPacketSizeLength = Define.CS_SIZE_NAME_KOREA_PLU;
                if (plu.strSerialNumber != null)
                {
                    arrName = Language.GetBufferAsCodePage(plu.strSerialNumber, nLanguage);
                    if (arrName.Length > nPacketSizeLength)
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, nPacketSizeLength);
                    }
                    else
                    {
                        Buffer.BlockCopy(arrName, 0, btSendData, nCursor, arrName.Length);
                    }
                }
                nCursor += nPacketSizeLength;

                // Reserved
                nPacketSizeLength = Define.CS_SIZE_RESERVED_PLU;
                // The reserved block is skipped and stays zero from the buffer allocation.
                nCursor += nPacketSizeLength;

                // directSize
                if (arrDirectIngredient.Length != 0)
                {
                    // Any non-empty ingredient schedules continuations: one chunk per 600 bytes
                    // started, up to four, plus one for this record frame. Example: 1300 bytes
                    // give 3 chunks, so TotalSendCount becomes 4. An empty ingredient leaves
                    // TotalSendCount at 0, so the next call starts a new record frame.
                    nTotalSendCount = GetLogisticsDirectIngredientDivideCount(arrDirectIngredient.Length) + 1;
                    if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                    {
                        (scaleConnect as Zaldetor.Ethernet.Client).TotalSendCount = nTotalSendCount;
                        (scaleConnect as Zaldetor.Ethernet.Client).SendStep = Define.CS_FIRST_SEND;
                    }
                    else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                    {
                        (scaleConnect as Zaldetor.Serial.Port).TotalSendCount = nTotalSendCount;
                        (scaleConnect as Zaldetor.Serial.Port).SendStep = Define.CS_FIRST_SEND;
                    }
                }

                // ETX
                Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 0, btSendData, nCursor, Define.CS_SIZE_RESERVED);
                nCursor += Define.CS_SIZE_RESERVED;

                nPacketSizeLength = nCursor;

                btSendData[nCursor] = CHECKSUM.GetBccSum(btSendData, 2, nPacketSizeLength);
                nCursor += Define.CS_SIZE_CHECKSUM;

                btSendData[nCursor] = (byte)CLConstant.CS_CR;
                nCursor += Define.CS_SIZE_ETX;

                if (arrRetVal == null) arrRetVal = new byte[nCursor];
                Buffer.BlockCopy(btSendData, 0, arrRetVal, 0, nCursor);
            }
            else
            {
                // Logistics continuation frame. SendStep selects the chunk exactly as in the basic
                // builder, but offsets start at 0 because the record frame carried no ingredient.
                int nSendStep = 0;
                if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                {
                    nSendStep = (scaleConnect as Zaldetor.Ethernet.Client).SendStep;
                }
                else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                {
                    nSendStep = (scaleConnect as Zaldetor.Serial.Port).SendStep;
                }
                // Command
                Buffer.BlockCopy(BitConverter.GetBytes('W'),
                                 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;

                nPacketSizeLength = Define.CS_SIZE_COMMAND;
                Buffer.BlockCopy(BitConverter.GetBytes('$'),
                                 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += Define.CS_SIZE_COMMAND;

                // The number field carries SendStep minus 1, as in the basic layout;
                // Convert.ToUInt32 throws if SendStep is below 1.
                uint nSendCmdNo = Convert.ToUInt32(nSendStep - 1);
                nPacketSizeLength = Define.CS_SIZE_COMMAND_NO;
                Buffer.BlockCopy(BitConverter.GetBytes(nSendCmdNo), 0, btSendData, nCursor, nPacketSizeLength);
                nCursor += nPacketSizeLength;

                Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COMMA), 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;

                //
                // Calculate data size by using total send count and current send count
                //
                int nSendDataSize = 0;
                int nPrevSendTotalSize = 0;
                int nDataSize = 0;

                // Chunk table for the logistics layout. Every step sends up to 600 bytes, from
                // offsets 0, 600, 1200 and 1800 for steps CS_FIRST_SEND, CS_SECOND_SEND,
                // CS_THIRD_SEND and 4, covering 2400 bytes. A step outside the table, or one at or
                // past TotalSendCount, leaves size and offset 0.
                if (nTotalSendCount > nSendStep)
                {
                    switch (nSendStep)
                    {
                        // 1st packet
                        case Define.CS_FIRST_SEND:
                            nSendDataSize = Define.CS_MAX_DIRECT_IN_PACKET_600_SIZE;
                            nPrevSendTotalSize = 0;
                            break;

                        // 2nd packet
                        case Define.CS_SECOND_SEND:
                            nSendDataSize = Define.CS_MAX_DIRECT_IN_PACKET_600_SIZE;
                            nPrevSendTotalSize = Define.CS_MAX_DIRECT_IN_PACKET_600_SIZE;
                            break;

                        // 3rd packet
                        case Define.CS_THIRD_SEND:
                            nSendDataSize = Define.CS_MAX_DIRECT_IN_PACKET_600_SIZE;
                            nPrevSendTotalSize = Define.CS_MAX_DIRECT_IN_PACKET_600_SIZE * 2;
                            break;

                        // 4th packet
                        case 4:
                            nSendDataSize = Define.CS_MAX_DIRECT_IN_PACKET_600_SIZE;
                            nPrevSendTotalSize = Define.CS_MAX_DIRECT_IN_PACKET_600_SIZE * 3;
                            break;

                        default:
                            break;
                    }
                }

                if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                {
                    (scaleConnect as Zaldetor.Ethernet.Client).SendStep = nSendStep + 1;
                }
                else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                {
                    (scaleConnect as Zaldetor.Serial.Port).SendStep = nSendStep + 1;
                }
                arrDirectIngredient = Language.GetBufferAsCodePage(plu.strDirectIngredient, nLanguage);

                // Without ingredient text no continuation can be built, so the call fails with
                // CL_ERR_PLU_INVALID_PLU after SendStep has already been raised.
                if (arrDirectIngredient.Length != 0)
                {
                    if (arrDirectIngredient.Length <= 2100)
                    {
                        // Same length rule as the basic continuation: 4 + ingredient + 1, capped
                        // at 2105. Ingredients beyond 2100 bytes still announce 2105.
                        nPacketSizeField = Convert.ToUInt16(4 + arrDirectIngredient.Length + 1);
                    }
                    else if (arrDirectIngredient.Length > 2100)
                    {
                        nPacketSizeField = Convert.ToUInt16(4 + 2100 + 1);
                    }

                    nPacketSizeLength = Define.CS_SIZE_PACKET_LENGTH;
                    Buffer.BlockCopy(BitConverter.GetBytes(nPacketSizeField), 
                                     0, btSendData, nCursor, nPacketSizeLength);
                    nCursor += nPacketSizeLength;

                    Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 0, btSendData, nCursor, 1);
                    nCursor += Define.CS_SIZE_COLON;
                    
                    // pluNum
                    uint pluNum = Convert.ToUInt32((plu.nDepart * 1000000) + plu.nPLU);
                    nPacketSizeLength = Define.CS_SIZE_PLUNO;
                    Buffer.BlockCopy(BitConverter.GetBytes(pluNum), 0, btSendData, nCursor, nPacketSizeLength);
                    nCursor += nPacketSizeLength;
                    
                    // Direct ingredient
                    nDataSize = arrDirectIngredient.Length - nPrevSendTotalSize; // Ready to send data size
                    // Example: 1300 bytes at the third step leave 1300 - 1200 = 100 bytes, which
                    // is below 600, so 100 bytes are sent and the transfer ends.
                    if (nDataSize > nSendDataSize)
                    {
                        nPacketSizeLength = nSendDataSize;
                    }
                    else
                    {
                        nPacketSizeLength = nDataSize;
                    }
                    Buffer.BlockCopy(arrDirectIngredient, nPrevSendTotalSize, btSendData, nCursor, nPacketSizeLength);
                    nCursor += nPacketSizeLength;

                    // NULL
                    btSendData[nCursor] = (byte)CLConstant.CS_NULL;
                    nCursor += Define.CS_SIZE_NULL;

                    // ETX
                    Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 0, btSendData, nCursor, Define.CS_SIZE_RESERVED);
                    nCursor += Define.CS_SIZE_RESERVED;

                    nPacketSizeLength = nCursor;
                    btSendData[nCursor] = CHECKSUM.GetBccSum(btSendData, 2, nPacketSizeLength);
                    nCursor += Define.CS_SIZE_CHECKSUM;

                    btSendData[nCursor] = (byte)CLConstant.CS_CR;
                    nCursor += Define.CS_SIZE_ETX;

                    if (arrRetVal == null) arrRetVal = new byte[nCursor];
                    Buffer.BlockCopy(btSendData, 0, arrRetVal, 0, nCursor);
                }
                else
                {
                    nResult = Define.CL_ERR_PLU_INVALID_PLU;
                    return arrRetVal;
                }
            }

            nResult = Define.CL_ERR_NONE;

            return arrRetVal;
        }

    #endregion Make data to send, Make4Download()

    #region UploadIOneUpOne Make4Upload(), Make4UploadOne()
        
        /// <summary>
        /// Uses the same data-version switch as Make4Download: the logistics request layout for
        /// CS__UWP206, the basic layout otherwise. The request names a record by plu.nNo. A
        /// positive plu.nDirectSize turns it into a request for the next ingredient chunk of that
        /// record.
        /// </summary>
        public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrRetVal = null;
            string strVersion = "";

            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                strVersion = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                strVersion = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            if (VERSION.GetIntDataVer(strVersion) == Define.CS__UWP206)
                arrRetVal = Make4LogisticsPLUUpload(nLanguage, scaleConnect, sendData, ref nResult);
            else
                arrRetVal = Make4BasicPLUUpload(nLanguage, scaleConnect, sendData, ref nResult);

            return arrRetVal;
        }

        /// <summary>
        /// Builds a basic upload request. It starts with 'R', then 'L' for the record or 'l' for an
        /// ingredient chunk, followed by a command number from SendCountInOneStep, a 4-byte data
        /// length and the record number. nResult is CL_ERR_NONE whenever a frame is produced.
        /// </summary>
        private byte[] Make4BasicPLUUpload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrRetVal    = null;
            uint nSendCmdCount  = 0;
            int nPacketSizeLength = 0;
            byte[] btSendData = new byte[4096];
            string strModelName = "";

            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                strModelName = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strModelName = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
                // The command number is the counter value read before the increment below. Chunk
                // requests therefore go out numbered 0, 1, 2 and so on, until Interprete4Upload
                // resets the counter to 0 once the ingredient is complete.
                nSendCmdCount = Convert.ToUInt32((scaleConnect as Zaldetor.Ethernet.Client).SendCountInOneStep);
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                strModelName = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strModelName = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
                nSendCmdCount = Convert.ToUInt32((scaleConnect as Zaldetor.Serial.Port).SendCountInOneStep);
            }
            int nCursor     = 0;

            int nNationValue = VERSION.GetNation(strModelName);
            int nDataValue = VERSION.GetIntDataVer(strModelName);
            int nMainValue = VERSION.GetIntMainVer(strModelName);

            GaltaVia.Data.Structure.Plu plu = sendData as GaltaVia.Data.Structure.Plu;

            Buffer.BlockCopy(BitConverter.GetBytes('R'), 
                             0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
            nCursor += Define.CS_SIZE_COMMAND;

            // Interprete4Upload sets nDirectSize on the record when a reply announced more
            // ingredient than it carried. Passing that record back here asks for the continuation
            // and bumps the connection's per-step counter.
            if (plu.nDirectSize > 0)
            {
                Buffer.BlockCopy(BitConverter.GetBytes('l'),
                                 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;

                if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                {
                    int nSendCmdCountInStep = (scaleConnect as Zaldetor.Ethernet.Client).SendCountInOneStep;
                    (scaleConnect as Zaldetor.Ethernet.Client).SendCountInOneStep = nSendCmdCountInStep + 1;
                }
                else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                {
                    int nSendCmdCountInStep = (scaleConnect as Zaldetor.Serial.Port).SendCountInOneStep;
                    (scaleConnect as Zaldetor.Serial.Port).SendCountInOneStep = nSendCmdCountInStep + 1;
                }
            }
            else
            {
                Buffer.BlockCopy(BitConverter.GetBytes('L'), 
                                 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;
            }

            nPacketSizeLength = Define.CS_SIZE_COMMAND_NO;
            Buffer.BlockCopy(BitConverter.GetBytes(nSendCmdCount), 
                             0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;
            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COMMA), 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
            nCursor += Define.CS_SIZE_COMMAND;

            // data length: PLU number 4byte
            ushort nDataSize = 4;
            // The length field always announces 4 bytes, because only the record number follows.
            nPacketSizeLength = Define.CS_SIZE_PACKET_LENGTH;
            Buffer.BlockCopy(BitConverter.GetBytes(nDataSize), 0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;
            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON),
                             0, btSendData, nCursor, Define.CS_SIZE_COLON);
            nCursor += Define.CS_SIZE_COLON;

            // The record is addressed by its number nNo, widened to 4 bytes, not by department and
            // PLU. Upload-all fills nNo through SetNextUploadNo.
            uint nPLUNumber = plu.nNo;
            nPacketSizeLength = Define.CS_SIZE_PLU_CODE;
            Buffer.BlockCopy(BitConverter.GetBytes(nPLUNumber), 
                             0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;

            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON),
                             0, btSendData, nCursor, Define.CS_SIZE_COLON);
            nCursor += Define.CS_SIZE_COLON;

            int nEndOfMessage = nCursor;
            // Unlike the download builders, the extent passed to GetBccSum here is the cursor
            // minus 2.
            btSendData[nCursor] = CHECKSUM.GetBccSum(btSendData, 2, nEndOfMessage - 2);
            nCursor += Define.CS_SIZE_CHECKSUM;

            btSendData[nCursor] = (byte)CLConstant.CS_CR;
            nCursor += Define.CS_SIZE_ETX;

            if (null == arrRetVal) arrRetVal = new byte[nCursor];
            Buffer.BlockCopy(btSendData, 0, arrRetVal, 0, nCursor);

            if (arrRetVal.Length != 0)
                nResult = Define.CL_ERR_NONE;
            else
                nResult = Define.CL_ERR_SEND_FAIL;

            return arrRetVal;
        }

        /// <summary>
        /// Builds the same request as Make4BasicPLUUpload, with '#' for the record and '$' for an
        /// ingredient chunk. The counter handling, field order and checksum call are identical.
        /// </summary>
        private byte[] Make4LogisticsPLUUpload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrRetVal    = null;
            uint nSendCmdCount  = 0;
            int nPacketSizeLength = 0;
            byte[] btSendData   = new byte[4096];
            string strModelName = string.Empty;
            int nCursor = 0;

            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                strModelName = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strModelName = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
                nSendCmdCount = Convert.ToUInt32((scaleConnect as Zaldetor.Ethernet.Client).SendCountInOneStep);
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                strModelName = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strModelName = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
                nSendCmdCount = Convert.ToUInt32((scaleConnect as Zaldetor.Serial.Port).SendCountInOneStep);
            }

            int nNationValue = VERSION.GetNation(strModelName);
            int nDataValue = VERSION.GetIntDataVer(strModelName);
            int nMainValue = VERSION.GetIntMainVer(strModelName);

            GaltaVia.Data.Structure.Plu plu = sendData as GaltaVia.Data.Structure.Plu;

            Buffer.BlockCopy(BitConverter.GetBytes('R'), 
                            0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
            nCursor += Define.CS_SIZE_COMMAND;

            if (plu.nDirectSize > 0)
            {
                Buffer.BlockCopy(BitConverter.GetBytes('$'),
                                 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;

                if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                {
                    int nSendCmdCountInStep = (scaleConnect as Zaldetor.Ethernet.Client).SendCountInOneStep;
                    (scaleConnect as Zaldetor.Ethernet.Client).SendCountInOneStep = nSendCmdCountInStep + 1;
                }
                else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                {
                    int nSendCmdCountInStep = (scaleConnect as Zaldetor.Serial.Port).SendCountInOneStep;
                    (scaleConnect as Zaldetor.Serial.Port).SendCountInOneStep = nSendCmdCountInStep + 1;
                }
            }
            else
            {
                Buffer.BlockCopy(BitConverter.GetBytes('#'),
                                 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
                nCursor += Define.CS_SIZE_COMMAND;
            }

            nPacketSizeLength = Define.CS_SIZE_COMMAND_NO;
            Buffer.BlockCopy(BitConverter.GetBytes(nSendCmdCount), 
                           0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;
            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COMMA), 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
            nCursor += Define.CS_SIZE_COMMAND;

            // data length: PLU number 4byte
            ushort nDataSize = 4;
            nPacketSizeLength = Define.CS_SIZE_PACKET_LENGTH;
            Buffer.BlockCopy(BitConverter.GetBytes(nDataSize), 0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;
            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 
                             0, btSendData, nCursor, Define.CS_SIZE_COLON);
            nCursor += Define.CS_SIZE_COLON;

            uint nPLUNumber = plu.nNo;
            nPacketSizeLength = Define.CS_SIZE_PLU_CODE;
            Buffer.BlockCopy(BitConverter.GetBytes(nPLUNumber), 0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;

            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 
                             0, btSendData, nCursor, Define.CS_SIZE_COLON);
            nCursor += Define.CS_SIZE_COLON;

            int nEndOfMessage = nCursor;
            btSendData[nCursor] = CHECKSUM.GetBccSum(btSendData, 2, nEndOfMessage - 2);
            nCursor += Define.CS_SIZE_CHECKSUM;

            btSendData[nCursor] = (byte)CLConstant.CS_CR;
            nCursor += Define.CS_SIZE_ETX;

            if (null == arrRetVal) arrRetVal = new byte[nCursor];
            Buffer.BlockCopy(btSendData, 0, arrRetVal, 0, nCursor);

            if (arrRetVal.Length != 0)
                nResult = Define.CL_ERR_NONE;
            else
                nResult = Define.CL_ERR_SEND_FAIL;

            return arrRetVal;
        }

        /// <summary>
        /// Builds a text request rather than a binary frame: "R13F", the department as at least two
        /// upper-case hex digits, the PLU as at least six, then ",00" and a line feed. Example:
        /// department 1 and PLU 25 give R13F01000019,00 followed by LF. Larger values are not
        /// truncated, so a department above 255 makes the request longer. A department or PLU below
        /// 1 returns null with CL_ERR_PLU_INVALID_PLU.
        /// </summary>
        public byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrRetVal    = null;
            byte[] arrTemp      = null;
            string strModelName = "";

            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                strModelName = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetModel();
                strModelName = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                strModelName = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetModel();
                strModelName = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            int nNationValue = VERSION.GetNation(strModelName);
            int nDataValue = VERSION.GetIntDataVer(strModelName);
            int nMainValue = VERSION.GetIntMainVer(strModelName);

            GaltaVia.Data.Structure.Plu plu = sendData as GaltaVia.Data.Structure.Plu;

            // Check input data
            if ( plu.nDepart < 1 || plu.nPLU < 1 )
            {
                nResult = Define.CL_ERR_PLU_INVALID_PLU;
                return arrRetVal;
            }

            // The format specifiers X2 and X6 set minimum widths, padding with zeros on the left.
            arrTemp = Language.GetBufferAsCodePage(string.Format("R13F{0:X2}{1:X6},00",
                                                    plu.nDepart, plu.nPLU), nLanguage);

            // The frame is the encoded text plus one line-feed byte, so it is never empty, and
            // nResult below is CL_ERR_NONE.
            arrRetVal = new byte[arrTemp.Length + 1];

            Buffer.BlockCopy(arrTemp, 0, arrRetVal, 0, arrTemp.Length);
            arrRetVal[arrTemp.Length] = (byte)CLConstant.CS_LF;

            if (arrRetVal.Length != 0)
                nResult = Define.CL_ERR_NONE;
            else
                nResult = Define.CL_ERR_SEND_FAIL;

            return arrRetVal;
        }

    #endregion UploadIOneUpOne Make4Upload(), Make4UploadOne()



    #region DeleteAllOrOne Make4DeleteAll(), Make4DeleteOne()

        /// <summary>
        /// Builds a 'W','L' frame whose body is only the department (2 bytes) and PLU number (4
        /// bytes) from sendData, with command number 0. Unlike Make4DeleteOne it applies no range
        /// check, so department and PLU 0 are sent as they are.
        /// </summary>
        public byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] arrRetVal = null;
            byte[] btSendData = new byte[4096];
            int nCursor = 0;
            int nPacketSizeLength = 0;

            ushort nDepart = 0;
            uint nPLUNumber = 0;

            uint nSendCmdCount = 0;

            GaltaVia.Data.Structure.Plu plu = sendData as GaltaVia.Data.Structure.Plu;
            nDepart = plu.nDepart;
            nPLUNumber = plu.nPLU;

            // Command
            Buffer.BlockCopy(BitConverter.GetBytes('W'), 
                             0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
            nCursor += Define.CS_SIZE_COMMAND;

            Buffer.BlockCopy(BitConverter.GetBytes('L'), 
                             0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
            nCursor += Define.CS_SIZE_COMMAND;
            // No for DB
            nPacketSizeLength = Define.CS_SIZE_COMMAND_NO;
            Buffer.BlockCopy(BitConverter.GetBytes(nSendCmdCount), 
                             0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;

            // Comma about No
            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COMMA),
                             0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
            nCursor += Define.CS_SIZE_COMMAND;

            nPacketSizeLength = Define.CS_SIZE_PACKET_LENGTH;
            // The int 6 is written through the first CS_SIZE_PACKET_LENGTH bytes of its
            // BitConverter encoding. On a little-endian host these are the low-order bytes,
            // matching the ushort length fields of the other builders.
            int nDataSize = 6;          // Depart 2byte, PLUNumber 4byte
            Buffer.BlockCopy(BitConverter.GetBytes(nDataSize), 
                             0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;

            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON),
                             0, btSendData, nCursor, Define.CS_SIZE_COLON);
            nCursor += Define.CS_SIZE_COLON;

            // Depart
            nPacketSizeLength = Define.CS_SIZE_DEPART_CODE;
            Buffer.BlockCopy(BitConverter.GetBytes(nDepart), 0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;

            // PLU No
            nPacketSizeLength = Define.CS_SIZE_PLU_CODE;
            Buffer.BlockCopy(BitConverter.GetBytes(nPLUNumber), 0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;

            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 
                             0, btSendData, nCursor, Define.CS_SIZE_COLON);
            nCursor += Define.CS_SIZE_COLON;

            nPacketSizeLength = nCursor;
            btSendData[nCursor] = CHECKSUM.GetBccSum(btSendData, 2, nPacketSizeLength);
            nCursor += Define.CS_SIZE_CHECKSUM;

            btSendData[nCursor] = (byte)CLConstant.CS_CR;
            nCursor += Define.CS_SIZE_ETX;

            if (null == arrRetVal) arrRetVal = new byte[nCursor];
            Buffer.BlockCopy(btSendData, 0, arrRetVal, 0, nCursor);

            nResult = Define.CL_ERR_NONE;

            return arrRetVal;
        }

        /// <summary>
        /// Builds the same frame as Make4DeleteAll, but a department or PLU below 1 is rejected
        /// with CL_ERR_PLU_INVALID_PLU and a null frame.
        /// </summary>
        public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            int nCursor         = 0;
            int nPacketSizeLength = 0;

            ushort nDepart      = 0;
            uint nPLUNumber     = 0;
            
            uint nSendCmdCount  = 0;

            byte[] arrRetVal    = null;
            byte[] btSendData = new byte[4096];
            GaltaVia.Data.Structure.Plu plu = sendData as GaltaVia.Data.Structure.Plu;

            nDepart     = plu.nDepart;
            nPLUNumber  = plu.nPLU;

            //
            // Check input data
            //
            if ( plu.nDepart < 1 || plu.nPLU < 1 )
            {
                nResult = Define.CL_ERR_PLU_INVALID_PLU;
                return arrRetVal;
            }

            // Command
            Buffer.BlockCopy(BitConverter.GetBytes('W'), 
                             0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
            nCursor += Define.CS_SIZE_COMMAND;

            Buffer.BlockCopy(BitConverter.GetBytes('L'), 
                             0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
            nCursor += Define.CS_SIZE_COMMAND;

            // No for DB
            nPacketSizeLength = Define.CS_SIZE_COMMAND_NO;
            Buffer.BlockCopy(BitConverter.GetBytes(nSendCmdCount), 0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;

            // Comma about No
            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COMMA), 0, btSendData, nCursor, Define.CS_SIZE_COMMAND);
            nCursor += Define.CS_SIZE_COMMAND;

            // Depart, PluNumber length
            nPacketSizeLength = Define.CS_SIZE_PACKET_LENGTH;
            int nDataSize = 6;

            Buffer.BlockCopy(BitConverter.GetBytes(nDataSize), 
                             0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;
            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON),
                             0, btSendData, nCursor, Define.CS_SIZE_COLON);
            nCursor += Define.CS_SIZE_COLON;

            // Depart
            nPacketSizeLength = Define.CS_SIZE_DEPART_CODE;
            Buffer.BlockCopy(BitConverter.GetBytes(nDepart), 
                             0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;

            // PLU No
            nPacketSizeLength = Define.CS_SIZE_PLU_CODE;
            Buffer.BlockCopy(BitConverter.GetBytes(nPLUNumber), 
                             0, btSendData, nCursor, nPacketSizeLength);
            nCursor += nPacketSizeLength;

            Buffer.BlockCopy(BitConverter.GetBytes(Define.C_COLON), 
                             0, btSendData, nCursor, Define.CS_SIZE_COLON);
            nCursor += Define.CS_SIZE_COLON;

            nPacketSizeLength = nCursor;
            btSendData[nCursor] = CHECKSUM.GetBccSum(btSendData, 2, nPacketSizeLength);
            nCursor += Define.CS_SIZE_CHECKSUM;

            btSendData[nCursor] = (byte)CLConstant.CS_CR;
            nCursor += Define.CS_SIZE_ETX;

            if (null == arrRetVal) arrRetVal = new byte[nCursor];
            Buffer.BlockCopy(btSendData, 0, arrRetVal, 0, nCursor);

            nResult = Define.CL_ERR_NONE;

            return arrRetVal;
        }

    #endregion DeleteAllOrOne Make4DeleteAll(), Make4DeleteOne()


    #region Interprete..Parse4..(): Recieve data from scale

    #region Interprete4Download()

        /// <summary>
        /// Handles the scale's acknowledgement for one download frame. CheckRecvPacket merges the
        /// new chunk into the connection buffer, and parsing starts only when a whole frame is
        /// present. It works on the connection's accumulated buffer rather than btNowBuffer. On a
        /// valid acknowledgement, nResult becomes CL_ERR_SEND_AGAIN while SendStep is still below
        /// TotalSendCount, telling the caller to build the next chunk; otherwise it becomes
        /// CL_ERR_NONE.
        /// </summary>
        public IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, 
                                         ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Plu recvPlu = new GaltaVia.Data.Structure.Plu();

            // An empty chunk sets state -97 and returns a zeroed record, without touching nResult
            // or the connection buffer.
            if (null == btNowBuffer || 0 == nNowSize)
            {
                nCommState = -97;
                recvPlu.nDepart = 0;
                recvPlu.nPLU = 0;
                return recvPlu;
            }
            // Any result other than CL_ERR_NONE means the frame is still incomplete or was
            // discarded. The record returned then holds only the defaults of a new Plu.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (Define.CL_ERR_NONE != nResult)
            {
                return recvPlu;
            }
            byte  nChecksum = 0x00;
            byte[] arrRecvPacket = null;
            int nRecvPacketSize = 0;
            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                // Parsing uses the accumulated frame and its size, which CheckRecvPacket has just
                // brought up to date.
                nRecvPacketSize = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize;
                arrRecvPacket = (scaleConnect as Zaldetor.Ethernet.Client).m_arrRecvBuffer;
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                nRecvPacketSize = (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize;
                arrRecvPacket = (scaleConnect as Zaldetor.Serial.Port).m_arrRecvBuffer;
            }
            int nSendStep = 0;
            int nTotalSendCnt = 0;
            
            // Response packet
            if ((arrRecvPacket[0] == 'G' && arrRecvPacket[1] == 'L')
                || (arrRecvPacket[0] == 'G' && arrRecvPacket[1] == '#'))
            {
                // Acknowledgements start with 'G' followed by the echoed command letter: 'L' or
                // '#' for a record frame. The checksum is recomputed from offset 2 with extent
                // size minus 4. It is compared with the byte just before the final terminator.
                nChecksum = CHECKSUM.GetBccSum(arrRecvPacket, 2, nRecvPacketSize - 4);
                if (byte.Parse(arrRecvPacket[nRecvPacketSize - 2].ToString()) == nChecksum)
                {
                    nCommState = Define.CL_ERR_NONE;

                    // The echoed PLU is the combined number at offset 10. Dividing by 1000000
                    // gives the department and the remainder gives the PLU; for example, 2001234
                    // gives department 2 and PLU 1234. Type 1, price 1 and name "GL" are filled in
                    // as fixed values on the returned record.
                    uint nFormatedPLU = System.BitConverter.ToUInt32(arrRecvPacket, 10);
                    recvPlu.nDepart     = System.Convert.ToUInt16(nFormatedPLU / 1000000);
                    recvPlu.nPLU        = nFormatedPLU % 1000000;
                    recvPlu.nPLUType    = 1; //kind of PLU                   
                    recvPlu.nUnitPrice  = 1;
                    recvPlu.strName1    = "GL";

                    if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                    {
                        nTotalSendCnt   = (scaleConnect as Zaldetor.Ethernet.Client).TotalSendCount;
                        nSendStep       = (scaleConnect as Zaldetor.Ethernet.Client).SendStep;
                    }
                    else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                    {
                        nTotalSendCnt   = (scaleConnect as Zaldetor.Serial.Port).TotalSendCount;
                        nSendStep       = (scaleConnect as Zaldetor.Serial.Port).SendStep;
                    }

                    // SendStep was raised when the frame was built, so comparing it with
                    // TotalSendCount shows whether chunks are still owed.
                    if (nTotalSendCnt > nSendStep)
                    {
                        nResult = Define.CL_ERR_SEND_AGAIN;
                    }
                    else
                    {
                        nResult = Define.CL_ERR_NONE;
                    }

                }
                else
                {
                    // A checksum mismatch gives state -254 and a zeroed record, while nResult
                    // stays CL_ERR_NONE. The caller must look at nCommState, not nResult, to see
                    // this failure.
                    nCommState  = -254;

                    recvPlu.nDepart = 0;
                    recvPlu.nPLU = 0;

                    nResult = Define.CL_ERR_NONE;
                }
            }
            else if ((arrRecvPacket[0] == 'G' && arrRecvPacket[1] == 'l')
                || (arrRecvPacket[0] == 'G' && arrRecvPacket[1] == '$'))
            {
                // 'l' and '$' acknowledge continuation frames. They are handled exactly like the
                // record acknowledgement above.
                nChecksum = CHECKSUM.GetBccSum(arrRecvPacket, 2, nRecvPacketSize - 4);

                if (byte.Parse(arrRecvPacket[nRecvPacketSize - 2].ToString()) == nChecksum)
                {
                    nCommState  = Define.CL_ERR_NONE;

                    uint nFormatedPLU = System.BitConverter.ToUInt32 (arrRecvPacket, 10);
                    recvPlu.nDepart     = System.Convert.ToUInt16 (nFormatedPLU / 1000000);
                    recvPlu.nPLU        = nFormatedPLU % 1000000;
                    recvPlu.nPLUType    = 1; //kind of PLU                   
                    recvPlu.nUnitPrice  = 1;
                    recvPlu.strName1    = "GL";

                    if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                    {
                        nTotalSendCnt   = (scaleConnect as Zaldetor.Ethernet.Client).TotalSendCount;
                        nSendStep       = (scaleConnect as Zaldetor.Ethernet.Client).SendStep;
                    }
                    else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                    {
                        nTotalSendCnt   = (scaleConnect as Zaldetor.Serial.Port).TotalSendCount;
                        nSendStep       = (scaleConnect as Zaldetor.Serial.Port).SendStep;
                    }

                    if (nTotalSendCnt > nSendStep)
                    {
                        nResult = Define.CL_ERR_SEND_AGAIN;
                    }
                    else
                    {
                        nResult = Define.CL_ERR_NONE;
                    }
                }
                else
                {
                    nCommState = -254;

                    recvPlu.nDepart = 0;
                    recvPlu.nPLU = 0;

                    nResult = Define.CL_ERR_NONE;
                }
            }        
            else
            {
                // Any other leading bytes are treated as an error reply. If the two-byte length at
                // offset 7 is 5, the error code is the byte at offset 14; any other length gives
                // -84. Scale codes for serial number and full database map to library codes, 254
                // maps to -254, and everything else passes through as the state.
                int nOffset = System.BitConverter.ToUInt16(arrRecvPacket, 7);
                int nErrorCode = Define.CL_ERR_NONE;
                if (nOffset == 5)
                {
                    nErrorCode = arrRecvPacket[14];
                }
                else
                {
                    nErrorCode = -84;
                }

                switch (nErrorCode)
                {
                    case Define.CS_ERR_SERIAL_NO:               // serial number error
                        nCommState = Define.CL_ERR_SERIAL_NO;
                        break;

                    case Define.CS_ERR_SCALE_FULL:              // scale's full
                        nCommState = Define.CL_ERR_SCALE_DB_FULL;
                        break;

                    default:
                        if (254 == nErrorCode)
                        {
                            nCommState = -254;
                        }
                        else
                        {
                            nCommState = nErrorCode;    // This state is recieved error
                        }
                        break;
                }

                recvPlu.nDepart = 0;
                recvPlu.nPLU = 0;

                nResult = Define.CL_ERR_NONE;
            }

            return recvPlu;
        }

    #endregion Interprete4Download()

    #region Interprete4Upload()
        
        /// <summary>
        /// Decodes upload replies, including the multi-frame ingredient exchange. A 'W','L' or
        /// 'W','#' reply carries one record. When its ingredient does not fit, the partial record
        /// is parked in TempData.arrData[0], and RecvDataSize counts ingredient bytes received.
        /// Later 'W','l' or 'W','$' replies append their chunk to the parked record until the
        /// announced length is reached. The basic layout has two forms, split at firmware 21.8.
        /// </summary>
        public IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, 
                                       ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Plu recvPlu    = null;
            byte[] arrRecvPacket                    = null;
            int nRecvPacketSize                     = 0;
            byte[] arrData                          = null;
            byte nChecksum                          = 0x00;
            ushort nCmdDataSize                     = 0;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            // Returns null, not an empty record, while the frame is incomplete.
            if (Define.CL_ERR_NONE != nResult) return recvPlu;

            byte[] arrTemp = null;
            string strTemp = "";
            

            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                nRecvPacketSize = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize;
                arrRecvPacket   = (scaleConnect as Zaldetor.Ethernet.Client).m_arrRecvBuffer;
                strTemp         = (scaleConnect as Zaldetor.Ethernet.Client).ScaleInfo.GetVersion();
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                nRecvPacketSize = (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize;
                arrRecvPacket   = (scaleConnect as Zaldetor.Serial.Port).m_arrRecvBuffer;
                strTemp         = (scaleConnect as Zaldetor.Serial.Port).ScaleInfo.GetVersion();
            }

            
            // The record is created only once the frame is complete. Continuation replies replace
            // it with the parked one.
            recvPlu = new GaltaVia.Data.Structure.Plu();

            int nNationValue = VERSION.GetNation(strTemp);
            int nDataValue = VERSION.GetIntDataVer(strTemp);
            int nMainValue = VERSION.GetIntMainVer(strTemp);
            int nSubValue = VERSION.GetIntSubVer(strTemp);

            int nCursor;
            int nDirectSize = 0;
            
            // Response packet
            if (arrRecvPacket[0] == 'W')
            {
                // nCmdDataSize is the two-byte length at offset 7. It sizes the ingredient in
                // record replies and is the completion target in continuation replies.
                nCmdDataSize = System.BitConverter.ToUInt16(arrRecvPacket, 7);
                nChecksum = CHECKSUM.GetBccSum(arrRecvPacket, 2, nRecvPacketSize - 4);
                if (byte.Parse(arrRecvPacket[nRecvPacketSize - 2].ToString()) == nChecksum)
                {
                    nCommState = Define.CL_ERR_NONE;
                    if ('L' == arrRecvPacket[1])
                    {
                        // The first four data bytes, at offset 10, become the record number nNo.
                        // Convert.ToUInt16 throws OverflowException above 65535.
                        uint nPluNumberSize = System.BitConverter.ToUInt32 (arrRecvPacket, 10);
                        // Must stay in step with the 21.8 switch in Make4BasicPLUDownload. Newer
                        // firmware has tax number, per-case tare and a reserved byte where older
                        // firmware has the special price.
                        if (nMainValue > Define.CS_VERSION_21 ||
                            (Define.CS_VERSION_21 == nMainValue && nSubValue >= Define.CS_VERSION_8))
                        {
                            recvPlu.nNo = Convert.ToUInt16(nPluNumberSize);

                            // Field decoding starts at offset CS_SIZE_NO and then walks the same
                            // field order the download builder writes.
                            nCursor = Define.CS_SIZE_NO;

                            recvPlu.nDepart         = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_DEPART_CODE;

                            recvPlu.nPLU            = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_PLU_CODE;

                            recvPlu.nPLUType        = arrRecvPacket[nCursor];
                            nCursor                 += Define.CS_SIZE_SELNUM;
                            // Name 1
                            arrData                 = new byte[Define.CS_SIZE_NAME_PLU];

                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_NAME_PLU);
                            // In this branch names are decoded with the nation value and trailing
                            // NUL characters are trimmed. The older-firmware branch below does not
                            // trim them.
                            recvPlu.strName1        = Language.GetUnicodStringOfBuffer(arrData, nLanguage, nNationValue).Trim('\0');
                            nCursor                 += Define.CS_SIZE_NAME_PLU;
                            
                            // Name 2
                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_NAME_PLU);
                            recvPlu.strName2        = Language.GetUnicodStringOfBuffer(arrData, nLanguage, nNationValue).Trim('\0');
                            nCursor                 += Define.CS_SIZE_NAME_PLU;

                            // Name 3
                            arrData                 = new byte[Define.CS_SIZE_NAME_LABELID];
                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_NAME_LABELID);
                            recvPlu.strName3        = Language.GetUnicodStringOfBuffer(arrData, nLanguage, nNationValue).Trim('\0');
                            nCursor                 += Define.CS_SIZE_NAME_LABELID;
                            
                            // GroupNo
                            recvPlu.nGroup          = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_GROUP_CODE;                       

                            // Label1
                            recvPlu.nLabel1         = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_LABEL_CODE;

                            // Label2
                            recvPlu.nLabel2         = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_LABEL_CODE;

                            // nCountryNo
                            recvPlu.nOrigin         = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_COUNTRY_CODE;

                            // nUnitNo
                            recvPlu.nWeightUnit     = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_UNIT;

                            // nFixedWeight
                            recvPlu.nFixWeight      = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_FIXED_WEIGHT;

                            // nItemCode
                            recvPlu.nItemCode       = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_ITEMCODE_PLU;

                            // nPiece
                            recvPlu.nPieces         = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_PIECES_PLU;

                            // nQuatSymbol
                            recvPlu.nQuatSymbol     = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_QUAT_SYMBOL;

                            // Kind of Price
                            recvPlu.nPriceType      = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_UNIT_PRICE_UNIT;

                            // nUnitPrice
                            recvPlu.nUnitPrice      = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_UNIT_PRICE;

                            // Tax No
                            recvPlu.nTaxNo          = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_NUM;

                            // Tare per CASE
                            recvPlu.nPerTare        = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_TARE_PERCASE;

                            //Reserved
                            nCursor += Define.CS_SIZE_NUM;

                            // nTare
                            recvPlu.nTare           = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_TARE;

                            // nTareno
                            recvPlu.nTareNo         = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_NUM;

                            // nBarceode1No
                            recvPlu.nBarcode1       = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_BARCODE_CODE;

                            // nBarcode2No
                            recvPlu.nBarcode2       = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_BARCODE_CODE;

                            // nProduceDateNo
                            recvPlu.nProduceDate    = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_PRODUCED_PLU; 

                            // nPackedDateNo
                            recvPlu.nPackDate       = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_PACKED_PACKED;

                            // nPAckedTimeNo
                            recvPlu.nPackTime       = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_NUM;

                            // nSellDateNo
                            recvPlu.nSellDate       = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_SELL;

                            // nUsedByDate
                            recvPlu.nSellTime       = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_NUM;

                            // nIngredientNo
                            recvPlu.nIngredient     = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_INGREDIENT;

                            // nTraceabilityNo
                            recvPlu.nTraceability   = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_TRACEABILITY;

                            // nNutrifactNo
                            recvPlu.nNutrifact      = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_NUTRIFACT;

                            // nSaleMSG
                            recvPlu.nSaleMSG        = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_NUM;

                            // nDrectSize
                            if (nCmdDataSize > 152)
                            {
                                // The fixed fields take 152 bytes of the announced length (151
                                // plus the ingredient's null), so anything beyond that is
                                // ingredient. Example: length 500 gives 348 bytes, read whole.
                                // Length 1200 gives 1048, which is more than 450, so only the
                                // first 450 bytes are in this frame. This matches the 615-byte cap
                                // that CheckRecvPacket set for it.
                                recvPlu.nDirectSize = System.Convert.ToUInt16(nCmdDataSize - 151 - 1);
                                if(recvPlu.nDirectSize > Define.CS_MAX_DIRECT_IN_PACKET_450_SIZE)
                                {
                                    // Packet devided more than one
                                    nDirectSize = Define.CS_MAX_DIRECT_IN_PACKET_450_SIZE;
                                    arrTemp = new byte[nDirectSize];
                                    System.Array.Copy(arrRecvPacket, nCursor, arrTemp, 0, nDirectSize);
                                    recvPlu.strDirectIngredient = Language.GetUnicodStringOfBuffer(arrTemp, nLanguage, nNationValue).Trim('\0');
                                    nCursor += nDirectSize;

                                    // The partial record is parked on the connection and the 450
                                    // bytes are counted, so the continuation reply can append to
                                    // it and CheckRecvPacket can size that reply.
                                    if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                                    {
                                        (scaleConnect as Zaldetor.Ethernet.Client).RecvDataSize += nDirectSize;
                                        (scaleConnect as Zaldetor.Ethernet.Client).TempData.arrData[0] = recvPlu;
                                    }
                                    else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                                    {
                                        (scaleConnect as Zaldetor.Serial.Port).RecvDataSize += nDirectSize;
                                        (scaleConnect as Zaldetor.Serial.Port).TempData.arrData[0] = recvPlu;
                                    }
                                    // CL_ERR_READ_AGAIN tells the caller the record is not
                                    // finished; its nDirectSize is now set for the follow-up
                                    // request.
                                    nResult = Define.CL_ERR_READ_AGAIN;
                                }
                                else
                                {
                                    // Whole direct ingredient in one packet
                                    nDirectSize = recvPlu.nDirectSize;
                                    arrTemp = new byte[nDirectSize];
                                    System.Array.Copy(arrRecvPacket, nCursor, arrTemp, 0, nDirectSize);
                                    
                                    recvPlu.strDirectIngredient = Language.GetUnicodStringOfBuffer(arrTemp, nLanguage, nNationValue).Trim('\0');
                                    nCursor += nDirectSize;

                                    nResult = Define.CL_ERR_NONE;
                                }
                            }
                            else
                            {
                                nResult = Define.CL_ERR_NONE;
                            }
                        }
                        else  // old version
                        {
                            recvPlu.nNo = Convert.ToUInt16(nPluNumberSize);

                            // kind of data
                            nCursor = Define.CS_SIZE_NO;

                            // nDepart
                            recvPlu.nDepart = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_DEPART_CODE;

                            // Plu No.
                            recvPlu.nPLU = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_PLU_CODE;

                            // kind of PLU
                            recvPlu.nPLUType = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_SELNUM;

                            // Name 1
                            arrData = new byte[Define.CS_SIZE_NAME_PLU];

                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_NAME_PLU);
                            // In the older-firmware branch the decoded names keep any trailing NUL
                            // characters, because no Trim is applied.
                            recvPlu.strName1 = Language.GetUnicodStringOfBuffer(arrData, nLanguage, nNationValue);
                            nCursor += Define.CS_SIZE_NAME_PLU;

                            // Name 2
                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_NAME_PLU);
                            recvPlu.strName2 = Language.GetUnicodStringOfBuffer(arrData, nLanguage, nNationValue);
                            nCursor += Define.CS_SIZE_NAME_PLU;

                            // Name 3
                            arrData = new byte[Define.CS_SIZE_NAME_LABELID];
                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_NAME_LABELID);
                            recvPlu.strName3 = Language.GetUnicodStringOfBuffer(arrData, nLanguage, nNationValue);
                            nCursor += Define.CS_SIZE_NAME_LABELID;

                            // GroupNo
                            recvPlu.nGroup = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_GROUP_CODE;

                            // Label1
                            recvPlu.nLabel1 = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_LABEL_CODE;

                            // Label2
                            recvPlu.nLabel2 = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_LABEL_CODE;

                            // nCountryNo
                            recvPlu.nOrigin = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_COUNTRY_CODE;

                            // nUnitNo
                            recvPlu.nWeightUnit = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_UNIT;

                            // nFixedWeight
                            recvPlu.nFixWeight = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_FIXED_WEIGHT;

                            // nItemCode
                            recvPlu.nItemCode = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_ITEMCODE_PLU;

                            // nPiece
                            recvPlu.nPieces = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_PIECES_PLU;

                            // nQuatSymbol
                            recvPlu.nQuatSymbol = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_QUAT_SYMBOL;

                            // nPriceType
                            recvPlu.nPriceType = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_UNIT_PRICE_UNIT;

                            // nUnitPrice
                            recvPlu.nUnitPrice = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_UNIT_PRICE;

                            // nSpecialPrice
                            recvPlu.nSpecialPrice = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_SPECIAL_PRICE;

                            // nTare
                            recvPlu.nTare = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_TARE;

                            // nTareNo
                            recvPlu.nTareNo = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_NUM;

                            // nBarceode1No
                            recvPlu.nBarcode1 = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_BARCODE_CODE;

                            // nBarcode2No
                            recvPlu.nBarcode2 = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_BARCODE_CODE;

                            // nProduceDateNo
                            recvPlu.nProduceDate = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_PRODUCED_PLU;

                            // nPackedDateNo
                            recvPlu.nPackDate = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_PACKED_PACKED;

                            // nPAckedTimeNo
                            recvPlu.nPackTime = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_NUM;

                            // nSellDateNo
                            recvPlu.nSellDate = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_SELL;

                            // nUsedByDate
                            recvPlu.nSellTime = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_NUM;

                            // nIngredientNo
                            recvPlu.nIngredient = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_INGREDIENT;

                            // nTraceabilityNo
                            recvPlu.nTraceability = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_TRACEABILITY;

                            // nNutrifactNo
                            recvPlu.nNutrifact = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_NUTRIFACT;

                            // nSaleMSG
                            recvPlu.nSaleMSG = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_NUM;

                            // nDrectSize
                            if (nCmdDataSize > 152)
                            {
                                // Same size rule as the newer branch. Here a long ingredient
                                // reports CL_ERR_SEND_AGAIN rather than CL_ERR_READ_AGAIN.
                                recvPlu.nDirectSize = System.Convert.ToUInt16(nCmdDataSize - 151 - 1);
                                if (recvPlu.nDirectSize > Define.CS_MAX_DIRECT_IN_PACKET_450_SIZE)
                                {
                                    // Packet devided more than one
                                    nDirectSize = Define.CS_MAX_DIRECT_IN_PACKET_450_SIZE;
                                    arrTemp = new byte[nDirectSize];
                                    System.Array.Copy(arrRecvPacket, nCursor, arrTemp, 0, nDirectSize);
                                    recvPlu.strDirectIngredient = Language.GetUnicodStringOfBuffer(arrTemp, nLanguage, nNationValue);
                                    nCursor += nDirectSize;

                                    if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                                    {
                                        (scaleConnect as Zaldetor.Ethernet.Client).RecvDataSize += nDirectSize;
                                        (scaleConnect as Zaldetor.Ethernet.Client).TempData.arrData[0] = recvPlu;
                                    }
                                    else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                                    {
                                        (scaleConnect as Zaldetor.Serial.Port).RecvDataSize += nDirectSize;
                                        (scaleConnect as Zaldetor.Serial.Port).TempData.arrData[0] = recvPlu;
                                    }
                                    nResult = Define.CL_ERR_SEND_AGAIN;
                                }
                                else
                                {
                                    // Whole direct ingredient in one packet
                                    nDirectSize = recvPlu.nDirectSize;
                                    arrTemp = new byte[nDirectSize];
                                    System.Array.Copy(arrRecvPacket, nCursor, arrTemp, 0, nDirectSize);
                                    recvPlu.strDirectIngredient = Language.GetUnicodStringOfBuffer(arrTemp, nLanguage, nNationValue);
                                    nCursor += nDirectSize;

                                    nResult = Define.CL_ERR_NONE;
                                }
                            }
                            else
                            {
                                nResult = Define.CL_ERR_NONE;
                            }
                        }
                        // A PLU equal to CS_EMPTY_PLU sets the state to CL_ERR_SCALE_EMPTY_DATA,
                        // and 0xFFFF sets it to CL_ERR_SCALE_DB_FULL. The decoded record is still
                        // returned, and ChangeStateForUploadAll later maps the empty case to
                        // CL_ERR_NONE.
                        if (recvPlu.nPLU == Define.CS_EMPTY_PLU)
                        {
                            nCommState = Define.CL_ERR_SCALE_EMPTY_DATA;
                        }
                        else if (0xFFFF == recvPlu.nPLU)
                        {
                            nCommState = Define.CL_ERR_SCALE_DB_FULL;
                        }
                    }
                    else if (arrRecvPacket[1] == 'l')
                    {
                        // Continuation reply: the chunk starts at offset 14, after the 4-byte
                        // number at offset 10. It runs to the first null or to three bytes before
                        // the frame end, whichever comes first.
                        nCursor = 14;
                        nDirectSize = GetStrLenByNull(arrRecvPacket, nCursor, nRecvPacketSize - 3);

                        int nTatalRecvDataSize = 0;
                        string strMake = string.Empty;
                        if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                        {
                            (scaleConnect as Zaldetor.Ethernet.Client).RecvDataSize += nDirectSize;
                            nTatalRecvDataSize = (scaleConnect as Zaldetor.Ethernet.Client).RecvDataSize;
                            // TempData.arrData[0] must hold the record parked by the earlier
                            // record reply. The cast throws InvalidCastException if the slot holds
                            // another IData type.
                            recvPlu = (GaltaVia.Data.Structure.Plu)(scaleConnect as Zaldetor.Ethernet.Client).TempData.arrData[0];
                        }
                        else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                        {
                            (scaleConnect as Zaldetor.Serial.Port).RecvDataSize += nDirectSize;
                            nTatalRecvDataSize = (scaleConnect as Zaldetor.Serial.Port).RecvDataSize;
                            recvPlu = (GaltaVia.Data.Structure.Plu)(scaleConnect as Zaldetor.Serial.Port).TempData.arrData[0];
                        }
                        arrData = new byte[nDirectSize];
                        System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, nDirectSize);
                        strMake = Language.GetUnicodStringOfBuffer(arrData, nLanguage, nNationValue);
                        // The decoded chunk is appended to the ingredient text collected so far on
                        // the parked record. A null existing text concatenates as empty.
                        recvPlu.strDirectIngredient = recvPlu.strDirectIngredient + Language.GetUnicodStringOfBuffer(arrData, nLanguage, nNationValue);
                        nCursor += nDirectSize;

                        // The transfer is done when the announced length minus 5 (the 4-byte
                        // number plus the null) is covered by the bytes received so far. Example:
                        // length 1053, after a first frame of 450 and a 598-byte chunk, gives 1048
                        // ≤ 1048. The counter is then reset and CL_ERR_NONE returned; otherwise
                        // CL_ERR_SEND_AGAIN asks for the next chunk.
                        if((nCmdDataSize - 5) <= nTatalRecvDataSize)
                        {
                            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                            {
                                (scaleConnect as Zaldetor.Ethernet.Client).SendCountInOneStep = 0;
                            }
                            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                            {
                                (scaleConnect as Zaldetor.Serial.Port).SendCountInOneStep = 0;
                            }
                            
                            nResult     = Define.CL_ERR_NONE;
                        }
                        else
                        {
                            nResult     = Define.CL_ERR_SEND_AGAIN;
                        }
                    }
                    else if (arrRecvPacket[1] == '#')
                    {
                        // The logistics record is decoded only when the data version is
                        // CS__UWP206. For any other version the record stays empty, and nResult
                        // keeps the CL_ERR_NONE set by CheckRecvPacket.
                        uint nPluNumberSize = System.BitConverter.ToUInt32(arrRecvPacket, 10);

                        if (nDataValue == Define.CS__UWP206)     // Logistic used 
                        {
                            recvPlu.nNo = Convert.ToUInt16(nPluNumberSize);
                            nCursor = Define.CS_SIZE_NO;

                            // nDepart
                            recvPlu.nDepart = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_DEPART_CODE;

                            // Plu No.
                            recvPlu.nPLU = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_PLU_CODE;

                            // kind of PLU
                            recvPlu.nPLUType = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_SELNUM;

                            // Name 1
                            arrData = new byte[Define.CS_SIZE_NAME_PLU];

                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_NAME_PLU);
                            // Logistics text fields use the plain code-page decoder, not the
                            // Unicode one with the nation value, matching the encoding
                            // Make4LogisticsPLUDownload uses for its code-page fields.
                            recvPlu.strName1 = Language.GetStringOfBuffer(arrData, nLanguage).Trim('\0');
                            nCursor += Define.CS_SIZE_NAME_PLU;

                            // Name 2
                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_NAME_PLU);
                            recvPlu.strName2 = Language.GetStringOfBuffer(arrData, nLanguage).Trim('\0');
                            nCursor += Define.CS_SIZE_NAME_PLU;

                            // Name 3
                            arrData = new byte[Define.CS_SIZE_NAME_LABELID];
                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_NAME_LABELID);
                            recvPlu.strName3 = Language.GetStringOfBuffer(arrData, nLanguage).Trim('\0');
                            nCursor += Define.CS_SIZE_NAME_LABELID;

                            // GroupNo
                            recvPlu.nGroup = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_GROUP_CODE;

                            // Label1
                            recvPlu.nLabel1 = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_LABEL_CODE;

                            // Label2
                            recvPlu.nLabel2 = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_LABEL_CODE;

                            // nCountryNo
                            recvPlu.nOrigin = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_COUNTRY_CODE;

                            // nUnitNo
                            recvPlu.nWeightUnit = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_UNIT;

                            // nFixedWeight
                            recvPlu.nFixWeight = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_FIXED_WEIGHT;

                            // nItemCode
                            recvPlu.nItemCode = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_ITEMCODE_PLU;

                            // nPiece
                            recvPlu.nPieces = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_PIECES_PLU;

                            // nQuatSymbol
                            recvPlu.nQuatSymbol = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_QUAT_SYMBOL;

                            // nPriceType
                            recvPlu.nPriceType = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_UNIT_PRICE_UNIT;

                            // nUnitPrice
                            recvPlu.nUnitPrice = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_UNIT_PRICE;

                            // nTareNo
                            recvPlu.nTareNo = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_NUM;

                            // nPerTare
                            recvPlu.nPerTare = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_TARE_PERCASE;

                            // nTare
                            nCursor += Define.CS_SIZE_NUM;
                            // After the per-case tare, one reserved byte is skipped before the
                            // tare is read. After the tare, the second copy of the tare number is
                            // skipped, which mirrors the download layout.
                            recvPlu.nTare = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor += Define.CS_SIZE_TARE;

                            // Tare No
                            nCursor             += Define.CS_SIZE_NUM;

                            // nBarceode1No
                            recvPlu.nBarcode1    = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor             += Define.CS_SIZE_BARCODE_CODE;

                            // nBarcode2No
                            recvPlu.nBarcode2    = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor             += Define.CS_SIZE_BARCODE_CODE;

                            // nProduceDateNo
                            recvPlu.nProduceDate = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor             += Define.CS_SIZE_PRODUCED_PLU;

                            // nPackedDateNo
                            recvPlu.nPackDate    = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor             += Define.CS_SIZE_PACKED_PACKED;

                            // nPAckedTimeNo
                            recvPlu.nPackTime    = arrRecvPacket[nCursor];
                            nCursor             += Define.CS_SIZE_NUM;

                            // nSellDateNo
                            recvPlu.nSellDate    = System.BitConverter.ToUInt32(arrRecvPacket, nCursor);
                            nCursor             += Define.CS_SIZE_SELL;

                            // nUsedByDate
                            recvPlu.nSellTime    = arrRecvPacket[nCursor];
                            nCursor             += Define.CS_SIZE_NUM;

                            // nIngredientNo
                            recvPlu.nIngredient  = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor             += Define.CS_SIZE_INGREDIENT;

                            // nTraceabilityNo
                            recvPlu.nTraceability    = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor                 += Define.CS_SIZE_TRACEABILITY;

                            // nNutrifactNo
                            recvPlu.nNutrifact   = System.BitConverter.ToUInt16(arrRecvPacket, nCursor);
                            nCursor             += Define.CS_SIZE_NUTRIFACT;

                            // nSaleMSG
                            recvPlu.nSaleMSG     = arrRecvPacket[nCursor];
                            nCursor             += Define.CS_SIZE_NUM;

                            // btGTINType
                            recvPlu.btGTINType = arrRecvPacket[nCursor];
                            nCursor             += Define.CS_SIZE_NUM;

                            // strGTINCode
                            arrData = new byte[Define.CS_SIZE_GTIN_CODE];
                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_GTIN_CODE);
                            recvPlu.strGTINCode = Language.GetStringOfBuffer(arrData, nLanguage).Trim('\0');
                            nCursor += Define.CS_SIZE_GTIN_CODE;

                            // btNetWeightDecimal
                            recvPlu.btNetWeightDecimal = arrRecvPacket[nCursor];
                            nCursor += Define.CS_SIZE_NUM;

                            // strUnitContained
                            arrData                      = new byte[8];
                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, 8);
                            recvPlu.strUnitContained     = Language.GetStringOfBuffer(arrData, nLanguage).Trim('\0');
                            nCursor                     += 8;

                            // strLOTNo
                            arrData                      = new byte[Define.CS_SIZE_NAME_KOREA_PLU];
                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_NAME_KOREA_PLU);
                            recvPlu.strLOTNo             = Language.GetStringOfBuffer(arrData, nLanguage).Trim('\0');
                            nCursor                  += Define.CS_SIZE_NAME_KOREA_PLU;

                            // strSerialNumber
                            arrData                      = new byte[Define.CS_SIZE_NAME_KOREA_PLU];
                            System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, Define.CS_SIZE_NAME_KOREA_PLU);
                            recvPlu.strSerialNumber  = Language.GetStringOfBuffer(arrData, nLanguage).Trim('\0');
                            nCursor                 += Define.CS_SIZE_NAME_KOREA_PLU;

                            // RESERVED
                            nCursor += Define.CS_SIZE_RESERVED_PLU;

                            // nDrectSize
                            if (nCmdDataSize > 348)
                            {
                                // The fixed logistics fields take 348 bytes of the announced
                                // length, and anything beyond that is ingredient. This frame never
                                // contains the ingredient, so the record is parked with
                                // RecvDataSize unchanged and CL_ERR_READ_AGAIN is returned.
                                // Example: length 648 leaves 300 bytes to fetch.
                                recvPlu.nDirectSize = System.Convert.ToUInt16(nCmdDataSize - 348);
                                if(recvPlu.nDirectSize > 0)
                                {
                                    if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                                    {
                                        (scaleConnect as Zaldetor.Ethernet.Client).RecvDataSize += 0;
                                        (scaleConnect as Zaldetor.Ethernet.Client).TempData.arrData[0] = recvPlu;
                                    }
                                    else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                                    {
                                        (scaleConnect as Zaldetor.Serial.Port).RecvDataSize += 0;
                                        (scaleConnect as Zaldetor.Serial.Port).TempData.arrData[0] = recvPlu;
                                    }
                                    nResult = Define.CL_ERR_READ_AGAIN;
                                }
                            }
                            else
                            {
                                nResult = Define.CL_ERR_NONE;
                            }
                        }
                    }
                    else if ('$' == arrRecvPacket[1])
                    {
                        // The '$' continuation reply is handled exactly like 'l' above: same start
                        // offset, accumulation and completion test.
                        nCursor = 14;      
                        nDirectSize = GetStrLenByNull(arrRecvPacket, nCursor, nRecvPacketSize - 3);

                        int nTatalRecvDataSize = 0;
                        string strMake = string.Empty; 
                        if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                        {
                            (scaleConnect as Zaldetor.Ethernet.Client).RecvDataSize += nDirectSize;
                            nTatalRecvDataSize = (scaleConnect as Zaldetor.Ethernet.Client).RecvDataSize;
                            recvPlu = (GaltaVia.Data.Structure.Plu)(scaleConnect as Zaldetor.Ethernet.Client).TempData.arrData[0];
                        }
                        else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                        {
                            (scaleConnect as Zaldetor.Serial.Port).RecvDataSize += nDirectSize;
                            nTatalRecvDataSize = (scaleConnect as Zaldetor.Serial.Port).RecvDataSize;
                            recvPlu = (GaltaVia.Data.Structure.Plu)(scaleConnect as Zaldetor.Serial.Port).TempData.arrData[0];
                        }
                        arrData = new byte[nDirectSize];
                        System.Array.Copy(arrRecvPacket, nCursor, arrData, 0, nDirectSize);
                        strMake = Language.GetUnicodStringOfBuffer(arrData, nLanguage, nNationValue);
                        recvPlu.strDirectIngredient = recvPlu.strDirectIngredient + Language.GetUnicodStringOfBuffer(arrData, nLanguage, nNationValue);
                        nCursor += nDirectSize;

                        if((nCmdDataSize - 5) <= nTatalRecvDataSize)
                        {
                            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                            {
                                (scaleConnect as Zaldetor.Ethernet.Client).SendCountInOneStep = 0;
                            }
                            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                            {
                                (scaleConnect as Zaldetor.Serial.Port).SendCountInOneStep = 0;
                            }
                            
                            nResult = Define.CL_ERR_NONE;
                        }
                        else
                        {
                            nResult = Define.CL_ERR_SEND_AGAIN;
                        }                        
                    }
                }
                else
                {
                    // A bad checksum on a 'W' reply sets state -254 and keeps nResult at
                    // CL_ERR_NONE.
                    nCommState = -254;
                    nResult = Define.CL_ERR_NONE;
                }
            }
            else    // Command Error
            {
                // Error reply: with a 5-byte length, the code byte at offset 14 is negated into
                // the state, so 3 gives -3. Other lengths give -84. Unlike the download and delete
                // parsers, the code is not mapped to library codes here.
                nCmdDataSize = System.BitConverter.ToUInt16(arrRecvPacket, 7); 

                if (nCmdDataSize == 5)
                {
                    nCommState = -arrRecvPacket[14]; //error code
                }
                else
                {
                    nCommState = -84;
                }

                recvPlu.nDepart = 0;
                recvPlu.nPLU    = 0;
                
                nResult = Define.CL_ERR_NONE;
                return recvPlu;
            }

            return recvPlu;

        }

    #endregion Interprete4Upload()

    #region Interprete4DeleteAll()
        /// <summary>
        /// Decodes the acknowledgement for a delete-all frame into a fresh record. Only 'G','L'
        /// counts as success. Any other reply goes through the same error-code mapping as
        /// Interprete4Download and clears nNo.
        /// </summary>
        public IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, 
                                          ref int nResult, ref int nCommState)
        {
            byte nChecksum = 0x00;           

            
            GaltaVia.Data.Structure.Plu plu = new GaltaVia.Data.Structure.Plu();
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (Define.CL_ERR_NONE != nResult) return plu;

            byte[] arrRecvPacket = null;
            int nRecvPacketSize = 0;
            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                nRecvPacketSize = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize;
                arrRecvPacket   = (scaleConnect as Zaldetor.Ethernet.Client).m_arrRecvBuffer;
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                nRecvPacketSize = (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize;
                arrRecvPacket   = (scaleConnect as Zaldetor.Serial.Port).m_arrRecvBuffer;
            }

            // An empty accumulated buffer sets state -97 and returns a zeroed record.
            if (null == arrRecvPacket || 0 == nRecvPacketSize)
            {
                nCommState = -97;
                plu.nDepart = 0;
                plu.nPLU = 0;
                return plu;
            }

            // Response packet
            if (arrRecvPacket[0] == 0x47 && arrRecvPacket[1] == 0x4C)
            {
                // 0x47 and 0x4C are the ASCII codes of 'G' and 'L'. The checksum is checked as in
                // the other parsers: recomputed from offset 2 with extent size minus 4, then
                // compared with the byte before the terminator.
                nChecksum = CHECKSUM.GetBccSum(arrRecvPacket, 2, nRecvPacketSize - 4);
                if (byte.Parse(arrRecvPacket[nRecvPacketSize - 2].ToString()) == nChecksum)
                {
                    // If the record still holds department 0 and PLU 0, both are set to 1 instead
                    // of decoding offset 10. Otherwise the combined number is split by 1000000.
                    if (plu.nDepart == 0 && plu.nPLU == 0x00000000)
                    {
                        plu.nDepart = 1;
                        plu.nPLU    = 1;
                    }
                    else
                    {
                        uint nFormatedPLU = System.BitConverter.ToUInt32(arrRecvPacket, 10);
                        plu.nDepart     = System.Convert.ToUInt16(nFormatedPLU / 1000000);
                        plu.nPLU        = nFormatedPLU % 1000000;
                    }
                    plu.nPLUType        = 1; //kind of PLU                   
                    plu.nUnitPrice      = 1;
                    plu.strName1        = "GL";

                    nCommState = Define.CL_ERR_NONE;
                }
                else
                {
                    nCommState = -254;
                    plu.nDepart = 0;
                    plu.nPLU = 0x0000;
                }
                
                // nResult is CL_ERR_NONE on both outcomes; the checksum result shows only in
                // nCommState.
                nResult = Define.CL_ERR_NONE;
            }
            else
            {
                // Error replies are decoded as in Interprete4Download: a length of 5 at offset 7
                // gives the code at offset 14, any other length gives -84.
                int nOffset = System.BitConverter.ToUInt16(arrRecvPacket, 7);

                int nErrorCode = Define.CL_ERR_NONE;
                if (5 == nOffset)
                {
                    nErrorCode  = arrRecvPacket[14];
                }
                else
                {
                    nErrorCode  = -84;
                }

                switch (nErrorCode)
                {
                    case Define.CS_ERR_SERIAL_NO:               // serial number error
                        nCommState = Define.CL_ERR_SERIAL_NO;
                        break;

                    case Define.CS_ERR_SCALE_FULL:              // scale's full
                        nCommState = Define.CL_ERR_SCALE_DB_FULL;
                        break;

                    default:
                        if (254 == nErrorCode)
                        {
                            nCommState = -254;
                        }
                        else
                        {
                            nCommState = nErrorCode;    // This state is recieved error
                        }
                        break;
                }
                plu.nNo = 0;
                nResult = Define.CL_ERR_NONE;
            }

            return plu;
        }

    #endregion Interprete4DeleteAll()

    #region        Interprete4DeleteOne()
        /// <summary>
        /// Uses the same decoding as Interprete4DeleteAll, but updates the record parked in
        /// TempData.arrData[0] instead of a new one. That slot must hold a GaltaVia Plu before the
        /// reply arrives. Returns null while the frame is incomplete.
        /// </summary>
        public IData Interprete4DeleteOne(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, 
                                          ref int nResult, ref int nCommState)
        {
            IData recvData = null;
            byte nChecksum = 0x00;

            GaltaVia.Data.Structure.Plu plu = null;

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (Define.CL_ERR_NONE != nResult) return plu;

            byte[] arrRecvPacket = null;
            int nRecvPacketSize = 0;
            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                nRecvPacketSize = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize;
                arrRecvPacket = (scaleConnect as Zaldetor.Ethernet.Client).m_arrRecvBuffer;
                recvData = (scaleConnect as Zaldetor.Ethernet.Client).TempData.arrData[0];
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                nRecvPacketSize = (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize;
                arrRecvPacket = (scaleConnect as Zaldetor.Serial.Port).m_arrRecvBuffer;
                recvData = (scaleConnect as Zaldetor.Serial.Port).TempData.arrData[0];
            }

            if (null == arrRecvPacket || 0 == nRecvPacketSize)
            {
                nCommState = -97;
                plu = new GaltaVia.Data.Structure.Plu();
                plu.nDepart = 0;
                plu.nPLU = 0;
                return plu;
            }

            // The cast throws InvalidCastException if the parked IData is another type.
            plu = (GaltaVia.Data.Structure.Plu)recvData;

            // Response packet
            if (arrRecvPacket[0] == 0x47 && arrRecvPacket[1] == 0x4C)
            {
                nChecksum = CHECKSUM.GetBccSum(arrRecvPacket, 2, nRecvPacketSize - 4);
                if (byte.Parse(arrRecvPacket[nRecvPacketSize - 2].ToString()) == nChecksum)
                {
                    if (plu.nDepart == 0 && plu.nPLU == 0x00000000)
                    {
                        plu.nDepart = 1;
                        plu.nPLU = 1;
                    }
                    else
                    {
                        uint nFormatedPLU = System.BitConverter.ToUInt32(arrRecvPacket, 10);
                        plu.nDepart     = System.Convert.ToUInt16(nFormatedPLU / 1000000);
                        plu.nPLU        = nFormatedPLU % 1000000;
                    }
                    plu.nPLUType        = 1; //kind of PLU                   
                    plu.nUnitPrice      = 1;
                    plu.strName1        = "GL";

                    nCommState = Define.CL_ERR_NONE;
                }
                else
                {
                    nCommState = -254;
                    plu.nDepart = 0;
                    plu.nPLU = 0x0000;
                }

                nResult = Define.CL_ERR_NONE;
            }
            else
            {
                int nOffset = System.BitConverter.ToUInt16(arrRecvPacket, 7);

                int nErrorCode = Define.CL_ERR_NONE;
                if (5 == nOffset)
                {
                    nErrorCode = arrRecvPacket[14];
                }
                else
                {
                    nErrorCode = -84;
                }

                switch (nErrorCode)
                {
                    case Define.CS_ERR_SERIAL_NO:               // serial number error
                        nCommState = Define.CL_ERR_SERIAL_NO;
                        break;

                    case Define.CS_ERR_SCALE_FULL:              // scale's full
                        nCommState = Define.CL_ERR_SCALE_DB_FULL;
                        break;

                    default:
                        if (254 == nErrorCode)
                        {
                            nCommState = -254;
                        }
                        else
                        {
                            nCommState = nErrorCode;    // This state is recieved error
                        }
                        break;
                }
                // On error nNo is cleared; the parked record's department and PLU are left as they
                // were.
                plu.nNo = 0;
                nResult = Define.CL_ERR_NONE;
            }

            return plu;
        }

    #endregion Interprete4DeleteOne()

    #endregion Recieve data from scale

        /// <summary>
        /// Reassembles frames that arrive in pieces. Each call appends the new chunk to the
        /// connection's m_arrRecvBuffer and updates m_nRecvCurSize. Once more than ten bytes are
        /// present, it checks the leading byte, reads the two-byte length at offset 7, and stores
        /// the expected frame size in m_nRecvExpectSize. It returns CL_ERR_NONE only when the
        /// collected bytes reach that size and CL_ERR_SERIAL_RECIEVE_AGAIN while more are needed;
        /// rejected input resets the buffer.
        /// </summary>
        private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            int nRecvCurSize = 0;
            int nRecvExpectSize = 0;
            int nWorkType = 0;
            byte[] arrTempBuffer = null;
            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                nRecvCurSize    = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize;
                nRecvExpectSize = (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize;
                nWorkType       = (scaleConnect as Zaldetor.Ethernet.Client).WorkType;
                arrTempBuffer   = (scaleConnect as Zaldetor.Ethernet.Client).m_arrRecvBuffer;
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                nRecvCurSize    = (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize;
                nRecvExpectSize = (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize;
                nWorkType       = (scaleConnect as Zaldetor.Serial.Port).WorkType;
                arrTempBuffer   = (scaleConnect as Zaldetor.Serial.Port).m_arrRecvBuffer;
            }
            // Rejects a chunk that cannot be appended: a missing buffer, a negative fill level, a
            // size beyond the chunk array, or more bytes than the buffer has room for. Example: a
            // 4096-byte buffer holding 4000 bytes cannot take 200 more, since 4000 > 3896. The
            // buffer and both sizes are reset so the next chunk starts a new frame.
            if (nRecvSize > 0 &&
                (null == btRecvBuffer || null == arrTempBuffer || nRecvCurSize < 0 ||
                 nRecvSize > btRecvBuffer.Length || nRecvCurSize > arrTempBuffer.Length - nRecvSize))
            {
                if (null != arrTempBuffer)
                {
                    Array.Clear(arrTempBuffer, 0, arrTempBuffer.Length);
                }
                if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                {
                    (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize    = 0;
                    (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = 0;
                }
                else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                {
                    (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize    = 0;
                    (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = 0;
                }
                return Define.CL_ERR_SERIAL_RECIEVE_NONE;
            }

            // With bytes already buffered, the chunk is appended. Otherwise the buffer is cleared
            // and the chunk becomes the start of a new frame. A zero or negative chunk size
            // returns CL_ERR_SERIAL_RECIEVE_NONE without changing the stored size.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, arrTempBuffer, nRecvCurSize, nRecvSize);
                nRecvCurSize += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                Array.Clear(arrTempBuffer, 0, arrTempBuffer.Length);
                Array.Copy(btRecvBuffer, 0, arrTempBuffer, 0, nRecvSize);
                nRecvCurSize = nRecvSize;
            }
            else
            {
                return Define.CL_ERR_SERIAL_RECIEVE_NONE;
            }

            // The new fill level is written back before the header checks, so a partial frame
            // survives to the next call.
            if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
            {
                (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize = nRecvCurSize;
            }
            else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
            {
                (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize = nRecvCurSize;
            }

            // The expected size is worked out once per frame: when it is still 0 and at least 11
            // bytes are present, so the length at offset 7 can be read. Later calls reuse the
            // stored value until the connection's size fields are reset.
            if (0 == nRecvExpectSize && nRecvCurSize > 10)
            {
                if ( CLProtocol.PLU_UPLOAD == nWorkType || 
                     CLProtocol.PLU_UPLOAD_ONE == nWorkType || 
                     CLProtocol.PLU_UPLOAD_ALL == nWorkType )
                {
                    // The leading byte must fit the work type: 'W' or 'N' for uploads, 'G' or 'N'
                    // for everything else. Any other byte is treated as noise: the buffer and both
                    // sizes are reset and 0 is returned.
                    if (arrTempBuffer[0] != 'W' && arrTempBuffer[0] != 'N')
                    {
                        if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                        {
                            Array.Clear(arrTempBuffer, 0, arrTempBuffer.Length);
                            (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize    = 0;
                            (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = 0;
                        }
                        else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                        {
                            Array.Clear(arrTempBuffer, 0, arrTempBuffer.Length);
                            (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize    = 0;
                            (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }
                }
                else
                {
                    if (arrTempBuffer[0] != 'G' && arrTempBuffer[0] != 'N')
                    {
                        if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                        {
                            Array.Clear(arrTempBuffer, 0, arrTempBuffer.Length);
                            (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvCurSize    = 0;
                            (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = 0;
                        }
                        else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                        {
                            Array.Clear(arrTempBuffer, 0, arrTempBuffer.Length);
                            (scaleConnect as Zaldetor.Serial.Port).m_nRecvCurSize    = 0;
                            (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }
                }

                // nCmdDataSize is the frame's announced data length. The usual expected size is
                // that length plus 13 bytes of framing around the data.
                UInt16 nCmdDataSize = 0;
                nCmdDataSize = System.BitConverter.ToUInt16(arrTempBuffer, 7);

                int nCmdRecvDataTotalSize = 0;
                if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                {
                    nCmdRecvDataTotalSize = (scaleConnect as Zaldetor.Ethernet.Client).RecvDataSize;
                }
                else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                {
                    nCmdRecvDataTotalSize = (scaleConnect as Zaldetor.Serial.Port).RecvDataSize;
                }
                if ( CLProtocol.PLU_UPLOAD == nWorkType || 
                     CLProtocol.PLU_UPLOAD_ONE == nWorkType || 
                     CLProtocol.PLU_UPLOAD_ALL == nWorkType )
                {
                    if (arrTempBuffer[0] == 'W')
                    {
                        if (arrTempBuffer[1] == 'L')
                        {
                            // An upload record reply holds at most 602 data bytes: the 152 fixed
                            // bytes plus 450 of ingredient. A longer announced length therefore
                            // still waits for only 615 bytes.
                            if (nCmdDataSize > 602)
                            {
                                nRecvExpectSize = 615;
                            }
                            else
                            {
                                nRecvExpectSize = nCmdDataSize + 13;
                            }
                        }
                        else if (arrTempBuffer[1] == 'l')   // direct packet
                        {
                            // For a continuation reply, the length announces the whole ingredient
                            // plus 5, and RecvDataSize counts what has arrived. If at least a full
                            // 600-byte chunk remains, the frame is 618 bytes (13 + 4 + 600 + 1);
                            // otherwise it is the remainder plus 13. Example: length 1653 with 450
                            // received expects 618; with 1050 received it expects 1653 - 1050 + 13
                            // = 616.
                            if (nCmdDataSize - 4 - 600 - 1 >= nCmdRecvDataTotalSize)
                            {
                                nRecvExpectSize = 618;
                            }
                            else
                            {
                                nRecvExpectSize = nCmdDataSize - nCmdRecvDataTotalSize + 13;
                            }
                        }
                        else
                        {
                            nRecvExpectSize = nCmdDataSize + 13;
                        }
                    }
                    else if (arrTempBuffer[0] == 'N')
                    {
                        // Replies starting with 'N' are always expected to be 18 bytes long.
                        nRecvExpectSize = 18;
                    }
                    else
                    {
                        nRecvExpectSize = nCmdDataSize + 13;
                    }
                }
                else
                {
                    nRecvExpectSize = nCmdDataSize + 13;
                }
                if (Define.CS_CONNECT_ETHERNET == scaleConnect.GetKind())
                {
                    (scaleConnect as Zaldetor.Ethernet.Client).m_nRecvExpectSize = nRecvExpectSize;
                }
                else if (Define.CS_CONNECT_SERIAL == scaleConnect.GetKind())
                {
                    (scaleConnect as Zaldetor.Serial.Port).m_nRecvExpectSize = nRecvExpectSize;
                }
            }

            // A frame is complete once the buffered bytes reach the expected size. An expected
            // size of 0, meaning not yet known, always means wait.
            if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0)
            {
                return Define.CL_ERR_NONE;
            }

            return Define.CL_ERR_SERIAL_RECIEVE_AGAIN;
        }
        /// <summary>
        /// Counts continuation chunks for the basic layout, after the 450 bytes of the record
        /// frame. There are up to two 600-byte chunks, then a final 450-byte one, tested against
        /// the full length. Example: 500 and 1000 give 1, 1500 gives 2, and 1700 and 2100 give 3.
        /// The result is at most 3, matching the three steps in Make4BasicPLUDownload's chunk
        /// table.
        /// </summary>
        private int GetDirectIngredientDivideCount(int nDirectSize)
        {
            int nClCount = 0, nTmp = nDirectSize;
            if (600 < nTmp)
            {
                nTmp -= 600;
                nClCount += 1;
            }
            if (600 < nTmp)
            {
                nTmp -= 600;
                nClCount += 1;
            }
            if (450 < nTmp)
            {
                nTmp -= 450;
                nClCount += 1;
            }
            return nClCount;
        }
        /// <summary>
        /// Counts 600-byte chunks for the logistics layout, where the record frame carries no
        /// ingredient. There is one chunk for any non-empty text, plus one for each further 600
        /// bytes exceeded, up to four in all. Example: 600 gives 1, 601 gives 2, 1300 gives 3, and
        /// 2400 gives 4.
        /// </summary>
        private int GetLogisticsDirectIngredientDivideCount(int nDirectSize)
        {
            int nClCount = 0, nTmp = nDirectSize;
            if (nTmp > 0)
            {
                nClCount += 1;
            }
            if (600 < nTmp)
            {
                nTmp -= 600;
                nClCount += 1;
            }
            if (600 < nTmp)
            {
                nTmp -= 600;
                nClCount += 1;
            }
            if (600 < nTmp)
            {
                nTmp -= 600;
                nClCount += 1;
            }
            return nClCount;
        }
        /// <summary>
        /// Counts bytes from nStart up to, but not including, the first zero byte or nEnd,
        /// whichever comes first. An nEnd at or before nStart gives 0. Example: 'A','B','C',0 at
        /// the start gives 3.
        /// </summary>
        private int GetStrLenByNull(byte[] arrData, int nStart, int nEnd)
        {
            int nRetVal = 0;
            for (int i = nStart; i < nEnd; i++)
            {
                if (0 == arrData[i])
                    break;
                nRetVal++;
            }
            return nRetVal;
        }
        /// <summary>
        /// Encodes the record's ingredient text the same way as the record frame of
        /// Make4BasicPLUDownload: the first text alone, or the first and second joined by the byte
        /// value 12. Each call builds a new array, so continuation offsets line up only if the
        /// record's texts are unchanged between frames.
        /// </summary>
        private byte[] GetDirectIngredientBuffer(GaltaVia.Data.Structure.Plu plu, int nLanguage, int nNationValue)
        {
            byte[] arrDirectIngredient1 = Language.GetBufferFromUniCode(plu.strDirectIngredient, nLanguage, nNationValue);
            if (string.IsNullOrEmpty(plu.strDirectIngredient2))
                return arrDirectIngredient1;
            byte[] arrDirectIngredient2 = Language.GetBufferFromUniCode(plu.strDirectIngredient2, nLanguage, nNationValue);
            byte[] arrRetVal = new byte[arrDirectIngredient1.Length + arrDirectIngredient2.Length + 1];
            Array.Copy(arrDirectIngredient1, 0, arrRetVal, 0, arrDirectIngredient1.Length);
            arrRetVal[arrDirectIngredient1.Length] = 12;
            Array.Copy(arrDirectIngredient2, 0, arrRetVal, (arrDirectIngredient1.Length + 1), arrDirectIngredient2.Length);
            return arrRetVal;
        }
    }
}
