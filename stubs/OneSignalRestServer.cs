// Stand-in for OneSignal's REST server (create and cancel notifications), run in process; the host
// registers it with UnityWebRequest.AddHost("onesignal.com", server).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using UnityEngine;

public class OneSignalRestServer : HttpMessageHandler
{
    public class ScheduledNotification
    {
        public string id, message, sendAfter;
        public List<string> playerIds;
    }

    const string Prefix = "/api/v1/notifications";
    readonly string appId, restApiKey;
    readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

    public OneSignalRestServer(string appId, string restApiKey) { this.appId = appId; this.restApiKey = restApiKey; }

    /// <summary>The stored notifications, oldest first.</summary>
    public IReadOnlyList<ScheduledNotification> Scheduled { get { return scheduled.AsReadOnly(); } }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        string path = request.RequestUri.AbsolutePath;
        HttpResponseMessage response;
        if (request.Method == HttpMethod.Post && path == Prefix) response = Create(request);
        else if (request.Method == HttpMethod.Delete && path.StartsWith(Prefix + "/")) response = Cancel(request, path.Substring(Prefix.Length + 1));
        else response = Answer(HttpStatusCode.NotFound, "{\"errors\":[\"Not found\"]}");
        return Task.FromResult(response);
    }

    HttpResponseMessage Create(HttpRequestMessage request)
    {
        string body = request.Content == null ? "" : request.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        JsonElement root;
        try { root = JsonDocument.Parse(body).RootElement; }
        catch (JsonException) { return Answer(HttpStatusCode.BadRequest, "{\"errors\":[\"Invalid JSON\"]}"); }

        if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("app_id", out JsonElement app)
            || app.ValueKind != JsonValueKind.String || app.GetString() != appId)
            return Answer(HttpStatusCode.BadRequest, "{\"errors\":[\"app_id not found\"]}");
        string auth = Authorization(request);
        if (auth != null && auth != "Basic " + restApiKey)
            return Answer(HttpStatusCode.Forbidden, "{\"errors\":[\"Invalid REST API key\"]}");
        if (!root.TryGetProperty("contents", out JsonElement contents) || contents.ValueKind != JsonValueKind.Object
            || !contents.TryGetProperty("en", out JsonElement en))
            return Answer(HttpStatusCode.BadRequest, "{\"errors\":[\"Notification contents must include English (en)\"]}");

        ScheduledNotification n = new ScheduledNotification
        {
            id = Guid.NewGuid().ToString(),
            message = en.ValueKind == JsonValueKind.String ? en.GetString() : en.GetRawText(),
            playerIds = new List<string>(),
        };
        // The recipients count sent back is just the number of ids given, matched to no device,
        // while OneSignal counts the subscribed devices it will reach.
        if (root.TryGetProperty("include_player_ids", out JsonElement ids) && ids.ValueKind == JsonValueKind.Array)
            foreach (JsonElement i in ids.EnumerateArray()) n.playerIds.Add(i.ValueKind == JsonValueKind.String ? i.GetString() : i.GetRawText());
        // send_after is kept as given and nothing is ever delivered, then or later, unlike
        // OneSignal: the notification only waits in Scheduled until it is cancelled.
        if (root.TryGetProperty("send_after", out JsonElement after))
            n.sendAfter = after.ValueKind == JsonValueKind.String ? after.GetString() : after.GetRawText();
        scheduled.Add(n);
        Engine.Print("[onesignal] scheduled " + n.id + ": " + n.message + " (send_after " + n.sendAfter + ")");
        return Answer(HttpStatusCode.OK, "{\"id\":\"" + n.id + "\",\"recipients\":" + n.playerIds.Count + "}");
    }

    HttpResponseMessage Cancel(HttpRequestMessage request, string id)
    {
        if (Authorization(request) != "Basic " + restApiKey)
            return Answer(HttpStatusCode.Forbidden, "{\"errors\":[\"Invalid REST API key\"]}");
        if (HttpUtility.ParseQueryString(request.RequestUri.Query)["app_id"] != appId)
            return Answer(HttpStatusCode.BadRequest, "{\"errors\":[\"app_id not found\"]}");
        ScheduledNotification n = scheduled.Find(s => s.id == id);
        if (n == null) return Answer(HttpStatusCode.NotFound, "{\"errors\":[\"Notification not found\"]}");
        scheduled.Remove(n);
        Engine.Print("[onesignal] cancelled " + id);
        return Answer(HttpStatusCode.OK, "{\"success\":true}");
    }

    static string Authorization(HttpRequestMessage request)
    {
        return request.Headers.TryGetValues("Authorization", out IEnumerable<string> values) ? string.Join(",", values) : null;
    }

    static HttpResponseMessage Answer(HttpStatusCode code, string json)
    {
        return new HttpResponseMessage(code) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
    }
}
