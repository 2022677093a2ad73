using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using net.calverex.packetqueen;
using Xunit;

// Every test touches the one /Application and /Documents, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Runs the built game as a user does: an input script on its standard input.</summary>
	public static class GameProcess
	{
		public const string SaveFile = "/Documents/fsppacketqueenplayerresults.dat";

		public class Run
		{
			public int ExitCode;
			public string Output;
			public string Errors;

			/// <summary>The printed screens, each as its lines; the header line first.</summary>
			public List<List<string>> Screens
			{
				get {
					var screens = new List<List<string>>();
					foreach (string line in Output.Split('\n')) {
						if (line.StartsWith("screen frame ")) {
							screens.Add(new List<string>());
						}
						if (screens.Count > 0 && (line.StartsWith("screen ") || line.StartsWith("text ") || line.StartsWith("button ") || line.StartsWith("sprite "))) {
							screens[screens.Count - 1].Add(line);
						}
					}
					return screens;
				}
			}

			public List<string> Lines { get { return Output.Split('\n').ToList(); } }
		}

		public static Run Start(string script, string lang = "en_US.UTF-8")
		{
			var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "App.dll")) {
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			};
			info.Environment["LANG"] = lang;
			using (var process = Process.Start(info)) {
				var output = process.StandardOutput.ReadToEndAsync();
				var errors = process.StandardError.ReadToEndAsync();
				process.StandardInput.Write(script.Replace("\r", ""));
				process.StandardInput.Close();
				Assert.True(process.WaitForExit(300000), "the game did not end");
				var run = new Run { ExitCode = process.ExitCode, Output = output.Result, Errors = errors.Result };
				Assert.True(run.ExitCode == 0, "exit " + run.ExitCode + "\n" + run.Output + run.Errors);
				return run;
			}
		}

		/// <summary>Runs with scenario_en/0.txt replaced, /Application pointed at a copy whose other folders link to the real ones.</summary>
		public static Run StartWithFirstScenario(string scenario, string script)
		{
			string real = new DirectoryInfo("/Application").LinkTarget;
			string root = Path.Combine(Path.GetTempPath(), "app-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "scenario_en"));
			foreach (string folder in new[] { "assets", "audio", "voices", "scenario" }) {
				Directory.CreateSymbolicLink(Path.Combine(root, folder), Path.Combine(real, folder));
			}
			foreach (string file in Directory.GetFiles(Path.Combine(real, "scenario_en"))) {
				File.Copy(file, Path.Combine(root, "scenario_en", Path.GetFileName(file)));
			}
			File.WriteAllText(Path.Combine(root, "scenario_en", "0.txt"), scenario);
			try {
				PointApplicationAt(root);
				return Start(script);
			} finally {
				PointApplicationAt(real);
				Directory.Delete(root, true);
			}
		}

		static void PointApplicationAt(string target)
		{
			File.Delete("/Application");
			Directory.CreateSymbolicLink("/Application", target);
		}

		public static void DeleteSave()
		{
			File.Delete(SaveFile);
		}

		/// <summary>Writes results the way Game.SaveResults does.</summary>
		public static void WriteSave(GameResultContainer results)
		{
			var xml = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(xml)) {
				new DataContractSerializer(typeof(GameResultContainer)).WriteObject(writer, results);
			}
			new GameResultStorager(SaveFile).WriteTextToStorage(xml.ToString());
		}

		/// <summary>Reads results the way Game's loader does.</summary>
		public static GameResultContainer ReadSave()
		{
			string xml = new GameResultStorager(SaveFile).ReadTextFromStorage();
			using (XmlReader reader = XmlReader.Create(new StringReader(xml))) {
				return (GameResultContainer)new DataContractSerializer(typeof(GameResultContainer)).ReadObject(reader);
			}
		}

		/// <summary>Script lines repeated: Repeat(3, "press up", "wait 28").</summary>
		public static string Repeat(int times, params string[] lines)
		{
			var script = new StringBuilder();
			for (int i = 0; i < times; i++) {
				foreach (string line in lines) {
					script.Append(line).Append('\n');
				}
			}
			return script.ToString();
		}

		/// <summary>The number at the given place among a screen's number-only texts; a negative place counts from the last.</summary>
		public static int Number(List<string> screen, int place)
		{
			var numbers = screen.Where(l => l.StartsWith("text ") && l.Length > 5 && l.Substring(5).All(char.IsDigit)).Select(l => int.Parse(l.Substring(5))).ToList();
			return numbers[place < 0 ? numbers.Count + place : place];
		}
	}
}
