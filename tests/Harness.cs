using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test boots the game through the start, as `dotnet run --project play` does, with a
/// preferences folder of its own and an English machine, and plays script commands.
/// </summary>
public abstract class Harness : IDisposable
{
	protected readonly string prefs = Directory.CreateTempSubdirectory("fullblast").FullName;
	readonly TextWriter console = Console.Out;

	protected Harness()
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", prefs);
		Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
	}

	public void Dispose()
	{
		Console.SetOut(console);
		Directory.Delete(prefs, true);
	}

	/// <summary>Boots the game and runs the commands; gives back all that was printed.</summary>
	protected string Boot(params string[] commands)
	{
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Game.Boot();
		return Play(output, commands);
	}

	/// <summary>Runs more commands in the same run; gives back what they printed.</summary>
	protected string Play(params string[] commands)
	{
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		return Play(output, commands);
	}

	static string Play(StringWriter output, string[] commands)
	{
		Script script = new Script(output);
		foreach (string line in commands)
		{
			script.Execute(line);
		}
		Assert.Empty(Engine.Exceptions);
		return output.ToString();
	}

	/// <summary>The commands that open the level list once the menu is up.</summary>
	protected static readonly string[] ToLevelList = { "wait 2", "click ButtonStart", "wait 1" };
}
