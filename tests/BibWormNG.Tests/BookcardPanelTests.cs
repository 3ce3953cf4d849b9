/*
 * These tests drive a 650 by 400 TestBookcardPanel the way a user would, through clicks, key
 * presses, menu entries and off-screen drawing. They check card layout, scrolling, sorting, type
 * limits, selection, context paging, the clipboard, drag over and batched inserts. A card's
 * context and arrow rectangles stay Rectangle.Empty until the card has been painted, so tests that
 * read them call Cards.Draw first.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Windows.Forms;
using BibWormNG.APILibrary;
using BibWormNG.DefaultUI;
using Xunit;

namespace BibWormNG.Tests
{
    public class BookcardPanelTests
    {
        private const BibliographicalItem.ItemType Fixed = BibliographicalItem.ItemType.FixedLiterature;
        private const BibliographicalItem.ItemType Unfixed = BibliographicalItem.ItemType.UnfixedCitation;

        [Fact]
        public void DrawingSetsTheContextAreaOfEachShownCard()
        {
            TestBookcardPanel panel = Cards.Panel(Cards.Item("Faust", "Goethe", "1808", Fixed, true, "Drama"),
                Cards.Item("Tell", "Schiller", "1804", Fixed, true));
            // The rectangles are set only while painting, so the draw must come before the
            // asserts.
            Cards.Draw(panel);

            for (int i = 0; i < 2; i++)
            {
                Bookcard card = panel.Items[i];
                Point inside = Cards.BookcardPoint(i);
                // The context area lies in the right part of the card, 150 to 300 pixels right of
                // the click point and ending 50 to 100 pixels below it.
                Assert.InRange(card.ContextRect.X, inside.X + 150, inside.X + 300);
                Assert.InRange(card.ContextRect.Bottom, inside.Y + 50, inside.Y + 100);
                // The up and down arrows share one X at the context area's right edge: up starts
                // at its top, down continues where up ends and reaches its bottom.
                Assert.Equal(card.ContextRect.Right, card.UpRect.Right);
                Assert.Equal(card.ContextRect.Y, card.UpRect.Y);
                Assert.Equal(card.UpRect.Bottom, card.DownRect.Y);
                Assert.Equal(card.ContextRect.Bottom, card.DownRect.Bottom);
                Assert.Equal(card.UpRect.X, card.DownRect.X);
            }

            panel.Dispose();
            Assert.True(panel.IsDisposed);
        }

        [Fact]
        public void ScrolledDownTheShownRowsAreDrawnAfterACardIsAdded()
        {
            TestBookcardPanel panel = new TestBookcardPanel();
            // Twelve cards make six rows of two; scrolling to row 3 puts cards 6 to 11 at the top.
            for (int i = 0; i < 12; i++)
                panel.Items.Add(new Bookcard(Cards.Item("T" + i, "X", "1", Fixed, true)));
            Cards.ScrollTo(panel, 3);
            // Adding a card while scrolled must keep the scroll position, so the next draw still
            // starts at row 3.
            panel.Items.Add(new Bookcard(Cards.Item("T12", "X", "1", Fixed, true)));
            Cards.Draw(panel);

            int drawn = 0;
            foreach (Bookcard card in panel.Items)
            {
                if (card.ContextRect != Rectangle.Empty)
                    drawn++;
            }
            // Only the cards in view get painted; three rows of two fit the panel's height, so six
            // cards have a rectangle.
            Assert.Equal(6, drawn);
        }

        [Fact]
        public void TheDesignerRebuildsABookcardOnItsItem()
        {
            BibliographicalItem item = Cards.Item("A", "X", "1", Fixed, true);
            // The converter type is not public, so it is found by name and created through
            // reflection.
            TypeConverter converter = (TypeConverter)Activator.CreateInstance(typeof(Bookcard).Assembly.GetType("BibWormNG.DefaultUI.BookCardConverter"));

            InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(new Bookcard(item), typeof(InstanceDescriptor));
            // Same, not Equal: rebuilding through the descriptor reuses the original item
            // instance.
            Assert.Same(item, ((Bookcard)descriptor.Invoke()).BibliographicalItem);
        }

        [Fact]
        public void EachSortOrdersTheCardsByItsKey()
        {
            // The cards are B (Alpha, 1900), C (Beta, 1800) and A (Gamma, 2000), shown at first in
            // the order they were added.
            TestBookcardPanel panel = Cards.Panel(Cards.Item("B", "Alpha", "1900", Fixed, true),
                Cards.Item("C", "Beta", "1800", Fixed, true), Cards.Item("A", "Gamma", "2000", Fixed, true));

            Assert.Equal("B C A", Cards.Shown(panel));
            // The menu texts keep their & mnemonic marks and must match the entry text exactly. By
            // year the order is 1800, 1900, 2000, which gives C B A; by author it is Alpha, Beta,
            // Gamma, which gives B C A.
            Cards.SortBy(panel, "by &year");
            Assert.Equal("C B A", Cards.Shown(panel));
            Cards.SortBy(panel, "by &title");
            Assert.Equal("A B C", Cards.Shown(panel));
            Cards.SortBy(panel, "by &author");
            Assert.Equal("B C A", Cards.Shown(panel));
        }

        [Fact]
        public void EachTypeLimitKeepsItsCards()
        {
            // The cards are one fixed primary item, one fixed non-primary item and one unfixed
            // citation.
            TestBookcardPanel panel = Cards.Panel(Cards.Item("Primary", "A", "1", Fixed, true),
                Cards.Item("Secondary", "B", "2", Fixed, false), Cards.Item("Citation", "C", "3", Unfixed, false));

            Cards.LimitTo(panel, "&fixed literature");
            Assert.Equal("Primary Secondary", Cards.Shown(panel));
            Cards.LimitTo(panel, "&unfixed citations");
            Assert.Equal("Citation", Cards.Shown(panel));
            // Each limit replaces the one before instead of narrowing it, and "&none" brings every
            // card back in its original order.
            Cards.LimitTo(panel, "fixed &primary literature");
            Assert.Equal("Primary", Cards.Shown(panel));
            Cards.LimitTo(panel, "fixed &secondary literature");
            Assert.Equal("Secondary", Cards.Shown(panel));
            Cards.LimitTo(panel, "&none");
            Assert.Equal("Primary Secondary Citation", Cards.Shown(panel));
        }

        /// <summary>
        /// xUnit builds a new test-class instance for each test, so this counter and _contextChange
        /// start afresh in every test.
        /// </summary>
        private int _selectionChanges;

        private void CountSelectionChange(object sender, EventArgs e)
        {
            _selectionChanges++;
        }

        [Fact]
        public void AClickSelectsTheCardAndOneBesideAllCardsSelectsNone()
        {
            TestBookcardPanel panel = Cards.Panel(Cards.Item("A", "X", "1", Fixed, true), Cards.Item("B", "Y", "2", Fixed, true));
            panel.SelectedIndexChanged += new BookcardPanel.SelectedIndexChangedEventHandler(CountSelectionChange);

            panel.ClickAt(Cards.BookcardPoint(1));
            Assert.Equal(1, panel.SelectedIndex);
            Assert.Same(panel.Items[1], panel.SelectedItem);
            Assert.True(panel.Items[1].Selected);

            // The point (630, 40) is in the first row but to the right of both cards, so the click
            // clears the selection. It counts as the second change, after the selection above.
            panel.ClickAt(new Point(630, 40));
            Assert.Equal(-1, panel.SelectedIndex);
            Assert.Null(panel.SelectedItem);
            Assert.Equal(2, _selectionChanges);

            // Setting SelectedIndex from code selects the card just as a click does.
            panel.SelectedIndex = 0;
            Assert.Same(panel.Items[0], panel.SelectedItem);
        }

        private SelectedContextChangedEventArgs _contextChange;

        private void RememberContextChange(object sender, SelectedContextChangedEventArgs e)
        {
            _contextChange = e;
        }

        [Fact]
        public void ClickingAContextRaisesItsChangeAndTheArrowsMoveTheShownContexts()
        {
            // Card B has three contexts, but its window shows only two at a time: Drama and Exile.
            TestBookcardPanel panel = Cards.Panel(Cards.Item("A", "X", "1", Fixed, true),
                Cards.Item("B", "Y", "2", Fixed, true, "Drama", "Exile", "Modernism"));
            panel.SelectedContextChanged += new BookcardPanel.SelectedContextChangedEventHandler(RememberContextChange);
            Cards.Draw(panel);
            Bookcard card = panel.Items[1];
            Rectangle names = card.ContextRect;

            panel.ClickAt(new Point(names.X + 5, names.Y + 5));
            Assert.Equal(1, _contextChange.CardIndex);
            // ContextIndex counts in the item's full context list, not in the two-line window; the
            // later asserts show this with 2 for Modernism.
            Assert.Equal(0, _contextChange.ContextIndex);
            Assert.Equal("Drama", _contextChange.Context.Name);

            // The down arrow moves the window one step to Exile and Modernism, so the bottom line
            // becomes Modernism at index 2.
            panel.ClickAt(new Point(card.DownRect.X + 2, card.DownRect.Y + 5));
            panel.ClickAt(new Point(names.X + 5, names.Bottom - 5));
            Assert.Equal(2, _contextChange.ContextIndex);
            Assert.Equal("Modernism", _contextChange.Context.Name);

            // The up arrow moves the window back to Drama and Exile, so the bottom line is Exile
            // again.
            panel.ClickAt(new Point(card.UpRect.X + 2, card.UpRect.Y + 5));
            panel.ClickAt(new Point(names.X + 5, names.Bottom - 5));
            Assert.Equal("Exile", _contextChange.Context.Name);
        }

        [Fact]
        public void CtrlCCopiesTheItemAndCtrlVAddsOnlyAnItemThatIsNotShown()
        {
            TestBookcardPanel panel = Cards.Panel(Cards.Item("A", "X", "1", Fixed, true));
            // Ctrl+C copies the selected card's item, so a card is clicked first.
            panel.ClickAt(Cards.BookcardPoint(0));

            panel.Press(Keys.Control | Keys.C);
            // The item is Same, not merely equal, because an item deserialized in the process that
            // serialized it returns the registered original from GetRealObject.
            Assert.Same(panel.Items[0].BibliographicalItem, Clipboard.GetData("BibWorm.BibliographicalItem"));
            // Pasting an item that is already shown adds no card.
            panel.Press(Keys.Control | Keys.V);
            Assert.Single(panel.Items);

            BibliographicalItem other = Cards.Item("B", "Y", "2", Fixed, true);
            Clipboard.SetData("BibWorm.BibliographicalItem", other);
            panel.Press(Keys.Control | Keys.V);
            Assert.Equal(2, panel.Items.Count);
            Assert.Same(other, panel.Items[1].BibliographicalItem);
        }

        [Fact]
        public void DraggingOverThePanelLinksItemsAndFilesOnACardOnly()
        {
            BibliographicalItem item = Cards.Item("A", "X", "1", Fixed, true);
            TestBookcardPanel panel = Cards.Panel(item);
            // OnDragOver takes screen coordinates, so the panel points are converted first.
            Point onCard = panel.PointToScreen(Cards.BookcardPoint(0));
            Point beside = panel.PointToScreen(new Point(630, 40));
            DataObject files = new DataObject(DataFormats.FileDrop, new string[] { "/tmp/a.pdf" });

            Assert.Equal(DragDropEffects.Link, panel.EffectOfDragOver(new DataObject(item), beside));
            Assert.Equal(DragDropEffects.Link, panel.EffectOfDragOver(files, onCard));
            Assert.Equal(DragDropEffects.None, panel.EffectOfDragOver(files, beside));
            // With only one card, BookcardPoint(1) is empty space, so files get no link there.
            Assert.Equal(DragDropEffects.None, panel.EffectOfDragOver(files, panel.PointToScreen(Cards.BookcardPoint(1))));
            // Plain text is refused even over a card.
            Assert.Equal(DragDropEffects.None, panel.EffectOfDragOver(new DataObject(DataFormats.Text, "A"), onCard));
        }

        [Fact]
        public void EndInsertShowsEveryCardAddedAfterBeginInsert()
        {
            TestBookcardPanel panel = new TestBookcardPanel();
            // Cards added after BeginInsert are neither drawn nor shown; the asserts below find
            // Rectangle.Empty until EndInsert.
            panel.BeginInsert();
            panel.Items.Add(new Bookcard(Cards.Item("A", "X", "1", Fixed, true)));
            panel.Items.Add(new Bookcard(Cards.Item("B", "Y", "2", Fixed, true)));
            panel.Items.Add(new Bookcard(Cards.Item("C", "Z", "3", Unfixed, true)));
            Cards.Draw(panel);
            Assert.Equal(Rectangle.Empty, panel.Items[0].ContextRect);

            panel.EndInsert();
            Assert.Equal("A B C", Cards.Shown(panel));

            int countSeen = -1;
            panel.Items.CardsCleared += delegate(object sender, EventArgs e) { countSeen = panel.Items.Count; };
            panel.Items.Clear();
            // CardsCleared fires after the list has been emptied, so the handler sees a count of
            // 0.
            Assert.Equal(0, countSeen);
        }
    }
}
