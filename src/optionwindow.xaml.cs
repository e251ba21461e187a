/*
 * Edits the verification settings kept in the static MyDataBase through a dialog, and shows a
 * waveform dump in GTKWave. Window_Loaded copies the stored values into the controls, and
 * Window_Closed writes them all back. The executable-path buttons are the exception: they also
 * write to MyDataBase at once. Changing the checker combo box shows or hides the fields that only
 * apply to HW-CBMC or SATABS. InterfaceToGTKWave writes a Tcl script for a dump file, records its
 * name in MyDataBase.tcl_script, and then runs gtkwave.exe with it, blocking until that process
 * closes its output.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using EnvDTE;
using EnvDTE80;

namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// Interaction logic for OptionWindow.xaml
    /// </summary>
    public partial class OptionWindow : System.Windows.Window
    {
        /// <summary>
        /// Tooltips are set after InitializeComponent because the named controls from the XAML
        /// exist only once it has run.
        /// </summary>
        public OptionWindow()
        {
            InitializeComponent();
            SetToolTips();
        }
        private void SetToolTips()
        {
            bounds_check.ToolTip = "enable array bounds checks";
            pointer_check.ToolTip = "enable pointer checks";
            nan_check.ToolTip = "check floating-point for NaN";
            sign_overflow_check.ToolTip = "enable arithmetic over- and underflow checks";
            unsign_overflow_check.ToolTip = "enable arithmetic over- and underflow checks";
            div_by_zero.ToolTip = "enable division by zero checks";
            no_assertions.ToolTip = "ignore user assertions";
            no_assumptions.ToolTip = "ignore user assumptions";
            labelDepth.ToolTip = "limit search depth";
            labelUnwind.ToolTip = "unwind this number of times";
            slice.ToolTip = "remove assignments unrelated to property";
            check_unwind.ToolTip = "do not generate unwinding assertions";
            // The checkbox is hidden but is still loaded and saved. A stored UseGTKWave value
            // therefore passes through the dialog unchanged.
            GTKWavecheckBox.Visibility = Visibility.Hidden;

        }

        private void checkBox2_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void checkBox6_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void checkBox7_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void no_id_sim_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void slice_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Setting SelectedItem below raises selected_checker_SelectionChanged, which clears
        /// ModuletextBox and BoundTextBox for CBMC and SATABS. The stored module and bound are
        /// restored later in this method, so they must come after the checker selection or they
        /// would be wiped.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Items are found by their x:Name, while the stored value is the display text. For
            // HW-CBMC these differ ("HWCBMC" against "HW-CBMC").
            if (MyDataBase.selected_checker == "CBMC")
            {
                ComboBoxItem cbi = (ComboBoxItem)selected_checker.FindName("CBMC");

                selected_checker.SelectedItem = cbi;
            }
            else if (MyDataBase.selected_checker == "HW-CBMC")
            {
                ComboBoxItem cbi = (ComboBoxItem)selected_checker.FindName("HWCBMC");

                selected_checker.SelectedItem = cbi;
            }
            else if (MyDataBase.selected_checker == "SATABS")
            {
                ComboBoxItem cbi = (ComboBoxItem)selected_checker.FindName("SATABS");

                selected_checker.SelectedItem = cbi;
            }
            else if (MyDataBase.selected_checker == "DELTACHECK")
            {
                ComboBoxItem cbi = (ComboBoxItem)selected_checker.FindName("DELTACHECK");

                selected_checker.SelectedItem = cbi;
            }

            // The model checker is stored in lowercase and found by its upper-case x:Name here.
            // SelectCheckerFromName turns the item's Content back into the stored form on close,
            // for example "boppo" to BOPPO and back to "boppo".
            if (MyDataBase.selected_model_chcker == "cadence-smv")
            {
                ComboBoxItem cbi = (ComboBoxItem)selected_m_c_combobox.FindName("SMV");

                selected_m_c_combobox.SelectedItem = cbi;
            }

            else if (MyDataBase.selected_model_chcker == "nusmv")
            {
                ComboBoxItem cbi = (ComboBoxItem)selected_m_c_combobox.FindName("NUSMV");

                selected_m_c_combobox.SelectedItem = cbi;
            }

            else if (MyDataBase.selected_model_chcker == "boppo")
            {
                ComboBoxItem cbi = (ComboBoxItem)selected_m_c_combobox.FindName("BOPPO");

                selected_m_c_combobox.SelectedItem = cbi;
            }
         
            else if (MyDataBase.selected_model_chcker == "boom")
            {
                ComboBoxItem cbi = (ComboBoxItem)selected_m_c_combobox.FindName("BOOM");

                selected_m_c_combobox.SelectedItem = cbi;
            }

         
            // A path box stays empty while the stored value is still the bare default name. For
            // example, "cbmc.exe" leaves ENV_CBMC_TBOX blank, and Window_Closed writes back only
            // non-empty text, so "cbmc.exe" is kept.
            if(MyDataBase.cbmc_exec  != "cbmc.exe")
            {
                ENV_CBMC_TBOX.Text = MyDataBase.cbmc_exec;
            }

            if (MyDataBase.hw_cbmc_exec != "hw-cbmc.exe")
            {
                HENV_HW_CBMC_TBOX.Text = MyDataBase.hw_cbmc_exec;
            }

            if (MyDataBase.satabs_exec != "satabs.exe")
            {
                ENV_SATABS_TBOX.Text = MyDataBase.satabs_exec;
            }

            function.Text = MyDataBase.function_name;
            unwind.Text = MyDataBase.unwind;
            depth.Text = MyDataBase.depth;
            // This box is the inverse of the stored flag: no_unwind_assert true shows it
            // unchecked. Window_Closed negates it again when saving.
            check_unwind.IsChecked = !MyDataBase.no_unwind_assert;
            slice.IsChecked = MyDataBase.slice_formula;
            bounds_check.IsChecked = MyDataBase.check_bounds;
            div_by_zero.IsChecked = MyDataBase.check_division_by_zero;
            pointer_check.IsChecked = MyDataBase.check_pointers;
            nan_check.IsChecked = MyDataBase.check_NaN;
            sign_overflow_check.IsChecked = MyDataBase.check_sign_overflows;
            unsign_overflow_check.IsChecked = MyDataBase.check_unsign_overflows;
            no_assertions.IsChecked = MyDataBase.No_assertions;
            no_assumptions.IsChecked = MyDataBase.No_assumptions;
            ModuletextBox.Text = MyDataBase.module;
            BoundTextBox.Text = MyDataBase.bound;
            GTKWavecheckBox.IsChecked = MyDataBase.UseGTKWave;


            // The list is cleared first so it mirrors project_files exactly. Window_Closed
            // rebuilds project_files from these items.
            listBox1.Items.Clear();
            foreach(string file_name in MyDataBase.project_files)
            {
                listBox1.Items.Add(file_name);
            }
            CproverCmdLine.Text = MyDataBase.CprovCmdLine;
            UseArgumentCprover.IsChecked =  MyDataBase.UseArgumentCprover;
        }

        /// <summary>
        /// Maps a model-checker item's display text to the stored lowercase name. Any other text,
        /// including null, gives an empty string.
        /// </summary>
        private string SelectCheckerFromName(string name)
        {
            if (name == "SMV")
                return "cadence-smv";
 
            else if (name == "NUSMV")
                return "nusmv";

            else if (name == "BOPPO")
                return "boppo";

            else if (name == "BOOM")
                return "boom";
            else return "";

        }
        /// <summary>
        /// Every field is written back on each close, and nothing offers a way to cancel. Closing
        /// the window by any means keeps the user's edits.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            {
                // Both combo boxes are read without a null check: Window_Loaded selects an item
                // for every checker and model checker name that this window stores.
                ComboBoxItem cc = (ComboBoxItem)selected_checker.SelectedItem;
                MyDataBase.selected_checker = (string)cc.Content;

                ComboBoxItem cm = (ComboBoxItem)selected_m_c_combobox.SelectedItem;
                // An item whose Content is "NUSMV" stores "nusmv". This mirrors the lookup done in
                // Window_Loaded.
                MyDataBase.selected_model_chcker = SelectCheckerFromName((string)cm.Content);
            }

            MyDataBase.function_name = function.Text;
            MyDataBase.unwind = unwind.Text;
            MyDataBase.depth = depth.Text;
            MyDataBase.no_unwind_assert = !check_unwind.IsChecked.Value;
            MyDataBase.slice_formula = slice.IsChecked.Value;
            MyDataBase.check_bounds = bounds_check.IsChecked.Value;
            MyDataBase.check_division_by_zero = div_by_zero.IsChecked.Value;
            MyDataBase.check_pointers = pointer_check.IsChecked.Value;
            MyDataBase.check_NaN = nan_check.IsChecked.Value;
            MyDataBase.check_sign_overflows = sign_overflow_check.IsChecked.Value;
            MyDataBase.check_unsign_overflows = unsign_overflow_check.IsChecked.Value;
            MyDataBase.No_assertions = no_assertions.IsChecked.Value;
            MyDataBase.No_assumptions = no_assumptions.IsChecked.Value;
            MyDataBase.bound = BoundTextBox.Text;
            MyDataBase.module = ModuletextBox.Text;
            MyDataBase.UseGTKWave = GTKWavecheckBox.IsChecked.Value;
            MyDataBase.CprovCmdLine = CproverCmdLine.Text;
            MyDataBase.UseArgumentCprover = UseArgumentCprover.IsChecked.Value;
            // Added and removed files reach MyDataBase only here. Each list item is stored through
            // ToString, which for the string items added by this window is the path itself.
            MyDataBase.project_files.Clear();
            foreach (Object o in listBox1.Items)
            {
                MyDataBase.project_files.Add(o.ToString());
            }

            // Clearing a path box does not reset the stored path to its default, because empty
            // text is skipped. Only a non-empty box replaces the stored value.
            if (ENV_CBMC_TBOX.Text != "")
            {
                MyDataBase.cbmc_exec = ENV_CBMC_TBOX.Text;
            }

            if (HENV_HW_CBMC_TBOX.Text != "")
            {
                MyDataBase.hw_cbmc_exec = HENV_HW_CBMC_TBOX.Text;
            }

            if (ENV_SATABS_TBOX.Text != "")
            {
                MyDataBase.satabs_exec = ENV_SATABS_TBOX.Text;
            }

        }

        /// <summary>
        /// Adds the chosen .c or .v file to the list and does not check whether it is already
        /// there. Nothing is saved until the window closes.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".c";
            dlg.Filter = "C file (*.c)|*.c|Verilog(*.v)|*.v";
            if(dlg.ShowDialog() == true)
            {
                string file_name = dlg.FileName;
                listBox1.Items.Add(file_name);
            }
        }

        /// <summary>
        /// With no selection, nothing is removed. Only the first item equal to the selected value
        /// is taken out.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if(listBox1.SelectedItem != null)
            {
                listBox1.Items.Remove(listBox1.SelectedItem);
            }
        }

        /// <summary>
        /// The chosen path goes into MyDataBase at once, and into the box as well. Window_Closed
        /// then stores the same box text again.
        /// </summary>
        private void SetCbmcPath(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".exe";
            dlg.Filter = "exe file (.exe)|*.exe";
            if (dlg.ShowDialog() == true)
            {
                string file_name = dlg.FileName;
                ENV_CBMC_TBOX.Text = file_name;
                MyDataBase.cbmc_exec = file_name;
            }
        }

        /// <summary>
        /// Works the same way as SetCbmcPath, but for the HW-CBMC executable.
        /// </summary>
        private void SetHWCbmcPath(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".exe";
            dlg.Filter = "exe file (.exe)|*.exe";
            if (dlg.ShowDialog() == true)
            {
                string file_name = dlg.FileName;
                HENV_HW_CBMC_TBOX.Text = file_name;
                MyDataBase.hw_cbmc_exec = file_name;
            }
        }

        /// <summary>
        /// Works the same way as SetCbmcPath, but for the SATABS executable.
        /// </summary>
        private void SetSatabsPath(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".exe";
            dlg.Filter = "exe file (.exe)|*.exe";
            if (dlg.ShowDialog() == true)
            {
                string file_name = dlg.FileName;
                ENV_SATABS_TBOX.Text = file_name;
                MyDataBase.satabs_exec = file_name;
            }
        }

        /// <summary>
        /// HW-CBMC shows the module and bound fields, SATABS shows the model-checker combo box, and
        /// CBMC hides both. The module and bound text are cleared when hidden, so closing after
        /// choosing CBMC or SATABS saves them as empty. Any other checker name leaves visibility as
        /// it was.
        /// </summary>
        private void selected_checker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem cc = (ComboBoxItem)selected_checker.SelectedItem;
            String cur_sel_checker = (string)cc.Content;
            if (cur_sel_checker == "CBMC")
            {
 
                Module.Visibility = Visibility.Hidden;
                ModuletextBox.Visibility = Visibility.Hidden;
                ModuletextBox.Text = "";
                BoundTextBox.Visibility = Visibility.Hidden;
                BoundTextBox.Text = "";
                BoundLabel.Visibility = Visibility.Hidden;
                selected_m_c_combobox.Visibility = Visibility.Hidden;

                model_checker_label.Visibility = Visibility.Hidden;

            }
            else if (cur_sel_checker == "HW-CBMC")
            {
                Module.Visibility = Visibility.Visible;
                ModuletextBox.Visibility = Visibility.Visible;
                BoundTextBox.Visibility = Visibility.Visible;
                BoundLabel.Visibility = Visibility.Visible;
                selected_m_c_combobox.Visibility = Visibility.Hidden;

                model_checker_label.Visibility = Visibility.Hidden;
            }
            else if (cur_sel_checker == "SATABS")
            {
                Module.Visibility = Visibility.Hidden;
                ModuletextBox.Visibility = Visibility.Hidden;
                ModuletextBox.Text = "";
                BoundTextBox.Visibility = Visibility.Hidden;
                BoundTextBox.Text = "";
                BoundLabel.Visibility = Visibility.Hidden;
                selected_m_c_combobox.Visibility = Visibility.Visible;

                model_checker_label.Visibility = Visibility.Visible;
            }
        }

    }


    class InterfaceToGTKWave
    {
        public InterfaceToGTKWave()
        {

        }

        /// <summary>
        /// Starts gtkwave.exe found by normal executable lookup, since no full path is given. It
        /// then blocks until the process closes its output streams, because both streams are read
        /// to the end, stderr on another thread so that neither pipe can fill up and block it.
        /// </summary>
        public static void LaunchGTKWave(String options)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.Arguments = options;
            p.StartInfo.FileName = "gtkwave.exe";
            p.StartInfo.CreateNoWindow = false;
            // UseShellExecute must be false for standard output and error to be redirected. With
            // no WorkingDirectory set, the child inherits this process's current directory.
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.RedirectStandardOutput = true;
            String error_message = "";
            try
            {
                p.Start();
            }
            catch(Exception e)
            {
                error_message = "An exception has occured while trying to invoke gtkwave.exe. " +
                    "\nException message: " + e.Message + ". " +
                    "\nPlease make sure that everything is set accordingly, such as the path for gtkwave.exe.";
                // Start failures such as a missing executable are reported here. The method then
                // returns without reading any output.
                System.Windows.Forms.MessageBox.Show(error_message, MyDataBase.error_message_header,
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
                p.Dispose();
                return;
            }
            System.IO.StreamReader r = p.StandardOutput;
            System.IO.StreamReader error_stream = p.StandardError;
            // Standard error is read in a background task while standard output is read on this
            // thread. A full error pipe therefore cannot stall the child while this thread waits
            // on output.
            System.Threading.Tasks.Task<string> error_text = error_stream.ReadToEndAsync();
            string result = r.ReadToEnd();
            // Result waits for the error task to finish, which happens once the child closes its
            // error stream.
            error_message = error_text.Result;
            p.Dispose();
            // Only text written to standard error is reported. The exit code is not read, so a
            // failing run with no error output shows nothing.
            if (error_message != "" && error_message != null)
            {
                System.Windows.Forms.MessageBox.Show(error_message, MyDataBase.error_message_header,
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
               
            }


        }

        /// <summary>
        /// The name is fixed and relative, so every display reuses and overwrites one file in the
        /// current directory.
        /// </summary>
        static String script_name = "tcl_temp_script";

        public static void DisplayDumFileInGTKWave(String file)
        {
           
            String script = GenerateDefaultScript(file);
            CreateScriptFile(script_name, script);
            // Recorded so that DeleteTempFiles removes it when the session ends.
            MyDataBase.tcl_script = script_name;
            // The script name is passed relative. gtkwave.exe finds it because it inherits the
            // current directory in which CreateScriptFile wrote it.
            LaunchGTKWave("--script=" + script_name);
        }

        /// <summary>
        /// Builds a Tcl script for GTKWave that loads the dump file, collects every facility name
        /// and adds them all as signals. The path is inserted inside double quotes with a
        /// backslash before each character that Tcl substitutes there, so it is read as written.
        /// </summary>
        public static String GenerateDefaultScript(String file)
        {
            // Each backslash, bracket, dollar sign and double quote gets a backslash before it.
            // For example, C:\d\a[1].vcd becomes C:\\d\\a\[1\].vcd. The loop then runs i from 0 to
            // getNumFacs minus one and adds every facility name.
            String script = "gtkwave::loadFile \"" + System.Text.RegularExpressions.Regex.Replace(file, @"[\\\[\]$""]", @"\$0") + "\"\n"
                + "set sig_list [list]\n"
                + "set nfacs [ gtkwave::getNumFacs ]\n"
                + "for {set i 0} {$i < $nfacs } {incr i} {\n"
                + "set facname [ gtkwave::getFacName $i ]\n"
                + "lappend sig_list \"$facname\"\n"
                + "puts \"$i: $facname\"\n"
                + "}\n"
                + "set num_added [gtkwave::addSignalsFromList $sig_list]";
            return script;
        }

        /// <summary>
        /// An existing file is overwritten, so each trace gets a script for its own dump file;
        /// DisplayDumFileInGTKWave has it deleted when the session ends. The file name is
        /// relative, so it resolves against the process's current directory.
        /// </summary>
        public static void CreateScriptFile(string filename, String tobewritten)
        {
            // CreateText creates the file or truncates an existing one and writes UTF-8. WriteLine
            // adds a final newline after the script, and Close flushes it so the script is
            // complete before GTKWave reads it.
            System.IO.StreamWriter streamWriter = System.IO.File.CreateText(filename);

            streamWriter.WriteLine(tobewritten);
            streamWriter.Close();
        }
    }
}
