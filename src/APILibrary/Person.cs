/*
 * Models a person with name, life years, photo and four role flags, and PersonCollection, a typed
 * list of persons. The collection's ToString joins each person's "Surname, Firstname" text with ";
 * ".
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;

namespace BibWormNG.APILibrary
{
    /// <summary>
    /// A person of the bibliography: an author, editor, performer or contact.
    /// </summary>
    [Serializable]
    public class Person
    {
        #region fields

        /// <summary>
        /// The text fields start as "" so ToString and readers get empty text, not null, for a new
        /// person.
        /// </summary>
        protected string _surname = "";
        protected string _firstname = "";
        protected string _born = "";
        protected string _died = "";
        /// <summary>
        /// The photo stays null unless it is set, as it is when the database holds one.
        /// </summary>
        protected Image _photo;
        /// <summary>
        /// The role flags are independent, so one person may be author and editor at once.
        /// </summary>
        protected bool _isAuthor;
        protected bool _isEditor;
        protected bool _isPerformer;
        protected bool _isContact;

        #endregion

        #region properties

        public string Surname { get { return _surname; } set { _surname = value; } }
        public string Firstname { get { return _firstname; } set { _firstname = value; } }

        /// <summary>The year of birth; "" when unknown.</summary>
        public string Born { get { return _born; } set { _born = value; } }

        /// <summary>The year of death; "" when unknown.</summary>
        public string Died { get { return _died; } set { _died = value; } }

        public Image Photo { get { return _photo; } set { _photo = value; } }
        public bool IsAuthor { get { return _isAuthor; } set { _isAuthor = value; } }
        public bool IsEditor { get { return _isEditor; } set { _isEditor = value; } }
        public bool IsPerformer { get { return _isPerformer; } set { _isPerformer = value; } }
        public bool IsContact { get { return _isContact; } set { _isContact = value; } }

        #endregion

        public override string ToString()
        {
            // String concatenation treats null as empty, so a person with only a surname set gives
            // "Surname, " and a blank person gives ", ".
            return _surname + ", " + _firstname;
        }
    }

    [Serializable]
    public class PersonCollection : CollectionBase
    {
        /// <summary>The role a person must have to be shown.</summary>
        public enum RequiredPersonRole
        {
            rpNone,
            rpAuthor,
            rpEditor,
            rpPerformer,
            rpContact
        }

        public Person this[int index]
        {
            get
            {
                // The cast fails if something other than a Person was put into the underlying
                // list.
                return (Person)List[index];
            }
        }

        public int Add(Person person)
        {
            // Returns the position of the new person, which is the count before the call.
            return List.Add(person);
        }

        /// <summary>The persons, "Surname, Firstname" each, separated by "; ".</summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            foreach (Person person in List)
            {
                // The separator goes before every person but the first, so persons "A, B" and "C,
                // D" give "A, B; C, D", and an empty collection gives "".
                if (text.Length > 0)
                    text.Append("; ");
                text.Append(person.ToString());
            }
            return text.ToString();
        }
    }
}
