using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        // The host program as a player runs it: its own process and save folder (a fresh one, or the given one for a restart),
        // the commands on stdin.
        public static string play(string pCommands, string pDataDir = null)
        {
            string dir = Path.GetDirectoryName(typeof(Host.Program).Assembly.Location);
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(dir, "Host.dll") + "\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            info.Environment["IDLEDEFENSE_DATA"] = pDataDir ?? Path.Combine(Path.GetTempPath(), "idle-start-" + Guid.NewGuid());
            info.Environment["IDLEDEFENSE_SEED"] = "1";
            using (Process process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(pCommands);
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + error.Result;
            }
        }

        // What the host printed for the pNth run of a command (the first command included).
        internal static string after(string pOutput, string pCommand, int pNth = 0)
        {
            string[] steps = ("\n" + pOutput).Split("\n> ").Where(s => s.StartsWith(pCommand + "\n") || s == pCommand).ToArray();
            Assert.True(steps.Length > pNth, "no " + pCommand + " in\n" + pOutput);
            return steps[pNth];
        }

        [Fact]
        public void TheGameBootsThroughTheLoadingSceneIntoABattleThatRunsByItself()
        {
            // the beta message, the intro, then the first two tutorials (use the first hero's skill; level a hero up, once the
            // gold allows it and the game stops for it)
            string output = play("wait 5\nshow messagePopup\nclick mBtnClose\nwait 30\nshow\n"
                + "press skillButton[0]\nrelease skillButton[0]\nwait 2\ntap message\nwait 60\n"
                + "press upgradeButton[0]\nrelease upgradeButton[0]\nwait 30\nshow\n");
            string[] steps = output.Split("\n> ");

            Assert.Contains("Beta", steps[1]);
            Assert.DoesNotContain("no active button", steps[2]);
            var battle = Regex.Matches(output, @"battle: wave (\d+), gold (\d+), allies (\d+), enemies (\d+)")
                .Select(m => m.Groups.Values.Skip(1).Select(g => long.Parse(g.Value)).ToArray()).ToArray();
            Assert.Equal(2, battle.Length);
            Assert.True(battle[0][2] > 0 && battle[0][3] > 0, steps[4]);
            Assert.True(battle[1][0] > battle[0][0] && battle[1][1] > battle[0][1], steps[13]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
