namespace Majong
{
    /// <summary>
    /// Where a neighbouring chip lies: beside it in the layer or on the layer above.
    /// </summary>
    public enum SIDE
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        ABOVE
    }
}
