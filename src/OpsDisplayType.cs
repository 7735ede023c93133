namespace Elmetor.Ops
{
    /// <summary>
    /// Display types beside those of <see cref="DisplayType"/>: PMC is the manager procedures
    /// display, whose screens are forms of their own.
    /// </summary>
    public static class OpsDisplayType
    {
        public const DisplayType PMC = (DisplayType)2;
    }
}
