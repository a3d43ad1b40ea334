/*
 * Holds the part of a scale link that does not depend on the transport: which model class stands
 * behind the link, its parser family, and a queue list for outgoing data. Links derive from
 * ScaleDevice, which itself derives from GaltaViaDevice, where the work-in-progress counters,
 * backups and reply buffer live that the interpreters read and write between calls. A link
 * constructor calls GetScaleOfModel first, so ScaleInfo and ProtocolType are set before any packet
 * is built. The connection methods here are placeholders that return 0 or false; each link hides
 * them with members of its own.
 */
using System.Collections.Generic;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Model = GaltaVia.Model;

namespace Zaldetor
{
    /// <summary>
    /// Base of the scale links (Ethernet.Client): the model behind the link, its parser family and the data queued to it.
    /// </summary>
    public class ScaleDevice : GaltaViaDevice, IConnect
    {
        /// <summary>
        /// Base values; Port hides Code and Name with its own, and Port.GetKind returns 2, the same
        /// as KIND_PORT.
        /// </summary>
        public const int Code = 0;
        public const string Name = "DEVICE";
        public const int KIND_CLIENT = 1;
        public const int KIND_PORT = 2;

        public enum CONNECT
        {
            ETHERNET = 1,
            COMM = 2,
        }

        public PROTOCOL_TYPE ProtocolType { get; set; }

        /// <summary>
        /// Not created here; Port's constructor assigns an empty list, so on a bare ScaleDevice it
        /// is null.
        /// </summary>
        public List<IData> arrTransData;

        /// <summary>
        /// Virtual, unlike the methods below, so a call through a ScaleDevice reference reaches the
        /// link's override.
        /// </summary>
        public virtual int SendData(IData iData)
        {
            return 0;
        }

        // The links (Ethernet.Client, Serial.Port) hide these with their own.
        public int GetKind() { return 0; }
        /// <summary>
        /// These are hidden with new, not overridden: called through a ScaleDevice reference they
        /// run these placeholders, while a link that names IConnect again on its own declaration
        /// gets its own members bound to the interface.
        /// </summary>
        public int GetCode() { return Code; }
        public string GetName() { return Name; }
        public bool IsOpen() { return false; }
        public int Open() { return 0; }
        public int Open(int nId, string strIp, int nPort) { return 0; }
        public int Open(int nId, string strPort, int nBaudrate, int nParity) { return 0; }
        public int Close() { return 0; }
        public int SetCallBackRecvData(SockReceiveDelegate dgtRecvData) { return 0; }
        public int SetCallBackRecvState(DataReceiveDelegate dgtRecvState) { return 0; }

        /// <summary>
        /// Sets ScaleInfo to the Model class of nModel with strVer as its version, and the parser family; an unknown model leaves ScaleInfo null.
        /// </summary>
        public IScale GetScaleOfModel(int nModel, string strVer, PROTOCOL_TYPE nProtocolType)
        {
            // Set before the switch, so ProtocolType is stored even when nModel matches no case.
            ProtocolType = nProtocolType;
            // Each case makes a fresh model object carrying strVer as its Version; with no match
            // nothing is assigned, so a fresh object keeps a null ScaleInfo and one that already
            // had a model keeps that model.
            switch (nModel)
            {
                case Model.CL3000.Code: ScaleInfo = new Model.CL3000 { Version = strVer }; break;
                case Model.CL3500.Code: ScaleInfo = new Model.CL3500 { Version = strVer }; break;
                case Model.CL5000.Code: ScaleInfo = new Model.CL5000 { Version = strVer }; break;
                case Model.CL5000J.Code: ScaleInfo = new Model.CL5000J { Version = strVer }; break;
                case Model.CL5200.Code: ScaleInfo = new Model.CL5200 { Version = strVer }; break;
                case Model.CL5200J.Code: ScaleInfo = new Model.CL5200J { Version = strVer }; break;
                case Model.CL5500.Code: ScaleInfo = new Model.CL5500 { Version = strVer }; break;
                case Model.CN1.Code: ScaleInfo = new Model.CN1 { Version = strVer }; break;
                case Model.CL7000.Code: ScaleInfo = new Model.CL7000 { Version = strVer }; break;
                case Model.CL7200.Code: ScaleInfo = new Model.CL7200 { Version = strVer }; break;
                case Model.LP2.Code: ScaleInfo = new Model.LP2 { Version = strVer }; break;
                case Model.LP2N.Code: ScaleInfo = new Model.LP2N { Version = strVer }; break;
                case Model.LP15.Code: ScaleInfo = new Model.LP15 { Version = strVer }; break;
                case Model.LP16.Code: ScaleInfo = new Model.LP16 { Version = strVer }; break;
                case Model.LP17.Code: ScaleInfo = new Model.LP17 { Version = strVer }; break;
                case Model.POSCALE.Code: ScaleInfo = new Model.POSCALE { Version = strVer }; break;
                case Model.CT100.Code: ScaleInfo = new Model.CT100 { Version = strVer }; break;
                case Model.INDICATOR.Code: ScaleInfo = new Model.INDICATOR { Version = strVer }; break;
            }
            // The return value is the same object now held in ScaleInfo, so callers may ignore it
            // and read the property instead.
            return ScaleInfo;
        }
    }
}

/// <summary>
/// Work state shared by every scale link (base of Zaldetor.ScaleDevice): the model, the work in progress with its
/// counters and backups, and the reply being collected.
/// </summary>
public class GaltaViaDevice
{
    /// <summary>
    /// Model object set by ScaleDevice.GetScaleOfModel; it is null when the model code was unknown.
    /// </summary>
    public IScale ScaleInfo { get; set; }

    /// <summary>
    /// The caller sets WorkType, WorkData, BackupSendData and TempData and resets TotalSendCount
    /// and SendStep before asking for a packet, as the master data test's Send helper does.
    /// </summary>
    public int WorkType { get; set; }
    public int WorkData { get; set; }
    public int WorkDataSub { get; set; }
    public int CountOnMultiSend { get; set; }
    public int SendCountInOneStep { get; set; }
    public int SendCountInOneData { get; set; }
    public int RecvCountInOneData { get; set; }
    public int TotalSendCount { get; set; }
    public int SendStep { get; set; }
    public int SendKeyCategory { get; set; }
    public int RecvDataSize { get; set; }
    public int LastUploadNo { get; set; }
    public bool IsSendRemain { get; set; }
    public bool IsRecvRemain { get; set; }
    public SendData BackupSendData { get; set; }
    public SendData BackupUploadData { get; set; }
    public SendData TempData { get; set; }
    public Label_info LabelInfo { get; set; }

    /// <summary>
    /// The reply being collected: m_nRecvCurSize bytes gathered so far toward m_nRecvExpectSize.
    /// They outlast a single receive call, which lets a reply split over two chunks be joined; the
    /// tests reset both to 0 before each job so a new reply does not attach to an old one.
    /// </summary>
    public byte[] m_arrRecvBuffer;
    public int m_nRecvExpectSize;
    public int m_nRecvCurSize;
    public byte[] m_arrBackBuffer;
}
