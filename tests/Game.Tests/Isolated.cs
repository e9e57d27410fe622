using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

namespace Game.Tests
{
	// Runs a test's body as in a new process: the engine stand-in, the plug-ins, the game, the host and these tests are
	// loaded anew in a load context of their own, so every static of the game starts fresh (the game starts once a process).
	public static class Isolated
	{
		// The binary formatter too: it keeps the types it has bound, which would be the first context's game types.
		private static readonly string[] own = { "UnityEngine", "Plugins", "Assembly-CSharp", "Host", "Game.Tests", "System.Runtime.Serialization.Formatters" };

		private class Context : AssemblyLoadContext
		{
			public Context() : base("game") { }

			protected override Assembly Load(AssemblyName name)
			{
				if (Array.IndexOf(own, name.Name) < 0) return null;
				return this.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
			}
		}

		// The body is a lambda that captures nothing: the same method of the fresh copy of this assembly runs.
		public static void Run(Action body)
		{
			var method = body.Method;
			if (body.Target != null && method.DeclaringType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length > 0)
			{
				throw new ArgumentException("an isolated body captures nothing");
			}
			var context = new Context();
			using var scope = context.EnterContextualReflection();
			var assembly = context.LoadFromAssemblyName(typeof(Isolated).Assembly.GetName());
			var copy = (MethodInfo)assembly.ManifestModule.ResolveMethod(method.MetadataToken);
			var target = copy.IsStatic ? null : Activator.CreateInstance(copy.DeclaringType, true);
			try
			{
				copy.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
