/*
 * The dialog is laid out in code. At construction it fills an editable combo box with every IPv4
 * unicast address of this machine's network interfaces and selects the first one. The OK handler
 * copies the combo's text into m_strIP. A caller reads that field after ShowDialog returns OK;
 * after Cancel the field is still empty.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;

namespace ScaleConfig
{
    /// <summary>
    /// Picks the IP address of this PC that scales on an external network reach it by: the PC's IPv4
    /// addresses are offered, one may also be typed; OK leaves it in m_strIP.
    /// </summary>
    public class frmSearchIP : Form
    {
        /// <summary>
        /// The combo text is stored exactly as it stands, whether it was picked from the list or
        /// typed.
        /// </summary>
        public string m_strIP = string.Empty;

        private ComboBox cmbIP;
        private Button btnOK;
        private Button btnCancel;

        public frmSearchIP()
        {
            cmbIP = new ComboBox { Name = "cmbIP", Left = 12, Top = 12, Width = 200 };
            btnOK = new Button { Name = "btnOK", Text = "OK", Left = 56, Top = 44, DialogResult = DialogResult.OK };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Left = 137, Top = 44, DialogResult = DialogResult.Cancel };
            // The button's DialogResult closes the form only after this handler has run, so
            // m_strIP is already set when ShowDialog returns; pressing Enter through AcceptButton
            // takes the same path.
            btnOK.Click += btnOK_Click;

            Text = "Search IP";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new System.Drawing.Size(224, 80);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { cmbIP, btnOK, btnCancel });

            // Addresses from all interfaces are listed, including loopback and interfaces that are
            // down; only IPv6 addresses are filtered out.
            cmbIP.Items.AddRange(NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                .Where(addr => addr.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(addr => (object)addr.Address.ToString()).ToArray());
            // With no IPv4 address the box starts empty, and the user has to type one.
            if (cmbIP.Items.Count > 0)
            {
                cmbIP.SelectedIndex = 0;
            }
        }

        void btnOK_Click(object sender, EventArgs e)
        {
            m_strIP = cmbIP.Text;
        }
    }
}
