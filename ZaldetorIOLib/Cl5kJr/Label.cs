using System;
using System.IO;

using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

namespace Cl5kJr
{
    /// <summary>
    /// Stored label data (TYPE_STOREDATA) of the 5010: a label file (the 128-byte header Cl5k.Label reads, then the
    /// form and its bitmaps as the file holds them) written to or read from the scale in 5010 frames with command 'F':
    /// cmd(2) id(4) ',' len(2) ':' body ':' sum CR, sum = byte sum from offset 2 up to the ':' before it.
    /// Header frame: id 0, body = form number (4) + the 128 header bytes. Block k (1, 2, ...): id k, body = form
    /// number (4) + up to GaltaVia.Model.GetLabelSendSize bytes (256 for the 5010) of the file after the header; a
    /// shorter block (empty when the rest is a multiple of that size) is the last one. Read request: 'R', id 0 or k,
    /// body = form number (4). The scale acknowledges a write with 'G', answers a read with 'W', and reports an error
    /// with length 5 and its code at offset 14. The transfer state lives in the connection's LabelInfo (Scales keeps
    /// it between the frames of one transfer); its arrFormData holds the whole file.
    /// </summary>
    class Label
    {
        private const byte CMD_FORM = (byte)'F';
        private const int HEADER_SIZE = 128;

        private int UserLevel;

        public Label(int nUserLevel)
        {
            UserLevel = nUserLevel;
        }

        /// <summary>Download (1000) sends the header, then the blocks; upload (2000, 2001) asks for them in the same order.</summary>
        public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            ScaleDevice device = scaleConnect as ScaleDevice;
            if (device == null) return null;

            switch (device.WorkType)
            {
                case WORK.DOWNLOAD:
                    return Make4Download(device, (Label_info)sendData, ref nResult);
                case WORK.UPLOAD:
                case WORK.UPLOADONE:
                    return Make4Upload(device, (Label_info)sendData, ref nResult);
            }
            return null;
        }

        /// <summary>
        /// Collects the reply in the connection's receive buffer (8 until it is complete). A good reply moves the
        /// transfer on: nResult 6 and comm state SEND while frames remain, 1 and RECEIVE at the end (an upload then
        /// writes the file to strName). A bad sum gives comm state -254, an error reply the scale's code.
        /// </summary>
        public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            ScaleDevice device = scaleConnect as ScaleDevice;
            if (device == null || device.LabelInfo == null) return null;
            bool bUpload = device.WorkType == WORK.UPLOAD || device.WorkType == WORK.UPLOADONE;
            if (!bUpload && device.WorkType != WORK.DOWNLOAD) return null;

            nResult = CheckRecvPacket(device, btRecvBuffer, nRecvSize);
            if (nResult != STATE.SUCCESS) return null;

            Label_info label = device.LabelInfo;
            byte[] buffer = device.m_arrRecvBuffer;
            int nLength = BitConverter.ToUInt16(buffer, 7);
            bool bHeader = label.nSendSection == LabelSection.FORM_HEADER;
            int nBlockSize = GaltaVia.Model.GetLabelSendSize(device.ScaleInfo.GetModel());

            if (buffer[0] != (bUpload ? (byte)'W' : (byte)'G') || buffer[1] != CMD_FORM
                || (bUpload && (nLength < 4 || (bHeader && nLength != 4 + HEADER_SIZE))))
            {
                nCommState = nLength == 5 ? ScaleError(buffer[14]) : STATE.SCALE_ERR_RECEIVE;
                return label;
            }
            if (buffer[nLength + 11] != CHECKSUM.GetBccSum(buffer, 2, nLength + 9))
            {
                nCommState = STATE.SCALE_ERR_CHECKSUM;
                return label;
            }

            int nBlock;
            if (bUpload)
            {
                nBlock = nLength - 4;
                int nHave = bHeader ? 0 : label.arrFormData.Length;
                byte[] arrData = new byte[nHave + nBlock];
                if (nHave > 0) Buffer.BlockCopy(label.arrFormData, 0, arrData, 0, nHave);
                Buffer.BlockCopy(buffer, 14, arrData, nHave, nBlock);
                label.arrFormData = arrData;
                if (bHeader) ReadHeader(label);
            }
            else
            {
                nBlock = bHeader ? HEADER_SIZE : label.arrFormData.Length - HEADER_SIZE - label.nSentCountInSection * nBlockSize;
            }

            if (bHeader || nBlock >= nBlockSize)
            {
                if (!bHeader) label.nSentCountInSection++;
                label.nSendSection = LabelSection.FORM_DATA;
                nResult = STATE.SOCK_SEND_REMAIN;
                nCommState = (int)COMM_STATE.SEND;
                return label;
            }

            if (bUpload && !string.IsNullOrEmpty(label.strName)) File.WriteAllBytes(label.strName, label.arrFormData);
            nCommState = (int)COMM_STATE.RECEIVE;
            return label;
        }

        /// <summary>The first call reads the file named by strName; the header frame carries its form number.</summary>
        private byte[] Make4Download(ScaleDevice device, Label_info sendData, ref int nResult)
        {
            Label_info label = device.LabelInfo;
            int nBlockSize = GaltaVia.Model.GetLabelSendSize(device.ScaleInfo.GetModel());
            if (label == null)
            {
                if (nBlockSize < 1)
                {
                    nResult = STATE.LIB_ERR_NOTSUPPORT_IN_THISMODEL;
                    return null;
                }
                if (string.IsNullOrEmpty(sendData.strName) || !File.Exists(sendData.strName)
                    || new FileInfo(sendData.strName).Length < HEADER_SIZE)
                {
                    nResult = STATE.LIB_ERR_WRONG_PARAMETER;
                    return null;
                }
                label = NewTransfer(sendData);
                label.arrFormData = File.ReadAllBytes(sendData.strName);
                ReadHeader(label);
                device.LabelInfo = label;
            }

            byte[] packet;
            if (label.nSendSection == LabelSection.FORM_HEADER)
            {
                packet = Frame((byte)'W', 0, (uint)label.nFormNumber, label.arrFormData, 0, HEADER_SIZE);
            }
            else
            {
                int nOffset = HEADER_SIZE + label.nSentCountInSection * nBlockSize;
                packet = Frame((byte)'W', (uint)(label.nSentCountInSection + 1), (uint)label.nFormNumber,
                               label.arrFormData, nOffset, Math.Min(nBlockSize, label.arrFormData.Length - nOffset));
            }
            nResult = STATE.SUCCESS;
            return packet;
        }

        /// <summary>Asks for label nNo: its header first, then block after block.</summary>
        private byte[] Make4Upload(ScaleDevice device, Label_info sendData, ref int nResult)
        {
            Label_info label = device.LabelInfo;
            if (label == null)
            {
                if (GaltaVia.Model.GetLabelSendSize(device.ScaleInfo.GetModel()) < 1)
                {
                    nResult = STATE.LIB_ERR_NOTSUPPORT_IN_THISMODEL;
                    return null;
                }
                if (sendData.nNo < 1)
                {
                    nResult = STATE.LIB_ERR_WRONG_PARAMETER;
                    return null;
                }
                label = NewTransfer(sendData);
                device.LabelInfo = label;
            }

            uint nId = label.nSendSection == LabelSection.FORM_HEADER ? 0u : (uint)(label.nSentCountInSection + 1);
            nResult = STATE.SUCCESS;
            return Frame((byte)'R', nId, (uint)label.nNo, null, 0, 0);
        }

        private static Label_info NewTransfer(Label_info sendData)
        {
            Label_info label = new Label_info();
            label.nNo = sendData.nNo;
            label.strName = sendData.strName;
            label.SetSubData(sendData.GetSubData());
            label.nSendSection = LabelSection.FORM_HEADER;
            return label;
        }

        /// <summary>Form number, size in dots, name and form size, at the offsets of the label file header.</summary>
        private static void ReadHeader(Label_info label)
        {
            byte[] header = label.arrFormData;
            label.nFormNumber = BitConverter.ToInt16(header, 26);
            label.nLabelWidth = BitConverter.ToInt16(header, 28);
            label.nLabelHeight = BitConverter.ToInt16(header, 30);
            label.strFormName = CommonFunc.ConvertByteArrayToString(header, 32, 16);
            label.nFormSize = BitConverter.ToInt32(header, 48);
        }

        private static byte[] Frame(byte btHead, uint nId, uint nFormNo, byte[] arrData, int nOffset, int nCount)
        {
            int nLength = 4 + nCount;
            byte[] packet = new byte[nLength + 13];
            packet[0] = btHead;
            packet[1] = CMD_FORM;
            Buffer.BlockCopy(BitConverter.GetBytes(nId), 0, packet, 2, 4);
            packet[6] = (byte)',';
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)nLength), 0, packet, 7, 2);
            packet[9] = (byte)':';
            Buffer.BlockCopy(BitConverter.GetBytes(nFormNo), 0, packet, 10, 4);
            if (nCount > 0) Buffer.BlockCopy(arrData, nOffset, packet, 14, nCount);
            packet[nLength + 10] = (byte)':';
            packet[nLength + 11] = CHECKSUM.GetBccSum(packet, 2, nLength + 9);
            packet[nLength + 12] = 0x0D;
            return packet;
        }

        private static int ScaleError(byte btCode)
        {
            switch (btCode)
            {
                case 0x99: return STATE.SCALE_ERR_FULLDATA;
                case 0x95: return STATE.SCALE_ERR_UNKNOWNDATA;
                case 0xFE: return STATE.SCALE_ERR_CHECKSUM;
            }
            return btCode;
        }

        /// <summary>Adds a chunk to the receive buffer: 1 once the frame (length at 7, plus 13) is complete, 8 before, 0 on foreign bytes.</summary>
        private static int CheckRecvPacket(ScaleDevice device, byte[] btRecvBuffer, int nRecvSize)
        {
            byte[] buffer = device.m_arrRecvBuffer;
            if (btRecvBuffer == null || nRecvSize <= 0) return STATE.SOCK_NEED_MORE_PACKET;
            bool bFits = device.m_nRecvCurSize >= 0 && device.m_nRecvCurSize + nRecvSize <= buffer.Length;
            if (bFits) Buffer.BlockCopy(btRecvBuffer, 0, buffer, device.m_nRecvCurSize, nRecvSize);
            if (!bFits || (buffer[0] != 'G' && buffer[0] != 'W' && buffer[0] != 'N'))
            {
                Array.Clear(buffer, 0, buffer.Length);
                device.m_nRecvCurSize = 0;
                device.m_nRecvExpectSize = 0;
                return STATE.FAIL;
            }
            device.m_nRecvCurSize += nRecvSize;
            if (device.m_nRecvCurSize < 10) return STATE.SOCK_NEED_MORE_PACKET;
            device.m_nRecvExpectSize = BitConverter.ToUInt16(buffer, 7) + 13;
            return device.m_nRecvCurSize >= device.m_nRecvExpectSize ? STATE.SUCCESS : STATE.SOCK_NEED_MORE_PACKET;
        }
    }
}
