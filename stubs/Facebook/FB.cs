// Stands in for the Facebook SDK's FB class: a sign-in service whose user comes from the
// environment (FB_USER_ID, FB_USER_NAME); with FB_USER_ID unset every login is cancelled.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using Facebook;

public static class FB
{
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; } = string.Empty;
    public static string AccessToken { get; private set; } = string.Empty;

    public static void Init(Action onInit, Action<bool> onHideUnity, string authResponse)
    {
        IsInitialized = true;
        Later(() => onInit());
    }

    public static void Login(string scope, Action<FBResult> callback)
    {
        string id = Environment.GetEnvironmentVariable("FB_USER_ID");
        if (string.IsNullOrEmpty(id))
        {
            Later(() => callback(new FBResult("{\"cancelled\":true}", null)));
            return;
        }
        IsLoggedIn = true;
        UserId = id;
        AccessToken = Guid.NewGuid().ToString("N");
        Later(() => callback(new FBResult("{\"user_id\":" + JsonSerializer.Serialize(UserId) + "}", null)));
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = string.Empty;
        AccessToken = string.Empty;
    }

    /// <summary>
    /// This stub sends no request. It answers only id, first_name and name, from UserId or
    /// FB_USER_NAME, whereas the real Graph API returns every field it knows.
    /// </summary>
    public static void API(string query, HttpMethod method, Action<FBResult> callback)
    {
        string name = Environment.GetEnvironmentVariable("FB_USER_NAME") ?? string.Empty;
        Dictionary<string, object> fields = new Dictionary<string, object>();
        foreach (string field in query.Substring(query.IndexOf("fields=") + 7).Split(','))
        {
            if (field == "id")
                fields[field] = UserId;
            else if (field == "first_name" || field == "name")
                fields[field] = name;
        }
        Later(() => callback(new FBResult(JsonSerializer.Serialize(fields), null)));
    }

    static void Later(Action action)
    {
        SynchronizationContext.Current.Post(_ => action(), null);
    }
}

public class FBResult
{
    public string Text { get; private set; }
    public string Error { get; private set; }

    internal FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }
}

namespace Facebook
{
    public enum HttpMethod
    {
        GET
    }
}
