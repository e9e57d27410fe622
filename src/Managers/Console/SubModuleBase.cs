namespace MW2.Managers.Console
{
	/// <summary>
	/// Base of the console sub-modules. ConsoleManager makes one of each subclass: the class name
	/// (or its Alias) is the command's first word, its [Executable] methods are the commands, and
	/// the rewrite hooks let a module turn a typed line into another command.
	/// </summary>
	public abstract class SubModuleBase
	{
		/// <summary>
		/// The console the module prints to; null until OnStart.
		/// </summary>
		public MW2.UI.EditorTools.Console.ConsoleScreen screen;

		/// <summary>
		/// Called when the console screen opens.
		/// </summary>
		public virtual void OnStart(MW2.UI.EditorTools.Console.ConsoleScreen screen)
		{
			this.screen = screen;
		}

		/// <summary>
		/// Called when the console manager goes away.
		/// </summary>
		public virtual void OnDestroy()
		{
			this.screen = null;
		}

		/// <summary>
		/// args are the words after the module name; true makes OnCommandRewrite's line run
		/// instead.
		/// </summary>
		public virtual bool HasCommandRewrite(string[] args)
		{
			return false;
		}

		public virtual string OnCommandRewrite(string[] args)
		{
			return string.Empty;
		}

		/// <summary>
		/// args are all the words of the line; true hands the whole line to
		/// OnCommandGlobalRewrite before any module is looked up.
		/// </summary>
		public virtual bool HasCommandGlobalRewrite(string[] args)
		{
			return false;
		}

		public virtual void OnCommandGlobalRewrite(string[] args)
		{
		}
	}
}
