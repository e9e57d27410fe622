using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Assets.Scripts.ProfilerTools;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Managers.Console
{
	using ConsoleScreen = MW2.UI.EditorTools.Console.ConsoleScreen;

	/// <summary>
	/// Developer console. Every SubModuleBase subclass of the game is a module: its class name in
	/// lower case, or its [Alias], is the first word of a command, its public [Executable]
	/// methods are the commands, [Help] describes them and [AccessLevel(Admin)] keeps them for
	/// admins (a local.xml devKey). Modules derived from SubModuleBattle only run while a battle is
	/// registered. The back-quote key opens and closes the console screen.
	/// </summary>
	public class ConsoleManager : BaseManager<ConsoleManager>
	{
		/// <summary>
		/// Named command lines ("bind name command..."), kept in PlayerPrefs.
		/// </summary>
		public class Bind
		{
			private const string PREFS_KEY = "Console.Binds";

			private readonly Dictionary<string, string> items = new Dictionary<string, string>();

			public void Load()
			{
				this.items.Clear();
				var data = PlayerPrefs.GetString(Bind.PREFS_KEY, string.Empty);
				foreach (var line in data.Split('\n'))
				{
					var tab = line.IndexOf('\t');
					if (tab > 0)
					{
						this.items[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
				}
			}

			public bool Exists(string name)
			{
				return this.items.ContainsKey(name.ToLowerInvariant());
			}

			/// <summary>
			/// The stored command line, or empty for an unknown name.
			/// </summary>
			public string Play(string name)
			{
				string command;
				return this.items.TryGetValue(name.ToLowerInvariant(), out command) == true ? command : string.Empty;
			}

			/// <summary>
			/// An empty command removes the bind.
			/// </summary>
			public void Set(string name, string command)
			{
				name = name.ToLowerInvariant();
				if (string.IsNullOrEmpty(command) == true)
				{
					this.items.Remove(name);
				}
				else
				{
					this.items[name] = command;
				}
				PlayerPrefs.SetString(Bind.PREFS_KEY, string.Join("\n", this.items.Select(x => x.Key + "\t" + x.Value)));
				PlayerPrefs.Save();
			}
		}

		private class Module
		{
			public SubModuleBase instance;
			public string name;
			public string alias;
			public AccessGroup access;
			public bool needsBattle;
			public MethodInfo[] commands;
		}

		/// <summary>
		/// A rewritten line that rewrites again this often is dropped (a bind that plays itself).
		/// </summary>
		private const int MAX_REWRITES = 8;

		public readonly Bind bind = new Bind();

		private readonly List<Module> modules = new List<Module>();
		private ConsoleScreen screen;
		private MW2.Gameplay.Battle battle;
		private int rewrites;
		private bool modulesStarted;
		private bool consoleShown;

		public ConsoleManager() : base()
		{
		}

		public override IEnumerator Initialize(Action callback)
		{
			this.bind.Load();
			this.CreateModules();
			return base.Initialize(callback);
		}

		/// <summary>
		/// The battle whose modules may run; null when it ends.
		/// </summary>
		public static void RegisterBattle(MW2.Gameplay.Battle battle)
		{
			if (IsRegistered() == false) return;
			instance.battle = battle;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			for (int i = 0; i < this.modules.Count; ++i)
			{
				this.modules[i].instance.OnDestroy();
			}
			this.modules.Clear();
		}

		private void Update()
		{
			if (UnityEngine.Input.GetKeyDown(KeyCode.BackQuote) == true)
			{
				this.ToggleConsole();
			}
		}

		/// <summary>
		/// Opens the console screen, or closes it when it is open. The screen is shown first when
		/// there is none (or the last one was destroyed), and the modules are started on it.
		/// </summary>
		public void ToggleConsole()
		{
			if (this.screen == null)
			{
				this.screen = WindowSystem.FindOpened<ConsoleScreen>();
				if (this.screen == null)
				{
					this.screen = WindowSystem.Show<ConsoleScreen>();
				}
				this.screen.Register(this.OnCommand, this.OnCommandCheck);
				for (int i = 0; i < this.modules.Count; ++i)
				{
					// Modules started on an earlier screen are stopped first, so none subscribes
					// twice.
					if (this.modulesStarted == true) this.modules[i].instance.OnDestroy();
					this.modules[i].instance.OnStart(this.screen);
				}
				this.modulesStarted = true;
				this.consoleShown = false;
			}

			this.consoleShown = !this.consoleShown;
			if (this.consoleShown == true)
			{
				this.screen.ShowConsole();
			}
			else
			{
				this.screen.HideConsole();
			}
		}

		/// <summary>
		/// The toggle key typed into the command line and blank lines are not commands.
		/// </summary>
		private bool OnCommandCheck(string text)
		{
			var trimmed = text.Trim();
			return trimmed.Length > 0 && trimmed != "`";
		}

		/// <summary>
		/// Runs one command line, e.g. "gc memory" or "uiws hide MainMenuScreen". Its output and
		/// errors go to the console screen (to the log while no screen is open).
		/// </summary>
		public void OnCommand(string text)
		{
			if (text == null) return;
			var args = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (args.Length == 0) return;

			for (int i = 0; i < this.modules.Count; ++i)
			{
				var subModule = this.modules[i].instance;
				if (this.IsAvailable(this.modules[i]) == true && subModule.HasCommandGlobalRewrite(args) == true)
				{
					this.Invoke(() => subModule.OnCommandGlobalRewrite(args));
					return;
				}
			}

			var first = args[0].ToLowerInvariant();
			if (first == "help")
			{
				this.PrintHelp();
				return;
			}
			if (first == "bind" && args.Length >= 2)
			{
				this.bind.Set(args[1], string.Join(" ", args.Skip(2)));
				return;
			}

			var module = this.modules.FirstOrDefault(x => x.name == first || x.alias == first);
			if (module == null)
			{
				this.AddLine(string.Format("Unknown command: {0} (type help)", args[0]));
				return;
			}
			if (this.HasAccess(module.access) == false)
			{
				this.AddLine(string.Format("{0}: access denied", module.name));
				return;
			}
			if (module.needsBattle == true && this.battle == null)
			{
				this.AddLine(string.Format("{0}: no battle", module.name));
				return;
			}

			var rest = args.Skip(1).ToArray();
			if (module.instance.HasCommandRewrite(rest) == true)
			{
				var rewritten = module.instance.OnCommandRewrite(rest);
				if (this.rewrites >= MAX_REWRITES)
				{
					this.AddLine(string.Format("{0}: too many rewrites", text));
					return;
				}
				++this.rewrites;
				try
				{
					this.OnCommand(rewritten);
				}
				finally
				{
					--this.rewrites;
				}
				return;
			}

			if (rest.Length == 0)
			{
				this.PrintHelp(module);
				return;
			}

			this.RunCommand(module, rest[0], rest.Skip(1).ToArray());
		}

		private void RunCommand(Module module, string commandName, string[] values)
		{
			var method = module.commands.FirstOrDefault(x =>
				string.Equals(x.Name, commandName, StringComparison.OrdinalIgnoreCase) == true &&
				values.Length <= x.GetParameters().Length &&
				values.Length >= x.GetParameters().Count(p => p.IsOptional == false));
			if (method == null)
			{
				this.AddLine(string.Format("{0}: unknown command or wrong arguments: {1}", module.name, commandName));
				return;
			}
			if (this.HasAccess(GetAccess(method)) == false)
			{
				this.AddLine(string.Format("{0} {1}: access denied", module.name, commandName));
				return;
			}

			object[] arguments;
			try
			{
				arguments = ConvertArguments(method.GetParameters(), values);
			}
			catch (Exception e)
			{
				this.AddLine(string.Format("{0} {1}: {2}", module.name, commandName, e.Message));
				return;
			}

			this.Invoke(() => {
				var result = method.Invoke(module.instance, arguments) as string;
				if (string.IsNullOrEmpty(result) == false)
				{
					this.AddLine(result);
				}
			});
		}

		private static object[] ConvertArguments(ParameterInfo[] parameters, string[] values)
		{
			var result = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; ++i)
			{
				if (i >= values.Length)
				{
					result[i] = parameters[i].DefaultValue;
					continue;
				}

				var type = parameters[i].ParameterType;
				var value = values[i];
				if (type == typeof(string))
				{
					result[i] = value;
				}
				else if (type.IsEnum == true)
				{
					result[i] = Enum.Parse(type, value, true);
				}
				else if (type == typeof(bool) && (value == "0" || value == "1"))
				{
					result[i] = value == "1";
				}
				else
				{
					result[i] = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
				}
			}
			return result;
		}

		/// <summary>
		/// A failing command prints its error instead of breaking the caller.
		/// </summary>
		private void Invoke(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				var error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				GameLog.LogError(string.Format("Console command failed: {0}", error));
				this.AddLine(string.Format("<color=red>{0}</color>", error.Message));
			}
		}

		private void PrintHelp()
		{
			foreach (var module in this.modules)
			{
				if (this.IsAvailable(module) == true && module.commands.Length > 0)
				{
					this.PrintHelp(module);
				}
			}
			this.AddLine("bind <name> <command...>: stores a command line under a name (no command removes it)");
		}

		private void PrintHelp(Module module)
		{
			var builder = new StringBuilder();
			builder.Append(module.alias != null ? string.Format("{0} ({1})", module.name, module.alias) : module.name);
			foreach (var method in module.commands)
			{
				var help = method.GetCustomAttribute<HelpAttribute>();
				var parameters = method.GetParameters().Select(x => x.IsOptional == true ? " [" + x.Name + "]" : " <" + x.Name + ">");
				builder.AppendFormat("\n  {0}{1}{2}", method.Name.ToLowerInvariant(), string.Concat(parameters), help != null ? ": " + help.comment : string.Empty);
			}
			this.AddLine(builder.ToString());
		}

		private void AddLine(string text)
		{
			if (this.screen != null)
			{
				this.screen.AddLine(text, false, true);
			}
			else
			{
				GameLog.Log(text);
			}
		}

		private bool IsAvailable(Module module)
		{
			return this.HasAccess(module.access) == true && (module.needsBattle == false || this.battle != null);
		}

		/// <summary>
		/// Admin commands need a developer key in local.xml.
		/// </summary>
		private bool HasAccess(AccessGroup access)
		{
			if (access == AccessGroup.All) return true;
			return UsersManager.localProperties != null && UsersManager.localProperties.devKey != 0;
		}

		private static AccessGroup GetAccess(MemberInfo member)
		{
			var attribute = member.GetCustomAttribute<AccessLevelAttribute>();
			return attribute != null ? attribute.group : AccessGroup.All;
		}

		/// <summary>
		/// One instance of every concrete SubModuleBase subclass with a parameterless constructor.
		/// </summary>
		private void CreateModules()
		{
			this.modules.Clear();
			var types = typeof(SubModuleBase).Assembly.GetTypes()
				.Where(x => x.IsAbstract == false && x.IsSubclassOf(typeof(SubModuleBase)) == true && x.GetConstructor(Type.EmptyTypes) != null)
				.OrderBy(x => x.Name);
			foreach (var type in types)
			{
				var alias = type.GetCustomAttribute<AliasAttribute>();
				this.modules.Add(new Module() {
					instance = (SubModuleBase)Activator.CreateInstance(type),
					name = type.Name.ToLowerInvariant(),
					alias = alias != null ? alias.name.ToLowerInvariant() : null,
					access = GetAccess(type),
					needsBattle = typeof(SubModuleBattle).IsAssignableFrom(type),
					commands = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
						.Where(x => x.GetCustomAttribute<ExecutableAttribute>() != null)
						.ToArray(),
				});
			}
		}
	}
}
