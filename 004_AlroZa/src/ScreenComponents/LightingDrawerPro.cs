/*
 * Renders a light map by clearing a render target to black and additively drawing a round stencil
 * sprite at each lit object, so overlapping lights add up and unlit areas stay dark. Load fetches
 * the stencil texture and the lighting effect and gives the effect its size parameters; it must
 * run before Draw, which relies on the stencil. Draw gathers creatures, active projectiles,
 * power-ups and other active game objects from Playfield and hands each to DrawLight.
 * NormalizePosition turns playfield coordinates into fractions of the playfield size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiroDor.Graphics;
using ScreenManagement;
using TorteNor;

namespace AlroZa.ScreenComponents {
	internal class LightingDrawerPro : ScreenComponent {

		#region Class Variables

		private int width_;
		private int height_;
		private Texture2D lightStencil_;
		private Effect lighting_;
		private Color ambientColor_;
		
		#endregion

		#region Construction

		public LightingDrawerPro (int width, int height, Color ambientColor) {
			width_ = width;
			height_ = height;
			ambientColor_ = ambientColor;
		}//constructor

		#endregion

		#region Loading

		protected override void Load () {
			// Loading here rather than in the constructor needs Parent, which is only reached
			// through the component once it is attached to a screen.
			lightStencil_ = Parent.ScreenManager.ContentManager.Load<Texture2D> ( "Graphics/Spritesheets/lightStencil" );
			lighting_ = Parent.ScreenManager.ContentManager.Load<Effect> ( "Shader/Lighting" );
			lighting_.Parameters ["screenWidth"].SetValue ( width_ );
			lighting_.Parameters ["screenHeight"].SetValue ( height_ );
			// The texture size is set to the screen size as well, so the effect treats the light
			// map as covering exactly the screen.
			lighting_.Parameters ["textureWidth"].SetValue ( width_ );
			lighting_.Parameters ["textureHeight"].SetValue ( height_ );
			
			
		}//Load
		#endregion

		#region Drawing

		/// <summary>
		/// Leaves lightMap bound as the device's render target when it returns.
		/// </summary>
		public void Draw ( RenderTarget2D lightMap ) {
			SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;
			GraphicsDevice device = Parent.ScreenManager.GraphicsDevice;

			device.SetRenderTarget ( lightMap );
			
			// Black is the zero for additive blending, so only pixels reached by some light end up
			// non-black.
			device.Clear ( Color.Black );
			device.BlendState = BlendState.Additive;


			DepthStencilState increaseStencilVal = new DepthStencilState ( );
			increaseStencilVal.StencilEnable = true;
			increaseStencilVal.StencilFunction = CompareFunction.Always;
			increaseStencilVal.StencilPass = StencilOperation.Replace;
			increaseStencilVal.ReferenceStencil = 1;
			increaseStencilVal.DepthBufferEnable = false;

			DepthStencilState decreaseStencilVal = new DepthStencilState ( );
			decreaseStencilVal.StencilEnable = true;
			decreaseStencilVal.StencilFunction = CompareFunction.LessEqual;
			decreaseStencilVal.StencilPass = StencilOperation.Keep;
			decreaseStencilVal.ReferenceStencil = 1;
			decreaseStencilVal.DepthBufferEnable = false; 

			// The light map is playfield-sized, so world positions need no transform.
			spriteBatch.Begin ( SpriteSortMode.Deferred, BlendState.Additive );
			foreach ( CreatureBase creature in Playfield.CreatureManager.Creatures ) {
				DrawLight ( spriteBatch, creature );
			}
			foreach ( Projectile projectile in Playfield.ProjectilePool.Objects ) {
				if ( projectile.Active ) {
					DrawLight ( spriteBatch, projectile );
				}
			}
			foreach ( GameObject powerUp in Playfield.PowerUpManager.ActiveGameObjects ) {
				DrawLight ( spriteBatch, powerUp );
			}
			foreach ( GameObject gameObject in Playfield.GameObjectManager.ActiveGameObjects ) {
				DrawLight ( spriteBatch, gameObject );
			}
			spriteBatch.End ( );

			// Sets the device blend state back to Opaque for later drawing.
			device.BlendState = BlendState.Opaque;
			increaseStencilVal.Dispose();
			decreaseStencilVal.Dispose();
		}//Draw

		/// <summary>
		/// Draws one light: the stencil centred on the object, scaled to twice its radius and
		/// tinted by its colour. Creatures and bombs never set an intensity, so it is not used. The
		/// light members are explicit, hence the cast.
		/// </summary>
		private void DrawLight ( SpriteBatch spriteBatch, GameObject gameObject ) {
			// The cast throws InvalidCastException for any object that does not implement
			// ILightSource.
			ILightSource light = (ILightSource)gameObject;
			if ( light.Radius <= 0 ) {
				return;
			}
			Vector2 origin = new Vector2 ( lightStencil_.Width / 2f, lightStencil_.Height / 2f );
			// Scales the stencil so its width equals the light's diameter. For example, a
			// 256-pixel stencil and a radius of 64 give 128 / 256 = 0.5, which draws it 128 pixels
			// wide.
			float scale = 2f * light.Radius / lightStencil_.Width;
			spriteBatch.Draw ( lightStencil_, gameObject.Position, null, new Color ( light.Color ),
				0f, origin, scale, SpriteEffects.None, 0f );
		}//DrawLight

		#endregion

		#region Utility

		/// <summary>
		/// Divides X and Y by the playfield size and zeroes Z. For example, (400, 300, 5) on an
		/// 800×600 playfield becomes (0.5, 0.5, 0).
		/// </summary>
		public Vector3 NormalizePosition ( Vector3 position ) {
			position.X = position.X / Playfield.Width;
			position.Y = position.Y / Playfield.Height;
			position.Z = 0;
			return position;
		}

		#endregion
	}//class LightingDrawerPro
}//namespace
