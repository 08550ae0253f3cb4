/*
 * Entry point: creates the game, runs its loop, then disposes it.
 */
namespace Basket
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (var game = new BasketGame())
                game.Run();
        }
    }
}
