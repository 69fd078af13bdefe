/*
 * Managed wrappers for native window manager widgets. Each wrapper holds a native pointer and its
 * owning CtWindowManager. Native code calls the internal on* methods, which turn native arguments
 * into WinForms MouseEventArgs or EventArgs.Empty and raise the public events. CtWMContainor adds
 * a child list, and the window, button, check button, slider and menu classes add their own native
 * pointers and events. IsChecked, IsShowLabel and IsShowValue read and write native state directly
 * instead of caching it.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;


namespace CTUtilCLR
{
    // ウィンドウマネージャ_ウィジェットクラス
    public partial class CtWMWideget : IDisposable
    {
        /// <summary>
        /// The base native pointer starts as null in the constructor.
        /// </summary>
        unsafe internal CT_WMWideget* widget;
        protected CtWindowManager owner;

        unsafe internal CT_WMWideget* wmWidget
        {
            get { return widget; }
            set { widget = value; }
        }

        unsafe internal CtWMWideget( CtWindowManager ownerManager )
        {
            widget = null;
            this.owner = ownerManager;
        }

        /// <summary>
        /// The four mouse entry points differ only in which event they raise, and each uses getArgs
        /// for conversion.
        /// </summary>
        unsafe internal void onMouseDown(CT_MouseEventArgs* args)
        {
            raise_MouseDown(this, getArgs(args));
        }
        unsafe internal void onMouseUp(CT_MouseEventArgs* args)
        {
            raise_MouseUp(this, getArgs(args));
        }
        unsafe internal void onMouseMove(CT_MouseEventArgs* args)
        {
            raise_MouseMove(this, getArgs(args));
        }
        unsafe internal void onMouseWheel(CT_MouseEventArgs* args)
        {
            raise_MouseWheel(this, getArgs(args));
        }

        /// <summary>
        /// Builds a flag set from the native button fields. For example, nonzero left and right
        /// fields give Left|Right. The click count is always 1, and x, y and z are cast to int,
        /// with z used as the wheel delta.
        /// </summary>
        unsafe internal MouseEventArgs getArgs(CT_MouseEventArgs* args)
        {
            int buttonInfo = 0;
            if (args->leftButton != 0) buttonInfo |= (int)MouseButtons.Left;
            if (args->rightButton != 0) buttonInfo |= (int)MouseButtons.Right;
            if (args->middleButton != 0) buttonInfo |= (int)MouseButtons.Middle;

            return new MouseEventArgs((MouseButtons)buttonInfo, 1, (int)args->x, (int)args->y, (int)args->z);
        }

        /// <summary>
        /// Both branches call release, so Dispose() and the finalizer share the same cleanup.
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

        ~CtWMWideget() { Dispose(false); }

        public void Dispose()
        {
            // GC.SuppressFinalize follows the release so the finalizer does not repeat it.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region マウス操作イベント定義
        public event MouseEventHandler MouseDown;
        protected void raise_MouseDown(Object sender, MouseEventArgs e)
        {
            // Each raise_ method copies its delegate first, so a handler removed after the null
            // check cannot cause a null call.
            MouseEventHandler MouseDown_copy = MouseDown;
            if (MouseDown_copy != null)
            {
                MouseDown_copy(sender, e);
            }
        }
        public event MouseEventHandler MouseUp;
        protected void raise_MouseUp(Object sender, MouseEventArgs e)
        {
            MouseEventHandler MouseUp_copy = MouseUp;
            if (MouseUp_copy != null)
            {
                MouseUp_copy(sender, e);
            }
        }
        public event MouseEventHandler MouseWheel;
        protected void raise_MouseWheel(Object sender, MouseEventArgs e)
        {
            MouseEventHandler MouseWheel_copy = MouseWheel;
            if (MouseWheel_copy != null)
            {
                MouseWheel_copy(sender, e);
            }
        }
        public event MouseEventHandler MouseMove;
        protected void raise_MouseMove(Object sender, MouseEventArgs e)
        {
            MouseEventHandler MouseMove_copy = MouseMove;
            if (MouseMove_copy != null)
            {
                MouseMove_copy(sender, e);
            }
        }
        #endregion

    }

    // ウィンドウマネージャ_ウィジェット：コンテナ
    public class CtWMContainor : CtWMWideget
    {
        protected List<CtWMWideget> children;
        protected CtWMContainor(CtWindowManager ownerManager) : base(ownerManager)
        {
            // If creating the list throws, flag stays false and finally disposes the base before
            // the exception propagates.
            bool flag = false; // あくまであり得ない例外用の初期化　

            try
            {
                this.children = new List<CtWMWideget>();
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

    }

    // ウィンドウマネージャ_ウィジェット_ウィンドウクラス
    public partial class CtWMWindow : CtWMContainor
    {
        /// <summary>
        /// The native window pointer is separate from the base widget pointer.
        /// </summary>
        unsafe internal CT_WMWindow* wmWin;

        unsafe internal CT_WMWindow* wmWindow
        {
            get { return wmWin; }
        }
    }

    // ウィンドウマネージャ_ウィジェット_ボタンクラス
    public partial class CtWMButton : CtWMWideget
    {
        unsafe internal void onClick(CT_EventArgs* args)
        {
            // Native click arguments are not forwarded; handlers always receive EventArgs.Empty.
            raise_Click(this, EventArgs.Empty);
        }

        #region クリック
        public event EventHandler Click;
        protected void raise_Click(Object sender, EventArgs e)
        {
            EventHandler Click_copy = Click;
            if (Click_copy != null)
            {
                Click_copy(sender, e);
            }
        }
        #endregion
    }

    // ウィンドウマネージャ_ウィジェット_チェックボタンクラス
    public partial class CtWMCheckButton : CtWMWideget
    {
        unsafe internal CT_WMCheckButton* cb;

        unsafe internal void onClick(CT_EventArgs* args)
        {
            raise_Click(this, EventArgs.Empty);
        }
        /// <summary>
        /// The new state is not passed along, so handlers read IsChecked to learn it.
        /// </summary>
        unsafe internal void onCheck(CT_CheckEventArgs* args)
        {
            raise_ChangeCheck(this, EventArgs.Empty);
        }

        #region クリック
        public event EventHandler Click;
        protected void raise_Click(Object sender, EventArgs e)
        {
            EventHandler Click_copy = Click;
            if (Click_copy != null)
            {
                Click_copy(sender, e);
            }
        }
        #endregion
        #region チェック変更
        public event EventHandler ChangeCheck;
        protected void raise_ChangeCheck(Object sender, EventArgs e)
        {
            EventHandler Check_copy = ChangeCheck;
            if (Check_copy != null)
            {
                Check_copy(sender, e);
            }
        }
        #endregion

        unsafe public bool IsChecked
        {
            // Reading calls the one-argument native function, while writing calls the two-argument
            // overload on the same cb pointer.
            get { return CT_WMCheckButton_isChecked(cb); }
            set { CT_WMCheckButton_isChecked(cb, value); }
        }
    }

    // ウィンドウマネージャ_ウィジェット_スライダーバー
    public partial class CtWMSliderBar : CtWMWideget
    {
        unsafe internal CT_WMSliderBar* wmSlider;

        unsafe internal void onChange(CT_EventArgs* args)
        {
            raise_ChangeValue(this, EventArgs.Empty);
        }

        #region 変更
        public event EventHandler ChangeValue;
        protected void raise_ChangeValue(Object sender, EventArgs e)
        {
            EventHandler ChangeValue_copy = ChangeValue;
            if (ChangeValue_copy != null)
            {
                ChangeValue_copy(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// IsShowLabel and IsShowValue hold no managed state; each get or set goes straight to
        /// wmSlider.
        /// </summary>
        unsafe public bool IsShowLabel
        {
            get { return CT_WMSliderBar_isShowLabel(wmSlider); }
            set { CT_WMSliderBar_isShowLabel(wmSlider, value); }
        }

        unsafe public bool IsShowValue
        {
            get { return CT_WMSliderBar_isShowValue(wmSlider); }
            set { CT_WMSliderBar_isShowValue(wmSlider, value); }
        }
    }

    // ウィンドウマネージャ_ウィジェット_メニュー
    public partial class CtWMMenu : IDisposable
    {
        /// <summary>
        /// The native menu pointer; it is released through release on both disposal paths.
        /// </summary>
        unsafe internal CT_WMMenu* wmMenu;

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
        ~CtWMMenu() { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
