/*
 * Wraps a native FFT handle and two float pointers. Only the handle is read here, by DataSize,
 * which returns CoffeeTimeLib.rx(fft). Dispose and the finalizer both call deleteResource, and
 * Dispose suppresses the finalizer so cleanup does not run again.
 */
using System;

namespace CTUtilCLR
{
    /// <summary>
    /// 高速フーリエ変換のクラス
    /// </summary>
    public partial class CtFFT : IDisposable
    {
        unsafe private CT_Fft* fft;
        unsafe private float* outRe;
        unsafe private float* outIm;

        ~CtFFT()
        {
            Dispose(false);
        }

        private void DisposeManaged()
        {
            deleteResource();
        }
        private void DisposeUnmanaged()
        {
            deleteResource();
        }

        /// <summary>
        /// データサイズを取得します。
        /// </summary>
        unsafe public int DataSize
        {
            get { return CoffeeTimeLib.rx(fft); }
        }

        /// <summary>
        /// Both branches end in deleteResource.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // マネージ リソースの解放
                DisposeManaged();
            }
            else
            {
                // アンマネージ リソースの解放
                DisposeUnmanaged();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
