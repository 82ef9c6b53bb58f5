/*
 * Uploads a batch of business-card image files one by one to the server and shows progress,
 * counting successes and failures. The file paths arrive as an argument array whose first element
 * is skipped. The directory, server type and OCR options given to the constructor are kept in
 * static fields and used for every request. Loading the form starts the send loop, which stops
 * early only when the cancel button or a confirmed user close cancels the shared token. Each
 * successfully sent file is deleted from disk and dropped from postdata_change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using WindowsFormsApplication3.Proxy;

namespace WindowsFormsApplication3
{
    public partial class SilentProgressbarForm : Form
    {
        /// <summary>
        /// Must be set before the form loads; the send loop reads host, user and password from it
        /// for every file.
        /// </summary>
        public AuthInfo authInfo { get; set; }
        string[] postdata;
        /// <summary>
        /// Starts as the same array as postdata and is replaced by a new array on each success, so
        /// postdata itself is not changed and index n stays valid during the loop.
        /// </summary>
        public string[] postdata_change;

        System.Threading.CancellationTokenSource tokenSource = new System.Threading.CancellationTokenSource();

        int progressBarMax;
        int resultOk, resultNg;

        /// <summary>
        /// These are static, so constructing another instance replaces them for any instance still
        /// sending.
        /// </summary>
        private static string _commonid;
        private static string _adddirectorytype;
        private static string _servertype;
        private static string flgManualOcr = string.Empty;
        private static string flgOcrLanguage = string.Empty;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="args"></param>
        public SilentProgressbarForm(string[] args, string CommonID, string AddDirectoryType, string ServerType, string manualOcr, string ocrLanguage)
        {
            InitializeComponent();
            this.Text = "送信";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;

            _commonid = CommonID;
            _adddirectorytype = AddDirectoryType;
            _servertype = ServerType;

            flgManualOcr = manualOcr;
            flgOcrLanguage = ocrLanguage;

            this.postdata = args;
            // Element 0 is not a file to send. With 4 arguments there are 3 files, sent as indexes
            // 1 to 3, and the bar runs from 0 to 3.
            this.progressBarMax = args.Length - 1;

            progressBar1.Minimum = 0;
            progressBar1.Maximum = this.progressBarMax;
            progressBar1.Value = 0;

            label1.Text = "処理中";
            label1.Update();

        }

        /// <summary>
        /// 送信用フォーム
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SilentProgressbarForm_Load(object sender, EventArgs e)
        {
            //サイトの送信処理メソッド
            ProgressSend();

        }

        private async void ProgressSend()
        {
            postdata_change = postdata;

            for (int n = 1; n <= progressBarMax; n++)
            {
                try
                {
                    // Cancellation is checked only between files; a send already in progress is
                    // awaited to its end and counted.
                    tokenSource.Token.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException)
                {
                    return;
                }

                MultipartFormDataContent multipartContent = new MultipartFormDataContent();
                multipartContent.Add(new StringContent(authInfo.UserID), "loginId");
                multipartContent.Add(new StringContent(authInfo.Password), "password");
                multipartContent.Add(new StringContent(_adddirectorytype), "directoryType");

                // Only a cloud server with the personal directory type names the ID field
                // personalDirectoryNameId. Any other server type with personal, or any common
                // type, sends it as commonDirectoryNameId.
                string dirKey = (_servertype == "cloud") && (_adddirectorytype == "personal") ? "personalDirectoryNameId" : "commonDirectoryNameId";
                multipartContent.Add(new StringContent(_commonid), dirKey);
                multipartContent.Add(new StringContent("true"), "ocrFlag");
                multipartContent.Add(new StringContent("false"), "divideImage");

                // An empty option string leaves the field out of the request.
                if (flgManualOcr != string.Empty)
                {
                    //OCR補正要否のパラメータを付与する
                    multipartContent.Add(new StringContent(flgManualOcr), "manualOcr");
                }
                if (flgOcrLanguage != string.Empty)
                {
                    //言語コードのパラメータを付与する
                    multipartContent.Add(new StringContent(flgOcrLanguage), "language");
                }


                //ファイルパス取得
                string filepath = postdata[n];
                // ファイル名取得
                string _filename = Path.GetFileName(filepath);

                StreamContent streamContent = new StreamContent(File.OpenRead(filepath));
                streamContent.Headers.Add("Content-Type", "application/octet-stream");
                // Each UTF-8 byte of the header becomes one char of the same value, so the header
                // string carries raw UTF-8 bytes. An ASCII name such as a.jpg is unchanged, while
                // each non-ASCII character becomes two or more chars in the 0–255 range.
                string _disposition = "form-data; name=\"bigImage\"; filename=\"" + _filename + "\"";
                Byte[] utf8Bytes = System.Text.Encoding.UTF8.GetBytes(_disposition);
                _disposition = "";
                foreach (Byte b in utf8Bytes)
                {
                    _disposition += (((Char)b).ToString());
                }
                streamContent.Headers.Add("Content-Disposition", _disposition);
                multipartContent.Add(streamContent, "bigImage", _filename);

                var response = await new PacdApiClient().SendBizCardAsync(authInfo.HostName, multipartContent);
                // Only an answer whose result is OK counts as success.
                if (AppCommon.IsResultOK(response))
                {
                    //送信が成功した場合
                    resultOk ++;
                    // The source file is deleted only after an OK result; a failed file stays on
                    // disk.
                    System.IO.File.Delete(postdata[n]);

                    List<string> post = new List<string>(postdata_change);
                    post.Remove(postdata[n]);
                    postdata_change = post.ToArray();
                }
                else
                {
                    //送信が失敗した場合
                    resultNg++;
                }
                progressBar1.Value=n;
                progressBar1.Update();
                label1.Text = string.Format("{0,4}件目 / {1,4}件中",n,progressBarMax);
                label1.Update();

                // Pauses one second after every file, including the last, before the next request
                // or the summary.
                await Task.Delay(1000);
            }

            button1.Visible = false;
            label1.Text = "完了しました";
            label1.Update();

            // Counts are shown out of progressBarMax, the number of files. DefaultDesktopOnly
            // shows the box on the default desktop instead of owning it by this form.
            MessageBox.Show(string.Format("成　功：{0,4}/{2,4}\n失　敗：{1,4}/{2,4}", resultOk, resultNg,progressBarMax),
                                                "結果",
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Asterisk,
                                                MessageBoxDefaultButton.Button1,
                                                MessageBoxOptions.DefaultDesktopOnly);

            Dispose();
            Close();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("インポートを中止しますか？", "確認", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
            {
                tokenSource.Cancel();
                // The unsent count is derived: with 10 files, 4 OK and 1 failed, 5 are reported
                // unsent.
                MessageBox.Show(string.Format("成　功：{0,4}/{3,4}\n失　敗：{1,4}/{3,4}\n未送信：{2,4}/{3,4}", resultOk, resultNg, progressBarMax - resultOk - resultNg, progressBarMax),
                                                "結果",
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Asterisk);
                Dispose();
                Close();
            }

        }

        private void SilentProgressbarForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            switch (e.CloseReason)
            {
                // System-initiated closes end the whole application through Application.Exit,
                // which stops the message loop Program.Main started without a main form.
                case CloseReason.WindowsShutDown:
                    e.Cancel = false;
                    Application.Exit();

                    break;

                case CloseReason.UserClosing:
                    e.Cancel = false;
                    // A user close goes through the same confirmation as the cancel button.
                    // Declining sets Cancel, so the form stays open and sending continues.
                    if (MessageBox.Show("インポートを中止しますか？", "確認", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                    {
                        tokenSource.Cancel();
                        MessageBox.Show(string.Format("成　功：{0,4}/{3,4}\n失　敗：{1,4}/{3,4}\n未送信：{2,4}/{3,4}", resultOk, resultNg, progressBarMax - resultOk - resultNg, progressBarMax),
                                                        "結果",
                                                        MessageBoxButtons.OK, 
                                                        MessageBoxIcon.Asterisk);
                        Dispose();
                        Close();
                    }
                    else
                        e.Cancel = true;
                    break;

                case CloseReason.TaskManagerClosing:
                    e.Cancel = false;
                    Application.Exit();

                    break;
                case CloseReason.FormOwnerClosing:
                    e.Cancel = false;
                    Application.Exit();

                    break;

                case CloseReason.ApplicationExitCall:
                    e.Cancel = false;
                    Application.Exit();

                    break;

                case CloseReason.None:
                    break;
                case CloseReason.MdiFormClosing:
                    break;
                default:
                    break;
            }
        }


    }
}
