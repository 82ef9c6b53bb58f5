// Stand-in for the business-card directory service that the client signs in to and sends cards to.
// It answers the client's four calls (login, the two directory lists, addDirectory) from the users
// and directories in appsettings.json, checks the login pair on every call, and stores each accepted
// card as a JSON file of its fields plus its image under <CardsFolder>/<directoryType>/<id>/.
// It OCRs nothing.
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.Extensions.Primitives;

var app = WebApplication.CreateBuilder(args).Build();
var serverType = app.Configuration["ServerType"];
var cardsFolder = Path.Combine(app.Environment.ContentRootPath, app.Configuration["CardsFolder"] ?? "cards");
var users = app.Configuration.GetSection("Users").Get<List<User>>() ?? new List<User>();
var commonDirectories = app.Configuration.GetSection("CommonDirectories").Get<List<DirectoryName>>() ?? new List<DirectoryName>();
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

User? SignedIn(IFormCollection form) =>
    users.FirstOrDefault(user => user.LoginId == form["loginId"] && user.Password == form["password"]);

IResult Refuse(string reason) => Results.Json(new { result = "NG", reason }, json);

const string WrongLogin = "ログインIDまたはパスワードが違います";

app.MapPost("/wpb/scanapi/login.do", async (HttpRequest request) =>
{
    var user = SignedIn(await request.ReadFormAsync());
    return user == null
        ? Results.Json(new { Result = "NG", Reason = WrongLogin }, json)
        : Results.Json(new { Result = "OK", ocrTypes = user.OcrTypes }, json);
});

app.MapPost("/wpb/scanapi/listEditableCommonDirectoryName.do", async (HttpRequest request) =>
    SignedIn(await request.ReadFormAsync()) == null ? Refuse(WrongLogin) : Results.Json(commonDirectories, json));

app.MapPost("/wpb/scanapi/listPersonalDirectoryName.do", async (HttpRequest request) =>
    SignedIn(await request.ReadFormAsync()) is User user ? Results.Json(user.PersonalDirectories, json) : Refuse(WrongLogin));

app.MapPost("/wpb/scanapi/addDirectory.do", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var user = SignedIn(form);
    if (user == null) return Refuse(WrongLogin);

    string directoryType = form["directoryType"].ToString();
    var directories = directoryType == "common" ? commonDirectories
        : directoryType == "personal" ? user.PersonalDirectories : null;
    if (directories == null) return Refuse("電話帳の種類が正しくありません");

    // A cloud server takes a personal directory's id under its own key; every other case under the common key.
    var idKey = serverType == "cloud" && directoryType == "personal" ? "personalDirectoryNameId" : "commonDirectoryNameId";
    string id = form[idKey].ToString();
    if (!directories.Any(directory => directory.id == id)) return Refuse($"{idKey} の電話帳が見つかりません");

    if (form.TryGetValue("language", out StringValues language) && !user.OcrTypes.Split(',').Contains(language.ToString()))
        return Refuse("指定された言語では読み取れません");

    var image = form.Files["bigImage"];
    if (string.IsNullOrEmpty(form["name"]) && image == null) return Refuse("氏名も画像もありません");

    var folder = Path.Combine(cardsFolder, directoryType, id);
    Directory.CreateDirectory(folder);
    var stem = Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N"));
    var card = form.Keys.Where(key => key != "loginId" && key != "password").ToDictionary(key => key, key => form[key].ToString());
    if (image != null)
    {
        card["bigImage"] = image.FileName;
        using var file = File.Create(stem + Path.GetExtension(image.FileName));
        await image.CopyToAsync(file);
    }
    await File.WriteAllTextAsync(stem + ".json", JsonSerializer.Serialize(card, json));
    return Results.Json(new { result = "OK" }, json);
});

app.Run();

class User
{
    public string LoginId { get; set; } = "";
    public string Password { get; set; } = "";
    public string OcrTypes { get; set; } = "";
    public List<DirectoryName> PersonalDirectories { get; set; } = new();
}

class DirectoryName
{
    public string id { get; set; } = "";
    public string name { get; set; } = "";
}
