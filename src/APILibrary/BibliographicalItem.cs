using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;

namespace BibWormNG.APILibrary
{
    /// <summary>
    /// A publication that an item has as its title, or that it appears in.
    /// </summary>
    [Serializable]
    public class Publication
    {
        protected string _title;

        public Publication(string title)
        {
            _title = title;
        }

        public string Title
        {
            get
            {
                return _title;
            }
        }
    }

    /// <summary>
    /// An item of the bibliography: fixed literature or an unfixed citation.
    /// </summary>
    [Serializable]
    public class BibliographicalItem : IObjectReference
    {
        public enum ItemType
        {
            FixedLiterature,
            UnfixedCitation
        }

        #region fields

        protected string _id = "";
        protected string _year = "";
        protected PersonCollection _authors = new PersonCollection();
        protected Category _category;
        protected ItemType _itemType;
        protected bool _isPrimaryLiterature;
        protected bool _isMine;
        protected bool _isOnLoan;
        protected bool _isLentOut;
        protected Image _image;
        protected ContextCollection _contexts = new ContextCollection();
        protected Publication _titlePublication;
        protected Publication _publication;

        // the items of this process that were serialized (put on the clipboard), by their token
        private static Hashtable _serializedItems = Hashtable.Synchronized(new Hashtable());
        protected string _token;

        #endregion

        #region properties

        public string ID { get { return _id; } set { _id = value; } }
        public string Year { get { return _year; } set { _year = value; } }
        public PersonCollection Authors { get { return _authors; } }
        public Category Category { get { return _category; } set { _category = value; } }
        public ItemType BibliographicalItemType { get { return _itemType; } set { _itemType = value; } }
        public bool IsPrimaryLiterature { get { return _isPrimaryLiterature; } set { _isPrimaryLiterature = value; } }
        public bool IsMine { get { return _isMine; } set { _isMine = value; } }
        public bool IsOnLoan { get { return _isOnLoan; } set { _isOnLoan = value; } }
        public bool IsLentOut { get { return _isLentOut; } set { _isLentOut = value; } }
        public Image Image { get { return _image; } set { _image = value; } }
        public ContextCollection Contexts { get { return _contexts; } }

        /// <summary>The publication that is the item's own title.</summary>
        public Publication TitlePublication { get { return _titlePublication; } set { _titlePublication = value; } }

        /// <summary>The publication the item appears in.</summary>
        public Publication Publication { get { return _publication; } set { _publication = value; } }

        /// <summary>The item's own title; "" where there is none.</summary>
        public string Title
        {
            get
            {
                if (_titlePublication == null)
                    return "";
                return _titlePublication.Title;
            }
        }

        /// <summary>The title of the publication the item appears in; "" where there is none.</summary>
        public string PublicationTitle
        {
            get
            {
                if (_publication == null)
                    return "";
                return _publication.Title;
            }
        }

        #endregion

        #region serialization

        [OnSerializing]
        private void RegisterSerialized(StreamingContext context)
        {
            if (_token == null)
                _token = Guid.NewGuid().ToString();
            _serializedItems[_token] = this;
        }

        /// <summary>
        /// Deserialized in the process that serialized it (the clipboard serializes what it holds),
        /// an item is the very item it was.
        /// </summary>
        public object GetRealObject(StreamingContext context)
        {
            object item = _serializedItems[_token];
            if (item == null)
                return this;
            return item;
        }

        #endregion
    }
}
