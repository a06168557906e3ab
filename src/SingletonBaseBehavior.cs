using FullInspector;
using UnityEngine;

/// <summary>
/// One live instance per type, kept across scene loads. Instance finds or creates it, so a scene
/// started on its own still has its managers.
/// </summary>
public abstract class SingletonBaseBehavior<T> : BaseBehavior where T : SingletonBaseBehavior<T>
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance != null)
				return _instance;

			T found = FindObjectOfType<T>();
			if (found != null)
				return found;

			return new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();
		}
	}

	/// <summary>
	/// The first instance is kept; a later duplicate's object is destroyed.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}

		_instance = (T)this;
		DontDestroyOnLoad(gameObject);
		Initialise();
	}

	protected abstract void Initialise();

	protected virtual void CleanUp()
	{
	}

	private void OnDestroy()
	{
		if (_instance != this)
			return;

		CleanUp();
		_instance = null;
	}
}
