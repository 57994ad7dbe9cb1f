/*
 * Lazily loads one ScriptableObject asset per derived type and exposes it through the protected
 * Instance property. On first access the asset comes either from the AppResources resource
 * manager, looked up by the type's name, or from Resources.Load at Path. Init then runs once on
 * the loaded asset, and a failed load throws InvalidOperationException. OnDestroy calls Dispose
 * and clears the cached instance, so the next access loads the asset again.
 */
using System;
using Core.Data;
using UnityEngine;

public abstract class ScriptableObjectSingleton<TScriptable>
	:
	ScriptableObject,
	IDisposable
	where TScriptable : ScriptableObjectSingleton<TScriptable>
{
	/// <summary>
	/// Static fields of a generic type exist once per closed type, so each derived singleton keeps
	/// its own Path, flag and instance. Both settings must be in place before the first Instance
	/// access.
	/// </summary>
	protected static string Path;
	protected static bool UseAppResources;
	private static TScriptable _instance;

	void IDisposable.Dispose()
	{
		Dispose();
	}

	protected static TScriptable Instance
	{
		get
		{
			InitInstance();
			return _instance;
		}
	}

	protected virtual void OnCreated()
	{
	}

	protected abstract void Init();

	protected virtual void Dispose()
	{
	}

	protected void OnDestroy()
	{
		// Unity's bool conversion is false for a destroyed object, so Dispose is skipped in that
		// case.
		if (_instance)
		{
			_instance.Dispose();
		}

		_instance = null;
	}

	private static void InitInstance()
	{
		if (_instance != null)
			return;

		LoadInstance();
		// Runs only after a successful load, because LoadInstance throws otherwise.
		_instance.Init();
	}

	private static void LoadInstance()
	{
		if (UseAppResources)
		{
			string instanceName = typeof(TScriptable).Name;
			_instance = ((IDynamicContext)AppResources.Instance.ResourceManager).Evaluate<TScriptable>(instanceName);
		}
		else
		{
			var obj = Resources.Load(Path);
			_instance = obj as TScriptable;
		}

		if (_instance == null)
		{
			throw new InvalidOperationException("Could not load " + typeof(TScriptable).Name + " at path " + Path);
		}
	}
}
