using System;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace CheckListeningPort
{
    class Program
    {
        /// <summary>
        /// The exit code is 0 for a free port or one held by the expected server, 1 for bad
        /// arguments and 2 for a conflict.
        /// </summary>
        private const int RETURN_PASS = 0;
        private const int RETURN_FAIL = 1;
        private const int RETURN_FAIL_PORT_CONFLICT = 2;

        private const String NETSTAT = "netstat";
        private const String NETSTAT_ARGS = "-ano";

        static int Main(string[] args)
        {
            int argsCount = args.Length;

            if (argsCount == 0)
            {
                Console.WriteLine("argsCount : 0");
                return RETURN_FAIL;
            }
            else if (argsCount >= 2)
            {
                Console.WriteLine("argsCount : 2 or more");
                return RETURN_FAIL;
            }

            int portNumber = -1;
            try
            {
                // Non-numeric or out-of-range text throws and is caught below; no check against
                // the 0 to 65535 port range is made.
                portNumber = Convert.ToInt32(args[0]);
                Console.WriteLine("Port Number : " + portNumber);
            }
            catch
            {
                Console.WriteLine("input port number is not integer.");
                return RETURN_FAIL;
            }

            Process process = new Process();
            StreamReader sr;

            ProcessStartInfo psi = new ProcessStartInfo(NETSTAT);
            psi.Arguments = NETSTAT_ARGS;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.CreateNoWindow = true;
            process.StartInfo = psi;
            process.Start();

            sr = process.StandardOutput;

            bool hasSamePort = false;
            String processName = null;
            String line;
            while ((line = sr.ReadLine()) != null)
            {
                if (ExactMatch(line, "TCP") && ExactMatch(line, "0.0.0.0:" + portNumber))
                {
                    try
                    {
                        // With -ano the columns are protocol, local address, foreign address,
                        // state and PID, so index 4 is the PID.
                        processName = Process.GetProcessById(Convert.ToInt32(line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries)[4])).ProcessName;
                    }
                    catch
                    {
                        // The process ended after netstat ran: its name is unknown, so it is not
                        // taken for the print server.
                        processName = "";
                    }
                    hasSamePort = true;
                    break;
                }
            }
            sr.Close();
            process.Close();

            String userDefinedPortNumber = RegistryValue.GetUserDefinedPortNumber();

            if (!hasSamePort)
            {
                Console.WriteLine("There is no same port.");
                return RETURN_PASS;
            }
            else if (userDefinedPortNumber.Equals(args[0]) && processName.Equals("javaw"))
            {
                Console.WriteLine("There is a same port. But It is binded to Printing Server.");
                return RETURN_PASS;
            }
            else
            {
                Console.WriteLine("There is a same port. And It is binded another server.");
                return RETURN_FAIL_PORT_CONFLICT;
            }
        }

        static bool ExactMatch(string input, string match)
        {
            // Escaping makes the dots in an address literal.
            return Regex.IsMatch(input, string.Format(@"\b{0}\b", Regex.Escape(match)));
        }
    }
}
