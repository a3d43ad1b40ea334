using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Net.Sockets;
using System.Windows.Forms;

namespace RmtClient
{
    /// <summary>
    /// The main window: the keypad (frmKey) on top, the scale list (frmScale) below, and the choice
    /// of the scale that key presses go to.
    /// </summary>
    public partial class frmMain : Form
    {
        CfgManger m_clCfgMan;
        frmScale m_frmScale;
        frmKey m_frmKey;
        CfgScale m_clDispScale;

        public frmMain()
        {
            InitializeComponent();
            m_clCfgMan = new CfgManger();
            m_clCfgMan.LoadConfigFile();
            m_frmScale = new frmScale();
            m_frmScale.SetConfig(m_clCfgMan);
            m_frmScale.ScaleListChanged += frmScale_ScaleListChanged;
            m_frmKey = new frmKey();
            m_frmKey.SetForm(this);
            ShowEmbedded(m_frmKey, pnlKey);
            pnlKey.Height = m_frmKey.Height;
            ShowEmbedded(m_frmScale, pnlScale);
            ShowScaleList();
        }

        /// <summary>
        /// frmKey and frmScale are borderless forms made to sit inside this window.
        /// </summary>
        void ShowEmbedded(Form frm, Panel pnl)
        {
            frm.TopLevel = false;
            frm.Location = new Point(0, 0);
            pnl.Controls.Add(frm);
            frm.Show();
        }

        /// <summary>
        /// Fills the scale choice from the configuration and selects the scale CfgCommon.DispScale holds.
        /// </summary>
        void ShowScaleList()
        {
            int nDispScale = m_clCfgMan.m_clCommon.DispScale;
            cmbScale.Items.Clear();
            foreach (CfgScale cs in m_clCfgMan.m_lstScales)
            {
                cmbScale.Items.Add(String.Format("{0} ({1}:{2})", cs.ScaleName, cs.ScaleIP, cs.ScalePort));
            }
            if (nDispScale >= 0 && nDispScale < cmbScale.Items.Count)
            {
                cmbScale.SelectedIndex = nDispScale;
            }
        }

        CfgScale GetDispScale()
        {
            int nDispScale = m_clCfgMan.m_clCommon.DispScale;
            if (nDispScale < 0 || nDispScale >= m_clCfgMan.m_lstScales.Count)
            {
                return null;
            }
            return m_clCfgMan.m_lstScales[nDispScale];
        }

        /// <summary>
        /// Keeps the chosen scale chosen wherever Add or Del moved it in the list, and refills the choice.
        /// </summary>
        private void frmScale_ScaleListChanged(object sender, EventArgs e)
        {
            int nIdx = m_clCfgMan.m_lstScales.IndexOf(m_clDispScale);
            if (nIdx >= 0)
            {
                m_clCfgMan.m_clCommon.DispScale = nIdx;
            }
            ShowScaleList();
        }

        private void cmbScale_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbScale.SelectedIndex >= 0)
            {
                m_clCfgMan.m_clCommon.DispScale = cmbScale.SelectedIndex;
                m_clDispScale = GetDispScale();
            }
        }

        /// <summary>
        /// Sends the selected scale's key code for (row, col) to the scale as one byte over TCP.
        /// </summary>
        public void OnKeypad_Click(int nRow, int nCol)
        {
            CfgScale cs = GetDispScale();
            if (cs == null)
            {
                lblStatus.Text = "No scale selected";
                return;
            }
            byte btKey = cs.GetKeyset(nRow, nCol);
            try
            {
                using (TcpClient tc = new TcpClient())
                {
                    if (!tc.ConnectAsync(cs.ScaleIP, cs.ScalePort).Wait(3000))
                    {
                        throw new TimeoutException("no answer");
                    }
                    tc.GetStream().Write(new byte[] { btKey }, 0, 1);
                }
                lblStatus.Text = String.Format("Key 0x{0:X2} sent to {1}:{2}", btKey, cs.ScaleIP, cs.ScalePort);
            }
            catch (Exception ex)
            {
                lblStatus.Text = String.Format("{0}:{1} does not answer: {2}", cs.ScaleIP, cs.ScalePort, ex.GetBaseException().Message);
            }
        }

        /// <summary>
        /// Shows a print preview of a page with the selected scale's name, address and key codes.
        /// </summary>
        public void PrintView_Click()
        {
            CfgScale cs = GetDispScale();
            if (cs == null)
            {
                lblStatus.Text = "No scale selected";
                return;
            }
            PrintDocument doc = new PrintDocument();
            doc.DocumentName = cs.ScaleName;
            doc.PrintPage += (s, e) => PrintKeyPage(cs, e);
            if (!doc.PrinterSettings.IsValid)
            {
                lblStatus.Text = "Print View: no printer is installed";
                return;
            }
            try
            {
                using (PrintPreviewDialog dlg = new PrintPreviewDialog())
                {
                    dlg.Document = doc;
                    dlg.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                lblStatus.Text = "Print View: " + ex.Message;
            }
        }

        void PrintKeyPage(CfgScale cs, PrintPageEventArgs e)
        {
            float x = e.MarginBounds.Left;
            float y = e.MarginBounds.Top;
            float h = Font.GetHeight(e.Graphics) * 1.5f;
            e.Graphics.DrawString(String.Format("{0}  {1}:{2}  {3} {4}", cs.ScaleName, cs.ScaleIP, cs.ScalePort, cs.ScaleModel, cs.ScaleType),
                Font, Brushes.Black, x, y);
            for (int r = 0; r < 9; r++)
            {
                y += h;
                string strRow = "";
                for (int c = 0; c < (r < 3 ? 8 : 14); c++)
                {
                    strRow += String.Format("0x{0:X2} ", cs.GetKeyset(r, c));
                }
                e.Graphics.DrawString(strRow, Font, Brushes.Black, x, y);
            }
        }
    }
}
