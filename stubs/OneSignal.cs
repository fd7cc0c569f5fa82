// Stand-in for the OneSignal Unity SDK (OneSignal class and its OneSignalPush.MiniJSON helper).
// Posts go through the UnityWebRequest stand-in's in-process routing.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using OneSignalPush.MiniJSON;
using UnityEngine;

public class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);
    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);
    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);
    public delegate void IdsAvailable(string playerID, string pushToken);

    static string appId, playerId, pushToken;
    static bool initialised, inAppAlerts;
    static NotificationReceived notificationReceived;

    /// <summary>
    /// googleProjectNumber is ignored here, and both ids are new random GUIDs on each call, where
    /// OneSignal gets them from its servers.
    /// </summary>
    public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationReceivedDelegate = null)
    {
        OneSignal.appId = appId;
        playerId = Guid.NewGuid().ToString();
        pushToken = Guid.NewGuid().ToString("N");
        notificationReceived = inNotificationReceivedDelegate;
        initialised = true;
        Engine.Print("[onesignal] initialised");
    }

    public static void EnableInAppAlertNotification(bool enable) { inAppAlerts = enable; }

    public static void GetIdsAvailable(IdsAvailable inIdsAvailableDelegate)
    {
        if (initialised) inIdsAvailableDelegate(playerId, pushToken);
    }

    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess onSuccess, OnPostNotificationFailure onFailure)
    {
        Dictionary<string, object> body = new Dictionary<string, object>(data);
        body["app_id"] = appId;
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "https://onesignal.com/api/v1/notifications");
        request.Content = new StringContent(Json.Serialize(body), Encoding.UTF8, "application/json");
        int status;
        string text;
        try
        {
            // The post runs synchronously, so onSuccess or onFailure is called before
            // PostNotification returns, unlike the SDK, which answers asynchronously.
            HttpResponseMessage response = UnityEngine.Networking.Routing.Send(request);
            status = (int)response.StatusCode;
            text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }
        catch (HttpRequestException e)
        {
            onFailure?.Invoke(new Dictionary<string, object> { { "error", e.Message } });
            return;
        }
        Dictionary<string, object> parsed = Json.Deserialize(text) as Dictionary<string, object>;
        if (status == 200) onSuccess?.Invoke(parsed);
        else onFailure?.Invoke(parsed ?? new Dictionary<string, object> { { "error", "HTTP " + status + ": " + text } });
    }
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType());
        }

        /// <summary>Gives Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null; null for bad JSON.</summary>
        public static object Deserialize(string json)
        {
            try
            {
                // A null string throws ArgumentNullException here, while MiniJSON returns null for
                // it.
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
                    return d;
                case JsonValueKind.Array:
                    List<object> l = new List<object>();
                    foreach (JsonElement i in e.EnumerateArray()) l.Add(Convert(i));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
