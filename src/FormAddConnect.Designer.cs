namespace DalveVo
{
    partial class FormAddConnect
    {
        private System.ComponentModel.BindingList<TpDispBleAdvItem> mblTpDispBleAdvItem;
        private System.Windows.Forms.BindingSource mbsTpAdvList;
        private System.Threading.CancellationTokenSource mTokSource;
        private System.Threading.CancellationToken mToken;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Timer mScanTimer;
        private bool mbAvailBlink = false;

        private System.Windows.Forms.Timer mPairingTimer;
        private System.Threading.Tasks.TaskCompletionSource<bool> mPairComplete = null;
        private bool mbConnecting = false;
        private bool mbConnected = false;
        private bool mbAutoConnect = false;
        private System.Threading.SemaphoreSlim msemConn;
        private bool mbIsFormInit = false;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAddConnect));
            this.statusStripAddConnect = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtLastConnection = new System.Windows.Forms.TextBox();
            this.txtConnectMsg = new System.Windows.Forms.TextBox();
            this.btnCancelAutoConnect = new System.Windows.Forms.Button();
            this.mdgvScanData = new System.Windows.Forms.DataGridView();
            this.btnRescan = new System.Windows.Forms.Button();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStripAddConnect.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mdgvScanData)).BeginInit();
            this.SuspendLayout();
            // 
            // statusStripAddConnect
            // 
            this.statusStripAddConnect.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
            this.statusStripAddConnect.Location = new System.Drawing.Point(0, 312);
            this.statusStripAddConnect.Name = "statusStripAddConnect";
            this.statusStripAddConnect.Size = new System.Drawing.Size(334, 22);
            this.statusStripAddConnect.SizingGrip = false;
            this.statusStripAddConnect.TabIndex = 0;
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(47, 281);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(75, 23);
            this.btnConnect.TabIndex = 1;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(223, 281);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 15);
            this.label1.TabIndex = 3;
            this.label1.Text = "try connect:";
            // 
            // txtLastConnection
            // 
            this.txtLastConnection.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtLastConnection.Location = new System.Drawing.Point(84, 15);
            this.txtLastConnection.Name = "txtLastConnection";
            this.txtLastConnection.ReadOnly = true;
            this.txtLastConnection.Size = new System.Drawing.Size(160, 16);
            this.txtLastConnection.TabIndex = 4;
            // 
            // txtConnectMsg
            // 
            this.txtConnectMsg.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtConnectMsg.Location = new System.Drawing.Point(7, 242);
            this.txtConnectMsg.Multiline = true;
            this.txtConnectMsg.Name = "txtConnectMsg";
            this.txtConnectMsg.ReadOnly = true;
            this.txtConnectMsg.Size = new System.Drawing.Size(315, 30);
            this.txtConnectMsg.TabIndex = 5;
            this.txtConnectMsg.Text = "Select an available TL3 by double clicking or hightlight and click \'Connect\'";
            // 
            // btnCancelAutoConnect
            // 
            this.btnCancelAutoConnect.Location = new System.Drawing.Point(249, 8);
            this.btnCancelAutoConnect.Name = "btnCancelAutoConnect";
            this.btnCancelAutoConnect.Size = new System.Drawing.Size(75, 23);
            this.btnCancelAutoConnect.TabIndex = 6;
            this.btnCancelAutoConnect.Text = "Stop";
            this.btnCancelAutoConnect.UseVisualStyleBackColor = true;
            this.btnCancelAutoConnect.Click += new System.EventHandler(this.btnCancelAutoConnect_Click);
            // 
            // mdgvScanData
            // 
            this.mdgvScanData.AccessibleRole = System.Windows.Forms.AccessibleRole.Table;
            this.mdgvScanData.AllowUserToAddRows = false;
            this.mdgvScanData.AllowUserToDeleteRows = false;
            this.mdgvScanData.AllowUserToResizeColumns = false;
            this.mdgvScanData.AllowUserToResizeRows = false;
            this.mdgvScanData.BackgroundColor = System.Drawing.SystemColors.Window;
            this.mdgvScanData.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mdgvScanData.Location = new System.Drawing.Point(12, 41);
            this.mdgvScanData.Name = "mdgvScanData";
            this.mdgvScanData.ReadOnly = true;
            this.mdgvScanData.RowTemplate.Height = 25;
            this.mdgvScanData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.mdgvScanData.Size = new System.Drawing.Size(310, 192);
            this.mdgvScanData.TabIndex = 7;
            // 
            // btnRescan
            // 
            this.btnRescan.Location = new System.Drawing.Point(135, 281);
            this.btnRescan.Name = "btnRescan";
            this.btnRescan.Size = new System.Drawing.Size(75, 23);
            this.btnRescan.TabIndex = 8;
            this.btnRescan.Text = "Rescan";
            this.btnRescan.UseVisualStyleBackColor = true;
            this.btnRescan.Click += new System.EventHandler(this.btnRescan_Click);
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(112, 17);
            this.toolStripStatusLabel.Text = "toolStripStatusLabel";
            // 
            // FormAddConnect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(334, 334);
            this.Controls.Add(this.btnRescan);
            this.Controls.Add(this.mdgvScanData);
            this.Controls.Add(this.btnCancelAutoConnect);
            this.Controls.Add(this.txtConnectMsg);
            this.Controls.Add(this.txtLastConnection);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.statusStripAddConnect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormAddConnect";
            this.Text = "FormAddConnect";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAddConnect_FormClosing);
            this.statusStripAddConnect.ResumeLayout(false);
            this.statusStripAddConnect.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mdgvScanData)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.StatusStrip statusStripAddConnect;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtLastConnection;
        private System.Windows.Forms.TextBox txtConnectMsg;
        private System.Windows.Forms.Button btnCancelAutoConnect;
        private System.Windows.Forms.DataGridView mdgvScanData;
        private System.Windows.Forms.Button btnRescan;
    }
}
