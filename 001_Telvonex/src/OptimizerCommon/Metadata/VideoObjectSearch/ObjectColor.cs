namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// The part of an object a colour belongs to.
    /// </summary>
    internal enum ObjectColor
    {
        Vehicle,
        UpperBody,
        LowerBody
    }
}
