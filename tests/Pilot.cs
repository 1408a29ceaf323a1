using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>The view as the start builds it: the camera 26 behind and 35 above its pivot, pitched 55° down along
/// the level's forward axis (+x), with a 35° vertical field. A pixel is turned into the point at a given height
/// that it shows (x forward, z sideways from the camera), and back.</summary>
public static class View
{
	/// <summary>
	/// F is the focal length in pixels for a 720-pixel-high view with a 35° field: 360 / tan 17.5°
	/// ≈ 1141.8. The screen centre is (640, 360).
	/// </summary>
	static readonly double F = 360 / Math.Tan(17.5 * Math.PI / 180), Cos = Math.Cos(55 * Math.PI / 180), Sin = Math.Sin(55 * Math.PI / 180);

	public static (double x, double z) World(double sx, double sy, double height)
	{
		// The pixel becomes a ray. Depth is how far along it the ray drops from the camera's 35 to
		// the given height.
		double u = (sx - 640) / F, v = (sy - 360) / F, depth = (35 - height) / (Sin - v * Cos);
		return (-26 + depth * (Cos + v * Sin), -depth * u);
	}

	public static (double sx, double sy) Screen(double x, double height, double z)
	{
		// This is the inverse of World: depth along the view axis, and up across it, before
		// projecting.
		double depth = (x + 26) * Cos + (35 - height) * Sin, up = (x + 26) * Sin - (35 - height) * Cos;
		return (640 - F * z / depth, 360 + F * up / depth);
	}
}

/// <summary>Plays as a player watching the screen does, half a second at a time, through the start's commands
/// only: taps through the dialogs, restarts after a game over, and steers the ship by touch. The ship fires
/// straight ahead on its own, so the player lines it up with an item to take it, or with the nearest target
/// ahead, weaving a little so that aimed shots miss; when what stands ahead does not move (the level has
/// stopped for a boss), it sweeps its fire to and fro across all of it. Above all it keeps the ship out of the
/// way of anything that will come within reach in the next second, each going on as it moved since the last
/// look, and out of the line of a boss's ray. (It does not use the mega bomb.)</summary>
public class Pilot
{
	/// <summary>
	/// Matches each " name (x,y)" entry of the on-screen list.
	/// </summary>
	static readonly Regex Thing = new Regex(@" (\w[\w()]*) \((-?\d+),(-?\d+)\)");
	/// <summary>The ground targets, bosses' parts included: the rest flies at the ship's height.</summary>
	static readonly Regex Ground = new Regex(@"\(Clone\)$|^(Tip|Bug|Gun|Leg|Head|ShieldHit|WormHead)\d*$");
	readonly Func<string[], string> play;
	public readonly StringBuilder Log = new StringBuilder();
	public string LastScreen = "";
	/// <summary>Called after each look at the screen.</summary>
	public Action Watch = () => { };
	List<(string name, double x, double z)> before = new List<(string name, double x, double z)>();
	double height = 6, sweep = 0.6;
	int step;

	public Pilot(Func<string[], string> play)
	{
		this.play = play;
	}

	public string Do(params string[] commands)
	{
		string output = play(commands);
		Log.Append(output);
		return output;
	}

	/// <summary>Plays until the game prints the text or the game time runs out; gives back whether it did.</summary>
	public bool PlayUntil(string text, int seconds)
	{
		for (int i = 0; i < seconds * 2; i++)
		{
			LastScreen = Do("wait 0.5", "show");
			Watch();
			if (LastScreen.Contains(text))
			{
				return true;
			}
			Match area = Regex.Match(LastScreen, "areaTitleLabel: \"Area (\\d+)\"");
			if (area.Success)
			{
				height = area.Groups[1].Value == "12" ? 1 : 6;	// the last level is flown low over the sea
			}
			if (LastScreen.Contains("descriptionSpeechLabel"))
			{
				Do("click ButtonSkipDialog");
			}
			else if (LastScreen.Contains("restartBtnLbl"))
			{
				Do("click ButtonRestart");
			}
			else if (LastScreen.Contains("HUD/lifeBar"))
			{
				Steer();
			}
		}
		return false;
	}

	/// <summary>Scores each place within reach, in the world: by what will come near it in the next second, how
	/// far it is from the line of fire on the goal, and how far the ship has to go; then touches the best one (a
	/// touch moves the ship to the point of the plane under it that shows some 94 pixels above the finger).</summary>
	void Steer()
	{
		string seen = LastScreen.Split('\n').FirstOrDefault(l => l.StartsWith("  on screen:")) ?? "";
		var things = Thing.Matches(seen).Select(m =>
		{
			string name = m.Groups[1].Value;
			// Ground targets lie on the plane at height 0. Everything else is placed at the ship's
			// flying height.
			var w = View.World(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), Ground.IsMatch(name) ? 0 : height);
			return (name, w.x, w.z);
		}).ToList();
		var last = before;
		before = things;
		if (!things.Any(t => t.name == "Player"))
		{
			return;
		}
		var me = things.First(t => t.name == "Player");
		var others = things.Where(t => t.name != "Player" && !t.name.StartsWith("item")).Select(e =>
		{
			// A thing is paired with the nearest one of the same name in the last look. A pair
			// less than 5 units apart counts as the same thing, and its half-second move doubled
			// gives its speed per second.
			var was = last.Where(t => t.name == e.name).OrderBy(t => Math.Abs(t.x - e.x) + Math.Abs(t.z - e.z)).FirstOrDefault();
			bool known = was.name != null && Math.Abs(was.x - e.x) + Math.Abs(was.z - e.z) < 5;
			// Anything new is taken to come at the ship at 2 units a second along x.
			return (e.x, e.z, vx: known ? (e.x - was.x) * 2 : -2, vz: known ? (e.z - was.z) * 2 : 0);
		}).ToList();
		// The slow-fire item is never sought.
		var items = things.Where(t => t.name.StartsWith("item") && t.name != "itemWeaponSlowFire").OrderBy(t => Math.Abs(t.z - me.z) + Math.Abs(t.x - me.x)).ToList();
		// Only what stands more than 3 units in front of the ship counts as ahead.
		var ahead = others.Where(t => t.x > me.x + 3).OrderBy(t => t.x).ToList();
		// The weave cycles through five sideways offsets, one per look.
		double goalX = -10, goalZ = me.z, weave = new[] { 0, 0.8, -0.6, 0.5, -0.9 }[++step % 5];
		if (items.Count > 0)
		{
			// Clamped to the x range the search below covers.
			goalX = Math.Clamp(items[0].x, -12, 0);
			goalZ = items[0].z;
			weave = 0;
		}
		else if (ahead.Count > 0 && Math.Abs(ahead[0].vx) < 0.3)
		{
			// the level has stopped: sweep to and fro across all that stands ahead
			var standing = ahead.Where(t => Math.Abs(t.vx) < 0.3).ToList();
			// Turns back once the next step would pass 0.5 beyond the outermost standing target.
			if (me.z + sweep > standing.Max(t => t.z) + 0.5 || me.z + sweep < standing.Min(t => t.z) - 0.5)
			{
				sweep = me.z + sweep > standing.Max(t => t.z) ? -0.6 : 0.6;
			}
			goalZ = me.z + sweep;
			weave = 0;
		}
		else if (ahead.Count > 0)
		{
			goalZ = ahead[0].z;
		}
		// the dragonfly boss's ray, while it charges and fires: out of the line ahead of the boss, as it moves
		var ray = things.Concat(last).Where(t => t.name == "healthBody" && LastScreen.Contains("soundMegaRay")).Select(t => t.z).ToList();
		// Movement is known only when there is one healthBody in each look.
		double rayMove = ray.Count == 2 ? (ray[0] - ray[1]) * 2 : 0;
		double best = double.MaxValue, bx = me.x, bz = me.z;
		for (double x = -12; x <= 0; x += 1)
		{
			for (double z = me.z - 10; z <= me.z + 10; z += 0.5)
			{
				double sx = View.Screen(x, height, z).sx;
				// Skips places that would show within 100 pixels of either screen edge.
				if (sx < 100 || sx > 1180)
				{
					continue;
				}
				// Lining up sideways weighs three times as much as depth, and travel costs a
				// little.
				double score = 3 * Math.Abs(z - goalZ - weave) + Math.Abs(x - goalX) + 0.3 * (Math.Abs(x - me.x) + Math.Abs(z - me.z));
				foreach (var o in others)	// a ship rams within 1 to 1.5 units, sideways and forward
				{
					// The look runs ahead in quarter seconds up to one second. Nearer moments cost
					// more: 1000 at once, 200 a second on.
					for (int k = 0; k <= 4; k++)
					{
						if (Math.Abs(o.x + o.vx * k / 4 - x) < 2.2 && Math.Abs(o.z + o.vz * k / 4 - z) < 2.2)
						{
							score += 1000 / (1 + k);
						}
					}
				}
				if (ray.Count > 0 && Math.Sign(z - ray[0]) != Math.Sign(me.z - ray[0]))
				{
					score += 500;	// not across it
				}
				for (int k = 0; k <= 4 && ray.Count > 0; k++)
				{
					if (Math.Abs(ray[0] + rayMove * k / 4 - z) < 1.5)
					{
						score += 500 / (1 + k);
					}
				}
				if (score < best)
				{
					best = score;
					bx = x;
					bz = z;
				}
			}
		}
		// Touches at one unit below flight height and 93.6 pixels lower on screen, so the
		// finger-offset move lands on the chosen point.
		var touch = View.Screen(bx, height - 1, bz);
		Do(string.Format(CultureInfo.InvariantCulture, "touch {0:0} {1:0}", touch.sx, touch.sy - 93.6), "lift");
	}
}
