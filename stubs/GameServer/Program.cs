// Stand-in for the game's server (account, gift codes, leaderboard) and the time service, answering by path whatever the host.
using System.Text.Encodings.Web;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
// Proxied requests carry absolute URIs; Kestrel routes them by path, and this keeps a differing Host header from being refused.
builder.WebHost.ConfigureKestrel(k => k.AllowHostHeaderOverride = true);
var app = builder.Build();

var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var gate = new object();
var userByGuid = new Dictionary<string, string>();
var board = new List<RankEntry>();
long lastUser = 10000000;

// The gift-code table: lines "CODE RESOURCE COUNT" in cdk.txt beside the server; '#' starts a comment.
var codes = new Dictionary<string, string>();
foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "cdk.txt")))
{
    var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 3 && !parts[0].StartsWith('#'))
        codes[parts[0]] = parts[1] + "_" + parts[2];
}

IResult JsonString(string s) => Results.Text(JsonSerializer.Serialize(s, json), "application/json; charset=utf-8");

string UserFor(string guid)
{
    if (!userByGuid.TryGetValue(guid, out var user))
    {
        lastUser++;
        user = lastUser.ToString();
        userByGuid[guid] = user;
    }
    return user;
}

app.MapGet("/account/getusername", (string? guid) =>
{
    if (string.IsNullOrEmpty(guid))
        return JsonString("error_缺少guid");
    lock (gate)
        return JsonString(UserFor(guid));
});

app.MapGet("/rank/uploadrankdata", (string? username, string? rolename, string? data1, string? data2, string? guid) =>
{
    if (!long.TryParse(data1, out var score))
        return JsonString("error_无效的数据");
    lock (gate)
    {
        if (string.IsNullOrEmpty(username))
        {
            if (string.IsNullOrEmpty(guid))
                return JsonString("error_缺少用户名");
            username = UserFor(guid);
        }
        // A name given by a client (say, from before a restart) is never handed out again.
        if (long.TryParse(username, out var n) && n > lastUser)
            lastUser = n;
        var entry = board.Find(e => e.Username == username);
        if (entry == null)
        {
            entry = new RankEntry { Username = username };
            board.Add(entry);
        }
        entry.RoleName = rolename ?? "";
        entry.Data1 = score;
        entry.Data2 = data2 ?? "0";
        return JsonString(username);
    }
});

app.MapGet("/rank/getrankdata", () =>
{
    lock (gate)
    {
        var rows = board.OrderByDescending(e => e.Data1).Take(200).Select((e, i) => new Dictionary<string, string>
        {
            ["Ranking"] = (i + 1).ToString(),
            ["Username"] = e.Username,
            ["Role_Name"] = e.RoleName,
            ["Data1"] = e.Data1.ToString(),
            ["Data2"] = e.Data2,
        });
        // Double-encoded, as the game reads it: a JSON string that holds the JSON array.
        return JsonString(JsonSerializer.Serialize(rows, json));
    }
});

app.MapGet("/rank/getranking", (string? username) =>
{
    lock (gate)
    {
        var ordered = board.OrderByDescending(e => e.Data1).ToList();
        int index = ordered.FindIndex(e => e.Username == username);
        return JsonString(index < 0 ? "error_用户不在排行榜上" : (index + 1).ToString());
    }
});

app.MapGet("/cdk/getcdk", (string? username, string? cdk) =>
{
    // Reuse of a code is checked by the game itself, against the codes it has stored.
    if (!string.IsNullOrEmpty(cdk) && codes.TryGetValue(cdk, out var reward))
        return JsonString("ok_" + reward);
    return JsonString("error_无效的兑换码");
});

app.MapGet("/rest/api3.do", (string? api) =>
{
    if (api != "mtop.common.getTimestamp")
        return Results.NotFound();
    var t = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
    return Results.Text("{\"data\":{\"t\":\"" + t + "\"}}", "application/json; charset=utf-8");
});

app.Run();

class RankEntry
{
    public string Username = "";
    public string RoleName = "";
    public long Data1;
    public string Data2 = "0";
}
