/*
 * Passes touch input to subscribers. CtTouchInfo describes one contact, and CtTouchEventArgs
 * carries an array of them. The base CtTouchManager raises TouchEvent whenever OnTouch is called.
 * CtTouchManagerWacomFeel keeps a static instance count and a static dictionary of managers shared
 * by all instances. When the count reaches zero on release, it calls WacomMTQuit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CTUtilCLR
{
    // CtTouchManagerからの情報の型
    public struct CtTouchInfo
    {
        private CtVector2D location;    // タッチ座標
        private int id;                 // ID;
        private CtTouchType type;       // イベントタイプ
       
        public CtVector2D Location
        {
            get { return location; }
            set { location = value; }
        }
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        public CtTouchType Type
        {
            get { return type; }
            set { type = value; }
        }
    }

    // CtTouchManagerからcallbackされたときのイベント引数クラス
    public class CtTouchEventArgs : EventArgs
    {
        /// <summary>
        /// Holds one entry per touch point that is reported together in a single event.
        /// </summary>
        public CtTouchInfo[] TouchInfo;
    }

    // CtTouchManagerのコールバックイベント
    public delegate void CtTouchEventHandler(Object sender, CtTouchEventArgs e);

    /* バーチャルした基底クラス */
    public class CtTouchManager:IDisposable
    {
        public event CtTouchEventHandler TouchEvent;
        protected void raise_TouchEvent(Object sender, CtTouchEventArgs e)
        {
            // The local copy protects the call from a handler being removed after the null check.
            CtTouchEventHandler TouchEvent_copy = TouchEvent;
            if (TouchEvent_copy != null)
            {
                TouchEvent_copy(sender, e);
            }
        }
        /// <summary>
        /// The sender of the raised event is always this manager, not the caller.
        /// </summary>
        public void OnTouch(CtTouchEventArgs args)
        {
            raise_TouchEvent(this, args);
        }
        /// <summary>
        /// The base release does nothing, and a false disposing argument does nothing here either.
        /// </summary>
        unsafe protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // マネージ状態を破棄します (マネージ オブジェクト)。
                release();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        unsafe private void release()
        {
        }
    }


    /* 以下、実装クラス */
          
    // Wacom Feel 1 対応版のクラス
    public partial class CtTouchManagerWacomFeel:CtTouchManager
    {
        /// <summary>
        /// Shared by all instances; release calls WacomMTQuit when this drops to exactly zero.
        /// </summary>
        private static int instanceCounter = 0;     // このクラスのインスタンスを参照しているカウンタ
        /// <summary>
        /// The shared result code starts as WMTErrorDriverNotFound.
        /// </summary>
        private static _WacomMTError res = _WacomMTError.WMTErrorDriverNotFound;
        private static int instanceNumber=0;

        /// <summary>
        /// A static map from int keys to managers, shared across all instances.
        /// </summary>
        internal static Dictionary<int, CtTouchManagerWacomFeel> manager = new Dictionary<int, CtTouchManagerWacomFeel>();

        private Control ownerControl;
        public Control OwnerControl
        {
            get { return ownerControl; }
            set { ownerControl = value; }
        }
        
        /// <summary>
        /// For example, with two instances, the first release takes the count from 2 to 1 and the
        /// second takes it from 1 to 0, which triggers WacomMTQuit.
        /// </summary>
        private void release()
        {
            // 取り消し処理
            instanceCounter--;
            if (instanceCounter == 0)
            {
                WacomMTQuit();
            }
        }
        /// <summary>
        /// The disposing path calls releaseManaged, while the finalizer path calls release;
        /// base.Dispose runs in finally on both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // マネージ状態を破棄します (マネージ オブジェクト)。
                try
                {
                    releaseManaged();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // 共通言語ランタイム (CLR) が、共通言語ランタイム (CLR) によってガベージコレクションの対象とマークされているオブジェクトの 
                // ファイナライザを実行できる前に、.NETランダムアクセスメモリ(RAM) から消費するメモリ量を減らすため、ファイナライザ メソッド 
                // を呼び出して解放されなかったネイティブ関数（つまり、アプリケーション層のrelease()様関数で解放されてない）を確実に解放します。
                try
                {
                    release();
                }
                finally
                {
                    base.Dispose(false);
                }            
            }
        }
    }
}
