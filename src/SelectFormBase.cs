/*
 * Holds the destination, OCR and settings controls shared by both select forms and leaves the
 * upload itself to Send. On load it reads the server type, fills the OCR language list from
 * authInfo and fetches the directory list from the server. The send button resolves the chosen
 * directory's id and type and passes them with the OCR choice to Send.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace WindowsFormsApplication3
{
    /// <summary>
    /// NoisySelectForm と SilentSelectForm に共通の部分：送信先（共有／個人と電話帳）、OCR の指定、
    /// 一般設定、送信ボタン。閉じるとアプリケーションを終了する。
    /// </summary>
    public abstract class SelectFormBase : Form
    {
        /// <summary>
        /// Must be set before the form loads, since LoadSettings reads its OcrTypes and
        /// credentials.
        /// </summary>
        public AuthInfo authInfo { get; set; }
        public bool isAutoLoggedIn { get; set; }

        /// <summary>
        /// Reread from the settings file on every LoadSettings, so it follows a re-login.
        /// </summary>
        protected string serverType;

        private System.ComponentModel.IContainer components = null;
        private GroupBox directoryGroupBox;
        internal RadioButton commonRadioButton;
        internal RadioButton personalRadioButton;
        internal ComboBox directoryComboBox;
        internal CheckBox manualOcrCheckBox;
        private Label languageLabel;
        internal ComboBox languageComboBox;
        internal Button settingButton;
        internal Button sendButton;

        protected SelectFormBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 送信先と OCR の指定が済んだ後の送信処理。manualOcr と ocrLanguage は OCR が使えない場合は空文字
        /// </summary>
        protected abstract void Send(string directoryId, string directoryType, string manualOcr, string ocrLanguage);

        private void SelectFormBase_Load(object sender, EventArgs e)
        {
            // LoginForm opens these forms with isAutoLoggedIn false, so from there the settings
            // button stays hidden.
            settingButton.Visible = isAutoLoggedIn;
            LoadSettings();
        }

        //サーバー種別、OCR の指定、電話帳一覧を読み込む
        private void LoadSettings()
        {
            serverType = AppCommon.LoadFromBinaryFile().ServerType;

            // OcrTypes is a comma-separated list; "A,B" gives two items with A selected, while
            // null or empty disables both OCR controls.
            bool ocr = !string.IsNullOrEmpty(authInfo.OcrTypes);
            manualOcrCheckBox.Enabled = ocr;
            languageComboBox.Enabled = ocr;
            languageComboBox.Items.Clear();
            if (ocr)
            {
                languageComboBox.Items.AddRange(authInfo.OcrTypes.Split(','));
                languageComboBox.SelectedIndex = 0;
            }

            LoadDirectoryList();
        }

        //共有または個人の電話帳一覧を取得
        private async void LoadDirectoryList()
        {
            // Clearing first drops the old list and selection before the await, so a failed
            // request leaves the box empty.
            directoryComboBox.Items.Clear();
            var apiClient = new PacdApiClient();
            try
            {
                if (personalRadioButton.Checked)
                {
                    var json = await apiClient.ListPersonalDirectoryAsync(authInfo.HostName, authInfo.UserID, authInfo.Password);
                    // The combo box shows each item's name member; only JsonException is caught
                    // here.
                    directoryComboBox.Items.AddRange(JsonConvert.DeserializeObject<List<PersonalDirectoryClass>>(json).ToArray());
                }
                else
                {
                    var json = await apiClient.ListCommonDirectoryAsync(authInfo.HostName, authInfo.UserID, authInfo.Password);
                    directoryComboBox.Items.AddRange(JsonConvert.DeserializeObject<List<CommonDirectoryClass>>(json).ToArray());
                }
            }
            catch (JsonException)
            {
                MessageBox.Show("電話帳の一覧を取得できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// CheckedChanged fires on both check and uncheck, so switching either way reloads the
        /// list.
        /// </summary>
        private void personalRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            LoadDirectoryList();
        }

        //一般設定を開き、ログインし直した場合は読み込み直す
        private void settingButton_Click(object sender, EventArgs e)
        {
            // With openedAtStartup false, a successful login closes this dialog with
            // DialogResult.OK instead of opening another select form.
            using (var loginForm = new LoginForm() { openedAtStartup = false })
            {
                if (loginForm.ShowDialog(this) == DialogResult.OK)
                {
                    authInfo = loginForm.authInfo;
                    LoadSettings();
                }
            }
        }

        private void sendButton_Click(object sender, EventArgs e)
        {
            var selected = directoryComboBox.SelectedItem;
            if (selected == null)
            {
                MessageBox.Show("送信先の電話帳を選択してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Items are PersonalDirectoryClass or CommonDirectoryClass, depending on which list
            // was loaded.
            var directoryId = (selected as PersonalDirectoryClass)?.id ?? ((CommonDirectoryClass)selected).id;
            var directoryType = personalRadioButton.Checked ? "personal" : "common";
            // An enabled language box marks OCR as available; without it Send gets empty strings
            // for both OCR arguments.
            if (languageComboBox.Enabled)
            {
                Send(directoryId, directoryType, manualOcrCheckBox.Checked ? "true" : "false", (string)languageComboBox.SelectedItem);
            }
            else
            {
                Send(directoryId, directoryType, "", "");
            }
        }

        private void SelectFormBase_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing any select form ends the application, including the hidden startup
            // LoginForm.
            Application.Exit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.directoryGroupBox = new System.Windows.Forms.GroupBox();
            this.commonRadioButton = new System.Windows.Forms.RadioButton();
            this.personalRadioButton = new System.Windows.Forms.RadioButton();
            this.directoryComboBox = new System.Windows.Forms.ComboBox();
            this.manualOcrCheckBox = new System.Windows.Forms.CheckBox();
            this.languageLabel = new System.Windows.Forms.Label();
            this.languageComboBox = new System.Windows.Forms.ComboBox();
            this.settingButton = new System.Windows.Forms.Button();
            this.sendButton = new System.Windows.Forms.Button();
            this.directoryGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // commonRadioButton
            // 
            this.commonRadioButton.AutoSize = true;
            this.commonRadioButton.Checked = true;
            this.commonRadioButton.Location = new System.Drawing.Point(12, 20);
            this.commonRadioButton.Name = "commonRadioButton";
            this.commonRadioButton.TabIndex = 0;
            this.commonRadioButton.TabStop = true;
            this.commonRadioButton.Text = "共有";
            // 
            // personalRadioButton
            // 
            this.personalRadioButton.AutoSize = true;
            this.personalRadioButton.Location = new System.Drawing.Point(120, 20);
            this.personalRadioButton.Name = "personalRadioButton";
            this.personalRadioButton.TabIndex = 1;
            this.personalRadioButton.Text = "個人";
            this.personalRadioButton.CheckedChanged += new System.EventHandler(this.personalRadioButton_CheckedChanged);
            // 
            // directoryComboBox
            // 
            this.directoryComboBox.DisplayMember = "name";
            this.directoryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.directoryComboBox.Location = new System.Drawing.Point(12, 46);
            this.directoryComboBox.Name = "directoryComboBox";
            this.directoryComboBox.Size = new System.Drawing.Size(412, 20);
            this.directoryComboBox.TabIndex = 2;
            // 
            // directoryGroupBox
            // 
            this.directoryGroupBox.Controls.Add(this.commonRadioButton);
            this.directoryGroupBox.Controls.Add(this.personalRadioButton);
            this.directoryGroupBox.Controls.Add(this.directoryComboBox);
            this.directoryGroupBox.Location = new System.Drawing.Point(12, 12);
            this.directoryGroupBox.Name = "directoryGroupBox";
            this.directoryGroupBox.Size = new System.Drawing.Size(436, 80);
            this.directoryGroupBox.TabIndex = 0;
            this.directoryGroupBox.TabStop = false;
            this.directoryGroupBox.Text = "送信先";
            // 
            // manualOcrCheckBox
            // 
            this.manualOcrCheckBox.AutoSize = true;
            this.manualOcrCheckBox.Location = new System.Drawing.Point(24, 102);
            this.manualOcrCheckBox.Name = "manualOcrCheckBox";
            this.manualOcrCheckBox.TabIndex = 1;
            this.manualOcrCheckBox.Text = "手動補正";
            // 
            // languageLabel
            // 
            this.languageLabel.AutoSize = true;
            this.languageLabel.Location = new System.Drawing.Point(130, 104);
            this.languageLabel.Name = "languageLabel";
            this.languageLabel.Text = "言語";
            // 
            // languageComboBox
            // 
            this.languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.languageComboBox.Location = new System.Drawing.Point(170, 100);
            this.languageComboBox.Name = "languageComboBox";
            this.languageComboBox.Size = new System.Drawing.Size(100, 20);
            this.languageComboBox.TabIndex = 2;
            // 
            // settingButton
            // 
            this.settingButton.Location = new System.Drawing.Point(12, 128);
            this.settingButton.Name = "settingButton";
            this.settingButton.Size = new System.Drawing.Size(75, 23);
            this.settingButton.TabIndex = 8;
            this.settingButton.Text = "一般設定";
            this.settingButton.UseVisualStyleBackColor = true;
            this.settingButton.Click += new System.EventHandler(this.settingButton_Click);
            // 
            // sendButton
            // 
            this.sendButton.Location = new System.Drawing.Point(373, 128);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(75, 23);
            this.sendButton.TabIndex = 9;
            this.sendButton.Text = "送信";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new System.EventHandler(this.sendButton_Click);
            // 
            // SelectFormBase
            // 
            // AutoScaleDimensions と AutoScaleMode は派生フォームで設定し、共通部分と合わせて拡縮する
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(460, 163);
            this.Controls.Add(this.directoryGroupBox);
            this.Controls.Add(this.manualOcrCheckBox);
            this.Controls.Add(this.languageLabel);
            this.Controls.Add(this.languageComboBox);
            this.Controls.Add(this.settingButton);
            this.Controls.Add(this.sendButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "SelectFormBase";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SelectFormBase_FormClosed);
            this.Load += new System.EventHandler(this.SelectFormBase_Load);
            this.directoryGroupBox.ResumeLayout(false);
            this.directoryGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
