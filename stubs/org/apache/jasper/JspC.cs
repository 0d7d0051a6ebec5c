// Stand-in for Tomcat's org.apache.jasper.JspC (the JSP compiler, which cannot be had here): it reads JspC's
// command line, reports each JSP page it was given as not translated, and sets the exit status
// (1: pages given but not translated, 2: no page given).
using System;
using System.Collections.Generic;
using System.IO;

namespace org.apache.jasper
{
    public class JspC
    {
        /// <summary>JspC options followed by a value.</summary>
        private static readonly string[] OptionsWithValue =
            { "-d", "-dd", "-p", "-c", "-uribase", "-uriroot", "-webinc", "-webxml", "-ieplugin" };

        public static void main(string[] args)
        {
            List<string> pages = new List<string>();
            bool options = true;
            for (int i = 0; i < (args?.Length ?? 0); i++)
            {
                string arg = args[i];
                if (options && arg == "--")
                {
                    options = false;
                }
                else if (options && arg == "-webapp")
                {
                    if (++i >= args.Length)
                    {
                        Usage("-webapp needs a directory");
                        return;
                    }
                    if (!Directory.Exists(args[i]))
                    {
                        Usage("-webapp " + args[i] + ": no such directory");
                        return;
                    }
                    string[] found = Directory.GetFiles(args[i], "*.jsp", SearchOption.AllDirectories);
                    Array.Sort(found, StringComparer.Ordinal);
                    pages.AddRange(found);
                }
                else if (options && Array.IndexOf(OptionsWithValue, arg) >= 0)
                {
                    if (++i >= args.Length)
                    {
                        Usage(arg + " needs a value");
                        return;
                    }
                }
                else if (options && arg.StartsWith("-") && arg.Length > 1)
                {
                    if (arg != "-q" && arg != "-mapped" && !arg.StartsWith("-v") && !arg.StartsWith("-die"))
                        Console.Error.WriteLine("JspC stand-in: unknown option " + arg + " ignored");
                }
                else
                {
                    pages.Add(arg);
                }
            }
            if (pages.Count == 0)
            {
                Usage("no JSP file given");
                return;
            }
            foreach (string page in pages)
                Console.Out.WriteLine("JspC stand-in: " + page + ": not translated, this build has no JSP compiler");
            Console.Out.Flush();
            Environment.ExitCode = 1;
        }

        private static void Usage(string problem)
        {
            Console.Error.WriteLine("JspC stand-in: " + problem);
            Console.Error.WriteLine("Usage: jspc <options> [--] <jsp files>   (options: -webapp <dir>, -d <dir>, -dd <dir>, -p <package>, -c <class>,");
            Console.Error.WriteLine("       -uribase <dir>, -uriroot <dir>, -webinc <file>, -webxml <file>, -ieplugin <clsid>, -q, -v[#], -mapped, -die[#])");
            Environment.ExitCode = 2;
        }
    }
}
