/*
 * Reads the whole bibliography from an SQLite file into memory. Load runs the schema script, then
 * reads persons, contexts and items, mapping each row id to its object, and finally reads the link
 * tables to attach authors and contexts to items by those ids. The Items and Persons lists are
 * what the user interface shows, and they are filled only by Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Mono.Data.Sqlite;
using BibWormNG.APILibrary;

namespace BibWormNG.DALayer
{
    /// <summary>
    /// The default database: an SQLite file that holds the items and persons of the bibliography.
    /// </summary>
    public class BibliographyDatabase
    {
        #region fields

        protected SettingsProvider _mySettingsProvider;
        protected string _schemaFile;
        /// <summary>
        /// Items and Persons return these very lists, so callers see changes made by a later Load
        /// and can change the lists themselves.
        /// </summary>
        protected List<BibliographicalItem> _items = new List<BibliographicalItem>();
        protected PersonCollection _persons = new PersonCollection();

        #endregion

        #region initialization

        /// <param name="settingsProvider">Names the database and its categories.</param>
        /// <param name="schemaFile">The statements that create the tables where they are missing.</param>
        public BibliographyDatabase(SettingsProvider settingsProvider, string schemaFile)
        {
            _mySettingsProvider = settingsProvider;
            _schemaFile = schemaFile;
        }

        #endregion

        #region properties

        public List<BibliographicalItem> Items
        {
            get
            {
                return _items;
            }
        }

        public PersonCollection Persons
        {
            get
            {
                return _persons;
            }
        }

        #endregion

        #region interfaces

        /// <summary>Opens the database, creates the missing tables and reads all items and persons.</summary>
        public void Load()
        {
            // Clearing first keeps a second Load from adding duplicates. A failure part way leaves
            // the lists holding what had been read up to that point.
            _items.Clear();
            _persons.Clear();

            SqliteConnection connection = new SqliteConnection(_mySettingsProvider.DefaultDatabaseConnectionString);
            connection.Open();
            try
            {
                // The whole schema file is passed as one command text and runs on every Load,
                // before any table is read.
                SqliteCommand createTables = new SqliteCommand(File.ReadAllText(_schemaFile), connection);
                createTables.ExecuteNonQuery();

                // Keys are boxed Int64 values from GetInt64, so every lookup must also use a long;
                // an int key would find nothing.
                Hashtable personsById = new Hashtable();
                SqliteDataReader reader = Select(connection, "SELECT id, surname, firstname, born, died, is_author, is_editor, is_performer, is_contact, photo FROM persons ORDER BY id");
                while (reader.Read())
                {
                    Person person = new Person();
                    person.Surname = ReadString(reader, 1);
                    person.Firstname = ReadString(reader, 2);
                    person.Born = ReadString(reader, 3);
                    person.Died = ReadString(reader, 4);
                    person.IsAuthor = reader.GetBoolean(5);
                    person.IsEditor = reader.GetBoolean(6);
                    person.IsPerformer = reader.GetBoolean(7);
                    person.IsContact = reader.GetBoolean(8);
                    person.Photo = ReadImage(reader, 9);
                    // Hashtable.Add throws on a repeated id, which ends Load with the lists partly
                    // filled.
                    personsById.Add(reader.GetInt64(0), person);
                    _persons.Add(person);
                }
                reader.Close();

                Hashtable contextsById = new Hashtable();
                reader = Select(connection, "SELECT id, name FROM contexts");
                while (reader.Read())
                {
                    // Contexts are kept in no list of the database; they can be reached only
                    // through the items that link to them.
                    contextsById.Add(reader.GetInt64(0), new Context(reader.GetString(1)));
                }
                reader.Close();

                Hashtable itemsById = new Hashtable();
                reader = Select(connection, "SELECT id, category, item_type, title, publication_title, year, is_primary_literature, is_mine, is_on_loan, is_lent_out, image FROM items ORDER BY id");
                while (reader.Read())
                {
                    BibliographicalItem item = new BibliographicalItem();
                    // The row id becomes the item's ID as decimal text, so row 42 gives "42".
                    item.ID = reader.GetInt64(0).ToString();
                    item.Category = _mySettingsProvider.GetCategory(reader.GetString(1));
                    // 0 becomes FixedLiterature and 1 becomes UnfixedCitation; the cast passes any
                    // other number through as an unnamed enum value.
                    item.BibliographicalItemType = (BibliographicalItem.ItemType)reader.GetInt32(2);
                    // A NULL title leaves TitlePublication null, so the item's Title reads as "".
                    if (!reader.IsDBNull(3))
                        item.TitlePublication = new Publication(reader.GetString(3));
                    if (!reader.IsDBNull(4))
                        item.Publication = new Publication(reader.GetString(4));
                    item.Year = ReadString(reader, 5);
                    item.IsPrimaryLiterature = reader.GetBoolean(6);
                    item.IsMine = reader.GetBoolean(7);
                    item.IsOnLoan = reader.GetBoolean(8);
                    item.IsLentOut = reader.GetBoolean(9);
                    item.Image = ReadImage(reader, 10);
                    itemsById.Add(reader.GetInt64(0), item);
                    _items.Add(item);
                }
                reader.Close();

                // Sorting by item and then position appends each item's authors in their stored
                // order.
                reader = Select(connection, "SELECT item, person FROM item_authors ORDER BY item, position");
                while (reader.Read())
                {
                    ((BibliographicalItem)itemsById[reader.GetInt64(0)]).Authors.Add((Person)personsById[reader.GetInt64(1)]);
                }
                reader.Close();

                reader = Select(connection, "SELECT item, context FROM item_contexts ORDER BY item, position");
                while (reader.Read())
                {
                    ((BibliographicalItem)itemsById[reader.GetInt64(0)]).Contexts.Add((Context)contextsById[reader.GetInt64(1)]);
                }
                reader.Close();
            }
            finally
            {
                // The finally block closes the connection even when reading or the schema script
                // fails.
                connection.Close();
            }
        }

        #endregion

        #region helpers

        private static SqliteDataReader Select(SqliteConnection connection, string query)
        {
            return new SqliteCommand(query, connection).ExecuteReader();
        }

        /// <summary>A text column; NULL read as "".</summary>
        private static string ReadString(SqliteDataReader reader, int column)
        {
            if (reader.IsDBNull(column))
                return "";
            // Convert.ToString turns non-text values into text, so a year stored as the integer
            // 1999 reads as "1999".
            return Convert.ToString(reader.GetValue(column));
        }

        private static Image ReadImage(SqliteDataReader reader, int column)
        {
            if (reader.IsDBNull(column))
                return null;
            // The MemoryStream is not disposed, because GDI+ needs a Bitmap's source stream to
            // stay open for as long as the Bitmap is used.
            return new Bitmap(new MemoryStream((byte[])reader.GetValue(column)));
        }

        #endregion
    }
}
