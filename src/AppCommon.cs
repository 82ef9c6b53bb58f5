/*
 * Writes a PACASettings object to a file beside the executable and reads it back, and checks
 * server response text. Saving serializes the object in memory, XORs every byte with one fixed
 * value and writes the bytes; loading reads them, applies the same XOR to restore them, then
 * deserializes. Loading also accepts the older layout by passing its bytes through a
 * Shift_JIS-to-UTF-8 conversion.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using System.Net.Http;

namespace WindowsFormsApplication3
{
    public static class AppCommon
    {
        /// <summary>
        /// Used only by LoadFromBinaryFile to decode files in the older layout.
        /// </summary>
        private static Encoding sjisEnc = Encoding.GetEncoding("Shift_JIS");

        public static void SaveToBinaryFile(PACASettings data)
        {
            string fileName = AppConstants.ApplicationPropertyPath;

            BinaryFormatter binaryFormat = new BinaryFormatter();

            MemoryStream stream = new MemoryStream();
            binaryFormat.Serialize(stream, data);

            // シリアライズしたバイト列をそのまま暗号化（文字列を経由すると UTF-8 でないバイトが失われる）
            var data2 = stream.ToArray();
            for (int i = 0; i < data2.Length; i++)
            {
                // XOR with the same value twice restores the byte, so LoadFromBinaryFile undoes
                // this step.
                data2[i] ^= 0x35;
            }

            File.WriteAllBytes(fileName, data2);

            stream.Dispose();
            stream.Close();
        }

        public static PACASettings LoadFromBinaryFile()
        {
            var data = File.ReadAllBytes(AppConstants.ApplicationPropertyPath);

            for (int i = 0; i < data.Length; i++)
            {
                data[i] ^= 0x35;
            }

            // 以前の形式（UTF-8 の文字列として Shift_JIS で保存）では、ヘッダーの 0xFF が '?' になっている
            MemoryStream stream2 = new MemoryStream(data[5] == 0xFF ? data : Encoding.UTF8.GetBytes(sjisEnc.GetString(data)));
            var result = (PACASettings)new BinaryFormatter().Deserialize(stream2);
            stream2.Dispose();
            stream2.Close();

            return result;
        }

        /// <summary>
        /// Proxyエラーチェック
        /// </summary>
        /// <param name="errormessage"></param>
        public static bool IsErrorProxy(string errormessage)
        {
            // True when "407" appears anywhere in the message; a null message throws.
            return (0 <= errormessage.IndexOf("407"));
        }

        /// <summary>
        /// 名刺登録の応答の result が OK か（拒否の理由やエラー名に OK の文字があっても成功としない）
        /// </summary>
        public static bool IsResultOK(string answer)
        {
            // Whitespace around the colon is allowed: {"result": "OK"} passes,
            // {"result":"NG","reason":"OK"} does not.
            return System.Text.RegularExpressions.Regex.IsMatch(answer, "\"result\"\\s*:\\s*\"OK\"");
        }
    }
}
