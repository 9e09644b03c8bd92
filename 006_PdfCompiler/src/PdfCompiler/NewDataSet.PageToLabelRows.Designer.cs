using System;
using System.Data;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace PdfCompiler {
public partial class NewDataSet : DataSet {
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class PageRow : DataRow {
            
            [DebuggerNonUserCode()]
            public string Height {
                get {
                    try {
                        return ((string)(this[this.tablePage.HeightColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Height\' in table \'Page\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePage.HeightColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Width {
                get {
                    try {
                        return ((string)(this[this.tablePage.WidthColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Width\' in table \'Page\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePage.WidthColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string OutputFile {
                get {
                    try {
                        return ((string)(this[this.tablePage.OutputFileColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'OutputFile\' in table \'Page\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePage.OutputFileColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string RegMarks {
                get {
                    try {
                        return ((string)(this[this.tablePage.RegMarksColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'RegMarks\' in table \'Page\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablePage.RegMarksColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public int Page_Id {
                get {
                    return ((int)(this[this.tablePage.Page_IdColumn]));
                }
                set {
                    this[this.tablePage.Page_IdColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public bool IsHeightNull() {
                return this.IsNull(this.tablePage.HeightColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetHeightNull() {
                this[this.tablePage.HeightColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsWidthNull() {
                return this.IsNull(this.tablePage.WidthColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetWidthNull() {
                this[this.tablePage.WidthColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsOutputFileNull() {
                return this.IsNull(this.tablePage.OutputFileColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetOutputFileNull() {
                this[this.tablePage.OutputFileColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsRegMarksNull() {
                return this.IsNull(this.tablePage.RegMarksColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetRegMarksNull() {
                this[this.tablePage.RegMarksColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public SubStrateRow[] GetSubStrateRows() {
                if ((this.Table.ChildRelations["Page_SubStrate"] == null)) {
                    return new SubStrateRow[0];
                }
                else {
                    return ((SubStrateRow[])(base.GetChildRows(this.Table.ChildRelations["Page_SubStrate"])));
                }
            }
            
            [DebuggerNonUserCode()]
            public LayoutRow[] GetLayoutRows() {
                if ((this.Table.ChildRelations["Page_Layout"] == null)) {
                    return new LayoutRow[0];
                }
                else {
                    return ((LayoutRow[])(base.GetChildRows(this.Table.ChildRelations["Page_Layout"])));
                }
            }
            
            [DebuggerNonUserCode()]
            public GridRow[] GetGridRows() {
                if ((this.Table.ChildRelations["Page_Grid"] == null)) {
                    return new GridRow[0];
                }
                else {
                    return ((GridRow[])(base.GetChildRows(this.Table.ChildRelations["Page_Grid"])));
                }
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class SubStrateRow : DataRow {
            private SubStrateDataTable tableSubStrate;
            
            [DebuggerNonUserCode()]
            internal SubStrateRow(DataRowBuilder rb) : 
                    base(rb) {
                this.tableSubStrate = ((SubStrateDataTable)(this.Table));
            }
            
            [DebuggerNonUserCode()]
            public string Red {
                get {
                    try {
                        return ((string)(this[this.tableSubStrate.RedColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Red\' in table \'SubStrate\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableSubStrate.RedColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Green {
                get {
                    try {
                        return ((string)(this[this.tableSubStrate.GreenColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Green\' in table \'SubStrate\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableSubStrate.GreenColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Blue {
                get {
                    try {
                        return ((string)(this[this.tableSubStrate.BlueColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Blue\' in table \'SubStrate\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableSubStrate.BlueColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public int Page_Id {
                get {
                    try {
                        return ((int)(this[this.tableSubStrate.Page_IdColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Page_Id\' in table \'SubStrate\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableSubStrate.Page_IdColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public PageRow PageRow {
                get {
                    return ((PageRow)(this.GetParentRow(this.Table.ParentRelations["Page_SubStrate"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Page_SubStrate"]);
                }
            }
            
            [DebuggerNonUserCode()]
            public bool IsRedNull() {
                return this.IsNull(this.tableSubStrate.RedColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetRedNull() {
                this[this.tableSubStrate.RedColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsGreenNull() {
                return this.IsNull(this.tableSubStrate.GreenColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetGreenNull() {
                this[this.tableSubStrate.GreenColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsBlueNull() {
                return this.IsNull(this.tableSubStrate.BlueColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetBlueNull() {
                this[this.tableSubStrate.BlueColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsPage_IdNull() {
                return this.IsNull(this.tableSubStrate.Page_IdColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetPage_IdNull() {
                this[this.tableSubStrate.Page_IdColumn] = System.Convert.DBNull;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class LayoutRow : DataRow {
            private LayoutDataTable tableLayout;
            
            [DebuggerNonUserCode()]
            internal LayoutRow(DataRowBuilder rb) : 
                    base(rb) {
                this.tableLayout = ((LayoutDataTable)(this.Table));
            }
            
            [DebuggerNonUserCode()]
            public string SingleFile {
                get {
                    try {
                        return ((string)(this[this.tableLayout.SingleFileColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'SingleFile\' in table \'Layout\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableLayout.SingleFileColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string MultiPage {
                get {
                    try {
                        return ((string)(this[this.tableLayout.MultiPageColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'MultiPage\' in table \'Layout\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableLayout.MultiPageColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string TotalPages {
                get {
                    try {
                        return ((string)(this[this.tableLayout.TotalPagesColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'TotalPages\' in table \'Layout\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableLayout.TotalPagesColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public int Layout_Id {
                get {
                    return ((int)(this[this.tableLayout.Layout_IdColumn]));
                }
                set {
                    this[this.tableLayout.Layout_IdColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public int Page_Id {
                get {
                    try {
                        return ((int)(this[this.tableLayout.Page_IdColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Page_Id\' in table \'Layout\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableLayout.Page_IdColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public PageRow PageRow {
                get {
                    return ((PageRow)(this.GetParentRow(this.Table.ParentRelations["Page_Layout"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Page_Layout"]);
                }
            }
            
            [DebuggerNonUserCode()]
            public bool IsSingleFileNull() {
                return this.IsNull(this.tableLayout.SingleFileColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetSingleFileNull() {
                this[this.tableLayout.SingleFileColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsMultiPageNull() {
                return this.IsNull(this.tableLayout.MultiPageColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetMultiPageNull() {
                this[this.tableLayout.MultiPageColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsTotalPagesNull() {
                return this.IsNull(this.tableLayout.TotalPagesColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetTotalPagesNull() {
                this[this.tableLayout.TotalPagesColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsPage_IdNull() {
                return this.IsNull(this.tableLayout.Page_IdColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetPage_IdNull() {
                this[this.tableLayout.Page_IdColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public ObjectRow[] GetObjectRows() {
                if ((this.Table.ChildRelations["Layout_Object"] == null)) {
                    return new ObjectRow[0];
                }
                else {
                    return ((ObjectRow[])(base.GetChildRows(this.Table.ChildRelations["Layout_Object"])));
                }
            }
            
            [DebuggerNonUserCode()]
            public labelRow[] GetlabelRows() {
                if ((this.Table.ChildRelations["Layout_label"] == null)) {
                    return new labelRow[0];
                }
                else {
                    return ((labelRow[])(base.GetChildRows(this.Table.ChildRelations["Layout_label"])));
                }
            }
            
            [DebuggerNonUserCode()]
            public MarkRow[] GetMarkRows() {
                if ((this.Table.ChildRelations["Layout_Mark"] == null)) {
                    return new MarkRow[0];
                }
                else {
                    return ((MarkRow[])(base.GetChildRows(this.Table.ChildRelations["Layout_Mark"])));
                }
            }
            
            [DebuggerNonUserCode()]
            public BarcodeRow[] GetBarcodeRows() {
                if ((this.Table.ChildRelations["Layout_Barcode"] == null)) {
                    return new BarcodeRow[0];
                }
                else {
                    return ((BarcodeRow[])(base.GetChildRows(this.Table.ChildRelations["Layout_Barcode"])));
                }
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ObjectRow : DataRow {
            private ObjectDataTable tableObject;
            
            [DebuggerNonUserCode()]
            internal ObjectRow(DataRowBuilder rb) : 
                    base(rb) {
                this.tableObject = ((ObjectDataTable)(this.Table));
            }
            
            [DebuggerNonUserCode()]
            public string File {
                get {
                    try {
                        return ((string)(this[this.tableObject.FileColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'File\' in table \'Object\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableObject.FileColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Height {
                get {
                    try {
                        return ((string)(this[this.tableObject.HeightColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Height\' in table \'Object\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableObject.HeightColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Width {
                get {
                    try {
                        return ((string)(this[this.tableObject.WidthColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Width\' in table \'Object\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableObject.WidthColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Rotate {
                get {
                    try {
                        return ((string)(this[this.tableObject.RotateColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Rotate\' in table \'Object\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableObject.RotateColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string OffsetX {
                get {
                    try {
                        return ((string)(this[this.tableObject.OffsetXColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'OffsetX\' in table \'Object\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableObject.OffsetXColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string OffsetY {
                get {
                    try {
                        return ((string)(this[this.tableObject.OffsetYColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'OffsetY\' in table \'Object\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableObject.OffsetYColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Invert {
                get {
                    try {
                        return ((string)(this[this.tableObject.InvertColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Invert\' in table \'Object\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableObject.InvertColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Page {
                get {
                    try {
                        return ((string)(this[this.tableObject.PageColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Page\' in table \'Object\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableObject.PageColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Layer {
                get {
                    try {
                        return ((string)(this[this.tableObject.LayerColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Layer\' in table \'Object\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableObject.LayerColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string ReverseImage {
                get {
                    try {
                        return ((string)(this[this.tableObject.ReverseImageColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'ReverseImage\' in table \'Object\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableObject.ReverseImageColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public int Object_Id {
                get {
                    return ((int)(this[this.tableObject.Object_IdColumn]));
                }
                set {
                    this[this.tableObject.Object_IdColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public int Layout_Id {
                get {
                    try {
                        return ((int)(this[this.tableObject.Layout_IdColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Layout_Id\' in table \'Object\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableObject.Layout_IdColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public LayoutRow LayoutRow {
                get {
                    return ((LayoutRow)(this.GetParentRow(this.Table.ParentRelations["Layout_Object"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Layout_Object"]);
                }
            }
            
            [DebuggerNonUserCode()]
            public bool IsFileNull() {
                return this.IsNull(this.tableObject.FileColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetFileNull() {
                this[this.tableObject.FileColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsHeightNull() {
                return this.IsNull(this.tableObject.HeightColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetHeightNull() {
                this[this.tableObject.HeightColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsWidthNull() {
                return this.IsNull(this.tableObject.WidthColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetWidthNull() {
                this[this.tableObject.WidthColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsRotateNull() {
                return this.IsNull(this.tableObject.RotateColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetRotateNull() {
                this[this.tableObject.RotateColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsOffsetXNull() {
                return this.IsNull(this.tableObject.OffsetXColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetOffsetXNull() {
                this[this.tableObject.OffsetXColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsOffsetYNull() {
                return this.IsNull(this.tableObject.OffsetYColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetOffsetYNull() {
                this[this.tableObject.OffsetYColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsInvertNull() {
                return this.IsNull(this.tableObject.InvertColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetInvertNull() {
                this[this.tableObject.InvertColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsPageNull() {
                return this.IsNull(this.tableObject.PageColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetPageNull() {
                this[this.tableObject.PageColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsLayerNull() {
                return this.IsNull(this.tableObject.LayerColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetLayerNull() {
                this[this.tableObject.LayerColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsReverseImageNull() {
                return this.IsNull(this.tableObject.ReverseImageColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetReverseImageNull() {
                this[this.tableObject.ReverseImageColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsLayout_IdNull() {
                return this.IsNull(this.tableObject.Layout_IdColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetLayout_IdNull() {
                this[this.tableObject.Layout_IdColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public ClippingRow[] GetClippingRows() {
                if ((this.Table.ChildRelations["Object_Clipping"] == null)) {
                    return new ClippingRow[0];
                }
                else {
                    return ((ClippingRow[])(base.GetChildRows(this.Table.ChildRelations["Object_Clipping"])));
                }
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public class ClippingRow : DataRow {
            private ClippingDataTable tableClipping;
            
            [DebuggerNonUserCode()]
            internal ClippingRow(DataRowBuilder rb) : 
                    base(rb) {
                this.tableClipping = ((ClippingDataTable)(this.Table));
            }
            
            [DebuggerNonUserCode()]
            public string OriginX {
                get {
                    try {
                        return ((string)(this[this.tableClipping.OriginXColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'OriginX\' in table \'Clipping\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableClipping.OriginXColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string OriginY {
                get {
                    try {
                        return ((string)(this[this.tableClipping.OriginYColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'OriginY\' in table \'Clipping\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableClipping.OriginYColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Height {
                get {
                    try {
                        return ((string)(this[this.tableClipping.HeightColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Height\' in table \'Clipping\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableClipping.HeightColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Width {
                get {
                    try {
                        return ((string)(this[this.tableClipping.WidthColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Width\' in table \'Clipping\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableClipping.WidthColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public int Object_Id {
                get {
                    try {
                        return ((int)(this[this.tableClipping.Object_IdColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Object_Id\' in table \'Clipping\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tableClipping.Object_IdColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public ObjectRow ObjectRow {
                get {
                    return ((ObjectRow)(this.GetParentRow(this.Table.ParentRelations["Object_Clipping"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Object_Clipping"]);
                }
            }
            
            [DebuggerNonUserCode()]
            public bool IsOriginXNull() {
                return this.IsNull(this.tableClipping.OriginXColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetOriginXNull() {
                this[this.tableClipping.OriginXColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsOriginYNull() {
                return this.IsNull(this.tableClipping.OriginYColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetOriginYNull() {
                this[this.tableClipping.OriginYColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsHeightNull() {
                return this.IsNull(this.tableClipping.HeightColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetHeightNull() {
                this[this.tableClipping.HeightColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsWidthNull() {
                return this.IsNull(this.tableClipping.WidthColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetWidthNull() {
                this[this.tableClipping.WidthColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public bool IsObject_IdNull() {
                return this.IsNull(this.tableClipping.Object_IdColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetObject_IdNull() {
                this[this.tableClipping.Object_IdColumn] = System.Convert.DBNull;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class labelRow : DataRow {
            private labelDataTable tablelabel;
            
            [DebuggerNonUserCode()]
            internal labelRow(DataRowBuilder rb) : 
                    base(rb) {
                this.tablelabel = ((labelDataTable)(this.Table));
            }
            
            [DebuggerNonUserCode()]
            public string Text {
                get {
                    try {
                        return ((string)(this[this.tablelabel.TextColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Text\' in table \'label\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablelabel.TextColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string TextHeight {
                get {
                    try {
                        return ((string)(this[this.tablelabel.TextHeightColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'TextHeight\' in table \'label\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablelabel.TextHeightColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string OffsetX {
                get {
                    try {
                        return ((string)(this[this.tablelabel.OffsetXColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'OffsetX\' in table \'label\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablelabel.OffsetXColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string OffsetY {
                get {
                    try {
                        return ((string)(this[this.tablelabel.OffsetYColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'OffsetY\' in table \'label\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablelabel.OffsetYColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Font {
                get {
                    try {
                        return ((string)(this[this.tablelabel.FontColumn]));
                    } catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'Font\' in table \'label\' is DBNull.", e);
                    }
                }
                set {
                    this[this.tablelabel.FontColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public int label_Id {
                get {
                    return ((int)(this[this.tablelabel.label_IdColumn]));
                }
                set {
                    this[this.tablelabel.label_IdColumn] = value;
                }
            }
        }
    }
}
#pragma warning restore 1591
