using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace DeviceSpots
{
    [Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class Form1 : System.Windows.Forms.Form
    {

        // Form overrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            };
        }

        private System.ComponentModel.IContainer components;
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            SpotColor = new DataSet();
            Button1 = new Button();
            DataGridView3 = new DataGridView();
            ComboBox1 = new ComboBox();
            ComboBox2 = new ComboBox();
            Label1 = new Label();
            Label2 = new Label();
            Button2 = new Button();
            Label3 = new Label();
            Button3 = new Button();
            Button4 = new Button();
            SaveFileDialog1 = new SaveFileDialog();
            SaveFileDialog2 = new SaveFileDialog();
            TextBox1 = new TextBox();
            Button5 = new Button();
            ((System.ComponentModel.ISupportInitialize)SpotColor).BeginInit();
            ((System.ComponentModel.ISupportInitialize)DataGridView3).BeginInit();
            SuspendLayout();
            // 
            // SpotColor
            // 
            SpotColor.DataSetName = "SpotColor";
            // 
            // Button1
            // 
            Button1.Location = new Point(261, 483);
            Button1.Name = "Button1";
            Button1.Size = new Size(119, 33);
            Button1.TabIndex = 4;
            Button1.Text = "Save";
            Button1.UseVisualStyleBackColor = true;
            // 
            // DataGridView3
            // 
            DataGridView3.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            DataGridView3.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGridView3.Enabled = false;
            DataGridView3.Location = new Point(5, 153);
            DataGridView3.Name = "DataGridView3";
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            DataGridView3.RowsDefaultCellStyle = dataGridViewCellStyle1;
            DataGridView3.RowTemplate.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            DataGridView3.Size = new Size(861, 314);
            DataGridView3.TabIndex = 6;
            // 
            // ComboBox1
            // 
            ComboBox1.FormattingEnabled = true;
            ComboBox1.Location = new Point(56, 38);
            ComboBox1.Name = "ComboBox1";
            ComboBox1.Size = new Size(533, 21);
            ComboBox1.TabIndex = 12;
            // 
            // ComboBox2
            // 
            ComboBox2.FormattingEnabled = true;
            ComboBox2.Location = new Point(342, 96);
            ComboBox2.Name = "ComboBox2";
            ComboBox2.Size = new Size(247, 21);
            ComboBox2.TabIndex = 13;
            // 
            // Label1
            // 
            Label1.AutoSize = true;
            Label1.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte("0"));
            Label1.Location = new Point(52, 15);
            Label1.Name = "Label1";
            Label1.Size = new Size(62, 20);
            Label1.TabIndex = 14;
            Label1.Text = "Printer";
            // 
            // Label2
            // 
            Label2.AutoSize = true;
            Label2.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte("0"));
            Label2.Location = new Point(338, 73);
            Label2.Name = "Label2";
            Label2.Size = new Size(60, 20);
            Label2.TabIndex = 15;
            Label2.Text = "Colors";
            // 
            // Button2
            // 
            Button2.Location = new Point(487, 483);
            Button2.Name = "Button2";
            Button2.Size = new Size(119, 33);
            Button2.TabIndex = 16;
            Button2.Text = "Exit";
            Button2.UseVisualStyleBackColor = true;
            // 
            // Label3
            // 
            Label3.AutoSize = true;
            Label3.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, Conversions.ToByte("0"));
            Label3.Location = new Point(446, 130);
            Label3.Name = "Label3";
            Label3.Size = new Size(64, 20);
            Label3.TabIndex = 17;
            Label3.Text = "0...100";
            // 
            // Button3
            // 
            Button3.Location = new Point(650, 27);
            Button3.Name = "Button3";
            Button3.Size = new Size(87, 32);
            Button3.TabIndex = 18;
            Button3.Text = "Import";
            Button3.UseVisualStyleBackColor = true;
            // 
            // Button4
            // 
            Button4.Location = new Point(743, 27);
            Button4.Name = "Button4";
            Button4.Size = new Size(87, 32);
            Button4.TabIndex = 19;
            Button4.Text = "Export";
            Button4.UseVisualStyleBackColor = true;
            // 
            // TextBox1
            // 
            TextBox1.Location = new Point(74, 554);
            TextBox1.Multiline = true;
            TextBox1.Name = "TextBox1";
            TextBox1.Size = new Size(682, 185);
            TextBox1.TabIndex = 20;
            TextBox1.Visible = false;
            // 
            // Button5
            // 
            Button5.Location = new Point(690, 81);
            Button5.Name = "Button5";
            Button5.Size = new Size(102, 36);
            Button5.TabIndex = 21;
            Button5.Text = "Create Swatch";
            Button5.UseVisualStyleBackColor = true;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(869, 529);
            Controls.Add(Button5);
            Controls.Add(TextBox1);
            Controls.Add(Button4);
            Controls.Add(Button3);
            Controls.Add(Label3);
            Controls.Add(Button2);
            Controls.Add(Label2);
            Controls.Add(Label1);
            Controls.Add(ComboBox2);
            Controls.Add(ComboBox1);
            Controls.Add(DataGridView3);
            Controls.Add(Button1);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            Name = "Form1";
            Text = "Device Colors";
            ((System.ComponentModel.ISupportInitialize)SpotColor).EndInit();
            ((System.ComponentModel.ISupportInitialize)DataGridView3).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        private DataSet _SpotColor;

        internal virtual DataSet SpotColor
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _SpotColor;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _SpotColor = value;
            }
        }

        private Button _Button1;

        internal virtual Button Button1
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Button1;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler
                        handler = Button1_Click;
                if (_Button1 != null)
                {
                    _Button1.Click -= handler;
                }

                _Button1 = value;
                if (_Button1 != null)
                {
                    _Button1.Click += handler;
                }
            }
        }

        private DataGridView _DataGridView3;

        internal virtual DataGridView DataGridView3
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _DataGridView3;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                DataGridViewCellValidatingEventHandler
                        handler = dataGridView3_CellValidating;
                DataGridViewDataErrorEventHandler
                        handler1 = DataGridView3_DataError;
                DataGridViewCellEventHandler
                        handler2 = dataGridView3_CellEndEdit;
                if (_DataGridView3 != null)
                {
                    _DataGridView3.CellValidating -= handler;
                    _DataGridView3.DataError -= handler1;
                    _DataGridView3.CellEndEdit -= handler2;
                }

                _DataGridView3 = value;
                if (_DataGridView3 != null)
                {
                    _DataGridView3.CellValidating += handler;
                    _DataGridView3.DataError += handler1;
                    _DataGridView3.CellEndEdit += handler2;
                }
            }
        }

        private ComboBox _ComboBox1;

        internal virtual ComboBox ComboBox1
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _ComboBox1;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler
                        handler = ComboBox1_SelectedIndexChanged;
                if (_ComboBox1 != null)
                {
                    _ComboBox1.SelectedIndexChanged -= handler;
                }

                _ComboBox1 = value;
                if (_ComboBox1 != null)
                {
                    _ComboBox1.SelectedIndexChanged += handler;
                }
            }
        }

        private ComboBox _ComboBox2;

        internal virtual ComboBox ComboBox2
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _ComboBox2;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler
                        handler = ComboBox2_SelectedIndexChanged;
                if (_ComboBox2 != null)
                {
                    _ComboBox2.SelectedIndexChanged -= handler;
                }

                _ComboBox2 = value;
                if (_ComboBox2 != null)
                {
                    _ComboBox2.SelectedIndexChanged += handler;
                }
            }
        }

        private Label _Label1;

        internal virtual Label Label1
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Label1;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _Label1 = value;
            }
        }

        private Label _Label2;

        internal virtual Label Label2
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Label2;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _Label2 = value;
            }
        }

        private Button _Button2;

        internal virtual Button Button2
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Button2;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler
                        handler = Button2_Click;
                if (_Button2 != null)
                {
                    _Button2.Click -= handler;
                }

                _Button2 = value;
                if (_Button2 != null)
                {
                    _Button2.Click += handler;
                }
            }
        }

        private Label _Label3;

        internal virtual Label Label3
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Label3;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _Label3 = value;
            }
        }

        private Button _Button3;

        internal virtual Button Button3
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Button3;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler
                        handler = Button3_Click;
                if (_Button3 != null)
                {
                    _Button3.Click -= handler;
                }

                _Button3 = value;
                if (_Button3 != null)
                {
                    _Button3.Click += handler;
                }
            }
        }

        private Button _Button4;

        internal virtual Button Button4
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Button4;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler
                        handler = Button4_Click;
                if (_Button4 != null)
                {
                    _Button4.Click -= handler;
                }

                _Button4 = value;
                if (_Button4 != null)
                {
                    _Button4.Click += handler;
                }
            }
        }

        private SaveFileDialog _SaveFileDialog1;

        internal virtual SaveFileDialog SaveFileDialog1
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _SaveFileDialog1;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _SaveFileDialog1 = value;
            }
        }

        private SaveFileDialog _SaveFileDialog2;

        internal virtual SaveFileDialog SaveFileDialog2
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _SaveFileDialog2;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _SaveFileDialog2 = value;
            }
        }

        private TextBox _TextBox1;

        internal virtual TextBox TextBox1
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _TextBox1;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _TextBox1 = value;
            }
        }

        private Button _Button5;

        internal virtual Button Button5
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Button5;
            }
            [System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                EventHandler
                        handler = Button5_Click;
                if (_Button5 != null)
                {
                    _Button5.Click -= handler;
                }

                _Button5 = value;
                if (_Button5 != null)
                {
                    _Button5.Click += handler;
                }
            }
        }
    }
}
