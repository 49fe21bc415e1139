namespace GarlaLio.UpdateNotification
{
    using GarlaLio.Properties;

    partial class FullReleaseWindow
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
            if (disposing)
            {
                this.components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FullReleaseWindow));
            this.whatIsNewTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // whatIsNewTextBox
            // 
            resources.ApplyResources(this.whatIsNewTextBox, "whatIsNewTextBox");
            this.whatIsNewTextBox.BackColor = System.Drawing.Color.White;
            this.whatIsNewTextBox.HideSelection = false;
            this.whatIsNewTextBox.Name = "whatIsNewTextBox";
            this.whatIsNewTextBox.ReadOnly = true;
            this.whatIsNewTextBox.TabStop = false;
            // 
            // FullReleaseWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.whatIsNewTextBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FullReleaseWindow";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox whatIsNewTextBox;
    }
}
