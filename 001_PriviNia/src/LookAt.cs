using System.Drawing;

namespace PriviNia
{
    /// <summary>
    /// The crosshair at the camera's look-at point: its lines (LineSize 0.01..10, AxesSize 1..100),
    /// the coordinate labels and the axis names.
    /// </summary>
    internal class LookAt
    {
        internal bool Visible { get; set; }

        internal bool LabelsVisible { get; set; }

        internal bool NamesVisible { get; set; } = true;

        internal Color LineColor { get; set; } = Color.Red;

        internal Color LabelFontColor { get; set; } = Color.Black;

        internal Color NameFontColor { get; set; } = Color.Black;

        internal float LineSize { get; set; } = 1f;

        internal float AxesSize { get; set; } = 30f;

        internal Font LookAtLabelFont { get; set; } = new Font("Arial", 8f);

        internal Font LookAtNameFont { get; set; } = new Font("Arial", 8f);

        internal string XName { get; set; } = "X";

        internal string YName { get; set; } = "Y";

        internal string ZName { get; set; } = "Z";
    }
}
