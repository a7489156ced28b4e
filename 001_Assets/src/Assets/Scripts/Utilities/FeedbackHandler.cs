/*
 * Sends survey feedback as a query string of seven escaped fields. The request runs on a coroutine
 * started on the shared LAHelpers runner, and any error is logged.
 */
using UnityEngine;
using System.Collections;

public class FeedbackHandler {

    public static void SendFeedback(string rating, string tablet, string phone, string desktop, string steam, string price, string comment)
    {
        Debug.Log("Sending feedback data");
        // A runner is needed because this plain class cannot start coroutines itself.
        LAHelpers.Runner.StartCoroutine(SendFeedbackToServer(rating, tablet, phone, desktop, steam, price, comment));
    }

    static IEnumerator SendFeedbackToServer(string rating, string tablet, string phone, string desktop, string steam, string price, string comment)
    {
        string url = ("http://survey.example/pages/survey.php?") +
            AddData("rating", rating) +
            AddData("tablet", tablet) +
            AddData("phone", phone) +
            AddData("desktop", desktop) +
            AddData("steam", steam) +
            AddData("price", price) +
            AddData("comment", comment);

        WWW post = new WWW(url);

        // Yielding the WWW suspends the coroutine until the request finishes or fails.
        yield return post;

        if (post.error != null)
        {
            Debug.Log("ERROR: " + post.error);
        }

        post.Dispose();
    }

    static string AddData(string name, string value)
    {
        // EscapeDataString throws on a null value, so every field must be non-null.
        return "&" + name + "=" + System.Uri.EscapeDataString(value);
    }
}
