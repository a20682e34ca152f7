using System;
using UnityEngine;

// Starts the game's first scene, types the key given on the command line and clicks, as a player would.
public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 0) { Console.WriteLine("usage: dotnet run --project example -- <key>"); return 2; }
		CDKeyScene.Register();
		Application.LoadLevel(0);
		Player.RunFrames(2);
		if (Application.loadedLevel == 1) { Console.WriteLine("The stored key was accepted: level 1 was asked for."); return 0; }

		enterCDKey screen = UnityEngine.Object.FindObjectOfType<enterCDKey>();
		screen.cdkeylabel.text = args[0];
		screen.SendMessage("OnClick");
		Player.RunFrames(2);
		if (Application.loadedLevel == 1) Console.WriteLine("The key was accepted: level 1 was asked for.");
		else if (screen.wrongAnswer.animation.isPlaying) Console.WriteLine("The key was refused: the wrong-answer animation played and no level was loaded.");
		else Console.WriteLine("The screen did nothing.");
		return 0;
	}
}
