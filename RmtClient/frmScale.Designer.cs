namespace RmtClient
{
    partial class frmScale
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtIP = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtModel = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.txtK00 = new System.Windows.Forms.TextBox();
            this.txtK01 = new System.Windows.Forms.TextBox();
            this.txtK02 = new System.Windows.Forms.TextBox();
            this.txtK03 = new System.Windows.Forms.TextBox();
            this.txtK04 = new System.Windows.Forms.TextBox();
            this.txtK05 = new System.Windows.Forms.TextBox();
            this.txtK06 = new System.Windows.Forms.TextBox();
            this.txtK07 = new System.Windows.Forms.TextBox();
            this.txtK10 = new System.Windows.Forms.TextBox();
            this.txtK11 = new System.Windows.Forms.TextBox();
            this.txtK12 = new System.Windows.Forms.TextBox();
            this.txtK13 = new System.Windows.Forms.TextBox();
            this.txtK14 = new System.Windows.Forms.TextBox();
            this.txtK15 = new System.Windows.Forms.TextBox();
            this.txtK16 = new System.Windows.Forms.TextBox();
            this.txtK17 = new System.Windows.Forms.TextBox();
            this.txtK20 = new System.Windows.Forms.TextBox();
            this.txtK21 = new System.Windows.Forms.TextBox();
            this.txtK22 = new System.Windows.Forms.TextBox();
            this.txtK23 = new System.Windows.Forms.TextBox();
            this.txtK24 = new System.Windows.Forms.TextBox();
            this.txtK25 = new System.Windows.Forms.TextBox();
            this.txtK26 = new System.Windows.Forms.TextBox();
            this.txtK27 = new System.Windows.Forms.TextBox();
            this.txtK30 = new System.Windows.Forms.TextBox();
            this.txtK31 = new System.Windows.Forms.TextBox();
            this.txtK32 = new System.Windows.Forms.TextBox();
            this.txtK33 = new System.Windows.Forms.TextBox();
            this.txtK34 = new System.Windows.Forms.TextBox();
            this.txtK35 = new System.Windows.Forms.TextBox();
            this.txtK36 = new System.Windows.Forms.TextBox();
            this.txtK37 = new System.Windows.Forms.TextBox();
            this.txtK40 = new System.Windows.Forms.TextBox();
            this.txtK41 = new System.Windows.Forms.TextBox();
            this.txtK42 = new System.Windows.Forms.TextBox();
            this.txtK43 = new System.Windows.Forms.TextBox();
            this.txtK44 = new System.Windows.Forms.TextBox();
            this.txtK45 = new System.Windows.Forms.TextBox();
            this.txtK46 = new System.Windows.Forms.TextBox();
            this.txtK47 = new System.Windows.Forms.TextBox();
            this.txtK50 = new System.Windows.Forms.TextBox();
            this.txtK51 = new System.Windows.Forms.TextBox();
            this.txtK52 = new System.Windows.Forms.TextBox();
            this.txtK53 = new System.Windows.Forms.TextBox();
            this.txtK54 = new System.Windows.Forms.TextBox();
            this.txtK55 = new System.Windows.Forms.TextBox();
            this.txtK56 = new System.Windows.Forms.TextBox();
            this.txtK57 = new System.Windows.Forms.TextBox();
            this.txtK60 = new System.Windows.Forms.TextBox();
            this.txtK61 = new System.Windows.Forms.TextBox();
            this.txtK62 = new System.Windows.Forms.TextBox();
            this.txtK63 = new System.Windows.Forms.TextBox();
            this.txtK64 = new System.Windows.Forms.TextBox();
            this.txtK65 = new System.Windows.Forms.TextBox();
            this.txtK66 = new System.Windows.Forms.TextBox();
            this.txtK67 = new System.Windows.Forms.TextBox();
            this.txtK70 = new System.Windows.Forms.TextBox();
            this.txtK71 = new System.Windows.Forms.TextBox();
            this.txtK72 = new System.Windows.Forms.TextBox();
            this.txtK73 = new System.Windows.Forms.TextBox();
            this.txtK74 = new System.Windows.Forms.TextBox();
            this.txtK75 = new System.Windows.Forms.TextBox();
            this.txtK76 = new System.Windows.Forms.TextBox();
            this.txtK77 = new System.Windows.Forms.TextBox();
            this.txtK80 = new System.Windows.Forms.TextBox();
            this.txtK81 = new System.Windows.Forms.TextBox();
            this.txtK82 = new System.Windows.Forms.TextBox();
            this.txtK83 = new System.Windows.Forms.TextBox();
            this.txtK84 = new System.Windows.Forms.TextBox();
            this.txtK85 = new System.Windows.Forms.TextBox();
            this.txtK86 = new System.Windows.Forms.TextBox();
            this.txtK87 = new System.Windows.Forms.TextBox();
            this.txtK38 = new System.Windows.Forms.TextBox();
            this.txtK48 = new System.Windows.Forms.TextBox();
            this.txtK58 = new System.Windows.Forms.TextBox();
            this.txtK68 = new System.Windows.Forms.TextBox();
            this.txtK78 = new System.Windows.Forms.TextBox();
            this.txtK88 = new System.Windows.Forms.TextBox();
            this.txtK39 = new System.Windows.Forms.TextBox();
            this.txtK49 = new System.Windows.Forms.TextBox();
            this.txtK59 = new System.Windows.Forms.TextBox();
            this.txtK69 = new System.Windows.Forms.TextBox();
            this.txtK79 = new System.Windows.Forms.TextBox();
            this.txtK89 = new System.Windows.Forms.TextBox();
            this.txtK3A = new System.Windows.Forms.TextBox();
            this.txtK4A = new System.Windows.Forms.TextBox();
            this.txtK5A = new System.Windows.Forms.TextBox();
            this.txtK6A = new System.Windows.Forms.TextBox();
            this.txtK7A = new System.Windows.Forms.TextBox();
            this.txtK8A = new System.Windows.Forms.TextBox();
            this.txtK3B = new System.Windows.Forms.TextBox();
            this.txtK4B = new System.Windows.Forms.TextBox();
            this.txtK5B = new System.Windows.Forms.TextBox();
            this.txtK6B = new System.Windows.Forms.TextBox();
            this.txtK7B = new System.Windows.Forms.TextBox();
            this.txtK8B = new System.Windows.Forms.TextBox();
            this.txtK3C = new System.Windows.Forms.TextBox();
            this.txtK4C = new System.Windows.Forms.TextBox();
            this.txtK5C = new System.Windows.Forms.TextBox();
            this.txtK6C = new System.Windows.Forms.TextBox();
            this.txtK7C = new System.Windows.Forms.TextBox();
            this.txtK8C = new System.Windows.Forms.TextBox();
            this.txtK3D = new System.Windows.Forms.TextBox();
            this.txtK4D = new System.Windows.Forms.TextBox();
            this.txtK5D = new System.Windows.Forms.TextBox();
            this.txtK6D = new System.Windows.Forms.TextBox();
            this.txtK7D = new System.Windows.Forms.TextBox();
            this.txtK8D = new System.Windows.Forms.TextBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDel = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.lstScales = new System.Windows.Forms.ListBox();
            this.cmbKeyType = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(41, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(16, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "IP";
            // 
            // txtIP
            // 
            this.txtIP.Location = new System.Drawing.Point(129, 26);
            this.txtIP.Name = "txtIP";
            this.txtIP.Size = new System.Drawing.Size(257, 21);
            this.txtIP.TabIndex = 1;
            this.txtIP.Text = "10.10.3.233";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(41, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(27, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "Port";
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(129, 53);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(257, 21);
            this.txtPort.TabIndex = 1;
            this.txtPort.Text = "20304";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(41, 83);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(39, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "Name";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(129, 80);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(257, 21);
            this.txtName.TabIndex = 1;
            this.txtName.Text = "Test Scale";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(414, 29);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(40, 12);
            this.label4.TabIndex = 0;
            this.label4.Text = "Model";
            // 
            // txtModel
            // 
            this.txtModel.Location = new System.Drawing.Point(502, 26);
            this.txtModel.Name = "txtModel";
            this.txtModel.Size = new System.Drawing.Size(257, 21);
            this.txtModel.TabIndex = 1;
            this.txtModel.Text = "CL5200";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(414, 83);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 12);
            this.label5.TabIndex = 0;
            this.label5.Text = "Key Type";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(41, 129);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(48, 12);
            this.label6.TabIndex = 0;
            this.label6.Text = "Key set";
            // 
            // txtK00
            // 
            this.txtK00.Location = new System.Drawing.Point(129, 126);
            this.txtK00.Name = "txtK00";
            this.txtK00.Size = new System.Drawing.Size(37, 21);
            this.txtK00.TabIndex = 1;
            this.txtK00.Text = "0x0E";
            // 
            // txtK01
            // 
            this.txtK01.Location = new System.Drawing.Point(172, 126);
            this.txtK01.Name = "txtK01";
            this.txtK01.Size = new System.Drawing.Size(37, 21);
            this.txtK01.TabIndex = 1;
            this.txtK01.Text = "0x01";
            // 
            // txtK02
            // 
            this.txtK02.Location = new System.Drawing.Point(215, 126);
            this.txtK02.Name = "txtK02";
            this.txtK02.Size = new System.Drawing.Size(37, 21);
            this.txtK02.TabIndex = 1;
            this.txtK02.Text = "0x02";
            // 
            // txtK03
            // 
            this.txtK03.Location = new System.Drawing.Point(258, 126);
            this.txtK03.Name = "txtK03";
            this.txtK03.Size = new System.Drawing.Size(37, 21);
            this.txtK03.TabIndex = 1;
            this.txtK03.Text = "0x03";
            // 
            // txtK04
            // 
            this.txtK04.Location = new System.Drawing.Point(301, 126);
            this.txtK04.Name = "txtK04";
            this.txtK04.Size = new System.Drawing.Size(37, 21);
            this.txtK04.TabIndex = 1;
            this.txtK04.Text = "0x04";
            // 
            // txtK05
            // 
            this.txtK05.Location = new System.Drawing.Point(344, 126);
            this.txtK05.Name = "txtK05";
            this.txtK05.Size = new System.Drawing.Size(37, 21);
            this.txtK05.TabIndex = 1;
            this.txtK05.Text = "0x05";
            // 
            // txtK06
            // 
            this.txtK06.Location = new System.Drawing.Point(387, 126);
            this.txtK06.Name = "txtK06";
            this.txtK06.Size = new System.Drawing.Size(37, 21);
            this.txtK06.TabIndex = 1;
            this.txtK06.Text = "0x06";
            // 
            // txtK07
            // 
            this.txtK07.Location = new System.Drawing.Point(430, 126);
            this.txtK07.Name = "txtK07";
            this.txtK07.Size = new System.Drawing.Size(37, 21);
            this.txtK07.TabIndex = 1;
            this.txtK07.Text = "0x07";
            // 
            // txtK10
            // 
            this.txtK10.Location = new System.Drawing.Point(129, 153);
            this.txtK10.Name = "txtK10";
            this.txtK10.Size = new System.Drawing.Size(37, 21);
            this.txtK10.TabIndex = 1;
            this.txtK10.Text = "0x10";
            // 
            // txtK11
            // 
            this.txtK11.Location = new System.Drawing.Point(172, 153);
            this.txtK11.Name = "txtK11";
            this.txtK11.Size = new System.Drawing.Size(37, 21);
            this.txtK11.TabIndex = 1;
            this.txtK11.Text = "0x00";
            // 
            // txtK12
            // 
            this.txtK12.Location = new System.Drawing.Point(215, 153);
            this.txtK12.Name = "txtK12";
            this.txtK12.Size = new System.Drawing.Size(37, 21);
            this.txtK12.TabIndex = 1;
            this.txtK12.Text = "0x00";
            // 
            // txtK13
            // 
            this.txtK13.Location = new System.Drawing.Point(258, 153);
            this.txtK13.Name = "txtK13";
            this.txtK13.Size = new System.Drawing.Size(37, 21);
            this.txtK13.TabIndex = 1;
            this.txtK13.Text = "0x00";
            // 
            // txtK14
            // 
            this.txtK14.Location = new System.Drawing.Point(301, 153);
            this.txtK14.Name = "txtK14";
            this.txtK14.Size = new System.Drawing.Size(37, 21);
            this.txtK14.TabIndex = 1;
            this.txtK14.Text = "0x00";
            // 
            // txtK15
            // 
            this.txtK15.Location = new System.Drawing.Point(344, 153);
            this.txtK15.Name = "txtK15";
            this.txtK15.Size = new System.Drawing.Size(37, 21);
            this.txtK15.TabIndex = 1;
            this.txtK15.Text = "0x00";
            // 
            // txtK16
            // 
            this.txtK16.Location = new System.Drawing.Point(387, 153);
            this.txtK16.Name = "txtK16";
            this.txtK16.Size = new System.Drawing.Size(37, 21);
            this.txtK16.TabIndex = 1;
            this.txtK16.Text = "0x00";
            // 
            // txtK17
            // 
            this.txtK17.Location = new System.Drawing.Point(430, 153);
            this.txtK17.Name = "txtK17";
            this.txtK17.Size = new System.Drawing.Size(37, 21);
            this.txtK17.TabIndex = 1;
            this.txtK17.Text = "0x00";
            // 
            // txtK20
            // 
            this.txtK20.Location = new System.Drawing.Point(129, 180);
            this.txtK20.Name = "txtK20";
            this.txtK20.Size = new System.Drawing.Size(37, 21);
            this.txtK20.TabIndex = 1;
            this.txtK20.Text = "0x20";
            // 
            // txtK21
            // 
            this.txtK21.Location = new System.Drawing.Point(172, 180);
            this.txtK21.Name = "txtK21";
            this.txtK21.Size = new System.Drawing.Size(37, 21);
            this.txtK21.TabIndex = 1;
            this.txtK21.Text = "0x00";
            // 
            // txtK22
            // 
            this.txtK22.Location = new System.Drawing.Point(215, 180);
            this.txtK22.Name = "txtK22";
            this.txtK22.Size = new System.Drawing.Size(37, 21);
            this.txtK22.TabIndex = 1;
            this.txtK22.Text = "0x00";
            // 
            // txtK23
            // 
            this.txtK23.Location = new System.Drawing.Point(258, 180);
            this.txtK23.Name = "txtK23";
            this.txtK23.Size = new System.Drawing.Size(37, 21);
            this.txtK23.TabIndex = 1;
            this.txtK23.Text = "0x00";
            // 
            // txtK24
            // 
            this.txtK24.Location = new System.Drawing.Point(301, 180);
            this.txtK24.Name = "txtK24";
            this.txtK24.Size = new System.Drawing.Size(37, 21);
            this.txtK24.TabIndex = 1;
            this.txtK24.Text = "0x00";
            // 
            // txtK25
            // 
            this.txtK25.Location = new System.Drawing.Point(344, 180);
            this.txtK25.Name = "txtK25";
            this.txtK25.Size = new System.Drawing.Size(37, 21);
            this.txtK25.TabIndex = 1;
            this.txtK25.Text = "0x00";
            // 
            // txtK26
            // 
            this.txtK26.Location = new System.Drawing.Point(387, 180);
            this.txtK26.Name = "txtK26";
            this.txtK26.Size = new System.Drawing.Size(37, 21);
            this.txtK26.TabIndex = 1;
            this.txtK26.Text = "0x00";
            // 
            // txtK27
            // 
            this.txtK27.Location = new System.Drawing.Point(430, 180);
            this.txtK27.Name = "txtK27";
            this.txtK27.Size = new System.Drawing.Size(37, 21);
            this.txtK27.TabIndex = 1;
            this.txtK27.Text = "0x00";
            // 
            // txtK30
            // 
            this.txtK30.Location = new System.Drawing.Point(129, 207);
            this.txtK30.Name = "txtK30";
            this.txtK30.Size = new System.Drawing.Size(37, 21);
            this.txtK30.TabIndex = 1;
            this.txtK30.Text = "0x30";
            // 
            // txtK31
            // 
            this.txtK31.Location = new System.Drawing.Point(172, 207);
            this.txtK31.Name = "txtK31";
            this.txtK31.Size = new System.Drawing.Size(37, 21);
            this.txtK31.TabIndex = 1;
            this.txtK31.Text = "0x00";
            // 
            // txtK32
            // 
            this.txtK32.Location = new System.Drawing.Point(215, 207);
            this.txtK32.Name = "txtK32";
            this.txtK32.Size = new System.Drawing.Size(37, 21);
            this.txtK32.TabIndex = 1;
            this.txtK32.Text = "0x00";
            // 
            // txtK33
            // 
            this.txtK33.Location = new System.Drawing.Point(258, 207);
            this.txtK33.Name = "txtK33";
            this.txtK33.Size = new System.Drawing.Size(37, 21);
            this.txtK33.TabIndex = 1;
            this.txtK33.Text = "0x00";
            // 
            // txtK34
            // 
            this.txtK34.Location = new System.Drawing.Point(301, 207);
            this.txtK34.Name = "txtK34";
            this.txtK34.Size = new System.Drawing.Size(37, 21);
            this.txtK34.TabIndex = 1;
            this.txtK34.Text = "0x00";
            // 
            // txtK35
            // 
            this.txtK35.Location = new System.Drawing.Point(344, 207);
            this.txtK35.Name = "txtK35";
            this.txtK35.Size = new System.Drawing.Size(37, 21);
            this.txtK35.TabIndex = 1;
            this.txtK35.Text = "0x00";
            // 
            // txtK36
            // 
            this.txtK36.Location = new System.Drawing.Point(387, 207);
            this.txtK36.Name = "txtK36";
            this.txtK36.Size = new System.Drawing.Size(37, 21);
            this.txtK36.TabIndex = 1;
            this.txtK36.Text = "0x00";
            // 
            // txtK37
            // 
            this.txtK37.Location = new System.Drawing.Point(430, 207);
            this.txtK37.Name = "txtK37";
            this.txtK37.Size = new System.Drawing.Size(37, 21);
            this.txtK37.TabIndex = 1;
            this.txtK37.Text = "0x00";
            // 
            // txtK40
            // 
            this.txtK40.Location = new System.Drawing.Point(129, 234);
            this.txtK40.Name = "txtK40";
            this.txtK40.Size = new System.Drawing.Size(37, 21);
            this.txtK40.TabIndex = 1;
            this.txtK40.Text = "0x40";
            // 
            // txtK41
            // 
            this.txtK41.Location = new System.Drawing.Point(172, 234);
            this.txtK41.Name = "txtK41";
            this.txtK41.Size = new System.Drawing.Size(37, 21);
            this.txtK41.TabIndex = 1;
            this.txtK41.Text = "0x00";
            // 
            // txtK42
            // 
            this.txtK42.Location = new System.Drawing.Point(215, 234);
            this.txtK42.Name = "txtK42";
            this.txtK42.Size = new System.Drawing.Size(37, 21);
            this.txtK42.TabIndex = 1;
            this.txtK42.Text = "0x00";
            // 
            // txtK43
            // 
            this.txtK43.Location = new System.Drawing.Point(258, 234);
            this.txtK43.Name = "txtK43";
            this.txtK43.Size = new System.Drawing.Size(37, 21);
            this.txtK43.TabIndex = 1;
            this.txtK43.Text = "0x00";
            // 
            // txtK44
            // 
            this.txtK44.Location = new System.Drawing.Point(301, 234);
            this.txtK44.Name = "txtK44";
            this.txtK44.Size = new System.Drawing.Size(37, 21);
            this.txtK44.TabIndex = 1;
            this.txtK44.Text = "0x00";
            // 
            // txtK45
            // 
            this.txtK45.Location = new System.Drawing.Point(344, 234);
            this.txtK45.Name = "txtK45";
            this.txtK45.Size = new System.Drawing.Size(37, 21);
            this.txtK45.TabIndex = 1;
            this.txtK45.Text = "0x00";
            // 
            // txtK46
            // 
            this.txtK46.Location = new System.Drawing.Point(387, 234);
            this.txtK46.Name = "txtK46";
            this.txtK46.Size = new System.Drawing.Size(37, 21);
            this.txtK46.TabIndex = 1;
            this.txtK46.Text = "0x00";
            // 
            // txtK47
            // 
            this.txtK47.Location = new System.Drawing.Point(430, 234);
            this.txtK47.Name = "txtK47";
            this.txtK47.Size = new System.Drawing.Size(37, 21);
            this.txtK47.TabIndex = 1;
            this.txtK47.Text = "0x00";
            // 
            // txtK50
            // 
            this.txtK50.Location = new System.Drawing.Point(129, 261);
            this.txtK50.Name = "txtK50";
            this.txtK50.Size = new System.Drawing.Size(37, 21);
            this.txtK50.TabIndex = 1;
            this.txtK50.Text = "0x50";
            // 
            // txtK51
            // 
            this.txtK51.Location = new System.Drawing.Point(172, 261);
            this.txtK51.Name = "txtK51";
            this.txtK51.Size = new System.Drawing.Size(37, 21);
            this.txtK51.TabIndex = 1;
            this.txtK51.Text = "0x00";
            // 
            // txtK52
            // 
            this.txtK52.Location = new System.Drawing.Point(215, 261);
            this.txtK52.Name = "txtK52";
            this.txtK52.Size = new System.Drawing.Size(37, 21);
            this.txtK52.TabIndex = 1;
            this.txtK52.Text = "0x00";
            // 
            // txtK53
            // 
            this.txtK53.Location = new System.Drawing.Point(258, 261);
            this.txtK53.Name = "txtK53";
            this.txtK53.Size = new System.Drawing.Size(37, 21);
            this.txtK53.TabIndex = 1;
            this.txtK53.Text = "0x00";
            // 
            // txtK54
            // 
            this.txtK54.Location = new System.Drawing.Point(301, 261);
            this.txtK54.Name = "txtK54";
            this.txtK54.Size = new System.Drawing.Size(37, 21);
            this.txtK54.TabIndex = 1;
            this.txtK54.Text = "0x00";
            // 
            // txtK55
            // 
            this.txtK55.Location = new System.Drawing.Point(344, 261);
            this.txtK55.Name = "txtK55";
            this.txtK55.Size = new System.Drawing.Size(37, 21);
            this.txtK55.TabIndex = 1;
            this.txtK55.Text = "0x00";
            // 
            // txtK56
            // 
            this.txtK56.Location = new System.Drawing.Point(387, 261);
            this.txtK56.Name = "txtK56";
            this.txtK56.Size = new System.Drawing.Size(37, 21);
            this.txtK56.TabIndex = 1;
            this.txtK56.Text = "0x00";
            // 
            // txtK57
            // 
            this.txtK57.Location = new System.Drawing.Point(430, 261);
            this.txtK57.Name = "txtK57";
            this.txtK57.Size = new System.Drawing.Size(37, 21);
            this.txtK57.TabIndex = 1;
            this.txtK57.Text = "0x00";
            // 
            // txtK60
            // 
            this.txtK60.Location = new System.Drawing.Point(129, 288);
            this.txtK60.Name = "txtK60";
            this.txtK60.Size = new System.Drawing.Size(37, 21);
            this.txtK60.TabIndex = 1;
            this.txtK60.Text = "0x60";
            // 
            // txtK61
            // 
            this.txtK61.Location = new System.Drawing.Point(172, 288);
            this.txtK61.Name = "txtK61";
            this.txtK61.Size = new System.Drawing.Size(37, 21);
            this.txtK61.TabIndex = 1;
            this.txtK61.Text = "0x00";
            // 
            // txtK62
            // 
            this.txtK62.Location = new System.Drawing.Point(215, 288);
            this.txtK62.Name = "txtK62";
            this.txtK62.Size = new System.Drawing.Size(37, 21);
            this.txtK62.TabIndex = 1;
            this.txtK62.Text = "0x00";
            // 
            // txtK63
            // 
            this.txtK63.Location = new System.Drawing.Point(258, 288);
            this.txtK63.Name = "txtK63";
            this.txtK63.Size = new System.Drawing.Size(37, 21);
            this.txtK63.TabIndex = 1;
            this.txtK63.Text = "0x00";
            // 
            // txtK64
            // 
            this.txtK64.Location = new System.Drawing.Point(301, 288);
            this.txtK64.Name = "txtK64";
            this.txtK64.Size = new System.Drawing.Size(37, 21);
            this.txtK64.TabIndex = 1;
            this.txtK64.Text = "0x00";
            // 
            // txtK65
            // 
            this.txtK65.Location = new System.Drawing.Point(344, 288);
            this.txtK65.Name = "txtK65";
            this.txtK65.Size = new System.Drawing.Size(37, 21);
            this.txtK65.TabIndex = 1;
            this.txtK65.Text = "0x00";
            // 
            // txtK66
            // 
            this.txtK66.Location = new System.Drawing.Point(387, 288);
            this.txtK66.Name = "txtK66";
            this.txtK66.Size = new System.Drawing.Size(37, 21);
            this.txtK66.TabIndex = 1;
            this.txtK66.Text = "0x00";
            // 
            // txtK67
            // 
            this.txtK67.Location = new System.Drawing.Point(430, 288);
            this.txtK67.Name = "txtK67";
            this.txtK67.Size = new System.Drawing.Size(37, 21);
            this.txtK67.TabIndex = 1;
            this.txtK67.Text = "0x00";
            // 
            // txtK70
            // 
            this.txtK70.Location = new System.Drawing.Point(129, 315);
            this.txtK70.Name = "txtK70";
            this.txtK70.Size = new System.Drawing.Size(37, 21);
            this.txtK70.TabIndex = 1;
            this.txtK70.Text = "0x70";
            // 
            // txtK71
            // 
            this.txtK71.Location = new System.Drawing.Point(172, 315);
            this.txtK71.Name = "txtK71";
            this.txtK71.Size = new System.Drawing.Size(37, 21);
            this.txtK71.TabIndex = 1;
            this.txtK71.Text = "0x00";
            // 
            // txtK72
            // 
            this.txtK72.Location = new System.Drawing.Point(215, 315);
            this.txtK72.Name = "txtK72";
            this.txtK72.Size = new System.Drawing.Size(37, 21);
            this.txtK72.TabIndex = 1;
            this.txtK72.Text = "0x00";
            // 
            // txtK73
            // 
            this.txtK73.Location = new System.Drawing.Point(258, 315);
            this.txtK73.Name = "txtK73";
            this.txtK73.Size = new System.Drawing.Size(37, 21);
            this.txtK73.TabIndex = 1;
            this.txtK73.Text = "0x00";
            // 
            // txtK74
            // 
            this.txtK74.Location = new System.Drawing.Point(301, 315);
            this.txtK74.Name = "txtK74";
            this.txtK74.Size = new System.Drawing.Size(37, 21);
            this.txtK74.TabIndex = 1;
            this.txtK74.Text = "0x00";
            // 
            // txtK75
            // 
            this.txtK75.Location = new System.Drawing.Point(344, 315);
            this.txtK75.Name = "txtK75";
            this.txtK75.Size = new System.Drawing.Size(37, 21);
            this.txtK75.TabIndex = 1;
            this.txtK75.Text = "0x00";
            // 
            // txtK76
            // 
            this.txtK76.Location = new System.Drawing.Point(387, 315);
            this.txtK76.Name = "txtK76";
            this.txtK76.Size = new System.Drawing.Size(37, 21);
            this.txtK76.TabIndex = 1;
            this.txtK76.Text = "0x00";
            // 
            // txtK77
            // 
            this.txtK77.Location = new System.Drawing.Point(430, 315);
            this.txtK77.Name = "txtK77";
            this.txtK77.Size = new System.Drawing.Size(37, 21);
            this.txtK77.TabIndex = 1;
            this.txtK77.Text = "0x00";
            // 
            // txtK80
            // 
            this.txtK80.Location = new System.Drawing.Point(129, 342);
            this.txtK80.Name = "txtK80";
            this.txtK80.Size = new System.Drawing.Size(37, 21);
            this.txtK80.TabIndex = 1;
            this.txtK80.Text = "0x80";
            // 
            // txtK81
            // 
            this.txtK81.Location = new System.Drawing.Point(172, 342);
            this.txtK81.Name = "txtK81";
            this.txtK81.Size = new System.Drawing.Size(37, 21);
            this.txtK81.TabIndex = 1;
            this.txtK81.Text = "0x00";
            // 
            // txtK82
            // 
            this.txtK82.Location = new System.Drawing.Point(215, 342);
            this.txtK82.Name = "txtK82";
            this.txtK82.Size = new System.Drawing.Size(37, 21);
            this.txtK82.TabIndex = 1;
            this.txtK82.Text = "0x00";
            // 
            // txtK83
            // 
            this.txtK83.Location = new System.Drawing.Point(258, 342);
            this.txtK83.Name = "txtK83";
            this.txtK83.Size = new System.Drawing.Size(37, 21);
            this.txtK83.TabIndex = 1;
            this.txtK83.Text = "0x00";
            // 
            // txtK84
            // 
            this.txtK84.Location = new System.Drawing.Point(301, 342);
            this.txtK84.Name = "txtK84";
            this.txtK84.Size = new System.Drawing.Size(37, 21);
            this.txtK84.TabIndex = 1;
            this.txtK84.Text = "0x00";
            // 
            // txtK85
            // 
            this.txtK85.Location = new System.Drawing.Point(344, 342);
            this.txtK85.Name = "txtK85";
            this.txtK85.Size = new System.Drawing.Size(37, 21);
            this.txtK85.TabIndex = 1;
            this.txtK85.Text = "0x00";
            // 
            // txtK86
            // 
            this.txtK86.Location = new System.Drawing.Point(387, 342);
            this.txtK86.Name = "txtK86";
            this.txtK86.Size = new System.Drawing.Size(37, 21);
            this.txtK86.TabIndex = 1;
            this.txtK86.Text = "0x00";
            // 
            // txtK87
            // 
            this.txtK87.Location = new System.Drawing.Point(430, 342);
            this.txtK87.Name = "txtK87";
            this.txtK87.Size = new System.Drawing.Size(37, 21);
            this.txtK87.TabIndex = 1;
            this.txtK87.Text = "0x00";
            // 
            // txtK38
            // 
            this.txtK38.Location = new System.Drawing.Point(502, 207);
            this.txtK38.Name = "txtK38";
            this.txtK38.Size = new System.Drawing.Size(37, 21);
            this.txtK38.TabIndex = 1;
            this.txtK38.Text = "0x08";
            // 
            // txtK48
            // 
            this.txtK48.Location = new System.Drawing.Point(502, 234);
            this.txtK48.Name = "txtK48";
            this.txtK48.Size = new System.Drawing.Size(37, 21);
            this.txtK48.TabIndex = 1;
            this.txtK48.Text = "0x00";
            // 
            // txtK58
            // 
            this.txtK58.Location = new System.Drawing.Point(502, 261);
            this.txtK58.Name = "txtK58";
            this.txtK58.Size = new System.Drawing.Size(37, 21);
            this.txtK58.TabIndex = 1;
            this.txtK58.Text = "0x00";
            // 
            // txtK68
            // 
            this.txtK68.Location = new System.Drawing.Point(502, 288);
            this.txtK68.Name = "txtK68";
            this.txtK68.Size = new System.Drawing.Size(37, 21);
            this.txtK68.TabIndex = 1;
            this.txtK68.Text = "0x00";
            // 
            // txtK78
            // 
            this.txtK78.Location = new System.Drawing.Point(502, 315);
            this.txtK78.Name = "txtK78";
            this.txtK78.Size = new System.Drawing.Size(37, 21);
            this.txtK78.TabIndex = 1;
            this.txtK78.Text = "0x00";
            // 
            // txtK88
            // 
            this.txtK88.Location = new System.Drawing.Point(502, 342);
            this.txtK88.Name = "txtK88";
            this.txtK88.Size = new System.Drawing.Size(37, 21);
            this.txtK88.TabIndex = 1;
            this.txtK88.Text = "0x00";
            // 
            // txtK39
            // 
            this.txtK39.Location = new System.Drawing.Point(545, 207);
            this.txtK39.Name = "txtK39";
            this.txtK39.Size = new System.Drawing.Size(37, 21);
            this.txtK39.TabIndex = 1;
            this.txtK39.Text = "0x09";
            // 
            // txtK49
            // 
            this.txtK49.Location = new System.Drawing.Point(545, 234);
            this.txtK49.Name = "txtK49";
            this.txtK49.Size = new System.Drawing.Size(37, 21);
            this.txtK49.TabIndex = 1;
            this.txtK49.Text = "0x00";
            // 
            // txtK59
            // 
            this.txtK59.Location = new System.Drawing.Point(545, 261);
            this.txtK59.Name = "txtK59";
            this.txtK59.Size = new System.Drawing.Size(37, 21);
            this.txtK59.TabIndex = 1;
            this.txtK59.Text = "0x00";
            // 
            // txtK69
            // 
            this.txtK69.Location = new System.Drawing.Point(545, 288);
            this.txtK69.Name = "txtK69";
            this.txtK69.Size = new System.Drawing.Size(37, 21);
            this.txtK69.TabIndex = 1;
            this.txtK69.Text = "0x00";
            // 
            // txtK79
            // 
            this.txtK79.Location = new System.Drawing.Point(545, 315);
            this.txtK79.Name = "txtK79";
            this.txtK79.Size = new System.Drawing.Size(37, 21);
            this.txtK79.TabIndex = 1;
            this.txtK79.Text = "0x00";
            // 
            // txtK89
            // 
            this.txtK89.Location = new System.Drawing.Point(545, 342);
            this.txtK89.Name = "txtK89";
            this.txtK89.Size = new System.Drawing.Size(37, 21);
            this.txtK89.TabIndex = 1;
            this.txtK89.Text = "0x00";
            // 
            // txtK3A
            // 
            this.txtK3A.Location = new System.Drawing.Point(588, 207);
            this.txtK3A.Name = "txtK3A";
            this.txtK3A.Size = new System.Drawing.Size(37, 21);
            this.txtK3A.TabIndex = 1;
            this.txtK3A.Text = "0x0A";
            // 
            // txtK4A
            // 
            this.txtK4A.Location = new System.Drawing.Point(588, 234);
            this.txtK4A.Name = "txtK4A";
            this.txtK4A.Size = new System.Drawing.Size(37, 21);
            this.txtK4A.TabIndex = 1;
            this.txtK4A.Text = "0x00";
            // 
            // txtK5A
            // 
            this.txtK5A.Location = new System.Drawing.Point(588, 261);
            this.txtK5A.Name = "txtK5A";
            this.txtK5A.Size = new System.Drawing.Size(37, 21);
            this.txtK5A.TabIndex = 1;
            this.txtK5A.Text = "0x00";
            // 
            // txtK6A
            // 
            this.txtK6A.Location = new System.Drawing.Point(588, 288);
            this.txtK6A.Name = "txtK6A";
            this.txtK6A.Size = new System.Drawing.Size(37, 21);
            this.txtK6A.TabIndex = 1;
            this.txtK6A.Text = "0x00";
            // 
            // txtK7A
            // 
            this.txtK7A.Location = new System.Drawing.Point(588, 315);
            this.txtK7A.Name = "txtK7A";
            this.txtK7A.Size = new System.Drawing.Size(37, 21);
            this.txtK7A.TabIndex = 1;
            this.txtK7A.Text = "0x00";
            // 
            // txtK8A
            // 
            this.txtK8A.Location = new System.Drawing.Point(588, 342);
            this.txtK8A.Name = "txtK8A";
            this.txtK8A.Size = new System.Drawing.Size(37, 21);
            this.txtK8A.TabIndex = 1;
            this.txtK8A.Text = "0x00";
            // 
            // txtK3B
            // 
            this.txtK3B.Location = new System.Drawing.Point(631, 207);
            this.txtK3B.Name = "txtK3B";
            this.txtK3B.Size = new System.Drawing.Size(37, 21);
            this.txtK3B.TabIndex = 1;
            this.txtK3B.Text = "0x0B";
            // 
            // txtK4B
            // 
            this.txtK4B.Location = new System.Drawing.Point(631, 234);
            this.txtK4B.Name = "txtK4B";
            this.txtK4B.Size = new System.Drawing.Size(37, 21);
            this.txtK4B.TabIndex = 1;
            this.txtK4B.Text = "0x00";
            // 
            // txtK5B
            // 
            this.txtK5B.Location = new System.Drawing.Point(631, 261);
            this.txtK5B.Name = "txtK5B";
            this.txtK5B.Size = new System.Drawing.Size(37, 21);
            this.txtK5B.TabIndex = 1;
            this.txtK5B.Text = "0x00";
            // 
            // txtK6B
            // 
            this.txtK6B.Location = new System.Drawing.Point(631, 288);
            this.txtK6B.Name = "txtK6B";
            this.txtK6B.Size = new System.Drawing.Size(37, 21);
            this.txtK6B.TabIndex = 1;
            this.txtK6B.Text = "0x00";
            // 
            // txtK7B
            // 
            this.txtK7B.Location = new System.Drawing.Point(631, 315);
            this.txtK7B.Name = "txtK7B";
            this.txtK7B.Size = new System.Drawing.Size(37, 21);
            this.txtK7B.TabIndex = 1;
            this.txtK7B.Text = "0x00";
            // 
            // txtK8B
            // 
            this.txtK8B.Location = new System.Drawing.Point(631, 342);
            this.txtK8B.Name = "txtK8B";
            this.txtK8B.Size = new System.Drawing.Size(37, 21);
            this.txtK8B.TabIndex = 1;
            this.txtK8B.Text = "0x00";
            // 
            // txtK3C
            // 
            this.txtK3C.Location = new System.Drawing.Point(674, 207);
            this.txtK3C.Name = "txtK3C";
            this.txtK3C.Size = new System.Drawing.Size(37, 21);
            this.txtK3C.TabIndex = 1;
            this.txtK3C.Text = "0x0C";
            // 
            // txtK4C
            // 
            this.txtK4C.Location = new System.Drawing.Point(674, 234);
            this.txtK4C.Name = "txtK4C";
            this.txtK4C.Size = new System.Drawing.Size(37, 21);
            this.txtK4C.TabIndex = 1;
            this.txtK4C.Text = "0x00";
            // 
            // txtK5C
            // 
            this.txtK5C.Location = new System.Drawing.Point(674, 261);
            this.txtK5C.Name = "txtK5C";
            this.txtK5C.Size = new System.Drawing.Size(37, 21);
            this.txtK5C.TabIndex = 1;
            this.txtK5C.Text = "0x00";
            // 
            // txtK6C
            // 
            this.txtK6C.Location = new System.Drawing.Point(674, 288);
            this.txtK6C.Name = "txtK6C";
            this.txtK6C.Size = new System.Drawing.Size(37, 21);
            this.txtK6C.TabIndex = 1;
            this.txtK6C.Text = "0x00";
            // 
            // txtK7C
            // 
            this.txtK7C.Location = new System.Drawing.Point(674, 315);
            this.txtK7C.Name = "txtK7C";
            this.txtK7C.Size = new System.Drawing.Size(37, 21);
            this.txtK7C.TabIndex = 1;
            this.txtK7C.Text = "0x00";
            // 
            // txtK8C
            // 
            this.txtK8C.Location = new System.Drawing.Point(674, 342);
            this.txtK8C.Name = "txtK8C";
            this.txtK8C.Size = new System.Drawing.Size(37, 21);
            this.txtK8C.TabIndex = 1;
            this.txtK8C.Text = "0x00";
            // 
            // txtK3D
            // 
            this.txtK3D.Location = new System.Drawing.Point(717, 207);
            this.txtK3D.Name = "txtK3D";
            this.txtK3D.Size = new System.Drawing.Size(37, 21);
            this.txtK3D.TabIndex = 1;
            this.txtK3D.Text = "0x0D";
            // 
            // txtK4D
            // 
            this.txtK4D.Location = new System.Drawing.Point(717, 234);
            this.txtK4D.Name = "txtK4D";
            this.txtK4D.Size = new System.Drawing.Size(37, 21);
            this.txtK4D.TabIndex = 1;
            this.txtK4D.Text = "0x00";
            // 
            // txtK5D
            // 
            this.txtK5D.Location = new System.Drawing.Point(717, 261);
            this.txtK5D.Name = "txtK5D";
            this.txtK5D.Size = new System.Drawing.Size(37, 21);
            this.txtK5D.TabIndex = 1;
            this.txtK5D.Text = "0x00";
            // 
            // txtK6D
            // 
            this.txtK6D.Location = new System.Drawing.Point(717, 288);
            this.txtK6D.Name = "txtK6D";
            this.txtK6D.Size = new System.Drawing.Size(37, 21);
            this.txtK6D.TabIndex = 1;
            this.txtK6D.Text = "0x00";
            // 
            // txtK7D
            // 
            this.txtK7D.Location = new System.Drawing.Point(717, 315);
            this.txtK7D.Name = "txtK7D";
            this.txtK7D.Size = new System.Drawing.Size(37, 21);
            this.txtK7D.TabIndex = 1;
            this.txtK7D.Text = "0x00";
            // 
            // txtK8D
            // 
            this.txtK8D.Location = new System.Drawing.Point(717, 342);
            this.txtK8D.Name = "txtK8D";
            this.txtK8D.Size = new System.Drawing.Size(37, 21);
            this.txtK8D.TabIndex = 1;
            this.txtK8D.Text = "0x00";
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(241, 391);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(110, 27);
            this.btnAdd.TabIndex = 2;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDel
            // 
            this.btnDel.Location = new System.Drawing.Point(357, 391);
            this.btnDel.Name = "btnDel";
            this.btnDel.Size = new System.Drawing.Size(110, 27);
            this.btnDel.TabIndex = 2;
            this.btnDel.Text = "Del";
            this.btnDel.UseVisualStyleBackColor = true;
            this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(41, 439);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(61, 12);
            this.label7.TabIndex = 0;
            this.label7.Text = "Scale List";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(473, 391);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(110, 27);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // lstScales
            // 
            this.lstScales.FormattingEnabled = true;
            this.lstScales.ItemHeight = 12;
            this.lstScales.Location = new System.Drawing.Point(129, 437);
            this.lstScales.Name = "lstScales";
            this.lstScales.Size = new System.Drawing.Size(624, 244);
            this.lstScales.TabIndex = 3;
            this.lstScales.SelectedIndexChanged += new System.EventHandler(this.lstScales_SelectedIndexChanged);
            // 
            // cmbKeyType
            // 
            this.cmbKeyType.FormattingEnabled = true;
            this.cmbKeyType.Items.AddRange(new object[] {
            "P",
            "B",
            "D",
            "S",
            "H"});
            this.cmbKeyType.Location = new System.Drawing.Point(504, 56);
            this.cmbKeyType.Name = "cmbKeyType";
            this.cmbKeyType.Size = new System.Drawing.Size(254, 20);
            this.cmbKeyType.TabIndex = 4;
            this.cmbKeyType.Text = "P";
            // 
            // frmScale
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(799, 712);
            this.ControlBox = false;
            this.Controls.Add(this.cmbKeyType);
            this.Controls.Add(this.lstScales);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnDel);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtModel);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtK8D);
            this.Controls.Add(this.txtK87);
            this.Controls.Add(this.txtK7D);
            this.Controls.Add(this.txtK77);
            this.Controls.Add(this.txtK6D);
            this.Controls.Add(this.txtK67);
            this.Controls.Add(this.txtK5D);
            this.Controls.Add(this.txtK57);
            this.Controls.Add(this.txtK4D);
            this.Controls.Add(this.txtK47);
            this.Controls.Add(this.txtK3D);
            this.Controls.Add(this.txtK37);
            this.Controls.Add(this.txtK27);
            this.Controls.Add(this.txtK17);
            this.Controls.Add(this.txtK07);
            this.Controls.Add(this.txtK8C);
            this.Controls.Add(this.txtK86);
            this.Controls.Add(this.txtK7C);
            this.Controls.Add(this.txtK76);
            this.Controls.Add(this.txtK6C);
            this.Controls.Add(this.txtK66);
            this.Controls.Add(this.txtK5C);
            this.Controls.Add(this.txtK56);
            this.Controls.Add(this.txtK4C);
            this.Controls.Add(this.txtK46);
            this.Controls.Add(this.txtK3C);
            this.Controls.Add(this.txtK36);
            this.Controls.Add(this.txtK26);
            this.Controls.Add(this.txtK16);
            this.Controls.Add(this.txtK06);
            this.Controls.Add(this.txtK8B);
            this.Controls.Add(this.txtK85);
            this.Controls.Add(this.txtK7B);
            this.Controls.Add(this.txtK75);
            this.Controls.Add(this.txtK6B);
            this.Controls.Add(this.txtK65);
            this.Controls.Add(this.txtK5B);
            this.Controls.Add(this.txtK55);
            this.Controls.Add(this.txtK4B);
            this.Controls.Add(this.txtK45);
            this.Controls.Add(this.txtK3B);
            this.Controls.Add(this.txtK35);
            this.Controls.Add(this.txtK25);
            this.Controls.Add(this.txtK15);
            this.Controls.Add(this.txtK05);
            this.Controls.Add(this.txtK8A);
            this.Controls.Add(this.txtK84);
            this.Controls.Add(this.txtK7A);
            this.Controls.Add(this.txtK74);
            this.Controls.Add(this.txtK6A);
            this.Controls.Add(this.txtK64);
            this.Controls.Add(this.txtK5A);
            this.Controls.Add(this.txtK54);
            this.Controls.Add(this.txtK4A);
            this.Controls.Add(this.txtK44);
            this.Controls.Add(this.txtK3A);
            this.Controls.Add(this.txtK34);
            this.Controls.Add(this.txtK24);
            this.Controls.Add(this.txtK14);
            this.Controls.Add(this.txtK04);
            this.Controls.Add(this.txtK89);
            this.Controls.Add(this.txtK83);
            this.Controls.Add(this.txtK79);
            this.Controls.Add(this.txtK73);
            this.Controls.Add(this.txtK69);
            this.Controls.Add(this.txtK63);
            this.Controls.Add(this.txtK59);
            this.Controls.Add(this.txtK53);
            this.Controls.Add(this.txtK49);
            this.Controls.Add(this.txtK43);
            this.Controls.Add(this.txtK39);
            this.Controls.Add(this.txtK33);
            this.Controls.Add(this.txtK23);
            this.Controls.Add(this.txtK13);
            this.Controls.Add(this.txtK03);
            this.Controls.Add(this.txtK88);
            this.Controls.Add(this.txtK82);
            this.Controls.Add(this.txtK78);
            this.Controls.Add(this.txtK72);
            this.Controls.Add(this.txtK68);
            this.Controls.Add(this.txtK62);
            this.Controls.Add(this.txtK58);
            this.Controls.Add(this.txtK52);
            this.Controls.Add(this.txtK48);
            this.Controls.Add(this.txtK42);
            this.Controls.Add(this.txtK38);
            this.Controls.Add(this.txtK32);
            this.Controls.Add(this.txtK22);
            this.Controls.Add(this.txtK12);
            this.Controls.Add(this.txtK02);
            this.Controls.Add(this.txtK81);
            this.Controls.Add(this.txtK71);
            this.Controls.Add(this.txtK61);
            this.Controls.Add(this.txtK51);
            this.Controls.Add(this.txtK41);
            this.Controls.Add(this.txtK31);
            this.Controls.Add(this.txtK21);
            this.Controls.Add(this.txtK11);
            this.Controls.Add(this.txtK01);
            this.Controls.Add(this.txtK80);
            this.Controls.Add(this.txtK70);
            this.Controls.Add(this.txtK60);
            this.Controls.Add(this.txtK50);
            this.Controls.Add(this.txtK40);
            this.Controls.Add(this.txtK30);
            this.Controls.Add(this.txtK20);
            this.Controls.Add(this.txtK10);
            this.Controls.Add(this.txtK00);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtIP);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmScale";
            this.Text = "frmScale";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtIP;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtModel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtK00;
        private System.Windows.Forms.TextBox txtK01;
        private System.Windows.Forms.TextBox txtK02;
        private System.Windows.Forms.TextBox txtK03;
        private System.Windows.Forms.TextBox txtK04;
        private System.Windows.Forms.TextBox txtK05;
        private System.Windows.Forms.TextBox txtK06;
        private System.Windows.Forms.TextBox txtK07;
        private System.Windows.Forms.TextBox txtK10;
        private System.Windows.Forms.TextBox txtK11;
        private System.Windows.Forms.TextBox txtK12;
        private System.Windows.Forms.TextBox txtK13;
        private System.Windows.Forms.TextBox txtK14;
        private System.Windows.Forms.TextBox txtK15;
        private System.Windows.Forms.TextBox txtK16;
        private System.Windows.Forms.TextBox txtK17;
        private System.Windows.Forms.TextBox txtK20;
        private System.Windows.Forms.TextBox txtK21;
        private System.Windows.Forms.TextBox txtK22;
        private System.Windows.Forms.TextBox txtK23;
        private System.Windows.Forms.TextBox txtK24;
        private System.Windows.Forms.TextBox txtK25;
        private System.Windows.Forms.TextBox txtK26;
        private System.Windows.Forms.TextBox txtK27;
        private System.Windows.Forms.TextBox txtK30;
        private System.Windows.Forms.TextBox txtK31;
        private System.Windows.Forms.TextBox txtK32;
        private System.Windows.Forms.TextBox txtK33;
        private System.Windows.Forms.TextBox txtK34;
        private System.Windows.Forms.TextBox txtK35;
        private System.Windows.Forms.TextBox txtK36;
        private System.Windows.Forms.TextBox txtK37;
        private System.Windows.Forms.TextBox txtK40;
        private System.Windows.Forms.TextBox txtK41;
        private System.Windows.Forms.TextBox txtK42;
        private System.Windows.Forms.TextBox txtK43;
        private System.Windows.Forms.TextBox txtK44;
        private System.Windows.Forms.TextBox txtK45;
        private System.Windows.Forms.TextBox txtK46;
        private System.Windows.Forms.TextBox txtK47;
        private System.Windows.Forms.TextBox txtK50;
        private System.Windows.Forms.TextBox txtK51;
        private System.Windows.Forms.TextBox txtK52;
        private System.Windows.Forms.TextBox txtK53;
        private System.Windows.Forms.TextBox txtK54;
        private System.Windows.Forms.TextBox txtK55;
        private System.Windows.Forms.TextBox txtK56;
        private System.Windows.Forms.TextBox txtK57;
        private System.Windows.Forms.TextBox txtK60;
        private System.Windows.Forms.TextBox txtK61;
        private System.Windows.Forms.TextBox txtK62;
        private System.Windows.Forms.TextBox txtK63;
        private System.Windows.Forms.TextBox txtK64;
        private System.Windows.Forms.TextBox txtK65;
        private System.Windows.Forms.TextBox txtK66;
        private System.Windows.Forms.TextBox txtK67;
        private System.Windows.Forms.TextBox txtK70;
        private System.Windows.Forms.TextBox txtK71;
        private System.Windows.Forms.TextBox txtK72;
        private System.Windows.Forms.TextBox txtK73;
        private System.Windows.Forms.TextBox txtK74;
        private System.Windows.Forms.TextBox txtK75;
        private System.Windows.Forms.TextBox txtK76;
        private System.Windows.Forms.TextBox txtK77;
        private System.Windows.Forms.TextBox txtK80;
        private System.Windows.Forms.TextBox txtK81;
        private System.Windows.Forms.TextBox txtK82;
        private System.Windows.Forms.TextBox txtK83;
        private System.Windows.Forms.TextBox txtK84;
        private System.Windows.Forms.TextBox txtK85;
        private System.Windows.Forms.TextBox txtK86;
        private System.Windows.Forms.TextBox txtK87;
        private System.Windows.Forms.TextBox txtK38;
        private System.Windows.Forms.TextBox txtK48;
        private System.Windows.Forms.TextBox txtK58;
        private System.Windows.Forms.TextBox txtK68;
        private System.Windows.Forms.TextBox txtK78;
        private System.Windows.Forms.TextBox txtK88;
        private System.Windows.Forms.TextBox txtK39;
        private System.Windows.Forms.TextBox txtK49;
        private System.Windows.Forms.TextBox txtK59;
        private System.Windows.Forms.TextBox txtK69;
        private System.Windows.Forms.TextBox txtK79;
        private System.Windows.Forms.TextBox txtK89;
        private System.Windows.Forms.TextBox txtK3A;
        private System.Windows.Forms.TextBox txtK4A;
        private System.Windows.Forms.TextBox txtK5A;
        private System.Windows.Forms.TextBox txtK6A;
        private System.Windows.Forms.TextBox txtK7A;
        private System.Windows.Forms.TextBox txtK8A;
        private System.Windows.Forms.TextBox txtK3B;
        private System.Windows.Forms.TextBox txtK4B;
        private System.Windows.Forms.TextBox txtK5B;
        private System.Windows.Forms.TextBox txtK6B;
        private System.Windows.Forms.TextBox txtK7B;
        private System.Windows.Forms.TextBox txtK8B;
        private System.Windows.Forms.TextBox txtK3C;
        private System.Windows.Forms.TextBox txtK4C;
        private System.Windows.Forms.TextBox txtK5C;
        private System.Windows.Forms.TextBox txtK6C;
        private System.Windows.Forms.TextBox txtK7C;
        private System.Windows.Forms.TextBox txtK8C;
        private System.Windows.Forms.TextBox txtK3D;
        private System.Windows.Forms.TextBox txtK4D;
        private System.Windows.Forms.TextBox txtK5D;
        private System.Windows.Forms.TextBox txtK6D;
        private System.Windows.Forms.TextBox txtK7D;
        private System.Windows.Forms.TextBox txtK8D;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnDel;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.ListBox lstScales;
        private System.Windows.Forms.ComboBox cmbKeyType;
    }
}
