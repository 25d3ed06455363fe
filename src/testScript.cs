using UnityEngine;
using JalmeRa.Utils;

/// <summary>
/// Logs on every frame; attach only where that log volume is acceptable.
/// </summary>
public class testScript : MonoBehaviour {
    void Start()
    {
        Debug.Log("start");
    }

	// Update is called once per frame
	void Update () {
        Debug.Log("update");

    }
}
