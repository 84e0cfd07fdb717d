// Stand-in for the Flurry analytics SDK. Sessions and events, with their parameters, go to the
// log instead of the analytics service; nothing is sent, kept or batched.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlurryAgent
{
    private static FlurryAgent sInstance = null;

    public static FlurryAgent Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new FlurryAgent();
            }
            return sInstance;
        }
    }

    public void onStartSession()
    {
        Debug.Log("Flurry: session started");
    }

    public void onEndSession()
    {
        Debug.Log("Flurry: session ended");
    }

    public void logEvent(string _eventId)
    {
        Debug.Log("Flurry: event " + _eventId);
    }

    /// <summary>
    /// Logs e.g. "Flurry: event Start Level {Level=1-1}".
    /// </summary>
    public void logEvent(string _eventId, Dictionary<string, string> _parameters)
    {
        string parameters = string.Join(", ", _parameters.Select(_pair => _pair.Key + "=" + _pair.Value));
        Debug.Log("Flurry: event " + _eventId + " {" + parameters + "}");
    }
}
