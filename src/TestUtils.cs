/*
 * Fails the running integration test on a false condition; the message overload also logs passing
 * checks.
 */
using UnityEngine;

using JalmeRa.Utils;

public class TestUtils 
{
    public static void Assert(bool bCondition)
    {
        if(!bCondition) IntegrationTest.Fail();
    }
    public static void Assert(bool bCondition, string msg)
    {
        if(!bCondition) IntegrationTest.Fail("Error: " + msg); else Debug.Log("Ok: " + msg);
    }

}
