/*
 * Finds or creates one component of each derived type on first access, first in the loaded scenes
 * and then from a prefab, keeps it across scene loads, and clears the static reference when it is
 * destroyed.
 */
using UnityEngine;
using System;

public abstract class SingletonMono<T> : MonoBehaviour
	where T : SingletonMono<T>
{
	protected static T s_instance;
	bool _isAwake;

	public static T I { 
		get 
		{
			if (s_instance == null)
			{
				Type type = typeof(T);

				T instance = FindObjectOfType(type) as T;
				if( instance == null )
				{
					// The path comes from the type name, so a type named AudioMgr loads
					// Mgr/AudioMgr.
					GameObject GO = (GameObject)Resources.Load(string.Format("Mgr/{0}", type.Name), typeof(GameObject));
					if (GO != null)
					{
						GameObject obj = (GameObject)Instantiate(GO);
						obj.name = type.Name;
						instance = obj.GetComponent<T>();
					}
				}

				if( instance != null )
					instance.Awake();	// 에디터 모드에서 Awake 없이 바로 Singleton을 잡으려할때, 강제 Awake로 처리

				s_instance = instance;

				if( s_instance == null && Application.isEditor )
					Debug.LogError(string.Format("MonoSingleton Create Instance ERROR - {0}", type.Name));
			}
			return s_instance; 
		}
	}

	public static bool IsInstance
	{
		get {
			return s_instance != null ? true : false;
		}
	}

	public static void ReleaseInstance()
	{
		if( s_instance != null )	DestroyImmediate(s_instance.gameObject);

		s_instance = null;
	}

	protected void Awake() 
	{
		if( _isAwake )		return;
		_isAwake = true;

		DontDestroyOnLoad(this);
		Install();
	}

	protected void Start()
	{
	}

	protected void OnDestroy()
	{
		if( !_isAwake )		return;
		_isAwake = false;

		s_instance = null;

		Release(); 
	}

	protected virtual void Install() { }
	protected virtual void Release() { }

}
