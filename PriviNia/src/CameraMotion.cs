namespace PriviNia
{
    /// <summary>
    /// The camera moves that the keys, the wheel and the mouse ask for.
    /// </summary>
    internal enum CameraMotion
    {
        MoveX,
        MoveY,
        MoveZ,
        Dolly,
        Zoom,
        Truck,
        Pedestal,
        Roll,
        Yaw,
        Pitch,
        OrbitHorizontal,
        OrbitVertical
    }
}
