/*
 * Displays a set of person cards as a scrolling grid that the control paints itself, with a tool
 * strip for picking a sort order and a role filter. Cards live in the Items collection.
 * ApplyLimits copies the cards that pass the role filter into a display list, and Sort reorders
 * that list in place; painting, hit-testing and selection all index that display list.
 * CalculateLayout turns the client size into cards per row and visible rows and sets up the scroll
 * bar, whose value is the first visible row. Adding a card rebuilds the display list at once
 * unless BeginInsert has been called, in which case EndInsert does the rebuild once at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using BibWormNG.DefaultUI;
using System.Windows.Forms;
using BibWormNG.APILibrary;

namespace BibWormNG.DefaultUI
{
    /// <summary>
    /// Cards are selected with the left mouse button and dragged out as a Link drop; a subclass can
    /// replace the card rendering through DrawItem.
    /// </summary>
    public class PersoncardPanel : System.Windows.Forms.UserControl
    {

        #region Member variablen
        protected SettingsProvider _mySettingsProvider;
        /// <summary>
        /// Every card owned by the panel, in insertion order; the display list is rebuilt from it,
        /// and nothing here writes the display order back into it.
        /// </summary>
        protected PersoncardCollection _items;
        /// <summary>
        /// Cards currently shown, filtered by role and sorted. Indices held in _selectedIndex,
        /// passed as DrawItemEventArgs.Index and returned by IndexFromPoint all refer to this list,
        /// not to _items.
        /// </summary>
        protected ArrayList _displayingItems = new ArrayList();
        protected PersoncardPanel.SortModes _sortMode;
        protected BibWormNG.APILibrary.PersonCollection.RequiredPersonRole _roleLimit = BibWormNG.APILibrary.PersonCollection.RequiredPersonRole.rpNone;
        protected PersoncardPanel.LimitType _limitType;
        protected string _currentTable = "all";
        protected string _limit = "";
        /// <summary>
        /// While true, CardAdded does no layout or refiltering and mouse clicks do not change the
        /// selection; BeginInsert sets it and EndInsert clears it.
        /// </summary>
        protected bool _bulkInsert = false;
        /// <summary>
        /// Number of whole card rows that fit in the client height, computed by CalculateLayout; it
        /// is also the scroll bar's LargeChange.
        /// </summary>
        protected int _displayedRowsCount = 0;
        /// <summary>
        /// First visible row, taken from the scroll bar value; OnPaint starts drawing at card
        /// _topRow * _cardsPerRow.
        /// </summary>
        protected int _topRow = 0;
        /// <summary>
        /// One past the last visible row; the scroll handler clamps it to _totalRows.
        /// </summary>
        protected int _bottomRow = 0;
        /// <summary>
        /// Rows needed for all cards, ceil(count / _cardsPerRow); the scroll bar maximum is one
        /// less than this.
        /// </summary>
        protected int _totalRows = 1;
        /// <summary>
        /// Whole columns that fit across the width; it can be 0 on a very narrow control, which
        /// CalculateLayout checks before dividing by it.
        /// </summary>
        protected int _cardsPerRow = 1;
        /// <summary>
        /// Card size and spacing in pixels. Painting, layout and IndexFromPoint all derive
        /// positions from these three values, so changing one moves the hit areas as well as the
        /// drawing.
        /// </summary>
        protected int _cardWidth = 165;
        protected int _cardHeight = 74;
        protected int _padding = 3;
        /// <summary>
        /// Position of the selected card in _displayingItems, or -1 for none. Sort and ApplyLimits
        /// reset it to -1 because reordering or refiltering makes the old position meaningless.
        /// </summary>
        protected int _selectedIndex = -1;
        /// <summary>
        /// The card chosen by the last click or SelectedIndex assignment, returned by SelectedItem.
        /// </summary>
        private Personcard _selectedCard;
        #endregion
        #region Designervariablen
        private System.Windows.Forms.ToolStrip personcardPanelToolStrip;
        private System.Windows.Forms.ToolStripDropDownButton limitsButton;
        private System.Windows.Forms.ToolStripMenuItem limitToNone;
        private System.Windows.Forms.ToolStripMenuItem limitToAuthors;
        private System.Windows.Forms.ToolStripMenuItem limitToEditors;
        private System.Windows.Forms.ToolStripMenuItem limitToPerformers;
        private System.Windows.Forms.ToolStripMenuItem limitToContacts;
        private VScrollBar vScrollBar;
        private System.ComponentModel.IContainer components = null;
        #endregion


        #region Konstruktoren/Destruktoren

        /// <summary>
        /// Builds the designer controls first, because the scroll bar hooks below need vScrollBar
        /// to exist. It then creates the card collection with this panel as its owner and computes
        /// the initial layout.
        /// </summary>
        public PersoncardPanel()
            : base()
        {
            InitializeComponent();

            _items = new PersoncardCollection(this);
            _items.CardAdded += new PersoncardCollection.CardAddedEventHandler(Items_CardAdded);
            this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(vScrollBar_Scroll);
            this.vScrollBar.ValueChanged += new System.EventHandler(vScrollBar_ValueChanged);
            CalculateLayout();
        }

        /// <summary>
        /// Moves the visible window when the scroll bar moves. The value is the top row, and the
        /// bottom row is that plus the number of visible rows, capped at the total. For example,
        /// with 10 rows in total and 4 visible, a value of 8 gives 12, which is clamped to 10.
        /// Child controls are invalidated too, so the whole surface repaints.
        /// </summary>
        private void vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            _topRow = this.vScrollBar.Value;
            _bottomRow = _topRow + _displayedRowsCount;
            if (_bottomRow > _totalRows)
            {
                _bottomRow = _totalRows;
            }
            this.Invalidate(this.ClientRectangle, true);
        }

        private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {

        }

        /// <summary>
        /// Each single add outside a bulk insert recomputes the layout without an extra repaint,
        /// then rebuilds and resorts the whole display list. Adding n cards this way costs n full
        /// rebuilds, so wrap large loads in BeginInsert and EndInsert.
        /// </summary>
        private void Items_CardAdded(object sender, CardAddedEventArgs e)
        {

            if (!_bulkInsert)
            {
                CalculateLayout(false);
                ApplyLimits();
            }
        }

        /// <summary>
        /// Reorders _displayingItems in place by the current sort mode. The selection is dropped
        /// first because the selected card will generally move to another position. Lists of zero
        /// or one card are left as they are but are still repainted.
        /// </summary>
        protected void Sort()
        {
            if (_selectedIndex > -1)
            {
                ((Personcard)_displayingItems[_selectedIndex]).Selected = false;
                _selectedIndex = -1;
            }
            if (_displayingItems.Count > 1)
            {
                switch (_sortMode)
                {
                    case PersoncardPanel.SortModes.ByName:
                        QuickSortByName(0, _displayingItems.Count - 1);
                        break;
                    case PersoncardPanel.SortModes.ByYearOfBirth:
                        this.QuickSortByYearOfBirth(0, _displayingItems.Count - 1);
                        break;
                    case PersoncardPanel.SortModes.ByYearOfDeath:
                        this.QuickSortByYearOfDeath(0, _displayingItems.Count - 1);
                        break;
                }
            }
            this.Invalidate(this.ClientRectangle, false);

        }

        /// <summary>
        /// Recursive quicksort on a text key built from surname, first name, birth year and death
        /// year, joined by spaces. A missing year becomes 9999, so undated entries sort after dated
        /// ones of the same name. For example, surname Mann, first name Thomas, born 1875 with no
        /// death year gives the key "Mann Thomas 1875 9999". Keys are compared as culture-aware,
        /// case-sensitive strings, so years are ordered by their text, not their numeric value.
        /// </summary>
        private void QuickSortByName(int left, int right)
        {
            int l = left;
            int r = right;
            // The middle element is the pivot. Its key is built once, while each scanned card's
            // key is rebuilt on every comparison.
            Personcard pivotCard = (Personcard)_displayingItems[(left + right) / 2];
            string pivot = pivotCard.Person.Surname +" "+ pivotCard.Person.Firstname +" ";
            if (pivotCard.Person.Born == "")
                pivot += "9999 ";
            else
                pivot += pivotCard.Person.Born +" ";

            if (pivotCard.Person.Died == "")
                pivot += "9999";
            else
                pivot += pivotCard.Person.Died ;
            
            do
            {
                // Scans right from l until it finds a key not less than the pivot; the l < right
                // bound keeps the scan inside the range.
                while (l < right)
                {
                    Personcard currentCard = (Personcard)_displayingItems[l];
                    string current = currentCard.Person.Surname + " " + currentCard.Person.Firstname + " ";
                    if (currentCard.Person.Born == "")
                        current += "9999 ";
                    else
                        current += currentCard.Person.Born + " ";

                    if (currentCard.Person.Died == "")
                        current += "9999";
                    else
                        current += currentCard.Person.Died;
                        
                    if (string.Compare(current, pivot, false, System.Globalization.CultureInfo.CurrentCulture) >= 0)
                        break;
                    l++;
                } 
            
                // Scans left from r until it finds a key not greater than the pivot, stopping at
                // left.
                while (r > left)
                {
                    Personcard currentCard = (Personcard)_displayingItems[r];
                    string current = currentCard.Person.Surname + " " + currentCard.Person.Firstname + " ";
                    if (currentCard.Person.Born == "")
                        current += "9999 ";
                    else
                        current += currentCard.Person.Born + " ";

                    if (currentCard.Person.Died == "")
                        current += "9999";
                    else
                        current += currentCard.Person.Died;
                    
                    
                    if (string.Compare(current, pivot, false, System.Globalization.CultureInfo.CurrentCulture) <= 0)
                        break;
                    r--;
                }
              
                // Swaps the out-of-place pair and steps past both. When l and r cross, the range
                // splits into left..r and l..right.
                if (l <= r)
                {

                    Personcard temp = (Personcard)_displayingItems[l];

                    _displayingItems[l] = _displayingItems[r];
                    _displayingItems[r] = temp;
                    l++;
                    r--;
                }
            } while (l <= r);

            // Recurses only on sub-ranges with at least two elements; in the worst case the
            // recursion depth grows with the list size.
            if (left < r)
                QuickSortByName(left, r);
            if (l < right)
                QuickSortByName(l, right);
        }

        /// <summary>
        /// Same partitioning as QuickSortByName, but the key starts with the death year (9999 if
        /// missing), then surname, first name and birth year, e.g. "1955 Mann Thomas 1875". People
        /// without a death year therefore come last, and ties on the year fall back to name order.
        /// </summary>
        private void QuickSortByYearOfDeath(int left, int right)
        {
            int l = left;
            int r = right;
            Personcard pivotCard = (Personcard)_displayingItems[(left + right) / 2];
            string pivot = "";
            if (pivotCard.Person.Died == "")
                pivot +=  "9999";
            else
                pivot += pivotCard.Person.Died;
            pivot += " "+ pivotCard.Person.Surname +" "+ pivotCard.Person.Firstname +" ";
            if (pivotCard.Person.Born == "")
                pivot += "9999";
            else
                pivot += pivotCard.Person.Born;
            
            do
            {
                while (l < right)
                {
                    Personcard currentCard = (Personcard)_displayingItems[l];
                    string current = "";
                    if (currentCard.Person.Died == "")
                        current += "9999";
                    else
                        current += currentCard.Person.Died;
                    
                    current += " " + currentCard.Person.Surname + " " + currentCard.Person.Firstname + " ";
                    if (currentCard.Person.Born == "")
                        current += "9999";
                    else
                        current += currentCard.Person.Born;
                    
                    if (string.Compare(current, pivot, false, System.Globalization.CultureInfo.CurrentCulture) >= 0)
                        break;
                    l++;
                }
                while (r > left)
                {
                    Personcard currentCard = (Personcard)_displayingItems[r];
                    string current = "";
                    if (currentCard.Person.Died == "")
                        current += "9999";
                    else
                        current += currentCard.Person.Died;

                    current += " " + currentCard.Person.Surname + " " + currentCard.Person.Firstname + " ";
                    if (currentCard.Person.Born == "")
                        current += "9999";
                    else
                        current += currentCard.Person.Born;

                    
                    if (string.Compare(current, pivot, false, System.Globalization.CultureInfo.CurrentCulture) <= 0)
                        break;
                    r--;
                }
                if (l <= r)
                {
                    Personcard temp = (Personcard)_displayingItems[l];
                    _displayingItems[l] = _displayingItems[r];
                    _displayingItems[r] = temp;
                    l++;
                    r--;
                }
            } while (l <= r);
            if (left < r)
                QuickSortByYearOfDeath(left, r);
            if (l < right)
                QuickSortByYearOfDeath(l, right);
        }
        /// <summary>
        /// Same partitioning again, with the birth year leading the key, e.g. "1875 Mann Thomas
        /// 1955". Undated births collect at the end. Because years compare as text, a three-digit
        /// year such as "980" sorts after "1875".
        /// </summary>
        private void QuickSortByYearOfBirth(int left, int right)
        {
            int l = left;
            int r = right;
            Personcard pivotCard = (Personcard)_displayingItems[(left + right) / 2];
            string pivot = "";
            if (pivotCard.Person.Born == "")
                pivot += "9999";
            else
                pivot += pivotCard.Person.Born;
            pivot += " "+ pivotCard.Person.Surname +" "+ pivotCard.Person.Firstname +" ";
            if (pivotCard.Person.Died == "")
                pivot += "9999";
            else
                pivot += pivotCard.Person.Died;
            
            do
            {
                while (l < right)
                {
                    Personcard currentCard = (Personcard)_displayingItems[l];
                    string current = "";
                    if (currentCard.Person.Born == "")
                        current += "9999";
                    else
                        current += currentCard.Person.Born;
                    
                    current += " "+ currentCard.Person.Surname +" "+ currentCard.Person.Firstname +" ";
                    if (currentCard.Person.Died == "")
                        current += "9999";
                    else
                        current += currentCard.Person.Died;
                  
                    if (string.Compare(current, pivot, false, System.Globalization.CultureInfo.CurrentCulture) >= 0)
                        break;
                    l++;
                }
                while (r > left)
                {
                    Personcard currentCard = (Personcard)_displayingItems[r];
                    string current = "";

                    if (currentCard.Person.Born == "")
                        current += "9999";
                    else
                        current += currentCard.Person.Born;
                    current += " " + currentCard.Person.Surname + " " + currentCard.Person.Firstname + " ";
                    if (currentCard.Person.Died == "")
                        current += "9999";
                    else
                        current += currentCard.Person.Died;

                    if (string.Compare(current, pivot, false, System.Globalization.CultureInfo.CurrentCulture) <= 0)
                        break;
                    r--;
                }
                if (l <= r)
                {
                    Personcard temp = (Personcard)_displayingItems[l];
                    _displayingItems[l] = _displayingItems[r];
                    _displayingItems[r] = temp;
                    l++;
                    r--;
                }
            } while (l <= r);
            if (left < r)
                QuickSortByYearOfBirth(left, r);
            if (l < right)
                QuickSortByYearOfBirth(l, right);
        }

        protected bool IsMatch(int i)
        {
            return false;

        }

        /// <summary>
        /// Rebuilds _displayingItems from _items in collection order, keeping only cards whose
        /// person has the role named by _roleLimit. rpNone, like any value not listed in the
        /// switch, matches no case, so every card is kept. The selection is cleared before the list
        /// is emptied, because its index would otherwise point into the old list. The result is
        /// then sorted, which also repaints.
        /// </summary>
        public void ApplyLimits()
        {
            
            if (_selectedIndex > -1)
            {
                ((Personcard)_displayingItems[_selectedIndex]).Selected = false;
                _selectedIndex = -1;
            }
            _displayingItems.Clear();
            for (int p = 0; p < _items.Count; p++)
            {
                Personcard c = _items[p];
                switch (this._roleLimit)
                {
                    // continue skips the Add below and drops the card; break leaves the switch and
                    // keeps it.
                    case BibWormNG.APILibrary.PersonCollection.RequiredPersonRole.rpAuthor:
                        if (!c.Person.IsAuthor)
                            continue;
                        break;
                    case BibWormNG.APILibrary.PersonCollection.RequiredPersonRole.rpEditor:
                        if (!c.Person.IsEditor)
                            continue;
                        break;
                    
                    case BibWormNG.APILibrary.PersonCollection.RequiredPersonRole.rpPerformer:
                        if (!c.Person.IsPerformer)
                            continue;
                        break;
                    case BibWormNG.APILibrary.PersonCollection.RequiredPersonRole.rpContact:
                        if (!c.Person.IsContact)
                            continue;
                        break;
                }
                _displayingItems.Add(c);
            }
            
            Sort();
        }
        #endregion

        #region Eigenschaften
        public SettingsProvider SettingsProvider
        {
            get { return _mySettingsProvider; }
            set { _mySettingsProvider = value;  }
        }

        /// <summary>
        /// Adding to this collection raises CardAdded, which drives the rebuild in Items_CardAdded.
        /// </summary>
        public PersoncardCollection Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Setting the limit always rebuilds and resorts the display list, even when the value is
        /// unchanged.
        /// </summary>
        public BibWormNG.APILibrary.PersonCollection.RequiredPersonRole RoleLimits
        {
            get
            {
                return _roleLimit;
            }
            set
            {
                _roleLimit = value;
                ApplyLimits();
            }
        }

        /// <summary>
        /// Only a different mode triggers a resort; assigning the current mode does nothing.
        /// </summary>
        public SortModes SortMode
        {
            get
            {
                return _sortMode;
            }
            set
            {

                if (value != _sortMode)
                {
                    _sortMode = value;
                    this.Sort();
                }
            }
        }

        /// <summary>
        /// Index of the first visible row; IndexFromPoint uses it to map a screen row to a card
        /// row.
        /// </summary>
        public int TopRow
        {
            get { return _topRow; }
        }

        #endregion
        #region Eventhandler

        /// <summary>
        /// Draws only the cards between the first and last visible rows. With 2 cards per row,
        /// _topRow 3 and _bottomRow 6, cards 6 through 11 are drawn; the loop still walks the whole
        /// list and skips the rest. The column and row counters start at zero with the first drawn
        /// card, so the visible rows always begin at the top of the panel, just below the tool
        /// strip.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rc = this.ClientRectangle;
            rc = new Rectangle(rc.X + _padding, rc.Y + this.personcardPanelToolStrip.Height + _padding, this._cardWidth, this._cardHeight);
            int colCounter = 0;
            int rowCounter = 0;
            int topCard = _topRow * _cardsPerRow;
            int bottomCard = _bottomRow * _cardsPerRow -1 ;
            for (int i = 0; i < _displayingItems.Count; i++)
            {
               

                if (i >= topCard && i <= bottomCard)
                {

                    // Card origin: x = padding + col * (cardWidth + 2*padding) and y = toolstrip
                    // height + padding + row * cardHeight + 2*padding*(row + 1). With a 25 pixel
                    // tool strip and the default sizes, column 1 starts at x 174, row 0 at y 34
                    // and row 1 at y 114.
                    Rectangle cardRectangle = new Rectangle(rc.X + (rc.Width * colCounter) + (2 * _padding) * colCounter, rc.Y + (rc.Height * rowCounter) + (2 * _padding) * (rowCounter + 1), rc.Width, rc.Height);
                    colCounter++;
                    if (colCounter == this._cardsPerRow)
                    {
                        colCounter = 0;
                        rowCounter++;
                    }
                    // The card's own Selected flag decides the draw state. i is passed as the
                    // index so a handler can look the card up in the display list.
                    System.Windows.Forms.DrawItemEventArgs ie = null;
                    if (((Personcard)_displayingItems[i]).Selected)
                    {
                        ie = new System.Windows.Forms.DrawItemEventArgs(e.Graphics
                                                    , this.Font
                                                    , cardRectangle
                                                    , i
                                                    , System.Windows.Forms.DrawItemState.Selected);
                    }
                    else
                    {
                        ie = new System.Windows.Forms.DrawItemEventArgs(e.Graphics
                                                    , this.Font
                                                    , cardRectangle
                                                    , i
                                                    , System.Windows.Forms.DrawItemState.None);
                    }
                    
                    this.OnDrawItem(ie);
                }
            }

        }

        /// <summary>
        /// Card chosen by the last click or SelectedIndex assignment; null after a click on empty
        /// space.
        /// </summary>
        public Personcard SelectedItem
        {
            get
            {
                return this._selectedCard;
            }
        }

        /// <summary>
        /// Lets a subclass take over card drawing; the event is protected, so only derived classes
        /// can subscribe.
        /// </summary>
        protected delegate void DrawItemEventHandler(object sender, System.Windows.Forms.DrawItemEventArgs e);

        protected event DrawItemEventHandler DrawItem;

        /// <summary>
        /// Hands each card to DrawItem subscribers if there are any, and then no default drawing
        /// happens at all. Otherwise it paints the default card: a rounded outline filled with a
        /// diagonal gradient, a row of four 20 pixel role squares, the photo below them at the
        /// left, and the person's name in bold to the right of the photo.
        /// </summary>
        protected void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
        {
            if (this.DrawItem != null)
            {
                this.DrawItem(this, e);
            }
            else
            {
                Personcard p = (Personcard)_displayingItems[e.Index];

                e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                // Four 10 by 10 boxes sit in the corners. The quarter arcs through them, added
                // clockwise from the top left and closed, form a rounded rectangle with a 5 pixel
                // corner radius.
                Rectangle outerRoundedRectTopLeft = new Rectangle(e.Bounds.X, e.Bounds.Y, 10, 10);
                Rectangle outerRoundedRectTopRight = new Rectangle(e.Bounds.X + e.Bounds.Width - 10, e.Bounds.Y, 10, 10);
                Rectangle outerRoundedRectBottomRight = new Rectangle(e.Bounds.X + e.Bounds.Width - 10, e.Bounds.Y + e.Bounds.Height - 10, 10, 10);
                Rectangle outerRoundedRectBottomLeft = new Rectangle(e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 10, 10, 10);

                System.Drawing.Drawing2D.GraphicsPath borderPath = new System.Drawing.Drawing2D.GraphicsPath();
                borderPath.AddArc(outerRoundedRectTopLeft, 180, 90);
                borderPath.AddArc(outerRoundedRectTopRight, 270, 90);
                borderPath.AddArc(outerRoundedRectBottomRight, 0, 90);
                borderPath.AddArc(outerRoundedRectBottomLeft, 90, 90);
                borderPath.CloseFigure();
                Rectangle rcAuthorType = new Rectangle(e.Bounds.X + this._padding, e.Bounds.Y+  this._padding, 86, e.Bounds.Height);
                // Role squares are 20 pixels wide and step by 22, leaving a 2 pixel gap; from left
                // to right they are author, editor, performer and contact.
                Rectangle rcAuthorTypeAuthor = new Rectangle(rcAuthorType.X, rcAuthorType.Y, 20, 20);
                Rectangle rcAuthorTypeEditor = new Rectangle(rcAuthorTypeAuthor.X + 22, rcAuthorTypeAuthor.Y , 20, 20);
                Rectangle rcAuthorTypePerformer = new Rectangle(rcAuthorTypeEditor.X + 22, rcAuthorTypeEditor.Y , 20, 20);
                Rectangle rcAuthorTypeContact = new Rectangle(rcAuthorTypePerformer.X + 22, rcAuthorTypeEditor.Y , 20, 20);
                Rectangle rcText = new Rectangle(rcAuthorTypeContact.X + 22, rcAuthorTypeContact.Y, e.Bounds.Width - 88 - 6, 20);
                // The photo area starts below the role row plus two paddings and is 48 pixels
                // wide; on a 74 pixel card it is 74 - 26 - 3 = 45 pixels tall.
                Rectangle rcPhoto = new Rectangle(rcAuthorType.X, e.Bounds.Y + 20 + 2 * this._padding, 48, e.Bounds.Height - (20 + 2 * this._padding) - this._padding); 
                // The name area fills the rest of the width, 165 - 9 - 48 = 108 pixels for the
                // default card, and has the same height as the photo.
                Rectangle rcName = new Rectangle(rcPhoto.X + rcPhoto.Width + this._padding, rcPhoto.Y, e.Bounds.Width - 3 * this._padding - rcPhoto.Width , rcPhoto.Height ); 

                StringFormat sf = new StringFormat();
                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = StringAlignment.Center;
                StringFormat sf2 = new StringFormat();
                sf2.Alignment = StringAlignment.Near;
                sf2.LineAlignment = StringAlignment.Center;
                Font f = new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Bold);

                // Highlight only for bookcard clicked
                if (p.Selected)
                {
                    // Selected cards get a focus rectangle and a blue gradient, unselected cards a
                    // yellow one; each brush is disposed right after the fill.
                    e.DrawFocusRectangle();
                    System.Drawing.Drawing2D.LinearGradientBrush fill = new System.Drawing.Drawing2D.LinearGradientBrush(e.Bounds, System.Drawing.Color.FromArgb(255, 211, 212, 255), System.Drawing.Color.FromArgb(255, 132, 135, 248), 225f);
                    e.Graphics.FillPath(fill, borderPath);
                    fill.Dispose();
                }
                else
                {
                    System.Drawing.Drawing2D.LinearGradientBrush fill = new System.Drawing.Drawing2D.LinearGradientBrush(e.Bounds, Color.LemonChiffon, Color.FromArgb(255, 255, 251, 140), 225f);
                    e.Graphics.FillPath(fill, borderPath);
                    fill.Dispose();
                }
                
                // Each role flag of the card outlines its own square in its own colour, so a card
                // can show any combination of the four.
                if (p.IsAuthor)
                    e.Graphics.DrawRectangle(Pens.Pink, rcAuthorTypeAuthor );
                if (p.IsEditor)
                    e.Graphics.DrawRectangle(Pens.Red, rcAuthorTypeEditor);
                if (p.IsPerformer)
                    e.Graphics.DrawRectangle(Pens.Blue, rcAuthorTypePerformer);
                if (p.IsContact)
                    e.Graphics.DrawRectangle(Pens.Turquoise, rcAuthorTypeContact);

                // Hauptzeilentext                              
                SolidBrush textBrush = new SolidBrush((p.Selected?Color.White:this.ForeColor));
                // The name text comes from the person's ToString and is left aligned and
                // vertically centred in the name area. The bold font is built from the control
                // font on every call and disposed below.
                e.Graphics.DrawString(p.Person.ToString(), f, textBrush, rcName, sf2);
              
                // The photo is optional; it is stretched to fill the photo area without keeping
                // its aspect ratio.
                if (p.Person.Photo != null)
                {
                    e.Graphics.DrawImage(p.Person.Photo, rcPhoto);
                }

                // The remaining GDI objects for this card are disposed here, since this runs once
                // per visible card on every paint.
                borderPath.Dispose();
                sf.Dispose();
                sf2.Dispose();
                f.Dispose();
                textBrush.Dispose();
            }
        }
        #endregion



        /// <summary>
        /// Recomputes the layout and repaints.
        /// </summary>
        protected void CalculateLayout()
        {
            CalculateLayout(true);
        }
        /// <summary>
        /// Fits cards into the client area and sets up the scroll bar. The usable width is the
        /// client width minus 18 pixels and one padding, divided by the card width plus padding. A
        /// 439 pixel wide control gives 418 / 168, so 2 cards per row, and a height of 330 divided
        /// by 77 gives 4 visible rows. Nine cards then need ceil(9 / 2) = 5 rows.
        /// </summary>
        protected void CalculateLayout(bool redraw)
        {
            int widthOfColumn = this._cardWidth + this._padding;
            int heightOfRow = this._cardHeight + this._padding;
            int clientWidth;
            int clientHeight;

            Rectangle rc = this.ClientRectangle;
            clientWidth = rc.Width - 18 - this._padding;
            clientHeight = this.ClientRectangle.Height;

            _cardsPerRow = Convert.ToInt32(Math.Floor(Convert.ToDouble(clientWidth) / Convert.ToDouble(widthOfColumn)));
            _displayedRowsCount = Convert.ToInt32(Math.Floor(Convert.ToDouble(clientHeight) / Convert.ToDouble(heightOfRow)));
            _bottomRow = _topRow + _displayedRowsCount;
			if((this._items != null) && (_cardsPerRow > 0))
			{
				_totalRows = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(this._items.Count) / Convert.ToDouble(_cardsPerRow)));
				if (_totalRows > 0)
				{
					// The value is pulled into the new range before the new maximum is set, so it
					// never lies above the maximum.
					if (this.vScrollBar.Value > (_totalRows - 1))
					{
						this.vScrollBar.Value = (_totalRows - 1);
					}
					this.vScrollBar.Maximum = _totalRows - 1;
				}
				else
				{
					// With no cards, the scroll bar and the top row are reset to the start.
					this.vScrollBar.Value = 0;
					_topRow = 0;
					this.vScrollBar.Maximum = 0;
				}
				this.vScrollBar.Minimum = 0;
				// With a single row or none there is nothing to scroll, so the bar is hidden.
				if (this.vScrollBar.Maximum == this.vScrollBar.Minimum)
				{
					this.vScrollBar.Hide();
				}
				else
				{
					this.vScrollBar.Show();
				}
				this.vScrollBar.SmallChange = 1;
				// A page step scrolls one screen of rows. With Maximum at totalRows - 1, the
				// scroll bar lets the user reach at most Maximum - LargeChange + 1, so 5 rows with
				// 4 visible allow a top row of at most 1, which puts the last row at the bottom.
				this.vScrollBar.LargeChange = _displayedRowsCount;
			}
            if (redraw)
            {
                this.Invalidate(this.ClientRectangle, true);
                
            }

                

        }
        /// <summary>
        /// Layout is recomputed before the base handler, so Resize subscribers already see the new
        /// cards-per-row and row counts.
        /// </summary>
        protected override void OnResize(System.EventArgs e)
        {
            CalculateLayout();
            base.OnResize(e);
        }

        /// <summary>
        /// A single left click on a card first updates the selection through OnMouseClick, then
        /// starts a drag that offers the card as a Link; DoDragDrop does not return until the drag
        /// ends. Any other single press goes to OnMouseClick, and a multiple click goes to
        /// OnMouseDoubleClick.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Mousebutton
            int i = this.IndexFromPoint(e.Location);
            if (e.Button == System.Windows.Forms.MouseButtons.Left && i > -1 && i < _displayingItems.Count && e.Clicks == 1) 
            {
                this.OnMouseClick(e);
                this.DoDragDrop((Personcard)_displayingItems[i], System.Windows.Forms.DragDropEffects.Link);
            }
            else
            {
                if (e.Clicks == 1)
                {
                    this.OnMouseClick(e);
                }
                else
                {
                    if (e.Clicks > 1)
                        this.OnMouseDoubleClick(e);
                }
            }
        }

        /// <summary>
        /// Selects the card under the pointer, or clears the selection when no card is hit, and
        /// raises SelectedIndexChanged either way before repainting. During a bulk insert, clicks
        /// are ignored entirely, including the base MouseClick event.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (!_bulkInsert)
            {
                int i = this.IndexFromPoint(e.Location);
                if (_selectedIndex > -1)
                {
                    ((Personcard)_displayingItems[_selectedIndex]).Selected = false;
                }
                if (i > -1 & i < _items.Count)
                {
                    Personcard c = (Personcard)_displayingItems[i];
                    c.Selected = true;
                    _selectedIndex = i;
                    _selectedCard = c;
                    this.OnSelectedIndexChanged(new System.EventArgs());
                }
                else
                {
                    _selectedIndex = -1;
                    _selectedCard = null;
                    this.OnSelectedIndexChanged(new System.EventArgs());
                }
                base.OnMouseClick(e);
                this.Invalidate();
            }
        }

        private void RefreshContexts(int index)
        {
            Personcard c =_items[index];

        }
        /// <summary>
        /// Assigning deselects the previous card, stores the new index and card, and raises
        /// SelectedIndexChanged even when the value did not change. -1 clears the selection; any
        /// other value must be a valid index into the display list.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {

                if (_selectedIndex > -1)
                {
                    ((Personcard)_displayingItems[_selectedIndex]).Selected = false;
                }
                _selectedIndex = value;
                _selectedCard = value > -1 ? (Personcard)_displayingItems[value] : null;
                if (_selectedIndex > -1)
                {
                    ((Personcard)_displayingItems[_selectedIndex]).Selected = true;
                }
                this.OnSelectedIndexChanged(new System.EventArgs());
            }
        }
        /// <summary>
        /// Maps a client point to a display-list index, or -1. Rows are cardHeight + 2*padding
        /// tall, starting below the tool strip and two paddings; columns are cardWidth + 2*padding
        /// wide from the left edge. With the defaults, a 25 pixel strip, 2 cards per row and top
        /// row 0, point (200, 130) gives row floor(99 / 80) = 1 and column floor(200 / 171) = 1, so
        /// index 3. Points past the last card, past the last column or below the visible rows
        /// return -1.
        /// </summary>
        private int IndexFromPoint(System.Drawing.Point point)
        {
            int relativeY = Convert.ToInt32(Math.Floor(Convert.ToDouble(point.Y - 2 * this._padding - this.personcardPanelToolStrip.Height) / Convert.ToDouble(_cardHeight + 2 * this._padding)));
            int targetRow = this.TopRow + relativeY;
            int targetCol = Convert.ToInt32(Math.Floor(Convert.ToDouble(point.X) / Convert.ToDouble(_cardWidth + 2 * this._padding)));
            int result = targetRow * this._cardsPerRow + targetCol;
            if (result >= this._items.Count || targetCol >= this._cardsPerRow || relativeY >= this._displayedRowsCount || result >= _displayingItems.Count)
                result = -1;
            return result;
        }

        /// <summary>
        /// Starts a batch of adds; until EndInsert, added cards do not trigger a rebuild and clicks
        /// do not change the selection.
        /// </summary>
        public void BeginInsert()
        {
            _bulkInsert = true;
        }

        /// <summary>
        /// Ends a batch: recalculates the layout for the new card count, then rebuilds, sorts and
        /// repaints the display list once. Calls must be paired, or the panel stays in bulk mode.
        /// </summary>
        public void EndInsert()
        {
            _bulkInsert = false;
            this.CalculateLayout(false);
            this.ApplyLimits();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);                     
        }

        /// <summary>
        /// Raised after every selection change made by a click or by SelectedIndex, including
        /// clearing the selection.
        /// </summary>
        public delegate void SelectedIndexChangedEventHandler(object  sender, System.EventArgs e);

        public event SelectedIndexChangedEventHandler SelectedIndexChanged;

        protected virtual void OnSelectedIndexChanged(System.EventArgs e)
        {
            if (this.SelectedIndexChanged != null)
            {
                this.SelectedIndexChanged(this, e);
            }
        }

        public delegate void SelectedContextChangedEventHandler(object sender, SelectedContextChangedEventArgs e);

        public event SelectedContextChangedEventHandler SelectedContextChanged;

        protected virtual void OnSelectedContextChanged(SelectedContextChangedEventArgs e)
        {
            if (SelectedContextChanged != null)
                SelectedContextChanged(this, e);
        }


        /// <summary>
        /// Sets the drop effect the pointer shows. Files or links dragged in from outside can be
        /// linked only while over a card and are refused elsewhere. Bibliographical entries are
        /// moved when the Shift key (key state bit 4) is held and the source allows moving, and
        /// copied otherwise. Any other data is refused.
        /// </summary>
        protected override void OnDragOver(System.Windows.Forms.DragEventArgs drgevent)
        {
            if (drgevent.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop) || drgevent.Data.GetDataPresent("UniformResourceLocator"))
            {
                // DragEventArgs carries screen coordinates, so they are converted to client
                // coordinates before hit-testing.
                int i = this.IndexFromPoint(this.PointToClient(new System.Drawing.Point(drgevent.X, drgevent.Y)));
                if (i > -1)
                {
                    drgevent.Effect = System.Windows.Forms.DragDropEffects.Link;
                }
                else
                {
                    drgevent.Effect = System.Windows.Forms.DragDropEffects.None;
                }
            }
            else if (drgevent.Data.GetDataPresent("BibWorm.BibliographicalEntry"))
            {
                if ((drgevent.KeyState & 4) == 4 && (drgevent.AllowedEffect & System.Windows.Forms.DragDropEffects.Move) == System.Windows.Forms.DragDropEffects.Move)
                {
                    drgevent.Effect = System.Windows.Forms.DragDropEffects.Move;
                }
                else
                {
                    drgevent.Effect = System.Windows.Forms.DragDropEffects.Copy;
                }
            }
            else
            {
                drgevent.Effect = System.Windows.Forms.DragDropEffects.None;
            }
            base.OnDragOver(drgevent);
        }

        protected override void OnDragDrop(System.Windows.Forms.DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
        }

        #region Designercode
        /// <summary>
        /// Releases the designer components, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated setup of the tool strip with the sort and limit menus and the
        /// right-docked scroll bar. "by Name" and "none" start checked, matching the default sort
        /// mode and role limit. The sort items toggle their own check, while limitTo_Click sets the
        /// checks on the limit items.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PersoncardPanel));
            this.personcardPanelToolStrip = new System.Windows.Forms.ToolStrip();
            this.sortButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.sortByName = new System.Windows.Forms.ToolStripMenuItem();
            this.sortByBirth = new System.Windows.Forms.ToolStripMenuItem();
            this.sortByDeath = new System.Windows.Forms.ToolStripMenuItem();
            this.limitsButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.limitToNone = new System.Windows.Forms.ToolStripMenuItem();
            this.limitToAuthors = new System.Windows.Forms.ToolStripMenuItem();
            this.limitToEditors = new System.Windows.Forms.ToolStripMenuItem();
            this.limitToPerformers = new System.Windows.Forms.ToolStripMenuItem();
            this.limitToContacts = new System.Windows.Forms.ToolStripMenuItem();
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.personcardPanelToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // personcardPanelToolStrip
            // 
            this.personcardPanelToolStrip.AllowMerge = false;
            this.personcardPanelToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.personcardPanelToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sortButton,
            this.limitsButton});
            this.personcardPanelToolStrip.Location = new System.Drawing.Point(0, 0);
            this.personcardPanelToolStrip.Name = "personcardPanelToolStrip";
            this.personcardPanelToolStrip.Size = new System.Drawing.Size(439, 25);
            this.personcardPanelToolStrip.TabIndex = 1;
            this.personcardPanelToolStrip.Text = "toolStrip1";
            // 
            // sortButton
            // 
            this.sortButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.sortButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sortByName,
            this.sortByBirth,
            this.sortByDeath});
            this.sortButton.Image = ((System.Drawing.Image)(resources.GetObject("sortButton.Image")));
            this.sortButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.sortButton.Name = "sortButton";
            this.sortButton.Size = new System.Drawing.Size(40, 22);
            this.sortButton.Text = "Sort";
            // 
            // sortByName
            // 
            this.sortByName.Checked = true;
            this.sortByName.CheckOnClick = true;
            this.sortByName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.sortByName.Name = "sortByName";
            this.sortByName.Size = new System.Drawing.Size(166, 22);
            this.sortByName.Text = "by &Name";
            this.sortByName.Click += new System.EventHandler(this.sortByName_Click);
            // 
            // sortByBirth
            // 
            this.sortByBirth.CheckOnClick = true;
            this.sortByBirth.Name = "sortByBirth";
            this.sortByBirth.Size = new System.Drawing.Size(166, 22);
            this.sortByBirth.Text = "by year of &birth";
            this.sortByBirth.Click += new System.EventHandler(this.sortByBirth_Click);
            // 
            // sortByDeath
            // 
            this.sortByDeath.CheckOnClick = true;
            this.sortByDeath.Name = "sortByDeath";
            this.sortByDeath.Size = new System.Drawing.Size(166, 22);
            this.sortByDeath.Text = "by year of &death";
            this.sortByDeath.Click += new System.EventHandler(this.sortByDeath_Click);
            // 
            // limitsButton
            // 
            this.limitsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.limitsButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.limitToNone,
            this.limitToAuthors,
            this.limitToEditors,
            this.limitToPerformers,
            this.limitToContacts});
            this.limitsButton.Image = ((System.Drawing.Image)(resources.GetObject("limitsButton.Image")));
            this.limitsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.limitsButton.Name = "limitsButton";
            this.limitsButton.Size = new System.Drawing.Size(37, 22);
            this.limitsButton.Text = "&Limits";
            // 
            // limitToNone
            // 
            this.limitToNone.Checked = true;
            this.limitToNone.CheckState = System.Windows.Forms.CheckState.Checked;
            this.limitToNone.Name = "limitToNone";
            this.limitToNone.Size = new System.Drawing.Size(166, 22);
            this.limitToNone.Text = "&none";
            this.limitToNone.Click += new System.EventHandler(this.limitTo_Click);
            // 
            // limitToAuthors
            // 
            this.limitToAuthors.Name = "limitToAuthors";
            this.limitToAuthors.Size = new System.Drawing.Size(166, 22);
            this.limitToAuthors.Text = "&authors";
            this.limitToAuthors.Click += new System.EventHandler(this.limitTo_Click);
            // 
            // limitToEditors
            // 
            this.limitToEditors.Name = "limitToEditors";
            this.limitToEditors.Size = new System.Drawing.Size(166, 22);
            this.limitToEditors.Text = "&editors";
            this.limitToEditors.Click += new System.EventHandler(this.limitTo_Click);
            // 
            // limitToPerformers
            // 
            this.limitToPerformers.Name = "limitToPerformers";
            this.limitToPerformers.Size = new System.Drawing.Size(166, 22);
            this.limitToPerformers.Text = "&performers";
            this.limitToPerformers.Click += new System.EventHandler(this.limitTo_Click);
            // 
            // limitToContacts
            // 
            this.limitToContacts.Name = "limitToContacts";
            this.limitToContacts.Size = new System.Drawing.Size(166, 22);
            this.limitToContacts.Text = "&contacts";
            this.limitToContacts.Click += new System.EventHandler(this.limitTo_Click);
            // 
            // vScrollBar
            // 
            this.vScrollBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBar.Location = new System.Drawing.Point(423, 25);
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(16, 305);
            this.vScrollBar.TabIndex = 2;
            // 
            // PersoncardPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.vScrollBar);
            this.Controls.Add(this.personcardPanelToolStrip);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(60, 100);
            this.Name = "PersoncardPanel";
            this.Size = new System.Drawing.Size(439, 330);
            this.personcardPanelToolStrip.ResumeLayout(false);
            this.personcardPanelToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #region Enumerationen
        public enum LimitType
        {
            None = 0, Context, PrimaryLiterature, SecondaryLiterature, Category
        }
        /// <summary>
        /// The member order matches the three cases in Sort; ByName, the default value, is the mode
        /// _sortMode starts with.
        /// </summary>
        public enum SortModes
        {
            ByName, ByYearOfBirth, ByYearOfDeath
        }
        #endregion
        private System.Windows.Forms.ToolStripDropDownButton sortButton;
        private System.Windows.Forms.ToolStripMenuItem sortByName;
        private System.Windows.Forms.ToolStripMenuItem sortByBirth;
        private System.Windows.Forms.ToolStripMenuItem sortByDeath;

        /// <summary>
        /// Clicking a sort item checks it through CheckOnClick. The handler changes the mode, which
        /// resorts only when the mode differs, and unchecks the other two items.
        /// </summary>
        private void sortByName_Click(object sender, EventArgs e) {
            this.SortMode = SortModes.ByName;
            this.sortByBirth.Checked = false;
            this.sortByDeath.Checked = false;
        }

        private void sortByBirth_Click(object sender, EventArgs e) {
            this.SortMode = SortModes.ByYearOfBirth;
            this.sortByName.Checked = false;
            this.sortByDeath.Checked = false;
        }

        private void sortByDeath_Click(object sender, EventArgs e) {
            this.SortMode = SortModes.ByYearOfDeath;
            this.sortByName.Checked = false;
            this.sortByBirth.Checked = false;
        }

        /// <summary>
        /// The position of the clicked item in the Limits menu is cast to RequiredPersonRole, so
        /// the menu order none, authors, editors, performers, contacts has to match that enum's
        /// numeric values; the setter then rebuilds the display list. The limit items have no
        /// CheckOnClick, so the loop checks exactly the clicked item and unchecks the rest.
        /// </summary>
        private void limitTo_Click(object sender, EventArgs e) {
            this.RoleLimits = (BibWormNG.APILibrary.PersonCollection.RequiredPersonRole) this.limitsButton.DropDownItems.IndexOf((System.Windows.Forms.ToolStripItem) sender);
            foreach (System.Windows.Forms.ToolStripMenuItem limit in this.limitsButton.DropDownItems)
                limit.Checked = limit == sender;
        }
    }
}
