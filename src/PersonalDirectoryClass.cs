namespace WindowsFormsApplication3
{
    /// <summary>
    /// 個人別アドレス帳用JSONクラス
    /// </summary>
    public class PersonalDirectoryClass
    {
        /// <summary>
        /// 名刺情報格納
        /// </summary>
        public object data { get; set; }

        /// <summary>
        /// 個人別アドレス帳名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 個人別アドレス帳ID
        /// </summary>
        public string id { get; set; }
    }
}
