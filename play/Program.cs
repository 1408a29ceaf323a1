using System;
using System.IO;

/// <summary>
/// The start: `dotnet run --project play -- [SCRIPT]` boots the game from its launcher scene and
/// runs the commands of SCRIPT (or of standard input), one a line; see Script for the commands.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Console.Out.Flush();
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Game.Boot();
		Script script = new Script(Console.Out);
		string line;
		while (!script.Finished && (line = input.ReadLine()) != null)
		{
			script.Execute(line);
		}
		return 0;
	}
}
