/*
 * Shows a collection of bibliographical items as a scrolling grid of cards drawn by the control
 * itself, with a toolstrip for choosing the sort order and a type filter. Every card lives in
 * _items. ApplyLimits copies the cards that pass the current type limit into _displayingItems and
 * then sorts that list. Painting, hit testing, selection and clipboard copy all index into
 * _displayingItems, never into _items. CalculateLayout turns the client size into cards per row,
 * visible rows and scroll bar range. OnPaint turns the scroll position into a range of visible
 * indices. The default card drawing also stores each card's context and arrow rectangles, and
 * later clicks are tested against those rectangles.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Globalization;
using BibWormNG.APILibrary;
using System.ComponentModel.Design.Serialization;
using System.Resources;

namespace BibWormNG.DefaultUI
{
	public class BookcardPanel : UserControl
	{
		// settings provider
		protected ISettingsProvider _mySettingsProvider;
		
		/// <summary>
		/// The member order has to match the order of the items in the limits drop-down.
		/// limitTo_Click casts the menu index straight to this enum, so none=0, fixed=1, unfixed=2,
		/// fixed primary=3 and fixed secondary=4.
		/// </summary>
		public enum BibliographicalItemTypeLimits
		{
			None,
			FixedAll,
			UnfixedAll,
			FixedPrimary,
			FixedSecondary
		}	
		
		public enum LimitType
		{
			None,
			Context,
			PrimaryLiterature,
			SecondaryLiterature,
			Category
		}
		
		private IContainer components;
		private ToolStrip bookcardPanelToolStrip;
		private ToolStripDropDownButton limitsButton;
		private ToolStripMenuItem limitToNone;
		private ToolStripMenuItem limitToFixed;
		private ToolStripMenuItem limitToUnfixed;
		private ToolStripMenuItem limitToFixedPrimary;
		private ToolStripMenuItem limitToFixedSecondary;

		// the database this BookcardPanel is visualizing 
		protected BookcardCollection _items;

		// limits
		protected BibliographicalItemTypeLimits _typeLimits;

		// sort mode
		public enum SortModes
		{
			ByAuthor,
			ByYear,
			ByTitle,
			ByPrimarySecondaryAuthor,
			ByPrimarySecondaryTitle
		}

		/// <summary>
		/// Chooses the key that Sort orders _displayingItems by. It is changed through SortMode,
		/// which sorts again only when the value differs.
		/// </summary>
		protected SortModes _sortMode;

		// context limits
		protected LimitType _limitType;

		// view
		protected bool _bulkInsert;
		/// <summary>
		/// Number of whole card rows that fit in the client height, worked out by CalculateLayout.
		/// It is also used as the scroll bar's LargeChange and as the row limit in IndexFromPoint.
		/// </summary>
		protected int _displayedRowsCount;
		/// <summary>
		/// First visible row. It mirrors vScrollBar.Value, so scrolling by one moves a whole row of
		/// cards.
		/// </summary>
		protected int _topRow;
		/// <summary>
		/// Row bound used by OnPaint, which treats it as exclusive. It equals _topRow plus
		/// _displayedRowsCount and is clamped to _totalRows when the scroll bar moves.
		/// </summary>
		protected int _bottomRow;
		private System.Windows.Forms.VScrollBar vScrollBar;
		private System.Windows.Forms.ToolStripDropDownButton sortButton;
		private System.Windows.Forms.ToolStripMenuItem sortByAuthor;
		private System.Windows.Forms.ToolStripMenuItem sortByTitle;
		private System.Windows.Forms.ToolStripMenuItem sortByYear;

		// Items that are showing now
		protected ArrayList _displayingItems = new ArrayList();

		protected string _currentTable = "all";
		protected string _limit = "";
		/// <summary>
		/// Starts at 1 until CalculateLayout computes the real value as ceil(card count / cards per
		/// row).
		/// </summary>
		protected int _totalRows = 1;
		protected int _cardsPerRow = 1;
		/// <summary>
		/// Card size plus _padding drives layout, painting and hit testing. All three read these
		/// fields, so changing one size keeps the grid and mouse hits in step.
		/// </summary>
		protected int _cardWidth = 300;
		protected int _cardHeight = 105;
		protected int _padding = 3;
		/// <summary>
		/// Index into _displayingItems, or -1 for no selection. Any rebuild or reorder of that list
		/// resets it to -1, because the old index would point at a different card.
		/// </summary>
		protected int _selectedIndex = -1;
		/// <summary>
		/// Cached card for SelectedItem. It is set together with _selectedIndex in the setter and
		/// on click.
		/// </summary>
		private Bookcard _selectedCard;

		public BookcardPanel()
		{

			// InitializeComponent has to run first because it creates vScrollBar and the
			// toolstrip, and the handlers and layout below use them.
			InitializeComponent();

			_items = new BookcardCollection(this);

			// Each add outside a bulk insert recomputes layout and limits. A clear drops the
			// visible list and the selection.
			_items.CardAdded += new BookcardCollection.CardAddedEventHandler(Items_CardAdded);
			_items.CardsCleared += new BookcardCollection.CardsClearedEventHandler(_items_CardsCleared);
			this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
			this.vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);

			// The collection is still empty here, so the scroll bar is set up with zero rows.
			CalculateLayout();
		}

		void _items_CardsCleared(object sender, EventArgs e)
		{
			// The Count check keeps a stale index from being dereferenced when the visible list is
			// already empty.
			if (_selectedIndex > -1 && _displayingItems.Count > 0)
			{
				((Bookcard) _displayingItems[_selectedIndex]).Selected = false;
			}
			_selectedIndex = -1;
			_displayingItems.Clear();
		}

		private void vScrollBar_ValueChanged(object sender, EventArgs e)
		{
			// Example: value 4 with 3 displayed rows and 6 total rows gives rows 4 to 7, and the
			// bottom is clamped to 6, so only rows 4 and 5 are painted.
			this._topRow = vScrollBar.Value;
			this._bottomRow = this._topRow + this._displayedRowsCount;
			if (this._bottomRow > this._totalRows)
			{
				_bottomRow = this._totalRows;
			}
			// Passing true also invalidates the child controls, so the toolstrip and scroll bar
			// repaint with the cards.
			this.Invalidate(ClientRectangle,true);
		}

		private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
		}

		private void Items_CardAdded(object sender, CardAddedEventArgs e)
		{
			// Recalc
			if (!this._bulkInsert) 
			{
				// Redraw is passed as false because ApplyLimits ends in Sort, which invalidates
				// the client area anyway.
				this.CalculateLayout(false);
				this.ApplyLimits();
				
			}
		}

		public int SelectedIndex
		{
			get
			{
				return this._selectedIndex;
			}

			// value has to be -1 or a valid index into _displayingItems, since it is cast and used
			// without a range check. The old card is deselected before the new one is marked, so
			// at most one card carries Selected.
			set
			{
				if (_selectedIndex > -1)
				{
					((Bookcard) _displayingItems[_selectedIndex]).Selected = false;
				}
				_selectedIndex = value;
				_selectedCard = value > -1 ? (Bookcard) _displayingItems[value] : null;
				if (value > -1)
				{
					((Bookcard) _displayingItems[_selectedIndex]).Selected = true;
				}
				// The event fires even when the same index is set again.
				this.OnSelectedIndexChanged(new EventArgs());
				Invalidate(ClientRectangle,false);
			}
		}

		/// <summary>
		/// Rebuilds and sorts the visible list, which also clears the selection and repaints.
		/// </summary>
		public void FullRedraw()
		{
			this.ApplyLimits();
		}

		protected void Sort()
		{
			// Sorting moves cards, so the selection is dropped instead of being left on an index
			// that now holds another card.
			if (this._selectedIndex > -1) 
			{
				((Bookcard) this._displayingItems[this._selectedIndex]).Selected = false;
				this._selectedIndex = -1;
			}
			// Lists of 0 or 1 card are already in order, and the quicksort needs at least two
			// valid bounds.
			if (this._displayingItems.Count > 1) 
			{
				// Only ByAuthor, ByYear and ByTitle have a case here. Any other mode leaves the
				// current order as it is.
				switch (this._sortMode)
				{
					case SortModes.ByAuthor:
						this.QuickSortByAuthor(0,this._displayingItems.Count-1);
						break;
					case SortModes.ByYear:
						this.QuickSortByYear(0,this._displayingItems.Count-1);
						break;
					case SortModes.ByTitle:
						this.QuickSortByTitle(0,this._displayingItems.Count-1);
						break;
				}
			}
			this.Invalidate(this.ClientRectangle,false);
		}

		/// <summary>
		/// Recursive Hoare-style quicksort over _displayingItems[left..right]. The pivot is the
		/// middle element, and the comparison key is built from year, authors, title and an "a"/"b"
		/// suffix. The comparison is culture-sensitive and case-sensitive, so "1999 Smith Foo a"
		/// sorts before "1999 Smith Foo b", and a primary item comes before a secondary one that
		/// otherwise ties.
		/// </summary>
		private void QuickSortByYear(int left, int right)
		{
			int i = left;
			int j = right;

			// The pivot key is taken once from the middle card before any swaps. Later swaps can
			// move that card, but the partition compares against the saved string.
			Bookcard testCard = (Bookcard) this._displayingItems[(left + right) / 2];

			string test = testCard.BibliographicalItem.Year + " " + testCard.BibliographicalItem.Authors + " " + testCard.BibliographicalItem.Title + " ";
			if (testCard.BibliographicalItem.IsPrimaryLiterature)
			{
				test = test + "a";
			}
			else
			{
				test = test + "b";
			}
			do
			{
				Bookcard compCard = (Bookcard) this._displayingItems[i];
				string comp = compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Authors + " " + compCard.BibliographicalItem.Title + " ";
				if (compCard.BibliographicalItem.IsPrimaryLiterature)
				{
					comp = comp + "a";
				}
				else
				{
					comp = comp + "b";
				}
				// The i < right bound stops the scan at the end of the range even when every key
				// compares below the pivot.
				while (string.Compare(comp, test, false,CultureInfo.CurrentCulture)<0 && i < right)
				{					
					i++;
					compCard = (Bookcard) this._displayingItems[i];
					comp = compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Authors + " " + compCard.BibliographicalItem.Title + " ";
					if (compCard.BibliographicalItem.IsPrimaryLiterature)
					{
						comp = comp + "a";
					}
					else
					{
						comp = comp + "b";
					}
				}
				compCard = (Bookcard) this._displayingItems[j];
				comp = compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Authors + " " + compCard.BibliographicalItem.Title + " ";
				if (compCard.BibliographicalItem.IsPrimaryLiterature)
				{
					comp = comp + "a";
				}
				else
				{
					comp = comp + "b";
				}
				// The j > left bound stops the downward scan at the start of the range in the same
				// way.
				while (string.Compare(comp, test, false,CultureInfo.CurrentCulture)>0 && j > left)
				{					
					j--;
					compCard = (Bookcard) this._displayingItems[j];
					comp = compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Authors + " " + compCard.BibliographicalItem.Title + " ";
					if (compCard.BibliographicalItem.IsPrimaryLiterature)
					{
						comp = comp + "a";
					}
					else
					{
						comp = comp + "b";
					}
				}
				// When the scans have not crossed, the pair is out of order relative to the pivot.
				// It is swapped, and both cursors move past it so the loop makes progress on equal
				// keys.
				if (i <= j) 
				{
					Bookcard swap = (Bookcard) this._displayingItems[i];
					this._displayingItems[i] = this._displayingItems[j];
					this._displayingItems[j] = swap;
					i++;
					j--;
				}
			}
			while (i <= j);

			// After partitioning, left..j holds keys up to the pivot and i..right holds keys at or
			// above it. Each side with two or more elements is sorted recursively.
			if (left < j) 
			{
				QuickSortByYear(left,j);
			}
			if (i < right) 
			{
				QuickSortByYear(i,right);
			}

		}

		/// <summary>
		/// Same partition scheme as QuickSortByYear, but the key is title, year and authors, then
		/// the primary/secondary suffix.
		/// </summary>
		private void QuickSortByTitle(int left, int right)
		{
			int i = left;
			int j = right;

			Bookcard testCard = (Bookcard) this._displayingItems[(left + right) / 2];

			string test = testCard.BibliographicalItem.Title + " " + testCard.BibliographicalItem.Year + " " + testCard.BibliographicalItem.Authors + " ";
			if (testCard.BibliographicalItem.IsPrimaryLiterature)
			{
				test = test + "a";
			}
			else
			{
				test = test + "b";
			}
			do
			{
				Bookcard compCard = (Bookcard) this._displayingItems[i];
				string comp = compCard.BibliographicalItem.Title + " " + compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Authors + " ";
				if (compCard.BibliographicalItem.IsPrimaryLiterature)
				{
					comp = comp + "a";
				}
				else
				{
					comp = comp + "b";
				}
				while (string.Compare(comp, test, false,CultureInfo.CurrentCulture)<0 && i < right)
				{					
					i++;
					compCard = (Bookcard) this._displayingItems[i];
					comp = compCard.BibliographicalItem.Title + " " + compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Authors + " ";
					if (compCard.BibliographicalItem.IsPrimaryLiterature)
					{
						comp = comp + "a";
					}
					else
					{
						comp = comp + "b";
					}
				}
				compCard = (Bookcard) this._displayingItems[j];
				comp = compCard.BibliographicalItem.Title + " " + compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Authors + " ";
				if (compCard.BibliographicalItem.IsPrimaryLiterature)
				{
					comp = comp + "a";
				}
				else
				{
					comp = comp + "b";
				}
				while (string.Compare(comp, test, false,CultureInfo.CurrentCulture)>0 && j > left)
				{					
					j--;
					compCard = (Bookcard) this._displayingItems[j];
					comp = compCard.BibliographicalItem.Title + " " + compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Authors + " ";
					if (compCard.BibliographicalItem.IsPrimaryLiterature)
					{
						comp = comp + "a";
					}
					else
					{
						comp = comp + "b";
					}
				}
				if (i <= j) 
				{
					Bookcard swap = (Bookcard) this._displayingItems[i];
					this._displayingItems[i] = this._displayingItems[j];
					this._displayingItems[j] = swap;
					i++;
					j--;
				}
			}
			while (i <= j);

			if (left < j) 
			{
				QuickSortByTitle(left,j);
			}
			if (i < right) 
			{
				QuickSortByTitle(i,right);
			}

		}

		/// <summary>
		/// Same partition scheme as QuickSortByYear, but the key is authors, year and title, then
		/// the primary/secondary suffix.
		/// </summary>
		private void QuickSortByAuthor(int left, int right)
		{
			int i = left;
			int j = right;

			Bookcard testCard = (Bookcard) this._displayingItems[(left + right) / 2];

			string test = testCard.BibliographicalItem.Authors + " " + testCard.BibliographicalItem.Year + " " + testCard.BibliographicalItem.Title + " ";
			if (testCard.BibliographicalItem.IsPrimaryLiterature)
			{
				test = test + "a";
			}
			else
			{
				test = test + "b";
			}
			do
			{
				Bookcard compCard = (Bookcard) this._displayingItems[i];
				string comp = compCard.BibliographicalItem.Authors + " " + compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Title + " ";
				if (compCard.BibliographicalItem.IsPrimaryLiterature)
				{
					comp = comp + "a";
				}
				else
				{
					comp = comp + "b";
				}
				while (string.Compare(comp, test, false,CultureInfo.CurrentCulture)<0 && i < right)
				{					
					i++;
					compCard = (Bookcard) this._displayingItems[i];
					comp = compCard.BibliographicalItem.Authors + " " + compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Title + " ";
					if (compCard.BibliographicalItem.IsPrimaryLiterature)
					{
						comp = comp + "a";
					}
					else
					{
						comp = comp + "b";
					}
				}
				compCard = (Bookcard) this._displayingItems[j];
				comp = compCard.BibliographicalItem.Authors + " " + compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Title + " ";
				if (compCard.BibliographicalItem.IsPrimaryLiterature)
				{
					comp = comp + "a";
				}
				else
				{
					comp = comp + "b";
				}
				while (string.Compare(comp, test, false,CultureInfo.CurrentCulture)>0 && j > left)
				{					
					j--;
					compCard = (Bookcard) this._displayingItems[j];
					comp = compCard.BibliographicalItem.Authors + " " + compCard.BibliographicalItem.Year + " " + compCard.BibliographicalItem.Title + " ";
					if (compCard.BibliographicalItem.IsPrimaryLiterature)
					{
						comp = comp + "a";
					}
					else
					{
						comp = comp + "b";
					}
				}
				if (i <= j) 
				{
					Bookcard swap = (Bookcard) this._displayingItems[i];
					this._displayingItems[i] = this._displayingItems[j];
					this._displayingItems[j] = swap;
					i++;
					j--;
				}
			}
			while (i <= j);

			if (left < j) 
			{
				QuickSortByAuthor(left,j);
			}
			if (i < right) 
			{
				QuickSortByAuthor(i,right);
			}

		}

		protected bool IsMatch(int i)
		{
			return false;
		}


		/// <summary>
		/// Rebuilds _displayingItems from _items by a linear pass under the current type limit,
		/// then sorts the result.
		/// </summary>
		public void ApplyLimits()
		{
			// first deselect 
			if (this._selectedIndex > -1) 
			{
				((Bookcard) this._displayingItems[this._selectedIndex]).Selected = false;
				this._selectedIndex = -1;
			}
				
			//  ApplyLimits is recalculating the displaying items
			this._displayingItems.Clear();
			for (int i = 0; i < this._items.Count; i++)
			{
				// Brute force
				switch (_typeLimits)
				{
					case BibliographicalItemTypeLimits.FixedAll:
						// FixedAll keeps only fixed literature. FixedPrimary and FixedSecondary
						// narrow that set further by IsPrimaryLiterature.
						if (_items[i].BibliographicalItem.BibliographicalItemType == BibliographicalItem.ItemType.FixedLiterature)
						{
							this._displayingItems.Add(this._items[i]);
						}
						break;
					case BibliographicalItemTypeLimits.UnfixedAll:
						if (_items[i].BibliographicalItem.BibliographicalItemType == BibliographicalItem.ItemType.UnfixedCitation)
						{
							this._displayingItems.Add(this._items[i]);
						}
						break;
					case BibliographicalItemTypeLimits.FixedPrimary:
						if (_items[i].BibliographicalItem.BibliographicalItemType == BibliographicalItem.ItemType.FixedLiterature && 
							this._items[i].BibliographicalItem.IsPrimaryLiterature)
						{
							this._displayingItems.Add(this._items[i]);
						}
						break;
					case BibliographicalItemTypeLimits.FixedSecondary:
						if (_items[i].BibliographicalItem.BibliographicalItemType == BibliographicalItem.ItemType.FixedLiterature && 
							!this._items[i].BibliographicalItem.IsPrimaryLiterature)
						{
							this._displayingItems.Add(this._items[i]);
						}
						break;
					case BibliographicalItemTypeLimits.None:
						// None copies every card. Any value outside the enum adds nothing, which
						// leaves the panel empty.
						this._displayingItems.Add(this._items[i]);
						break;
				}
			}

			this.Sort();
		}

		public ISettingsProvider SettingsProvider
		{
			get
			{
				return this._mySettingsProvider;
			}
			set
			{
				this._mySettingsProvider = value;
			}
		}
		
		public BookcardCollection Items
		{
			get
			{
				return this._items;
			}
		}

		public SortModes SortMode
		{
			get
			{
				return this._sortMode;
			}
			set
			{
				// The guard skips a needless re-sort, and with it the loss of the selection, when
				// the same mode is set again.
				if (value != this._sortMode)
				{
					this._sortMode = value;
					this.Sort();
				}
			}
		}

		public BibliographicalItemTypeLimits TypeLimit
		{
			get
			{
				return this._typeLimits;
			}
			set
			{
				// The value is re-applied even when unchanged, so setting it also works as a
				// refresh.
				this._typeLimits = value;
				this.ApplyLimits();
			}
		}

		public int TopRow
		{
			get
			{
				return this._topRow;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			// do the painting
			Rectangle clientRect = this.ClientRectangle;
			// Cards start below the toolstrip, inset by _padding.
			Rectangle firstCardRect = new Rectangle(clientRect.X + _padding,clientRect.Y + bookcardPanelToolStrip.Height + _padding, _cardWidth, _cardHeight);
			int currentX = 0;
			int currentY = 0;
			// Example: _topRow 2, _bottomRow 5 and 2 cards per row give visible indices 4 to 9.
			// currentX and currentY count positions on screen, not list indices.
			int firstVisibleIndex = this._topRow * this._cardsPerRow;
			int lastVisibleIndex = this._bottomRow * this._cardsPerRow - 1;
			for (int i = 0; i < this._displayingItems.Count; i++)
			{
				if (i >= firstVisibleIndex && i <= lastVisibleIndex)
				{
					// Column x sits at X + x*(width + 2*padding). Row y sits at Y + y*height +
					// 2*padding*(y+1), so each row, including the first, gets an extra 2*padding
					// gap above it.
					Rectangle currentRect = new Rectangle(firstCardRect.X + (firstCardRect.Width * currentX + 2 * _padding * currentX),
						firstCardRect.Y + (firstCardRect.Height * currentY + 2 * _padding * (currentY + 1)),
						firstCardRect.Width, firstCardRect.Height);
					currentX++;
					if (currentX == this._cardsPerRow)
					{
						currentX = 0;
						currentY++;
					}
					DrawItemEventArgs drawItemArgs;
					if (((Bookcard) this._displayingItems[i]).Selected)
					{
						drawItemArgs = new DrawItemEventArgs(e.Graphics, this.Font, currentRect, i, DrawItemState.Selected);
					}
					else
					{
						drawItemArgs = new DrawItemEventArgs(e.Graphics,this.Font,currentRect,i,DrawItemState.None);	
					}
					// Each visible card goes through OnDrawItem, so a DrawItem subscriber can
					// replace the default card drawing.
					this.OnDrawItem(drawItemArgs);
				}
			}
		}
		
		public Bookcard SelectedItem
		{
			get
			{
				return _selectedCard;
			}
		}

		/// <summary>
		/// Private draw hook. When it has a handler, OnDrawItem skips the built-in card drawing
		/// completely.
		/// </summary>
		protected delegate void DrawItemEventHandler(object sender, System.Windows.Forms.DrawItemEventArgs e);

		protected event DrawItemEventHandler DrawItem;

		/// <summary>
		/// e.Index is an index into _displayingItems. The default path also records the context and
		/// arrow rectangles on the card, and OnMouseClick relies on them, so a custom DrawItem
		/// handler leaves those rectangles as they were last set.
		/// </summary>
		protected void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
		{
			if (DrawItem !=null)
			{
				DrawItem(this,e);
			}
			else
			{
				Bookcard card = (Bookcard) this._displayingItems[e.Index];
				
				// Rounded rectangle
				Rectangle ul = new Rectangle(e.Bounds.X,e.Bounds.Y,10,10);
				Rectangle ur = new Rectangle(e.Bounds.X + e.Bounds.Width - 10,e.Bounds.Y,10,10);
				Rectangle lr = new Rectangle(e.Bounds.X + e.Bounds.Width - 10,e.Bounds.Y + e.Bounds.Height - 10,10,10);
				Rectangle ll = new Rectangle(e.Bounds.X,e.Bounds.Y + e.Bounds.Height - 10,10,10);
				GraphicsPath p = new GraphicsPath();
				p.AddArc(ul,180,90);
				p.AddArc(ur,270,90);
				p.AddArc(lr,0,90);
				p.AddArc(ll,90,90);
				p.CloseFigure();

				Rectangle cardRect = new Rectangle(e.Bounds.X + this._padding, 
					e.Bounds.Y + this._padding, 86,e.Bounds.Height);

				// Four 20x20 status squares sit 22 pixels apart. The notice area starts after
				// them, 88 pixels in.
				Rectangle firstDashRect = new Rectangle(cardRect.X,cardRect.Y,20,20);
				Rectangle secondDashRect = new Rectangle(firstDashRect.X + 22,firstDashRect.Y,20,20);
				Rectangle thirdDashRect = new Rectangle(secondDashRect.X + 22,secondDashRect.Y,20,20);
				Rectangle fourthDashRect = new Rectangle(thirdDashRect.X + 22,secondDashRect.Y,20,20);
				Rectangle returnNoticeRect = new Rectangle(fourthDashRect.X + 22, fourthDashRect.Y, e.Bounds.Width - 88 - 6, 20); 

				// Example with _padding 3 and height 105: the image area starts 26 pixels below
				// the card top and is 48x76. The labels column of width 58 follows it.
				Rectangle imageRect = new Rectangle(cardRect.X,e.Bounds.Y + 20 + (2*_padding),48,e.Bounds.Height - (20 + 2 * _padding) - _padding);
				Rectangle labelsRect = new Rectangle(imageRect.X + imageRect.Width + this._padding,imageRect.Y,58,imageRect.Height);
				Rectangle abstractRect =  new Rectangle(labelsRect.X + labelsRect.Width + this._padding,labelsRect.Y,
					e.Bounds.Width - (labelsRect.X - e.Bounds.X) - labelsRect.Width - this._padding,labelsRect.Height);
				// The three 14-pixel label rows sit 31 pixels apart (2*14+3), at offsets 0, 31 and
				// 62 below the image top.
				Rectangle categoryRect1 = new Rectangle(labelsRect.X,labelsRect.Y,labelsRect.Width,14);
				Rectangle categoryRect2 = new Rectangle(categoryRect1.X,categoryRect1.Y + 2 * categoryRect1.Height + _padding,
					categoryRect1.Width,categoryRect1.Height);
				Rectangle categoryRect3 = new Rectangle(categoryRect2.X,categoryRect2.Y + 2 * categoryRect2.Height + _padding,labelsRect.Width,14);
				Rectangle bibRect = new Rectangle(abstractRect.X,abstractRect.Y,abstractRect.Width,2 * categoryRect1.Height);
				Rectangle titleRect = new Rectangle(abstractRect.X,abstractRect.Y + bibRect.Height + _padding,abstractRect.Width,2*categoryRect2.Height);
				Rectangle yearRect = new Rectangle(categoryRect3.X + categoryRect3.Width + _padding,categoryRect3.Y,abstractRect.Width,categoryRect3.Height);

				// context area: two contexts at the lower right, over the title and year rows, arrows in a column at its right
				Rectangle contextRect = new Rectangle(e.Bounds.X + e.Bounds.Width - 100 - _padding,titleRect.Y,100,yearRect.Y + yearRect.Height - titleRect.Y);
				Rectangle upRect = new Rectangle(contextRect.X + contextRect.Width - 12,contextRect.Y,12,contextRect.Height / 2);
				Rectangle downRect = new Rectangle(upRect.X,upRect.Y + upRect.Height,upRect.Width,contextRect.Height - upRect.Height);
				// These rectangles are kept on the card so that a later click can be tested
				// against the geometry of the last paint.
				card.ContextRect = contextRect;
				card.UpRect = upRect;
				card.DownRect = downRect;
				// Title and year are cut off at the context box so the two never overlap.
				titleRect.Width = contextRect.X - titleRect.X;
				yearRect.Width = contextRect.X - yearRect.X;

				e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			
				StringFormat centerFormat = new StringFormat();
				centerFormat.LineAlignment = StringAlignment.Center;
				centerFormat.Alignment = StringAlignment.Center;

				StringFormat rightFormat = new StringFormat();
				rightFormat.Alignment = StringAlignment.Far;
				rightFormat.LineAlignment = StringAlignment.Near;

				Font BoldFont = new Font(this.Font.FontFamily,this.Font.Size,FontStyle.Bold);
				Font noticeFont = new Font(this.Font.FontFamily,9,FontStyle.Bold);

				StringFormat leftFormat = new StringFormat();
				leftFormat.Alignment = StringAlignment.Near;
				leftFormat.LineAlignment = StringAlignment.Near;

				// The selected and unselected branches draw the same layout. They differ in the
				// gradient colours, the text brush (white or ForeColor) and the focus rectangle.
				if (card.Selected)
				{
					e.DrawFocusRectangle();
					LinearGradientBrush fill = new LinearGradientBrush(e.Bounds,System.Drawing.Color.FromArgb(255, 211, 212, 255),System.Drawing.Color.FromArgb(255, 132, 135, 248),225);
					e.Graphics.FillPath(fill,p);
					SolidBrush b = new SolidBrush(Color.White);

					// Each flag gets its own coloured square in a fixed slot: pink for primary,
					// red for on loan (plus a notice text), blue for mine, turquoise for lent out.
					if (card.BibliographicalItem.IsPrimaryLiterature)
					{
						e.Graphics.DrawRectangle(Pens.Pink,firstDashRect);
					}
					if (card.BibliographicalItem.IsOnLoan)
					{
						e.Graphics.DrawRectangle(Pens.Red,secondDashRect);
						e.Graphics.DrawString("return by " 
							+ DateTime.Now.Date.ToLongDateString(),noticeFont,
							Brushes.Red,returnNoticeRect,centerFormat);
					}
					if (card.BibliographicalItem.IsMine)
					{
						e.Graphics.DrawRectangle(Pens.Blue,thirdDashRect);
					}
					if (card.BibliographicalItem.IsLentOut)
					{
						e.Graphics.DrawRectangle(Pens.Turquoise,fourthDashRect);
					}

					e.Graphics.DrawString(card.BibliographicalItem.Category.BookcardLabel1,BoldFont,b,categoryRect1,rightFormat);
					e.Graphics.DrawString(card.BibliographicalItem.Category.BookcardLabel2,BoldFont,b,categoryRect2,rightFormat);
					e.Graphics.DrawString(card.BibliographicalItem.Category.BookcardLabel4,BoldFont,b,categoryRect3,rightFormat);
					e.Graphics.DrawString(card.BibliographicalItem.Authors.ToString(),this.Font,b,bibRect,leftFormat);
					// The title comes from Title when TitlePublication is set. Otherwise it comes
					// from PublicationTitle when Publication is set, and otherwise it is left
					// empty.
					string citationTitle = "";
					if (card.BibliographicalItem.TitlePublication != null)
					{
						citationTitle = card.BibliographicalItem.Title;
					}
					else if (card.BibliographicalItem.Publication !=null)
					{
						citationTitle = card.BibliographicalItem.PublicationTitle;
					}
					e.Graphics.DrawString(citationTitle,this.Font,b,titleRect,leftFormat);
					e.Graphics.DrawString(card.BibliographicalItem.Year,this.Font,b,yearRect,leftFormat);
					// Brushes made here are disposed at once. The shared ones from Brushes and
					// Pens are not disposed.
					fill.Dispose();
					b.Dispose();
				}					
				else
				{
					LinearGradientBrush fill = new LinearGradientBrush(e.Bounds,System.Drawing.Color.LemonChiffon,System.Drawing.Color.FromArgb(255, 255, 251, 140),225);
					e.Graphics.FillPath(fill,p);
					SolidBrush b = new SolidBrush(this.ForeColor);

					if (card.BibliographicalItem.IsPrimaryLiterature)
					{
						e.Graphics.DrawRectangle(Pens.Pink,firstDashRect);
					}
					if (card.BibliographicalItem.IsOnLoan)
					{
						e.Graphics.DrawRectangle(Pens.Red,secondDashRect);
						e.Graphics.DrawString("return by " 
							+ DateTime.Now.Date.ToLongDateString(),noticeFont,
							Brushes.Red,returnNoticeRect,centerFormat);
					}
					if (card.BibliographicalItem.IsMine)
					{
						e.Graphics.DrawRectangle(Pens.Blue,thirdDashRect);
					}
					if (card.BibliographicalItem.IsLentOut)
					{
						e.Graphics.DrawRectangle(Pens.Turquoise,fourthDashRect);
					}

					e.Graphics.DrawString(card.BibliographicalItem.Category.BookcardLabel1,BoldFont,b,
						categoryRect1,rightFormat);
					e.Graphics.DrawString(card.BibliographicalItem.Category.BookcardLabel2,BoldFont,b,
						categoryRect2,rightFormat);
					e.Graphics.DrawString(card.BibliographicalItem.Category.BookcardLabel4,BoldFont,b,
						categoryRect3,rightFormat);
					e.Graphics.DrawString(card.BibliographicalItem.Authors.ToString(),this.Font,b,
						bibRect,leftFormat);
					string citationTitle = "";
					if (card.BibliographicalItem.TitlePublication != null)
					{		
						citationTitle = card.BibliographicalItem.Title;
					}
					else if (card.BibliographicalItem.Publication != null)
					{
						citationTitle = card.BibliographicalItem.PublicationTitle;
					}

					// texts 
					e.Graphics.DrawString(citationTitle,this.Font,b,titleRect,leftFormat);
					e.Graphics.DrawString(card.BibliographicalItem.Year,this.Font,b,yearRect,leftFormat);
					fill.Dispose();
					b.Dispose();
				}

				// The context text and arrows use white on a selected card to match the white card
				// text.
				Color contextColor = this.ForeColor;
				if (card.Selected)
				{
					contextColor = Color.White;
				}
				Pen contextPen = new Pen(contextColor,1f);
				SolidBrush contextBrush = new SolidBrush(contextColor);
				e.Graphics.DrawRectangle(contextPen,contextRect.X,contextRect.Y,contextRect.Width - 1,contextRect.Height - 1);
				e.Graphics.DrawLine(contextPen,upRect.X,upRect.Y,downRect.X,downRect.Y + downRect.Height - 1);
				StringFormat contextFormat = new StringFormat(StringFormatFlags.NoWrap);
				contextFormat.Trimming = StringTrimming.EllipsisCharacter;
				ContextCollection shownContexts = card.Contexts.Current;
				// Up to two contexts from the current window are drawn, one in each arrow-height
				// band. Null slots are left blank, and long names end in an ellipsis.
				for (int c = 0; c < 2; c++)
				{
					if (shownContexts[c] != null)
					{
						e.Graphics.DrawString(shownContexts[c].Name,this.Font,contextBrush,
							new Rectangle(contextRect.X + 2,contextRect.Y + 2 + c * upRect.Height,contextRect.Width - upRect.Width - 4,upRect.Height - 2),contextFormat);
					}
				}
				// The up triangle has its apex 6 pixels below the top of upRect. The down triangle
				// mirrors it in downRect.
				e.Graphics.FillPolygon(contextBrush,new Point[] {new Point(upRect.X + 2,upRect.Y + upRect.Height - 6),
					new Point(upRect.X + upRect.Width - 2,upRect.Y + upRect.Height - 6),new Point(upRect.X + upRect.Width / 2,upRect.Y + 6)});
				e.Graphics.FillPolygon(contextBrush,new Point[] {new Point(downRect.X + 2,downRect.Y + 6),
					new Point(downRect.X + downRect.Width - 2,downRect.Y + 6),new Point(downRect.X + downRect.Width / 2,downRect.Y + downRect.Height - 6)});

				if (card.BibliographicalItem.Image != null)
				{
					e.Graphics.DrawImage(card.BibliographicalItem.Image,imageRect);
				}

				// Every font, format, pen, brush and path created in this call is disposed here.
				p.Dispose();
				BoldFont.Dispose();
				noticeFont.Dispose();
				centerFormat.Dispose();
				rightFormat.Dispose();
				leftFormat.Dispose();
				contextFormat.Dispose();
				contextPen.Dispose();
				contextBrush.Dispose();
			}
		}

		protected void CalculateLayout()
		{
			CalculateLayout(true);
		}

		protected void CalculateLayout(bool redraw)
		{
			// Example for a 439x330 client: width 439-18-3=418 fits floor(418/303)=1 card per row,
			// and height 330 fits floor(330/108)=3 rows. With 7 items that gives 7 total rows and
			// a scroll Maximum of 6.
			int horzRange = _cardWidth + _padding;
			int vertRange = _cardHeight + _padding;

			int totalWidth;
			int totalHeight;
			Rectangle clientRect = this.ClientRectangle;
			totalWidth = clientRect.Width - 18 - _padding;
			totalHeight = this.ClientRectangle.Height;
			
			_cardsPerRow = Convert.ToInt32(Math.Floor(Convert.ToDouble(totalWidth) / Convert.ToDouble(horzRange)));
			_displayedRowsCount = Convert.ToInt32(Math.Floor(Convert.ToDouble(totalHeight) / Convert.ToDouble(vertRange)));
			_bottomRow = this._topRow + this._displayedRowsCount;
			if (this._items != null)
			{
				// A client narrower than one card gives 0 cards per row. The scroll bar is then
				// left as it was, which avoids dividing by zero.
				if (_cardsPerRow > 0  )
				{
					_totalRows = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(this._items.Count) / Convert.ToDouble(this._cardsPerRow)));
					if (_totalRows > 0  )
					{
						// Value is pulled back to the last row before Maximum is lowered, so the
						// scroll position never lies above the new range.
						if (this.vScrollBar.Value > this._totalRows-1)
						{
							this.vScrollBar.Value = this._totalRows-1;
						}
						this.vScrollBar.Maximum = this._totalRows-1;
					}
					else
					{
						// With no rows the view is reset to the top, so painting starts again at
						// index 0.
						this.vScrollBar.Value = 0;
						this._topRow =0;
						this.vScrollBar.Maximum = 0;
					}
					this.vScrollBar.Minimum = 0;
					// With a single possible position there is nothing to scroll, so the bar is
					// hidden.
					if (this.vScrollBar.Maximum == this.vScrollBar.Minimum)
					{
						this.vScrollBar.Hide();
					}
					else
					{
						this.vScrollBar.Show();
					}
					this.vScrollBar.SmallChange = 1;
					// A page step moves by one screenful of rows.
					this.vScrollBar.LargeChange = this._displayedRowsCount;	
				}
			}
			if (redraw)
			{
				this.Invalidate(ClientRectangle,true);
			}					
		}

		protected override void OnResize(EventArgs e)
		{
			// The layout is recomputed before the base handler raises Resize, so subscribers see
			// current row and column counts.
			this.CalculateLayout();
			base.OnResize (e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			int index = this.IndexFromPoint(e.Location);
			// A left single click on a card is handled as a click right away, and then DoDragDrop
			// starts a link drag of its item. The return keeps the double-click branch from
			// running.
			if (e.Button == MouseButtons.Left && index > -1 && index < this._displayingItems.Count && e.Clicks == 1)
			{
				// a click
				this.OnMouseClick(e);

				// a possible drag
				this.DoDragDrop(((Bookcard) this._displayingItems[index]).BibliographicalItem,DragDropEffects.Link);
				return;
			}
			// Double clicks arrive here because e.Clicks counts the clicks in the sequence.
			if (e.Clicks > 1)
			{
				this.OnMouseDoubleClick(e);
			}
			
		}

		/// <summary>
		/// Selection and the context hit tests are ignored while a bulk insert is running.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			// a simple mouse must be performed
			if (!this._bulkInsert)
			{
				int index = this.IndexFromPoint(e.Location);
				if (_selectedIndex > -1)
				{
					((Bookcard) _displayingItems[_selectedIndex]).Selected = false;
				}
				// A click on empty space or outside the grid clears the selection and still raises
				// SelectedIndexChanged.
				if (index > -1 & index < _displayingItems.Count)
				{
					Bookcard card = (Bookcard) _displayingItems[index];
					card.Selected = true;
					this._selectedIndex = index;
					this._selectedCard = card;
					this.OnSelectedIndexChanged(new EventArgs());
					#region context click
					if (card.Contexts != null) 
					{
						bool topContextClicked = false;
						bool upClicked = false;
						// The context text area runs from ContextRect.X to the start of the arrow
						// column. Its top half picks Current[0] and its bottom half picks
						// Current[1]. On the exact midline, the top test runs first and the flag
						// stops the bottom test.
						if (e.X >= card.ContextRect.X)
						{
							if (e.X <= card.ContextRect.X + card.ContextRect.Width - card.UpRect.Width) 
							{
								if (e.Y >= card.ContextRect.Y)
								{
									if (e.Y <= card.ContextRect.Y + card.ContextRect.Height / 2)
									{
										// Top
										card.Contexts.SelectedContext = card.Contexts.Current[0];
										SelectedContextChangedEventArgs selectedArgs = new SelectedContextChangedEventArgs(index, card.Contexts.SelectedIndex, card.Contexts.SelectedContext);
										this.OnSelectedContextChanged(selectedArgs);
										topContextClicked = true;
									}
								}
								if (!topContextClicked && e.Y >= card.ContextRect.Y + card.ContextRect.Height / 2)
								{
									if (e.Y <= card.ContextRect.Y + card.ContextRect.Height)
									{
										// Bottom
										card.Contexts.SelectedContext = card.Contexts.Current[1];
										
										SelectedContextChangedEventArgs selectedArgs = new SelectedContextChangedEventArgs(index, card.Contexts.SelectedIndex, card.Contexts.SelectedContext);
										this.OnSelectedContextChanged(selectedArgs);
									}
								}
							}
						}
						// A hit in the arrow column scrolls the card's context window up or down,
						// and then only the context box is repainted. upClicked keeps a single
						// click from scrolling both ways.
						if (e.X >= card.UpRect.X)
						{
							if (e.X <= card.UpRect.X + card.UpRect.Width)
							{
								if (e.Y >= card.UpRect.Y)
								{
									if (e.Y <= card.UpRect.Y + card.UpRect.Height)
									{
										card.Contexts.Up();
										this.RefreshContexts(index);
										upClicked = true;
									}
								}
								if (!upClicked && e.Y >= card.DownRect.Y)
								{
									if (e.Y <= card.DownRect.Y + card.DownRect.Height)
									{
										card.Contexts.Down();
										this.RefreshContexts(index);
									}
								}
							}
						}
					}
					#endregion
				}
				else
				{
					this._selectedIndex = -1;
					this._selectedCard = null;
					this.OnSelectedIndexChanged(new EventArgs());
				}
			
				// Invalidate repaints the whole control, because both the old and the new selected
				// cards change colour.
				base.OnMouseClick (e);	
				this.Invalidate();
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp (e);
			// copy
			if (e.Control && e.KeyCode == Keys.C && this._selectedIndex >-1)
			{
				// Copy puts the selected visible card's item on the clipboard under a custom
				// format. It then test-serializes the item with BinaryFormatter into a memory
				// stream and shows the exception in a message box if that fails.
				Clipboard.SetData("BibWorm.BibliographicalItem", ((Bookcard) this._displayingItems[this._selectedIndex]).BibliographicalItem);

				MemoryStream testStream = new MemoryStream();
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				// Test if the class is serializable.
				try
				{
					binaryFormatter.Serialize(testStream, ((Bookcard) this._displayingItems[this._selectedIndex]).BibliographicalItem);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Your object cannot be serialized. The reason is: " + ex.ToString());
				}

			}
			
			//paste
			if (e.Control && e.KeyCode == Keys.V && Clipboard.ContainsData("BibWorm.BibliographicalItem"))
			{
				// Paste skips an item that is already present. The check compares references
				// against every card in _items, not just the visible ones.
				BibliographicalItem toPaste = (BibliographicalItem) Clipboard.GetData("BibWorm.BibliographicalItem");

				bool itemAlreadyPresent = false;

				foreach (Bookcard bookcard in this._items)
				{
					if (Object.ReferenceEquals(bookcard.BibliographicalItem,toPaste))
					{
						itemAlreadyPresent = true;
						break;
					}
				}

				// Adding through Items raises CardAdded, which recomputes layout and limits unless
				// a bulk insert is running.
				if (!itemAlreadyPresent)
				{	
					// Save changes
					// This usually causes a lot of side effects
					this.Items.Add(new Bookcard(toPaste));
				}
			}
		}

		/// <summary>
		/// Only the card's last painted context rectangle is invalidated, so the rest of the grid
		/// is not redrawn.
		/// </summary>
		private void RefreshContexts(int index)
		{
			// Refreshes the contexts of the card with index == index
			
			// Ineffective
			Bookcard currentCard = (Bookcard) this._displayingItems[index];
			this.Invalidate(currentCard.ContextRect);
		}

		private int IndexFromPoint(Point point)
		{
			// Example with padding 3, a 25-pixel toolstrip and 105-pixel cards: y=150 gives
			// floor((150-6-25)/111)=1, and x=320 gives floor(320/306)=1. The index is then
			// (_topRow+1)*cardsPerRow+1.
			int row = Convert.ToInt32(Math.Floor(Convert.ToDouble(point.Y -  2 * this._padding-bookcardPanelToolStrip.Height) / Convert.ToDouble((this._cardHeight + 2 * this._padding))));
			int targetRow = _topRow + row;
			int column = Convert.ToInt32(Math.Floor(Convert.ToDouble(point.X) / Convert.ToDouble((this._cardWidth + 2 * this._padding))));
			int index = targetRow * this._cardsPerRow + column;
			// A point past the last column, below the visible rows, or beyond the list end gives
			// -1. A point above the first card gives a negative row, and the resulting index can
			// still fall in range.
			if (index >= this._displayingItems.Count || column >= this._cardsPerRow || row >= this._displayedRowsCount) 
			{
				index = -1;
			}
			return index;

		}

		/// <summary>
		/// Call this before adding many cards, and call EndInsert afterwards. Until then the layout
		/// and the visible list are not updated.
		/// </summary>
		public void BeginInsert()
		{
			_bulkInsert = true;
		}


		/// <summary>
		/// Does the work that each add skipped, once: layout without a redraw, then filtering and
		/// sorting, which repaints.
		/// </summary>
		public void EndInsert()
		{
			this._bulkInsert = false;
			this.CalculateLayout(false);
			this.ApplyLimits();
		}
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				int index = this.IndexFromPoint(e.Location);
				if (index > -1 && index < this._displayingItems.Count)
				{
					Bookcard card = (Bookcard) this._displayingItems[index];
				}
			}
			base.OnMouseDoubleClick (e);
		}


		
		#region Events and methods for supporting selecting

		public delegate void SelectedIndexChangedEventHandler(object sender,EventArgs e);

		public event SelectedIndexChangedEventHandler SelectedIndexChanged;

		/// <summary>
		/// Raised on every selection change, including clears made by clicks on empty space.
		/// </summary>
		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			if (SelectedIndexChanged !=null)
			{
				SelectedIndexChanged(this,e);
			}
		}

		public delegate void SelectedContextChangedEventHandler(object sender, SelectedContextChangedEventArgs e);

		public event SelectedContextChangedEventHandler SelectedContextChanged;

		/// <summary>
		/// Carries the card's visible index together with the context the user clicked.
		/// </summary>
		protected virtual void OnSelectedContextChanged(SelectedContextChangedEventArgs e)
		{
			if (SelectedContextChanged != null)
			{
				SelectedContextChanged(this,e);
			}
		}
		#endregion

		#region dragging and dropping

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			// Files or URLs can be linked only onto a card, so the effect depends on the point
			// under the cursor. A BibliographicalItem is accepted anywhere on the panel.
			if (drgevent.Data.GetDataPresent(DataFormats.FileDrop) || drgevent.Data.GetDataPresent("UniformResourceLocator")) 
			{
				int index = this.IndexFromPoint(this.PointToClient(new System.Drawing.Point(drgevent.X,drgevent.Y)));
				if(index > -1)
				{
					drgevent.Effect = DragDropEffects.Link;
				}
				else
				{
					drgevent.Effect = DragDropEffects.None;
				}
			}
			else if (drgevent.Data.GetDataPresent(typeof(BibliographicalItem)))
			{
				drgevent.Effect = DragDropEffects.Link;
			}
			else
			{
				drgevent.Effect = DragDropEffects.None;
			}
		
			base.OnDragOver (drgevent);
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop (drgevent);
		}
		#endregion

		private void sortByAuthor_Click(object sender, EventArgs e)
		{
			// Setting SortMode re-sorts only on a real change. The other two menu items are then
			// unchecked so they act as a radio group.
			this.SortMode = SortModes.ByAuthor;
			sortByTitle.Checked = false;
			sortByYear.Checked = false;
		}

		private void sortByTitle_Click(object sender, EventArgs e)
		{
			this.SortMode = SortModes.ByTitle;
			sortByAuthor.Checked = false;
			sortByYear.Checked = false;
		}

		private void sortByYear_Click(object sender, EventArgs e)
		{
			this.SortMode = SortModes.ByYear;
			sortByAuthor.Checked = false;
			sortByTitle.Checked = false;
		}

		private void limitTo_Click(object sender, EventArgs e)
		{
			// Works only because the drop-down order matches the enum order. The loop then leaves
			// just the clicked item checked.
			this.TypeLimit = (BibliographicalItemTypeLimits) limitsButton.DropDownItems.IndexOf((ToolStripItem) sender);
			foreach (ToolStripMenuItem limit in limitsButton.DropDownItems)
				limit.Checked = limit == sender;
		}

		protected override void Dispose( bool disposing )
		{
          // Disposes the designer component container only on an explicit Dispose and not from a
          // finalizer.
          if( disposing )
          {
              if ( components != null)
                  components.Dispose();
          }
          base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
	          ComponentResourceManager resources = new ComponentResourceManager(typeof(BookcardPanel));
	          this.bookcardPanelToolStrip = new ToolStrip();
	          this.sortButton = new ToolStripDropDownButton();
	          this.sortByAuthor = new ToolStripMenuItem();
	          this.sortByTitle = new ToolStripMenuItem();
	          this.sortByYear = new ToolStripMenuItem();
	          this.limitsButton = new ToolStripDropDownButton();
	          this.limitToNone = new ToolStripMenuItem();
	          this.limitToFixed = new ToolStripMenuItem();
	          this.limitToUnfixed = new ToolStripMenuItem();
	          this.limitToFixedPrimary = new ToolStripMenuItem();
	          this.limitToFixedSecondary = new ToolStripMenuItem();
	          this.vScrollBar = new VScrollBar();
	          this.bookcardPanelToolStrip.SuspendLayout();
	          this.SuspendLayout();
	          //            
	          //bookcardPanelToolStrip
	          //            
	          this.bookcardPanelToolStrip.AllowMerge = false;
	          this.bookcardPanelToolStrip.GripStyle = ToolStripGripStyle.Hidden;
	          this.bookcardPanelToolStrip.Items.AddRange(new ToolStripItem[] {this.sortButton, this.limitsButton});
	          this.bookcardPanelToolStrip.Location = new Point(0,
	                  0);
	          this.bookcardPanelToolStrip.Name = "bookcardPanelToolStrip";
	          this.bookcardPanelToolStrip.Size = new Size(439, 25);
	          this.bookcardPanelToolStrip.TabIndex = 1;
	          this.bookcardPanelToolStrip.Text = "toolStrip1";
	          //            
	          //sortButton
	          //            
	          this.sortButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
	          this.sortButton.DropDownItems.AddRange(new ToolStripItem[] {this.sortByAuthor, this.sortByTitle, this.sortByYear});
	          this.sortButton.Image = ((Image) (resources.GetObject("sortButton.Image")));
	          this.sortButton.ImageTransparentColor = Color.Magenta;
	          this.sortButton.Name = "sortButton";
	          this.sortButton.Size = new Size(40, 22);
	          this.sortButton.Text = "Sort";
	          //            
	          //sortByAuthor
	          //            
	          this.sortByAuthor.Checked = true;
	          this.sortByAuthor.CheckOnClick = true;
	          this.sortByAuthor.CheckState = CheckState.Checked;
	          this.sortByAuthor.Name = "sortByAuthor";
	          this.sortByAuthor.Size = new Size(152, 22);
	          this.sortByAuthor.Text = "by &author";
	          this.sortByAuthor.Click += new EventHandler(this.sortByAuthor_Click);
	          //            
	          //sortByTitle
	          //            
	          this.sortByTitle.CheckOnClick = true;
	          this.sortByTitle.Name = "sortByTitle";
	          this.sortByTitle.Size = new Size(152, 22);
	          this.sortByTitle.Text = "by &title";
	          this.sortByTitle.Click += new EventHandler(this.sortByTitle_Click);
	          //            
	          //sortByYear
	          //            
	          this.sortByYear.CheckOnClick = true;
	          this.sortByYear.Name = "sortByYear";
	          this.sortByYear.Size = new Size(152, 22);
	          this.sortByYear.Text = "by &year";
	          this.sortByYear.Click += new EventHandler(this.sortByYear_Click);
	          //            
	          //limitsButton
	          //            
	          this.limitsButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
	          this.limitsButton.DropDownItems.AddRange(new ToolStripItem[] {this.limitToNone, this.limitToFixed, this.limitToUnfixed, this.limitToFixedPrimary, this.limitToFixedSecondary});
	          this.limitsButton.Image = ((Image) (resources.GetObject("limitsButton.Image")));
	          this.limitsButton.ImageTransparentColor = Color.Magenta;
	          this.limitsButton.Name = "limitsButton";
	          this.limitsButton.Size = new Size(37, 22);
	          this.limitsButton.Text = "&Limits";
	          //            
	          //limitToNone
	          //            
	          this.limitToNone.Checked = true;
	          this.limitToNone.CheckState = CheckState.Checked;
	          this.limitToNone.Name = "limitToNone";
	          this.limitToNone.Size = new Size(200, 22);
	          this.limitToNone.Text = "&none";
	          this.limitToNone.Click += new EventHandler(this.limitTo_Click);
	          //            
	          //limitToFixed
	          //            
	          this.limitToFixed.Name = "limitToFixed";
	          this.limitToFixed.Size = new Size(200, 22);
	          this.limitToFixed.Text = "&fixed literature";
	          this.limitToFixed.Click += new EventHandler(this.limitTo_Click);
	          //            
	          //limitToUnfixed
	          //            
	          this.limitToUnfixed.Name = "limitToUnfixed";
	          this.limitToUnfixed.Size = new Size(200, 22);
	          this.limitToUnfixed.Text = "&unfixed citations";
	          this.limitToUnfixed.Click += new EventHandler(this.limitTo_Click);
	          //            
	          //limitToFixedPrimary
	          //            
	          this.limitToFixedPrimary.Name = "limitToFixedPrimary";
	          this.limitToFixedPrimary.Size = new Size(200, 22);
	          this.limitToFixedPrimary.Text = "fixed &primary literature";
	          this.limitToFixedPrimary.Click += new EventHandler(this.limitTo_Click);
	          //            
	          //limitToFixedSecondary
	          //            
	          this.limitToFixedSecondary.Name = "limitToFixedSecondary";
	          this.limitToFixedSecondary.Size = new Size(200, 22);
	          this.limitToFixedSecondary.Text = "fixed &secondary literature";
	          this.limitToFixedSecondary.Click += new EventHandler(this.limitTo_Click);
	          //            
	          //vScrollBar
	          //            
	          this.vScrollBar.Dock = DockStyle.Right;
	          this.vScrollBar.Location = new Point(423,
	                  25);
	          this.vScrollBar.Name = "vScrollBar";
	          this.vScrollBar.Size = new Size(16, 305);
	          this.vScrollBar.TabIndex = 2;
	          //            
	          //BookcardPanel
	          //            
	          this.AutoScaleMode = AutoScaleMode.None;
	          this.AutoValidate = AutoValidate.Disable;
	          this.BackColor = SystemColors.Window;
	          this.Controls.Add(this.vScrollBar);
	          this.Controls.Add(this.bookcardPanelToolStrip);
				this.DoubleBuffered = true;
	          this.MinimumSize = new Size(80, 100);
	          this.Name = "BookcardPanel";
	          this.Size = new Size(439, 330);
	          this.bookcardPanelToolStrip.ResumeLayout(false);
	          this.bookcardPanelToolStrip.PerformLayout();
	          this.ResumeLayout(false);
	          this.PerformLayout();
		}
		#endregion

	}
}
