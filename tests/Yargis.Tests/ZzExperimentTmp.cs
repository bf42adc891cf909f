using System;
using System.IO;
using Yargis.GUI.Screens;
using Xunit;

namespace Yargis.Tests
{
    public class ZzExperimentTmp
    {
        [Fact]
        public void FailedRunLeavesNoWriter()
        {
            int notEmpty = 0, other = 0;
            for (int i = 0; i < 15; i++)
            {
                try
                {
                    TestGame.Play(game =>
                    {
                        TestGame.OnGame(game, () => Global.GUI.Screen = new MainMenu());
                        // the menu's first update starts its save; the frame after fails
                        game.Invoker.Invoke(() => { Xel_Update(); throw new InvalidOperationException("frame fails"); });
                        System.Threading.Thread.Sleep(3000);
                    });
                }
                catch (IOException e) { notEmpty++; Console.WriteLine("IO: " + e.Message); }
                catch (InvalidOperationException) { other++; }
                string kept = FileNames.StorageContainerPath + ".kept";
                if (Directory.Exists(kept)) { Console.WriteLine("kept left"); break; }
            }
            Console.WriteLine("notEmpty=" + notEmpty + " other=" + other);
            Assert.Equal(0, notEmpty);
        }

        static void Xel_Update() { XEL.Xel.GUI.Update(0.016f); }
    }
}
