using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The start's commands, one a line (# starts a comment):
///   wait S                  runs S seconds of game time
///   click NAME              an NGUI click on the active object named NAME, then one frame
///   set NAME VALUE          gives a toggle (on/off), slider (number) or popup list (item) a value, then one frame
///   key KEY / hold KEY / release KEY   a key pressed for one frame (and let go the next), held, or let go (a, escape...)
///   touch X Y / drag X Y / lift        one finger put down, moved to or lifted from pixel X, Y
///   show                    prints the screen
///   quit                    ends the run
/// </summary>
public class Script
{
	/// <summary>The UI is laid out for this many units around the UI root (NGUI's 960x640 layout).</summary>
	const float HalfWidth = 480.0f, HalfHeight = 320.0f;

	readonly TextWriter output;
	bool quit;

	public Script(TextWriter output)
	{
		this.output = output;
	}

	public bool Finished
	{
		get { return quit || Engine.QuitRequested; }
	}

	public void Execute(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
		{
			return;
		}
		output.WriteLine("> " + line);
		string[] parts = line.Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
		case "wait":
			Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
			break;
		case "click":
			GameObject go = Find(arg);
			if (go != null)
			{
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				Engine.Step();
			}
			break;
		case "set":
			Set(arg);
			break;
		case "key":
			Engine.PressKey(Key(arg));
			Engine.Step();
			Engine.Step();
			break;
		case "hold":
			Engine.HoldKey(Key(arg));
			Engine.Step();
			break;
		case "release":
			Engine.ReleaseKey(Key(arg));
			Engine.Step();
			break;
		case "touch":
		case "drag":
			string[] xy = arg.Split(' ');
			Engine.Touch(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
			Engine.Step();
			break;
		case "lift":
			Engine.Lift();
			Engine.Step();
			break;
		case "show":
			Show();
			break;
		case "quit":
			quit = true;
			break;
		default:
			output.WriteLine("unknown command: " + parts[0]);
			break;
		}
	}

	GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			output.WriteLine("no active object named " + name);
		}
		return go;
	}

	static KeyCode Key(string name)
	{
		return name.Length == 1 ? (KeyCode)char.ToLowerInvariant(name[0]) : (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	void Set(string arg)
	{
		string[] parts = arg.Split(new[] { ' ' }, 2);
		GameObject go = Find(parts[0]);
		if (go == null || parts.Length < 2)
		{
			return;
		}
		bool on = parts[1] == "on" || parts[1] == "true";
		if (go.GetComponent<UIToggle>() != null)
		{
			go.GetComponent<UIToggle>().value = on;
		}
		else if (go.GetComponent<UIToggle2Objects>() != null)
		{
			go.GetComponent<UIToggle2Objects>().value = on;
		}
		else if (go.GetComponent<UISlider>() != null)
		{
			go.GetComponent<UISlider>().value = float.Parse(parts[1], CultureInfo.InvariantCulture);
		}
		else if (go.GetComponent<UIPopupList>() != null)
		{
			go.GetComponent<UIPopupList>().value = parts[1];
		}
		else
		{
			output.WriteLine(parts[0] + " takes no value");
			return;
		}
		Engine.Step();
	}

	/// <summary>The scene, each visible label, sprite, toggle and slider, the sounds playing, the player's lives,
	/// health and score, and the ships and items on screen with their pixel positions.</summary>
	public void Show()
	{
		output.WriteLine(string.Format(CultureInfo.InvariantCulture, "== {0} at {1:0.00}s", Engine.LoadedScene, Time.time));
		foreach (MonoBehaviour w in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (!Visible(w))
			{
				continue;
			}
			string name = "  " + w.transform.parent.name + "/" + w.name;
			UILabel label = w as UILabel;
			UISprite sprite = w as UISprite;
			if (label != null && !string.IsNullOrEmpty(label.text))
			{
				output.WriteLine(name + ": \"" + label.text.Replace("\n", " / ") + "\"");
			}
			else if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
			{
				output.WriteLine(name + " [" + sprite.spriteName + "]");
			}
			else if (w is UIToggle)
			{
				output.WriteLine(name + (((UIToggle)w).value ? " (on)" : " (off)"));
			}
			else if (w is UISlider)
			{
				output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.##})", name, ((UISlider)w).value));
			}
		}
		StringBuilder sounds = new StringBuilder();
		foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
		{
			if (source.isPlaying)
			{
				sounds.Append(" " + source.clip.name);
			}
		}
		if (sounds.Length > 0)
		{
			output.WriteLine("  playing:" + sounds);
		}
		PlayerManager player = UnityEngine.Object.FindObjectOfType<PlayerManager>();
		GameUI ui = UnityEngine.Object.FindObjectOfType<GameUI>();
		if (player != null && ui != null)
		{
			StringBuilder score = new StringBuilder();
			foreach (UISprite digit in new[] { ui.score7, ui.score6, ui.score5, ui.score4, ui.score3, ui.score2, ui.score1 })
			{
				score.Append(digit.spriteName);
			}
			output.WriteLine(string.Format("  player: lives {0}, health {1}, score {2}", player.lives, player.GetComponent<Health>().GetHealth(), score));
		}
		StringBuilder seen = new StringBuilder();
		if (Camera.main != null)
		{
			foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
			{
				Vector3 p = Camera.main.WorldToViewportPoint(c.transform.position);
				if ((c is Health || c is ItemBonus) && p.z > 0 && p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1)
				{
					seen.Append(string.Format(CultureInfo.InvariantCulture, " {0} ({1:0},{2:0})", c.name, p.x * Screen.width, p.y * Screen.height));
				}
			}
		}
		if (seen.Length > 0)
		{
			output.WriteLine("  on screen:" + seen);
		}
	}

	/// <summary>Enabled, not transparent (nor its panels), and inside the UI root's screen area.</summary>
	static bool Visible(MonoBehaviour w)
	{
		if (!w.enabled || (w is UIWidget && ((UIWidget)w).alpha <= 0.0f) || w.transform.parent == null)
		{
			return false;
		}
		Vector3 offset = Vector3.zero;
		for (Transform t = w.transform; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel != null && (!panel.enabled || panel.alpha <= 0.0f))
			{
				return false;
			}
			if (t.parent != null)
			{
				offset += t.localPosition;
			}
		}
		return Mathf.Abs(offset.x) <= HalfWidth && Mathf.Abs(offset.y) <= HalfHeight;
	}
}
