namespace Telvonex.EventExplorer.Client.Filters
{
    partial class ListSelectionWindow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.sitePanel = new System.Windows.Forms.TableLayoutPanel();
            this.typePanel = new System.Windows.Forms.TableLayoutPanel();
            this.divider = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 17F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.sitePanel, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.typePanel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.divider, 1, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(6, 6);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(17, 6);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // sitePanel
            // 
            this.sitePanel.AutoSize = true;
            this.sitePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.sitePanel.ColumnCount = 1;
            this.sitePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.sitePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.sitePanel.Location = new System.Drawing.Point(17, 0);
            this.sitePanel.Margin = new System.Windows.Forms.Padding(0);
            this.sitePanel.Name = "sitePanel";
            this.sitePanel.RowCount = 1;
            this.sitePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.sitePanel.Size = new System.Drawing.Size(0, 0);
            this.sitePanel.TabIndex = 4;
            // 
            // typePanel
            // 
            this.typePanel.AutoSize = true;
            this.typePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.typePanel.ColumnCount = 1;
            this.typePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.typePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.typePanel.Location = new System.Drawing.Point(0, 0);
            this.typePanel.Margin = new System.Windows.Forms.Padding(0);
            this.typePanel.Name = "typePanel";
            this.typePanel.RowCount = 1;
            this.typePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.typePanel.Size = new System.Drawing.Size(0, 0);
            this.typePanel.TabIndex = 1;
            // 
            // divider
            // 
            this.divider.Dock = System.Windows.Forms.DockStyle.Fill;
            this.divider.Location = new System.Drawing.Point(8, 0);
            this.divider.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.divider.Name = "divider";
            this.divider.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.divider.Size = new System.Drawing.Size(1, 6);
            this.divider.TabIndex = 2;
            // 
            // ListSelectionWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(218, 108);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ListSelectionWindow";
            this.Padding = new System.Windows.Forms.Padding(6);
            this.RightToLeftLayout = true;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Deactivate += new System.EventHandler(this.ListSelectionWindow_Deactivate);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel typePanel;
        private System.Windows.Forms.Panel divider;
        private System.Windows.Forms.TableLayoutPanel sitePanel;
    }
}
