#region File Description
//-----------------------------------------------------------------------------
// Block.cs
//
// This is one of the primary types in the game engine.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Factories;
using GP.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Microsoft.Xna.Framework.Input;
using System.ComponentModel;
using Sprite = GP.Sprite;
using Vector2 = Microsoft.Xna.Framework.Vector2;
#endregion

namespace GP
{
	/// <summary>
	/// Block is a physics-backed Actor built from a style (rectangle, pyramid or circle), a
	/// material and a personality (letter, gerbil, iron gerbil, enemy, plank, flipper and others).
	/// The constructor creates the Farseer body and geometry. Load picks the texture, sprite-sheet
	/// frame, scale and score from the block's size. Update periodically re-evaluates the
	/// expression state and the water splash. Draw renders the sprite once per stored origin, with
	/// optional background, eyes and letter brackets.
	/// </summary>
	public class Block : Actor
	{
		#region properties

		public BlockStyle BlockStyle
		{
			get { return _blockStyle; }
		}

		public BlockPersonality BlockPersonality
		{
			get { return _blockPersonality; }
		}

		#endregion

		/// <summary>
		/// Spark trail state: OnHitByBombStrongly arms these, and Update emits a spark every 0.2 s
		/// until the 1 s total runs out, so roughly five bursts per hit.
		/// </summary>
		protected float _particleTrailEmitTimer;
		protected float _particleTrailEmitTotalDuration;
		protected bool _particleTrailActive;
		/// <summary>
		/// Counts down in Update; each time it drops below zero, the expression and the water
		/// splash are re-evaluated, so those checks run at the Dashboard interval rather than every
		/// frame.
		/// </summary>
		protected float _expressionSetTimer = Dashboard.DelayBetweenExpressionSets;
		protected float _blockWidth;                    // the width of the blocks (in game coordinates)
		protected float _blockHeight;                   // the height of the block (in gamecoordinates)
		/// <summary>
		/// Size of one sprite tile. It equals the whole block unless the image config is a
		/// multi-tile "NxM" string, in which case SetBlockWidthHeightSingle divides the block size
		/// by N and M.
		/// </summary>
		private float _blockWidthSingle;
		private float _blockHeightSingle;
		private bool _blockUsesBackground;
		/// <summary>
		/// Sprite-sheet name of the background frame drawn under the main sprite when
		/// _blockUsesBackground is set.
		/// </summary>
		private string _blockBackgroundImageName;
		/// <summary>
		/// Tint restored to _color when a gerbil leaves the below-threshold area, undoing the gold
		/// tint set there.
		/// </summary>
		private Color _blockBackgroundOriginalColor;

		protected BlockStyle _blockStyle;
		protected BlockPersonality _blockPersonality; // normal block, gerbil, etc.
		
		protected Color _color;
		protected Color _borderColor;
		
		/// <summary>
		/// One entry per copy of the sprite that Draw renders. Draw iterates this list, so its
		/// contents decide how many times and at which origins the image is drawn.
		/// </summary>
		private List<Vector2> _blockOriginList = new List<Vector2>();

		/// <summary>
		/// Base points for the block. Load raises it for multi-tile gerbil shapes and iron gerbils,
		/// and ApplyComboEffects multiplies it by the combo counter.
		/// </summary>
		protected int _score = 10;

		protected char _letter;
		protected Vector2 _letterScale;
		protected LetterWidth _letterWidthCategory;
		protected Vector2 _letterOrigin;
		protected Vector2 _bracketScale;
		protected Vector2 _bracketOriginLeft;
		protected Vector2 _bracketOriginRight;

		protected LineBrush _lineBrush;

		private Eyes _eyes;
		/// <summary>
		/// Set once the block has scored or has been ruled out of scoring, so the below-threshold
		/// branch awards the combo at most once per block.
		/// </summary>
		protected bool _hasScored;
		/// <summary>
		/// Set after the first splash, or when the block was below the water too early in its life;
		/// CheckForWaterSplashes then does nothing more.
		/// </summary>
		protected bool _hasSplashed;

		/// <summary>
		/// Bottom colour passed to the generated letter texture. The main constructor sets it to
		/// the block colour, and the overload below then replaces it.
		/// </summary>
		protected Color _letterColBottom;

		public bool FlipperHandednessIsLeft;
		public Vector2 FlipperForce = Vector2.Zero;

		#region Constructor

		/// <summary>
		/// Convenience overload that always passes isWithoutMarker = true. It then overwrites
		/// _letterColBottom after the main constructor has already set it to color.
		/// </summary>
		public Block(string tagName, float x, float y, float blockWidth, float blockHeight,
			BlockStyle blockStyle, 
			Material blockMaterial, float massOverride, float frictionOverride, float restitutionOverride,
			Color color, Color borderColor, 
			bool isFailureBlock, bool isIgnoredByThreshold, bool isSilent, 
			BlockPersonality blockPersonality, char? letter,
			PhysicsSimulator physicsSimulator, GameScreen gameScreen, ScreenManager screenManager, 
			CollisionCategory collisionCategory, Color letterColBottom)
			: this(tagName, x, y, blockWidth, blockHeight,
				blockStyle,
				blockMaterial, massOverride, frictionOverride, restitutionOverride,
				color, borderColor,
				isFailureBlock, isIgnoredByThreshold, isSilent,
				blockPersonality, letter,
				physicsSimulator, gameScreen, screenManager,
				collisionCategory, true)
		{
			_letterColBottom = letterColBottom;
		}


		/// <summary>
		/// Builds the body and geometry from material, style and the narrow-phase collider, then
		/// hooks collision events. Textures and the score bonuses wait until Load.
		/// </summary>
		public Block(string tagName, float x, float y, float blockWidth, float blockHeight, 
			BlockStyle blockStyle,
			Material blockMaterial, float massOverride, float frictionOverride, float restitutionOverride, 
			Color color, Color borderColor,
			bool isFailureBlock, bool isIgnoredByThreshold, bool isSilent, 
			BlockPersonality blockPersonality, char? letter,
			PhysicsSimulator physicsSimulator, GameScreen gameScreen, ScreenManager screenManager, 
			CollisionCategory collisionCategory, bool isWithoutMarker)
			: base(tagName, x, y, physicsSimulator, gameScreen, screenManager)
		{
			_supportsDrawing = true;

			_isFailureBlock = isFailureBlock;

			// Material presets. Every material has friction 1.0; they differ in mass and
			// restitution. Any unlisted material throws.
			float defaultMass;
			float defaultFriction;
			float defaultRestitution;
			switch (blockMaterial)
			{
				case Material.Rubber:
					defaultMass = 0.2f;
					defaultFriction = 1.0f;
					defaultRestitution = 0.4f;
					break;

				case Material.Wood:
					defaultMass = 0.8f;
					defaultFriction = 1.0f;
					defaultRestitution = 0.1f;
					break;

				case Material.Brick:
					defaultMass = 0.9f;
					defaultFriction = 1.0f;
					defaultRestitution = 0.0f;
					break;

				case Material.Stone:
					defaultMass = 1.0f;
					defaultFriction = 1.0f;
					defaultRestitution = 0.0f;
					break;

				case Material.Steel:
					defaultMass = 1.1f;
					defaultFriction = 1.0f;
					defaultRestitution = 0.0f;
					break;

				case Material.Lead:
					defaultMass = 2.8f;
					defaultFriction = 1.0f;
					defaultRestitution = 0.0f;
					break;
				default:
					throw new Exception("Material not known");
			}

			// Overrides apply only when positive, so 0 or a negative value keeps the preset. For
			// example, Wood with massOverride 0 keeps mass 0.8. This also means an override cannot
			// set restitution or friction to exactly 0.
			if (massOverride > 0.0f)
			{
				// use override, which was used defined
				defaultMass = massOverride;
			}
			if (frictionOverride > 0.0f)
			{
				// use override, which was used defined
				defaultFriction = frictionOverride;
			}
			if (restitutionOverride > 0.0f)
			{
				// use override, which was used defined
				defaultRestitution = restitutionOverride;
			}

			_blockWidth = blockWidth;
			_blockHeight = blockHeight;
			_blockStyle = blockStyle;

			_color = color;
			_letterColBottom = color;

			_borderColor = borderColor;

			_isSilent = isSilent;

			_isWithoutMarker = isWithoutMarker;

			switch (blockStyle)
			{
				case BlockStyle.Rectangle:
					_body = BodyFactory.Instance.CreateRectangleBody(_physicsSimulator, blockWidth, blockHeight, defaultMass);
					break;

				case BlockStyle.Pyramid:
					_body = BodyFactory.Instance.CreatePolygonBody(_physicsSimulator, Vertices.CreateSimplePyramid(blockWidth, blockHeight), defaultMass);
					break;

				case BlockStyle.Circle:
					// A circle's radius is half of blockWidth; blockHeight is not used for the
					// circle body.
					_body = BodyFactory.Instance.CreateCircleBody(_physicsSimulator, blockWidth / 2.0f, defaultMass);
					break;

				default:
					throw new Exception("BlockStyle not known");
			}

			// _position comes from the Actor base constructor, so the body starts where the actor
			// was placed.
			_body.Position = _position; // to set initial position

			_body.MinimumVelocity = 5.0f; // "because this allows a body to go to sleep and save processing time."
			_body.Tag = _tagName;

			_body.IsFailure = _isFailureBlock;
			_body.IsIgnoredByThreshold = isIgnoredByThreshold;

			// With the DistanceGrid collider every style gets a rectangle geometry, so circles and
			// pyramids collide as their width by height box.
			if (PhysicsSimulator.NarrowPhaseCollider == NarrowPhaseCollider.DistanceGrid)
			{
				_geom = GeomFactory.Instance.CreateRectangleGeom(_physicsSimulator, _body, blockWidth, blockHeight); // fast aligned bounding box collisions
			}
			else if (PhysicsSimulator.NarrowPhaseCollider == NarrowPhaseCollider.SAT)
			{
				// With SAT each style gets matching geometry. A style outside these three leaves
				// _geom unassigned here.
				switch (blockStyle)
				{
					case BlockStyle.Rectangle:
						_geom = GeomFactory.Instance.CreatePolygonGeom(_physicsSimulator, _body, Vertices.CreateSimpleRectangle(blockWidth, blockHeight), 0.0f);
						break;

					case BlockStyle.Pyramid:
						Vertices simplePyramid = Vertices.CreateSimplePyramid(blockWidth, blockHeight);
						Vector2 centroid = simplePyramid.GetCentroid();
						_geom = GeomFactory.Instance.CreatePolygonGeom(_physicsSimulator, _body, Vertices.CreateSimplePyramid(blockWidth, blockHeight), centroid, 0.0f, 0.0f);
						break;

					case BlockStyle.Circle:
						// The circle is approximated by a 16-sided polygon of radius blockWidth /
						// 2.
						_geom = GeomFactory.Instance.CreateCircleGeom(_physicsSimulator, _body, blockWidth / 2.0f, 16, Vector2.Zero, 0.0f, 0.0f); // 16 may be a bit optimistic, but a circle is used A LOT, and pretty frequently on screen at a time
						break;
				}
			}
			else
			{
				throw new Exception("Narrow phase collider not known");
			}

			_geom.FrictionCoefficient = defaultFriction;
			_geom.RestitutionCoefficient = defaultRestitution;
			_geom.Tag = _tagName;

			_blockPersonality = blockPersonality;

			if (_blockPersonality == BlockPersonality.Letter)
			{
				// Letter blocks require a non-null letter: Nullable.Value throws
				// InvalidOperationException when letter is null.
				_letter = letter.Value;
			}

			if (_blockPersonality == BlockPersonality.Gerbil)
			{
				// Only Gerbil personalities get eyes. The eye helpers later check _eyes for null,
				// so other personalities skip eye handling.
				_eyes = new Eyes(this, _screenManager, _gameScreen);
			}

			_geom.CollisionCategories = collisionCategory; // e.g. to make it collide with different things, e.g. the ground, or just bombs, or just other gerbils. My shorthand for something.
			// The same category value is used for both masks, so this geometry takes part in
			// collisions by that single category.
			_geom.CollidesWith = collisionCategory; // to make it collide with different things, e.g. the ground, or just bombs, or just other gerbils. My shorthand for something.

			_geom.OnCollision += OnCollision;
			_geom.OnSeparation += OnSeparation;
		}

		#endregion

		/// <summary>
		/// Sets up drawing after the texture is supplied. The personality and style pick either a
		/// generated letter texture or a frame from the global sprite sheet. Load also builds the
		/// origin list, creates the marker for gerbils, adds the iron gerbil bonus and loads the
		/// eyes with the final texture and scale.
		/// </summary>
		public override void Load(Texture2D texture, Vector2? useThisNonCenterOrigin)
		{
			// Set before base.Load so the base class treats this actor as sprite-sheet based.
			_usesSpriteSheet = true;
			
			base.Load(texture, useThisNonCenterOrigin);

			Color lineColor = Color.Blue;
			lineColor.A = 128;
			// A 4-pixel line brush in half-transparent blue (alpha 128), loaded onto the game's
			// graphics device.
			_lineBrush = new LineBrush(4, lineColor);
			_lineBrush.Load(Game1.GraphicsDevice);

			// Note that this is my Quick Actor Animator controller, hence two different controllers for now,
			// because don't want complications now.
			if ((_blockPersonality == BlockPersonality.Gerbil) || (_blockPersonality == BlockPersonality.Enemy))
			{
				// Gerbils and enemies get an animation controller. Draw uses its active frame in
				// place of the static rectangle and hides the eyes while it plays.
				_animationController = new AnimationController(_screenManager.AnimationRepository, this);
			}
			else
			{
				_animationController = null;
			}

			if(_blockStyle == BlockStyle.Rectangle)
			{
				if (_blockPersonality == BlockPersonality.Letter)
				{
					// Letter blocks draw a generated bordered texture the size of the block,
					// centred on its middle at scale 1.
					_texture = DrawingHelper.CreateRectangleTexture(Game1.GraphicsDevice, (int)_blockWidth, (int)_blockHeight, 2, 0,0, _color, _borderColor, _letterColBottom);
					_origin = new Vector2(_blockWidth / 2.0f, _blockHeight / 2.0f);
					_scale = Vector2.One;

					Vector2 letterSize = _screenManager.SpriteFonts.MenuSpriteFontLargeWhite.MeasureString(_letter.ToString());
					// Stretches the measured glyph to fill the block. For example, a 64x64 block
					// with a glyph measuring 32x48 gives scale (2, 1.333) and glyph origin (16,
					// 24).
					float letterScaleX = _blockWidth / letterSize.X;
					float letterScaleY = _blockHeight / letterSize.Y;
					_letterScale = new Vector2(letterScaleX, letterScaleY);
					_letterOrigin = new Vector2(letterSize.X / 2.0f, letterSize.Y / 2.0f);

					// Measured glyph width picks the bracket art: 28 or less is Narrow, above 60
					// is Wide, otherwise Normal. A 32-pixel-wide glyph is Normal.
					if (letterSize.X <= 28)
					{
						_letterWidthCategory = LetterWidth.Narrow;
					}
					else if (letterSize.X > 60)
					{
						_letterWidthCategory = LetterWidth.Wide;
					}
					else
					{
						_letterWidthCategory = LetterWidth.Normal;
					}

					float bracketTextureHeight;
					if(_letterWidthCategory == LetterWidth.Narrow)
					{
						bracketTextureHeight = _screenManager.LetterBracketLeftNarrow.Height;
					}
					else if (_letterWidthCategory == LetterWidth.Wide)
					{
						bracketTextureHeight = _screenManager.LetterBracketLeftWide.Height;
					}
					else
					{
						bracketTextureHeight = _screenManager.LetterBracketLeft.Height;
					}

					// Scales the bracket so its height matches the block (_scale.Y is 1 here). The
					// left origin is the block's half-size converted into bracket-texture pixels,
					// which puts the bracket's top-left at the block's top-left. Example: block 64
					// high, bracket texture 128 high gives scale 0.5 and left origin (64, 64).
					float newBracketScale = _scale.Y * _blockHeight / bracketTextureHeight;
					_bracketScale = new Vector2(newBracketScale, newBracketScale);
					_bracketOriginLeft = (1.0f / newBracketScale) * _origin;
					
					float bracketTextureWidth;
					if (_letterWidthCategory == LetterWidth.Narrow)
					{
						bracketTextureWidth = _screenManager.LetterBracketRightNarrow.Width;
					}
					else if (_letterWidthCategory == LetterWidth.Wide)
					{
						bracketTextureWidth = _screenManager.LetterBracketRightWide.Width;
					}
					else
					{
						bracketTextureWidth = _screenManager.LetterBracketRight.Width;
					}

					// Mirrors the left origin horizontally inside the right bracket texture, so
					// the right bracket's right edge lands on the block's right edge.
					_bracketOriginRight = new Vector2(-1*_bracketOriginLeft.X + bracketTextureWidth, _bracketOriginLeft.Y);
				}
				else if(_blockPersonality == BlockPersonality.Gerbil)
				{
					_expressionState = ExpressionState.Idle;

					_imageColorString = "Teal"; 
					_imageExpressionString = _expressionState.ToTextureString(); 
					// For gerbils and enemies the config string ("1x3", "Circle", and so on) is
					// computed before SetBlockWidthHeightSingle, which parses it, and that in turn
					// runs before SetTextureRectangleScale, which needs the per-tile size.
					_imageConfigString = GetImageConfigStringAndScoreGerbil(BlockStyle.Rectangle, _blockWidth, _blockHeight, ref _score);
					SetBlockWidthHeightSingle();
					// Draws a background frame under the sprite; the normal gerbil background is
					// tinted with _color.
					SetTextureRectangleScale(true, "Gerbil_Background_Norm");
				}
				else if(_blockPersonality == BlockPersonality.IronGerbil)
				{
					_expressionState = ExpressionState.Idle;

					_imageColorString = "Iron";
					_imageExpressionString = _expressionState.ToTextureString();
					_imageConfigString = GetImageConfigStringAndScoreGerbil(BlockStyle.Rectangle, _blockWidth, _blockHeight, ref _score);
					SetBlockWidthHeightSingle();
					// Iron gerbils use no background, so their colour never switches to gold.
					SetTextureRectangleScale(false, null);
				}
				else if (_blockPersonality == BlockPersonality.Plank || _blockPersonality == BlockPersonality.Flipper)
				{
					_imageColorString = string.Empty;
					_imageExpressionString = string.Empty;
					_imageConfigString = GetImageConfigStringPlank(BlockStyle.Rectangle, _blockWidth, _blockHeight);
					SetBlockWidthHeightSingle();
					SetTextureRectangleScale(false, null);
				}
				else if (_blockPersonality == BlockPersonality.Enemy)
				{
					_expressionState = ExpressionState.Idle;

					_imageColorString = "Red";
					_imageExpressionString = _expressionState.ToTextureString();
					_imageConfigString = GetImageConfigStringAndScoreGerbil(BlockStyle.Rectangle, _blockWidth, _blockHeight, ref _score);
					SetBlockWidthHeightSingle();
					SetTextureRectangleScale(true, "Gerbil_Background_Norm");
				}
			}
			else if (_blockStyle == BlockStyle.Pyramid)
			{
				if (_blockPersonality == BlockPersonality.Gerbil)
				{
					_expressionState = ExpressionState.Idle;
					
					_imageColorString = "Teal";
					_imageExpressionString = _expressionState.ToTextureString();
					_imageConfigString = GetImageConfigStringAndScoreGerbil(BlockStyle.Pyramid, _blockWidth, _blockHeight, ref _score);
					SetBlockWidthHeightSingle();
					SetTextureRectangleScale(true, "Gerbil_Background_Pyramid");
				}
				else if (_blockPersonality == BlockPersonality.Enemy)
				{
					_expressionState = ExpressionState.Idle;

					_imageColorString = "Red";
					_imageExpressionString = _expressionState.ToTextureString();
					_imageConfigString = GetImageConfigStringAndScoreGerbil(BlockStyle.Pyramid, _blockWidth, _blockHeight, ref _score);
					SetBlockWidthHeightSingle();
					SetTextureRectangleScale(true, "Gerbil_Background_Pyramid");
				}
			}
			else if (_blockStyle == BlockStyle.Circle)
			{
				if (_blockPersonality == BlockPersonality.Gerbil)
				{
					_expressionState = ExpressionState.Idle;

					_imageColorString = "Teal";
					_imageExpressionString = _expressionState.ToTextureString();
					_imageConfigString = GetImageConfigStringAndScoreGerbil(BlockStyle.Circle, _blockWidth, _blockHeight, ref _score);
					SetBlockWidthHeightSingle();
					SetTextureRectangleScale(true, "Gerbil_Background_Circle");
				}
				else if (_blockPersonality == BlockPersonality.IronGerbil)
				{
					_expressionState = ExpressionState.Idle;

					_imageColorString = "Iron";
					_imageExpressionString = _expressionState.ToTextureString();
					_imageConfigString = GetImageConfigStringAndScoreGerbil(BlockStyle.Circle, _blockWidth, _blockHeight, ref _score);
					SetBlockWidthHeightSingle();
					SetTextureRectangleScale(false, null);
				}
				else if (_blockPersonality == BlockPersonality.Plank || _blockPersonality == BlockPersonality.Flipper)
				{
					_imageColorString = string.Empty;
					_imageExpressionString = string.Empty;
					_imageConfigString = GetImageConfigStringPlank(BlockStyle.Circle, _blockWidth, _blockHeight);
					SetBlockWidthHeightSingle();
					SetTextureRectangleScale(false, null);
				}
			}
			else
			{
				throw new Exception("BlockStyle not known");
			}

			if (_blockStyle == BlockStyle.Rectangle)
			{
				// Multi-tile personalities delegate origin placement to Actor.AddToOriginList.
				// Other rectangles, and every pyramid or circle, draw once at the single centre
				// origin.
				if (_blockPersonality == BlockPersonality.Gerbil || _blockPersonality == BlockPersonality.IronGerbil || _blockPersonality == BlockPersonality.Enemy)
				{
					Actor.AddToOriginList(_blockOriginList, _imageConfigString, _rectangle.Value, Vector2.Zero); // adds it to _originList if it is the right size.
				}
				else
				{
					_blockOriginList.Add(_origin);
				}
			}
			else
			{
				_blockOriginList.Add(_origin);
			}

			if (!_isWithoutMarker)
			{
				if ((_blockPersonality == BlockPersonality.Gerbil) || (_blockPersonality == BlockPersonality.IronGerbil))
				{
					// The marker sprite starts fully faded but marked visible. Update then drives
					// its position, rotation and visibility from the MarkerController each frame.
					_markerSprite = new Sprite("marker", ExpressionState.None, _position.X, _position.Y, 0.87f, _gameScreen, _screenManager);
					_markerSprite.Load(_screenManager.markerTexture, null, AppearanceType.SimpleFade, 0.6f);
					_markerSprite.SetFade(0.0f);
					_markerSprite.IsVisible = true;

					_markerController = new MarkerController(Dashboard.RectTrigger, Dashboard.RectDisplay);
				}
			}

			if (_blockPersonality == BlockPersonality.IronGerbil)
			{
				// Iron gerbils earn 10 more than a plain gerbil of the same shape; for example, an
				// iron "1x3" scores 10 + 20 + 10 = 40.
				_score += 10;
			}

			if (_eyes != null)
			{
				// Loaded last so the eyes see the texture, scale and config string chosen above.
				_eyes.Load(_texture, _scale, _imageConfigString);
			}
		}

		/// <summary>
		/// Reads the tile counts from a config string shaped like "NxM", using the single digits on
		/// either side of the 'x'. "3x1" on a 60x20 block gives a 20x20 tile. Any other string,
		/// such as "Circle" or "BarLong", has no 'x' as its second character, so the tile is the
		/// whole block.
		/// </summary>
		private void SetBlockWidthHeightSingle()
		{
			if (_imageConfigString.Substring(1, 1) == "x")
			{
				float x = Convert.ToInt32(_imageConfigString.Substring(0, 1));
				float y = Convert.ToInt32(_imageConfigString.Substring(2, 1));

				_blockWidthSingle = _blockWidth / x;
				_blockHeightSingle = _blockHeight / y;
			}
			else
			{
				_blockWidthSingle = _blockWidth;
				_blockHeightSingle = _blockHeight;
			}
		}

		/// <summary>
		/// Points the actor at the shared sprite sheet and scales one frame to one tile. For
		/// example, a 20x20 tile with a 40x40 frame gives scale (0.5, 0.5); the origin is the
		/// frame's centre. The frame comes from _imageNameMain, inherited from Actor.
		/// </summary>
		private void SetTextureRectangleScale(bool hasBackground, string backgroundTextureName)
		{
			_texture = _screenManager.GlobalSpriteSheet.Texture;
			
			// sets _rectangle
			_rectangle = _screenManager.GlobalSpriteSheet.SourceRectangle(_imageNameMain);
			float scaleX = _blockWidthSingle / _rectangle.Value.Width;
			float scaleY = _blockHeightSingle / _rectangle.Value.Height;
			_scale = new Vector2(scaleX, scaleY);
			_origin = new Vector2(_rectangle.Value.Width / 2.0f, _rectangle.Value.Height / 2.0f);

			if (hasBackground)
			{
				_blockUsesBackground = true;
				_blockBackgroundImageName = backgroundTextureName;
				_blockBackgroundOriginalColor = _color;
			}
			else
			{
				_blockUsesBackground = false;
				_blockBackgroundImageName = null;
				_blockBackgroundOriginalColor = Color.LightBlue; // whatever, dupe
			}
		}

		/// <summary>
		/// Chooses a plank sprite from the integer-truncated aspect ratio. Tall planks
		/// (height/width above 1) use the "V" names. Example: 10 wide by 200 high gives ratio 20,
		/// so "BarLongV"; 100x20 gives ratio 5, so "BarWide". A square falls to the horizontal
		/// branch.
		/// </summary>
		private string GetImageConfigStringPlank(BlockStyle blockStyle, float width, float height)
		{
			int aspectRatio = 0;

			switch (blockStyle)
			{
				case BlockStyle.Rectangle:
					aspectRatio = (int)(height / width);
					if (aspectRatio > 1)
					{
						if (aspectRatio >= 16)
						{
							return "BarLongV";
						}
						else if (aspectRatio >= 8)
						{
							return "BarShortV";
						}
						else
						{
							return "BarWideV";
						}
					}
					else
					{
						aspectRatio = (int)(width / height);
						if (aspectRatio >= 16)
						{
							return "BarLong";
						}
						else if (aspectRatio >= 8)
						{
							return "BarShort";
						}
						else
						{
							return "BarWide";
						}
					}

				case BlockStyle.Circle:
					return "BarSphere";

				default:
					return "BarWide";
			}
		}

		/// <summary>
		/// Returns the gerbil sprite config and adds a size bonus to score. A side of 1 or less
		/// returns "1x1" with no bonus. Rectangles truncate the aspect ratio and clamp it to at
		/// most 3: 20 wide by 60 high gives "1x3"; 50x20 gives int(2.5) = 2, so "2x1"; a ratio of 5
		/// becomes 3.
		/// </summary>
		private string GetImageConfigStringAndScoreGerbil(BlockStyle blockStyle, float width, float height, ref int score)
		{
			if(width <= 1 || height <= 1)
			{
				return "1x1";
			}

			int aspectRatio = 0;
			string bitmapConfigString;
			
			switch (blockStyle)
			{
				case BlockStyle.Rectangle:
					aspectRatio = (int)(height / width);
					if (aspectRatio > 1)
					{
						if (aspectRatio > 3)
						{
							aspectRatio = 3;
						}
						if (aspectRatio <= 0)
						{
							aspectRatio = 1;
						}
						bitmapConfigString = "1x" + aspectRatio.ToString();
					}
					else
					{
						aspectRatio = (int)(width / height);
						if (aspectRatio > 3)
						{
							aspectRatio = 3;
						}
						if (aspectRatio <= 0)
						{
							aspectRatio = 1;
						}
						bitmapConfigString = aspectRatio.ToString() + "x1";
					}

					break;

				case BlockStyle.Circle:
					bitmapConfigString = "Circle";
					break;

				case BlockStyle.Pyramid:
					bitmapConfigString = "Pyramid";
					break;

				case BlockStyle.Path:
					bitmapConfigString = "Path";
					break;

				default:
					bitmapConfigString = "1x1";
					break;
			}

			// Only multi-tile rectangles earn the bonus. Each extra tile adds 10, so a "1x3" block
			// adds 20. Circle and pyramid leave aspectRatio at 0.
			if (aspectRatio > 1)
			{
				score = score + ((aspectRatio - 1)*10);
			}

			return bitmapConfigString;
		}

		#region overridden methods

		/// <summary>
		/// Block bounces at high speed when a bomb blast is nearby
		/// </summary>
		public override void OnHitByBombStrongly()
		{
			// Arms the spark trail that Update runs down. A second strong hit restarts both
			// timers.
			_particleTrailEmitTimer = 0.2f;
			_particleTrailEmitTotalDuration = 1.0f;
			_particleTrailActive = true;
		}

		public override void Update(float elapsedTime)
		{
			// Base update runs first, so the position and life duration used below are current.
			base.Update(elapsedTime);

			_expressionSetTimer -= elapsedTime;
			if (_expressionSetTimer < 0)
			{
				_expressionSetTimer = Dashboard.DelayBetweenExpressionSets;
				// ActorImageIsDirty is read here as the argument before SetExpressionState clears
				// it, so a dirty image forces one full refresh.
				SetExpressionState(ActorImageIsDirty);
				CheckForWaterSplashes();
			}

			if (_eyes != null)
			{
				_eyes.Update(elapsedTime);
			}

			if (_particleTrailActive)
			{
				_particleTrailEmitTimer -= elapsedTime;
				_particleTrailEmitTotalDuration -= elapsedTime;
				if (_particleTrailEmitTimer < 0.0f)
				{
					_screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.GerbilSparks_01, this.Position);
					_particleTrailEmitTimer = 0.2f;
				}
				// When the one-second trail ends, the timers are restored to their initial values,
				// ready for the next strong hit.
				if (_particleTrailEmitTotalDuration < 0.0f)
				{
					// reset them all
					_particleTrailEmitTimer = 0.2f;
					_particleTrailEmitTotalDuration = 1.0f;
					_particleTrailActive = false;
				}
			}

			// The marker exists only for gerbils and iron gerbils loaded with a marker, so the
			// null check limits this block to them.
			if (_markerSprite != null)
			{
				_markerController.UpdateTrackingPosition(this.PositionScreen);
				_markerSprite.SetPosition(_markerController.MarkerPosition);
				_markerSprite.SetRotation(_markerController.MarkerRotation);
				_markerSprite.IsVisible = _markerController.MarkerIsVisible;

				_markerSprite.Update(elapsedTime);
			}
		}

		/// <summary>
		/// Plays at most one splash per block. Static blocks are skipped, and a water level of
		/// exactly 0 is treated as no water.
		/// </summary>
		private void CheckForWaterSplashes()
		{
			if (this.Body.IsStatic || _hasSplashed)
			{
				return;
			}

			float waterLevel = _gameScreen.WaterLevel;
			
			if (waterLevel == 0.0f)
			{
				return;
			}

			// Being past the water level within the first 2 seconds of life marks the block as
			// already splashed, so it never splashes at all.
			if ((this.Position.Y > waterLevel) && (_lifeDuration < 2.0f))
			{
				// do not splash if the block was just dropped, because this could happen on purpose (especially if it is a flipper, as we need them to get into the water)
				_hasSplashed = true;
				return;
			}
			if(this.Position.Y > waterLevel)
			{
				Vector2 positionSplash = this.Position;
				// The smoke puff is placed 20 units along +Y from the block centre.
				positionSplash.Y += 20;
				_screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.SmokePuff_02_Dark, positionSplash);
				_screenManager.AudioManager.PlaySound(SoundItemID.Splash, 1.0f, 0.0f, this.PositionPanForAudio);
				
				_hasSplashed = true;
			}
		}

		#endregion

		/// <summary>
		/// sets image expression (and associated image)
		/// </summary>
		protected void SetExpressionState(bool forceImageRecalc)
		{
			// Cleared first so the dirty flag is consumed even when the early return below is
			// taken.
			ActorImageIsDirty = false;

			if (!this.Body.IsGameplayRelevant) // e.g. it was rescued by a flipper
			{
				return;
			}

			// background color is not an issue here, since for _blockPersonality == _blockPersonality.Gerbil, we remember __blockBackgroundOriginalColor, so we can come back to it.
			// remember, none of the other blocks get cleared, since they can end up in that state forever to avoid that.
			// for gerbils, all we can do is assume they would eventually come to a state (for which they need to be hit repeatedly)
			// in which they have idle state background color, so we reset this color to the original here.
			if (_blockPersonality == BlockPersonality.Gerbil || _blockPersonality == BlockPersonality.IronGerbil || _blockPersonality == BlockPersonality.Enemy)
			{
				// if scared of bomb
				if (_blockPersonality == BlockPersonality.Gerbil)
				{
					foreach (Bomb bomb in _gameScreen.Bombs)
					{
						float bombRadius = bomb.Radius;
						// The fear test uses a square box extending one bomb radius on each side
						// of the bomb, not a circle. Only the first bomb that contains the gerbil
						// matters.
						Vector2 visibilityAabbMin = Vector2.Subtract(bomb.Position, new Vector2(bombRadius, bombRadius));
						Vector2 visibilityAabbMax = Vector2.Add(bomb.Position, new Vector2(bombRadius, bombRadius));
						AABB visibilityAabb = new AABB(visibilityAabbMin,  visibilityAabbMax);

						if (visibilityAabb.Contains(this.Position))
						{
							if (_expressionState != ExpressionState.FearOfBomb || forceImageRecalc)
							{
								_expressionState = ExpressionState.FearOfBomb;
								SetExpressionDefaultImage();
								SetExpressionEyes(EyeState.Centered, EyeStateTracking.Nothing, Vector2.Zero);
								_screenManager.AudioManager.PlaySound(SoundItemID.BlockFear, 1.0f, 0.0f, this.PositionPanForAudio);
							}
							return;
						}
					}
				}

				// if level passed and gerbil
				if (_gameScreen is GameplayScreen)
				{
					if (((GameplayScreen)_gameScreen).LevelStatus == GP.LevelStatus.Passed)
					{
						if (_expressionState != ExpressionState.HappyDueToLevelComplete || forceImageRecalc)
						{
							_expressionState = ExpressionState.HappyDueToLevelComplete;
							SetExpressionDefaultImage();
							SetExpressionEyes(EyeState.Centered, EyeStateTracking.Nothing, Vector2.Zero);
						}
						return;
					}
				}

				if (_gameScreen is GameplayScreen)
				{
					// if below threshold
					if (((GameplayScreen)_gameScreen).Threshold.AabbSuccess.Contains(this.Position))
					{
						if (_expressionState != ExpressionState.HappyDueToBelowThreshold || forceImageRecalc)
						{
							_expressionState = ExpressionState.HappyDueToBelowThreshold;
							SetExpressionDefaultImage();
							SetExpressionEyes(EyeState.Centered, EyeStateTracking.Nothing, Vector2.Zero);
							if(_blockUsesBackground)
							{
								_color = Color.Gold;
							}
						}
						if (!_hasScored)
						{
							if (_lifeDuration < 2.0f)
							{
								_hasScored = true; // to prevent a gerbil from scoring just because you dropped it accidentally by clicking to activate without a selection
								return;
							}

							ApplyComboEffects();
						}
						return;
					}
					else
					{
						// Leaving the success area restores the remembered background colour,
						// undoing the gold tint.
						if (_blockUsesBackground)
						{
							_color = _blockBackgroundOriginalColor;
						}
					}
				}

				// if flying
				if(_blockPersonality == BlockPersonality.Gerbil)
				{
					// Speed above 37 in the physics units counts as flying; for example, a
					// velocity of (30, 25) has length about 39 and qualifies.
					if (_body.LinearVelocity.Length() > 37.0f)
					{
						if (_expressionState != ExpressionState.HappyDueToFlying || forceImageRecalc)
						{
							_expressionState = ExpressionState.HappyDueToFlying;
							SetExpressionDefaultImage();
							SetExpressionEyes(EyeState.Centered, EyeStateTracking.Nothing, Vector2.Zero);
							_screenManager.AudioManager.PlaySound(SoundItemID.BlockFly, 1.0f, 0.0f, this.PositionPanForAudio);
						}
						return;
					}
				}

				// if roped
				if (_blockPersonality == BlockPersonality.Gerbil)
				{
					if (this.IsRoped || this.IsSlingshot)
					{
						if (_expressionState != ExpressionState.CuriousDueToRope || forceImageRecalc)
						{
							_expressionState = ExpressionState.CuriousDueToRope;
							SetExpressionDefaultImage();
							SetExpressionEyes(EyeState.Centered, EyeStateTracking.Nothing, Vector2.Zero);
							_screenManager.AudioManager.PlaySound(SoundItemID.BlockRope, 1.0f, 0.0f, this.PositionPanForAudio);
						}
						return;
					}
				}

				// if none of the above, enter default state
				if (_expressionState != ExpressionState.Idle || forceImageRecalc)
				{
					// tracks cursor by moving eyes
					_expressionState = ExpressionState.Idle;
					SetExpressionDefaultImage();
					SetExpressionEyes(EyeState.Tracking, EyeStateTracking.Cursor, _gameScreen.CursorPositionWorldCoords);
				}

				return;
			}
		}

		/// <summary>
		/// Multiplies the score by one plus the current combo counter, then calls
		/// SetComboCounterDelta(1). For example, score 10 with counter 2 becomes 30. The effect
		/// tier uses the counter as read after that call: below 3 gives stars, 3 to 5 gives blend,
		/// 6 and above gives hearts plus the high-combo sound.
		/// </summary>
		private void ApplyComboEffects()
		{
			_score += (_score * _screenManager.LevelRepository.ComboCounter);
			_screenManager.LevelRepository.SetComboCounterDelta(1);

			_hasScored = true;
			_screenManager.AudioManager.PlaySound(SoundItemID.BlockScoreEffect, 1.0f, 0.0f, this.PositionPanForAudio);

			if (_screenManager.LevelRepository.ComboCounter < 3)
			{
				_screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Happy_Stars_01, this.Position);
				_screenManager.AudioManager.PlaySound(SoundItemID.BlockScoreVoice, 1.0f, 0.0f, this.PositionPanForAudio);
			}
			else if (_screenManager.LevelRepository.ComboCounter < 6)
			{
				_screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Happy_Blend_01, this.Position);
				_screenManager.AudioManager.PlaySound(SoundItemID.BlockScoreVoice, 1.0f, 0.0f, this.PositionPanForAudio);
			}
			else
			{
				_screenManager.EffectsManager.CreateParticleEffect(ParticleEffectType.Happy_Hearts_01, this.Position);
				_screenManager.AudioManager.PlaySound(SoundItemID.BlockScoreHighCombo, 1.0f, 0.0f, this.PositionPanForAudio);
			}
		}

		/// <summary>
		/// Does nothing for blocks without eyes, so the expression code can call it for any
		/// personality.
		/// </summary>
		private void SetExpressionEyes(EyeState eyeState, EyeStateTracking eyeStateTracking, Vector2 eyeStateTrackingTarget)
		{
			if (_eyes != null)
			{
				_eyes.EyeState = eyeState;
				_eyes.EyeStateTracking = eyeStateTracking;
				_eyes.EyeStateTrackingTarget = eyeStateTrackingTarget;
			}
		}


		public override void Draw(float elapsedTime, SpriteBatch spriteBatch, SpriteFont spriteFont, byte drawAlpha)
		{
			if (_supportsDrawing == false)
			{
				return;
			}

			if (!IsVisible)
			{
				return;
			}

			// Base tint is pink for failure bodies and white otherwise. Planks and flippers then
			// use their own _color instead.
			if (_body.IsFailure)
			{
				_drawColor = Color.Pink;
			}
			else
			{
				_drawColor = Color.White;
			}

			if (_blockPersonality == BlockPersonality.Plank || _blockPersonality == BlockPersonality.Flipper)
			{
				_drawColor = _color;
			}

			if (_animationController != null)
			{
				if (_animationController.IsActive)
				{
					// While an animation plays, its current frame replaces the static sprite
					// rectangle. This replacement persists after the draw.
					_rectangle = _gameScreen.ScreenManager.GlobalSpriteSheet.SourceRectangle(_animationController.CurrentAnimationFrameImageName);
				}
			}

			_drawColor.A = drawAlpha;

			// Each origin draws the optional background first and then the main sprite, both with
			// the same position, rotation and scale, so the sprite sits on top.
			foreach (Vector2 origin in _blockOriginList)
			{
				if (_blockUsesBackground)
				{
					Color backgroundColor = _color;
					backgroundColor.A = drawAlpha;
					Rectangle? backgroundSourceRectangle = _gameScreen.ScreenManager.GlobalSpriteSheet.SourceRectangle(_blockBackgroundImageName);
					spriteBatch.Draw(_texture, _position, backgroundSourceRectangle, backgroundColor, _rotation, origin, _scale, SpriteEffects.None, 0);
				}
				spriteBatch.Draw(_texture, _position, _rectangle, _drawColor, _rotation, origin, _scale, SpriteEffects.None, 0);
			}

			if (_eyes != null)
			{
				// Eyes are drawn only when no animation is playing and the image is not waiting
				// for a refresh.
				if (_animationController == null || ((_animationController != null) && (_animationController.IsActive == false && this.ActorImageIsDirty == false)))
				{
					_eyes.Draw(elapsedTime, spriteBatch, spriteFont, drawAlpha); // uses verticesHard buffer to draw citcles, which screws up verticesSoft in BackgroundRepository, if not flushed
				}
			}

			#region Letter drawing

			if (_blockPersonality == BlockPersonality.Letter)
			{
				spriteBatch.DrawString(
					_gameScreen.ScreenManager.SpriteFonts.MenuSpriteFontLargeWhite,
					_letter.ToString(),
					_position, _drawColor, _rotation,
					_letterOrigin, _letterScale, SpriteEffects.None, 0);

				// draw brackets with the same alpha as the rest
				Color brackColor = Color.White;
				// Brackets are drawn in white but use the same alpha as the block.
				brackColor.A = _drawColor.A;
				Texture2D imageL = _screenManager.LetterBracketLeft;
				Texture2D imageR = _screenManager.LetterBracketRight;

				if (_letterWidthCategory == LetterWidth.Narrow)
				{
					imageL = _screenManager.LetterBracketLeftNarrow;
					imageR = _screenManager.LetterBracketRightNarrow;
				}
				else if (_letterWidthCategory == LetterWidth.Wide)
				{
					imageL = _screenManager.LetterBracketLeftWide;
					imageR = _screenManager.LetterBracketRightWide;
				}
				else
				{
					imageL = _screenManager.LetterBracketLeft;
					imageR = _screenManager.LetterBracketRight;
				}

				// Both brackets share the block's position, rotation and scale; only their origins
				// differ, which places them at the left and right edges.
				spriteBatch.Draw(imageL, _position, null, brackColor, _rotation,
					_bracketOriginLeft, _bracketScale, SpriteEffects.None, 0);
				spriteBatch.Draw(imageR, _position, null, brackColor, _rotation,
					_bracketOriginRight, _bracketScale, SpriteEffects.None, 0);
			}

			#endregion
		}

		/// <summary>
		/// Only enemy rectangles and pyramids react. Only the state field is set here; no image,
		/// eye or sound call is made.
		/// </summary>
		public void FailureCollisionHappened()
		{
			if (_blockPersonality == BlockPersonality.Enemy)
			{
				if (_blockStyle == BlockStyle.Pyramid || _blockStyle == BlockStyle.Rectangle)
				{
					this._expressionState = ExpressionState.AlarmedDueToHit;
				}
			}
		}
		
		/// <summary>
		/// Glyph width bucket chosen in Load, which selects the left and right bracket textures.
		/// </summary>
		protected enum LetterWidth
		{
			Narrow,
			Normal,
			Wide
		}
	}
}
