namespace WebDBUpdate2
{
    partial class WebVersionUpdater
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
            this.lblWebVersionCaption = new System.Windows.Forms.Label();
            this.lblWebVersion = new System.Windows.Forms.Label();
            this.lblHeadOfficeVersionCaption = new System.Windows.Forms.Label();
            this.lblHeadOfficeVersion = new System.Windows.Forms.Label();
            this.picAlert = new System.Windows.Forms.PictureBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnConnectedUsers = new System.Windows.Forms.Button();
            this.dgvConnectedUsers = new System.Windows.Forms.DataGridView();
            this.lblMirror = new System.Windows.Forms.Label();
            this.cmbMirror = new System.Windows.Forms.ComboBox();
            this.btnDownload = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblFileName = new System.Windows.Forms.Label();
            this.lblDownloadResult = new System.Windows.Forms.Label();
            this.lblUpdatedWebVersion = new System.Windows.Forms.Label();
            this.bgwDownload = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.picAlert)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvConnectedUsers)).BeginInit();
            this.SuspendLayout();
            // 
            // lblWebVersionCaption
            // 
            this.lblWebVersionCaption.AutoSize = true;
            this.lblWebVersionCaption.Location = new System.Drawing.Point(12, 15);
            this.lblWebVersionCaption.Name = "lblWebVersionCaption";
            this.lblWebVersionCaption.Size = new System.Drawing.Size(80, 13);
            this.lblWebVersionCaption.TabIndex = 0;
            this.lblWebVersionCaption.Text = "Web database:";
            // 
            // lblWebVersion
            // 
            this.lblWebVersion.AutoSize = true;
            this.lblWebVersion.Location = new System.Drawing.Point(110, 15);
            this.lblWebVersion.Name = "lblWebVersion";
            this.lblWebVersion.Size = new System.Drawing.Size(0, 13);
            this.lblWebVersion.TabIndex = 1;
            // 
            // lblHeadOfficeVersionCaption
            // 
            this.lblHeadOfficeVersionCaption.AutoSize = true;
            this.lblHeadOfficeVersionCaption.Location = new System.Drawing.Point(12, 38);
            this.lblHeadOfficeVersionCaption.Name = "lblHeadOfficeVersionCaption";
            this.lblHeadOfficeVersionCaption.Size = new System.Drawing.Size(66, 13);
            this.lblHeadOfficeVersionCaption.TabIndex = 2;
            this.lblHeadOfficeVersionCaption.Text = "Head office:";
            // 
            // lblHeadOfficeVersion
            // 
            this.lblHeadOfficeVersion.AutoSize = true;
            this.lblHeadOfficeVersion.Location = new System.Drawing.Point(110, 38);
            this.lblHeadOfficeVersion.Name = "lblHeadOfficeVersion";
            this.lblHeadOfficeVersion.Size = new System.Drawing.Size(0, 13);
            this.lblHeadOfficeVersion.TabIndex = 3;
            // 
            // picAlert
            // 
            this.picAlert.Image = global::WebDBUpdate2.Properties.Resources.Alert;
            this.picAlert.Location = new System.Drawing.Point(12, 60);
            this.picAlert.Name = "picAlert";
            this.picAlert.Size = new System.Drawing.Size(16, 16);
            this.picAlert.TabIndex = 4;
            this.picAlert.TabStop = false;
            this.picAlert.Visible = false;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(34, 62);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(0, 13);
            this.lblStatus.TabIndex = 5;
            // 
            // btnConnectedUsers
            // 
            this.btnConnectedUsers.Location = new System.Drawing.Point(12, 88);
            this.btnConnectedUsers.Name = "btnConnectedUsers";
            this.btnConnectedUsers.Size = new System.Drawing.Size(160, 23);
            this.btnConnectedUsers.TabIndex = 6;
            this.btnConnectedUsers.Text = "Connected users";
            this.btnConnectedUsers.UseVisualStyleBackColor = true;
            this.btnConnectedUsers.Click += new System.EventHandler(this.btnConnectedUsers_Click);
            // 
            // dgvConnectedUsers
            // 
            this.dgvConnectedUsers.AllowUserToAddRows = false;
            this.dgvConnectedUsers.AllowUserToDeleteRows = false;
            this.dgvConnectedUsers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvConnectedUsers.Location = new System.Drawing.Point(12, 117);
            this.dgvConnectedUsers.Name = "dgvConnectedUsers";
            this.dgvConnectedUsers.ReadOnly = true;
            this.dgvConnectedUsers.Size = new System.Drawing.Size(560, 150);
            this.dgvConnectedUsers.TabIndex = 7;
            // 
            // lblMirror
            // 
            this.lblMirror.AutoSize = true;
            this.lblMirror.Location = new System.Drawing.Point(12, 284);
            this.lblMirror.Name = "lblMirror";
            this.lblMirror.Size = new System.Drawing.Size(36, 13);
            this.lblMirror.TabIndex = 8;
            this.lblMirror.Text = "Mirror:";
            // 
            // cmbMirror
            // 
            this.cmbMirror.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMirror.FormattingEnabled = true;
            this.cmbMirror.Location = new System.Drawing.Point(60, 281);
            this.cmbMirror.Name = "cmbMirror";
            this.cmbMirror.Size = new System.Drawing.Size(150, 21);
            this.cmbMirror.TabIndex = 9;
            // 
            // btnDownload
            // 
            this.btnDownload.Location = new System.Drawing.Point(222, 280);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(130, 23);
            this.btnDownload.TabIndex = 10;
            this.btnDownload.Text = "Download updates";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(358, 280);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 314);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(560, 20);
            this.progressBar.TabIndex = 12;
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new System.Drawing.Point(12, 340);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(0, 13);
            this.lblFileName.TabIndex = 13;
            // 
            // lblDownloadResult
            // 
            this.lblDownloadResult.AutoSize = true;
            this.lblDownloadResult.Location = new System.Drawing.Point(12, 362);
            this.lblDownloadResult.Name = "lblDownloadResult";
            this.lblDownloadResult.Size = new System.Drawing.Size(0, 13);
            this.lblDownloadResult.TabIndex = 14;
            // 
            // lblUpdatedWebVersion
            // 
            this.lblUpdatedWebVersion.AutoSize = true;
            this.lblUpdatedWebVersion.Location = new System.Drawing.Point(12, 384);
            this.lblUpdatedWebVersion.Name = "lblUpdatedWebVersion";
            this.lblUpdatedWebVersion.Size = new System.Drawing.Size(0, 13);
            this.lblUpdatedWebVersion.TabIndex = 15;
            // 
            // bgwDownload
            // 
            this.bgwDownload.WorkerReportsProgress = true;
            this.bgwDownload.WorkerSupportsCancellation = true;
            this.bgwDownload.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwDownload_DoWork);
            this.bgwDownload.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwDownload_ProgressChanged);
            this.bgwDownload.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwDownload_RunWorkerCompleted);
            // 
            // WebVersionUpdater
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 411);
            this.Controls.Add(this.lblUpdatedWebVersion);
            this.Controls.Add(this.lblDownloadResult);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.cmbMirror);
            this.Controls.Add(this.lblMirror);
            this.Controls.Add(this.dgvConnectedUsers);
            this.Controls.Add(this.btnConnectedUsers);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.picAlert);
            this.Controls.Add(this.lblHeadOfficeVersion);
            this.Controls.Add(this.lblHeadOfficeVersionCaption);
            this.Controls.Add(this.lblWebVersion);
            this.Controls.Add(this.lblWebVersionCaption);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "WebVersionUpdater";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Web Database Updates";
            this.Load += new System.EventHandler(this.WebVersionUpdater_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picAlert)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvConnectedUsers)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblWebVersionCaption;
        private System.Windows.Forms.Label lblWebVersion;
        private System.Windows.Forms.Label lblHeadOfficeVersionCaption;
        private System.Windows.Forms.Label lblHeadOfficeVersion;
        private System.Windows.Forms.PictureBox picAlert;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnConnectedUsers;
        private System.Windows.Forms.DataGridView dgvConnectedUsers;
        private System.Windows.Forms.Label lblMirror;
        private System.Windows.Forms.ComboBox cmbMirror;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.Label lblDownloadResult;
        private System.Windows.Forms.Label lblUpdatedWebVersion;
        private System.ComponentModel.BackgroundWorker bgwDownload;
    }
}
