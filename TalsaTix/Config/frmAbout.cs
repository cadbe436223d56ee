/*
 * Shows an about dialog with product name, version, author and contact details over a background
 * image, plus an OK button that closes it with DialogResult.OK. The parameterless constructor
 * takes the name from Application.ProductName and the version from the assembly holding this form.
 * The other constructor overwrites the captions and values with caller text instead. Both
 * constructors call InitializeComponent first, because it creates every label the later lines
 * write to. The web and e-mail links each hand a URI to Process.Start when clicked.
 */
using System;

using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace TalsaTix.Config
{
    /// <summary>
    /// A névjegy mutató ablak
    /// </summary>
    public class frmAbout : Form
    {
        /// <summary>
        /// InitializeComponent never fills this container, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label lProductName;
        private Panel pImage;
        private Label lLine;
        private Label lAuthorText;
        private Label lProgramVersionText;
        private Label lAuthorValue;
        private Label lContactText;
        private Label lProgramVersionValue;
        private Panel pControl;
        private Button bOk;
        /// <summary>
        /// Two columns (80 px caption, the rest for the value) by three 20 px rows, holding web,
        /// e-mail and phone in that order.
        /// </summary>
        private TableLayoutPanel tlpContacts;
        private Label lWeb;
        private Label lPhoneValue;
        private LinkLabel lEMailValue;
        private Label lPhoneText;
        private Label lEMailText;
        private LinkLabel lWebValue;

        /// <summary>
        /// Konstruktor, Visual Studio csak ezt ez hívhaja
        /// </summary>
        public frmAbout()
        {
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Set application properties
            this.lProductName.Text = Application.ProductName;
            this.lProgramVersionValue.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Konstruktor, de elstoleg paraméterezni kell
        /// </summary>
        public frmAbout(string productName, string versionText, string versionValue,
            string authorText, string authorValue, string contactsText, string emailText, string emailValue, string phoneText, string phoneValue)
        {
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Set application properties
            this.lProductName.Text = productName;
            // Captions are replaced as well as values, so every line can come in another language,
            // except the web caption, which keeps its designer text "Web:".
            this.lProgramVersionText.Text = versionText;
            this.lProgramVersionValue.Text = versionValue;
            this.lAuthorText.Text = authorText;
            this.lAuthorValue.Text = authorValue;
            this.lContactText.Text = contactsText;
            lEMailText.Text = emailText;
            // Only the shown text changes here; the e-mail link opens the address it shows, and the
            // web link keeps its designer text and opens its own fixed address.
            lEMailValue.Text = emailValue;
            lPhoneText.Text = phoneText;
            lPhoneValue.Text = phoneValue;
            
        }

        private void lWebValue_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // On .NET Framework Process.Start goes through the shell by default, so a URL opens in
            // the default browser.
            Process.Start("http://www.vendor-software.example");
        }

        private void lEMailValue_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The address is read from the label at click time, so it follows what the second
            // constructor set, and the text goes into the URI unchanged.
            Process.Start("mailto:" + lEMailValue.Text);

        }
            
        /// <summary>
        /// Clean up any resources being used.
        /// Takarítás
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child components are released only on an explicit Dispose, not from the finalizer
            // path, where other managed objects may already be gone.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs on both paths; the base form releases its window and the controls in its
            // Controls collection.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// A Designer által létrehozott kód
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAbout));
            this.lProductName = new System.Windows.Forms.Label();
            this.pImage = new System.Windows.Forms.Panel();
            this.tlpContacts = new System.Windows.Forms.TableLayoutPanel();
            this.lWeb = new System.Windows.Forms.Label();
            this.lPhoneValue = new System.Windows.Forms.Label();
            this.lEMailValue = new System.Windows.Forms.LinkLabel();
            this.lPhoneText = new System.Windows.Forms.Label();
            this.lEMailText = new System.Windows.Forms.Label();
            this.lWebValue = new System.Windows.Forms.LinkLabel();
            this.lAuthorValue = new System.Windows.Forms.Label();
            this.lContactText = new System.Windows.Forms.Label();
            this.lProgramVersionValue = new System.Windows.Forms.Label();
            this.lAuthorText = new System.Windows.Forms.Label();
            this.lProgramVersionText = new System.Windows.Forms.Label();
            this.lLine = new System.Windows.Forms.Label();
            this.pControl = new System.Windows.Forms.Panel();
            this.bOk = new System.Windows.Forms.Button();
            this.pImage.SuspendLayout();
            this.tlpContacts.SuspendLayout();
            this.pControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // lProductName
            // 
            this.lProductName.AutoSize = true;
            this.lProductName.BackColor = System.Drawing.Color.Transparent;
            this.lProductName.Font = new System.Drawing.Font("Times New Roman", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lProductName.Location = new System.Drawing.Point(10, 5);
            this.lProductName.Name = "lProductName";
            this.lProductName.Size = new System.Drawing.Size(118, 21);
            this.lProductName.TabIndex = 3;
            this.lProductName.Text = "Product Name";
            // 
            // pImage
            // 
            this.pImage.BackColor = System.Drawing.Color.Transparent;
            this.pImage.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pImage.BackgroundImage")));
            this.pImage.Controls.Add(this.tlpContacts);
            this.pImage.Controls.Add(this.lAuthorValue);
            this.pImage.Controls.Add(this.lContactText);
            this.pImage.Controls.Add(this.lProgramVersionValue);
            this.pImage.Controls.Add(this.lAuthorText);
            this.pImage.Controls.Add(this.lProgramVersionText);
            this.pImage.Controls.Add(this.lProductName);
            this.pImage.Dock = System.Windows.Forms.DockStyle.Top;
            this.pImage.Location = new System.Drawing.Point(0, 0);
            this.pImage.Name = "pImage";
            this.pImage.Size = new System.Drawing.Size(350, 200);
            this.pImage.TabIndex = 4;
            // 
            // tlpContacts
            // 
            this.tlpContacts.AutoSize = true;
            this.tlpContacts.ColumnCount = 2;
            this.tlpContacts.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tlpContacts.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpContacts.Controls.Add(this.lWeb, 0, 0);
            this.tlpContacts.Controls.Add(this.lPhoneValue, 1, 2);
            this.tlpContacts.Controls.Add(this.lPhoneText, 0, 2);
            this.tlpContacts.Controls.Add(this.lEMailText, 0, 1);
            this.tlpContacts.Controls.Add(this.lWebValue, 1, 0);
            this.tlpContacts.Controls.Add(this.lEMailValue, 1, 1);
            this.tlpContacts.Location = new System.Drawing.Point(55, 135);
            this.tlpContacts.Name = "tlpContacts";
            this.tlpContacts.RowCount = 3;
            this.tlpContacts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpContacts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpContacts.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpContacts.Size = new System.Drawing.Size(232, 62);
            this.tlpContacts.TabIndex = 9;
            // 
            // lWeb
            // 
            this.lWeb.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lWeb.AutoSize = true;
            this.lWeb.BackColor = System.Drawing.Color.Transparent;
            this.lWeb.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lWeb.Location = new System.Drawing.Point(3, 1);
            this.lWeb.Name = "lWeb";
            this.lWeb.Size = new System.Drawing.Size(38, 17);
            this.lWeb.TabIndex = 19;
            this.lWeb.Text = "Web:";
            // 
            // lPhoneValue
            // 
            this.lPhoneValue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lPhoneValue.AutoSize = true;
            this.lPhoneValue.BackColor = System.Drawing.Color.Transparent;
            this.lPhoneValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lPhoneValue.Location = new System.Drawing.Point(83, 42);
            this.lPhoneValue.Name = "lPhoneValue";
            this.lPhoneValue.Size = new System.Drawing.Size(106, 17);
            this.lPhoneValue.TabIndex = 18;
            this.lPhoneValue.Text = "+36 00 000-0000";
            // 
            // lEMailValue
            // 
            this.lEMailValue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lEMailValue.AutoSize = true;
            this.lEMailValue.BackColor = System.Drawing.Color.Transparent;
            this.lEMailValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lEMailValue.Location = new System.Drawing.Point(83, 21);
            this.lEMailValue.Name = "lEMailValue";
            this.lEMailValue.Size = new System.Drawing.Size(146, 17);
            this.lEMailValue.TabIndex = 17;
            this.lEMailValue.TabStop = true;
            this.lEMailValue.Text = "contact@vendor-software.example";
            this.lEMailValue.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lEMailValue_LinkClicked);
            // 
            // lPhoneText
            // 
            this.lPhoneText.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lPhoneText.AutoSize = true;
            this.lPhoneText.BackColor = System.Drawing.Color.Transparent;
            this.lPhoneText.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lPhoneText.Location = new System.Drawing.Point(3, 42);
            this.lPhoneText.Name = "lPhoneText";
            this.lPhoneText.Size = new System.Drawing.Size(55, 17);
            this.lPhoneText.TabIndex = 16;
            this.lPhoneText.Text = "Telefon:";
            // 
            // lEMailText
            // 
            this.lEMailText.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lEMailText.AutoSize = true;
            this.lEMailText.BackColor = System.Drawing.Color.Transparent;
            this.lEMailText.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lEMailText.Location = new System.Drawing.Point(3, 21);
            this.lEMailText.Name = "lEMailText";
            this.lEMailText.Size = new System.Drawing.Size(51, 17);
            this.lEMailText.TabIndex = 15;
            this.lEMailText.Text = "E-Mail:";
            // 
            // lWebValue
            // 
            this.lWebValue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lWebValue.AutoSize = true;
            this.lWebValue.BackColor = System.Drawing.Color.Transparent;
            this.lWebValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lWebValue.Location = new System.Drawing.Point(83, 1);
            this.lWebValue.Name = "lWebValue";
            this.lWebValue.Size = new System.Drawing.Size(108, 17);
            this.lWebValue.TabIndex = 20;
            this.lWebValue.TabStop = true;
            this.lWebValue.Text = "www.vendor-software.example";
            this.lWebValue.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lWebValue_LinkClicked);
            // 
            // lAuthorValue
            // 
            this.lAuthorValue.AutoSize = true;
            this.lAuthorValue.BackColor = System.Drawing.Color.Transparent;
            this.lAuthorValue.Font = new System.Drawing.Font("Times New Roman", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lAuthorValue.Location = new System.Drawing.Point(57, 77);
            this.lAuthorValue.Name = "lAuthorValue";
            this.lAuthorValue.Size = new System.Drawing.Size(157, 38);
            this.lAuthorValue.TabIndex = 8;
            this.lAuthorValue.Text = "Minta Informatikai \r\nSzolgáltató Zrt.";
            // 
            // lContactText
            // 
            this.lContactText.AutoSize = true;
            this.lContactText.BackColor = System.Drawing.Color.Transparent;
            this.lContactText.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lContactText.Location = new System.Drawing.Point(10, 115);
            this.lContactText.Name = "lContactText";
            this.lContactText.Size = new System.Drawing.Size(80, 17);
            this.lContactText.TabIndex = 7;
            this.lContactText.Text = "Elérhetőség:";
            // 
            // lProgramVersionValue
            // 
            this.lProgramVersionValue.AutoSize = true;
            this.lProgramVersionValue.BackColor = System.Drawing.Color.Transparent;
            this.lProgramVersionValue.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lProgramVersionValue.Location = new System.Drawing.Point(63, 25);
            this.lProgramVersionValue.Name = "lProgramVersionValue";
            this.lProgramVersionValue.Size = new System.Drawing.Size(48, 17);
            this.lProgramVersionValue.TabIndex = 6;
            this.lProgramVersionValue.Text = "1.0.0.0";
            // 
            // lAuthorText
            // 
            this.lAuthorText.AutoSize = true;
            this.lAuthorText.BackColor = System.Drawing.Color.Transparent;
            this.lAuthorText.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lAuthorText.Location = new System.Drawing.Point(11, 60);
            this.lAuthorText.Name = "lAuthorText";
            this.lAuthorText.Size = new System.Drawing.Size(70, 17);
            this.lAuthorText.TabIndex = 5;
            this.lAuthorText.Text = "Készítette:";
            // 
            // lProgramVersionText
            // 
            this.lProgramVersionText.AutoSize = true;
            this.lProgramVersionText.BackColor = System.Drawing.Color.Transparent;
            this.lProgramVersionText.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lProgramVersionText.Location = new System.Drawing.Point(10, 25);
            this.lProgramVersionText.Name = "lProgramVersionText";
            this.lProgramVersionText.Size = new System.Drawing.Size(48, 17);
            this.lProgramVersionText.TabIndex = 4;
            this.lProgramVersionText.Text = "Verzió:";
            // 
            // lLine
            // 
            this.lLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.lLine.Location = new System.Drawing.Point(0, 200);
            this.lLine.Name = "lLine";
            this.lLine.Size = new System.Drawing.Size(350, 3);
            this.lLine.TabIndex = 5;
            // 
            // pControl
            // 
            this.pControl.Controls.Add(this.bOk);
            this.pControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pControl.Location = new System.Drawing.Point(0, 203);
            this.pControl.Name = "pControl";
            this.pControl.Size = new System.Drawing.Size(350, 39);
            this.pControl.TabIndex = 6;
            // 
            // bOk
            // 
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.Image = ((System.Drawing.Image)(resources.GetObject("bOk.Image")));
            this.bOk.Location = new System.Drawing.Point(142, 7);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(67, 24);
            this.bOk.TabIndex = 3;
            this.bOk.Text = "Ok";
            this.bOk.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.bOk.UseVisualStyleBackColor = true;
            // 
            // frmAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(350, 242);
            this.Controls.Add(this.pControl);
            this.Controls.Add(this.lLine);
            this.Controls.Add(this.pImage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Névjegy";
            this.pImage.ResumeLayout(false);
            this.pImage.PerformLayout();
            this.tlpContacts.ResumeLayout(false);
            this.tlpContacts.PerformLayout();
            this.pControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
