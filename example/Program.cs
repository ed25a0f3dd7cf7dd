using System;
using System.Collections.Generic;
using System.IO;

namespace ZappRToolkit.Example
{
    /// <summary>
    /// Example caller of the toolkit's library parts: prints the commands that ZPRParser or
    /// ZPCParser read from a .zpr or .zpc file, or opens the IPS conversion dialog on an .ips file.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string path = args.Length == 1 ? args[0] : "";
            try
            {
                switch (Path.GetExtension(path).ToLower())
                {
                    case ".zpr":
                        ZPRParser zpr = new ZPRParser(path);
                        zpr.StartZPR();
                        Print(zpr.List);
                        break;
                    case ".zpc":
                        ZPCParser zpc = new ZPCParser();
                        zpc.Filename = path;
                        zpc.Start();
                        Print(zpc.List);
                        break;
                    case ".ips":
                        frmIPSConverter dialog = new frmIPSConverter();
                        dialog.Filename = path;
                        dialog.Title = Path.GetFileNameWithoutExtension(path);
                        dialog.ShowDialog();
                        break;
                    default:
                        Console.WriteLine("Usage: ZappRToolkit.Example.exe file.zpr|file.zpc|file.ips");
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// One line per command: its type name and property values, byte arrays as their length.
        /// </summary>
        static void Print(List<object> list)
        {
            foreach (object command in list)
            {
                string line = command.GetType().Name;
                foreach (System.Reflection.PropertyInfo property in command.GetType().GetProperties())
                {
                    object value = property.GetValue(command);
                    line += " " + property.Name + "=" + (value is byte[] ? ((byte[])value).Length + " bytes" : value);
                }
                Console.WriteLine(line);
            }
        }
    }
}
