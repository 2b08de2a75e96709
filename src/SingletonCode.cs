/*
 * Lazily creates one instance of each derived type through its non-public constructor, calls
 * Install once after creating it, and calls Release before dropping it.
 */
using System;

public abstract class SingletonCode<T> 
	where T : SingletonCode<T>
{
	protected static T s_instance;
	
	public static T Instance { 
		get 
		{
			if (SingletonCode<T>.s_instance == null )
			{
				Type type = typeof(T);

				// Passing true lets Activator call the protected or private constructor of T.
				s_instance = (T)Activator.CreateInstance(type, true);
				s_instance.Install(); 
			}
			return s_instance; 
		}
	}

	public static bool IsInstance
	{
		get {
			return s_instance == null ? false : true;
		}
	}

	public static void ReleaseInstance()
	{
		if( s_instance != null )	s_instance.Release();

		s_instance = null;
	}


	protected SingletonCode()
	{
	}

	protected virtual void Install() { }
	protected virtual void Release() { }
}
