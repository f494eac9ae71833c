namespace AdvancedTennis
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (MainPRG game = new MainPRG())
            {
                game.Run();
            }
        }
    }
#endif
}
