using System;
namespace PriviNia
{
    /**<summary>Type of function which is called when a successful selection has been defined.</summary>*/
    public delegate void SelectionDefinedDelegate(object source, System.EventArgs e);
}
