using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Managers
{
	/// <summary>
	/// Singleton base of the managers. Register makes the manager's object and hands the manager to
	/// Managers, which runs the setup phases (Initialize, InitializeLate, InitializeAfterAuth) of
	/// every registered manager in registration order. Each phase is a coroutine that must call its
	/// callback exactly once; the base phases call it at once. GameManager starts the phases through
	/// the statics Init, InitLate and InitAfterAuth, reached as Managers.Init and so on.
	/// </summary>
	public abstract class BaseManager<T> : MonoBehaviour, IManager where T : IManager
	{
		public static T instance;

		protected BaseManager()
		{
		}

		/// <summary>
		/// Creates the manager on its own object, kept across scene loads, sets instance, calls
		/// OnCreate and adds the manager to Managers. Managers itself is registered on the first
		/// call for any other manager and is never in its own list.
		/// </summary>
		public static void Register()
		{
			var isManagers = typeof(T) == typeof(Managers);
			if (isManagers == false && BaseManager<Managers>.IsRegistered() == false)
			{
				BaseManager<Managers>.Register();
			}

			var go = new GameObject(typeof(T).Name);
			DontDestroyOnLoad(go);
			var manager = (T)(object)go.AddComponent(typeof(T));
			instance = manager;
			manager.OnCreate();

			if (isManagers == false)
			{
				((IBaseManager)BaseManager<Managers>.instance).OnCreateManager(manager);
			}
		}

		/// <summary>
		/// False before Register and once the manager's object is destroyed.
		/// </summary>
		public static bool IsRegistered()
		{
			return instance != null && (instance as UnityEngine.Object) != null;
		}

		/// <summary>
		/// Runs the first phase of every registered manager; onManager gets each manager with the
		/// overall progress (0 to 0.5).
		/// </summary>
		public static IEnumerator Init(Action<IManager, float> onManager)
		{
			SetCallback(onManager);
			yield return instance.Initialize(null);
		}

		/// <summary>
		/// Runs the late phase of every registered manager; the progress goes from 0.5 to 1.
		/// </summary>
		public static IEnumerator InitLate(Action<IManager, float> onManager)
		{
			SetCallback(onManager);
			yield return instance.InitializeLate(null);
		}

		/// <summary>
		/// Runs the phase that follows a successful login.
		/// </summary>
		public static IEnumerator InitAfterAuth()
		{
			yield return instance.InitializeAfterAuth(null);
		}

		private static void SetCallback(Action<IManager, float> onManager)
		{
			var registry = instance as IBaseManager;
			if (registry != null)
			{
				registry.SetCallback(onManager);
			}
		}

		public virtual void OnCreate()
		{
		}

		public virtual IEnumerator Initialize(Action callback)
		{
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		public virtual IEnumerator InitializeLate(Action callback)
		{
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		public virtual IEnumerator InitializeAfterAuth(Action callback)
		{
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// The loader shows no caption of its own for a manager that returns the empty key.
		/// </summary>
		public virtual LocalizationKey GetCaption()
		{
			return default(LocalizationKey);
		}

		/// <summary>
		/// Clears instance when this manager is the registered one, so Register can run again
		/// after a full restart.
		/// </summary>
		public virtual void OnDestroy()
		{
			if (ReferenceEquals(instance, this) == true)
			{
				instance = default(T);
			}
		}
	}
}
