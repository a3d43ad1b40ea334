/*
 * Builds the main window in code: a toolbar with a Save button, a status strip, and the scale
 * configuration panel filling the rest. The panel reports text through its OnSendMessage delegate,
 * and that text is shown in the status label. Saving and closing both go through the panel's
 * IDataTransaction interface, so the panel decides what a save does and whether the form may
 * close.
 */
using System;
using System.Windows.Forms;
using AlteVik.AppDefines;

namespace CASUC
{
    /// <summary>
    /// The main window: hosts the scale setup panel, shows its messages in the status line and saves
    /// it from Save. (The transfer commands come here too.)
    /// </summary>
    public partial class frmMain : Form
    {
        private ToolStrip tsMain;
        private ToolStripButton tsbSave;
        private StatusStrip ssMain;
        private ToolStripStatusLabel tslMessage;
        private ScaleConfig.ScaleConfig ucScaleConfig;

        public frmMain()
        {
            tsbSave = new ToolStripButton { Name = "tsbSave", Text = "Save" };
            tsbSave.Click += tsbSave_Click;
            tsMain = new ToolStrip { Name = "tsMain" };
            tsMain.Items.Add(tsbSave);

            tslMessage = new ToolStripStatusLabel { Name = "tslMessage" };
            ssMain = new StatusStrip { Name = "ssMain" };
            ssMain.Items.Add(tslMessage);

            ucScaleConfig = new ScaleConfig.ScaleConfig { Name = "ucScaleConfig", Dock = DockStyle.Fill };
            ucScaleConfig.OnSendMessage = delegate (string strMessage) { tslMessage.Text = strMessage; };

            Text = AppInfo.ProductName;
            ClientSize = new System.Drawing.Size(1050, 480);
            // The fill-docked panel is added before the toolbar and the status strip. WinForms
            // lays out docking in reverse z-order, so the edge bars added later take their space
            // first and the panel fills what remains.
            Controls.Add(ucScaleConfig);
            Controls.Add(tsMain);
            Controls.Add(ssMain);
            FormClosing += frmMain_FormClosing;
            InitSaleListener();
            InitTransferMenu();
        }

        void tsbSave_Click(object sender, EventArgs e)
        {
            ((IDataTransaction)ucScaleConfig).OnCallFunctions(AppFuncCode.Function_Save);
        }

        void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // If the panel answers false, the close is cancelled and the window stays open.
            if (!((IDataTransaction)ucScaleConfig).ConfirmCloseForm())
            {
                e.Cancel = true;
            }
        }
    }
}
