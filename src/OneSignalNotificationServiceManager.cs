/*
 * Schedules reminder push notifications for this device through OneSignal, and cancels the pending
 * one before it reschedules. Start initializes the SDK. When the app resumes with notifications
 * enabled, PostDelayedNotifications deletes the notification whose id is stored under
 * NOTIFICATION_ID_1, waits two seconds and posts a new one through the REST API. Post1 stores the
 * returned id under that same key, so the next resume can cancel it. The other public methods
 * schedule through the SDK or the REST API using notificationDelaySecs, or cancel the stored id;
 * every REST call sends restAPI_key as Basic authorization and runs as a coroutine.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using OneSignalPush.MiniJSON;

public class OneSignalNotificationServiceManager : MonoBehaviour
{
    private string app_id = "YOUR_ONESIGNAL_APP_ID";
    private string googleProject_id = "YOUR_GOOGLE_PROJECT_ID";
    // The REST key is the account's admin key, so the build holds none: it comes from the
    // ONESIGNAL_REST_API_KEY setting of the environment the game runs in.
    private string restAPI_key = Environment.GetEnvironmentVariable("ONESIGNAL_REST_API_KEY");
    /// <summary>
    /// Seconds from now used for send_after by NotificaionOnWaitBox and PostNotificationFromUnity.
    /// </summary>
    public int notificationDelaySecs;
    public string notificationMessage;
    /// <summary>
    /// Static, so other classes can read the last SDK post response, serialized to JSON.
    /// </summary>
    public static string oneSignalDebugMessage;

    /// <summary>
    /// Ids of scheduled notifications; in this class only nID1 is assigned, read from PlayerPrefs.
    /// </summary>
    private string nID1 = string.Empty;
    private string nID2 = string.Empty;
    private string nID3 = string.Empty;

    /// <summary>
    /// Delay used by PostDelayedNotifications, set there before each post.
    /// </summary>
    private int notificationDelayedSecs1;
    private int notificationDelayedSecs2;
    private int notificationDelayedSecs3;

    private string notificationDelayedMessage1 = "Voltar is waiting for you";

    private static OneSignal.NotificationReceived _OnReceivedNotification = null;
    private static OneSignal.OnPostNotificationSuccess _onPostNotificationSuccessObserver = null;
    private static OneSignal.OnPostNotificationFailure _onPostNotificationFailureObserver = null;

    // Use this for initialization
    void Start()
    {
        OneSignal.Init(app_id, googleProject_id, HandleNotification);
        // Passing false turns off the SDK's in-app alert for notifications that arrive while the
        // game is open.
        OneSignal.EnableInAppAlertNotification(false);
    }

    // Called when your app is in focus and a notificaiton is recieved.
    // The name of the method can be anything as long as the signature matches.
    private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {
    }

    public void NotificaionOnWaitBox()
    {
        // GetIdsAvailable reports this device's OneSignal user id and push token; a null token
        // skips the post.
        OneSignal.GetIdsAvailable((userId, pushToken) =>
        {
            if (pushToken != null)
            {
                // Sample use of method PostNotification
                Dictionary<string, object> notification = new Dictionary<string, object>();

                notification["contents"] = new Dictionary<string, string> { { "en", notificationMessage } };
                notification["include_player_ids"] = new List<string> { userId };

                // send_after is the current UTC time plus notificationDelaySecs, written with the
                // invariant culture's "U" full date/time pattern. Example: a delay of 3600 schedules
                // the push one hour ahead.
                notification["send_after"] = System.DateTime.Now.ToUniversalTime().AddSeconds(notificationDelaySecs).ToString("U", CultureInfo.InvariantCulture);

                // Either outcome overwrites oneSignalDebugMessage with the serialized response.
                OneSignal.PostNotification(notification, (responseSuccess) =>
                {
                    oneSignalDebugMessage = Json.Serialize(responseSuccess);
                }, (responseFailure) =>
                {
                    oneSignalDebugMessage = Json.Serialize(responseFailure);
                });

                // Besides the post above, this also cancels and reschedules the stored reminder.
                StartCoroutine(PostDelayedNotifications());
            }
        });
    }

    public void PostNotificationFromUnity()
    {
        OneSignal.GetIdsAvailable((userId, pushToken) =>
        {
            if (pushToken != null)
            {
                // Same send_after format as in NotificaionOnWaitBox.
                string time = System.DateTime.Now.ToUniversalTime().AddSeconds(notificationDelaySecs).ToString("U", CultureInfo.InvariantCulture);

                // The JSON body is built by concatenation with no escaping, so the message, app id
                // and user id must not contain double quotes or backslashes.
                StartCoroutine(Post("https://onesignal.com/api/v1/notifications", "{\n\t\"app_id\" : \"" + app_id + "\",\n\t\"contents\" : { \"en\" : \"" + notificationDelayedMessage1 + "\" },\n\t\"include_player_ids\" : [\"" + userId + "\"],\n\t\"send_after\" : \"" + time + "\"\n}"));
            }
        });
    }

    IEnumerator Post(string url, string bodyJsonString)
    {
        var request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = Encoding.UTF8.GetBytes(bodyJsonString);


        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Authorization", "Basic " + restAPI_key);
        request.SetRequestHeader("Content-Type", "application/json");
        yield return request.Send();

        // Only a 200 response stores the id. Splitting the body on '"' puts the first JSON value
        // at index 3: for {"id":"abc",...} the parts are '{', 'id', ':', 'abc'. So this relies on
        // id being the first key.
        if (request.responseCode == 200)
        {
            string[] responseParts = request.downloadHandler.text.Split('"');
            string notificationId = responseParts[3];

            PlayerPrefs.SetString("NOTIFICATION_ID_1", notificationId);
        }
    }

    public void CancelNotificationFromUnity()
    {
        // GetString returns an empty string when the key was never set, so nothing is sent before
        // a first successful Post.
        string notificationId = PlayerPrefs.GetString("NOTIFICATION_ID_1");
        if (notificationId != string.Empty)
        {
            StartCoroutine(Delete("https://onesignal.com/api/v1/notifications/"+ notificationId + "?app_id="+app_id, null));
        }
    }

    IEnumerator Delete(string url, string bodyJsonString)
    {
        var request = new UnityWebRequest(url, "DELETE");


        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Authorization", "Basic " + restAPI_key);
        yield return request.Send();

        // The result is only logged; the stored id stays in PlayerPrefs whatever the status.
        Debug.Log("Status Code: " + request.responseCode);
        if (request.responseCode == 200)
        {

        }
    }

    /// <summary>
    /// Unity calls this with false when the app returns to the foreground, so each resume with
    /// notifications on reschedules the reminder.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {

        // só deverá entrar na coroutine se ele tiver o som de notificação permitido, pois se não tiver as zonas aos anúncios ou start das battery notifications são uma 'desculpa'
        if (!pause && GM.gm.sm.notificationEnabled)
        {
            StartCoroutine(PostDelayedNotifications());
        }
    }

    public IEnumerator PostDelayedNotifications()
    {
        nID1 = PlayerPrefs.GetString("NOTIFICATION_ID_1");
        // Only nID1 is assigned here, so the delete runs when NOTIFICATION_ID_1 holds an id.
        if (nID1 == string.Empty && nID2 == string.Empty && nID3 == string.Empty)
        {

        }
        else
        {
            StartCoroutine(Delete1("https://onesignal.com/api/v1/notifications/" + nID1 + "?app_id="+app_id, null));    
        }
       


        // Delete1 runs as its own coroutine, so this wait is the only ordering between the DELETE
        // and the new post; the post does not wait for the DELETE response.
        yield return new WaitForSeconds(2f);


            // Example: a differenceInSecs of 600 gives 7200 + 600 = 7800 seconds; zero or less
            // gives plain two hours.
            if (GM.gm.tm.differenceInSecs > 0)
            {
                notificationDelayedSecs1 = 2*3600 + GM.gm.tm.differenceInSecs; 


            }
            else
            {
                notificationDelayedSecs1 = 2*3600;
            }
            OneSignal.GetIdsAvailable((userId, pushToken) =>
            {
                if (pushToken != null)
                {
                    string time1 = System.DateTime.Now.ToUniversalTime().AddSeconds(notificationDelayedSecs1).ToString("U", CultureInfo.InvariantCulture);

                    StartCoroutine(Post1("https://onesignal.com/api/v1/notifications", "{\n\t\"app_id\" : \"" + app_id + "\",\n\t\"contents\" : { \"en\" : \"" + notificationDelayedMessage1 + "\" },\n\t\"include_player_ids\" : [\"" + userId + "\"],\n\t\"send_after\" : \"" + time1 + "\"\n}"));
                }
            });

        

        
        
    }


    /// <summary>
    /// Sends a DELETE for nID1 with the REST key, then disposes of the request.
    /// </summary>
    IEnumerator Delete1(string url, string bodyJsonString)
    {
        var request = new UnityWebRequest("https://onesignal.com/api/v1/notifications/" + nID1 + "?app_id=" + app_id, "DELETE");


        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Authorization", "Basic " + restAPI_key);
        yield return request.Send();
        request.Dispose();
    }

    /// <summary>
    /// Sends a DELETE to the given url with the REST key, without logging the status.
    /// </summary>
    IEnumerator Delete2(string url, string bodyJsonString)
    {
        var request = new UnityWebRequest(url, "DELETE");


        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Authorization", "Basic " + restAPI_key);
        yield return request.Send();
    }
    /// <summary>
    /// Same request as Delete2.
    /// </summary>
    IEnumerator Delete3(string url, string bodyJsonString)
    {
        var request = new UnityWebRequest(url, "DELETE");


        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Authorization", "Basic " + restAPI_key);
        yield return request.Send();
    }

    /// <summary>
    /// Same as Post, but it disposes of the request after reading the response.
    /// </summary>
    IEnumerator Post1(string url, string bodyJsonString)
    {
        var request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = Encoding.UTF8.GetBytes(bodyJsonString);


        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Authorization", "Basic " + restAPI_key);
        request.SetRequestHeader("Content-Type", "application/json");
        yield return request.Send();

        if (request.responseCode == 200)
        {
            string[] responseParts = request.downloadHandler.text.Split('"');
            string notificationId = responseParts[3];

            PlayerPrefs.SetString("NOTIFICATION_ID_1", notificationId);
        }
        request.Dispose();
    }

    /// <summary>
    /// Same request as Post; the first value of a 200 response is stored under NOTIFICATION_ID_2.
    /// </summary>
    IEnumerator Post2(string url, string bodyJsonString)
    {
        var request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = Encoding.UTF8.GetBytes(bodyJsonString);


        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Authorization", "Basic " + restAPI_key);
        request.SetRequestHeader("Content-Type", "application/json");
        yield return request.Send();

        if (request.responseCode == 200)
        {
            string[] responseParts = request.downloadHandler.text.Split('"');
            string notificationId = responseParts[3];

            PlayerPrefs.SetString("NOTIFICATION_ID_2", notificationId);
        }
    }
    /// <summary>
    /// Same request as Post; the first value of a 200 response is stored under NOTIFICATION_ID_3.
    /// </summary>
    IEnumerator Post3(string url, string bodyJsonString)
    {
        var request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = Encoding.UTF8.GetBytes(bodyJsonString);


        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Authorization", "Basic " + restAPI_key);
        request.SetRequestHeader("Content-Type", "application/json");
        yield return request.Send();

        if (request.responseCode == 200)
        {
            string[] responseParts = request.downloadHandler.text.Split('"');
            string notificationId = responseParts[3];

            PlayerPrefs.SetString("NOTIFICATION_ID_3", notificationId);
        }
    }

}
