/*
 * Starts the game at its main menu and reads one command a line from standard input:
 * click NAME [N], tap X Y, drag X1 Y1 X2 Y2 ..., wait N, key escape, show.
 */
using System;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		Host.Boot();
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			try {
				if (!Host.Run(line)) Console.WriteLine("unknown command: " + line);
			} catch (ArgumentException e) {
				Console.WriteLine(e.Message);
			}
		}
		if (Engine.quit) Console.WriteLine("quit");
		return 0;
	}
}
