/*
 * Collects connection settings and a folder path, then runs two external programs. Valider hides
 * the form, runs the converter with the folder as its only argument and waits for it, then,
 * depending on its exit code, starts the update program with the connection fields and a resume
 * flag. Checking the skip box bypasses the converter and starts the update program directly. The
 * resume box is enabled only while the skip box is checked, and the resume flag is true only in
 * that state. The update program is not waited for, and the form closes right after starting it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace implantation
{
    public class FormConnect : Form
    {
        private TextBox vTextBox1;
        private TextBox vTextBox2;
        private TextBox vTextBox3;
        private TextBox vTextBox4;
        private TextBox vTextBox5;
        private GroupBox vGroupBox1;
        private Label vLabel1;
        private Label vLabel2;
        private Label vLabel3;
        private Label vLabel4;
        private Label vLabel5;
        private Button vButton1;
        private FolderBrowserDialog folderBrowserDialog1;
        private CheckBox vCheckBox1;
        private TextBox vTextBox6;
        private Label vLabel6;
        private Button vAnnuler;
        private Button vOK;
        private ToolTip vToolTip1;
        private CheckBox checkBox1;
        private System.ComponentModel.IContainer components;

        public FormConnect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles are enabled before the form is built, because controls created earlier
            // would not pick them up.
            Application.EnableVisualStyles();
            Application.Run(new FormConnect());
        }

        protected override void Dispose(bool disposing)
        {
            // Only the tooltip is registered in components. The other controls are freed through
            // the form's control tree by base.Dispose.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while controls are added and placed, then resumed once. checkBox1
        /// starts disabled, so the resume flag stays false until the skip box is checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConnect));
            this.vTextBox1 = new TextBox();
            this.vTextBox2 = new TextBox();
            this.vTextBox3 = new TextBox();
            this.vTextBox4 = new TextBox();
            this.vTextBox5 = new TextBox();
            this.vGroupBox1 = new GroupBox();
            this.vLabel6 = new Label();
            this.vTextBox6 = new TextBox();
            this.vCheckBox1 = new CheckBox();
            this.vButton1 = new Button();
            this.vLabel5 = new Label();
            this.vLabel4 = new Label();
            this.vLabel3 = new Label();
            this.vLabel2 = new Label();
            this.vLabel1 = new Label();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.vAnnuler = new Button();
            this.vOK = new Button();
            this.vToolTip1 = new ToolTip(this.components);
            this.checkBox1 = new CheckBox();
            this.vGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // vTextBox1
            // 
            this.vTextBox1.ForeColor = System.Drawing.Color.Blue;
            this.vTextBox1.Location = new System.Drawing.Point(153, 16);
            this.vTextBox1.Name = "vTextBox1";
            this.vTextBox1.Size = new System.Drawing.Size(192, 20);
            this.vTextBox1.TabIndex = 1;
            this.vTextBox1.Text = "127.0.0.1";
            // 
            // vTextBox2
            // 
            this.vTextBox2.ForeColor = System.Drawing.Color.Blue;
            this.vTextBox2.Location = new System.Drawing.Point(153, 64);
            this.vTextBox2.Name = "vTextBox2";
            this.vTextBox2.Size = new System.Drawing.Size(192, 20);
            this.vTextBox2.TabIndex = 3;
            this.vTextBox2.Text = "polaris_2010_1";
            // 
            // vTextBox3
            // 
            this.vTextBox3.ForeColor = System.Drawing.Color.Blue;
            this.vTextBox3.Location = new System.Drawing.Point(153, 112);
            this.vTextBox3.Name = "vTextBox3";
            this.vTextBox3.PasswordChar = '*';
            this.vTextBox3.Size = new System.Drawing.Size(192, 20);
            this.vTextBox3.TabIndex = 7;
            // 
            // vTextBox4
            // 
            this.vTextBox4.ForeColor = System.Drawing.Color.Blue;
            this.vTextBox4.Location = new System.Drawing.Point(153, 136);
            this.vTextBox4.Name = "vTextBox4";
            this.vTextBox4.Size = new System.Drawing.Size(170, 20);
            this.vTextBox4.TabIndex = 9;
            this.vTextBox4.Text = "C:\\";
            // 
            // vTextBox5
            // 
            this.vTextBox5.ForeColor = System.Drawing.Color.Blue;
            this.vTextBox5.Location = new System.Drawing.Point(153, 88);
            this.vTextBox5.Name = "vTextBox5";
            this.vTextBox5.Size = new System.Drawing.Size(192, 20);
            this.vTextBox5.TabIndex = 5;
            this.vTextBox5.Text = "polaris_2010_1_rw";
            // 
            // vGroupBox1
            // 
            this.vGroupBox1.BackColor = System.Drawing.Color.Transparent;
            this.vGroupBox1.Controls.Add(this.checkBox1);
            this.vGroupBox1.Controls.Add(this.vLabel6);
            this.vGroupBox1.Controls.Add(this.vTextBox6);
            this.vGroupBox1.Controls.Add(this.vCheckBox1);
            this.vGroupBox1.Controls.Add(this.vButton1);
            this.vGroupBox1.Controls.Add(this.vLabel5);
            this.vGroupBox1.Controls.Add(this.vLabel4);
            this.vGroupBox1.Controls.Add(this.vLabel3);
            this.vGroupBox1.Controls.Add(this.vLabel2);
            this.vGroupBox1.Controls.Add(this.vLabel1);
            this.vGroupBox1.Controls.Add(this.vTextBox1);
            this.vGroupBox1.Controls.Add(this.vTextBox2);
            this.vGroupBox1.Controls.Add(this.vTextBox5);
            this.vGroupBox1.Controls.Add(this.vTextBox3);
            this.vGroupBox1.Controls.Add(this.vTextBox4);
            this.vGroupBox1.Location = new System.Drawing.Point(7, 9);
            this.vGroupBox1.Name = "vGroupBox1";
            this.vGroupBox1.Size = new System.Drawing.Size(362, 209);
            this.vGroupBox1.TabIndex = 0;
            this.vGroupBox1.TabStop = false;
            // 
            // vLabel6
            // 
            this.vLabel6.BackColor = System.Drawing.Color.Transparent;
            this.vLabel6.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel6.Location = new System.Drawing.Point(17, 40);
            this.vLabel6.Name = "vLabel6";
            this.vLabel6.Size = new System.Drawing.Size(114, 20);
            this.vLabel6.TabIndex = 13;
            this.vLabel6.Text = "Port";
            this.vLabel6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vTextBox6
            // 
            this.vTextBox6.Location = new System.Drawing.Point(153, 40);
            this.vTextBox6.Name = "vTextBox6";
            this.vTextBox6.Size = new System.Drawing.Size(192, 20);
            this.vTextBox6.TabIndex = 12;
            // 
            // vCheckBox1
            // 
            this.vCheckBox1.BackColor = System.Drawing.Color.Transparent;
            this.vCheckBox1.Location = new System.Drawing.Point(17, 166);
            this.vCheckBox1.Name = "vCheckBox1";
            this.vCheckBox1.Size = new System.Drawing.Size(178, 16);
            this.vCheckBox1.TabIndex = 11;
            this.vCheckBox1.Text = "Ne pas généré le fichier SQL";
            this.vCheckBox1.UseVisualStyleBackColor = false;
            this.vCheckBox1.CheckedChanged += new System.EventHandler(this.vCheckBox1_CheckedChanged);
            // 
            // vButton1
            // 
            this.vButton1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.vButton1.Location = new System.Drawing.Point(325, 136);
            this.vButton1.Name = "vButton1";
            this.vButton1.Size = new System.Drawing.Size(20, 20);
            this.vButton1.TabIndex = 10;
            this.vButton1.TabStop = false;
            this.vButton1.Text = "?";
            this.vButton1.Click += new System.EventHandler(this.vButton1_Click);
            // 
            // vLabel5
            // 
            this.vLabel5.BackColor = System.Drawing.Color.Transparent;
            this.vLabel5.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel5.Location = new System.Drawing.Point(17, 136);
            this.vLabel5.Name = "vLabel5";
            this.vLabel5.Size = new System.Drawing.Size(114, 20);
            this.vLabel5.TabIndex = 8;
            this.vLabel5.Text = "Chemin de Vega Win";
            this.vLabel5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vLabel4
            // 
            this.vLabel4.BackColor = System.Drawing.Color.Transparent;
            this.vLabel4.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel4.Location = new System.Drawing.Point(17, 112);
            this.vLabel4.Name = "vLabel4";
            this.vLabel4.Size = new System.Drawing.Size(114, 20);
            this.vLabel4.TabIndex = 6;
            this.vLabel4.Text = "Mot de passe";
            this.vLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vLabel3
            // 
            this.vLabel3.BackColor = System.Drawing.Color.Transparent;
            this.vLabel3.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel3.Location = new System.Drawing.Point(17, 88);
            this.vLabel3.Name = "vLabel3";
            this.vLabel3.Size = new System.Drawing.Size(114, 20);
            this.vLabel3.TabIndex = 4;
            this.vLabel3.Text = "Nom de l\'utilisateur";
            this.vLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vLabel2
            // 
            this.vLabel2.BackColor = System.Drawing.Color.Transparent;
            this.vLabel2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel2.Location = new System.Drawing.Point(17, 64);
            this.vLabel2.Name = "vLabel2";
            this.vLabel2.Size = new System.Drawing.Size(114, 20);
            this.vLabel2.TabIndex = 2;
            this.vLabel2.Text = "Nom de la base";
            this.vLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // vLabel1
            // 
            this.vLabel1.BackColor = System.Drawing.Color.Transparent;
            this.vLabel1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.vLabel1.Location = new System.Drawing.Point(17, 16);
            this.vLabel1.Name = "vLabel1";
            this.vLabel1.Size = new System.Drawing.Size(114, 20);
            this.vLabel1.TabIndex = 0;
            this.vLabel1.Text = "IP ou nom du seveur";
            this.vLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.Description = "- A la recherche de Vega Win -";
            this.folderBrowserDialog1.ShowNewFolderButton = false;
            // 
            // vAnnuler
            // 
            this.vAnnuler.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.vAnnuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.vAnnuler.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vAnnuler.Location = new System.Drawing.Point(294, 225);
            this.vAnnuler.Name = "vAnnuler";
            this.vAnnuler.Size = new System.Drawing.Size(75, 23);
            this.vAnnuler.TabIndex = 1;
            this.vAnnuler.Text = "&Annuler";
            this.vAnnuler.UseVisualStyleBackColor = true;
            this.vAnnuler.Click += new System.EventHandler(this.vAnnuler_Click);
            // 
            // vOK
            // 
            this.vOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.vOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.vOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.vOK.Location = new System.Drawing.Point(213, 225);
            this.vOK.Name = "vOK";
            this.vOK.Size = new System.Drawing.Size(75, 23);
            this.vOK.TabIndex = 2;
            this.vOK.Text = "&Valider";
            this.vOK.UseVisualStyleBackColor = true;
            this.vOK.Click += vOk_Click;
            // 
            // checkBox1
            // 
            this.checkBox1.BackColor = System.Drawing.Color.Transparent;
            this.checkBox1.Enabled = false;
            this.checkBox1.Location = new System.Drawing.Point(17, 188);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(178, 16);
            this.checkBox1.TabIndex = 14;
            this.checkBox1.Text = "Reprendre la convertions";
            this.checkBox1.UseVisualStyleBackColor = false;
            // 
            // FormConnect
            // 
            this.ClientSize = new System.Drawing.Size(377, 259);
            this.Controls.Add(this.vOK);
            this.Controls.Add(this.vAnnuler);
            this.Controls.Add(this.vGroupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormConnect";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "- Parametre de mise à jour  V2.00-";
            this.vGroupBox1.ResumeLayout(false);
            this.vGroupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        void vButton1_Click(object sender, EventArgs e)
        {
            // Cancelling the browser leaves the folder field as it was. The new-folder button is
            // hidden, so only an existing folder can be picked.
            if (folderBrowserDialog1.ShowDialog(this) == DialogResult.OK)
            {
                vTextBox4.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Closes with Cancel and launches nothing.
        /// </summary>
        void vAnnuler_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        void vOk_Click(object sender, EventArgs e)
        {
            // WaitForExit below blocks the UI thread until the converter ends, so the form is
            // hidden first and cannot be used during conversion.
            this.Visible = false;
            if (!vCheckBox1.Checked)
            {
                // Example: the path C:\ is passed as "C:\\", which Windows argument parsing reads
                // back as C:\.
                System.Diagnostics.ProcessStartInfo vStartInfo =
                    new System.Diagnostics.ProcessStartInfo("convertisseur.exe"
                        , QuoteArgument(vTextBox4.Text));
                System.Diagnostics.Process vProc = new System.Diagnostics.Process();

                // A shell-started, visible window. If the program cannot be started, the error
                // dialog is owned by this form.
                vStartInfo.UseShellExecute = true;
                vStartInfo.ErrorDialog = true;
                vStartInfo.CreateNoWindow = false;
                vStartInfo.ErrorDialogParentHandle = this.Handle;
                vProc.StartInfo = vStartInfo;
                vProc.Start();
                vProc.WaitForExit();

                // Only exit code -1 stops here; any other converter exit code goes on to the
                // update. Unix keeps only the low byte, so under Mono -1 comes back as 255.
                if (vProc.ExitCode != -1 && vProc.ExitCode != 255)
                {
                    executeImplementation();
                }

            }
            else
            {
                executeImplementation();
            }
            // The form closes right after the launch, while the update program may still be
            // running.
            this.Close();
        }

        void executeImplementation()
        {
            // Argument order is server, database, user, password, resume flag, then port, since
            // {5} comes before {4}. The flag is written as True or False. An empty field is passed
            // as "", an empty argument, so the arguments after it keep their places.
            System.Diagnostics.ProcessStartInfo vStartInfo =
            new System.Diagnostics.ProcessStartInfo("ConsolImplantation.exe"
                , String.Format("{0} {1} {2} {3} {5} {4}",new object[] 
                    { QuoteArgument(vTextBox1.Text), QuoteArgument(vTextBox2.Text), QuoteArgument(vTextBox5.Text), 
                        QuoteArgument(vTextBox3.Text), QuoteArgument(vTextBox6.Text),(checkBox1.Checked && checkBox1.Enabled) }));
            // Started without WaitForExit, so this method returns as soon as the program has been
            // launched.
            System.Diagnostics.Process vProc = new System.Diagnostics.Process();
            vStartInfo.UseShellExecute = true;
            vStartInfo.ErrorDialog = true;
            vStartInfo.CreateNoWindow = false;
            vStartInfo.ErrorDialogParentHandle = this.Handle;
            vProc.StartInfo = vStartInfo;
            vProc.Start();
        }

        /// <summary>
        /// Quotes one argument using Windows command-line parsing rules. Backslashes stay literal
        /// unless a quote follows them. Before a quote they are doubled, and one more is added to
        /// escape the quote. Trailing backslashes are doubled because the closing quote follows.
        /// Example: C:\a\ becomes "C:\a\\", and x"y becomes "x\"y". Empty input becomes "", and
        /// null comes back as null.
        /// </summary>
        static string QuoteArgument(string value)
        {
            if (value == null) return value;

            StringBuilder vBuilder = new StringBuilder("\"");
            int vBackslashes = 0;
            // vBackslashes counts a run of backslashes that has not been written yet, because what
            // to write depends on the character that follows the run.
            foreach (char vChar in value)
            {
                if (vChar == '\\')
                {
                    vBackslashes++;
                    continue;
                }
                if (vChar == '"')
                {
                    // Example: a\"b has one backslash before a quote, so it is written as three
                    // backslashes and the quote, a\\\"b, which parses back to a\"b.
                    vBuilder.Append('\\', vBackslashes * 2 + 1);
                }
                else
                {
                    // Before any other character the run is written unchanged, so c:\dir stays
                    // c:\dir.
                    vBuilder.Append('\\', vBackslashes);
                }
                vBuilder.Append(vChar);
                vBackslashes = 0;
            }
            // A run at the end is doubled so the closing quote added next stays a delimiter.
            vBuilder.Append('\\', vBackslashes * 2);
            vBuilder.Append('"');
            return vBuilder.ToString();
        }

        private void vCheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking the skip box disables the resume box but keeps its checked state.
            // executeImplementation also tests Enabled, so the flag is still sent as false.
            checkBox1.Enabled = vCheckBox1.Checked;
        }
    }
}
