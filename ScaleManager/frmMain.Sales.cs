using System;
using System.Windows.Forms;
using AlteVik;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor;
using Zaldetor.Ethernet;
using Zaldetor.Interpreter;

namespace CASUC
{
    /// <summary>
    /// Sale transactions pushed by scales: from start until the window closes a Server listens on
    /// [SALE] ADDRESS/PORT of Config.cfg (no PORT, no listener). Each frame a scale sends goes to
    /// LibCl5kServer; a sale is answered with its check-in reply and shown in the sale list with its
    /// PLU, weight and unit price as the scale sends them.
    /// </summary>
    public partial class frmMain
    {
        public const string SESSION_SALE = "SALE";
        public const string KEY_ADDRESS = "ADDRESS";
        public const string KEY_PORT = "PORT";

        private ListView lvSales;
        private Server m_saleServer = null;
        private readonly LibCl5kServer m_saleInterpreter = new LibCl5kServer();

        void InitSaleListener()
        {
            lvSales = new ListView { Name = "lvSales", View = View.Details, FullRowSelect = true, Dock = DockStyle.Bottom, Height = 120 };
            lvSales.Columns.Add("PLU", 100);
            lvSales.Columns.Add("Weight", 100);
            lvSales.Columns.Add("Price", 100);
            Controls.Add(lvSales);
            // Docked after the tool and status strips, before the scale panel that fills the rest.
            Controls.SetChildIndex(lvSales, Controls.GetChildIndex(ucScaleConfig) + 1);
            Load += frmMain_Load_Sales;
            FormClosed += frmMain_FormClosed_Sales;
            // A window disposed without closing stops it too: the accept thread would keep the process alive.
            Disposed += frmMain_FormClosed_Sales;
        }

        void frmMain_Load_Sales(object sender, EventArgs e)
        {
            string strAddress = WinAPI.GetInIStrValue(SESSION_SALE, KEY_ADDRESS, "", AppPath.AppConfigFilePath);
            int nPort = WinAPI.GetInIIntValue(SESSION_SALE, KEY_PORT, "0", AppPath.AppConfigFilePath);
            if (nPort < 1)
            {
                return;
            }
            m_saleServer = new Server(OnSaleRecvData, OnSaleRecvState);
            if (m_saleServer.StartListen(strAddress, nPort, 10) != ERROR_CODE.SUCCESS)
            {
                m_saleServer = null;
            }
        }

        void frmMain_FormClosed_Sales(object sender, EventArgs e)
        {
            Server server = m_saleServer;
            m_saleServer = null;
            if (server != null)
            {
                server.StopListen();
            }
        }

        /// <summary>
        /// On the Server's receive thread: anything that is not a sale (another frame, a wrong BCC)
        /// is neither answered nor shown.
        /// </summary>
        int OnSaleRecvData(RecvFrom recvFrom, byte[] arrRecv)
        {
            // The Server reads each client into a buffer of its own; the first RecvSize bytes are this frame.
            byte[] arrFrame = new byte[recvFrom.RecvSize];
            Buffer.BlockCopy(arrRecv, 0, arrFrame, 0, arrFrame.Length);

            int nReturn;
            IData data = m_saleInterpreter.InterpreteRecvData(arrFrame, out nReturn);
            if (data == null || nReturn != 1)
            {
                return 0;
            }

            byte[] arrAnswer = m_saleInterpreter.GenerateSendData(ref data, out nReturn);
            if (arrAnswer != null && nReturn == 1)
            {
                SendData sendData = new SendData { btBuffer = arrAnswer };
                // The Server sends an answer's own bytes only for sub data 9.
                sendData.SetSubData(9);
                Server server = m_saleServer;
                if (server != null)
                {
                    server.SendData(recvFrom.Name, recvFrom.Port, sendData);
                }
            }

            string[] arrRow = SaleRow(data);
            if (arrRow != null && IsHandleCreated && !IsDisposed)
            {
                BeginInvoke((MethodInvoker)delegate { lvSales.Items.Add(new ListViewItem(arrRow)); });
            }
            return 1;
        }

        int OnSaleRecvState(RecvFrom recvFrom, IData iData)
        {
            return 1;
        }

        /// <summary>
        /// PLU, weight and unit price of a sale record of any version.
        /// </summary>
        static string[] SaleRow(IData data)
        {
            if (data is TransactionRecordV01 v1) return new string[] { v1.nPLU.ToString(), v1.nWeight.ToString(), v1.nUnitPrice.ToString() };
            if (data is TransactionRecordV03 v3) return new string[] { v3.nPLU.ToString(), v3.nWeight.ToString(), v3.nUnitPrice.ToString() };
            if (data is TransactionRecordV04 v4) return new string[] { v4.nPLU.ToString(), v4.nWeight.ToString(), v4.nUnitPrice.ToString() };
            if (data is TransactionRecordV09 v9) return new string[] { v9.nPLU.ToString(), v9.nWeight.ToString(), v9.nUnitPrice.ToString() };
            return null;
        }
    }
}
