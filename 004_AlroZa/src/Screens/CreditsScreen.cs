/*
 * A two-page credits screen showing a centred panel, page arrows, a contact line and a Back button
 * over a background. LoadContent must run before Draw, because Draw reads the loaded textures and
 * fonts, and the panel's size sets most positions. HandleInput changes currentPage_, and Draw
 * reads it on the next frame to pick the page body and the arrows. Keyboard, gamepad and mouse all
 * turn pages; cancel or a click on the back area closes the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using MiroDor.Graphics;

namespace AlroZa.Screens
{
	class CreditsScreen : GameScreen
	{
		Texture2D background_;
		Texture2D panel_;
		Texture2D buttonB_;
		Texture2D arrow_;
		SpriteFont smallFont_;
		SpriteFont backFont_;
		SpriteFont font_;
		
		Rectangle backToMenuRectangle_;
					
		/// <summary>
		/// One-based page index, kept between 1 and maxPage_ by ChooseNextPage and
		/// ChoosePreviousPage; DrawPage draws no body for any other value.
		/// </summary>
		int currentPage_ = 1;
		int maxPage_ = 2;
		
		/// <summary>
		/// Anchor for the page text and arrows only; the panel is centred separately, so moving
		/// this does not move the panel.
		/// </summary>
		Vector2 panelTopLeft_ = new Vector2(325, 80);
		Color panelColor_ = new Color(.2f,.2f,.2f,.75f);
		Color valueColor_ = Color.DarkGray;
	
		public CreditsScreen()
		{
			TransitionOnTime = TimeSpan.FromSeconds(0.3);
			TransitionOffTime = TimeSpan.FromSeconds(0.3);
		}
		
		public override void LoadContent()
		{
			base.LoadContent();
			
			background_ = ContentManager.Load<Texture2D>("Graphics/Screens/localLobbyBackground");	
			smallFont_ = ContentManager.Load<SpriteFont>("Fonts/nightshade15");
			backFont_ = ContentManager.Load<SpriteFont>("Fonts/nightshade18");
			font_ = ContentManager.Load<SpriteFont>("Fonts/nightshade22");
			// Generated at 800 by 550 rather than loaded, so its size sets the panel, arrow and
			// contact positions.
			panel_ = TextureGenerator.CreateBorderedPanelTexture(ScreenManager.GraphicsDevice, 800, 550, Constants.PanelColor, Color.Khaki, Color.Khaki, Constants.PanelFrameSize);
			
			buttonB_ = ContentManager.Load<Texture2D>("Graphics/Buttons/xboxControllerButtonB");
			arrow_ = ContentManager.Load<Texture2D>("Graphics/Screens/arrow");
			
			// Click area for Back, measured from the background's bottom-right corner; this 50 by
			// 50 square starts 10 pixels left of and above the icon drawn by DrawBackButton, so
			// the two must be moved together.
			backToMenuRectangle_ = new Rectangle(background_.Width-140, background_.Height-65, 50, 50);
		}
		
		public override void UnloadContent()
		{
			base.UnloadContent();
			// The panel texture was built in code, not through ContentManager, so it is released
			// here by hand.
			panel_.Dispose();
		}

		public override void Draw(GameTime gameTime)
		{		
			base.Draw(gameTime);

			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			
			// All positions below are in the space this matrix transforms; HandleMouseInput
			// unprojects the mouse into the same space.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Resolution.GetTransformationMatrix());

			spriteBatch.Draw(background_, Vector2.Zero, Color.White);
			
			// Centres the panel on (640, 360): at 800 by 550 its top-left corner is (240, 85).
			spriteBatch.Draw(panel_, new Rectangle(640-panel_.Width/2, 360-panel_.Height/2, panel_.Width, panel_.Height), Color.White);
		
			TextDrawing.DrawOutlinedText(spriteBatch, smallFont_, "Undead Legions Version 1.1", new Vector2(35, 675), Color.White, Color.Black);
								
			DrawPage(spriteBatch, currentPage_);
			DrawArrows(spriteBatch);
			DrawContact(spriteBatch);		
			DrawBackButton(spriteBatch);
			
			spriteBatch.End();
			
			if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(TransitionPosition);  
            }
		}
		
		private void DrawPage(SpriteBatch spriteBatch, int pageNumber)
		{
			switch (pageNumber)
			{
				case 1 :
					DrawPageOne(spriteBatch);
					break;
				case 2:
					DrawPageTwo(spriteBatch);
					break;			
			}
		}
		
		private void DrawPageOne(SpriteBatch spriteBatch)
		{
			int lineHeight = 35;
			int leftColumnX = 300;
			int rightColumnX = 700;
			int y = (int)panelTopLeft_.Y+70;
				
			TextDrawing.DrawCenteredText(spriteBatch, font_, "CREDITS", 640, y+15, Color.White, Color.Black);
			
			y += 75;
			spriteBatch.DrawString(font_, "Game Design and Coding", new Vector2(leftColumnX, y), Color.Khaki);
			spriteBatch.DrawString(font_, "Graphics", new Vector2(rightColumnX, y), Color.Khaki);
			y += lineHeight;
			spriteBatch.DrawString(font_, "Alex Morgan", new Vector2(leftColumnX, y), valueColor_);
			spriteBatch.DrawString(font_, "Robin Hale", new Vector2(rightColumnX, y), valueColor_);
			
			// Each header group adds 20 extra pixels; with the default anchor, the rows fall at y
			// 225, 260, 315, 350, 380, 435, 470 and 505.
			y += lineHeight + 20;
			spriteBatch.DrawString(font_, "Music", new Vector2(leftColumnX, y), Color.Khaki);
			spriteBatch.DrawString(font_, "SFX", new Vector2(rightColumnX, y), Color.Khaki);
			y += lineHeight;
			spriteBatch.DrawString(font_, "Jordan Reese", new Vector2(leftColumnX, y), valueColor_);
			spriteBatch.DrawString(font_, "Alex Morgan", new Vector2(rightColumnX, y), valueColor_);
			y += 30;
			spriteBatch.DrawString(smallFont_, "(http://www.composer.example/)", new Vector2(leftColumnX, y), valueColor_);
					
			y += lineHeight + 20;
			spriteBatch.DrawString(font_, "Playtesting", new Vector2(leftColumnX, y), Color.Khaki);
			y += lineHeight;
			spriteBatch.DrawString(font_, "Casey Lund", new Vector2(leftColumnX, y), valueColor_);
			spriteBatch.DrawString(font_, "Taylor Brooks", new Vector2(rightColumnX, y), valueColor_);
			y += lineHeight;
			spriteBatch.DrawString(font_, "Jamie Ford", new Vector2(leftColumnX, y), valueColor_);
			spriteBatch.DrawString(font_, "Morgan Ellis", new Vector2(rightColumnX, y), valueColor_);
		}
		
		private void DrawPageTwo(SpriteBatch spriteBatch)
		{
			int leftColumnX = 300;
			int lineHeight = 28;
			// The header is at 225 and the first entry at 280, then entries step by 28, so the
			// tenth lands at 532, above the contact line at 595.
			int y = (int)panelTopLeft_.Y+70;
				
			TextDrawing.DrawCenteredText(spriteBatch, font_, "SPECIAL THANKS TO", 640, y+15, Color.White, Color.Black);
			
			y += 75;
			spriteBatch.DrawString(font_, "freesound.org and their community members", new Vector2(leftColumnX, y), Color.Khaki);			
			y += 55;
			spriteBatch.DrawString(smallFont_, "Sam Porter - Sound Studio (www.soundstudio.example)", new Vector2(leftColumnX, y), valueColor_);
			y += lineHeight;
			spriteBatch.DrawString(smallFont_, "Effects Vendor - Sounddesign Libraries & Sound FX Packs", new Vector2(leftColumnX, y), valueColor_);
			y += lineHeight;
			spriteBatch.DrawString(smallFont_, "Drew Carter (splatter sound)", new Vector2(leftColumnX, y), valueColor_);			
			y += lineHeight;
			spriteBatch.DrawString(smallFont_, "sfx_user_one (splatter sound)", new Vector2(leftColumnX, y), valueColor_);			
			y += lineHeight;
			spriteBatch.DrawString(smallFont_, "tone_maker (mage tower building up)", new Vector2(leftColumnX, y), valueColor_);			
			y += lineHeight;
			spriteBatch.DrawString(smallFont_, "Lee Turner (crushing sound)", new Vector2(leftColumnX, y), valueColor_);			
			y += lineHeight;
			spriteBatch.DrawString(smallFont_, "noisyuser (part of crushing sound)", new Vector2(leftColumnX, y), valueColor_);			
			y += lineHeight;
			spriteBatch.DrawString(smallFont_, "boomuser (explosion sound)", new Vector2(leftColumnX, y), valueColor_);			
			y += lineHeight;
			spriteBatch.DrawString(smallFont_, "Audio Works (boom reverb for Ogre appearance)", new Vector2(leftColumnX, y), valueColor_);			
			y += lineHeight;
			spriteBatch.DrawString(smallFont_, "Sound Hunter (inferno sound)", new Vector2(leftColumnX, y), valueColor_);							
					
		}
		
		private void DrawContact(SpriteBatch spriteBatch)
		{
			
			// Sits 40 pixels above the panel's bottom edge and 20 in from its left, which is (260,
			// 595) for an 800 by 550 panel.
			int y = 360+panel_.Height/2 - 40;
			int x = 640-panel_.Width/2+20;
		
			spriteBatch.DrawString(smallFont_, "Visit gamestudio.example - facebook.com/gamestudio - twitter.com/gamestudio", new Vector2(x, y), Color.Cyan);	

		}
		
		private void DrawBackButton(SpriteBatch spriteBatch)
		{
			// Placed from the background's bottom-right corner; the icon is drawn at 40 percent
			// scale with its label 40 pixels to the right.
			int x = background_.Width-130;
			int y = background_.Height-55;
		
			spriteBatch.Draw(buttonB_, new Vector2(x, y), null, Color.White, 0, Vector2.Zero, 0.4f, SpriteEffects.None, 1);
			spriteBatch.DrawString(backFont_, "Back", new Vector2(x+40, y+2), Color.White);			
		}
		
		private void DrawArrows(SpriteBatch spriteBatch)
		{
			// Both arrows share one row 83 below the anchor and sit 100 pixels in from each side
			// of the panel: x 340 and 940 for an 800-wide panel.
			int y = (int)panelTopLeft_.Y+83;
			Vector2 leftArrow = new Vector2(640-panel_.Width/2+100, y);
			Vector2 rightArrow = new Vector2(640+panel_.Width/2 - 100, y);
			// The origin is the centre of the 100 by 100 source, so the left arrow turns by Pi in
			// place to face left.
			Vector2 origin = new Vector2(50,50);
			Rectangle source = new Rectangle(0,0,100, 100);
			
			if (currentPage_ > 1) 
				spriteBatch.Draw(arrow_, leftArrow, source, Color.White, MathHelper.Pi, origin, 0.5f, SpriteEffects.None, 0);
			if (currentPage_ < maxPage_) 
				spriteBatch.Draw(arrow_, rightArrow, source, Color.White, 0, origin, 0.5f, SpriteEffects.None, 0);
		}
		
		public override void HandleInput(InputState input)
		{
			PlayerIndex player;
			
			if (input.IsMenuCancel(null, out player))
			{
				ExitScreen();
			}
			else if (input.IsMenuLeft(ControllingPlayer) || input.IsNewButtonPress(Buttons.LeftShoulder, ControllingPlayer))
			{
				ChoosePreviousPage();
			}
			else if (input.IsMenuRight(ControllingPlayer) || input.IsNewButtonPress(Buttons.RightShoulder, ControllingPlayer) ||input.IsNewKeyPress(Keys.Tab, ControllingPlayer))
			{
				// loop is true only on page 1, where stepping forward cannot overflow with two
				// pages, so these keys stop at the last page instead of wrapping.
				ChooseNextPage(currentPage_ == 1);
			}
			
			HandleMouseInput(input);
		}
		
		private void HandleMouseInput(InputState input)
		{
			// Unprojected into Draw's coordinate space so it can be tested against
			// backToMenuRectangle_.
			Vector2 lastMousePosition = Resolution.Unproject(new Vector2(Mouse.GetState().X, Mouse.GetState().Y));
			Point mouseLocation = new Point((int)lastMousePosition.X, (int)lastMousePosition.Y);
			
			// A click outside the back area advances with wrapping, so a click on page 2 returns
			// to page 1.
			if (input.IsNewLeftMouseButtonPress() || input.IsNewRightMouseButtonPress())
			{					
				if (backToMenuRectangle_.Contains(mouseLocation))
					ExitScreen();
				else
					ChooseNextPage(true);
			}
		}
		
		/// <summary>
		/// Past maxPage_, loop wraps to 1 and otherwise the page stays at maxPage_; from page 2,
		/// true gives 1 and false gives 2.
		/// </summary>
		private void ChooseNextPage(bool loop)
		{
			currentPage_++;
			
			if (currentPage_ > maxPage_)
			{
				if (loop)
					currentPage_ = 1;
				else	
					currentPage_ = maxPage_;
			}
		}
		
		private void ChoosePreviousPage()
		{
			currentPage_--;
			
			if (currentPage_ < 1)
			{				
				currentPage_ = 1;
			}
		}
	}
}
