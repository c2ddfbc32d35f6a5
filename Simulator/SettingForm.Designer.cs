namespace Simulator
{
    partial class SettingForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingForm));
            this.SettingTitleBar = new System.Windows.Forms.Panel();
            this.labelSettingTitleIcon = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.panelLog = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.btnGeneLog = new System.Windows.Forms.Button();
            this.panelRcvMessage = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.checkBoxRcvMess = new System.Windows.Forms.CheckBox();
            this.panelWindowMemory = new System.Windows.Forms.Panel();
            this.checkBoxWinMemory = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.btnRestoreDefSize = new System.Windows.Forms.Button();
            this.panelCloseMean = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.radioBtnNoti = new System.Windows.Forms.RadioButton();
            this.radioBtnExit = new System.Windows.Forms.RadioButton();
            this.panelBoss = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxBossKey = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.btnUnInstallAppPlayer = new System.Windows.Forms.Button();
            this.checkBoxEnableShake = new System.Windows.Forms.CheckBox();
            this.radioButton_1136_640 = new System.Windows.Forms.RadioButton();
            this.radioButton_1280_720 = new System.Windows.Forms.RadioButton();
            this.radioButton_1600_900 = new System.Windows.Forms.RadioButton();
            this.radioButton_1920_1080 = new System.Windows.Forms.RadioButton();
            this.label10 = new System.Windows.Forms.Label();
            this.btnCopySysHardwareInfo = new System.Windows.Forms.Button();
            this.labelGraphicsModel = new System.Windows.Forms.Label();
            this.labelSysArch = new System.Windows.Forms.Label();
            this.labelMemorySize = new System.Windows.Forms.Label();
            this.labelCPU_Number = new System.Windows.Forms.Label();
            this.labelCPU_model = new System.Windows.Forms.Label();
            this.labelOS = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.lblReleaseNum = new System.Windows.Forms.Label();
            this.labelQQ_Group = new System.Windows.Forms.Label();
            this.btnCopyQQ = new System.Windows.Forms.Button();
            this.btnOnlineChat = new System.Windows.Forms.Button();
            this.label22 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.linkLabelWebSite = new System.Windows.Forms.LinkLabel();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.pnlGeneralSetting = new System.Windows.Forms.Panel();
            this.pnlAdvanceSetting = new System.Windows.Forms.Panel();
            this.pnlHdwareInfo = new System.Windows.Forms.Panel();
            this.pnlAbout = new System.Windows.Forms.Panel();
            this.pictBoxLogo = new System.Windows.Forms.PictureBox();
            this.pnlLine = new System.Windows.Forms.Panel();
            this.SettingTitleBar.SuspendLayout();
            this.panelLog.SuspendLayout();
            this.panelRcvMessage.SuspendLayout();
            this.panelWindowMemory.SuspendLayout();
            this.panelCloseMean.SuspendLayout();
            this.panelBoss.SuspendLayout();
            this.pnlGeneralSetting.SuspendLayout();
            this.pnlAdvanceSetting.SuspendLayout();
            this.pnlHdwareInfo.SuspendLayout();
            this.pnlAbout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // SettingTitleBar
            // 
            this.SettingTitleBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.SettingTitleBar.Controls.Add(this.labelSettingTitleIcon);
            this.SettingTitleBar.Controls.Add(this.label1);
            this.SettingTitleBar.Controls.Add(this.btnClose);
            this.SettingTitleBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.SettingTitleBar.Location = new System.Drawing.Point(0, 0);
            this.SettingTitleBar.Name = "SettingTitleBar";
            this.SettingTitleBar.Size = new System.Drawing.Size(1341, 38);
            this.SettingTitleBar.TabIndex = 0;
            this.SettingTitleBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.titleBar_MouseDown);
            this.SettingTitleBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.titleBar_MouseMove);
            this.SettingTitleBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.titleBar_MouseUp);
            // 
            // labelSettingTitleIcon
            // 
            this.labelSettingTitleIcon.Image = ((System.Drawing.Image)(resources.GetObject("labelSettingTitleIcon.Image")));
            this.labelSettingTitleIcon.Location = new System.Drawing.Point(0, 0);
            this.labelSettingTitleIcon.Name = "labelSettingTitleIcon";
            this.labelSettingTitleIcon.Size = new System.Drawing.Size(36, 36);
            this.labelSettingTitleIcon.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(42, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 14);
            this.label1.TabIndex = 1;
            this.label1.Text = "功能设置";
            // 
            // btnClose
            // 
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.Location = new System.Drawing.Point(1309, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(32, 38);
            this.btnClose.TabIndex = 0;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // panelLog
            // 
            this.panelLog.Controls.Add(this.label9);
            this.panelLog.Controls.Add(this.label6);
            this.panelLog.Controls.Add(this.label8);
            this.panelLog.Controls.Add(this.btnGeneLog);
            this.panelLog.Location = new System.Drawing.Point(-1, 242);
            this.panelLog.Name = "panelLog";
            this.panelLog.Size = new System.Drawing.Size(638, 56);
            this.panelLog.TabIndex = 20;
            this.panelLog.Visible = false;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.ForeColor = System.Drawing.SystemColors.Control;
            this.label9.Location = new System.Drawing.Point(112, 28);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(269, 12);
            this.label9.TabIndex = 13;
            this.label9.Text = "生成到电脑桌面，并发送给我们，为您排查问题。";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ForeColor = System.Drawing.SystemColors.Control;
            this.label6.Location = new System.Drawing.Point(14, 12);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(65, 12);
            this.label6.TabIndex = 4;
            this.label6.Text = "工作日志：";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.ForeColor = System.Drawing.SystemColors.Control;
            this.label8.Location = new System.Drawing.Point(110, 12);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(281, 12);
            this.label8.TabIndex = 12;
            this.label8.Text = "遇到无法解决的故障时可与我们联系，将模拟器日志";
            // 
            // btnGeneLog
            // 
            this.btnGeneLog.Location = new System.Drawing.Point(397, 12);
            this.btnGeneLog.Name = "btnGeneLog";
            this.btnGeneLog.Size = new System.Drawing.Size(75, 23);
            this.btnGeneLog.TabIndex = 14;
            this.btnGeneLog.Text = "生成日志";
            this.btnGeneLog.UseVisualStyleBackColor = true;
            this.btnGeneLog.Click += new System.EventHandler(this.btnGeneLog_Click);
            // 
            // panelRcvMessage
            // 
            this.panelRcvMessage.Controls.Add(this.label5);
            this.panelRcvMessage.Controls.Add(this.checkBoxRcvMess);
            this.panelRcvMessage.Location = new System.Drawing.Point(-1, 189);
            this.panelRcvMessage.Name = "panelRcvMessage";
            this.panelRcvMessage.Size = new System.Drawing.Size(638, 38);
            this.panelRcvMessage.TabIndex = 19;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ForeColor = System.Drawing.SystemColors.Control;
            this.label5.Location = new System.Drawing.Point(17, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 12);
            this.label5.TabIndex = 3;
            this.label5.Text = "接受资讯：";
            // 
            // checkBoxRcvMess
            // 
            this.checkBoxRcvMess.AutoSize = true;
            this.checkBoxRcvMess.ForeColor = System.Drawing.SystemColors.Control;
            this.checkBoxRcvMess.Location = new System.Drawing.Point(119, 8);
            this.checkBoxRcvMess.Name = "checkBoxRcvMess";
            this.checkBoxRcvMess.Size = new System.Drawing.Size(144, 16);
            this.checkBoxRcvMess.TabIndex = 11;
            this.checkBoxRcvMess.Text = "接收最新游戏资讯提醒";
            this.checkBoxRcvMess.UseVisualStyleBackColor = true;
            this.checkBoxRcvMess.CheckedChanged += new System.EventHandler(this.checkBoxRcvMess_CheckedChanged);
            // 
            // panelWindowMemory
            // 
            this.panelWindowMemory.Controls.Add(this.checkBoxWinMemory);
            this.panelWindowMemory.Controls.Add(this.label4);
            this.panelWindowMemory.Controls.Add(this.btnRestoreDefSize);
            this.panelWindowMemory.Location = new System.Drawing.Point(-1, 132);
            this.panelWindowMemory.Name = "panelWindowMemory";
            this.panelWindowMemory.Size = new System.Drawing.Size(638, 36);
            this.panelWindowMemory.TabIndex = 18;
            // 
            // checkBoxWinMemory
            // 
            this.checkBoxWinMemory.AutoSize = true;
            this.checkBoxWinMemory.ForeColor = System.Drawing.SystemColors.Control;
            this.checkBoxWinMemory.Location = new System.Drawing.Point(119, 6);
            this.checkBoxWinMemory.Name = "checkBoxWinMemory";
            this.checkBoxWinMemory.Size = new System.Drawing.Size(228, 16);
            this.checkBoxWinMemory.TabIndex = 9;
            this.checkBoxWinMemory.Text = "下次模拟器启动时，使用当前窗口尺寸";
            this.checkBoxWinMemory.UseVisualStyleBackColor = true;
            this.checkBoxWinMemory.CheckedChanged += new System.EventHandler(this.checkBoxWinMemory_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.SystemColors.Control;
            this.label4.Location = new System.Drawing.Point(17, 7);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 2;
            this.label4.Text = "窗口记忆：";
            // 
            // btnRestoreDefSize
            // 
            this.btnRestoreDefSize.Location = new System.Drawing.Point(353, 3);
            this.btnRestoreDefSize.Name = "btnRestoreDefSize";
            this.btnRestoreDefSize.Size = new System.Drawing.Size(75, 23);
            this.btnRestoreDefSize.TabIndex = 10;
            this.btnRestoreDefSize.Text = "恢复默认";
            this.btnRestoreDefSize.UseVisualStyleBackColor = true;
            this.btnRestoreDefSize.Click += new System.EventHandler(this.btnRestoreDefSize_Click);
            // 
            // panelCloseMean
            // 
            this.panelCloseMean.Controls.Add(this.label3);
            this.panelCloseMean.Controls.Add(this.radioBtnNoti);
            this.panelCloseMean.Controls.Add(this.radioBtnExit);
            this.panelCloseMean.Location = new System.Drawing.Point(-1, 64);
            this.panelCloseMean.Name = "panelCloseMean";
            this.panelCloseMean.Size = new System.Drawing.Size(638, 42);
            this.panelCloseMean.TabIndex = 17;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.SystemColors.Control;
            this.label3.Location = new System.Drawing.Point(17, 13);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 1;
            this.label3.Text = "关闭方式：";
            // 
            // radioBtnNoti
            // 
            this.radioBtnNoti.AutoSize = true;
            this.radioBtnNoti.ForeColor = System.Drawing.SystemColors.Control;
            this.radioBtnNoti.Location = new System.Drawing.Point(117, 9);
            this.radioBtnNoti.Name = "radioBtnNoti";
            this.radioBtnNoti.Size = new System.Drawing.Size(119, 16);
            this.radioBtnNoti.TabIndex = 7;
            this.radioBtnNoti.TabStop = true;
            this.radioBtnNoti.Text = "最小化到系统托盘";
            this.radioBtnNoti.UseVisualStyleBackColor = true;
            this.radioBtnNoti.CheckedChanged += new System.EventHandler(this.radioBtnNoti_CheckedChanged);
            // 
            // radioBtnExit
            // 
            this.radioBtnExit.AutoSize = true;
            this.radioBtnExit.ForeColor = System.Drawing.SystemColors.Control;
            this.radioBtnExit.Location = new System.Drawing.Point(329, 9);
            this.radioBtnExit.Name = "radioBtnExit";
            this.radioBtnExit.Size = new System.Drawing.Size(95, 16);
            this.radioBtnExit.TabIndex = 8;
            this.radioBtnExit.TabStop = true;
            this.radioBtnExit.Text = "直接关闭程序";
            this.radioBtnExit.UseVisualStyleBackColor = true;
            this.radioBtnExit.CheckedChanged += new System.EventHandler(this.radioBtnExit_CheckedChanged);
            // 
            // panelBoss
            // 
            this.panelBoss.Controls.Add(this.label2);
            this.panelBoss.Controls.Add(this.textBoxBossKey);
            this.panelBoss.Controls.Add(this.label7);
            this.panelBoss.Location = new System.Drawing.Point(0, 3);
            this.panelBoss.Name = "panelBoss";
            this.panelBoss.Size = new System.Drawing.Size(638, 39);
            this.panelBoss.TabIndex = 16;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.ForeColor = System.Drawing.SystemColors.Control;
            this.label2.Location = new System.Drawing.Point(26, 14);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "老板键：";
            // 
            // textBoxBossKey
            // 
            this.textBoxBossKey.Location = new System.Drawing.Point(118, 11);
            this.textBoxBossKey.Name = "textBoxBossKey";
            this.textBoxBossKey.Size = new System.Drawing.Size(158, 21);
            this.textBoxBossKey.TabIndex = 5;
            this.textBoxBossKey.TextChanged += new System.EventHandler(this.textBoxBossKey_TextChanged);
            this.textBoxBossKey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxBossKey_KeyDown);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.SystemColors.Control;
            this.label7.Location = new System.Drawing.Point(286, 14);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(185, 12);
            this.label7.TabIndex = 6;
            this.label7.Text = "点击输入框后直接输入新的组合键";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.ForeColor = System.Drawing.SystemColors.Control;
            this.label23.Location = new System.Drawing.Point(128, 164);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(191, 12);
            this.label23.TabIndex = 7;
            this.label23.Text = "重新启动程序将再次安装AppPlayer";
            this.label23.Visible = false;
            // 
            // btnUnInstallAppPlayer
            // 
            this.btnUnInstallAppPlayer.Location = new System.Drawing.Point(18, 160);
            this.btnUnInstallAppPlayer.Name = "btnUnInstallAppPlayer";
            this.btnUnInstallAppPlayer.Size = new System.Drawing.Size(94, 21);
            this.btnUnInstallAppPlayer.TabIndex = 6;
            this.btnUnInstallAppPlayer.Text = "卸载AppPlayer";
            this.btnUnInstallAppPlayer.UseVisualStyleBackColor = true;
            this.btnUnInstallAppPlayer.Visible = false;
            this.btnUnInstallAppPlayer.Click += new System.EventHandler(this.btnUnInstallAppPlayer_Click);
            // 
            // checkBoxEnableShake
            // 
            this.checkBoxEnableShake.AutoSize = true;
            this.checkBoxEnableShake.ForeColor = System.Drawing.SystemColors.Control;
            this.checkBoxEnableShake.Location = new System.Drawing.Point(18, 102);
            this.checkBoxEnableShake.Name = "checkBoxEnableShake";
            this.checkBoxEnableShake.Size = new System.Drawing.Size(210, 16);
            this.checkBoxEnableShake.TabIndex = 5;
            this.checkBoxEnableShake.Text = "启用传感器（摇一摇 重力感应等）";
            this.checkBoxEnableShake.UseVisualStyleBackColor = true;
            this.checkBoxEnableShake.CheckedChanged += new System.EventHandler(this.checkBoxEnableShake_CheckedChanged);
            // 
            // radioButton_1136_640
            // 
            this.radioButton_1136_640.AutoSize = true;
            this.radioButton_1136_640.ForeColor = System.Drawing.SystemColors.Control;
            this.radioButton_1136_640.Location = new System.Drawing.Point(425, 43);
            this.radioButton_1136_640.Name = "radioButton_1136_640";
            this.radioButton_1136_640.Size = new System.Drawing.Size(77, 16);
            this.radioButton_1136_640.TabIndex = 4;
            this.radioButton_1136_640.Text = "1136×640";
            this.radioButton_1136_640.UseVisualStyleBackColor = true;
            this.radioButton_1136_640.CheckedChanged += new System.EventHandler(this.radioButton_1136_640_CheckedChanged);
            // 
            // radioButton_1280_720
            // 
            this.radioButton_1280_720.AutoSize = true;
            this.radioButton_1280_720.ForeColor = System.Drawing.SystemColors.Control;
            this.radioButton_1280_720.Location = new System.Drawing.Point(323, 44);
            this.radioButton_1280_720.Name = "radioButton_1280_720";
            this.radioButton_1280_720.Size = new System.Drawing.Size(77, 16);
            this.radioButton_1280_720.TabIndex = 3;
            this.radioButton_1280_720.Text = "1280×720";
            this.radioButton_1280_720.UseVisualStyleBackColor = true;
            this.radioButton_1280_720.CheckedChanged += new System.EventHandler(this.radioButton_1280_720_CheckedChanged);
            // 
            // radioButton_1600_900
            // 
            this.radioButton_1600_900.AutoSize = true;
            this.radioButton_1600_900.ForeColor = System.Drawing.SystemColors.Control;
            this.radioButton_1600_900.Location = new System.Drawing.Point(228, 43);
            this.radioButton_1600_900.Name = "radioButton_1600_900";
            this.radioButton_1600_900.Size = new System.Drawing.Size(77, 16);
            this.radioButton_1600_900.TabIndex = 2;
            this.radioButton_1600_900.Text = "1600×900";
            this.radioButton_1600_900.UseVisualStyleBackColor = true;
            this.radioButton_1600_900.CheckedChanged += new System.EventHandler(this.radioButton_1600_900_CheckedChanged);
            // 
            // radioButton_1920_1080
            // 
            this.radioButton_1920_1080.AutoSize = true;
            this.radioButton_1920_1080.Checked = true;
            this.radioButton_1920_1080.ForeColor = System.Drawing.SystemColors.Control;
            this.radioButton_1920_1080.Location = new System.Drawing.Point(116, 44);
            this.radioButton_1920_1080.Name = "radioButton_1920_1080";
            this.radioButton_1920_1080.Size = new System.Drawing.Size(83, 16);
            this.radioButton_1920_1080.TabIndex = 1;
            this.radioButton_1920_1080.TabStop = true;
            this.radioButton_1920_1080.Text = "1920×1080";
            this.radioButton_1920_1080.UseVisualStyleBackColor = true;
            this.radioButton_1920_1080.CheckedChanged += new System.EventHandler(this.radioButton_1920_1080_CheckedChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.ForeColor = System.Drawing.SystemColors.Control;
            this.label10.Location = new System.Drawing.Point(11, 44);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(83, 12);
            this.label10.TabIndex = 0;
            this.label10.Text = " 启动分辨率：";
            // 
            // btnCopySysHardwareInfo
            // 
            this.btnCopySysHardwareInfo.Location = new System.Drawing.Point(431, 255);
            this.btnCopySysHardwareInfo.Name = "btnCopySysHardwareInfo";
            this.btnCopySysHardwareInfo.Size = new System.Drawing.Size(75, 23);
            this.btnCopySysHardwareInfo.TabIndex = 12;
            this.btnCopySysHardwareInfo.Text = "复制";
            this.btnCopySysHardwareInfo.UseVisualStyleBackColor = true;
            this.btnCopySysHardwareInfo.Click += new System.EventHandler(this.btnCopySysHardwareInfo_Click);
            // 
            // labelGraphicsModel
            // 
            this.labelGraphicsModel.AutoSize = true;
            this.labelGraphicsModel.ForeColor = System.Drawing.SystemColors.Control;
            this.labelGraphicsModel.Location = new System.Drawing.Point(99, 260);
            this.labelGraphicsModel.Name = "labelGraphicsModel";
            this.labelGraphicsModel.Size = new System.Drawing.Size(47, 12);
            this.labelGraphicsModel.TabIndex = 11;
            this.labelGraphicsModel.Text = "label23";
            // 
            // labelSysArch
            // 
            this.labelSysArch.AutoSize = true;
            this.labelSysArch.ForeColor = System.Drawing.SystemColors.Control;
            this.labelSysArch.Location = new System.Drawing.Point(97, 213);
            this.labelSysArch.Name = "labelSysArch";
            this.labelSysArch.Size = new System.Drawing.Size(47, 12);
            this.labelSysArch.TabIndex = 10;
            this.labelSysArch.Text = "label23";
            // 
            // labelMemorySize
            // 
            this.labelMemorySize.AutoSize = true;
            this.labelMemorySize.ForeColor = System.Drawing.SystemColors.Control;
            this.labelMemorySize.Location = new System.Drawing.Point(95, 162);
            this.labelMemorySize.Name = "labelMemorySize";
            this.labelMemorySize.Size = new System.Drawing.Size(47, 12);
            this.labelMemorySize.TabIndex = 9;
            this.labelMemorySize.Text = "label23";
            // 
            // labelCPU_Number
            // 
            this.labelCPU_Number.AutoSize = true;
            this.labelCPU_Number.ForeColor = System.Drawing.SystemColors.Control;
            this.labelCPU_Number.Location = new System.Drawing.Point(93, 115);
            this.labelCPU_Number.Name = "labelCPU_Number";
            this.labelCPU_Number.Size = new System.Drawing.Size(47, 12);
            this.labelCPU_Number.TabIndex = 8;
            this.labelCPU_Number.Text = "label23";
            // 
            // labelCPU_model
            // 
            this.labelCPU_model.AutoSize = true;
            this.labelCPU_model.ForeColor = System.Drawing.SystemColors.Control;
            this.labelCPU_model.Location = new System.Drawing.Point(91, 70);
            this.labelCPU_model.Name = "labelCPU_model";
            this.labelCPU_model.Size = new System.Drawing.Size(47, 12);
            this.labelCPU_model.TabIndex = 7;
            this.labelCPU_model.Text = "label23";
            // 
            // labelOS
            // 
            this.labelOS.AutoSize = true;
            this.labelOS.ForeColor = System.Drawing.SystemColors.Control;
            this.labelOS.Location = new System.Drawing.Point(89, 26);
            this.labelOS.Name = "labelOS";
            this.labelOS.Size = new System.Drawing.Size(47, 12);
            this.labelOS.TabIndex = 6;
            this.labelOS.Text = "label23";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.ForeColor = System.Drawing.SystemColors.Control;
            this.label16.Location = new System.Drawing.Point(17, 260);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(65, 12);
            this.label16.TabIndex = 5;
            this.label16.Text = "显卡型号：";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.ForeColor = System.Drawing.SystemColors.Control;
            this.label15.Location = new System.Drawing.Point(18, 214);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(65, 12);
            this.label15.TabIndex = 4;
            this.label15.Text = "系统类型：";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.ForeColor = System.Drawing.SystemColors.Control;
            this.label14.Location = new System.Drawing.Point(17, 163);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(65, 12);
            this.label14.TabIndex = 3;
            this.label14.Text = "内存大小：";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.ForeColor = System.Drawing.SystemColors.Control;
            this.label13.Location = new System.Drawing.Point(23, 115);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(59, 12);
            this.label13.TabIndex = 2;
            this.label13.Text = "CPU数量：";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.ForeColor = System.Drawing.SystemColors.Control;
            this.label12.Location = new System.Drawing.Point(29, 70);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(53, 12);
            this.label12.TabIndex = 1;
            this.label12.Text = "处理器：";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.ForeColor = System.Drawing.SystemColors.Control;
            this.label11.Location = new System.Drawing.Point(17, 26);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(65, 12);
            this.label11.TabIndex = 0;
            this.label11.Text = "操作系统：";
            // 
            // lblReleaseNum
            // 
            this.lblReleaseNum.AutoSize = true;
            this.lblReleaseNum.ForeColor = System.Drawing.SystemColors.Control;
            this.lblReleaseNum.Location = new System.Drawing.Point(352, 160);
            this.lblReleaseNum.Name = "lblReleaseNum";
            this.lblReleaseNum.Size = new System.Drawing.Size(65, 12);
            this.lblReleaseNum.TabIndex = 10;
            this.lblReleaseNum.Text = "3.6.0.1100";
            // 
            // labelQQ_Group
            // 
            this.labelQQ_Group.AutoSize = true;
            this.labelQQ_Group.ForeColor = System.Drawing.SystemColors.Control;
            this.labelQQ_Group.Location = new System.Drawing.Point(89, 253);
            this.labelQQ_Group.Name = "labelQQ_Group";
            this.labelQQ_Group.Size = new System.Drawing.Size(47, 12);
            this.labelQQ_Group.TabIndex = 9;
            this.labelQQ_Group.Text = "12345678";
            // 
            // btnCopyQQ
            // 
            this.btnCopyQQ.Location = new System.Drawing.Point(158, 247);
            this.btnCopyQQ.Name = "btnCopyQQ";
            this.btnCopyQQ.Size = new System.Drawing.Size(75, 23);
            this.btnCopyQQ.TabIndex = 8;
            this.btnCopyQQ.Text = "复制";
            this.btnCopyQQ.UseVisualStyleBackColor = true;
            this.btnCopyQQ.Click += new System.EventHandler(this.btnCopyQQ_Click);
            // 
            // btnOnlineChat
            // 
            this.btnOnlineChat.Location = new System.Drawing.Point(416, 247);
            this.btnOnlineChat.Name = "btnOnlineChat";
            this.btnOnlineChat.Size = new System.Drawing.Size(75, 23);
            this.btnOnlineChat.TabIndex = 7;
            this.btnOnlineChat.Text = "在线客服";
            this.btnOnlineChat.UseVisualStyleBackColor = true;
            this.btnOnlineChat.Click += new System.EventHandler(this.btnOnlineChat_Click);
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.ForeColor = System.Drawing.SystemColors.Control;
            this.label22.Location = new System.Drawing.Point(321, 253);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(89, 12);
            this.label22.TabIndex = 6;
            this.label22.Text = "用浏览器联系：";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.ForeColor = System.Drawing.SystemColors.Control;
            this.label21.Location = new System.Drawing.Point(18, 253);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(65, 12);
            this.label21.TabIndex = 5;
            this.label21.Text = "官方QQ群：";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.ForeColor = System.Drawing.SystemColors.Control;
            this.label20.Location = new System.Drawing.Point(280, 161);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(65, 12);
            this.label20.TabIndex = 4;
            this.label20.Text = "当前版本：";
            // 
            // linkLabelWebSite
            // 
            this.linkLabelWebSite.AutoSize = true;
            this.linkLabelWebSite.ForeColor = System.Drawing.SystemColors.Control;
            this.linkLabelWebSite.LinkColor = System.Drawing.SystemColors.Control;
            this.linkLabelWebSite.Location = new System.Drawing.Point(326, 122);
            this.linkLabelWebSite.Name = "linkLabelWebSite";
            this.linkLabelWebSite.Size = new System.Drawing.Size(83, 12);
            this.linkLabelWebSite.TabIndex = 3;
            this.linkLabelWebSite.TabStop = true;
            this.linkLabelWebSite.Text = "www.emulator.example";
            this.linkLabelWebSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelWebSite_LinkClicked);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.ForeColor = System.Drawing.SystemColors.Control;
            this.label19.Location = new System.Drawing.Point(278, 123);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(41, 12);
            this.label19.TabIndex = 2;
            this.label19.Text = "官网：";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.ForeColor = System.Drawing.SystemColors.Control;
            this.label18.Location = new System.Drawing.Point(276, 89);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(167, 12);
            this.label18.TabIndex = 1;
            this.label18.Text = "专业娱乐  轻松多开 极致易用";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Font = new System.Drawing.Font("宋体", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label17.ForeColor = System.Drawing.SystemColors.Control;
            this.label17.Location = new System.Drawing.Point(245, 43);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(211, 20);
            this.label17.TabIndex = 0;
            this.label17.Text = "侠客手游模拟器 Beta";
            // 
            // pnlGeneralSetting
            // 
            this.pnlGeneralSetting.Controls.Add(this.panelLog);
            this.pnlGeneralSetting.Controls.Add(this.panelBoss);
            this.pnlGeneralSetting.Controls.Add(this.panelRcvMessage);
            this.pnlGeneralSetting.Controls.Add(this.panelCloseMean);
            this.pnlGeneralSetting.Controls.Add(this.panelWindowMemory);
            this.pnlGeneralSetting.Location = new System.Drawing.Point(36, 85);
            this.pnlGeneralSetting.Name = "pnlGeneralSetting";
            this.pnlGeneralSetting.Size = new System.Drawing.Size(638, 299);
            this.pnlGeneralSetting.TabIndex = 2;
            // 
            // pnlAdvanceSetting
            // 
            this.pnlAdvanceSetting.Controls.Add(this.label23);
            this.pnlAdvanceSetting.Controls.Add(this.label10);
            this.pnlAdvanceSetting.Controls.Add(this.btnUnInstallAppPlayer);
            this.pnlAdvanceSetting.Controls.Add(this.radioButton_1920_1080);
            this.pnlAdvanceSetting.Controls.Add(this.checkBoxEnableShake);
            this.pnlAdvanceSetting.Controls.Add(this.radioButton_1600_900);
            this.pnlAdvanceSetting.Controls.Add(this.radioButton_1136_640);
            this.pnlAdvanceSetting.Controls.Add(this.radioButton_1280_720);
            this.pnlAdvanceSetting.Location = new System.Drawing.Point(36, 399);
            this.pnlAdvanceSetting.Name = "pnlAdvanceSetting";
            this.pnlAdvanceSetting.Size = new System.Drawing.Size(647, 299);
            this.pnlAdvanceSetting.TabIndex = 3;
            // 
            // pnlHdwareInfo
            // 
            this.pnlHdwareInfo.Controls.Add(this.btnCopySysHardwareInfo);
            this.pnlHdwareInfo.Controls.Add(this.label11);
            this.pnlHdwareInfo.Controls.Add(this.labelGraphicsModel);
            this.pnlHdwareInfo.Controls.Add(this.label12);
            this.pnlHdwareInfo.Controls.Add(this.labelSysArch);
            this.pnlHdwareInfo.Controls.Add(this.label13);
            this.pnlHdwareInfo.Controls.Add(this.labelMemorySize);
            this.pnlHdwareInfo.Controls.Add(this.label14);
            this.pnlHdwareInfo.Controls.Add(this.labelCPU_Number);
            this.pnlHdwareInfo.Controls.Add(this.label15);
            this.pnlHdwareInfo.Controls.Add(this.labelCPU_model);
            this.pnlHdwareInfo.Controls.Add(this.label16);
            this.pnlHdwareInfo.Controls.Add(this.labelOS);
            this.pnlHdwareInfo.Location = new System.Drawing.Point(690, 85);
            this.pnlHdwareInfo.Name = "pnlHdwareInfo";
            this.pnlHdwareInfo.Size = new System.Drawing.Size(639, 299);
            this.pnlHdwareInfo.TabIndex = 4;
            // 
            // pnlAbout
            // 
            this.pnlAbout.Controls.Add(this.pictBoxLogo);
            this.pnlAbout.Controls.Add(this.lblReleaseNum);
            this.pnlAbout.Controls.Add(this.label21);
            this.pnlAbout.Controls.Add(this.labelQQ_Group);
            this.pnlAbout.Controls.Add(this.label17);
            this.pnlAbout.Controls.Add(this.btnCopyQQ);
            this.pnlAbout.Controls.Add(this.label18);
            this.pnlAbout.Controls.Add(this.btnOnlineChat);
            this.pnlAbout.Controls.Add(this.label19);
            this.pnlAbout.Controls.Add(this.label22);
            this.pnlAbout.Controls.Add(this.linkLabelWebSite);
            this.pnlAbout.Controls.Add(this.label20);
            this.pnlAbout.Location = new System.Drawing.Point(690, 399);
            this.pnlAbout.Name = "pnlAbout";
            this.pnlAbout.Size = new System.Drawing.Size(639, 299);
            this.pnlAbout.TabIndex = 5;
            // 
            // pictBoxLogo
            // 
            this.pictBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictBoxLogo.Image")));
            this.pictBoxLogo.Location = new System.Drawing.Point(20, 19);
            this.pictBoxLogo.Name = "pictBoxLogo";
            this.pictBoxLogo.Size = new System.Drawing.Size(200, 200);
            this.pictBoxLogo.TabIndex = 11;
            this.pictBoxLogo.TabStop = false;
            // 
            // pnlLine
            // 
            this.pnlLine.BackColor = System.Drawing.Color.Black;
            this.pnlLine.Location = new System.Drawing.Point(22, 63);
            this.pnlLine.Name = "pnlLine";
            this.pnlLine.Size = new System.Drawing.Size(700, 3);
            this.pnlLine.TabIndex = 6;
            // 
            // SettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(72)))), ((int)(((byte)(93)))));
            this.ClientSize = new System.Drawing.Size(1341, 707);
            this.Controls.Add(this.pnlLine);
            this.Controls.Add(this.pnlAbout);
            this.Controls.Add(this.pnlHdwareInfo);
            this.Controls.Add(this.pnlAdvanceSetting);
            this.Controls.Add(this.pnlGeneralSetting);
            this.Controls.Add(this.SettingTitleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SettingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SettingForm";
            this.TopMost = true;
            this.SettingTitleBar.ResumeLayout(false);
            this.SettingTitleBar.PerformLayout();
            this.panelLog.ResumeLayout(false);
            this.panelLog.PerformLayout();
            this.panelRcvMessage.ResumeLayout(false);
            this.panelRcvMessage.PerformLayout();
            this.panelWindowMemory.ResumeLayout(false);
            this.panelWindowMemory.PerformLayout();
            this.panelCloseMean.ResumeLayout(false);
            this.panelCloseMean.PerformLayout();
            this.panelBoss.ResumeLayout(false);
            this.panelBoss.PerformLayout();
            this.pnlGeneralSetting.ResumeLayout(false);
            this.pnlAdvanceSetting.ResumeLayout(false);
            this.pnlAdvanceSetting.PerformLayout();
            this.pnlHdwareInfo.ResumeLayout(false);
            this.pnlHdwareInfo.PerformLayout();
            this.pnlAbout.ResumeLayout(false);
            this.pnlAbout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxLogo)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel SettingTitleBar;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panelBoss;
        private System.Windows.Forms.TextBox textBoxBossKey;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button btnGeneLog;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox checkBoxRcvMess;
        private System.Windows.Forms.Button btnRestoreDefSize;
        private System.Windows.Forms.CheckBox checkBoxWinMemory;
        private System.Windows.Forms.RadioButton radioBtnExit;
        private System.Windows.Forms.RadioButton radioBtnNoti;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panelLog;
        private System.Windows.Forms.Panel panelRcvMessage;
        private System.Windows.Forms.Panel panelWindowMemory;
        private System.Windows.Forms.Panel panelCloseMean;
        private System.Windows.Forms.CheckBox checkBoxEnableShake;
        private System.Windows.Forms.RadioButton radioButton_1136_640;
        private System.Windows.Forms.RadioButton radioButton_1280_720;
        private System.Windows.Forms.RadioButton radioButton_1600_900;
        private System.Windows.Forms.RadioButton radioButton_1920_1080;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button btnCopyQQ;
        private System.Windows.Forms.Button btnOnlineChat;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.LinkLabel linkLabelWebSite;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label labelCPU_model;
        private System.Windows.Forms.Label labelOS;
        private System.Windows.Forms.Label labelMemorySize;
        private System.Windows.Forms.Label labelCPU_Number;
        private System.Windows.Forms.Label labelGraphicsModel;
        private System.Windows.Forms.Label labelSysArch;
        private System.Windows.Forms.Label labelQQ_Group;
        private System.Windows.Forms.Button btnCopySysHardwareInfo;
        private System.Windows.Forms.Label labelSettingTitleIcon;
        private System.Windows.Forms.Button btnUnInstallAppPlayer;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label lblReleaseNum;
        private System.Windows.Forms.Panel pnlGeneralSetting;
        private System.Windows.Forms.Panel pnlAdvanceSetting;
        private System.Windows.Forms.Panel pnlHdwareInfo;
        private System.Windows.Forms.Panel pnlAbout;
        private System.Windows.Forms.PictureBox pictBoxLogo;
        private System.Windows.Forms.Panel pnlLine;
    }
}
