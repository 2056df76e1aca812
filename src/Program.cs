namespace BorderDash
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the game.
        /// </summary>
        static void Main(string[] args)
        {
            using (BorderDash game = new BorderDash())
            {
                game.Run();
            }
        }
    }
}
