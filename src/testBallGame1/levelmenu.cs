/*
 * Draws and updates the in-level bottom panel: background, a power bar with a draggable pointer,
 * one "ball11" icon per leftNum, a zero-padded score and the level label. UpDate registers a
 * clickable rect for the power bar with Input each frame. While the left button is held over that
 * rect, it moves the pointer and converts the pointer's x into power between 0 and 1. Init resets
 * the per-level counters.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using XnaGraphicEngine.Helpers;

namespace testBallGame1
{
    class levelmenu
    {
        private Texture2D bgTex;
        private Texture2D pLine;
        private Texture2D pPointer;
        private Texture2D leftTex;
        private SpriteFont myFont;

        private int score;
        public int Score
        {
            set
            {
                // The score is kept as a 7-digit string: 42 gives "0000000" + "42", whose last
                // seven characters are "0000042"; with more than seven digits only the last seven
                // remain.
                score = value;
                s_score = "0000000";
                s_score += score.ToString();
                s_score = s_score.Substring(s_score.Length-7, 7);
            }
            get
            {
                return score;
            }
        }
        private string s_score;
        public float power=1;
        private Vector2 powerPos = new Vector2(671, 675);
        private Rectangle powerLRect = new Rectangle(155, 684, 530, 9);
        private string levelM;
        private string levelS;
        public int leftNum=5;
        public int combeNum;
        public int maxCombeNum;

        private MouseButtonRect mbr = new MouseButtonRect();

        public levelmenu()
        {
            bgTex = Tex2DManager.GetTex2D("levelmenuBG");
            pLine = Tex2DManager.GetTex2D("powerLine");
            pPointer = Tex2DManager.GetTex2D("powerPointer");
            leftTex = Tex2DManager.GetTex2D("ball11");
            myFont = FontManager.GetFont("lmenuFont");

            mbr.level = 0;
            mbr.name = "powerLine";
            mbr.rect = new Rectangle(149, 676, 539, 26);
        }

        public void Init(int ilevelM,int ilevelS,int ileft)
        {
            levelM = ilevelM.ToString();
            levelS = ilevelS.ToString();
            leftNum = ileft;
            Score = 0;
            combeNum = 0;
            maxCombeNum = 0;
        }

        public void UpDate(GameTime gameTime)
        {
            // The rect is registered every frame before the hit test, and a press counts only when
            // Input reports this rect's name under the mouse.
            Input.AddMouseButtonRect(mbr);
            if (Input.LeftButtonPressed() && Input.GetMouseInButtonRect().name == mbr.name)
            {
                Vector2 p = Input.GetMousePosV2();
                // The pointer sits 10 pixels left of the mouse and is clamped to 151–671, so power
                // = (x - 151) / 520 stays within 0..1; a mouse at x 421 gives x 411, power 0.5 and
                // a bar 265 pixels wide.
                powerPos.X = p.X-10;
                if (powerPos.X < 151)
                {
                    powerPos.X = 151;
                }
                if (powerPos.X > 671)
                {
                    powerPos.X = 671;
                }
                power = (powerPos.X-151) / 520;
                powerLRect.Width = (int)(530 * power);
            }
        }

        public void Draw()
        {
            DrawHelper.AddDrawTex(bgTex, new Vector2(35, 595), Color.White, 2);
            DrawHelper.AddDrawTex(pLine, powerLRect, Color.White,3);
            DrawHelper.AddDrawTex(pPointer, powerPos, Color.White,4);
            
            for (int i = 0; i < leftNum; i++)
            {
                // Icons are 30 pixels apart, starting at x 192.
                DrawHelper.AddDrawTex(leftTex, new Vector2(207 + i * 30 - 15, 623), Color.White,3);
            }
            DrawHelper.AddDrawString(myFont, s_score, new Vector2(844, 622), Color.White,3);
            DrawHelper.AddDrawString(myFont,"  "+levelM+" -- "+levelS , new Vector2(844, 665), Color.White,3);
        }
    }
}
