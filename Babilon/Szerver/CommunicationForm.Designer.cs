namespace Babilon.Szerver
{
    partial class CommunicationForm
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._CommandFLP = new System.Windows.Forms.FlowLayoutPanel();
            this._BID = new System.Windows.Forms.Button();
            this._BStatus = new System.Windows.Forms.Button();
            this._GBDevice = new System.Windows.Forms.GroupBox();
            this._CBDevice = new System.Windows.Forms.ComboBox();
            this._GBCommand = new System.Windows.Forms.GroupBox();
            this._GBCustomCommand = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this._TBCustomCommand = new System.Windows.Forms.TextBox();
            this._BSendCustomCommand = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbCommunication = new System.Windows.Forms.TextBox();
            this.bReset = new System.Windows.Forms.Button();
            this.bGyariAllapot = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this._CommandFLP.SuspendLayout();
            this._GBDevice.SuspendLayout();
            this._GBCommand.SuspendLayout();
            this._GBCustomCommand.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this._GBCustomCommand, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._GBCommand, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._GBDevice, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(732, 498);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // _CommandFLP
            // 
            this._CommandFLP.Controls.Add(this._BID);
            this._CommandFLP.Controls.Add(this._BStatus);
            this._CommandFLP.Controls.Add(this.bReset);
            this._CommandFLP.Controls.Add(this.bGyariAllapot);
            this._CommandFLP.Dock = System.Windows.Forms.DockStyle.Fill;
            this._CommandFLP.Location = new System.Drawing.Point(3, 16);
            this._CommandFLP.Name = "_CommandFLP";
            this._CommandFLP.Size = new System.Drawing.Size(720, 25);
            this._CommandFLP.TabIndex = 0;
            // 
            // _BID
            // 
            this._BID.Location = new System.Drawing.Point(3, 3);
            this._BID.Name = "_BID";
            this._BID.Size = new System.Drawing.Size(124, 23);
            this._BID.TabIndex = 0;
            this._BID.Text = "Azonosító lekérdezése";
            this._BID.UseVisualStyleBackColor = true;
            this._BID.Click += new System.EventHandler(this._BID_Click);
            // 
            // _BStatus
            // 
            this._BStatus.Location = new System.Drawing.Point(133, 3);
            this._BStatus.Name = "_BStatus";
            this._BStatus.Size = new System.Drawing.Size(117, 23);
            this._BStatus.TabIndex = 1;
            this._BStatus.Text = "Állapot lekérdezése";
            this._BStatus.UseVisualStyleBackColor = true;
            this._BStatus.Click += new System.EventHandler(this._BStatus_Click);
            // 
            // _GBDevice
            // 
            this._GBDevice.Controls.Add(this._CBDevice);
            this._GBDevice.Dock = System.Windows.Forms.DockStyle.Fill;
            this._GBDevice.Location = new System.Drawing.Point(3, 3);
            this._GBDevice.Name = "_GBDevice";
            this._GBDevice.Size = new System.Drawing.Size(726, 44);
            this._GBDevice.TabIndex = 0;
            this._GBDevice.TabStop = false;
            this._GBDevice.Text = "Eszköz kiválasztása";
            // 
            // _CBDevice
            // 
            this._CBDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._CBDevice.FormattingEnabled = true;
            this._CBDevice.Location = new System.Drawing.Point(9, 13);
            this._CBDevice.Name = "_CBDevice";
            this._CBDevice.Size = new System.Drawing.Size(172, 21);
            this._CBDevice.TabIndex = 0;
            this._CBDevice.SelectedIndexChanged += new System.EventHandler(this._CBDevice_SelectedIndexChanged);
            this._CBDevice.Click += new System.EventHandler(this._CBDevice_Click);
            // 
            // _GBCommand
            // 
            this._GBCommand.Controls.Add(this._CommandFLP);
            this._GBCommand.Dock = System.Windows.Forms.DockStyle.Fill;
            this._GBCommand.Location = new System.Drawing.Point(3, 53);
            this._GBCommand.Name = "_GBCommand";
            this._GBCommand.Size = new System.Drawing.Size(726, 44);
            this._GBCommand.TabIndex = 1;
            this._GBCommand.TabStop = false;
            this._GBCommand.Text = "Parancs küldése";
            // 
            // _GBCustomCommand
            // 
            this._GBCustomCommand.Controls.Add(this.tableLayoutPanel2);
            this._GBCustomCommand.Dock = System.Windows.Forms.DockStyle.Fill;
            this._GBCustomCommand.Location = new System.Drawing.Point(3, 103);
            this._GBCustomCommand.Name = "_GBCustomCommand";
            this._GBCustomCommand.Size = new System.Drawing.Size(726, 74);
            this._GBCustomCommand.TabIndex = 2;
            this._GBCustomCommand.TabStop = false;
            this._GBCustomCommand.Text = "Tetszőleges parancs küldése";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutPanel2.Controls.Add(this._TBCustomCommand, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this._BSendCustomCommand, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(720, 55);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // _TBCustomCommand
            // 
            this._TBCustomCommand.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TBCustomCommand.Location = new System.Drawing.Point(3, 3);
            this._TBCustomCommand.Multiline = true;
            this._TBCustomCommand.Name = "_TBCustomCommand";
            this._TBCustomCommand.Size = new System.Drawing.Size(614, 49);
            this._TBCustomCommand.TabIndex = 0;
            // 
            // _BSendCustomCommand
            // 
            this._BSendCustomCommand.Location = new System.Drawing.Point(623, 15);
            this._BSendCustomCommand.Margin = new System.Windows.Forms.Padding(3, 15, 3, 15);
            this._BSendCustomCommand.Name = "_BSendCustomCommand";
            this._BSendCustomCommand.Size = new System.Drawing.Size(91, 25);
            this._BSendCustomCommand.TabIndex = 1;
            this._BSendCustomCommand.Text = "Küldés";
            this._BSendCustomCommand.UseVisualStyleBackColor = true;
            this._BSendCustomCommand.Click += new System.EventHandler(this._BSendCustomCommand_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbCommunication);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(3, 183);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(726, 312);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Kommunikáció";
            // 
            // tbCommunication
            // 
            this.tbCommunication.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbCommunication.Location = new System.Drawing.Point(3, 16);
            this.tbCommunication.Multiline = true;
            this.tbCommunication.Name = "tbCommunication";
            this.tbCommunication.ReadOnly = true;
            this.tbCommunication.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbCommunication.Size = new System.Drawing.Size(720, 293);
            this.tbCommunication.TabIndex = 0;
            // 
            // bReset
            // 
            this.bReset.Location = new System.Drawing.Point(256, 3);
            this.bReset.Name = "bReset";
            this.bReset.Size = new System.Drawing.Size(75, 23);
            this.bReset.TabIndex = 2;
            this.bReset.Text = "Reset";
            this.bReset.UseVisualStyleBackColor = true;
            this.bReset.Click += new System.EventHandler(this._BReset_Click);
            // 
            // bGyariAllapot
            // 
            this.bGyariAllapot.Location = new System.Drawing.Point(337, 3);
            this.bGyariAllapot.Name = "bGyariAllapot";
            this.bGyariAllapot.Size = new System.Drawing.Size(75, 23);
            this.bGyariAllapot.TabIndex = 3;
            this.bGyariAllapot.Text = "Gyári állapot";
            this.bGyariAllapot.UseVisualStyleBackColor = true;
            this.bGyariAllapot.Click += new System.EventHandler(this._BGyariAllapot_Click);
            // 
            // CommunicationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(732, 498);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CommunicationForm";
            this.Text = "Kommunikáció";
            this.tableLayoutPanel1.ResumeLayout(false);
            this._CommandFLP.ResumeLayout(false);
            this._GBDevice.ResumeLayout(false);
            this._GBCommand.ResumeLayout(false);
            this._GBCustomCommand.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox _GBCustomCommand;
        private System.Windows.Forms.GroupBox _GBCommand;
        private System.Windows.Forms.FlowLayoutPanel _CommandFLP;
        private System.Windows.Forms.Button _BID;
        private System.Windows.Forms.Button _BStatus;
        private System.Windows.Forms.GroupBox _GBDevice;
        private System.Windows.Forms.ComboBox _CBDevice;
        private System.Windows.Forms.TextBox _TBCustomCommand;
        private System.Windows.Forms.Button _BSendCustomCommand;
        private System.Windows.Forms.TextBox tbCommunication;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button bReset;
        private System.Windows.Forms.Button bGyariAllapot;
    }
}
