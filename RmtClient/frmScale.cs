/*
 * Edits the scale entries held in a CfgManger's m_lstScales, each with an IP, port, model, name,
 * key type and a grid of byte keys. SetConfig stores the manager and fills the list box, and
 * picking a line there loads that scale into the edit boxes. Add parses the boxes back into a new
 * or an existing entry, matched by IP and port, and Del removes the selected one. Save hands the
 * whole configuration to the manager to write. List box lines and config entries are linked only
 * through the IP and port in each line's text, and listeners learn of edits through
 * ScaleListChanged.
 */
using System;
using System.Windows.Forms;

namespace RmtClient
{
    public partial class frmScale : Form
    {
        /// <summary>
        /// The shared configuration this form reads and edits in place. It is null until SetConfig
        /// runs. ShowScaleConfig checks for null, but Save, Del and selection changes use it
        /// without a check, so SetConfig must come first.
        /// </summary>
        CfgManger m_clCfgMan;
        /// <summary>
        /// Raised after Add or Del changed m_lstScales.
        /// </summary>
        public event EventHandler ScaleListChanged;
        /// <summary>
        /// Only builds the controls. Until SetConfig is called, the boxes show the default values
        /// set in the designer and the list box is empty.
        /// </summary>
        public frmScale()
        {
            InitializeComponent();
            
        }
        /// <summary>
        /// Keeps the reference rather than a copy, so every later Add and Del changes the caller's
        /// m_lstScales directly.
        /// </summary>
        public void SetConfig(CfgManger clCfg)
        {
            m_clCfgMan = clCfg;
            // Refills the list and the edit boxes at once, so the form matches the new
            // configuration without a separate call.
            ShowScaleConfig();
        }
        /// <summary>
        /// Rebuilds the list box from m_lstScales and loads the first scale into the edit boxes. It
        /// can be called again at any time to resync after outside changes to the list.
        /// </summary>
        public void ShowScaleConfig()
        {
            // Returns before touching any control, so calling this before SetConfig leaves the
            // form as the designer built it.
            if (m_clCfgMan == null)
            {
                return;
            }
            // Clearing first keeps the list from doubling on repeated calls. The
            // SelectedIndexChanged handler returns early when nothing is selected, so clearing
            // does not load a scale.
            lstScales.Items.Clear();
            if (m_clCfgMan.m_lstScales.Count > 0)
            {
                for (int i = 0; i < m_clCfgMan.m_lstScales.Count; i++)
                {
                    CfgScale cs = m_clCfgMan.m_lstScales[i];

                    String str = String.Format("{0}^{1}^{2}^{3}^{4}^{5}", i + 1, cs.ScaleIP, cs.ScalePort,
                        cs.ScaleModel, cs.ScaleType, cs.ScaleName);
                    lstScales.Items.Add(str);
                    // Only the first entry is copied into the edit boxes. The list box itself is
                    // left with no selection.
                    if (i == 0)
                    {
                        ShowSelectedScale(cs);
                    }
                }
            }
            else
            {
                // With an empty list, a freshly built CfgScale fills the boxes, so the defaults
                // come from CfgScale and not from the designer text.
                ShowSelectedScale(new CfgScale());
            }
        }
        /// <summary>
        /// Copies one scale into the edit boxes. Each key box is named txtK plus the row digit plus
        /// the column as one hex digit, so txtK3D is row 3, column 13. Rows 0 to 2 use columns 0
        /// to 7, and rows 3 to 8 use columns 0 to 13.
        /// </summary>
        void ShowSelectedScale(CfgScale clScale)
        {
            // The five scalar fields are copied straight across. Only the port needs a conversion,
            // because it is stored as a number and shown as text.
            txtIP.Text = clScale.ScaleIP;
            txtPort.Text = clScale.ScalePort.ToString();
            txtModel.Text = clScale.ScaleModel;
            txtName.Text = clScale.ScaleName;
            // Text is set directly rather than picking an item, so a type outside the five entries
            // of the drop-down still appears as typed text.
            cmbKeyType.Text = clScale.ScaleType;
            // r picks the row and c is post-incremented, so each line reads the next column. c
            // must return to 0 whenever r changes, or every box in the following row would show
            // the value one column further on.
            int r = 0;
            int c = 0;
            // X2 pads to two upper-case hex digits, so 10 shows as "0x0A" and 255 as "0xFF". This
            // is the form that Add reads back with base 16.
            this.txtK00.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK01.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK02.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK03.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK04.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK05.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK06.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK07.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            r = 1;
            c = 0;
            this.txtK10.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK11.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK12.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK13.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK14.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK15.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK16.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK17.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            r = 2;
            c = 0;
            this.txtK20.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK21.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK22.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK23.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK24.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK25.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK26.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK27.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            r = 3;
            c = 0;
            this.txtK30.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK31.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK32.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK33.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK34.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK35.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK36.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK37.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            // From row 3 on, the same row runs past column 7 into columns 8 through 13. Those are
            // the boxes placed to the right of the first eight, which is why these rows have six
            // more lines than rows 0 to 2.
            this.txtK38.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK39.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK3A.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK3B.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK3C.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK3D.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            r = 4;
            c = 0;
            this.txtK40.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK41.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK42.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK43.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK44.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK45.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK46.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK47.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK48.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK49.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK4A.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK4B.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK4C.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK4D.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            r = 5;
            c = 0;
            this.txtK50.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK51.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK52.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK53.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK54.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK55.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK56.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK57.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK58.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK59.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK5A.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK5B.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK5C.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK5D.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            r = 6;
            c = 0;
            this.txtK60.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK61.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK62.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK63.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK64.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK65.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK66.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK67.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK68.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK69.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK6A.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK6B.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK6C.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK6D.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            r = 7;
            c = 0;
            this.txtK70.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK71.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK72.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK73.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK74.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK75.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK76.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK77.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK78.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK79.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK7A.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK7B.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK7C.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK7D.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            r = 8;
            c = 0;
            this.txtK80.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK81.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK82.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK83.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK84.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK85.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK86.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK87.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK88.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK89.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK8A.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK8B.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK8C.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
            this.txtK8D.Text = String.Format("0x{0:X2}", clScale.GetKeyset(r, c++));
        }
        /// <summary>
        /// Writes whatever m_lstScales holds at the moment. Add and Del change only memory, so
        /// nothing reaches the file until this button is pressed.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // The empty string is passed through to CfgManger unchanged, and its effect is decided
            // there.
            m_clCfgMan.SaveConfigFile("");
        }

        /// <summary>
        /// Builds or updates a scale from the edit boxes. An entry with the same IP and port is
        /// edited in place; otherwise a new entry is appended to both m_lstScales and the list box.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            String strIP = txtIP.Text;
            // This conversion runs before the null check on the manager. Text that is not an
            // integer throws here, before any scale is touched.
            int nPort = Convert.ToInt32(txtPort.Text);
            if (m_clCfgMan != null)
            {
                CfgScale cs = null;
                // A result of -1 means no entry has this IP and port. This value also decides
                // further down whether a new list line is added.
                int nIdx = m_clCfgMan.GetScaleIndex(strIP, nPort);
                if (nIdx > -1)
                {
                    // Here cs is the object stored in the list, so each assignment below changes
                    // the saved configuration directly. The list box line for this entry is not
                    // rewritten.
                    cs = m_clCfgMan.m_lstScales[nIdx];
                }
                else
                {
                    // Only a new scale takes its IP and port from the boxes. An existing match
                    // already has the same IP and port, since those are what matched it.
                    cs = new CfgScale();
                    cs.ScaleIP = this.txtIP.Text;
                    cs.ScalePort = Convert.ToInt32(this.txtPort.Text);
                }

                // Model, name and key type are overwritten on both paths, so Add also acts as
                // "update" for a scale already in the list.
                cs.ScaleModel = txtModel.Text;
                cs.ScaleName = txtName.Text;
                cs.ScaleType = this.cmbKeyType.Text;
                // This uses the same row and column walk as ShowSelectedScale, in reverse. The
                // order of the SetKeyset calls must match the box names, or the values land in the
                // wrong cells.
                int r = 0;
                int c = 0;
                // Convert.ToByte with base 16 accepts an optional 0x prefix, so "0x1F" gives 31
                // and "1f" gives the same. Text that is not hex, or a value above FF, throws. That
                // stops the method partway: for an existing scale the fields already set stay
                // changed, while a new scale is never added to the list.
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK00.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK01.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK02.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK03.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK04.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK05.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK06.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK07.Text, 16));
                r = 1;
                c = 0;
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK10.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK11.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK12.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK13.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK14.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK15.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK16.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK17.Text, 16));
                r = 2;
                c = 0;
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK20.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK21.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK22.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK23.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK24.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK25.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK26.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK27.Text, 16));
                r = 3;
                c = 0;
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK30.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK31.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK32.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK33.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK34.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK35.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK36.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK37.Text, 16));
                // Columns 8 to 13 exist only from row 3 down, matching the boxes that
                // ShowSelectedScale fills.
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK38.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK39.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK3A.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK3B.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK3C.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK3D.Text, 16));
                r = 4;
                c = 0;
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK40.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK41.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK42.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK43.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK44.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK45.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK46.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK47.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK48.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK49.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK4A.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK4B.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK4C.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK4D.Text, 16));
                r = 5;
                c = 0;
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK50.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK51.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK52.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK53.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK54.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK55.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK56.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK57.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK58.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK59.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK5A.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK5B.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK5C.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK5D.Text, 16));
                r = 6;
                c = 0;
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK60.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK61.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK62.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK63.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK64.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK65.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK66.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK67.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK68.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK69.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK6A.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK6B.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK6C.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK6D.Text, 16));
                r = 7;
                c = 0;
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK70.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK71.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK72.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK73.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK74.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK75.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK76.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK77.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK78.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK79.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK7A.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK7B.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK7C.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK7D.Text, 16));
                r = 8;
                c = 0;
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK80.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK81.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK82.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK83.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK84.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK85.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK86.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK87.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK88.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK89.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK8A.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK8B.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK8C.Text, 16));
                cs.SetKeyset(r, c++, Convert.ToByte(this.txtK8D.Text, 16));
                // Only a new scale is appended, after all its keys parsed. An exception above
                // therefore leaves m_lstScales without a half-built entry.
                if (nIdx == -1)
                {
                    m_clCfgMan.m_lstScales.Add(cs);
                    // The number comes from the current line count plus one, to match the i + 1
                    // numbering that ShowScaleConfig gives when it rebuilds the list.
                    String str = String.Format("{0}^{1}^{2}^{3}^{4}^{5}", lstScales.Items.Count+1, cs.ScaleIP, cs.ScalePort,
                        cs.ScaleModel, cs.ScaleType, cs.ScaleName);
                    
                    lstScales.Items.Add(str);
                }
                // Fires on both paths, after a new entry is added and after an existing one is
                // edited. Listeners cannot tell the two apart from the arguments, which are just
                // this button's click arguments.
                ScaleListChanged?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Removes the selected scale from the configuration and its line from the list box. The
        /// entry is found again by the IP and port parsed from the line text, not by list position.
        /// </summary>
        private void btnDel_Click(object sender, EventArgs e)
        {
            // Does nothing when no line is selected, so the Split and index reads below always
            // have a line to work on.
            if (lstScales.SelectedIndex < 0)
            {
                return;
            }
            String strScale = lstScales.Items[lstScales.SelectedIndex].ToString();
            // Splitting on '^' puts the IP in field 1 and the port in field 2. A name containing
            // '^' only adds fields after those two, so the lookup still works.
            String[] arrScale = strScale.Split('^');
            // Convert.ToInt32 throws if field 2 is not a number. This cannot happen for lines this
            // form built, because the port was formatted from an int.
            int nScaleIdx = m_clCfgMan.GetScaleIndex(arrScale[1], Convert.ToInt32(arrScale[2]));
            if (nScaleIdx > -1)
            {
                // The entry is removed from the shared list before the list box line is removed.
                // Removing an entry does not renumber the remaining lines.
                m_clCfgMan.m_lstScales.RemoveAt(nScaleIdx);
            }
            // The line is removed even when no matching entry was found, so the list box and
            // m_lstScales are brought back in step either way.
            lstScales.Items.RemoveAt(lstScales.SelectedIndex);
            ScaleListChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Loads the clicked scale into the edit boxes, so a following Add edits that scale in
        /// place.
        /// </summary>
        private void lstScales_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstScales.SelectedIndex < 0)
            {
                return;
            }
            String strScale = lstScales.Items[lstScales.SelectedIndex].ToString();
            String[] arrScale = strScale.Split('^');
            // The same IP and port lookup as in Del. Looking the entry up again, rather than using
            // the line's position, keeps the right scale even if the list box and m_lstScales hold
            // their entries in different orders.
            int nScaleIdx = m_clCfgMan.GetScaleIndex(arrScale[1], Convert.ToInt32(arrScale[2]));
            if (nScaleIdx > -1)
            {
                // Only a match is shown. A line with no matching entry leaves the boxes holding
                // whatever they showed before.
                ShowSelectedScale(m_clCfgMan.m_lstScales[nScaleIdx]);
            }
        }
    }
}
