namespace Telvonex.EventExplorer.Client {
    partial class TelvonexOptionsDialogUserControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TelvonexOptionsDialogUserControl));
            lpTabCheckBox = new System.Windows.Forms.CheckBox();
            speedSearchCheckBox = new System.Windows.Forms.CheckBox();
            includePluginsInExportsCheckBox = new System.Windows.Forms.CheckBox();
            SuspendLayout();
            // 
            // lpTabCheckBox
            // 
            resources.ApplyResources(lpTabCheckBox, "lpTabCheckBox");
            lpTabCheckBox.Name = "lpTabCheckBox";
            lpTabCheckBox.UseVisualStyleBackColor = true;
            // 
            // speedSearchCheckBox
            // 
            resources.ApplyResources(speedSearchCheckBox, "speedSearchCheckBox");
            speedSearchCheckBox.Name = "speedSearchCheckBox";
            speedSearchCheckBox.UseVisualStyleBackColor = true;
            // 
            // includePluginsInExportsCheckBox
            // 
            resources.ApplyResources(includePluginsInExportsCheckBox, "includePluginsInExportsCheckBox");
            includePluginsInExportsCheckBox.Name = "includePluginsInExportsCheckBox";
            includePluginsInExportsCheckBox.UseVisualStyleBackColor = true;
            // 
            // TelvonexOptionsDialogUserControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.WhiteSmoke;
            Controls.Add(includePluginsInExportsCheckBox);
            Controls.Add(speedSearchCheckBox);
            Controls.Add(lpTabCheckBox);
            Name = "TelvonexOptionsDialogUserControl";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox lpTabCheckBox;
        private System.Windows.Forms.CheckBox speedSearchCheckBox;
        private System.Windows.Forms.CheckBox includePluginsInExportsCheckBox;
    }
}
