/*
 * Shows and edits the main window's settings in a borderless dialog that is bound to one MainForm.
 * The constructor reads the owner's hot key, close mode, window-size memory, message and sensor
 * flags and sets the matching controls. Each control handler writes its change back into the
 * owner's fields and stores it through SetSetting, so the owner always holds the current settings.
 * Four custom tab buttons switch which of four stacked panels is visible. The hardware tab is
 * filled once from WMI queries while the form is being built, and dragging the title bar moves the
 * form.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Management;

namespace Simulator
{
    public partial class SettingForm : Form
    {
        //private member
        private bool istitleBarDragged = false;
        /// <summary>
        /// Distance from the cursor's screen position to the form's top-left corner at mouse down.
        /// For example, with the form at (100,100) and the cursor at screen (150,110), the offset
        /// is (-50,-10). When the cursor then moves to (200,130), the form moves to (150,120), so
        /// the grabbed point stays under the cursor.
        /// </summary>
        private Point offset;

        /// <summary>
        /// The owning form that holds the live settings. Every handler reads or writes it without a
        /// null check, so the constructor must be given a real instance.
        /// </summary>
        MainForm parentForm = null;

        //initial color of different Tab button
        public Color initialColor = Color.FromArgb(65, 87, 110);
        /// <summary>
        /// The active tab button gets this color and all others get initialColor. TabBut_Click
        /// swaps the colors when a tab is clicked.
        /// </summary>
        public Color selectedColor = Color.FromArgb(118, 148, 179);

        //tab button on top of panel
        private TabButton TabButGeneralSetting;
        /// <summary>
        /// These buttons are built in initTabBut, not by the designer. TabBut_Click tells them
        /// apart by their Name strings, so those names must match the strings compared there.
        /// </summary>
        private TabButton TabButAdvanceSetting;
        private TabButton TabButHdwareInfo;
        private TabButton TabButAbout;

        public SettingForm(MainForm parent) {
            
            // Assigned first because the state restoring further down raises CheckedChanged
            // handlers, and those handlers write through parentForm.
            parentForm = parent;
            
            // The designer controls must exist before initTabBut and initTabPanel, which move and
            // resize them.
            InitializeComponent();
            
            // The designer spreads the four panels side by side on a 1341×707 client area. The
            // form is shrunk to 720×460 here, and initTabPanel stacks the panels on one spot so
            // that only one fits and shows.
            this.Size = new System.Drawing.Size(720, 460);

            initTabBut();
            initTabPanel();

            //set the boss key on setting form
            if (parentForm.K_Modifier != KeyModifier.None) {
                // The modifier prefix is written first; the key name is appended below. For
                // example, Control with F2 gives "Ctrl + F2".
                Trace.WriteLine(parentForm.K_Modifier + "");
                if (parentForm.K_Modifier == KeyModifier.Control) {
                    textBoxBossKey.Text = "Ctrl + ";
                } else if (parentForm.K_Modifier == KeyModifier.Alt) {
                    textBoxBossKey.Text = "Alt + ";
                } else if (parentForm.K_Modifier == KeyModifier.Shift) {
                    textBoxBossKey.Text = "Shift + ";
                }
            }
            if (parentForm.K_KeyCode != Keys.None) {
                Trace.WriteLine(parentForm.K_KeyCode + "");
                string keyName = "";
                // D0 to D9 turn into strings like "D5", and Substring(1) drops the leading letter
                // so only the digit shows.
                if (parentForm.K_KeyCode >= Keys.D0 && parentForm.K_KeyCode <= Keys.D9) {
                    keyName = parentForm.K_KeyCode.ToString().Substring(1);
                } else if (parentForm.K_KeyCode != Keys.ShiftKey && parentForm.K_KeyCode != Keys.ControlKey && parentForm.K_KeyCode != Keys.Menu) {
                    keyName = parentForm.K_KeyCode.ToString();
                }
                textBoxBossKey.Text += keyName;
            }
            // With neither a modifier nor a key stored, the box shows the placeholder text instead
            // of staying empty.
            if (textBoxBossKey.Text.Length == 0) {
                textBoxBossKey.Text = "无";
            }


            // Setting Checked raises CheckedChanged whenever the value changes. Restoring these
            // states therefore also runs the handlers below, and they write the same values back
            // through SetSetting; the receive-message box is restored without its handler, which
            // would also show the game message popup.
            if (parentForm.isMainFormExit) {
                this.radioBtnExit.Checked = true;
                Trace.WriteLine(" Btn Exit  Checked");
            } else {
                this.radioBtnNoti.Checked = true;
                Trace.WriteLine(" Btn Notification   Checked");
            }
            //set the window size memory on setting form
            if (parentForm.isMainWinSizeRemember) {
                Trace.WriteLine("checkBoxWinMemory Checked");
                this.checkBoxWinMemory.Checked = true;
            }
            this.checkBoxRcvMess.CheckedChanged -= this.checkBoxRcvMess_CheckedChanged;
            if (parentForm.isReceiveGameMessage) {
                this.checkBoxRcvMess.Checked = true;
            } else {
                this.checkBoxRcvMess.Checked = false;
            }
            this.checkBoxRcvMess.CheckedChanged += this.checkBoxRcvMess_CheckedChanged;

            // Like the window-memory box, this is set only when true, which also writes "true"
            // back through its handler. When the flag is false, the designer's unchecked state
            // already matches it.
            if (parentForm.enableShake) {
                this.checkBoxEnableShake.Checked = true;
            }
            // The WMI queries run synchronously on the UI thread, so building this form waits
            // until they return.
            getSystemInfo();
            // These replace the designer's placeholder texts with the values the owner holds.
            this.labelQQ_Group.Text = this.parentForm.qqGroup;
            this.lblReleaseNum.Text = this.parentForm.ReleaseNum;
            this.linkLabelWebSite.Text = this.parentForm.WebSite;
        }

        //Tab button click event
        private void TabBut_Click(object sender, EventArgs e) {
            ((TabButton)sender).BackColor = selectedColor;
            // The clicked button has already been highlighted. Each branch then resets the other
            // three colors and shows only the matching panel. A name not listed here leaves the
            // sender highlighted and the panels unchanged.
            if (((TabButton)sender).Name.Equals("TabButGeneralSetting")) {
                TabButAdvanceSetting.BackColor = initialColor;
                TabButHdwareInfo.BackColor = initialColor;
                TabButAbout.BackColor = initialColor;

                this.pnlGeneralSetting.Show();
                this.pnlAdvanceSetting.Hide();
                this.pnlHdwareInfo.Hide();
                this.pnlAbout.Hide();
            } else if (((TabButton)sender).Name.Equals("TabButAdvanceSetting")) {
                TabButGeneralSetting.BackColor = initialColor;

                TabButHdwareInfo.BackColor = initialColor;
                TabButAbout.BackColor = initialColor;

                // This branch hides every panel before showing the advanced one. The end state is
                // the same as in the other branches: exactly one visible panel.
                this.pnlAdvanceSetting.Hide();
                this.pnlHdwareInfo.Hide();
                this.pnlAbout.Hide();
                this.pnlGeneralSetting.Hide();

                this.pnlAdvanceSetting.Show();
                this.pnlHdwareInfo.Hide();
                this.pnlAbout.Hide();
            } else if (((TabButton)sender).Name.Equals("TabButHdwareInfo")) {
                TabButGeneralSetting.BackColor = initialColor;
                TabButAdvanceSetting.BackColor = initialColor;

                TabButAbout.BackColor = initialColor;

                this.pnlGeneralSetting.Hide();
                this.pnlAdvanceSetting.Hide();
                this.pnlHdwareInfo.Show();
                this.pnlAbout.Hide();
            } else if (((TabButton)sender).Name.Equals("TabButAbout")) {
                TabButGeneralSetting.BackColor = initialColor;
                TabButAdvanceSetting.BackColor = initialColor;
                TabButHdwareInfo.BackColor = initialColor;

                this.pnlGeneralSetting.Hide();
                this.pnlAdvanceSetting.Hide();
                this.pnlHdwareInfo.Hide();
                this.pnlAbout.Show();
            }
        }

        //initial the panel 
        private void initTabPanel() {
            // All four panels share one location, so they overlap and visibility alone decides
            // which one the user sees.
            this.pnlGeneralSetting.Location = new Point(30, 90);
            this.pnlAdvanceSetting.Location = new Point(30, 90);
            this.pnlHdwareInfo.Location = new Point(30, 90);
            this.pnlAbout.Location = new Point(30, 90);


            // The general panel starts visible, which matches initTabBut giving the general tab
            // the selected color.
            this.pnlGeneralSetting.Show();
            this.pnlAdvanceSetting.Hide();
            this.pnlHdwareInfo.Hide();
            this.pnlAbout.Hide();

        }

        /// <summary>
        /// Initial the tab buttons on the top side of the panel
        /// </summary>
        private void initTabBut() {
            //contruct the General tab
            TabButGeneralSetting = new TabButton();
            // The buttons are 90 wide and placed 100 apart at x 35, 135, 235 and 335. Their
            // 40-pixel height ends at y 90, where the stacked panels begin.
            this.TabButGeneralSetting.Location = new System.Drawing.Point(35, 50);
            this.TabButGeneralSetting.Size = new System.Drawing.Size(90, 40);
            this.TabButGeneralSetting.BackColor = this.selectedColor;
            this.TabButGeneralSetting.FlatAppearance.BorderSize = 0;
            this.TabButGeneralSetting.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TabButGeneralSetting.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TabButGeneralSetting.Name = "TabButGeneralSetting";
            this.TabButGeneralSetting.ForeColor = System.Drawing.Color.White;
            this.TabButGeneralSetting.Text = "基础设置";
            this.TabButGeneralSetting.UseVisualStyleBackColor = false;
            // All four buttons share one click handler, which tells them apart by Name.
            this.TabButGeneralSetting.Click += new EventHandler(this.TabBut_Click);
            // The buttons are added to the form itself rather than to a panel, so they stay
            // visible while the panels are shown and hidden.
            this.Controls.Add(this.TabButGeneralSetting);
            //contruct the Advance Tab
            TabButAdvanceSetting = new TabButton();
            this.TabButAdvanceSetting.Location = new System.Drawing.Point(135, 50);
            this.TabButAdvanceSetting.Size = new System.Drawing.Size(90, 40);
            this.TabButAdvanceSetting.BackColor = this.initialColor;
            this.TabButAdvanceSetting.FlatAppearance.BorderSize = 0;
            this.TabButAdvanceSetting.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TabButAdvanceSetting.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TabButAdvanceSetting.Name = "TabButAdvanceSetting";
            this.TabButAdvanceSetting.ForeColor = System.Drawing.Color.White;
            this.TabButAdvanceSetting.Text = "高级设置";
            this.TabButAdvanceSetting.UseVisualStyleBackColor = false;
            this.TabButAdvanceSetting.Click += new EventHandler(this.TabBut_Click);
            this.Controls.Add(this.TabButAdvanceSetting);
            //contruct the Hdware Tab
            TabButHdwareInfo = new TabButton();
            this.TabButHdwareInfo.Location = new System.Drawing.Point(235, 50);
            this.TabButHdwareInfo.Size = new System.Drawing.Size(90, 40);
            this.TabButHdwareInfo.BackColor = this.initialColor;
            this.TabButHdwareInfo.FlatAppearance.BorderSize = 0;
            this.TabButHdwareInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TabButHdwareInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TabButHdwareInfo.Name = "TabButHdwareInfo";
            this.TabButHdwareInfo.ForeColor = System.Drawing.Color.White;
            this.TabButHdwareInfo.Text = "硬件信息";
            this.TabButHdwareInfo.UseVisualStyleBackColor = false;
            this.TabButHdwareInfo.Click += new EventHandler(this.TabBut_Click);
            this.Controls.Add(this.TabButHdwareInfo);
            //contruct the about Tab 
            TabButAbout = new TabButton();
            this.TabButAbout.Location = new System.Drawing.Point(335, 50);
            this.TabButAbout.Size = new System.Drawing.Size(90, 40);
            this.TabButAbout.BackColor = this.initialColor;
            this.TabButAbout.FlatAppearance.BorderSize = 0;
            this.TabButAbout.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TabButAbout.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TabButAbout.Name = "TabButAbout";
            this.TabButAbout.ForeColor = System.Drawing.Color.White;
            this.TabButAbout.Text = "关于";
            this.TabButAbout.UseVisualStyleBackColor = false;
            this.TabButAbout.Click += new EventHandler(this.TabBut_Click);
            this.Controls.Add(this.TabButAbout);

            //eid the Hline
            this.pnlLine.Location = new System.Drawing.Point(30, 88);
            // The divider is moved to sit along the top edge of the stacked panels and shortened
            // from its designer width of 700.
            this.pnlLine.Size = new System.Drawing.Size(585, 2);

        }

        //show the hot key
        private void textBoxBossKey_KeyDown(object sender, KeyEventArgs e) {
            //display the key in the edit box
           
            textBoxBossKey.Text = "";
            // Return, Backspace and Space only reset the text to the placeholder. They do not
            // change or save the owner's K_Modifier or K_KeyCode, but RegHotKey below still runs.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return || e.KeyCode == Keys.Back || e.KeyCode == Keys.Space) {
                textBoxBossKey.Text = "无";
            } else {
                // Each check overwrites the text, so when several modifiers are held, the last one
                // in the order Ctrl, Shift, Alt wins. For example, Ctrl+Alt+F shows "Alt + F".
                if (e.Control) {
                    textBoxBossKey.Text = "Ctrl + ";
                }
                if (e.Shift) {
                    textBoxBossKey.Text = "Shift + ";
                }
                if (e.Alt) {
                    textBoxBossKey.Text = "Alt + ";
                }

                string keyName = "";
                if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) {
                    keyName = e.KeyCode.ToString().Substring(1);
                } else if (e.KeyCode != Keys.ShiftKey && e.KeyCode != Keys.ControlKey && e.KeyCode != Keys.Menu) {
                    keyName = e.KeyCode.ToString();
                }
                textBoxBossKey.Text += keyName;
                textBoxBossKey.SelectionStart = textBoxBossKey.Text.Length;
                textBoxBossKey.SelectionLength = 0;

                // Handling and suppressing the key keeps the pressed character out of the box, so
                // only the formatted combination stays.
                e.Handled = true;
                e.SuppressKeyPress = true;

                // The stored values are reset and then set with the same precedence as the
                // display, so the saved modifier matches what the box shows.
                parentForm.K_Modifier = KeyModifier.None;
                parentForm.K_KeyCode = Keys.None;
                if (e.Control) {
                    parentForm.K_Modifier = KeyModifier.Control;
                }
                if (e.Shift) {
                    parentForm.K_Modifier = KeyModifier.Shift;
                }
                if (e.Alt) {
                    parentForm.K_Modifier = KeyModifier.Alt;
                }
                // Pressing only a modifier leaves K_KeyCode as None, so the saved combination has
                // a modifier and no key.
                if (e.KeyCode != Keys.ShiftKey && e.KeyCode != Keys.ControlKey && e.KeyCode != Keys.Menu) {
                    parentForm.K_KeyCode = e.KeyCode;
                }
                // Both values are stored as the integer values of their enums.
                parentForm.SetSetting("KeyModifier", ((int)parentForm.K_Modifier).ToString());
                parentForm.SetSetting("KeyCode", ((int)parentForm.K_KeyCode).ToString());
            }
            // This runs after either branch, so the hot key is registered again from whatever the
            // owner's fields now hold.
            parentForm.RegHotKey();
            //make the events deal with, including hot key register
        }

       


        //get system info
        public void getSystemInfo() {
            // Win32_ComputerSystem supplies the physical and logical processor counts. The label
            // is overwritten for each instance, so the last instance wins.
            var systemQuery = "Select * from Win32_ComputerSystem";
            // Each searcher, class and collection holds WMI resources, so each is disposed once read.
            using (var searcher = new ManagementObjectSearcher(systemQuery))
            using (var result = searcher.Get()) {
                foreach (var item in result) {
                    labelCPU_Number.Text = "Physical Processors: " + item["NumberOfProcessors"].ToString() + "    Logical Processors: " + item["NumberOfLogicalProcessors"].ToString();
                }
            }

            
            var query = "Select * from Win32_Processor";

            using (ManagementObjectSearcher s = new ManagementObjectSearcher(query))
            using (var processors = s.Get()) {
                // "Cores" is appended once per processor, so a machine with two sockets shows two
                // "Cores" entries. The model and architecture labels keep the last processor's
                // values.
                foreach (var item in processors) {
                    labelCPU_Number.Text += "    Cores: " + item["NumberOfCores"].ToString();
                    // Plain-text markers such as "(R)" and "(TM)" are replaced with the matching
                    // symbols, in both upper and lower case.
                    this.labelCPU_model.Text = item["Name"].ToString().Replace("(R)", "®").Replace("(r)", "®").Replace("(C)", "©").Replace("(c)", "©").Replace("(TM)", "™").Replace("(tm)", "™");

                    string arch;
                    // The Architecture property is a numeric code. The codes listed here get
                    // names, and any other code falls through to the default text.
                    switch (int.Parse(item["Architecture"].ToString())) {
                        case 0:
                            arch = "x86";
                            break;
                        case 1:
                            arch = "MIPS";
                            break;
                        case 2:
                            arch = "Alpha";
                            break;
                        case 3:
                            arch = "PowerPC";
                            break;
                        case 6:
                            arch = "Itanium-based systems";
                            break;
                        case 9:
                            arch = "x64";
                            break;
                        default:
                            arch = "Unknow";
                            break;
                    }
                    this.labelSysArch.Text = arch;
                }
            }

            object os;
            using (var osSearcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
            using (var systems = osSearcher.Get()) {
                // Takes the Caption of the first operating-system instance, or null when the query
                // returns none.
                os = (from x in systems.Cast<ManagementObject>()
                      select x.GetPropertyValue("Caption")).FirstOrDefault();
            }
            if (os != null) {
                this.labelOS.Text = os.ToString();
            } else {
                this.labelOS.Text = "Unknow";
            }

            // TotalPhysicalMemory is given in bytes. Dividing by 1024*1024 and rounding gives
            // megabytes, so 8,589,934,592 bytes shows as "8192 MB".
            using (ManagementClass mc = new ManagementClass("Win32_ComputerSystem"))
            using (ManagementObjectCollection myCol = mc.GetInstances()) {
                foreach (ManagementObject mo in myCol) {
                    //获取以Byte为单位的主内存大小
                    this.labelMemorySize.Text = Convert.ToString(Math.Round(Convert.ToDouble(mo.Properties["TotalPhysicalMemory"].Value) / (1024 * 1024))) + " MB";
                }
            }

            //获取显卡型号
            this.labelGraphicsModel.Text ="";

            // Each video controller's Description is appended with three spaces after it. That is
            // why the label was cleared first, and why the text ends in spaces.
            using (ManagementObjectSearcher videoSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_VideoController"))
            using (var videoControllers = videoSearcher.Get()) {
                foreach (ManagementObject videoController in videoControllers) {
                    this.labelGraphicsModel.Text += videoController["Description"].ToString()+"   ";
                }
            }
        }
        //Enable the Form to be moved by dragging the title panel
        private void titleBar_MouseDown(object sender, MouseEventArgs e) {
            // Only the left button starts a drag. e.X and e.Y are relative to the title bar, but
            // they are converted with the form's PointToScreen. This works because the title bar
            // is docked at the client origin, so both coordinate spaces line up.
            if (e.Button == MouseButtons.Left) {
                istitleBarDragged = true;
                Point pt = this.PointToScreen(new Point(e.X, e.Y));
                offset = new Point();
                offset.X = this.Location.X - pt.X;
                offset.Y = this.Location.Y - pt.Y;
            } else {
                istitleBarDragged = false;
            }
            // A double-click ends the drag, so the second click of a double-click does not start
            // moving the form.
            if (e.Clicks == 2) {
                istitleBarDragged = false;
            }
        }
        private void titleBar_MouseMove(object sender, MouseEventArgs e) {
            if (istitleBarDragged) {

                // A maximized window is first restored to normal state so that its Location can
                // change.
                if (this.WindowState == FormWindowState.Maximized)
                    this.WindowState = FormWindowState.Normal;
                // The cursor's screen point plus the stored offset gives the new top-left corner
                // of the form.
                Point newPoint = this.SettingTitleBar.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(offset);
                this.Location = newPoint;
            }
            return;
        }
        private void titleBar_MouseUp(object sender, MouseEventArgs e) {
            // Releasing any mouse button ends the drag.
            istitleBarDragged = false;
        }

        //return to the previous form
        private void btnClose_Click(object sender, EventArgs e) {
            // The form is hidden rather than closed, so the instance and its control states stay
            // alive and can be shown again.
            this.Hide();
        }

        private void textBoxBossKey_TextChanged(object sender, EventArgs e) {

        }

        //Close Btn click minimize to NotificationArea
        private void radioBtnNoti_CheckedChanged(object sender, EventArgs e) {
            Trace.WriteLine("Min");
            // Both radio buttons raise CheckedChanged when the selection moves: one is unchecked
            // and one is checked. The Checked test makes only the newly selected button write the
            // setting.
            if (this.radioBtnNoti.Checked) {
                Trace.WriteLine("<=============  Min to Notification Area ============>");
                parentForm.isMainFormExit = false;
                parentForm.SetSetting("isExitProgram", "false");
            }
        }

        //Close Btn click invoke form close
        private void radioBtnExit_CheckedChanged(object sender, EventArgs e) {
            Trace.WriteLine("Exit");
            // Like the other close-mode button, this writes only when it becomes the checked one.
            if (this.radioBtnExit.Checked) {
                Trace.WriteLine("<=============  Exit Exe ============>");
                parentForm.isMainFormExit = true;
                parentForm.SetSetting("isExitProgram", "true");
            }
        }

        //将当前窗口尺寸作为下次启动时的窗口尺寸
        private void checkBoxWinMemory_CheckedChanged(object sender, EventArgs e) {
            // Both branches persist the value, so unchecking the box also stores "false".
            if (this.checkBoxWinMemory.Checked) {
                parentForm.isMainWinSizeRemember = true;
                parentForm.SetSetting("isMainWinSizeMemory", "true");
            } else {
                parentForm.isMainWinSizeRemember = false;
                parentForm.SetSetting("isMainWinSizeMemory", "false");
            }
        }

        /// <summary>
        /// checkBoxRcvMess_CheckedChanged   receive addvertising message from the server
        /// </summary>
        private void checkBoxRcvMess_CheckedChanged(object sender, EventArgs e) {
            // Every time this box becomes checked, the setting is saved and a new popup opens with
            // the owner's current game message and URL.
            if (this.checkBoxRcvMess.Checked) {
                parentForm.isReceiveGameMessage = true;
                parentForm.SetSetting("isRcvGameMessage", "true");
                PopUpForm aPopUp = new PopUpForm(this.parentForm.popupGameMsg, this.parentForm.popupGameMsgUrl);
                aPopUp.Show();
            } else {
                parentForm.isReceiveGameMessage = false;
                parentForm.SetSetting("isRcvGameMessage", "false");
            }
        }
        /// <summary>
        /// restore the default resolution  1600*900
        /// </summary>
        private void btnRestoreDefSize_Click(object sender, EventArgs e) {
            // The memory flag is cleared and stored before the owner's window is reset to
            // MainForm.DefaultResolution.
            parentForm.isMainWinSizeRemember = false;
            parentForm.SetSetting("isMainWinSizeMemory", "false");
            this.parentForm.SetResolution(MainForm.DefaultResolution);
        }
        /// <summary>
        /// generate log files for user to provide feedback
        /// </summary>
        private void btnGeneLog_Click(object sender, EventArgs e) {
            // Log creation is left to the owner's api object.
            parentForm.api.GenerateLogs();
        }

        //launch resoloution radio button
        private void radioButton1_CheckedChanged(object sender, EventArgs e) {

        }

        //launch resoloution radio button
        private void radioButton_1920_1080_CheckedChanged(object sender, EventArgs e) {
            // The four resolution buttons share one container, so the guard lets only the newly
            // checked button apply its size. The owner is resized at once.
            if (this.radioButton_1920_1080.Checked) {
                parentForm.SetResolution(new Size(1920, 1080));
            }
        }

        private void radioButton_1600_900_CheckedChanged(object sender, EventArgs e) {
            if (this.radioButton_1600_900.Checked) {
                parentForm.SetResolution(new Size(1600, 900));
            }
        }

        private void radioButton_1280_720_CheckedChanged(object sender, EventArgs e) {
            if (this.radioButton_1280_720.Checked) {
                parentForm.SetResolution(new Size(1280, 720));
            }
        }

        private void radioButton_1136_640_CheckedChanged(object sender, EventArgs e) {
            if (this.radioButton_1136_640.Checked) {
                parentForm.SetResolution(new Size(1136, 640));
            }
        }

        //checkbox for sensor
        private void checkBoxEnableShake_CheckedChanged(object sender, EventArgs e) {
            // Both states are written back, so the stored value always matches the box.
            if (this.checkBoxEnableShake.Checked) {
                parentForm.enableShake = true;
                parentForm.SetSetting("enableShake", "true");
            } else {
                parentForm.enableShake = false;
                parentForm.SetSetting("enableShake", "false");
            }
        }
        //copy the QQ into clipboard
        private void btnCopyQQ_Click(object sender, EventArgs e) {
            // Clipboard.SetText throws on a null or empty string. After copying, the owner's
            // TransForm shows a confirmation message.
            System.Windows.Forms.Clipboard.SetText(this.labelQQ_Group.Text);
            this.parentForm.TransForm.ShowMsg("信息已经复制到粘贴板");
        }

        //contact us with online chat
        private void btnOnlineChat_Click(object sender, EventArgs e) {
            // Any exception from starting the service URL is swallowed, so a failure gives no
            // feedback.
            try {
                System.Diagnostics.Process.Start(parentForm.ServiceUrl);
            } catch {

            }
        }
        //copy the system info into clipboard
        private void btnCopySysHardwareInfo_Click(object sender, EventArgs e) {
            // The six hardware labels are joined with CRLF in this order: model, counts, OS,
            // architecture, graphics, memory.
            string info = this.labelCPU_model.Text + "\r\n" +
                this.labelCPU_Number.Text + "\r\n" +
                this.labelOS.Text + "\r\n" +
                this.labelSysArch.Text + "\r\n" +
                this.labelGraphicsModel.Text + "\r\n" +
                this.labelMemorySize.Text;
                
            System.Windows.Forms.Clipboard.SetText(info);
            this.parentForm.TransForm.ShowMsg("信息已经复制到粘贴板");
        }

        private void linkLabelWebSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                // As with the service link, a failure to open the website is swallowed silently.
                System.Diagnostics.Process.Start(parentForm.WebSite);
            } catch (Exception) {

            }
        }
        //uninstall the app player
        private void btnUnInstallAppPlayer_Click(object sender, EventArgs e) {
            // The uninstall is left to the owner's api object. The designer creates this button
            // hidden.
            this.parentForm.api.UninstallAppPlayer();
        }
    }
}
