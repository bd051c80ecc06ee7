namespace PelteVik.ContactClipboard
{
    partial class TemplateEdit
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.TemplateBox = new System.Windows.Forms.TextBox();
            this.CloseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TemplateBox
            // 
            this.TemplateBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TemplateBox.Multiline = true;
            this.TemplateBox.Name = "TemplateBox";
            this.TemplateBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TemplateBox.TabIndex = 0;
            // 
            // CloseButton
            // 
            this.CloseButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.TabIndex = 1;
            this.CloseButton.Text = "Close";
            this.CloseButton.Click += new System.EventHandler(this.Close_Click);
            // 
            // TemplateEdit
            // 
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.Controls.Add(this.TemplateBox);
            this.Controls.Add(this.CloseButton);
            this.Name = "TemplateEdit";
            this.Text = "Contact Clipboard Template";
            this.Load += new System.EventHandler(this.TemplateEdit_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox TemplateBox;
        private System.Windows.Forms.Button CloseButton;
    }
}
