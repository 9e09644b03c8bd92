namespace System_Spots {
    public partial class Form1 {
        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        // Clean up any resources being used.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing) {
            try {
                if (disposing && components != null) {
                    components.Dispose();
                }
            }
            finally {
                base.Dispose(disposing);
            }
        }

        #region Component Designer generated code
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent() {
            this.DataGridView1 = new System.Windows.Forms.DataGridView();
            this.SpotColor = new System.Data.DataSet();
            this.Button2 = new System.Windows.Forms.Button();
            this.Button3 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SpotColor)).BeginInit();
            this.SuspendLayout();
            // 
            // DataGridView1
            // 
            this.DataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.DataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DataGridView1.Location = new System.Drawing.Point(5, 12);
            this.DataGridView1.Name = "DataGridView1";
            this.DataGridView1.Size = new System.Drawing.Size(412, 567);
            this.DataGridView1.TabIndex = 0;
            // 
            // SpotColor
            // 
            this.SpotColor.DataSetName = "SpotColor";
            // 
            // Button2
            // 
            this.Button2.Location = new System.Drawing.Point(40, 602);
            this.Button2.Name = "Button2";
            this.Button2.Size = new System.Drawing.Size(108, 34);
            this.Button2.TabIndex = 10;
            this.Button2.Text = "Save and Exit";
            this.Button2.UseVisualStyleBackColor = true;
            // 
            // Button3
            // 
            this.Button3.Location = new System.Drawing.Point(229, 602);
            this.Button3.Name = "Button3";
            this.Button3.Size = new System.Drawing.Size(108, 34);
            this.Button3.TabIndex = 11;
            this.Button3.Text = "Exit (No save)";
            this.Button3.UseVisualStyleBackColor = true;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(418, 646);
            this.Controls.Add(this.Button3);
            this.Controls.Add(this.Button2);
            this.Controls.Add(this.DataGridView1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "Form1";
            this.Text = "Spot Name Mapping";
            ((System.ComponentModel.ISupportInitialize)(this.DataGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SpotColor)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
