/*
 * Provides a fixed-size window, also usable headless from the command line, that reads a zpr
 * source file, hands its text to a Compiler and writes the compiled bytes to a zpc file. In the
 * GUI the pick buttons fill m_sourceFile, m_destFile and the compiler's source path. In
 * command-line mode the caller sets CmdMode, Sourcefile, DestinationFile and Optimize, then calls
 * DoCompile, which derives the source path itself. DoCompile reads, compiles and on success calls
 * saveCompiled, and each step's outcome is reported through addLog, which writes to the console or
 * to the log box depending on m_cmdmode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZappRToolkit
{
	/// <summary>
	/// The compiler userinterface
    /// This class is a user interface to convert a zpr-file into a zpc-file.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private Compiler			m_compiler;			// Containes the actual compiler
		/// <summary>
		/// Passed to the compiler only in command-line mode; GUI compiles ignore it.
		/// </summary>
		private bool                m_optimize = false;

		private string m_sourcePath   = "";
		private string m_sourceFile   = "";
		private string m_destFile     = "";
        /// <summary>
        /// Selects console output in addLog and turns on the Optimize and source-path handling in
        /// DoCompile.
        /// </summary>
        private bool   m_cmdmode      = false;

		private System.ComponentModel.IContainer    components;

		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.TextBox txtLog;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtSourcefile;
		private System.Windows.Forms.Button btnPickSource;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtDest;
		private System.Windows.Forms.Button btnSaveAs;
		private System.Windows.Forms.Button btnCompile;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// C'tor
		/// </summary>
		public Form1()
		{
			InitializeComponent();

			m_compiler = new Compiler();
		}

        /// <summary>
        /// Optimize setting
        /// </summary>
        public bool Optimize
        {
            get { return m_optimize; }
            set { m_optimize = value; }
        }

        /// <summary>
		/// The current sourcefile
		/// </summary>
		public String SourcePath
		{
			set {m_sourcePath = value;}
			get {return m_sourcePath;}
		}

        /// <summary>
        /// Commandline mode setting
        /// </summary>
        public bool CmdMode
        {
            set { m_cmdmode = value; }
            get { return m_cmdmode; }
        }

        /// <summary>
		/// Set sourcefile from commandline
		/// </summary>
		public string Sourcefile
		{
            set { m_sourceFile = value; }
		}

        /// <summary>
		/// Set destination file from commandline
		/// </summary>
		public string DestinationFile
		{
            set { m_destFile = value; }
		}

		/// <summary>
		/// Exit
		/// </summary>
		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Close();
		}
        
        /// <summary>
		/// Logs a text-message on commandline or in GUI
		/// </summary>
		/// <param name="msg"></param>
		private void addLog(string msg)
		{
			// The timestamp uses DateTime.Now in the current culture's format.
			string msg2 = System.DateTime.Now.ToString() + " - " + msg;

			if(m_cmdmode == true)
			{
				// Console output gets the bare message, without the timestamp.
				System.Console.WriteLine(msg);
			}
			else
			{
				// Prepending keeps the newest entry at the top of the box.
				txtLog.Text = msg2 + Environment.NewLine + txtLog.Text;
			}
		}

		/// <summary>
		/// Compile
		/// </summary>
		private void btnCompile_Click(object sender, System.EventArgs e)
		{
			DoCompile();
		}

		/// <summary>
		/// Shared by the compile buttons and the command-line path; it expects m_sourceFile and
		/// m_destFile to be set first.
		/// </summary>
		public void DoCompile()
		{
			// Reset on each run so a GUI compile is always unoptimized, whatever the Optimize
			// property holds.
			m_compiler.Optimize = false;
            if (m_cmdmode == true)
			{
				m_compiler.Optimize = Optimize;

				// For example C:\zp\game.zpr gives C:\zp and then C:\zp\, while a bare game.zpr
				// gives an empty path and no backslash is added.
				SourcePath = System.IO.Path.GetDirectoryName(m_sourceFile);
				if(SourcePath.Length > 0)
				{
					SourcePath = SourcePath + "\\";
				}
				m_compiler.SourcePath = SourcePath;
			}
			// A missing source file is logged and the compiler is left untouched.
			if(System.IO.File.Exists(m_sourceFile) == false)
			{
				addLog("Can't find sourcefile '" + m_sourceFile +"'.");
				return;
			}
			// The whole file is handed over as one string before Compile runs.
			m_compiler.SourceCode = System.IO.File.ReadAllText(m_sourceFile);
			m_compiler.Compile();
			// Check if we compiled correclty or not
			if(m_compiler.Compiled == true)
			{
				addLog("Succesfully compiled!");			
				// Only a successful compile writes the destination file.
				saveCompiled();
			}
			else
			{
				addLog("Compile failed. Errormessage=" + m_compiler.ErrorMessage);
			}
		}

		/// <summary>
		/// Load
		/// </summary>
		private void loadToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Compile / Save
		/// </summary>
		private void compileSaveToolStripMenuItem_Click(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Compile
		/// </summary>
		private void toolCompileAndSave_Click(object sender, System.EventArgs e)
		{
			if(this.m_compiler.Compiled == false)
			{
				MessageBox.Show("Nothing to save","Information", MessageBoxButtons.OK);
				return;
			}
		}

		/// <summary>
		/// Pick a source file
		/// </summary>
		private void btnPickSource_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.Title = "Pick a ZPR-file";
			openFileDialog1.Filter = "zpr files (*.zpr)|*.zpr|All files (*.*)|*.*";
			openFileDialog1.FileName = "";
			if(openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// Sets the same values the command-line branch of DoCompile derives, with a
				// trailing backslash for the compiler.
				m_sourcePath = System.IO.Path.GetDirectoryName(openFileDialog1.FileName);
				m_sourceFile = openFileDialog1.FileName;
				txtSourcefile.Text = m_sourceFile;
				m_compiler.SourcePath = m_sourcePath + "\\";
				// Proposes the source name with a .zpc extension in the same folder, so
				// C:\zp\game.zpr becomes C:\zp\game.zpc.
				txtDest.Text = System.IO.Path.GetDirectoryName(m_sourceFile) + "\\" + System.IO.Path.GetFileNameWithoutExtension(m_sourceFile) + ".zpc";
				// Only the pick buttons set m_destFile; text typed into the boxes later is not
				// read back.
				m_destFile = txtDest.Text;
			}
		}

		/// <summary>
		/// Saves a compiled file to disk
		/// </summary>
		private void saveCompiled()
		{
			try
			{
				// FileMode.Create replaces an existing file. Write errors are logged, not
				// rethrown, so DoCompile still returns normally; using closes the file either way.
				using (System.IO.FileStream fn = new System.IO.FileStream(m_destFile, System.IO.FileMode.Create))
				{
					fn.Write(m_compiler.getCompiledData(), 0, m_compiler.CompiledDataLength);
				}
				addLog("Compiled file saved as '" + m_destFile + "' (" + m_compiler.CompiledDataLength + " bytes).");
			}
			catch(Exception ex)
			{
				addLog("There was problem saving the file. Errormessage: " + ex.Message);
			}
		}

		/// <summary>
		/// Save as
		/// </summary>
		private void btnSaveAs_Click(object sender, System.EventArgs e)
		{
			saveFileDialog1.Title = "Save as";
			saveFileDialog1.Filter = "zpc files (*.zpc)|*.zpc|All files (*.*)|*.*";
			if(saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				m_destFile = saveFileDialog1.FileName;
				txtDest.Text = m_destFile;
			}
		}

		/// <summary>
		/// Exit button
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Comile from toolbar
		/// </summary>
		private void compileToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			DoCompile();
		}

		/// <summary>
		/// Exit button on toolbar
		/// </summary>
		private void exitToolStripMenuItem_Click_1(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Starts the compile process
		/// </summary>
		private void btnCompile_Click_1(object sender, System.EventArgs e)
		{
			// This is the handler the designer wires to the Compile button; both paths must be
			// non-empty, and the log is cleared so it shows only this run.
			if(m_destFile != "" && m_sourceFile != "")
			{
				txtLog.Text = "";
				DoCompile();
			}
			else
			{
				MessageBox.Show("You must pick both a sourcefile and outputfile", "Information", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtSourcefile = new System.Windows.Forms.TextBox();
            this.btnPickSource = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDest = new System.Windows.Forms.TextBox();
            this.btnSaveAs = new System.Windows.Forms.Button();
            this.btnCompile = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // txtLog
            // 
            this.txtLog.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.txtLog.Location = new System.Drawing.Point(71, 64);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(285, 108);
            this.txtLog.TabIndex = 7;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Sourcefile:";
            // 
            // txtSourcefile
            // 
            this.txtSourcefile.Location = new System.Drawing.Point(71, 10);
            this.txtSourcefile.Name = "txtSourcefile";
            this.txtSourcefile.Size = new System.Drawing.Size(285, 20);
            this.txtSourcefile.TabIndex = 1;
            // 
            // btnPickSource
            // 
            this.btnPickSource.Location = new System.Drawing.Point(363, 9);
            this.btnPickSource.Name = "btnPickSource";
            this.btnPickSource.Size = new System.Drawing.Size(75, 23);
            this.btnPickSource.TabIndex = 2;
            this.btnPickSource.Text = "Pick";
            this.btnPickSource.UseVisualStyleBackColor = true;
            this.btnPickSource.Click += new System.EventHandler(this.btnPickSource_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 41);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Save as:";
            // 
            // txtDest
            // 
            this.txtDest.Location = new System.Drawing.Point(71, 38);
            this.txtDest.Name = "txtDest";
            this.txtDest.Size = new System.Drawing.Size(285, 20);
            this.txtDest.TabIndex = 3;
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.Location = new System.Drawing.Point(362, 35);
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(75, 23);
            this.btnSaveAs.TabIndex = 4;
            this.btnSaveAs.Text = "Pick";
            this.btnSaveAs.UseVisualStyleBackColor = true;
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // btnCompile
            // 
            this.btnCompile.Location = new System.Drawing.Point(362, 62);
            this.btnCompile.Name = "btnCompile";
            this.btnCompile.Size = new System.Drawing.Size(75, 23);
            this.btnCompile.TabIndex = 5;
            this.btnCompile.Text = "&Compile";
            this.btnCompile.UseVisualStyleBackColor = true;
            this.btnCompile.Click += new System.EventHandler(this.btnCompile_Click_1);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(362, 91);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 6;
            this.btnExit.Text = "E&xit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 67);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(28, 13);
            this.label3.TabIndex = 18;
            this.label3.Text = "Log:";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(450, 184);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnCompile);
            this.Controls.Add(this.btnSaveAs);
            this.Controls.Add(this.txtDest);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnPickSource);
            this.Controls.Add(this.txtSourcefile);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtLog);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ZappR Compiler";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

	}
}
