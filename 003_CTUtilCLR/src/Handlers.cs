using System.Windows.Forms;

namespace CTUtilCLR
{
    /// <summary>
    /// Public handler signatures for touch and graphics paint events.
    /// </summary>
    public delegate void CtTouchEventHandler(object obj, CtTouchEventArgs args);
    public delegate void GIPaintHandler(object sender,GIPaintEventArgs e);
}
