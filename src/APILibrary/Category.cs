/*
 * Defines a category of items: four bookcard labels and one display flag for each field of an
 * item, all plain fields behind read/write properties, with CategoryCollection holding categories.
 * Category derives from BasicType, and CategoryCollection takes all its behaviour from
 * BasicTypeCollection. Both are marked serializable, so a category is written along with any
 * BibliographicalItem that holds it in its Category field. When such an item is read back in the
 * process that wrote it, GetRealObject returns the original item and with it the original
 * category, not the copy.
 */
using System;

namespace BibWormNG.APILibrary
{
    /// <summary>
    /// A category of items (a book, an article...): which fields it shows and the labels of its bookcards.
    /// </summary>
    [Serializable]
    public class Category : BasicType
    {
        #region fields

        /// <summary>
        /// The labels start as "" rather than null, so a new category yields empty text until a
        /// label is set.
        /// </summary>
        protected string _bookcardLabel1 = "";
        protected string _bookcardLabel2 = "";
        protected string _bookcardLabel3 = "";
        protected string _bookcardLabel4 = "";

        /// <summary>
        /// No flag is set anywhere in this class, so every flag starts false as a C# bool field
        /// does, and a new category shows no field until its flags are set one by one.
        /// </summary>
        protected bool _displayAbstract;
        protected bool _displayAcquisitionDate;
        protected bool _displayAddress;
        protected bool _displayAnnotations;
        protected bool _displayAuthor;
        protected bool _displayBinding;
        protected bool _displayChapter;
        protected bool _displayComments;
        protected bool _displayContexts;
        protected bool _displayDOI;
        protected bool _displayEdition;
        protected bool _displayEditor;
        protected bool _displayFiles;
        protected bool _displayFormat;
        protected bool _displayHowpublished;
        protected bool _displayImage;
        protected bool _displayInstitution;
        protected bool _displayIsPrimaryLiterature;
        protected bool _displayIsMine;
        /// <summary>
        /// IsOnLoan and IsLentOut are separate flags on an item, so each has its own display flag
        /// here, and both may be on at once.
        /// </summary>
        protected bool _displayIsOnLoan;
        protected bool _displayIsLentOut;
        protected bool _displayIsbnIssn;
        protected bool _displayItemLocations;
        protected bool _displayKeywords;
        protected bool _displayLanguages;
        protected bool _displayMonth;
        protected bool _displayNote;
        protected bool _displayNumber;
        protected bool _displayOccasion;
        protected bool _displayOrganization;
        protected bool _displayPages;
        protected bool _displayPrice;
        /// <summary>
        /// The item's PublicationTitle also falls back to "" when the item has no Publication.
        /// </summary>
        protected bool _displayPublication;
        protected bool _displayPublisher;
        protected bool _displayReturnDate;
        protected bool _displayRelatedItems;
        protected bool _displaySchool;
        protected bool _displaySeries;
        /// <summary>
        /// An item's Title already gives "" when it has no title publication, so showing the title
        /// with this flag on never meets a null title.
        /// </summary>
        protected bool _displayTitle;
        protected bool _displayYear;
        protected bool _displayUnfixedParent;
        protected bool _displayURL;
        protected bool _displayVolume;
        protected bool _displayBorrowerInfo;

        #endregion

        #region properties

        /// <summary>
        /// The setters accept any string, null included, and do no checks, so a label can become
        /// null after construction.
        /// </summary>
        public string BookcardLabel1 { get { return _bookcardLabel1; } set { _bookcardLabel1 = value; } }
        public string BookcardLabel2 { get { return _bookcardLabel2; } set { _bookcardLabel2 = value; } }
        public string BookcardLabel3 { get { return _bookcardLabel3; } set { _bookcardLabel3 = value; } }
        public string BookcardLabel4 { get { return _bookcardLabel4; } set { _bookcardLabel4 = value; } }

        /// <summary>
        /// Each display property reads and writes its own field directly and raises no change
        /// notice, so anything showing a category must read the flags again after they change.
        /// </summary>
        public bool DisplayAbstract { get { return _displayAbstract; } set { _displayAbstract = value; } }
        public bool DisplayAcquisitionDate { get { return _displayAcquisitionDate; } set { _displayAcquisitionDate = value; } }
        public bool DisplayAddress { get { return _displayAddress; } set { _displayAddress = value; } }
        public bool DisplayAnnotations { get { return _displayAnnotations; } set { _displayAnnotations = value; } }
        public bool DisplayAuthor { get { return _displayAuthor; } set { _displayAuthor = value; } }
        public bool DisplayBinding { get { return _displayBinding; } set { _displayBinding = value; } }
        public bool DisplayChapter { get { return _displayChapter; } set { _displayChapter = value; } }
        public bool DisplayComments { get { return _displayComments; } set { _displayComments = value; } }
        public bool DisplayContexts { get { return _displayContexts; } set { _displayContexts = value; } }
        public bool DisplayDOI { get { return _displayDOI; } set { _displayDOI = value; } }
        public bool DisplayEdition { get { return _displayEdition; } set { _displayEdition = value; } }
        public bool DisplayEditor { get { return _displayEditor; } set { _displayEditor = value; } }
        public bool DisplayFiles { get { return _displayFiles; } set { _displayFiles = value; } }
        public bool DisplayFormat { get { return _displayFormat; } set { _displayFormat = value; } }
        public bool DisplayHowpublished { get { return _displayHowpublished; } set { _displayHowpublished = value; } }
        public bool DisplayImage { get { return _displayImage; } set { _displayImage = value; } }
        public bool DisplayInstitution { get { return _displayInstitution; } set { _displayInstitution = value; } }
        public bool DisplayIsPrimaryLiterature { get { return _displayIsPrimaryLiterature; } set { _displayIsPrimaryLiterature = value; } }
        public bool DisplayIsMine { get { return _displayIsMine; } set { _displayIsMine = value; } }
        public bool DisplayIsOnLoan { get { return _displayIsOnLoan; } set { _displayIsOnLoan = value; } }
        public bool DisplayIsLentOut { get { return _displayIsLentOut; } set { _displayIsLentOut = value; } }
        public bool DisplayIsbnIssn { get { return _displayIsbnIssn; } set { _displayIsbnIssn = value; } }
        public bool DisplayItemLocations { get { return _displayItemLocations; } set { _displayItemLocations = value; } }
        public bool DisplayKeywords { get { return _displayKeywords; } set { _displayKeywords = value; } }
        public bool DisplayLanguages { get { return _displayLanguages; } set { _displayLanguages = value; } }
        public bool DisplayMonth { get { return _displayMonth; } set { _displayMonth = value; } }
        public bool DisplayNote { get { return _displayNote; } set { _displayNote = value; } }
        public bool DisplayNumber { get { return _displayNumber; } set { _displayNumber = value; } }
        public bool DisplayOccasion { get { return _displayOccasion; } set { _displayOccasion = value; } }
        public bool DisplayOrganization { get { return _displayOrganization; } set { _displayOrganization = value; } }
        public bool DisplayPages { get { return _displayPages; } set { _displayPages = value; } }
        public bool DisplayPrice { get { return _displayPrice; } set { _displayPrice = value; } }
        public bool DisplayPublication { get { return _displayPublication; } set { _displayPublication = value; } }
        public bool DisplayPublisher { get { return _displayPublisher; } set { _displayPublisher = value; } }
        public bool DisplayReturnDate { get { return _displayReturnDate; } set { _displayReturnDate = value; } }
        public bool DisplayRelatedItems { get { return _displayRelatedItems; } set { _displayRelatedItems = value; } }
        public bool DisplaySchool { get { return _displaySchool; } set { _displaySchool = value; } }
        public bool DisplaySeries { get { return _displaySeries; } set { _displaySeries = value; } }
        public bool DisplayTitle { get { return _displayTitle; } set { _displayTitle = value; } }
        public bool DisplayYear { get { return _displayYear; } set { _displayYear = value; } }
        public bool DisplayUnfixedParent { get { return _displayUnfixedParent; } set { _displayUnfixedParent = value; } }
        public bool DisplayURL { get { return _displayURL; } set { _displayURL = value; } }
        public bool DisplayVolume { get { return _displayVolume; } set { _displayVolume = value; } }
        public bool DisplayBorrowerInfo { get { return _displayBorrowerInfo; } set { _displayBorrowerInfo = value; } }

        #endregion
    }

    /// <summary>
    /// Adds no members of its own. Because Category is marked serializable, serializing it with the
    /// runtime formatters also needs BasicType and this base collection to be serializable.
    /// </summary>
    [Serializable]
    public class CategoryCollection : BasicTypeCollection<Category, BasicType, CategoryCollection>
    {
    }
}
