/*
 * Hooks the plugin into Visual Studio at package load. Initialize publishes the instance in
 * THIS_Package, resets the claim list, then binds eight command IDs to handlers, most of which
 * delegate to VerificationSession, MyUtil or InterfaceToVS. Verify All Claims keeps the
 * VerificationActive flag and the background status raised for the whole batch. Abort clears
 * KeepVerifyingClaims and kills the checker process. Options resets every claim once its dialog
 * closes, and Dispose removes temporary files before the package goes away.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// The package that Visual Studio loads. It registers the commands of the CPROVER menu and of
    /// the Verification toolbar (CPROVER_Plugin.vsct) and the four tool windows.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideToolWindow(typeof(TraceViewerWindow), MultiInstances = true)]
    [ProvideToolWindow(typeof(StateViewerWindow), MultiInstances = true)]
    [ProvideToolWindow(typeof(WaveViewerWindow))]
    [ProvideToolWindow(typeof(ClaimViewerWindow))]
    [Guid(GuidList.guidCPROVER_PluginPkgString)]
    public sealed class CPROVER_Plugin_Package : Package
    {
        /// <summary>
        /// The loaded package. MyDataBase builds its ErrorListProvider on it, so it is set before
        /// anything touches MyDataBase.
        /// </summary>
        public static CPROVER_Plugin_Package THIS_Package = null;

        protected override void Initialize()
        {
            base.Initialize();
            THIS_Package = this;
            MyDataBase.ResetClaimList();

            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // Without the menu command service no command is added, so the menu and toolbar
            // entries get no handlers.
            if (null != mcs)
            {
                AddCommand(mcs, PkgCmdIDList.cmdidShowClaims, (s, e) => VerificationSession.GenerateClaimsForFunction(true));
                AddCommand(mcs, PkgCmdIDList.cmdidShowClaimsOfSelectedFunction, (s, e) => VerificationSession.GenerateClaimsForThisFunction());
                AddCommand(mcs, PkgCmdIDList.cmdidVerifyFunction, (s, e) => VerificationSession.VerifyFunction());
                AddCommand(mcs, PkgCmdIDList.cmdidVerifySelectedFunction, (s, e) => VerificationSession.VerifyThisFunction());
                AddCommand(mcs, PkgCmdIDList.cmdidVerifyAllClaims, VerifyAllClaimsCallback);
                AddCommand(mcs, PkgCmdIDList.cmdidAbort, AbortCallback);
                AddCommand(mcs, PkgCmdIDList.cmdidOptions, OptionsCallback);
                // Only Generate Test gets a BeforeQueryStatus handler, which lets InterfaceToVS
                // set the command's state each time the IDE asks for it before showing the
                // command.
                AddCommand(mcs, PkgCmdIDList.cmdidGenerateTest, (s, e) => MyUtil.GenerateTestFromTrace())
                    .BeforeQueryStatus += InterfaceToVS.OnBeforeQueryStatus;
            }
        }

        /// <summary>
        /// Combines the ID with the command-set GUID, registers the command and returns it, so a
        /// caller can attach status handlers as Generate Test does.
        /// </summary>
        private static OleMenuCommand AddCommand(OleMenuCommandService mcs, uint cmdid, EventHandler handler)
        {
            CommandID menuCommandID = new CommandID(GuidList.guidCPROVER_PluginCmdSet, (int)cmdid);
            OleMenuCommand menuItem = new OleMenuCommand(handler, menuCommandID);
            mcs.AddCommand(menuItem);
            return menuItem;
        }

        /// <summary>
        /// The steps run in order on the calling thread: the claim display is refreshed while
        /// VerificationActive is still true, and only then are the flag and the background status
        /// turned off.
        /// </summary>
        private void VerifyAllClaimsCallback(object sender, EventArgs e)
        {
            InterfaceToVS.ActivateBackGroundVerificationStatus();
            MyDataBase.VerificationActive = true;
            VerificationSession.VerifyAllClaims();
            InterfaceToVS.DisplayListClaimsInClaimDisplay();
            MyDataBase.VerificationActive = false;
            InterfaceToVS.DeactivateBackGroundVerificationStatus();
        }

        // Stops the running checker and, during Verify All Claims, the batch after that claim.
        private void AbortCallback(object sender, EventArgs e)
        {
            MyDataBase.KeepVerifyingClaims = false;
            VerificationTask.KillToolProcess();
        }

        private void OptionsCallback(object sender, EventArgs e)
        {
            // A fresh OptionWindow is built each time and kept in MyDataBase.opt_window;
            // ShowDialog blocks until the user closes it, so the claims are reset only after the
            // options are final.
            MyDataBase.opt_window = new OptionWindow();
            MyDataBase.opt_window.ShowDialog();
            // Changed options make every claim unchecked again.
            MyDataBase.InvalidateClaims();
        }

        protected override void Dispose(bool disposing)
        {
            // Temporary files are deleted before the base class disposes the package.
            MyUtil.DeleteTempFiles();
            base.Dispose(disposing);
        }
    }
}
