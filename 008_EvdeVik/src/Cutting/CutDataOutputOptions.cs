namespace Cutting;

/// <summary>
/// Byte order of binary output.
/// </summary>
public enum BinaryTypes
    {
        /// <summary>
        /// Intel is little-endian byte order and Motorola is big-endian.
        /// </summary>
        Intel,
        Motorola
    };
/// <summary>
/// Output format.
/// </summary>
public enum OutputTypes
    {
        String,
        Binary
    };
/// <summary>
/// Rounding Types.
/// </summary>
public enum RoundingTypes
    {
        RT_None,
        Floor,
        Ceiling,
        Average
    };
