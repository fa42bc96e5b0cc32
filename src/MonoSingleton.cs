/*
 * Awake stores the most recently woken instance as Instance, then calls Init. Reading Instance
 * before that logs an error and returns null.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.LogError(typeof(T).ToString() + " is NULL!");
			}

			return _instance;
		}
	}

	void Awake()
	{
		_instance = (T) this;
		Init();
	}
    virtual public void Init() { }

}
