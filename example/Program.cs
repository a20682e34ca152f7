using System;
using UnityEngine;

// Starts the game's first scene, types the key given on the command line and clicks, as a player would.
public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 0) { Console.WriteLine("usage: dotnet run --project example -- <key> | --server [port]"); return 2; }
		if (args[0] == "--server") return Serve(args.Length > 1 ? int.Parse(args[1]) : 0);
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

	// Starts the game's server (the stand-in in stubs/GameServer) on 127.0.0.1 and keeps it up until Ctrl+C.
	static int Serve(int port)
	{
		var server = new GameServer();
		Console.WriteLine("The game's server listens at " + server.Start(port) + " (the profiles' ServerUrl); Ctrl+C stops it.");
		var stop = new System.Threading.ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
		stop.Wait();
		server.Stop();
		return 0;
	}
}
