/*
 * Captures what PythonArray.TestPythonIndexing writes to the console and compares it, line by
 * line, with the expected listing of indexing, copy and subset results.
 */
using System;
using System.IO;
using WsnBuild;
using Xunit;

namespace WsnFillTemplate.Tests
{
	public class PythonArrayTests
	{
		[Fact]
		public void SelfCheckPrintsIndexesAndSubsets()
		{
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			// Console output is process-wide, so the writer is swapped in only around the
			// self-check call.
			Console.SetOut(output);
			try {
				PythonArray.TestPythonIndexing();
			}
			finally {
				// Restoring in finally gives later tests their console back even if the self-check
				// throws.
				Console.SetOut(console);
			}

			// The output ends with a newline, so splitting on Environment.NewLine leaves a final
			// empty string, which is why the expected list ends with "".
			Assert.Equal(new[] {
				"Normal indexing in order:", "    aaa", "    bbb", "    ccc", "    ddd", "    eee",
				"Negative indexing in reverse order:", "    eee", "    ddd", "    ccc", "    bbb", "    aaa",
				"Array Copy:", "    aaa", "    bbb", "    ccc", "    ddd", "    eee",
				"Array subset:", "    aaa", "    bbb",
				"Array subset:", "    bbb", "    ccc", "    ddd",
				"Array copy negative end:", "    aaa", "    bbb", "    ccc", "    ddd", "    eee",
				"Array Copy (negative start, negative end):", "    ddd", "    eee",
				"Array Copy (negative start):", "    ddd", "    eee", "    aaa", "    bbb", "    ccc",
				"1 element copy:", "    bbb",
				"",
			}, output.ToString().Split(Environment.NewLine));
		}
	}
}
