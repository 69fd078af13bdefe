using System;

namespace CTUtilCLR
{
    /// <summary>
    /// Owns a native format block released through CoffeeTimeLib.free; Dispose and the finalizer both
    /// free it and null the pointer, so a second call does nothing.
    /// </summary>
    public class MusicFormat : IDisposable
    {
        unsafe internal tWAVEFORMATEX* format;

        unsafe public MusicFormat()
        {
            format = null;
        }

        ~MusicFormat()
        {
            Dispose(false);
        }

        unsafe protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (format != null)
                {
                    // アンマネージ リソースの解放
                    CoffeeTimeLib.free(format);
                    format = null;
                }
            }
            else
            {
                if (format != null)
                {
                    // アンマネージ リソースの解放
                    CoffeeTimeLib.free(format);
                    format = null;
                }
            }
        }
        unsafe public void Dispose()
        {
            Dispose(true);
            // The block is already freed, so the finalizer would have nothing left to do.
            GC.SuppressFinalize(this);
        }
    }
}
