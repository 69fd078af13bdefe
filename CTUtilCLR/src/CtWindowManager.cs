/*
 * A managed wrapper around a native window manager pointer, which also holds a list of windows and
 * a stereo UI mode. IsReceveMouseEvent forwards to native code and tolerates a null pointer.
 * StereoUiMode is stored only in managed code. Both Dispose() and the finalizer call release.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CTUtilCLR
{
    // ウインドウマネージャクラス
    public partial class CtWindowManager : IDisposable
    {
        unsafe protected CT_WindowManager* wm;
        
        protected List<CtWMWindow> windowList;
        
        /// <summary>
        /// Kept only in this field; its setter makes no native call.
        /// </summary>
        protected CtStereoUIMode stereoUIMode;

        unsafe internal CT_WindowManager* ct_WindowManager
        {
            get { return wm; }
        }
        unsafe public IntPtr NativeWindowManager
        {
            get { return (IntPtr)wm; }
        }

        /// <summary>
        /// With a null wm, the getter returns false and the setter is silently ignored.
        /// </summary>
        unsafe public bool IsReceveMouseEvent
        {
            get { return wm == null ? false : CtWindowManager_IsReceveMouseEvent(wm); }
            set
            {
                if (wm == null) return;
                CtWindowManager_IsReceveMouseEvent(wm, value);
            }
        }
        public CtStereoUIMode StereoUiMode
        {
            get { return stereoUIMode; }
            set { stereoUIMode = value; }
        }
        /// <summary>
        /// Both branches call release, so Dispose() and the finalizer share one cleanup.
        /// </summary>
        unsafe protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // マネージ状態を破棄します (マネージ オブジェクト)。
                release();
            }
            else
            {
                // 共通言語ランタイム (CLR) が、共通言語ランタイム (CLR) によってガベージコレクションの対象とマークされているオブジェクトの 
                // ファイナライザを実行できる前に、.NETランダムアクセスメモリ(RAM) から消費するメモリ量を減らすため、ファイナライザ メソッド 
                // を呼び出して解放されなかったネイティブ関数（つまり、アプリケーション層のrelease()様関数で解放されてない）を確実に解放します。
                release();
            }
        }
        ~CtWindowManager() { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
