namespace PriviNia
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing;

    public sealed partial class GraphCtrl : UserControl
    {
        // 以下は Windows フォーム デザイナで必要です。
        private IContainer components;

        // メモ: 以下のプロシージャはウィンドウズ フォーム デザイナで必要です。
        // ウィンドウズ フォーム デザイナを使用して変更できます。  
		// コード エディタを使用して変更しないでください。
        private Timer renderTimer;

        private void InitializeComponent()
        {
            this.components = new Container();
            this.renderTimer = new Timer(this.components);
            this.SuspendLayout();

            this.renderTimer.Tick += new EventHandler(this.OnTimerTick);

            this.AutoScaleDimensions = new SizeF(6.0f, 13.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GraphCtrl";
            this.Size = new System.Drawing.Size(315, 259);
            this.MouseWheel += new MouseEventHandler(this.HandleMouseWheel);
            this.Paint += new PaintEventHandler(this.HandlePaint);
            this.MouseMove += new MouseEventHandler(this.HandleMouseMove);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HandleKeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.HandleKeyUp);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.HandlePreviewKeyDown);
            this.MouseDown += new MouseEventHandler(this.HandleMouseDown);
            this.MouseUp += new MouseEventHandler(this.HandleMouseUp);
            this.Resize += new System.EventHandler(this.HandleResize);
            this.ResumeLayout(false);
        }
    }
}
