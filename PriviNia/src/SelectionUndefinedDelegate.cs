using System;
namespace PriviNia
{
    /**<summary>Type of function which is called when an unsuccessful selection has been defined.</summary>*/
    public delegate void SelectionUndefinedDelegate(object source, System.EventArgs e);
}
