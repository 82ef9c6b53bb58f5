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
        private static Encoding sjisEnc = Encoding.GetEncoding("Shift_JIS");

        public static void SaveToBinaryFile(PACASettings data)
        {
            string fileName = AppConstants.ApplicationPropertyPath;

            BinaryFormatter binaryFormat = new BinaryFormatter();

            MemoryStream stream = new MemoryStream();
            binaryFormat.Serialize(stream, data);

            var str = Encoding.UTF8.GetString(stream.ToArray());

            // バイト列に戻して暗号化
            var data2 = sjisEnc.GetBytes(str);
            for (int i = 0; i < data2.Length; i++)
            {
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

            string rtn = sjisEnc.GetString(data);

            MemoryStream stream2 = new MemoryStream(Encoding.UTF8.GetBytes(rtn));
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
            return (0 < errormessage.IndexOf("407"));
        }
    }
}
