/*
 * Overrides the base form's Send so that the chosen directory and OCR options go to a
 * SilentProgressbarForm, together with the program's full argument array and the inherited
 * serverType and authInfo; the progress form is shown without waiting for it.
 */
using System;

namespace WindowsFormsApplication3
{
    /// <summary>
    /// 起動時の引数に指定された画像ファイルを SilentProgressbarForm で送信する。
    /// </summary>
    public class SilentSelectForm : SelectFormBase
    {
        public SilentSelectForm()
        {
            InitializeComponent();
            Text = "名刺画像の送信";
        }

        protected override void Send(string directoryId, string directoryType, string manualOcr, string ocrLanguage)
        {
            // 引数の先頭は実行ファイル。SilentProgressbarForm は 2 番目以降を送信する
            new SilentProgressbarForm(Environment.GetCommandLineArgs(), directoryId, directoryType, serverType, manualOcr, ocrLanguage) { authInfo = authInfo }.Show();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SilentSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SilentSelectForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
