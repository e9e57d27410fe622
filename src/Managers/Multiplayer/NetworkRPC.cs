using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MW2.Managers.Multiplayer
{
	/// <summary>
	/// Helpers to play packages: the RPC methods by name and the parameters in the form a call
	/// takes.
	/// </summary>
	public static class NetworkRPC
	{
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		/// <summary>
		/// Above zero while a package is being played.
		/// </summary>
		internal static int calling;

		public static bool isCalling
		{
			get { return calling > 0; }
		}

		/// <summary>
		/// Parameters for one call, with lists copied: a package may be played again after a
		/// rewind, so a call must not change its stored parameters.
		/// </summary>
		public static object[] ExtractParametrs(object[] parameters)
		{
			if (parameters == null) return new object[0];

			var result = new object[parameters.Length];
			for (var i = 0; i < parameters.Length; ++i)
			{
				var list = parameters[i] as List<int>;
				result[i] = list != null ? new List<int>(list) : parameters[i];
			}

			return result;
		}

		internal static MethodInfo GetMethod(Type type, string name, int parametersCount)
		{
			Dictionary<string, MethodInfo> byName;
			if (methods.TryGetValue(type, out byName) == false)
			{
				byName = new Dictionary<string, MethodInfo>();
				methods.Add(type, byName);
			}

			var key = name + "/" + parametersCount;
			MethodInfo method;
			if (byName.TryGetValue(key, out method) == false)
			{
				// Private methods of base classes are not listed on the derived type, so each
				// class of the chain is searched.
				for (var t = type; t != null && method == null; t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parametersCount);
				}
				byName.Add(key, method);
			}

			return method;
		}
	}
}
