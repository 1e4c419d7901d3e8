using Microsoft.Xna.Framework;

namespace GP
{
    /// <summary>
    /// Interface for SimpleMessageDisplay.
    /// </summary>
    interface IMessageDisplay : IDrawable, IUpdateable
    {
        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="message">The message string.</param>
        /// <param name="parameters">Extra objects to pass to the message (e.g. lap timers).</param>
        void ShowMessage(string message, params object[] parameters);
    }
}
