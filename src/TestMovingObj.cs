using UnityEngine;

public class TestMovingObj : MonoBehaviour
{
  
  // Use this for initialization
  void Start ()
  {
	}
	
	// Update is called once per frame
	void Update ()
	{
    Vector3 center = new Vector3(0,0,0);
    float speed = 200.0f;
    float freq = 4.0f;
    
    // Circles the origin with radius 200, at four radians per second.
    center.x += speed * Mathf.Cos(Time.time * freq);
    center.y += speed * Mathf.Sin(Time.time * freq);
    
    transform.position = center;
  }
}
