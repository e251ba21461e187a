/*
 * Connects the plugin's shared state in MyDataBase with the Visual Studio shell. It reads the
 * active document, the selection and the Solution Explorer tree, and builds the quoted file list
 * and flag string for the selected checker. Results go back into the IDE: claims and errors become
 * Error List tasks that navigate back to source, and traces, states, waveforms and claims fill
 * tool windows found by type and instance number. A claim's instance number comes from
 * MyDataBase.GetUniqueNumForClaimId, so each claim gets its own Trace Viewer and State Viewer
 * pair. Output text reaches the IDE only after InitVSOutputPane has stored a pane in
 * MyDataBase.MyPane.
 */
namespace ZalnoRia.CPROVER_Plugin
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Drawing;
    using EnvDTE;
    using EnvDTE80;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.CommandBars;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using static MyUtil;
    using ZalnoRia.CPROVER_Plugin.Properties;
    using stdole;

    /// <summary>
    /// Every member is static and works on CPROVER_Plugin_Package.THIS_Package and on fields of
    /// MyDataBase, so callers in any order share one set of windows, providers and lists.
    /// </summary>
    public class InterfaceToVS
    {
        /// <summary>
        /// Both automation fields are read once, when the type is first used, from the same DTE
        /// global service; one is typed as DTE and the other as DTE2 for the members that need the
        /// extended interface.
        /// </summary>
        private static readonly DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
        private static readonly DTE2 dte2 = (DTE2)Package.GetGlobalService(typeof(DTE));

        internal static DTE DTE
        {
            get { return dte; }
        }

        internal static DTE2 DTE2
        {
            get { return dte2; }
        }

        /// <summary>
        /// Gives the full path of the active document, or an empty string when no document is
        /// active.
        /// </summary>
        public static string GetActiveDocumentName()
        {
            if (DTE.ActiveDocument == null) return "";
            string name = (DTE.ActiveDocument.FullName).ToString();
            return name;
        }

        public static string GetSelectedId()
        {
            // With no document open, or one that is not a text editor, this gives an empty string.
            // Otherwise it gives the selected text, which is empty when nothing is selected.
            if (DTE.ActiveDocument == null) return "";
            TextSelection ts = DTE.ActiveDocument.Selection as TextSelection;
            if (ts == null) return "";
            return ts.Text;
        }

        /// <summary>
        /// Uses only MyDataBase.project_files, with each entry prefixed by a space, so files a and
        /// b give " " + AddQuotes(a) + " " + AddQuotes(b). An empty list gives "".
        /// </summary>
        public static string GetProjetcFiles2()
        {
            string files = "";
            foreach (string file in MyDataBase.project_files)
            {
                files = files + " " + MyDataBase.AddQuotes(file);
            }
            return files;
        }

        /// <summary>
        /// The C and C++ files found in Solution Explorer come first. Only when the selected
        /// checker equals hw_cbmc_name are the entries of MyDataBase.project_files appended after
        /// them. Each name has a leading space, so the result can follow a command name directly.
        /// </summary>
        public static string GetProjetcFiles()
        {
            string files = "";
            // Getting all the files of the active project
            List<string> ListFiles = ExtractCFilesFromProject();
            foreach (string file in ListFiles)
            {
                files = files + " " + MyDataBase.AddQuotes(file);
            }

            if (MyDataBase.selected_checker == MyDataBase.hw_cbmc_name)
            {
                foreach (string file in MyDataBase.project_files)
                {
                    files = files + " " + MyDataBase.AddQuotes(file);
                }
            }
            return files;
        }

        /// <summary>
        /// Each set option adds a flag with a leading space, in this fixed order. An empty string
        /// means that a numeric option is unset, and its value is inserted without quotes. For
        /// example, depth "10", unwind "" and check_bounds true give " --depth 10 --bounds-check".
        /// </summary>
        public static string GetOptions()
        {
            string flags = "";
            if (MyDataBase.depth != "")
                flags = flags + " --depth " + MyDataBase.depth;
            if (MyDataBase.unwind != "")
                flags = flags + " --unwind " + MyDataBase.unwind;
            if (MyDataBase.slice_formula == true)
                flags += " --slice-formula";
            if (MyDataBase.no_unwind_assert == true)
                flags += " --no-unwinding-assertions";
            if (MyDataBase.no_id_simpl == true)
                flags += " --no-pretty-names";
            if (MyDataBase.bound != "")
                flags = flags + " --bound " + MyDataBase.bound;
            if (MyDataBase.check_bounds == true)
                flags += " --bounds-check";
            if (MyDataBase.check_division_by_zero == true)
                flags += " --div-by-zero-check";
            if (MyDataBase.check_NaN == true)
                flags += " --nan-check";
            if (MyDataBase.check_unsign_overflows == true)
                flags += " --unsigned-overflow-check";
            if (MyDataBase.check_sign_overflows == true)
                flags += " --signed-overflow-check";
            if (MyDataBase.check_pointers == true)
                flags += " --pointer-check";
            if (MyDataBase.No_assertions == true)
                flags += " --no-assertions";
            if (MyDataBase.No_assumptions == true)
                flags += " --no-assumptions";
            return flags;
        }

        public static string GetFunctionName()
        {
            return "";
        }

        /// <summary>
        /// Reuses the current provider: its old tasks are removed, then one Message task is added
        /// per claim.
        /// </summary>
        public static void DisplayListClaimInErrList(List<Claim> list_stmt)
        {
            MyDataBase.myerrorListProvider.Tasks.Clear();
            foreach (Claim stmt in list_stmt)
            {
                // ErrorTask lines count from zero while claim lines count from one, hence the
                // minus one. The handlers add the one back when they navigate.
                ErrorTask et = new ErrorTask
                {
                    ErrorCategory = TaskErrorCategory.Message,
                    Document = stmt.File,
                    Line = stmt.Line - 1,
                    Text = stmt.Statement
                };
                // Activating a claim task goes to VerificationSession.CheckTaskClaim rather than
                // straight to a source line.
                et.Navigate += VerificationSession.CheckTaskClaim;
                MyDataBase.myerrorListProvider.Tasks.Add(et);
            }
            // With an empty list the Error List is only emptied and is not brought forward.
            if (list_stmt.Count > 0)
            {
                MyDataBase.myerrorListProvider.Show();
            }
        }

        // Display a list in the MyerrorListProvider pane (Visual Studio)
        public static void DisplayListErrInErrList(List<Statement> list_err)
        {
            MyDataBase.myerrorListProvider.Tasks.Clear();
            // The tasks are cleared first and the old provider is disposed, and then a new
            // provider takes the shared field, so every task below goes into the new provider.
            MyDataBase.myerrorListProvider.Dispose();
            MyDataBase.myerrorListProvider = new ErrorListProvider(CPROVER_Plugin_Package.THIS_Package);
            foreach (Statement stmt in list_err)
            {
                // Each statement becomes an Error task whose line is shifted to zero-based. Its
                // navigation handler turns the line back to one-based and opens the statement's
                // own file.
                ErrorTask et = new ErrorTask
                {
                    ErrorCategory = TaskErrorCategory.Error,
                    Document = stmt.File,
                    Line = stmt.Line - 1,
                    Text = stmt.Value
                };
                et.Navigate += GotToLineCorrespondingToErrorTask;
                MyDataBase.myerrorListProvider.Tasks.Add(et);
            }
            // Display the column containing the task
            if (list_err.Count > 0)
            {
                MyDataBase.myerrorListProvider.Show();
            }
        }

        /// <summary>
        /// Empties whichever provider MyDataBase.myerrorListProvider holds at the time of the call,
        /// which may be the one that DisplayListErrInErrList created.
        /// </summary>
        public static void ClearErrList()
        {
            MyDataBase.myerrorListProvider.Tasks.Clear();
        }

        /// <summary>
        /// Shows the stored trace of one claim in that claim's own Trace Viewer instance, then
        /// opens the matching State Viewer.
        /// </summary>
        public static void DisplayOneClaimErrorTraceInOneTraceViewer(string claim_code)
        {
            Claim claim = MyDataBase.ClaimCodeToClaim[claim_code];

            int unic_id;
            // The reserved code is numbered by its own name rather than by claim.Id, so its map
            // entry may be null; the caption check below covers that case.
            if (claim_code == "CPROVER_RESERVED_CLAIM")
            {
                unic_id = MyDataBase.GetUniqueNumForClaimId("CPROVER_RESERVED_CLAIM");
            }
            else
            {
                unic_id = MyDataBase.GetUniqueNumForClaimId(claim.Id);
            }

            // Passing true makes FindToolWindow create the instance when it does not exist yet.
            // The same number is used by DisplayStateViewer(string), which pairs the two windows
            // for one claim.
            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(TraceViewerWindow), unic_id, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            window.Caption = "Trace Viewer";
            if (claim != null)
            {
                window.Caption = window.Caption + " [Claim: " + claim.Statement + ", File:" + claim.File + ", Line:" + claim.Line + "]";
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            var viewer = (TraceViewerControl)window.Content;

            viewer.ClaimCode = claim_code;
            viewer.StmtGrid.CanUserAddRows = false;
            // Without a stored trace, the window keeps its caption and ClaimCode but is neither
            // bound nor shown.
            if (!MyDataBase.ClaimCodeToTrace.ContainsKey(claim_code))
                return;
            viewer.StmtGrid.ItemsSource = MyDataBase.ClaimCodeToTrace[claim_code];

            // The grid is bound to the stored list itself before the viewer expands its rows up to
            // the property state.
            viewer.ExpandUntilReachingPropertyState();
            
            DisplayStateViewer(claim_code);
            windowFrame.Show();
            
        }

        /// <summary>
        /// Always uses instance 0 and records the list in MyDataBase.current_trace, which the grid
        /// is then bound to.
        /// </summary>
        public static void DisplayListStmtInTraceViewer(List<Statement> list_stmt, Claim claim)
        {
            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(TraceViewerWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            window.Caption = "Trace Viewer";
            if (claim != null)
            {
                window.Caption = window.Caption + " [Claim: " + claim.Statement + ", File:" + claim.File + ", Line:" + claim.Line + "]";
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            var viewer = (TraceViewerControl)window.Content;
            viewer.StmtGrid.CanUserAddRows = false;
            MyDataBase.current_trace = list_stmt;
            viewer.StmtGrid.ItemsSource = MyDataBase.current_trace;
            // An empty list is still bound, but neither window is brought into view.
            if (list_stmt.Count > 0)
            {
                DisplayStateViewer();
                windowFrame.Show();
            }
        }

        public static void BoundTraceViewerToSource(string claim_code)
        {
        }

        /// <summary>
        /// Brings up State Viewer instance 0 with a plain caption; no data is bound here.
        /// </summary>
        public static void DisplayStateViewer()
        {
            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(StateViewerWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            window.Caption = "State Viewer";
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            var viewer = (StateViewerControl)window.Content;
            windowFrame.Show();
        }

        /// <summary>
        /// Opens the State Viewer that belongs to a claim, using the same numbering as its Trace
        /// Viewer.
        /// </summary>
        public static void DisplayStateViewer(string claim_code)
        {
            Claim claim = MyDataBase.ClaimCodeToClaim[claim_code];

            int unic_id;
            if (claim_code == "CPROVER_RESERVED_CLAIM")
            {
                unic_id = MyDataBase.GetUniqueNumForClaimId("CPROVER_RESERVED_CLAIM");
            }
            else
            {
                unic_id = MyDataBase.GetUniqueNumForClaimId(claim.Id);
            }

            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(StateViewerWindow), unic_id, true);

            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            window.Caption = "State Viewer";
            if (claim != null)
            {
                window.Caption = window.Caption + " [Claim: " + claim.Statement + ", File:" + claim.File + ", Line:" + claim.Line + "]";
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            var viewer = (StateViewerControl)window.Content;
            windowFrame.Show();
        }

        public static void DisplayWaveViewer(string file)
        {
            // The VCD file is tokenized, parsed and flattened in that order before drawing. The
            // last global time stamp is passed as the number of time slots to draw.
            VCDParser parser = new VCDParser(file);
            parser.Tokenize();
            parser.Parse();
            string result = parser.PrintSignalValues();
            parser.FlattenSignals();
            DisplayWaveViewer(parser.Flat_Signals, parser.global_last_time_stamp);
        }

        public static void DisplayWaveViewer(Dictionary<string, Signal> signals, int nb_time_slots)
        {
            // Always uses Wave Viewer instance 0, so each call redraws the same window.
            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(WaveViewerWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            window.Caption = "Wave Viewer";
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            var viewer = (WaveViewerControl)window.Content;

            // SignalDraw receives the viewer's grid and name panel by reference and draws the
            // signals into them.
            SignalDraw sd = new SignalDraw(signals, ref viewer.Mygrid, ref viewer.SignalName, nb_time_slots);
            sd.Draw();
            windowFrame.Show();
        }

        public static void SetSourceForStateViewer(Dictionary<string, string> state, Stack<string> stack, string claim_code)
        {
            int unic_id = 0;
            Claim claim = null;
            // A null code uses instance 0; the reserved claim code gets the same number as its
            // Trace Viewer. Both get a caption without claim details. Any other code must be in
            // ClaimCodeToClaim, or the indexer throws.
            if (claim_code == "CPROVER_RESERVED_CLAIM")
            {
                unic_id = MyDataBase.GetUniqueNumForClaimId("CPROVER_RESERVED_CLAIM");
            }
            else if (claim_code != null)
            {
                claim = MyDataBase.ClaimCodeToClaim[claim_code];
                unic_id = MyDataBase.GetUniqueNumForClaimId(claim.Id);
            }

            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(StateViewerWindow), unic_id, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            window.Caption = "State Viewer";
            if (claim != null)
            {
                window.Caption = window.Caption + " [Claim: " + claim.Statement + ", File:" + claim.File + ", Line:" + claim.Line + "]";
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            var viewer = (StateViewerControl)window.Content;
            

            // The dictionary is bound as is, and Refresh makes the grid re-read it even when the
            // same object was bound before.
            viewer.StmtGrid.ItemsSource = state;
            viewer.StmtGrid.Items.Refresh();
            
            // Building a Stack from an enumerable reverses its order, so copying twice keeps the
            // original. Pushes a, b, c (top c) enumerate as c, b, a; the first copy has top a and
            // enumerates a, b, c; the second has top c again. The grid gets a separate object in
            // the caller's order.
            Stack<string> newStack = new Stack<string>(new Stack<string>(stack));
            viewer.CallStack.ItemsSource = newStack;
            viewer.CallStack.Items.Refresh();

        }

        /// <summary>
        /// Stores the list in MyDataBase.ListClaims, which the parameterless overload and
        /// SetClaimStatusInListClaims read later. The caption says when the list is empty.
        /// </summary>
        public static void DisplayListClaimsInClaimDisplay(List<Claim> list_stmt)
        {
            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(ClaimViewerWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            window.Caption = "Properties";
            if(list_stmt.Count == 0)
            {
                window.Caption += ": no properties defined";
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            var viewer = (ClaimViewer)window.Content;
            viewer.StmtGrid.CanUserAddRows = false;
            MyDataBase.ListClaims = list_stmt;
            viewer.StmtGrid.ItemsSource = MyDataBase.ListClaims;
            windowFrame.Show();
        }

        /// <summary>
        /// Rebinds the claims already stored in MyDataBase.ListClaims and leaves the caption as it
        /// was.
        /// </summary>
        public static void DisplayListClaimsInClaimDisplay()
        {
            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(ClaimViewerWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            var viewer = (ClaimViewer)window.Content;
            viewer.StmtGrid.CanUserAddRows = false;
            viewer.StmtGrid.ItemsSource = MyDataBase.ListClaims;
            windowFrame.Show();
        }

        public static void HideClaimDisplay()
        {
            // Because the window is created on demand, hiding works even before the claim display
            // was ever opened.
            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(ClaimViewerWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            windowFrame.Hide();
        }

        /// <summary>
        /// A claim not found in ListClaims changes nothing. Otherwise the first matching entry gets
        /// the new Validity, and Refresh redraws the grid, which is bound to that list directly.
        /// </summary>
        public static void SetClaimStatusInListClaims(Claim claim, int status)
        {
            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(ClaimViewerWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            var viewer = (ClaimViewer)window.Content;
            if (!MyDataBase.ListClaims.Contains(claim))
                return;
            int claim_pos = MyDataBase.ListClaims.IndexOf(claim);
            MyDataBase.ListClaims[claim_pos].Validity = status;
            viewer.StmtGrid.Items.Refresh();
        }

        public static void RefreshClaimViewer()
        {
            // Redraws the claim grid after its bound items were changed elsewhere.
            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(ClaimViewerWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            var viewer = (ClaimViewer)window.Content;
            viewer.StmtGrid.Items.Refresh();
        }
        // Clear the window
        public static void ClearMyToolWindow()
        {
            // Only Trace Viewer instance 0 is emptied; the per-claim instances keep their traces.
            ToolWindowPane window = CPROVER_Plugin_Package.THIS_Package.FindToolWindow(typeof(TraceViewerWindow), 0, true);
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException("Can not create window");
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            var viewer = (TraceViewerControl)window.Content;
            // A bound trace is unbound first; the items cannot be cleared while ItemsSource is set.
            viewer.StmtGrid.ItemsSource = null;
            viewer.StmtGrid.Items.Clear();
        }

        /// <summary>
        /// Selects the task's line in the active document, whatever file the task names. The task
        /// line is zero-based, so one is added. A task on the document's last line or beyond is
        /// ignored, since the check uses &gt;=.
        /// </summary>
        public static void SelectLineForTask(object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            ErrorTask et = sender as ErrorTask;
            TextDocument doc = DTE.ActiveDocument.Object(null) as TextDocument;
            if (et.Line + 1 >= doc.EndPoint.Line)
            {
                return;
            }
            TextSelection txtSel = DTE.ActiveDocument.Selection as TextSelection;
            txtSel.GotoLine(et.Line + 1, false);
            txtSel.SelectLine();
        }

        public static void SelectLine(int line)
        {
            // The line is one-based. The same >= check means the document's last line is never
            // selected here.
            TextDocument doc = DTE.ActiveDocument.Object(null) as TextDocument;
            if (line >= doc.EndPoint.Line)
            {
                return;
            }
            TextSelection txtSel = DTE.ActiveDocument.Selection as TextSelection;
            txtSel.GotoLine(line, false);
            txtSel.SelectLine();
        }

        /// <summary>
        /// Skips the pseudo file names the checker reports and paths that do not exist on disk.
        /// Otherwise it opens the file so that it becomes the active document. Unlike the overload
        /// above, it can select the last line, because it returns only when the line is greater
        /// than the end line.
        /// </summary>
        public static void SelectLine(int line, string file)
        {

            Window win = dte.ActiveWindow;
            if(file == "<built-in>" || (file == "<builtin-library>-abs")) // in ANSI C you might get line 0 and builtin-library... I don't consider those cases as errors.
            {
                return;
            }
           
            if (!System.IO.File.Exists(file))
            {
                return;
            }
            // Open the file to display
            DTE.ItemOperations.OpenFile(file, EnvDTE.Constants.vsViewKindPrimary);
            DTE.StatusBar.Clear();
            // Select the line to display
            TextDocument doc = DTE.ActiveDocument.Object(null) as TextDocument;
           
            if (line > doc.EndPoint.Line)
            {
                return;
            }
            TextSelection txtSel = DTE.ActiveDocument.Selection as TextSelection;
            
            txtSel.GotoLine(line, false);
            txtSel.SelectLine();
        }

        // Create the pane with OutputPaneName as name
        // Display it when executing the command, if I call createpane then it clears the pane, so better to see it the first time only
        public static void InitVSOutputPane()
        {
            // Without the output window service, MyPane is null and later writes and clears do
            // nothing.
            IVsOutputWindow outWindow = (IVsOutputWindow)Package.GetGlobalService(typeof(SVsOutputWindow));
            if (outWindow == null)
            {
                MyDataBase.MyPane = null;
                return;
            }

            // Create a new pane.
            Guid guidGeneral = new Guid("0F44E2D1-F5FA-4d2d-AB30-22BE8ECD9744");
            // The pane GUID is fixed, so every call addresses the same pane, named after the
            // checker selected at that time. The last argument makes the pane clear when the
            // solution closes.
            outWindow.CreatePane(
                   ref guidGeneral,
                   MyDataBase.selected_checker, //pane name
                   1, // visible
                   1  // clear width
                   );

            // Retrieve the new pane.
            if (ErrorHandler.Failed(outWindow.GetPane(
                ref guidGeneral, out MyDataBase.MyPane)))
            {
                // On a failed lookup MyPane is reset to null, so the write and clear methods
                // become no-ops instead of using a stale pane.
                MyDataBase.MyPane = null;
                return;
            }

            if (MyDataBase.MyPane == null) return;
            // The name is set again here, so a pane created earlier under another checker's name
            // takes the current one.
            MyDataBase.MyPane.SetName(MyDataBase.selected_checker);
            MyDataBase.MyPane.Activate(); // Brings this pane into view
        }

        // Use the the OutputPaneName pane to display a output string
        public static void WriteToVSOutputPane(string s)
        {
            // Text is dropped when no pane was initialised, and a failed write is ignored.
            if (MyDataBase.MyPane == null) return;

            // Display a message.
            if (ErrorHandler.Failed(MyDataBase.MyPane.OutputString(s)))
            {
            }
        }

        public static void ClearVSOutputPane()
        {
            if (MyDataBase.MyPane == null) return;
            // A failed clear is ignored in the same way as a failed write.
            if (ErrorHandler.Failed(MyDataBase.MyPane.Clear()))
            {
            }
        }

        /// <summary>
        /// The first top-level Solution Explorer item is treated as the solution node. An empty
        /// list comes back when Solution Explorer shows nothing or the solution has no file name
        /// yet, as with an unsaved solution.
        /// </summary>
        public static List<string> ExtractCFilesFromProject()
        {
            ToolWindows tw = DTE2.ToolWindows;
            EnvDTE.UIHierarchy uiHier = DTE2.ToolWindows.SolutionExplorer;
            List<string> ListFiles = new List<string>();
            if (uiHier.UIHierarchyItems.Count == 0)
                return ListFiles;
            else
            {
                UIHierarchyItem uhMine = uiHier.UIHierarchyItems.Item(1);
                Solution sln = (Solution)uhMine.Object;
                string sSlnFilename = sln.FullName;
                if (sSlnFilename == "")
                    return ListFiles;
                string sSlnDir = System.IO.Path.GetDirectoryName(sSlnFilename);
                // The recursive walk appends matching files into the list in tree order.
                CollectAllFilesInHierarchyOfType(uhMine, ref ListFiles);
                return ListFiles;
            }

        }

        /// <summary>
        /// Gives the folder that holds the solution file, or an empty string when there is no item
        /// or the solution has no file name.
        /// </summary>
        public static string GetProjectDirectory()
        {
            ToolWindows tw = DTE2.ToolWindows;
            EnvDTE.UIHierarchy uiHier = DTE2.ToolWindows.SolutionExplorer;
            List<string> ListFiles = new List<string>();
            if (uiHier.UIHierarchyItems.Count == 0)
                return "";
            else
            {
                UIHierarchyItem uhMine = uiHier.UIHierarchyItems.Item(1);
                Solution sln = (Solution)uhMine.Object;
                string sSlnFilename = sln.FullName;
                if (sSlnFilename == "")
                    return "";
                string sSlnDir = System.IO.Path.GetDirectoryName(sSlnFilename);
                return sSlnDir;
            }

        }


        /// <summary>
        /// Items with children are only descended into; items without children are checked by
        /// extension. The test is exact, so ".c", ".C", ".cpp" and ".CPP" match while ".Cpp" or
        /// ".h" do not. A match is added by its FullPath property, not by the display name.
        /// </summary>
        public static void CollectAllFilesInHierarchyOfType(EnvDTE.UIHierarchyItem UIH, ref List<string> result)
        {
            if (UIH.UIHierarchyItems.Count > 0)
            {
                foreach (UIHierarchyItem uhItem in UIH.UIHierarchyItems)
                    CollectAllFilesInHierarchyOfType(uhItem, ref result);
            }
            else
            {
                string file_type = System.IO.Path.GetExtension(UIH.Name);
                if (file_type == ".c" || file_type == ".C" || file_type == ".cpp" || file_type == ".CPP")
                {
                    ProjectItem pr = (ProjectItem)UIH.Object;
                    string value = (pr.Properties.Item("FullPath").Value).ToString();
                    result.Add(value);
                }
            }
        }

        /// <summary>
        /// Follows MenuBar, then the CPROVER popup, then the control with the given caption. Enable
        /// differs only in the value written at the end.
        /// </summary>
        public static void DisableCommandInCPROVERMenu(string cmdname)
        {
            Microsoft.VisualStudio.CommandBars.CommandBars cmdBars = (Microsoft.VisualStudio.CommandBars.CommandBars)DTE2.CommandBars;
            CommandBar menuBar = cmdBars["MenuBar"];
            CommandBarControl controlCppCheck = menuBar.Controls["CPROVER"];
            CommandBarPopup popupCppCheck = (CommandBarPopup)controlCppCheck;
            CommandBarControl subControl = popupCppCheck.Controls[cmdname];
            subControl.Enabled = false;
        }

        public static void EnableCommandInCPROVERMenu(string cmdname)
        {
            Microsoft.VisualStudio.CommandBars.CommandBars cmdBars = (Microsoft.VisualStudio.CommandBars.CommandBars)DTE2.CommandBars;
            CommandBar menuBar = cmdBars["MenuBar"];
            CommandBarControl controlCppCheck = menuBar.Controls["CPROVER"];
            CommandBarPopup popupCppCheck = (CommandBarPopup)controlCppCheck;
            CommandBarControl subControl = popupCppCheck.Controls[cmdname];
            subControl.Enabled = true;
        }

        /// <summary>
        /// The command is enabled as soon as one stored trace has at least one statement, and
        /// disabled when every trace is empty or none exists. A sender that is not an
        /// OleMenuCommand is left untouched.
        /// </summary>
        public static void OnBeforeQueryStatus(object sender, EventArgs e)
        {

            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand != null)
            {
                foreach (KeyValuePair<string, List<Statement>> item in MyDataBase.ClaimCodeToTrace)
                {
                    if (item.Value.Count > 0)
                    {
                        menuCommand.Enabled = true;
                        return;
                    }
                }
                menuCommand.Enabled = false;
            }
        }

        /// <summary>
        /// The first control of the Verification toolbar is taken as the status button, and the
        /// command bars and toolbar are kept in MyDataBase. Deactivate repeats these steps with the
        /// inactive image.
        /// </summary>
        public static void ActivateBackGroundVerificationStatus()
        {
            MyDataBase.VerifToolBar = (Microsoft.VisualStudio.CommandBars.CommandBars)DTE2.CommandBars;
            MyDataBase.VerifButton = MyDataBase.VerifToolBar["Verification"];
            CommandBarButton button = null;
            foreach(CommandBarControl cb in MyDataBase.VerifButton.Controls)
            {
                button = (CommandBarButton)cb;
                break;
            }
            IPictureDisp ipic = null;
            Bitmap image = Resources.VerifActive;
            ipic = AxHostConverter.ImageToPictureDisp(image);
            // The picture holds its own copy of the bitmap, so this one is released.
            image.Dispose();
            // The StdPicture cast is needed because the button's Picture property takes that type.
            button.Picture = ((StdPicture)ipic);
        }


        public static void DeactivateBackGroundVerificationStatus()
        {
            MyDataBase.VerifToolBar = (Microsoft.VisualStudio.CommandBars.CommandBars)DTE2.CommandBars;
            MyDataBase.VerifButton = MyDataBase.VerifToolBar["Verification"];
            CommandBarButton button = null;
            foreach (CommandBarControl cb in MyDataBase.VerifButton.Controls)
            {
                button = (CommandBarButton)cb;
                break;
            }
            IPictureDisp ipic = null;
            Bitmap image = Resources.VerifInactive;
            ipic = AxHostConverter.ImageToPictureDisp(image);
            image.Dispose();
            button.Picture = ((StdPicture)ipic);
        }

        /// <summary>
        /// Turns the zero-based task line back into a one-based line and opens the task's own file,
        /// unlike SelectLineForTask, which stays in the active document.
        /// </summary>
        public static void GotToLineCorrespondingToErrorTask(Object sender, EventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            ErrorTask et = sender as ErrorTask;
            int line_num = et.Line + 1;
            string file = et.Document;

            SelectLine(line_num, file);
        }

        // Function that can be usefull to avoid overwritening files (but I don't use it)
        public static bool IsCurrentDocumentOrSolutionSaved()
        {
            // The solution's Saved flag wins whenever a Solution object exists. The active
            // document is checked only when there is none, and the answer is false when neither is
            // present.
            bool answer = false;
            if (DTE2.Solution != null)
            {
                return DTE2.Solution.Saved;
            }
            else
            {
                if (DTE2.ActiveDocument != null)
                {
                    return DTE2.ActiveDocument.Saved;
                }
            }
            return answer;
        }
    }
}
