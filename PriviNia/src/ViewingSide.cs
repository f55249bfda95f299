namespace PriviNia
{
        /**<summary>Enumeration of the different standard viewing sides which can be used with orthographic projection</summary>*/
        public enum ViewingSide
        {
            /**<summary>Viewing direction along positive X axis (X=0 in screen)</summary>*/
            Right = 0,
            /**<summary>Viewing direction along negative X axis (X=0 in screen)</summary>*/
            Left = 1,
            /**<summary>Viewing direction along positive Y axis (Y=0 in screen)</summary>*/
            Front = 2,
            /**<summary>Viewing direction along negative Y axis (Y=0 in screen)</summary>*/
            Back = 3,
            /**<summary>Viewing direction along positive Z axis (Z=0 in screen)</summary>*/
            Top = 4,
            /**<summary>Viewing direction along negative Z axis (Z=0 in screen)</summary>*/
            Bottom = 5,
        }
}
