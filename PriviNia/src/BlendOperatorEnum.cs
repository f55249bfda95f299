namespace PriviNia
{
        /**<summary>Enumeration defining methods of handling source and destination blending factors</summary>*/
        public enum BlendOperatorEnum
        {
            /**<summary>D3DCMP_ADD Source + Destination</summary>*/
            Add = 1,
            /**<summary>D3DCMP_SUBTRACT Source - Destination</summary>*/
            Subtract = 2,
            /**<summary>D3DCMP_REVSUBTRACT Destination - Source</summary>*/
            RevSubtract = 3,
            /**<summary>D3DCMP_MIN Minimum(Source, Destination)</summary>*/
            Minimum = 4,
            /**<summary>D3DCMP_MAX Maximum(Source, Destination)</summary>*/
            Maximum = 5,
        }
}
