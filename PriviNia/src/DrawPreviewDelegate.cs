using System;
namespace PriviNia
{
    /**<summary>Type of external function which is called after completion of the rendering of a preview image. 3D graphics should be
    <br>drawn inside the function if required. Note that the graphics device is the same for presentation and preview images and this means
    <br>that any changes made will permanently alter the preview image.</br></summary>*/
    public delegate void DrawPreviewDelegate(object source, System.EventArgs e);
}
