/*
 * Checks the GTKWave script helpers: the default script begins by loading the given dump file, and
 * writing a script file twice keeps only the second text.
 */
using System.IO;
using Xunit;

namespace ZalnoRia.CPROVER_Plugin.Tests
{
    public class InterfaceToGTKWaveTests
    {
        [Fact]
        public void DefaultScriptLoadsTheDumpFile()
        {
            string script = InterfaceToGTKWave.GenerateDefaultScript("trace.vcd");

            // The load command must end with a bare \n, not the platform line break.
            Assert.StartsWith("gtkwave::loadFile \"trace.vcd\"\n", script);
        }

        [Fact]
        public void ScriptFileIsRewrittenForEachDump()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            InterfaceToGTKWave.CreateScriptFile(file, "first");
            InterfaceToGTKWave.CreateScriptFile(file, "second");

            // Trim allows a trailing line break; otherwise the file must hold exactly the last
            // text written, with nothing from the first.
            Assert.Equal("second", File.ReadAllText(file).Trim());
            File.Delete(file);
        }
    }
}
