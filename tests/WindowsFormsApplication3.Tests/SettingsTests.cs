/*
 * Checks that settings saved to the application property file load back field for field, including
 * non-ASCII text, and that the program's private size check reports an empty file. It also writes
 * a file in the older Shift_JIS text layout and checks that it still loads. Both tests use the one
 * settings path, and test parallelization is disabled for the whole assembly.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsFormsApplication3.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsComeBackWholeAndAnEmptyFileIsNoSettings()
        {
            // A zero-length settings file must make the size check return true.
            File.WriteAllBytes(AppConstants.ApplicationPropertyPath, new byte[0]);
            Assert.True(SettingFileSizeCheck());

            AppCommon.SaveToBinaryFile(new PACASettings { Hostname = "http://127.0.0.1:5080", UserID = "山田太郎", Password = "p@ss", AutoLogin = true, ServerType = "onpremise" });
            var settings = AppCommon.LoadFromBinaryFile();

            // Once settings are saved, the file is no longer empty, so the check turns false.
            Assert.False(SettingFileSizeCheck());
            Assert.Equal("http://127.0.0.1:5080", settings.Hostname);
            Assert.Equal("山田太郎", settings.UserID);
            Assert.Equal("p@ss", settings.Password);
            Assert.True(settings.AutoLogin);
            Assert.Equal("onpremise", settings.ServerType);
        }

        [Fact]
        public void SettingsThatAreNotShiftJisTextComeBackWholeAndOldFilesStillLoad()
        {
            // A string of 128 bytes or more has a length prefix that is not UTF-8; ü and ß are not in Shift_JIS.
            var saved = new PACASettings { Hostname = "http://127.0.0.1:5080/" + new string('a', 120), UserID = "demo", Password = "Grüße-2026" };
            AppCommon.SaveToBinaryFile(saved);
            var settings = AppCommon.LoadFromBinaryFile();
            Assert.Equal(new[] { saved.Hostname, saved.Password }, new[] { settings.Hostname, settings.Password });

            // A file saved by the earlier versions: the serialized bytes as UTF-8 text, in Shift_JIS.
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, new PACASettings { UserID = "山田太郎" });
            // The serialized bytes are read as UTF-8 text and written back as Shift_JIS bytes.
            var text = Encoding.GetEncoding("Shift_JIS").GetBytes(Encoding.UTF8.GetString(stream.ToArray()));
            // Each byte is XOR-ed with 0x35 before writing, as the older files were stored.
            File.WriteAllBytes(AppConstants.ApplicationPropertyPath, text.Select(b => (byte)(b ^ 0x35)).ToArray());
            Assert.Equal("山田太郎", AppCommon.LoadFromBinaryFile().UserID);
        }

        /// <summary>
        /// Calls the private static Program.SettingFileSizeCheck through reflection, since tests
        /// cannot reach it directly.
        /// </summary>
        private static bool SettingFileSizeCheck() =>
            (bool)typeof(AppCommon).Assembly.GetType("WindowsFormsApplication3.Program")
                .GetMethod("SettingFileSizeCheck", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
    }
}
