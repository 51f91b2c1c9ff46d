// Stand-in for the web admin's outside HTTP services (SSO gateway, cache service, scheduler API, SMS/mail gateway,
// registration partner URL): plain replacements that let the library run; state is kept in memory.
// Usage: HttpServices [port]   port also from env HTTP_STUB_PORT (default 18080); listens on 127.0.0.1 only.
// Base URLs (settings): /sso (SSO_HOST_IP_ADDRESS), /cache/ (CACHE_SERVICE_URL), /scheduler (NETNETADMIN_SCHEDULER_API_URL),
// /ebuzz (EBUZZ_GATEWAY_URL), /vts/userdetails (VTS_USER_DETAILS_URL).
// For tests: GET /sso/requests, /cache/dump, /scheduler/requests, /ebuzz/messages, /vts/requests show what arrived.

using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace HttpServicesStub;

/// <summary>
/// Answers the web admin's HTTP calls to the SSO, cache, scheduler, message and registration
/// services from dictionaries kept only in memory. Each request is routed under a single lock and
/// recorded for the test GET endpoints. Its checks are its own. A password is checked only after
/// ResetPassword, or a sign-in with NewPassword, has set one. A forgot-password check passes when
/// any one of its fields is not blank. Its answers therefore show nothing about how the real
/// services behave.
/// </summary>
static class Program
{
    static readonly object Gate = new();
    static readonly StringComparer NoCase = StringComparer.OrdinalIgnoreCase;
    static readonly JsonSerializerOptions Out = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // SSO gateway: live sessions by TokenId, passwords set through ResetPassword, user status, every request.
    static readonly Dictionary<string, JsonObject> Sessions = new();
    static readonly Dictionary<string, string> Passwords = new(NoCase);
    static readonly Dictionary<string, int> UserStatus = new(NoCase);
    static readonly JsonArray SsoRequests = new();

    // Cache service: one UserRedisData object per user id, and the hash key it was saved under.
    static readonly Dictionary<string, JsonObject> Users = new(NoCase);
    static readonly Dictionary<string, string> UserHashKey = new(NoCase);
    // Sections of UserRedisData that an update call can name in its method (setMPINDetails, updateUserSecLevAuthData...).
    static readonly string[] Sections = { "WABasicData", "SecLevAuth", "MPIN", "ECipher", "WavePref", "Bank", "DP", "MF" };

    static readonly JsonArray SchedulerRequests = new(), Messages = new(), VtsRequests = new();

    static async Task Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0])
            : int.TryParse(Environment.GetEnvironmentVariable("HTTP_STUB_PORT"), out var p) ? p : 18080;
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"HTTP services stand-in listening on http://127.0.0.1:{port}/ (sso, cache, scheduler, ebuzz, vts)");
        while (true)
        {
            HttpListenerContext ctx = await listener.GetContextAsync();
            _ = Task.Run(() => Serve(ctx));
        }
    }

    static void Serve(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        int status = 200;
        string text;
        try
        {
            string raw;
            using (var reader = new StreamReader(req.InputStream, req.ContentEncoding ?? Encoding.UTF8))
                raw = reader.ReadToEnd();
            string[] seg = req.Url.AbsolutePath.Split('/').Skip(1).Select(Uri.UnescapeDataString).ToArray();
            if (seg.Length > 0 && seg[^1] == "")
                seg = seg[..^1];
            JsonNode answer;
            lock (Gate)
                answer = Route(req.HttpMethod.ToUpperInvariant(), seg, raw, req);
            if (answer == null)
            {
                status = 404;
                text = new JsonObject { ["error"] = "Not found: " + req.HttpMethod + " " + req.Url.AbsolutePath }.ToJsonString(Out);
            }
            else
                text = answer.ToJsonString(Out);
        }
        catch (JsonException ex)
        {
            status = 400;
            text = new JsonObject { ["error"] = "Body is not valid JSON: " + ex.Message }.ToJsonString(Out);
        }
        catch (Exception ex)
        {
            status = 500;
            text = new JsonObject { ["error"] = ex.ToString() }.ToJsonString(Out);
        }
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {req.HttpMethod} {req.Url.PathAndQuery} -> {status}");
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
        catch (Exception ex)
        {
            // A client that never reads the answer (the registration partner call does not) may already be gone.
            Console.WriteLine("  answer not delivered: " + ex.Message);
        }
    }

    /// <summary>Picks the service by the first path segment; null means 404.</summary>
    static JsonNode Route(string method, string[] s, string raw, HttpListenerRequest req)
    {
        bool get = method == "GET", post = method == "POST";
        if (s.Length < 2)
            return null;
        switch (s[0].ToLowerInvariant())
        {
            case "sso":
                if (s.Length != 2)
                    return null;
                if (get && Is(s[1], "requests"))
                    return SsoRequests.DeepClone();
                return post ? Sso(s[1], Parse(raw)) : null;

            case "cache":
                return Cache(get, post, s[1..], raw);

            case "scheduler":
                if (get && s.Length == 2 && Is(s[1], "requests"))
                    return SchedulerRequests.DeepClone();
                if (post && Is(string.Join('/', s[1..]), "API/UserData/RedisUploadTypeData"))
                {
                    JsonObject body = Parse(raw);
                    SchedulerRequests.Add(new JsonObject { ["Path"] = req.Url.AbsolutePath, ["Time"] = Now(), ["Body"] = body });
                    return new JsonObject { ["ResponseStatus"] = true, ["ResponseMessage"] = "Redis upload request received for " + Str(body, "UploadType") };
                }
                return null;

            case "ebuzz":
                if (s.Length != 2)
                    return null;
                if (get && Is(s[1], "messages"))
                    return Messages.DeepClone();
                if (post && (Is(s[1], "SendADHOCMessage") || Is(s[1], "SendFundWithdraw")))
                {
                    Messages.Add(new JsonObject { ["Call"] = s[1], ["Time"] = Now(), ["Body"] = Parse(raw) });
                    return Node(true, "s-200", "Message accepted");
                }
                return null;

            case "vts":
                if (s.Length != 2)
                    return null;
                if (get && Is(s[1], "requests"))
                    return VtsRequests.DeepClone();
                if ((post || get) && Is(s[1], "userdetails"))
                {
                    // The client posts "UserId=..&FirstName=..&.." form-encoded; a browser may also open the URL with the query.
                    string query = req.Url.Query.TrimStart('?');
                    var fields = new JsonObject();
                    foreach (string pair in (query + "&" + raw).Split('&', StringSplitOptions.RemoveEmptyEntries))
                    {
                        int eq = pair.IndexOf('=');
                        string name = Uri.UnescapeDataString((eq < 0 ? pair : pair[..eq]).Replace('+', ' '));
                        fields[name] = eq < 0 ? "" : Uri.UnescapeDataString(pair[(eq + 1)..].Replace('+', ' '));
                    }
                    VtsRequests.Add(new JsonObject
                    {
                        ["Method"] = method, ["Time"] = Now(), ["ContentType"] = req.ContentType,
                        ["Query"] = query, ["Body"] = raw, ["Fields"] = fields
                    });
                    // The client never reads the answer; anything with status 200 will do.
                    return new JsonObject { ["ResponseStatus"] = true, ["ResponseMessage"] = "User details received" };
                }
                return null;
        }
        return null;
    }

    // ---------------------------------------------------------------- SSO gateway

    static readonly string[] SsoCalls = { "AuthenticateUser", "ResetPassword", "LogoutInstance", "ValidateSession", "ChangeUserStatus", "ValidateForgotPassword" };

    static JsonNode Sso(string call, JsonObject b)
    {
        call = SsoCalls.FirstOrDefault(c => Is(c, call));
        if (call == null)
            return null;
        SsoRequests.Add(new JsonObject { ["Call"] = call, ["Time"] = Now(), ["Body"] = b.DeepClone() });
        string user = Str(b, "UserId");
        switch (call)
        {
            case "AuthenticateUser":
            {
                if (Bool(b, "LoginBySSOToken"))
                {
                    string ssoToken = Str(b, "SSOToken");
                    if (string.IsNullOrEmpty(ssoToken) || !Sessions.ContainsKey(ssoToken))
                        return SsoAnswer(false, "Invalid SSO token", 10001);
                }
                else if (user != null && Passwords.TryGetValue(user, out string password) && password != (Str(b, "Password") ?? ""))
                    return SsoAnswer(false, "Invalid password", 10001);
                // A password changed at sign-in is the one to check from now on.
                string newPassword = Str(b, "NewPassword");
                if (!string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(newPassword))
                    Passwords[user] = newPassword;
                string token = Guid.NewGuid().ToString();
                Sessions[token] = new JsonObject
                {
                    ["TokenId"] = token, ["UserId"] = user, ["GroupId"] = Str(b, "GroupId"), ["SessionId"] = Str(b, "SessionId"),
                    ["WAUserId"] = Str(b, "WAUserId"), ["APPId"] = Str(b, "APPId"), ["InstanceId"] = Str(b, "InstanceId"),
                    ["ClientIp"] = Str(b, "ClientIp"), ["LoginTime"] = Now()
                };
                return SsoAnswer(true, "Login successful", 10000, token);
            }
            case "ResetPassword":
                if (string.IsNullOrEmpty(user))
                    return SsoAnswer(false, "UserId is required", 0);
                Passwords[user] = Str(b, "NewPassword") ?? "";
                return SsoAnswer(true, "Password reset successful", 0);

            case "LogoutInstance":
            {
                string token = Str(b, "TokenId");
                return !string.IsNullOrEmpty(token) && Sessions.Remove(token)
                    ? SsoAnswer(true, "Logout successful", 0)
                    : SsoAnswer(false, "Invalid token", 0);
            }
            case "ValidateSession":
            {
                string sessionId = Str(b, "SessionId");
                bool live = !string.IsNullOrEmpty(sessionId) && Sessions.Values.Any(x => Str(x, "SessionId") == sessionId);
                return live ? SsoAnswer(true, "Session valid", 0) : SsoAnswer(false, "Session expired", 112);
            }
            case "ChangeUserStatus":
                if (string.IsNullOrEmpty(user))
                    return SsoAnswer(false, "UserId is required", 0);
                UserStatus[user] = int.TryParse(Str(b, "Status"), out int st) ? st : 0;
                return SsoAnswer(true, "User status changed", 0);

            case "ValidateForgotPassword":
                return new[] { "Email", "Mobile", "PAN", "Answer" }.Any(f => !string.IsNullOrWhiteSpace(Str(b, f)))
                    ? SsoAnswer(true, "Validated", 0)
                    : SsoAnswer(false, "Invalid details provided", 0);
        }
        return null;
    }

    static JsonObject SsoAnswer(bool ok, string message, int code, string token = null) => new()
    {
        ["ResponseStatus"] = ok, ["ResponseMessage"] = message, ["NetNetResponseCode"] = code, ["TokenId"] = token
    };

    // ---------------------------------------------------------------- cache service

    static JsonNode Cache(bool get, bool post, string[] s, string raw)
    {
        string op = s[0];
        if (get && s.Length == 1 && Is(op, "redisHealthCheck"))
            return Node(true, "s-200", "Cache service is up");
        if (get && s.Length == 1 && Is(op, "dump"))
        {
            var dump = new JsonObject();
            foreach (var (id, data) in Users)
            {
                string key = UserHashKey.GetValueOrDefault(id, "");
                if (dump[key] is not JsonObject group)
                    dump[key] = group = new JsonObject();
                group[id] = data.DeepClone();
            }
            return dump;
        }
        if (get && s.Length == 3 && Is(op, "getUserDetails"))
            return GetUser(s[1].Trim(), s[2]);
        if (!post || s.Length > 2)
            return null;

        JsonObject b = Parse(raw);
        if (s.Length == 1 && Is(op, "saveUserData"))
        {
            // {"key": "<tenant>_UserDetails", "value": "<JSON text of {userId: UserRedisData, ...}>"}
            JsonNode value = Prop(b, "value");
            JsonObject users = value is JsonValue v && v.TryGetValue(out string json) ? JsonNode.Parse(json) as JsonObject : value as JsonObject;
            if (users == null)
                return Node(false, "e-400", "value must hold the users' data keyed by user id");
            int count = 0;
            foreach (var (id, data) in users)
            {
                if (data is not JsonObject userData || string.IsNullOrWhiteSpace(id))
                    continue;
                Users[id.Trim()] = (JsonObject)userData.DeepClone();
                UserHashKey[id.Trim()] = Str(b, "key") ?? "";
                count++;
            }
            return Node(true, "s-200", count + " user(s) saved");
        }

        string userId = Str(b, "UserId")?.Trim();   // the MPIN call sends "UserID"; lookup ignores case
        if (string.IsNullOrEmpty(userId))
            return Node(false, "e-400", "UserId is required");
        if (!Users.TryGetValue(userId, out JsonObject user))
            return Node(false, "e-404", "User not found");

        if (s.Length == 1 && Is(op, "updateUserPasswordData"))
        {
            Set(user, "Col178", Prop(b, "Col178")?.DeepClone());
            return Node(true, "s-200", "Password data updated");
        }

        // {method}/{type}: the posted fields go into the section the method names (MPIN, SecLevAuth...),
        // or onto the user itself (setUser2FADetails sends whole SecLevAuth / ECipher sections).
        string section = Sections.FirstOrDefault(x => op.Contains(x, StringComparison.Ordinal));
        JsonObject target = user;
        if (section != null && (target = Prop(user, section) as JsonObject) == null)
            Set(user, section, target = new JsonObject());
        foreach (var (name, value) in b)
        {
            if (!Is(name, "UserId") && name != "flag")
                Set(target, name, value?.DeepClone());
        }
        return Node(true, "s-200", $"{op}/{(s.Length > 1 ? s[1] : "")} applied for {userId}");
    }

    /// <summary>ALL: the whole UserRedisData; 2FA: SecLevAuth, ECipher and the WABasicData they belong to; any other part (MPIN, Col178): that member.</summary>
    static JsonObject GetUser(string userId, string part)
    {
        if (!Users.TryGetValue(userId, out JsonObject user))
            return Node(false, "e-404", "User not found");
        string[] names = Is(part, "ALL") ? user.Select(x => x.Key).ToArray()
            : Is(part, "2FA") ? new[] { "SecLevAuth", "ECipher", "WABasicData" }
            : new[] { part };
        var data = new JsonObject();
        foreach (string name in names)
            data[user.Select(x => x.Key).FirstOrDefault(k => Is(k, name)) ?? name] = Prop(user, name)?.DeepClone();
        return Node(true, "s-200", "User found", data);
    }

    static JsonObject Node(bool ok, string code, string message, JsonNode data = null) => new()
    {
        ["isSuccess"] = ok, ["code"] = code, ["message"] = message, ["data"] = data
    };

    // ---------------------------------------------------------------- helpers

    static bool Is(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    static string Now() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff");

    static JsonObject Parse(string raw) =>
        string.IsNullOrWhiteSpace(raw) ? new JsonObject()
        : JsonNode.Parse(raw) as JsonObject ?? throw new JsonException("expected a JSON object");

    /// <summary>A member by name, ignoring case (the clients' deserializer ignores it too).</summary>
    static JsonNode Prop(JsonObject o, string name) =>
        o.TryGetPropertyValue(name, out JsonNode n) ? n : o.FirstOrDefault(x => Is(x.Key, name)).Value;

    static void Set(JsonObject o, string name, JsonNode value) =>
        o[o.Select(x => x.Key).FirstOrDefault(k => Is(k, name)) ?? name] = value;

    static string Str(JsonObject o, string name) =>
        Prop(o, name) switch
        {
            null => null,
            JsonValue v when v.TryGetValue(out string s) => s,
            JsonNode n => n.ToJsonString()
        };

    static bool Bool(JsonObject o, string name) => bool.TryParse(Str(o, name), out bool b) && b;
}
