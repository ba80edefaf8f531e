namespace Telvonex.EventExplorer.Client.Filters
{
    partial class ListSelectionControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.button = new Telvonex.OptimizerCommon.UI.Controls.SplitButton();
            this.SuspendLayout();
            // 
            // button
            // 
            this.button.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.button.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button.ForceIcon = true;
            this.button.ForceToolStrip = true;
            this.button.Location = new System.Drawing.Point(0, 0);
            this.button.Margin = new System.Windows.Forms.Padding(0);
            this.button.Name = "button";
            this.button.Padding = new System.Windows.Forms.Padding(0, 0, 16, 0);
            this.button.Size = new System.Drawing.Size(166, 25);
            this.button.TabIndex = 0;
            this.button.Text = "3/5 cameras selected";
            this.button.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button.UseVisualStyleBackColor = true;
            // 
            // ListSelectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.button);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ListSelectionControl";
            this.Size = new System.Drawing.Size(166, 25);
            this.ResumeLayout(false);
        }

        #endregion

        private Telvonex.OptimizerCommon.UI.Controls.SplitButton button;
    }
}
