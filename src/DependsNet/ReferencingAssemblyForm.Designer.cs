namespace DependsNet
{
    partial class ReferencingAssemblyForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReferencingAssemblyForm));
            this.lvwReferencing = new System.Windows.Forms.ListView();
            this.COL_ASSEMBLY = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvwReferencing
            // 
            this.lvwReferencing.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.COL_ASSEMBLY});
            this.lvwReferencing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwReferencing.Location = new System.Drawing.Point(0, 0);
            this.lvwReferencing.Name = "lvwReferencing";
            this.lvwReferencing.Size = new System.Drawing.Size(422, 378);
            this.lvwReferencing.TabIndex = 0;
            this.lvwReferencing.UseCompatibleStateImageBehavior = false;
            this.lvwReferencing.View = System.Windows.Forms.View.Details;
            // 
            // COL_ASSEMBLY
            // 
            this.COL_ASSEMBLY.Text = "Referencing Assembly";
            this.COL_ASSEMBLY.Width = 400;
            // 
            // ReferencingAssemblyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(422, 378);
            this.Controls.Add(this.lvwReferencing);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "ReferencingAssemblyForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Referencing Assemblies";
            this.Load += new System.EventHandler(this.ReferencingAssemblyForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lvwReferencing;
        private System.Windows.Forms.ColumnHeader COL_ASSEMBLY;


    }
}
