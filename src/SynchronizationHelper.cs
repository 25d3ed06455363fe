/*
 * Collects results from asynchronous callbacks for a coroutine that polls it: ResetResults arms
 * it, each SetResults counts one result, and IsReturned reports completion.
 */
using UnityEngine;

public class SynchronizationHelper: ISynchronizationHelperInfo
{
    bool m_bReturned = false;
    bool m_bReturnValue;

    int m_currentResults;
    int m_nResultsExpected;
    bool m_bRes;
    float m_time;
    float m_timeout;
    
    public SynchronizationHelper()
    {
        
    }

    /// <summary>
    /// The last result counted is the one returned; with two results expected, the value from the
    /// second call wins.
    /// </summary>
    public void SetResults(bool bOk)
    {
        m_currentResults++;
        m_bRes = bOk;
        if (m_currentResults >= m_nResultsExpected)
        {
            m_bReturnValue =  m_bRes;
            m_bReturned = true;
            if(!bOk) Debug.Log(" return : " + m_bReturnValue);
        }
    }

    public void ResetResults(float timeout=0, int nResultsExpected = 1)
    {
        m_bReturned = false;
        m_bRes = true;
        m_currentResults = 0;
        m_nResultsExpected = nResultsExpected;
        m_time = Time.realtimeSinceStartup;
        m_timeout = timeout;

    }
    
    public bool IsReturned()
    {
        // Once the timeout has passed without a result, a failure is recorded; a timeout of 0
        // never expires.
        if(m_timeout != 0 && Time.realtimeSinceStartup - m_time > m_timeout)
        {
            if(!m_bReturned)
                SetResults(false);     
        }

        return m_bReturned; 
    }

    public bool ReturnedValue()
    {
        return m_bReturnValue;
    }
}
