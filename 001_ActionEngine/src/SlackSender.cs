using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Posts a progress message of the test runs to a Slack incoming webhook. With no webhook set the
/// message only goes to the log.
/// </summary>
public static class SlackSender
{
    /// <summary>
    /// The incoming webhook URL the messages are posted to.
    /// </summary>
    public static string webhookUrl = string.Empty;

    public static void Send(string message)
    {
        Debug.Log("[Slack] " + message);

        if (string.IsNullOrEmpty(webhookUrl))
        {
            return;
        }

        var payload = new Dictionary<string, object> { { "text", message } };
        var body = Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(payload));
        var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };

        Co.Run(_Post(new WWW(webhookUrl, body, headers)));
    }

    private static IEnumerator _Post(WWW www)
    {
        while (!www.isDone)
        {
            yield return null;
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning("[Slack] send failed: " + www.error);
        }
    }
}
