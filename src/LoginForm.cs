/*
 * Shows the general and proxy settings, prefilled from the two saved files, and logs in through
 * PacdApiClient with the entered values. On an OK result it saves both settings and builds
 * authInfo from the credentials and the OCR types the server returned. It then either hides itself
 * and opens a select form at startup, or closes with DialogResult.OK so the caller can read
 * authInfo.
 */
using System;
using System.IO;
using System.Windows.Forms;
using WindowsFormsApplication3.Proxy;

namespace WindowsFormsApplication3
{
    /// <summary>
    /// 一般設定とプロキシ設定を入力してログインする。
    /// openedAtStartup が true（起動時）はログイン後に選択画面を開き、false（選択画面の一般設定から）は
    /// authInfo を渡して DialogResult.OK で閉じる。
    /// </summary>
    public class LoginForm : Form
    {
        /// <summary>
        /// Decides what a successful login does next and whether a user close ends the application;
        /// set it before the form is shown.
        /// </summary>
        public bool openedAtStartup { get; set; }
        public AuthInfo authInfo { get; set; }

        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        internal TextBox hostNameTextBox;
        internal TextBox userIdTextBox;
        internal TextBox passwordTextBox;
        internal RadioButton cloudRadioButton;
        internal RadioButton onpremiseRadioButton;
        internal CheckBox autoLoginCheckBox;
        private GroupBox proxyGroupBox;
        internal CheckBox useProxyCheckBox;
        private Label label5;
        internal TextBox proxyHostTextBox;
        private Label label6;
        internal TextBox proxyPortTextBox;
        internal CheckBox useProxyAuthCheckBox;
        private Label label7;
        internal TextBox proxyUserTextBox;
        private Label label8;
        internal TextBox proxyPasswordTextBox;
        internal Button loginButton;

        public LoginForm()
        {
            InitializeComponent();
            Text = "一般設定";

            //保存済みの設定を表示
            if (File.Exists(AppConstants.ApplicationPropertyPath) && new FileInfo(AppConstants.ApplicationPropertyPath).Length != 0)
            {
                // Loaded only when the settings file exists and is non-empty; otherwise the fields
                // keep the designer defaults, with cloud selected.
                PACASettings settings = AppCommon.LoadFromBinaryFile();
                hostNameTextBox.Text = settings.Hostname;
                userIdTextBox.Text = settings.UserID;
                passwordTextBox.Text = settings.Password;
                // Both radio buttons share one container, so unchecking on-premise leaves cloud
                // checked; any value other than "onpremise" shows cloud.
                onpremiseRadioButton.Checked = settings.ServerType == "onpremise";
                autoLoginCheckBox.Checked = settings.AutoLogin;
            }

            string proxyJson = ProxySetting.LoadFromBinaryFile();
            // An empty string means no proxy file was saved, so the proxy fields stay blank.
            if (!string.IsNullOrEmpty(proxyJson))
            {
                ProxySettingDate proxy = ProxySetting.JsonDeserialize(proxyJson);
                useProxyCheckBox.Checked = proxy.IsProxy;
                proxyHostTextBox.Text = proxy.ProxyHostName;
                proxyPortTextBox.Text = proxy.ProxyProtID;
                useProxyAuthCheckBox.Checked = proxy.IsProxyUser;
                proxyUserTextBox.Text = proxy.ProxyUser;
                proxyPasswordTextBox.Text = proxy.ProxyPW;
            }
        }

        //ログインボタン押下時
        private async void loginButton_Click(object sender, EventArgs e)
        {
            if (hostNameTextBox.Text == "" || userIdTextBox.Text == "" || passwordTextBox.Text == "")
            {
                MessageBox.Show("ホスト名、ユーザーID、パスワードを入力してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Host and port are checked only when the proxy is enabled; the port must be text that
            // int.TryParse accepts, so "8080" passes and "80a" does not.
            if (useProxyCheckBox.Checked && (proxyHostTextBox.Text == "" || !int.TryParse(proxyPortTextBox.Text, out _)))
            {
                MessageBox.Show("プロキシのホスト名とポート番号を正しく入力してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // All proxy fields are captured even when the proxy is off, so they are saved and
            // restored as typed.
            var proxy = new ProxySettingDate()
            {
                IsProxy = useProxyCheckBox.Checked,
                ProxyHostName = proxyHostTextBox.Text,
                ProxyProtID = proxyPortTextBox.Text,
                IsProxyUser = useProxyAuthCheckBox.Checked,
                ProxyUser = proxyUserTextBox.Text,
                ProxyPW = proxyPasswordTextBox.Text
            };

            // Disabling the button during the await keeps a second click or Enter press from
            // starting another login.
            loginButton.Enabled = false;
            PacdLoginResponse pacdLoginResponse = await new PacdApiClient().LoginAsync(hostNameTextBox.Text, userIdTextBox.Text, passwordTextBox.Text, proxy);
            loginButton.Enabled = true;

            // A null response fails both comparisons and falls through to the connection error
            // branch.
            if (pacdLoginResponse?.Result == "OK")
            {
                // Settings are saved only after the server accepts them, so a failed login leaves
                // the previous files untouched.
                AppCommon.SaveToBinaryFile(new PACASettings()
                {
                    Hostname = hostNameTextBox.Text,
                    UserID = userIdTextBox.Text,
                    Password = passwordTextBox.Text,
                    AutoLogin = autoLoginCheckBox.Checked,
                    ServerType = cloudRadioButton.Checked ? "cloud" : "onpremise"
                });
                ProxySetting.SaveToBinaryFile(ProxySetting.JsonSerialize(proxy));

                authInfo = new AuthInfo() { HostName = hostNameTextBox.Text, UserID = userIdTextBox.Text, Password = passwordTextBox.Text, OcrTypes = pacdLoginResponse.ocrTypes };

                if (openedAtStartup)
                {
                    // Hidden rather than closed, so FormClosed does not run and exit the
                    // application while the select form is open.
                    Hide();
                    // 引数（画像ファイル）付きで起動された場合はサイレント送信
                    if (Environment.GetCommandLineArgs().Length > 1)
                    {
                        // Reached when GetCommandLineArgs holds more than the program path, which
                        // it always lists first.
                        new SilentSelectForm() { authInfo = authInfo, isAutoLoggedIn = false }.Show();
                    }
                    else
                    {
                        new NoisySelectForm() { authInfo = authInfo, isAutoLoggedIn = false }.Show();
                    }
                }
                else
                {
                    // Setting DialogResult lets ShowDialog in the select form see OK and reload
                    // with the new authInfo.
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            else if (pacdLoginResponse?.Result == "NG")
            {
                MessageBox.Show("認証に失敗しました。\n一般設定を再度ご確認ください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                // Reached for a null response or any result other than OK and NG; IsErrorProxy on
                // the reason picks which settings the message points to.
                var message = AppCommon.IsErrorProxy(pacdLoginResponse?.Reason) ? "プロキシ設定" : "一般設定";
                MessageBox.Show($"サーバに接続できません。\n{message}を再度ご確認ください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //起動時のログイン画面をユーザーが閉じた場合は終了
        private void LoginForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Only the startup instance ends the application; as a dialog, closing it just returns
            // to the select form without OK.
            if (openedAtStartup && e.CloseReason == CloseReason.UserClosing)
            {
                Application.Exit();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both passwords are masked, cloud is checked by default, and AcceptButton makes Enter
        /// press the login button.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.hostNameTextBox = new System.Windows.Forms.TextBox();
            this.userIdTextBox = new System.Windows.Forms.TextBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.cloudRadioButton = new System.Windows.Forms.RadioButton();
            this.onpremiseRadioButton = new System.Windows.Forms.RadioButton();
            this.autoLoginCheckBox = new System.Windows.Forms.CheckBox();
            this.proxyGroupBox = new System.Windows.Forms.GroupBox();
            this.useProxyCheckBox = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.proxyHostTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.proxyPortTextBox = new System.Windows.Forms.TextBox();
            this.useProxyAuthCheckBox = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.proxyUserTextBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.proxyPasswordTextBox = new System.Windows.Forms.TextBox();
            this.loginButton = new System.Windows.Forms.Button();
            this.proxyGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Text = "ホスト名";
            // 
            // hostNameTextBox
            // 
            this.hostNameTextBox.Location = new System.Drawing.Point(110, 12);
            this.hostNameTextBox.Name = "hostNameTextBox";
            this.hostNameTextBox.Size = new System.Drawing.Size(270, 19);
            this.hostNameTextBox.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 43);
            this.label2.Name = "label2";
            this.label2.Text = "ユーザーID";
            // 
            // userIdTextBox
            // 
            this.userIdTextBox.Location = new System.Drawing.Point(110, 40);
            this.userIdTextBox.Name = "userIdTextBox";
            this.userIdTextBox.Size = new System.Drawing.Size(270, 19);
            this.userIdTextBox.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 71);
            this.label3.Name = "label3";
            this.label3.Text = "パスワード";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Location = new System.Drawing.Point(110, 68);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new System.Drawing.Size(270, 19);
            this.passwordTextBox.TabIndex = 2;
            this.passwordTextBox.UseSystemPasswordChar = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 99);
            this.label4.Name = "label4";
            this.label4.Text = "サーバー種別";
            // 
            // cloudRadioButton
            // 
            this.cloudRadioButton.AutoSize = true;
            this.cloudRadioButton.Checked = true;
            this.cloudRadioButton.Location = new System.Drawing.Point(110, 97);
            this.cloudRadioButton.Name = "cloudRadioButton";
            this.cloudRadioButton.TabIndex = 3;
            this.cloudRadioButton.TabStop = true;
            this.cloudRadioButton.Text = "クラウド";
            // 
            // onpremiseRadioButton
            // 
            this.onpremiseRadioButton.AutoSize = true;
            this.onpremiseRadioButton.Location = new System.Drawing.Point(230, 97);
            this.onpremiseRadioButton.Name = "onpremiseRadioButton";
            this.onpremiseRadioButton.TabIndex = 4;
            this.onpremiseRadioButton.Text = "オンプレミス";
            // 
            // autoLoginCheckBox
            // 
            this.autoLoginCheckBox.AutoSize = true;
            this.autoLoginCheckBox.Location = new System.Drawing.Point(110, 122);
            this.autoLoginCheckBox.Name = "autoLoginCheckBox";
            this.autoLoginCheckBox.TabIndex = 5;
            this.autoLoginCheckBox.Text = "自動ログイン";
            // 
            // useProxyCheckBox
            // 
            this.useProxyCheckBox.AutoSize = true;
            this.useProxyCheckBox.Location = new System.Drawing.Point(12, 20);
            this.useProxyCheckBox.Name = "useProxyCheckBox";
            this.useProxyCheckBox.TabIndex = 0;
            this.useProxyCheckBox.Text = "プロキシを使用する";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 48);
            this.label5.Name = "label5";
            this.label5.Text = "ホスト";
            // 
            // proxyHostTextBox
            // 
            this.proxyHostTextBox.Location = new System.Drawing.Point(98, 45);
            this.proxyHostTextBox.Name = "proxyHostTextBox";
            this.proxyHostTextBox.Size = new System.Drawing.Size(150, 19);
            this.proxyHostTextBox.TabIndex = 1;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(258, 48);
            this.label6.Name = "label6";
            this.label6.Text = "ポート";
            // 
            // proxyPortTextBox
            // 
            this.proxyPortTextBox.Location = new System.Drawing.Point(298, 45);
            this.proxyPortTextBox.Name = "proxyPortTextBox";
            this.proxyPortTextBox.Size = new System.Drawing.Size(58, 19);
            this.proxyPortTextBox.TabIndex = 2;
            // 
            // useProxyAuthCheckBox
            // 
            this.useProxyAuthCheckBox.AutoSize = true;
            this.useProxyAuthCheckBox.Location = new System.Drawing.Point(12, 75);
            this.useProxyAuthCheckBox.Name = "useProxyAuthCheckBox";
            this.useProxyAuthCheckBox.TabIndex = 3;
            this.useProxyAuthCheckBox.Text = "プロキシ認証を使用する";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 103);
            this.label7.Name = "label7";
            this.label7.Text = "ユーザー";
            // 
            // proxyUserTextBox
            // 
            this.proxyUserTextBox.Location = new System.Drawing.Point(98, 100);
            this.proxyUserTextBox.Name = "proxyUserTextBox";
            this.proxyUserTextBox.Size = new System.Drawing.Size(258, 19);
            this.proxyUserTextBox.TabIndex = 4;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 131);
            this.label8.Name = "label8";
            this.label8.Text = "パスワード";
            // 
            // proxyPasswordTextBox
            // 
            this.proxyPasswordTextBox.Location = new System.Drawing.Point(98, 128);
            this.proxyPasswordTextBox.Name = "proxyPasswordTextBox";
            this.proxyPasswordTextBox.Size = new System.Drawing.Size(258, 19);
            this.proxyPasswordTextBox.TabIndex = 5;
            this.proxyPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // proxyGroupBox
            // 
            this.proxyGroupBox.Controls.Add(this.useProxyCheckBox);
            this.proxyGroupBox.Controls.Add(this.label5);
            this.proxyGroupBox.Controls.Add(this.proxyHostTextBox);
            this.proxyGroupBox.Controls.Add(this.label6);
            this.proxyGroupBox.Controls.Add(this.proxyPortTextBox);
            this.proxyGroupBox.Controls.Add(this.useProxyAuthCheckBox);
            this.proxyGroupBox.Controls.Add(this.label7);
            this.proxyGroupBox.Controls.Add(this.proxyUserTextBox);
            this.proxyGroupBox.Controls.Add(this.label8);
            this.proxyGroupBox.Controls.Add(this.proxyPasswordTextBox);
            this.proxyGroupBox.Location = new System.Drawing.Point(12, 150);
            this.proxyGroupBox.Name = "proxyGroupBox";
            this.proxyGroupBox.Size = new System.Drawing.Size(368, 160);
            this.proxyGroupBox.TabIndex = 6;
            this.proxyGroupBox.TabStop = false;
            this.proxyGroupBox.Text = "プロキシ設定";
            // 
            // loginButton
            // 
            this.loginButton.Location = new System.Drawing.Point(305, 322);
            this.loginButton.Name = "loginButton";
            this.loginButton.Size = new System.Drawing.Size(75, 23);
            this.loginButton.TabIndex = 7;
            this.loginButton.Text = "ログイン";
            this.loginButton.UseVisualStyleBackColor = true;
            this.loginButton.Click += new System.EventHandler(this.loginButton_Click);
            // 
            // LoginForm
            // 
            this.AcceptButton = this.loginButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(392, 357);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.hostNameTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.userIdTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cloudRadioButton);
            this.Controls.Add(this.onpremiseRadioButton);
            this.Controls.Add(this.autoLoginCheckBox);
            this.Controls.Add(this.proxyGroupBox);
            this.Controls.Add(this.loginButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "LoginForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LoginForm_FormClosed);
            this.proxyGroupBox.ResumeLayout(false);
            this.proxyGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
