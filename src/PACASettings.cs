using System;

namespace WindowsFormsApplication3
{
    /// <summary>
    /// 一般設定（paca-settings.bin に保存される内容）
    /// </summary>
    [Serializable]
    public class PACASettings
    {
        public string Hostname { get; set; }

        public string UserID { get; set; }

        public string Password { get; set; }

        public bool AutoLogin { get; set; }

        /// <summary>
        /// cloud または onpremise
        /// </summary>
        public string ServerType { get; set; }
    }
}
