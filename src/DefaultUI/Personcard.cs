/*
 * Wraps a Person in a card that adds a selection flag and reads the person's roles through.
 * PersoncardCollection stores cards and, after every Add, raises CardAdded with the new card's
 * index.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BibWormNG.APILibrary;

namespace BibWormNG.DefaultUI
{
    /// <summary>
    /// A Personcard is the visual representation of a Person.
    /// </summary>
    public class Personcard : Component
    {
        #region fields

        protected Person _myPerson;
        /// <summary>
        /// Selection is a plain flag and raises no event when it changes.
        /// </summary>
        protected bool _selected = false;

        #endregion

        #region initialization

        /// <summary>
        /// Protected, so outside code must go through the constructor that takes a person, and that
        /// one chains here so the Component base is set up.
        /// </summary>
        protected Personcard() : base()
        {
        }

        public Personcard(Person person)
            : this()
        {
            // The person is not checked, so a card built with null throws on every role property.
            _myPerson = person;
        }

        #endregion

        #region properties

        public Person Person
        {
            get
            {
                return _myPerson;
            }
        }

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
        /// The role properties read the person on every call, so a change to the Person shows at
        /// once without rebuilding the card.
        /// </summary>
        public bool IsAuthor
        {
            get
            {
                return _myPerson.IsAuthor;
            }
        }

        public bool IsEditor
        {
            get
            {
                return _myPerson.IsEditor;
            }
        }

        public bool IsPerformer
        {
            get
            {
                return _myPerson.IsPerformer;
            }
        }

        public bool IsContact
        {
            get
            {
                return _myPerson.IsContact;
            }
        }

        #endregion
    }

    public class PersoncardCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// PersoncardCollection constructor.
        /// Used internally by PersoncardPanel constructor to initialize an collection of Personcards.
        /// </summary>
        /// <param name="personcardPanel">Parent PersoncardPanel.</param>
        internal PersoncardCollection(PersoncardPanel personcardPanel)
        {
        }

        /// <summary>Indexer of type "index".</summary>
        public Personcard this[int index]
        {
            get
            {
                return (Personcard)List[index];
            }
        }

        /// <summary>Add a Personcard to the collection.</summary>
        /// <param name="personcard">Personcard</param>
        public void Add(Personcard personcard)
        {
            // The index from List.Add, the card's position, goes to the handlers after the card is
            // already in the list.
            int index = List.Add(personcard);
            OnCardAdded(new CardAddedEventArgs(index));
        }

        // eventhandlers

        public delegate void CardAddedEventHandler(object sender, CardAddedEventArgs e);

        private CardAddedEventHandler CardAddedEvent;

        public event CardAddedEventHandler CardAdded
        {
            // Synchronized accessors lock on the collection instance, so adding and removing
            // handlers from several threads cannot lose a subscription.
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
        /// Public, so any caller can raise CardAdded. The null check skips the call when no handler
        /// is attached.
        /// </summary>
        public void OnCardAdded(CardAddedEventArgs e)
        {
            if (CardAddedEvent != null)
            {
                CardAddedEvent(this, e);
            }
        }
    }
}
