using System;
using System.Windows.Forms;
using System.Drawing;

namespace CTUtilCLR
{
    /// <summary>
    /// Pairs a name with a bitmap; both are null until set.
    /// </summary>
    public class CtWizardImageContainer
    {
        string name = null;
        Bitmap bmp = null;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public Bitmap Bitmap
        {
            get
            {
                return bmp;
            }
            set
            {
                bmp = value;
            }
        }
    }
    public partial class CtWizard : IDisposable
    {
        unsafe internal CT_UIWizardWindow* wizard = null;

        private void ReleaseResources()
        {
            // This is a custom release
        }

        /// <summary>
        /// The form's handle becomes the owner window for the native dialog.
        /// </summary>
        public DialogResult ShowDialog(Form form)
        {
            IntPtr hwnd = form.Handle;
            DialogResult dr;
            unsafe
            {
                CT_DialogResult result = CTUtilAPI.WidgetManager_ShowDialog((CT_UIWindow*)wizard,
                    (HWND__*)hwnd.ToPointer());
                // Anything but OK (a cancel or a closed dialog) is not an acceptance.
                dr = result == CT_DialogResult.OK ? DialogResult.OK : DialogResult.Cancel;
            }
            return dr;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // This is a custom release.
                ReleaseResources();
            }
            // The native wizard is released on both the Dispose and the finalizer path.
            Release();
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is skipped after an explicit Dispose because cleanup has already run.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
