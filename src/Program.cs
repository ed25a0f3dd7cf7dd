using System;
using System.Windows.Forms;

namespace ZappRToolkit
{
    /// <summary>
    /// Starts the compiler: "source.zpr dest.zpc [-optimize]" compiles from the command line,
    /// anything else opens the compiler window.
    /// </summary>
    static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length >= 2)
            {
                Form1 form = new Form1();
                form.CmdMode = true;
                form.Sourcefile = args[0];
                form.DestinationFile = args[1];
                form.Optimize = args.Length > 2 && args[2] == "-optimize";
                form.DoCompile();
                return;
            }

            Application.Run(new Form1());
        }
    }
}
