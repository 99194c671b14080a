/*
 * Runs the built WsnFillTemplate in a separate dotnet process against a temporary template file,
 * then checks its exit code, standard output and standard error. One test covers tag filling from
 * key=value arguments, one covers the generated user-defined variable block, and a theory covers
 * the mistakes that print an error plus usage and exit with 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using WsnBuild;
using Xunit;

namespace WsnFillTemplate.Tests
{
	public class WsnFillTemplateTests
	{
		// Runs the built WsnFillTemplate as users run it, with "TEMPLATE" in args standing for a file holding template
		private static (int exitCode, string stdout, string stderr) Run(string template, params string[] args)
		{
			// GetTempFileName creates the file, the template is written over it, and it is deleted
			// once the process has exited.
			string path = Path.GetTempFileName();
			File.WriteAllText(path, template);
			ProcessStartInfo info = new ProcessStartInfo("dotnet") {
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			// The assembly that holds PythonArray is the tool itself, so dotnet runs it from its
			// built path.
			info.ArgumentList.Add(typeof(PythonArray).Assembly.Location);
			foreach(string arg in args) {
				// Only an argument that is exactly "TEMPLATE" is swapped for the file path, so
				// error cases can leave it out or pass a missing file name instead.
				info.ArgumentList.Add(arg == "TEMPLATE" ? path : arg);
			}
			using(Process process = Process.Start(info)) {
				// Both streams are read asynchronously before WaitForExit, so a child that fills
				// one pipe cannot block while the test waits on the other.
				var stdout = process.StandardOutput.ReadToEndAsync();
				var stderr = process.StandardError.ReadToEndAsync();
				process.WaitForExit();
				File.Delete(path);
				return (process.ExitCode, stdout.Result, stderr.Result);
			}
		}

		[Fact]
		public void FillsTagsFromKeyValueArguments()
		{
			// The expected output shows that keys match tags regardless of case, a value is split
			// only at its first '=', tags inside values are filled too, unknown tags stay, and
			// udv.cisblob is empty without udv.types.
			var (exitCode, stdout, stderr) = Run("<a n=\"{{name}}\">{{title}} {{missing}}{{udv.cisblob}}</a>\n",
				"TEMPLATE", "NAME=probe", "title=x=y {{name}}");

			Assert.Equal(0, exitCode);
			Assert.Equal("<a n=\"probe\">x=y probe {{missing}}</a>\n", stdout);
			Assert.Equal(string.Empty, stderr);
		}

		[Fact]
		public void GeneratesUserDefinedVariables()
		{
			// In the expected block, the dot-separated entries at indexes 0, 2 and 3 give ids
			// 0x9000, 0x9002 and 0x9003 and names User0, User2 and User3, the entry "x" gives
			// nothing, and depth 7 comes from defaultiovdepth.
			var (exitCode, stdout, _) = Run("{{udv.cisblob}}", "TEMPLATE", "defaultiovdepth=7", "udv.types=dc10-9999.x.cc16+2.wic8-5");

			Assert.Equal(0, exitCode);
			// Joining with "\r\n" and a trailing "" means each line, the last one included, must
			// end in CRLF.
			Assert.Equal(string.Join("\r\n",
				"    <!-- User Defined Variables -->",
				"    <cis id=\"0x9000\" points=\"9999\" reps=\"1\" type=\"dc\">",
				"            <name>User0</name>",
				"            <depth>7</depth>",
				"            <relaxedTimeStamp>0</relaxedTimeStamp>",
				"            <range type=\"u8\" unit=\"0x00\" id=\"0x10\">",
				"            <low>0</low>",
				"            <high>1</high>",
				"            <default>0</default>",
				"            </range>",
				"    </cis>",
				"    <cis id=\"0x9002\" points=\"2\" reps=\"1\" type=\"cc\">",
				"            <name>User2</name>",
				"            <depth>7</depth>",
				"            <relaxedTimeStamp>0</relaxedTimeStamp>",
				"            <range type=\"u16\" unit=\"0x04\" id=\"0x01\">",
				"            <low>0</low>",
				"            <high>1</high>",
				"            <default>0</default>",
				"            </range>",
				"    </cis>",
				"    <cis id=\"0x9003\" points=\"5\" reps=\"1\" type=\"wic\">",
				"            <name>User3</name>",
				"            <depth>7</depth>",
				"            <relaxedTimeStamp>0</relaxedTimeStamp>",
				"            <range type=\"i8\" unit=\"0x04\" id=\"0x01\">",
				"            <low>0</low>",
				"            <high>1</high>",
				"            <default>0</default>",
				"            </range>",
				"    </cis>",
				""), stdout);
		}

		[Theory]
		[InlineData("Error: Not enough arguments")]
		[InlineData("Error: Unable to load template no-such.tmpl", "no-such.tmpl")]
		[InlineData("Error: Argument is not in form 'key=value' for title", "TEMPLATE", "name=probe", "title")]
		[InlineData("Error: Could not recursively fill template", "TEMPLATE", "name={{name}}x")]
		public void MistakesPrintErrorAndUsageAndExitOne(string error, params string[] args)
		{
			// The template only matters in the last case, where name={{name}}x never stops
			// producing a tag.
			var (exitCode, stdout, stderr) = Run("{{name}}", args);

			Assert.Equal(1, exitCode);
			Assert.Equal(string.Empty, stdout);
			// Adding "\n" to the error requires it to be the whole first line of stderr.
			Assert.StartsWith(error + "\n", stderr);
			Assert.Contains("Usage: WsnFillTemplate TemplateFileName.xml.tmpl", stderr);
		}
	}
}
