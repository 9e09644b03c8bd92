/*
 * Holds one colour's cutting settings as bindable properties: outline or inline generation,
 * start-point adjustment, peel tab, welding, path smoothing and the process string. Every setter
 * raises PropertyChanged. The Outline and AdjustStartPoint setters also notify the optional
 * ColorAction parent so that its dependent options refresh. Copies come from the copy constructor,
 * which writes fields directly, or from Clone, which goes through the setters. Equality compares
 * setting values. The two collections at the end supply combo-box entries for the action and
 * outline enums.
 */
using System;
using System.ComponentModel;

using EvdeVik.Utilities;
using System.Collections.ObjectModel;
using EvdeVik.Utilities.Serialization;


namespace EvdeVik.Cutting
{
    /// <summary>
    /// Property names passed to OnPropertyChanged are string literals, so a renamed property must
    /// have its literal renamed as well, or bindings stop updating.
    /// </summary>
    public class ActionBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Optional owner. It is used only to forward change notifications, so it may stay null
        /// except in the process-string constructor.
        /// </summary>
        [SerializeMember(false)]
        private ColorAction _Parent = null;

        #region DataDriven
        private bool _Outline = false;
        private bool _OutlineUsesDifferentColor = false;
        private ColorAction _OutlineColor;
        private double _OutlineOffset = 0.0;
        private bool _OutlineKeepExistingObject = false;
        private bool _AdjustStartPoint = false;
        private bool _ApplyPeelTab = false;
        private AdjustStartPointEnum.Types _AdjustStartPointType;
        private bool _BasicWeld = true;
        private bool _SmoothCutPaths = false;
        private double _SmoothAmount = 0.0;

        #endregion

        public ActionBase()
        {
        }

        /// <summary>
        /// Leaves every setting at its field default, for example BasicWeld on and OutlineType
        /// OUTLINE.
        /// </summary>
        public ActionBase(ColorAction parent)
        {
            _Parent = parent;
         }

        public ColorAction Parent
        {
            // Write-only. This lets an instance made with the parameterless constructor, such as a
            // Clone result, be attached to an owner afterwards.
            set { _Parent = value; }
        }

        /// <summary>
        /// The parent must be non-null, because it is dereferenced to set Enabled. Only the process
        /// string is taken from the arguments.
        /// </summary>
        public ActionBase(ColorAction parent, string processOrFoil, bool isprocess)
        {

            _Parent = parent;

            _Process = processOrFoil;
            _Parent.Enabled = true;
        }

        /// <summary>
        /// Fields are assigned directly, so no change events fire and the Outline setter's
        /// OutlineType swap does not run. The OutlineColor reference is shared with the source, not
        /// wrapped as the setter would do.
        /// </summary>
        public ActionBase(ColorAction parent, ActionBase action)
        {
            _Parent = parent;

            _AdjustStartPoint = action.AdjustStartPoint;
            _AdjustStartPointType = action.AdjustStartPointType;
            _ApplyPeelTab = action.ApplyPeelTab;
            _BasicWeld = action.BasicWeld;
            _Outline = action.Outline;
            _OutlineColor = action.OutlineColor;
            _OutlineOffset = action.OutlineOffset;
            _OutlineType = action.OutlineType;
            _OutlineKeepExistingObject = action.OutlineKeepExistingObject;
            _OutlineUsesDifferentColor = action.OutlineUsesDifferentColor;
            _OutlineColor = action.OutlineColor;

            _Process = action.Process;

            _SmoothCutPaths = action.SmoothCutPaths;
            _SmoothAmount = action.SmoothAmount;
        }

        public ActionBase Clone
        {
            // Initializers run in the order written. Outline's setter may set OutlineType to OFF,
            // but OutlineType is assigned after it, so the source's type is what remains.
            get { return new ActionBase() 
            { 
                AdjustStartPoint = this.AdjustStartPoint,
                AdjustStartPointType = this.AdjustStartPointType,
                ApplyPeelTab = this.ApplyPeelTab,
                BasicWeld = this.BasicWeld,
                Outline = this.Outline,
                OutlineColor = this.OutlineColor,
                OutlineOffset = this.OutlineOffset,
                OutlineType = this.OutlineType,
                Process = this.Process,
                SmoothCutPaths = this.SmoothCutPaths, 
                SmoothAmount = this.SmoothAmount
            }; }
        }
        private string _Process = "";
        #region INotifyPropertyChange
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public so that code outside the class can raise change notifications for these
        /// properties.
        /// </summary>
        public void OnPropertyChanged(String propName)
        {

            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        #endregion 

        #region ActionProperties
        public string Process
        {
            get { return _Process; }
            set { _Process = value; OnPropertyChanged("Process"); }
        }

        /// <summary>
        /// Turning the flag off remembers the current OutlineType and shows OFF; turning it on
        /// restores the remembered type. Example: with INLINE set, false leaves OFF with INLINE
        /// remembered, and true brings back INLINE.
        /// </summary>
        public bool Outline  // OUTLINE/INLINE Enable
        {
            get { return _Outline; }
            set
            {
                _Outline = value;
                OnPropertyChanged("Outline");

                if (!value)
                {
                    temp_outlineType = OutlineType;
                    OutlineType = OutlineEnum.Types.OFF;
                }
                else
                {
                    OutlineType = temp_outlineType;
                }

                if (_Parent != null)
                {
                    // Tells the owner that its ShowTransformOptions value may have changed along
                    // with this flag.
                    _Parent.OnPropertyChanged("ShowTransformOptions");
                }
            }
        }

        public bool OutlineUsesDifferentColor
        {
            get { return _OutlineUsesDifferentColor; }
            set { _OutlineUsesDifferentColor = value; OnPropertyChanged("OutlineUsesDifferentColor"); }
        }

        public ColorAction OutlineColor
        {
            get { return _OutlineColor; }
            // A non-null value is stored as a new ColorAction built from it, not as the caller's
            // instance, so later changes to the caller's object are not seen here.
            set 
            {
                if (value == null)
                { 
                    _OutlineColor = null;
                }
                else
                {
                   _OutlineColor  = new ColorAction(value);
                }
                OnPropertyChanged("OutlineColor"); 
            }

        }

        public double OutlineOffset
        {
            get { return _OutlineOffset; }
            set { _OutlineOffset = value; OnPropertyChanged("OutlineOffset"); }
        }

        public OutlineEnum.Types OutlineType
        {
            get { return _OutlineType; }
            set { _OutlineType = value; OnPropertyChanged("OutlineType"); }
        }

        private OutlineEnum.Types _OutlineType = OutlineEnum.Types.OUTLINE;
        /// <summary>
        /// Holds the OutlineType to restore when Outline is switched back on. It starts as OUTLINE.
        /// </summary>
        private OutlineEnum.Types temp_outlineType = OutlineEnum.Types.OUTLINE;

        public bool OutlineKeepExistingObject
        {
            get { return _OutlineKeepExistingObject; }
            set { _OutlineKeepExistingObject = value; OnPropertyChanged("OutlineKeepExistingObject"); }
        }

        /// <summary>
        /// Inverse view of OutlineKeepExistingObject, backed by the same field. It raises the
        /// change event under the OutlineKeepExistingObject name only.
        /// </summary>
        public bool OutlineReplaceThisCutProcess
        {
            get { return !_OutlineKeepExistingObject; }
            set { _OutlineKeepExistingObject = !value; OnPropertyChanged("OutlineKeepExistingObject"); }
        }

        public bool AdjustStartPoint
        {
            get { return _AdjustStartPoint; }
            // Also prompts the owner to re-evaluate EnableAdjustStartPointOptions.
            set { _AdjustStartPoint = value; OnPropertyChanged("AdjustStartPoint"); if (_Parent != null) _Parent.OnPropertyChanged("EnableAdjustStartPointOptions"); }
        }

        public bool BasicWeld
        {
            get { return _BasicWeld; }
            set { _BasicWeld = value; OnPropertyChanged("BasicWeld"); }
        }

        public bool ApplyPeelTab
        {
            get { return _ApplyPeelTab; }
            set { _ApplyPeelTab = value; OnPropertyChanged("ApplyPeelTab"); }
        }

        public bool SmoothCutPaths
        {
            get { return _SmoothCutPaths; }
            set { _SmoothCutPaths = value; OnPropertyChanged("SmoothCutPaths"); }
        }

        public double SmoothAmount
        {
            get { return _SmoothAmount; }
            set { _SmoothAmount = value; OnPropertyChanged("SmoothAmount"); }
        }

        public AdjustStartPointEnum.Types AdjustStartPointType
        {
            get { return _AdjustStartPointType; }
            set { _AdjustStartPointType = value; OnPropertyChanged("AdjustStartPointType"); }
        }
        #endregion




        #region Equality Members

        /// <summary>
        /// Any other ActionBase goes to the member-wise overload. Anything else, including null,
        /// falls to Object.Equals and yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ActionBase)
            {
                return this.Equals(obj as ActionBase);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Outline colours match when both are null, or when both are non-null and
        /// ColorAction.Equals agrees. One null and one set does not match. The doubles go through
        /// ColorHelper's tolerance check, and everything else is compared exactly.
        /// </summary>
        protected bool Equals(ActionBase That)
        {
            bool isSettingsSame;
            bool isProcessSame;

            bool OutlineColorEquals_ = false;
            if (this.OutlineColor == null && That.OutlineColor == null)
            {
                OutlineColorEquals_ = true;
            }

            if (!OutlineColorEquals_)
            {
                if (this.OutlineColor != null && That.OutlineColor != null)
                {
                    OutlineColorEquals_ = this.OutlineColor.Equals(That.OutlineColor);
                }
            }

            isSettingsSame = this.AdjustStartPoint.Equals(That.AdjustStartPoint) &&
                this.AdjustStartPointType.Equals(That.AdjustStartPointType) &&
                this.ApplyPeelTab.Equals(That.ApplyPeelTab) &&
                this.BasicWeld.Equals(That.BasicWeld) &&
                this.Outline.Equals(That.Outline) &&
                ColorHelper.AreDoublesEqual(this.OutlineOffset, That.OutlineOffset) &&
                this.OutlineType.Equals(That.OutlineType);

            isProcessSame = this.Process.Equals(That.Process);
            // Process and the smoothing values are checked only when the settings and outline
            // colour already match.
            return  (isSettingsSame && OutlineColorEquals_) ?
                (isProcessSame && this.SmoothCutPaths.Equals(That.SmoothCutPaths) && ColorHelper.AreDoublesEqual(this.SmoothAmount, That.SmoothAmount)) : false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
    /// <summary>
    /// Offers only CUT_PATH and UNSPECIFIED, in that order, as display items. FOIL_COLOR has no
    /// entry.
    /// </summary>
    public class ActionEnum : ObservableCollection<GComboDataItem<ActionEnum.Types>>
    {
        public enum Types { UNSPECIFIED = 0, CUT_PATH = 1, FOIL_COLOR = 2 }

        public ActionEnum()
        {
            this.Add(new GComboDataItem<ActionEnum.Types>("Cut Path", ActionEnum.Types.CUT_PATH ));
            this.Add(new GComboDataItem<ActionEnum.Types>("Unspecified", ActionEnum.Types.UNSPECIFIED));
        }
    }
    /// <summary>
    /// Lists OUTLINE and INLINE with translated labels. OFF is not offered, because it is reached
    /// through the Outline flag instead.
    /// </summary>
    public class OutlineEnum : ObservableCollection<GComboDataItem<OutlineEnum.Types>>
    {
        public enum Types { OFF = 0, OUTLINE = 1, INLINE = 2 }

        public OutlineEnum()
        {
            this.Add(new GComboDataItem<OutlineEnum.Types>(Translator.Translate(Properties.Resources.outline), OutlineEnum.Types.OUTLINE));
            this.Add(new GComboDataItem<OutlineEnum.Types>(Translator.Translate(Properties.Resources.inline), OutlineEnum.Types.INLINE));
        }
    }
}
