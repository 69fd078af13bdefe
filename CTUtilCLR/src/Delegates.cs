/*
 * Pointer-taking callback signatures for native UI check, general and mouse events.
 */
using System.Windows.Forms;

namespace CTUtilCLR
{
    unsafe internal delegate void CT_UICheckEventCLR_Proc(CT_CheckEventArgs* args);
    unsafe internal delegate void CT_UIEventCLR_Proc(CT_EventArgs* args);
    unsafe internal delegate void CT_UIMouseEventCLR_Proc(CT_MouseEventArgs* args);
}
