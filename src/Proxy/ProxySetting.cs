/*
 * Stores the proxy settings JSON in a file as Shift_JIS bytes, each XORed with one constant, and
 * converts between JSON and ProxySettingDate with Newtonsoft.Json.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace WindowsFormsApplication3.Proxy
{
    public static class ProxySetting
    {
        private static Encoding sjisEnc = Encoding.GetEncoding("Shift_JIS");

        public static void SaveToBinaryFile(string json)
        {
            // AppCommon と同じく Shift_JIS のバイト列を 0x35 で暗号化
            var data = sjisEnc.GetBytes(json);
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= 0x35;
            }

            // WriteAllBytes replaces any existing file.
            File.WriteAllBytes(AppConstants.ProxyPropertyPath, data);
        }

        /// <summary>
        /// 保存された JSON を返す。ファイルが無い場合は空文字
        /// </summary>
        public static string LoadFromBinaryFile()
        {
            if (!File.Exists(AppConstants.ProxyPropertyPath))
            {
                // LoginForm treats this empty result as no saved proxy.
                return "";
            }

            var data = File.ReadAllBytes(AppConstants.ProxyPropertyPath);
            // XOR with the same constant is its own inverse, so this loop undoes the save; for
            // example 0x41 becomes 0x74 on save and 0x41 again here.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= 0x35;
            }

            return sjisEnc.GetString(data);
        }

        public static string JsonSerialize(ProxySettingDate data)
        {
            return JsonConvert.SerializeObject(data);
        }

        public static ProxySettingDate JsonDeserialize(string json)
        {
            return JsonConvert.DeserializeObject<ProxySettingDate>(json);
        }
    }
}
