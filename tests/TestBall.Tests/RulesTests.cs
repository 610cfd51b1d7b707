/*
 * These tests check the game's rules by writing a map into a fresh temporary directory, switching
 * the process's current directory there and letting LevelGame load level 1. They then step it in
 * 16 ms frames. Table reads LevelGame's private fields by reflection, and Shoot fires the cue and
 * plays until the level is back in L_PLAYERMOVE or reports its end. Other tests call ball physics,
 * pillars, menus and the sound banks directly. Because the current directory is process-wide, each
 * Table must be disposed (here by `using`) to restore it and remove the directory.
 */
using System.Reflection;
using Microsoft.Xna.Framework;
using testBallGame1;
using XnaGraphicEngine.Helpers;

namespace TestBall.Tests
{
    /// <summary>
    /// A level of LevelGame loaded from a map the test writes (as maps/1.map under a working
    /// directory of its own), stepped 16 ms at a time as Game1 does, and shot by setting the cue
    /// as a click on the table leaves it.
    /// </summary>
    sealed class Table : IDisposable
    {
        /// <summary>
        /// Six hole rows of four comma-separated fields, all with 0 in the third and False in the
        /// fourth; the tests change the third to 1, 2 or 3 and the fourth to True where they need
        /// other hole behaviour.
        /// </summary>
        const string Pockets = "48,50,0,False\n511,43,0,False\n973,47,0,False\n46,553,0,False\n511,560,0,False\n972,552,0,False\n";

        public readonly LevelGame Level = new LevelGame();
        readonly string previousDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// Every Table gets a new directory, so each test writes its own maps/1.map.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory("testball").FullName;
        /// <summary>
        /// Zero total time and 16 ms elapsed, the only frame every level step here uses.
        /// </summary>
        static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
        /// <summary>
        /// Set from UpDate's return in Shoot; once true, later Shoot calls skip the loop and only
        /// step the single release frame.
        /// </summary>
        public bool Ended;

        public Table(string balls, string pillars = "0\n", string holes = Pockets)
        {
            Directory.CreateDirectory(Path.Combine(dir, "maps"));
            // The map is the hole rows, then a ball count with x,y,type rows, then a pillar count
            // with rows; "0\n" leaves the table without pillars.
            File.WriteAllText(Path.Combine(dir, "maps", "1.map"), holes + balls + pillars);
            // Init(1) runs after switching into dir, where maps/1.map was just written.
            Environment.CurrentDirectory = dir;
            Level.Init(1);
            Level.UpDate(Frame);
        }

        /// <summary>
        /// GetField returns null for a wrong name, so a renamed field shows up here as a
        /// NullReferenceException rather than a clear failure.
        /// </summary>
        object Field(string name) => typeof(LevelGame).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Level);

        public List<ballClass> Balls => (List<ballClass>)Field("ballList");
        public Hole[] Holes => (Hole[])Field("holes");
        public List<PropBall> Pillars => (List<PropBall>)Field("propBallList");
        public levelmenu Menu => (levelmenu)Field("lmenu");
        /// <summary>
        /// The first ball row of the map; every map here gives it type 0.
        /// </summary>
        public ballClass CueBall => Balls[0];

        /// <summary>Shoots the cue ball toward a point and plays until the next turn or the end.</summary>
        public void Shoot(float x, float y, float power)
        {
            var cue = (CueClass)Field("cue");
            // The cue vector points from the cue ball to the target, e.g. cue ball (511,250) and
            // target (511,100) give (0,-150).
            cue.length = new Vector2(x, y) - CueBall.pos;
            cue.cueType = 3;
            Menu.power = power;
            // This frame is stepped before myType is checked; if the level were still in
            // L_PLAYERMOVE afterwards, the loop would return after one frame without the balls
            // having rolled.
            Level.UpDate(Frame);
            // 20000 frames of 16 ms cap a turn at 320 simulated seconds.
            for (int i = 0; i < 20000 && !Ended; i++)
            {
                Ended = Level.UpDate(Frame);
                if ((LevelType)Field("myType") == LevelType.L_PLAYERMOVE)
                    return;
            }
            // Reached only when the cap ran out or the level ended, so it fails just for a turn
            // that never settled.
            Assert.True(Ended, "the turn never ended");
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previousDirectory;
            // The working directory is moved back first, so dir is no longer current when it is
            // deleted with everything in it.
            Directory.Delete(dir, true);
        }
    }

    public class RulesTests
    {
        [Fact]
        public void Foul_APottedCueBallThatHitNothingCostsTwoLivesAndIsPutBack()
        {
            // The cue ball at (511,200) is shot straight up into the top middle pocket at
            // (511,43), away from the only other ball.
            using var table = new Table("2\n511,200,0\n800,400,1\n");
            table.Shoot(511, 100, 0.3f);
            // From 15 lives a foul leaves 13, two fewer, where a plain hit leaves 14.
            Assert.Equal(13, table.Level.leftNum);
            Assert.True(table.CueBall.islive);
            Assert.Equal(new Vector2(511, 200), table.CueBall.pos);
        }

        [Fact]
        public void HitWithoutPot_CostsOneLife()
        {
            // A head-on hit along y=300 moves the object ball but pots nothing.
            using var table = new Table("2\n300,300,0\n500,300,1\n");
            table.Shoot(500, 300, 0.2f);
            Assert.Equal(14, table.Level.leftNum);
            Assert.True(table.Balls[1].islive);
            Assert.NotEqual(new Vector2(500, 300), table.Balls[1].pos);
        }

        [Fact]
        public void Pots_ScoreAHundredTimesTheComboAndTheLastOneWins()
        {
            // The object ball at (511,100) sits straight between the cue ball and the top middle
            // pocket.
            using var table = new Table("3\n511,250,0\n511,100,1\n511,430,2\n");
            table.Shoot(511, 100, 0.2f);
            Assert.False(table.Balls[1].islive);
            Assert.Equal(100, table.Level.score);
            Assert.Equal(15, table.Level.leftNum);
            Assert.False(table.Ended);

            table.Shoot(511, 430, 0.25f);
            Assert.False(table.Balls[2].islive);
            Assert.True(table.CueBall.islive);
            // The second pot is combo 2, worth 200, so 100 + 200 = 300; it clears the last object
            // ball and wins.
            Assert.Equal(300, table.Level.score);
            Assert.Equal(2, table.Level.maxCombe);
            Assert.True(table.Ended);
            Assert.True(table.Level.hasWin);
        }

        [Fact]
        public void ThreePotsInOneShot_GiveALifeAndAStarHole()
        {
            using var table = new Table("5\n511,250,0\n511,100,1\n100,100,2\n920,500,3\n300,400,1\n");
            // Balls 2 and 3 are sent toward the corner pockets at (48,50) and (972,552), so with
            // the shot's pot three go down in one turn while ball 4 stays.
            table.Balls[2].SetSpeed(new Vector2(-100, -100));
            table.Balls[3].SetSpeed(new Vector2(100, 100));
            table.Shoot(511, 100, 0.2f);
            Assert.Equal(3, table.Balls.Count(ball => !ball.islive));
            // One life more than 15, and exactly one hole turns into type 2.
            Assert.Equal(16, table.Level.leftNum);
            Assert.Single(table.Holes, hole => hole.curType == 2);
            Assert.False(table.Ended);
        }

        [Fact]
        public void BoneHoleCostsALifeAndStarHoleGivesOne()
        {
            foreach (var (type, lives) in new[] { (1, 14), (2, 16) })
            {
                // Only the top middle hole's type varies: potting into type 1 leaves 14 lives,
                // into type 2 leaves 16.
                string holes = "48,50,0,False\n511,43," + type + ",False\n973,47,0,False\n46,553,0,False\n511,560,0,False\n972,552,0,False\n";
                using var table = new Table("3\n511,250,0\n511,100,1\n800,400,2\n", holes: holes);
                table.Shoot(511, 100, 0.2f);
                Assert.False(table.Balls[1].islive);
                Assert.Equal(lives, table.Level.leftNum);
            }
        }

        [Fact]
        public void CoverHole_BouncesTheBallBack()
        {
            var ball = new ballClass(new Vector2(511, 80), 1);
            ball.SetSpeed(new Vector2(0, -100));
            // A type 3 hole returns -1, keeps the ball live and sends it back at more than 90 of
            // its 100 upward speed.
            Assert.Equal(-1, ball.TestPengZhuangHole(new Hole(new Vector2(511, 43), 3, false)));
            Assert.True(ball.islive);
            Assert.True(ball.speed.Y > 90);
        }

        [Fact]
        public void MovingHoles_TakeTheirTypeElsewhereAfterATurnAndFixedOnesStay()
        {
            // Holes 1 and 4 both start as type 1, but only hole 1 carries True.
            string holes = "48,50,0,False\n511,43,1,True\n973,47,0,False\n46,553,0,False\n511,560,1,False\n972,552,0,False\n";
            using var table = new Table("2\n300,300,0\n500,300,1\n", holes: holes);
            table.Shoot(500, 300, 0.2f);
            Assert.Equal(0, table.Holes[1].curType);
            Assert.Equal(1, table.Holes[4].curType);
            // Hole 1's type is still on the table, only on a different hole, since two type 1
            // holes remain.
            Assert.Equal(2, table.Holes.Count(hole => hole.curType == 1));
        }

        [Fact]
        public void LastLifeGone_LosesTheLevel()
        {
            using var table = new Table("2\n300,300,0\n500,300,1\n");
            // Lives are lowered to 2 before a shot straight up from (300,300) that meets no ball.
            table.Menu.leftNum = 2;
            table.Shoot(300, 100, 0.2f);
            Assert.True(table.Ended);
            Assert.False(table.Level.hasWin);
        }

        [Fact]
        public void Pillars_PushBackAndAType1CountsABallsHitsOnlyWithinATurn()
        {
            using var table = new Table("2\n300,300,0\n500,300,1\n", "2\n700,200,0\n700,450,1\n");
            var probe = new ballClass(Vector2.Zero, 2);
            // The probe starts 50 px right of the pillar moving left at 100; the speed after the
            // collision shows the push.
            Vector2 Hit(PropBall pillar)
            {
                probe.pos = pillar.Pos + new Vector2(50, 0);
                probe.SetSpeed(new Vector2(-100, 0));
                pillar.TestCollideWithBall(probe);
                return probe.speed;
            }

            // The type 0 pillar returns 75 of 100; the type 1 one returns 125 for the same probe's
            // first five hits and 100 from the sixth.
            Assert.Equal(75, Hit(table.Pillars[0]).X, 0.01);
            for (int i = 0; i < 5; i++)
                Assert.Equal(125, Hit(table.Pillars[1]).X, 0.01);
            Assert.Equal(100, Hit(table.Pillars[1]).X, 0.01);

            table.Shoot(500, 300, 0.2f);
            // After a turn the type 1 pillar pushes the same probe at 125 again.
            Assert.Equal(125, Hit(table.Pillars[1]).X, 0.01);
        }

        [Fact]
        public void Balls_SlowToAStopBounceOffCushionsAndPassOnSpeed()
        {
            var ball = new ballClass(new Vector2(300, 300), 1);
            ball.SetSpeed(new Vector2(100, 0));
            var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
            for (int i = 0; i < 1000 && ball.isMove; i++)
                ball.Update(frame);
            Assert.False(ball.isMove);
            // A ball rolling at 100 from x=300 stops between 650 and 720.
            Assert.InRange(ball.pos.X, 650, 720);

            ball.pos = new Vector2(300, 71);
            ball.SetSpeed(new Vector2(0, -100));
            // Moving up at y=71 toward the cushion line at y=61, the ball comes back at 100 and is
            // set to y=72.5.
            Assert.True(ball.TestPengZhuangLine(new Vector2(101, 61), new Vector2(479, 61)));
            Assert.Equal(100, ball.speed.Y, 0.5);
            Assert.Equal(72.5, ball.pos.Y, 0.01);

            var resting = new ballClass(new Vector2(323, 300), 2);
            ball.pos = new Vector2(300, 300);
            ball.SetSpeed(new Vector2(100, 0));
            // A ball at 100 hitting a resting ball 23 px ahead passes on 90 and keeps 10.
            Assert.True(ball.TestPengZhuangBall(resting, 0, 1));
            Assert.Equal(90, resting.speed.X, 0.5);
            Assert.Equal(10, ball.speed.X, 0.5);
        }

        [Fact]
        public void Aim_ParallelVectorsAreAtNoAngle()
        {
            Assert.Equal(0, Vector2Helper.GetAngleBetweenVectors(new Vector2(40, 40), new Vector2(80, 80)), 0.001);
        }

        [Fact]
        public void Success_CountsStarsUnlocksTheNextLevelAndKeepsTheBest()
        {
            int[] locks = new int[150], stars = new int[150];
            var success = new SuccessMuen(locks, stars);
            // Level 5 writes its stars at index 4 and unlocks index 5; a weaker later result for
            // that level leaves the 3 stars, and level 150 writes index 149 without overrunning
            // the 150-long arrays.
            success.Init(5, 9, 3, 900, 5);
            Assert.Equal(3, stars[4]);
            Assert.Equal(1, locks[5]);
            success.Init(5, 8, 2, 800, 5);
            Assert.Equal(3, stars[4]);
            success.Init(6, 9, 2, 800, 5);
            Assert.Equal(1, stars[5]);
            success.Init(150, 15, 5, 1500, 5);
            Assert.Equal(3, stars[149]);
        }

        [Fact]
        public void NextLevel_AfterAStagesLastGoesToTheNextStagesFirst()
        {
            var levels = new ChooseLevelMuen(new int[150], new int[150]);
            var stages = new ChooseStageMuen();
            levels.lastChoose = 12;
            // Level 12 moves to 13 within the stage; level 30 wraps to 1 and reports a stage
            // change.
            Assert.False(levels.AddStage());
            Assert.Equal(13, levels.lastChoose);
            levels.lastChoose = 30;
            Assert.True(levels.AddStage());
            Assert.Equal(1, levels.lastChoose);
            for (int i = 0; i < 4; i++)
                stages.AddChoose();
            // Four steps from 0 reach stage 4, and the fifth wraps to 0.
            Assert.Equal(4, stages.ChooseStage);
            stages.AddChoose();
            Assert.Equal(0, stages.ChooseStage);
        }

        [Fact]
        public void StageCounters_ShowTheChosenStagesUnlockedLevelsAndStars()
        {
            int[] locks = new int[150], stars = new int[150];
            // Stage 0 (indices 0 to 29) has 2 unlocked levels with 3 stars; stage 1 (30 to 59) has
            // 3 unlocked with 2 + 1 = 3 stars.
            locks[0] = locks[1] = locks[30] = locks[31] = locks[32] = 1;
            stars[0] = 3;
            stars[30] = 2;
            stars[31] = 1;
            var stages = new ChooseStageMuen();
            int Counter(string name) => (int)typeof(ChooseStageMuen).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stages);

            stages.ReSetLevelAndStar(locks, stars);
            Assert.Equal(2, Counter("levelNum"));
            Assert.Equal(3, Counter("starNum"));
            stages.AddChoose();
            Assert.Equal(3, Counter("levelNum"));
            Assert.Equal(3, Counter("starNum"));
        }

        [Fact]
        public void Sound_EveryCueTheGamePlaysIsInTheBanks()
        {
            string content = Path.Combine(AppContext.BaseDirectory, "Content");
            Directory.CreateDirectory(content);
            foreach (string bank in new[] { "sound.xgs", "Wave Bank.xwb", "Sound Bank.xsb" })
                File.Copy(Path.Combine(GameRunner.GameDir, "Content", bank), Path.Combine(content, bank), true);

            SoundManager.Init(@"Content/sound.xgs", @"Content/Wave Bank.xwb", @"Content/Sound Bank.xsb");
            // The test passes if each of these cue names plays without an exception.
            foreach (string cue in new[] { "Click", "Hit01", "Hit02", "Fall", "porpBallS1", "porpBallS2" })
                SoundManager.PlaySound(cue);
        }
    }
}
