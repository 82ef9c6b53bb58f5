/*
 * Drives the application's forms against the shared PacdServer fixture: signing in through
 * LoginForm, sending CSV records and folder images from NoisySelectForm, sending command-line
 * images through SilentProgressbarForm, and keeping images that the service refuses. Each test
 * sets controls directly, triggers the action, then passes Ui.Pump a condition such as the
 * progress form being disposed. Afterwards it reads the cards that the server stored as JSON under
 * its cards folder. Sends run inside Ui.CloseMessageBoxes.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using WindowsFormsApplication3.Proxy;
using Xunit;

namespace WindowsFormsApplication3.Tests
{
    /// <summary>
    /// The "server" collection shares one cloud-type PacdServer with PacdApiClientTests, and xUnit
    /// does not run tests of one collection in parallel.
    /// </summary>
    [Collection("server")]
    public class FormTests
    {
        private readonly PacdServer server;

        public FormTests(PacdServer server)
        {
            this.server = server;
        }

        [Fact]
        public void SignInSavesTheSettingsAndOpensTheSelectForm()
        {
            Ui.Run(() =>
            {
                // Select forms left open by earlier tests are recorded, so that only the form
                // opened by this sign-in is checked.
                var before = Application.OpenForms.OfType<SelectFormBase>().ToList();
                var login = new LoginForm { openedAtStartup = true };
                login.Show();
                login.hostNameTextBox.Text = server.Url;
                login.userIdTextBox.Text = PacdServer.UserID;
                login.passwordTextBox.Text = PacdServer.Password;
                login.onpremiseRadioButton.Checked = true;
                login.autoLoginCheckBox.Checked = true;
                // The proxy is switched off but its host and port are still filled; the assertions
                // below expect both to be saved with IsProxy false.
                login.useProxyCheckBox.Checked = false;
                login.proxyHostTextBox.Text = "proxy.example";
                login.proxyPortTextBox.Text = "8080";

                login.loginButton.PerformClick();
                Ui.Pump(() => Application.OpenForms.OfType<SelectFormBase>().Except(before).Any());

                // Settings and proxy are read back from the files they were saved to, so the
                // sign-in must have written them by the time the select form opened.
                var settings = AppCommon.LoadFromBinaryFile();
                Assert.Equal(new[] { server.Url, PacdServer.UserID, PacdServer.Password, "onpremise" }, new[] { settings.Hostname, settings.UserID, settings.Password, settings.ServerType });
                Assert.True(settings.AutoLogin);
                var proxy = ProxySetting.JsonDeserialize(ProxySetting.LoadFromBinaryFile());
                Assert.False(proxy.IsProxy);
                Assert.Equal("proxy.example:8080", proxy.ProxyHostName + ":" + proxy.ProxyProtID);
                Assert.False(login.Visible);
                // The test host has arguments of its own, so LoginForm picks the form that Program picks for arguments.
                var selectForm = Application.OpenForms.OfType<SelectFormBase>().Except(before).Single();
                Assert.IsType(System.Environment.GetCommandLineArgs().Length > 1 ? typeof(SilentSelectForm) : typeof(NoisySelectForm), selectForm);
                // OcrTypes is taken from the login answer, and this user's OCR types come back
                // from the server as ja,en.
                Assert.Equal("ja,en", selectForm.authInfo.OcrTypes);
                Assert.False(selectForm.settingButton.Visible);
                // The form is only hidden, so it stays in Application.OpenForms and is excluded
                // through the before list when this test runs again.
                selectForm.Hide();
            });
        }

        [Fact]
        public void CsvRecordsAreSentFromTheSelectForm()
        {
            Ui.Run(() =>
            {
                var folder = Ui.TempFolder();
                var csv = Ui.WriteCsv(folder, Encoding.GetEncoding("Shift_JIS"), new[] { "氏名（姓）,氏名（名）,社名", "佐藤,一郎,佐藤物産", "高橋,次郎,高橋建設", "鈴木,花子,\"鈴木商店, 本店\"", "" },
                    "佐藤 一郎@佐藤物産.jpg", "高橋次郎@高橋建設.jpg", "鈴木 花子@鈴木商店, 本店.jpg");
                // c1 is one of the two common directories that the server lists.
                var form = SelectCommonDirectory(new NoisySelectForm { authInfo = server.AuthInfo() }, "c1");
                form.pathTextBox.Text = csv;
                // The memo ends up in memo1 after a newline, which is how the filter below tells
                // this test's cards apart from others stored in c1.
                form.memoTextBox.Text = "展示会";

                Send(form);

                var cards = server.Cards("common", "c1").Where(card => ((string)card["memo1"]).EndsWith("\n展示会")).ToList();
                // Names are sorted before comparing, because Cards returns the files in
                // directory-listing order and not in send order.
                Assert.Equal(new[] { "佐藤 一郎@佐藤物産.jpg", "鈴木 花子@鈴木商店, 本店.jpg", "高橋次郎@高橋建設.jpg" }, cards.Select(card => (string)card["bigImage"]).OrderBy(name => name));
                // A successful send removes each image from the img folder beside the CSV and
                // deletes the CSV itself.
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(folder, "img")));
                Assert.False(File.Exists(csv));
            });
        }

        [Fact]
        public void FolderImagesAreSentFromTheSelectForm()
        {
            Ui.Run(() =>
            {
                var folder = Ui.TempFolder();
                // Both extension cases are expected to be sent; the text file is not a card and
                // must still be there afterwards.
                File.WriteAllBytes(Path.Combine(folder, "folder-a.jpg"), Ui.Jpeg());
                File.WriteAllBytes(Path.Combine(folder, "folder-b.JPG"), Ui.Jpeg());
                File.WriteAllText(Path.Combine(folder, "note.txt"), "not a card");
                var form = SelectCommonDirectory(new NoisySelectForm { authInfo = server.AuthInfo() }, "c2");
                form.folderRadioButton.Checked = true;
                form.pathTextBox.Text = folder;
                // These options reach the server as the divideImage, manualOcr and language
                // fields, checked below as true/true/en.
                form.imageCutCheckBox.Checked = true;
                form.manualOcrCheckBox.Checked = true;
                // The server refuses a language that is missing from the user's OCR types (ja,en),
                // so "en" is accepted.
                form.languageComboBox.SelectedItem = "en";

                Send(form);

                // The ?. with == true treats a card without a bigImage field as not matching.
                var cards = server.Cards("common", "c2").Where(card => ((string)card["bigImage"])?.StartsWith("folder-") == true).ToList();
                Assert.Equal(2, cards.Count);
                Assert.All(cards, card => Assert.Equal("true/true/en", card["divideImage"] + "/" + card["manualOcr"] + "/" + card["language"]));
                // Only the note remains: both sent images were deleted from the folder.
                Assert.Equal(new[] { "note.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            });
        }

        [Fact]
        public void CommandLineImagesAreSentToThePersonalDirectory()
        {
            Ui.Run(() =>
            {
                var folder = Ui.TempFolder();
                var images = new[] { Path.Combine(folder, "silent-1.jpg"), Path.Combine(folder, "silent-2.jpg") };
                foreach (var image in images) File.WriteAllBytes(image, Ui.Jpeg());
                // What SilentSelectForm hands on: the program's arguments (element 0 the exe) and the chosen options.
                var form = new SilentProgressbarForm(new[] { "WindowsFormsApplication3.exe" }.Concat(images).ToArray(), "p1", "personal", "cloud", "false", "en") { authInfo = server.AuthInfo() };

                using (Ui.CloseMessageBoxes())
                {
                    form.Show();
                    Ui.Pump(() => form.IsDisposed);
                }

                var cards = server.Cards("personal", "p1").Where(card => ((string)card["bigImage"])?.StartsWith("silent-") == true).ToList();
                Assert.Equal(2, cards.Count);
                // For server type cloud and directory type personal, the server requires the id
                // under personalDirectoryNameId, so the id arriving under that key shows the
                // client chose it.
                Assert.All(cards, card => Assert.Equal("p1/en/false", card["personalDirectoryNameId"] + "/" + card["language"] + "/" + card["manualOcr"]));
                // Both images were deleted once the server accepted them.
                Assert.Empty(Directory.GetFiles(folder));
            });
        }

        [Fact]
        public void ImagesRefusedWithAReasonThatContainsOKAreKept()
        {
            Ui.Run(() =>
            {
                // A service that refuses every card, with a reason that happens to contain the letters OK.
                var url = "http://127.0.0.1:" + PacdServer.FreePort() + "/";
                using (var listener = new HttpListener())
                {
                    listener.Prefixes.Add(url);
                    listener.Start();
                    // Every request, whatever its path, gets the same NG answer.
                    Task.Run(() =>
                    {
                        while (true)
                        {
                            var context = listener.GetContext();
                            // The reason contains "OK" inside "TOKEN", while result is NG, so the
                            // images must still be treated as refused.
                            var answer = Encoding.UTF8.GetBytes("{\"result\":\"NG\",\"reason\":\"TOKEN が無効です\"}");
                            context.Response.OutputStream.Write(answer, 0, answer.Length);
                            context.Response.Close();
                        }
                    });
                    var folder = Ui.TempFolder();
                    var image = Path.Combine(folder, "refused.jpg");
                    File.WriteAllBytes(image, Ui.Jpeg());
                    // OcrTypes is empty, and HostName drops the trailing slash that the
                    // HttpListener prefix requires.
                    var authInfo = new AuthInfo { HostName = url.TrimEnd('/'), UserID = PacdServer.UserID, Password = PacdServer.Password, OcrTypes = "" };

                    using (Ui.CloseMessageBoxes())
                    {
                        var folderForm = new NoisyProgressbarForm("c1", "common", folder, "cloud", "", "false", "", "") { authInfo = authInfo };
                        folderForm.Show();
                        // The folder send is started explicitly after Show, and the pump then
                        // waits for the form to dispose itself.
                        folderForm.ProgressFolderSend();
                        Ui.Pump(() => folderForm.IsDisposed);
                        Assert.True(File.Exists(image), "the folder send deleted a refused image");

                        // The same refused image is then offered through the command-line path,
                        // with element 0 as the exe name.
                        var silentForm = new SilentProgressbarForm(new[] { "WindowsFormsApplication3.exe", image }, "c1", "common", "cloud", "", "") { authInfo = authInfo };
                        silentForm.Show();
                        Ui.Pump(() => silentForm.IsDisposed);
                        Assert.True(File.Exists(image), "the command-line send deleted a refused image");
                    }
                }
            });
        }

        /// <summary>
        /// Calls Ui.SaveSettings with the server and "cloud" before showing the form, then pumps
        /// until the directory combo box has items and selects the common directory with the given
        /// id; Single throws if that id is missing or listed twice.
        /// </summary>
        private T SelectCommonDirectory<T>(T form, string id) where T : SelectFormBase
        {
            Ui.SaveSettings(server, "cloud");
            form.Show();
            Ui.Pump(() => form.directoryComboBox.Items.Count > 0);
            form.directoryComboBox.SelectedItem = form.directoryComboBox.Items.Cast<CommonDirectoryClass>().Single(directory => directory.id == id);
            return form;
        }

        /// <summary>
        /// Clicks send, takes the single NoisyProgressbarForm this opens, and pumps until it is
        /// disposed; Single throws if none or several are open. The select form is then hidden
        /// rather than closed.
        /// </summary>
        private static void Send(NoisySelectForm form)
        {
            using (Ui.CloseMessageBoxes())
            {
                form.sendButton.PerformClick();
                var progress = Application.OpenForms.OfType<NoisyProgressbarForm>().Single();
                Ui.Pump(() => progress.IsDisposed);
            }
            form.Hide();
        }
    }
}
