/*
 * Calls PacdApiClient directly against the shared cloud-type PacdServer, and in one test against a
 * second server of type onpremise. It checks sign-in answers, the use of the saved proxy file, and
 * reading both directory lists into the directory classes. It also checks sending CSV records that
 * importfaileClass turns into multipart form data. The private Send adds the login pair that the
 * server checks on every call before posting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WindowsFormsApplication3.Proxy;
using Xunit;

namespace WindowsFormsApplication3.Tests
{
    [Collection("server")]
    public class PacdApiClientTests
    {
        private readonly PacdServer server;

        public PacdApiClientTests(PacdServer server)
        {
            this.server = server;
        }

        [Fact]
        public async Task SignInAnswersOkNgOrError()
        {
            var client = new PacdApiClient();

            var ok = await client.LoginAsync(server.Url, PacdServer.UserID, PacdServer.Password);
            var ng = await client.LoginAsync(server.Url, PacdServer.UserID, "wrong");
            // The port from FreePort was just released, so nothing answers there, and the client
            // reports ERROR with a non-empty Reason instead of throwing.
            var error = await client.LoginAsync("http://127.0.0.1:" + PacdServer.FreePort(), PacdServer.UserID, PacdServer.Password);

            Assert.Equal("OK", ok.Result);
            // The server returns ocrTypes only in an OK answer.
            Assert.Equal("ja,en", ok.ocrTypes);
            Assert.Equal("NG", ng.Result);
            Assert.Equal("ERROR", error.Result);
            Assert.False(string.IsNullOrEmpty(error.Reason));
        }

        [Fact]
        public async Task SavedProxyIsUsedWhenNoneIsPassed()
        {
            // The framework never sends a loopback address or "localhost" through a proxy, so the server is
            // called by another loopback name from /etc/hosts (not the machine's own name: Mono answers that
            // with the interfaces' addresses).
            var host = File.ReadAllLines("/etc/hosts").Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(fields => fields.Length > 1 && fields[0].StartsWith("127.")).SelectMany(fields => fields.Skip(1))
                .First(name => name != "localhost" && name != Dns.GetHostName());
            // Only the host name changes; scheme and port stay those of the running server.
            var url = server.Url.Replace("127.0.0.1", host);
            // The saved proxy points to a free loopback port where nothing listens, so any request
            // routed through it fails.
            ProxySetting.SaveToBinaryFile(ProxySetting.JsonSerialize(new ProxySettingDate { IsProxy = true, ProxyHostName = "127.0.0.1", ProxyProtID = PacdServer.FreePort().ToString() }));
            try
            {
                // No proxy is passed, so the saved one is used, and the failure comes back as text
                // containing "Exception".
                var answer = await new PacdApiClient().ListCommonDirectoryAsync(url, PacdServer.UserID, PacdServer.Password);

                Assert.Contains("Exception", answer);
                // An explicit ProxySettingDate with its defaults replaces the saved file for this
                // call, and the sign-in then reaches the server.
                Assert.Equal("OK", (await new PacdApiClient().LoginAsync(url, PacdServer.UserID, PacdServer.Password, new ProxySettingDate())).Result);
            }
            finally
            {
                // Deleting the proxy file leaves no saved proxy for later tests.
                File.Delete(AppConstants.ProxyPropertyPath);
            }
        }

        [Fact]
        public async Task DirectoryListsReadAsDirectoryClasses()
        {
            var client = new PacdApiClient();

            // The server writes each directory with lowercase id and name, which JsonConvert maps
            // onto the classes' id and name members.
            var common = JsonConvert.DeserializeObject<List<CommonDirectoryClass>>(await client.ListCommonDirectoryAsync(server.Url, PacdServer.UserID, PacdServer.Password));
            var personal = JsonConvert.DeserializeObject<List<PersonalDirectoryClass>>(await client.ListPersonalDirectoryAsync(server.Url, PacdServer.UserID, PacdServer.Password));

            Assert.Equal(new[] { "c1:営業部", "c2:総務部" }, common.ConvertAll(d => d.id + ":" + d.name));
            Assert.Equal("p1:自分の名刺", personal[0].id + ":" + personal[0].name);
        }

        [Fact]
        public void CsvRecordIsSentWithItsImage()
        {
            Ui.Run(() =>
            {
                var csv = Ui.WriteCsv(Ui.TempFolder(), Encoding.GetEncoding("Shift_JIS"), new[]
                {
                    "氏名（姓）,氏名（名）,氏名読み(姓),氏名読み(名),社名,TEL(A)",
                    "山田,太郎,ﾔﾏﾀﾞ,ﾀﾛｳ,山田商事,03(1234)5678 内線",
                }, "山田 太郎@山田商事.jpg");
                // memocomment is expected as the second line of memo1, after the send time.
                var import = new importfaileClass { memocomment = "展示会" };
                import.ExcelClass(csv, "c2", "common");

                // GetBizCardDataList builds the multipart content for the cloud server type; Send
                // adds the login pair.
                var answer = Ui.Wait(Send(import.GetBizCardDataList(csv, "cloud")));

                Assert.Contains("OK", answer);
                var card = Assert.Single(server.Cards("common", "c2"));
                Assert.Equal("山田 太郎", (string)card["name"]);
                // The half-width kana reading arrives as full-width katakana, with surname and
                // given name joined by a full-width space.
                Assert.Equal("ヤマダ　タロウ", (string)card["nameKana"]);
                // From "03(1234)5678 内線" only the digits are kept.
                Assert.Equal("0312345678", (string)card["phoneNumber1"]);
                var memo = ((string)card["memo1"]).Split('\n');
                // The first memo line is the send time in the current culture's full date/time
                // pattern "F", and it must lie within the last minute.
                Assert.InRange(DateTime.ParseExact(memo[0], "F", CultureInfo.CurrentCulture), DateTime.Now.AddMinutes(-1), DateTime.Now);
                Assert.Equal("展示会", memo[1]);
                Assert.Equal("山田 太郎@山田商事.jpg", (string)card["bigImage"]);
            });
        }

        [Fact]
        public void PersonalDirectoryKeyFollowsTheServerType()
        {
            Ui.Run(() =>
            {
                var csv = Ui.WriteCsv(Ui.TempFolder(), Encoding.UTF8, new[] { "氏名（姓）,氏名（名）", "鈴木,花子" });
                // A second server of type onpremise runs only for this test; disposing it kills
                // its process and deletes its cards folder.
                using (var onpremise = new PacdServer("onpremise"))
                {
                    // Two separate importfaileClass instances read the same CSV, one for each
                    // server type.
                    var cloudImport = new importfaileClass();
                    cloudImport.ExcelClass(csv, "p1", "personal");
                    var onpremiseImport = new importfaileClass();
                    onpremiseImport.ExcelClass(csv, "p1", "personal");

                    Assert.Contains("OK", Ui.Wait(Send(cloudImport.GetBizCardDataList(csv, "cloud"))));
                    Assert.Contains("OK", Ui.Wait(Send(onpremiseImport.GetBizCardDataList(csv, "onpremise"), onpremise.Url)));
                    // The filter by name is needed because the shared server's p1 also holds cards
                    // stored by FormTests.
                    Assert.Equal("p1", (string)Assert.Single(server.Cards("personal", "p1"), c => (string)c["name"] == "鈴木 花子")["personalDirectoryNameId"]);
                    // The onpremise server takes even a personal directory's id under
                    // commonDirectoryNameId, and the client sent it there.
                    Assert.Equal("p1", (string)Assert.Single(onpremise.Cards("personal", "p1"))["commonDirectoryNameId"]);
                }
            });
        }

        /// <summary>
        /// Adds the login pair to the content, then posts it to the shared server unless another
        /// url is given.
        /// </summary>
        private Task<string> Send(MultipartFormDataContent content, string url = null)
        {
            content.Add(new StringContent(PacdServer.UserID), "loginId");
            content.Add(new StringContent(PacdServer.Password), "password");
            return new PacdApiClient().SendBizCardDataAsync(url ?? server.Url, content);
        }
    }
}
