/*
 * Builds outgoing packets for label downloads, uploads and deletes, and interprets the scale's
 * replies, for a link that is either an Ethernet.Client or a Serial.Port. MakePacket and
 * RecvPacket read the connection's WorkType and pass the work to the matching Make4… or
 * Interprete4… method. A transfer runs in sections: label header, label data chunks, then an info
 * packet and data chunks for each bitmap, then a print command. Progress is kept in the Label_info
 * stored on the connection, not in this object, so every MakePacket must be followed by the
 * RecvPacket for its reply before the next one is built. Uploads gather data chunks in the
 * connection's back buffer, decode them with ParseBlockData and write the file with MakeLabelFile.
 */
using System;
using System.Text;
using System.IO;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Ethernet = Zaldetor.Ethernet;
using Serial = Zaldetor.Serial;

namespace Cl5k
{
    /// <summary>
    /// The only field is UserLevel, and all transfer progress lives on the connection's LabelInfo,
    /// so one instance does not mix up the progress of different connections.
    /// </summary>
    class Label
    {
        #region Constructor
        private int UserLevel;

        /// <summary>
        /// Stores the given level as it is and touches no connection state.
        /// </summary>
        public Label(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }
        #endregion Constructor

        //----------------------------------------------------------------
        // 패킷 생성부(Download/Upload)
        //----------------------------------------------------------------
        #region MakePacket
        public byte[] MakePacket(int nLanguage, IConnect clientInfo, IData sendData, ref int nResult)
        {
            // Null is returned when the work type matches no case; nResult is then left as the
            // caller passed it.
            byte[] byteSendPacket = null;
            int workType = 0;

            // GetKind decides which cast is used, so a connection reporting ETHERNET must really
            // be an Ethernet.Client (and SERIAL a Serial.Port), or the cast throws
            // InvalidCastException. Any other kind leaves workType at 0.
            if (clientInfo.GetKind() == (int)Session.ETHERNET) workType = ((Ethernet.Client)clientInfo).WorkType;
            else if (clientInfo.GetKind() == (int)Session.SERIAL) workType = ((Serial.Port)clientInfo).WorkType;

            switch (workType)
            {
                case (int)WORK.DOWNLOAD:
                    byteSendPacket = Make4Download(nLanguage, sendData, ref clientInfo, ref nResult);
                    break;
                // UPLOADWITHOUTDELETE has no case here, although RecvPacket handles it, so
                // building a packet for that work type returns null.
                case (int)WORK.UPLOAD:
                case (int)WORK.UPLOADONE:
                    byteSendPacket = Make4Upload(nLanguage, sendData, ref clientInfo, ref nResult);
                    break;
            }

            return byteSendPacket;
        }
        #endregion MakePacket

        //----------------------------------------------------------------
        // 패킷 해석부(Download/Upload)
        //----------------------------------------------------------------
        #region RecvPacket
        public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // The received bytes go to the interpreter for the connection's work type. For
            // uploads, the interpreter's result is then weighed against how many queued send items
            // remain.
            IData recvData = null;
            int workType = 0;
            // CountOnMultiSend and the size of BackupSendData.arrData are read before
            // interpreting, so the continue check uses their values from before this reply.
            int multiSend = 0, backupSendData = 0;

            if (scaleConnect.GetKind() == (int)Session.ETHERNET)
            {
                workType = ((Ethernet.Client)scaleConnect).WorkType;
                multiSend = ((Ethernet.Client)scaleConnect).CountOnMultiSend;
                backupSendData = ((Ethernet.Client)scaleConnect).BackupSendData.arrData.Count;
            }
            else if (scaleConnect.GetKind() == (int)Session.SERIAL)
            {
                workType = ((Serial.Port)scaleConnect).WorkType;
                multiSend = ((Serial.Port)scaleConnect).CountOnMultiSend;
                backupSendData = ((Serial.Port)scaleConnect).BackupSendData.arrData.Count;
            }

            switch (workType)
            {
                case (int)WORK.DOWNLOAD:
                    recvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case (int)WORK.UPLOAD:
                case (int)WORK.UPLOADONE:
                case (int)WORK.UPLOADWITHOUTDELETE:
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // The queue check runs only when the upload of the current item finished
                    // cleanly (SUCCESS with state RECEIVE).
                    if (nResult == (int)RESULT.SUCCESS && nCommState == (int)COMM_STATE.RECEIVE)
                    {
                        // With 3 queued items and CountOnMultiSend at 0, 0+1 < 3 holds, so the
                        // state becomes SEND_CONTINUE and the next item is sent. At
                        // CountOnMultiSend 2, 3 < 3 fails and the state stays RECEIVE.
                        if (multiSend + 1 < backupSendData)
                        {
                            nCommState = (int)COMM_ERROR.SEND_CONTINUE;
                        }
                    }
                    break;
            }

            return recvData;
        }
        #endregion RecvPacket

        //----------------------------------------------------------------
        // Make
        //----------------------------------------------------------------
        #region Make
        public byte[] Make4Download(int nLanguage, IData sendData, ref IConnect clientInfo, ref int nResult)
        {
            // Builds the packet for the current download section and returns it. Moving to the
            // next section is left to Interprete4Download when the scale acknowledges.
            byte[] sendBuffer = null;

            byte[] btArrCommand = null;
            byte[] btArrSend = null;
            byte[] btArrLabelData = null;

            string strCommand = "";

            int nScaleModel = 0;
            string strScaleVersion = "";
            int nSendSection = 0;
            Label_info labelInfo = null;

            // On the first call for a connection, LabelInfo is null. A new Label_info is then made
            // from sendData's name and sub data, set to LABEL_HEADER and stored on the connection.
            // Later calls reuse it and resume at the section set by the last reply. sendData must
            // be a Label_info.
            if (clientInfo.GetKind() == (int)Session.ETHERNET)
            {
                nScaleModel = ((Ethernet.Client)clientInfo).ScaleInfo.GetModel();
                strScaleVersion = ((Ethernet.Client)clientInfo).ScaleInfo.GetVersion();

                if (((Ethernet.Client)clientInfo).LabelInfo == null)
                {
                    labelInfo = new Label_info();

                    labelInfo.strName = ((Label_info)sendData).strName;
                    labelInfo.SetSubData(((Label_info)sendData).GetSubData());
                    labelInfo.nSendSection = (int)SEND_SECTION.LABEL_HEADER;
                    nSendSection = (int)SEND_SECTION.LABEL_HEADER;

                    ((Ethernet.Client)clientInfo).LabelInfo = labelInfo;
                }
                else
                {
                    labelInfo = ((Ethernet.Client)clientInfo).LabelInfo;
                    nSendSection = labelInfo.nSendSection;
                }
            }
            else if (clientInfo.GetKind() == (int)Session.SERIAL)
            {
                nScaleModel = ((Serial.Port)clientInfo).ScaleInfo.GetModel();
                strScaleVersion = ((Serial.Port)clientInfo).ScaleInfo.GetVersion();

                if (((Serial.Port)clientInfo).LabelInfo == null)
                {
                    labelInfo = new Label_info();

                    labelInfo.strName = ((Label_info)sendData).strName;
                    labelInfo.SetSubData(((Label_info)sendData).GetSubData());
                    labelInfo.nSendSection = (int)SEND_SECTION.LABEL_HEADER;
                    nSendSection = labelInfo.nSendSection;

                    ((Serial.Port)clientInfo).LabelInfo = labelInfo;
                }
                else
                {
                    labelInfo = ((Serial.Port)clientInfo).LabelInfo;
                    nSendSection = labelInfo.nSendSection;
                }
            }

            int sendDataLen = 0;
            int sentPointScale = 0, sentPointLastText = 0;
            int nSize = 0;
            // Command Length
            int nActionSize = GaltaVia.Model.GetLabelSendSize(nScaleModel);

            // Version
            VERSION.GetIntDataVer(strScaleVersion);
            VERSION.GetStrFwVer(strScaleVersion);

            // A section value that matches no case leaves sendBuffer null, and the method still
            // falls through to SUCCESS at the end.
            switch (nSendSection)
            {
                case (int)SEND_SECTION.LABEL_HEADER:
                    // SetLabelInfo reads the file's 128-byte header into labelInfo (form number,
                    // size, width, height, name, bitmap table). On failure, null is returned with
                    // that failure code.
                    nResult = SetLabelInfo(labelInfo.strName, ref labelInfo, nLanguage);
                    if (nResult != (int)RESULT.SUCCESS) return sendBuffer;

                    // Each numeric field is 4 upper-case hex digits. Example: size 1300, width
                    // 320, height 200 and name "ABC" give "S=0514.W=0140.H=00C8.Z=ABC.", which is
                    // 27 bytes long.
                    strCommand = string.Format("S={0:X4}.W={1:X4}.H={2:X4}.Z={3}.", labelInfo.nFormSize, labelInfo.nLabelWidth, labelInfo.nLabelHeight, labelInfo.strFormName);
                    btArrCommand = Language.GetBufferAsCodePage(strCommand, nLanguage);
                    // The prefix holds the form number in hex and the command's byte length in 3
                    // hex digits. With the 27-byte command above and form number 1 this is
                    // "W06F0001,0101L01B:" followed by the command.
                    btArrSend = Language.GetBufferAsCodePage(string.Format("W06F{0:X4},0101L{1:X3}:{2}", labelInfo.nFormNumber, btArrCommand.Length, strCommand), nLanguage);

                    // The buffer is one byte longer than the text to leave room for the trailing
                    // BCC.
                    sendBuffer = new byte[btArrSend.Length + 1];
                    Buffer.BlockCopy(btArrSend, 0, sendBuffer, sendDataLen, btArrSend.Length);
                    sendDataLen += btArrSend.Length;
                    // The BCC covers only the command bytes after the colon, not the "W06F…L…:"
                    // prefix, even though both are sent.
                    sendBuffer[sendDataLen++] = (byte)CHECKSUM.GetBcc(btArrCommand, 0, btArrCommand.Length);

                    break;
                case (int)SEND_SECTION.LABEL_DATA:
                    // The byte offset in the form data is the chunk index times the chunk size.
                    // What is left decides whether this chunk is cut short.
                    sentPointScale = labelInfo.nSentCountInSection * nActionSize;
                    sentPointLastText = labelInfo.nFormSize - sentPointScale;
                    // With chunk 512 and form size 1300: index 0 sends 512 bytes, index 1 sends
                    // 512 bytes, and index 2 finds 276 left (≤ 512), so it sends 276.
                    if (sentPointLastText <= nActionSize) nActionSize = sentPointLastText;

                    // N is the 1-based chunk number and D the byte count, both as 4 hex digits.
                    // Example: index 2 with 276 bytes gives "N=0003.D=0114:".
                    strCommand = string.Format("N={0:X4}.D={1:X4}:", labelInfo.nSentCountInSection + 1, nActionSize);
                    btArrCommand = Language.GetBufferAsCodePage(strCommand, nLanguage);
                    // The L field counts the command text plus the raw data bytes, because both
                    // follow the prefix's colon.
                    btArrSend = Language.GetBufferAsCodePage(string.Format("W06F{0:X4},0102L{1:X3}:", labelInfo.nFormNumber, btArrCommand.Length + nActionSize), nLanguage);

                    // Form data starts after the 128-byte file header, so chunk 2 of size 512 is
                    // read from file offset 128 + 1024 = 1152.
                    nSize = 128 + sentPointScale;   // form header size
                    btArrLabelData = new byte[nActionSize];
                    // The file is opened again for every chunk, so no handle is held between
                    // packets.
                    using (FileStream fStream = File.OpenRead(labelInfo.strName))
                    {
                        fStream.Seek(nSize, SeekOrigin.Begin);
                        fStream.Read(btArrLabelData, 0, nActionSize);
                    }

                    // Layout is prefix, command, raw data, then one BCC byte.
                    sendBuffer = new byte[btArrSend.Length + btArrCommand.Length + btArrLabelData.Length + 1];
                    Buffer.BlockCopy(btArrSend, 0, sendBuffer, 0, btArrSend.Length);
                    sendDataLen += btArrSend.Length;
                    Buffer.BlockCopy(btArrCommand, 0, sendBuffer, sendDataLen, btArrCommand.Length);
                    sendDataLen += btArrCommand.Length;
                    Buffer.BlockCopy(btArrLabelData, 0, sendBuffer, sendDataLen, btArrLabelData.Length);
                    sendDataLen += btArrLabelData.Length;

                    // The BCC starts at the end of the prefix and spans command and data, so the
                    // bytes up to the prefix's colon are left out of the check.
                    sendBuffer[sendDataLen++] = CHECKSUM.GetBcc(sendBuffer, btArrSend.Length, btArrCommand.Length + btArrLabelData.Length);

                    break;
                // Describes the bitmap at index nSentImageNum. The image ID takes the place of the
                // form number, and the sub-command is 0201.
                case (int)SEND_SECTION.BITMAP_INFO_FIRST:
                    strCommand = string.Format("W={0:X4}.H={1:X4}.", labelInfo.arrBitmapInfo[labelInfo.nSentImageNum].nImageWidth, labelInfo.arrBitmapInfo[labelInfo.nSentImageNum].nImageHeight);
                    btArrCommand = Language.GetBufferAsCodePage(strCommand, nLanguage);
                    btArrSend = Language.GetBufferAsCodePage(string.Format("W06F{0:X4},0201L{1:X3}:{2}", labelInfo.arrBitmapInfo[labelInfo.nSentImageNum].nImageID, btArrCommand.Length, strCommand), nLanguage);

                    sendBuffer = new byte[btArrSend.Length + 1];
                    Buffer.BlockCopy(btArrSend, 0, sendBuffer, 0, btArrSend.Length);
                    sendDataLen += btArrSend.Length;
                    // As for the label header, the BCC covers only the W/H command text.
                    sendBuffer[sendDataLen++] = CHECKSUM.GetBcc(btArrCommand, 0, btArrCommand.Length);

                    break;
                case (int)SEND_SECTION.BITMAP_INFO_SECOND:
                    // Chunking works as for form data, but against this image's nImageSize, and
                    // the read starts at the image's own nImageAddr in the file.
                    sentPointScale = labelInfo.nSentCountInSection * nActionSize;
                    sentPointLastText = labelInfo.arrBitmapInfo[labelInfo.nSentImageNum].nImageSize - sentPointScale;
                    if (sentPointLastText <= nActionSize) nActionSize = sentPointLastText;

                    strCommand = string.Format("N={0:X4}.D={1:X4}:", labelInfo.nSentCountInSection + 1, nActionSize);
                    btArrCommand = Language.GetBufferAsCodePage(strCommand, nLanguage);
                    btArrSend = Language.GetBufferAsCodePage(string.Format("W06F{0:X4},0202L{1:X3}:", labelInfo.arrBitmapInfo[labelInfo.nSentImageNum].nImageID, btArrCommand.Length + nActionSize), nLanguage);

                    // nImageAddr comes from the file header, so the offset is absolute within the
                    // file. No 128-byte skip is added here.
                    nSize = labelInfo.arrBitmapInfo[labelInfo.nSentImageNum].nImageAddr + sentPointScale;
                    btArrLabelData = new byte[nActionSize];
                    using (FileStream fStream = File.OpenRead(labelInfo.strName))
                    {
                        fStream.Seek(nSize, SeekOrigin.Begin);
                        fStream.Read(btArrLabelData, 0, nActionSize);
                    }

                    sendBuffer = new byte[btArrSend.Length + btArrCommand.Length + btArrLabelData.Length + 1];
                    Buffer.BlockCopy(btArrSend, 0, sendBuffer, 0, btArrSend.Length);
                    sendDataLen += btArrSend.Length;
                    Buffer.BlockCopy(btArrCommand, 0, sendBuffer, sendDataLen, btArrCommand.Length);
                    sendDataLen += btArrCommand.Length;
                    Buffer.BlockCopy(btArrLabelData, 0, sendBuffer, sendDataLen, btArrLabelData.Length);
                    sendDataLen += btArrLabelData.Length;
                    // The BCC again skips the prefix and covers the N/D command plus the image
                    // bytes.
                    sendBuffer[sendDataLen++] = CHECKSUM.GetBcc(sendBuffer, btArrSend.Length, btArrCommand.Length + btArrLabelData.Length);

                    break;
                case (int)SEND_SECTION.PRINT:
                    // The print command is fixed text ended by LF. It has no length field and no
                    // BCC.
                    strCommand = "C042F05,00";
                    btArrCommand = Language.GetBufferAsCodePage(strCommand, nLanguage);

                    sendBuffer = new byte[btArrCommand.Length + 1];
                    Buffer.BlockCopy(btArrCommand, 0, sendBuffer, 0, btArrCommand.Length);
                    sendDataLen += btArrCommand.Length;
                    sendBuffer[sendDataLen++] = (byte)SPECIAL_CODE.LF;

                    break;
            }

            // SUCCESS is set on every path that reaches here, whatever section was built.
            nResult = (int)RESULT.SUCCESS;
            return sendBuffer;
        }

        public byte[] Make4Upload(int nLanguage, IData sendData, ref IConnect clientInfo, ref int nResult)
        {
            // Builds read requests for an upload. Like Make4Download, it creates and stores
            // LabelInfo on the first call and then follows the section that
            // Interprete4Upload/ParseBlockData set.
            byte[] sendBuffer = null;

            byte[] btArrCommand = null;

            string strCommand = "";

            int nScaleModel = 0;
            string strScaleVersion = "";
            int nSendSection = 0;
            Label_info labelInfo = null;

            if (clientInfo.GetKind() == (int)Session.ETHERNET)
            {
                nScaleModel = ((Ethernet.Client)clientInfo).ScaleInfo.GetModel();
                strScaleVersion = ((Ethernet.Client)clientInfo).ScaleInfo.GetVersion();

                if (((Ethernet.Client)clientInfo).LabelInfo == null)
                {
                    labelInfo = new Label_info();
                    // Unlike the download, the label number nNo is copied as well, because the
                    // header request is addressed by it.
                    labelInfo.nNo = ((Label_info)sendData).nNo;
                    labelInfo.strName = ((Label_info)sendData).strName;
                    labelInfo.SetSubData(((Label_info)sendData).GetSubData());
                    labelInfo.nSendSection = (int)SEND_SECTION.LABEL_HEADER;
                    nSendSection = (int)SEND_SECTION.LABEL_HEADER;

                    ((Ethernet.Client)clientInfo).LabelInfo = labelInfo;
                }
                else
                {
                    labelInfo = ((Ethernet.Client)clientInfo).LabelInfo;
                    nSendSection = labelInfo.nSendSection;
                }
            }
            else if (clientInfo.GetKind() == (int)Session.SERIAL)
            {
                nScaleModel = ((Serial.Port)clientInfo).ScaleInfo.GetModel();
                strScaleVersion = ((Serial.Port)clientInfo).ScaleInfo.GetVersion();

                if (((Serial.Port)clientInfo).LabelInfo == null)
                {
                    labelInfo = new Label_info();
                    labelInfo.nNo = ((Label_info)sendData).nNo;
                    labelInfo.strName = ((Label_info)sendData).strName;
                    labelInfo.SetSubData(((Label_info)sendData).GetSubData());
                    labelInfo.nSendSection = (int)SEND_SECTION.LABEL_HEADER;
                    nSendSection = labelInfo.nSendSection;

                    ((Serial.Port)clientInfo).LabelInfo = labelInfo;
                }
                else
                {
                    labelInfo = ((Serial.Port)clientInfo).LabelInfo;
                    nSendSection = labelInfo.nSendSection;
                }
            }

            int sendDataLen = 0;

            // Command Length
            int nActionSize = GaltaVia.Model.GetLabelSendSize(nScaleModel);

            // Version
            VERSION.GetIntDataVer(strScaleVersion);

            switch (nSendSection)
            {
                case (int)SEND_SECTION.LABEL_HEADER:
                    // Only the header request checks the number. Later sections reuse the same
                    // nNo, so they are not checked again.
                    if (labelInfo.nNo < 1)
                    {
                        nResult = (int)RESULT.INEFFCTIVE_PARAMETER;
                        return sendBuffer;
                    }

                    // nNo is written as at least 2 hex digits, and the request ends with LF
                    // instead of a checksum. Example: nNo 10 gives "R57F0A,0101" followed by LF.
                    strCommand = string.Format("R57F{0:X2},0101", labelInfo.nNo);
                    btArrCommand = Language.GetBufferAsCodePage(strCommand, nLanguage);
                    sendBuffer = new byte[btArrCommand.Length + 1];
                    Buffer.BlockCopy(btArrCommand, 0, sendBuffer, sendDataLen, btArrCommand.Length);
                    sendBuffer[btArrCommand.Length] = (byte)SPECIAL_CODE.LF;
                    break;
                case (int)SEND_SECTION.LABEL_DATA:
                    // "02" is followed by the 1-based chunk number in 2 hex digits. With nNo 10
                    // and nSentCountInSection 0 this is "R57F0A,0201".
                    strCommand = string.Format("R57F{0:X2},02{1:X2}", labelInfo.nNo, labelInfo.nSentCountInSection + 1);
                    btArrCommand = Language.GetBufferAsCodePage(strCommand, nLanguage);
                    sendBuffer = new byte[btArrCommand.Length + 1];
                    Buffer.BlockCopy(btArrCommand, 0, sendBuffer, sendDataLen, btArrCommand.Length);
                    sendBuffer[btArrCommand.Length] = (byte)SPECIAL_CODE.LF;
                    break;
                case (int)SEND_SECTION.BITMAP_INFO_FIRST:
                    // Bitmap requests use a different command prefix and are addressed by the
                    // image ID that ParseBlockData found in the form data.
                    strCommand = string.Format("R56F{0:X2},0101", labelInfo.arrBitmapInfo[labelInfo.nSentImageNum].nImageID);
                    btArrCommand = Language.GetBufferAsCodePage(strCommand, nLanguage);
                    sendBuffer = new byte[btArrCommand.Length + 1];
                    Buffer.BlockCopy(btArrCommand, 0, sendBuffer, sendDataLen, btArrCommand.Length);
                    sendBuffer[btArrCommand.Length] = (byte)SPECIAL_CODE.LF;
                    break;
                case (int)SEND_SECTION.BITMAP_INFO_SECOND:
                    // The bitmap data request counts chunks the same way as the label data
                    // request.
                    strCommand = string.Format("R56F{0:X2},02{1:X2}", labelInfo.arrBitmapInfo[labelInfo.nSentImageNum].nImageID, labelInfo.nSentCountInSection + 1);
                    btArrCommand = Language.GetBufferAsCodePage(strCommand, nLanguage);
                    sendBuffer = new byte[btArrCommand.Length + 1];
                    Buffer.BlockCopy(btArrCommand, 0, sendBuffer, sendDataLen, btArrCommand.Length);
                    sendBuffer[btArrCommand.Length] = (byte)SPECIAL_CODE.LF;
                    break;
                // Same fixed print command as in the download.
                case (int)SEND_SECTION.PRINT:
                    strCommand = "C042F05,00";
                    btArrCommand = Language.GetBufferAsCodePage(strCommand, nLanguage);

                    sendBuffer = new byte[btArrCommand.Length + 1];
                    Buffer.BlockCopy(btArrCommand, 0, sendBuffer, 0, btArrCommand.Length);
                    sendDataLen += btArrCommand.Length;
                    sendBuffer[sendDataLen++] = (byte)SPECIAL_CODE.LF;
                    break;
            }

            // As in the download, SUCCESS is returned for any section reached here.
            nResult = (int)RESULT.SUCCESS;
            return sendBuffer;
        }

        public byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendBuffer = null;

            return sendBuffer;
        }

        public byte[] Make4Delete(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Builds one delete command from the record number in sendData. The model and version
            // values read below are not used in the packet.
            byte[] sendBuffer = null;

            byte[] btArrCommand = null;
            string strCommand = "";

            int nScaleModel = 0;
            string strScaleVersion = "";

            if (scaleConnect.GetKind() == (int)Session.ETHERNET)
            {
                nScaleModel = ((Ethernet.Client)scaleConnect).ScaleInfo.GetModel();
                strScaleVersion = ((Ethernet.Client)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == (int)Session.SERIAL)
            {
                nScaleModel = ((Serial.Port)scaleConnect).ScaleInfo.GetModel();
                strScaleVersion = ((Serial.Port)scaleConnect).ScaleInfo.GetVersion();
            }

            int sendDataLen = 0;
            int nCountry = VERSION.GetNation(strScaleVersion);
            int nRomVer = VERSION.GetIntDataVer(strScaleVersion);
            int nMainVer = VERSION.GetIntMainVer(strScaleVersion);

            // sendData is cast to Ingredient, not Label_info, so callers must pass that type or
            // the cast throws.
            GaltaVia.Data.Structure.Ingredient data = (GaltaVia.Data.Structure.Ingredient)sendData;
            // Numbers below 1 are rejected before any bytes are built.
            if (data.nNo < 1)
            {
                nResult = (int)RESULT.INEFFCTIVE_PARAMETER;
                return sendBuffer;
            }

            // The number is written as at least 4 hex digits. Example: nNo 5 gives
            // "C41F31,010005", followed by LF.
            strCommand = string.Format("C41F31,01{0:X4}", data.nNo);
            btArrCommand = Language.GetBufferAsCodePage(strCommand, nLanguage);

            sendBuffer = new byte[btArrCommand.Length + 1];
            Buffer.BlockCopy(btArrCommand, 0, sendBuffer, sendDataLen, btArrCommand.Length);
            sendBuffer[btArrCommand.Length] = (byte)SPECIAL_CODE.LF;

            if (sendBuffer.Length != 0) nResult = (int)RESULT.SUCCESS;
            else nResult = (int)RESULT.FAIL;

            return sendBuffer;
        }

        public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] sendBuffer = null;

            return sendBuffer;
        }
        #endregion Make

        //----------------------------------------------------------------
        // Interprete
        //----------------------------------------------------------------
        #region Interprete
        public IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // The returned Label_info is always a new empty object. The real progress is written
            // into the connection's LabelInfo.
            Label_info LabelInfo = new Label_info();

            // An empty reply counts as a failed send, and nResult is left as passed.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = (int)COMM_ERROR.SEND_FIAL;
                return LabelInfo;
            }

            // CheckRecvPacket appends this fragment to the connection's receive buffer. Anything
            // but SUCCESS, including a packet that is not yet complete, returns at once so the
            // caller can wait for more bytes.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)RESULT.SUCCESS) return LabelInfo;

            byte[] recvBuffer = null;
            int recvCurSize = 0;

            // From here on, the whole accumulated buffer is used, not just the latest fragment.
            if (scaleConnect.GetKind() == (int)Session.ETHERNET)
            {
                recvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                recvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == (int)Session.SERIAL)
            {
                recvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                recvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
            }

            byte[] nowBuffer = recvBuffer;
            int nowSize = recvCurSize;

            // The chunk step used to advance is fixed at 512 here, while Make4Download sizes its
            // chunks with GetLabelSendSize.
            int nActionSize = 512;
            int nTempLocation = RecvHandler.GetDataPosition(nowBuffer, nowSize);

            Label_info labelInfo = null;
            // If the position from GetDataPosition is not inside the received bytes, no state
            // changes and nResult stays SUCCESS from the check above.
            if (nTempLocation < nowSize)
            {
                // A byte equal to SPECIAL_CODE.E marks a failed send. Any other byte is taken as
                // an acknowledgement and moves the section machine on by one step.
                if (nowBuffer[nTempLocation] != (int)SPECIAL_CODE.E)
                {
                    if (scaleConnect.GetKind() == (int)Session.ETHERNET)
                    {
                        labelInfo = ((Ethernet.Client)scaleConnect).LabelInfo;
                    }
                    else if (scaleConnect.GetKind() == (int)Session.SERIAL)
                    {
                        labelInfo = ((Serial.Port)scaleConnect).LabelInfo;
                    }

                    // Each acknowledgement picks what Make4Download sends next: header, then data
                    // chunks, then for each image an info packet and data chunks, then print.
                    switch (labelInfo.nSendSection)
                    {
                        case (int)SEND_SECTION.LABEL_HEADER:
                            labelInfo.nSendSection = (int)SEND_SECTION.LABEL_DATA;
                            labelInfo.nSentCountInSection = 0;

                            nCommState = (int)COMM_STATE.SEND;
                            // Every step that needs another packet sets nResult to 6 with state
                            // SEND. Only the PRINT acknowledgement sets SUCCESS.
                            nResult = 6;

                            break;
                        case (int)SEND_SECTION.LABEL_DATA:
                            labelInfo.nSentCountInSection++;
                            // With form size 1300: after the first acknowledgement the count is 1
                            // (512 < 1300), after the second it is 2 (1024), and after the third
                            // it is 3 (1536 ≥ 1300), so the form data is done.
                            if (labelInfo.nSentCountInSection * nActionSize >= labelInfo.nFormSize)
                            {
                                // When the form has no bitmaps, the transfer goes straight to the
                                // print command. Otherwise it starts with image 0's info packet.
                                if (labelInfo.arrBitmapInfo == null || labelInfo.arrBitmapInfo.Length == 0)
                                {
                                    labelInfo.nSendSection = (int)SEND_SECTION.PRINT;
                                }
                                else
                                {
                                    labelInfo.nSendSection = (int)SEND_SECTION.BITMAP_INFO_FIRST;
                                    labelInfo.nSentImageNum = 0;
                                }
                                labelInfo.nSentCountInSection = 0;
                            }

                            nCommState = (int)COMM_STATE.SEND; ;
                            nResult = 6;

                            break;
                        case (int)SEND_SECTION.BITMAP_INFO_FIRST:
                            labelInfo.nSendSection = (int)SEND_SECTION.BITMAP_INFO_SECOND;
                            labelInfo.nSentCountInSection = 0;

                            nCommState = (int)COMM_STATE.SEND; ;
                            nResult = 6;

                            break;
                        case (int)SEND_SECTION.BITMAP_INFO_SECOND:
                            labelInfo.nSentCountInSection++;
                            // When the image's bytes are covered, the next image starts, or PRINT
                            // follows after the last one. The chunk count goes back to 0 in both
                            // cases.
                            if (labelInfo.nSentCountInSection * nActionSize >= labelInfo.arrBitmapInfo[labelInfo.nSentImageNum].nImageSize)
                            {
                                labelInfo.nSentImageNum++;
                                if (labelInfo.arrBitmapInfo.Length > labelInfo.nSentImageNum)
                                {
                                    labelInfo.nSendSection = (int)SEND_SECTION.BITMAP_INFO_FIRST;
                                }
                                else
                                {
                                    labelInfo.nSendSection = (int)SEND_SECTION.PRINT;
                                }
                                labelInfo.nSentCountInSection = 0;
                            }

                            nCommState = (int)COMM_STATE.SEND; ;
                            nResult = 6;

                            break;
                        // The printed acknowledgement ends the download. The section and count go
                        // back to 0, but LabelInfo stays on the connection.
                        case (int)SEND_SECTION.PRINT:
                            nCommState = (int)COMM_STATE.RECEIVE;

                            labelInfo.nSendSection = 0;
                            labelInfo.nSentCountInSection = 0;

                            nResult = (int)RESULT.SUCCESS;
                            break;
                    }
                }
                else
                {
                    // A reply marked E gives SEND_FIAL with result SUCCESS, so the failure is
                    // reported only through the state.
                    nCommState = (int)COMM_ERROR.SEND_FIAL;
                    nResult = (int)RESULT.SUCCESS;
                }
            }

            return LabelInfo;
        }

        public IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // _labelInfo is returned empty unless a whole label was decoded and written to its
            // file.
            Label_info _labelInfo = new Label_info();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != (int)RESULT.SUCCESS) return _labelInfo;

            byte[] blockData = null;
            int length = 0;

            int recvCurSize = 0;
            byte[] nowBuffer = null;
            Label_info labelInfo = null;

            // The accumulated receive buffer and the connection's LabelInfo are used, so
            // CheckRecvPacket must have run first.
            if (scaleConnect.GetKind() == (int)Session.ETHERNET)
            {
                recvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                nowBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;

                labelInfo = ((Ethernet.Client)scaleConnect).LabelInfo;
            }
            else if (scaleConnect.GetKind() == (int)Session.SERIAL)
            {
                recvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                nowBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;

                labelInfo = ((Serial.Port)scaleConnect).LabelInfo;
            }

            // length keeps the section as it was on entry, so a section change made by
            // ParseBlockData can be detected afterwards.
            length = labelInfo.nSendSection;
            int strindex = 0, nLabelSize = 0, nRecvNo = 0, nRecvSize = 0;

            // A small state machine walks the reply from left to right. Steps 0 to 3 find the F,
            // comma, L and colon delimiters. Steps 4 and 5 read the N= and D= fields, and step 6
            // stores the data chunk. Each step searches from the position the last one found.
            bool findComplete = false;
            int findFirst = 0, findSecond = 0;

            int addrIndex = 0;

            #region while
            while (!findComplete)
            {
                switch (findFirst)
                {
                    case 0x00:
                        // A reply starting with R is treated as complete. The -99 marker is turned
                        // into RECEIVE and SUCCESS after the loop.
                        if (nowBuffer[addrIndex] == (int)SPECIAL_CODE.R) // Read
                        {
                            nCommState = -99;
                            findComplete = true;
                        }
                        else if (nowBuffer[addrIndex] == (int)SPECIAL_CODE.W) // Write
                        {
                            // A reply starting with W is parsed. Any other first byte fails the
                            // upload step.
                            findSecond = IndexOfBytes(nowBuffer, (byte)SPECIAL_CODE.F, addrIndex);
                            if (findSecond > (-1))
                            {
                                addrIndex = findSecond;
                                findFirst++;
                            }
                            else
                            {
                                nCommState = (int)COMM_ERROR.SEND_FIAL;
                                findComplete = true;
                            }
                        }
                        else
                        {
                            nCommState = (int)COMM_ERROR.SEND_FIAL;
                            findComplete = true;
                        }
                        break;
                    case 0x01:
                        // The text between F and the comma is parsed as hex, which throws if it is
                        // not hex.
                        findSecond = IndexOfBytes(nowBuffer, (byte)SPECIAL_CODE.COMMA, addrIndex);
                        if (findSecond > (-1))
                        {
                            addrIndex++;
                            strindex = findSecond - addrIndex;
                            Convert.ToInt32(Language.GetStringOfBuffer(nowBuffer, 0, addrIndex, strindex), 16);

                            addrIndex = findSecond;
                            findFirst++;
                        }
                        else
                        {
                            nCommState = (int)COMM_ERROR.SEND_FIAL;
                            findComplete = true;
                        }
                        break;
                    case 0x02:
                        // Only the position of L matters. The length digits after it are read in
                        // the next step.
                        findSecond = IndexOfBytes(nowBuffer, (byte)SPECIAL_CODE.L, addrIndex);
                        if (findSecond > (-1))
                        {
                            addrIndex++;
                            strindex = findSecond - addrIndex;
                            addrIndex = findSecond;
                            findFirst++;
                        }
                        else
                        {
                            nCommState = (int)COMM_ERROR.SEND_FIAL;
                            findComplete = true;
                        }
                        break;
                    case 0x03:
                        findSecond = IndexOfBytes(nowBuffer, (byte)SPECIAL_CODE.COLON, addrIndex);
                        if (findSecond > (-1))
                        {
                            addrIndex++;
                            strindex = findSecond - addrIndex;
                            // The hex between L and the colon is the payload length. Example:
                            // "L01A:" gives 26 bytes.
                            nLabelSize = Convert.ToInt32(Language.GetStringOfBuffer(nowBuffer, 0, addrIndex, strindex), 16);
                            // Header and bitmap info replies carry their whole payload right after
                            // the colon, so parsing stops here. Data replies go on to read N= and
                            // D=.
                            if (labelInfo.nSendSection == (int)SEND_SECTION.LABEL_HEADER || labelInfo.nSendSection == (int)SEND_SECTION.BITMAP_INFO_FIRST)
                            {
                                nCommState = (int)COMM_STATE.RECEIVE;
                                findComplete = true;
                            }
                            else
                            {
                                findFirst++;
                            }
                        }
                        else
                        {
                            nCommState = (int)COMM_ERROR.SEND_FIAL;
                            findComplete = true;
                        }
                        break;
                    case 0x04:
                        // The search for "N=" starts at the colon found above. The dot is then
                        // searched from there, which is only checked for presence.
                        addrIndex = IndexOfBytes(nowBuffer, new byte[] { (byte)SPECIAL_CODE.N, (byte)SPECIAL_CODE.EQUAL }, findSecond);		// '='
                        findSecond = IndexOfBytes(nowBuffer, (byte)SPECIAL_CODE.DOT, addrIndex);
                        if (addrIndex > (-1) && findSecond > (-1))
                        {
                            // The 4 hex digits after "N=" give the chunk number. Example: "N=00FF"
                            // gives 255, which marks the final chunk below.
                            addrIndex += 2;
                            nRecvNo = Convert.ToUInt16(Language.GetStringOfBuffer(nowBuffer, 0, addrIndex, 4), 16);
                            findFirst++;
                        }
                        else
                        {
                            nCommState = (int)COMM_ERROR.SEND_FIAL;
                            findComplete = true;
                        }
                        break;
                    case 0x05:
                        // The search for "D=" starts at the dot found in the step before.
                        addrIndex = IndexOfBytes(nowBuffer, new byte[] { (byte)SPECIAL_CODE.D, (byte)SPECIAL_CODE.EQUAL }, findSecond);
                        if (addrIndex > (-1) && findSecond > (-1))
                        {
                            addrIndex += 2;
                            nRecvSize = Convert.ToUInt16(Language.GetStringOfBuffer(nowBuffer, 0, addrIndex, 4), 16);
                            // After the 4 length digits, 5 more positions skip those digits plus
                            // one delimiter to reach the first data byte. Example: "D=0200:" gives
                            // 512, and addrIndex then points just past the colon.
                            addrIndex += 5;
                            findFirst++;
                        }
                        else
                        {
                            nCommState = (int)COMM_ERROR.SEND_FIAL;
                            findComplete = true;
                        }
                        break;
                    case 0x06:
                        #region Backup DataBuffer
                        // The chunk must fit inside the receive buffer, and the back buffer must
                        // have room at RecvDataSize. Otherwise the step fails without copying
                        // anything.
                        bool blockFits = nRecvSize >= 0 && addrIndex >= 0 && addrIndex + nRecvSize <= nowBuffer.Length;
                        if (scaleConnect.GetKind() == (int)Session.ETHERNET)
                        {
                            // The 10240-byte back buffer is made on first use and kept on the
                            // connection across chunks. With 10000 bytes already stored, a
                            // 512-byte chunk would need 10512 and is refused.
                            if (((Ethernet.Client)scaleConnect).m_arrBackBuffer == null)
                            {
                                ((Ethernet.Client)scaleConnect).m_arrBackBuffer = new byte[10240];
                            }
                            if (blockFits && ((Ethernet.Client)scaleConnect).RecvDataSize >= 0
                                && ((Ethernet.Client)scaleConnect).RecvDataSize + nRecvSize <= ((Ethernet.Client)scaleConnect).m_arrBackBuffer.Length)
                            {
                                Buffer.BlockCopy(nowBuffer, addrIndex, ((Ethernet.Client)scaleConnect).m_arrBackBuffer, ((Ethernet.Client)scaleConnect).RecvDataSize, nRecvSize);
                                ((Ethernet.Client)scaleConnect).RecvDataSize += nRecvSize;
                            }
                            else
                            {
                                blockFits = false;
                            }
                        }
                        else if (scaleConnect.GetKind() == (int)Session.SERIAL)
                        {
                            if (((Serial.Port)scaleConnect).m_arrBackBuffer == null)
                            {
                                ((Serial.Port)scaleConnect).m_arrBackBuffer = new byte[10240];
                            }
                            if (blockFits && ((Serial.Port)scaleConnect).RecvDataSize >= 0
                                && ((Serial.Port)scaleConnect).RecvDataSize + nRecvSize <= ((Serial.Port)scaleConnect).m_arrBackBuffer.Length)
                            {
                                Buffer.BlockCopy(nowBuffer, addrIndex, ((Serial.Port)scaleConnect).m_arrBackBuffer, ((Serial.Port)scaleConnect).RecvDataSize, nRecvSize);
                                ((Serial.Port)scaleConnect).RecvDataSize += nRecvSize;
                            }
                            else
                            {
                                blockFits = false;
                            }
                        }
                        #endregion Backup DataBuffer

                        // A chunk that does not fit ends parsing with SEND_FIAL. The break leaves
                        // only the switch, and the loop ends because findComplete is set.
                        if (!blockFits)
                        {
                            nCommState = (int)COMM_ERROR.SEND_FIAL;
                            findComplete = true;
                            break;
                        }

                        addrIndex += nRecvSize;

                        nCommState = (int)COMM_STATE.RECEIVE;
                        findComplete = true;

                        break;
                }
            }
            #endregion while

            // Only a reply that parsed completely is decoded. Everything else goes to the failure
            // branch at the end.
            if (nCommState == (int)COMM_STATE.RECEIVE)
            {
                if (labelInfo.nSendSection == (int)SEND_SECTION.LABEL_DATA || labelInfo.nSendSection == (int)SEND_SECTION.BITMAP_INFO_SECOND)
                {
                    // The data stream ends at chunk number 255 or a chunk shorter than 512 bytes.
                    // Example: form data sent as 512, 512 and 276 bytes ends on the third reply,
                    // and the joined 1300 bytes go to ParseBlockData.
                    if (nRecvNo == 255 || nRecvSize < 512)
                    {
                        #region Check Flag
                        if (scaleConnect.GetKind() == (int)Session.ETHERNET)
                        {
                            blockData = new byte[((Ethernet.Client)scaleConnect).RecvDataSize];
                            Buffer.BlockCopy(((Ethernet.Client)scaleConnect).m_arrBackBuffer, 0, blockData, 0, ((Ethernet.Client)scaleConnect).RecvDataSize);
                        }
                        else if (scaleConnect.GetKind() == (int)Session.SERIAL)
                        {
                            blockData = new byte[((Serial.Port)scaleConnect).RecvDataSize];
                            Buffer.BlockCopy(((Serial.Port)scaleConnect).m_arrBackBuffer, 0, blockData, 0, ((Serial.Port)scaleConnect).RecvDataSize);
                        }

                        nResult = ParseBlockData(ref labelInfo, blockData);
                        #endregion Check Flag
                    }
                    else
                    {
                        // A full 512-byte chunk asks for the next one. The raised count becomes
                        // the chunk number in Make4Upload's next request.
                        labelInfo.nSentCountInSection++;
                        nResult = (int)RESULT.CONTINUE;
                    }
                }
                else
                {
                    // findSecond still holds the colon position, so the payload is the nLabelSize
                    // bytes right after it.
                    blockData = new byte[nLabelSize];
                    Buffer.BlockCopy(nowBuffer, findSecond + 1, blockData, 0, nLabelSize);

                    nResult = ParseBlockData(ref labelInfo, blockData);
                }

                // When decoding moved on to a new image or to PRINT, the back buffer is cleared
                // and RecvDataSize reset. The next data stream then starts at offset 0. Form data
                // that ends with no bitmaps keeps the LABEL_DATA section, so nothing is cleared
                // then.
                if (labelInfo.nSendSection != length)
                {
                    if (labelInfo.nSendSection == (int)SEND_SECTION.BITMAP_INFO_FIRST
                        || labelInfo.nSendSection == (int)SEND_SECTION.PRINT)
                    {
                        if (scaleConnect.GetKind() == (int)Session.ETHERNET)
                        {
                            Array.Clear(((Ethernet.Client)scaleConnect).m_arrBackBuffer, 0, ((Ethernet.Client)scaleConnect).m_arrBackBuffer.Length);

                            ((Ethernet.Client)scaleConnect).RecvDataSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)Session.SERIAL)
                        {
                            Array.Clear(((Serial.Port)scaleConnect).m_arrBackBuffer, 0, ((Serial.Port)scaleConnect).m_arrBackBuffer.Length);
                            ((Serial.Port)scaleConnect).RecvDataSize = 0;
                        }
                    }
                }

                // SUCCESS means every section has been decoded, so the label file is written.
                // CONTINUE asks for the next request. Any other result leaves the state at
                // RECEIVE.
                switch (nResult)
                {
                    case (int)RESULT.SUCCESS:
                        if (MakeLabelFile(nLanguage, ref labelInfo) == (int)RESULT.SUCCESS)
                        {
                            _labelInfo = labelInfo;

                            nCommState = (int)COMM_STATE.RECEIVE;
                        }
                        else
                        {
                            // If the file cannot be written, the state is set to 0 and the empty
                            // object is returned.
                            nCommState = 0;
                        }
                        break;
                    case (int)RESULT.CONTINUE:
                        nCommState = (int)COMM_STATE.SEND;
                        break;
                }
            }
            else
            {
                // The -99 marker from a reply starting with R counts as a finished exchange. Any
                // other parse failure keeps its error state and returns FAIL.
                if (nCommState == -99)
                {
                    nCommState = (int)COMM_STATE.RECEIVE;
                    nResult = (int)RESULT.SUCCESS;
                }
                else
                    nResult = (int)RESULT.FAIL;
            }

            return _labelInfo;
        }
        #endregion Interprete

        //----------------------------------------------------------------
        // Subroutine
        //----------------------------------------------------------------
        #region Subroutine
        private int IndexOfBytes(byte[] bArrData, byte bValue, int nStartIndex)
        {
            // Linear scan from nStartIndex for one byte. It returns -1 for null or empty data, a
            // start at or past the end, or no match.
            if (bArrData != null && bArrData.Length > 0 && nStartIndex < bArrData.Length)
            {
                for (int i = nStartIndex; i < bArrData.Length; i++)
                {
                    if (bArrData[i] == bValue)
                    {
                        return i;
                    }
                }
            }
            return (-1);
        }
        private int IndexOfBytes(byte[] bArrData, byte[] bArrValue, int nStartIndex)
        {
            // The start may equal the length, and then the loop does not run and -1 is returned.
            // The last possible start is Length minus the pattern length, so the inner compare
            // never reads past the end.
            if (bArrData != null && bArrValue != null && bArrData.Length > 0 && bArrValue.Length > 0
                && bArrData.Length >= bArrValue.Length && 0 <= nStartIndex && nStartIndex <= bArrData.Length)
            {
                // (bArrData에서 bArrValue의 길이를 뺀 것이) 마지막 검색 인덱스
                int lastFindIndex = bArrData.Length - bArrValue.Length;
                bool findComplete = false;

                // Example: 10 data bytes and a 2-byte pattern give lastFindIndex 8, so a match
                // ending at the last byte is still found.
                for (int i = nStartIndex; i <= lastFindIndex; i++)
                {
                    // Value의 첫번째 바이트와 같은 부분에 대한 전수조사
                    if (bArrData[i] == bArrValue[0])
                    {
                        findComplete = true;
                        for (int j = 1; j < bArrValue.Length; j++)
                        {
                            if (bArrData[i + j] != bArrValue[j])
                            {
                                findComplete = false;
                                break;
                            }
                        }
                        if (findComplete) // Value와 완전히 같은 배열이 넘어왔으면
                        {
                            return i;
                        }
                    }
                }
            }
            return (-1);
        }

        private int SetLabelInfo(string strPath, ref Label_info labelInfo, int nLanguage)
        {
            int i;

            // Reads the fixed 128-byte header at the start of a label file. MakeLabelFile writes
            // the same layout, so files it produces can be downloaded again.
            byte[] btArrLabelHeader = new byte[128];
            byte[] btFormData = new byte[1024];
            byte[] arrFormNumber = new byte[2];
            byte[] arrLabelWidth = new byte[2];
            byte[] arrLabelHeight = new byte[2];
            byte[] arrFormSize = new byte[4];
            byte[] arrLabelName = new byte[16];
            byte[] arrTime = new byte[10];
            // Up to five bitmap slots are read, because the header has room for exactly five
            // 14-byte records.
            byte[][] arrImageAddr = new byte[5][];
            byte[][] arrImageSize = new byte[5][];
            byte[][] arrImageID = new byte[5][];
            byte[][] arrImageWidth = new byte[5][];
            byte[][] arrImageHeight = new byte[5][];
            int[] nImageAddr = new int[5];
            int[] nImageSize = new int[5];
            int nBitmapCount = 0;

            for (i = 0; i < 5; i++)
            {
                arrImageAddr[i] = new byte[4];
                arrImageSize[i] = new byte[4];
                arrImageID[i] = new byte[4];
                arrImageWidth[i] = new byte[2];
                arrImageHeight[i] = new byte[2];
            }

            // check length
            if (!String.IsNullOrEmpty(strPath))
            {
                FileInfo fInfo = new FileInfo(strPath);
                if (!fInfo.Exists) return (int)RESULT.INEFFCTIVE_PARAMETER;
            }

            using (FileStream fsReader = File.OpenRead(strPath))
            {
                // A file shorter than 128 bytes is read as far as it goes. The rest of the header
                // stays zero.
                if (fsReader.Read(btArrLabelHeader, 0, 128) > 0)
                {
                    //
                    // Format header
                    //
                    Array.Copy(btArrLabelHeader, 26, arrFormNumber, 0, 2);
                    // Header fields are read with BitConverter, so they use the host's byte order.
                    // Offsets: 26 form number, 28 width, 30 height, 32 name (16 bytes), 48 form
                    // size (4 bytes).
                    labelInfo.nFormNumber = (BitConverter.ToInt16(arrFormNumber, 0));

                    Array.Copy(btArrLabelHeader, 28, arrLabelWidth, 0, 2);
                    labelInfo.nLabelWidth = BitConverter.ToInt16(arrLabelWidth, 0);

                    Array.Copy(btArrLabelHeader, 30, arrLabelHeight, 0, 2);
                    labelInfo.nLabelHeight = BitConverter.ToInt16(arrLabelHeight, 0);

                    Array.Copy(btArrLabelHeader, 32, arrLabelName, 0, 16);
                    labelInfo.strFormName = Language.GetStringOfBuffer(arrLabelName, nLanguage);
                    // The name is cut at the first NUL found after position 0, so padding bytes
                    // are dropped.
                    int nullIndex = labelInfo.strFormName.IndexOf('\0');
                    if (nullIndex > 0)
                    {
                        labelInfo.strFormName = labelInfo.strFormName.Substring(0, nullIndex);
                    }

                    Array.Copy(btArrLabelHeader, 48, arrFormSize, 0, 4);
                    labelInfo.nFormSize = BitConverter.ToInt32(arrFormSize, 0);
                    //
                    // Bitmap info
                    //
                    for (i = 0; i < 5; i++)
                    {
                        // Bitmap record i starts at 58 + i*14: 4-byte address, 4-byte size, 2-byte
                        // ID, 2-byte width, 2-byte height. Record 4 ends at 58 + 70 = 128.
                        Array.Copy(btArrLabelHeader, 58 + i * 14, arrImageAddr[i], 0, 4);
                        nImageAddr[i] = (BitConverter.ToInt32(arrImageAddr[i], 0));

                        Array.Copy(btArrLabelHeader, 58 + i * 14 + 4, arrImageSize[i], 0, 4);
                        nImageSize[i] = BitConverter.ToInt32(arrImageSize[i], 0);

                        Array.Copy(btArrLabelHeader, 58 + i * 14 + 8, arrImageID[i], 0, 2);

                        Array.Copy(btArrLabelHeader, 58 + i * 14 + 10, arrImageWidth[i], 0, 2);
                        Array.Copy(btArrLabelHeader, 58 + i * 14 + 12, arrImageHeight[i], 0, 2);

                        // Only slots with a size above zero are counted.
                        if (nImageSize[i] > 0) nBitmapCount++;
                    }
                    if (nBitmapCount > 0)
                    {
                        labelInfo.arrBitmapInfo = new Bitmap_info[nBitmapCount];
                        // The first nBitmapCount slots are copied in order, not the slots whose
                        // size was nonzero. If sizes are [x, 0, y, 0, 0], the count is 2 and slots
                        // 0 and 1 are kept.
                        for (i = 0; i < nBitmapCount; i++)
                        {
                            labelInfo.arrBitmapInfo[i] = new Bitmap_info();

                            labelInfo.arrBitmapInfo[i].nImageAddr = BitConverter.ToInt32(arrImageAddr[i], 0);
                            labelInfo.arrBitmapInfo[i].nImageSize = BitConverter.ToInt32(arrImageSize[i], 0);
                            labelInfo.arrBitmapInfo[i].nImageID = BitConverter.ToInt16(arrImageID[i], 0);
                            labelInfo.arrBitmapInfo[i].nImageWidth = BitConverter.ToInt16(arrImageWidth[i], 0);
                            labelInfo.arrBitmapInfo[i].nImageHeight = BitConverter.ToInt16(arrImageHeight[i], 0);
                        }
                    }
                }
            }

            return (int)RESULT.SUCCESS;
        }

        public int ParseBlockData(ref Label_info curLabel, byte[] btRecvBuffer)
        {
            // Decodes one finished reply block for the current section and moves the section on.
            // It returns CONTINUE when more requests are needed and SUCCESS when the label is
            // complete.
            int nResult = (int)RESULT.FAIL;
            int i = 0;
            int nActionSize = 0;
            int nHeaderInfoSize = 0;

            byte[] arTempImageID = new byte[5];
            int arTempImageIDLength = 0;

            switch (curLabel.nSendSection)
            {
                case (int)SEND_SECTION.LABEL_HEADER:
                    // Get headerinfo
                    nActionSize = 36;
                    // In the header block, the form number, width and height are at 36, 38 and 40,
                    // the 16-byte name at 42, and the form size at 58. The size is read as 2
                    // bytes, while the file header stores it in 4.
                    curLabel.nFormNumber = BitConverter.ToInt16(btRecvBuffer, nActionSize);
                    nActionSize += 2;
                    curLabel.nLabelWidth = BitConverter.ToInt16(btRecvBuffer, nActionSize);
                    nActionSize += 2;
                    curLabel.nLabelHeight = BitConverter.ToInt16(btRecvBuffer, nActionSize);
                    nActionSize += 2;

                    nHeaderInfoSize = 16;
                    byte[] sbyteNameLabel = new byte[nHeaderInfoSize];
                    Buffer.BlockCopy(btRecvBuffer, nActionSize, sbyteNameLabel, 0, nHeaderInfoSize);
                    curLabel.strFormName = Language.GetStringOfBuffer(sbyteNameLabel);
                    curLabel.strFormName = curLabel.strFormName.Replace("\0", "");
                    nActionSize += nHeaderInfoSize; // modelinfo
                    curLabel.nFormSize = BitConverter.ToInt16(btRecvBuffer, nActionSize);

                    nActionSize += 2; // unnecessary info

                    // After the header, data chunks are requested next.
                    curLabel.nSendSection = (int)SEND_SECTION.LABEL_DATA;
                    nResult = (int)RESULT.CONTINUE;

                    break;
                case (int)SEND_SECTION.LABEL_DATA:
                    // Form data goes into a 4096-byte buffer made on first use. A block longer
                    // than that makes BlockCopy throw.
                    if (curLabel.arrFormData == null) curLabel.arrFormData = new byte[4096];
                    Buffer.BlockCopy(btRecvBuffer, 0, curLabel.arrFormData, 0, btRecvBuffer.Length);

                    #region Bitmap ID
                    // Each "," followed by "{" in the form data marks a bitmap, and the raw byte
                    // after the brace is kept as its ID. Example: ",{3" stores 0x33, the character
                    // code, not the digit 3. There is room for five such IDs.
                    for (i = 0; i < btRecvBuffer.Length; i++)
                    {
                        if (btRecvBuffer[i] == (int)SPECIAL_CODE.COMMA && btRecvBuffer[i + 1] == '{')
                        {
                            arTempImageID[arTempImageIDLength] = btRecvBuffer[i + 2];
                            arTempImageIDLength++;
                        }
                    }

                    // If bitmaps are referenced, their info is requested next, starting with the
                    // first. Otherwise the label is complete and the section stays LABEL_DATA.
                    if (arTempImageIDLength > 0)
                    {
                        curLabel.arrBitmapInfo = new Bitmap_info[arTempImageIDLength];
                        curLabel.nSendSection = (int)SEND_SECTION.BITMAP_INFO_FIRST;
                        curLabel.nSentCountInSection = 0;

                        for (i = 0; i < arTempImageIDLength; i++)
                        {
                            curLabel.arrBitmapInfo[i] = new Bitmap_info();
                            curLabel.arrBitmapInfo[i].nImageID = arTempImageID[i];
                        }

                        nResult = (int)RESULT.CONTINUE;
                    }
                    else
                    {
                        nResult = (int)RESULT.SUCCESS;
                    }
                    #endregion Bitmap ID

                    break;
                case (int)SEND_SECTION.BITMAP_INFO_FIRST:
                    // The info reply uses the same offsets as the header, 36, 38 and 40, and its
                    // ID replaces the one taken from the form data.
                    nActionSize = 36;

                    curLabel.arrBitmapInfo[curLabel.nSentImageNum].nImageID = BitConverter.ToInt16(btRecvBuffer, nActionSize);
                    nActionSize += 2;
                    curLabel.arrBitmapInfo[curLabel.nSentImageNum].nImageWidth = BitConverter.ToInt16(btRecvBuffer, nActionSize);
                    nActionSize += 2;
                    curLabel.arrBitmapInfo[curLabel.nSentImageNum].nImageHeight = BitConverter.ToInt16(btRecvBuffer, nActionSize);
                    nActionSize += 2;
                    // data section info (second)
                    curLabel.nSendSection = (int)SEND_SECTION.BITMAP_INFO_SECOND;

                    nResult = (int)RESULT.CONTINUE;

                    break;
                case (int)SEND_SECTION.BITMAP_INFO_SECOND:
                    // The joined data blocks become this image's bytes, and its size is their
                    // length.
                    curLabel.arrBitmapInfo[curLabel.nSentImageNum].arrImageData = new byte[btRecvBuffer.Length];
                    Buffer.BlockCopy(btRecvBuffer, 0, curLabel.arrBitmapInfo[curLabel.nSentImageNum].arrImageData, 0, btRecvBuffer.Length);
                    curLabel.arrBitmapInfo[curLabel.nSentImageNum].nImageSize = btRecvBuffer.Length;

                    if (curLabel.nSentImageNum == 0)
                    {
                        // The first image is placed at 4224, which is the 128-byte header
                        // MakeLabelFile writes plus the 4096-byte form buffer allocated above.
                        // Later images follow one another: a first image of 2000 bytes puts the
                        // second at 6224.
                        curLabel.arrBitmapInfo[curLabel.nSentImageNum].nImageAddr = 4224;
                    }
                    else
                    {
                        curLabel.arrBitmapInfo[curLabel.nSentImageNum].nImageAddr = curLabel.arrBitmapInfo[curLabel.nSentImageNum - 1].nImageAddr + curLabel.arrBitmapInfo[curLabel.nSentImageNum - 1].nImageSize;
                    }

                    // The image index moves on here. After the last image, PRINT is set and
                    // SUCCESS triggers the file write.
                    curLabel.nSentImageNum++;
                    if (curLabel.arrBitmapInfo.Length > curLabel.nSentImageNum)
                    {
                        curLabel.nSendSection = (int)SEND_SECTION.BITMAP_INFO_FIRST;
                        curLabel.nSentCountInSection = 0;

                        nResult = (int)RESULT.CONTINUE;
                    }
                    else
                    {
                        curLabel.nSendSection = (int)SEND_SECTION.PRINT;
                        nResult = (int)RESULT.SUCCESS;
                    }

                    break;
            }

            return nResult;
        }

        public int MakeLabelFile(int nLanguage, ref Label_info curLabel)
        {
            // Writes a 128-byte header laid out as SetLabelInfo reads it, then the form data
            // buffer, then each image's bytes in order, to curLabel.strName.
            int i = 0;
            int nActionSize = 0;

            byte[] writeData;
            // The array is larger than the header, but only the first nActionSize bytes (128) are
            // written.
            byte[] arrLabel = new byte[8192 + 32]; // temp storage
            // Any existing file with that name is deleted first, so the output replaces it.
            if (File.Exists(curLabel.strName)) File.Delete(curLabel.strName);

            // unnecessary info
            string strHeaderInfo = ".lblheader.";
            // Only the first 6 bytes of this text go into the header, at offsets 0 to 5, followed
            // by the bytes 1 and 2 at 6 and 7.
            writeData = Encoding.ASCII.GetBytes(strHeaderInfo);
            Array.Copy(writeData, 0, arrLabel, nActionSize, 6);
            nActionSize += 6;
            arrLabel[nActionSize++] = 1;
            arrLabel[nActionSize++] = 2;
            strHeaderInfo = "ZALDETOR";
            writeData = Encoding.ASCII.GetBytes(strHeaderInfo);
            Array.Copy(writeData, 0, arrLabel, nActionSize, writeData.Length);
            // The ASCII tag gets a 10-byte field at offset 8 and is padded with zeros, so the next
            // fixed bytes land at 18.
            nActionSize += 10;

            arrLabel[nActionSize++] = 3;
            arrLabel[nActionSize++] = 1;
            // Bytes 20 and 21 stay zero, and the 3-letter tag fills a 4-byte field at 22, so the
            // form number lands at offset 26 as SetLabelInfo expects.
            nActionSize += 2;
            strHeaderInfo = "PTO";
            writeData = Encoding.ASCII.GetBytes(strHeaderInfo);
            Array.Copy(writeData, 0, arrLabel, nActionSize, writeData.Length);
            nActionSize += 4;

            // form header size
            Array.Copy(BitConverter.GetBytes((UInt16)curLabel.nFormNumber), 0, arrLabel, nActionSize, 2);
            nActionSize += 2;
            Array.Copy(BitConverter.GetBytes((UInt16)curLabel.nLabelWidth), 0, arrLabel, nActionSize, 2);
            nActionSize += 2;
            Array.Copy(BitConverter.GetBytes((UInt16)curLabel.nLabelHeight), 0, arrLabel, nActionSize, 2);
            nActionSize += 2;

            // nLanguage is used as a code page here. A name longer than 16 encoded bytes is cut to
            // 16, and a shorter one is padded with zeros.
            writeData = Encoding.GetEncoding(nLanguage).GetBytes(curLabel.strFormName);
            if (writeData.Length <= 16)
            {
                Array.Copy(writeData, 0, arrLabel, nActionSize, writeData.Length);
            }
            else
            {
                Array.Copy(writeData, 0, arrLabel, nActionSize, 16);
            }

            // The form size is written as 4 bytes at 48, followed by 6 zero bytes (52 to 57), so
            // the bitmap table starts at 58.
            nActionSize += 16;
            Array.Copy(BitConverter.GetBytes(curLabel.nFormSize), 0, arrLabel, nActionSize, 4);
            nActionSize += 4;

            nActionSize += 4;
            nActionSize += 2;

            if (curLabel.arrBitmapInfo != null)
            {
                for (i = 0; i < curLabel.arrBitmapInfo.Length; i++)
                {
                    Array.Copy(BitConverter.GetBytes(curLabel.arrBitmapInfo[i].nImageAddr), 0, arrLabel, nActionSize, 4);
                    nActionSize += 4;
                    Array.Copy(BitConverter.GetBytes(curLabel.arrBitmapInfo[i].nImageSize), 0, arrLabel, nActionSize, 4);
                    nActionSize += 4;
                    Array.Copy(BitConverter.GetBytes((UInt16)curLabel.arrBitmapInfo[i].nImageID), 0, arrLabel, nActionSize, 2);
                    nActionSize += 2;
                    Array.Copy(BitConverter.GetBytes((UInt16)curLabel.arrBitmapInfo[i].nImageWidth), 0, arrLabel, nActionSize, 2);
                    nActionSize += 2;
                    Array.Copy(BitConverter.GetBytes((UInt16)curLabel.arrBitmapInfo[i].nImageHeight), 0, arrLabel, nActionSize, 2);
                    nActionSize += 2;
                }

                // Unused slots are skipped as zeros, so the table always takes 70 bytes. Example:
                // 2 images write 28 bytes and skip 42.
                nActionSize += 14 * (5 - curLabel.arrBitmapInfo.Length);
            }
            else
            {
                nActionSize += 70;
            }

            // The whole file is built in memory and written in one File.WriteAllBytes call.
            using (MemoryStream fsWrite = new MemoryStream())
            {
                fsWrite.Write(arrLabel, 0, nActionSize);
                Array.Clear(arrLabel, 0, arrLabel.Length);
                nActionSize = 0;
                // The whole form buffer is written, including the zero padding past the received
                // bytes. This keeps the first image at offset 4224, as ParseBlockData assumed.
                fsWrite.Write(curLabel.arrFormData, 0, curLabel.arrFormData.Length);

                if (curLabel.arrBitmapInfo != null)
                {
                    for (i = 0; i < curLabel.arrBitmapInfo.Length; i++)
                    {
                        fsWrite.Write(curLabel.arrBitmapInfo[i].arrImageData, 0, curLabel.arrBitmapInfo[i].arrImageData.Length);
                    }
                }

                File.WriteAllBytes(curLabel.strName, fsWrite.ToArray());
            }

            return (int)RESULT.SUCCESS;
        }
        #endregion Subroutine

        #region User Func
        private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // 8 is returned when nothing is decided yet, for example when the packet is not
            // complete. Callers treat every value except SUCCESS as not ready.
            int nResult = 8;
            int recvCurSize = 0;
            int recvExpectSize = 0;
            int workType = 0;

            byte[] recvBuffer = null;

            if (scaleConnect.GetKind() == (int)Session.ETHERNET)
            {
                recvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
                recvExpectSize = ((Ethernet.Client)scaleConnect).m_nRecvExpectSize;
                workType = ((Ethernet.Client)scaleConnect).WorkType;
                recvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;

                // Later fragments are appended after the bytes already received. The first
                // fragment clears byte 0 and is copied to the start. A zero-length fragment
                // returns 8 and changes nothing.
                if (recvCurSize > 0 && nRecvSize > 0)
                {
                    Buffer.BlockCopy(btRecvBuffer, 0, recvBuffer, recvCurSize, nRecvSize);
                    recvCurSize += nRecvSize;
                }
                else if (nRecvSize > 0)
                {
                    Buffer.SetByte(recvBuffer, 0, 0x00);
                    Buffer.BlockCopy(btRecvBuffer, 0, recvBuffer, 0, nRecvSize);
                    recvCurSize = nRecvSize;
                }
                else
                {
                    return nResult;
                }

                ((Ethernet.Client)scaleConnect).m_nRecvCurSize = recvCurSize;
            }
            else if (scaleConnect.GetKind() == (int)Session.SERIAL)
            {
                recvCurSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
                recvExpectSize = ((Serial.Port)scaleConnect).m_nRecvExpectSize;
                workType = ((Serial.Port)scaleConnect).WorkType;
                recvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;

                if (recvCurSize > 0 && nRecvSize > 0)
                {
                    Buffer.BlockCopy(btRecvBuffer, 0, recvBuffer, recvCurSize, nRecvSize);
                    recvCurSize += nRecvSize;
                }
                else if (nRecvSize > 0)
                {
                    Buffer.SetByte(recvBuffer, 0, 0x00);
                    Buffer.BlockCopy(btRecvBuffer, 0, recvBuffer, 0, nRecvSize);
                    recvCurSize = nRecvSize;
                }
                else
                {
                    return nResult;
                }

                ((Serial.Port)scaleConnect).m_nRecvCurSize = recvCurSize;
            }

            // Upload replies must start with R, C or W. Any other first byte empties the buffer
            // and returns FAIL.
            if (workType == (int)WORK.UPLOAD || workType == (int)WORK.UPLOADONE || workType == (int)WORK.UPLOADWITHOUTDELETE)
            {
                switch (recvBuffer[0])
                {
                    case (int)SPECIAL_CODE.R:
                    case (int)SPECIAL_CODE.C:
                    case (int)SPECIAL_CODE.W:
                        // A reply starting with R is complete once 8 bytes have arrived.
                        if (recvBuffer[0] == (int)SPECIAL_CODE.R) recvExpectSize = 8;
                        // For other replies, once at least 19 bytes are in, 4 hex characters at
                        // offset 14 give the body length, and 20 is added for the framing.
                        // Example: "0200" means 512 + 20 = 532 bytes. This is worked out only once
                        // and kept on the connection for later fragments.
                        if ((recvExpectSize == 0) && (recvCurSize >= 19))
                        {
                            recvExpectSize = Convert.ToInt32(Language.GetStringOfBuffer(recvBuffer, 0, 14, 4), 16);
                            recvExpectSize += 20;
                            if (scaleConnect.GetKind() == (int)Session.ETHERNET)
                            {
                                ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = recvExpectSize;
                            }
                            else if (scaleConnect.GetKind() == (int)Session.SERIAL)
                            {
                                ((Serial.Port)scaleConnect).m_nRecvExpectSize = recvExpectSize;
                            }
                        }
                        // The packet counts as complete only after the expected size is known and
                        // that many bytes are in.
                        if ((recvCurSize >= recvExpectSize) && (recvExpectSize > 0))
                        {
                            nResult = (int)RESULT.SUCCESS;
                        }
                        break;
                    default:
                        // Byte 0 is cleared and both counters reset on the connection, so the next
                        // fragment starts a new packet.
                        Buffer.SetByte(recvBuffer, 0, 0x00);

                        if (scaleConnect.GetKind() == (int)Session.ETHERNET)
                        {
                            ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                            ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == (int)Session.SERIAL)
                        {
                            ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                            ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                        }

                        return (int)RESULT.FAIL;
                }
            }
            else
            {
                // For other work types the reply must start with '^', C or R. Any other first byte
                // resets the buffer and returns FAIL.
                if ((recvCurSize > 0) && (recvBuffer[0] != '^' && recvBuffer[0] != (int)SPECIAL_CODE.C && recvBuffer[0] != (int)SPECIAL_CODE.R))
                {
                    if (scaleConnect.GetKind() == (int)Session.ETHERNET)
                    {
                        Buffer.SetByte(recvBuffer, 0, 0x00);
                        ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                        ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                    }
                    else if (scaleConnect.GetKind() == (int)Session.SERIAL)
                    {
                        Buffer.SetByte(recvBuffer, 0, 0x00);
                        ((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
                        ((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
                    }

                    return (int)RESULT.FAIL;
                }

                // A download reply counts as complete once, after its first colon, a byte turns up
                // that is not an ASCII letter or digit. Example: ":OK" followed by CR succeeds on
                // the CR. If only letters and digits have arrived so far, 8 is returned and more
                // bytes are awaited.
                for (int i = 0; i < recvCurSize; i++)
                {
                    if (recvBuffer[i] == (int)SPECIAL_CODE.COLON)
                    {
                        i++;
                        for (; i < recvCurSize; i++)
                        {
                            char c = (char)recvBuffer[i];

                            if (c >= '0' && c <= '9')
                                continue;
                            else if (c >= 'a' && c <= 'z')
                                continue;
                            else if (c >= 'A' && c <= 'Z')
                                continue;
                            else
                            {
                                nResult = (int)RESULT.SUCCESS;
                                return nResult;
                            }
                        }
                    }
                }
            }

            return nResult;
        }
        #endregion User Func
    }
}
