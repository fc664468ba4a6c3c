// The host program: registers the build list, loads scene 0 and runs frames, taking keys from
// standard input one line at a time ("Right 60" holds Right for 60 frames, "Space" presses it for
// one frame, "wait 120" runs 120 frames with no key).
using System;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Host.Boot();
		Host.Frames(1);
		string line;
		while (!Host.Quit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			int frames = words.Length > 1 ? int.Parse(words[1]) : 1;
			KeyCode key;
			if (words[0] == "wait") Host.Frames(frames);
			else if (Enum.TryParse(words[0], true, out key) || Enum.TryParse(words[0] + "Arrow", true, out key)) Host.Press(key, frames);
			else Console.WriteLine("unknown key: " + words[0]);
			GameObject player = GameObject.Find("Player");
			Console.WriteLine("scene: " + SceneManager.GetActiveScene().name + "  player: " + (player ? player.transform.position.ToString() : "-"));
		}
	}
}
