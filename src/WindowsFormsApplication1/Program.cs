/*
 * Runs the form on an STA thread and shows the message of any unhandled UI-thread exception in a
 * message box.
 */
using System;
using System.Windows.Forms;
namespace WindowsFormsApplication1
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.ThreadException += (sender, e) => MessageBox.Show(e.Exception.Message);
            Application.Run(new Form1());
        }
    }
}
