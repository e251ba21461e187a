using System;
using System.Collections.Generic;
using System.IO;

using System.Diagnostics;
using System.Windows.Forms;

namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// Runs the slicer on one C file and collects the line numbers it reports. State is static, so
    /// calls must not overlap.
    /// </summary>
    public static class InterfaceToSlicer
    {
        /// <summary>
        /// Only the file name is used; GetOutputFile puts it next to the input file.
        /// </summary>
        private static string OutputFile = "lines.txt";
        /// <summary>
        /// The slicer is started by bare name, so it must be on PATH or in the current directory.
        /// </summary>
        private static string SlicerName = "slicing.exe";


        private static Process SlicerProcess;
        private static string InputFile;
        private static string options = "--change-slice --inline " +
            "--remove-pointers --mark-slice --show-slice ";

        static SortedSet<int> LinesInSlice = new SortedSet<int>();

        private static void LaunchSlicer()
        {
            SlicerProcess = new Process();

            string cfile = MyDataBase.AddQuotes(InputFile);
            string ofile = MyDataBase.AddQuotes(OutputFile);

            // --print-linenums writes the slice lines to ofile, which ParseOutputFile reads.
            SlicerProcess.StartInfo.Arguments = cfile + " " +
                options + " --print-linenums " + ofile;

            SlicerProcess.StartInfo.FileName = SlicerName;
            SlicerProcess.StartInfo.CreateNoWindow = true;
            SlicerProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            SlicerProcess.StartInfo.UseShellExecute = false;

            SlicerProcess.StartInfo.RedirectStandardError = true;
            SlicerProcess.StartInfo.RedirectStandardOutput = true;

            SlicerProcess.EnableRaisingEvents = true;

            SlicerProcess.StartInfo.WorkingDirectory = Path.GetTempPath();

            MyUtil.SetCILEnv();

            SlicerProcess.Start();

            StreamReader errreader = SlicerProcess.StandardError;
            StreamReader outreader = SlicerProcess.StandardOutput;
            
            // Stderr is read on another thread while stdout is read here, so a slicer that fills
            // either pipe cannot block this call.
            System.Threading.Tasks.Task<string> err_text = errreader.ReadToEndAsync();
            string tool_output = outreader.ReadToEnd();
            string err_message = err_text.Result;
            
            SlicerProcess.WaitForExit();
            SlicerProcess.Dispose();

         }

        private static void GetOutputFile()
        {
            string in_directory = Path.GetDirectoryName(InputFile);
            // Rebuilt on each call from the current input, so the slicer and the parser use the
            // same path.
            OutputFile = Path.Combine(in_directory, Path.GetFileName(OutputFile));

            // A file left from an earlier run is deleted, so a run that writes none is not
            // parsed as if it had.
            if (File.Exists(OutputFile))
            {
                File.Delete(OutputFile);
            }

        }

        /// <summary>
        /// Returns the shared set, which is cleared on the next call. Callers should copy it if
        /// they keep it. If the slicer writes no file, the set is empty.
        /// </summary>
        public static SortedSet<int> GetSliceLines(string file)
        {
            LinesInSlice.Clear();

            InputFile = file;
            GetOutputFile();
            LaunchSlicer();

            // GetOutputFile deleted any earlier file, so only this run's output is parsed.
            if (!File.Exists(OutputFile))
                return LinesInSlice;

            ParseOutputFile();

            
            return LinesInSlice;
        }

        /// <summary>
        /// Collects every token that parses as an int, whatever its position on the line. For
        /// example, "foo 12\t7" adds 7 and 12, and duplicates collapse in the SortedSet.
        /// </summary>
        private static void ParseOutputFile()
        {
            StreamReader outfile = new StreamReader(OutputFile);
            string line;
            // used to split the one-dimensional array by at space and tab
            char[] splitter = new char[2] { ' ', '\t' };

            while ((line = outfile.ReadLine()) != null)
            {
                // ignore empty lines
                if (line.Length > 0)
                {
                    // split the line by according to 'splitter'
                    string[] b = line.Split(splitter);
                    foreach (string c in b)
                    {
                        // skip empty elements and anything that is not a
                        // number; only concentrate on the numbers
                        if (c == null)
                        {
                            continue;
                        }
                        if (c.Length == 0)
                        {
                            continue;
                        }
                        int d;
                        bool result = int.TryParse(c, out d);
                        if (!result)
                        {
                            continue;
                        }
                        LinesInSlice.Add(d);
                                                        
                    }
                }
            }

            outfile.Close();
        }
           

       
    
}
}
