using Microsoft.VisualStudio.PlatformUI;

namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// A modal dialog of the IDE, shown by VerificationTask.ShowModalDialog.
    /// </summary>
    public class MyModalDialogWindow : DialogWindow
    {
        public MyModalDialogWindow()
        {
            Title = MyDataBase.CPROVERName;
        }
    }
}
