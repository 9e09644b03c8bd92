namespace EvdeVik.Data;

/// <summary>
/// defines the types of color correction
/// </summary>
internal enum CORRECTION_TYPE
    {
        /// <summary>
        /// No explicit values, so these are 0, 1 and 2 in declared order. Reordering changes their
        /// numbers.
        /// </summary>
        CORR_ICC,
        CORR_PHOTO,
        CORR_GRAPHIC
    }
