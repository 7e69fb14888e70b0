using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. Builds the scene, runs frames on commands read from standard
/// input and prints what the screen would show.
/// </summary>
static public class Program
{
	static private float s_fFrameTime = 1.0f/60.0f;
	static private float s_fTime = 0.0f;

	static public void Main()
	{
		Scene.Build();
		string line;
		while((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0)
			{
				continue;
			}
			switch(words[0])
			{
			case "wait":
				for(int i = (int)Math.Round(Number(words[1])/s_fFrameTime); i > 0; i--)
				{
					Engine.Step(s_fFrameTime);
					s_fTime += s_fFrameTime;
				}
				Show();
				break;
			case "mouse":
				Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0.0f);
				break;
			case "down":
				Input.Press(Enum.Parse<KeyCode>(words[1], true));
				break;
			case "up":
				Input.Release(Enum.Parse<KeyCode>(words[1], true));
				break;
			default:
				Console.WriteLine("unknown command: "+line+" (wait S, mouse X Y, down K, up K)");
				break;
			}
		}
	}

	static private float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	// The GUI text of the last frame, the scripted objects of the level where the camera shows
	// them, and the sounds played since the last look.
	static private void Show()
	{
		Console.WriteLine("== {0:0.00} s", s_fTime);
		Console.WriteLine("screen: "+string.Join(" | ", GUI.s_Drawn));
		GameController gc = GameController.GetInstance();
		GameObject level = gc.GetActiveLevel();
		for(int i = 0; level != null && i < level.transform.GetChildCount(); i++)
		{
			GameObject g = level.transform.GetChild(i).gameObject;
			if(g.GetComponent<MonoBehaviour>() != null)
			{
				Vector3 p = gc.GetCamera().camera.WorldToScreenPoint(g.transform.position);
				TextMesh text = g.GetComponent<TextMesh>();
				Console.WriteLine("  {0} at ({1:0}, {2:0}) {3}", g.name, p.x, p.y, text != null ? text.text : "");
			}
		}
		if(AudioSource.s_Played.Count > 0)
		{
			Console.WriteLine("sounds: "+string.Join(", ", AudioSource.s_Played));
			AudioSource.s_Played.Clear();
		}
	}
}
