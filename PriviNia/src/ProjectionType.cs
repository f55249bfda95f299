namespace PriviNia
{
    /**<summary>Enumeration of the low level projection types</summary>*/
    public enum ProjectionType
    {
        /**<summary>Perspective protection where the vanishing point in depth is dependent on the coordinates of the 3d object and
        <br>there can be perspective distortion based on irregularities in all three axes.</br></summary>*/
        ThreeD_Perspective = 0,
        /**<summary>Perspective orthographic projection where the allowance is made for perspective effect in two dimensions only. The vanishing point
        <br>for the perspective distortion is at infinity independent of the depth of the object from the observer.</br></summary>*/
        TwoD_Orthographic = 1,
        /**<summary>Orthographic projection where there is no vanishing point and no perspective effect of any kind.</summary>*/
        ThreeD_Orthographic = 2,
    }
}
