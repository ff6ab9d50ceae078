using System;
using UnityEngine;

/// <summary>
/// Plays the game from commands typed on standard input, one a line, and prints the screen after
/// each. It ends at the end of input or when the game quits.
/// </summary>
public static class Program {
	public static void Main() {
		var player = new Player(Scene.Build());
		string line;
		while (!Application.isQuitting && (line = Console.ReadLine()) != null) {
			if (!player.Run(line)) {
				Console.WriteLine("commands: wait S, click X Y, drag X1 Y1 X2 Y2, hover X Y, rdrag X1 Y1 X2 Y2, scroll N, key K [S], close, skip, quit");
				continue;
			}
			Console.WriteLine(player.Show());
		}
	}
}
