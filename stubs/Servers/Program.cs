// Stands in for the outside web services that the app calls, which can't be reached here: one
// small server on 127.0.0.1, one port, one path prefix per service (the rest of each path is the
// service's own):
//   /portal/         the cloud service's site (https://ridingportal.example/): legal, account/token,
//                    account/authorize (the browser sign-in), workouts (log upload)
//   /api/            the cloud service's API host (https://api.ridingportal.example/):
//                    v1/resources/users, v2/devices/maps, v2/devices/firmwares
//   /strava/         www.strava.com: api/v3/... and oauth/{authorize,token,deauthorize}
//   /trainingpeaks/  api.trainingpeaks.com: v1/workouts/...; and its oauth/{authorize,token,deauthorize}
//   /ridewithgps/    ridewithgps.com: users/current.json, users/{id}/routes.json, routes/{id}.tcx
//   /openweathermap/ api.openweathermap.org: data/2.5/weather
//   /ublox/          offline-live1.services.u-blox.com: GetOfflineData.ashx (the A-GPS file)
//   /google/, /facebook/  their oauth/{authorize,token} (Google, Facebook sign-in)
//   /admin           a test's own switches (maintenance, Strava paid, legal version, token expiry, a firmware release)
//                    and a view of what the server keeps
// Sign-in pages are not rebuilt: each oauth/authorize answers at once with the redirect that a
// signed-in user would get (the user is login_hint, else the first account of data/cloud.json);
// the cloud's account/authorize refuses (error=access_denied) where a password is sent and is wrong.
// What the app sends (accounts, tokens, profiles, uploaded logs) is kept in memory and in
// STORE_DIR (state.json, uploads/); what it asks for is served from data/.
// Usage: Servers STORE_DIR [PORT]   (PORT 0 picks a free port; the first line printed is the address)
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

// Answers the app's calls to several outside services from one store held in memory. At start it
// reads the fixed answers from data/, adds any seeded cloud account that state.json lacks, resets
// the test switches and saves, then serves each route. A middleware lets one request through at a
// time and, while maintenance is on, answers /portal/ and /api/ with 503 before any route runs.
// Every service's credentials share the tokens object, keyed by the token string. Issue adds an
// entry with its service, kind, user and grant; Valid accepts a token only for the service and
// kind asked; the token DELETE, deauthorize and /admin remove or expire entries. Save rewrites
// state.json whole after each change.
var storeDir = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "servers-store"));
var port = args.Length > 1 ? int.Parse(args[1]) : 8780;
var dataDir = Path.Combine(AppContext.BaseDirectory, "data");
Directory.CreateDirectory(storeDir);
var statePath = Path.Combine(storeDir, "state.json");
JsonNode Data(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, name)))!;

var cloud = Data("cloud.json").AsObject();
var strava = Data("strava.json").AsObject();
var rwgps = Data("ridewithgps.json").AsObject();
var state = File.Exists(statePath) ? JsonNode.Parse(File.ReadAllText(statePath))!.AsObject() : new JsonObject
{
    ["accounts"] = new JsonObject(), ["tokens"] = new JsonObject(), ["uploads"] = new JsonArray(),
};
var accounts = state["accounts"]!.AsObject();
var tokens = state["tokens"]!.AsObject();
var uploads = state["uploads"]!.AsArray();
foreach (var seed in cloud["accounts"]!.AsArray())
    if (!accounts.ContainsKey((string)seed!["email"]!)) AddAccount((string)seed["email"]!, (string?)seed["password"], seed["profile"]?.AsObject());
var defaultUser = (string)cloud["accounts"]![0]!["email"]!;
// A test's switches last one run: each start is out of maintenance, unpaid, on the data's terms.
state["maintenance"] = false; state["strava_paid"] = false; state["firmware_release"] = false; state["legal_version"] = (string)cloud["legal"]!["version"]!;
Save();

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
var app = builder.Build();
var gate = new SemaphoreSlim(1);
app.Use(async (c, next) =>
{
    // One request at a time: the store is plain JSON nodes.
    await gate.WaitAsync();
    try
    {
        var p = c.Request.Path.Value ?? "";
        if ((bool)state["maintenance"]! && (p.StartsWith("/portal/") || p.StartsWith("/api/")))
            await Error(503, 130, "The service is under maintenance.").ExecuteAsync(c);
        else
            try { await next(); }
            catch (Exception e) { Console.WriteLine(e); throw; }
        Console.WriteLine($"{c.Request.Method} {p}{c.Request.QueryString} -> {c.Response.StatusCode}");
    }
    finally { gate.Release(); }
});

// ---- the cloud service ----
app.MapGet("/portal/legal/{client}", () =>
{
    var legal = cloud["legal"]!.DeepClone();
    legal["version"] = (string)state["legal_version"]!;
    legal["document_version"] = (string)state["legal_version"]!;
    return Json(legal);
});
app.MapGet("/portal/legal/{kind}/{language}", (string kind, string language) =>
    kind is "terms" or "privacy" or "eula"
        ? Results.Content(File.ReadAllText(Path.Combine(dataDir, "legal.html")).Replace("{title}", kind + " (" + language + ")")
            .Replace("{version}", (string)state["legal_version"]!), "text/html")
        : Error(404, 101, "No such document."));
app.MapPost("/portal/account/token/{client}", async (HttpRequest r, string client) =>
{
    var body = await Body(r);
    string? email = null;
    switch ((string?)body?["grant_type"], (string?)body?["api"])
    {
        case ("client_credentials", _):
            return Json(Granted(Issue("cloud", "client", "client:" + client)));
        case ("password", "syvotor"):
            var who = Payload((string?)body!["id_token"]);
            email = (string?)who?["email"];
            if (email == null || !accounts.ContainsKey(email) || (string?)accounts[email]!["password"] != (string?)who!["password"])
                return Json(new JsonObject { ["status"] = 102, ["message"] = "The e-mail address or the password is wrong." });
            break;
        case ("password", "google"):
            // An OpenID id_token: Google's, or the one this service issued at sign-in (a unit signs in with it).
            if ((Valid((string?)body!["id_token"], "google", "id") ?? Valid((string?)body["id_token"], "cloud", "id")) is JsonObject g) email = (string?)g["user"];
            break;
        case ("password", "facebook"):
            if (Valid((string?)Payload((string?)body!["id_token"])?["token"], "facebook", "access") is JsonObject f) email = (string?)f["user"];
            break;
    }
    if (email == null) return Error(400, 101, "The grant is not valid.");
    if (!accounts.ContainsKey(email)) AddAccount(email, null, null);
    var reply = Granted(Issue("cloud", "user", email));
    reply["id_token"] = CloudIdToken(email);
    reply["document_version"] = (string)state["legal_version"]!;
    return Json(reply);
});
app.MapDelete("/portal/account/token/{client}/{token}", (string token) =>
{
    if (tokens[token] is not JsonObject t || (string?)t["service"] != "cloud") return Error(401, 102, "The token is not valid.");
    tokens.Remove(token);
    Save();
    return Json(new JsonObject { ["status"] = 0, ["message"] = "Signed out." });
});
app.MapGet("/portal/account/authorize/{client}", (HttpRequest r) =>
{
    var email = (string?)r.Query["login_hint"] ?? defaultUser;
    var state = Uri.EscapeDataString(r.Query["state"].ToString());
    // The page's form, where the browser sends it: a wrong password is refused as OAuth refuses.
    if (r.Query.ContainsKey("password") && (!accounts.ContainsKey(email) || (string?)accounts[email]!["password"] != r.Query["password"]))
        return Results.Redirect($"{r.Query["redirect_uri"]}#error=access_denied&error_description=wrong%20e-mail%20or%20password&state={state}");
    if (!accounts.ContainsKey(email)) AddAccount(email, null, null);
    return Results.Redirect($"{r.Query["redirect_uri"]}#access_token={Issue("cloud", "user", email)}" +
        $"&id_token={CloudIdToken(email)}&token_type=Bearer&expires_in=3600&state={state}");
});
app.MapPost("/portal/workouts", async (HttpRequest r) =>
{
    if (Valid(r.Query["access_token"], "cloud", "user") is not JsonObject t) return Error(401, 102, "The token is not valid.");
    var file = r.HasFormContentType ? (await r.ReadFormAsync()).Files.FirstOrDefault() : null;
    if (file == null) return Error(400, 101, "No file was sent.");
    var user = (string)t["user"]!;
    var bytes = new byte[file.Length];
    await using (var s = file.OpenReadStream()) await s.ReadExactlyAsync(bytes);
    var hash = Convert.ToHexStringLower(MD5.HashData(bytes));
    var earlier = uploads.FirstOrDefault(u => (string?)u!["user"] == user && (string?)u["file_hash"] == hash);
    var name = Path.GetFileNameWithoutExtension(file.FileName);
    var (status, message, id) = bytes.Length == 0 ? (108, "The file is empty.", 0)
        : earlier != null ? (112, "The file was uploaded before.", (int)earlier["workout_id"]!)
        : (0, "Process Success", uploads.Count + 1);
    if (status == 0)
    {
        var dir = Path.Combine(storeDir, "uploads", string.Concat(user.Split(Path.GetInvalidFileNameChars())));
        Directory.CreateDirectory(dir);
        await File.WriteAllBytesAsync(Path.Combine(dir, id + "_" + Path.GetFileName(file.FileName)), bytes);
        uploads.Add(new JsonObject { ["user"] = user, ["file"] = file.FileName, ["size"] = bytes.Length, ["file_hash"] = hash,
            ["workout_id"] = id, ["uploaded_at"] = DateTime.UtcNow.ToString("o") });
        Save();
    }
    return Json(new JsonObject
    {
        ["message"] = "Process Success", ["status"] = 0,
        ["workouts"] = new JsonArray(new JsonObject
        {
            ["message"] = message, ["ext"] = Path.GetExtension(file.FileName), ["file_hash"] = hash, ["is_valid"] = status != 108,
            ["name"] = name, ["status"] = status, ["workout_id"] = id, ["workout_name"] = name,
        }),
    });
});
app.MapGet("/api/v1/resources/users", (HttpRequest r) =>
    Valid(Bearer(r), "cloud", "user") is JsonObject t ? Json(Profile(t)) : Error(401, 102, "The token is not valid."));
app.MapPut("/api/v1/resources/users", async (HttpRequest r) =>
{
    if (Valid(Bearer(r), "cloud", "user") is not JsonObject t) return Error(401, 102, "The token is not valid.");
    if (await Body(r) is not JsonObject body) return Error(400, 101, "The body is not JSON.");
    var profile = accounts[(string)t["user"]!]!["profile"]!.AsObject();
    foreach (var (key, value) in body.ToList())
        if (key != "status") profile[key] = value?.DeepClone();
    // A weight or FTP sent without its time is stamped with the time of this change.
    foreach (var key in new[] { "weight", "ftp" })
        if (body[key] is JsonObject sent && sent["timestamp"] == null) profile[key]!["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    Save();
    return Json(Profile(t));
});
app.MapGet("/api/v2/devices/maps", (HttpRequest r) =>
{
    if (Valid(Bearer(r), "cloud", "client") == null) return Error(401, 102, "The token is not valid.");
    var quality = (string?)r.Query["quality"];
    return Json(new JsonArray(Data("maps.json").AsArray().Where(m => quality == null || (string?)m!["quality"] == quality).Select(m => m!.DeepClone()).ToArray()));
});
app.MapGet("/api/v2/devices/firmwares/{model}", (HttpRequest r, string model) =>
{
    if (Valid(Bearer(r), "cloud", "client") == null) return Error(401, 102, "The token is not valid.");
    if (Data("firmwares.json")[model] is not JsonArray list) return Error(404, 101, "No such model.");
    // A version marked "release" is listed once a test has released it (firmware_release=on).
    foreach (var f in list.Where(f => f!["release"] != null && !(bool)state["firmware_release"]!).ToList())
        list.Remove(f);
    foreach (var f in list)
    {
        var zip = new FileInfo(Path.Combine(dataDir, "firmwares", (string)f!["file"]!));
        (f["file_size"], f["model_number"]) = (zip.Exists ? zip.Length : 0, model);
        f.AsObject().Remove("file");
        f.AsObject().Remove("release");
    }
    return Json(list);
});
app.MapGet("/api/v2/devices/firmwares/{model}/{version}", (HttpRequest r, string model, string version) =>
{
    if (Valid(Bearer(r), "cloud", "client") == null) return Error(401, 102, "The token is not valid.");
    var file = (Data("firmwares.json")[model] as JsonArray)?.FirstOrDefault(f => (string?)f!["firmware_version"] == version)?["file"];
    var zip = file == null ? "" : Path.Combine(dataDir, "firmwares", (string)file!);
    return File.Exists(zip) ? Results.File(zip, "application/zip") : Error(404, 101, "No such firmware.");
});

// ---- OAuth of Strava, TrainingPeaks, Google, Facebook ----
string[] oauthServices = ["strava", "trainingpeaks", "google", "facebook"];
app.MapGet("/{service}/oauth/authorize", (HttpRequest r, string service) =>
{
    if (!oauthServices.Contains(service)) return Results.NotFound();
    var user = (string?)r.Query["login_hint"] ?? defaultUser;
    var grant = Guid.NewGuid().ToString("N");
    var given = Uri.EscapeDataString(r.Query["state"].ToString());
    return Results.Redirect(r.Query["response_type"].ToString().Contains("token")
        ? $"{r.Query["redirect_uri"]}#access_token={Issue(service, "access", user, grant)}&token_type=bearer&expires_in=21600&state={given}"
        : $"{r.Query["redirect_uri"]}?code={Issue(service, "code", user, grant)}&state={given}");
});
app.MapPost("/{service}/oauth/token", async (HttpRequest r, string service) =>
{
    var form = r.HasFormContentType ? await r.ReadFormAsync() : null;
    var kind = form?["grant_type"].ToString() == "refresh_token" ? "refresh" : "code";
    var given = form?[kind == "refresh" ? "refresh_token" : "code"].ToString();
    if (!oauthServices.Contains(service) || Valid(given, service, kind) is not JsonObject t)
        return Results.Json(new { error = "invalid_grant", error_description = "The code or refresh token is not valid." }, statusCode: 400);
    var (user, grant) = ((string)t["user"]!, (string)t["grant"]!);
    var reply = Granted(Issue(service, "access", user, grant), false);
    reply["refresh_token"] = kind == "refresh" ? given : Issue(service, "refresh", user, grant);
    reply["expires_at"] = DateTimeOffset.UtcNow.AddSeconds(21600).ToUnixTimeSeconds();
    if (kind == "code") tokens.Remove(given!);
    // Google signs its id_token. This one is an unsigned JWT with alg none, and the cloud password
    // grant for google accepts it only because Valid finds its exact string among the stored
    // tokens.
    if (service == "google") reply["id_token"] = Issue(service, "id", user, grant, UnsignedJwt(new JsonObject { ["email"] = user, ["iss"] = "google" }));
    Save();
    return Json(reply);
});
app.MapPost("/{service}/oauth/deauthorize", async (HttpRequest r, string service) =>
{
    var form = r.HasFormContentType ? await r.ReadFormAsync() : null;
    if (!oauthServices.Contains(service) || Valid(form?["access_token"].ToString(), service, "access") is not JsonObject t)
        return Results.Json(new { message = "Authorization Error" }, statusCode: 401);
    foreach (var key in tokens.Where(e => (string?)e.Value!["grant"] == (string?)t["grant"]).Select(e => e.Key).ToList()) tokens.Remove(key);
    Save();
    return Results.Json(new { access_token = form!["access_token"].ToString() });
});

// ---- Strava ----
var stravaDenied = Results.Json(new { message = "Authorization Error", errors = new[] { new { resource = "Athlete", field = "access_token", code = "invalid" } } }, statusCode: 401);
var stravaMissing = Results.Json(new { message = "Record Not Found" }, statusCode: 404);
bool StravaOk(HttpRequest r) => Valid(Bearer(r), "strava", "access") != null;
JsonObject? Segment(long id) => strava["segments"]!.AsArray().FirstOrDefault(s => (long)s!["id"]! == id)?.AsObject();
app.MapGet("/strava/api/v3/athlete", (HttpRequest r) => StravaOk(r) ? Json(strava["athlete"]) : stravaDenied);
app.MapGet("/strava/api/v3/athletes/{id:long}/routes", (HttpRequest r, long id) =>
    !StravaOk(r) ? stravaDenied : id != (long)strava["athlete"]!["id"]! ? stravaMissing
    : Json(Page(strava["routes"]!.AsArray(), Number(r, "page", 1) - 1, Number(r, "per_page", 30))));
app.MapGet("/strava/api/v3/routes/{id:long}/export_tcx", (HttpRequest r, long id) =>
    !StravaOk(r) ? stravaDenied : DataFile("strava", id + ".tcx", "application/xml") ?? stravaMissing);
app.MapGet("/strava/api/v3/segments/starred", (HttpRequest r) =>
{
    if (!StravaOk(r)) return stravaDenied;
    var summaries = strava["segments"]!.AsArray().Where(s => (bool)s!["starred"]!).Select(s => Without(s!, "leaderboard", "live", "athlete_segment_stats"));
    return Json(Page(summaries, Number(r, "page", 1) - 1, Number(r, "per_page", 30)));
});
app.MapGet("/strava/api/v3/segments/{id:long}/leaderboard", (HttpRequest r, long id) =>
{
    if (!StravaOk(r)) return stravaDenied;
    if (Segment(id) is not JsonObject s) return stravaMissing;
    var board = s["leaderboard"]!.DeepClone().AsObject();
    board["entries"] = Page(board["entries"]!.AsArray(), Number(r, "page", 1) - 1, Number(r, "per_page", 10));
    return Json(board);
});
app.MapGet("/strava/api/v3/segments/{id:long}", (HttpRequest r, long id) =>
    !StravaOk(r) ? stravaDenied : Segment(id) is JsonObject s ? Json(Without(s, "leaderboard", "live")) : stravaMissing);
app.MapGet("/strava/api/v3/live/segments/{id:long}", (HttpRequest r, long id) =>
    !StravaOk(r) ? stravaDenied
    : !(bool)state["strava_paid"]! ? Results.Json(new { message = "Payment Required" }, statusCode: 402)
    : Segment(id) is JsonObject s ? Json(s["live"]) : stravaMissing);

// ---- TrainingPeaks ----
app.MapGet("/trainingpeaks/v1/workouts/wod/{date}", (HttpRequest r, DateTime date) =>
{
    if (Valid(Bearer(r), "trainingpeaks", "access") == null) return Results.Unauthorized();
    var days = Number(r, "numberOfDays", 1);
    return Json(new JsonArray(Data("trainingpeaks.json").AsArray().Where(w => (int)w!["Day"]! < days).Select(w => (JsonNode)new JsonObject
    {
        ["Id"] = (int)w!["Id"]!, ["Title"] = (string?)w["Title"], ["LastModifiedDate"] = (string?)w["LastModifiedDate"],
        ["WorkoutDay"] = date.Date.AddDays((int)w["Day"]!).ToString("yyyy-MM-dd'T'HH:mm:ss"),
    }).ToArray()));
});
app.MapGet("/trainingpeaks/v1/workouts/wod/file/{id:int}", (HttpRequest r, int id) =>
    Valid(Bearer(r), "trainingpeaks", "access") == null ? Results.Unauthorized()
    : Data("trainingpeaks.json").AsArray().FirstOrDefault(w => (int)w!["Id"]! == id) is JsonNode w
        ? DataFile("trainingpeaks", (string)w["File"]!, "application/vnd.ant.fit")! : Results.NotFound());

// ---- RideWithGPS ----
var rwgpsDenied = Results.Json(new { error = "Unauthorized" }, statusCode: 401);
JsonObject RwgpsUser(string? token) => new() { ["user"] = new JsonObject
    { ["id"] = (int)rwgps["user"]!["id"]!, ["email"] = (string?)rwgps["user"]!["email"], ["name"] = (string?)rwgps["user"]!["name"], ["auth_token"] = token } };
app.MapGet("/ridewithgps/users/current.json", (HttpRequest r) =>
    Valid(r.Query["auth_token"], "ridewithgps", "access") != null ? Json(RwgpsUser(r.Query["auth_token"])) : rwgpsDenied);
// The login form (email and password) is taken in the body only.
app.MapPost("/ridewithgps/users/current.json", async (HttpRequest r) =>
{
    var form = r.HasFormContentType ? await r.ReadFormAsync() : null;
    var token = (string?)form?["auth_token"];
    if ((string?)form?["email"] == (string?)rwgps["user"]!["email"] && (string?)form?["password"] == (string?)rwgps["user"]!["password"])
        return Json(RwgpsUser(Issue("ridewithgps", "access", (string)form!["email"]!)));
    return Valid(token, "ridewithgps", "access") != null ? Json(RwgpsUser(token)) : rwgpsDenied;
});
app.MapGet("/ridewithgps/users/{id:int}/routes.json", (HttpRequest r, int id) =>
{
    if (Valid(r.Query["auth_token"], "ridewithgps", "access") == null) return rwgpsDenied;
    var routes = id == (int)rwgps["user"]!["id"]! ? rwgps["routes"]!.AsArray() : new JsonArray();
    var limit = Number(r, "limit", 20);
    return Json(new JsonObject { ["results"] = new JsonArray(routes.Skip(Number(r, "offset", 0)).Take(limit).Select(x => x!.DeepClone()).ToArray()), ["results_count"] = routes.Count });
});
app.MapGet("/ridewithgps/routes/{id:int}.tcx", (HttpRequest r, int id) =>
    Valid(r.Query["auth_token"], "ridewithgps", "access") == null ? rwgpsDenied : DataFile("ridewithgps", id + ".tcx", "application/xml") ?? Results.NotFound());

// ---- weather and A-GPS ----
app.MapGet("/openweathermap/data/2.5/weather", (HttpRequest r) =>
{
    // As the service does, a decimal comma ("35,5") is refused.
    var (style, invariant) = (System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
    if (!double.TryParse(r.Query["lat"].ToString(), style, invariant, out var lat) || !double.TryParse(r.Query["lon"].ToString(), style, invariant, out var lon))
        return Results.Json(new { cod = "400", message = "wrong latitude or longitude" }, statusCode: 400);
    // The real service reports the weather at the point asked. Here the entry of weather.json with
    // the smallest sum of squared degree differences in lat and lon is served, with its coord
    // replaced by the point asked and dt set to now.
    var place = Data("weather.json").AsArray().MinBy(w => Math.Pow((double)w!["coord"]!["lat"]! - lat, 2) + Math.Pow((double)w["coord"]!["lon"]! - lon, 2))!;
    place["coord"] = new JsonObject { ["lat"] = lat, ["lon"] = lon };
    place["dt"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    place["cod"] = 200;
    return Json(place);
});
// Every request gets the same agps.ubx and no query parameter is read, whereas the real service
// takes a token and options in the query.
app.MapGet("/ublox/GetOfflineData.ashx", () => DataFile("", "agps.ubx", "application/octet-stream")!);

// ---- a test's own calls ----
app.MapGet("/admin", () => Json(state));
app.MapPost("/admin", (HttpRequest r) =>
{
    // maintenance=on|off, strava_paid=true|false, legal_version=V, expire_tokens=SERVICE|all, firmware_release=on|off
    if (r.Query.ContainsKey("maintenance")) state["maintenance"] = r.Query["maintenance"] == "on";
    if (r.Query.ContainsKey("strava_paid")) state["strava_paid"] = r.Query["strava_paid"] == "true";
    if (r.Query.ContainsKey("legal_version")) state["legal_version"] = r.Query["legal_version"].ToString();
    if (r.Query.ContainsKey("firmware_release")) state["firmware_release"] = r.Query["firmware_release"] == "on";
    var expire = r.Query["expire_tokens"].ToString();
    foreach (var t in tokens.Select(e => e.Value!).Where(t => (string?)t["kind"] is "access" or "user" or "client" && (expire == "all" || (string?)t["service"] == expire)))
        t["expired"] = true;
    Save();
    return Json(new JsonObject { ["maintenance"] = (bool)state["maintenance"]!, ["strava_paid"] = (bool)state["strava_paid"]!, ["legal_version"] = (string)state["legal_version"]! });
});

app.Start();
Console.WriteLine(app.Urls.First());
app.WaitForShutdown();

// ---- helpers ----
void Save() => File.WriteAllText(statePath, state.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
IResult Json(JsonNode? node, int status = 200) => Results.Content(node?.ToJsonString() ?? "null", "application/json", Encoding.UTF8, status);
IResult Error(int http, int status, string message) => Json(new JsonObject { ["status"] = status, ["message"] = message }, http);
IResult? DataFile(string folder, string name, string type)
{
    var path = Path.Combine(dataDir, folder, Path.GetFileName(name));
    return File.Exists(path) ? Results.File(path, type) : null;
}
async Task<JsonObject?> Body(HttpRequest r)
{
    try { return JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync()) as JsonObject; }
    catch (JsonException) { return null; }
}
void AddAccount(string email, string? password, JsonObject? profile)
{
    var merged = cloud["default_profile"]!.DeepClone().AsObject();
    foreach (var (key, value) in profile ?? new JsonObject()) merged[key] = value?.DeepClone();
    accounts[email] = new JsonObject { ["password"] = password, ["profile"] = merged };
}
JsonObject Profile(JsonObject token)
{
    var profile = accounts[(string)token["user"]!]!["profile"]!.DeepClone().AsObject();
    profile["status"] = 0;
    return profile;
}
string Issue(string service, string kind, string user, string? grant = null, string? value = null)
{
    var token = value ?? Guid.NewGuid().ToString("N");
    tokens[token] = new JsonObject { ["service"] = service, ["kind"] = kind, ["user"] = user, ["grant"] = grant ?? token, ["expired"] = false };
    Save();
    return token;
}
// A token lapses here only when /admin marks it expired. The expires_in and expires_at sent out
// with it are never checked, whereas the real services refuse a token once that time has passed.
JsonObject? Valid(string? token, string service, string kind) =>
    token != null && tokens[token] is JsonObject t && (string?)t["service"] == service && (string?)t["kind"] == kind && !(bool)t["expired"]! ? t : null;
JsonObject Granted(string token, bool cloudReply = true) => cloudReply
    ? new() { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600, ["status"] = 0, ["message"] = "OK" }
    : new() { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 21600 };
string? Bearer(HttpRequest r) => r.Headers.Authorization.ToString() is var h && h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h[7..] : null;
int Number(HttpRequest r, string key, int fallback) => int.TryParse(r.Query[key], out var n) ? n : fallback;
JsonArray Page(IEnumerable<JsonNode?> items, int page, int size) => new(items.Skip(page * size).Take(size).Select(x => x!.DeepClone()).ToArray());
JsonObject Without(JsonNode node, params string[] keys)
{
    var copy = node.DeepClone().AsObject();
    foreach (var key in keys) copy.Remove(key);
    return copy;
}
string CloudIdToken(string email) => Issue("cloud", "id", email, null, UnsignedJwt(new JsonObject { ["email"] = email }));
static string UnsignedJwt(JsonObject payload) =>
    string.Join(".", new[] { "{\"alg\":\"none\"}", payload.ToJsonString() }.Select(s => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('='))) + ".";
static JsonObject? Payload(string? jwt)
{
    // The app's unsigned JWT: base64 (not base64url) with the '=' padding stripped.
    var part = jwt?.Split('.') is { Length: >= 2 } parts ? parts[1].Replace('-', '+').Replace('_', '/') : null;
    if (part == null) return null;
    try { return JsonNode.Parse(Convert.FromBase64String(part.PadRight(part.Length + (4 - part.Length % 4) % 4, '='))) as JsonObject; }
    catch (Exception e) when (e is FormatException or JsonException) { return null; }
}
