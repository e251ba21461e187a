namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// Shows the variable values and the call stack at the step selected in the Trace Viewer.
    /// </summary>
    public partial class StateViewerControl : System.Windows.Controls.UserControl
    {
        public StateViewerControl()
        {
            InitializeComponent();
        }
    }
}
