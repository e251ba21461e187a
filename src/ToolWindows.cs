/*
 * Declares four tool windows; each constructor sets a caption and creates the WPF control the
 * window shows as its Content. The Guid on each class identifies the window to the shell. The
 * package registers Trace Viewer and State Viewer with MultiInstances and the other two as single
 * instances.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// The tool windows of the package. InterfaceToVS finds them through FindToolWindow and casts
    /// their Content to the control each one hosts.
    /// </summary>
    [Guid("5ad262c9-7271-45c5-bf5d-6d451d5b26f9")]
    public class TraceViewerWindow : ToolWindowPane
    {
        public TraceViewerWindow() : base(null)
        {
            this.Caption = "Trace Viewer";
            base.Content = new TraceViewerControl();
        }
    }

    [Guid("643ca264-1fbc-43e3-9792-0d71e51a4a76")]
    public class StateViewerWindow : ToolWindowPane
    {
        public StateViewerWindow() : base(null)
        {
            this.Caption = "State Viewer";
            base.Content = new StateViewerControl();
        }
    }

    [Guid("cf36d681-cf8c-4fda-919a-6be9bdd81d9b")]
    public class WaveViewerWindow : ToolWindowPane
    {
        public WaveViewerWindow() : base(null)
        {
            this.Caption = "Wave Viewer";
            base.Content = new WaveViewerControl();
        }
    }

    [Guid("9b59c954-fcdb-4f7d-887e-79f690279ae8")]
    public class ClaimViewerWindow : ToolWindowPane
    {
        public ClaimViewerWindow() : base(null)
        {
            this.Caption = "Properties";
            // The window captioned Properties hosts the ClaimViewer control.
            base.Content = new ClaimViewer();
        }
    }
}
