namespace PriviNia
{
        /**<summary>Enumeration defining different named block styles</summary>*/
        public enum BlockStyleEnum
        {
            /**<summary>Block should be drawn as a solid box with filled faces</summary>*/
            Solid = 0,
            /**<summary>Block should be drawn by its constituent lines without fill</summary>*/
            Lines = 1,
            /**<summary>Block should be drawn by its constituent points without fill</summary>*/
            Points = 2,
        }
}
