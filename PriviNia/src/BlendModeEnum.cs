namespace PriviNia
{
        /**<summary>Enumeration defining graphics blending modes. Blending mode defines the proportions in which the source and destination pixels
        <br>(or texture pixels) are mixed.</br></summary>*/
        public enum BlendModeEnum
        {
            // Black
            /**<summary>The pixels are always black</summary>*/
            Zero = 1,
            // White
            /**<summary>The pixels are always white</summary>*/
            One = 2,
            // source
            /**<summary>The pixels are equal to the pixels of the source</summary>*/
            SrcColor = 3,
            // 1 - source
            /**<summary>The pixels are equal to inverse colors of the pixels of the source</summary>*/
            InvSrcColor = 4,
            // source alpha
            /**<summary>The pixels are equal to the alpha values of the pixels of the source</summary>*/
            SrcAlpha = 5,
            // 1 - source alpha
            /**<summary>The pixels are equal to inverse opacities of the pixels of the source</summary>*/
            InvSrcAlpha = 6,
            // destination alpha
            /**<summary>The pixels are equal to opacities of the pixels of the destination surface</summary>*/
            DestAlpha = 7,
            // 1 - destination alpha
            /**<summary>The pixels are equal to inverse opacities of the pixels of the destination surface</summary>*/
            InvDestAlpha = 8,
            // destination
            /**<summary>The pixels are equal to the pixels of the destination surface</summary>*/
            DestColor = 9,
            // 1 - destination
            /**<summary>The pixels are equal to inverse colors of the pixels of the destination surface</summary>*/
            InvDestColor = 10,
            /**<summary>Not supported on geometry or texture stage, support is device-dependent on diffuse (only for source)</summary>*/
            SrcAlphaSat = 11,
            /**<summary>Not supported on geometry or texture stage, support is device-dependent on specular (farced source, destination is avoided)</summary>*/
            BothSrcAlpha = 12,
            /**<summary>Not supported on geometry or texture stage, D3DBLENDCAPS_BOTHINVSRCALPHA is only for source and destination factor (farced source and destination, both factors are source)</summary>*/
            BothInvSrcAlpha = 13,
            /**<summary>For 2:Avoid device when factor is source D3DPBLENDCAPS_BLENDFACTOR, Supportted when factor is texture D3DTEXOPCAPS_BLENDFACTORALPHA</summary>*/
            BlendFactor = 14,
            /**<summary>For 3:Avoid device when factor is source D3DPBLENDCAPS_BLENDFACTOR, Supportted when factor is texture D3DTEXOPCAPS_BLENDFACTORALPHA</summary>*/
            InvBlendFactor = 15,
        }
}
