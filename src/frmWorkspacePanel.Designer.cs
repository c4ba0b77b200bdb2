namespace IXMENEX {
    
    partial class frmWorkspacePanel {
        
        private global::System.ComponentModel.IContainer components;
        
        private global::System.Windows.Forms.TreeView tvTests;
        
        private void InitializeComponent() {
            this.tvTests = new global::System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // tvTests
            // 
            this.tvTests.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.tvTests.Location = new global::System.Drawing.Point(0, 0);
            this.tvTests.Name = "tvTests";
            this.tvTests.Size = new global::System.Drawing.Size(284, 264);
            this.tvTests.TabIndex = 0;
            // 
            // frmWorkspacePanel
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new global::System.Drawing.Size(284, 264);
            this.CloseButton = false;
            this.ControlBox = false;
            this.Controls.Add(this.tvTests);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmWorkspacePanel";
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockLeft;
            this.ShowInTaskbar = false;
            this.TabText = "Workspace";
            this.Text = "Workspace";
            this.ResumeLayout(false);
        }
    }
}
