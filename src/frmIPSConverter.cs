/*
 * Collects a title, version and author, converts the IPS file named by Filename through
 * Data.IPSConverter and writes the resulting bytes to a zpc file the user picks. The caller must
 * set Filename, and may set Title to prefill the box, before the form is shown, since the save
 * handler reads both.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ZappRToolkit
{
    /// <summary>
    /// Userinterface for converting a IPS-patch into a ZPC-patch
    /// </summary>
    public class frmIPSConverter : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public frmIPSConverter()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
        }

        /// <summary>
        /// Sets the filename of the IPS-file
        /// </summary>
        public String Filename{get;set;}

        /// <summary>
        /// Sets the title of the patch
        /// </summary>
        public String Title
        {
            // Write-only: it fills the title box, whose text the save handler then passes to the
            // converter.
            set
            {
                this.txtTitle.Text = value;
            }
        }

        /// <summary>
        /// Closes the userinterface
        /// </summary>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Saves a ZPC-file using the current IPS-patch
        /// </summary>
        private void btnSaveZPC_Click(object sender, System.EventArgs e)
        {
            // Settings are copied from the boxes at click time, so edits made before clicking are
            // used.
            ZappRToolkit.Data.IPSConverter  ips     = new ZappRToolkit.Data.IPSConverter();
            ips.Filename                            = Filename;
            ips.Title                               = this.txtTitle.Text;
            ips.Version                             = this.txtVersion.Text;
            ips.Author                              = this.txtAuthor.Text;
            // The conversion runs before the save dialog, so it happens even when the user then
            // cancels.
            ips.Start();

            saveFileDialog1.Filter   = "ZPC files (*.zpc)|*.zpc";
            // Suggests the IPS name with a .zpc extension and without its folder, so game.ips
            // becomes game.zpc.
            saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(Filename) + ".zpc";
            saveFileDialog1.Title    = "Save ZPC file as";
            DialogResult result      = saveFileDialog1.ShowDialog();
            string       chFile      = saveFileDialog1.FileName;
            if(result == DialogResult.OK)
            {
                // FileMode.Create replaces any existing file of that name.
                FileStream   fs = new FileStream(chFile, FileMode.Create);
                // The whole result array is written as the zpc file.
                fs.Write(ips.result, 0, ips.result.Length);
                fs.Close();
                MessageBox.Show("File successfully converted to ZPC", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The form closes only after a save; cancelling the dialog leaves it open for
                // another try.
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if ( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtTitle = new System.Windows.Forms.TextBox();
            this.btnSaveZPC = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.txtVersion = new System.Windows.Forms.TextBox();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.label3 = new System.Windows.Forms.Label();
            this.txtAuthor = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(27, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Title";
            // 
            // txtTitle
            // 
            this.txtTitle.Location = new System.Drawing.Point(68, 13);
            this.txtTitle.MaxLength = 255;
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.Size = new System.Drawing.Size(271, 20);
            this.txtTitle.TabIndex = 1;
            // 
            // btnSaveZPC
            // 
            this.btnSaveZPC.Location = new System.Drawing.Point(256, 103);
            this.btnSaveZPC.Name = "btnSaveZPC";
            this.btnSaveZPC.Size = new System.Drawing.Size(83, 23);
            this.btnSaveZPC.TabIndex = 2;
            this.btnSaveZPC.Text = "Save as ZPC";
            this.btnSaveZPC.UseVisualStyleBackColor = true;
            this.btnSaveZPC.Click += new System.EventHandler(this.btnSaveZPC_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(175, 103);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "&Cancel";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(42, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Version";
            // 
            // txtVersion
            // 
            this.txtVersion.Location = new System.Drawing.Point(68, 39);
            this.txtVersion.MaxLength = 255;
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.Size = new System.Drawing.Size(100, 20);
            this.txtVersion.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 66);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(38, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Author";
            // 
            // txtAuthor
            // 
            this.txtAuthor.Location = new System.Drawing.Point(68, 63);
            this.txtAuthor.MaxLength = 255;
            this.txtAuthor.Name = "txtAuthor";
            this.txtAuthor.Size = new System.Drawing.Size(271, 20);
            this.txtAuthor.TabIndex = 7;
            // 
            // frmIPSConverter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(348, 133);
            this.Controls.Add(this.txtAuthor);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtVersion);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSaveZPC);
            this.Controls.Add(this.txtTitle);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmIPSConverter";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Convert IPS to ZPC";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtTitle;
        private System.Windows.Forms.Button btnSaveZPC;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtVersion;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtAuthor;
    }
}
