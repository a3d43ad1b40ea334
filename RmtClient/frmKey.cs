/*
 * Implements an on-screen keypad whose buttons report only their grid position to a main form; the
 * main form decides what each key means. Each btnKeyRC handler passes a row and a column to
 * frmMain.OnKeypad_Click. The row is the first character after "btnKey", and the column is the
 * second, read as a hex digit. Rows 0 to 2 have columns 0 to 7, and rows 3 to 8 have columns 0 to
 * 13, which gives 108 key handlers. SetForm must link the main form before any button or
 * print-view control is clicked, because every handler calls it through m_frmEvent.
 */
using System;
using System.Windows.Forms;

namespace RmtClient
{
    public partial class frmKey : Form
    {
        /// <summary>
        /// The main form that receives every key and print-view click. It is set only by SetForm
        /// and is read by every click handler without a null check.
        /// </summary>
        frmMain m_frmEvent;
        /// <summary>
        /// Creating the form does not link it to a main form. The caller must pass one to SetForm
        /// before the keypad is shown and clicked.
        /// </summary>
        public frmKey()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the captions of nine buttons with symbols and accented letters when the form
        /// loads. Only the visible text changes: the handlers still send the same row and column
        /// pairs, so the main form sees no difference from these labels.
        /// </summary>
        private void frmKey_Load(object sender, EventArgs e)
        {
            // Row 3, column 4 gets a left-arrow caption; its handler still reports (3, 4).
            btnKey34.Text = '←'.ToString();
            // Row 3, column 7 gets a return-symbol caption; its handler still reports (3, 7).
            btnKey37.Text = '↵'.ToString() ;
            // Row 5, columns 0 through 6 (btnKey50 to btnKey56) get accented capital letters, one
            // per button, in column order.
            btnKey50.Text = 'À'.ToString();
            btnKey51.Text = 'È'.ToString();
            btnKey52.Text = 'Ì'.ToString(); 
            btnKey53.Text = 'Ñ'.ToString();
            btnKey54.Text = 'Ò'.ToString(); 
            btnKey55.Text = 'Ù'.ToString(); 
            btnKey56.Text = 'Ü'.ToString(); 

        }

        public void SetKeyType(int nType)
        {
        }

        /// <summary>
        /// Links the keypad to the main form that handles its clicks. Calling it again replaces the
        /// link, so later clicks go to the new form.
        /// </summary>
        public void SetForm(frmMain frmEvent)
        {
            // Only the reference is stored, so the keypad sends its calls to that same form
            // instance.
            m_frmEvent = frmEvent;
        }

        /// <summary>
        /// Row 0, column 0, the first key of the grid. The digits in each handler name give the
        /// pair it sends: btnKey00 sends (0, 0).
        /// </summary>
        private void btnKey00_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(0, 0);
        }

        /// <summary>
        /// Row 0 has eight keys, btnKey00 to btnKey07, sending columns 0 to 7.
        /// </summary>
        private void btnKey01_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(0, 1);
        }

        private void btnKey02_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(0, 2);
        }

        private void btnKey03_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(0, 3);
        }

        private void btnKey04_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(0, 4);
        }

        private void btnKey05_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(0, 5);
        }

        private void btnKey06_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(0, 6);
        }

        private void btnKey07_Click(object sender, EventArgs e)
        {
            // Last key of row 0: (0, 7). Rows 0 to 2 have no columns 8 to 13.
            m_frmEvent.OnKeypad_Click(0, 7);
        }

        /// <summary>
        /// Row 1 starts, again with eight columns, 0 to 7.
        /// </summary>
        private void btnKey10_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(1, 0);
        }

        private void btnKey11_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(1, 1);
        }

        private void btnKey12_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(1, 2);
        }

        private void btnKey13_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(1, 3);
        }

        private void btnKey14_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(1, 4);
        }

        private void btnKey15_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(1, 5);
        }

        private void btnKey16_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(1, 6);
        }

        private void btnKey17_Click(object sender, EventArgs e)
        {
            // Last key of row 1: (1, 7).
            m_frmEvent.OnKeypad_Click(1, 7);
        }

        /// <summary>
        /// Row 2 starts, the last of the eight-column rows.
        /// </summary>
        private void btnKey20_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(2, 0);
        }

        private void btnKey21_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(2, 1);
        }

        private void btnKey22_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(2, 2);
        }

        private void btnKey23_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(2, 3);
        }

        private void btnKey24_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(2, 4);
        }

        private void btnKey25_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(2, 5);
        }

        private void btnKey26_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(2, 6);
        }

        private void btnKey27_Click(object sender, EventArgs e)
        {
            // Last key of row 2: (2, 7). The next row is the first to go past column 7.
            m_frmEvent.OnKeypad_Click(2, 7);
        }

        /// <summary>
        /// Row 3 starts, the first of six rows with fourteen columns, 0 to 13.
        /// </summary>
        private void btnKey30_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 0);
        }

        private void btnKey31_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 1);
        }

        private void btnKey32_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 2);
        }

        private void btnKey33_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 3);
        }

        /// <summary>
        /// Although its caption is set to a left arrow at load, this button still sends the plain
        /// pair (3, 4). Any backspace meaning has to come from the main form.
        /// </summary>
        private void btnKey34_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 4);
        }

        private void btnKey35_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 5);
        }

        private void btnKey36_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 6);
        }

        /// <summary>
        /// Captioned with a return symbol at load, but it still sends (3, 7) like any other key.
        /// </summary>
        private void btnKey37_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 7);
        }

        /// <summary>
        /// Columns 8 and 9 appear from row 3 on, so btnKey38 and btnKey39 send (3, 8) and (3, 9).
        /// </summary>
        private void btnKey38_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 8);
        }

        private void btnKey39_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 9);
        }

        /// <summary>
        /// From column 10 the name uses a hex digit: btnKey3A sends (3, 10), and B, C and D send
        /// 11, 12 and 13.
        /// </summary>
        private void btnKey3A_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 10);
        }

        private void btnKey3B_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 11);
        }

        private void btnKey3C_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 12);
        }

        /// <summary>
        /// Last key of row 3: D stands for column 13, the highest column in the grid.
        /// </summary>
        private void btnKey3D_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(3, 13);
        }

        /// <summary>
        /// Row 4 starts with fourteen columns, 0 to 13, the same layout as row 3.
        /// </summary>
        private void btnKey40_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 0);
        }

        private void btnKey41_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 1);
        }

        private void btnKey42_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 2);
        }

        private void btnKey43_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 3);
        }

        private void btnKey44_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 4);
        }

        private void btnKey45_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 5);
        }

        private void btnKey46_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 6);
        }

        private void btnKey47_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 7);
        }

        private void btnKey48_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 8);
        }

        private void btnKey49_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 9);
        }

        /// <summary>
        /// btnKey4A is column 10 of row 4: (4, 10).
        /// </summary>
        private void btnKey4A_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 10);
        }

        private void btnKey4B_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 11);
        }

        private void btnKey4C_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(4, 12);
        }

        private void btnKey4D_Click(object sender, EventArgs e)
        {
            // Last key of row 4: (4, 13).
            m_frmEvent.OnKeypad_Click(4, 13);
        }

        /// <summary>
        /// Row 5 starts. Its columns 0 to 6 carry the accented captions set at load, but they send
        /// the plain pairs (5, 0) to (5, 6).
        /// </summary>
        private void btnKey50_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 0);
        }

        private void btnKey51_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 1);
        }

        private void btnKey52_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 2);
        }

        private void btnKey53_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 3);
        }

        private void btnKey54_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 4);
        }

        private void btnKey55_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 5);
        }

        private void btnKey56_Click(object sender, EventArgs e)
        {
            // btnKey56 is the last of the relabelled keys in row 5. Columns 7 to 13 keep their
            // designer captions.
            m_frmEvent.OnKeypad_Click(5, 6);
        }

        private void btnKey57_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 7);
        }

        private void btnKey58_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 8);
        }

        private void btnKey59_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 9);
        }

        private void btnKey5A_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 10);
        }

        private void btnKey5B_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 11);
        }

        private void btnKey5C_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(5, 12);
        }

        private void btnKey5D_Click(object sender, EventArgs e)
        {
            // Last key of row 5: (5, 13).
            m_frmEvent.OnKeypad_Click(5, 13);
        }

        /// <summary>
        /// Row 6 starts with fourteen columns, 0 to 13.
        /// </summary>
        private void btnKey60_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 0);
        }

        private void btnKey61_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 1);
        }

        private void btnKey62_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 2);
        }

        private void btnKey63_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 3);
        }

        private void btnKey64_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 4);
        }

        private void btnKey65_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 5);
        }

        private void btnKey66_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 6);
        }

        private void btnKey67_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 7);
        }

        private void btnKey68_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 8);
        }

        private void btnKey69_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 9);
        }

        /// <summary>
        /// btnKey6A follows the same hex rule: (6, 10).
        /// </summary>
        private void btnKey6A_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 10);
        }

        private void btnKey6B_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 11);
        }

        private void btnKey6C_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(6, 12);
        }

        private void btnKey6D_Click(object sender, EventArgs e)
        {
            // Last key of row 6: (6, 13).
            m_frmEvent.OnKeypad_Click(6, 13);
        }

        /// <summary>
        /// Row 7 starts with fourteen columns, 0 to 13.
        /// </summary>
        private void btnKey70_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 0);
        }

        private void btnKey71_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 1);
        }

        private void btnKey72_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 2);
        }

        private void btnKey73_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 3);
        }

        private void btnKey74_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 4);
        }

        private void btnKey75_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 5);
        }

        private void btnKey76_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 6);
        }

        private void btnKey77_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 7);
        }

        private void btnKey78_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 8);
        }

        private void btnKey79_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 9);
        }

        /// <summary>
        /// btnKey7A sends (7, 10).
        /// </summary>
        private void btnKey7A_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 10);
        }

        private void btnKey7B_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 11);
        }

        private void btnKey7C_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(7, 12);
        }

        private void btnKey7D_Click(object sender, EventArgs e)
        {
            // Last key of row 7: (7, 13).
            m_frmEvent.OnKeypad_Click(7, 13);
        }

        /// <summary>
        /// Row 8 starts, the last row of the grid, with fourteen columns, 0 to 13.
        /// </summary>
        private void btnKey80_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 0);
        }

        private void btnKey81_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 1);
        }

        private void btnKey82_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 2);
        }

        private void btnKey83_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 3);
        }

        private void btnKey84_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 4);
        }

        private void btnKey85_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 5);
        }

        private void btnKey86_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 6);
        }

        private void btnKey87_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 7);
        }

        private void btnKey88_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 8);
        }

        private void btnKey89_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 9);
        }

        /// <summary>
        /// btnKey8A sends (8, 10).
        /// </summary>
        private void btnKey8A_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 10);
        }

        private void btnKey8B_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 11);
        }

        private void btnKey8C_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 12);
        }

        /// <summary>
        /// The last key of the grid sends (8, 13). Added to rows 0 to 2 at eight keys each and rows
        /// 3 to 8 at fourteen each, the count comes to 24 + 84 = 108 key handlers.
        /// </summary>
        private void btnKey8D_Click(object sender, EventArgs e)
        {
            m_frmEvent.OnKeypad_Click(8, 13);
        }

        /// <summary>
        /// Sends no grid position. It asks the main form to run its print-view action instead.
        /// </summary>
        private void PRT_View_Click(object sender, EventArgs e)
        {
            m_frmEvent.PrintView_Click();
        }

        /// <summary>
        /// A second control with the same action, so both print-view controls call PrintView_Click
        /// on the linked main form.
        /// </summary>
        private void Printview_icon_Click(object sender, EventArgs e)
        {
            m_frmEvent.PrintView_Click();
        }
    }
}
