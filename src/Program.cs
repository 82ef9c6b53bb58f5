/*
 * Starts the application: it creates a desktop shortcut if none exists, then decides which single
 * form to open from the stored general settings. With settings present and auto-login on, it logs
 * in synchronously before any form exists. On success it passes the host, credentials and the
 * server's OCR types to a selection form, choosing the silent one when command-line arguments are
 * given. Any other outcome opens the login form, after a message box for a failed or unreachable
 * login. Application.Run is started without a main form, so the loop keeps running after windows
 * close until Application.Exit is called.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
namespace WindowsFormsApplication3
{
    static class Program
    {
        enum FormType
        {
            LoginForm,
            NoisySelectForm,
            SilentSelectForm
        }

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            LoginForm loginForm = null;
            NoisySelectForm noisySelectForm = null;
            SilentSelectForm silentSelectForm = null;
            var authInfo = new AuthInfo();

            CreateShortcut();

            FormType formType;

            //一般設定がある場合
            if (File.Exists(AppConstants.ApplicationPropertyPath))
            {
                //設定ファイルの存在まではできているが、ファイル内のデータが空白の場合
                if (SettingFileSizeCheck())
                {
                    //ログインフォームへ
                    formType = FormType.LoginForm;
                }
                else
                {
                    //設定保存 起動直後 ログイン
                    PACASettings settings = AppCommon.LoadFromBinaryFile();

                    
                    if (settings.AutoLogin)
                    {
                        // .Result blocks Main until the login finishes; no form has been created
                        // yet at this point.
                        PacdLoginResponse pacdLoginResponse = PacdLogin(settings).Result;

                        //ログインOKの場合
                        if (pacdLoginResponse?.Result == "OK")
                        {
                            authInfo = new AuthInfo() { HostName = settings.Hostname, UserID = settings.UserID, Password = settings.Password, OcrTypes = pacdLoginResponse.ocrTypes };

                            // Any argument at all selects the silent form; the arguments
                            // themselves are not read here.
                            formType = (args.Length > 0 ? FormType.SilentSelectForm : FormType.NoisySelectForm);
                        }
                        else if (pacdLoginResponse?.Result == "NG")
                        {
                            MessageBox.Show("認証に失敗しました。\n一般設定を再度ご確認ください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            formType = FormType.LoginForm;
                        }
                        else
                        {
                            // The Reason text decides whether the user is told to check the proxy
                            // settings or the general settings.
                            var message = AppCommon.IsErrorProxy(pacdLoginResponse?.Reason) ? "プロキシ設定" : "一般設定";
                            MessageBox.Show($"サーバに接続できません。\n{message}を再度ご確認ください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            formType = FormType.LoginForm;
                        }

                    }
                    else
                    {
                        formType = FormType.LoginForm;
                    }


                }
            }
            else
            {
                //プロパティ未設定の起動時
                formType = FormType.LoginForm;
            }


            //各フォームの起動
            switch (formType)
            {
                case FormType.LoginForm:
                    loginForm = new LoginForm() { openedAtStartup = true };/*どのタイミングの起動か記憶*/
                    break;
                case FormType.NoisySelectForm:
                    noisySelectForm = new NoisySelectForm() { authInfo = authInfo, isAutoLoggedIn = true };
                    break;
                case FormType.SilentSelectForm:
                    silentSelectForm = new SilentSelectForm() { authInfo = authInfo, isAutoLoggedIn = true };
                    break;
                default:
                    break;
            }//switch(select)


            Application.EnableVisualStyles();

            if (loginForm != null) loginForm.Show();
            if (noisySelectForm != null) noisySelectForm.Show();
            if (silentSelectForm != null) silentSelectForm.Show();
            Application.Run();
        }//Main

        /// <summary>
        /// 設定ファイルのサイズをチェックするメソッド
        /// </summary>
        /// <returns>True : Setting.pdファイルは存在するが、サイズが0  False: 0以外</returns>
        private static bool SettingFileSizeCheck()
        {
            try
            {
                return new FileInfo(AppConstants.ApplicationPropertyPath).Length == 0;
            }
            catch (Exception error)
            {
                Logs.debug(error.GetType().Name);
                Logs.debug(error.InnerException?.Message);
                return false;
            }
        }

        static async Task<PacdLoginResponse> PacdLogin(PACASettings settings)
        {
            PacdApiClient apiClient = new PacdApiClient();

            try
            {
                // Passing null for the proxy settings makes LoginAsync use the stored proxy file.
                return await apiClient.LoginAsync(settings.Hostname, settings.UserID, settings.Password, null);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                // Only these two exception types become null. Anything else, such as a proxy port
                // parse error, comes out of .Result in Main wrapped in an AggregateException.
                return null;
            }
        }

        /// <summary>
        /// 初回起動時のみショートカットを作成します
        /// </summary>
        static void CreateShortcut()
        {
            string shortcutFilePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "PACA.lnk");                  // ショートカットのパスです。（今回はデスクトップにショートカットを作成します。

            // The shortcut is created only when no PACA.lnk exists on the desktop, so a deleted
            // shortcut is created again on the next launch.
            if (!System.IO.File.Exists(shortcutFilePath))
            {
                string targetPath = Application.ExecutablePath;                                     // ショートカットのリンク先のパスです。

                // ショートカットを作成します。
                Type shellType = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));   // COMのシェルオブジェクトのタイプを取得します。
                IWshRuntimeLibrary.WshShell shell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(shellType);   // COMのシェルオブジェクトのインスタンスを作成します。
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutFilePath);   // ショートカットオブジェクトを作成します。
                shortcut.TargetPath = targetPath;                 // ショートカットのリンク先パスを指定します。                    
                shortcut.WorkingDirectory = Application.StartupPath; // ショートカットの作業フォルダを指定します。
                shortcut.WindowStyle = 1;                            // ショートカットのウィンドウスタイルを指定します。(1：通常のウィンドウ、3：最大化、7：最小化)
                shortcut.IconLocation = Application.ExecutablePath + ",0";                // ショートカットのアイコンのパス、インデックスを指定します。
                shortcut.Save();                                  // ショートカットファイルをデスクトップに保存します。

                // 後始末を行います。
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shortcut);
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shell);
            }
        }
    }
}
