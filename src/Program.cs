/*
 * Runs the game with a component that feeds left mouse button presses in as touches.
 */
namespace Lode_Runner
{
    static class Program
    {
        static void Main()
        {
            using (Game1 game = new Game1())
            {
                // Added before Run, so touches arrive from the first update.
                game.Components.Add(new MouseTouchPanel(game));
                game.Run();
            }
        }
    }
}
