/*
 * Starts the example program in a process of its own and checks its exit code, standard output and
 * standard error. The cases cover sorting, the usage text, option mistakes and a message catalog
 * resolved against the working directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Melradex.Software.Shared.Cad.Common.Tests
{
	// Runs the built example program as its users do: dotnet <dll> args...
	public class ExampleTests
	{
		private static (int ExitCode, string Output, string Error) Run(string workingDirectory, params string[] args)
		{
			// The working directory lets a test resolve a relative catalog path against a folder
			// of its own.
			var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = workingDirectory };
			// ArgumentList passes each argument as it stands, so values such as ;; need no
			// quoting.
			startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Melradex.Software.Shared.Cad.Common.Example.dll"));
			foreach (var arg in args)
			{
				startInfo.ArgumentList.Add(arg);
			}

			using (var process = Process.Start(startInfo))
			{
				// Standard error is read asynchronously while standard output is read to the end,
				// so neither pipe can fill and block the child while the other is being drained.
				var error = process.StandardError.ReadToEndAsync();
				var output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return (process.ExitCode, output, error.Result);
			}
		}

		[Fact]
		public void SortsItems()
		{
			var result = Run(AppContext.BaseDirectory, "-items", "x10;;x9;;x1.5;;b", "-delimiter", ";;", "-order", "desc", "-top", "3");
			Assert.Equal(0, result.ExitCode);
			// RemoveEmptyEntries drops the empty text after the last line break.
			Assert.Equal(new[] { "x10", "x9", "x1.5" }, result.Output.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
		}

		[Fact]
		public void PrintsUsage()
		{
			var result = Run(AppContext.BaseDirectory, "-help");
			Assert.Equal(0, result.ExitCode);
			Assert.Contains("Melradex Sort Example", result.Output);
			Assert.Contains("Copyright (c) 2026 by Melradex Software", result.Output);
			Assert.Contains("Melradex.Software.Shared.Cad.Common.Example -items list [-delimiter text] [-order order] [-top count] [-catalog file] [-language name] [-help]", result.Output);
			Assert.Contains("Input\r\n=====", result.Output);
			Assert.Contains("asc: Smallest first.", result.Output);
			Assert.Contains("desc: Largest first.", result.Output);
		}

		/// <summary>
		/// The first case passes no arguments, so the required -items is missing; the error goes to
		/// standard error and the usage text goes to standard output.
		/// </summary>
		[Theory]
		[InlineData("The option -items is not optional.")]
		[InlineData("The option -top is not in the form of a number.", "-items", "a", "-top", "ten")]
		[InlineData("\"sideways\" is not a valid value for option -order", "-items", "a", "-order", "sideways")]
		[InlineData("Invalid Option -bogus.", "-items", "a", "-bogus")]
		[InlineData("The option -items was defined several times.", "-items", "a", "-items", "b")]
		[InlineData("Unexpected command line parameter stray.", "-items", "a", "stray")]
		public void ReportsMistakes(string message, params string[] args)
		{
			var result = Run(AppContext.BaseDirectory, args);
			Assert.Equal(1, result.ExitCode);
			Assert.Contains("*** Error: " + message, result.Error);
			Assert.Contains("Melradex Sort Example", result.Output);
		}

		[Fact]
		public void ReportsMistakesFromCatalog()
		{
			var folder = Directory.CreateTempSubdirectory().FullName;
			// This entry replaces the English wording of the missing-option error, and the file
			// ends in a bare line feed.
			File.WriteAllText(Path.Combine(folder, "de.txt"), "60235 Die Option -{0} ist nicht optional.\n");
			var result = Run(folder, "-catalog", "de.txt");
			// The folder is deleted before the assertions, so a failing assertion does not leave
			// it behind.
			Directory.Delete(folder, true);
			Assert.Equal(1, result.ExitCode);
			Assert.Contains("*** Error: Die Option -items ist nicht optional.", result.Error);
		}
	}
}
