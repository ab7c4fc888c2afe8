/*
 * Checks the coulisses panel of scene "Main" the way a player uses it. Open starts the scene,
 * clicks the panel's tab and waits 1.5 seconds; the tests then click and drag at world points and
 * read private panel fields through Play.Get. They cover the panel sliding out and back, pieces
 * dragged from the panel's row onto the board, coulisses on the board being moved, removed,
 * mirrored and scaled, the lock, and the arrows that scroll the row. Every test starts the scene
 * afresh, so each test begins from the same board positions.
 */
using System.Collections.Generic;
using System.Linq;
using ColoredCrossroads;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The coulisses panel of the default board (Zoo, level 3), opened by its tab as a player would.</summary>
    public class CoulissesPanelTests
    {
        /// <summary>Starts scene "Main", clicks the tab and waits until the panel is out and the pieces stopped shaking;
        /// the level's row of pieces twice over when asked (three screens long).</summary>
        CoulissesPanel Open(bool pieceRowTwice = false)
        {
            var panel = Play.Get<CoulissesPanel>(Play.StartMain(), "_coulissesPanel");
            if (pieceRowTwice)
            {
                // Before the tab is clicked, appends a copy of the row's config entries to the
                // same list, so n pieces become 2n; ToList takes the snapshot that gets appended.
                var pieces = (List<object>)Play.Get<IDictionary<string, object>>(panel, "_dummyCoulissesConf")["children"];
                pieces.AddRange(pieces.ToList());
            }
            Play.Click(Play.Get<CoulissesPanelTab>(panel, "_tab").transform.position);
            Play.Wait(1.5f);
            return panel;
        }

        /// <summary>
        /// First throws when no coulisse has that name, and that fails the test.
        /// </summary>
        static GeneralCoulisseHandler OnBoard(string name) => Object.FindObjectsOfType<GeneralCoulisseHandler>().First(c => c.name == name);

        static Vector2 At(Component c) => c.transform.position;

        /// <summary>
        /// Accepts positions that differ by less than 0.001 units; on failure the message is the
        /// actual position.
        /// </summary>
        static void AssertAt(Vector2 expected, Component c) => Assert.True((expected - At(c)).magnitude < 0.001f, At(c).ToString());

        /// <summary>
        /// Grabs 0.3 units above the object's position and moves both ends by the same offset, so a
        /// piece that follows ends up shifted by exactly by: palm-3 at (-1.9, 0.1) dragged by (0,
        /// 2) lands at (-1.9, 2.1).
        /// </summary>
        static void DragBy(Component c, Vector2 by) => Play.Drag(At(c) + new Vector2(0f, 0.3f), At(c) + new Vector2(0f, 0.3f) + by);

        [Fact]
        public void TheTabSlidesThePanelOutWithTheLockOpenAndTheMagnifiersLitAndBack()
        {
            var panel = Open();
            Assert.True(panel.Ejected);
            // When out, the panel stands at y -5.15 with the lock open and both magnifiers
            // enabled; when back in, it stands at y -6.86.
            Assert.Equal(-5.15f, panel.transform.position.y, 3);
            Assert.False(panel.Lock.Locked);
            Assert.True(panel.MagnifierPlus.Enabled && panel.MagnifierMinus.Enabled);
            Assert.EndsWith("magnifier-plus/02", panel.MagnifierPlus.GetSpriteRenderer().sprite.path);

            Play.Click(Play.Get<CoulissesPanelTab>(panel, "_tab").transform.position);
            Play.Wait(1f);
            Assert.False(panel.Ejected);
            Assert.Equal(-6.86f, panel.transform.position.y, 3);
            // Sliding out and sliding back each start their own sound.
            Assert.Contains(AudioSource.Started, s => s.StartsWith("eject"));
            Assert.Contains(AudioSource.Started, s => s.StartsWith("reeject"));
            Play.AssertNoExceptions();
        }

        [Fact]
        public void APieceDroppedAboveThePanelIsCreatedOnTheBoardAndOneDroppedLowerIsNot()
        {
            var panel = Open();
            // Takes the first piece of the panel's row and counts the coulisses on the board
            // before the drop.
            var tree = Play.Get<List<DummyGeneralCoulisseHandler>>(panel, "_coulisses")[0];
            int before = Object.FindObjectsOfType<GeneralCoulisseHandler>().Length;

            // A drop at (-4, 0.5) adds one coulisse there, and the test takes the last one found
            // as the new one.
            Play.Drag(At(tree), new Vector2(-4f, 0.5f));
            var created = Object.FindObjectsOfType<GeneralCoulisseHandler>();
            Assert.Equal(before + 1, created.Length);
            AssertAt(new Vector2(-4f, 0.5f), created.Last());
            Assert.Contains(AudioSource.Started, s => s.StartsWith("drag-on-playfield"));

            // A drop only 0.8 units above the piece is too low and creates nothing.
            Play.Drag(At(tree), At(tree) + new Vector2(0f, 0.8f));
            Assert.Equal(before + 1, Object.FindObjectsOfType<GeneralCoulisseHandler>().Length);
            Play.AssertNoExceptions();
        }

        [Fact]
        public void ACoulisseDroppedOnTheOpenPanelIsRemovedAndOneDroppedElsewhereStaysOnItsLayer()
        {
            Open();
            var palm = OnBoard("palm-3");
            DragBy(palm, new Vector2(0f, 2f));
            Play.Wait(0.5f);
            // Unity objects compare equal to null once destroyed, so this checks the palm still
            // exists, and the later null check shows it was removed.
            Assert.True(palm != null);
            AssertAt(new Vector2(-1.9f, 2.1f), palm);
            // Every sprite renderer in the moved palm's hierarchy stays on the Coulisse sorting
            // layer.
            Assert.All(palm.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal("Coulisse", r.sortingLayerName));

            // Dragged 6.5 units down, the palm lands on the open panel and is gone a second later.
            DragBy(palm, new Vector2(0f, -6.5f));
            Play.Wait(1f);
            Assert.True(palm == null);
            Play.AssertNoExceptions();
        }

        [Fact]
        public void ATapOnACoulisseMirrorsIt()
        {
            Open();
            var palm = OnBoard("palm-3");
            // A tap with no movement sets the palm's x scale to -0.9 and leaves the palm at (-1.9,
            // 0.1).
            Play.Click(At(palm) + new Vector2(0f, 0.3f));
            Assert.Equal(-0.9f, palm.transform.localScale.x, 3);
            AssertAt(new Vector2(-1.9f, 0.1f), palm);
            Play.AssertNoExceptions();
        }

        [Fact]
        public void MagnifierPlusEnlargesAClickedCoulisseMinusShrinksItAndNeitherLetsItBeDragged()
        {
            var panel = Open();
            var tree = OnBoard("tree-1");
            Play.Click(At(panel.MagnifierPlus));
            // Magnifier plus starts blinking, and its sprite changes within a quarter of a second.
            Assert.True(panel.MagnifierPlus.IsBlink);
            var glare = panel.MagnifierPlus.GetSpriteRenderer().sprite;
            Play.Wait(0.25f);
            Assert.NotEqual(glare, panel.MagnifierPlus.GetSpriteRenderer().sprite);
            Play.Click(At(tree));
            // With plus chosen, a click scales the tree to 1.1; after minus, another click gives
            // 0.99, which is 1.1 × 0.9.
            Assert.Equal(1.1f, tree.transform.localScale.y, 4);

            Play.Click(At(panel.MagnifierMinus));
            Assert.False(panel.MagnifierPlus.IsBlink);
            Play.Click(At(tree));
            Assert.Equal(0.99f, tree.transform.localScale.y, 4);
            // While a magnifier is chosen, the tree at (-1, 2.6) does not follow a drag.
            DragBy(tree, new Vector2(2f, 0f));
            AssertAt(new Vector2(-1f, 2.6f), tree);
            Play.AssertNoExceptions();
        }

        [Fact]
        public void TheLockSwitchesDraggingOffAndOnAndThePiecesShakeWhenUnlocked()
        {
            var panel = Open();
            var tree = OnBoard("tree-1");
            // Locking disables magnifier plus and stops drags. Unlocking makes the pieces shake,
            // so the tree's x leaves -1 at once and returns to -1 within a second; after that, a
            // drag by 2 moves it to x 1.
            Play.Click(At(panel.Lock));
            Assert.True(panel.Lock.Locked);
            Assert.False(panel.MagnifierPlus.Enabled);
            DragBy(tree, new Vector2(2f, 0f));
            AssertAt(new Vector2(-1f, 2.6f), tree);

            Play.Click(At(panel.Lock));
            Assert.False(panel.Lock.Locked);
            Assert.NotEqual(-1f, tree.transform.position.x);
            Play.Wait(1f);
            Assert.Equal(-1f, tree.transform.position.x, 3);
            DragBy(tree, new Vector2(2f, 0f));
            Assert.Equal(1f, tree.transform.position.x, 3);
            Play.AssertNoExceptions();
        }

        [Fact]
        public void TheArrowsScrollTheRowAndAreEnabledOnlyWhereThereIsMoreToSee()
        {
            var panel = Open();
            var row = Play.Get<List<DummyGeneralCoulisseHandler>>(panel, "_coulisses");
            var left = Play.Get<ArrowHandler>(panel, "_arrowLeft");
            var right = Play.Get<ArrowHandler>(panel, "_arrowRight");
            // The last piece reaches past x 7.45, and at the start only the left arrow is enabled.
            Assert.True(row[^1].RightBorderCoordinate > 7.45f);
            Assert.True(left.Enabled);
            Assert.False(right.Enabled);

            // Each scroll moves the row by 11 units: a left click takes the first piece's left
            // border from -5.3 to -16.3 and disables the left arrow, and a right click brings it
            // back to -5.3.
            Play.Click(At(right));
            Play.Wait(1f);
            Assert.Equal(-5.3f, row[0].LeftBorderCoordinate, 3);

            Play.Click(At(left));
            Play.Wait(1f);
            Assert.Equal(-16.3f, row[0].LeftBorderCoordinate, 3);
            Assert.False(left.Enabled);
            Assert.True(right.Enabled);

            Play.Click(At(right));
            Play.Wait(1f);
            Assert.Equal(-5.3f, row[0].LeftBorderCoordinate, 3);
            Assert.True(left.Enabled);
            Assert.False(right.Enabled);
            Play.AssertNoExceptions();
        }

        [Fact]
        public void AnArrowClickWhileTheRowScrollsIsIgnored()
        {
            // With the row doubled, one left click still leaves both arrows enabled.
            var panel = Open(pieceRowTwice: true);
            var row = Play.Get<List<DummyGeneralCoulisseHandler>>(panel, "_coulisses");
            var left = Play.Get<ArrowHandler>(panel, "_arrowLeft");
            var right = Play.Get<ArrowHandler>(panel, "_arrowRight");
            Play.Click(At(left));
            Play.Wait(1f);
            Assert.True(left.Enabled && right.Enabled);

            // A right click made 0.2 seconds into a second left scroll is ignored, so the first
            // piece ends at -27.3, two scrolls of 11 from -5.3.
            Play.Click(At(left));
            Play.Wait(0.2f);
            Play.Click(At(right));
            Play.Wait(1f);
            Assert.Equal(-27.3f, row[0].LeftBorderCoordinate, 3);
            Play.AssertNoExceptions();
        }
    }
}
