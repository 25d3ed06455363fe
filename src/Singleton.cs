/*
 * Keeps one static instance per T, stored by the first InitializeSingleton call or by a scene
 * search on the first Get.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour 
{
	private static T m_staticInstance;
	
	public void InitializeSingleton () 
	{
		if(m_staticInstance == null)
		{
			m_staticInstance = this as T;
		}
	}
	
	public static T Get() 
	{
		if(m_staticInstance == null)
		{
			m_staticInstance = (T)FindObjectOfType(typeof(T));
		}
		
		return m_staticInstance;
	}
}
