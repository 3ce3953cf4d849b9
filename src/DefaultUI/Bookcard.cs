/*
 * Bookcard wraps one BibliographicalItem for display. It exposes the item's ID, image and loan and
 * ownership flags. It also holds a selection flag and three layout rectangles that the drawing
 * code sets. Each card builds its own ContextsListManager over the item's contexts.
 * BookCardConverter lets design-time serialization rebuild a card by calling the constructor that
 * takes the item. BookcardCollection keeps cards in list order alongside a hashtable from card ID
 * to list position, and raises CardAdded and CardsCleared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Runtime.CompilerServices;
using BibWormNG.APILibrary;
using System.Reflection;

namespace BibWormNG.DefaultUI
{
	/// <summary>
	/// A BookCard is the visual representation of a Book.
	/// </summary>
	// implemented as a component in order to get a lovely generated designerfile..
    public class Bookcard : Component
    {
        #region fields

        /// <summary>
        /// Set only by the public constructor; ID, Image and the status properties all read through
        /// it.
        /// </summary>
        protected BibliographicalItem _myItem;
        protected bool _selected = false;

        /// <summary>
        /// Built once per card, so the visible window and the selected context are kept separately
        /// for each card.
        /// </summary>
        protected ContextsListManager _myContexts;

        /// <summary>
        /// Hit areas for scrolling the contexts up and down and for the context list; they start
        /// empty and are only set through the properties, never computed here.
        /// </summary>
        protected Rectangle _upRect = new Rectangle();
        protected Rectangle _downRect = new Rectangle();
        protected Rectangle _myContextRect = new Rectangle();
        /// <summary>
        /// Readonly and exposed only by a getter, so every card is 200 by 150 at the origin.
        /// </summary>
        protected readonly Rectangle _myBounds = new Rectangle(0, 0, 200, 150);

        protected Image _image;

        #endregion

        #region initialization

        protected Bookcard() : base()
        {
        }

        public Bookcard(BibliographicalItem item)
            : this()
        {
            _myItem = item;
            // The manager keeps a reference to the item's own collection, so later changes to the
            // item's contexts show up through Contexts.
            _myContexts = new ContextsListManager(_myItem.Contexts);
        }

        #endregion

        #region properties

        public BibliographicalItem BibliographicalItem
        {
            get
            {
                return _myItem;
            }
        }

        public Rectangle ContextRect
        {
            get
            {
                return _myContextRect;
            }
            set
            {
                _myContextRect = value;
            }
        }

        public Rectangle UpRect
        {
            get
            {
                return _upRect;
            }
            set
            {
                _upRect = value;
            }
        }

        public Rectangle DownRect
        {
            get
            {
                return _downRect;
            }
            set
            {
                _downRect = value;
            }
        }

        public string ID
        {
            get
            {
                return _myItem.ID;
            }
        }

        public Rectangle Bounds
        {
            get
            {
                return _myBounds;
            }
        }

        /// <summary>
        /// Reads and writes the item's image, so setting it changes the BibliographicalItem itself.
        /// </summary>
        public Image Image
        {
            get
            {
                return _myItem.Image;
            }
            set
            {
                _myItem.Image = value;
            }
        }

        /// <summary>
        /// Only stored here; nothing in the card reacts to it.
        /// </summary>
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
            }
        }

        /// <summary>
        /// This and the next three flags are read from the item on every access, never cached.
        /// </summary>
        public bool OnLoan
        {
            get
            {
                return _myItem.IsOnLoan;
            }
        }

        public bool MyOwn
        {
            get
            {
                return _myItem.IsMine;
            }
        }

        public bool LentOut
        {
            get
            {
                return _myItem.IsLentOut;
            }
        }

        public bool PrimaryLiterature
        {
            get
            {
                return _myItem.IsPrimaryLiterature;
            }
        }

        public ContextsListManager Contexts
        {
            get
            {
                return _myContexts;
            }
        }

        #endregion

    }

    /// <summary>
    /// Reports support for InstanceDescriptor as a target and builds one in ConvertTo; other
    /// targets go to the base TypeConverter.
    /// </summary>
    internal class BookCardConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            if (destType == typeof(InstanceDescriptor))
            {
                return true;
            }

            return base.CanConvertTo(context, destType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(InstanceDescriptor))
            {
                // Finds the public constructor with a single BibliographicalItem parameter; the
                // descriptor tells the serializer to call it with the card's item, and true marks
                // that call as complete.
                ConstructorInfo ci = typeof(Bookcard).GetConstructor(new Type[] { typeof(BibliographicalItem) });
                return new InstanceDescriptor(ci, new object[] { ((Bookcard) value).BibliographicalItem }, true);
            }

            return base.ConvertTo(context, culture, value, destType);
        }
    }

    /// <summary>
    /// Owned by the BookcardPanel passed to the internal constructor; List holds the order and
    /// _idIndexList maps IDs to positions in it.
    /// </summary>
    public class BookcardCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// BookcardCollection constructor.
        /// Used internally by BookcardPanel constructor to initialize an collection of Bookcards.
        /// </summary>
        /// <param name="bookcardPanel">Parent BookcardPanel.</param>
        internal BookcardCollection(BookcardPanel bookcardPanel)
        {
            _bookcardPanel = bookcardPanel;
        }

        private BookcardPanel _bookcardPanel;

        /// <summary>Indexer of type "index".</summary>
        public Bookcard this[int index]
        {
            get
            {
                // With 3 cards, both this[3] and this[-1] return null instead of throwing.
                if (index > List.Count - 1 || index == -1)
                    return null;
                return (Bookcard)List[index];
            }
        }

        /// <summary>
        /// Keys are card IDs and values are positions in List; Add inserts one entry,
        /// OnRemoveComplete rebuilds the map and OnClearComplete empties it.
        /// </summary>
        System.Collections.Hashtable _idIndexList = new System.Collections.Hashtable();

        /// <summary>Indexer of type "id" to support a better method for finding indices of specific bookcards.</summary>
        public Bookcard this[string id]
        {
            get
            {
                // An unknown id makes the hashtable return null, so the unboxing cast throws.
                int index = (int)_idIndexList[id];
                return (Bookcard)List[index];
            }
        }


        /// <summary>Add a Bookcard to the collection.</summary>
        /// <param name="bookcard">Bookcard</param>
        public void Add(Bookcard bookcard)
        {
            int index = List.Add(bookcard);
            // IDs must be unique, since Hashtable.Add throws on a duplicate key.
            _idIndexList.Add(bookcard.ID, index);
            // Raised after both the list and the map hold the card, with the position List.Add
            // returned.
            OnCardAdded(new CardAddedEventArgs(index));
        }

        /// <summary>Remove a Bookcard from the collection.</summary>
        /// <param name="id">Id.</param>
        public void Remove(string id)
        {
            int index = (int)_idIndexList[id];
            // RemoveAt goes through CollectionBase, which calls OnRemoveComplete to rebuild the
            // map.
            RemoveAt(index);
        }

        // same as above, other parameter
        public void Remove(Bookcard card)
        {
            // IndexOf gives -1 for a card not in the collection, and RemoveAt then throws
            // ArgumentOutOfRangeException.
            RemoveAt(List.IndexOf(card));
        }

        /// <summary>
        /// A removal shifts every later card down one place, so the map is rebuilt from the list;
        /// removing index 1 from A, B, C leaves A at 0 and C at 1.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            _idIndexList.Clear();
            for (int i = 0; i < List.Count; i++)
            {
                _idIndexList.Add(((Bookcard)List[i]).ID, i);
            }
        }

        // eventhandlers

        public delegate void CardAddedEventHandler(object sender, CardAddedEventArgs e);

        private CardAddedEventHandler CardAddedEvent;

        public event CardAddedEventHandler CardAdded
        {
            // Synchronized on an instance accessor locks on the collection, so concurrent
            // subscribe and unsubscribe are serialized.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                CardAddedEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                CardAddedEvent -= value;
            }
        }

        /// <summary>
        /// Public so callers can raise it too; with no subscribers nothing happens.
        /// </summary>
        public void OnCardAdded(CardAddedEventArgs e)
        {
            if (CardAddedEvent != null)
            {
                CardAddedEvent(this, e);
            }
        }

        /// <summary>
        /// CollectionBase.Clear calls this after emptying the list, so the map is cleared before
        /// CardsCleared fires.
        /// </summary>
        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            _idIndexList.Clear();
            if (CardsClearedEvent != null)
            {
                CardsClearedEvent(this, new EventArgs());
            }
        }

        public delegate void CardsClearedEventHandler(object sender, EventArgs e);

        private CardsClearedEventHandler CardsClearedEvent;

        public event CardsClearedEventHandler CardsCleared
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                CardsClearedEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                CardsClearedEvent -= value;
            }
        }
    }

    /// <summary>
    /// Carries the list position of the card just added.
    /// </summary>
    public class CardAddedEventArgs : EventArgs
    {
        #region members & initialization

        private int _index;

        /// <summary>
        /// Private so that the index must always be supplied.
        /// </summary>
        private CardAddedEventArgs() : base()
        {
        }

        public CardAddedEventArgs(int index) : this()
        {
            _index = index;
        }

        #endregion

        #region properties

        public int Index
        {
            get
            {
                return _index;
            }
        }

        #endregion
    }
}
