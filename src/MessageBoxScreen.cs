#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GP
{
    /// <summary>
    /// A popup message over a darkened screen. Select accepts, cancel cancels and, where offered,
    /// X purchases; each raises its event and closes the box.
    /// </summary>
    internal class MessageBoxScreen : GameScreen
    {
        #region Fields

        private string _message;
        private bool _acceptOffered;
        private bool _cancelOffered;
        private bool _purchaseOffered;
        private MessageBoxTransitionEffect _transitionEffect;

        private Texture2D _gradientTexture;
        private SpriteBatchTexts _spriteBatchTexts;
        private Vector2 _textPosition;
        private Rectangle _backgroundRectangle;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;
        public event EventHandler<PlayerIndexEventArgs> Purchased;

        #endregion

        #region Initialization

        /// <summary>
        /// An OK / Cancel box.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, true, true, true, false, null)
        {
        }

        /// <summary>
        /// usageText is the button line shown under the message, e.g. "[A] Site Selection".
        /// </summary>
        public MessageBoxScreen(string message, string usageText)
            : this(message, true, true, true, false, usageText)
        {
        }

        /// <summary>
        /// usageTextInMessage: the message ends with its own button line, so none is added.
        /// </summary>
        public MessageBoxScreen(string message, bool usageTextInMessage)
            : this(message, true, true, true, false, usageTextInMessage ? string.Empty : null)
        {
        }

        /// <summary>
        /// The flags say which buttons the box answers to and whether it bounces in (else it
        /// fades). A null usageText lists the offered buttons; an empty one shows no button line.
        /// </summary>
        public MessageBoxScreen(string message, bool acceptOffered, bool cancelOffered, bool bounce, bool purchaseOffered, string usageText)
        {
            if (usageText == null)
            {
                usageText = (acceptOffered ? "[A] OK  " : "") + (cancelOffered ? "[B] Cancel  " : "") + (purchaseOffered ? "[X] Unlock" : "");
            }

            _message = usageText.Length == 0 ? message : message + "\n\n" + usageText.Trim();
            _acceptOffered = acceptOffered;
            _cancelOffered = cancelOffered;
            _purchaseOffered = purchaseOffered;
            _transitionEffect = bounce ? MessageBoxTransitionEffect.Bounce : MessageBoxTransitionEffect.Fade;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.33);
            TransitionOffTime = TimeSpan.FromSeconds(0.33);
        }

        /// <summary>
        /// Sizes the box around the text, centred on the screen.
        /// </summary>
        public override void LoadContent()
        {
            _gradientTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/System/gradient");

            _spriteBatchTexts = new SpriteBatchTexts();
            _spriteBatchTexts.LoadContent(ScreenManager.Game.Content, ScreenManager);

            Vector2 textSize = ScreenManager.SpriteFonts.MenuSpriteFont.MeasureString(_message);
            _textPosition = (new Vector2(Game1.ScreenX, Game1.ScreenY) - textSize) / 2;

            _backgroundRectangle = new Rectangle((int)_textPosition.X - 32, (int)_textPosition.Y - 16,
                                                 (int)textSize.X + 64, (int)textSize.Y + 32);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input, GameTime gameTime)
        {
            PlayerIndex playerIndex;

            if (_acceptOffered && input.IsMenuSelect(ControllingPlayer, out playerIndex))
                Close(Accepted, playerIndex);
            else if (_cancelOffered && input.IsMenuCancel(ControllingPlayer, out playerIndex))
                Close(Cancelled, playerIndex);
            else if (_purchaseOffered && input.IsMenuX(ControllingPlayer, out playerIndex))
                Close(Purchased, playerIndex);
        }

        /// <summary>
        /// Raises the event while this box is still the active screen, then exits it.
        /// </summary>
        void Close(EventHandler<PlayerIndexEventArgs> handler, PlayerIndex playerIndex)
        {
            if (handler != null)
                handler(this, new PlayerIndexEventArgs(playerIndex));

            ExitScreen();
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            byte fadeAlpha = TransitionAlpha;

            if (_transitionEffect == MessageBoxTransitionEffect.Bounce && ScreenState != ScreenState.Active)
            {
                // As MessageLevelEndScreen: the curves scale the box about the screen centre and
                // give its alpha.
                Vector3 centre = new Vector3(ScreenManager.ScreenCenter, 0);
                Matrix bounce = Matrix.CreateTranslation(-centre) *
                                Matrix.CreateScale(ScreenManager.CurveBounceWindow_H.Evaluate(TransitionPositionInverse),
                                                   ScreenManager.CurveBounceWindow_V.Evaluate(TransitionPositionInverse), 1) *
                                Matrix.CreateTranslation(centre);
                fadeAlpha = (byte)(255f * ScreenManager.CurveBounceWindow_A.Evaluate(TransitionPositionInverse));

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, bounce);
            }
            else
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            }

            Color fadeColor = Color.White;
            fadeColor.A = fadeAlpha;
            Color textColor = Dashboard.PopupTextColor;
            textColor.A = fadeAlpha;
            // The box is tinted dark so the light popup text reads on it.
            Color boxColor = Color.DarkSlateGray;
            boxColor.A = fadeAlpha;

            spriteBatch.Draw(_gradientTexture, _backgroundRectangle, boxColor);
            _spriteBatchTexts.Draw(spriteBatch, _message, _textPosition, textColor, fadeColor);

            spriteBatch.End();
        }

        #endregion
    }
}
