namespace Telvonex.EventExplorer.Dashboard.Data
{
    /// <summary>
    /// A hint for what color group a known value belongs to.
    /// </summary>
    public enum ColorHint
    {
        /// <summary>
        /// None means the value has no preferred color group.
        /// </summary>
        None,
        Red,
        Green,
        Blue,
        Yellow,
        Orange,
        Pink,
        Purple,
        Brown,
        Black,
        White,
        Grey,
        Beige
    }
}
