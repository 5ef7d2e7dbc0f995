// The short host example for the CAD API stand-in: it does the CAD host's part for a plug-in.
// It loads the plug-in assembly, creates and initializes each IExtensionApplication in it, runs
// the [CommandMethod] whose name is typed at "Command:" until the end of input or QUIT, handling
// the windows' messages while it waits, and then terminates the applications.
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Host
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono Host.exe <plug-in assembly>");
                return 2;
            }

            Assembly plugin = Assembly.LoadFrom(args[0]);
            List<IExtensionApplication> applications = plugin.GetTypes()
                .Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (IExtensionApplication)Activator.CreateInstance(t, true)).ToList();
            Dictionary<string, MethodInfo> commands = plugin.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .Where(m => m.IsDefined(typeof(CommandMethodAttribute), false))
                .ToDictionary(m => m.GetCustomAttribute<CommandMethodAttribute>().GlobalName, StringComparer.OrdinalIgnoreCase);
            applications.ForEach(a => a.Initialize());

            string line;
            while ((line = ReadLine("Command: ")) != null && !line.Trim().Equals("QUIT", StringComparison.OrdinalIgnoreCase))
            {
                string name = line.Trim();
                MethodInfo command;
                if (name.Length == 0)
                {
                    continue;
                }
                if (!commands.TryGetValue(name, out command))
                {
                    Console.WriteLine("Unknown command \"{0}\". Commands: {1}", name, string.Join(", ", commands.Keys));
                    continue;
                }
                try
                {
                    command.Invoke(null, null);
                }
                catch (TargetInvocationException ex)
                {
                    Console.WriteLine("{0} failed: {1}", name, ex.InnerException.Message);
                }
            }

            applications.ForEach(a => a.Terminate());
            return 0;
        }

        /// <summary>
        /// Shows the prompt and waits for the next line, handling the windows' messages meanwhile
        /// so that the palette and its timer live on. Null at the end of input.
        /// </summary>
        static string ReadLine(string prompt)
        {
            Console.Write(prompt);
            Task<string> line = Task.Run(() => Console.ReadLine());
            while (!line.Wait(20))
            {
                Application.DoEvents();
            }
            return line.Result;
        }
    }
}
