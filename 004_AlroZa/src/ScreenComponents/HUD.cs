/*
 * Draws one hero's heads-up display and animates its mana bar. Load fetches textures and fonts and
 * must run before Draw, because barHeight_ and every texture come from it. Each Update reads the
 * hero's mana to decide whether the special-cost threshold is reached, starts a flash animation on
 * a rising value and toggles a blinking X button. Draw opens a single sprite batch and draws the
 * portrait, class name, health and mana bars and the score, all placed relative to TopLeft.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TorteNor;
using MiroDor.Graphics;

using AlroZa.Creatures;

namespace AlroZa.ScreenComponents
{
  // basic HUD screen component
  internal class HUD: ScreenManagement.ScreenComponent
  {
    // images for the HUD
    private Texture2D portraits_;
    /// <summary>
    /// Holds three stacked rows of equal height: row 0 is the fill, row 1 the background up to the
    /// hero's current max life, and row 2 the background up to the class maximum.
    /// </summary>
    private Texture2D healthBar_;
    private Texture2D manaBar_;
    private Texture2D manaLine_;
    private Texture2D buttonX_;

    // offsets of different bars from the top left corner of the HUD
    private Vector2 healthBarOffset_ = new Vector2( 120, 69 );
    private Vector2 manaBarOffset_ = new Vector2( 95, 87 );

    // fonts used in the HUD
    private SpriteFont smallScoreFont_;
    private SpriteFont scoreFont_;
    private SpriteFont classFont_;

    // used for animating the mana bar
    Animation manabarAnimation_ = new Animation(); 
    /// <summary>
    /// Mana seen on the previous Update, compared against the current value to detect a rise.
    /// </summary>
    private float lastMana_ = 0;
    private bool manaMaxed_ = false;
    /// <summary>
    /// Set only for a frame in which mana rose and the threshold is met, and it triggers the flash.
    /// </summary>
    private bool manaMaxedNotification_ = false;

    // color used for HUD elements
    Color transparentWhite_ = new Color( 0.7f, 0.7f, 0.7f, 0.7f );

    // height of the life and mana bars
    private int barHeight_ = 0;

    // the hero that's being monitored by this HUD
    Hero monitoredHero_ = null;

    // top left corner where the HUD is anchored to
    public Vector2 TopLeft { get; set; }

    // does the XBox X button blink atm?
    private bool blinkXOn_ = false;

    // does this HUD use the small or the big score font?
    private bool useSmallScoreFont_ = false;

    // HUD, created for a specific hero
    public HUD( Hero monitoredHero, Vector2 topLeft, bool smallScore)
    {
      monitoredHero_ = monitoredHero;
      TopLeft = topLeft;
      // Chooses both the font and the position that DrawScore uses.
      useSmallScoreFont_ = smallScore;
    }

    // load content
    protected override void Load()
    {
      portraits_ = Parent.ContentManager.Load<Texture2D>( "Graphics/Screens/portraits" );
      healthBar_ = Parent.ContentManager.Load<Texture2D>( "Graphics/Screens/healthBar" );
      // One row of the health texture, so a 60-pixel-high image gives 20-pixel bars.
      barHeight_ = healthBar_.Height / 3;

      manaBar_ = Parent.ContentManager.Load<Texture2D>( "Graphics/Screens/manaBar" );
      
      var c = new Color( 0.0f, 0.55f, 0.55f, 0.1f );
      // The 3×3 texture is later stretched into a 3×21 marker on the mana bar.
      manaLine_ = TextureGenerator.CreateBorderedPanelTexture( Parent.ScreenManager.GraphicsDevice, 3, 3, c, c * 0.25f );

      buttonX_ = Parent.ContentManager.Load<Texture2D>( "Graphics/Buttons/xboxControllerButtonX" );

      smallScoreFont_ = Parent.ContentManager.Load<SpriteFont>( "Fonts/nightshade12" );
      scoreFont_ = Parent.ContentManager.Load<SpriteFont>( "Fonts/nightshade15" );
      // The class name uses the same font asset as the large score.
      classFont_ = Parent.ContentManager.Load<SpriteFont>( "Fonts/nightshade15" );

      // Resets to one static frame at offset 0, and the null argument is ignored.
      SetManaIdleAnimation( null );
    }

    // draw
    public override void Draw()
    {
      var spriteBatch = Parent.ScreenManager.SpriteBatch;
      // All HUD drawing shares this one batch, so the helper methods only issue Draw calls.
      // Immediate mode keeps call order, so later draws cover earlier ones.
      spriteBatch.Begin( SpriteSortMode.Immediate, 
                         BlendState.AlphaBlend, 
                         null, null, null, null, 
                         Resolution.GetTransformationMatrix() );

      DrawPlayerStats();

      spriteBatch.End();
    }

    // draw the player stats
    private void DrawPlayerStats()
    {
      var spriteBatch = Parent.ScreenManager.SpriteBatch;
   
      // draw portrait
      DrawPortrait();

      // draw score
      DrawScore();
    }

    // draw portrait
    private void DrawPortrait()
    {
      // The portrait sheet holds four portraits side by side and the class value picks the column.
      // For example, an 800-pixel-wide sheet gives class 2 a 200-pixel slice starting at x = 400.
      int playerClass = (int)monitoredHero_.Class;
      var spriteBatch = Parent.ScreenManager.SpriteBatch;

      Rectangle r = new Rectangle( playerClass * portraits_.Width / 4, 0, 
                                   portraits_.Width / 4, portraits_.Height );
      spriteBatch.Draw( portraits_, TopLeft, r, transparentWhite_ );

      // draw class name
      var classNamePlace = new Vector2( TopLeft.X + 172, TopLeft.Y + 52 );
      // Centered 172 pixels right of and 52 pixels below the HUD's corner.
      TextDrawing.DrawCenteredText( spriteBatch, classFont_, monitoredHero_.Class.ToString(),
                                    classNamePlace, Color.White * 0.7f, Color.Black * 0.7f, false );

      DrawHealthBar( spriteBatch );
      DrawManaBar( spriteBatch );
    }

    // draw health bar
    private void DrawHealthBar( SpriteBatch spriteBatch )
    {
      // Both backgrounds are drawn first so that the fill, drawn next, lies on top of them in
      // Immediate mode.
      DrawHealthBarMaxBackground( spriteBatch );
      DrawHealthBarBackground( spriteBatch );

      float lifeMax = monitoredHero_.Attributes.MaxLife;
      float life = monitoredHero_.Attributes.Life;
      // The fraction is taken against MaxOverallLife rather than the hero's own maximum, so bar
      // lengths are comparable across classes. For example, life 50 against 200 gives 0.25.
      float healthPerc = life / Constants.MaxOverallLife;
      healthPerc = MathHelper.Clamp( healthPerc,  0, 1.0f );

      // The last 3 pixels of the row hold the right end cap, so they are cut off here and drawn
      // separately only when life is full.
      Rectangle sourceRect = new Rectangle( 0, 0, (int)(healthBar_.Width * healthPerc) - 3, barHeight_ );
      spriteBatch.Draw( healthBar_, TopLeft + healthBarOffset_, sourceRect, transparentWhite_ );

      // At full life the end cap is placed at the right edge of the current-max background. For
      // example, with a 300-pixel texture and a fraction of 0.5, maxDisplayWidth is 144 and the
      // cap lands 147 pixels into the bar.
      if (life == lifeMax)
      {
        sourceRect = new Rectangle( healthBar_.Width - 3, 0, 3, barHeight_ );
        float maxLifePercent = monitoredHero_.Attributes.MaxLife / Constants.MaxOverallLife;
        var maxDisplayWidth = ((int)(healthBar_.Width * maxLifePercent) - 6);
        int x = (int)(TopLeft.X + healthBarOffset_.X + maxDisplayWidth + 3);
        var r = new Rectangle( x, (int)(TopLeft.Y + healthBarOffset_.Y), sourceRect.Width, sourceRect.Height );
        spriteBatch.Draw( healthBar_, r, sourceRect, transparentWhite_ );
      }
    }

    // draw health bar background up to the maximum life of the hero's class
    private void DrawHealthBarMaxBackground( SpriteBatch spriteBatch )
    {
      // The background is built from three pieces: a 3-pixel left cap, a 3-pixel right cap at the
      // class-max width, and a 1-pixel column stretched between them.
      Rectangle sourceRect = new Rectangle( 0, 2 * barHeight_, 3, barHeight_ );
      spriteBatch.Draw( healthBar_, TopLeft + healthBarOffset_, sourceRect, transparentWhite_ );

      sourceRect = new Rectangle( healthBar_.Width - 3, 2 * barHeight_, 3, barHeight_ );
      // The float cast keeps the division fractional. This row shows the ceiling for the hero's
      // class, while DrawHealthBarBackground shows the hero's current maximum.
      float maxLifePercent = Constants.MaxCharacterLife[monitoredHero_.Class] / (float)Constants.MaxOverallLife;
      var maxDisplayWidth = ((int)(healthBar_.Width * maxLifePercent) - 6);
      int x = (int)(TopLeft.X + healthBarOffset_.X + maxDisplayWidth + 3);
      var r = new Rectangle( x, (int)(TopLeft.Y + healthBarOffset_.Y), sourceRect.Width, sourceRect.Height );
      spriteBatch.Draw( healthBar_, r, sourceRect, transparentWhite_ );

      // Source column x = 5 is one pixel wide. It is stretched to maxDisplayWidth, starting just
      // after the 3-pixel left cap.
      sourceRect = new Rectangle( 5, 2 * barHeight_, 1, barHeight_ );
      int middleX = (int)(TopLeft.X + healthBarOffset_.X) + 3;
      r = new Rectangle( middleX, (int)(TopLeft.Y + healthBarOffset_.Y), maxDisplayWidth, sourceRect.Height );
      spriteBatch.Draw( healthBar_, r, sourceRect, transparentWhite_ );
    }

    // draw health bar background for healthbar
    private void DrawHealthBarBackground( SpriteBatch spriteBatch )
    {
      // Same three-piece layout as DrawHealthBarMaxBackground, but it uses row 1 and the hero's
      // MaxLife.
      Rectangle sourceRect = new Rectangle( 0, barHeight_, 3, barHeight_ );
      spriteBatch.Draw( healthBar_, TopLeft + healthBarOffset_, sourceRect, transparentWhite_);

      sourceRect = new Rectangle( healthBar_.Width - 3, barHeight_, 3, barHeight_ );
      float maxLifePercent = monitoredHero_.Attributes.MaxLife / Constants.MaxOverallLife;
      var maxDisplayWidth = ((int)(healthBar_.Width * maxLifePercent) - 6);
      int x = (int)(TopLeft.X + healthBarOffset_.X + maxDisplayWidth + 3);
      var r = new Rectangle( x, (int)(TopLeft.Y + healthBarOffset_.Y), sourceRect.Width, sourceRect.Height );
      spriteBatch.Draw( healthBar_, r, sourceRect, transparentWhite_ );

      sourceRect = new Rectangle( 5, barHeight_, 1, barHeight_ );
      int middleX = (int)(TopLeft.X + healthBarOffset_.X) + 3;
      r = new Rectangle( middleX, (int)(TopLeft.Y + healthBarOffset_.Y), maxDisplayWidth, sourceRect.Height );
      spriteBatch.Draw( healthBar_, r, sourceRect, transparentWhite_ );
    }

    // draw mana bar
    private void DrawManaBar( SpriteBatch spriteBatch )
    {
      float manaMax = monitoredHero_.Attributes.MaxMana;
      float mana = monitoredHero_.Attributes.Mana;
      // Unlike health, mana is shown relative to the hero's own maximum and is clamped to 0..1.
      float manaPerc = mana / manaMax; 
      manaPerc = MathHelper.Clamp( manaPerc,  0, 1.0f );

      // Frames are 30-pixel rows stacked vertically. The width keeps a fixed 25 pixels and scales
      // the middle, so a 250-pixel bar at half mana shows 25 + 100 = 125 pixels.
      Rectangle sourceRect = new Rectangle( 0, 
                                            30 * manabarAnimation_.CurrentFrame, 
                                            (int)((manaBar_.Width - 50) * manaPerc) + 25, 
                                            30 );
      spriteBatch.Draw( manaBar_, TopLeft + manaBarOffset_, sourceRect, transparentWhite_ );
      // A fixed 3×21 marker drawn at 70% of the bar's width, 5 pixels below its top.
      spriteBatch.Draw( manaLine_, 
                        new Rectangle( (int)(TopLeft.X + manaBarOffset_.X) + (int)(manaBar_.Width * 0.7f), 
                                       (int)(TopLeft.Y + manaBarOffset_.Y + 5),
                                       3,
                                       21 ), 
                        Color.White );

      // draw button X
      if ( blinkXOn_ )
      {
        // Placed horizontally at the middle of the mana bar and 1/14 of its height down. Drawn at
        // a third of its size around its own center.
        Vector2 position = new Vector2( TopLeft.X + manaBarOffset_.X + manaBar_.Width / 2, 
                                        TopLeft.Y + manaBarOffset_.Y + manaBar_.Height / 14 );
        Vector2 center = new Vector2( buttonX_.Width / 2, buttonX_.Height / 2 );
        Color maskColor = new Color( 0.7f, 0.7f, 0.7f, 0.7f );
        float scale = 0.33f;
        spriteBatch.Draw( buttonX_, position, null, maskColor, 0, center, scale, SpriteEffects.None, 0 );
      }
    }

    // draw score
    private void DrawScore()
    {
      var score = monitoredHero_.ScoreCounter.TotalScore;
      string scoreText = "Score: " + score.ToString();

      Vector2 scorePosition;
      if ( useSmallScoreFont_ )
      {
        // The small font sits 117 pixels to the right near the top, and the large font sits below
        // the portrait.
        scorePosition = TopLeft + new Vector2( 117.0f, 5.0f );
        DrawOutlinedText( smallScoreFont_, scoreText, scorePosition, Color.White, Color.Black );
      }
      else
      {
        scorePosition = TopLeft + new Vector2( 5.0f, 125.0f );
        DrawOutlinedText( scoreFont_, scoreText, scorePosition, Color.White, Color.Black );
      }
    }

    // set animation for mana flashing up when max
    private void SetManaFlashAnimation()
    {
      // Six frames of 100 each, starting from offset 1, whereas the idle setup uses offset 0 and a
      // single frame.
      manabarAnimation_.Duration = 6 * 100;
      manabarAnimation_.FrameCount = 6;
      manabarAnimation_.FrameDuration = 100;
      manabarAnimation_.FrameOffset = 1;
      manabarAnimation_.TimePassed = 0;
    }

    // set animation for mana to idle
    private void SetManaIdleAnimation( Animation a )
    {
      // The Animation parameter lets this method serve as the animation's CallbackFunction. The
      // argument is not used.
      manabarAnimation_.Duration = 0;
      manabarAnimation_.FrameCount = 1;
      manabarAnimation_.FrameDuration = 0;
      manabarAnimation_.FrameOffset = 0;
      manabarAnimation_.TimePassed = 0;
    }

    // update
    public override void Update( GameTime gameTime )
    {
      base.Update( gameTime );

      // The animation is advanced before the mana check, so a flash started this frame first
      // advances on the next Update.
      manabarAnimation_.Update( gameTime );
      // The threshold is MaxMana scaled by PercentageManaCostSpecial, so it is a share of the
      // hero's maximum rather than a fixed amount.
      manaMaxed_ = monitoredHero_.Attributes.Mana >= monitoredHero_.Attributes.MaxMana * Constants.PercentageManaCostSpecial;
      // This is true only when mana rose and is at or above the threshold. A steady full bar does
      // not retrigger, but every further rise above the threshold restarts the flash from
      // TimePassed 0.
      manaMaxedNotification_ = lastMana_ < monitoredHero_.Attributes.Mana && manaMaxed_;
      lastMana_ = monitoredHero_.Attributes.Mana;

      if ( manaMaxedNotification_ )
      {
        SetManaFlashAnimation();
        // The callback restores the idle single-frame setup.
        manabarAnimation_.CallbackFunction = SetManaIdleAnimation;
        manaMaxedNotification_ = false;
      }

      UpdateXBlinking( gameTime );
    }

    // update blinking of X button
    private void UpdateXBlinking( GameTime gameTime )
    {
      if ( manaMaxed_ )
      {
        // Seconds times 5, truncated; even values show the button, so it toggles every 0.2 s. For
        // example, 1.3 s gives 6 (shown) and 1.45 s gives 7 (hidden).
        double time = gameTime.TotalGameTime.TotalSeconds * 5;
        int timeInt = (int)time;
        blinkXOn_ = timeInt % 2 == 0;
      }
      else
        blinkXOn_ = false;
    }
  }
}
