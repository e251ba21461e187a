/*
 * Turns the plugin's menu and error-list actions into runs of the selected checker, and routes the
 * results into Visual Studio windows and the shared MyDataBase state. Each listing and
 * verification entry point picks a file and function, builds options that include --xml-ui, and
 * starts a VerificationTask. It stops quietly if the run is aborted, or shows a message box on a
 * launch error or on error statements parsed from the XML. Listing methods record
 * listed_claims_file and listed_claims_function, and single-claim checks later look up a claim
 * number by claim code (statement + line + file) and run against that recorded pair. Results are 1
 * for proved, -1 for violated and 0 otherwise; proved and violated claim results are cached per
 * claim code, while function runs keep their trace under the fixed key CPROVER_RESERVED_CLAIM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows;
using Microsoft.VisualStudio.Shell;
using System.Windows.Controls;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System.IO;
using System.ComponentModel.Design;
using EnvDTE80;
using Microsoft.VisualStudio.Text.Tagging;
using System.ComponentModel.Composition;

namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// takes the main offered functionalities and suits these calls to the programm structure
    /// </summary>
    public static class VerificationSession
    {
        /// <summary>
        /// Set by each listing and function-verification method before the checker starts, so it
        /// changes even when that run is then aborted or fails.
        /// </summary>
        public static string last_verified_function = null;
        /// <summary>
        /// File and function of the last claim listing. The claim numbers belong to that listing,
        /// so single claims are checked against these, whatever was verified since.
        /// </summary>
        public static string listed_claims_file = "";
        /// <summary>
        /// Updated together with listed_claims_file, and only after a listing run has passed the
        /// abort, launch-error and XML-error checks.
        /// </summary>
        public static string listed_claims_function = null;

        /// <summary>
        /// Lists claims for the identifier selected in the editor rather than
        /// MyDataBase.function_name. The parsed claims go only to the claim display, and
        /// MyDataBase.ListClaims is left as it was.
        /// </summary>
        public static void GenerateClaimsForThisFunction()
        {
            InitializeClaimList();
            string file = InterfaceToVS.GetActiveDocumentName();
            string function = InterfaceToVS.GetSelectedId();
            last_verified_function = function;
            VerificationTask task = new VerificationTask();
            // --show-claims makes the checker list claims rather than check them, and --xml-ui
            // makes it answer in XML, which the MyUtil parsers below read; the user's options from
            // GetOptions follow.
            string advanceOption = "--xml-ui --show-claims " + InterfaceToVS.GetOptions();
            task.LaunchTool(MyDataBase.selected_checker, file, function, advanceOption);
            // process_aborted is a static flag read from the class rather than from this task, so
            // an aborted run ends here with no message and no claim display.
            if (VerificationTask.process_aborted == true) return;
            // A non-empty err_message from the launch stops the method before any XML is parsed;
            // the box offers OK and Cancel, but the choice is not read.
            if (task.err_message != "")
            {
                System.Windows.Forms.MessageBox.Show(task.err_message, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            string tool_xml_output = task.tool_output;
            // Tool errors come back inside the XML output; they are pushed to the Visual Studio
            // error list and, if they render to any text, shown in a box, and the listing is
            // abandoned.
            List<Statement> list_error_message = MyUtil.ObainErrorMessageFromXml(tool_xml_output);
            InterfaceToVS.DisplayListErrInErrList(list_error_message);
            string list_err_string = MyUtil.ListErrMsgToString(list_error_message);
            if (list_err_string != "")
            {
                System.Windows.Forms.MessageBox.Show(list_err_string, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            // Recorded only after a clean run, so a failed listing keeps the previous listing's
            // file and function for later single-claim checks.
            listed_claims_file = MyDataBase.last_verified_file;
            listed_claims_function = function;
            List<Claim> list_claim = MyUtil.ObtainClaimsFromXml(tool_xml_output);
            InterfaceToVS.DisplayListClaimsInClaimDisplay(list_claim);
        }

        /// <summary>
        /// Runs each tool in MyDataBase.HandledCheckers with an empty file and function and the
        /// --version option, and keeps only outputs that pass MyUtil.isDouble. A tool that fails or
        /// prints anything else is left out, so the result can be empty; neither the abort flag nor
        /// err_message is read here.
        /// </summary>
        public static Dictionary<string, string> GetToolsVersion()
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            foreach (string tool in MyDataBase.HandledCheckers)
            {
                VerificationTask task = new VerificationTask();
                task.LaunchTool(tool, "", "", " --version");
                string tool_output = task.tool_output;
                if (MyUtil.isDouble(tool_output))
                {
                    // Indexer assignment, so a tool named twice in HandledCheckers keeps its last
                    // version instead of throwing.
                    ret[tool] = tool_output;
                }
            }
            return ret;
        }
        /// <summary>
        /// Example: entries a → 1.2 and b → 3.4 give "  a V1.2  b V3.4", with two spaces before
        /// each pair; an empty dictionary gives "".
        /// </summary>
        public static string GetToolsVersionAsString()
        {
            Dictionary<string, string> resultDict = GetToolsVersion();
            string str = "";
            foreach (var resPair in resultDict)
            {
                str += "  " + resPair.Key + " V" + resPair.Value;
            }
            return str;
        }

        /// <summary>
        /// Lists claims for MyDataBase.function_name and stores them in MyDataBase.ListClaims,
        /// which VerifyAllClaims iterates; showindow only decides whether the claim display is also
        /// filled.
        /// </summary>
        public static void GenerateClaimsForFunction(bool showindow)
        {
            // for the instant function clear the list before adding new results
            MyDataBase.ListClaims.Clear();
            // Dropping all cached results makes later claim checks rerun the checker instead of
            // returning an old 1 or -1. Both clears come before the run, so an aborted or failed
            // listing leaves ListClaims empty.
            MyDataBase.ClaimCodeToVerifResult.Clear();
            string file = InterfaceToVS.GetActiveDocumentName();
            string function = MyDataBase.function_name;
            last_verified_function = function;
            VerificationTask task = new VerificationTask();
            string advanceOption = "--xml-ui --show-claims " + InterfaceToVS.GetOptions();
            task.LaunchTool(MyDataBase.selected_checker, file, function, advanceOption);
            if (VerificationTask.process_aborted == true) return;
            if (task.err_message != "")
            {
                System.Windows.Forms.MessageBox.Show(task.err_message, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            string tool_output = task.tool_output;
            string tool_err = task.err_message;
            List<Statement> list_error_message = MyUtil.ObainErrorMessageFromXml(tool_output);
            InterfaceToVS.DisplayListErrInErrList(list_error_message);
            string list_err_string = MyUtil.ListErrMsgToString(list_error_message);
            if (list_err_string != "")
            {
                System.Windows.Forms.MessageBox.Show(list_err_string, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            listed_claims_file = MyDataBase.last_verified_file;
            listed_claims_function = function;
            List<Claim> list_claim = MyUtil.ObtainClaimsFromXml(tool_output);
            // Replaces the list object rather than filling the cleared one, so code still holding
            // the old reference sees an empty list.
            MyDataBase.ListClaims = list_claim;
            if (showindow==true){
                InterfaceToVS.DisplayListClaimsInClaimDisplay(list_claim);
            }
            return;
        }
        /// <summary>
        /// Like GenerateClaimsForFunction(false), but ListClaims and ClaimCodeToVerifResult are not
        /// cleared first, so cached results from earlier runs stay in effect for matching claim
        /// codes.
        /// </summary>
        public static void GenerateClaimsForFunctionSilent()
        {
            // for the instant function clear the list before adding new results
            InitializeClaimList();
            InitializeClaimList();
            string file = InterfaceToVS.GetActiveDocumentName();
            string function = MyDataBase.function_name;
            last_verified_function = function;
            VerificationTask task = new VerificationTask();
            string advanceOption = "--xml-ui --show-claims " + InterfaceToVS.GetOptions();
            task.LaunchTool(MyDataBase.selected_checker, file, function, advanceOption);
            if (VerificationTask.process_aborted == true) return;
            if (task.err_message != "")
            {
                System.Windows.Forms.MessageBox.Show(task.err_message, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            string tool_output = task.tool_output;
            string tool_err = task.err_message;
            List<Statement> list_error_message = MyUtil.ObainErrorMessageFromXml(tool_output);
            InterfaceToVS.DisplayListErrInErrList(list_error_message);
            string list_err_string = MyUtil.ListErrMsgToString(list_error_message);
            if (list_err_string != "")
            {
                System.Windows.Forms.MessageBox.Show(list_err_string, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            listed_claims_file = MyDataBase.last_verified_file;
            listed_claims_function = function;
            List<Claim> list_claim = MyUtil.ObtainClaimsFromXml(tool_output);
            MyDataBase.ListClaims = list_claim;
            return;
        }

        /// <summary>
        /// Checks the whole function selected in the editor without a claim number, then either
        /// reports it safe or shows the counterexample trace.
        /// </summary>
        public static void VerifyThisFunction()
        {
            string file = InterfaceToVS.GetActiveDocumentName();
            string function = InterfaceToVS.GetSelectedId();   // for the verification of the whole file: make the function_name empty ""
            last_verified_function = function;
            VerificationTask task = new VerificationTask();
            string xml_handle = "--xml-ui ";
            string advanceOption = xml_handle + InterfaceToVS.GetOptions();
            task.LaunchTool(MyDataBase.selected_checker, file, function, " --xml-ui " + advanceOption);
            if (VerificationTask.process_aborted == true) return;
            if (task.err_message != "")
            {
                System.Windows.Forms.MessageBox.Show(task.err_message, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            string tool_xml_output = task.tool_output;
            string tool_xml_err = task.err_message;
            List<Statement> list_error_message = MyUtil.ObainErrorMessageFromXml(tool_xml_output);
            InterfaceToVS.DisplayListErrInErrList(list_error_message);
            string list_err_string = MyUtil.ListErrMsgToString(list_error_message);
            if (list_err_string != "")
            {
                System.Windows.Forms.MessageBox.Show(list_err_string, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            // Only 1 counts as safe here; any other value, 0 included, goes on to trace building.
            int result = task.GetVerificationResult(tool_xml_output);
            if (result == 1)
            {
                System.Windows.Forms.MessageBox.Show("function " + function + " is safe", "Verification result", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            // The trace is stored under the fixed key CPROVER_RESERVED_CLAIM, so each function
            // verification overwrites the previous function trace; the hierarchical trace is a map
            // keyed by Tuple<string,int,int>.
            MyDataBase.ClaimCodeToFunctionToTrace["CPROVER_RESERVED_CLAIM"] = MyUtil.GenerateHierarchicalTraceFromXml(tool_xml_output);
            // The top-level trace is looked up by root_function_name with both integers 0, and the
            // list found there becomes the flat trace that the viewer is asked to show.
            Tuple<string, int, int> tuple = new Tuple<string,int,int>(MyDataBase.root_function_name, 0, 0);
            List<Statement> stm_lst = MyDataBase.ClaimCodeToFunctionToTrace["CPROVER_RESERVED_CLAIM"][tuple];
            MyDataBase.ClaimCodeToTrace["CPROVER_RESERVED_CLAIM"] = stm_lst;
            InterfaceToVS.DisplayOneClaimErrorTraceInOneTraceViewer("CPROVER_RESERVED_CLAIM");
            // For the hw_cbmc_name checker, the waveform in MyDataBase.vcd_file is shown in the
            // wave viewer and, when UseGTKWave is set, also passed to InterfaceToGTKWave.
            if (MyDataBase.selected_checker == MyDataBase.hw_cbmc_name)
            {
                InterfaceToVS.DisplayWaveViewer(MyDataBase.vcd_file);
                if (MyDataBase.UseGTKWave) InterfaceToGTKWave.DisplayDumFileInGTKWave(MyDataBase.vcd_file);
            }
            return;
        }
        /// <summary>
        /// Same flow as VerifyThisFunction, but the function comes from MyDataBase.function_name
        /// rather than the editor selection.
        /// </summary>
        public static void VerifyFunction()
        {
            string file = InterfaceToVS.GetActiveDocumentName();
            string function = MyDataBase.function_name;   // for the verification of the whole file: make the function_name empty ""
            last_verified_function = function;
            VerificationTask task = new VerificationTask();
            string xml_handle = "--xml-ui ";
            string advanceOption = xml_handle + InterfaceToVS.GetOptions();
            task.LaunchTool(MyDataBase.selected_checker, file, function, advanceOption);
            if (VerificationTask.process_aborted == true) return;
            if (task.err_message != "")
            {
                System.Windows.Forms.MessageBox.Show(task.err_message, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            string tool_xml_output = task.tool_output;
            string tool_xml_err = task.err_message;
            List<Statement> list_error_message = MyUtil.ObainErrorMessageFromXml(tool_xml_output);
            InterfaceToVS.DisplayListErrInErrList(list_error_message);
            string list_err_string = MyUtil.ListErrMsgToString(list_error_message);
            if (list_err_string != "")
            {
                System.Windows.Forms.MessageBox.Show(list_err_string, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            int result = task.GetVerificationResult(tool_xml_output);
            if (result == 1)
            {
                System.Windows.Forms.MessageBox.Show("function " + function + " is safe", "Verification result", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            if (MyDataBase.selected_checker == MyDataBase.hw_cbmc_name)
            {
                MyDataBase.ClaimCodeToFunctionToTrace["CPROVER_RESERVED_CLAIM"] = MyUtil.GenerateHierarchicalTraceFromXml(tool_xml_output);
            }
            else
            {
                MyDataBase.ClaimCodeToFunctionToTrace["CPROVER_RESERVED_CLAIM"] = MyUtil.GenerateHierarchicalTraceFromXml(tool_xml_output);
            }
            Tuple<string, int, int> tuple = new Tuple<string,int,int>(MyDataBase.root_function_name, 0, 0);
            List<Statement> stm_lst = MyDataBase.ClaimCodeToFunctionToTrace["CPROVER_RESERVED_CLAIM"][tuple];
            MyDataBase.ClaimCodeToTrace["CPROVER_RESERVED_CLAIM"] = stm_lst;
            InterfaceToVS.DisplayOneClaimErrorTraceInOneTraceViewer("CPROVER_RESERVED_CLAIM");
            if (MyDataBase.selected_checker == MyDataBase.hw_cbmc_name)
            {
                InterfaceToVS.DisplayWaveViewer(MyDataBase.vcd_file);
                if (MyDataBase.UseGTKWave) InterfaceToGTKWave.DisplayDumFileInGTKWave(MyDataBase.vcd_file);
            }
            return;
        }

        /// <summary>
        /// Relists claims silently into ListClaims (clearing the cached results), resets the
        /// underline data, then checks each listed claim in order. If the listing fails, ListClaims
        /// is empty and the loop does nothing.
        /// </summary>
        public static void VerifyAllClaims()
        {
            GenerateClaimsForFunction(false);
            // Cleared after relisting and rebuilt only from -1 results, so proved or undecided
            // claims end up with no entries here.
            MyDataBase.LinesToUnderline.Clear();
            MyDataBase.FileNameToClaims.Clear();
            // KeepVerifyingClaims is read before each claim, so setting it to false elsewhere
            // stops the loop once the current claim has finished.
            MyDataBase.KeepVerifyingClaims = true;
            foreach (Claim claim in MyDataBase.ListClaims)
            {
                if (MyDataBase.KeepVerifyingClaims == false) break;
                VerifyThisClaimSilentAndAddLineToUnderline(claim);
            }
            return;
        }
        /// <summary>
        /// The argument is cast directly, so a non-Claim object throws InvalidCastException and a
        /// null one fails at the first member access.
        /// </summary>
        public static void VerifyThisClaimSilentAndAddLineToUnderline(object myclaim)
        {
            Claim claim = (Claim) myclaim;
            string claim_code = claim.Statement + claim.Line + claim.File;
            // Status -2 marks the claim as running before the checker starts; a run that returns
            // 0 (undecided, aborted or failed) sets it back to not yet validated.
            InterfaceToVS.SetClaimStatusInListClaims(claim, -2);
            // A cached result is returned without a checker run, so a claim already decided since
            // the last cache clear keeps its status.
            int result = VerificationSession.VerifyThisClaimSilent(claim_code);
            if (result == -1)
            {
                // The first failing claim of a file creates that file's set; a HashSet keeps a
                // claim added twice only once, under Claim's equality.
                if (!MyDataBase.FileNameToClaims.ContainsKey(claim.File))
                {
                    MyDataBase.FileNameToClaims[claim.File] = new HashSet<Claim>();
                    MyDataBase.FileNameToClaims[claim.File].Add(claim);
                }
                else
                {
                    MyDataBase.FileNameToClaims[claim.File].Add(claim);
                }
                // Only the line number is added here; which file it belongs to is kept separately
                // in FileNameToClaims.
                MyDataBase.LinesToUnderline.Add(claim.Line);
                InterfaceToVS.SetClaimStatusInListClaims(claim, -1);
            }
            else if (result == 1)
            {
                InterfaceToVS.SetClaimStatusInListClaims(claim, 1);
            }
            else
            {
                InterfaceToVS.SetClaimStatusInListClaims(claim, 0);
            }
        }

        /// <summary>
        /// Checks one claim and returns 1 (proved), -1 (violated) or 0 (aborted, launch or XML
        /// error, or undecided). A decided result is cached, so a repeat call returns it without a
        /// run and, for a cached -1, shows the stored trace again.
        /// </summary>
        public static int VerifyThisClaim(string claim_code)
        {
            if (MyDataBase.ClaimCodeToVerifResult.ContainsKey(claim_code) == true)
            {
                if (MyDataBase.ClaimCodeToVerifResult[claim_code] == -1)
                {
                    InterfaceToVS.DisplayOneClaimErrorTraceInOneTraceViewer(claim_code);
                }
                return MyDataBase.ClaimCodeToVerifResult[claim_code];
            }
            // The claim number comes from ClaimCodeToClaimId, so the claim code must match one
            // recorded for the listing.
            string claim_num = MyDataBase.ClaimCodeToClaimId[claim_code];
            InitializeResultWindow();
            VerificationTask task = new VerificationTask();
            // Example: claim number "3" gives " --claim 3 --xml-ui " followed by the user options.
            string opt = " --claim " + claim_num + " --xml-ui " + InterfaceToVS.GetOptions();
            // Single claims are checked against the file and function of the last listing, not the
            // active document or a later Verify Function, so the claim numbers stay valid.
            task.LaunchTool(MyDataBase.selected_checker, listed_claims_file, listed_claims_function, opt, claim_code);
            // Each early exit returns 0 without caching, so a later call reruns the checker for
            // this claim.
            if (VerificationTask.process_aborted == true) return 0;
            if (task.err_message != "")
            {
                System.Windows.Forms.MessageBox.Show(task.err_message, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return 0;
            }
            string tool_output = task.tool_output;
            string tool_err = task.err_message;
            List<Statement> list_error_message = MyUtil.ObainErrorMessageFromXml(tool_output);
            InterfaceToVS.DisplayListErrInErrList(list_error_message);
            string list_err_string = MyUtil.ListErrMsgToString(list_error_message);
            if (list_err_string != "")
            {
                System.Windows.Forms.MessageBox.Show(list_err_string, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return 0;
            }
            int result = task.GetVerificationResult(tool_output);
            // For a decided result, any old trace list for this claim is emptied in place, so
            // holders of that list see it empty, and BoundTraceViewerToSource is called before the
            // result is cached.
            if (result == 1)
            {
                if (MyDataBase.ClaimCodeToTrace.ContainsKey(claim_code) == true)
                {
                    MyDataBase.ClaimCodeToTrace[claim_code].Clear();
                }
                InterfaceToVS.BoundTraceViewerToSource(claim_code);
                MyDataBase.ClaimCodeToVerifResult[claim_code] = 1;
                return 1;
            }
            else if (result == 0)
            {
                return 0;
            }
            else if (result == -1)
            {
                if (MyDataBase.ClaimCodeToTrace.ContainsKey(claim_code) == true)
                {
                    MyDataBase.ClaimCodeToTrace[claim_code].Clear();
                }
                InterfaceToVS.BoundTraceViewerToSource(claim_code);
                MyDataBase.ClaimCodeToVerifResult[claim_code] = -1;
            }
            // Reached for -1 and any value other than 1 or 0. The new hierarchical trace replaces
            // the claim's old map, and its top-level list becomes the claim's flat trace before it
            // is displayed.
            MyDataBase.ClaimCodeToFunctionToTrace[claim_code] = MyUtil.GenerateHierarchicalTraceFromXml(tool_output);
            Tuple<string, int, int> tuple = new Tuple<string, int, int>(MyDataBase.root_function_name, 0, 0);
            List<Statement> stm_lst = MyDataBase.ClaimCodeToFunctionToTrace[claim_code][tuple];
            MyDataBase.ClaimCodeToTrace[claim_code] = stm_lst;
            InterfaceToVS.DisplayOneClaimErrorTraceInOneTraceViewer(claim_code);

            // As in VerifyThisFunction, the hw_cbmc_name checker also gets its waveform file
            // displayed.
            if (MyDataBase.selected_checker == MyDataBase.hw_cbmc_name)
            {
                InterfaceToVS.DisplayWaveViewer(MyDataBase.vcd_file);
                if (MyDataBase.UseGTKWave) InterfaceToGTKWave.DisplayDumFileInGTKWave(MyDataBase.vcd_file);
            }
            return -1;
        }
        /// <summary>
        /// Same as VerifyThisClaim but it never opens the trace viewer or waveform display, so a
        /// whole batch of claims can run without a window per failing claim.
        /// </summary>
        public static int VerifyThisClaimSilent(string claim_code)
        {
            // A cached -1 is returned without reopening the trace, unlike VerifyThisClaim.
            if (MyDataBase.ClaimCodeToVerifResult.ContainsKey(claim_code) == true)
            {
                return MyDataBase.ClaimCodeToVerifResult[claim_code];
            }
            string claim_num = MyDataBase.ClaimCodeToClaimId[claim_code];
            InitializeResultWindow();
            VerificationTask task = new VerificationTask();
            string opt = " --claim " + claim_num + " --xml-ui " + InterfaceToVS.GetOptions();
            task.LaunchTool(MyDataBase.selected_checker, listed_claims_file, listed_claims_function, opt, claim_code);
            if (VerificationTask.process_aborted == true) return 0;
            if (task.err_message != "")
            {
                System.Windows.Forms.MessageBox.Show(task.err_message, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return 0;
            }
            string tool_output = task.tool_output;
            string tool_err = task.err_message;
            List<Statement> list_error_message = MyUtil.ObainErrorMessageFromXml(tool_output);
            InterfaceToVS.DisplayListErrInErrList(list_error_message);
            string list_err_string = MyUtil.ListErrMsgToString(list_error_message);
            if (list_err_string != "")
            {
                System.Windows.Forms.MessageBox.Show(list_err_string, MyDataBase.error_message_header, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return 0;
            }
            int result = task.GetVerificationResult(tool_output);
            if (result == 1)
            {
                if (MyDataBase.ClaimCodeToTrace.ContainsKey(claim_code) == true)
                {
                    MyDataBase.ClaimCodeToTrace[claim_code].Clear();
                }
                InterfaceToVS.BoundTraceViewerToSource(claim_code);
                MyDataBase.ClaimCodeToVerifResult[claim_code] = 1;
                return 1;
            }
            else if (result == 0)
            {
                // An undecided result is neither stored nor given a trace, as in VerifyThisClaim.
                return 0;
            }
            else if (result == -1)
            {
                if (MyDataBase.ClaimCodeToTrace.ContainsKey(claim_code) == true)
                {
                    MyDataBase.ClaimCodeToTrace[claim_code].Clear();
                }
                InterfaceToVS.BoundTraceViewerToSource(claim_code);
                MyDataBase.ClaimCodeToVerifResult[claim_code] = -1;
            }
            // The trace is still built and stored for a violated claim, so ClaimCodeToTrace holds
            // it when VerifyThisClaim later hits the cached -1 and calls the trace display.
            MyDataBase.ClaimCodeToFunctionToTrace[claim_code] = MyUtil.GenerateHierarchicalTraceFromXml(tool_output);
            Tuple<string, int, int> tuple = new Tuple<string, int, int>(MyDataBase.root_function_name, 0, 0);
            List<Statement> stm_lst = new List<Statement>();
            stm_lst = MyDataBase.ClaimCodeToFunctionToTrace[claim_code][tuple];
            MyDataBase.ClaimCodeToTrace[claim_code] = stm_lst;
            return -1;
        }
        public static void InitializeClaimList()
        {
        }
        public static void InitializeResultWindow()
        {
        }
        /// <summary>
        /// it is the method to be called when the corresoponding claim is clicked in the task window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void CheckTaskClaim(object sender, EventArgs e)
        {
            if(sender == null)
            {
                return;
            }
            ErrorTask task = sender as ErrorTask;
            int lineNum = task.Line+1;
            string claim_code = task.Text + lineNum + task.Document;
            int result = VerificationSession.VerifyThisClaim(claim_code);
            // A result of 0 leaves the task as it was, and since 0 is never cached, clicking it
            // again reruns the checker.
            if(result == 1)
            {
                // the claim proves successful and remove it from the viewer
                MyDataBase.myerrorListProvider.Tasks.Remove(task);
            }else if(result == -1)
            {
                // the claim still prove to violate and update it in the viewer
                MyDataBase.myerrorListProvider.Tasks.Remove(task);// we need to remove old one and add new one since vs will not refresh text o the task otherwise we can disable the toolstate for the next version of visualstudio
                task.ErrorCategory = TaskErrorCategory.Error;
                MyDataBase.myerrorListProvider.Tasks.Add(task);
            }
        }
    }
}
