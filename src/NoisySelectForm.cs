/*
 * Supplies the send step of the shared select form for either one CSV file or a folder of card
 * images. Send checks the chosen path against the selected mode, validates a CSV through
 * CsvCheckerClass, then opens NoisyProgressbarForm and starts the file or folder upload on it.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace WindowsFormsApplication3
{
    /// <summary>
    /// 取り込み CSV（ファイル）または名刺画像のフォルダを選んで NoisyProgressbarForm で送信する。
    /// 送信後もこの画面は開いたまま、続けて取り込める。
    /// </summary>
    public class NoisySelectForm : SelectFormBase
    {
        private GroupBox sourceGroupBox;
        internal RadioButton fileRadioButton;
        internal RadioButton folderRadioButton;
        internal TextBox pathTextBox;
        private Button browseButton;
        private Label memoLabel;
        internal TextBox memoTextBox;
        internal CheckBox imageCutCheckBox;

        public NoisySelectForm()
        {
            InitializeComponent();
            Text = "名刺の取り込み";
        }

        protected override void Send(string directoryId, string directoryType, string manualOcr, string ocrLanguage)
        {
            string path = pathTextBox.Text;
            // A file must exist in file mode and a directory in folder mode, so a folder path
            // entered in file mode is rejected.
            if (fileRadioButton.Checked ? !File.Exists(path) : !Directory.Exists(path))
            {
                MessageBox.Show("取り込むファイルまたはフォルダを選択してください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            //CSV の内容を確認
            if (fileRadioButton.Checked)
            {
                var csvChecker = new CsvCheckerClass();
                // Only "noaccess" and "NG" stop here; any other result goes on to the per-column
                // value check, whose message comes from the checker.
                switch (csvChecker.ExcelClass(path))
                {
                    case "noaccess":
                        MessageBox.Show("ファイルを開けません。\nほかのアプリケーションで開いていないかご確認ください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    case "NG":
                        MessageBox.Show("氏名（姓）・氏名（名）の列がありません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                }
                if (!csvChecker.column_value())
                {
                    MessageBox.Show(csvChecker.ErrorMessage, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            string imageCut = imageCutCheckBox.Checked ? "true" : "false";
            // serverType comes from the base form's settings load; the memo text is passed in
            // folder mode too, since disabling the box does not clear it.
            var progressbarForm = new NoisyProgressbarForm(directoryId, directoryType, path, serverType, memoTextBox.Text, imageCut, manualOcr, ocrLanguage) { authInfo = authInfo };
            progressbarForm.Show();
            // The progress form is shown before the upload is started on it.
            if (fileRadioButton.Checked)
            {
                progressbarForm.ProgressFileSend();
            }
            else
            {
                progressbarForm.ProgressFolderSend();
            }
        }

        /// <summary>
        /// Wired only to fileRadioButton, but checking the folder button unchecks it, so this runs
        /// on either switch.
        /// </summary>
        private void sourceRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            //メモは CSV の取り込みのみ
            memoTextBox.Enabled = fileRadioButton.Checked;
        }

        /// <summary>
        /// Cancelling either dialog leaves the current path unchanged.
        /// </summary>
        private void browseButton_Click(object sender, EventArgs e)
        {
            if (fileRadioButton.Checked)
            {
                using (var dialog = new OpenFileDialog() { Filter = "CSVファイル (*.csv)|*.csv|すべてのファイル (*.*)|*.*" })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        pathTextBox.Text = dialog.FileName;
                    }
                }
            }
            else
            {
                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        pathTextBox.Text = dialog.SelectedPath;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the base constructor has created settingButton and sendButton, so they can be
        /// moved here; this ClientSize replaces the base height.
        /// </summary>
        private void InitializeComponent()
        {
            this.sourceGroupBox = new System.Windows.Forms.GroupBox();
            this.fileRadioButton = new System.Windows.Forms.RadioButton();
            this.folderRadioButton = new System.Windows.Forms.RadioButton();
            this.pathTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.memoLabel = new System.Windows.Forms.Label();
            this.memoTextBox = new System.Windows.Forms.TextBox();
            this.imageCutCheckBox = new System.Windows.Forms.CheckBox();
            this.sourceGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // fileRadioButton
            // 
            this.fileRadioButton.AutoSize = true;
            this.fileRadioButton.Checked = true;
            this.fileRadioButton.Location = new System.Drawing.Point(12, 20);
            this.fileRadioButton.Name = "fileRadioButton";
            this.fileRadioButton.TabIndex = 0;
            this.fileRadioButton.TabStop = true;
            this.fileRadioButton.Text = "ファイル";
            this.fileRadioButton.CheckedChanged += new System.EventHandler(this.sourceRadioButton_CheckedChanged);
            // 
            // folderRadioButton
            // 
            this.folderRadioButton.AutoSize = true;
            this.folderRadioButton.Location = new System.Drawing.Point(120, 20);
            this.folderRadioButton.Name = "folderRadioButton";
            this.folderRadioButton.TabIndex = 1;
            this.folderRadioButton.Text = "フォルダ";
            // 
            // pathTextBox
            // 
            this.pathTextBox.Location = new System.Drawing.Point(12, 45);
            this.pathTextBox.Name = "pathTextBox";
            this.pathTextBox.Size = new System.Drawing.Size(330, 19);
            this.pathTextBox.TabIndex = 2;
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(349, 43);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 3;
            this.browseButton.Text = "参照";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // sourceGroupBox
            // 
            this.sourceGroupBox.Controls.Add(this.fileRadioButton);
            this.sourceGroupBox.Controls.Add(this.folderRadioButton);
            this.sourceGroupBox.Controls.Add(this.pathTextBox);
            this.sourceGroupBox.Controls.Add(this.browseButton);
            this.sourceGroupBox.Location = new System.Drawing.Point(12, 130);
            this.sourceGroupBox.Name = "sourceGroupBox";
            this.sourceGroupBox.Size = new System.Drawing.Size(436, 75);
            this.sourceGroupBox.TabIndex = 3;
            this.sourceGroupBox.TabStop = false;
            this.sourceGroupBox.Text = "取り込み元";
            // 
            // memoLabel
            // 
            this.memoLabel.AutoSize = true;
            this.memoLabel.Location = new System.Drawing.Point(12, 215);
            this.memoLabel.Name = "memoLabel";
            this.memoLabel.Text = "メモ";
            // 
            // memoTextBox
            // 
            this.memoTextBox.Location = new System.Drawing.Point(60, 212);
            this.memoTextBox.Multiline = true;
            this.memoTextBox.Name = "memoTextBox";
            this.memoTextBox.Size = new System.Drawing.Size(388, 40);
            this.memoTextBox.TabIndex = 4;
            // 
            // imageCutCheckBox
            // 
            this.imageCutCheckBox.AutoSize = true;
            this.imageCutCheckBox.Location = new System.Drawing.Point(60, 260);
            this.imageCutCheckBox.Name = "imageCutCheckBox";
            this.imageCutCheckBox.TabIndex = 5;
            this.imageCutCheckBox.Text = "画像分割";
            // 
            // settingButton, sendButton（共通部分のボタンを取り込み元の下へ）
            // 
            this.settingButton.Location = new System.Drawing.Point(12, 288);
            this.sendButton.Location = new System.Drawing.Point(373, 288);
            // 
            // NoisySelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 323);
            this.Controls.Add(this.sourceGroupBox);
            this.Controls.Add(this.memoLabel);
            this.Controls.Add(this.memoTextBox);
            this.Controls.Add(this.imageCutCheckBox);
            this.Name = "NoisySelectForm";
            this.sourceGroupBox.ResumeLayout(false);
            this.sourceGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
