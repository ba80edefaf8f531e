namespace Telvonex.EventExplorer.Client
{
    partial class CameraListForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraListForm));
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.addButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.ScanNetworkButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.noteLabel = new System.Windows.Forms.Label();
            this.MainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.devicePickerLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.MainLayoutPanel.SuspendLayout();
            this.devicePickerLayoutPanel.SuspendLayout();
            this.buttonLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ColumnHeadersVisible = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(Add_Click);
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(RemoveButton_Click);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // ScanNetworkButton
            // 
            resources.ApplyResources(this.ScanNetworkButton, "ScanNetworkButton");
            this.ScanNetworkButton.Name = "ScanNetworkButton";
            this.toolTip1.SetToolTip(this.ScanNetworkButton, resources.GetString("ScanNetworkButton.ToolTip"));
            this.ScanNetworkButton.UseVisualStyleBackColor = true;
            this.ScanNetworkButton.Click += new System.EventHandler(this.ScanNetworkButton_Click);
            // 
            // noteLabel
            // 
            this.noteLabel.AutoEllipsis = true;
            resources.ApplyResources(this.noteLabel, "noteLabel");
            this.noteLabel.BackColor = System.Drawing.Color.Transparent;
            this.noteLabel.Name = "noteLabel";
            // 
            // MainLayoutPanel
            // 
            resources.ApplyResources(this.MainLayoutPanel, "MainLayoutPanel");
            this.MainLayoutPanel.Controls.Add(this.devicePickerLayoutPanel, 0, 0);
            this.MainLayoutPanel.Controls.Add(this.buttonLayoutPanel, 1, 0);
            this.MainLayoutPanel.Name = "MainLayoutPanel";
            // 
            // devicePickerLayoutPanel
            // 
            resources.ApplyResources(this.devicePickerLayoutPanel, "devicePickerLayoutPanel");
            this.devicePickerLayoutPanel.Controls.Add(this.dataGridView, 0, 0);
            this.devicePickerLayoutPanel.Controls.Add(this.noteLabel, 0, 1);
            this.devicePickerLayoutPanel.Name = "devicePickerLayoutPanel";
            // 
            // buttonLayoutPanel
            // 
            resources.ApplyResources(this.buttonLayoutPanel, "buttonLayoutPanel");
            this.buttonLayoutPanel.Controls.Add(this.addButton, 0, 0);
            this.buttonLayoutPanel.Controls.Add(this.closeButton, 0, 3);
            this.buttonLayoutPanel.Controls.Add(this.ScanNetworkButton, 0, 2);
            this.buttonLayoutPanel.Controls.Add(this.removeButton, 0, 1);
            this.buttonLayoutPanel.Name = "buttonLayoutPanel";
            // 
            // CameraListForm
            // 
            this.AcceptButton = this.closeButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.Controls.Add(this.MainLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CameraListForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.MainLayoutPanel.ResumeLayout(false);
            this.MainLayoutPanel.PerformLayout();
            this.devicePickerLayoutPanel.ResumeLayout(false);
            this.devicePickerLayoutPanel.PerformLayout();
            this.buttonLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ExplorerWorkSpaceViewItemManager viewItemMgr;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Button ScanNetworkButton;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label noteLabel;
        [System.ComponentModel.Localizable(false)]
        private readonly string dataPropertyName = "Name";
        private System.Windows.Forms.TableLayoutPanel MainLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel devicePickerLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel buttonLayoutPanel;
    }
}
