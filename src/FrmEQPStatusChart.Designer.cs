namespace Garretor.Dispenser.UI.Forms.EQPStatuses
{
    partial class FrmEQPStatusChart<TEQPStatusType>
        where TEQPStatusType : System.Enum
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            chartStatus = new System.Windows.Forms.DataVisualization.Charting.Chart();
            pbStatus = new System.Windows.Forms.ProgressBar();
            bwStatus = new System.ComponentModel.BackgroundWorker();
            txtChartStatusFlowTitle = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            chartStatusFlow = new System.Windows.Forms.DataVisualization.Charting.Chart();
            ((System.ComponentModel.ISupportInitialize)chartStatus).BeginInit();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)chartStatusFlow).BeginInit();
            SuspendLayout();
            // 
            // chartStatus
            // 
            chartStatus.Location = new System.Drawing.Point(9, 9);
            chartStatus.Margin = new System.Windows.Forms.Padding(0);
            chartStatus.Name = "chartStatus";
            chartStatus.Palette = System.Windows.Forms.DataVisualization.Charting.ChartColorPalette.Pastel;
            chartStatus.Size = new System.Drawing.Size(616, 250);
            chartStatus.TabIndex = 1;
            chartStatus.Text = "chart1";
            chartStatus.Visible = false;
            // 
            // pbStatus
            // 
            pbStatus.BackColor = System.Drawing.Color.White;
            pbStatus.Location = new System.Drawing.Point(285, 462);
            pbStatus.Margin = new System.Windows.Forms.Padding(0);
            pbStatus.Name = "pbStatus";
            pbStatus.Size = new System.Drawing.Size(340, 20);
            pbStatus.TabIndex = 2;
            pbStatus.Value = 5;
            // 
            // bwStatus
            // 
            bwStatus.WorkerReportsProgress = true;
            bwStatus.WorkerSupportsCancellation = true;
            bwStatus.DoWork += bwStatus_DoWork;
            bwStatus.ProgressChanged += bwStatus_ProgressChanged;
            bwStatus.RunWorkerCompleted += bwStatus_RunWorkerCompleted;
            // 
            // txtChartStatusFlowTitle
            // 
            txtChartStatusFlowTitle.AutoSize = true;
            txtChartStatusFlowTitle.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
            txtChartStatusFlowTitle.Location = new System.Drawing.Point(12, 259);
            txtChartStatusFlowTitle.Name = "txtChartStatusFlowTitle";
            txtChartStatusFlowTitle.Size = new System.Drawing.Size(59, 22);
            txtChartStatusFlowTitle.TabIndex = 7;
            txtChartStatusFlowTitle.Text = "label1";
            // 
            // panel1
            // 
            panel1.AutoScroll = true;
            panel1.Controls.Add(chartStatusFlow);
            panel1.Location = new System.Drawing.Point(12, 284);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(613, 195);
            panel1.TabIndex = 8;
            // 
            // chartStatusFlow
            // 
            chartStatusFlow.Location = new System.Drawing.Point(0, 0);
            chartStatusFlow.Name = "chartStatusFlow";
            chartStatusFlow.Palette = System.Windows.Forms.DataVisualization.Charting.ChartColorPalette.Pastel;
            chartStatusFlow.Size = new System.Drawing.Size(613, 178);
            chartStatusFlow.TabIndex = 0;
            chartStatusFlow.Text = "chart1";
            // 
            // FrmEQPStatusChart
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(634, 491);
            Controls.Add(txtChartStatusFlowTitle);
            Controls.Add(pbStatus);
            Controls.Add(chartStatus);
            Controls.Add(panel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmEQPStatusChart";
            ShowIcon = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            Text = "EQPStatusChart";
            FormClosing += FrmEQPStatusChart_FormClosing;
            Load += FrmEQPStatusChart_Load;
            ((System.ComponentModel.ISupportInitialize)chartStatus).EndInit();
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)chartStatusFlow).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.DataVisualization.Charting.Chart chartStatus;
        private System.Windows.Forms.ProgressBar pbStatus;
        private System.ComponentModel.BackgroundWorker bwStatus;
        private System.Windows.Forms.Label txtChartStatusFlowTitle;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DataVisualization.Charting.Chart chartStatusFlow;
    }
}
