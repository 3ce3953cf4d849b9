using System;
using System.Drawing;
using System.Windows.Forms;
using BibWormNG.APILibrary;
using BibWormNG.DefaultUI;

namespace BibWormNG.Tests
{
    /// <summary>A BookcardPanel that the tests click, type into and draw as a user would.</summary>
    public class TestBookcardPanel : BookcardPanel
    {
        public TestBookcardPanel()
        {
            // The fixed click points of BookcardPoint and Shown are pixel offsets meant for a
            // panel of this size.
            Size = new Size(650, 400);
        }

        public void ClickAt(Point point)
        {
            // A single left click with no wheel movement, raised directly so no window or message
            // loop is needed.
            OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
        }

        public void Press(Keys keys)
        {
            // Only the key-up handler is raised; no key-down precedes it.
            OnKeyUp(new KeyEventArgs(keys));
        }

        /// <summary>The effect that dragging data over the screen point gets.</summary>
        public DragDropEffects EffectOfDragOver(IDataObject data, Point screenPoint)
        {
            // Key state 0 means no mouse button or modifier key is held. The effect starts as
            // None, so None is returned unless OnDragOver sets it.
            DragEventArgs drag = new DragEventArgs(data, 0, screenPoint.X, screenPoint.Y, DragDropEffects.All, DragDropEffects.None);
            OnDragOver(drag);
            return drag.Effect;
        }
    }

    /// <summary>A PersoncardPanel that the tests click.</summary>
    public class TestPersoncardPanel : PersoncardPanel
    {
        public TestPersoncardPanel()
        {
            Size = new Size(200, 500);
        }

        public void ClickAt(Point point)
        {
            OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
        }
    }

    public static class Cards
    {
        public static BibliographicalItem Item(string title, string author, string year, BibliographicalItem.ItemType type, bool primary, params string[] contexts)
        {
            BibliographicalItem item = new BibliographicalItem();
            // The title also serves as the item's ID.
            item.ID = title;
            item.TitlePublication = new Publication(title);
            // The author gets only a surname, with no years and no role flags.
            item.Authors.Add(Person(author, "", "", false, false, false, false));
            item.Year = year;
            item.BibliographicalItemType = type;
            item.IsPrimaryLiterature = primary;
            item.Category = new Category();
            foreach (string context in contexts)
                item.Contexts.Add(new Context(context));
            return item;
        }

        public static Person Person(string surname, string born, string died, bool author, bool editor, bool performer, bool contact)
        {
            Person person = new Person();
            person.Surname = surname;
            person.Born = born;
            person.Died = died;
            person.IsAuthor = author;
            person.IsEditor = editor;
            person.IsPerformer = performer;
            person.IsContact = contact;
            return person;
        }

        public static TestBookcardPanel Panel(params BibliographicalItem[] items)
        {
            TestBookcardPanel panel = new TestBookcardPanel();
            foreach (BibliographicalItem item in items)
                panel.Items.Add(new Bookcard(item));
            return panel;
        }

        public static TestPersoncardPanel Panel(params Person[] persons)
        {
            TestPersoncardPanel panel = new TestPersoncardPanel();
            foreach (Person person in persons)
                panel.Items.Add(new Personcard(person));
            return panel;
        }

        /// <summary>Inside the shown bookcard at index: two cards a row, below the tool strip.</summary>
        public static Point BookcardPoint(int index)
        {
            // Columns are 306 pixels apart and rows 111 apart. 40 keeps the point below the tool
            // strip. For example, index 3 gives (20 + 306, 40 + 111) = (326, 151).
            return new Point(20 + 306 * (index % 2), 40 + 111 * (index / 2));
        }

        /// <summary>Inside the lower part of the shown personcard at index: one card a row.</summary>
        public static Point PersoncardPoint(int index)
        {
            // Rows are 80 pixels apart, and 25 + 9 + 70 reaches the lower part of the card. Index
            // 0 gives y = 104; index 2 gives y = 264.
            return new Point(20, 25 + 9 + 70 + 80 * index);
        }

        /// <summary>The titles of the shown bookcards, in order, found by clicking each place.</summary>
        public static string Shown(TestBookcardPanel panel)
        {
            string shown = "";
            // Only six places are clicked, so only the first three rows are reported. Each click
            // also changes the panel's selection.
            for (int i = 0; i < 6; i++)
            {
                panel.ClickAt(BookcardPoint(i));
                // This relies on a click where no card is shown leaving SelectedItem null.
                // Otherwise the previous title would be added again.
                if (panel.SelectedItem != null)
                    shown += panel.SelectedItem.BibliographicalItem.Title + " ";
            }
            return shown.Trim();
        }

        /// <summary>The surnames of the shown personcards, in order, found by clicking each place.</summary>
        public static string Shown(TestPersoncardPanel panel)
        {
            string shown = "";
            for (int i = 0; i < 5; i++)
            {
                panel.ClickAt(PersoncardPoint(i));
                if (panel.SelectedItem != null)
                    shown += panel.SelectedItem.Person.Surname + " ";
            }
            return shown.Trim();
        }

        /// <summary>Draws the panel as the screen would, into the returned bitmap.</summary>
        public static Bitmap Draw(Control panel)
        {
            // The caller owns the returned bitmap and must dispose it.
            Bitmap bitmap = new Bitmap(panel.Width, panel.Height);
            panel.DrawToBitmap(bitmap, new Rectangle(0, 0, panel.Width, panel.Height));
            return bitmap;
        }

        /// <summary>Moves the panel's scroll bar so that row is the top row shown.</summary>
        public static void ScrollTo(Control panel, int row)
        {
            foreach (Control control in panel.Controls)
            {
                // Every direct VScrollBar child gets the row. A value outside Minimum..Maximum
                // throws ArgumentOutOfRangeException, and a panel without a scroll bar is left
                // unchanged.
                if (control is VScrollBar)
                    ((VScrollBar)control).Value = row;
            }
        }

        /// <summary>Clicks the entry of the panel's Sort menu that has this text.</summary>
        public static void SortBy(Control panel, string text)
        {
            Choose(panel, 0, text);
        }

        /// <summary>Clicks the entry of the panel's Limits menu that has this text.</summary>
        public static void LimitTo(Control panel, string text)
        {
            Choose(panel, 1, text);
        }

        private static void Choose(Control panel, int button, string text)
        {
            foreach (Control control in panel.Controls)
            {
                if (control is ToolStrip)
                {
                    // Index 0 is the Sort button and 1 is the Limits button. A missing item, or
                    // one that is not a drop-down button, throws.
                    ToolStripDropDownButton menu = (ToolStripDropDownButton)((ToolStrip)control).Items[button];
                    foreach (ToolStripItem entry in menu.DropDownItems)
                    {
                        // The text must match exactly, including the & mnemonic marker. If no
                        // entry matches, nothing is clicked and no error is raised.
                        if (entry.Text == text)
                            entry.PerformClick();
                    }
                }
            }
        }
    }
}
