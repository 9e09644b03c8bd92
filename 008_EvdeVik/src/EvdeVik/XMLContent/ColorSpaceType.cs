namespace EvdeVik.XMLContent
{
    /// <summary>
    /// The inputtype of a queue colour replacement: the tab it belongs to. 0 (or no attribute)
    /// is a spot colour.
    /// </summary>
    public enum ColorSpaceType
    {
        RGB = 1,
        CMYK = 2
    }
}
