/*
 * Polls keyboard and mouse once per frame and answers edge and level queries by comparing the
 * current snapshot with the one taken at the previous Update. An optional camera offset passed to
 * Update is added to every reported mouse position, so positions come back shifted by that offset
 * rather than in raw window pixels. During a frame, callers register clickable rectangles with
 * AddMouseButtonRect. The next Update picks the registered rectangle under the mouse with the
 * highest level and then clears the list, so rectangles must be registered again every frame.
 * GetInputString turns this frame's newly pressed keys into text, using the shifted characters of
 * a common US key layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    /// All state is static, so the whole program shares one input snapshot. Calling Update twice in
    /// one frame shifts now into old twice, which usually makes every JustPressed and JustReleased
    /// query false for that frame.
    /// </summary>
    class Input
    {
        /// <summary>
        /// A registration lasts only until the next Update, which tests the list and then clears
        /// it. A rectangle added after Update in a frame is tested by the following Update.
        /// </summary>
        static public void AddMouseButtonRect(MouseButtonRect rect)
        {
            testRectList.Add(rect);
        }
        /// <summary>
        /// Returns the rectangle chosen by the last Update. When no registered rectangle contained
        /// the mouse, the result is the shared default nullMBR instance, not null. It is null only
        /// before the first Update has run.
        /// </summary>
        static public MouseButtonRect GetMouseInButtonRect()
        {
            return nowMouseInRect;
        }
        /// <summary>
        /// True only on the single frame where the button changed from released to pressed between
        /// the last two Update calls. Holding the button down makes it false again from the next
        /// frame.
        /// </summary>
        static public bool LeftButtonJustPressed()
        {
            if (now_mouseState.LeftButton == ButtonState.Pressed && old_mouseState.LeftButton == ButtonState.Released)
                return true;
            return false;
        }
        /// <summary>
        /// The mirror of LeftButtonJustPressed: true only on the frame the button changes from
        /// pressed to released.
        /// </summary>
        static public bool LeftButtonJustReleased()
        {
            if (now_mouseState.LeftButton == ButtonState.Released && old_mouseState.LeftButton == ButtonState.Pressed)
                return true;
            return false;
        }
        /// <summary>
        /// A level query that stays true for every frame the button is held, unlike the JustPressed
        /// edge checks.
        /// </summary>
        static public bool LeftButtonPressed()
        {
            if (now_mouseState.LeftButton == ButtonState.Pressed)
                return true;
            return false;
        }
        static public bool RightButtonJustPressed()
        {
            if (now_mouseState.RightButton == ButtonState.Pressed && old_mouseState.RightButton == ButtonState.Released)
                return true;
            return false;
        }
        static public bool RightButtonJustReleased()
        {
            if (now_mouseState.RightButton == ButtonState.Released && old_mouseState.RightButton == ButtonState.Pressed)
                return true;
            return false;
        }
        static public bool RightButtonPressed()
        {
            if (now_mouseState.RightButton == ButtonState.Pressed)
                return true;
            return false;
        }

        /// <summary>
        /// Adds the camera offset truncated to int. With offset (10.7, -3.2) and mouse (100, 50)
        /// this gives (110, 47), whereas GetMousePosV2 gives (110.7, 46.8).
        /// </summary>
        static public Point GetMousePos()
        {
            return new Point(now_mouseState.X + (int)leftTopOffset.X, now_mouseState.Y + (int)leftTopOffset.Y);
        }
        static public Vector2 GetMousePosV2()
        {
            return new Vector2(now_mouseState.X, now_mouseState.Y) + leftTopOffset;
        }
        /// <summary>
        /// The inverse of GetMousePos: subtracts the offset to turn an offset-space position back
        /// into window coordinates. Queries see the new position only after the next Update reads
        /// the mouse state again.
        /// </summary>
        static public void SetMousePos(Point pos)
        {
            Mouse.SetPosition(pos.X - (int)leftTopOffset.X, pos.Y - (int)leftTopOffset.Y);
        }
        /// <summary>
        /// Delta in raw window pixels between the last two Update calls. The offset plays no part,
        /// so a camera move with a still mouse gives (0, 0).
        /// </summary>
        static public Point GetMouseMove()
        {
            return new Point(now_mouseState.X - old_mouseState.X, now_mouseState.Y - old_mouseState.Y);
        }
        static public bool IsMouseMove()
        {
            if (now_mouseState.X != old_mouseState.X || now_mouseState.Y != old_mouseState.Y)
                return true;
            return false;
        }
        /// <summary>
        /// Half-open test in offset space: the left and top edges count as inside, but Right and
        /// Bottom do not, so a 10-wide rectangle at X=0 accepts mouse X from 0 through 9. It adds
        /// the fractional offset, so near an edge it can disagree with the truncated point that
        /// Update tests.
        /// </summary>
        static public bool MouseInBox(Rectangle rect)
        {
            if (now_mouseState.X + leftTopOffset.X >= rect.X && now_mouseState.Y + leftTopOffset.Y >= rect.Y &&
                now_mouseState.X + leftTopOffset.X < rect.Right && now_mouseState.Y + leftTopOffset.Y < rect.Bottom)
                return true;
            return false;
        }

        /// <summary>
        /// Edge query per key: true only on the frame the key goes down between the two most recent
        /// keyboard snapshots.
        /// </summary>
        static public bool KeyJustPressed(Keys key)
        {
            if (now_keyboardState.IsKeyDown(key) && old_keyboardState.IsKeyUp(key))
                return true;
            return false;
        }
        static public bool KeyJustReleased(Keys key)
        {
            if (now_keyboardState.IsKeyUp(key) && old_keyboardState.IsKeyDown(key))
                return true;
            return false;
        }
        static public bool KeyPressed(Keys key)
        {
            return now_keyboardState.IsKeyDown(key);
        }
        /// <summary>
        /// GetPressedKeys lists only keys that are down, so this is true exactly when that array is
        /// non-empty.
        /// </summary>
        static public bool AnyKeyPressed()
        {
            foreach (Keys key in now_keyboardState.GetPressedKeys())
            {
                if (Input.KeyPressed(key))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns firstStr with characters appended for keys that went down this frame, each group
        /// switched on by its flag. Call it once per frame, passing the previous result, to build a
        /// string. Keys that go down in the same frame are appended in the fixed order of the
        /// checks below, not the order they were pressed; pressing B and A together yields "ab".
        /// </summary>
        static public string GetInputString(string firstStr, bool word, bool num, bool symbol, bool space, bool enter, bool back)
        {
            string resultStr = firstStr;
            //A-Z
            if(word)
            {
                // Letters are always appended lowercase, because Shift is never checked for them.
                if (Input.KeyJustPressed(Keys.A))
                    resultStr += 'a';
                if (Input.KeyJustPressed(Keys.B))
                    resultStr += 'b';
                if (Input.KeyJustPressed(Keys.C))
                    resultStr += 'c';
                if (Input.KeyJustPressed(Keys.D))
                    resultStr += 'd';
                if (Input.KeyJustPressed(Keys.E))
                    resultStr += 'e';
                if (Input.KeyJustPressed(Keys.F))
                    resultStr += 'f';
                if (Input.KeyJustPressed(Keys.G))
                    resultStr += 'g';
                if (Input.KeyJustPressed(Keys.H))
                    resultStr += 'h';
                if (Input.KeyJustPressed(Keys.I))
                    resultStr += 'i';
                if (Input.KeyJustPressed(Keys.J))
                    resultStr += 'j';
                if (Input.KeyJustPressed(Keys.K))
                    resultStr += 'k';
                if (Input.KeyJustPressed(Keys.L))
                    resultStr += 'l';
                if (Input.KeyJustPressed(Keys.M))
                    resultStr += 'm';
                if (Input.KeyJustPressed(Keys.N))
                    resultStr += 'n';
                if (Input.KeyJustPressed(Keys.O))
                    resultStr += 'o';
                if (Input.KeyJustPressed(Keys.P))
                    resultStr += 'p';
                if (Input.KeyJustPressed(Keys.Q))
                    resultStr += 'q';
                if (Input.KeyJustPressed(Keys.R))
                    resultStr += 'r';
                if (Input.KeyJustPressed(Keys.S))
                    resultStr += 's';
                if (Input.KeyJustPressed(Keys.T))
                    resultStr += 't';
                if (Input.KeyJustPressed(Keys.U))
                    resultStr += 'u';
                if (Input.KeyJustPressed(Keys.V))
                    resultStr += 'v';
                if (Input.KeyJustPressed(Keys.W))
                    resultStr += 'w';
                if (Input.KeyJustPressed(Keys.X))
                    resultStr += 'x';
                if (Input.KeyJustPressed(Keys.Y))
                    resultStr += 'y';
                if (Input.KeyJustPressed(Keys.Z))
                    resultStr += 'z';
            }

            //0-9
            if (num)
            {
                // Digits need both Shift keys up. With Shift held, a top-row key is left to the
                // symbol group, and a numpad key produces nothing, because the symbol group checks
                // only D0 to D9.
                if ((Input.KeyJustPressed(Keys.D0) || Input.KeyJustPressed(Keys.NumPad0)) &&
                    !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '0';
                if ((Input.KeyJustPressed(Keys.D1) || Input.KeyJustPressed(Keys.NumPad1)) &&
                    !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '1';
                if ((Input.KeyJustPressed(Keys.D2) || Input.KeyJustPressed(Keys.NumPad2)) &&
                    !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '2';
                if ((Input.KeyJustPressed(Keys.D3) || Input.KeyJustPressed(Keys.NumPad3)) &&
                    !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '3';
                if ((Input.KeyJustPressed(Keys.D4) || Input.KeyJustPressed(Keys.NumPad4)) &&
                    !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '4';
                if ((Input.KeyJustPressed(Keys.D5) || Input.KeyJustPressed(Keys.NumPad5)) &&
                    !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '5';
                if ((Input.KeyJustPressed(Keys.D6) || Input.KeyJustPressed(Keys.NumPad6)) &&
                    !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '6';
                if ((Input.KeyJustPressed(Keys.D7) || Input.KeyJustPressed(Keys.NumPad7)) &&
                    !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '7';
                if ((Input.KeyJustPressed(Keys.D8) || Input.KeyJustPressed(Keys.NumPad8)) &&
                    !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '8';
                if ((Input.KeyJustPressed(Keys.D9) || Input.KeyJustPressed(Keys.NumPad9)) &&
                    !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '9';
            }

            //symbol
            if (symbol)
            {
                // Each symbol key maps to two characters, chosen by whether either Shift key is
                // held in the frame the key goes down.
                if (Input.KeyJustPressed(Keys.OemTilde) && !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '`';
                if (Input.KeyJustPressed(Keys.OemTilde) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '~';
                // Shifted top-row digits fire only when symbol is true. With num on and symbol
                // off, Shift plus a digit appends nothing.
                if (Input.KeyJustPressed(Keys.D0) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += ')';
                if (Input.KeyJustPressed(Keys.D1) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '!';
                if (Input.KeyJustPressed(Keys.D2) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '@';
                if (Input.KeyJustPressed(Keys.D3) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '#';
                if (Input.KeyJustPressed(Keys.D4) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '$';
                if (Input.KeyJustPressed(Keys.D5) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '%';
                if (Input.KeyJustPressed(Keys.D6) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '^';
                if (Input.KeyJustPressed(Keys.D7) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '&';
                if (Input.KeyJustPressed(Keys.D8) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '*';
                if (Input.KeyJustPressed(Keys.D9) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '(';
                if (Input.KeyJustPressed(Keys.OemMinus) && !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '-';
                if (Input.KeyJustPressed(Keys.OemMinus) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '_';
                if (Input.KeyJustPressed(Keys.OemPlus) && !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '=';
                if (Input.KeyJustPressed(Keys.OemPlus) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '+';
                if (Input.KeyJustPressed(Keys.OemOpenBrackets) && !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '[';
                if (Input.KeyJustPressed(Keys.OemOpenBrackets) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '{';
                if (Input.KeyJustPressed(Keys.OemCloseBrackets) && !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += ']';
                if (Input.KeyJustPressed(Keys.OemCloseBrackets) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '}';
                if (Input.KeyJustPressed(Keys.OemPipe) && !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '\\';
                if (Input.KeyJustPressed(Keys.OemPipe) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '|';
                if (Input.KeyJustPressed(Keys.OemSemicolon) && !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += ';';
                if (Input.KeyJustPressed(Keys.OemSemicolon) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += ':';
                if (Input.KeyJustPressed(Keys.OemQuotes) && !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '\'';
                if (Input.KeyJustPressed(Keys.OemQuotes) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '\"';
                if (Input.KeyJustPressed(Keys.OemComma) && !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += ',';
                if (Input.KeyJustPressed(Keys.OemComma) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '<';
                if (Input.KeyJustPressed(Keys.OemPeriod) && !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '.';
                if (Input.KeyJustPressed(Keys.OemPeriod) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '>';
                if (Input.KeyJustPressed(Keys.OemQuestion) && !(Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '/';
                if (Input.KeyJustPressed(Keys.OemQuestion) && (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift)))
                    resultStr += '?';
            }

            // Space and Enter are each gated by their own flag, apart from the character groups
            // above.
            if (space && Input.KeyJustPressed(Keys.Space))
                resultStr += ' ';
            // Enter appends a newline character, so the result can span several lines.
            if (enter && Input.KeyJustPressed(Keys.Enter))
                resultStr += '\n';
            // Backspace runs after all additions in this frame and removes the last character,
            // which may belong to firstStr. Typing X and Backspace in the same frame leaves the
            // string unchanged. On an empty string it does nothing.
            if (back && Input.KeyJustPressed(Keys.Back) && resultStr.Length >= 1)
                resultStr = resultStr.Substring(0, resultStr.Length - 1);
            return resultStr;
        }

        /// <summary>
        /// Must run once per frame before any queries. It resets the offset to zero, moves the
        /// current snapshots into old, reads new ones, then hit-tests the rectangles registered
        /// since the previous Update.
        /// </summary>
        static public void Update()
        {
            leftTopOffset = Vector2.Zero;
            old_keyboardState = now_keyboardState;
            now_keyboardState = Keyboard.GetState();
            old_mouseState = now_mouseState;
            now_mouseState = Mouse.GetState();

            //void the previouse nowMouseInRect
            nowMouseInRect = nullMBR;
            //get new mouseRect in frame
            int testLevel = 0;
            // Keeps the highest level among rectangles that contain the mouse. Because the test is
            // >=, a later rectangle wins a tie; because testLevel starts at 0, a rectangle with a
            // negative level is never chosen. If levels 1, 3 and 3 all contain the mouse, the
            // third is selected.
            foreach (MouseButtonRect mbr in testRectList)
            {
                if (mbr.level >= testLevel && mbr.rect.Contains(GetMousePos()))
                {
                    nowMouseInRect = mbr;
                    testLevel = mbr.level;
                }
            }
            //reset test list
            testRectList.Clear();
        }
        //all the input will be move with the leftTopX and Y;
        static public void Update(Vector2 campos)
        {
            // Same steps as Update(), except the offset becomes campos, which shifts every mouse
            // position reported until the next Update.
            leftTopOffset = campos;
            old_keyboardState = now_keyboardState;
            now_keyboardState = Keyboard.GetState();
            old_mouseState = now_mouseState;
            now_mouseState = Mouse.GetState();

            //void the previouse nowMouseInRect
            nowMouseInRect = nullMBR;
            //get new mouseRect in frame
            int testLevel = 0;
            // Uses the same level and tie rules as the loop in Update().
            foreach (MouseButtonRect mbr in testRectList)
            {
                // GetMousePos reads leftTopOffset, so the offset and the mouse state must be
                // assigned above before this loop.
                if (mbr.level >= testLevel && mbr.rect.Contains(GetMousePos()))
                {
                    nowMouseInRect = mbr;
                    testLevel = mbr.level;
                }
            }
            //reset test list
            testRectList.Clear();
        }

        //store
        static MouseState now_mouseState = Mouse.GetState();
        /// <summary>
        /// The old and current snapshots both start from type initialization, so the first Update
        /// compares against that moment.
        /// </summary>
        static MouseState old_mouseState = Mouse.GetState();
        static KeyboardState now_keyboardState = Keyboard.GetState();
        static KeyboardState old_keyboardState = Keyboard.GetState();

        /// <summary>
        /// Offset added to mouse positions. Both Update overloads overwrite it every frame.
        /// </summary>
        static Vector2 leftTopOffset = Vector2.Zero;
        /// <summary>
        /// Rectangles registered since the last Update; each Update empties it.
        /// </summary>
        static List<MouseButtonRect> testRectList = new List<MouseButtonRect>();
        /// <summary>
        /// Null until the first Update. After that it holds either the rectangle that was hit or
        /// nullMBR.
        /// </summary>
        static MouseButtonRect nowMouseInRect = null;
        /// <summary>
        /// Default MouseButtonRect returned when no registered rectangle is under the mouse.
        /// </summary>
        static MouseButtonRect nullMBR = new MouseButtonRect();
    }
}
