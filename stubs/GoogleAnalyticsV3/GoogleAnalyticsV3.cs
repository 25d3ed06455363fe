// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV3): records the session, screens and
// events and writes them to the log.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public List<string> m_hits = new List<string>();

    void Record(string hit)
    {
        m_hits.Add(hit);
        Debug.Log("Analytics: " + hit);
    }

    public void StartSession() { Record("session start"); }
    public void StopSession() { Record("session stop"); }
    public void DispatchHits() { Record("dispatch " + m_hits.Count + " hits"); }
    public void LogScreen(string title) { Record("screen " + title); }
    public void LogEvent(string category, string action, string label, long value) { Record("event " + category + " " + action + " " + label + " " + value); }
}
