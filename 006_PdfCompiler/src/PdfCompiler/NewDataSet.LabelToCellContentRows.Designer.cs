namespace PdfCompiler {
    using System;
    

    public partial class NewDataSet : global::System.Data.DataSet {

        public partial class labelRow : global::System.Data.DataRow {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Layout_Id {
                get {
                    try {
                        return ((int)(this[this.tablelabel.Layout_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Layout_Id\' in table \'label\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablelabel.Layout_IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public LayoutRow LayoutRow {
                get {
                    return ((LayoutRow)(this.GetParentRow(this.Table.ParentRelations["Layout_label"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Layout_label"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTextNull() {
                return this.IsNull(this.tablelabel.TextColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTextNull() {
                this[this.tablelabel.TextColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTextHeightNull() {
                return this.IsNull(this.tablelabel.TextHeightColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTextHeightNull() {
                this[this.tablelabel.TextHeightColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOffsetXNull() {
                return this.IsNull(this.tablelabel.OffsetXColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOffsetXNull() {
                this[this.tablelabel.OffsetXColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOffsetYNull() {
                return this.IsNull(this.tablelabel.OffsetYColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOffsetYNull() {
                this[this.tablelabel.OffsetYColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFontNull() {
                return this.IsNull(this.tablelabel.FontColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFontNull() {
                this[this.tablelabel.FontColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsLayout_IdNull() {
                return this.IsNull(this.tablelabel.Layout_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetLayout_IdNull() {
                this[this.tablelabel.Layout_IdColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ColorRow[] GetColorRows() {
                if ((this.Table.ChildRelations["label_Color"] == null)) {
                    return new ColorRow[0];
                }
                else {
                    return ((ColorRow[])(this.GetChildRows(this.Table.ChildRelations["label_Color"])));
                }
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ColorRow : global::System.Data.DataRow {
            
            private ColorDataTable tableColor;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ColorRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableColor = ((ColorDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Red {
                get {
                    try {
                        return ((string)(this[this.tableColor.RedColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Red\' in table \'Color\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableColor.RedColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Blue {
                get {
                    try {
                        return ((string)(this[this.tableColor.BlueColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Blue\' in table \'Color\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableColor.BlueColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Green {
                get {
                    try {
                        return ((string)(this[this.tableColor.GreenColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Green\' in table \'Color\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableColor.GreenColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int label_Id {
                get {
                    try {
                        return ((int)(this[this.tableColor.label_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'label_Id\' in table \'Color\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableColor.label_IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public labelRow labelRow {
                get {
                    return ((labelRow)(this.GetParentRow(this.Table.ParentRelations["label_Color"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["label_Color"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsRedNull() {
                return this.IsNull(this.tableColor.RedColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetRedNull() {
                this[this.tableColor.RedColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsBlueNull() {
                return this.IsNull(this.tableColor.BlueColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetBlueNull() {
                this[this.tableColor.BlueColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsGreenNull() {
                return this.IsNull(this.tableColor.GreenColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetGreenNull() {
                this[this.tableColor.GreenColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Islabel_IdNull() {
                return this.IsNull(this.tableColor.label_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Setlabel_IdNull() {
                this[this.tableColor.label_IdColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class MarkRow : global::System.Data.DataRow {
            
            private MarkDataTable tableMark;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal MarkRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableMark = ((MarkDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string File {
                get {
                    try {
                        return ((string)(this[this.tableMark.FileColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'File\' in table \'Mark\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMark.FileColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Height {
                get {
                    try {
                        return ((string)(this[this.tableMark.HeightColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Height\' in table \'Mark\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMark.HeightColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Width {
                get {
                    try {
                        return ((string)(this[this.tableMark.WidthColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Width\' in table \'Mark\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMark.WidthColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Rotate {
                get {
                    try {
                        return ((string)(this[this.tableMark.RotateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Rotate\' in table \'Mark\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMark.RotateColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string OffsetX {
                get {
                    try {
                        return ((string)(this[this.tableMark.OffsetXColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OffsetX\' in table \'Mark\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMark.OffsetXColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string OffsetY {
                get {
                    try {
                        return ((string)(this[this.tableMark.OffsetYColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OffsetY\' in table \'Mark\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMark.OffsetYColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Invert {
                get {
                    try {
                        return ((string)(this[this.tableMark.InvertColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Invert\' in table \'Mark\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMark.InvertColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Layout_Id {
                get {
                    try {
                        return ((int)(this[this.tableMark.Layout_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Layout_Id\' in table \'Mark\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableMark.Layout_IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public LayoutRow LayoutRow {
                get {
                    return ((LayoutRow)(this.GetParentRow(this.Table.ParentRelations["Layout_Mark"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Layout_Mark"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFileNull() {
                return this.IsNull(this.tableMark.FileColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFileNull() {
                this[this.tableMark.FileColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsHeightNull() {
                return this.IsNull(this.tableMark.HeightColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetHeightNull() {
                this[this.tableMark.HeightColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsWidthNull() {
                return this.IsNull(this.tableMark.WidthColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetWidthNull() {
                this[this.tableMark.WidthColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsRotateNull() {
                return this.IsNull(this.tableMark.RotateColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetRotateNull() {
                this[this.tableMark.RotateColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOffsetXNull() {
                return this.IsNull(this.tableMark.OffsetXColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOffsetXNull() {
                this[this.tableMark.OffsetXColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOffsetYNull() {
                return this.IsNull(this.tableMark.OffsetYColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOffsetYNull() {
                this[this.tableMark.OffsetYColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsInvertNull() {
                return this.IsNull(this.tableMark.InvertColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetInvertNull() {
                this[this.tableMark.InvertColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsLayout_IdNull() {
                return this.IsNull(this.tableMark.Layout_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetLayout_IdNull() {
                this[this.tableMark.Layout_IdColumn] = global::System.Convert.DBNull;
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class BarcodeRow : global::System.Data.DataRow {
            
            private BarcodeDataTable tableBarcode;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BarcodeRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableBarcode = ((BarcodeDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Type {
                get {
                    try {
                        return ((string)(this[this.tableBarcode.TypeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Type\' in table \'Barcode\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableBarcode.TypeColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string String {
                get {
                    try {
                        return ((string)(this[this.tableBarcode.StringColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'String\' in table \'Barcode\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableBarcode.StringColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string OffsetX {
                get {
                    try {
                        return ((string)(this[this.tableBarcode.OffsetXColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OffsetX\' in table \'Barcode\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableBarcode.OffsetXColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string OffsetY {
                get {
                    try {
                        return ((string)(this[this.tableBarcode.OffsetYColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OffsetY\' in table \'Barcode\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableBarcode.OffsetYColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Width {
                get {
                    try {
                        return ((string)(this[this.tableBarcode.WidthColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Width\' in table \'Barcode\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableBarcode.WidthColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Height {
                get {
                    try {
                        return ((string)(this[this.tableBarcode.HeightColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Height\' in table \'Barcode\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableBarcode.HeightColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Flip {
                get {
                    try {
                        return ((string)(this[this.tableBarcode.FlipColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Flip\' in table \'Barcode\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableBarcode.FlipColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Layout_Id {
                get {
                    try {
                        return ((int)(this[this.tableBarcode.Layout_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Layout_Id\' in table \'Barcode\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableBarcode.Layout_IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public LayoutRow LayoutRow {
                get {
                    return ((LayoutRow)(this.GetParentRow(this.Table.ParentRelations["Layout_Barcode"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Layout_Barcode"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTypeNull() {
                return this.IsNull(this.tableBarcode.TypeColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTypeNull() {
                this[this.tableBarcode.TypeColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsStringNull() {
                return this.IsNull(this.tableBarcode.StringColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetStringNull() {
                this[this.tableBarcode.StringColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOffsetXNull() {
                return this.IsNull(this.tableBarcode.OffsetXColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOffsetXNull() {
                this[this.tableBarcode.OffsetXColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsOffsetYNull() {
                return this.IsNull(this.tableBarcode.OffsetYColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetOffsetYNull() {
                this[this.tableBarcode.OffsetYColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsWidthNull() {
                return this.IsNull(this.tableBarcode.WidthColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetWidthNull() {
                this[this.tableBarcode.WidthColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsHeightNull() {
                return this.IsNull(this.tableBarcode.HeightColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetHeightNull() {
                this[this.tableBarcode.HeightColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFlipNull() {
                return this.IsNull(this.tableBarcode.FlipColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFlipNull() {
                this[this.tableBarcode.FlipColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsLayout_IdNull() {
                return this.IsNull(this.tableBarcode.Layout_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetLayout_IdNull() {
                this[this.tableBarcode.Layout_IdColumn] = global::System.Convert.DBNull;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class GridRow : global::System.Data.DataRow {
            
            private GridDataTable tableGrid;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal GridRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableGrid = ((GridDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string CellHeight {
                get {
                    try {
                        return ((string)(this[this.tableGrid.CellHeightColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CellHeight\' in table \'Grid\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableGrid.CellHeightColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string CellWidth {
                get {
                    try {
                        return ((string)(this[this.tableGrid.CellWidthColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CellWidth\' in table \'Grid\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableGrid.CellWidthColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string MarginTop {
                get {
                    try {
                        return ((string)(this[this.tableGrid.MarginTopColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MarginTop\' in table \'Grid\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableGrid.MarginTopColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string MarginLeft {
                get {
                    try {
                        return ((string)(this[this.tableGrid.MarginLeftColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MarginLeft\' in table \'Grid\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableGrid.MarginLeftColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string MarginRight {
                get {
                    try {
                        return ((string)(this[this.tableGrid.MarginRightColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MarginRight\' in table \'Grid\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableGrid.MarginRightColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string MarginBottom {
                get {
                    try {
                        return ((string)(this[this.tableGrid.MarginBottomColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MarginBottom\' in table \'Grid\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableGrid.MarginBottomColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Grid_Id {
                get {
                    return ((int)(this[this.tableGrid.Grid_IdColumn]));
                }
                set {
                    this[this.tableGrid.Grid_IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int Page_Id {
                get {
                    try {
                        return ((int)(this[this.tableGrid.Page_IdColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Page_Id\' in table \'Grid\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableGrid.Page_IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public PageRow PageRow {
                get {
                    return ((PageRow)(this.GetParentRow(this.Table.ParentRelations["Page_Grid"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Page_Grid"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCellHeightNull() {
                return this.IsNull(this.tableGrid.CellHeightColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCellHeightNull() {
                this[this.tableGrid.CellHeightColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCellWidthNull() {
                return this.IsNull(this.tableGrid.CellWidthColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCellWidthNull() {
                this[this.tableGrid.CellWidthColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMarginTopNull() {
                return this.IsNull(this.tableGrid.MarginTopColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMarginTopNull() {
                this[this.tableGrid.MarginTopColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMarginLeftNull() {
                return this.IsNull(this.tableGrid.MarginLeftColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMarginLeftNull() {
                this[this.tableGrid.MarginLeftColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMarginRightNull() {
                return this.IsNull(this.tableGrid.MarginRightColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMarginRightNull() {
                this[this.tableGrid.MarginRightColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMarginBottomNull() {
                return this.IsNull(this.tableGrid.MarginBottomColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMarginBottomNull() {
                this[this.tableGrid.MarginBottomColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsPage_IdNull() {
                return this.IsNull(this.tableGrid.Page_IdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetPage_IdNull() {
                this[this.tableGrid.Page_IdColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public CellContentRow[] GetCellContentRows() {
                if ((this.Table.ChildRelations["Grid_CellContent"] == null)) {
                    return new CellContentRow[0];
                }
                else {
                    return ((CellContentRow[])(this.GetChildRows(this.Table.ChildRelations["Grid_CellContent"])));
                }
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class CellContentRow : global::System.Data.DataRow {
            
            private CellContentDataTable tableCellContent;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CellContentRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableCellContent = ((CellContentDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string ImageFile {
                get {
                    try {
                        return ((string)(this[this.tableCellContent.ImageFileColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ImageFile\' in table \'CellContent\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCellContent.ImageFileColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string CutFile {
                get {
                    try {
                        return ((string)(this[this.tableCellContent.CutFileColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CutFile\' in table \'CellContent\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCellContent.CutFileColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string RegMark {
                get {
                    try {
                        return ((string)(this[this.tableCellContent.RegMarkColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'RegMark\' in table \'CellContent\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCellContent.RegMarkColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Note1 {
                get {
                    try {
                        return ((string)(this[this.tableCellContent.Note1Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Note1\' in table \'CellContent\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCellContent.Note1Column] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Note2 {
                get {
                    try {
                        return ((string)(this[this.tableCellContent.Note2Column]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Note2\' in table \'CellContent\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCellContent.Note2Column] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Barcode {
                get {
                    try {
                        return ((string)(this[this.tableCellContent.BarcodeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Barcode\' in table \'CellContent\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableCellContent.BarcodeColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int CellContent_Id {
                get {
                    return ((int)(this[this.tableCellContent.CellContent_IdColumn]));
                }
                set {
                    this[this.tableCellContent.CellContent_IdColumn] = value;
                }
            }
        }
    }
}

#pragma warning restore 1591
