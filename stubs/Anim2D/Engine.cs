// Plain stand-in for the Anim2D animation engine, which is not available. ScreenManager creates
// and initialises one; nothing in the game uses it further.
using Microsoft.Xna.Framework;

namespace Anim2D
{
    public class Engine
    {
        public Engine(Game game)
        {
        }

        public void Initialise()
        {
        }
    }
}
