using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsFormsApplication3.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsComeBackWholeAndAnEmptyFileIsNoSettings()
        {
            File.WriteAllBytes(AppConstants.ApplicationPropertyPath, new byte[0]);
            Assert.True(SettingFileSizeCheck());

            AppCommon.SaveToBinaryFile(new PACASettings { Hostname = "http://127.0.0.1:5080", UserID = "山田太郎", Password = "p@ss", AutoLogin = true, ServerType = "onpremise" });
            var settings = AppCommon.LoadFromBinaryFile();

            Assert.False(SettingFileSizeCheck());
            Assert.Equal("http://127.0.0.1:5080", settings.Hostname);
            Assert.Equal("山田太郎", settings.UserID);
            Assert.Equal("p@ss", settings.Password);
            Assert.True(settings.AutoLogin);
            Assert.Equal("onpremise", settings.ServerType);
        }

        private static bool SettingFileSizeCheck() =>
            (bool)typeof(AppCommon).Assembly.GetType("WindowsFormsApplication3.Program")
                .GetMethod("SettingFileSizeCheck", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
    }
}
