/*
 * Runs a CPROVER checker as a hidden child process, either for the whole project or for one claim,
 * and waits for it while keeping the IDE responsive. LaunchTool builds the command line from the
 * selected checker and the settings in MyDataBase, and registers the process there, so a second
 * run is refused while one is registered. It starts the process on a worker thread through
 * LaunchInThread, then pumps messages until the Exited handler has set process_exited and the
 * worker has stored stdout and stderr in tool_output and err_message. LaunchTool2 instead runs the
 * tool through cmd.exe, with stdout redirected into a temporary file. CheckClaim and
 * CheckMultipleClaims check the static process_aborted flag, which KillToolProcess sets, and
 * GetVerificationResult maps the cprover-status element of the XML output to 1, 0 or -1.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Resources;
using System.IO;
using System.Xml;
using System.Text;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace ZalnoRia.CPROVER_Plugin
{
    public class VerificationTask
    {

        /// <summary>
        /// Shared by every instance. KillToolProcess sets it, each LaunchTool clears it before
        /// starting, and CheckClaim and CheckMultipleClaims read it after a run to decide whether
        /// to stop.
        /// </summary>
        public static bool process_aborted = false;

        /// <summary>
        /// Holds one of three things: the stderr text stored by the worker thread, a message built
        /// when the process could not start, or the refusal text when another run is registered.
        /// LaunchTool sets it to an empty string just before starting.
        /// </summary>
        public string err_message;
        /// <summary>
        /// The tool's stdout, with every "&lt;&gt;&lt;/&gt;" removed once the run has ended.
        /// </summary>
        public string tool_output;

        public List<Tuple<string, int, string>> error_trace;
        public List<Tuple<int>> claims_list;
        public List<Claim> stmt_list;

        /// <summary>
        /// Set by ProcessExited when the process exits, or by LaunchInThread when the start fails.
        /// The waiting loops poll it.
        /// </summary>
        public bool process_exited = false;

        /// <summary>
        /// Path of the file that LaunchTool2 redirects stdout into. The file is deleted after it is
        /// read, and also when the start fails.
        /// </summary>
        private string temporary_result_file = "";

        /// <summary>
        /// Set only by the claim overload of LaunchTool. When it is not null, LaunchInThread starts
        /// the process stored under this key in ClaimToToolProcess instead of
        /// MyDataBase.ToolProcess.
        /// </summary>
        private string vt_claim_code = null;
        /// <summary>
        /// Tells LaunchTool that the start failed, so it returns before touching the process entry,
        /// which by then is disposed and null.
        /// </summary>
        private bool process_exception_raised = false;

        public VerificationTask(string Function, string File, string Options)
        {

        }

        public VerificationTask()
        {

        }

        public static void ShowModalDialog(object o)
        {
            MyModalDialogWindow dialog = new MyModalDialogWindow();
            dialog.ShowModal();
        }

        private void LoopAndGenerateEvents()
        {
            while (!process_exited)
            {
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Runs on a worker thread and starts the process prepared by LaunchTool. Stdout is read to
        /// the end here while stderr is read on another thread into err_message, so neither
        /// redirected pipe can fill up and block the tool while the UI thread waits.
        /// </summary>
        private void LaunchInThread()
        {

            // The claim overload stores its process in ClaimToToolProcess under vt_claim_code.
            // Every other run uses the single MyDataBase.ToolProcess.
            if (vt_claim_code != null)
            {
                tool_output = "";

                try
                {
                    MyDataBase.ClaimToToolProcess[vt_claim_code].Start();
                }
                catch (Exception exc)
                {
                    // The message names the executable path. Because LaunchTool also waits for
                    // this thread to end, it is safe to set process_exited before
                    // process_exception_raised: both flags are in place before the loop can
                    // finish.
                    err_message = "An exception has occured while trying to invoke " + MyDataBase.ClaimToToolProcess[vt_claim_code].StartInfo.FileName +
                        "\nException message: " + exc.Message +
                        ". \nPlease make sure that everything is set accordingly, such as the path for " + MyDataBase.ClaimToToolProcess[vt_claim_code].StartInfo.FileName +
                        ", and verify that the path for the project directory is valid";

                    MyDataBase.ClaimToToolProcess[vt_claim_code].Dispose();
                    MyDataBase.ClaimToToolProcess[vt_claim_code] = null;
                    process_exited = true;

                    process_exception_raised = true;

                    return;
                }

                Task<string> err_text = MyDataBase.ClaimToToolProcess[vt_claim_code].StandardError.ReadToEndAsync();
                StreamReader outreader = MyDataBase.ClaimToToolProcess[vt_claim_code].StandardOutput;
                // ReadToEnd returns only when the tool closes stdout, normally at exit. That is
                // why LaunchTool waits on t.IsAlive as well as process_exited before using
                // tool_output.
                tool_output = outreader.ReadToEnd();
                err_message = err_text.Result;

            }
            else
            {

                tool_output = "";

                try
                {
                    MyDataBase.ToolProcess.Start();
                }
                catch (Exception exc)
                {
                    err_message = "An exception has occured while trying to invoke " + MyDataBase.ToolProcess.StartInfo.FileName +
                    "\nException message: " + exc.Message +
                    ". \nPlease make sure that everything is set accordingly, such as the path for " + MyDataBase.ToolProcess.StartInfo.FileName +
                    ", and verify that the path for the project directory is valid";

                    MyDataBase.ToolProcess.Dispose();
                    MyDataBase.ToolProcess = null;
                    process_exited = true;

                    process_exception_raised = true;

                    return;
                }

                Task<string> err_text = MyDataBase.ToolProcess.StandardError.ReadToEndAsync();
                StreamReader outreader = MyDataBase.ToolProcess.StandardOutput;
                tool_output = outreader.ReadToEnd();
                err_message = err_text.Result;

            }
        }

        /// <summary>
        /// Blocks the caller until the tool exits. Stdout is left in tool_output, and stderr or a
        /// start error in err_message. The run is refused while another is registered, but only
        /// when file is non-empty; with an empty file, the registered process is replaced.
        /// </summary>
        public void LaunchTool(string tool_name, string file, string proc_name, string options)
        {
            if (MyDataBase.ToolProcess != null && file != "")
            {
                err_message = "A verification task is already running please wait until it terminates";
            }
            else
            {
                // Registering before the start lets a second LaunchTool or KillToolProcess see the
                // run at once. Clearing process_aborted keeps an abort of an earlier run from
                // stopping this one.
                MyDataBase.ToolProcess = new Process();
                process_aborted = false;

                // hw-cbmc always gets a --vcd file, plus --module when a module is set or
                // --function otherwise, even when proc_name is empty. cbmc and satabs get
                // --function only for a non-empty name, and satabs also gets its model checker.
                // Other checkers keep the options as given. Example: cbmc with proc_name main
                // turns options into options + " --function main".
                if (MyDataBase.selected_checker == MyDataBase.hw_cbmc_name)
                {
                    options = options + " --vcd " + MyDataBase.vcd_file;

                    if (MyDataBase.module != "")
                    {
                        options = options + " --module " + MyDataBase.module;
                    }
                    else
                        options = options + " --function " + proc_name;
                }
                else if (MyDataBase.selected_checker == MyDataBase.cbmc_name ||
                    MyDataBase.selected_checker == MyDataBase.satabs_name)
                {
                    if (proc_name != "")
                    {
                        options = options + " --function " + proc_name;
                    }
                    if (MyDataBase.selected_checker == MyDataBase.satabs_name)
                    {
                        options = options + " --modelchecker " + MyDataBase.selected_model_chcker;
                    }
                }

                string ext = System.IO.Path.GetExtension(file);

                string cfiles;

                // The comparison is exact and case-sensitive, so a header, an ".C" file or an
                // empty file is not passed. In those cases only the project files are listed and
                // last_verified_file is cleared. Otherwise the file is quoted and placed ahead of
                // the project files.
                if (ext != ".c" && ext != ".cpp")
                {
                    MyDataBase.last_verified_file = "";
                    cfiles = InterfaceToVS.GetProjetcFiles();
                }
                else
                {
                    MyDataBase.last_verified_file = file;
                    cfiles = MyDataBase.AddQuotes(file) + " " + InterfaceToVS.GetProjetcFiles();
                }

                // A user command line, when set and enabled, replaces the file list and every
                // option built above. Only --xml-ui is kept in front of it.
                if (MyDataBase.CprovCmdLine != "" && MyDataBase.UseArgumentCprover == true)
                {
                    MyDataBase.ToolProcess.StartInfo.Arguments = " --xml-ui " + MyDataBase.CprovCmdLine;
                }
                else
                {

                    MyDataBase.ToolProcess.StartInfo.Arguments = cfiles + " " + options;
                }

                string toolpath = MyDataBase.GetExecFromName(tool_name);

                err_message = "";

                MyDataBase.ToolProcess.StartInfo.FileName = toolpath;
                MyDataBase.ToolProcess.StartInfo.CreateNoWindow = true;
                MyDataBase.ToolProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                MyDataBase.ToolProcess.StartInfo.UseShellExecute = false;

                MyDataBase.ToolProcess.StartInfo.RedirectStandardError = true;
                MyDataBase.ToolProcess.StartInfo.RedirectStandardOutput = true;

                // Relative paths in the arguments resolve against the project directory.
                MyDataBase.ToolProcess.StartInfo.WorkingDirectory = InterfaceToVS.GetProjectDirectory();

                // Exited fires only when EnableRaisingEvents is set. Its handler sets
                // process_exited, which ends the wait below.
                MyDataBase.ToolProcess.EnableRaisingEvents = true;
                MyDataBase.ToolProcess.Exited += new EventHandler(ProcessExited);

                InterfaceToVS.InitVSOutputPane();
                InterfaceToVS.ClearVSOutputPane();
                MyUtil.SetCILEnv();

                // The process starts on another thread so its pipes are drained there while this
                // thread keeps pumping messages.
                Thread t = new Thread(LaunchInThread);
                try
                {
                    t.Start();
                }
                catch (Exception exc)
                {
                    err_message = "An exception has occured while trying to invoke " + toolpath +
                    " \nException message: " + exc.Message +
                    ". \nPlease make sure that everything is set accordingly, such as the path for " + toolpath;

                    return;
                }

                // Busy loop on the UI thread. DoEvents keeps the IDE repainting and lets the user
                // abort, but the loop uses a full core until the process exits and the worker
                // thread has stored its output and error text.
                while (process_exited != true || t.IsAlive)
                {
                    System.Windows.Forms.Application.DoEvents();
                }

                // After a failed start, the process entry is already disposed and null and
                // tool_output is empty, so the steps below must not run.
                if (process_exception_raised == true)
                    return;

                tool_output = tool_output.Replace("<></>", "");

                // Clearing ToolProcess releases the guard checked at the top, so the next
                // LaunchTool can start a run.
                MyDataBase.ToolProcess.Dispose();
                MyDataBase.ToolProcess = null;

                // The error text is left in err_message for the caller, which shows it.
            }
        }

        /// <summary>
        /// Follows the same steps as the other overload, but keeps the process in
        /// ClaimToToolProcess under claim_code. Runs for different claim codes do not block each
        /// other; only a second run for the same code is refused while its entry is not null.
        /// </summary>
        public void LaunchTool(string tool_name, string file, string proc_name, string options, string claim_code)
        {
            if ((MyDataBase.ClaimToToolProcess.ContainsKey(claim_code) && MyDataBase.ClaimToToolProcess[claim_code] != null)
                && file != "")
            {
                err_message = "A verification task for this claim is already running please wait until it terminates";
            }
            else
            {
                // used later to redirect on input 
                vt_claim_code = claim_code;

                // Through vt_claim_code, LaunchInThread will start this entry rather than
                // MyDataBase.ToolProcess.
                MyDataBase.ClaimToToolProcess[claim_code] = new Process();
                process_aborted = false;

                if (MyDataBase.selected_checker == MyDataBase.hw_cbmc_name)
                {
                    options = options + " --vcd " + MyDataBase.vcd_file;

                    if (MyDataBase.module != "")
                    {
                        options = options + " --module " + MyDataBase.module;
                    }
                    else
                        options = options + " --function " + proc_name;
                }
                else if (MyDataBase.selected_checker == MyDataBase.cbmc_name ||
                    MyDataBase.selected_checker == MyDataBase.satabs_name)
                {
                    if (proc_name != "")
                    {
                        options = options + " --function " + proc_name;
                    }
                    if (MyDataBase.selected_checker == MyDataBase.satabs_name)
                    {
                        options = options + " --modelchecker " + MyDataBase.selected_model_chcker;
                    }
                }

                string ext = System.IO.Path.GetExtension(file);

                string cfiles;

                if (ext != ".c" && ext != ".cpp")
                {
                    MyDataBase.last_verified_file = "";
                    cfiles = InterfaceToVS.GetProjetcFiles();
                }
                else
                {
                    MyDataBase.last_verified_file = file;
                    cfiles = MyDataBase.AddQuotes(file) + " " + InterfaceToVS.GetProjetcFiles();
                }

                if (MyDataBase.CprovCmdLine != "" && MyDataBase.UseArgumentCprover == true)
                {
                    MyDataBase.ClaimToToolProcess[claim_code].StartInfo.Arguments = " --xml-ui " + MyDataBase.CprovCmdLine;
                }
                else
                {

                    MyDataBase.ClaimToToolProcess[claim_code].StartInfo.Arguments = cfiles + " " + options;
                }

                string toolpath = MyDataBase.GetExecFromName(tool_name);

                err_message = "";

                MyDataBase.ClaimToToolProcess[claim_code].StartInfo.FileName = toolpath;
                MyDataBase.ClaimToToolProcess[claim_code].StartInfo.CreateNoWindow = true;
                MyDataBase.ClaimToToolProcess[claim_code].StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                MyDataBase.ClaimToToolProcess[claim_code].StartInfo.UseShellExecute = false;

                MyDataBase.ClaimToToolProcess[claim_code].StartInfo.RedirectStandardError = true;
                MyDataBase.ClaimToToolProcess[claim_code].StartInfo.RedirectStandardOutput = true;

                MyDataBase.ClaimToToolProcess[claim_code].StartInfo.WorkingDirectory = InterfaceToVS.GetProjectDirectory();

                MyDataBase.ClaimToToolProcess[claim_code].EnableRaisingEvents = true;
                MyDataBase.ClaimToToolProcess[claim_code].Exited += new EventHandler(ProcessExited);

                InterfaceToVS.InitVSOutputPane();
                InterfaceToVS.ClearVSOutputPane();
                MyUtil.SetCILEnv();

                Thread t = new Thread(LaunchInThread);
                try
                {
                    t.Start();
                }
                catch (Exception exc)
                {
                    err_message = "An exception has occured while trying to invoke " + toolpath +
                    " \nException message: " + exc.Message +
                        ". \nPlease make sure that everything is set accordingly, such as the path for " + toolpath;

                    return;
                }

                // As in the other overload, the wait ends only when the tool has exited and the
                // worker thread has stored its output.
                while (process_exited != true || t.IsAlive)
                {
                    System.Windows.Forms.Application.DoEvents();
                }

                if (process_exception_raised == true)
                    return;

                tool_output = tool_output.Replace("<></>", "");

                // The entry is set to null rather than removed, so the key stays and the guard at
                // the top treats the claim as free again.
                MyDataBase.ClaimToToolProcess[claim_code].Dispose();
                MyDataBase.ClaimToToolProcess[claim_code] = null;
            }
        }

        public void dosomething()
    {
      System.Windows.Forms.MessageBox.Show("thread");
    }

        /*
         * This function launches a process through the command line interpreter. 
         * This is used if there is a file redirection (as part of arguments)
         * This could be used in the case of VCD output, to redirect the 
         * output to a file
         */

        public void LaunchTool2(string tool_name, string file, string proc_name, string options)
        {
            {   
                MyDataBase.ToolProcess = new Process();

                if (MyDataBase.selected_checker == MyDataBase.hw_cbmc_name)
                {
                    options = options + " --vcd " + MyDataBase.vcd_file;

                    if (MyDataBase.module != "")
                    {
                        options = options + " --module " + MyDataBase.module;
                    }
                    else
                        options = options + " --function " + proc_name;
                }
                else if (MyDataBase.selected_checker == MyDataBase.cbmc_name ||
                    MyDataBase.selected_checker == MyDataBase.satabs_name)
                {
                    if (proc_name != "")
                    {
                        options = options + " --function " + proc_name;
                    }
                    if (MyDataBase.selected_checker == MyDataBase.satabs_name)
                    {
                        options = options + " --modelchecker " + MyDataBase.selected_model_chcker;
                    }
                }

                // Here the file is always listed and recorded as last verified, whatever its
                // extension.
                MyDataBase.last_verified_file = file;

                string cfiles = MyDataBase.AddQuotes(file) + " " + InterfaceToVS.GetProjetcFiles();

                string toolpath = MyDataBase.GetExecFromName(tool_name);

                // GetTempFileName creates an empty file with a unique name, and the > redirection
                // overwrites it.
                temporary_result_file = System.IO.Path.GetTempFileName();

                // The whole command is quoted once more, because cmd /c strips the outer pair of
                // quotes when the command holds more than two.
                MyDataBase.ToolProcess.StartInfo.Arguments = " /c \"" + MyDataBase.AddQuotes(toolpath) +
                    " " + cfiles + " " + options + " > " + MyDataBase.AddQuotes(temporary_result_file) + "\"";

                err_message = "";

                MyDataBase.ToolProcess.StartInfo.FileName = "cmd.exe";
                MyDataBase.ToolProcess.StartInfo.CreateNoWindow = true;
                MyDataBase.ToolProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                MyDataBase.ToolProcess.StartInfo.UseShellExecute = false;

                MyDataBase.ToolProcess.StartInfo.RedirectStandardError = true;
                // Stdout is not piped because cmd sends it to the temporary file; only stderr
                // comes back through a pipe.
                MyDataBase.ToolProcess.StartInfo.RedirectStandardOutput = false;

                MyDataBase.ToolProcess.EnableRaisingEvents = true;
                MyDataBase.ToolProcess.Exited += new EventHandler(ProcessExited);

                MyDataBase.ToolProcess.StartInfo.WorkingDirectory = System.IO.Path.GetTempPath();

                InterfaceToVS.InitVSOutputPane();
                InterfaceToVS.ClearVSOutputPane();
                MyUtil.SetCILEnv();

                try
                {
                    MyDataBase.ToolProcess.Start();
                    
                }
                catch (Exception exc)
                {
                        err_message = "An exception has occured while trying to invoke " + toolpath +
                    ". \nException message: " + exc.Message +
                        ". \nPlease make sure that everything is set accordingly, such as the path for " + toolpath + ".";

                        // No flag is set on this path. The method returns before any wait, after
                        // removing the temporary file and unregistering the process.
                        File.Delete(temporary_result_file);
                        MyDataBase.ToolProcess.Dispose();
                        MyDataBase.ToolProcess = null;
                        return;
                }
                // Stderr is read while the tool runs, so a full stderr pipe cannot block it.
                Task<string> err_text = MyDataBase.ToolProcess.StandardError.ReadToEndAsync();
              

                // The approach used for the running process is to loop 
                // until the process ended - actually the main thread
                while (process_exited == false)
                {
                    System.Windows.Forms.Application.DoEvents();
                }

                tool_output = "";
                // WaitForExit makes sure the process has fully finished before the temporary file
                // is opened for reading.
                MyDataBase.ToolProcess.WaitForExit();

                // The file exists even if the tool wrote nothing, because GetTempFileName created
                // it. An empty result then reads as an empty string.
                StreamReader tool_output_stream = new StreamReader(temporary_result_file);
                tool_output = tool_output_stream.ReadToEnd();
                tool_output_stream.Close();

                if (File.Exists(temporary_result_file))
                {
                    File.Delete(temporary_result_file);
                }

                tool_output = tool_output.Replace("<></>", "");

                // By now cmd has exited and closed stderr, so the task has read all of the error
                // text.
                err_message = err_text.Result;

                MyDataBase.ToolProcess.Dispose();
                MyDataBase.ToolProcess = null;

                // Unlike LaunchTool, this method shows any error text itself in a message box.
                if ((err_message != "") && (err_message != null))
                {
                    System.Windows.Forms.MessageBox.Show(err_message,
                         MyDataBase.error_message_header, MessageBoxButtons.OKCancel,
                         MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Each line is appended after a space, so line breaks are lost in tool_output. They are
        /// kept in the output pane, where each line starts on a new line.
        /// </summary>
        public void ReadToolOutputHandler(object sendingProcess,
            DataReceivedEventArgs outLine)
        {
            //add a space to the newly acquired data in order to distinguish
            //between lines in tool_output
            tool_output = tool_output + " " + outLine.Data;
            InterfaceToVS.WriteToVSOutputPane("\n" + outLine.Data);
        }

        public void ReadToolErrorHandler(object sendingProcess,
            DataReceivedEventArgs outLine)
        {
            // Error lines are joined with no separator at all.
            err_message += outLine.Data;
            InterfaceToVS.WriteToVSOutputPane("\n" + outLine.Data);
        }

        /// <summary>
        /// Process raises Exited on a thread-pool thread, not the UI thread. This handler only sets
        /// the flag that the waiting loops poll.
        /// </summary>
        public void ProcessExited(object sender, EventArgs e)
        {
            process_exited = true;
        }

        /// <summary>
        /// Does nothing when no run is registered or the process has already exited. Otherwise
        /// process_aborted is set before Kill, so when the wait ends, the caller already sees the
        /// abort; the kill raises Exited, which ends the waiting loop.
        /// </summary>
        public static void KillToolProcess()
        {
            if (MyDataBase.ToolProcess == null)
                return;
            if (MyDataBase.ToolProcess.HasExited == true)
                return;

            process_aborted = true;
            MyDataBase.ToolProcess.Kill();
        }

        // overloaded method, for verifing a single claim
        public static void KillToolProcess(string claim_code)
        {
            // An entry left null after a finished run counts as nothing to kill.
            if (MyDataBase.ClaimToToolProcess[claim_code] == null)
                return;
            if (MyDataBase.ClaimToToolProcess[claim_code].HasExited == true)
                return;

            process_aborted = true;
            MyDataBase.ClaimToToolProcess[claim_code].Kill();
        }

        /// <summary>
        /// Checks one claim by prefixing --claim to the options. LaunchTool leaves its errors to
        /// be shown here.
        /// </summary>
        public void CheckClaim(string claim_id, string file, string proc_name, string options)
        {
            // Example: claim_id main.1 with options --unwind 5 gives "--claim main.1 --unwind 5".
            // LaunchTool then appends --function and the other checker flags after it.
            string newoptions = "--claim " + claim_id + " " + options;
			LaunchTool(MyDataBase.selected_checker, file, proc_name, newoptions);


            // No message is shown for an aborted run, even if it left error text.
            if (process_aborted) // stop verification tasks if process aborted
                return;

            // This also shows the refusal text when another run is still registered.
            if (err_message != "")
            {
                System.Windows.Forms.MessageBox.Show(err_message,
                         MyDataBase.error_message_header, MessageBoxButtons.OKCancel,
                         MessageBoxIcon.Information);
            }

        }

        /// <summary>
        /// Claims run one after another; each call blocks until its tool exits. An abort stops the
        /// remaining claims.
        /// </summary>
        public void CheckMultipleClaims(List<string> claim_list,
            string file, string proc_name, string options)
        {
          
            foreach (string claim_id in claim_list)
            {
            	
                CheckClaim(claim_id, file, proc_name, options);
                // Because process_aborted is static, an abort of the current claim's run stops the
                // list here, once that claim returns.
                if (process_aborted)
                    break;
            }
        }

        /*
         * Reads xml_input string and tries to find out the verification
         * output:
         *      1 meaning success,
         *      0 unknown status
         *      -1 meaning failure
         */

        public int GetVerificationResult(string xml_input)
        {
            // Empty input counts as unknown without any parsing.
            if (xml_input == "")
                return 0;
             
            XmlReader reader = XmlReader.Create(new StringReader(xml_input));
            StringBuilder fragmentBuilder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            XmlWriter writer = XmlWriter.Create(fragmentBuilder, settings);

            string verifresult = "";

            try
            {
                // ReadToFollowing moves to the first cprover-status element anywhere in the input,
                // and ReadElementContentAsString returns its text. Only the first status counts;
                // nothing after it is read.
                if (reader.ReadToFollowing("cprover-status"))
                {
                   verifresult = reader.ReadElementContentAsString();
				}

			}
            catch(XmlException ex)
            {
                // A parse error met before or while reading the status shows this message and
                // yields 0. Text after the status is never parsed, so a fault there does not reach
                // this handler.
                String msg = "error in reading from CPROVER with the following message:\n" + ex.Message;
                
                System.Windows.Forms.MessageBox.Show(msg,
                        MyDataBase.error_message_header, MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Information);
                
                return 0;
            }

            // The comparisons are exact and case-sensitive. Any other status text, or no status
            // element at all, yields 0.
            if (verifresult == "FAILURE")
                return -1;
            if (verifresult == "SUCCESS")
                return 1;

            return 0;
        }



    }
}
