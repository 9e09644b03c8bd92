/*
 * Holds two doubles, Value and MachineValue, plus an IsSourceCodeVar flag, and compares instances
 * by value over all three. The parameterless and flag-only constructors start both numbers at
 * zero, and the copy constructor duplicates all three fields.
 */
namespace Cutting
{
    public class CutStreamVariable
    {
        public CutStreamVariable(double value, double machineValue, bool bIsSourceCodeVar)
        {
            Value = value;
            MachineValue = machineValue;
            IsSourceCodeVar = bIsSourceCodeVar;
        }

        public CutStreamVariable() : this(0, 0, false)
        { }

        public CutStreamVariable(bool bIsSourceCodeVar) : this(0, 0, bIsSourceCodeVar)
        { }

        /// <summary>
        /// Reading that.Value on a null argument throws NullReferenceException before any field is
        /// set.
        /// </summary>
        public CutStreamVariable(CutStreamVariable that) : this(that.Value, that.MachineValue, that.IsSourceCodeVar)
        { }

        public double Value
        {
            get { return m_dValue; }
            set { m_dValue = value; }
        }

        public double MachineValue
        {
            get { return m_dMachineValue; }
            set { m_dMachineValue = value; }
        }

        public bool IsSourceCodeVar
        {
            get { return m_IsSourceCodeVar; }
            set { m_IsSourceCodeVar = value; }
        }

        public override bool Equals(object obj)
        {
            // Null and any object that is not a CutStreamVariable fail the as-cast and compare
            // unequal. Doubles compare with ==, so an instance holding NaN is not equal even to
            // itself.
            CutStreamVariable that = obj as CutStreamVariable;
            if (that != null)
            {
                return (this.Value == that.Value &&
                    this.MachineValue == that.MachineValue &&
                    this.IsSourceCodeVar == that.IsSourceCodeVar);
            }

            return false;
        }

        /// <summary>
        /// The hash is based on the same three fields that Equals compares, so two instances that
        /// are Equal hash the same in dictionaries and sets.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets hash * 397 wrap on overflow instead of throwing when arithmetic
            // checking is turned on.
            unchecked
            {
                int hash = Value.GetHashCode();
                hash = (hash * 397) ^ MachineValue.GetHashCode();
                hash = (hash * 397) ^ IsSourceCodeVar.GetHashCode();
                return hash;
            }
        }

        private double m_dValue;
        private double m_dMachineValue;
        private bool m_IsSourceCodeVar;
    }
}
