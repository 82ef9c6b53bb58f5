/*
 * Proxy values that LoginForm edits and ProxySetting serializes to JSON.
 */
namespace WindowsFormsApplication3.Proxy
{
    /// <summary>
    /// プロキシ設定（proxysettings.bin に JSON で保存される内容）
    /// </summary>
    public class ProxySettingDate
    {
        public bool IsProxy { get; set; }

        public string ProxyHostName { get; set; }

        /// <summary>
        /// Port kept as text, checked as an int only when IsProxy is set.
        /// </summary>
        public string ProxyProtID { get; set; }

        public bool IsProxyUser { get; set; }

        public string ProxyUser { get; set; }

        public string ProxyPW { get; set; }
    }
}
