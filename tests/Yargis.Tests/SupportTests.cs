using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CoreClasses;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.GUI.Screens;
using Xunit;
using Control = XEL.GUI.Control;
using Form = System.Windows.Forms.Form;

namespace Yargis.Tests
{
    // Support: the crash report and its switches, the updater's dialogs, the help button,
    // and the feedback and community windows, run through the game's own code; the menus' buttons
    // are clicked through XEL's input path in a game run as Program.Run runs it. The start with the
    // releaseinstance switch goes on past the single-instance check to the licence check.
    public class SupportTests
    {
        /// <summary>
        /// Runs a game of its own (TestGame.Play), puts the main menu on, and plays the player's
        /// part: each step given to it runs on the game's thread between frames.
        /// </summary>
        static void PlayFromTheMainMenu(Action<Action<Action>> player)
        {
            TestGame.Play(game =>
            {
                Action<Action> onGame = step => TestGame.OnGame(game, step);
                onGame(() => Global.GUI.Screen = new MainMenu());
                onGame(() => Click(Global.GUI.Screen)); // a click skips the title's intro
                player(onGame);
            });
        }

        /// <summary>A left click through XEL's input path (mouse, then the GUI's update) at the middle of the control.</summary>
        static void Click(Control c)
        {
            Xel.GUI.Update(0.016f); // lays out what the last step added
            TestGame.Click(c);
        }

        static Control Find(string name)
        {
            return ControlSelector.Parse(name).Get(Global.GUI.Screen);
        }

        static DialogWindow Dialog(string title)
        {
            return Global.GUI.Screen.Children.OfType<DialogWindow>().SingleOrDefault(d => d.Title == title);
        }

        /// <summary>The game's own start (Program.Main) in a process of its own; gives its exit code.</summary>
        static int StartTheExe(string switches, string home = null)
        {
            var info = new ProcessStartInfo("mono", "\"" + typeof(YargisGame).Assembly.Location + "\" " + switches) { UseShellExecute = false };
            if (home != null) info.EnvironmentVariables["HOME"] = home;
            using (Process run = Process.Start(info))
            {
                bool ended = run.WaitForExit(30000);
                if (!ended) run.Kill();
                Assert.True(ended, "the start did not end: " + switches);
                return run.ExitCode;
            }
        }

        [Fact]
        public void UnhandledErrorReportIsWrittenUnderTheUsersApplicationData()
        {
            // The names Program.Run installs the handler with; the handler hands the exception on so.
            string company = ByteReplace.vc(1083383951), product = ByteReplace.vc(1083384922);
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), company, product);
            string[] before = Directory.Exists(folder) ? Directory.GetFiles(folder, "AUTO_*.txt") : new string[0];
            // Opening the report with explorer.exe fails here, so the code shows its message box:
            // the timer answers it as the player would.
            var answer = new System.Windows.Forms.Timer { Interval = 100 };
            answer.Tick += delegate
            {
                foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) box.Close();
            };
            answer.Start();
            try
            {
                ErrorHandler.ReportError(company, product, product, new InvalidOperationException("crash made by the test"));
            }
            finally { answer.Dispose(); }

            string report = Directory.GetFiles(folder, "AUTO_*.txt").Except(before).Single();
            try
            {
                string text = File.ReadAllText(report);
                Assert.Contains("InvalidOperationException: crash made by the test", text);
                Assert.Contains("TamperBit= ", text);
            }
            finally { File.Delete(report); }
        }

        [Fact]
        public void LogexSwitchOpensItsExceptionLogAndAnOsTaskExitsWithItsFailureCode()
        {
            // The game's own start in a process of its own, with a home of its own: the handlers go
            // in first (logex opens its log on the desktop), then firewalladd fails (no netsh here)
            // and exits with code 1, before the licence check.
            string home = Path.Combine(Path.GetTempPath(), "yargis-support-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            try
            {
                Assert.Equal(1, StartTheExe("dmpex logex firewalladd", home));
                string logs = Directory.GetDirectories(Path.Combine(home, "Desktop")).Single();
                Assert.Single(Directory.GetFiles(logs, ByteReplace.vc(1083428379) + "-*.txt"));
            }
            finally { Directory.Delete(home, true); }
        }

        [Fact]
        public void ReleaseinstanceStartGoesOnToTheLicenceCheckLikeThePlainStart()
        {
            // The switch lets go of the single-instance mutex it makes, so the instance check finds it
            // free (no "already running" box) and the licence check refuses and ends the start with 0.
            Assert.Equal(0, StartTheExe(""));
            Assert.Equal(0, StartTheExe("releaseinstance"));
        }

        [Fact]
        public void UpdaterFindingNothingAsksNothingAndAFoundUpdateIsPromptedAnnouncedDownloadedAndLaunched()
        {
            string folder = Path.Combine(Path.GetTempPath(), "yargis-update-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string location = Path.Combine(folder, "update.txt"), download = Path.Combine(folder, "downloaded.bin");
            stxUpdater oldUpdater = Program.updater;
            db oldStatus = Program.instanceStatus;
            UpdateState oldState = UpdateVar.UpdateRequiredState;
            // The handler Program.Run gives the updater.
            var handler = (stxUpdater.UpdateAvailableSub)Delegate.CreateDelegate(typeof(stxUpdater.UpdateAvailableSub),
                typeof(Program).GetMethod("OnUpdateAvailable", BindingFlags.NonPublic | BindingFlags.Static));
            try
            {
                PlayFromTheMainMenu(onGame =>
                {
                    // Nothing at the updater's location: no prompt, no news.
                    Program.updater = new stxUpdater(location, 30, download, handler, "test");
                    onGame(() =>
                    {
                        Xel.GUI.Update(0.016f); // a frame of the menu
                        Assert.Equal(UpdateState.None, UpdateVar.UpdateRequiredState);
                        Assert.Empty(Global.GUI.Screen.Children.OfType<DialogWindow>());
                    });

                    // An update there, a runnable package that leaves a mark when run: the menu asks
                    // once, shows the news, and Yes downloads it.
                    string package = Path.Combine(folder, "package.sh");
                    File.WriteAllText(package, "#!/bin/sh\ntouch \"$0.ran\"\n");
                    Process.Start("chmod", "+x " + package).WaitForExit();
                    File.WriteAllLines(location, new[] { "package=package.sh", "newsVersion=5", "news=First line[line]second line" });
                    Program.updater = new stxUpdater(location, 30, download, handler, "test");
                    Assert.Equal(db.NEW_INSTANCE_REQUESTED, Program.instanceStatus);
                    onGame(() =>
                    {
                        Xel.GUI.Update(0.016f);
                        Assert.Equal(UpdateState.Prompted, UpdateVar.UpdateRequiredState);
                        Assert.Equal("First line\nsecond line", ControlSelector.Parse("labelInfo").Get(Dialog("Announcements")).Text);
                        Assert.Equal(5, Global.Settings.NewsLastShown);
                        Click(Dialog("Announcements").ButtonArea.Children[0]); // the news came last, on top: OK
                        Click(Dialog("Launch Updater").ButtonArea.Children[0]); // Yes
                    });
                    DialogWindow required = null;
                    for (int i = 0; i < 100 && required == null; i++)
                    {
                        Thread.Sleep(20);
                        onGame(() => required = Dialog("Update Required"));
                    }
                    Assert.NotNull(required);
                    Assert.Equal(UpdateState.RequiredAndFinished, UpdateVar.UpdateRequiredState);
                    Assert.Equal(File.ReadAllBytes(package), File.ReadAllBytes(download));
                    onGame(() => Click(required.ButtonArea.Children[0])); // Yes: the downloaded update is started
                    for (int i = 0; i < 100 && !File.Exists(download + ".ran"); i++) Thread.Sleep(50);
                    Assert.True(File.Exists(download + ".ran"));
                });
            }
            finally
            {
                Program.updater = oldUpdater;
                Program.instanceStatus = oldStatus;
                UpdateVar.UpdateRequiredState = oldState;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void HelpButtonStartsTheHelpViewerOnTheHelpFileAtTheScreensTopic()
        {
            PlayFromTheMainMenu(onGame =>
            {
                // The main menu's (its topic is what the menu names as such: its background's path).
                onGame(() => Click(Find("help"))); // a failed start would be this step's exception
                // The viewer's process, a child of this one, by its command line (mono, hh.exe, request).
                string self = Process.GetCurrentProcess().Id.ToString(), viewer = null;
                string[] command = null;
                for (int i = 0; i < 200 && viewer == null; i++, Thread.Sleep(50))
                    foreach (string proc in Directory.GetDirectories("/proc"))
                        try
                        {
                            string[] line = File.ReadAllText(proc + "/cmdline").Split('\0');
                            if (line.Length > 2 && line[1].EndsWith("hh.exe") && File.ReadAllText(proc + "/stat").Split(')')[1].Split(' ')[2] == self)
                            { viewer = proc; command = line; }
                        }
                        catch (IOException) { } // a process that has ended
                Assert.NotNull(viewer);
                Process.GetProcessById(int.Parse(Path.GetFileName(viewer))).Kill();
                Assert.Equal("Content/Yargis.chm::/Content/UI/Backgrounds/title_background.htm", command[2]);
                Assert.True(File.Exists("Content/Yargis.chm"));
            });
        }

        [Fact]
        public void FeedbackSendsTheMessageToAFileAndCommunityOpensOneFeedbackWindow()
        {
            PlayFromTheMainMenu(onGame =>
            {
                onGame(() => Click(Find("btnFeedback")));
                onGame(() =>
                {
                    Assert.IsType<FeedbackScreen>(Global.GUI.Screen);
                    Find("message").Text = "More levels, please";
                    Global.GUI.Update(0.016f); // SEND is on once there is a message
                    Click(Find("send"));
                    string file = Directory.GetFiles(Path.Combine(FileNames.StorageContainerPath, "Feedback")).Single();
                    Assert.EndsWith("More levels, please", File.ReadAllText(file));
                    Assert.Contains(file, ControlSelector.Parse("labelInfo").Get(Dialog("Feedback")).Text);
                    Assert.Null(Find("feedbackWindow"));
                    Click(Dialog("Feedback").ButtonArea.Children[0]);
                    Click(Find("main-menu"));
                });
                onGame(() =>
                {
                    Assert.IsType<MainMenu>(Global.GUI.Screen);
                    Click(Find("btnOnlineYRU"));
                    Click(Find("btnOnlineYRU"));
                    Assert.Single(Global.GUI.Screen.Children, c => c.Name == "feedbackWindow");
                });
            });
        }
    }
}
