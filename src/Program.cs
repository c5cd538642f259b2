/*
 * Starts the program by running the main form until it closes.
 */
using System.Windows.Forms;

namespace WMConnectionRegistryModifier
{
    static class Program
    {
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
