/*
 * Shows one claim's error trace as rows of Statement objects in StmtGrid. ClaimCode selects which
 * sub-traces in MyDataBase.ClaimCodeToFunctionToTrace this viewer uses. A row that calls a
 * function can be expanded, which inserts its stored sub-trace after the row, or collapsed, which
 * removes the rows up to the matching return and stores them back for the next expansion.
 * Selecting a row highlights its source line, passes the variable state at that step to the state
 * viewer, and may draw a bar through SignalDraw. Expansion and collapse edit StmtGrid.ItemsSource
 * in place, so it must be a List<Statement>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.VisualStudio.Shell;
using EnvDTE;
using Process = System.Diagnostics.Process;
using System.Diagnostics;

namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// Interaction logic for TraceViewerControl.xaml
    /// </summary>
    public partial class TraceViewerControl : UserControl
    {
        public Dictionary<Tuple<string, int, int>, List<Statement>> FunctionToTrace = new Dictionary<Tuple<string, int, int>, List<Statement>>();
        private string claim_code = null; // identifies a particular SingleClaimTraceViewer

        /// <summary>
        /// Must be set before expanding or collapsing, because both index
        /// ClaimCodeToFunctionToTrace with it.
        /// </summary>
        public string ClaimCode
        {
            get
            {
                return claim_code;
            }
            set
            {
                claim_code = value;
            }
        }

        public TraceViewerControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Climbs the visual tree from the clicked button to the enclosing DataGrid, then acts on
        /// the grid's selected row, not on the button's own row. "[+]" expands and "[-]" collapses;
        /// any other content does nothing. With no selection, or with no DataGrid above the button,
        /// nothing happens.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Visual visual = sender as Visual;
            while (visual != null)
            {
                if (visual is DataGrid)
                {
                    DataGrid grid = (DataGrid)(visual);
                    Statement st = new Statement();
                    int index = StmtGrid.SelectedIndex;
                    if (index == -1)
                        return;
                    st = (Statement)grid.Items[index];
                    Button b = (Button)sender;
                    if (b.Content.ToString() == "[+]")
                    {
                        ExpandFunction(st, index);
                    }
                    else if (b.Content.ToString() == "[-]")
                    {
                        CollapseFunction(st, index);
                    }
                    return;
                }
                else
                {
                    // A parent that is not a Visual yields null and ends the search without
                    // action.
                    visual = VisualTreeHelper.GetParent(visual) as Visual;
                }
            }
        }

        /// <summary>
        /// Same tree walk as button1_Click, but always collapses the selected row.
        /// </summary>
        private void OnCollapsed(object sender, RoutedEventArgs e)
        {
            Visual visual = sender as Visual;
            while (visual != null)
            {
                if (visual is DataGrid)
                {
                    DataGrid grid = (DataGrid)(visual);
                    Statement st = new Statement();
                    int index = StmtGrid.SelectedIndex;
                    if (index == -1)
                        return;
                    st = (Statement)grid.Items[index];
                    CollapseFunction(st, index);
                    return;
                }
                else
                {
                    visual = VisualTreeHelper.GetParent(visual) as Visual;
                }
            }
        }

        /// <summary>
        /// Same tree walk as button1_Click, but always expands the selected row.
        /// </summary>
        private void OnExpanded(object sender, RoutedEventArgs e)
        {
            Visual visual = sender as Visual;
            while (visual != null)
            {
                if (visual is DataGrid)
                {
                    DataGrid grid = (DataGrid)(visual);
                    Statement st = new Statement();
                    int index = StmtGrid.SelectedIndex;
                    if (index == -1)
                        return;
                    st = (Statement)grid.Items[index];
                    ExpandFunction(st, index);
                    return;
                }
                else
                {
                    visual = VisualTreeHelper.GetParent(visual) as Visual;
                }
            }
        }

        /// <summary>
        /// Follows the trace to its deepest step by expanding the last row while it is a call with
        /// a stored sub-trace. Each expansion appends rows after the current last row, so the new
        /// last row is checked on the next pass. For example, with rows [a, call f], expanding f
        /// appends f's rows; if f's last row is call g, g is expanded next. The loop ends on the
        /// first pass that adds nothing, and the final row is selected. An empty grid returns at
        /// once.
        /// </summary>
        public void ExpandUntilReachingPropertyState()
        {
            // Expand latest calls to function in trace, until reaching the property source code line where error occured.
            bool best_effort = true;
            while (best_effort)
            {

                int index = StmtGrid.Items.Count - 1;
                if (index < 0)
                    return;
                Statement st = new Statement();
                st = (Statement)StmtGrid.Items[index];
                // The loop ends when no rows were added after the last row: it is not a call, or
                // it is a call with no stored sub-trace to expand.
                if (st.Function_call != "")
                    ExpandFunction(st, index);
                if (StmtGrid.Items.Count - 1 == index)
                {
                    best_effort = false;
                    StmtGrid.SelectedIndex = index;
                }
            }
        }


        /// <summary>
        /// A call occurrence is identified by its function name, line and step, so separate calls
        /// of one function keep separate sub-traces. The stored rows are inserted right after the
        /// call row, and the row is flagged as expanded. For example, index 3 with a 5-row
        /// sub-trace fills rows 4 to 8. Calls without a stored sub-trace leave the grid unchanged.
        /// </summary>
        public void ExpandFunction(Statement st, int index)
        {
            if (st == null)
                return;
            if (st.Function_call == "")
                return;
            Tuple<string, int, int> t = new Tuple<string, int, int>(st.Function_call, st.Line, st.Step);
            // Avoid listing automatically the same sub-trace (It solves the problem of recursive calls)
            if (!MyDataBase.ClaimCodeToFunctionToTrace[claim_code].ContainsKey(t))
                return;
            List<Statement> sub_trace = MyDataBase.ClaimCodeToFunctionToTrace[claim_code][t];

            List<Statement> source = (List<Statement>)StmtGrid.ItemsSource;
            source[index].IsExpanded = true;
            // The inserted rows are the same Statement objects as in the stored list, so their
            // IsExpanded flags are shared with it.
            source.InsertRange(index + 1, sub_trace);
            List<Statement> res = (List<Statement>)StmtGrid.ItemsSource;

            // The list does not notify the grid of changes, so the view must be refreshed after
            // editing it.
            StmtGrid.Items.Refresh();
            DataGridRow row = new DataGridRow();
            row = (DataGridRow)StmtGrid.ItemContainerGenerator.ContainerFromItem(StmtGrid.SelectedItem);
            // The selected row has no container when virtualization has not generated it. Updating
            // layout and scrolling row index into view brings it on screen.
            if (row == null)
            {
                StmtGrid.UpdateLayout();
                StmtGrid.ScrollIntoView(StmtGrid.Items[index]);
                row = (DataGridRow)StmtGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
        }


        /// <summary>
        /// Removes the rows that follow the call row, up to and including the first row whose
        /// Function_return and Line match the return recorded in MyDataBase.CallToReturn. Without a
        /// recorded return, every row to the end is removed. For example, index 2 with its return
        /// at row 6 collects rows 3 to 6, sets end_index to 6, and calls RemoveRange(3, 4).
        /// </summary>
        public void CollapseFunction(Statement st, int index)
        {
            if (st == null)
                return;
            if (st.Function_call == "")
                return;
            Tuple<string, int, int> t = new Tuple<string, int, int>(st.Function_call, st.Line, st.Step);
            // Avoid listing automatically the same sub-trace (It solves the problem of recursive calls)
            if (!MyDataBase.ClaimCodeToFunctionToTrace[claim_code].ContainsKey(t))
                return;
            int len = MyDataBase.ClaimCodeToFunctionToTrace[claim_code].Count;

            List<Statement> source = (List<Statement>)StmtGrid.ItemsSource;
            source[index].IsExpanded = false;

            // This placeholder is never compared, because signal_available stays false unless a
            // real return is found.
            Tuple<string, int, int> end_signal = new Tuple<string, int, int>("", 0, 0);
            bool signal_available = false;
            if (MyDataBase.CallToReturn.ContainsKey(t))
            {
                // find the step which signals the end of st
                end_signal = MyDataBase.CallToReturn[t];
                signal_available = true;
            }

            int end_index = index;
            List<Statement> items_to_remove = new List<Statement>();

            for (int i = index + 1; i < source.Count; i++)
            {
                items_to_remove.Add(source[i]);
                end_index = i;
                if (signal_available)
                {
                    // return from the function, but filter out those which pop in result of implicit recursion (i.e catch at last return)
                    if (source[i].Function_return == end_signal.Item1 && source[i].Line == end_signal.Item2)
                        break;
                }
            }

            // store again all removed we will need it for re-expanding
            MyDataBase.ClaimCodeToFunctionToTrace[claim_code][t] = items_to_remove;

            // If index is the last row, nothing is collected, end_index stays index and no row
            // is removed.
            source.RemoveRange(index + 1, end_index - index);

            StmtGrid.Items.Refresh();
            // Scroll to the selected Line
            {
                // Scrolls to the grid's current selection rather than to the collapsed row.
                index = StmtGrid.SelectedIndex;
                DataGridRow row = new DataGridRow();
                row = (DataGridRow)StmtGrid.ItemContainerGenerator.ContainerFromItem(StmtGrid.SelectedItem);
                if (row == null)
                {
                    StmtGrid.UpdateLayout();
                    StmtGrid.ScrollIntoView(StmtGrid.Items[index]);
                    row = (DataGridRow)StmtGrid.ItemContainerGenerator.ContainerFromIndex(index);

                }

            }
        }



        private void MyToolWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Claim st = new Claim();
            st.File = "";
            st.Statement = "";
            List<Claim> l = new List<Claim>();
            l.Add(st);
        }

        private void radioButton1_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void button1_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {

        }

        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void listView1_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {

        }

        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            List<Claim> ss = new List<Claim>();
            for (int i = 0; i < 10; i++)
            {
                ss.Add(new Claim { Statement = "st", File = "FL", Line = i });
            }
            StmtGrid.ItemsSource = ss;
        }

        private void StmtGrid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void MyToolWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Highlights the selected step's source line and sends the state of all tracked variables
        /// at that step, with its call stack and ClaimCode, to the state viewer. The window active
        /// on entry is then activated again, the selection is restored, and focus moves on from the
        /// row. When the row's variable name contains "timeframe", a bar is drawn at its integer
        /// value times SignalDraw.time_slot_width. A value that fails to parse counts as 0.
        /// </summary>
        private void StmtGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Show state at this step
            EnvDTE.Window this_w = InterfaceToVS.DTE.ActiveWindow;
            Statement st = new Statement();
            int index = StmtGrid.SelectedIndex;
            if (index == -1)
                return;
            st = (Statement)StmtGrid.Items[index];
            if (st == null)
                return;

            InterfaceToVS.SelectLine(st.Line, st.File);

            Dictionary<string, string> state = MyDataBase.VarHistory.GetStateAtStep(st.Step);
            InterfaceToVS.SetSourceForStateViewer(state, st.call_stack, ClaimCode);

            int index_stack = StmtGrid.SelectedIndex;
            this_w.Activate();
            int index_stack2 = StmtGrid.SelectedIndex;

            // Restores the selection to the row chosen on entry, after the window activation.
            StmtGrid.SelectedIndex = index;

            DataGridRow row = (DataGridRow)StmtGrid.ItemContainerGenerator.ContainerFromItem(StmtGrid.Items[index]);
            if (row == null)
                return;
            row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

            // Shifts SignalDraw.start by 30 on every selection that reaches this point, whether or
            // not a bar is drawn.
            SignalDraw.start += 30;

            string name = st.Variable;
            string str_state = st.Value;
            int val;
            bool res = Int32.TryParse(str_state, out val);
            if (name != null && name.Contains("timeframe"))
            {
                SignalDraw.DrawBar(ref SignalDraw.my_grid, val * SignalDraw.time_slot_width);
            }
        }
    }
}
