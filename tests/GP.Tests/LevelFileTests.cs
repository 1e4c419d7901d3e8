/*
 * Loads every level named in LevelRepository.cs, plus the medal-time file and an inline GLEED2D
 * fixture, through Level.FromFile, and checks what gameplay needs from them.
 * RecordingContentManager stands in for the game's content manager: it lets levels load without a
 * graphics device and records every texture name asked for. LevelNames scrapes the list of level
 * names from source, so each data test follows the repository's order and count. LoadFixture
 * writes the Fixture text to a temporary file because FromFile takes a path, and three tests read
 * that fixture back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace GP.Tests
{
    /// <summary>
    /// The shipped level data and the GLEED2D reading the game relies on.
    /// </summary>
    public class LevelFileTests
    {
        /// <summary>
        /// Records the names it is asked to load and returns no asset: the tests have no graphics
        /// device for textures.
        /// </summary>
        class RecordingContentManager : ContentManager
        {
            /// <summary>
            /// Filled in call order across every level loaded through one instance, so a name can
            /// appear more than once.
            /// </summary>
            public readonly List<string> Names = new List<string>();

            /// <summary>
            /// The base class needs a service provider; an empty container is enough because Load
            /// never reaches the base.
            /// </summary>
            public RecordingContentManager() : base(new GameServiceContainer()) { }

            public override T Load<T>(string assetName)
            {
                Names.Add(assetName);
                // For texture types this is null, so anything a level does with the texture must
                // tolerate null here.
                return default(T);
            }
        }

        /// <summary>
        /// Root of the game's source tree; level XML files and LevelRepository.cs are found
        /// relative to it.
        /// </summary>
        static readonly string Src = GameFixture.Src;

        /// <summary>
        /// The level names in LevelRepository.Initialize, in order: they name the files, the medal
        /// layers and the tutorials.
        /// </summary>
        static List<string> LevelNames()
        {
            string code = File.ReadAllText(Path.Combine(Src, "LevelRepository.cs"));
            // The lazy capture stops at the first quote-paren-semicolon, so each literal name is
            // taken in source order. Only calls written exactly in this form are found, so a name
            // added through a variable or another method would be missed.
            return Regex.Matches(code, "_levelList\\.Add\\(\"(.*?)\"\\);").Select(m => m.Groups[1].Value).ToList();
        }

        static Level Load(string name, ContentManager cm)
        {
            // Level files are named after the level, so a name "X" reads Content/LevelData/X.xml.
            return Level.FromFile(Path.Combine(Src, "Content", "LevelData", name + ".xml"), cm);
        }

        [Fact]
        public void EveryListedLevelLoadsWithTheLayersGameplayReadsAndCanBePlayed()
        {
            List<string> names = LevelNames();
            // Catches a level removed from or added to the repository without this test being
            // updated.
            Assert.Equal(41, names.Count);
            foreach (string name in names)
            {
                Level level = Load(name, new RecordingContentManager());

                // the HUD title, and the key of the tutorial texts
                Assert.Equal(name, level.Name);
                Layer main = level.GetLayerByName("Main");
                // IsType fails if Threshold is missing or is not a rectangle; both cases matter
                // because its Y is used as the pass line below.
                RectangleItem threshold = Assert.IsType<RectangleItem>(main.GetItemByName("Threshold"));
                Assert.NotNull(level.GetLayerByName("Ground"));
                Assert.NotNull(level.GetLayerByName("Draw_Foreground"));

                // at least one gerbil starts above the line, so the site is not passed at once
                List<RectangleItem> gerbils = main.Items.OfType<RectangleItem>().Where(r =>
                {
                    bool ignored = false, flipper = false;
                    string hand = null;
                    r.GetCustomProperty("IsIgnoredByThreshold", ref ignored);
                    r.GetCustomProperty("IsFlipper", ref flipper);
                    // Only movable gerbils remain: the threshold itself, fail markers, items
                    // flagged to be ignored and flippers are left out. An item counts as a flipper
                    // hand when it has a FlipperHand property at all, whatever its value.
                    return r != threshold && r.Name != "ThresholdFail" && !r.Name.StartsWith("Fail")
                        && !ignored && !flipper && !r.GetCustomProperty("FlipperHand", ref hand);
                }).ToList();
                Assert.NotEmpty(gerbils);
                // Position is taken as the centre, so Y + Height/2 is the bottom edge, and Y grows
                // downward. A gerbil at Y 100 with height 40 has its bottom at 120, so it passes
                // only if the threshold's Y is above 120.
                Assert.Contains(gerbils, g => g.Position.Y + g.Height / 2 < threshold.Position.Y);

                // something to knock them down with
                float count = 0, most = 0;
                // Each count is read as a float, which only comes from a Vector2 property's X, as
                // the fixture test shows. A missing weapon leaves count unchanged but also skips
                // the Max.
                foreach (string weapon in new[] { "Bombs", "Ropes", "Disints", "Gatlings", "Slingshots" })
                {
                    if (level.GetCustomProperty(weapon, ref count)) most = Math.Max(most, count);
                }
                Assert.True(most > 0, name + " gives no weapon");
            }
        }

        [Fact]
        public void ChainAndWeldEndsLieOnTheBlocksTheyJoin()
        {
            // One known level is checked by value before the general sweep, so a wrong offset is
            // caught and not only a missed hit.
            Level chains = Load("House of Chain", null);
            PathItem chain = (PathItem)chains.GetLayerByName("Main").GetItemByName("Chain_01");
            Vector2 local = Vector2.Zero;
            // The chain's first end must fall in no Main rectangle, so the lookup reaches the
            // Ground post and does not stop at a block.
            Assert.Null(chains.GetLayerByName("Main").GetRectItemByIntersectingPoint(chain.Position, ref local));
            Assert.Equal("PostLeft", chains.GetLayerByName("Ground").GetRectItemByIntersectingPoint(chain.Position, ref local).Name);
            // the chain hangs from this offset to the post's centre, where its body sits
            Assert.Equal(new Vector2(0, -200), local);
            // WorldPoints[1] is the far end; only the first two points of a path are treated as
            // its ends here and below.
            Assert.Equal("PostRight", chains.GetLayerByName("Ground").GetRectItemByIntersectingPoint(chain.WorldPoints[1], ref local).Name);

            foreach (string name in LevelNames())
            {
                Level level = Load(name, new RecordingContentManager());
                // Only paths whose names start with Chain_ or Weld_ join blocks; other paths in
                // Main are not checked.
                foreach (PathItem path in level.GetLayerByName("Main").Items.OfType<PathItem>().Where(p => p.Name.StartsWith("Chain_") || p.Name.StartsWith("Weld_")))
                {
                    foreach (Vector2 end in new[] { path.Position, path.WorldPoints[1] })
                    {
                        // Either layer is accepted, since a chain may hang from a Ground post as
                        // in House of Chain.
                        Assert.True(level.GetLayerByName("Main").GetRectItemByIntersectingPoint(end, ref local) != null
                            || level.GetLayerByName("Ground").GetRectItemByIntersectingPoint(end, ref local) != null, name + ": " + path.Name);
                    }
                }
            }
        }

        [Fact]
        public void EveryTextureALevelLoadsIsBuilt()
        {
            // One manager is shared across every level, so its Names list ends up holding every
            // texture all levels ask for.
            RecordingContentManager cm = new RecordingContentManager();
            foreach (string name in LevelNames())
            {
                Load(name, cm);
            }
            // Guards against a vacuous pass: if no level asked for any texture, Assert.All over an
            // empty list would succeed.
            Assert.NotEmpty(cm.Names);
            // the build copies the game's content beside the tests, as beside the game; the game's
            // manager has no root, so the names begin with Content/
            Assert.All(cm.Names, n => Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, n + ".xnb")), n));
        }

        [Fact]
        public void MedalTimesHaveALayerPerLevelWithGoldBeforeSilver()
        {
            // The medal file is read with the level reader too: each level has a layer named after
            // it, with the target times in ScrollSpeed.
            Level medals = Level.FromFile(Path.Combine(Src, "Content", "LevelMedalTimes", "MedalTimes.xml"), null);
            foreach (string name in LevelNames())
            {
                Layer layer = medals.GetLayerByName(name);
                Assert.NotNull(layer);
                // Requires both times positive and X strictly below Y; with X 30 and Y 45 the
                // check passes, while equal values fail.
                Assert.True(layer.ScrollSpeed.X > 0 && layer.ScrollSpeed.X < layer.ScrollSpeed.Y, name);
            }
        }

        /// <summary>
        /// Indented as an editor writes it, with a PackedValue that disagrees with R, G, B, A.
        /// </summary>
        const string Fixture = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Level xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" Name=""Fixture"" Visible=""true"">
  <Layers>
    <Layer Name=""Main"" Visible=""true"">
      <Items>
        <Item xsi:type=""RectangleItem"" Name=""Block"" Visible=""true"">
          <Position><X>100</X><Y>200</Y></Position>
          <CustomProperties>
            <Property Name=""Material"" Type=""string"" Description=""a material"">
              <string>Rubber</string>
            </Property>
            <Property Name=""IsPlank"" Type=""bool"" Description="""">
              <boolean>true</boolean>
            </Property>
            <Property Name=""Pin"" Type=""Vector2"" Description="""">
              <Vector2>
                <X>-30.5</X>
                <Y>5</Y>
              </Vector2>
            </Property>
            <Property Name=""BorderColor"" Type=""Color"" Description="""">
              <Color>
                <R>10</R>
                <G>20</G>
                <B>30</B>
                <A>255</A>
                <PackedValue>4278190335</PackedValue>
              </Color>
            </Property>
            <Property Name=""Partner"" Type=""Item"" Description="""">
              <string>Post</string>
            </Property>
          </CustomProperties>
          <Width>80</Width>
          <Height>40</Height>
          <FillColor><R>1</R><G>2</G><B>3</B><A>255</A></FillColor>
        </Item>
        <Item xsi:type=""RectangleItem"" Name=""CommentNote"" Visible=""true"">
          <Position><X>0</X><Y>0</Y></Position>
          <CustomProperties />
          <Width>1</Width>
          <Height>1</Height>
        </Item>
      </Items>
    </Layer>
    <Layer Name=""Ground"" Visible=""true"">
      <Items>
        <Item xsi:type=""RectangleItem"" Name=""Post"" Visible=""true"">
          <Position><X>0</X><Y>300</Y></Position>
          <CustomProperties />
          <Width>20</Width>
          <Height>20</Height>
        </Item>
      </Items>
      <ScrollSpeed><X>1</X><Y>1</Y></ScrollSpeed>
      <CustomProperties />
    </Layer>
    <Layer Name=""comment: ideas"" Visible=""true"">
      <Items />
    </Layer>
  </Layers>
  <CustomProperties />
</Level>";

        /// <summary>
        /// Each call parses a fresh Level, so tests that change the result do not affect one
        /// another.
        /// </summary>
        static Level LoadFixture()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, Fixture);
                // The Level is fully read before the finally runs, so deleting the file afterwards
                // is harmless; the file is removed even when parsing throws.
                return Level.FromFile(file, null);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CustomPropertiesReadBackAsTheirStoredType()
        {
            RectangleItem block = (RectangleItem)LoadFixture().GetLayerByName("Main").GetItemByName("Block");
            // FillColor is read from R, G, B and A even though this element has no PackedValue.
            Assert.Equal(new Color(1, 2, 3, 255), block.FillColor);
            Assert.Equal(80, block.Width);

            string material = null;
            bool isPlank = false;
            Vector2 pin = Vector2.Zero;
            Color border = Color.White;
            Assert.True(block.GetCustomProperty("Material", ref material));
            Assert.True(block.GetCustomProperty("IsPlank", ref isPlank));
            Assert.True(block.GetCustomProperty("Pin", ref pin));
            Assert.True(block.GetCustomProperty("BorderColor", ref border));
            Assert.Equal("Rubber", material);
            Assert.True(isPlank);
            Assert.Equal(new Vector2(-30.5f, 5), pin);
            // The colour comes from the R, G, B and A components, not from the PackedValue stored
            // beside them in the fixture.
            Assert.Equal(new Color(10, 20, 30, 255), border);

            // another type, or no such property: false, and the default stays
            bool b = false;
            // A string property asked for as bool returns false, and the ref value is left
            // untouched.
            Assert.False(block.GetCustomProperty("Material", ref b));
            Assert.False(block.GetCustomProperty("Missing", ref material));
            Assert.Equal("Rubber", material);

            // GLEED2D has no float: a float is a Vector2's X, and nothing else
            float f = 7;
            Assert.False(block.GetCustomProperty("IsPlank", ref f));
            Assert.Equal(7, f);
            // Pin holds (-30.5, 5), so reading it as a float yields -30.5 and the Y is dropped.
            Assert.True(block.GetCustomProperty("Pin", ref f));
            Assert.Equal(-30.5f, f);
        }

        [Fact]
        public void CommentLayersAndCommentItemsAreDropped()
        {
            Level level = LoadFixture();
            // Layer order is kept, and the layer whose name begins with "comment" is gone.
            Assert.Equal(new[] { "Main", "Ground" }, level.Layers.Select(l => l.Name));
            // CommentNote is dropped from Main, leaving only Block.
            Assert.Equal(new[] { "Block" }, level.GetLayerByName("Main").Items.Select(i => i.Name));
        }

        [Fact]
        public void ItemPropertiesPointAtTheLinkedItem()
        {
            Level level = LoadFixture();
            Item block = level.GetLayerByName("Main").GetItemByName("Block");
            // Assert.Same requires the very instance from another layer, not a copy, so an Item
            // property links items across layers by name.
            Assert.Same(level.GetLayerByName("Ground").GetItemByName("Post"), block.CustomProperties["Partner"].value);
        }
    }
}
