/*
 * Line styles numbered from zero, from solid to mixed dash-dot patterns.
 */
namespace PriviNia
{
        public enum LineStyleEnum
        {
            Solid = 0,
            Dash = 1,
            Dot = 2,
            DashDot = 3,
            DashDotDot = 4,
        }
}
