/*
 * Exercises the person-card panel through the Cards helpers and a test subclass. Each test builds
 * a panel of persons and then checks the surnames it shows after sorting, role limits, a click,
 * scrolling or a batched insert. Judging by the assertions, Cards.Shown joins the surnames with
 * spaces in the order they are shown, so one comparison checks both which cards are visible and
 * their order.
 */
using System;
using System.Drawing;
using BibWormNG.APILibrary;
using BibWormNG.DefaultUI;
using Xunit;

namespace BibWormNG.Tests
{
    public class PersoncardPanelTests
    {
        [Fact]
        public void EachSortOrdersTheCardsByItsKeyWithUnknownYearsLast()
        {
            // Kafka is added first, yet the first check expects name order, so the panel sorts by
            // name before any sort command is given.
            TestPersoncardPanel panel = Cards.Panel(Cards.Person("Kafka", "1883", "1924", true, false, false, false),
                Cards.Person("Abel", "", "", true, false, false, false),
                Cards.Person("Mann", "1875", "1955", true, false, false, false));

            Assert.Equal("Abel Kafka Mann", Cards.Shown(panel));
            // Birth years 1875 and 1883 put Mann before Kafka, and Abel's empty year goes last
            // instead of sorting lowest.
            Cards.SortBy(panel, "by year of &birth");
            Assert.Equal("Mann Kafka Abel", Cards.Shown(panel));
            // Death years 1924 and 1955 swap Kafka and Mann relative to birth order, while Abel
            // stays last.
            Cards.SortBy(panel, "by year of &death");
            Assert.Equal("Kafka Mann Abel", Cards.Shown(panel));
            Cards.SortBy(panel, "by &Name");
            Assert.Equal("Abel Kafka Mann", Cards.Shown(panel));
        }

        [Fact]
        public void EachRoleLimitKeepsThePersonsInThatRole()
        {
            // Going by the limits below, the four flags are author, editor, performer and contact,
            // and Contact also carries the author flag.
            TestPersoncardPanel panel = Cards.Panel(Cards.Person("Author", "", "", true, false, false, false),
                Cards.Person("Editor", "", "", false, true, false, false),
                Cards.Person("Performer", "", "", false, false, true, false),
                Cards.Person("Contact", "", "", true, false, false, true));

            Cards.LimitTo(panel, "&authors");
            // Contact passes through its author flag, so one card can match more than one role.
            Assert.Equal("Author Contact", Cards.Shown(panel));
            Cards.LimitTo(panel, "&editors");
            Assert.Equal("Editor", Cards.Shown(panel));
            Cards.LimitTo(panel, "&performers");
            Assert.Equal("Performer", Cards.Shown(panel));
            Cards.LimitTo(panel, "&contacts");
            Assert.Equal("Contact", Cards.Shown(panel));
            // The none limit brings every card back, in name order.
            Cards.LimitTo(panel, "&none");
            Assert.Equal("Author Contact Editor Performer", Cards.Shown(panel));
        }

        /// <summary>
        /// xUnit builds a fresh instance for each test, so this count starts at zero.
        /// </summary>
        private int _selectionChanges;

        private void CountSelectionChange(object sender, EventArgs e)
        {
            _selectionChanges++;
        }

        [Fact]
        public void AClickOnTheLowerPartOfACardSelectsThatCard()
        {
            TestPersoncardPanel panel = Cards.Panel(Cards.Person("A", "", "", true, false, false, false),
                Cards.Person("B", "", "", true, false, false, false));
            panel.SelectedIndexChanged += new PersoncardPanel.SelectedIndexChangedEventHandler(CountSelectionChange);

            panel.ClickAt(Cards.PersoncardPoint(0));

            Assert.Equal(0, panel.SelectedIndex);
            Assert.Equal("A", panel.SelectedItem.Person.Surname);
            Assert.True(panel.SelectedItem.Selected);
            // Exactly one change event is expected for the click.
            Assert.Equal(1, _selectionChanges);

            panel.SelectedIndex = 1;
            Assert.Equal("B", panel.SelectedItem.Person.Surname);
        }

        [Fact]
        public void ScrolledDownTheShownRowsAreDrawnAfterACardIsAdded()
        {
            TestPersoncardPanel panel = new TestPersoncardPanel();
            for (int i = 0; i < 10; i++)
                panel.Items.Add(new Personcard(Cards.Person("P" + i, "", "", true, false, false, false)));
            Cards.ScrollTo(panel, 4);
            panel.Items.Add(new Personcard(Cards.Person("P10", "", "", true, false, false, false)));

            Bitmap bitmap = Cards.Draw(panel);
            int y = Cards.PersoncardPoint(4).Y;
            // The pixels at x 175 and x 20 on row 4 must differ, so that row is expected to show
            // drawn content and not just background.
            Assert.NotEqual(bitmap.GetPixel(175, y), bitmap.GetPixel(20, y));
        }

        [Fact]
        public void EndInsertShowsEveryCardAddedAfterBeginInsert()
        {
            TestPersoncardPanel panel = new TestPersoncardPanel();
            panel.BeginInsert();
            panel.Items.Add(new Personcard(Cards.Person("B", "", "", true, false, false, false)));
            panel.Items.Add(new Personcard(Cards.Person("A", "", "", false, true, false, false)));
            // Cards added between BeginInsert and EndInsert stay hidden.
            Assert.Equal("", Cards.Shown(panel));

            panel.EndInsert();
            // A shows first although it was added second and is only an editor.
            Assert.Equal("A B", Cards.Shown(panel));
        }
    }
}
