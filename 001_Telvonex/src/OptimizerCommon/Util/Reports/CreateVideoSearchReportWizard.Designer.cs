namespace Telvonex.OptimizerCommon.Util.Reports
{
    partial class CreateVideoSearchReportWizard
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button createAndNextButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.LinkLabel reportDestinationLinkLabel;
        private System.Windows.Forms.TextBox notesTextBox;
        private System.Windows.Forms.TextBox reportNameTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label videoSearchItemTitle;
        private System.Windows.Forms.Label cameraNameLabel;
        private System.Windows.Forms.Label timestampLabel;
        private Telvonex.OptimizerCommon.UI.Controls.Snapshot.SnapshotSelector snapshotSelector;
        private System.Windows.Forms.Panel verticalDivider;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox stepSizeComboBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.snapshotSelector.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateVideoSearchReportWizard));
            this.cancelButton = new System.Windows.Forms.Button();
            this.createAndNextButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.label5 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.reportDestinationLinkLabel = new System.Windows.Forms.LinkLabel();
            this.notesTextBox = new System.Windows.Forms.TextBox();
            this.reportNameTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.stepSizeComboBox = new System.Windows.Forms.ComboBox();
            this.snapshotSelector = new Telvonex.OptimizerCommon.UI.Controls.Snapshot.SnapshotSelector();
            this.cameraNameLabel = new System.Windows.Forms.Label();
            this.timestampLabel = new System.Windows.Forms.Label();
            this.videoSearchItemTitle = new System.Windows.Forms.Label();
            this.verticalDivider = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // createAndNextButton
            // 
            resources.ApplyResources(this.createAndNextButton, "createAndNextButton");
            this.createAndNextButton.Name = "createAndNextButton";
            this.createAndNextButton.UseVisualStyleBackColor = true;
            this.createAndNextButton.Click += new System.EventHandler(this.CreateAndNextButton_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.verticalDivider, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.cancelButton);
            this.flowLayoutPanel1.Controls.Add(this.createAndNextButton);
            this.flowLayoutPanel1.Controls.Add(this.label5);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.reportDestinationLinkLabel);
            this.panel2.Controls.Add(this.notesTextBox);
            this.panel2.Controls.Add(this.reportNameTextBox);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.label1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // reportDestinationLinkLabel
            // 
            this.reportDestinationLinkLabel.ActiveLinkColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.reportDestinationLinkLabel, "reportDestinationLinkLabel");
            this.reportDestinationLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.reportDestinationLinkLabel.Name = "reportDestinationLinkLabel";
            this.reportDestinationLinkLabel.TabStop = true;
            this.reportDestinationLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ReportDestinationLinkLabel_LinkClicked);
            // 
            // notesTextBox
            // 
            resources.ApplyResources(this.notesTextBox, "notesTextBox");
            this.notesTextBox.Name = "notesTextBox";
            // 
            // reportNameTextBox
            // 
            resources.ApplyResources(this.reportNameTextBox, "reportNameTextBox");
            this.reportNameTextBox.Name = "reportNameTextBox";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.label6);
            this.panel3.Controls.Add(this.stepSizeComboBox);
            this.panel3.Controls.Add(this.snapshotSelector);
            this.panel3.Controls.Add(this.cameraNameLabel);
            this.panel3.Controls.Add(this.timestampLabel);
            this.panel3.Controls.Add(this.videoSearchItemTitle);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // stepSizeComboBox
            // 
            resources.ApplyResources(this.stepSizeComboBox, "stepSizeComboBox");
            this.stepSizeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.stepSizeComboBox.FormattingEnabled = true;
            this.stepSizeComboBox.Name = "stepSizeComboBox";
            this.stepSizeComboBox.SelectedIndexChanged += new System.EventHandler(this.StepSizeComboBox_SelectedIndexChanged);
            // 
            // snapshotSelector
            // 
            resources.ApplyResources(this.snapshotSelector, "snapshotSelector");
            this.snapshotSelector.BackColor = System.Drawing.SystemColors.ControlDark;
            this.snapshotSelector.Camera = null;
            this.snapshotSelector.IsSingleSelection = true;
            this.snapshotSelector.MinStepSizeMs = 200D;
            this.snapshotSelector.Name = "snapshotSelector";
            this.snapshotSelector.SelectedIndices = ((System.Collections.Generic.List<int>)(resources.GetObject("snapshotSelector.SelectedIndices")));
            this.snapshotSelector.SnapshotCount = 9;
            this.snapshotSelector.Timestamp = new System.DateTime(0L);
            // 
            // cameraNameLabel
            // 
            resources.ApplyResources(this.cameraNameLabel, "cameraNameLabel");
            this.cameraNameLabel.Name = "cameraNameLabel";
            // 
            // timestampLabel
            // 
            resources.ApplyResources(this.timestampLabel, "timestampLabel");
            this.timestampLabel.Name = "timestampLabel";
            // 
            // videoSearchItemTitle
            // 
            resources.ApplyResources(this.videoSearchItemTitle, "videoSearchItemTitle");
            this.videoSearchItemTitle.Name = "videoSearchItemTitle";
            // 
            // verticalDivider
            // 
            this.verticalDivider.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.verticalDivider, "verticalDivider");
            this.verticalDivider.Name = "verticalDivider";
            this.tableLayoutPanel1.SetRowSpan(this.verticalDivider, 2);
            // 
            // CreateVideoSearchReportWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.tableLayoutPanel1);
            this.MinimizeBox = false;
            this.Name = "CreateVideoSearchReportWizard";
            this.Load += new System.EventHandler(this.CreateVideoSearchReportWizard_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
