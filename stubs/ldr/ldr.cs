// Stand-in for the loader the code calls to load resources it keeps hidden from a reader
// (ldr.t.load_resources). It decodes nothing and changes no control: the controls keep what
// their designer code and .resx give them.
using System.Windows.Forms;

namespace ldr
{
    public static class t
    {
        public static void load_resources(Control control)
        {
        }
    }
}
