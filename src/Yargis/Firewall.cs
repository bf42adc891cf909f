// The game's Windows firewall tasks, done with the system's netsh tool; where the tool is missing they fail.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;

namespace Yargis
{
    public static class Firewall
    {
        private const string RuleName = "Yargis";

        /// <summary>Adds an inbound rule allowing the game. Returns the tool's exit code, 1 when it can't be run.</summary>
        public static int Add()
        {
            return RunNetsh("advfirewall firewall add rule name=\"" + RuleName + "\" dir=in action=allow enable=yes program=\"" + ProgramPath + "\"").ExitCode;
        }

        /// <summary>Removes the game's rule. Returns the tool's exit code, 1 when it can't be run.</summary>
        public static int Remove()
        {
            return RunNetsh("advfirewall firewall delete rule name=\"" + RuleName + "\" program=\"" + ProgramPath + "\"").ExitCode;
        }

        /// <summary>True when the firewall of the current profile is on; false when it is off or can't be asked.</summary>
        public static bool IsLocalFirewallRunning()
        {
            NetshResult result = RunNetsh("advfirewall show currentprofile state");
            return result.ExitCode == 0 && result.Output.IndexOf("ON", StringComparison.Ordinal) >= 0;
        }

        private static string ProgramPath
        {
            get { return Assembly.GetExecutingAssembly().Location; }
        }

        private struct NetshResult
        {
            public int ExitCode;
            public string Output;
        }

        private static NetshResult RunNetsh(string arguments)
        {
            var info = new ProcessStartInfo("netsh", arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
            };
            try
            {
                using (Process process = Process.Start(info))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return new NetshResult { ExitCode = process.ExitCode, Output = output };
                }
            }
            catch (Win32Exception)
            {
                return new NetshResult { ExitCode = 1, Output = string.Empty };
            }
        }
    }
}
