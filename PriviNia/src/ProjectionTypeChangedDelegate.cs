using System;
namespace PriviNia
{
    /**<summary>Type of function used to indicate that projection type has changed</summary>*/
    public delegate void ProjectionTypeChangedDelegate(object source, System.EventArgs e);
}
