/*
 * Lets the user choose which of two named connections under the connection manager's registry key
 * is enabled. On load and on each activation, SetButtonStates scans the subkeys of the Connections
 * key. It enables each connection button only when a subkey with that exact name exists, and
 * focuses the single enabled connection, or the control-panel button otherwise. Each connection
 * button writes Enabled = 0 to every subkey, then Enabled = 1 to its own, shows a notice and
 * rescans. The fourth button opens a control panel applet and closes the form once a process
 * starts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Diagnostics;

namespace WMConnectionRegistryModifier
{
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to read and write the window's style
        /// bits.
        /// </summary>
        private const int GWL_STYLE = (-16);
        /// <summary>
        /// Button style bit that lets button text wrap onto several lines.
        /// </summary>
        private const int BS_MULTILINE = 0x2000;

        /// <summary>
        /// Ends with a backslash, so a connection name can be appended directly to form that
        /// connection's key path.
        /// </summary>
        private const string connSubKeyStr = "Comm\\ConnMgr\\Providers\\{7C4B7A38-5FF7-4bc1-80F6-5DA7870BB1AA}\\Connections\\";
        private const string conn3gStr = "CLUB AIR-EDGE 3G";
        private const string connPHSStr = "CLUB AIR-EDGE";
        /// <summary>
        /// DWORD value in each connection subkey: 1 is read as enabled, and 0 is written to
        /// disable.
        /// </summary>
        private const string valueName = "Enabled";
        private System.ComponentModel.IContainer components;

        public MainForm()
        {
            InitializeComponent();
        }

        // Get a handle for a particular window.
        [DllImport("coredll.dll")]
        private static extern IntPtr GetCapture();

        // Retrieve information about the
        // specified window. You can also set the information.
        [DllImport("coredll.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        // Retrieve information about the
        // specified window. You can also set the information.
        [DllImport("coredll.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private void MainForm_Load(object sender, EventArgs e)
        {
            this.Text = WMConnectionRegistryModifier.Strings.FormTitle;
            this.lblSelect.Text = WMConnectionRegistryModifier.Strings.PleaseSelect;
            this.btn3g.Text = WMConnectionRegistryModifier.Strings.Btn3g;
            this.btnPHS.Text = WMConnectionRegistryModifier.Strings.BtnPHS;

            //Get a handle for a particular window.
            //For Multilne text in Button
            this.btnCPL.Capture = true;
            // Giving the button mouse capture makes it the capture window, so GetCapture returns
            // its native handle; capture is released at once.
            IntPtr hWnd = GetCapture();
            this.btnCPL.Capture = false;

            int wndLong = GetWindowLong(hWnd, GWL_STYLE);
            // OR keeps the existing style bits and only adds the multiline bit, before the button
            // text is set.
            SetWindowLong(hWnd, GWL_STYLE, wndLong | BS_MULTILINE);
            this.btnCPL.Text = WMConnectionRegistryModifier.Strings.BtnCPL;
            this.btnClose.Text = WMConnectionRegistryModifier.Strings.BtnClose;

            SetButtonStates();
        }

        private void MainForm_Activated(object sender, EventArgs e)
        {
            // Rescans on every activation, so returning to the form shows the registry as it is
            // now.
            SetButtonStates();
        }

        /// <summary>
        /// flag3g and flagPHS record that the named subkey exists; isEnable3g and isEnablePHS
        /// record that its Enabled value is 1.
        /// </summary>
        private void SetButtonStates()
        {
            bool flag3g = false;
            bool flagPHS = false;
            bool isEnable3g = false;
            bool isEnablePHS = false;

            // Any exception in the scan is swallowed, so the buttons reflect only what was found
            // before it.
            try
            {
                RegistryKey connSubKey = Registry.LocalMachine.OpenSubKey(connSubKeyStr);
                if (connSubKey != null)
                {
                    string[] strSubKeyNames = connSubKey.GetSubKeyNames();
                    for (int i = 0; i < strSubKeyNames.Length; i++)
                    {
                        // 3G のチェック
                        if (!flag3g)
                        {
                            // The whole name must match, in any case, as registry key names do.
                            // The 3G name begins with the PHS name, so a prefix test would count
                            // the 3G key as both.
                            if (string.Compare(strSubKeyNames[i], conn3gStr, true) == 0)
                            {
                                flag3g = true;
                                // 3Gが Enableか チェック
                                RegistryKey subKey3g = connSubKey.OpenSubKey(strSubKeyNames[i]);
                                // A missing Enabled value reads as the default 0, so that
                                // connection counts as present but not enabled.
                                if (((int)subKey3g.GetValue(valueName, 0)) == 1) isEnable3g = true;
                                subKey3g.Close();
                            }
                        }

                        // PHS のチェック
                        if (!flagPHS)
                        {
                            if (string.Compare(strSubKeyNames[i], connPHSStr, true) == 0)
                            {
                                flagPHS = true;
                                // PHSが Enableか チェック
                                RegistryKey subKeyPHS = connSubKey.OpenSubKey(strSubKeyNames[i]);
                                if (((int)subKeyPHS.GetValue(valueName, 0)) == 1) isEnablePHS = true;
                                subKeyPHS.Close();
                            }
                        }

                        // Stops the scan early once both names have been found.
                        if (flag3g && flagPHS)
                        {
                            break;
                        }
                    }
                }

                connSubKey.Close();
            }
            catch (Exception)
            {
            }

            // A connection button stays disabled when its subkey is absent; the control-panel
            // button is always enabled.
            this.btn3g.Enabled = flag3g;
            this.btnPHS.Enabled = flagPHS;
            this.btnCPL.Enabled = true;

            // Focus goes to a connection only when exactly it is enabled: with only 3G at 1, btn3g
            // gets focus; with both or neither at 1, btnCPL does.
            if (isEnable3g && !isEnablePHS)
            {
                this.btn3g.Focus();
            }
            else if (!isEnable3g && isEnablePHS)
            {
                this.btnPHS.Focus();
            }
            else
            {
                this.btnCPL.Focus();
            }
        }


        /// <summary>
        /// Disables every connection before enabling the 3G one, so after a run that completes, the
        /// 3G connection is the only one left at 1.
        /// </summary>
        private void btn3g_Click(object sender, EventArgs e)
        {
            try
            {
                RegistryKey connSubKey = Registry.LocalMachine.OpenSubKey(connSubKeyStr);
                string[] strSubKeyNames = connSubKey.GetSubKeyNames();
                RegistryKey subKey = null;
                foreach (string subKeyStr in strSubKeyNames)
                {
                    // Disable を指定
                    subKey = connSubKey.OpenSubKey(subKeyStr, true);
                    subKey.SetValue(valueName, 0, RegistryValueKind.DWord);
                    subKey.Close();
                }
                connSubKey.Close();


                // 3Gを Enableにする
                RegistryKey sub3g = Registry.LocalMachine.OpenSubKey(connSubKeyStr + conn3gStr, true);
                // If the 3G key is absent nothing is enabled, yet the notice below is still shown.
                if (sub3g != null)
                {
                    sub3g.SetValue(valueName, 1, RegistryValueKind.DWord);
                    sub3g.Close();
                }

                MessageBox.Show(WMConnectionRegistryModifier.Strings.Noti3G);
            }
            catch (Exception ex)
            {
                // A connection that cannot be opened or written stops the switch: say why.
                MessageBox.Show(ex.Message);
            }
            // Runs after success or failure, so the buttons match whatever was written.
            SetButtonStates();
        }

        /// <summary>
        /// Same sequence as btn3g_Click, but the PHS connection is the one enabled at the end.
        /// </summary>
        private void btnPHS_Click(object sender, EventArgs e)
        {
            try
            {
                RegistryKey connSubKey = Registry.LocalMachine.OpenSubKey(connSubKeyStr);
                string[] strSubKeyNames = connSubKey.GetSubKeyNames();
                RegistryKey subKey = null;
                foreach (string subKeyStr in strSubKeyNames)
                {
                    // Disable を指定
                    subKey = connSubKey.OpenSubKey(subKeyStr, true);
                    subKey.SetValue(valueName, 0, RegistryValueKind.DWord);
                    subKey.Close();
                }
                connSubKey.Close();

                // PHS Enableを指定する
                RegistryKey subPHS = Registry.LocalMachine.OpenSubKey(connSubKeyStr + connPHSStr, true);
                // If the PHS key is absent nothing is enabled, yet the notice below is still
                // shown.
                if (subPHS != null)
                {
                    subPHS.SetValue(valueName, 1, RegistryValueKind.DWord);
                    subPHS.Close();
                }

                MessageBox.Show(WMConnectionRegistryModifier.Strings.NotiPHS);
            }
            catch (Exception ex)
            {
                // A connection that cannot be opened or written stops the switch: say why.
                MessageBox.Show(ex.Message);
            }
            // Runs after success or failure, so the buttons match whatever was written.
            SetButtonStates();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnCPL_Click(object sender, EventArgs e)
        {
            try
            {
                // Starts the control panel host with an applet argument.
                ProcessStartInfo psi = new ProcessStartInfo("\\Windows\\ctlpnl.exe", "cplmain.cpl,19");
                // The form closes only when a process object is returned; any exception from
                // starting it is swallowed and the form stays open.
                if (Process.Start(psi) != null)
                {
                    this.Close();
                }
            }
            catch (Exception)
            {
            }

        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
        }

        private void MainForm_Paint(object sender, PaintEventArgs e)
        {
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies layout and text from the form's resources by control name, and wires the Load
        /// and Activated handlers that drive SetButtonStates.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.lblSelect = new System.Windows.Forms.Label();
            this.btn3g = new System.Windows.Forms.Button();
            this.btnPHS = new System.Windows.Forms.Button();
            this.btnCPL = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblSelect
            // 
            resources.ApplyResources(this.lblSelect, "lblSelect");
            this.lblSelect.Name = "lblSelect";
            // 
            // btn3g
            // 
            resources.ApplyResources(this.btn3g, "btn3g");
            this.btn3g.BackColor = System.Drawing.Color.White;
            this.btn3g.Name = "btn3g";
            this.btn3g.Click += new System.EventHandler(this.btn3g_Click);
            // 
            // btnPHS
            // 
            resources.ApplyResources(this.btnPHS, "btnPHS");
            this.btnPHS.BackColor = System.Drawing.Color.White;
            this.btnPHS.Name = "btnPHS";
            this.btnPHS.Click += new System.EventHandler(this.btnPHS_Click);
            // 
            // btnCPL
            // 
            resources.ApplyResources(this.btnCPL, "btnCPL");
            this.btnCPL.BackColor = System.Drawing.Color.Gainsboro;
            this.btnCPL.Name = "btnCPL";
            this.btnCPL.Click += new System.EventHandler(this.btnCPL_Click);
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.BackColor = System.Drawing.Color.Gray;
            this.btnClose.ForeColor = System.Drawing.Color.White;
            this.btnClose.Name = "btnClose";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.DarkGray;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnCPL);
            this.Controls.Add(this.btnPHS);
            this.Controls.Add(this.btn3g);
            this.Controls.Add(this.lblSelect);
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblSelect;
        private System.Windows.Forms.Button btn3g;
        private System.Windows.Forms.Button btnPHS;
        private System.Windows.Forms.Button btnCPL;
        private System.Windows.Forms.Button btnClose;
    }
}
