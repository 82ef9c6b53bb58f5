/*
 * Uploads business-card data to a server one item at a time while showing progress:
 * ProgressFileSend sends the records read from an import file, and ProgressFolderSend sends each
 * image file in a folder. The constructor stores the ids, path and OCR flags in static fields that
 * both send methods read, and authInfo must be set before either send method runs. Each loop step
 * checks the shared cancellation token, waits while the cancel confirmation is open, sends one
 * item, counts an OK or NG answer, advances the bar and pauses one second. The cancel button and a
 * user close both ask for confirmation, cancel the token and report sent, failed and unsent
 * counts.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using WindowsFormsApplication3.Extensions;


namespace WindowsFormsApplication3
{
    public class NoisyProgressbarForm : Form
    {
        /// <summary>
        /// Number of items to send; it is also the total shown in every result box.
        /// </summary>
        private int progressBarMax;
        /// <summary>
        /// Success and failure counts; the items still unsent are progressBarMax - resultOk -
        /// resultNg.
        /// </summary>
        private int resultOk;
        private int resultNg;
        /// <summary>
        /// While true, both send loops hold the same index and retry it each second without sending
        /// anything.
        /// </summary>
        private bool ConfirmationWizard;//確認ウィザードが呼び出されているか
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        public AuthInfo authInfo { get; set; }

        /// <summary>
        /// These are static, so creating another form overwrites the values for every instance.
        /// </summary>
        private static string _commonId = null;
        private static string _adddirectorytype = null;
        private static string _importPath = null;
        private static string _servertype = null;
        /// <summary>
        /// An empty string means the matching form field is left out of the folder upload.
        /// </summary>
        private static string flgDivideImage = string.Empty;
        private static string flgManualOcr = string.Empty;
        private static string flgOcrLanguage = string.Empty;

        importfaileClass importfail = new importfaileClass();

        /// <summary>
        /// Shared by both send loops and both cancel paths; it is never reset, so after Cancel the
        /// loop returns at its next check.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();

        /// <summary>
        /// Only stores the arguments; no sending starts until the caller invokes one of the send
        /// methods.
        /// </summary>
        public NoisyProgressbarForm(string commonId, string adddirectorytype, string ImportPath, string ServerType, string memocomment,string imageCut,string manualOcr,string ocrLanguage)
        {
            InitializeComponent();
            Text = "送信";
            label1.Text = "処理中";
            _commonId = commonId;
            _adddirectorytype = adddirectorytype;
            _importPath = ImportPath;
            _servertype = ServerType;

            flgDivideImage = imageCut;
            flgManualOcr = manualOcr;
            flgOcrLanguage = ocrLanguage;

            //メモを追加して保持
            importfail.memocomment = memocomment;

            // Repaints the label at once instead of waiting for the message loop.
            this.label1.Update();

            return;
        }

        //取り込み結果を送信する
        internal async void ProgressFileSend()
        {
            // Runs before lastRow is read below and before any GetBizCardDataList call.
            importfail.ExcelClass(_importPath, _commonId, _adddirectorytype);

            // The header line is not counted, so a file of a header and 10 records gives 10 records
            // to send and a progress maximum of 10.
            progressBarMax = importfail.lastRow - 1;

            // プログレスバーの初期設定 
            this.progressBar1.Minimum = 0;
            // With no records the maximum is 0, the loop never runs, the result box shows 0/0, and
            // because 0 equals resultOk the import file is deleted.
            this.progressBar1.Maximum = progressBarMax;
            this.progressBar1.Value = 0;

            // プログレス実行 
            for (int i = 1; i <= progressBarMax; i++)
            {
                Logs.debug($"現在のカウント: {i}");

                //キャンセルトークンにキャンセルされているか確認する
                try { tokenSource.Token.ThrowIfCancellationRequested(); }
                catch (OperationCanceledException) { return; }

                // i-- undoes the loop increment, so after the one-second wait the same record is
                // tried again rather than skipped.
                if (ConfirmationWizard)
                {
                    i--;
                    await Task.Delay(1000);
                    continue;
                }

                //最終ループ時に閉じるボタンを押下禁止にする
                if (i == progressBarMax)
                {
                    // On the last item the cancel button is disabled, so the confirmation cannot
                    // be opened during the final send.
                    this.button1.Enabled = false;
                }

                // 送信データを取得
                var contentList = importfail.GetBizCardDataList(_importPath, _servertype);
                // Credentials are added to every item's form content.
                contentList.Add(new StringContent(authInfo.UserID), "loginId");
                contentList.Add(new StringContent(authInfo.Password), "password");

                var message = await new PacdApiClient().SendBizCardDataAsync(authInfo.HostName, contentList);

                // A reply in which "Exception" appears after its first character counts as a
                // failure without being parsed as JSON.
                if (0 < message.IndexOf("Exception"))
                {
                    resultNg += 1;
                }
                else
                {
                    // Any other reply is parsed as an Account, and only a result of "OK" counts as
                    // success.
                    var response = JsonConvert.DeserializeObject<Account>(message);
                    if (response.result == "OK")
                    {
                        resultOk += 1;


                        // The per-record file is removed only after a successful send.
                        if (File.Exists(importfail.BizCardFilePath))
                        {
                            File.Delete(importfail.BizCardFilePath);
                        }
                    }
                    else
                    {
                        resultNg += 1;
                    }
                }

                // プログレスバーに現在の進捗状況をセット
                this.progressBar1.Value = i;
                // {0,4} pads each number to four characters, for example "   3件目 /   10件中".
                label1.Text = string.Format("{0,4}件目 / {1,4}件中", i, progressBarMax);
                this.Update();
                await Task.Delay(1000);
            }

            //ここから一連の処理が完了し閉じるボタンを有効にする処理
            label1.Text = "完了しました";

            label1.Update();
            this.button1.Visible = false;

            MessageBox.Show("成　功：" + string.Format("{0,4}", resultOk) + "/" + string.Format("{0,4}", progressBarMax) + "\n失　敗：" + string.Format("{0,4}", resultNg) + "/" + string.Format("{0,4}", progressBarMax), "結果", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

            //送信する際の一時ファイル削除処理
            if (progressBarMax == resultOk)
            {
               System.IO.File.Delete(_importPath);
            }

            // Disposes the form and then closes it.
            this.Dispose();
            this.Close();
        }

        //名刺をスキャンして作成された取り込み結果送信する
        internal async void ProgressFolderSend()
        {
            // Only the top folder is searched, and only for the extensions in
            // AppConstants.ImageFileExtensions; each file is one item.
            var files = _importPath.GetFilesByExtensions(System.IO.SearchOption.TopDirectoryOnly, AppConstants.ImageFileExtensions).ToArray();

            // An empty folder gives a maximum of 0, so the loop is skipped and the result box
            // shows 0/0.
            progressBarMax = files.Length;

            // プログレスバーの初期設定 
            this.progressBar1.Minimum = 0;
            this.progressBar1.Maximum = progressBarMax;
            this.progressBar1.Value = 0;

            // プログレス実行 
            for (int i = 1; i <= progressBarMax; i++)
            {

                //キャンセルトークンにキャンセルされているか確認する
                try { tokenSource.Token.ThrowIfCancellationRequested(); }
                catch (OperationCanceledException) { return; }

                // The same pause-and-retry as in ProgressFileSend, so no image is skipped while
                // the confirmation is open.
                if (ConfirmationWizard)
                {
                    i--;
                    await Task.Delay(1000);
                    continue;
                }

                //最終ループ時に閉じるボタンを押下禁止にする
                if (i == progressBarMax)
                {
                    this.button1.Enabled = false;
                }

                var contentList = new MultipartFormDataContent();
                contentList.Add(new StringContent(authInfo.UserID), "loginId");
                contentList.Add(new StringContent(authInfo.Password), "password");
                contentList.Add(new StringContent(_adddirectorytype), "directoryType");
                // Only a cloud server with a personal directory sends the id as
                // personalDirectoryNameId; every other combination sends it as
                // commonDirectoryNameId.
                var dirKey = ((_servertype == "cloud") && (_adddirectorytype == "personal")) ? "personalDirectoryNameId" : "commonDirectoryNameId";
                contentList.Add(new StringContent(_commonId), dirKey);
                contentList.Add(new StringContent("true"), "ocrFlag");
                // Optional flags are sent only when the constructor received a non-empty value.
                if (flgDivideImage != string.Empty) {
                    contentList.Add(new StringContent(flgDivideImage), "divideImage");
                }
                if (flgManualOcr != string.Empty) {
                    contentList.Add(new StringContent(flgManualOcr), "manualOcr");
                }
                if (flgOcrLanguage != string.Empty) {
                    contentList.Add(new StringContent(flgOcrLanguage), "language");
                }

                // 送信する画像データのパスを取得　
                string filename = files[i - 1];                               // フルパス
                string filenm = System.IO.Path.GetFileName(filename);    // ファイルの名前 

                // A file stream is opened for each image.
                var streamContent = new StreamContent(File.OpenRead(filename));
                streamContent.Headers.Add("Content-Type", "application/octet-stream");

                //Stream読み込みデータをbyte配列型に変換
                //画像ファイルで送られる為にファイルとして読み込
                //送る前にString型に変換して結合しMIMEメディアタイプの形式にする事で画像ファイル扱いで送信させる
                //エンコードはUTF8形式
                byte[] content_disposition = System.Text.Encoding.UTF8.GetBytes("form-data; name=" + "\"" + "bigImage" + "\"" + "; filename=" + "\"" + filenm + "\"");
                string content_dispositionTEXT = "";
                // Each UTF-8 byte becomes one char, so a non-ASCII file name goes into the header
                // as its raw byte sequence; one three-byte Japanese character becomes three
                // characters.
                foreach (byte b in content_disposition)
                {
                    content_dispositionTEXT += (char)b;
                }
                streamContent.Headers.Add("Content-Disposition", content_dispositionTEXT);

                // Adds the image part under the name bigImage with the file's own name.
                contentList.Add(streamContent, "bigImage", filenm);

                var message = await new PacdApiClient().SendBizCardAsync(authInfo.HostName, contentList);
                // Only an answer whose result is OK counts as success, and the source image is then
                // deleted.
                if (AppCommon.IsResultOK(message))
                {
                    resultOk += 1;
                    File.Delete(files[i - 1]);
                }
                else
                {
                    resultNg += 1;
                }

                // プログレスバーに現在の進捗状況をセット
                this.progressBar1.Value = i;
                label1.Text = string.Format("{0,4}件目 / {1,4}件中", i, progressBarMax);
                this.Update();
                await Task.Delay(1000);
            }

            //ここから一連の処理が完了し閉じるボタンを有効にする処理
            label1.Text = "完了しました";

            label1.Update();
            this.button1.Visible = false;

            // DefaultDesktopOnly shows the box on the default desktop. Unlike file mode, nothing
            // is deleted here apart from each successfully sent image.
            MessageBox.Show("成　功：" + string.Format("{0,4}", resultOk) + "/" + string.Format("{0,4}", progressBarMax) + "\n失　敗：" + string.Format("{0,4}", resultNg) + "/" + string.Format("{0,4}", progressBarMax), "結果", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);

            this.Dispose();
            this.Close();
        }

        //キャンセルボタン押下時
        private async void button1_Click(object sender, EventArgs e)
        {
            //クリックされて初めて確認ウィザートが呼び出される
            ConfirmationWizard = true;

            // Assigned inside the lambda below and read after the await.
            DialogResult wizard = DialogResult.None;

            // Showing the box on a worker thread keeps the UI thread free, so the send loop keeps
            // ticking and sees ConfirmationWizard instead of freezing.
            await Task.Run(()=>
            {
                wizard = MessageBox.Show("インポートを中止しますか？", "確認", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            });

            if (wizard == DialogResult.OK)
            {

                // The loop returns at its next token check without showing its own result box;
                // this handler shows it instead.
                tokenSource.Cancel();

                label1.Text = "キャンセルしました。";
                label1.Update();

                // For example, 10 items with 4 OK and 1 NG give 5 unsent.
                MessageBox.Show("成　功：" + string.Format("{0,4}", resultOk) + "/" + string.Format("{0,4}", progressBarMax) + "\n失　敗：" + string.Format("{0,4}", resultNg) + "/" + string.Format("{0,4}", progressBarMax) + "\n未送信：" + string.Format("{0,4}", progressBarMax - resultOk - resultNg) + "/" + string.Format("{0,4}", progressBarMax), "結果", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);

                this.Dispose();
                this.Close();
            }
            else
            {
                // Declining resumes the loop from the item it was holding.
                ConfirmationWizard = false;
            }
        }

        //閉じるイベント
        private void NoisyProgressbarForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult wizard;

            // Every reason except UserClosing lets the form close and calls Application.Exit.
            switch (e.CloseReason)
            {
                //Windows のシャットダウン時
                case CloseReason.WindowsShutDown:
                    e.Cancel = false;
                    Application.Exit();
                    break;
                //[アプリケーションケースからフォームが閉じられようとしたとき]
                //・タスクバーのこのアイテムを右クリックして、[閉じる] をクリック
                //・フォームの [閉じる] ボタンをクリック
                //・キーボードの ALT + F4 を押下した
                case CloseReason.UserClosing:
                    // Closing is allowed by default and is blocked below only if the user
                    // declines.
                    e.Cancel = false;
                    // ConfirmationWizard is not set on this path, so the send loop does not pause
                    // while this box is open.
                    wizard = MessageBox.Show("インポートを中止しますか？", "確認", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    if (wizard == DialogResult.OK)
                    {

                        // Same cancel sequence as button1_Click: cancel the token, show the
                        // counts, then dispose and close.
                        tokenSource.Cancel();

                        label1.Text = "キャンセルしました。";
                        label1.Update();

                        MessageBox.Show("成　功：" + string.Format("{0,4}", resultOk) + "/" + string.Format("{0,4}", progressBarMax) + "\n失　敗：" + string.Format("{0,4}", resultNg) + "/" + string.Format("{0,4}", progressBarMax) + "\n未送信：" + string.Format("{0,4}", progressBarMax - resultOk - resultNg) + "/" + string.Format("{0,4}", progressBarMax), "結果", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                        this.Dispose();
                        this.Close();
                    }
                    else
                    {
                        // Declining keeps the form open and sending continues.
                        e.Cancel = true;
                    }
                    break;

                //Windows タスクマネージャの終了時
                case CloseReason.TaskManagerClosing:
                    e.Cancel = false;
                    Application.Exit();
                    break;
                //オーナーフォームが閉じられようとする時
                case CloseReason.FormOwnerClosing:
                    e.Cancel = false;
                    Application.Exit();
                    break;
                //Application.Exit メソッドが呼び出された時
                case CloseReason.ApplicationExitCall:
                    e.Cancel = false;
                    Application.Exit();
                    break;

            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components container when it exists, then the form's own
            // resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the bar, label and cancel button. Setting equal minimum and maximum sizes and
        /// turning off the maximize box fixes the window size, and both the Click and FormClosing
        /// handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoisyProgressbarForm));
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 27);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(436, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 87);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "label1";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(373, 106);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "キャンセル";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // NoisyProgressbarForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(460, 141);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(476, 180);
            this.MinimumSize = new System.Drawing.Size(476, 180);
            this.Name = "NoisyProgressbarForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NoisyProgressbarForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
