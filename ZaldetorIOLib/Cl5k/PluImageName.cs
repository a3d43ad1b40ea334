/*
 * Builds and parses the ASCII-framed packets that write a PLU's picture file name to a scale and
 * read it back, over either a Client (kind 1) or a Port (kind 2) connection. MakePacket and
 * RecvPacket read the connection's WorkType and route to one builder or interpreter. Both sides
 * share state kept on the connection object: the reassembly buffer with its current and expected
 * sizes, SendStep, the backup upload list, CountOnMultiSend and arrTransData. Each received chunk
 * passes through CheckRecvPacket, which appends it to the connection buffer and returns 1 only
 * once a whole frame is there, so the interpreters parse the accumulated buffer rather than the
 * chunk they were given. Upload builders advance SendStep, and the upload interpreter compares it
 * with the backup list count to tell the caller whether more items follow.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Zaldetor;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Ethernet;
using Zaldetor.Serial;

namespace Cl5k
{
    /// <summary>
    /// Stateless helper: every call works only on its arguments and on state held by the connection
    /// object, so two connections never share buffers through this class.
    /// </summary>
    public static class PluImageName
    {
        #region Properties
        /// <summary>
        /// Permission level that schema fields are checked against; read from the LibConfig
        /// singleton on every access.
        /// </summary>
        static int UserLevel
        {
            get { return Zaldetor.LibConfig.Instance.UserLevel; }
        }

        /// <summary>
        /// Field schema of table 11, keyed by field id; the getter asks LibConfig each time it is
        /// read, so Make4Download calls it once for the key test and again for the lookup.
        /// </summary>
        static Dictionary<int, Zaldetor.FieldInfo> PluSchema
        {
            get { return Zaldetor.LibConfig.Instance.GetTableSchema(11); }
        }
        #endregion

        /// <summary>
        /// Builds the outgoing packet for the connection's current work type; an unknown work type,
        /// or a connection that is neither kind 1 nor kind 2 (work type then stays 0), returns null
        /// and leaves nResult as the caller set it.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] arrBuffer = null;
            int nWorkType = 0;

            // Only kinds 1 and 2 are handled, and each is cast to its concrete type to reach
            // WorkType; this same kind test and cast pattern repeats in every method below.
            if (scaleConnect.GetKind() == 1)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            // 1000 goes to the write builder, 2002 to the sequential read builder, and 2000 and
            // 2001 to the single or backup-list read builder.
            switch (nWorkType)
            {
                case 1000:
                    arrBuffer = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2002:
                    // In mode 2002 the caller's sendData is overwritten before building, so the
                    // department and PLU it carried are ignored and replaced by the next
                    // sequential number.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    arrBuffer = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2000:
                case 2001:
                    arrBuffer = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return arrBuffer;
        }

        /// <summary>
        /// Receive-side counterpart of MakePacket: it passes each raw chunk to the interpreter for
        /// the connection's work type and returns that interpreter's data object, which may be
        /// empty while a frame is still incomplete.
        /// </summary>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            IData pRtnData = null;
            int nWorkType = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case 1000:
                    pRtnData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2000:
                case 2001:
                    pRtnData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2002:
                    pRtnData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Only mode 2002 remaps the state after parsing: an empty-data -99 becomes 1
                    // and a success 1 becomes -101 (see ChangeStateForUploadAll).
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
            }

            return pRtnData;
        }


        /// <summary>
        /// Builds a write frame: a body of "F=" field records followed by a one-byte BCC, with the
        /// text header "W02A&lt;PLU:5 hex&gt;,&lt;dept:2 hex&gt;L&lt;body length:4 hex&gt;:" placed
        /// in front. A department or PLU below 1 gives nResult -1003 and null.
        /// </summary>
        public static byte[] Make4Download(int nLanguage, Zaldetor.IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btBufCmd = null;
            byte[] btBufData = null;
            byte[] btBufTemp = null;
            // Fixed 4096-byte work buffer for the body; the three fields fit easily, since the
            // picture name is capped at 50 bytes.
            byte[] arrSendData = new byte[4096];
            Zaldetor.FieldInfo clInfo = null;
            String strVersion = "";

            if (scaleConnect.GetKind() == 1)
            {
                ((Client)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();            
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((Port)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nArraySize = 0;
            int nTmpArraySize = 0;
            int nFieldId = 0;

            VERSION.GetIntDataVer(strVersion);        // Data
            VERSION.GetStrFwVer(strVersion);          // Main
            // The cast assumes sendData is a Plu_ImageName; any other IData type throws here.
            Plu_ImageName t = (Plu_ImageName)sendData;

            // Both keys must be at least 1, because 0 is the value the interpreters use to mark an
            // empty or failed result.
            if (t.nDepart < 1 || t.nPLU < 1)
            {
                nResult = -1003;
                return null;
            }

            // Each field record is "F=<id:2 hex>.<type>,<size hex>:" followed by raw bytes; for
            // example department 1 gives "F=01.57,2:" and then two bytes.
            nFieldId = 1;
            nTmpArraySize = 2;  // DPART
            // The record header is converted with the caller's code page, like every text part of
            // the frame.
            btBufTemp = GaltaVia.Language.GetBufferAsCodePage(String.Format("F={0:X2}.57,{1:X1}:", nFieldId, nTmpArraySize), nLanguage);
            System.Buffer.BlockCopy(btBufTemp, 0, arrSendData, nArraySize, btBufTemp.Length);
            nArraySize += btBufTemp.Length;

            // Only the first two bytes of BitConverter's encoding are sent, so they are in the
            // machine's byte order and any higher bytes are dropped.
            System.Buffer.BlockCopy(BitConverter.GetBytes(t.nDepart), 0, arrSendData, nArraySize, nTmpArraySize);
            nArraySize += nTmpArraySize;

            nFieldId = 2;
            nTmpArraySize = 4;  // PLU
            btBufTemp = GaltaVia.Language.GetBufferAsCodePage(String.Format("F={0:X2}.4C,{1:X1}:", nFieldId, nTmpArraySize), nLanguage);
            System.Buffer.BlockCopy(btBufTemp, 0, arrSendData, nArraySize, btBufTemp.Length);
            nArraySize += btBufTemp.Length;

            System.Buffer.BlockCopy(BitConverter.GetBytes(t.nPLU), 0, arrSendData, nArraySize, nTmpArraySize);
            nArraySize += nTmpArraySize;

            // The picture name record is written only when table 11 defines field 101 and that
            // field's level is from 1 up to the current UserLevel; otherwise the frame carries
            // only department and PLU.
            nFieldId = 101;      // PICTURE_NAME
            if (PluSchema.ContainsKey(nFieldId))
            {
                clInfo = PluSchema[nFieldId];
                // A level of 0 excludes the field at any user level.
                if (clInfo.nLevel > 0 && clInfo.nLevel <= UserLevel)
                {
                    if (!String.IsNullOrEmpty(t.strPictureFile))
                    {
                        btBufData = GaltaVia.Language.GetBufferAsCodePage(t.strPictureFile, nLanguage);
                        // The encoded name is cut to 50 bytes. The size uses X1 formatting, which
                        // still prints every digit, so 50 appears as "32"; "abc" gives
                        // "F=65.53,3:abc", since 101 prints as "65".
                        if (btBufData.Length > 50)
                            nTmpArraySize = 50;
                        else
                            nTmpArraySize = btBufData.Length;

                        btBufTemp = GaltaVia.Language.GetBufferAsCodePage(String.Format("F={0:X2}.53,{1:X1}:", nFieldId, nTmpArraySize), nLanguage);
                        System.Buffer.BlockCopy(btBufTemp, 0, arrSendData, nArraySize, btBufTemp.Length);
                        nArraySize += btBufTemp.Length;

                        System.Buffer.BlockCopy(btBufData, 0, arrSendData, nArraySize, nTmpArraySize);
                        nArraySize += nTmpArraySize;
                    }
                    else
                    {
                        // An empty or null name still sends the field header with size 0, so the
                        // scale receives an explicit empty name instead of the record being left
                        // out.
                        nTmpArraySize = 0;
                        btBufTemp = GaltaVia.Language.GetBufferAsCodePage(String.Format("F={0:X2}.53,{1:X1}:", nFieldId, nTmpArraySize), nLanguage);
                        System.Buffer.BlockCopy(btBufTemp, 0, arrSendData, nArraySize, btBufTemp.Length);
                        nArraySize += btBufTemp.Length;
                    }
                }
            }

            // The BCC covers only the body, and nTmpArraySize keeps that body length for the
            // header before nArraySize grows by the checksum byte.
            nTmpArraySize = nArraySize;
            arrSendData[nArraySize] = Zaldetor.CHECKSUM.GetBcc(arrSendData, 0, nTmpArraySize);
            nArraySize++;

            // For example PLU 10, department 1 and a 30-byte body give "W02A0000A,01L001E:"; the
            // length excludes the BCC byte appended just before.
            String strPacketHead = String.Format("W02A{0:X5},{1:X2}L{2:X4}:", t.nPLU, t.nDepart, nTmpArraySize);
            nTmpArraySize = nArraySize;
            nArraySize = 0;

            btBufCmd = GaltaVia.Language.GetBufferAsCodePage(strPacketHead, nLanguage);
            // The result is sized exactly to header plus body plus BCC, so none of the 4096-byte
            // work buffer's unused tail is sent.
            btBufTemp = new byte[nTmpArraySize + btBufCmd.Length];

            System.Buffer.BlockCopy(btBufCmd, 0, btBufTemp, nArraySize, btBufCmd.Length);
            nArraySize += btBufCmd.Length;

            System.Buffer.BlockCopy(arrSendData, 0, btBufTemp, nArraySize, nTmpArraySize);
            nArraySize += nTmpArraySize;

            nResult = 1;

            return btBufTemp;
        }

        /// <summary>
        /// Builds a read request "R02F&lt;dept:2 hex&gt;&lt;PLU:6 hex&gt;,00" ended by a 0x0A byte;
        /// department 1 and PLU 5 give "R02F01000005,00" then 0x0A. A key below 1 returns null with
        /// nResult -1003.
        /// </summary>
        public static byte[] Make4Upload(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] arrSendData = null;
            byte[] btBufTemp = null;
            String strVersion = "";

            if (scaleConnect != null)
            {
                if (scaleConnect.GetKind() == 1)
                {
                    ((Client)scaleConnect).ScaleInfo.GetModel();
                    strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();            
                }
                else if (scaleConnect.GetKind() == 2)
                {
                    ((Port)scaleConnect).ScaleInfo.GetModel();
                    strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
                }
            }

            int nArraySize = 0;
            VERSION.GetNation(strVersion);            // Nation
            VERSION.GetIntDataVer(strVersion);        // Data
            VERSION.GetIntMainVer(strVersion);        // Main
            Plu_ImageName t = (Plu_ImageName)sendData;

            if (t.nDepart < 1 || t.nPLU < 1)
            {
                nResult = -1003;
                return arrSendData;
            }

            // X6 pads to at least six digits but does not truncate, so a PLU above 0xFFFFFF makes
            // a longer request.
            btBufTemp = GaltaVia.Language.GetBufferAsCodePage(String.Format("R02F{0:X2}{1:X6},00", t.nDepart, t.nPLU), nLanguage);
            arrSendData = new byte[btBufTemp.Length + 1];
            System.Buffer.BlockCopy(btBufTemp, 0, arrSendData, nArraySize, btBufTemp.Length);

            // The terminator takes the one spare byte allocated after the encoded text.
            arrSendData[btBufTemp.Length] = 0x0A;

            // The array always has at least the terminator here, so this path always sets nResult
            // to 1.
            if (arrSendData.Length > 0)
                nResult = 1;
            else
                nResult = 0;

            return arrSendData;
        }


        /// <summary>
        /// Builds an "R13F" read request in the same layout as Make4Upload. When the connection
        /// holds a backup upload list, the department and PLU come from the entry at SendStep
        /// instead of from sendData, and SendStep then moves forward, so successive calls walk the
        /// list one entry per packet.
        /// </summary>
        public static byte[] Make4UploadOne(int nLanguage, Zaldetor.IConnect scaleConnect, GaltaVia.Data.IData sendData, ref int nResult)
        {
            byte[] arrSendData = null;
            byte[] btBufTemp = null;
            // Starts as an empty list so that a null connection, or one of another kind, uses
            // sendData's own keys.
            List<IData> arrBackupData = new List<IData>();
            int nNextPlu = 0;
            String strVersion = "";

            if (scaleConnect != null)
            {
                if (scaleConnect.GetKind() == 1)
                {
                    ((Client)scaleConnect).ScaleInfo.GetModel();
                    strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
                    arrBackupData = ((Client)scaleConnect).BackupUploadData.arrData;
                    nNextPlu = ((Client)scaleConnect).SendStep;
                }
                else if (scaleConnect.GetKind() == 2)
                {
                    ((Port)scaleConnect).ScaleInfo.GetModel();
                    strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
                    arrBackupData = ((Port)scaleConnect).BackupUploadData.arrData;
                    nNextPlu = ((Port)scaleConnect).SendStep;
                }
            }

            int nArraySize = 0;
            VERSION.GetNation(strVersion);            // Nation
            VERSION.GetIntDataVer(strVersion);        // Data
            VERSION.GetIntMainVer(strVersion);        // Main
            Plu_ImageName t = (Plu_ImageName)sendData;

            // The keys are copied into the caller's sendData object, so after the call it holds
            // the values of the entry that was requested.
            if (arrBackupData.Count > 0)
            {
                t.nDepart = ((Plu_ImageName)arrBackupData[nNextPlu]).nDepart;
                t.nPLU = ((Plu_ImageName)arrBackupData[nNextPlu]).nPLU;
            }

            if (t.nDepart < 1 || t.nPLU < 1)
            {
                nResult = -1003;
                return arrSendData;
            }

            // Same layout as the R02 request: department 2 hex digits, PLU 6 hex digits, ",00",
            // then 0x0A.
            btBufTemp = GaltaVia.Language.GetBufferAsCodePage(String.Format("R13F{0:X2}{1:X6},00", t.nDepart, t.nPLU), nLanguage);
            arrSendData = new byte[btBufTemp.Length + 1];
            System.Buffer.BlockCopy(btBufTemp, 0, arrSendData, nArraySize, btBufTemp.Length);

            arrSendData[btBufTemp.Length] = 0x0A;

            // SendStep is advanced only after the request was built from the current entry, and
            // only in list mode; Interprete4Upload later compares this advanced value with the
            // list count.
            if (arrBackupData.Count > 0)
            {
                if (scaleConnect.GetKind() == 1)
                    ((Client)scaleConnect).SendStep += 1;
                else if (scaleConnect.GetKind() == 2)
                    ((Port)scaleConnect).SendStep += 1;
            }

            if (arrSendData.Length > 0)
                nResult = 1;
            else
                nResult = 0;

            return arrSendData;
        }


        /// <summary>
        /// Handles the scale's reply to a write frame. It returns a Plu, not a Plu_ImageName, whose
        /// fields serve only as success markers, and sets nCommState to 1 on an accepted write or
        /// to an error state otherwise.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Department and PLU keep their defaults while CheckRecvPacket reports an incomplete
            // frame, so the caller must look at nResult, not at this object, to tell whether a
            // reply was read.
            GaltaVia.Data.Structure.Plu clResult = new GaltaVia.Data.Structure.Plu();

            // An empty chunk is reported as -97 at once, and nResult is left unchanged.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                clResult.nDepart = 0;
                clResult.nPLU = 0;
                return clResult;
            }

            // Appends the chunk to the connection buffer; 0 means the buffer was reset and 8 means
            // more bytes are needed, and in both cases nothing is parsed yet.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return clResult;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            // From here on the reassembled connection buffer is parsed, not the chunk passed in.
            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = ((Port)scaleConnect).m_nRecvCurSize; ;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            String strData = "";

            int i, nStartpos;
            // Copies the reply from the start position RecvHandler reports up to the first 0x0A,
            // or up to the buffer end, one byte per character with no code-page conversion.
            for (i = 0, nStartpos = RecvHandler.GetStartPosition(btRecvBuffer, nRecvSize); (nStartpos + i) < nRecvSize && btRecvBuffer[nStartpos + i] != 0x0A; i++)
            {
                strData += Convert.ToChar(btRecvBuffer[nStartpos + i]);
            }

            // If RecvHandler gives a position at or beyond the received size, neither branch runs
            // and the result keeps its defaults, with nResult still 1 from CheckRecvPacket.
            int nDataPos = RecvHandler.GetDataPosition(btRecvBuffer, nRecvSize);

            if (nDataPos < nRecvSize)
            {
                // Any byte other than 0x45 at the data position counts as acceptance: every marker
                // field is set to 1 and the raw reply text is kept in strName1.
                if (btRecvBuffer[nDataPos] != 0x45)
                {
                    nCommState = 1;
                    clResult.nDepart = 1;
                    clResult.nPLU = 1;
                    clResult.nPLUType = 1;
                    clResult.nUnitPrice = 1;
                    clResult.strName1 = strData;
                }
                else
                {
                    // The two bytes after the 0x45 are read as a hex code: "99" gives 153, which
                    // maps to -89, and "FE" gives 254, which maps to -254. Any other code is
                    // passed on unchanged as a positive state. Non-hex characters make Convert
                    // throw.
                    int nErrCode = Convert.ToInt32(String.Format("{0}{1}", Convert.ToChar(btRecvBuffer[nDataPos + 1]), Convert.ToChar(btRecvBuffer[nDataPos + 2])), 16);
                    switch (nErrCode)
                    {
                        case 153:
                            nCommState = -89;
                            break;
                        case 254:
                            nCommState = -254;
                            break;
                        default:
                            nCommState = nErrCode;
                            break;
                    }

                    clResult.nDepart = 0;
                    clResult.nPLU = 0;
                }

                nResult = 1;
            }

            return clResult;
        }



        /// <summary>
        /// Parses a read reply into a Plu_ImageName using a small state machine over the
        /// reassembled buffer: the 'A' PLU number, then the 'L' length, then the "N=" data size,
        /// then any number of "F=" field records. Whatever was parsed is always appended to the
        /// connection's arrTransData.
        /// </summary>
        public static GaltaVia.Data.IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref Zaldetor.IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            Plu_ImageName clResult = new Plu_ImageName();
            byte[] arrTmpData = null;
            byte[] arrTmpData2 = new byte[2];
            byte[] arrTmpData4 = new byte[4];
            string strData = "";
            String strVersion = "";
            int nPacketCount = 0;
            int nPluStep = 0;

            // Until CheckRecvPacket reports a complete frame the empty result is returned; nothing
            // is added to arrTransData and nCommState is left untouched.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);

            if (nResult != 1)
            {
                return clResult;
            }

            byte[] btRecvBuffer = null;
            int nRecvSize = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nRecvSize = ((Client)scaleConnect).m_nRecvCurSize;
                btRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
                nPluStep = ((Client)scaleConnect).SendStep;
                nPacketCount = ((Client)scaleConnect).BackupUploadData.arrData.Count;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvSize = ((Port)scaleConnect).m_nRecvCurSize; ;
                btRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
                nPluStep = ((Port)scaleConnect).SendStep;
                nPacketCount = ((Port)scaleConnect).BackupUploadData.arrData.Count;
            }

            if (scaleConnect.GetKind() == 1)
            {
                strVersion = ((Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {
                strVersion = ((Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int nFieldId = 0;
            int nRecvPos = 0;
            int nPluDataSize = 0;
            int nStatus = 0;

            VERSION.GetNation(strVersion);            // Nation
            VERSION.GetIntDataVer(strVersion);        // Data
            VERSION.GetIntMainVer(strVersion);        // Main

            int nFieldNo = 0;
            int nDataType = 0;
            int nFieldDataSize = 0;

            // The whole reply is parsed only when it begins with 0x57; the other start byte that
            // CheckRecvPacket accepts for upload modes falls to the -97 branch below.
            if (btRecvBuffer[nRecvPos].CompareTo(0x57) == 0)
            {
                // The loop increments the position at the top, so after each marker it steps one
                // byte at a time over separators such as the header's department digits until the
                // next expected marker appears.
                while (nRecvPos < nRecvSize)
                {
                    // State 0 expects 'A' followed by five hex digits of PLU, for example "0000A"
                    // gives 10.
                    nRecvPos++;

                    //PLUNo
                    if (nStatus == 0 && btRecvBuffer[nRecvPos] == Convert.ToByte('A'))
                    {
                        nRecvPos++;
                        arrTmpData = new byte[5];
                        System.Buffer.BlockCopy(btRecvBuffer, nRecvPos, arrTmpData, 0, 5);
                        strData = GaltaVia.Language.GetStringOfBuffer(arrTmpData);
                        clResult.nPLU = Convert.ToUInt32(strData, 16);
                        nRecvPos += 5;
                        nFieldId = 0;
                        nStatus++;
                    }

                    // State 1 reads the four hex digits after 'L'. The value goes into
                    // nFieldDataSize, which each field record overwrites later, so it is not used
                    // as a limit.
                    if (nStatus == 1 && btRecvBuffer[nRecvPos] == Convert.ToByte('L'))
                    {
                        nRecvPos++;
                        Array.Clear(arrTmpData4, 0, arrTmpData4.Length);
                        System.Buffer.BlockCopy(btRecvBuffer, nRecvPos, arrTmpData4, 0, 4);
                        strData = GaltaVia.Language.GetStringOfBuffer(arrTmpData4);
                        nFieldDataSize = Convert.ToInt32(strData, 16);
                        nRecvPos += 4;
                        nFieldId = 0;
                        nStatus++;
                    }

                    // State 2 reads the four hex digits after "N=" as the size of the record data;
                    // the two special values below end parsing with PLU 0.
                    if (nStatus == 2 && btRecvBuffer[nRecvPos] == Convert.ToByte('N') && btRecvBuffer[nRecvPos + 1] == Convert.ToByte('='))
                    {
                        nRecvPos += 2;
                        Array.Clear(arrTmpData4, 0, arrTmpData4.Length);
                        System.Buffer.BlockCopy(btRecvBuffer, nRecvPos, arrTmpData4, 0, 4);
                        strData = GaltaVia.Language.GetStringOfBuffer(arrTmpData4);
                        nPluDataSize = Convert.ToInt32(strData, 16);
                        nRecvPos += 4;
                        nFieldId = 0;
                        nStatus++;

                        // A size of 0 is reported as -99, which in mode 2002 becomes 1.
                        if (nPluDataSize == 0)
                        {
                            nCommState = -99;
                            clResult.nPLU = 0;
                            break;
                        }
                        // A size of 0xFFFF is reported as -95.
                        if (nPluDataSize == 0xFFFF)
                        {
                            nCommState = -95;
                            clResult.nPLU = 0;
                            break;
                        }
                    }

                    // State 3 stays active for the rest of the buffer; nFieldId is a 0/1 sub-state
                    // that waits for "F=" and then reads one record.
                    if (nStatus == 3)
                    {
                        if (nFieldId == 0)
                        {
                            // The match is made on the 'F'; the next loop step lands on '=', and
                            // the branch below moves one more byte to reach the id digits.
                            if (btRecvBuffer[nRecvPos] == Convert.ToByte('F') && btRecvBuffer[nRecvPos + 1] == Convert.ToByte('='))
                            {
                                nFieldId++;
                            }
                        }
                        else if (nFieldId == 1)
                        {
                            // Reads "<id:2 hex>.<type:2 hex>," with each step of 3 skipping two
                            // digits and their separator; "F=65.53,03:abc" gives field 101, type
                            // 0x53 and size 3.
                            nRecvPos++;
                            Array.Clear(arrTmpData2, 0, arrTmpData2.Length);
                            System.Buffer.BlockCopy(btRecvBuffer, nRecvPos, arrTmpData2, 0, 2);
                            strData = GaltaVia.Language.GetStringOfBuffer(arrTmpData2);
                            nFieldNo = Convert.ToInt32(strData, 16);
                            nRecvPos += 3;

                            Array.Clear(arrTmpData2, 0, arrTmpData2.Length);
                            System.Buffer.BlockCopy(btRecvBuffer, nRecvPos, arrTmpData2, 0, 2);
                            strData = GaltaVia.Language.GetStringOfBuffer(arrTmpData2);
                            nDataType = Convert.ToInt32(strData, 16);
                            nRecvPos += 3;

                            // Field 99 carries a four-hex-digit size, and the step of 5 skips
                            // those digits and the ':'; every other field uses two digits and a
                            // step of 3.
                            if (nFieldNo != 99)
                            {
                                Array.Clear(arrTmpData2, 0, arrTmpData2.Length);
                                System.Buffer.BlockCopy(btRecvBuffer, nRecvPos, arrTmpData2, 0, 2);
                                strData = GaltaVia.Language.GetStringOfBuffer(arrTmpData2);
                                nFieldDataSize = Convert.ToInt32(strData, 16);
                                nRecvPos += 3;
                            }
                            else
                            {
                                Array.Clear(arrTmpData4, 0, arrTmpData4.Length);
                                System.Buffer.BlockCopy(btRecvBuffer, nRecvPos, arrTmpData4, 0, 4);
                                strData = GaltaVia.Language.GetStringOfBuffer(arrTmpData4);
                                nFieldDataSize = Convert.ToInt32(strData, 16);
                                nRecvPos += 5;
                            }

                            // A record whose data would run past the received bytes stops parsing
                            // with -97 and PLU 0, so a partly read record never reaches SetField.
                            if (nRecvPos < 0 || nRecvPos + nFieldDataSize > nRecvSize)
                            {
                                nCommState = -97;
                                clResult.nPLU = 0;
                                break;
                            }

                            // A size-0 record allocates an empty array and is skipped without
                            // calling SetField, which leaves that field at its default.
                            arrTmpData = new byte[nFieldDataSize];
                            System.Buffer.BlockCopy(btRecvBuffer, nRecvPos, arrTmpData, 0, nFieldDataSize);

                            if (nFieldDataSize > 0)
                            {
                                SetField(Zaldetor.VERSION.GetNation(strVersion), nLanguage, nFieldNo, nDataType, nFieldDataSize, arrTmpData, ref clResult);
                                nRecvPos += nFieldDataSize;
                            }
                            // Steps back one byte so the increment at the top of the loop lands
                            // exactly on the byte after the record data.
                            nRecvPos--;
                            nFieldId = 0;
                        }
                    }
                }
            }
            else
            {
                // A frame that does not start with 0x57 gives zero keys and -97; the PLU check
                // below keeps that state.
                clResult.nDepart = 0;
                clResult.nPLU = 0;

                nCommState = -97;
            }

            // Appended before the result code is chosen, so failed or empty replies also enter
            // arrTransData, with PLU 0.
            MakeFullPluImageData(scaleConnect, clResult);

            // 7 means the backup list still has entries beyond SendStep; with 5 entries and
            // SendStep 3, nResult is 7, and once SendStep reaches 5 it is 1.
            if (nPacketCount > nPluStep)
            {
                nResult = 7;
            }
            else
            {
                nResult = 1;
            }

            // Any PLU from 1 to 999999 forces state 1, overriding an earlier -97 from a field
            // record; a reply with PLU 0 keeps its error state.
            if ((clResult.nPLU > 0 && clResult.nPLU <= 999999))
            {
                nCommState = 1;
            }

            return clResult;
        }



        /// <summary>
        /// Stores one decoded field into the result: id 1 becomes the department as an integer cut
        /// to 16 bits, and id 101 becomes the picture name. Every other id is ignored, and the
        /// return value is always 1.
        /// </summary>
        private static int SetField(int nCountry, int nLanguage, int nId, int nType, int nSize, byte[] btValue, ref Plu_ImageName clResult)
        {
            int nRet = 1;

            switch (nId)
            {
                case 1:
                    clResult.nDepart = (ushort)Zaldetor.LibConfig.GetInteager(nType, nSize, btValue);
                    break;
                case 101:
                    // The name is decoded with the caller's code page and all NUL characters are
                    // removed, so zero padding from the scale does not end up in the string.
                    clResult.strPictureFile = GaltaVia.Language.GetStringOfBuffer(btValue, nLanguage).Replace("\0", string.Empty);
                    break;
                default:
                    break;
            }

            return nRet;
        }

        /// <summary>
        /// Reassembles a reply across chunks in the connection's own buffer. It returns 0 when the
        /// buffer was discarded and reception restarts, 8 when more bytes are needed and 1 when a
        /// whole frame is present, updating m_nRecvCurSize and m_nRecvExpectSize on the connection.
        /// </summary>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref Zaldetor.IConnect scaleConnect)
        {
            // Starts as "incomplete", so an empty chunk or a frame not yet finished returns 8.
            int nRetVal = 8;
            int nRecvCurSize = 0;
            int nExpectSize = 0;
            int nWorkType = 0;
            byte[] arrRecvBuffer = null;

            if (scaleConnect.GetKind() == 1)
            {
                nRecvCurSize = ((Client)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Client)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Client)scaleConnect).WorkType;
                arrRecvBuffer = ((Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
                nExpectSize = ((Port)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((Port)scaleConnect).WorkType;
                arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            }

            // A chunk larger than its own array, a negative stored size, or a chunk that would
            // overflow the connection buffer clears everything, so a corrupt stream restarts
            // cleanly instead of writing past the buffer.
            if (nRecvSize > 0 && (nRecvSize > btRecvBuffer.Length || nRecvCurSize < 0 || nRecvCurSize + nRecvSize > arrRecvBuffer.Length))
            {
                System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                if (scaleConnect.GetKind() == 1)
                {
                    ((Client)scaleConnect).m_nRecvCurSize = 0;
                    ((Client)scaleConnect).m_nRecvExpectSize = 0;
                }
                else if (scaleConnect.GetKind() == 2)
                {
                    ((Port)scaleConnect).m_nRecvCurSize = 0;
                    ((Port)scaleConnect).m_nRecvExpectSize = 0;
                }
                return 0; // continue
            }

            // Bytes are appended only when data is already stored; a chunk arriving when the
            // stored size is 0 is treated as the start of a new frame.
            if (nRecvCurSize > 0 && nRecvSize > 0)
            {
                System.Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nRecvCurSize, nRecvSize);
                nRecvCurSize += (int)nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                // The old contents are cleared first so the parsers never see leftover bytes after
                // the new frame.
                System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                System.Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
                nRecvCurSize = (int)nRecvSize;
            }
            else
            {
                // A zero-length chunk changes no state and reports incomplete.
                return nRetVal;
            }

            // The new size is written back before validation, so the interpreters see it when they
            // read m_nRecvCurSize.
            if (scaleConnect.GetKind() == 1)
            {
                ((Client)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;
            }

            switch (nWorkType)
            {
                case 2000:
                case 2001:
                case 2002:
                    // In upload modes the first byte must be 0x57 or 0x52; anything else discards
                    // the buffer and both sizes.
                    if (arrRecvBuffer[0] != 0x57 && arrRecvBuffer[0] != 0x52)
                    {
                        System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                        if (scaleConnect.GetKind() == 1)
                        {
                            ((Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            ((Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Port)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return 0; // continue
                    }

                    // The expected size is worked out once, when at least 18 bytes are present:
                    // the four hex digits at offset 13 plus 19. For "W02A0000A,01L001E:" the
                    // digits "001E" give 30, so 49 bytes are expected.
                    if (nExpectSize == 0 && nRecvCurSize >= 18)     // 18 = R15BnnnnnLxxxx:(2)N=xxxx(3)\n
                    {
                        byte[] arrLen = new byte[4];
                        System.Buffer.BlockCopy(arrRecvBuffer, 13, arrLen, 0, 4);
                        nExpectSize = Convert.ToInt32(GaltaVia.Language.GetStringOfBuffer(arrLen), 16);
                        // The result is kept on the connection, so later chunks skip this step and
                        // compare only against the stored size.
                        nExpectSize += 19;
                        if (scaleConnect.GetKind() == 1)
                        {
                            ((Client)scaleConnect).m_nRecvExpectSize = nExpectSize;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {
                            ((Port)scaleConnect).m_nRecvExpectSize = nExpectSize;
                        }
                    }

                    // Complete once at least the expected number of bytes is present; extra
                    // trailing bytes are allowed.
                    if (nRecvCurSize >= nExpectSize && nExpectSize > 0)
                    {
                        nRetVal = 1;
                    }
                    break;
                default:
                    // Other modes accept a first byte of 0x5E, 0x43 or 0x52 and have no length
                    // field; instead they wait for the reply to finish after a ':'.
                    if (nRecvCurSize > 0)
                    {
                        // An unexpected first byte discards the buffer; with stored size 0, the
                        // next chunk then starts a fresh frame.
                        if (arrRecvBuffer[0] != 0x5E && arrRecvBuffer[0] != 0x43 && arrRecvBuffer[0] != 0x52)
                        {
                            if (scaleConnect.GetKind() == 1)
                            {
                                System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                                ((Client)scaleConnect).m_nRecvCurSize = 0;
                                ((Client)scaleConnect).m_nRecvExpectSize = 0;
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {
                                System.Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                                ((Port)scaleConnect).m_nRecvCurSize = 0;
                                ((Port)scaleConnect).m_nRecvExpectSize = 0;
                            }
                            return 0;      // continue
                        }

                        // Looks for a ':' and then for any later byte that is not an ASCII letter
                        // or digit; that byte marks the end of the frame.
                        for (int i = 0; i < nRecvCurSize; i++)
                        {
                            // ASCII value of ':' character is 0x3A

                            if (arrRecvBuffer[i] == 0x3A)
                            {
                                // The outer loop keeps the advanced index, so after a run of
                                // letters and digits that reaches the end, it finishes without
                                // looking for another ':'.
                                i++;
                                for (; i < nRecvCurSize; i++)
                                {
                                    char ch = (char)arrRecvBuffer[i];
                                    if (ch >= '0' && ch <= '9')
                                        continue;
                                    if (ch >= 'a' && ch <= 'z')
                                        continue;
                                    if (ch >= 'A' && ch <= 'Z')
                                        continue;
                                    // The first non-alphanumeric byte after a ':' makes the frame
                                    // complete, even if it is only a separator and not the true
                                    // end.
                                    nRetVal = 1;
                                    return nRetVal;
                                }
                            }
                        }
                    }
                    break;
            }

            return nRetVal;
        }

        /// <summary>
        /// Mode 2002 reads PLUs one after another in department 1: with CountOnMultiSend at 4 the
        /// next request is for PLU 5. The caller's data object is changed in place.
        /// </summary>
        private static void SetNextUploadNo(Zaldetor.IConnect scaleConnect, ref GaltaVia.Data.IData sendData)
        {
            int nCountOnMultiSend = 0;

            if (scaleConnect.GetKind() == 1)
            {
                nCountOnMultiSend = ((Client)scaleConnect).CountOnMultiSend;
            }
            else if (scaleConnect.GetKind() == 2)
            {
                nCountOnMultiSend = ((Port)scaleConnect).CountOnMultiSend;
            }

            ((Plu_ImageName)sendData).nDepart = (ushort)1;
            ((Plu_ImageName)sendData).nPLU = (uint)(nCountOnMultiSend + 1);
        }

        /// <summary>
        /// Remaps states only for mode 2002: -99 (no data for that PLU) becomes 1 and 1 (a record
        /// was read) becomes -101; every other state passes through unchanged.
        /// </summary>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            int nModifyState = nCommState;

            switch (nCommState)
            {
                case -99:
                    nModifyState = 1;
                    break;
                case 1:
                    nModifyState = -101;
                    break;
                default:
                    break;
            }

            return nModifyState;
        }

        /// <summary>
        /// Appends the parsed record to the connection's arrTransData, where results accumulate
        /// across calls; a connection of any other kind is left unchanged.
        /// </summary>
        private static void MakeFullPluImageData(Zaldetor.IConnect scaleConnect, GaltaVia.Data.Structure.Plu_ImageName clRtnData)
        {
            if (scaleConnect.GetKind() == 1)
            {
                ((Client)scaleConnect).arrTransData.Add(clRtnData);
            }
            else if (scaleConnect.GetKind() == 2)
            {
                ((Port)scaleConnect).arrTransData.Add(clRtnData);
            }
        }
    }
}
