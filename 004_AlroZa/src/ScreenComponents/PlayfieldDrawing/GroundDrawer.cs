/*
 * Builds a random ground map for a scenario and bakes it into one texture. The constructor fills a
 * tile grid with base ground, grows a few random patches of a second ground type, gives patch
 * tiles that border base ground an overgrow sprite, and scatters decorations. Load loads the
 * spritesheets and draws all layers once into a render target copied to a texture, which Draw
 * blits every frame. The constructor order matters, because CreateOvergrow reads the ground ids
 * that CreateGround set. Sprite ids are offset per scenario: 5 ground ids, 15 overgrow ids and 30
 * deco ids per location.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ScreenManagement;

using MiroDor.Graphics;
using MiroDor;

using AlroZa.Misc;
#endregion

namespace AlroZa.ScreenComponents.PlayfieldDrawing
{
	class GroundDrawer : ScreenComponent
	{
		#region HelperStruct: Tile
		/// <summary>
		/// A class rather than a struct, so CreateOvergrow can set OvergrowId through a local
		/// variable and change the tile in the grid.
		/// </summary>
		private class Tile
		{
			public int GroundId;
			public int OvergrowId;
		}
		#endregion

		#region HelperStruct: DecoLocation
		private struct DecoLocation
		{
			public int DecoIndex;
			/// <summary>
			/// Position is in tile units; DrawPlayfieldGround multiplies it by the tile size.
			/// </summary>
			public Point Position;
		}
		#endregion

		#region public Attributes
		public Scenario Location { get; set; }
		#endregion

		#region private Constants
		private int decoVariantsPerLocation_ = 30; //don't ask me why, but this value is used instead of related spritesheet-data -.-
		/// <summary>
		/// Chance, per tile of the deco grid, that a decoration is placed there.
		/// </summary>
		private float decoChance_ = 0.25f;
		#endregion

		#region private Attributes
		private Texture2D decoTexture_;
		private Texture2D groundTexture_;
		private Texture2D overgrowTexture_;
		private RenderTarget2D groundRenderTarget_;
		private Texture2D playfieldTexture_;

		//Two values in regards to random ground
		private List<List<Tile>> groundTiles_;
		private List<DecoLocation> decoLocations_ = new List<DecoLocation>();
		#endregion

		#region Constructor
		public GroundDrawer(Scenario location)
		{
			this.Location = location;

			this.CreateGround();
			this.CreateOvergrow();
			this.CreateGroundDeco();
		}
		#endregion

		#region Initialization
		protected override void Load()
		{
			this.decoTexture_ = this.Parent.ContentManager.Load<Texture2D>("Graphics/Spritesheets/ground-deco");
			this.groundTexture_ = this.Parent.ContentManager.Load<Texture2D>("Graphics/Spritesheets/ground");
			this.overgrowTexture_ = this.Parent.ContentManager.Load<Texture2D>("Graphics/Spritesheets/overgrow");

			this.groundRenderTarget_ = new RenderTarget2D(this.Parent.ScreenManager.GraphicsDevice,
				Playfield.Width, Playfield.Height,
				false, this.Parent.ScreenManager.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
			// The ground is baked once here; Draw only copies the resulting texture.
			this.DrawPlayfieldGround();
		}
		#endregion

		#region Draw
		public override void Draw()
		{
			SpriteBatch spriteBatch = this.Parent.ScreenManager.SpriteBatch;

			spriteBatch.Begin();
			spriteBatch.Draw(this.playfieldTexture_, new Vector2(0.0f, 0.0f), Color.White);
			spriteBatch.End();
		}
		#endregion

		#region Helper
		//Draws all the elements of the ground(grounds, overgrows, decos) to one texture for further use
		private void DrawPlayfieldGround()
		{
			// Tile size in pixels. It must match the size used when the tile grid is built.
			int tileSize = Constants.GroundTileSize;
			Rectangle srcRect, destRect;

			this.Parent.ScreenManager.GraphicsDevice.SetRenderTarget(this.groundRenderTarget_);

			SpriteBatch spriteBatch = this.Parent.ScreenManager.SpriteBatch;
			spriteBatch.Begin();

			// Grounds and overgrows
			for (int x = 0; x < Playfield.Width / tileSize; x++)
			{
				for (int y = 0; y < Playfield.Height / tileSize; y++)
				{
					// The tile at grid (x, y) covers pixels starting at (x * tileSize, y *
					// tileSize).
					srcRect = GetRectangleInSpritesheet(this.groundTexture_, tileSize, tileSize, this.groundTiles_[x][y].GroundId, 1);
					destRect = new Rectangle(x * tileSize, y * tileSize, tileSize, tileSize);
					spriteBatch.Draw(this.groundTexture_, destRect, srcRect, Color.White);

					// Overgrow abfragen
					if (this.groundTiles_[x][y].OvergrowId != 0)
					{
						srcRect = GetRectangleInSpritesheet(this.overgrowTexture_, tileSize, tileSize, this.groundTiles_[x][y].OvergrowId, 1);
						spriteBatch.Draw(this.overgrowTexture_, destRect, srcRect, Color.White);
					}
				}
			}

			//Decos
			foreach (DecoLocation decoLocation in this.decoLocations_)
			{
				srcRect = GetRectangleInSpritesheet(this.decoTexture_, tileSize, tileSize, decoLocation.DecoIndex, 1);
				destRect = new Rectangle(decoLocation.Position.X * tileSize, decoLocation.Position.Y * tileSize, tileSize, tileSize);
				spriteBatch.Draw(this.decoTexture_, destRect, srcRect, Color.White);
			}

			spriteBatch.End();
			// Restores the back buffer, then copies the render target into a texture and disposes
			// it. Baking again would need a new render target.
			base.Parent.ScreenManager.GraphicsDevice.SetRenderTarget(null);
			base.Parent.ScreenManager.GraphicsDevice.Clear(Color.Black);

			this.playfieldTexture_ = Device.CopyRenderTargetToTexture(this.Parent.ScreenManager.GraphicsDevice, this.groundRenderTarget_);
			this.groundRenderTarget_.Dispose();
		}

		//Generates the ground base for a subsequent creation of a detailed map
		public void CreateGround()
		{
			//Reset list of ground tiles and fill the whole playfield with grass tiles
			this.groundTiles_ = new List<List<Tile>>();
			for (int i = 0; i < Playfield.Width / Constants.GroundTileSize; i++)
			{
				this.groundTiles_.Add(new List<Tile>());

				for (int j = 0; j < Playfield.Height / Constants.GroundTileSize; j++)
				{
					// Glob erzeugen
					Tile tile = new Tile();
					// Base ground ids are 5 * location + 1, so GroundId % 5 == 1 marks base
					// ground; for example location 2 gives 11.
					tile.GroundId = 5 * (int)this.Location + 1;
					tile.OvergrowId = 0;
					this.groundTiles_[i].Add(tile);
				}
			}

			// Now add different groundtypes
			int patchCount = BpRandom.GetRandomInteger(4, 7);
			// Each patch seeds on a tile that still holds base ground and grows the id 5 *
			// location + 2.
			for (int i = 0; i < patchCount; i++)
			{
				int x, y;

				//Find empty tile
				do
				{
					x = BpRandom.GetRandomInteger(0, Playfield.Width / Constants.GroundTileSize - 1);
					y = BpRandom.GetRandomInteger(0, Playfield.Height / Constants.GroundTileSize - 1);
				} while (this.groundTiles_[x][y].GroundId % 5 != 1);

				//Determine groundtype
				int defaultGround = 2;
				this.GrowGround(x, y, 1.0f, 0.9f, 5 * (int)this.Location + defaultGround);
			}
		}

		//Autogenerates the surface of the previously generated base ground
		private void GrowGround(int x, int y, float growthChance, float chanceDiminisher, int groundId)
		{
			// Länge bestimmen, wenn außerhalb -> fertig
			if (x < 0 || x >= Playfield.Width / Constants.GroundTileSize || y < 0 || y >= Playfield.Height / Constants.GroundTileSize)
				return;

			// Schon belegt
			if (this.groundTiles_[x][y].GroundId == groundId)
				return;

			// Keine Lust zum Wachsen, diese Kachel darf dann nicht belegt werden
			if (BpRandom.GetRandomFloat() > growthChance)
				return;

			// Belegen
			this.groundTiles_[x][y].GroundId = groundId;

			this.GrowGround(x + 1, y, growthChance * chanceDiminisher, chanceDiminisher, groundId);
			this.GrowGround(x, y + 1, growthChance * chanceDiminisher, chanceDiminisher, groundId);
			this.GrowGround(x - 1, y, growthChance * chanceDiminisher, chanceDiminisher, groundId);
			this.GrowGround(x, y - 1, growthChance * chanceDiminisher, chanceDiminisher, groundId);
		}

		//Distributes decorations on the generated ground
		public void CreateGroundDeco()
		{
			//Iterate on the ground base
			for (int x = 0; x < 25; x++)
			{
				for (int y = 0; y < 18; y++)
				{
					bool findDeco = BpRandom.GetRandomDouble() < this.decoChance_;

					if (findDeco)
					{
						DecoLocation decoLocation = new DecoLocation();
						decoLocation.Position = new Point(x, y);

						int variationOffset = (int)this.Location * this.decoVariantsPerLocation_;
						decoLocation.DecoIndex = BpRandom.GetRandomInteger(variationOffset + 1,
							variationOffset + this.decoVariantsPerLocation_);

						this.decoLocations_.Add(decoLocation);
					}
				}
			}
		}

		//Adds some diversity - Overgrows
		private void CreateOvergrow()
		{
			// compute number of the first overgrow-sprite
			int overgrowOffset = (int)this.Location * 15;

			//Iterate on existent tiles
			for (int i = 0; i < this.groundTiles_.Count; i++)
			{
				for (int j = 0; j < this.groundTiles_[i].Count; j++)
				{
					int sum = 0;
					Tile tile = this.groundTiles_[i][j];

					// Ober kein Gras?
					if (tile.GroundId % 5 != 1)
					{
						//determine neighboorhood situation
						int number = 0;

						for (int k = i - 1; k <= i + 1; k++)
						{
							for (int m = j - 1; m <= j + 1; m++)
							{
								//Assure that neighboor is in playfield and is a grass-ground-tile
								if ((k >= 0) && (k < Playfield.TileWidth) && (m >= 0) && (m < Playfield.TileHeight) &&
									(this.groundTiles_[k][m].GroundId % 5 == 1))
								{
									//Determine tile and adjust grid to a 3x3-neighbourhood-grid.
									number = k - (i - 1) + 3 * (m - (j - 1));

									if (number != 4)
									{
										if (number > 4)
											number--;

										sum += (int)Math.Pow(2, number);
									}
								}
							}
						}

						int overgrow = GetSpriteIdFromNeighborhoodSum(sum);
						int spriteId = overgrow + overgrowOffset;

						// Leaves an existing overgrow and any mask with no mapped sprite
						// untouched.
						if (tile.OvergrowId == 0 && sum > 0 && overgrow > 0)
						{
							tile.OvergrowId = spriteId;
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps a neighbourhood mask to an overgrow sprite number from 1 to 15. Explicit cases are
		/// checked first, then the five fallback lists in order, and 0 means no overgrow. For
		/// example, a mask of 8 gives 4 and a mask of 2 gives 1.
		/// </summary>
		private static int GetSpriteIdFromNeighborhoodSum(int sum)
		{
			switch (sum)
			{
				case 40:
				case 41:
				case 8:
				case 9:
					return 4;
				case 2:
				case 3:
				case 6:
				case 7:
					return 1;
				case 64:
				case 96:
				case 192:
				case 224:
					return 3;
				case 16:
				case 20:
				case 144:
				case 148:
					return 2;
				case 12:
				case 13:
				case 44:
				case 45:
					return 4;
				case 130:
				case 131:
				case 134:
				case 135:
					return 1;
				case 65:
				case 97:
				case 193:
				case 225:
					return 3;
				case 48:
				case 52:
				case 176:
				case 180:
					return 2;
				case 136:
				case 137:
				case 168:
				case 169:
					return 4;
				case 34:
				case 35:
				case 38:
				case 39:
					return 1;
				case 68:
				case 100:
				case 196:
				case 228:
					return 3;
				case 17:
				case 21:
				case 145:
				case 149:
					return 2;
				case 140:
				case 141:
				case 172:
				case 173:
					return 4;
				case 162:
				case 163:
				case 166:
				case 167:
					return 1;
				case 69:
				case 101:
				case 197:
				case 229:
					return 3;
				case 49:
				case 53:
				case 177:
				case 181:
					return 2;
				case 25:
				case 24:
				case 28:
				case 29:
				case 57:
				case 61:
				case 56:
				case 60:
				case 184:
				case 185:
				case 152:
				case 153:
				case 156:
				case 157:
				case 188:
				case 189:
					return 10;
				case 66:
				case 99:
				case 70:
				case 103:
				case 198:
				case 231:
				case 195:
				case 227:
				case 71:
				case 67:
				case 230:
				case 226:
				case 194:
				case 199:
				case 102:
				case 98:
					return 9;
				case 80:
				case 81:
				case 84:
				case 85:
				case 116:
				case 117:
				case 112:
				case 113:
				case 244:
				case 245:
				case 212:
				case 213:
				case 209:
				case 241:
				case 208:
				case 240:
				case 372:
				case 373:
					return 7;
				case 76:
				case 77:
				case 108:
				case 109:
				case 237:
				case 205:
				case 201:
				case 233:
				case 236:
				case 232:
				case 265:
				case 204:
				case 105:
				case 200:
				case 72:
				case 104:
				case 73:
					return 8;
				case 51:
				case 55:
				case 147:
				case 178:
				case 182:
				case 179:
				case 150:
				case 183:
				case 151:
				case 146:
				case 18:
				case 19:
				case 54:
				case 50:
				case 22:
				case 23:
					return 6;
				case 43:
				case 42:
				case 47:
				case 46:
				case 14:
				case 15:
				case 11:
				case 10:
				case 142:
				case 170:
				case 138:
				case 174:
				case 139:
				case 143:
				case 171:
				case 175:
					return 5;
				default:
					List<int> spriteIds13 = new List<int>() { 88, 89, 92, 93, 120, 121, 124, 125, 153, 216, 217, 220, 221, 248, 249, 252, 253 };
					List<int> spriteIds14 = new List<int>() { 74, 75, 78, 79, 106, 107, 110, 111, 202, 203, 206, 207, 224, 234, 235, 238, 239 };
					List<int> spriteIds11 = new List<int>() { 26, 27, 30, 31, 58, 59, 60, 62, 63, 154, 155, 156, 158, 159, 186, 187, 190, 191, 192, 196 };
					List<int> spriteIds12 = new List<int>() { 82, 83, 86, 87, 114, 115, 118, 119, 210, 211, 214, 215, 242, 243, 246, 247 };
					List<int> spriteIds15 = new List<int>() { 90, 91, 94, 95, 122, 123, 126, 127, 218, 219, 222, 223, 250, 251, 254, 255 };

					if (spriteIds13.Contains(sum))
						return 13;
					if (spriteIds14.Contains(sum))
						return 14;
					if (spriteIds11.Contains(sum))
						return 11;
					if (spriteIds12.Contains(sum))
						return 12;
					if (spriteIds15.Contains(sum))
						return 15;

					return 0;
			}
		}
		#endregion
	}
}
