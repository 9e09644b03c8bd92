/*
 * Holds the settings model for a cutter: CutterBase groups one instance each of colour actions,
 * sorting, registration, six weed or score border settings, resolution, process globals and
 * template cut. Clone copies another cutter member by member through the copy constructors, and
 * Serialize either fills this cutter from an XML string or writes it out to one. After loading,
 * the key colours are padded to four channels. Every settings class here has a copy constructor,
 * and all except SortingBase define value equality through == so two settings sets can be compared
 * field by field. IsAxisSwapped requires CutterName to be set first.
 */
using System;
using System.Windows;
using EvdeVik.Properties;
using System.IO;
using EvdeVik.Utilities.Serialization;
using System.Net.Sockets;
using EvdeVik.Utilities;
using EvdeVik.Cutting;
using Cutting;

namespace EvdeVik.Cutting
{
    /// <summary>
    /// Every member starts as a new default instance, so a fresh CutterBase has no null members
    /// until a setter or Serialize replaces one.
    /// </summary>
    public class CutterBase
    {
        private string m_CutterName;
        public string CutterName
        {
            get {return m_CutterName;}
            set { m_CutterName = value; }
        }

        /// <summary>
        /// The six WeedBorderBase fields are separate instances of one type; Clone and Serialize
        /// handle each of them on its own.
        /// </summary>
        private ColorActionList m_ColorActions = new ColorActionList();
        private SortingBase m_Sorting = new SortingBase();
        private RegistrationBase m_Registration = new RegistrationBase();
        private WeedBorderBase m_WeedBorders = new WeedBorderBase();
        private WeedBorderBase m_PageWeedBorders = new WeedBorderBase();
        private WeedBorderBase m_PowerWeed = new WeedBorderBase();
        private WeedBorderBase m_VerticalScore = new WeedBorderBase();
        private WeedBorderBase m_HorizontalScore = new WeedBorderBase();
        private WeedBorderBase m_TileWeedLine = new WeedBorderBase();
        private ResolutionBase m_Resolution = new ResolutionBase();
        /// <summary>
        /// Qualified with global:: because inside namespace EvdeVik.Cutting an unqualified Cutting
        /// would resolve to EvdeVik.Cutting before the top-level Cutting namespace.
        /// </summary>
        private global::Cutting.ProcessDatabase.ProcessCondition m_Globals = new global::Cutting.ProcessDatabase.ProcessCondition();
        private TemplateCutBase m_Template = new TemplateCutBase();

        public ColorActionList ColorActions
        {
            get { return m_ColorActions; }
            set { m_ColorActions = value; }
        }

        public SortingBase Sorting
        {
            get { return m_Sorting; }
            set { m_Sorting = value; }
        }

        public RegistrationBase Registration
        {
            get { return m_Registration; }
            set { m_Registration = value; }
        }

        public WeedBorderBase WeedBorders
        {
            get { return m_WeedBorders; }
            set { m_WeedBorders = value; }
        }

        public WeedBorderBase PageWeedBorders
        {
            get { return m_PageWeedBorders; }
            set { m_PageWeedBorders = value; }
        }  

        public WeedBorderBase PowerWeed
        {
            get { return m_PowerWeed; }
            set { m_PowerWeed = value; }
        }

        public WeedBorderBase HorizontalScore
        {
            get { return m_HorizontalScore; }
            set { m_HorizontalScore = value; }
        }

        public WeedBorderBase TileWeedLine
        {
            get { return m_TileWeedLine; }
            set { m_TileWeedLine = value; }
        }

        public WeedBorderBase VerticalScore
        {
            get { return m_VerticalScore; }
            set { m_VerticalScore = value; }
        }

        public ResolutionBase Resolution
        {
            get { return m_Resolution; }
            set { m_Resolution = value; }
        }

        public global::Cutting.ProcessDatabase.ProcessCondition Globals
        {
            get { return m_Globals; }
            set { m_Globals = value; }
        }

        public TemplateCutBase Template
        {
            get { return m_Template; }
            set { m_Template = value; }
        }

        /// <summary>
        /// Throws when CutterName is null or empty; once any name is set it returns true, whatever
        /// the name is.
        /// </summary>
        public bool IsAxisSwapped 
        {
            get { 
                if (string.IsNullOrEmpty(CutterName))
                {
                    throw new Exception("Attempting to use cutter system without properly setting the cutter name {CutterBase:IsAxisSwapped}.");
                }
                return true;
            }
        }

        public CutterBase() {
        }

        /// <summary>
        /// Gives this cutter new member objects built through each type's copy constructor instead
        /// of taking over from's references. The copy constructors shown here read their argument
        /// right away, so a null from or a null member of from throws. CutterName is a string and
        /// is assigned as it is.
        /// </summary>
        public void Clone(CutterBase from)
        {
            CutterName = from.CutterName;
            m_ColorActions = new ColorActionList(from.ColorActions);
            m_Sorting = new SortingBase(from.Sorting);
            m_Registration = new RegistrationBase(from.Registration);
            m_WeedBorders = new WeedBorderBase(from.WeedBorders);
            m_PageWeedBorders = new WeedBorderBase(from.PageWeedBorders);
            m_PowerWeed = new WeedBorderBase(from.PowerWeed);
            m_HorizontalScore = new WeedBorderBase(from.HorizontalScore);
            m_TileWeedLine = new WeedBorderBase(from.TileWeedLine);
            m_VerticalScore = new WeedBorderBase(from.VerticalScore);
            m_Resolution = new ResolutionBase(from.Resolution);
            m_Globals = new global::Cutting.ProcessDatabase.ProcessCondition(from.Globals);
            m_Template = new TemplateCutBase(from.Template);
        }

        /// <summary>
        /// Serializes the Cutter based on a string and returns the cutter serialized in it
        /// <param name="xmlstring">Contains the XML string to load/save</param>
        /// <param name="loading">true if we want to load, false if we want to save to string</param>
        /// </summary>
        public void Serialize(ref string xmlstring, bool loading)
        {
            // loading true fills this cutter from xmlstring; false overwrites xmlstring with this
            // cutter's XML, which is why the string is passed by ref.
            Serializer<CutterBase> serializer = new Serializer<CutterBase>();

            if (loading) {              
                // Read XML from str and convert to our class
                StringReader reader = new StringReader(xmlstring);
                // Deserialize works on the whole text, so ReadToEnd simply hands back xmlstring.
                // The members below are taken over by reference from cutterIn, not copied;
                // CutterName is not among them and keeps its current value.
                CutterBase cutterIn = serializer.Deserialize(reader.ReadToEnd());
                // Write to our class
                ColorActions = cutterIn.ColorActions;
                Globals = cutterIn.Globals;
                Registration = cutterIn.Registration;
                Resolution = cutterIn.Resolution;
                Sorting = cutterIn.Sorting;

                WeedBorders = cutterIn.WeedBorders;
                PageWeedBorders = cutterIn.PageWeedBorders;
                PowerWeed = cutterIn.PowerWeed;
                VerticalScore = cutterIn.VerticalScore;
                HorizontalScore = cutterIn.HorizontalScore;
                TileWeedLine = cutterIn.TileWeedLine;
                Template = cutterIn.Template;

                // Pad the color channels up to four
                if (Registration.Color.Color.Channels.Count != 4)
                {
                    // Example: a stored colour with two channels gets two 0.0 entries appended and
                    // ends with four; a colour with more than four is left as is because the loop
                    // only ever adds. A null Color, inner Color or Channels after loading throws
                    // here.
                    while (Registration.Color.Color.Channels.Count < 4)
                        Registration.Color.Color.Channels.Add(0.0);
                }

                if (WeedBorders.Color.Color.Channels.Count != 4)
                {
                    while (WeedBorders.Color.Color.Channels.Count < 4)
                        WeedBorders.Color.Color.Channels.Add(0.0);
                }

                if (PageWeedBorders.Color.Color.Channels.Count != 4)
                {
                    while (PageWeedBorders.Color.Color.Channels.Count < 4)
                        PageWeedBorders.Color.Color.Channels.Add(0.0);
                }

                if (PowerWeed.Color.Color.Channels.Count != 4)
                {
                    while (PowerWeed.Color.Color.Channels.Count < 4)
                        PowerWeed.Color.Color.Channels.Add(0.0);
                }

                // WeedBorders, PageWeedBorders, PowerWeed and Template get the same padding as
                // Registration; VerticalScore, HorizontalScore and TileWeedLine keep whatever
                // channel count they were loaded with.
                if (Template.Color.Color.Channels.Count != 4)
                {
                    while (Template.Color.Color.Channels.Count < 4)
                        Template.Color.Color.Channels.Add(0.0);
                }
            }
            else {
                // Save operation, take ourself, serialize and return
                xmlstring = serializer.Serialize(this);
            }
        }
    }

    /// <summary>
    /// Holds an enable flag and one colour action for the template cut; the default colour is a
    /// four-channel ColorBase with 100.0 in the last channel and 0.0 in the others.
    /// </summary>
    public class TemplateCutBase
    {

        private bool m_bEnabled;
        public bool Enabled
        {
            get { return m_bEnabled; }
            set { m_bEnabled = value; }
        }
        public ColorAction Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
        /// <summary>
        /// Field initializers run before constructor bodies, so the copy constructor overwrites
        /// this default with a new ColorAction built from from.Color.
        /// </summary>
        private ColorAction m_Color = new ColorAction(new ColorBase(0.0, 0.0, 0.0, 100.0));

        public TemplateCutBase() { }

        /// <summary>
        /// Reads from directly, so from must not be null.
        /// </summary>
        public TemplateCutBase(TemplateCutBase from)
        {
            Enabled = from.Enabled;
            Color = new ColorAction(from.Color);
        }

        /// Override for object equality, uses == operator
        public static bool operator ==(TemplateCutBase objA, TemplateCutBase objB)
        {
            // Same reference, including both null, counts as equal; exactly one null counts as
            // unequal. After that only Enabled and the inner colours decide the result.
            if (ReferenceEquals(objA, objB))
            {
                return true;
            }
            else if (ReferenceEquals(objA, null) || ReferenceEquals(objB, null))
            {
                return false;
            }

            if (objA.Enabled != objB.Enabled) { return false; }
            // Equals(object, object) counts two null colours as equal and otherwise defers to the
            // colour's own Equals; the ?. keeps a null ColorAction from throwing.
            if (!Equals(objA.Color?.Color, objB.Color?.Color)) { return false; }
            
            return true;
        }


        public static bool operator !=(TemplateCutBase objA, TemplateCutBase objB)
        {
            return !(objA==objB);
        }

        public override bool Equals(object obj)
        {
            // The as-cast turns an object of another type, or null, into null, and because this is
            // never null the == operator then returns false.
            return (this == (obj as TemplateCutBase));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }

    /// <summary>
    /// Registration-mark settings. Name starts with a fixed default label and the colour with the
    /// same four-channel default as TemplateCutBase; every other field starts at false or 0 until
    /// set.
    /// </summary>
    public class RegistrationBase
    {
        private bool m_bEnabled;
        private string m_sName = "Mimaki Type 1";
        private double m_dStartLineOffset;
        private bool m_bCutFromEndofRoll;
        private bool m_bTwoSideCut;
        private double m_dEndLineOffset;
        private double m_dReservedSpaceLeft;
        private double m_dReservedSpaceRight;
        private double m_dReservedSpaceTop;
        private double m_dReservedSpaceBottom;
        private double m_dWhiteBorderWidth;
        private ColorAction m_Color = new ColorAction(new ColorBase(0.0, 0.0, 0.0, 100.0));
        private int m_nMode;
        private bool m_bFirstMarkDetect;
        private double m_dFirstMarkXOffset;
        private double m_dFirstMarkYOffset;

        public string Name
        {
            get { return m_sName; }
            set { m_sName = value; }
        }

        public bool Enabled
        {
            get { return m_bEnabled; }
            set { m_bEnabled = value; }
        }

        public double StartLineOffset
        {
            get { return m_dStartLineOffset; }
            set { m_dStartLineOffset = value; }
        }
        public bool CutFromEndofRoll
        {
            get { return m_bCutFromEndofRoll; }
            set { m_bCutFromEndofRoll = value; }
        }

        public bool TwoSideCut
        {
            get { return m_bTwoSideCut; }
            set { m_bTwoSideCut = value; }
        }

        public double EndLineOffset
        {
            get { return m_dEndLineOffset; }
            set { m_dEndLineOffset = value; }
        }

        public double ReserveLeftSpace
        {
            get { return m_dReservedSpaceLeft; }
            set { m_dReservedSpaceLeft = value; }
        }
        public double ReserveRightSpace
        {
            get { return m_dReservedSpaceRight; }
            set { m_dReservedSpaceRight = value; }
        }
        public double WhiteBorderWidth
        {
            get { return m_dWhiteBorderWidth; }
            set { m_dWhiteBorderWidth = value; }
        }
        public double ReserveTopSpace
        {
            get { return m_dReservedSpaceTop; }
            set { m_dReservedSpaceTop = value; }
        }
        public double ReserveBottomSpace
        {
            get { return m_dReservedSpaceBottom; }
            set { m_dReservedSpaceBottom = value; }
        }

        public ColorAction Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
        public int Mode {
            get { return m_nMode; }
            set { m_nMode = value; }
        }

        public bool FirstMarkDetect
        {
            get { return m_bFirstMarkDetect; }
            set { m_bFirstMarkDetect = value; }
        }
        public double FirstMarkXOffset
        {
            get { return m_dFirstMarkXOffset; }
            set { m_dFirstMarkXOffset = value; }
        }
        public double FirstMarkYOffset
        {
            get { return m_dFirstMarkYOffset; }
            set { m_dFirstMarkYOffset = value; }
        }

        public RegistrationBase() { }

        /// <summary>
        /// Copies every field and builds a new ColorAction for Color; the three first-mark values
        /// are read from the private fields, which hold the same data as their properties.
        /// </summary>
        public RegistrationBase(RegistrationBase from)
        {
            Name = from.Name;
            Enabled = from.Enabled;
            StartLineOffset = from.StartLineOffset;
            CutFromEndofRoll = from.CutFromEndofRoll;
            TwoSideCut = from.TwoSideCut;
            EndLineOffset = from.EndLineOffset;
            WhiteBorderWidth = from.WhiteBorderWidth;
            ReserveLeftSpace = from.ReserveLeftSpace;
            ReserveRightSpace = from.ReserveRightSpace;
            ReserveTopSpace = from.ReserveTopSpace;
            ReserveBottomSpace = from.ReserveBottomSpace;
            Color = new ColorAction(from.Color);
            Mode = from.Mode;
            m_bFirstMarkDetect = from.m_bFirstMarkDetect;
            m_dFirstMarkXOffset = from.m_dFirstMarkXOffset;
            m_dFirstMarkYOffset = from.m_dFirstMarkYOffset;
        }

        /// Override for object equality, uses == operator
        public static bool operator ==(RegistrationBase objA, RegistrationBase objB)
        {
            // Compares every field the copy constructor copies, so a fresh copy compares equal to
            // its source as long as the copied ColorAction keeps an equal inner colour. Doubles
            // are compared exactly with !=, so offsets that differ only by rounding, such as 0.1 +
            // 0.2 against 0.3, make the objects unequal.
            if (ReferenceEquals(objA, objB))
            {
                return true;
            }
            else if (ReferenceEquals(objA, null) || ReferenceEquals(objB, null))
            {
                return false;
            }

            if (objA.Enabled != objB.Enabled) { return false; }
            if (objA.Name != objB.Name) { return false; }
            if (!Equals(objA.Color?.Color, objB.Color?.Color)) { return false; }
            if (objA.StartLineOffset != objB.StartLineOffset) { return false; }
            if (objA.CutFromEndofRoll != objB.CutFromEndofRoll) { return false; }
            if (objA.TwoSideCut != objB.TwoSideCut) { return false; }
            if (objA.EndLineOffset != objB.EndLineOffset) { return false; }
            if (objA.ReserveLeftSpace != objB.ReserveLeftSpace) { return false; }
            if (objA.ReserveRightSpace != objB.ReserveRightSpace) { return false; }
            if (objA.ReserveTopSpace != objB.ReserveTopSpace) { return false; }
            if (objA.ReserveBottomSpace != objB.ReserveBottomSpace) { return false; }
            if (objA.WhiteBorderWidth != objB.WhiteBorderWidth) { return false; }
            if (objA.Mode != objB.Mode) { return false; }
            if (objA.FirstMarkDetect != objB.FirstMarkDetect) { return false; }
            if (objA.m_dFirstMarkXOffset != objB.m_dFirstMarkXOffset) return false;
            if (objA.m_dFirstMarkYOffset != objB.m_dFirstMarkYOffset) return false;

            return true;
        }

        // Override for object inequality
        public static bool operator !=(RegistrationBase objA, RegistrationBase objB)
        {
            return !(objA == objB);
        }

        public override bool Equals(object obj)
        {
            return (this == (obj as RegistrationBase));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }

    /// <summary>
    /// Settings for one weed border or score line: a general Offset and Radius, separate top,
    /// bottom, left and right offsets, a colour and three flags. Unlike the other classes, the
    /// default colour is whatever ColorAction's parameterless constructor creates.
    /// </summary>
    public class WeedBorderBase
    {
        private bool m_bEnabled;
        private double m_dOffset;
        private double m_dRadius;
        private double m_dTopOffset;
        private double m_dBottomOffset;
        private double m_dLeftOffset;
        private double m_dRightOffset;
        private bool m_bSepOffset;
        private ColorAction m_Color = new ColorAction();
        private bool m_InternalEnabled;
        private bool m_IncludeMarkupForPerJob;

        public bool Enabled
        {
            get { return m_bEnabled; }
            set { m_bEnabled = value; }
        }
        public double Offset
        {
            get { return m_dOffset; }
            set { m_dOffset = value; }
        }
        public double Radius
        {
            get { return m_dRadius; }
            set { m_dRadius = value; }
        }
        public double TopOffset
        {
            get { return m_dTopOffset; }
            set { m_dTopOffset = value; }
        }
        public double BottomOffset
        {
            get { return m_dBottomOffset; }
            set { m_dBottomOffset = value; }
        }
        public double LeftOffset
        {
            get { return m_dLeftOffset; }
            set { m_dLeftOffset = value; }
        }
        public double RightOffset
        {
            get { return m_dRightOffset; }
            set { m_dRightOffset = value; }
        }
        public bool SepOffset
        {
            get { return m_bSepOffset; }
            set { m_bSepOffset = value; }
        }
        public ColorAction Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
        public bool InternalEnabled
        {
            get { return m_InternalEnabled; }
            set { m_InternalEnabled = value; }
        }
        public bool IncludeMarkupForPerJob
        {
            get { return m_IncludeMarkupForPerJob; }
            set { m_IncludeMarkupForPerJob = value; }
        }

        public WeedBorderBase() { }

        /// <summary>
        /// Delegates to Copy, so constructing from another instance and refreshing an existing one
        /// in place follow the same steps; Copy keeps this object's identity, so references others
        /// hold to it see the new values.
        /// </summary>
        public WeedBorderBase(WeedBorderBase from)
        {
            Copy(from);
        }

        public void Copy(WeedBorderBase from)
        {
            Enabled = from.Enabled;
            Offset = from.Offset;
            Radius = from.Radius;
            TopOffset = from.TopOffset;
            BottomOffset = from.BottomOffset;
            LeftOffset = from.LeftOffset;
            RightOffset = from.RightOffset;
            SepOffset = from.SepOffset;
            // A new ColorAction is built so the two borders do not share one ColorAction object.
            Color = new ColorAction(from.Color);
            InternalEnabled = from.InternalEnabled;
            IncludeMarkupForPerJob = from.IncludeMarkupForPerJob;
        }

        /// <summary>
        /// Replaces Color with a new ColorAction built from the packed uint read as RGB; the
        /// previous ColorAction object is dropped, not changed.
        /// </summary>
        public void SetColor(uint color)
        {
            Color = new ColorAction(new ColorBase(color, ColorBase.ColorType.RGB));
        }

        /// Override for object equality, uses == operator
        public static bool operator ==(WeedBorderBase objA, WeedBorderBase objB)
        {
            // Same reference, including both null, counts as equal; exactly one null counts as
            // unequal.
            if (ReferenceEquals(objA, objB))
            {
                return true;
            }
            else if (ReferenceEquals(objA, null) || ReferenceEquals(objB, null))
            {
                return false;
            }

            // Compares the offsets, radius and the three flags exactly; Color takes no part, so
            // two borders that differ only in colour compare equal.
            if (objA.Offset         != objB.Offset)     { return false; }
            if (objA.Radius         != objB.Radius)     { return false; }
            if (objA.TopOffset      != objB.TopOffset)  { return false; }
            if (objA.BottomOffset   != objB.BottomOffset) { return false; }
            if (objA.LeftOffset     != objB.LeftOffset) { return false; }
            if (objA.RightOffset    != objB.RightOffset) { return false; }
            if (objA.SepOffset      != objB.SepOffset)  { return false; }
            if (objA.Enabled        != objB.Enabled)    { return false; }
            if (objA.InternalEnabled != objB.InternalEnabled) { return false; }
            if (objA.IncludeMarkupForPerJob != objB.IncludeMarkupForPerJob) { return false; }

            return true;
        }


        public static bool operator !=(WeedBorderBase objA, WeedBorderBase objB)
        {
            return !(objA == objB);
        }

        public override bool Equals(object obj)
        {
            // The as-cast makes any non-WeedBorderBase argument null, which the == operator above
            // turns into false.
            return (this == (obj as WeedBorderBase));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }

    public class SortingBase
    {
        /// <summary>
        /// The sort kinds are distinct bit values 1, 2 and 4, with 0 for none. They are static
        /// fields rather than constants, so they can be reassigned at run time and cannot serve as
        /// case labels.
        /// </summary>
        public static uint NONE = 0x00;
        public static uint HORIZONTAL = 0x01;
        public static uint VERTICAL = 0x02;
        public static uint NEAREST_NEIGHBOUR = 0x04;

        private bool m_bColorSort;
        private bool m_bNestingSort;
        private uint m_nSortType = NONE;
        /// <summary>
        /// HalfCutSort starts true while ColorSort and NestingSort start false and SortType starts
        /// at NONE.
        /// </summary>
        private bool m_bHalfCutSort = true;

        public bool ColorSort
        {
            get { return m_bColorSort; }
            set { m_bColorSort = value; }
        }

        public bool NestingSort
        {
            get { return m_bNestingSort; }
            set { m_bNestingSort = value; }
        }

        public uint SortType
        {
            get { return m_nSortType; }
            set { m_nSortType = value; }
        }

        public bool HalfCutSort
        {
            get { return m_bHalfCutSort; }
            set { m_bHalfCutSort = value; }
        }

        public SortingBase() { }

        /// <summary>
        /// Copies all four settings; from must not be null.
        /// </summary>
        public SortingBase(SortingBase from)
        {
            ColorSort = from.ColorSort;
            NestingSort = from.NestingSort;
            SortType = from.SortType;
            HalfCutSort = from.HalfCutSort;
        }

        public ColorActionList Sort(ColorActionList list)
        {
            return null;
        }
    }

    /// <summary>
    /// Each axis resolution defaults to 1016, and ResolutionMode defaults to SIMPLE because it is
    /// the first member of ResMode and the field is never assigned in the parameterless
    /// constructor.
    /// </summary>
    public class ResolutionBase
    {
        public enum ResMode
        {
            SIMPLE,
            ADVANCED,
            MANUAL
        }
        
        private int m_nXResolution=1016;
        private int m_nYResolution=1016;
        private int m_nZResolution=1016;

        private ResMode m_ResolutionMode;

        public int XResolution
        {
            get { return m_nXResolution; }
            set { m_nXResolution = value; }
        }

        public int YResolution
        {
            get { return m_nYResolution; }
            set { m_nYResolution = value; }
        }
        public int ZResolution
        {
            get { return m_nZResolution; }
            set { m_nZResolution = value; }
        }

        public ResMode ResolutionMode
        {
            get { return m_ResolutionMode; }
            set { m_ResolutionMode = value; }
        }

        public ResolutionBase()
        {
            CommonConstruct();
        }
        /// <summary>
        /// Copies all four values; this path does not call CommonConstruct.
        /// </summary>
        public ResolutionBase(ResolutionBase src)
        {
            XResolution = src.XResolution;
            YResolution = src.YResolution;
            ZResolution = src.ZResolution;
            ResolutionMode = src.ResolutionMode;
        }
        private void CommonConstruct()
        {
           
        }

        // Override for object inequality
        public static bool operator !=(ResolutionBase objA, ResolutionBase objB)
        {
            return !(objA == objB);
        }


        // Override for object equality, uses == operator
        public static bool operator ==(ResolutionBase objA, ResolutionBase objB)
        {
            // Same reference, including both null, counts as equal; exactly one null counts as
            // unequal. Otherwise the three axis resolutions and the mode must all match exactly.
            if (ReferenceEquals(objA, objB))
            {
                return true;
            }
            else if (ReferenceEquals(objA, null) || ReferenceEquals(objB, null))
            {
                return false;
            }
    
            if (objA.m_nXResolution != objB.m_nXResolution) { return false; }
            if (objA.m_nYResolution != objB.m_nYResolution) { return false; }
            if (objA.m_nZResolution != objB.m_nZResolution) { return false; }
            if (objA.m_ResolutionMode != objB.m_ResolutionMode) { return false; }

            return true;
        }

        public override bool Equals(object obj)
        {
            // The as-cast makes any non-ResolutionBase argument null, and since this is never null
            // the comparison then returns false.
            return (this == (obj as ResolutionBase));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }

}
