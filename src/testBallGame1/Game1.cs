/*
 * Runs a ball game as a screen state machine keyed by iCurType, with an optional level editor
 * chosen by the "-edit" argument. The constructor sets the preferred back buffer size and the
 * starting screen. LoadContent registers textures and a font under string keys, builds the effects
 * and menus, and fills the shared lock and star arrays from the progress file. Each Update polls
 * input, advances only the current screen, and moves to another screen based on the code that
 * screen returns, saving progress when a level is won. Draw queues the background and the current
 * screen through DrawHelper, renders that queue into renderTargetFX, and then hands the target to
 * the bloom pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XnaGraphicEngine.Helpers;

namespace testBallGame1
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Created in the constructor, as XNA requires, so the graphics device exists by the time
        /// LoadContent builds the sprite batch, effects and render target.
        /// </summary>
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        LineManager2D lineManager2D;
        Effect lineEffect;

        // BGTex
        BGTexClass bgTexC;

        // BloomTex
        BloomTexClass bloomTexC;

        // renderTarget
        RenderTarget2D renderTargetFX;

        /// <summary>
        /// One entry per level for 150 levels, which the game numbers as pick + stage * 30. These
        /// same array objects are handed to ChooseLevelMuen and SuccessMuen, so they are filled in
        /// place (LoadLevelData writes through out) and must not be replaced with new arrays.
        /// </summary>
        int[] levelLock = new int[150];
        int[] levelStar = new int[150];

        /// <summary>
        /// Re-initialized with a level number (pick + stage * 30) each time play starts or
        /// restarts; once UpDate returns true, hasWin, leftNum, maxCombe, score and numOfBall are
        /// read from it.
        /// </summary>
        LevelGame level;

        /// <summary>
        /// Built and initialized in LoadContent in every mode, but updated and drawn only while
        /// iCurType is -1.
        /// </summary>
        LevelEdit leveledit;

        StartMuen startMuen;
        /// <summary>
        /// ChooseStage gives the stage part of every level number: a stage index that is multiplied
        /// by 30 and added to the level pick.
        /// </summary>
        ChooseStageMuen chooseStageUI;
        /// <summary>
        /// Its UpDate returns 0 to go back, or 1 to 30 for the picked level. lastChoose is what
        /// retry, restart and next-level use to rebuild the level number.
        /// </summary>
        ChooseLevelMuen chooseLevelUI;

        /// <summary>
        /// UpDate returns 1 to resume, 2 to restart the same level and 3 to return to level choice;
        /// any other value keeps the game paused.
        /// </summary>
        PausedMuen pausedUI;

        /// <summary>
        /// UpDate returns 1 to retry and 2 to return to level choice; any other value keeps this
        /// screen.
        /// </summary>
        FailMuen failUI;

        /// <summary>
        /// UpDate returns 1 to replay, 2 to play the next level and 3 to return to level choice.
        /// </summary>
        SuccessMuen successUI;

        /// <summary>
        /// Starts at 0, the start menu, unless the constructor sees "-edit", in which case only the
        /// editor ever runs.
        /// </summary>
        int iCurType = 0;

        /// <summary>
        /// Only the first argument is checked, and it must equal "-edit" exactly, with case and no
        /// extra characters.
        /// </summary>
        public Game1(params string[] args)
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // These are only preferred sizes; renderTargetFX later takes its size from the actual
            // PresentationParameters, so it still matches if the device ends up with a different
            // back buffer.
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 720;

            // The managers need the content manager before LoadContent registers textures and
            // fonts through them.
            Tex2DManager.SetContent(Content);
            FontManager.SetContent(Content);

            // The Length check keeps args[0] from throwing when the game starts without arguments.
            if (args.Length > 0 && args[0] == "-edit")
            {
                iCurType = -1;
            }
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            IsMouseVisible = true;
            Window.Title = "TestBall";
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // The line effect must be loaded before LineManager2D is built, because its
            // constructor takes the effect and the viewport size as they are at load time.
            lineEffect = Content.Load<Effect>(@"LineRendering");
            lineManager2D = new LineManager2D(graphics.GraphicsDevice
                    , graphics.GraphicsDevice.Viewport.Width
                    , graphics.GraphicsDevice.Viewport.Height, lineEffect);

            // add to TexManager
            Tex2DManager.AddNewTex2D("bg1", @"bgTex\starBG1");
            // The first argument of each call is the key that the screens use to find the texture
            // later. The second argument is the asset path under the Content root, so renaming a
            // key here also means changing every screen that uses it.
            Tex2DManager.AddNewTex2D("bg2", @"bgTex\starBG2");
            Tex2DManager.AddNewTex2D("bg3", @"bgTex\starBG3");
            Tex2DManager.AddNewTex2D("bg4", @"bgTex\starBG4");
            Tex2DManager.AddNewTex2D("bg5", @"bgTex\starBG5");
            Tex2DManager.AddNewTex2D("bg6", @"bgTex\starBG6");

            Tex2DManager.AddNewTex2D("tableBg1", @"tablePic\tableBG1");
            Tex2DManager.AddNewTex2D("tableBg2", @"tablePic\tableBG2");
            Tex2DManager.AddNewTex2D("tableBg3", @"tablePic\tableBG3");
            Tex2DManager.AddNewTex2D("tableBg4", @"tablePic\tableBG4");
            Tex2DManager.AddNewTex2D("tableBg5", @"tablePic\tableBG5");
            Tex2DManager.AddNewTex2D("tableLine", @"tablePic\tableLine");

            Tex2DManager.AddNewTex2D("ball11", @"balls\t1white");
            Tex2DManager.AddNewTex2D("ball21", @"balls\t1red");
            Tex2DManager.AddNewTex2D("ball31", @"balls\t1yellow");
            Tex2DManager.AddNewTex2D("ball41", @"balls\t1blue");
            Tex2DManager.AddNewTex2D("Aball", @"balls\DalmeniaBall");
            Tex2DManager.AddNewTex2D("point", @"balls\point");
            Tex2DManager.AddNewTex2D("cue", @"cue");

            Tex2DManager.AddNewTex2D("levelmenuBG", @"menu\levelmenu");
            Tex2DManager.AddNewTex2D("powerLine", @"menu\powerLine");
            Tex2DManager.AddNewTex2D("powerPointer", @"menu\powerPointer");

            Tex2DManager.AddNewTex2D("bone", @"balls\bone");
            Tex2DManager.AddNewTex2D("cover", @"balls\cover");
            Tex2DManager.AddNewTex2D("star", @"balls\star");
            Tex2DManager.AddNewTex2D("Tpillar", @"balls\Tpillar");
            Tex2DManager.AddNewTex2D("Xpillar", @"balls\Xpillar");

            // tips
            Tex2DManager.AddNewTex2D("blackSlip", @"tips\blackSlip");
            Tex2DManager.AddNewTex2D("combeTip", @"tips\combeTip");
            Tex2DManager.AddNewTex2D("combeTipNum", @"tips\combeTipNum");
            Tex2DManager.AddNewTex2D("lifeAdd", @"tips\lifeAdd");
            Tex2DManager.AddNewTex2D("lifeAddNum", @"tips\lifeAddNum");
            Tex2DManager.AddNewTex2D("lifeSub", @"tips\lifeSub");
            Tex2DManager.AddNewTex2D("lifeSubNum", @"tips\lifeSubNum");
            Tex2DManager.AddNewTex2D("tipsWord", @"tips\tipsWord");

            Tex2DManager.AddNewTex2D("startMuen", @"menu\startMuen");
            Tex2DManager.AddNewTex2D("takeWord", @"menu\takeWord");
            Tex2DManager.AddNewTex2D("teachingPic", @"menu\teachingPic");

            Tex2DManager.AddNewTex2D("chooseStageMask", @"menu\ChooseStageMask");
            Tex2DManager.AddNewTex2D("tableName", @"menu\tableName");
            Tex2DManager.AddNewTex2D("chooseStageBg", @"menu\chooseStageBg");
            Tex2DManager.AddNewTex2D("chooseStagePoint", @"menu\chooseStagePoint");
            Tex2DManager.AddNewTex2D("chooseStagePic0", @"menu\chooseStagePic0");
            Tex2DManager.AddNewTex2D("chooseStagePic1", @"menu\chooseStagePic1");
            Tex2DManager.AddNewTex2D("chooseStagePic2", @"menu\chooseStagePic2");
            Tex2DManager.AddNewTex2D("chooseStagePic3", @"menu\chooseStagePic3");
            Tex2DManager.AddNewTex2D("chooseStagePic4", @"menu\chooseStagePic4");

            Tex2DManager.AddNewTex2D("chooseNumRed", @"menu\chooseNumRed");
            Tex2DManager.AddNewTex2D("chooseNumBlue", @"menu\chooseNumBlue");

            Tex2DManager.AddNewTex2D("chooseLevelBG", @"menu\chooseLevelBG");
            Tex2DManager.AddNewTex2D("chooseLevelL1", @"menu\chooseLevelL1");
            Tex2DManager.AddNewTex2D("chooseLevelL2", @"menu\chooseLevelL2");
            Tex2DManager.AddNewTex2D("chooseLevelL3", @"menu\chooseLevelL3");
            Tex2DManager.AddNewTex2D("chooseLevelStar", @"menu\chooseLevelStar");
            Tex2DManager.AddNewTex2D("chooseLevelSuo", @"menu\suo");
            Tex2DManager.AddNewTex2D("paused", @"menu\paused");

            Tex2DManager.AddNewTex2D("failMenu", @"menu\failMenu");

            Tex2DManager.AddNewTex2D("successStar", @"menu\successStar");
            Tex2DManager.AddNewTex2D("successMenu", @"menu\successMenu");
            Tex2DManager.AddNewTex2D("back", @"menu\back");

            FontManager.AddNewFont("lmenuFont", "lmenuFont");

            // The background class receives the ripple post-process effect. The bloom class
            // receives extract, combine and blur effects, which it applies to renderTargetFX at
            // the end of each Draw.
            bgTexC = new BGTexClass(Content.Load<Effect>(@"postProcess_Ripple"), graphics);
            bloomTexC = new BloomTexClass(Content.Load<Effect>(@"BloomExtract"),
                Content.Load<Effect>(@"BloomCombine"),
                Content.Load<Effect>(@"GaussianBlur"), graphics);

            // 渲染目标
            PresentationParameters pp = graphics.GraphicsDevice.PresentationParameters;
            // Sized to the back buffer and using the display format, with no mipmaps and no depth
            // buffer. The whole frame is drawn into it before bloom.
            renderTargetFX = new RenderTarget2D(graphics.GraphicsDevice, pp.BackBufferWidth,
                        pp.BackBufferHeight, false, graphics.GraphicsDevice.DisplayMode.Format, DepthFormat.None);

            level = new LevelGame();
            startMuen = new StartMuen();
            chooseStageUI = new ChooseStageMuen();
            // The menus are built before LoadLevelData runs. They still see the loaded values,
            // because they hold these same array objects and LoadLevelData fills them in place.
            chooseLevelUI = new ChooseLevelMuen(levelLock,levelStar);
            pausedUI = new PausedMuen();
            failUI = new FailMuen();
            successUI = new SuccessMuen(levelLock,levelStar);

            // Reads the progress file into levelLock and levelStar; it throws if the file has
            // fewer than 300 lines.
            LoadLevelData();

            // The editor is created and initialized even when the game starts in normal play mode.
            leveledit = new LevelEdit();
            leveledit.Init();

            // The sound banks are loaded last. PlaySound is called only from Update, which XNA
            // starts after LoadContent has returned.
            SoundManager.Init(@"Content/sound.xgs", @"Content/Wave Bank.xwb", @"Content/Sound Bank.xsb");

        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Polled first, so that every KeyJustPressed check later in this frame compares this
            // frame's keys with the previous frame's.
            Input.Update();
            bgTexC.UpDate(gameTime);

            // The gamepad Back button quits from any screen, including the editor and a level in
            // progress.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                Exit();
            }

            // F4 saves a screenshot from any screen, before the screen logic runs.
            if (Input.KeyJustPressed(Keys.F4))
            {
                ScreenshotHelper.MakeScreenshot(GraphicsDevice, "tableBall");
            }

            // iCurType selects the screen: -1 editor, 0 start, 1 stage choice, 2 level choice, 3
            // play, 4 paused, 5 fail, 6 success. Only the "-edit" argument sets -1, and Draw must
            // handle the same values.
            switch (iCurType)
            {
               
                case -1:
                    {
                        leveledit.UpDate(gameTime);
                    }
                    break;

                case 0:  // start
                    {
                        // A true return leaves the start menu. The stage menu is then refreshed
                        // from the shared arrays so it shows the current locks and stars.
                        if (startMuen.UpDate(gameTime))
                        {
                            iCurType = 1;

                            chooseStageUI.ReSetLevelAndStar(levelLock,levelStar);
                        }
                    }
                    break;
                case 1: //ChooseStage
                    {
                        // 1 means a stage was chosen and -1 means back; any other value keeps this
                        // screen.
                        int iTemp = chooseStageUI.UpDate(gameTime);
                        if (iTemp == 1)
                        {
                            // The level menu is initialized with the chosen stage before the
                            // switch, so its first UpDate already shows that stage.
                            chooseLevelUI.Init(chooseStageUI.ChooseStage);

                            iCurType = 2;
                        }
                        else
                        {
                            if (iTemp == -1)
                            {
                                iCurType = 0;
                            }
                        }
                    }
                    break;
                case 2: //chooseLevel
                    {
                        int iTemp = chooseLevelUI.UpDate(gameTime);

                        // A 0 return goes back to stage choice, and the stage menu is refreshed
                        // because stars or locks may have changed since it was last shown.
                        if (iTemp == 0)
                        {
                            iCurType = 1;
                            
                            chooseStageUI.ReSetLevelAndStar(levelLock, levelStar);
                            // reset
                        }

                        // Picks from 1 to 30 start play. For example, stage 2 and pick 5 give
                        // level 5 + 2 * 30 = 65. Any other return value keeps the level menu.
                        if ((iTemp > 0) && (iTemp < 31))
                        {
                            iCurType = 3;
                            level.Init( iTemp+ chooseStageUI.ChooseStage*30);

                        }
                        
                    }
                    break;
                case 3: // play in the game
                    {
                        // UpDate returns true once the level has ended; hasWin then decides
                        // between the success and fail screens.
                        if (level.UpDate(gameTime))
                        {//game over
                            if (level.hasWin)
                            {
                                // win
                                successUI.Init(chooseLevelUI.lastChoose+chooseStageUI.ChooseStage*30 , level.leftNum, level.maxCombe, level.score, level.numOfBall-1);

                                // save 
                                SaveLevelData();
                                // The progress file is written after successUI.Init, so it holds
                                // the arrays as they are once Init has run.
                                iCurType = 6;
                            }
                            else
                            {
                                // die
                                iCurType = 5;
                            }
                        }
                        else
                        {
                            // Escape is checked only while the level is still running, so the
                            // frame that ends a level can never also pause it.
                            if (Input.KeyJustPressed(Keys.Escape))
                            {
                                // paused
                                SoundManager.PlaySound("Click");

                                iCurType = 4;
                            }
                        }
                    }
                    break;
                case 4: // paused
                    {
                        switch (pausedUI.UpDate(gameTime))
                        {
                            case 1:
                                iCurType = 3;
                                break;
                            case 2:
                                iCurType = 3;
                                // Restart rebuilds the level number from lastChoose and the stage,
                                // and re-initializes the level.
                                level.Init(chooseLevelUI.lastChoose + chooseStageUI.ChooseStage * 30);
                                break;
                            case 3:
                                // Returning to level choice does not re-initialize chooseLevelUI,
                                // so it shows the stage it was last set to.
                                iCurType = 2;
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case 5: //fail
                    {
                        // Any other return value keeps the fail screen up.
                        switch (failUI.UpDate(gameTime))
                        {
                            case 1:  // again
                                iCurType = 3;
                                // Retry re-initializes the same level, using the same number that
                                // pause-restart and replay use.
                                level.Init(chooseLevelUI.lastChoose + chooseStageUI.ChooseStage * 30);
                                break;
                            case 2:  //back
                                iCurType = 2;
                                break;
                        }
                    }
                    break;
                case 6: //success
                    {
                        switch (successUI.UpDate(gameTime))
                        {
                            case 1:
                                // play again
                                iCurType = 3;
                                // Replay runs the same level again. The progress file was already
                                // saved when this screen opened.
                                level.Init(chooseLevelUI.lastChoose + chooseStageUI.ChooseStage * 30);
                                break;
                            case 2:
                                // next level                              
                                iCurType = 3;

                                // AddStage advances the level pick. When it returns true, the
                                // stage choice is advanced as well, and the level number below is
                                // then computed from both updated values.
                                if (chooseLevelUI.AddStage())
                                {
                                    chooseStageUI.AddChoose();
                                }

                                level.Init(chooseLevelUI.lastChoose + chooseStageUI.ChooseStage * 30);

                                break;
                            case 3:
                                //goto ui
                                iCurType = 2;
                                // Goes back to level choice without refreshing the stage menu.
                                // That menu is refreshed only when the player later backs out of
                                // level choice.
                                break;
                        }
                    }
                    break;
            }

            // Lets XNA update any registered game components after the screen logic.
            base.Update(gameTime);
        }


        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Cleared to transparent, then the background texture is queued before the current
            // screen, so the screens are drawn over it.
            GraphicsDevice.Clear(Color.Transparent);

            // bg
            DrawHelper.AddDrawTex(bgTexC.GetDrawBgTex(spriteBatch), Vector2.Zero, Color.White, 0);

            // ui
            switch (iCurType)
            {
                // Each screen here must match a case in Update; a value with no case here draws
                // only the background.
                case -1:
                    {
                        leveledit.Draw();
                    }
                    break;
                case 0: // start
                    {

                        startMuen.Draw();

                    }
                    break;
                case 1: // ChooseStage
                    {
                        chooseStageUI.Draw();
                    }
                    break;
                case 2:  //chooseLevel
                    {
                        chooseLevelUI.Draw();
                    }
                    break;
                case 3: // play in the game
                    {
                        level.Draw();

                    }
                    break;
                case 4: // paused
                    {
                        pausedUI.Draw();
                    }
                    break;
                case 5: //fail
                    {
                        failUI.Draw();
                    }
                    break;
                case 6:    //success
                    {
                        successUI.Draw();
                    }
                    break;
                default:
                    break;
            }

            // Everything queued through DrawHelper this frame is drawn into renderTargetFX, not
            // the back buffer. The target must be set back to null before it is used as a
            // texture below.
            GraphicsDevice.SetRenderTarget(renderTargetFX);

            // Flushes everything queued this frame into renderTargetFX using the shared sprite
            // batch.
            DrawHelper.Draw(spriteBatch);

            GraphicsDevice.SetRenderTarget(null);

            // The target has already been reset to null, so whatever the bloom pass draws goes to
            // the back buffer, using renderTargetFX as its input.
            bloomTexC.GetDrawBgTex(spriteBatch, renderTargetFX);

            base.Draw(gameTime);
        }



        /// <summary>
        /// Writes the two shared arrays, which the menus may have changed, to the file that
        /// LoadLevelData reads.
        /// </summary>
        public void SaveLevelData()
        {
            string data = "";
            for (int i = 0; i < 150; i++)
            {
                data += levelLock[i].ToString() + "\n";
                data += levelStar[i].ToString() + "\n";
            }

            // This must stay the same path as in LoadLevelData, or saved progress is never read
            // back.
            string path = @"maps\0.map";

            FileHelper.SaveTextFile(path, data);
        }

        /// <summary>
        /// Fills the existing arrays in place through out, so the menus that hold them see the new
        /// values without being rebuilt.
        /// </summary>
        public void LoadLevelData()
        {
            string path = @"maps\0.map";

            // The lines are read in the layout that SaveLevelData writes: the lock value at index
            // i * 2 and the star value at i * 2 + 1.
            string[] data = FileHelper.GetLines(path);

            // The file needs at least 300 lines, or data[i * 2] throws. A line that is not an
            // integer makes TryParse store 0 for that entry.
            for (int i = 0; i < 150; i++)
            {
                int.TryParse(data[i * 2], out levelLock[i]);
                int.TryParse(data[i * 2 + 1], out levelStar[i]);
            }
        }

    }
}
