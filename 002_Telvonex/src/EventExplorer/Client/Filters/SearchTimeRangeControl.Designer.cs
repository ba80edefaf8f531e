using Telvonex.OptimizerCommon.UI.Controls;

namespace Telvonex.EventExplorer.Client.Filters
{
    partial class SearchTimeRangeControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dateTimeRangeButton = new SplitButton();
            this.SuspendLayout();
            // 
            // dateTimeRangeButton
            // 
            this.dateTimeRangeButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dateTimeRangeButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dateTimeRangeButton.ForceToolStrip = true;
            this.dateTimeRangeButton.Location = new System.Drawing.Point(0, 0);
            this.dateTimeRangeButton.Margin = new System.Windows.Forms.Padding(0);
            this.dateTimeRangeButton.Name = "dateTimeRangeButton";
            this.dateTimeRangeButton.Padding = new System.Windows.Forms.Padding(0, 0, 16, 0);
            this.dateTimeRangeButton.Size = new System.Drawing.Size(0, 0);
            this.dateTimeRangeButton.TabIndex = 0;
            this.dateTimeRangeButton.Text = "splitButton1";
            this.dateTimeRangeButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.dateTimeRangeButton.UseVisualStyleBackColor = true;
            // 
            // SearchTimeRangeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.dateTimeRangeButton);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SearchTimeRangeControl";
            this.Size = new System.Drawing.Size(0, 0);
            this.ResumeLayout(false);

        }

        #endregion

        private SplitButton dateTimeRangeButton;
    }
}
