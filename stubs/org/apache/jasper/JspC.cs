// Stand-in for Tomcat's org.apache.jasper.JspC (the JSP compiler, which cannot be had here): it reports each JSP
// page it was given as not translated, and sets the exit status (1: pages given but not translated, 2: no page given).
using System;

namespace org.apache.jasper
{
    public class JspC
    {
        public static void main(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                Console.Error.WriteLine("JspC stand-in: no JSP file given");
                Console.Error.WriteLine("Usage: jspc <jsp files>");
                Environment.ExitCode = 2;
                return;
            }
            foreach (string page in args)
                Console.Out.WriteLine("JspC stand-in: " + page + ": not translated, this build has no JSP compiler");
            Environment.ExitCode = 1;
        }
    }
}
