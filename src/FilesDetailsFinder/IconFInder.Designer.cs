namespace FilesDetailsFinder
{
    partial class IconFInder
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
            this.cmbDatabases = new System.Windows.Forms.ComboBox();
            this.btnMoveIcons = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cmbDatabases
            // 
            this.cmbDatabases.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDatabases.Location = new System.Drawing.Point(12, 12);
            this.cmbDatabases.Name = "cmbDatabases";
            this.cmbDatabases.Size = new System.Drawing.Size(260, 21);
            this.cmbDatabases.TabIndex = 0;
            // 
            // btnMoveIcons
            // 
            this.btnMoveIcons.Enabled = false;
            this.btnMoveIcons.Location = new System.Drawing.Point(278, 11);
            this.btnMoveIcons.Name = "btnMoveIcons";
            this.btnMoveIcons.Size = new System.Drawing.Size(94, 23);
            this.btnMoveIcons.TabIndex = 1;
            this.btnMoveIcons.Text = "Move Icons";
            this.btnMoveIcons.Click += new System.EventHandler(this.btnMoveIcons_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 44);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(360, 60);
            this.lblMessage.TabIndex = 2;
            // 
            // IconFInder
            // 
            this.ClientSize = new System.Drawing.Size(384, 113);
            this.Controls.Add(this.cmbDatabases);
            this.Controls.Add(this.btnMoveIcons);
            this.Controls.Add(this.lblMessage);
            this.Name = "IconFInder";
            this.Text = "Icon Finder";
            this.Load += new System.EventHandler(this.IconFInder_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ComboBox cmbDatabases;
        private System.Windows.Forms.Button btnMoveIcons;
        private System.Windows.Forms.Label lblMessage;
    }
}
