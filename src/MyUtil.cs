namespace ZalnoRia.CPROVER_Plugin
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using System.Text;
    using System.Drawing;

    using EnvDTE;

    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;

    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    using System.Linq;

    using stdole;
    

    // this class is to group the functions used by more than one module
    public class MyUtil
    {
        #region Get VS-info (#7, 9, 14)

        public static string GetVSVersion()
        {
            string vs_ver = ((EnvDTE._DTE)InterfaceToVS.DTE).Version;
            return vs_ver;
        }


        // get VS installed directory
        public static string GetVSInstallDir()
        {
            string vs_ver = GetVSVersion();
            // The key path is built from the DTE version string, so the registry entry of the
            // running IDE is read.
            string subKeyName = string.Format("SOFTWARE\\Microsoft\\VisualStudio\\{0}\\Setup\\VS", vs_ver);
            Microsoft.Win32.RegistryKey rkVS
                = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyName);
            // Visual Studio 2017 and later have no such key: the install folder is then two
            // folders above devenv.exe (...\Common7\IDE\devenv.exe), ending in a backslash.
            if (rkVS == null)
                return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(InterfaceToVS.DTE.FullName), "..\\..\\"));
            string install_dir = rkVS.GetValue("ProductDir").ToString();
            rkVS.Close();
            return install_dir;
        }


        // get platform processor version
        public static string GetExecPlatform()
        {
            Microsoft.Win32.RegistryKey rkHardware;
            rkHardware = Microsoft.Win32.Registry.LocalMachine;
            string strToCPU = "HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0";
            // Only processor 0 is read.
            rkHardware = rkHardware.OpenSubKey(strToCPU);
            object CPUClockSpeed = rkHardware.GetValue("~MHz");                 // 'DWORD'类型的值
            object CPUVendor = rkHardware.GetValue("ProcessorNameString");      // String类型的值
            Console.WriteLine("You have a {0} running at {1} MHz.", CPUVendor, CPUClockSpeed);
            // Returns null when the value is missing, and the cast throws InvalidCastException if
            // the value is not a string.
            return (string)CPUVendor;
        }

        // extend PATH, LIB and INCLUDE with the compiler paths of the installed VS
        public static void SetCILEnv()
        {
            System.Diagnostics.Process Proc = new System.Diagnostics.Process();
            Proc.StartInfo.CreateNoWindow = true;
            Proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            Proc.StartInfo.UseShellExecute = false;
            Proc.StartInfo.RedirectStandardOutput = true;

            // CL.exe related file path
            string InstallDir = GetVSInstallDir();
            // InstallDir must end with a backslash. A ProductDir of "D\" gives "D\VC\bin".
            string PATH = InstallDir + "VC\\bin";     //cl.exe path
            string IDE = InstallDir + "Common7\\IDE\\";        //mspdbcore.dll path
            string LIB = InstallDir + "VC\\lib";      //LIB 
            string INCLUDE = InstallDir + "VC\\include"; //"INCLUDE"

            // SetEnvironmentVariable without a target changes only this process, and processes
            // started afterwards inherit it. Each call appends the directories again. An unset
            // variable leaves a leading separator, so an unset LIB becomes ";" followed by the lib
            // directory.
            string path_variable = System.Environment.GetEnvironmentVariable("PATH");
            string lib_variable = System.Environment.GetEnvironmentVariable("LIB");
            string include_variable = System.Environment.GetEnvironmentVariable("INCLUDE");

            string new_path_variable = path_variable + ";" + PATH + ";" + IDE;
            string new_lib_variable = lib_variable + ";" + LIB;
            string new_include_variable = include_variable + ";" + INCLUDE;

            System.Environment.SetEnvironmentVariable("PATH", new_path_variable);
            System.Environment.SetEnvironmentVariable("LIB", new_lib_variable);
            System.Environment.SetEnvironmentVariable("INCLUDE", new_include_variable);
        }
        #endregion

        #region Generate Band (#18, 21)
        // generate a string with format: __ ___ ___ ...
        public static string GenerateBand(string unit, int n)
        {
            // Make and return title bar for this embedded function.
            string band = "";
            // GenerateBand("__", 3) gives "______", and n of zero or less gives "".
            for (int i = 0; i < n; i++)
            {
                band = band + unit;
            }
            return band;
        }
        #endregion

        #region Generate Simple Trace from XML (#23)
        // generate a full trace from the counterexample reported by CPROVER
        // ignoring function call information in the trace
        public static List<Statement> GenerateSimpleTraceFromXml(string xml_input)
        {
            string variable;
            string value;
            int line;
            int thread;
            int step;
            string file;

            // removed the previous old error list
            ErrorListProvider errorListProvider = new ErrorListProvider(CPROVER_Plugin_Package.THIS_Package);
            // The IDE error list is cleared before any parsing, even when parsing later throws.
            errorListProvider.Tasks.Clear();

            XmlReader xml_reader = XmlReader.Create(new System.IO.StringReader(xml_input));


            List<Statement> lstmt = new List<Statement>();
            // Children are found with forward-only ReadToFollowing. Within each assignment, file,
            // line, thread, display_name, value and step_nr must appear in this order, or the
            // value comes from a later assignment. The Full_lhs fields are left unset.
            while (xml_reader.ReadToFollowing("assignment"))
            {
                xml_reader.ReadToFollowing("file");
                file = xml_reader.ReadElementContentAsString();

                xml_reader.ReadToFollowing("line");
                line = xml_reader.ReadElementContentAsInt();

                xml_reader.ReadToFollowing("thread");
                thread = xml_reader.ReadElementContentAsInt();

                xml_reader.ReadToFollowing("display_name");
                variable = xml_reader.ReadElementContentAsString();

                xml_reader.ReadToFollowing("value");
                value = xml_reader.ReadElementContentAsString();

                xml_reader.ReadToFollowing("step_nr");
                step = xml_reader.ReadElementContentAsInt();

                Statement stmt = new Statement
                {
                    Function_call = "",
                    Variable = variable,
                    Value = value,
                    Thread = thread,
                    Line = line,
                    Step = step,
                    File = file
                };
                lstmt.Add(stmt);
            }

            return lstmt;
        }
        #endregion

        #region Reading from an XML file (#41, #45, #46)
        // A REUSED CORE FUNCTION (used in 3 occasions)
        // get statement info from an tag's block
        // e.g. <tag> <file>...</file> <line>...</line> ... </tag>, or
        // tag = <function_call>, <function_return>, <assignment>, ... specified in a XML file
        public static Statement GetStatementFromTagUsingXmlReader(ref XmlReader xml_reader, string tag)
        {

            string variable = "", value = "", file = "", lhs = "", lhs_value = "";
            int line = 0, thread = 0, step = 0; // initialize

            // Expects the reader on the start of tag. The scan stops at the first end element
            // named tag, so a nested element of the same name ends the block early. Unlisted
            // children are skipped, and missing ones keep "" or 0.
            while (xml_reader.Read())
            {
                // use of MoveToContent will be helpful in this case
                if ((xml_reader.NodeType == XmlNodeType.EndElement) && (xml_reader.Name == tag))
                {
                    break;
                }

                if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "file"))
                {
                    file = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "line"))
                {
                    // ReadElementContentAsInt throws if the content is not an integer, and the
                    // exception propagates to the caller.
                    line = xml_reader.ReadElementContentAsInt();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "thread"))
                {
                    thread = xml_reader.ReadElementContentAsInt();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "display_name"))
                {
                    variable = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "value"))
                {
                    value = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "step_nr"))
                {
                    step = xml_reader.ReadElementContentAsInt();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "full_lhs"))
                {
                    lhs = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "full_lhs_value"))
                {
                    lhs_value = xml_reader.ReadElementContentAsString();
                }

            }

            // complete  the lhs and lhs_value if the lhs and lhs_values are not available in counterexample traces
            if (lhs == "")
            {
                // Without full_lhs, display_name x and value 5 give Full_lhs "x" and
                // Full_lhs_value "5".
                lhs = variable;
            }
            if (lhs_value == "")
            {
                lhs_value = value;
            }

            Statement stmt = new Statement
            {
                Function_call = "",
                Variable = variable,
                Value = value,
                Thread = thread,
                Line = line,
                Step = step,
                File = file,
                Full_lhs = lhs,
                Full_lhs_value = lhs_value
            };

            return stmt;
        }

        // A REUSED CORE FUNCTION (used in 3 occasions)
        // get statement info from an tag's block and the id/name/thread... attribute
        // e.g. <tag> <file>...</file> <line>...</line> ... </tag>, or
        // <tag identifier="...">, <tag thread="...">, ... and  <tag>...</tag>
        // tag = <function_call>, <function_return>, <assignment>, ... specified in a XML file
        public static Statement GetStatementFromTagAndAttributesUsingXmlReader(ref XmlReader xml_reader, string tag)
        {

            // Attributes are read first, because the Read loop below leaves the start element and
            // its attributes behind.
            string variable = "", value = "", file = "", lhs = "", lhs_value = "";
            int line = 0, thread = 0, step = 0;

            // handle the attributes
            string attr = xml_reader["thread"];
            if (attr != null)
            {
                // Convert.ToInt32 throws FormatException on a non-numeric attribute. An absent
                // attribute leaves 0.
                thread = Convert.ToInt32(attr);
            }
            attr = xml_reader["display_name"];
            if (attr != null)
            {
                variable = attr;
            }
            attr = xml_reader["step_nr"];
            if (attr != null)
            {
                step = Convert.ToInt32(attr);
            }

            // handle its element contents - as it contains sub-element, use Read()
            while (xml_reader.Read())
            {
                // use of MoveToContent will be helpful in this case
                if ((xml_reader.NodeType == XmlNodeType.EndElement) && (xml_reader.Name == tag))
                {
                    break;
                }

                if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "file"))
                {
                    file = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "line"))
                {
                    line = xml_reader.ReadElementContentAsInt();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "display_name"))
                {
                    // A display_name child overrides the attribute read above. thread and step
                    // come only from attributes here.
                    variable = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "value"))
                {
                    value = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "full_lhs"))
                {
                    lhs = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "full_lhs_value"))
                {
                    lhs_value = xml_reader.ReadElementContentAsString();
                }

            }

            if (lhs == "")
            {
                lhs = variable;
            }
            if (lhs_value == "")
            {
                lhs_value = value;
            }

            Statement stmt = new Statement
            {
                Function_call = "",
                Variable = variable,
                Value = value,
                Thread = thread,
                Line = line,
                Step = step,
                File = file,
                Full_lhs = lhs,
                Full_lhs_value = lhs_value
            };

            return stmt;
        }

        // A REUSED CORE FUNCTION (used in 3 occasions)
        // get statement info from an tag's attributes, no elements available
        // e.g. <tag identifier="...">, <tag thread="...">, ... and no contents between the two tags
        // (i.e. no matter "...</tag>" exists or not)
        // tag = <function_call>, <function_return>, <tag>, ... specified in a XML file
        public static Statement GetStatementFromAttributesUsingXmlReader(ref XmlReader xml_reader, string tag)
        {
            // The reader is not moved, so the caller keeps its position on the element. file and
            // line stay "" and 0, and Value is never set. Full_lhs therefore equals the
            // display_name attribute and Full_lhs_value is always "".
            string variable = "", value = "", file = "", lhs = "", lhs_value = "";
            int line = 0, thread = 0, step = 0; // initialize

            // handle the attributes
            string attr = xml_reader["thread"];
            if (attr != null)
            {
                thread = Convert.ToInt32(attr);
            }
            attr = xml_reader["display_name"];
            if (attr != null)
            {
                variable = attr;
            }
            attr = xml_reader["step_nr"];
            if (attr != null)
            {
                step = Convert.ToInt32(attr);
            }

            if (lhs == "")
            {
                lhs = variable;
            }
            if (lhs_value == "")
            {
                lhs_value = value;
            }

            Statement stmt = new Statement
            {
                Function_call = "",
                Variable = variable,
                Value = value,
                Thread = thread,
                Line = line,
                Step = step,
                File = file,
                Full_lhs = lhs,
                Full_lhs_value = lhs_value
            };

            return stmt;
        }

        // get the Message tag block from the XML input from CPROVER with --xml-ui flag enabled
        // tag = <message>, specified in a XML file
        public static Statement GetErrMessageFromTagUsingXmlReader(ref XmlReader xml_reader, string tag)
        {

            // The text child goes into Value. Variable and both lhs fields stay empty, and thread
            // and step stay 0.
            string variable = "", value = "", file = "", lhs = "", lhs_value = "";
            int line = 0, thread = 0, step = 0; // initialize

            while (xml_reader.Read())
            {
                // use of MoveToContent will be helpful in this case
                if ((xml_reader.NodeType == XmlNodeType.EndElement) && (xml_reader.Name == tag))
                {
                    break;
                }

                if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "file"))
                {
                    file = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "line"))
                {
                    line = xml_reader.ReadElementContentAsInt();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "text"))
                {
                    value = xml_reader.ReadElementContentAsString();
                }
            }

            Statement stmt = new Statement
            {
                Function_call = "",
                Variable = variable,
                Value = value,
                Thread = thread,
                Line = line,
                Step = step,
                File = file,
                Full_lhs = lhs,
                Full_lhs_value = lhs_value
            };

            return stmt;
        }

        // Below obtains statements from a trace in the form of XML attributes

        // Arrange a trace into a format that function calls, function returns and asserion 
        // (the chronological order of assignments and the embedding of function calls/returns) is maintained.
        // Each function call is followed by its return assignments and the return of the function call, which make up an embedded assignment.
        // Return a hierarchical structure.
        public static Dictionary<Tuple<String, int, int>, List<Statement>> GenerateHierarchicalTraceFromXml_Old(string xml_input)
        {

            int embedding_counter = 0;      // how many embeddings

            // data structure of the result to be returned
            Dictionary<Tuple<String, int, int>, List<Statement>> result
                = new Dictionary<Tuple<String, int, int>, List<Statement>>();

            // Empty input returns an empty map before the error list, VarHistory or any static map
            // is touched.
            if (xml_input == "") return result;

            // the result contains a sequential list of function calls/returns, 
            // each function call/return will be followed by its variable assignment list,
            // we flatten this structure as follows
            // find each function call "F(), and return "return F()":=..",
            // and make the embedded structure {F(), {assignment,...,assignment}} into a list;
            // for nested functions calls, make the structure recursively;

            Stack<Tuple<String, int, int>> func_stack = new Stack<Tuple<String, int, int>>();
            Stack<string> callstack = new Stack<string>();
            Stack<int> framestack = new Stack<int>();

            // init with <__CPROVER_initialize, null>, "null" means there is no last Statement corresponding to the function.
            Tuple<String, int, int> init = new Tuple<String, int, int>(MyDataBase.root_function_name, 0, 0);
            func_stack.Push(init);

            // removed the previous old error list
            ErrorListProvider errorListProvider = new ErrorListProvider(CPROVER_Plugin_Package.THIS_Package);
            errorListProvider.Tasks.Clear();

            #region prepare for variable history

            //generate a set of variables, store them in VariableHistory class for easy data manipulation
            HashSet<string> vars = GetVariablesInTrace(xml_input);
            // VarHistory is rebuilt on each call, from a separate pass over the whole input,
            // before any assignment is added.
            MyDataBase.VarHistory = new VariableHistory(vars);  //initialize VariableHistory
            #endregion

            // parse the string returned from CPROVER verification results
            XmlReader xml_reader = XmlReader.Create(new StringReader(xml_input));

            List<Statement> lstmt = new List<Statement>();  // unstructured list of statements
            // leaststep tracks the step of the most recent assignment, call or return, and is used
            // for reason statements.
            int leaststep = 0;

            while (xml_reader.Read())
            {
                if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "assignment"))
                {
                    // get the FunctionCall obj
                    Statement stmt = GetStatementFromTagAndAttributesUsingXmlReader(ref xml_reader, "assignment");
                    // new Stack<string>(IEnumerable) pushes items in enumeration order, which is
                    // top first, so one copy reverses the stack and a second copy restores it.
                    // With a pushed and then b (b on top), the first copy has a on top and the
                    // second has b on top again. Each statement keeps its own snapshot, which
                    // later pushes and pops do not change.
                    stmt.call_stack = new Stack<string>(new Stack<string>(callstack));   // make a copy
                    MyDataBase.VarHistory.AddAssignement(stmt.Variable, stmt.Value, stmt.Step);
                    leaststep = stmt.Step;

                    lstmt.Add(stmt);

                    // add the stmt into result according to the peek of the stack 
                    Tuple<String, int, int> last_func = func_stack.Peek();
                    if (!result.ContainsKey(last_func))
                    {
                        List<Statement> new_lstmt = new List<Statement>();
                        new_lstmt.Add(stmt);
                        result.Add(last_func, new_lstmt); //if not presented, create a new entry
                    }
                    else
                    {
                        result[last_func].Add(stmt);
                    }
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "function_call"))
                {

                    string funcname = xml_reader["identifier"];
                    string file = "";
                    int line = 0;
                    int step = 0;
                    int thread = 0;
                    // The natural order of reading their attributes does not get right values
                    // so have to change order
                    xml_reader.ReadToFollowing("step_nr");
                    step = xml_reader.ReadElementContentAsInt();
                    xml_reader.ReadToFollowing("thread");
                    thread = xml_reader.ReadElementContentAsInt();

                    // For __CPROVER_initialize and main no file or line is read, so they stay ""
                    // and 0.
                    if ((funcname != "c::__CPROVER_initialize") && (funcname != "c::main"))
                    {
                        xml_reader.ReadToFollowing("file");
                        file = xml_reader.ReadElementContentAsString();
                        xml_reader.ReadToFollowing("line");
                        line = xml_reader.ReadElementContentAsInt();
                    }

                    callstack.Push(funcname);

                    // embedding is "|" plus one "__" per open call. At depth 2 a call to f gives
                    // "|____f".
                    Statement stmt = new Statement
                    {
                        Function_call = funcname,
                        Function_return = "", // leave empty
                        Thread = thread,
                        Line = line,
                        Step = step,
                        File = file,
                        IsExpanded = false,
                        embedding = "|" + GenerateBand("__", embedding_counter) + funcname,

                    };
                    stmt.call_stack = new Stack<string>(new Stack<string>(callstack));   // make a copy
                    leaststep = step;

                    //if it is the main function
                    if (funcname == MyDataBase.function_name || "c::" + MyDataBase.function_name == funcname)
                    {

                        MyDataBase.main_function_to_info[MyDataBase.function_name] = new Statement();
                        MyDataBase.main_function_to_info[MyDataBase.function_name] = stmt;
                    }

                    // for the sake of visualisation
                    Tuple<String, int, int> last_func = func_stack.Peek();
                    if (!result.ContainsKey(last_func))
                    {
                        List<Statement> new_lstmt = new List<Statement>();
                        new_lstmt.Add(stmt);
                        result.Add(last_func, new_lstmt); //if not presented, create a new entry
                    }
                    else
                    {
                        result[last_func].Add(stmt);
                    }

                    func_stack.Push(new Tuple<String, int, int>(funcname, line, step));
                    embedding_counter++;
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "function_return"))
                {
                    #region Original

                    string funcname = xml_reader["identifier"];
                    string file = "";
                    int line = 0;
                    int step = 0;
                    int thread = 0;

                    // The natural order of reading their attributes does not get right values
                    // so have to change order
                    xml_reader.ReadToFollowing("step_nr");
                    step = xml_reader.ReadElementContentAsInt();
                    xml_reader.ReadToFollowing("thread");
                    thread = xml_reader.ReadElementContentAsInt();

                    if ((funcname != "c::__CPROVER_initialize") && (funcname != "c::main"))
                    {
                        xml_reader.ReadToFollowing("file");
                        file = xml_reader.ReadElementContentAsString();
                        xml_reader.ReadToFollowing("line");
                        line = xml_reader.ReadElementContentAsInt();
                    }

                    // embedding_counter is read here, before the decrement below, so a return sits
                    // one band deeper than its call. A call to f at depth 0 shows "|f" and its
                    // return shows "|__f".
                    Statement stmt = new Statement
                    {
                        Function_call = "",
                        Function_return = funcname,
                        Thread = thread,
                        Line = line,
                        Step = step,
                        File = file,
                        IsExpanded = true,
                        embedding = "|" + GenerateBand("__", embedding_counter) + funcname
                    };
                    stmt.call_stack = new Stack<string>(new Stack<string>(callstack));   // make a copy
                    leaststep = step;

                    // pop func
                    Tuple<String, int, int> last_func = func_stack.Peek();
                    func_stack.Pop();
                    callstack.Pop();
                    embedding_counter = embedding_counter - 1;

                    Tuple<String, int, int> cur_func = new Tuple<String, int, int>(stmt.Function_return, stmt.Line, stmt.Step);
                    if (!result.ContainsKey(last_func))
                    {
                        List<Statement> new_lstmt = new List<Statement>();
                        new_lstmt.Add(stmt);
                        result.Add(last_func, new_lstmt); //if not presented, create a new entry
                    }
                    else
                    {
                        result[last_func].Add(stmt);
                    }
                    MyDataBase.CallToReturn[last_func] = cur_func;
                    #endregion
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "reason"))
                {
                    // terminating (error state: assertion failed, error counterexample)
                    string msg = xml_reader.ReadElementContentAsString();
                    // The reason "assertion" maps to FALSE and any other reason to TRUE. thread,
                    // file and line are then taken with forward-only reads in that order.
                    string val = "TRUE";
                    if (msg == "assertion")
                    {
                        val = "FALSE";
                    }

                    int thread = 0;
                    string file = "";
                    int line = 0;
                    xml_reader.ReadToFollowing("thread");
                    thread = xml_reader.ReadElementContentAsInt();
                    xml_reader.ReadToFollowing("file");
                    file = xml_reader.ReadElementContentAsString();
                    xml_reader.ReadToFollowing("line");
                    line = xml_reader.ReadElementContentAsInt();


                    // No step is read for a reason, so it takes the step of the last assignment,
                    // call or return seen. If nothing came before it, the step is 0.
                    Statement stmt = new Statement
                    {
                        Step = leaststep,
                        Function_call = "",
                        Full_lhs = msg,
                        Full_lhs_value = val,
                        Thread = thread,
                        Line = line,
                        File = file
                    };
                    stmt.call_stack = new Stack<string>(new Stack<string>(callstack));   // make a copy
                    stmt.call_stack = callstack;

                    lstmt.Add(stmt);

                    Tuple<String, int, int> last_func = func_stack.Peek();
                    if (!result.ContainsKey(last_func))
                    {
                        List<Statement> new_lstmt = new List<Statement>();
                        new_lstmt.Add(stmt);
                        result.Add(last_func, new_lstmt); //if not presented, create a new entry
                    }
                    else
                    {
                        result[last_func].Add(stmt);
                    }
                }
            }

            return result;
        }
        #endregion

        // get the hierarchical structures of trace, store
        public static Dictionary<Tuple<String, int, int>, List<Statement>> GenerateHierarchicalTraceFromXml(string xml_input)
        {

            int embedding_counter = 0;      // how many embeddings

            // data structure of the result to be returned
            Dictionary<Tuple<String, int, int>, List<Statement>> result
                = new Dictionary<Tuple<String, int, int>, List<Statement>>();

            // the result contains a sequential list of function calls/returns, 
            // each function call/return will be followed by its variable assignment list,
            // we flatten this structure as follows
            // find each function call "F(), and return "return F()":=..",
            // and make the embedded structure {F(), {assignment,...,assignment}} into a list;
            // for nested functions calls, make the structure recursively;

            Stack<Tuple<String, int, int>> func_stack = new Stack<Tuple<String, int, int>>();
            Stack<string> callstack = new Stack<string>();
            Stack<int> framestack = new Stack<int>();

            // init with <__CPROVER_initialize, null>, "null" means there is no last Statement corresponding to the function.
            Tuple<String, int, int> init = new Tuple<String, int, int>(MyDataBase.root_function_name, 0, 0);
            func_stack.Push(init);

            // removed the previous old error list
            ErrorListProvider errorListProvider = new ErrorListProvider(CPROVER_Plugin_Package.THIS_Package);
            errorListProvider.Tasks.Clear();

            #region prepare for variable history

            //generate a set of variables, store them in VariableHistory class for easy data manipulation
            HashSet<string> vars = GetVariablesInTrace(xml_input);
            // VarHistory is replaced on every call. It is seeded from a separate full pass over
            // the same input, and malformed input yields an empty variable set there instead of an
            // exception.
            MyDataBase.VarHistory = new VariableHistory(vars);  //initialize VariableHistory
            #endregion

            // parse the string returned from CPROVER verification results
            XmlReader xml_reader = XmlReader.Create(new StringReader(xml_input));

            List<Statement> lstmt = new List<Statement>();  // unstructured list of statements
            int leaststep = 0;

            while (xml_reader.Read())
            {
                if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "assignment"))
                {
                    // get the FunctionCall obj
                    Statement stmt = GetStatementFromTagAndAttributesUsingXmlReader(ref xml_reader, "assignment");
                    // Copying twice keeps the original top-to-bottom order. The snapshot is
                    // independent of later pushes and pops on callstack.
                    stmt.call_stack = new Stack<string>(new Stack<string>(callstack));   // make a copy
                    MyDataBase.VarHistory.AddAssignement(stmt.Variable, stmt.Value, stmt.Step);
                    leaststep = stmt.Step;

                    lstmt.Add(stmt);

                    // add the stmt into result according to the peek of the stack 
                    Tuple<String, int, int> last_func = func_stack.Peek();
                    if (!result.ContainsKey(last_func))
                    {
                        List<Statement> new_lstmt = new List<Statement>();
                        new_lstmt.Add(stmt);
                        result.Add(last_func, new_lstmt); //if not presented, create a new entry
                    }
                    else
                    {
                        result[last_func].Add(stmt);
                    }
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "function_call"))
                {

                    // Every attribute is read here, while the reader still sits on the start
                    // element. The child scan below moves the reader away from it.
                    string funcname = xml_reader["display_name"];
                    string file = "";
                    int line = 0;
                    int step = 0;
                    int thread = 0;

                    // The natural order of reading their attributes does not get right values
                    // so have to change order
                    string attr = xml_reader["thread"];
                    if (attr != null)
                    {
                        thread = Convert.ToInt32(attr);
                    }
                    attr = xml_reader["step_nr"];
                    if (attr != null)
                    {
                        step = Convert.ToInt32(attr);
                    }

                    // For other functions the child block is consumed up to its end tag. For
                    // __CPROVER_initialize and main the children are left to the outer loop to
                    // skip, and file and line stay "" and 0.
                    if ((funcname != "__CPROVER_initialize") && (funcname != "main"))
                    {
                        Statement st = new Statement();
                        st = GetStatementFromTagUsingXmlReader(ref xml_reader, "function_call");
                        file = st.File;
                        line = st.Line;

                    }

                    callstack.Push(funcname);

                    Statement stmt = new Statement
                    {
                        Function_call = funcname,
                        Function_return = "", // leave empty
                        Thread = thread,
                        Line = line,
                        Step = step,
                        File = file,
                        IsExpanded = false,
                        embedding = "|" + GenerateBand("__", embedding_counter) + funcname,

                    };
                    stmt.call_stack = new Stack<string>(new Stack<string>(callstack));   // make a copy
                    leaststep = step;

                    //if it is the main function
                    if (funcname == MyDataBase.function_name || MyDataBase.function_name == funcname)
                    {

                        MyDataBase.main_function_to_info[MyDataBase.function_name] = new Statement();
                        MyDataBase.main_function_to_info[MyDataBase.function_name] = stmt;
                    }

                    // for the sake of visualisation
                    Tuple<String, int, int> last_func = func_stack.Peek();
                    if (!result.ContainsKey(last_func))
                    {
                        List<Statement> new_lstmt = new List<Statement>();
                        new_lstmt.Add(stmt);
                        result.Add(last_func, new_lstmt); //if not presented, create a new entry
                    }
                    else
                    {
                        result[last_func].Add(stmt);
                    }

                    func_stack.Push(new Tuple<String, int, int>(funcname, line, step));
                    embedding_counter++;
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "function_return"))
                {

                    string funcname = xml_reader["display_name"];
                    string file = "";
                    int line = 0;
                    int step = 0;
                    int thread = 0;

                    // The natural order of reading their attributes does not get right values
                    // so have to change order
                    string attr = xml_reader["thread"];
                    if (attr != null)
                    {
                        thread = Convert.ToInt32(attr);
                    }
                    attr = xml_reader["step_nr"];
                    if (attr != null)
                    {
                        step = Convert.ToInt32(attr);
                    }

                    if ((funcname != "__CPROVER_initialize") && (funcname != "main"))
                    {
                        Statement st = new Statement();
                        st = GetStatementFromTagUsingXmlReader(ref xml_reader, "function_return");
                        file = st.File;
                        line = st.Line;
                    }

                    // As with the call, the band uses the depth before the pop. The return of a
                    // depth-1 call g shows "|____g" while the call shows "|__g".
                    Statement stmt = new Statement
                    {
                        Function_call = "",
                        Function_return = funcname,
                        Thread = thread,
                        Line = line,
                        Step = step,
                        File = file,
                        IsExpanded = true,
                        embedding = "|" + GenerateBand("__", embedding_counter) + funcname
                    };
                    stmt.call_stack = new Stack<string>(new Stack<string>(callstack));   // make a copy
                    leaststep = step;

                    // pop func
                    Tuple<String, int, int> last_func = func_stack.Peek();
                    func_stack.Pop();
                    callstack.Pop();
                    embedding_counter = embedding_counter - 1;

                    Tuple<String, int, int> cur_func = new Tuple<String, int, int>(stmt.Function_return, stmt.Line, stmt.Step);
                    if (!result.ContainsKey(last_func))
                    {
                        List<Statement> new_lstmt = new List<Statement>();
                        new_lstmt.Add(stmt);
                        result.Add(last_func, new_lstmt); //if not presented, create a new entry
                    }
                    else
                    {
                        result[last_func].Add(stmt);
                    }
                    MyDataBase.CallToReturn[last_func] = cur_func;
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "reason"))
                {
                    // terminating (error state: assertion failed, counterexample)
                    string msg = xml_reader.ReadElementContentAsString();
                    // Only "assertion" yields FALSE. thread, file and line must follow in that
                    // order, because each read only looks forward.
                    string val = "TRUE";
                    if (msg == "assertion")
                    {
                        val = "FALSE";
                    }

                    int thread = 0;
                    string file = "";
                    int line = 0;
                    xml_reader.ReadToFollowing("thread");
                    thread = xml_reader.ReadElementContentAsInt();
                    xml_reader.ReadToFollowing("file");
                    file = xml_reader.ReadElementContentAsString();
                    xml_reader.ReadToFollowing("line");
                    line = xml_reader.ReadElementContentAsInt();


                    // The step is borrowed from the last assignment, call or return, and is 0 if
                    // none came first.
                    Statement stmt = new Statement
                    {
                        Step = leaststep,
                        Function_call = "",
                        Full_lhs = msg,
                        Full_lhs_value = val,
                        Thread = thread,
                        Line = line,
                        File = file
                    };
                    stmt.call_stack = new Stack<string>(new Stack<string>(callstack));   // make a copy
                    stmt.call_stack = callstack;

                    lstmt.Add(stmt);

                    Tuple<String, int, int> last_func = func_stack.Peek();
                    if (!result.ContainsKey(last_func))
                    {
                        List<Statement> new_lstmt = new List<Statement>();
                        new_lstmt.Add(stmt);
                        result.Add(last_func, new_lstmt); //if not presented, create a new entry
                    }
                    else
                    {
                        result[last_func].Add(stmt);
                    }
                }
            }

            return result;
        }

        #region Deleting temp files (#48)
        public static void DeleteTempFiles()
        {
            try
            {
                // Empty names are skipped because File.Delete rejects an empty path, while a
                // missing file is not an error to it. Any exception, including one for a null
                // name, skips the remaining delete and shows the box.
                if (MyDataBase.vcd_file != "")
                    File.Delete(MyDataBase.vcd_file);
                if (MyDataBase.tcl_script != "")
                    File.Delete(MyDataBase.tcl_script);
            }
            catch (Exception ex)
            {
                string warning_message = "An exception has occured while trying to delete files "
                                                    + MyDataBase.vcd_file + " and "
                                                    + MyDataBase.tcl_script + ", with the following message:\n"
                                                    + ex.Message;
                MessageBox.Show(warning_message, MyDataBase.error_message_header, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            }
        }
        #endregion

        #region Stack related (#56, 57)
        // for string stack
        public static string display_stack(Stack<string> s)
        {
            string ret = "";
            // Enumeration starts at the top, and each item gets two leading spaces. Pushing a and
            // then b gives "  b  a".
            foreach (string v in s)
            {
                ret = ret + "  " + v;
            }
            return ret;
        }


        #endregion

        #region Read XML claim data (#30, 38)
        //For claims, cannot modify their source code
        // Their line number CANNOT be recognized correctly
        public static Claim GetClaimUsingXmlReader(ref XmlReader xml_reader)
        {

            string id = "", file = "", statement = "", category = "";
            int line = 0;

            // Expects the reader on a claim start element. name becomes Id, description becomes
            // Category and expression becomes Statement, and missing children keep "" or 0.
            while (xml_reader.Read())
            {
                // use of MoveToContent will be helpful in this case
                if ((xml_reader.NodeType == XmlNodeType.EndElement) && (xml_reader.Name == "claim"))
                {
                    break;
                }

                if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "name"))
                {
                    id = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "file"))
                {
                    file = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "line"))
                {
                    line = xml_reader.ReadElementContentAsInt();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "description"))
                {
                    category = xml_reader.ReadElementContentAsString();
                }
                else if ((xml_reader.NodeType == XmlNodeType.Element) && (xml_reader.Name == "expression"))
                {
                    statement = xml_reader.ReadElementContentAsString();
                }

            }

            Claim cl = new Claim
            {
                Id = id,
                Category = category,
                Statement = statement,
                Line = line,
                File = file
            };

            return cl;
        }

        public static List<Claim> ObtainClaimsFromXml(string xml_input)
        {
            XmlReader xml_reader = XmlReader.Create(new StringReader(xml_input));

            List<Claim> lcl = new List<Claim>();

            while (xml_reader.ReadToFollowing("claim"))
            {
                Claim cl = GetClaimUsingXmlReader(ref xml_reader);

                // explore the relationship between claims -> verfication results
                string code = cl.Statement + cl.Line + cl.File;
                lcl.Add(cl);
                MyDataBase.ClaimCodeToClaimId[code] = cl.Id;
                MyDataBase.ClaimCodeToClaim[code] = cl;

                // This runs once per claim read, so the previous results stay when the input has
                // no claims.
                MyDataBase.ClaimCodeToVerifResult.Clear();
            }

            return lcl;
        }
        #endregion


        #region Read XML ERROR messages from Time Frame Expansion
        //store error messages from CPROVER results
        //provide hyperlink to these error messages
        public static List<Statement> ObainErrorMessageFromXml(string xml_input)
        {
            List<Statement> lerr = new List<Statement>();
            // Empty input returns before the error list is cleared.
            if (xml_input == "") return lerr;

            // removed the previous old error list
            ErrorListProvider errorListProvider = new ErrorListProvider(CPROVER_Plugin_Package.THIS_Package);
            errorListProvider.Tasks.Clear();

            XmlReader tf_xml_reader = XmlReader.Create(new System.IO.StringReader(xml_input));

            // for pretty outputs
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings xsetts = new XmlWriterSettings();
            xsetts.Indent = true;
            xsetts.ConformanceLevel = ConformanceLevel.Fragment;
            XmlWriter writer = XmlWriter.Create(sb, xsetts);
            string errormsg = "";

            try
            {
                while (tf_xml_reader.ReadToFollowing("message"))
                {
                    // type is read while the reader is still on the message start tag. Only ERROR
                    // messages are kept.
                    string type = tf_xml_reader["type"];
                    if (type == "ERROR")
                    {

                        // This reads up to the closing message tag, so the next ReadToFollowing
                        // starts after it.
                        Statement stmt = GetErrMessageFromTagUsingXmlReader(ref tf_xml_reader, "message");
                        lerr.Add(stmt);

                        errormsg = errormsg + " " + stmt.Value;
                    }
                }
            }
            catch (XmlException e)
            {
                string error_message = "error in reading from CPROVER with the following message:\n" + e.Message;

                MessageBox.Show(error_message, MyDataBase.error_message_header, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                // Messages collected before the malformed part are returned along with the box.
                return lerr;        //empty
            }
            return lerr;
        }

        // used to display the error info 
        public static string ListErrMsgToString(List<Statement> lstmt)
        {
            string ret = "";
            // Each value is preceded by a space, so values a and b give " a b", and an empty list
            // gives "".
            foreach (Statement stmt in lstmt)
            {
                ret = ret + " " + stmt.Value;
            }
            return ret;
        }
        #endregion

        #region Get variables in the trace (as HashSet) (#17)
        // used to construct VaribleHistroy
        public static HashSet<string> GetVariablesInTrace(string xml_input)
        {
            XmlReader xml_reader = XmlReader.Create(new StringReader(xml_input));

            HashSet<string> vars = new HashSet<string>();

            try
            {
                // Each assignment needs a display_name child, or ReadToFollowing takes one from
                // further on. Repeated names collapse into one entry.
                while (xml_reader.ReadToFollowing("assignment"))
                {
                    xml_reader.ReadToFollowing("display_name");
                    string variable = xml_reader.ReadElementContentAsString();

                    vars.Add(variable);
                }
            }
            catch (XmlException)
            {
                // Malformed XML gives an empty set, not the names gathered before the error.
                vars.Clear();
                return vars;
            }

            return vars;
        }
        #endregion

        #region Generate test from trace (#15, #16)
        // Aiming at verifying SINGLE function:
        public static string GenerateTestFromTrace()
        {
            //generate variable assignments
            string res = "/* -- variable assignements -- */\n";

            string name = MyDataBase.function_name;
            //get die info
            if (!MyDataBase.main_function_to_info.ContainsKey(name))
                return "";
            // When the function was never called in the trace, "" is returned above. Otherwise
            // values come from the variable state at the step of that call, and "?" values are
            // left out.
            int die_step = MyDataBase.main_function_to_info[name].Step;
            Dictionary<string, string> assigns = MyDataBase.VarHistory.GetStateAtStep(die_step);
            Dictionary<string, string> assign_tmp = new Dictionary<string, string>();

            foreach (KeyValuePair<string, string> pair in assigns)
            {
                if (pair.Value != "?")
                {
                    assign_tmp.Add(pair.Key, pair.Value);
                    res = res + "\n" + pair.Key + " = " + pair.Value + ";";
                }
            }
            // With x = 1 and y unknown, the text is the header, then "x = 1;", then the call
            // header and "f();".
            res = res + "\n\n" + "/* -- function call -- */" + "\n\n" + name + "();";

            //show the msg
            MessageBox.Show(res, "Test case for function: " + name);
            return res;
        }
        #endregion

        #region Misc. helper functions (#51-#55)
        // helper functions 
        public static bool isInteger(string s)
        {
            // int.TryParse uses the current culture and allows surrounding whitespace. "12" is
            // accepted, while "1.5" and values beyond int range are rejected.
            int out1;
            bool ret = int.TryParse(s, out out1);
            return ret;
        }

        public static bool isDouble(string s)
        {
            double out1;
            // The decimal separator follows the current culture, so "1,5" and "1.5" may be judged
            // differently on different machines.
            bool ret = double.TryParse(s, out out1);
            return ret;
        }

        // get bits list from a string, return null for non-bit strings
        public static List<int> GetBitsFromBitString(string s)
        {
            List<int> bits = new List<int>();

            // null gives null and "" gives an empty list. "101" gives [1, 0, 1], and "10x" gives
            // null.
            if (s == null) return null;

            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '1')
                {
                    bits.Add(1);
                }
                else if (s[i] == '0')
                {
                    bits.Add(0);
                }
                else
                {
                    return null;        // not a bit string
                }
            }

            return bits;
        }
        #endregion

        #region Verification activity indicator (#58, 59)
        public static void ShowVerificationActive()
        {
            // The form is kept in MyDataBase so ShowVerificationTerminated can reach it later.
            MyDataBase.VerificationIndicator = new Form1();
            MyDataBase.VerificationIndicator.Show();
        }

        

        public static void ShowVerificationTerminated()
        {
            // Nothing happens if the indicator was never shown.
            if (MyDataBase.VerificationIndicator != null)
            {
                MyDataBase.VerificationIndicator.TerminateActivity();
            }

        }

        /// <summary>
        /// AxHost exposes GetIPictureDispFromPicture and GetPictureFromIPicture only to subclasses,
        /// so this class exists to reach them. The private constructor keeps it from being created,
        /// and the empty string is passed as the class id.
        /// </summary>
        internal class AxHostConverter : AxHost
        {
            private AxHostConverter()
                : base(string.Empty)
            {
            }

            public static IPictureDisp ImageToPictureDisp(Image image) 
            {
                return (IPictureDisp)GetIPictureDispFromPicture(image);
            }

            public static Image PictureDispToImage(IPictureDisp pictureDisp) 
            {
                return GetPictureFromIPicture(pictureDisp);
            }
        }


        #endregion
    }

}
