using System.Drawing;

namespace PriviNia
{
    /// <summary>
    /// The graph's directional light: colours, and its direction in degrees counter-clockwise
    /// from +X (0..359) and its tilt up from the XY plane (-90..90).
    /// </summary>
    internal class Light
    {
        internal bool Enabled { get; set; } = true;

        internal Color Ambient { get; set; } = Color.FromArgb(64, 64, 64);

        internal Color Diffuse { get; set; } = Color.White;

        internal int DirectionDeg { get; set; } = 45;

        internal int TiltDeg { get; set; } = 45;
    }
}
