using VideoOS.Platform.Client;
namespace Telvonex.EventExplorer.Client
{
    partial class ExplorerWorkSpaceScreenSelector
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager __resourceManager =
                    new System.ComponentModel.ComponentResourceManager(typeof (ExplorerWorkSpaceScreenSelector));
            this.SuspendLayout();
            //
            // ExplorerWorkSpaceScreenSelector
            //
            __resourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Maximized = true;
            this.Name = "ExplorerWorkSpaceScreenSelector";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
