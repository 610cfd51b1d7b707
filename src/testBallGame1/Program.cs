/*
 * Creates the game with the command-line arguments, runs it, and disposes it afterwards.
 */
namespace testBallGame1
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main(string[] args)
        {
            using (Game1 game = new Game1(args))
            {
                game.Run();
            }
        }
    }
}
