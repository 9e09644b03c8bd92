/*
 * Describes kinds of measurement and length units as name-keyed objects, with one shared instance
 * of each kept in the static MeasurementTypes and MeasurementUnits classes. Lookup by string
 * returns one of those shared instances, falling back to None for types and to Points for units.
 * Type and unit equality compare Name only, but AppCanConvert tests identity against the shared
 * type instances. MeasurementUnits.ConvertValue scales a value between millimetres, centimetres,
 * inches and points.
 */
using System;



namespace EvdeVik.Utilities
{
    /// <summary>
    /// FormatString is a composite format. Length, Area, Volume, Velocity, Acceleration and
    /// Resolution carry a {0} slot for a value the caller supplies. Time, Angle, Percentage,
    /// Celsius, Fahrenheit and Weight hold fixed text with no slot, and None is empty.
    /// </summary>
    public class MeasurementType
    {
        private String m_sName = "";
        private String m_sFormatString = "";

        public MeasurementType(String name, String formatString)
        {
            Name = name;
            FormatString = formatString;
        }
        public MeasurementType() : this("", "") { }
        /// <summary>
        /// The copy gets the same Name and FormatString, so it Equals the source but is a different
        /// object.
        /// </summary>
        public MeasurementType(MeasurementType That) : this(That.Name, That.FormatString) { }

        public String Name { get { return m_sName; } set { m_sName = value; } }
        public String FormatString { get { return m_sFormatString; } set { m_sFormatString = value; } }

        /// <summary>
        /// Compares references with the shared instances, so only those exact objects count: a copy
        /// of Time, or a new MeasurementType named "Time", returns true. The types rejected here
        /// are the same ones whose FormatString has no {0} slot, plus None.
        /// </summary>
        public Boolean AppCanConvert()
        {
            if ((Object)this == MeasurementTypes.None) return false;
            if ((Object)this == MeasurementTypes.Time) return false;
            if ((Object)this == MeasurementTypes.Angle) return false;
            if ((Object)this == MeasurementTypes.Percentage) return false;
            if ((Object)this == MeasurementTypes.Celsius) return false;
            if ((Object)this == MeasurementTypes.Fahrenheit) return false;
            if ((Object)this == MeasurementTypes.Weight) return false;
            return true;
        }
        public override Boolean Equals(Object obj)
        {
            // Equality is by Name alone, case-sensitive, and ignores FormatString; a null obj or
            // another type gives false.
            return obj is MeasurementType && Name.Equals((obj as MeasurementType).Name);
        }
        public override int GetHashCode()
        {
            // The hash comes from object identity while Equals compares Name, so two equal
            // instances can hash differently.
            return base.GetHashCode();
        }
        /// <summary>
        /// Gives the Name, such as "Area", not the format string.
        /// </summary>
        public override String ToString() { return this.Name.ToString(); }
    }
    /// <summary>
    /// Statically define the measurement types used by the application
    /// </summary>
    public static class MeasurementTypes
    {
        public static readonly MeasurementType None;
        public static readonly MeasurementType Length;
        public static readonly MeasurementType Area;
        public static readonly MeasurementType Volume;
        public static readonly MeasurementType Time;
        public static readonly MeasurementType Velocity;
        public static readonly MeasurementType Acceleration;
        public static readonly MeasurementType Angle;
        public static readonly MeasurementType Percentage;
        public static readonly MeasurementType Resolution;
        public static readonly MeasurementType Celsius;
        public static readonly MeasurementType Fahrenheit;
        public static readonly MeasurementType Weight;

        /// <summary>
        /// The runtime runs this once, before the first access to any field, so every caller sees
        /// the same instances.
        /// </summary>
        static MeasurementTypes()
        {
            None = new MeasurementType("None", "");
            Length = new MeasurementType("Length", "{0}");
            Area = new MeasurementType("Area", "{0}²");
            Volume = new MeasurementType("Volume", "{0}³");
            Time = new MeasurementType("Time", "s");
            Velocity = new MeasurementType("Velocity", "{0}/s");
            Acceleration = new MeasurementType("Acceleration", "{0}/s²");
            Angle = new MeasurementType("Angle", "°");
            Percentage = new MeasurementType("Percentage", "%");
            Resolution = new MeasurementType("Resolution", "steps/{0}");
            Celsius = new MeasurementType("Celsius", "°C");
            Fahrenheit = new MeasurementType("Fahrenheit", "°F");
            Weight = new MeasurementType("Weight", "g");
        }
        /// <summary>
        /// Return a MeasurementType based on the string
        /// </summary>
        /// <param name="name">The Name of the object.</param>
        /// <returns>return the StoredValueType</returns>
        public static MeasurementType Get(String Name)
        {
            // Every test runs with no early exit, and the last match wins. Matching is exact and
            // case-sensitive, so Get("length") or any unknown name returns None, and a null name
            // throws.
            MeasurementType svt = None;
            if (Name.Equals(Length.Name)) svt = Length;
            if (Name.Equals(Area.Name)) svt = Area;
            if (Name.Equals(Volume.Name)) svt = Volume;
            if (Name.Equals(Time.Name)) svt = Time;
            if (Name.Equals(Velocity.Name)) svt = Velocity;
            if (Name.Equals(Acceleration.Name)) svt = Acceleration;
            if (Name.Equals(Angle.Name)) svt = Angle;
            if (Name.Equals(Percentage.Name)) svt = Percentage;
            if (Name.Equals(Resolution.Name)) svt = Resolution;
            if (Name.Equals(Celsius.Name)) svt = Celsius;
            if (Name.Equals(Fahrenheit.Name)) svt = Fahrenheit;
            if (Name.Equals(Weight.Name)) svt = Weight;

            return svt;
        }
    }

    /// <summary>
    /// Unit identity follows the same pattern as MeasurementType: Equals compares Name, while
    /// ToString shows ShortName.
    /// </summary>
    public class MeasurementUnit
    {

        String m_sName = "";
        String m_sShortName = "";

        public MeasurementUnit(String name, String shortName)
        {
            Name = name;
            ShortName = shortName;
        }
        public MeasurementUnit() : this("", "") { }
        public MeasurementUnit(MeasurementUnit That) : this(That.Name, That.ShortName) { }

        public String Name { get { return m_sName; } set { m_sName = value; } }
        public String ShortName { get { return m_sShortName; } set { m_sShortName = value; } }

        public override Boolean Equals(Object obj)
        {
            return obj is MeasurementUnit && Name.Equals((obj as MeasurementUnit).Name);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override String ToString() { return this.ShortName.ToString(); }
    }

    public static class MeasurementUnits
    {
        public static readonly MeasurementUnit None;
        public static readonly MeasurementUnit MM;
        public static readonly MeasurementUnit CM;
        public static readonly MeasurementUnit Inches;
        public static readonly MeasurementUnit Points;

        static MeasurementUnits()
        {
            None = new MeasurementUnit("None", "");
            MM = new MeasurementUnit("Millimetres", "mm");
            CM = new MeasurementUnit("Centimetres", "cm");
            // The short form of Inches is a double-quote character, which is what ToString
            // displays.
            Inches = new MeasurementUnit("Inches", "\"");
            Points = new MeasurementUnit("Points", "pt");
        }

        public static MeasurementUnit Get(string name)
        {
            // Unknown names fall back to Points, not None. Both Name and ShortName match ignoring
            // case, with ToLower under the current culture. Get("MM") and Get("millimetres") give
            // MM, Get("") gives None because None's short name is empty, and a null name throws.
            MeasurementUnit mu = Points;
            var lowerCase = name.ToLower();
            if (lowerCase.Equals(None.Name.ToLower()) || lowerCase.Equals(None.ShortName.ToLower())) mu = None;
            if (lowerCase.Equals(MM.Name.ToLower()) || lowerCase.Equals(MM.ShortName.ToLower())) mu = MM;
            if (lowerCase.Equals(CM.Name.ToLower()) || lowerCase.Equals(CM.ShortName.ToLower())) mu = CM;
            if (lowerCase.Equals(Inches.Name.ToLower()) || lowerCase.Equals(Inches.ShortName.ToLower())) mu = Inches;
            if (lowerCase.Equals(Points.Name.ToLower()) || lowerCase.Equals(Points.ShortName.ToLower())) mu = Points;
            return mu;
        }

        public static Double ConvertValue(MeasurementUnit fromUnit, MeasurementUnit toUnit, Double value)
        {
            var returnVal = value;
            // A null unit, an unchanged unit, None on either side, or any pair with no branch
            // returns the value as given.
            if (fromUnit != null && toUnit != null)
            {
                // Units are matched by Name through Equals, so any unit with the same Name as a
                // shared one works the same; at most one inner test can match.
                if (fromUnit.Equals(MM))
                {
                    if (toUnit.Equals(CM)) returnVal = ConvertMMToCM(value);
                    if (toUnit.Equals(Inches)) returnVal = ConvertMMToInches(value);
                    if (toUnit.Equals(Points)) returnVal = ConvertMMToPoints(value);
                }
                else if (fromUnit.Equals(CM))
                {
                    if (toUnit.Equals(MM)) returnVal = ConvertCMToMM(value);
                    if (toUnit.Equals(Inches)) returnVal = ConvertCMToInches(value);
                    if (toUnit.Equals(Points)) returnVal = ConvertCMToPoints(value);
                }
                else if (fromUnit.Equals(Inches))
                {
                    if (toUnit.Equals(MM)) returnVal = ConvertInchesToMM(value);
                    if (toUnit.Equals(CM)) returnVal = ConvertInchesToCM(value);
                    if (toUnit.Equals(Points)) returnVal = ConvertInchesToPoints(value);
                }
                else if (fromUnit.Equals(Points))
                {
                    if (toUnit.Equals(MM)) returnVal = ConvertPointsToMM(value);
                    if (toUnit.Equals(CM)) returnVal = ConvertPointsToCM(value);
                    if (toUnit.Equals(Inches)) returnVal = ConvertPointsToInches(value);
                }

            }
            return returnVal;
        }

        /// <summary>
        /// Base factors are 10 mm per cm, 2.54 cm per inch and 72 points per inch; the helpers
        /// below chain them.
        /// </summary>
        private static Double ConvertMMToCM(Double value) { return value / 10.0; }
        private static Double ConvertCMToMM(Double value) { return value * 10.0; }
        private static Double ConvertCMToInches(Double value) { return value / 2.54; }
        private static Double ConvertInchesToCM(Double value) { return value * 2.54; }
        private static Double ConvertInchesToPoints(Double value) { return value * 72.0; }
        private static Double ConvertPointsToInches(Double value) { return value / 72.0; }
        private static Double ConvertMMToInches(Double value) { return ConvertCMToInches(ConvertMMToCM(value)); }
        private static Double ConvertInchesToMM(Double value) { return ConvertCMToMM(ConvertInchesToCM(value)); }
        /// <summary>
        /// Millimetres reach points through centimetres and inches: 25.4 mm gives 2.54 cm, then 1
        /// inch, then 72 points.
        /// </summary>
        private static Double ConvertMMToPoints(Double value) { return ConvertInchesToPoints(ConvertMMToInches(value)); }
        private static Double ConvertPointsToMM(Double value) { return ConvertInchesToMM(ConvertPointsToInches(value)); }
        private static Double ConvertCMToPoints(Double value) { return ConvertInchesToPoints(ConvertCMToInches(value)); }
        /// <summary>
        /// Points go back through inches: 72 points is 1 inch, which is 2.54 cm.
        /// </summary>
        private static Double ConvertPointsToCM(Double value) { return ConvertInchesToCM(ConvertPointsToInches(value)); }
    }
}
