/*
 * Holds fixed values: the accepted image extensions, the two settings file paths in the startup
 * folder, and the relative paths of the scan API endpoints.
 */
using System.Windows.Forms;

namespace WindowsFormsApplication3
{
    static class AppConstants
    {
        #region Constデータ
        //今回使う拡張子
        public static string[] ImageFileExtensions
        {
            get;
        } = { ".jpg", ".jpeg" };


        //設定ファイルの場所
        public static string ApplicationPropertyPath
        {
            // Built once from Application.StartupPath when the class is first used, so the file
            // sits beside the executable.
            get;
        } = (Application.StartupPath) + "\\paca-settings.bin";


        public static string ProxyPropertyPath
        {
            get;
        } = (Application.StartupPath) + "\\proxysettings.bin";
        #endregion

        #region API　URL　「会社名+/wpb/scanapi/API名」
        //ログイン
        public static string ScanLoginURL
        {
            get;
        } = "/wpb/scanapi/login.do";

        //任意の部署作成　参照
        public static string ScanAddDirectoryURL
        {
            get;
        } = "/wpb/scanapi/addDirectory.do";

        //共有の部署　取得
        public static string ScanCommonSearchDirectoryURL
        {
            get;
        } = "/wpb/scanapi/listEditableCommonDirectoryName.do";

        //個人の部署取得
        public static string ScanPersonalSearchDirectoryURL
        {
            get;
        } = "/wpb/scanapi/listPersonalDirectoryName.do";
        #endregion
    }
}
