/*
 * Borderless, topmost WinForms dialog for nudging pitch and roll in single steps. An arrow
 * button's MouseDown sets one axis of the shared CalibrationArgs to +1 or -1 and sends
 * CalibrationEvent at once. A 100 ms timer then repeats the same event until MouseUp stops it. The
 * Done button and the Enter key raise SaveEvent, Reset raises ResetEvent, and other keys go to
 * OnKeyDownEvent. Dragging the label or the panel moves the window, and theme colours and arrow
 * images follow the platform theme at construction.
 */
using PelreTro.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VideoOS.Platform;

namespace PelreTro.Client.Forms
{
    internal class HorizonCalibration : Form
    {
        //Fields
        private IContainer components;
        /// <summary>
        /// WM_NCLBUTTONDOWN with HT_CAPTION tells Windows the left button went down on a title bar,
        /// which lets this captionless form be dragged.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        private Label titleLabel;
        private Button buttonRollDecrease;
        private Button buttonPitchDecrease;
        private Button buttonPitchIncrease;
        private Button buttonRollIncrease;
        private Button buttonSave;
        private Button buttonReset;
        private Panel panel1;
        /// <summary>
        /// A WinForms timer, so its ticks run on the UI thread alongside the button handlers that
        /// start and stop it.
        /// </summary>
        private Timer timer = new Timer();
        /// <summary>
        /// Reused for every send; each arrow button zeroes the other telvonex first, so only one
        /// telvonex moves per press.
        /// </summary>
        private CalibrationArgs mouseDownCalibrationArgs = new CalibrationArgs();

        [DllImportAttribute("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();
        public event CalibrationArgsEventHandler CalibrationEvent;
        internal delegate void CalibrationArgsEventHandler(object sender, CalibrationArgs e);
        public EventHandler SaveEvent;
        public EventHandler ResetEvent;
        public KeyEventHandler OnKeyDownEvent;

        //Constructors
        public HorizonCalibration()
        {
            this.InitializeComponent();
            // Replaces the designer's placeholder title text with the resource string.
            this.titleLabel.Text = Resources.AdjustHorizonToRedLine;

            // 100 ms between repeats gives about ten calibration events per second while a button
            // is held.
            this.timer.Interval = 100;
            this.timer.Tick += new EventHandler(this.timer_Tick);

            //Change theme based on current platform theme
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);

            var clientTheme = ClientControl.Instance.Theme;

            this.ForeColor = clientTheme.TextColor;
            this.BackColor = clientTheme.BackgroundColor;

            // The designer loads white arrows, so only the light theme needs black ones to keep
            // the arrows visible.
            if (ClientControl.Instance.Theme.ThemeType == VideoOS.Platform.Client.ThemeType.Light)
            {
                this.buttonPitchDecrease.Image = Resources.baseline_arrow_downward_black_18dp;
                this.buttonPitchIncrease.Image = Resources.baseline_arrow_upward_black_18dp;
                this.buttonRollDecrease.Image = Resources.baseline_arrow_back_black_18dp;
                this.buttonRollIncrease.Image = Resources.baseline_arrow_forward_black_18dp;
            }
            else
            {
                this.buttonPitchDecrease.Image = Resources.baseline_arrow_downward_white_18dp;
                this.buttonPitchIncrease.Image = Resources.baseline_arrow_upward_white_18dp;
                this.buttonRollDecrease.Image = Resources.baseline_arrow_back_white_18dp;
                this.buttonRollIncrease.Image = Resources.baseline_arrow_forward_white_18dp;
            }

            
        }
         
        private void timer_Tick(object sender, EventArgs e)
        {
            SendCalibrationEvent();
        }

        /// <summary>
        /// Always passes null as sender and the same shared args object, so handlers see whatever
        /// axis the last pressed button set.
        /// </summary>
        private void SendCalibrationEvent()                     
        {
            if (CalibrationEvent != null)
            {
                CalibrationEvent(null, mouseDownCalibrationArgs);
            }
        }
        private void buttonSave_Click(object sender, EventArgs e)
        {
            if (SaveEvent != null)
            {
                SaveEvent(sender, e);
            }
        }

        /// <summary>
        /// Only the left button drags: releasing capture and posting a caption button-down hands
        /// control to the normal window-move loop.
        /// </summary>
        private void moveOnMouseDownEvent(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }

        /// <summary>
        /// Shared by all four arrow buttons; stopping the timer ends repetition but leaves the last
        /// Pitch and Roll values in the args.
        /// </summary>
        private void buttonCalibrate_MouseUp(object sender, MouseEventArgs e)
        {
            this.timer.Stop();
        }

        private void buttonReset_Click(object sender, EventArgs e)
        {
            if (this.ResetEvent != null)
            {
                ResetEvent(sender, e);
            }
        }

        //MouseDown events per button
        private void buttonRollDecrease_MouseDown(object sender, MouseEventArgs e)

        {
            // With no subscriber nothing is sent and the timer stays off, so the button has no
            // effect.
            if (CalibrationEvent != null)
            {
                // For example, after Pitch Up (Roll 0, Pitch 1), this press leaves Roll -1 and
                // Pitch 0.
                this.mouseDownCalibrationArgs.Pitch = 0;
                this.mouseDownCalibrationArgs.Roll = -1;
                // Sending one step immediately means a quick click still moves once; the timer
                // only adds repeats while the button is held.
                this.SendCalibrationEvent();
                this.timer.Start();
            }
        }

        private void buttonPitchDecrease_MouseDown(object sender, MouseEventArgs e)
        {
            if (CalibrationEvent != null)
            {
                this.mouseDownCalibrationArgs.Roll = 0;
                this.mouseDownCalibrationArgs.Pitch = -1;
                this.SendCalibrationEvent();
                this.timer.Start();
            }
        }

        private void buttonPitchIncrease_MouseDown(object sender, MouseEventArgs e)
        {
            if (CalibrationEvent != null)
            {
                this.mouseDownCalibrationArgs.Roll = 0;
                this.mouseDownCalibrationArgs.Pitch = 1;
                this.SendCalibrationEvent();
                this.timer.Start();
            }
        }

        private void buttonRollIncrease_MouseDown(object sender, MouseEventArgs e)
        {
            if (CalibrationEvent != null)
            {
                this.mouseDownCalibrationArgs.Pitch = 0;
                this.mouseDownCalibrationArgs.Roll = 1;
                this.SendCalibrationEvent();
                this.timer.Start();
            }
        }

        /// <summary>
        /// Enter raises SaveEvent with null args, and any other key goes to OnKeyDownEvent; neither
        /// is null-checked, so both must be assigned. With KeyPreview on, the form sees keys first,
        /// and marking them handled keeps the buttons and panel, which share this handler, from
        /// firing it again.
        /// </summary>
        private void HorizonCalibration_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.SaveEvent(sender, null);
            }
            else
            {
                this.OnKeyDownEvent(sender, e);
            }
            e.Handled = true;

        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every control sits on panel1, which fills the borderless form. Each arrow button wires
        /// MouseDown to its own step handler and MouseUp to the shared stop handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonRollIncrease = new System.Windows.Forms.Button();
            this.buttonRollDecrease = new System.Windows.Forms.Button();
            this.buttonPitchDecrease = new System.Windows.Forms.Button();
            this.buttonPitchIncrease = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.BackColor = System.Drawing.Color.White;
            this.titleLabel.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.titleLabel.Location = new System.Drawing.Point(25, 20);
            this.titleLabel.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(1251, 94);
            this.titleLabel.TabIndex = 11;
            this.titleLabel.Text = "For better control of the pan, tilt and zoom, first adjust the horizon to the red" +
    " line.";
            this.titleLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.moveOnMouseDownEvent);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.BackColor = System.Drawing.Color.White;
            this.buttonSave.FlatAppearance.BorderSize = 0;
            this.buttonSave.Location = new System.Drawing.Point(983, 422);
            this.buttonSave.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(238, 68);
            this.buttonSave.TabIndex = 20;
            this.buttonSave.Text = "Done";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReset.BackColor = System.Drawing.Color.White;
            this.buttonReset.FlatAppearance.BorderSize = 0;
            this.buttonReset.Location = new System.Drawing.Point(726, 422);
            this.buttonReset.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(238, 68);
            this.buttonReset.TabIndex = 19;
            this.buttonReset.TabStop = false;
            this.buttonReset.Text = "Reset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.buttonReset);
            this.panel1.Controls.Add(this.buttonSave);
            this.panel1.Controls.Add(this.titleLabel);
            this.panel1.Controls.Add(this.buttonRollIncrease);
            this.panel1.Controls.Add(this.buttonRollDecrease);
            this.panel1.Controls.Add(this.buttonPitchDecrease);
            this.panel1.Controls.Add(this.buttonPitchIncrease);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1288, 547);
            this.panel1.TabIndex = 21;
            this.panel1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HorizonCalibration_KeyDown);
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.moveOnMouseDownEvent);
            // 
            // buttonRollIncrease
            // 
            this.buttonRollIncrease.BackColor = System.Drawing.Color.White;
            this.buttonRollIncrease.FlatAppearance.BorderSize = 0;
            this.buttonRollIncrease.Image = global::PelreTro.Properties.Resources.baseline_arrow_forward_white_18dp;
            this.buttonRollIncrease.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonRollIncrease.Location = new System.Drawing.Point(358, 273);
            this.buttonRollIncrease.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.buttonRollIncrease.Name = "buttonRollIncrease";
            this.buttonRollIncrease.Size = new System.Drawing.Size(140, 91);
            this.buttonRollIncrease.TabIndex = 18;
            this.buttonRollIncrease.TabStop = false;
            this.buttonRollIncrease.Text = "(D)";
            this.buttonRollIncrease.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonRollIncrease.UseVisualStyleBackColor = true;
            this.buttonRollIncrease.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HorizonCalibration_KeyDown);
            this.buttonRollIncrease.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonRollIncrease_MouseDown);
            this.buttonRollIncrease.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonCalibrate_MouseUp);
            // 
            // buttonRollDecrease
            // 
            this.buttonRollDecrease.BackColor = System.Drawing.Color.White;
            this.buttonRollDecrease.FlatAppearance.BorderSize = 0;
            this.buttonRollDecrease.Image = global::PelreTro.Properties.Resources.baseline_arrow_back_white_18dp;
            this.buttonRollDecrease.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonRollDecrease.Location = new System.Drawing.Point(104, 273);
            this.buttonRollDecrease.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.buttonRollDecrease.Name = "buttonRollDecrease";
            this.buttonRollDecrease.Size = new System.Drawing.Size(140, 91);
            this.buttonRollDecrease.TabIndex = 13;
            this.buttonRollDecrease.TabStop = false;
            this.buttonRollDecrease.Text = "(A)";
            this.buttonRollDecrease.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonRollDecrease.UseVisualStyleBackColor = true;
            this.buttonRollDecrease.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HorizonCalibration_KeyDown);
            this.buttonRollDecrease.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonRollDecrease_MouseDown);
            this.buttonRollDecrease.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonCalibrate_MouseUp);
            // 
            // buttonPitchDecrease
            // 
            this.buttonPitchDecrease.BackColor = System.Drawing.Color.White;
            this.buttonPitchDecrease.FlatAppearance.BorderSize = 0;
            this.buttonPitchDecrease.Image = global::PelreTro.Properties.Resources.baseline_arrow_downward_white_18dp;
            this.buttonPitchDecrease.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonPitchDecrease.Location = new System.Drawing.Point(250, 370);
            this.buttonPitchDecrease.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.buttonPitchDecrease.Name = "buttonPitchDecrease";
            this.buttonPitchDecrease.Size = new System.Drawing.Size(101, 120);
            this.buttonPitchDecrease.TabIndex = 16;
            this.buttonPitchDecrease.TabStop = false;
            this.buttonPitchDecrease.Text = "(S)";
            this.buttonPitchDecrease.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.buttonPitchDecrease.UseVisualStyleBackColor = true;
            this.buttonPitchDecrease.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HorizonCalibration_KeyDown);
            this.buttonPitchDecrease.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonPitchDecrease_MouseDown);
            this.buttonPitchDecrease.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonCalibrate_MouseUp);
            // 
            // buttonPitchIncrease
            // 
            this.buttonPitchIncrease.BackColor = System.Drawing.Color.White;
            this.buttonPitchIncrease.FlatAppearance.BorderSize = 0;
            this.buttonPitchIncrease.Image = global::PelreTro.Properties.Resources.baseline_arrow_upward_white_18dp;
            this.buttonPitchIncrease.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.buttonPitchIncrease.Location = new System.Drawing.Point(250, 148);
            this.buttonPitchIncrease.Margin = new System.Windows.Forms.Padding(10, 9, 10, 9);
            this.buttonPitchIncrease.Name = "buttonPitchIncrease";
            this.buttonPitchIncrease.Size = new System.Drawing.Size(101, 120);
            this.buttonPitchIncrease.TabIndex = 15;
            this.buttonPitchIncrease.TabStop = false;
            this.buttonPitchIncrease.Text = "(W)";
            this.buttonPitchIncrease.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonPitchIncrease.UseVisualStyleBackColor = true;
            this.buttonPitchIncrease.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HorizonCalibration_KeyDown);
            this.buttonPitchIncrease.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonPitchIncrease_MouseDown);
            this.buttonPitchIncrease.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonCalibrate_MouseUp);
            // 
            // HorizonCalibration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(19F, 37F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1294, 553);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "HorizonCalibration";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Text = "HorizonCalibration";
            this.TopMost = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HorizonCalibration_KeyDown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
