using System;

namespace GP
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        /// 

        static void Main(string[] args)
        {
            //note - there should never be more than a single argument
            string newLevelName = "";
            // Only the first argument is used, as a level name. With no arguments the name stays
            // empty.
            if (args.Length > 0)
                newLevelName = args[0];


            // Under a debugger, exceptions reach the debugger. Otherwise any crash is shown by
            // ExceptionGameXbox.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                using (Game1 game = new Game1(newLevelName, args.Length))
                    game.Run();
            }
            else
            {
                //catch all unexpected exceptions(only in retail builds)
                try
                {
                    using (Game1 game = new Game1(newLevelName, args.Length))
                        game.Run();
                }
                catch (Exception ex)
                {
                    using (ExceptionGameXbox EG = new ExceptionGameXbox(ex))
                        EG.Run();
                }
            }
        }
    }
}
