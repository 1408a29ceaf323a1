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
	/// <summary>
	/// Tests run one at a time, since Console.Out, the environment variables and the booted game
	/// are shared by the whole process. Each test gets a new temporary folder, deleted in Dispose.
	/// </summary>
	protected readonly string prefs = Directory.CreateTempSubdirectory("fullblast").FullName;
	readonly TextWriter console = Console.Out;

	protected Harness()
	{
		// Set before any Boot, so the game's preferences live in this test's folder.
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", prefs);
		Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
	}

	public void Dispose()
	{
		// The console is restored first, so nothing later writes into this test's StringWriter.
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
		// An exception the game recorded fails the test, even when every assertion after it would
		// pass.
		Assert.Empty(Engine.Exceptions);
		return output.ToString();
	}

	/// <summary>Plays on a second at a time, tapping through the dialogs as a player would, until the
	/// screen or the log shows text (at most a few minutes); gives back what was printed.</summary>
	protected string PlayUntil(string text)
	{
		string output = "";
		// 180 one-second steps make three minutes at most. The whole output so far is searched, so
		// text printed in an earlier second counts.
		for (int i = 0; i < 180 && !output.Contains(text); i++)
		{
			string second = Play("wait 1", "show");
			output += second;
			if (second.Contains("descriptionSpeechLabel"))
			{
				output += Play("click ButtonSkipDialog");
			}
		}
		return output;
	}

	/// <summary>The commands that open the level list once the menu is up.</summary>
	protected static readonly string[] ToLevelList = { "wait 2", "click ButtonStart", "wait 1" };
}
