using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ScreenManagement
{
    /// <summary>
    /// A layer of the game (menu, gameplay, popup) run by the ScreenManager. It transitions on
    /// when added and off when it exits, and hosts ScreenComponents: the base Update updates
    /// them, the base Draw draws them, and removing the screen removes them.
    /// </summary>
    public abstract class GameScreen
    {
        #region Members

        private readonly List<ScreenComponent> components_ = new List<ScreenComponent>();

        private bool otherScreenHasFocus_;
        private bool hadFocus_;
        private bool lostFocus_;

        /// <summary>
        /// True during the Update in which the screen regains focus after another screen or
        /// another window had it. Never true on the first Update after the screen was added.
        /// </summary>
        protected bool gotFocus_;

        #endregion

        #region Properties

        /// <summary>
        /// A popup does not cover the screens beneath it.
        /// </summary>
        public bool IsPopup { get; protected set; }

        public TimeSpan TransitionOnTime { get; protected set; }

        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// 0 when fully on, 1 when fully off. Starts at 1.
        /// </summary>
        public float TransitionPosition { get; protected set; } = 1f;

        public float TransitionAlpha
        {
            get { return 1f - TransitionPosition; }
        }

        public ScreenState ScreenState { get; protected set; } = ScreenState.TransitionOn;

        /// <summary>
        /// Set by ExitScreen: the screen transitions off and is then removed.
        /// </summary>
        public bool IsExiting { get; protected internal set; }

        /// <summary>
        /// The screen takes input: nothing else has focus and it is transitioning on or active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus_ &&
                       (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        /// <summary>
        /// Keeps the components updating while the screen is not active.
        /// </summary>
        public bool AlwaysUpdate { get; set; }

        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// This screen's own content, created by LoadContent and freed by UnloadContent.
        /// </summary>
        public ContentManager ContentManager { get; protected set; }

        /// <summary>
        /// The player the screen listens to; null means any player.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        public IEnumerable<ScreenComponent> Components
        {
            get { return components_; }
        }

        #endregion

        #region Load and Unload

        public virtual void LoadContent()
        {
            ContentManager = new ContentManager(ScreenManager.Game.Services, ScreenManager.ContentManager.RootDirectory);
        }

        public virtual void UnloadContent()
        {
            if (ContentManager != null)
                ContentManager.Unload();
        }

        #endregion

        #region Components

        /// <summary>
        /// Adds the component to this screen and loads it.
        /// </summary>
        public void AddComponent(ScreenComponent component)
        {
            component.Parent = this;
            components_.Add(component);
            component.LoadComponent();
        }

        /// <summary>
        /// Removes the component if this screen holds it.
        /// </summary>
        public void RemoveComponent(ScreenComponent component)
        {
            if (components_.Remove(component))
                component.OnRemove();
        }

        public void RemoveAllComponents()
        {
            // A component's OnRemove may remove others, so the loop runs over a copy.
            foreach (ScreenComponent component in components_.ToArray())
                RemoveComponent(component);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Called by the ScreenManager before Update, so gotFocus_ holds for the whole Update.
        /// </summary>
        internal void UpdateFocus(bool otherScreenHasFocus)
        {
            gotFocus_ = !otherScreenHasFocus && hadFocus_ && lostFocus_;

            if (otherScreenHasFocus)
            {
                lostFocus_ = true;
            }
            else
            {
                hadFocus_ = true;
                lostFocus_ = false;
            }
        }

        /// <summary>
        /// Runs the transition and updates the components while the screen is active (or
        /// AlwaysUpdate is set).
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            otherScreenHasFocus_ = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                if (UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenState = ScreenState.TransitionOff;
                else
                    ScreenState = ScreenState.Hidden;
            }
            else
            {
                if (UpdateTransition(gameTime, TransitionOnTime, -1))
                    ScreenState = ScreenState.TransitionOn;
                else
                    ScreenState = ScreenState.Active;
            }

            if (IsActive || AlwaysUpdate)
            {
                // Components may add or remove components while they update.
                foreach (ScreenComponent component in components_.ToArray())
                    component.Update(gameTime);
            }
        }

        /// <summary>
        /// Moves TransitionPosition towards the direction's end. Returns false once it is there.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            if (time == TimeSpan.Zero)
                transitionDelta = 1f;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            TransitionPosition += transitionDelta * direction;

            if ((direction < 0 && TransitionPosition <= 0f) || (direction > 0 && TransitionPosition >= 1f))
            {
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0f, 1f);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the screen with focus gets input.
        /// </summary>
        public virtual void HandleInput(InputState input)
        {
        }

        /// <summary>
        /// Draws the components; each begins and ends its own batch.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            foreach (ScreenComponent component in components_.ToArray())
                component.Draw();
        }

        #endregion

        #region Exit and Remove

        /// <summary>
        /// Starts the transition off; the screen is removed when it ends. A screen whose
        /// TransitionOffTime is zero is removed at once.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            else
                IsExiting = true;
        }

        /// <summary>
        /// Called by the ScreenManager when the screen has been removed.
        /// </summary>
        public virtual void OnRemove()
        {
            RemoveAllComponents();
        }

        #endregion
    }
}
