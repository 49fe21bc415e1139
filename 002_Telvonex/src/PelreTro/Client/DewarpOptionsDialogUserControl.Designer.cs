namespace PelreTro.Client
{
	partial class DewarpOptionsDialogUserControl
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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.trackBar1 = new System.Windows.Forms.TrackBar();
			this.lblMin = new System.Windows.Forms.Label();
			this.lblMax = new System.Windows.Forms.Label();
			this.grbJoystickSensitivity = new System.Windows.Forms.GroupBox();
			this.grbRenderingOptions = new System.Windows.Forms.GroupBox();
			this.lblAlwaysShowTextOverlay = new System.Windows.Forms.Label();
			this.cbAlwaysShowOverlay = new System.Windows.Forms.CheckBox();
			this.cbShowFps = new System.Windows.Forms.CheckBox();
			this.lblRenderingOptions = new System.Windows.Forms.Label();
			this.cbRenderer = new System.Windows.Forms.CheckBox();
			this.cbEnableSnapshots = new System.Windows.Forms.CheckBox();
			this.grbSnapshotsOptions = new System.Windows.Forms.GroupBox();
			this.button1 = new System.Windows.Forms.Button();
			this.lblPath = new System.Windows.Forms.Label();
			this.txtSnapshots = new System.Windows.Forms.TextBox();
			this.cbAllowOperatorControl = new System.Windows.Forms.CheckBox();
			this.grbAdminOptions = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
			this.grbJoystickSensitivity.SuspendLayout();
			this.grbRenderingOptions.SuspendLayout();
			this.grbSnapshotsOptions.SuspendLayout();
			this.grbAdminOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// trackBar1
			// 
			this.trackBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.trackBar1.Location = new System.Drawing.Point(44, 19);
			this.trackBar1.Maximum = 100;
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.Size = new System.Drawing.Size(188, 45);
			this.trackBar1.TabIndex = 1;
			this.trackBar1.Value = 50;
			// 
			// lblMin
			// 
			this.lblMin.AutoSize = true;
			this.lblMin.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblMin.Location = new System.Drawing.Point(20, 34);
			this.lblMin.Name = "lblMin";
			this.lblMin.Size = new System.Drawing.Size(28, 13);
			this.lblMin.TabIndex = 2;
			this.lblMin.Text = "Low";
			// 
			// lblMax
			// 
			this.lblMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblMax.AutoSize = true;
			this.lblMax.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblMax.Location = new System.Drawing.Point(229, 34);
			this.lblMax.Name = "lblMax";
			this.lblMax.Size = new System.Drawing.Size(32, 13);
			this.lblMax.TabIndex = 3;
			this.lblMax.Text = "High";
			// 
			// grbJoystickSensitivity
			// 
			this.grbJoystickSensitivity.Controls.Add(this.trackBar1);
			this.grbJoystickSensitivity.Controls.Add(this.lblMin);
			this.grbJoystickSensitivity.Controls.Add(this.lblMax);
			this.grbJoystickSensitivity.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.grbJoystickSensitivity.Location = new System.Drawing.Point(16, 19);
			this.grbJoystickSensitivity.Margin = new System.Windows.Forms.Padding(2);
			this.grbJoystickSensitivity.Name = "grbJoystickSensitivity";
			this.grbJoystickSensitivity.Padding = new System.Windows.Forms.Padding(2);
			this.grbJoystickSensitivity.Size = new System.Drawing.Size(283, 71);
			this.grbJoystickSensitivity.TabIndex = 5;
			this.grbJoystickSensitivity.TabStop = false;
			this.grbJoystickSensitivity.Text = "Joystick sensitivity";
            // 
            // grbRenderingOptions
            // 
            this.grbRenderingOptions.BackColor = System.Drawing.Color.Transparent;
			this.grbRenderingOptions.Controls.Add(this.lblAlwaysShowTextOverlay);
			this.grbRenderingOptions.Controls.Add(this.cbAlwaysShowOverlay);
			this.grbRenderingOptions.Controls.Add(this.cbShowFps);
			this.grbRenderingOptions.Controls.Add(this.lblRenderingOptions);
			this.grbRenderingOptions.Controls.Add(this.cbRenderer);
			this.grbRenderingOptions.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.grbRenderingOptions.Location = new System.Drawing.Point(16, 103);
			this.grbRenderingOptions.Margin = new System.Windows.Forms.Padding(2);
			this.grbRenderingOptions.Name = "grbRenderingOptions";
			this.grbRenderingOptions.Padding = new System.Windows.Forms.Padding(2);
			this.grbRenderingOptions.Size = new System.Drawing.Size(283, 226);
			this.grbRenderingOptions.TabIndex = 6;
			this.grbRenderingOptions.TabStop = false;
			this.grbRenderingOptions.Text = "Rendering options";
			// 
			// lblAlwaysShowTextOverlay
			// 
			this.lblAlwaysShowTextOverlay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblAlwaysShowTextOverlay.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblAlwaysShowTextOverlay.Location = new System.Drawing.Point(23, 151);
			this.lblAlwaysShowTextOverlay.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.lblAlwaysShowTextOverlay.Name = "lblAlwaysShowTextOverlay";
			this.lblAlwaysShowTextOverlay.Size = new System.Drawing.Size(241, 30);
			this.lblAlwaysShowTextOverlay.TabIndex = 13;
			this.lblAlwaysShowTextOverlay.Text = "Use this option to make your text overlay visible in dewarped view (live).";
            // 
            // cbAlwaysShowOverlay
            // 
            this.cbAlwaysShowOverlay.AutoSize = true;
			this.cbAlwaysShowOverlay.Checked = true;
			this.cbAlwaysShowOverlay.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAlwaysShowOverlay.Location = new System.Drawing.Point(25, 192);
			this.cbAlwaysShowOverlay.Margin = new System.Windows.Forms.Padding(2);
			this.cbAlwaysShowOverlay.Name = "cbAlwaysShowOverlay";
			this.cbAlwaysShowOverlay.Size = new System.Drawing.Size(153, 17);
			this.cbAlwaysShowOverlay.TabIndex = 12;
			this.cbAlwaysShowOverlay.Text = "Always show text overlay";
			this.cbAlwaysShowOverlay.UseVisualStyleBackColor = true;
			// 
			// cbShowFps
			// 
			this.cbShowFps.AutoSize = true;
			this.cbShowFps.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cbShowFps.Location = new System.Drawing.Point(25, 118);
			this.cbShowFps.Margin = new System.Windows.Forms.Padding(2);
			this.cbShowFps.Name = "cbShowFps";
			this.cbShowFps.Size = new System.Drawing.Size(152, 17);
			this.cbShowFps.TabIndex = 8;
			this.cbShowFps.Text = "Show frames per second";
			this.cbShowFps.UseVisualStyleBackColor = true;
			// 
			// lblRenderingOptions
			// 
			this.lblRenderingOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblRenderingOptions.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblRenderingOptions.Location = new System.Drawing.Point(22, 25);
			this.lblRenderingOptions.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.lblRenderingOptions.Name = "lblRenderingOptions";
			this.lblRenderingOptions.Size = new System.Drawing.Size(241, 61);
			this.lblRenderingOptions.TabIndex = 7;
			this.lblRenderingOptions.Text = "If video isn\'t displayed properly you can enable compability rendering. This might" +
    " be needed if you are running a different DPI setting than 100%.";
			// 
			// cbRenderer
			// 
			this.cbRenderer.AutoSize = true;
			this.cbRenderer.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cbRenderer.Location = new System.Drawing.Point(25, 97);
			this.cbRenderer.Margin = new System.Windows.Forms.Padding(2);
			this.cbRenderer.Name = "cbRenderer";
			this.cbRenderer.Size = new System.Drawing.Size(168, 17);
			this.cbRenderer.TabIndex = 0;
			this.cbRenderer.Text = "Use compatibility rendering";
			this.cbRenderer.UseVisualStyleBackColor = true;
			// 
			// cbEnableSnapshots
			// 
			this.cbEnableSnapshots.AutoSize = true;
			this.cbEnableSnapshots.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cbEnableSnapshots.Location = new System.Drawing.Point(25, 25);
			this.cbEnableSnapshots.Margin = new System.Windows.Forms.Padding(2);
			this.cbEnableSnapshots.Name = "cbEnableSnapshots";
			this.cbEnableSnapshots.Size = new System.Drawing.Size(117, 17);
			this.cbEnableSnapshots.TabIndex = 0;
			this.cbEnableSnapshots.Text = "Enable snapshots";
			this.cbEnableSnapshots.UseVisualStyleBackColor = true;
			this.cbEnableSnapshots.CheckedChanged += new System.EventHandler(this.cbEnableSnapshots_CheckedChanged);
			// 
			// grbSnapshotsOptions
			// 
			this.grbSnapshotsOptions.BackColor = System.Drawing.Color.Transparent;
			this.grbSnapshotsOptions.Controls.Add(this.button1);
			this.grbSnapshotsOptions.Controls.Add(this.lblPath);
			this.grbSnapshotsOptions.Controls.Add(this.txtSnapshots);
			this.grbSnapshotsOptions.Controls.Add(this.cbEnableSnapshots);
			this.grbSnapshotsOptions.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.grbSnapshotsOptions.Location = new System.Drawing.Point(16, 343);
			this.grbSnapshotsOptions.Margin = new System.Windows.Forms.Padding(2);
			this.grbSnapshotsOptions.Name = "grbSnapshotsOptions";
			this.grbSnapshotsOptions.Padding = new System.Windows.Forms.Padding(2);
			this.grbSnapshotsOptions.Size = new System.Drawing.Size(283, 112);
			this.grbSnapshotsOptions.TabIndex = 9;
			this.grbSnapshotsOptions.TabStop = false;
			this.grbSnapshotsOptions.Text = "Snapshot options";
			this.grbSnapshotsOptions.Enter += new System.EventHandler(this.groupBox3_Enter);
			// 
			// button1
			// 
			this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button1.Location = new System.Drawing.Point(239, 72);
			this.button1.Margin = new System.Windows.Forms.Padding(0);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(24, 23);
			this.button1.TabIndex = 11;
			this.button1.Text = "…";
			this.button1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// lblPath
			// 
			this.lblPath.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblPath.Location = new System.Drawing.Point(21, 54);
			this.lblPath.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.lblPath.Name = "lblPath";
			this.lblPath.Size = new System.Drawing.Size(156, 17);
			this.lblPath.TabIndex = 10;
			this.lblPath.Text = "Location:";
			this.lblPath.Click += new System.EventHandler(this.lblPath_Click);
			// 
			// txtSnapshots
			// 
			this.txtSnapshots.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtSnapshots.Location = new System.Drawing.Point(23, 73);
			this.txtSnapshots.Margin = new System.Windows.Forms.Padding(2);
			this.txtSnapshots.Name = "txtSnapshots";
			this.txtSnapshots.Size = new System.Drawing.Size(209, 22);
			this.txtSnapshots.TabIndex = 9;
			// 
			// cbAllowOperatorControl
			// 
			this.cbAllowOperatorControl.AutoSize = true;
			this.cbAllowOperatorControl.Checked = true;
			this.cbAllowOperatorControl.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAllowOperatorControl.Location = new System.Drawing.Point(24, 31);
			this.cbAllowOperatorControl.Margin = new System.Windows.Forms.Padding(2);
			this.cbAllowOperatorControl.Name = "cbAllowOperatorControl";
			this.cbAllowOperatorControl.Size = new System.Drawing.Size(143, 17);
			this.cbAllowOperatorControl.TabIndex = 10;
			this.cbAllowOperatorControl.Text = "Allow operator control";
			this.cbAllowOperatorControl.UseVisualStyleBackColor = true;
			// 
			// grbAdminOptions
			// 
			this.grbAdminOptions.BackColor = System.Drawing.Color.Transparent;
			this.grbAdminOptions.Controls.Add(this.cbAllowOperatorControl);
			this.grbAdminOptions.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.grbAdminOptions.Location = new System.Drawing.Point(318, 19);
			this.grbAdminOptions.Margin = new System.Windows.Forms.Padding(2);
			this.grbAdminOptions.Name = "grbAdminOptions";
			this.grbAdminOptions.Padding = new System.Windows.Forms.Padding(2);
			this.grbAdminOptions.Size = new System.Drawing.Size(259, 71);
			this.grbAdminOptions.TabIndex = 11;
			this.grbAdminOptions.TabStop = false;
			this.grbAdminOptions.Text = "Administrator options";
			// 
			// DewarpOptionsDialogUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.grbAdminOptions);
			this.Controls.Add(this.grbSnapshotsOptions);
			this.Controls.Add(this.grbRenderingOptions);
			this.Controls.Add(this.grbJoystickSensitivity);
			this.Name = "DewarpOptionsDialogUserControl";
			this.Size = new System.Drawing.Size(600, 539);
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
			this.grbJoystickSensitivity.ResumeLayout(false);
			this.grbJoystickSensitivity.PerformLayout();
			this.grbRenderingOptions.ResumeLayout(false);
			this.grbRenderingOptions.PerformLayout();
			this.grbSnapshotsOptions.ResumeLayout(false);
			this.grbSnapshotsOptions.PerformLayout();
			this.grbAdminOptions.ResumeLayout(false);
			this.grbAdminOptions.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
		private System.Windows.Forms.TrackBar trackBar1;
		private System.Windows.Forms.Label lblMin;
		private System.Windows.Forms.Label lblMax;
		private System.Windows.Forms.GroupBox grbJoystickSensitivity;
		private System.Windows.Forms.GroupBox grbRenderingOptions;
		private System.Windows.Forms.CheckBox cbRenderer;
		private System.Windows.Forms.Label lblRenderingOptions;
		private System.Windows.Forms.CheckBox cbShowFps;
		private System.Windows.Forms.CheckBox cbEnableSnapshots;
		private System.Windows.Forms.GroupBox grbSnapshotsOptions;
		private System.Windows.Forms.TextBox txtSnapshots;
		private System.Windows.Forms.Label lblPath;
		private System.Windows.Forms.CheckBox cbAllowOperatorControl;
		private System.Windows.Forms.GroupBox grbAdminOptions;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label lblAlwaysShowTextOverlay;
		private System.Windows.Forms.CheckBox cbAlwaysShowOverlay;
	}
}
