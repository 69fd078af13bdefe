using System;
using System.Windows.Forms;
using Lanrovia.Common.UI;

namespace MotionStudio
{
    public partial class FormVersion : Form
    {
        public FormVersion()
        {
            this.Icon = Properties.Resources.icon;
            InitializeComponent();
        }

        private void bFeedBackSetting_Click(object sender, EventArgs e)
        {
            // The using block disposes the feedback dialog once the modal call returns, and
            // passing this makes this form its owner.
            using (FormUserFeedBack frm = new FormUserFeedBack())
            {
                frm.ShowDialog(this);
            }
        }

        private void FormVersion_Load(object sender, EventArgs e)
        {
            this.pbOmp.Image = LanroviaUIResourceManager.GetImageResource("LogoSmall.png");

            // バージョン情報
            String betaSign = Resource.BetaSign;
            if (betaSign.Equals("Beta"))
            {
                betaSign = "β";
            }
            lbVersion.Text = "OMP Version " + this.ProductVersion + betaSign
                + (!String.IsNullOrEmpty(Resource.CreatorSign) ? " for " + Resource.CreatorSign : "");
            lbCopyright.Text = "Copyright(C) " + Resource.Copyright
                + " All Rights Reserved.\r\n"
                + "Powered by " + Resource.PoweredBy ;

            // Each credit is passed through the resource manager's text lookup and written with a
            // line break, so the label shows one credit per line.
            System.IO.StringWriter sw = new System.IO.StringWriter();
            sw.WriteLine(Lanrovia.Common.UI.LanroviaUIResourceManager.GetText("モーション制作：サンプル制作チーム"));
            sw.WriteLine(Lanrovia.Common.UI.LanroviaUIResourceManager.GetText("許斐まい モデリング：モデラーA"));
            sw.WriteLine(Lanrovia.Common.UI.LanroviaUIResourceManager.GetText("小峰シロ モデリング：モデラーB"));
            sw.WriteLine(Lanrovia.Common.UI.LanroviaUIResourceManager.GetText("百都かれん モデリング：モデラーC"));

            lbProvider.Text = sw.ToString();

            // lbInclude is set after this call, so whatever the call does to control texts,
            // lbInclude's final text is the English notice below.
            LanroviaUIResourceManager.ReplaceControlText(this);
            lbInclude.Text = "This product includes follwing software:";
            lbInclude.Text += "\r\n Bullet: Copyright (c) 2003-2006 Erwin Coumans http://continuousphysics.com/Bullet/";
            lbInclude.Text += "\r\n OpenSSL: Copyright (c) 1998-2011 The OpenSSL Project.  All rights reserved.";
            lbInclude.Text += "\r\n MusicAnalyzer and DanceMaker: Copyright (c) 2012-2013 LorneRa Corporation.  All rights reserved.";
            lbInclude.Text += "\r\n SydeNo: Copyright (c) 2012 Melvarel Design.  All rights reserved.";
        }

        public class AALabel : System.Windows.Forms.Label
        {
            public AALabel()
                : base()
            {
            }

            protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
            {
                // Setting the hint before base painting makes the label's text render
                // anti-aliased.
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                base.OnPaint(e);
            }
        }
    }
}
