using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using ZalnoRia.CPROVER_Plugin;

namespace TextMark
{
    /// <summary>
    /// Creates a TextMark for every document text view, and defines the layer it draws into.
    /// </summary>
    [Export(typeof(IWpfTextViewCreationListener))]
    [ContentType("text")]
    [TextViewRole(PredefinedTextViewRoles.Document)]
    internal sealed class TextMarkFactory : IWpfTextViewCreationListener
    {
        [Export(typeof(AdornmentLayerDefinition))]
        [Name("TextMark")]
        [Order(After = PredefinedAdornmentLayers.Selection, Before = PredefinedAdornmentLayers.Text)]
        public AdornmentLayerDefinition editorAdornmentLayer = null;

        public void TextViewCreated(IWpfTextView textView)
        {
            // TextMark reads MyDataBase, whose fields need the loaded package.
            IVsShell shell = (IVsShell)ServiceProvider.GlobalProvider.GetService(typeof(SVsShell));
            Guid packageGuid = new Guid(GuidList.guidCPROVER_PluginPkgString);
            IVsPackage package;
            shell.LoadPackage(ref packageGuid, out package);

            new TextMark(textView);
        }
    }
}
