/*
 * Plays the game end to end through GameRunner. Each Fact starts its own game, clicks and types at
 * fixed window coordinates, and waits for chosen pixels to take an expected colour. Shared helpers
 * cover the common paths: start menu to stage menu to level menu to level 1, potting the single
 * red ball, committing fouls until the game fails, and writing a progress file before launch.
 * Progress lives in maps/0.map as 300 lines, a pair per level holding an unlocked flag and a star
 * count; tests both seed it and read it back.
 */
namespace TestBall.Tests
{
    /// <summary>
    /// Each job of the game played in the real program, under the X display, as a player does.
    /// Screens are told apart by the flat colours of the placeholder art.
    /// </summary>
    public class PlayTests
    {
        /// <summary>
        /// Colours expected at sampled points. A screen counts as shown when the pixel at the
        /// test's point is Near one of these.
        /// </summary>
        static readonly Rgb StartMenu = new(180, 140, 60), HelpPicture = new(60, 140, 180), WordPage = new(140, 60, 180);
        static readonly Rgb StageCard0 = new(200, 60, 60), StageCard1 = new(60, 200, 60);
        static readonly Rgb LevelPage1 = new(100, 70, 40), LevelPage2 = new(40, 100, 70), LevelPage3 = new(70, 40, 100), Lock = new(0, 0, 0), Star = new(255, 220, 0);
        static readonly Rgb Table1 = new(15, 60, 30), Table2 = new(15, 50, 60), Panel = new(60, 60, 60);
        static readonly Rgb Paused = new(90, 90, 140), Failed = new(140, 40, 40), Succeeded = new(40, 140, 40);
        static readonly Rgb White = new(255, 255, 255), Red = new(230, 30, 30), Yellow = new(240, 220, 30);
        static readonly Rgb GhostBall = new(200, 200, 200), AimDot = new(250, 250, 250), Xpillar = new(200, 0, 200);

        /// <summary>
        /// The start screen's corners may show any of these, so tests accept the whole set.
        /// </summary>
        static readonly Rgb[] Backgrounds = { new(20, 20, 60), new(20, 40, 60), new(40, 20, 60), new(20, 20, 80), new(30, 30, 70), new(10, 30, 50) };

        static void AssertColour(Rgb expected, Rgb seen)
        {
            Assert.True(seen.Near(expected), "expected " + expected + ", saw " + seen);
        }

        /// <summary>
        /// The same point first hits the start menu's button and then the centred stage card.
        /// Waiting between the clicks makes the second click land on the new screen.
        /// </summary>
        static void OpenLevelMenu(GameRunner game)
        {
            game.Click(500, 330);
            game.WaitFor(500, 330, StageCard0, "the stage menu");
            game.Click(500, 330);
            game.WaitFor(20, 450, LevelPage1, "the level menu");
        }

        static void PlayLevelOne(GameRunner game)
        {
            OpenLevelMenu(game);
            // (140,235) is the first level tile on the first page.
            game.Click(140, 235);
            game.WaitFor(300, 500, Table1, "level 1");
        }

        /// <summary>Level 1: the red ball stands between the cue ball and the top middle pocket.</summary>
        static void PotTheRedBall(GameRunner game)
        {
            // Waits until both balls are drawn at their start positions before shooting.
            game.WaitFor(frame => frame[511, 200].Near(Red) && frame[511, 330].Near(White), "the balls of level 1");
            // Clicked before the aim point. Foul clicks (161,688) there to make a shot with no
            // power.
            game.Click(317, 688);
            game.Click(511, 200);
            game.WaitFor(50, 50, Succeeded, "the success screen");
            // Three stars at y 503 and a success-coloured point confirm the result screen is fully
            // in place.
            game.WaitFor(frame => frame[348, 503].Near(Star) && frame[534, 503].Near(Star) && frame[700, 503].Near(Star) && frame[630, 440].Near(Succeeded), "three stars in place");
        }

        /// <summary>A shot with no power misses every ball: a foul, two lives.</summary>
        static void Foul(GameRunner game)
        {
            game.Click(161, 688);
            game.Click(700, 400);
            // Waiting for the dark banner and then for the table again makes the next shot start
            // only after the banner is gone.
            game.WaitFor(100, 280, new Rgb(10, 10, 10), "the foul banner");
            game.WaitFor(100, 280, Table1, "the end of the foul banner");
        }

        static void LoseAllLives(GameRunner game)
        {
            // Seven fouls, then an eighth shot that must end on the fail screen. The longer limit
            // covers the time that final shot and the screen change take.
            for (int i = 0; i < 7; i++)
                Foul(game);
            game.Click(161, 688);
            game.Click(700, 400);
            game.WaitFor(50, 50, Failed, "the fail screen", 40);
        }

        static void WriteProgress(string workDir, params (int level, int stars)[] unlocked)
        {
            var lines = new string[300];
            for (int i = 0; i < 150; i++)
            {
                lines[i * 2] = "0";
                lines[i * 2 + 1] = "0";
            }
            foreach (var (level, stars) in unlocked)
            {
                lines[(level - 1) * 2] = "1";
                lines[(level - 1) * 2 + 1] = stars.ToString();
            }
            // Replaces the 0.map copied from the game's maps folder.
            File.WriteAllLines(Path.Combine(workDir, "maps", "0.map"), lines);
        }

        [Fact]
        public void Start_OpensTheStartMenuOverAStarBackground()
        {
            using var game = new GameRunner();
            Frame frame = game.WaitFor(300, 300, StartMenu, "the start menu");
            // Both corners are checked, so the background must cover the screen and not just one
            // spot.
            Assert.Contains(Backgrounds, bg => frame[50, 50].Near(bg));
            Assert.Contains(Backgrounds, bg => frame[1000, 700].Near(bg));
        }

        [Fact]
        public void StartMenu_OpensTheHelpPagesAndTheStageMenu()
        {
            using var game = new GameRunner();
            game.Click(500, 430);
            game.WaitFor(300, 300, HelpPicture, "the help picture");
            game.Click(900, 650);
            game.WaitFor(300, 300, StartMenu, "the start menu again");
            game.Click(500, 530);
            game.WaitFor(300, 300, WordPage, "the word page");
            game.Click(100, 100);
            game.WaitFor(300, 300, StartMenu, "the start menu again");
            game.Click(500, 330);
            game.WaitFor(500, 330, StageCard0, "the stage menu");
        }

        [Fact]
        public void StageMenu_SlidesTheNextStageInAndOpensItsLevels()
        {
            using var game = new GameRunner();
            game.Click(500, 330);
            Frame frame = game.WaitFor(500, 330, StageCard0, "the stage menu");
            AssertColour(StageCard1, frame[950, 330]);
            game.Click(950, 330);
            // After the click, stage 2's card must be moving to the centre while stage 1's card
            // appears at the left edge, within five seconds.
            game.WaitFor(frame => frame[325, 225].Near(StageCard1) && frame[50, 330].Near(StageCard0), "stage 2 in the centre", 5);
            game.Click(500, 330);
            frame = game.WaitFor(20, 450, LevelPage1, "the level menu of stage 2");
            // No progress is seeded, so the first level of stage 2 is locked.
            AssertColour(Lock, frame[140, 228]);
            game.Click(500, 640);
            game.WaitFor(500, 330, StageCard1, "the stage menu again");
            game.Click(900, 640);
            game.WaitFor(300, 300, StartMenu, "the start menu");
        }

        [Fact]
        public void LevelMenu_SlidesItsPagesAndOpensOnlyUnlockedLevels()
        {
            using var game = new GameRunner();
            OpenLevelMenu(game);
            Frame frame = game.Capture();
            // Level 1 starts open and level 2 locked. Tiles sit 188 pixels apart: 140, 328, 516,
            // 704.
            Assert.False(frame[140, 228].Near(Lock));
            AssertColour(Lock, frame[328, 228]);
            // This click on the locked level 2 must change nothing. The next click then finds the
            // menu still in place.
            game.Click(365, 235);
            game.Click(800, 640);
            game.WaitFor(20, 450, LevelPage2, "the second page");
            game.Click(100, 640);
            // The first page is checked at its right edge (x 1000) when it comes back.
            game.WaitFor(1000, 450, LevelPage1, "the first page again");
            game.Click(140, 235);
            game.WaitFor(300, 500, Table1, "level 1");
            game.Key("Escape");
            game.WaitFor(50, 50, Paused, "the pause screen");
            game.Click(500, 530);
            game.WaitFor(20, 450, LevelPage1, "the level menu");
            game.Click(500, 640);
            game.WaitFor(500, 330, StageCard0, "the stage menu");
        }

        [Fact]
        public void PlayLevel_AimsShootsAndPotsTheLastBallToWin()
        {
            using var game = new GameRunner();
            PlayLevelOne(game);
            game.Move(511, 200);
            // The ghost ball is drawn 16 pixels below the red ball's centre, where the cue ball
            // would touch it. The aim dot lies between it and the cue ball.
            Frame frame = game.WaitFor(511, 216, GhostBall, "the ghost ball where the cue ball meets the red one");
            AssertColour(AimDot, frame[511, 285]);
            game.Click(317, 688);
            game.Click(511, 200);
            game.WaitFor(frame => frame[511, 200].Near(Table1), "the red ball potted", 10);
            game.WaitFor(50, 50, Succeeded, "the success screen");
        }

        [Fact]
        public void Pause_ResumesTheSameGameRestartsOrLeaves()
        {
            using var game = new GameRunner();
            PlayLevelOne(game);
            // (630,638) is white at full lives and shows the panel colour once a foul costs lives.
            AssertColour(White, game.Capture()[630, 638]);
            Foul(game);
            AssertColour(Panel, game.Capture()[630, 638]);
            game.Key("Escape");
            game.WaitFor(50, 50, Paused, "the pause screen");
            game.Click(500, 330);
            game.WaitFor(300, 500, Table1, "the game again");
            // Resuming keeps the lost lives. Restarting, next, brings the white back.
            AssertColour(Panel, game.Capture()[630, 638]);
            game.Key("Escape");
            game.WaitFor(50, 50, Paused, "the pause screen");
            game.Click(500, 430);
            game.WaitFor(630, 638, White, "the level restarted with all lives");
            game.Key("Escape");
            game.WaitFor(50, 50, Paused, "the pause screen");
            game.Click(500, 530);
            game.WaitFor(20, 450, LevelPage1, "the level menu");
        }

        [Fact]
        public void Fail_AfterTheLastLifeOffersAgainAndTheLevelMenu()
        {
            using var game = new GameRunner();
            PlayLevelOne(game);
            LoseAllLives(game);
            game.Click(500, 430);
            game.WaitFor(frame => frame[300, 500].Near(Table1) && frame[630, 638].Near(White), "level 1 again with all lives");
            LoseAllLives(game);
            game.Click(500, 530);
            game.WaitFor(20, 450, LevelPage1, "the level menu");
        }

        [Fact]
        public void Success_SavesProgressAndReplaysOrGoesOn()
        {
            using var game = new GameRunner(dir =>
            {
                // Levels 1 and 30 start unlocked with no stars. 30.map becomes a copy of 1.map, so
                // level 30 is won with the same shot.
                WriteProgress(dir, (1, 0), (30, 0));
                File.Copy(Path.Combine(dir, "maps", "1.map"), Path.Combine(dir, "maps", "30.map"), true);
            });
            PlayLevelOne(game);
            PotTheRedBall(game);
            string[] progress = File.ReadAllLines(game.MapPath("0.map"));
            Assert.Equal(300, progress.Length);
            // After the win, level 1 holds three stars and level 2 becomes unlocked with none.
            Assert.Equal(new[] { "1", "3", "1", "0" }, progress[..4]);

            game.Click(200, 640);
            game.WaitFor(300, 500, Table1, "level 1 again");
            PotTheRedBall(game);
            game.Click(780, 640);
            Frame frame = game.WaitFor(20, 450, LevelPage1, "the level menu");
            Assert.False(frame[328, 228].Near(Lock));
            // The first star under level 1 now shows on the level menu.
            AssertColour(Star, frame[80, 288]);

            game.Click(800, 640);
            game.WaitFor(20, 450, LevelPage2, "the second page");
            game.Click(800, 640);
            game.WaitFor(20, 450, LevelPage3, "the third page");
            // Level 30's tile on the third page.
            game.Click(890, 420);
            game.WaitFor(300, 500, Table1, "level 30");
            PotTheRedBall(game);
            game.Click(500, 640);
            // Going on from level 30 opens level 31, whose table colour differs from the first
            // stage's.
            game.WaitFor(300, 500, Table2, "level 31, the first of the next stage");
        }

        [Fact]
        public void Progress_IsReadAtStart()
        {
            using var game = new GameRunner(dir => WriteProgress(dir, (1, 2), (2, 0), (3, 0)));
            OpenLevelMenu(game);
            Frame frame = game.Capture();
            Assert.False(frame[328, 228].Near(Lock));
            Assert.False(frame[516, 228].Near(Lock));
            // Levels 1 to 3 are unlocked and level 4 is locked.
            AssertColour(Lock, frame[704, 228]);
            AssertColour(Star, frame[80, 288]);
            AssertColour(Star, frame[138, 308]);
            // Level 1's two stars show, and the third star's place still shows the page colour.
            AssertColour(LevelPage1, frame[194, 284]);
        }

        [Fact]
        public void Screenshot_F4SavesNumberedJpegsBesideTheGame()
        {
            // Screenshots go beside the game, not into WorkDir, so the folder is cleared before
            // the test and deleted after it.
            string folder = Path.Combine(GameRunner.GameDir, "Screenshots");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            try
            {
                using (var game = new GameRunner())
                {
                    game.Key("F4");
                    game.Key("F4");
                }
                using (var game = new GameRunner())
                {
                    OpenLevelMenu(game);
                    game.Key("F4");
                }
                Thread.Sleep(500);
                string[] shots = Directory.GetFiles(folder).Select(Path.GetFileName).Order().ToArray();
                // Numbering continues across runs: two shots in the first game and one in the
                // second give 0000 to 0002.
                Assert.Equal(new[] { "tableBall_0000.jpg", "tableBall_0001.jpg", "tableBall_0002.jpg" }, shots);
                byte[] jpeg = File.ReadAllBytes(Path.Combine(folder, "tableBall_0002.jpg"));
                // FF D8 is the JPEG start-of-image marker.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg[..2]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Editor_PlacesPicksDeletesAndSavesAMapThatPlays()
        {
            string saved;
            using (var game = new GameRunner(null, "-edit"))
            {
                game.WaitFor(300, 500, Table1, "the editor's table");
                game.Move(300, 300);
                // Keys 1, 2, 4 and 5 pick what the next click places. The object placed with 4 is
                // clicked again and then removed with BackSpace.
                game.Key("1");
                game.Click(300, 300);
                game.Move(600, 300);
                game.Key("2");
                game.Click(600, 300);
                game.Move(700, 200);
                game.Key("4");
                game.Click(700, 200);
                game.Click(700, 200);
                game.Key("BackSpace");
                game.Move(450, 450);
                game.Key("5");
                game.Click(450, 450);
                game.Click(511, 43);
                game.Key("w");
                game.Key("Escape");
                // The object placed at (700,200) must be gone, while the red ball and the pillar
                // remain.
                game.WaitFor(frame => frame[600, 300].Near(Red) && frame[450, 450].Near(Xpillar) && !frame[700, 200].Near(new Rgb(30, 60, 230)), "the placed balls and pillar");
                game.KeyDown("Control_L");
                Thread.Sleep(150);
                game.Key("s");
                game.KeyUp("Control_L");
                var watch = System.Diagnostics.Stopwatch.StartNew();
                // Ctrl+S writes maps/savemap.map. The loop polls for up to ten seconds before
                // reading the file.
                while (!File.Exists(game.MapPath("savemap.map")) && watch.Elapsed.TotalSeconds < 10)
                    Thread.Sleep(100);
                saved = File.ReadAllText(game.MapPath("savemap.map"));
            }
            // The file ends in a newline, so the split leaves a final empty entry, which the
            // expected tail includes.
            string[] lines = saved.Split('\n');
            Assert.Equal("511,43,1,True", lines[1]);
            // Two balls with their positions, then one pillar.
            Assert.Equal(new[] { "2", "300,300,0", "600,300,1", "1", "450,450,1", "" }, lines[6..]);

            // The saved layout replaces level 1, which is then played to show the map loads.
            using (var game = new GameRunner(dir => File.WriteAllText(Path.Combine(dir, "maps", "1.map"), saved)))
            {
                PlayLevelOne(game);
                game.WaitFor(frame => frame[300, 300].Near(White) && frame[600, 300].Near(Red) && frame[450, 450].Near(Xpillar), "the saved layout played");
            }
        }

        [Fact]
        public void Quit_ClosingTheWindowEndsTheGame()
        {
            using var game = new GameRunner();
            game.WaitFor(300, 300, StartMenu, "the start menu");
            game.CloseWindow();
            Assert.True(game.WaitForExit(15), "the game is still running");
            // Closing the window must end the game with exit code 0.
            Assert.Equal(0, game.ExitCode);
        }
    }
}
