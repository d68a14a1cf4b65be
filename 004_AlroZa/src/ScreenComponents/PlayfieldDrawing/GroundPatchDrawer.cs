/*
 * Builds a random ground for the playfield once, then draws it as a single texture. The
 * constructor fills a grid of 80-pixel cells with "grass", grows random "earth" or "darkgrass"
 * patches by recursive spreading, and smooths one-cell gaps. Load renders each cell as a randomly
 * chosen, randomly rotated 240-pixel tile, adds DecoDrawer's decorations into a render target and
 * copies the result into playfieldTexture_. After that, Draw only blits this texture, so a later
 * CreateGround call changes nothing visible until Load runs again.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiroDor;
using MiroDor.Graphics;
using SpriteSheetRuntime;


namespace AlroZa.ScreenComponents.PlayfieldDrawing
{
  internal class GroundPatchDrawer: ScreenManagement.ScreenComponent
  {
    /// <summary>
    /// Tiles are 240 pixels but placed on an 80-pixel grid, so each one overlaps its neighbours by
    /// 80 pixels on every side. Layer depth decides which overlapping tile stays on top.
    /// </summary>
    const int TILE_SIZE = 240;
    const int FRAME_WIDTH = 80;
    const int CENTER_SIZE = 80;
   
    
    private SpriteSheet groundPatches_;
    private SpriteSheet decoSprites1_;
    private SpriteSheet decoSprites2_;
    private SpriteSheet decoSprites3_;
    /// <summary>
    /// Indexed [column][row], with one ground name per 80-pixel cell. For example, 1280×720 gives
    /// 16 columns of 9 rows, and leftover pixels are dropped by integer division.
    /// </summary>
    private List<List<string>> groundTiles_;
    private RenderTarget2D groundRenderTarget_;
    private Texture2D playfieldTexture_;
    private int width_;
    private int height_;
    private DecoDrawer decoDrawer_;

    public Scenario Scenario { get; set; }


    public GroundPatchDrawer( Scenario scenario, RenderTarget2D renderTarget, int width, int height )
    {
      Scenario = scenario;
      // This stored target is replaced by a newly created one in Load.
      groundRenderTarget_ = renderTarget; 
      width_ = width;
      height_ = height;
   
      // Runs in the constructor, after width_ and height_ are set, because the grid size is
      // derived from them.
      CreateGround( "grass" );
    }

    // load content
    protected override void Load()
    {
      groundPatches_ = Parent.ContentManager.Load<SpriteSheet>( "Graphics/Spritesheets/groundpatches/groundpatches" );
      
      decoSprites1_ = Parent.ContentManager.Load<SpriteSheet>( "Graphics/Spritesheets/deco/layer0" );
      decoSprites2_ = Parent.ContentManager.Load<SpriteSheet>( "Graphics/Spritesheets/deco/layer1" );
      decoSprites3_ = Parent.ContentManager.Load<SpriteSheet>( "Graphics/Spritesheets/deco/layer2" );

      // Sized to the playfield and matching the back buffer format.
      groundRenderTarget_ = new RenderTarget2D( Parent.ScreenManager.GraphicsDevice, 
                                                width_, height_, false, 
                                                Parent.ScreenManager.GraphicsDevice.PresentationParameters.BackBufferFormat, 
                                                DepthFormat.Depth24 );

      decoDrawer_ = new DecoDrawer( Scenario, decoSprites1_, decoSprites2_, decoSprites3_, width_, height_ );
      
      // Ground and decoration go into the render target. Setting null afterwards restores drawing
      // to the back buffer.
      Parent.ScreenManager.GraphicsDevice.SetRenderTarget( groundRenderTarget_ );
      DrawPlayfieldGround();
      decoDrawer_.DrawGroundDecoration( Parent.ScreenManager.SpriteBatch );
      Parent.ScreenManager.GraphicsDevice.SetRenderTarget( null );

      Parent.ScreenManager.GraphicsDevice.Clear( Color.Black );
      // The pixels are copied into a texture, so the render target can be disposed right after.
      playfieldTexture_ = Device.CopyRenderTargetToTexture( Parent.ScreenManager.GraphicsDevice,
                                                            groundRenderTarget_ );

      groundRenderTarget_.Dispose();
    }

    // create a ground by taking a base ground and putting patches of other ground on it
    public void CreateGround( string baseGround )
    {
      // initial ground fill
      groundTiles_ = new List<List<string>>();
      for ( int x = 0; x < width_ / FRAME_WIDTH; ++x )
      {
        groundTiles_.Add( new List<string>() );
        for ( int y = 0; y < height_ / FRAME_WIDTH; ++y )
          groundTiles_[x].Add( baseGround );
      }

      // make several ground patches
      int amount = BpRandom.GetRandomInteger( 5, 9 );
      for ( int i = 0; i < amount; ++i )  
      {
        // determine start position
        int startX = 0;
        int startY = 0;
        // Retries until the start cell still holds baseGround, so each patch starts outside the
        // ones already grown.
        do 
        {
          startX = BpRandom.GetRandomInteger( 0, (width_ / FRAME_WIDTH) - 1 );
          startY = BpRandom.GetRandomInteger( 0, (height_ / FRAME_WIDTH) - 1 );
        } while ( groundTiles_[startX][startY] != baseGround );

        // pick ground type to grow
        string patchGround;
        // About a quarter of the patches are earth and the rest are dark grass.
        if ( BpRandom.GetRandomDouble() < 0.25 )
          patchGround = "earth";
        else
          patchGround = "darkgrass";

        // start recursive patch growing
        GrowGround( startX, startY, 1f, 0.9f, patchGround );              
      }

      // fix small gaps
      FixGaps( baseGround );
    }
    
    // fix small gaps by replacing ground units of type baseGround with another ground unit
    private void FixGaps( string baseGround )
    {
      // Border cells are skipped so that the x±1 and y±1 lookups stay inside the grid.
      for ( int x = 1; x < width_ / FRAME_WIDTH - 1; ++x )
      {
        for ( int y = 1; y < height_ / FRAME_WIDTH - 1; ++y )
        {
          // count the amount of same neighbors
          int countH = 0;
          int countV = 0;
          string neighborH = "";
          string neighborV = "";
          string t = groundTiles_[x][y];
          // Only neighbours that differ from both this cell and the base ground are counted.
          if ( groundTiles_[x-1][y] != t && groundTiles_[x-1][y] != baseGround )
          {
            ++countH;
            neighborH = groundTiles_[x-1][y];
          }
          if ( groundTiles_[x+1][y] != t && groundTiles_[x+1][y] != baseGround )
          {
            ++countH;
            neighborH = groundTiles_[x+1][y];
          }
          if ( groundTiles_[x][y-1] != t && groundTiles_[x][y-1] != baseGround )
          {         
            ++countV;
            neighborV = groundTiles_[x][y-1];
          }
          if ( groundTiles_[x][y+1] != t && groundTiles_[x][y+1] != baseGround )
          {
            ++countV;
            neighborV = groundTiles_[x][y+1];
          }

          // A cell flanked on both sides by the same non-base type takes that type. Horizontal
          // pairs are checked first; for example, darkgrass|grass|darkgrass turns the middle cell
          // into darkgrass. Changes are made in place, so later cells see the updated neighbours.
          if ( countH > 1 && groundTiles_[x-1][y] == groundTiles_[x+1][y] )
            groundTiles_[x][y] = neighborH;
          else if ( countV > 1 && groundTiles_[x][y-1] == groundTiles_[x][y+1] )
            groundTiles_[x][y] = neighborV;
        }
      }
    }

    private void DrawPlayfieldGround()
    {
      // get source rect
      Rectangle sourceRect;

      // depth lookup table
      var groundDepths = new Dictionary<string, float>() { { "grass", 0.0f },
                                                           { "darkgrass", 0.1f },
                                                           { "earth", 0.2f } };

      // draw
      var spriteBatch = Parent.ScreenManager.SpriteBatch;
      spriteBatch.Begin( SpriteSortMode.BackToFront, BlendState.AlphaBlend );

      for ( int i = 0; i < width_ / FRAME_WIDTH; ++i )
        for ( int j = 0; j < height_ / FRAME_WIDTH; ++j )
        {
          // The sprite name is the ground name plus "0" and a digit, for example "darkgrass03".
          string id = groundTiles_[i][j] + GetRandomId();
          sourceRect = groundPatches_.SourceRectangle( id );

          // Position is the cell center (40 is half of 80) and the origin is the tile center. A
          // rotated tile therefore stays centered on its cell.
          Vector2 position = new Vector2( i * FRAME_WIDTH + 40, j * FRAME_WIDTH + 40 );
          Vector2 origin = new Vector2( TILE_SIZE / 2, TILE_SIZE / 2 );
          float rotation = GetRandomRotation();

          spriteBatch.Draw( groundPatches_.Texture, position, sourceRect, Color.White, 
                            rotation, origin, 1.0f, SpriteEffects.None, groundDepths[groundTiles_[i][j]] );
        }

      spriteBatch.End();
    }

    // get one of 4 rotations randomly
    private float GetRandomRotation()
    {
      // Each value from 1 to 4 maps to a quarter turn.
      switch ( BpRandom.GetRandomInteger( 1, 4 ) )
      {
        case 1: return MathHelper.ToRadians( 0 );
        case 2: return MathHelper.ToRadians( 90 );
        case 3: return MathHelper.ToRadians( 180 );
        case 4: return MathHelper.ToRadians( 270 );
        default: return MathHelper.ToRadians( 0 );
      }
    }

    // get a random id
    private string GetRandomId()
    {
      string str = "0";
      // Produces the suffix from "01" up to "06".
      str += BpRandom.GetRandomInteger( 1, 6 ).ToString();
      return str;
    }
   
    public override void Draw()
    {
      var spriteBatch = Parent.ScreenManager.SpriteBatch;
      spriteBatch.Begin();
      spriteBatch.Draw( playfieldTexture_, new Vector2( 0, 0 ), Color.White );
      spriteBatch.End();
    }

    // grow ground
    private void GrowGround( int x, int y, float growthChance, float chanceDiminisher, string plantedGround )
    {
      // Cells outside the grid end this branch of growth.
      if ( x < 0 || x >= width_ / FRAME_WIDTH || y < 0 || y >= height_ / FRAME_WIDTH )
        return;

      // Stops at cells that already hold this type, which keeps the recursion finite, and also
      // when the random roll exceeds the shrinking chance. Cells of a different patch type can be
      // overwritten.
      if ( groundTiles_[x][y] == plantedGround || BpRandom.GetRandomFloat() > growthChance )
        return;

      groundTiles_[x][y] = plantedGround;

      // Spreads depth-first to the four neighbours with the reduced chance.
      GrowGround( x+1, y, growthChance * chanceDiminisher, chanceDiminisher, plantedGround );
      GrowGround( x, y+1, growthChance * chanceDiminisher, chanceDiminisher, plantedGround );
      GrowGround( x-1, y, growthChance * chanceDiminisher, chanceDiminisher, plantedGround );
      GrowGround( x, y-1, growthChance * chanceDiminisher, chanceDiminisher, plantedGround );
    }
  }
}
