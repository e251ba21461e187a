using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using Microsoft.VisualStudio.CommandBars; 
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using EnvDTE80;
using Process = System.Diagnostics.Process;

namespace ZalnoRia.CPROVER_Plugin {

    /// <summary>
    /// Shared state for the whole plugin, kept in static fields so every window, command and
    /// process handler reads and writes the same tables.
    /// </summary>
    public static class MyDataBase {

        public const string CPROVER_RESERVED_CLAIM_CODE = "CPROVER_RESERVED_CLAIM";
        public const string CPROVERName = "CPROVER";

        public static IVsOutputWindowPane MyPane = null;

        public static Dictionary<string, string> ClaimCodeToClaimId = new Dictionary<string, string>();
        public static Dictionary<string, Claim> ClaimCodeToClaim = new Dictionary<string, Claim>();


        // user clicks on callsite, we create highlighting on call --> return
        public static Dictionary<Tuple<string, int, int>, Tuple<string, int, int>> CallToReturn = new Dictionary<Tuple<string, int, int>,Tuple<string,int,int>>();

        public static Process ToolProcess = null;
        public static Dictionary<string, Process> ClaimToToolProcess = new Dictionary<string, Process>();

        public static List<Statement> current_trace = new List<Statement>();
        public static List<Claim> ListClaims = new List<Claim>();
        public static VariableHistory VarHistory = null;
        public static Form1 VerificationIndicator = new Form1();


        //provide option in option widget, type\language --> executable
        public static List<string> HandledCheckers = new List<string>();

        // This dictionary stores for each claims C, the output in the format IOVectors obtain from the output of C & Co
        // Usage: whenever a claim is underlined, its IOVector is found using this table
        public static Dictionary<string, List<Statement>> ClaimCodeToTrace = new Dictionary<string,List<Statement>>();
        // same table as above but based on functions
        public static Dictionary<string, Dictionary<Tuple<string,int,int>, List<Statement>>> ClaimCodeToFunctionToTrace = new Dictionary<string, Dictionary<Tuple<string, int, int>, List<Statement>>>();
        // results of verification --> yellow/green/red
        public static Dictionary<string, int> ClaimCodeToVerifResult = new Dictionary<string, int>();


        // this is a little GUI panel that shows a green/red/yellow for debugging status
        public static CommandBars VerifToolBar;
        public static CommandBar VerifButton;
        public static MenuCommand MCmd;

        // a number for each claim id, used for coloring the status indicator (verification)
        private static Dictionary<string, int> ClaimIdToUniqueNumber = new Dictionary<string, int>();
        private static int ClaimCounter = 0;
        /// <summary>
        /// Numbers claim ids in first-seen order, and a repeated id gets its old number back.
        /// Example: ids a, b, a give 0, 1, 0.
        /// </summary>
        public static int GetUniqueNumForClaimId(string claim_id)
        {
            if (ClaimIdToUniqueNumber.ContainsKey(claim_id))
            {
                return ClaimIdToUniqueNumber[claim_id];
            }
            else
            {
                ClaimIdToUniqueNumber[claim_id] = ClaimCounter;
                ClaimCounter++;
                return ClaimIdToUniqueNumber[claim_id];
            }
        }
        /// <summary>
        /// The counter and the map must be cleared together. Resetting only the counter would give
        /// new ids numbers that old ids still hold.
        /// </summary>
        public static void ResetUniqueNumForClaimId() {
            ClaimCounter = 0;
            ClaimIdToUniqueNumber.Clear();
        }

        public static DocumentEvents applicationDocumentEvents;

        public static SortedSet<int> LinesToUnderline = new SortedSet<int>();

        public static Dictionary<string, HashSet<Claim>> FileNameToClaims = new Dictionary<string, HashSet<Claim>>();

        public static bool VerificationActive = false;
        public static bool KeepVerifyingClaims = true;

        public static object MyLock = new object();

        //the value of the tools argument in the option widget
        public static string root_function_name = "CP_VS_PLUGING_ROOT_FUNCTION";

        // the ID of the tools
        public static string cbmc_name = "CBMC";
        public static string cbmc_exec = "cbmc.exe";
        public static string hw_cbmc_name = "HW-CBMC";
        public static string hw_cbmc_exec = "hw-cbmc.exe";
        public static string satabs_name = "SATABS";
        public static string satabs_exec = "satabs.exe";
        //the name of the selected tool
        public static string selected_checker = cbmc_name;//value of the selected tab in the option widget
        public static string selected_checker_exec = hw_cbmc_exec;
        public static string smv = "cadence-smv";
        public static string nusmv = "nusmv";
        public static string boppo = "boppo";
        public static string boom = "boom";
        public static string selected_model_chcker = boom;
        public static string error_message_header = "CPROVER ERROR MESSAGE";

        //the options
        public static string function_name = "main"; //value of the function_name textbox in the option widget 
        public static string depth = "";
        public static string unwind = "";
        public static bool slice_formula = false;  //value of the slice_formula checkbox
        public static bool no_unwind_assert = false;
        public static bool no_id_simpl = false;
        public static bool check_bounds = true;  //value of the check_bounds checkbox
        public static bool check_division_by_zero = true;
        public static bool check_pointers = true;
        public static bool check_sign_overflows = true;
        public static bool check_unsign_overflows = true;
        public static bool check_NaN = true;
        public static bool No_assertions = false;
        public static bool No_assumptions = false;
        public static string bound = ""; //value of the bounds textbox in the option widget
        public static string module = "";

        public static bool UseGTKWave = false;
        public static string ToolsArguments = "";

        //the option widget
        public static OptionWindow opt_window = null;
        public static OptionWindow old_opt_window = null;


        /// <summary>
        /// These literals must match cbmc_name, hw_cbmc_name and satabs_name and the entries added
        /// in the static constructor. An unknown name asserts in debug builds and returns an empty
        /// string in release builds.
        /// </summary>
        public static string GetExecFromName(string name) {
            if (name == "CBMC") return cbmc_exec;
            if (name == "HW-CBMC") return hw_cbmc_exec;
            if (name == "SATABS") return satabs_exec;
            Debug.Assert(false);
            return "";
        }

        /// <summary>
        /// An empty path stays empty, so an unset path adds nothing to a command line instead of an
        /// empty quoted pair. Example: C:\a b\x.c becomes "C:\a b\x.c".
        /// </summary>
        public static string AddQuotes(string path) {
            if (path == "") return "";
            return "\"" + path + "\"";
        }

        // if the user changes the options or finishes a debug session, he wants to re-run
        // the verification, and all claims are now yellow
        public static void InvalidateClaims() {
            // Iterates over a copy of the keys, because removing entries while enumerating Keys
            // directly would throw InvalidOperationException.
            foreach (var claimCode in new List<string>(ClaimCodeToVerifResult.Keys))
            {
                ClaimCodeToVerifResult.Remove(claimCode);
                // A claim code can have a result but no Claim entry, and such codes are only
                // dropped from the result table.
                if (ClaimCodeToClaim.ContainsKey(claimCode))
                {
                    Claim c = ClaimCodeToClaim[claimCode];
                    InterfaceToVS.SetClaimStatusInListClaims(c, 0);
                }
            }
        }
        public static void ResetClaimList() {
            ClaimCodeToFunctionToTrace.Clear();
            ClaimCodeToTrace.Clear();
            ClaimCodeToVerifResult.Clear();
            // Repeats ResetUniqueNumForClaimId inline, so claim numbering restarts from 0 with
            // each new claim list.
            ClaimCounter = 0;
            ClaimIdToUniqueNumber.Clear();
            ClaimToToolProcess.Clear();
            ClaimCodeToClaim.Clear();
            ClaimCodeToClaimId.Clear();
            // The reserved code is re-added after the clear with a null value. ContainsKey then
            // succeeds for it, so callers must null-check the Claim they get back.
            ClaimCodeToClaim[CPROVER_RESERVED_CLAIM_CODE] = null;
        }

        /// <summary>
        /// Static initializers run on first access to MyDataBase, so this captures whatever
        /// THIS_Package holds at that moment.
        /// </summary>
        public static ErrorListProvider myerrorListProvider = new ErrorListProvider(CPROVER_Plugin_Package.THIS_Package);

        public static string last_verified_file = "";

        public static List<string> project_files = new List<string>();
        public static Dictionary<string, Statement> main_function_to_info = new Dictionary<string, Statement>();

        // to output .vcd files
        public static string vcd_file = System.IO.Path.GetTempFileName();
        public static string tcl_script = "";

        public static string CprovCmdLine = "";
        public static bool UseArgumentCprover = false;

        /// <summary>
        /// Runs after all field initializers. The names added here are the same ones
        /// GetExecFromName accepts.
        /// </summary>
        static MyDataBase() {
            HandledCheckers.Add("CBMC");
            HandledCheckers.Add("SATABS");
            HandledCheckers.Add("HW-CBMC");
        }
    }
}
