using System.Windows.Forms;

namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// Shows that a verification is running, until TerminateActivity closes it.
    /// </summary>
    public class Form1 : Form
    {
        public Form1()
        {
            Text = MyDataBase.CPROVERName;
            Width = 300;
            Height = 80;
            Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Fill });
        }

        public void TerminateActivity()
        {
            Close();
        }
    }
}
