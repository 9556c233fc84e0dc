using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: loads the scene named by the first argument (Play by default) and runs the frame loop
/// in real time, taking one click a line from standard input until quit or the end of input.
/// </summary>
public static class Program {

	public static int Main(string[] args) {
		PlayerPrefs.Load(Path.Combine(AppContext.BaseDirectory, "playerprefs.txt"));
		var scene = Scene.Load(args.Length > 0 ? args[0] : World.scene_play, args.Length > 1 ? args[1] : null);
		if (scene == null) {
			Console.WriteLine("No scene " + args[0] + ": Title, Play or Benchmark03");
			return 1;
		}
		var lines = new BlockingCollection<string>();
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) {
				lines.Add(line);
			}
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		var clock = Stopwatch.StartNew();
		double last = 0;
		while (!lines.IsCompleted) {
			double now = clock.Elapsed.TotalSeconds;
			Engine.Advance((float)(now - last));
			last = now;
			scene.Print();
			while (lines.TryTake(out var line)) {
				if (line.Trim() == "quit") {
					return 0;
				}
				if (line.Trim() != "") {
					scene.Click(line);
				}
			}
			Thread.Sleep(15);
		}
		return 0;
	}
}
