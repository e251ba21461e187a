/*
 * Handles a WPF grid of verification claims and its context menu. Each handler starts from the
 * selected row, casts it to Claim and finds the same object in MyDataBase.ListClaims. That
 * object's Validity decides both what the row shows and which menu items are enabled.
 * VerificationSession and VerificationTask identify a claim by one key string built from its
 * Statement, Line and File, and the grid's items are refreshed after each Validity change.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;

using EnvDTE;
using EnvDTE80;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// This object defines the control that appears in the tool window.
    /// </summary>
    public partial class ClaimViewer : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the ClaimViewer class.
        /// </summary>
        public ClaimViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the selected claim's line and file through InterfaceToVS, then reactivates the
        /// window that was active before that call, reselects the row and moves focus on from it.
        /// </summary>
        private void StmtGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            EnvDTE.Window w = ((EnvDTE._DTE)InterfaceToVS.DTE).ActiveWindow;
            Claim cl = new Claim();
            int index = StmtGrid.SelectedIndex;

            if (index == -1) //If no item has been selected
                return;
            cl = (Claim)StmtGrid.Items[index];
            if (cl == null)
                return;

            InterfaceToVS.SelectLine(cl.Line, cl.File);
            w.Activate();
            StmtGrid.SelectedIndex = index;
            // ContainerFromItem gives null when the grid has no generated row for the item, and
            // focus is then left as it is.
            DataGridRow itemrow = (DataGridRow)StmtGrid.ItemContainerGenerator.ContainerFromItem(StmtGrid.Items[index]);
            if (itemrow == null)
                return;
            itemrow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        /// <summary>
        /// Toggles the selected claim: one still VALIDATING has its tool process killed and goes
        /// back to NOT_YET_VALIDATED; any other is marked VALIDATING and checked at once.
        /// </summary>
        private void StmtGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Claim cl = new Claim();
            int index = StmtGrid.SelectedIndex;

            if (index == -1) //If no item has been selected
                return;
            cl = (Claim)StmtGrid.Items[index];
            if (cl == null)
                return;

            string id = cl.Statement + cl.Line + cl.File;
            index = MyDataBase.ListClaims.IndexOf(cl);


            if (MyDataBase.ListClaims[index].Validity == VALIDITY_CODES.VALIDATING)
            {
                VerificationTask.KillToolProcess(id);
                MyDataBase.ListClaims[index].Validity = VALIDITY_CODES.NOT_YET_VALIDATED;
                StmtGrid.Items.Refresh();
            }
            else
            {
                index = MyDataBase.ListClaims.IndexOf(cl);
                MyDataBase.ListClaims[index].Validity = VALIDITY_CODES.VALIDATING;
                StmtGrid.Items.Refresh();

                // Result 1 gives VALIDATED_TRUE, -1 gives VALIDATED_FALSE and 0 gives
                // NOT_YET_VALIDATED; any other value leaves the claim marked VALIDATING. The index
                // is looked up again after the call instead of reusing the earlier one.
                int result = VerificationSession.VerifyThisClaim(id);
                if (result == 1)
                {
                    int claim_list_index = MyDataBase.ListClaims.IndexOf(cl);
                    MyDataBase.ListClaims[claim_list_index].Validity = VALIDITY_CODES.VALIDATED_TRUE;
                    StmtGrid.Items.Refresh();
                }
                else if (result == -1)
                {
                    int claim_list_index = MyDataBase.ListClaims.IndexOf(cl);
                    MyDataBase.ListClaims[claim_list_index].Validity = VALIDITY_CODES.VALIDATED_FALSE;
                    StmtGrid.Items.Refresh();
                }
                else if (result == 0)
                {
                    int claim_list_index = MyDataBase.ListClaims.IndexOf(cl);
                    MyDataBase.ListClaims[claim_list_index].Validity = VALIDITY_CODES.NOT_YET_VALIDATED;
                    StmtGrid.Items.Refresh();
                }
            }
        }

        /// <summary>
        /// Starts a check with the same result mapping as the double-click handler, but returns
        /// without change when the claim is already VALIDATING, so no second run starts from here.
        /// </summary>
        private void VerifySelectedClaim(object sender, System.Windows.RoutedEventArgs e)
        {
            Claim cl = new Claim();
            int index = StmtGrid.SelectedIndex;

            if (index == -1) //If no item has been selected
                return;
            cl = (Claim)StmtGrid.Items[index];
            if (cl == null)
                return;

            string id = cl.Statement + cl.Line + cl.File;
            index = MyDataBase.ListClaims.IndexOf(cl);

            if (MyDataBase.ListClaims[index].Validity == VALIDITY_CODES.VALIDATING)
            {
                return;
            }

            index = MyDataBase.ListClaims.IndexOf(cl);
            // The claim is marked VALIDATING before the call, which is the state the abort handler
            // and the context menu check for.
            MyDataBase.ListClaims[index].Validity = VALIDITY_CODES.VALIDATING;
            StmtGrid.Items.Refresh();

            int result = VerificationSession.VerifyThisClaim(id);
            if (result == 1)
            {
                int claim_list_index = MyDataBase.ListClaims.IndexOf(cl);
                MyDataBase.ListClaims[claim_list_index].Validity = VALIDITY_CODES.VALIDATED_TRUE;
                StmtGrid.Items.Refresh();
            }
            else if (result == -1)
            {
                int claim_list_index = MyDataBase.ListClaims.IndexOf(cl);
                MyDataBase.ListClaims[claim_list_index].Validity = VALIDITY_CODES.VALIDATED_FALSE;
                StmtGrid.Items.Refresh();
            }
            else if (result == 0)
            {
                int claim_list_index = MyDataBase.ListClaims.IndexOf(cl);
                MyDataBase.ListClaims[claim_list_index].Validity = VALIDITY_CODES.NOT_YET_VALIDATED;
                StmtGrid.Items.Refresh();
            }
        }

        /// <summary>
        /// Only a claim in VALIDATING has its tool process killed by key and is reset to
        /// NOT_YET_VALIDATED; in any other state nothing happens.
        /// </summary>
        private void AbortVerifOfSelectedClaim(object sender, System.Windows.RoutedEventArgs e)
        {
            Claim cl = new Claim();
            int index = StmtGrid.SelectedIndex;

            if (index == -1) //If no item has been selected
                return;
            cl = (Claim)StmtGrid.Items[index];
            if (cl == null)
                return;

            string id = cl.Statement + cl.Line + cl.File;
            index = MyDataBase.ListClaims.IndexOf(cl);

            if (MyDataBase.ListClaims[index].Validity == VALIDITY_CODES.VALIDATING)
            {
                VerificationTask.KillToolProcess(id);
                MyDataBase.ListClaims[index].Validity = VALIDITY_CODES.NOT_YET_VALIDATED;
                StmtGrid.Items.Refresh();
            }
        }

        private void GenerateTestForClaim(object sender, System.Windows.RoutedEventArgs e)
        {
            // No claim or index from the grid selection is passed along.
            MyUtil.GenerateTestFromTrace();
        }

        private void RefreshClaimList(object sender, System.Windows.RoutedEventArgs e)
        {
            VerificationSession.GenerateClaimsForFunction(true);
        }

        /// <summary>
        /// Runs as the context menu opens. With no row selected it returns early, and the items
        /// keep the enabled state they had last time.
        /// </summary>
        private void ContextMenuOpened(object sender, System.Windows.RoutedEventArgs e)
        {
            Claim cl = new Claim();
            int index = StmtGrid.SelectedIndex;

            if (index == -1) //If no item has been selected
                return;
            cl = (Claim)StmtGrid.Items[index];
            if (cl == null)
                return;

            string id = cl.Statement + cl.Line + cl.File;
            index = MyDataBase.ListClaims.IndexOf(cl);

            // Each flag goes straight into IsEnabled, so true enables: Abort only while
            // VALIDATING, Check only while not, and GenerateTest only for VALIDATED_FALSE.
            bool disable_AbortButton = (MyDataBase.ListClaims[index].Validity == VALIDITY_CODES.VALIDATING);
            bool disable_VerifyButton = (MyDataBase.ListClaims[index].Validity != VALIDITY_CODES.VALIDATING);
            bool disable_GenTestButton = (MyDataBase.ListClaims[index].Validity == VALIDITY_CODES.VALIDATED_FALSE);

            // Items are matched by Name; one with any other name keeps its current state.
            foreach (System.Windows.Controls.MenuItem item in StmtGrid.ContextMenu.Items)
            {
                if (item.Name == "Check")
                {
                    item.IsEnabled = disable_VerifyButton; 
                    continue;
                }
                if (item.Name == "Abort")
                {
                    item.IsEnabled = disable_AbortButton;
                    continue;
                }
                if (item.Name == "GenerateTest")
                {
                    item.IsEnabled = disable_GenTestButton;
                    continue;
                }
            }
        }
    }
}
