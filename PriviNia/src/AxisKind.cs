namespace PriviNia
{
    /// <summary>
    /// The nine grid planes of the 3-D axes, in the order of their slots.
    /// </summary>
    public enum AxisKind
    {
        XY_Bottom,
        XY_Middle,
        XY_Top,
        XZ_Front,
        XZ_Middle,
        XZ_Back,
        YZ_Left,
        YZ_Middle,
        YZ_Right
    }
}
