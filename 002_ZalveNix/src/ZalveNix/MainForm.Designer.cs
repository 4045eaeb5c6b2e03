using System;
using System.IO.Ports;
using System.Threading;
using System.Collections.Generic;
using System.Resources;

namespace ZalveNix
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.ImageList = new System.Windows.Forms.ImageList(this.components);
            this.startTimer = new System.Windows.Forms.Timer(this.components);
            this.statusGroupBox = new System.Windows.Forms.GroupBox();
            this.butLabel = new System.Windows.Forms.Label();
            this.pwrLabel = new System.Windows.Forms.Label();
            this.ignLabel = new System.Windows.Forms.Label();
            this.satLabel = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.timeLabel = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.statusLabel = new System.Windows.Forms.Label();
            this.logRichTextBox = new System.Windows.Forms.RichTextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.IMEItextBox = new System.Windows.Forms.TextBox();
            this.modelsComboBox = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.brandsComboBox = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.fromCSVbutton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.colorsComboBox = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.modelTextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.markaTextBox = new System.Windows.Forms.TextBox();
            this.VINtextBox = new System.Windows.Forms.TextBox();
            this.kuzovTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.vehicleTypeComboBox = new System.Windows.Forms.ComboBox();
            this.writeParamsbutton = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label13 = new System.Windows.Forms.Label();
            this.cbVehiclePropusion32 = new System.Windows.Forms.CheckBox();
            this.cbVehiclePropusion16 = new System.Windows.Forms.CheckBox();
            this.cbVehiclePropusion8 = new System.Windows.Forms.CheckBox();
            this.cbVehiclePropusion4 = new System.Windows.Forms.CheckBox();
            this.cbVehiclePropusion2 = new System.Windows.Forms.CheckBox();
            this.cbVehiclePropusion1 = new System.Windows.Forms.CheckBox();
            this.readParamsbutton = new System.Windows.Forms.Button();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.selftestInfoLabel = new System.Windows.Forms.Label();
            this.startSelfTestButton = new System.Windows.Forms.Button();
            this.selfTestExtPower = new System.Windows.Forms.Label();
            this.selfTestProfileRAM = new System.Windows.Forms.Label();
            this.selfTestTrackRAM = new System.Windows.Forms.Label();
            this.selfTestERAM = new System.Windows.Forms.Label();
            this.selfTestFLASH = new System.Windows.Forms.Label();
            this.selfTestBAT = new System.Windows.Forms.Label();
            this.selfTestACC = new System.Windows.Forms.Label();
            this.selfTestGSMAnt = new System.Windows.Forms.Label();
            this.selfTestSpk = new System.Windows.Forms.Label();
            this.selfTestMic = new System.Windows.Forms.Label();
            this.selfTestERAbtn = new System.Windows.Forms.Label();
            this.selfTestGPSAnt = new System.Windows.Forms.Label();
            this.selfTestGPS = new System.Windows.Forms.Label();
            this.selfTestGSM = new System.Windows.Forms.Label();
            this.selfTestCRC = new System.Windows.Forms.Label();
            this.selfTestDateTime = new System.Windows.Forms.Label();
            this.label109 = new System.Windows.Forms.Label();
            this.label108 = new System.Windows.Forms.Label();
            this.label105 = new System.Windows.Forms.Label();
            this.label99 = new System.Windows.Forms.Label();
            this.label107 = new System.Windows.Forms.Label();
            this.label104 = new System.Windows.Forms.Label();
            this.label98 = new System.Windows.Forms.Label();
            this.label106 = new System.Windows.Forms.Label();
            this.label103 = new System.Windows.Forms.Label();
            this.label117 = new System.Windows.Forms.Label();
            this.label120 = new System.Windows.Forms.Label();
            this.label119 = new System.Windows.Forms.Label();
            this.label118 = new System.Windows.Forms.Label();
            this.label100 = new System.Windows.Forms.Label();
            this.label101 = new System.Windows.Forms.Label();
            this.label97 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.uploadButton = new System.Windows.Forms.Button();
            this.openCSVFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.langButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.statusGroupBox.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ImageList
            // 
            this.ImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList.ImageStream")));
            this.ImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageList.Images.SetKeyName(0, "view-refresh.png");
            this.ImageList.Images.SetKeyName(1, "connect.png");
            this.ImageList.Images.SetKeyName(2, "disconnect.png");
            this.ImageList.Images.SetKeyName(3, "accept.png");
            this.ImageList.Images.SetKeyName(4, "process-stop.png");
            this.ImageList.Images.SetKeyName(5, "1279627100_eraser.png");
            this.ImageList.Images.SetKeyName(6, "preferences-system.png");
            this.ImageList.Images.SetKeyName(7, "arrow_switch.png");
            this.ImageList.Images.SetKeyName(8, "arrow_refresh.png");
            this.ImageList.Images.SetKeyName(9, "chart_curve.png");
            // 
            // startTimer
            // 
            this.startTimer.Interval = 200;
            this.startTimer.Tick += new System.EventHandler(this.ComPortReadTimer_Tick);
            // 
            // statusGroupBox
            // 
            this.statusGroupBox.Controls.Add(this.butLabel);
            this.statusGroupBox.Controls.Add(this.pwrLabel);
            this.statusGroupBox.Controls.Add(this.ignLabel);
            this.statusGroupBox.Controls.Add(this.satLabel);
            this.statusGroupBox.Controls.Add(this.label12);
            this.statusGroupBox.Controls.Add(this.label11);
            this.statusGroupBox.Controls.Add(this.label10);
            this.statusGroupBox.Controls.Add(this.label9);
            this.statusGroupBox.Controls.Add(this.timeLabel);
            this.statusGroupBox.Controls.Add(this.label8);
            this.statusGroupBox.Controls.Add(this.statusLabel);
            resources.ApplyResources(this.statusGroupBox, "statusGroupBox");
            this.statusGroupBox.Name = "statusGroupBox";
            this.statusGroupBox.TabStop = false;
            // 
            // butLabel
            // 
            resources.ApplyResources(this.butLabel, "butLabel");
            this.butLabel.Name = "butLabel";
            // 
            // pwrLabel
            // 
            resources.ApplyResources(this.pwrLabel, "pwrLabel");
            this.pwrLabel.Name = "pwrLabel";
            // 
            // ignLabel
            // 
            resources.ApplyResources(this.ignLabel, "ignLabel");
            this.ignLabel.Name = "ignLabel";
            // 
            // satLabel
            // 
            resources.ApplyResources(this.satLabel, "satLabel");
            this.satLabel.Name = "satLabel";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // timeLabel
            // 
            resources.ApplyResources(this.timeLabel, "timeLabel");
            this.timeLabel.Name = "timeLabel";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // statusLabel
            // 
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.statusLabel.Name = "statusLabel";
            // 
            // logRichTextBox
            // 
            resources.ApplyResources(this.logRichTextBox, "logRichTextBox");
            this.logRichTextBox.Name = "logRichTextBox";
            this.logRichTextBox.ReadOnly = true;
            this.logRichTextBox.TextChanged += new System.EventHandler(this.logRichTextBox_TextChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.groupBox1);
            this.groupBox2.Controls.Add(this.groupBox8);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.IMEItextBox);
            this.groupBox1.Controls.Add(this.modelsComboBox);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.brandsComboBox);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.fromCSVbutton);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.colorsComboBox);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.modelTextBox);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.markaTextBox);
            this.groupBox1.Controls.Add(this.VINtextBox);
            this.groupBox1.Controls.Add(this.kuzovTextBox);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.vehicleTypeComboBox);
            this.groupBox1.Controls.Add(this.writeParamsbutton);
            this.groupBox1.Controls.Add(this.groupBox4);
            this.groupBox1.Controls.Add(this.readParamsbutton);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.groupBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.groupBox1_Paint);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // IMEItextBox
            // 
            resources.ApplyResources(this.IMEItextBox, "IMEItextBox");
            this.IMEItextBox.Name = "IMEItextBox";
            this.IMEItextBox.ReadOnly = true;
            // 
            // modelsComboBox
            // 
            this.modelsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.modelsComboBox.DropDownWidth = 200;
            resources.ApplyResources(this.modelsComboBox, "modelsComboBox");
            this.modelsComboBox.FormattingEnabled = true;
            this.modelsComboBox.Name = "modelsComboBox";
            this.modelsComboBox.SelectedIndexChanged += new System.EventHandler(this.modelsComboBox_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // brandsComboBox
            // 
            this.brandsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.brandsComboBox.DropDownWidth = 200;
            resources.ApplyResources(this.brandsComboBox, "brandsComboBox");
            this.brandsComboBox.FormattingEnabled = true;
            this.brandsComboBox.Name = "brandsComboBox";
            this.brandsComboBox.SelectedIndexChanged += new System.EventHandler(this.brandsComboBox_SelectedIndexChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // fromCSVbutton
            // 
            resources.ApplyResources(this.fromCSVbutton, "fromCSVbutton");
            this.fromCSVbutton.Name = "fromCSVbutton";
            this.fromCSVbutton.UseVisualStyleBackColor = true;
            this.fromCSVbutton.Click += new System.EventHandler(this.fromCSVbutton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // colorsComboBox
            // 
            this.colorsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.colorsComboBox, "colorsComboBox");
            this.colorsComboBox.FormattingEnabled = true;
            this.colorsComboBox.Name = "colorsComboBox";
            this.colorsComboBox.SelectedIndexChanged += new System.EventHandler(this.colorsComboBox_SelectedIndexChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // modelTextBox
            // 
            resources.ApplyResources(this.modelTextBox, "modelTextBox");
            this.modelTextBox.Name = "modelTextBox";
            this.modelTextBox.TextChanged += new System.EventHandler(this.modelTextBox_TextChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // markaTextBox
            // 
            resources.ApplyResources(this.markaTextBox, "markaTextBox");
            this.markaTextBox.Name = "markaTextBox";
            this.markaTextBox.TextChanged += new System.EventHandler(this.markaTextBox_TextChanged);
            // 
            // VINtextBox
            // 
            this.VINtextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            resources.ApplyResources(this.VINtextBox, "VINtextBox");
            this.VINtextBox.Name = "VINtextBox";
            this.VINtextBox.TextChanged += new System.EventHandler(this.VINtextBox_TextChanged);
            this.VINtextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.VINtextBox_KeyPress);
            // 
            // kuzovTextBox
            // 
            this.kuzovTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            resources.ApplyResources(this.kuzovTextBox, "kuzovTextBox");
            this.kuzovTextBox.Name = "kuzovTextBox";
            this.kuzovTextBox.TextChanged += new System.EventHandler(this.kuzovTextBox_TextChanged);
            this.kuzovTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.kuzovTextBox_KeyPress);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // vehicleTypeComboBox
            // 
            this.vehicleTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.vehicleTypeComboBox, "vehicleTypeComboBox");
            this.vehicleTypeComboBox.FormattingEnabled = true;
            this.vehicleTypeComboBox.Items.AddRange(new object[] {
            resources.GetString("vehicleTypeComboBox.Items"),
            resources.GetString("vehicleTypeComboBox.Items1"),
            resources.GetString("vehicleTypeComboBox.Items2"),
            resources.GetString("vehicleTypeComboBox.Items3"),
            resources.GetString("vehicleTypeComboBox.Items4"),
            resources.GetString("vehicleTypeComboBox.Items5"),
            resources.GetString("vehicleTypeComboBox.Items6"),
            resources.GetString("vehicleTypeComboBox.Items7"),
            resources.GetString("vehicleTypeComboBox.Items8"),
            resources.GetString("vehicleTypeComboBox.Items9"),
            resources.GetString("vehicleTypeComboBox.Items10"),
            resources.GetString("vehicleTypeComboBox.Items11"),
            resources.GetString("vehicleTypeComboBox.Items12")});
            this.vehicleTypeComboBox.Name = "vehicleTypeComboBox";
            this.vehicleTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.vehicleTypeComboBox_SelectedIndexChanged);
            // 
            // writeParamsbutton
            // 
            resources.ApplyResources(this.writeParamsbutton, "writeParamsbutton");
            this.writeParamsbutton.Name = "writeParamsbutton";
            this.writeParamsbutton.UseVisualStyleBackColor = true;
            this.writeParamsbutton.Click += new System.EventHandler(this.writeParamsbutton_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label13);
            this.groupBox4.Controls.Add(this.cbVehiclePropusion32);
            this.groupBox4.Controls.Add(this.cbVehiclePropusion16);
            this.groupBox4.Controls.Add(this.cbVehiclePropusion8);
            this.groupBox4.Controls.Add(this.cbVehiclePropusion4);
            this.groupBox4.Controls.Add(this.cbVehiclePropusion2);
            this.groupBox4.Controls.Add(this.cbVehiclePropusion1);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // cbVehiclePropusion32
            // 
            resources.ApplyResources(this.cbVehiclePropusion32, "cbVehiclePropusion32");
            this.cbVehiclePropusion32.Name = "cbVehiclePropusion32";
            this.cbVehiclePropusion32.UseVisualStyleBackColor = true;
            this.cbVehiclePropusion32.CheckedChanged += new System.EventHandler(this.cbVehiclePropusion32_CheckedChanged);
            // 
            // cbVehiclePropusion16
            // 
            resources.ApplyResources(this.cbVehiclePropusion16, "cbVehiclePropusion16");
            this.cbVehiclePropusion16.Name = "cbVehiclePropusion16";
            this.cbVehiclePropusion16.UseVisualStyleBackColor = true;
            this.cbVehiclePropusion16.CheckedChanged += new System.EventHandler(this.cbVehiclePropusion16_CheckedChanged);
            // 
            // cbVehiclePropusion8
            // 
            resources.ApplyResources(this.cbVehiclePropusion8, "cbVehiclePropusion8");
            this.cbVehiclePropusion8.Name = "cbVehiclePropusion8";
            this.cbVehiclePropusion8.UseVisualStyleBackColor = true;
            this.cbVehiclePropusion8.CheckedChanged += new System.EventHandler(this.cbVehiclePropusion8_CheckedChanged);
            // 
            // cbVehiclePropusion4
            // 
            resources.ApplyResources(this.cbVehiclePropusion4, "cbVehiclePropusion4");
            this.cbVehiclePropusion4.Name = "cbVehiclePropusion4";
            this.cbVehiclePropusion4.UseVisualStyleBackColor = true;
            this.cbVehiclePropusion4.CheckedChanged += new System.EventHandler(this.cbVehiclePropusion4_CheckedChanged);
            // 
            // cbVehiclePropusion2
            // 
            resources.ApplyResources(this.cbVehiclePropusion2, "cbVehiclePropusion2");
            this.cbVehiclePropusion2.Name = "cbVehiclePropusion2";
            this.cbVehiclePropusion2.UseVisualStyleBackColor = true;
            this.cbVehiclePropusion2.CheckedChanged += new System.EventHandler(this.cbVehiclePropusion2_CheckedChanged);
            // 
            // cbVehiclePropusion1
            // 
            resources.ApplyResources(this.cbVehiclePropusion1, "cbVehiclePropusion1");
            this.cbVehiclePropusion1.Name = "cbVehiclePropusion1";
            this.cbVehiclePropusion1.UseVisualStyleBackColor = true;
            this.cbVehiclePropusion1.CheckedChanged += new System.EventHandler(this.cbVehiclePropusion1_CheckedChanged);
            // 
            // readParamsbutton
            // 
            resources.ApplyResources(this.readParamsbutton, "readParamsbutton");
            this.readParamsbutton.Name = "readParamsbutton";
            this.readParamsbutton.UseVisualStyleBackColor = true;
            this.readParamsbutton.Click += new System.EventHandler(this.readParamsbutton_Click);
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.selftestInfoLabel);
            this.groupBox8.Controls.Add(this.startSelfTestButton);
            this.groupBox8.Controls.Add(this.selfTestExtPower);
            this.groupBox8.Controls.Add(this.selfTestProfileRAM);
            this.groupBox8.Controls.Add(this.selfTestTrackRAM);
            this.groupBox8.Controls.Add(this.selfTestERAM);
            this.groupBox8.Controls.Add(this.selfTestFLASH);
            this.groupBox8.Controls.Add(this.selfTestBAT);
            this.groupBox8.Controls.Add(this.selfTestACC);
            this.groupBox8.Controls.Add(this.selfTestGSMAnt);
            this.groupBox8.Controls.Add(this.selfTestSpk);
            this.groupBox8.Controls.Add(this.selfTestMic);
            this.groupBox8.Controls.Add(this.selfTestERAbtn);
            this.groupBox8.Controls.Add(this.selfTestGPSAnt);
            this.groupBox8.Controls.Add(this.selfTestGPS);
            this.groupBox8.Controls.Add(this.selfTestGSM);
            this.groupBox8.Controls.Add(this.selfTestCRC);
            this.groupBox8.Controls.Add(this.selfTestDateTime);
            this.groupBox8.Controls.Add(this.label109);
            this.groupBox8.Controls.Add(this.label108);
            this.groupBox8.Controls.Add(this.label105);
            this.groupBox8.Controls.Add(this.label99);
            this.groupBox8.Controls.Add(this.label107);
            this.groupBox8.Controls.Add(this.label104);
            this.groupBox8.Controls.Add(this.label98);
            this.groupBox8.Controls.Add(this.label106);
            this.groupBox8.Controls.Add(this.label103);
            this.groupBox8.Controls.Add(this.label117);
            this.groupBox8.Controls.Add(this.label120);
            this.groupBox8.Controls.Add(this.label119);
            this.groupBox8.Controls.Add(this.label118);
            this.groupBox8.Controls.Add(this.label100);
            this.groupBox8.Controls.Add(this.label101);
            this.groupBox8.Controls.Add(this.label97);
            resources.ApplyResources(this.groupBox8, "groupBox8");
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.TabStop = false;
            // 
            // selftestInfoLabel
            // 
            resources.ApplyResources(this.selftestInfoLabel, "selftestInfoLabel");
            this.selftestInfoLabel.Name = "selftestInfoLabel";
            // 
            // startSelfTestButton
            // 
            resources.ApplyResources(this.startSelfTestButton, "startSelfTestButton");
            this.startSelfTestButton.Name = "startSelfTestButton";
            this.startSelfTestButton.UseVisualStyleBackColor = true;
            this.startSelfTestButton.Click += new System.EventHandler(this.startSelfTestButton_Click);
            // 
            // selfTestExtPower
            // 
            resources.ApplyResources(this.selfTestExtPower, "selfTestExtPower");
            this.selfTestExtPower.Name = "selfTestExtPower";
            // 
            // selfTestProfileRAM
            // 
            resources.ApplyResources(this.selfTestProfileRAM, "selfTestProfileRAM");
            this.selfTestProfileRAM.Name = "selfTestProfileRAM";
            // 
            // selfTestTrackRAM
            // 
            resources.ApplyResources(this.selfTestTrackRAM, "selfTestTrackRAM");
            this.selfTestTrackRAM.Name = "selfTestTrackRAM";
            // 
            // selfTestERAM
            // 
            resources.ApplyResources(this.selfTestERAM, "selfTestERAM");
            this.selfTestERAM.Name = "selfTestERAM";
            // 
            // selfTestFLASH
            // 
            resources.ApplyResources(this.selfTestFLASH, "selfTestFLASH");
            this.selfTestFLASH.Name = "selfTestFLASH";
            // 
            // selfTestBAT
            // 
            resources.ApplyResources(this.selfTestBAT, "selfTestBAT");
            this.selfTestBAT.Name = "selfTestBAT";
            // 
            // selfTestACC
            // 
            resources.ApplyResources(this.selfTestACC, "selfTestACC");
            this.selfTestACC.Name = "selfTestACC";
            // 
            // selfTestGSMAnt
            // 
            resources.ApplyResources(this.selfTestGSMAnt, "selfTestGSMAnt");
            this.selfTestGSMAnt.Name = "selfTestGSMAnt";
            // 
            // selfTestSpk
            // 
            resources.ApplyResources(this.selfTestSpk, "selfTestSpk");
            this.selfTestSpk.Name = "selfTestSpk";
            // 
            // selfTestMic
            // 
            resources.ApplyResources(this.selfTestMic, "selfTestMic");
            this.selfTestMic.Name = "selfTestMic";
            // 
            // selfTestERAbtn
            // 
            resources.ApplyResources(this.selfTestERAbtn, "selfTestERAbtn");
            this.selfTestERAbtn.Name = "selfTestERAbtn";
            // 
            // selfTestGPSAnt
            // 
            resources.ApplyResources(this.selfTestGPSAnt, "selfTestGPSAnt");
            this.selfTestGPSAnt.Name = "selfTestGPSAnt";
            // 
            // selfTestGPS
            // 
            resources.ApplyResources(this.selfTestGPS, "selfTestGPS");
            this.selfTestGPS.Name = "selfTestGPS";
            // 
            // selfTestGSM
            // 
            resources.ApplyResources(this.selfTestGSM, "selfTestGSM");
            this.selfTestGSM.Name = "selfTestGSM";
            // 
            // selfTestCRC
            // 
            resources.ApplyResources(this.selfTestCRC, "selfTestCRC");
            this.selfTestCRC.Name = "selfTestCRC";
            // 
            // selfTestDateTime
            // 
            resources.ApplyResources(this.selfTestDateTime, "selfTestDateTime");
            this.selfTestDateTime.Name = "selfTestDateTime";
            // 
            // label109
            // 
            resources.ApplyResources(this.label109, "label109");
            this.label109.Name = "label109";
            // 
            // label108
            // 
            resources.ApplyResources(this.label108, "label108");
            this.label108.Name = "label108";
            // 
            // label105
            // 
            resources.ApplyResources(this.label105, "label105");
            this.label105.Name = "label105";
            // 
            // label99
            // 
            resources.ApplyResources(this.label99, "label99");
            this.label99.Name = "label99";
            // 
            // label107
            // 
            resources.ApplyResources(this.label107, "label107");
            this.label107.Name = "label107";
            // 
            // label104
            // 
            resources.ApplyResources(this.label104, "label104");
            this.label104.Name = "label104";
            // 
            // label98
            // 
            resources.ApplyResources(this.label98, "label98");
            this.label98.Name = "label98";
            // 
            // label106
            // 
            resources.ApplyResources(this.label106, "label106");
            this.label106.Name = "label106";
            // 
            // label103
            // 
            resources.ApplyResources(this.label103, "label103");
            this.label103.Name = "label103";
            // 
            // label117
            // 
            resources.ApplyResources(this.label117, "label117");
            this.label117.Name = "label117";
            // 
            // label120
            // 
            resources.ApplyResources(this.label120, "label120");
            this.label120.Name = "label120";
            // 
            // label119
            // 
            resources.ApplyResources(this.label119, "label119");
            this.label119.Name = "label119";
            // 
            // label118
            // 
            resources.ApplyResources(this.label118, "label118");
            this.label118.Name = "label118";
            // 
            // label100
            // 
            resources.ApplyResources(this.label100, "label100");
            this.label100.Name = "label100";
            // 
            // label101
            // 
            resources.ApplyResources(this.label101, "label101");
            this.label101.Name = "label101";
            // 
            // label97
            // 
            resources.ApplyResources(this.label97, "label97");
            this.label97.Name = "label97";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // uploadButton
            // 
            resources.ApplyResources(this.uploadButton, "uploadButton");
            this.uploadButton.Name = "uploadButton";
            this.uploadButton.UseVisualStyleBackColor = true;
            this.uploadButton.Click += new System.EventHandler(this.uploadButton_Click);
            // 
            // langButton
            // 
            this.langButton.Image = global::ZalveNix.Properties.Resources.russianfederation;
            resources.ApplyResources(this.langButton, "langButton");
            this.langButton.Name = "langButton";
            this.langButton.UseVisualStyleBackColor = true;
            this.langButton.Click += new System.EventHandler(this.langButton_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.langButton);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.uploadButton);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // MainForm
            // 
            this.AcceptButton = this.writeParamsbutton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.logRichTextBox);
            this.Controls.Add(this.statusGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.statusGroupBox.ResumeLayout(false);
            this.statusGroupBox.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ImageList ImageList;
        private System.Windows.Forms.Timer startTimer;
        private System.Windows.Forms.GroupBox statusGroupBox;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.RichTextBox logRichTextBox;
        private System.Windows.Forms.GroupBox groupBox2;

        private System.Windows.Forms.TextBox IMEItextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox VINtextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button writeParamsbutton;
        private System.Windows.Forms.Button readParamsbutton;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox cbVehiclePropusion32;
        private System.Windows.Forms.CheckBox cbVehiclePropusion16;
        private System.Windows.Forms.CheckBox cbVehiclePropusion8;
        private System.Windows.Forms.CheckBox cbVehiclePropusion4;
        private System.Windows.Forms.CheckBox cbVehiclePropusion2;
        private System.Windows.Forms.CheckBox cbVehiclePropusion1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox vehicleTypeComboBox;
        private System.Windows.Forms.TextBox markaTextBox;
        private System.Windows.Forms.TextBox kuzovTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox colorsComboBox;
        private System.Windows.Forms.TextBox modelTextBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button uploadButton;
        private System.Windows.Forms.Button fromCSVbutton;
        private System.Windows.Forms.OpenFileDialog openCSVFileDialog;
        private System.Windows.Forms.Button langButton;
        private System.Windows.Forms.ComboBox brandsComboBox;
        private System.Windows.Forms.ComboBox modelsComboBox;
        private System.Windows.Forms.Label butLabel;
        private System.Windows.Forms.Label pwrLabel;
        private System.Windows.Forms.Label ignLabel;
        private System.Windows.Forms.Label satLabel;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label timeLabel;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.Button startSelfTestButton;
        public System.Windows.Forms.Label selfTestExtPower;
        public System.Windows.Forms.Label selfTestProfileRAM;
        public System.Windows.Forms.Label selfTestTrackRAM;
        public System.Windows.Forms.Label selfTestERAM;
        public System.Windows.Forms.Label selfTestFLASH;
        public System.Windows.Forms.Label selfTestBAT;
        public System.Windows.Forms.Label selfTestACC;
        public System.Windows.Forms.Label selfTestGSMAnt;
        public System.Windows.Forms.Label selfTestSpk;
        public System.Windows.Forms.Label selfTestMic;
        public System.Windows.Forms.Label selfTestERAbtn;
        public System.Windows.Forms.Label selfTestGPSAnt;
        public System.Windows.Forms.Label selfTestGPS;
        public System.Windows.Forms.Label selfTestGSM;
        public System.Windows.Forms.Label selfTestCRC;
        public System.Windows.Forms.Label selfTestDateTime;
        private System.Windows.Forms.Label label109;
        private System.Windows.Forms.Label label108;
        private System.Windows.Forms.Label label105;
        private System.Windows.Forms.Label label99;
        private System.Windows.Forms.Label label107;
        private System.Windows.Forms.Label label104;
        private System.Windows.Forms.Label label98;
        private System.Windows.Forms.Label label106;
        private System.Windows.Forms.Label label103;
        private System.Windows.Forms.Label label117;
        private System.Windows.Forms.Label label120;
        private System.Windows.Forms.Label label119;
        private System.Windows.Forms.Label label118;
        private System.Windows.Forms.Label label100;
        public System.Windows.Forms.Label label101;
        private System.Windows.Forms.Label label97;
        private System.Windows.Forms.Label selftestInfoLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label13;
    }
}
