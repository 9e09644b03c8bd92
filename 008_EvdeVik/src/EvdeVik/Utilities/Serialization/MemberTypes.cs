namespace EvdeVik.Utilities.Serialization;

/// <summary>
/// Defines the member types that should be verified and serialized
/// </summary>
public enum MemberTypes
    {
        /// <summary>
        /// None members must be serialized
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Fields must be serialized when are marked with the attribute
        /// </summary>
        Fields = 0x01,
        /// <summary>
        /// Properties must be serialized when are marked with the attribute
        /// </summary>
        Properties = 0x02,
    };
