/*
 * Each test fills a database file through TestFiles, points a SettingsProvider at it through a
 * written config, and builds a BibliographyDatabase on the program's schema.sql. It then checks
 * what Load reads into Items and Persons. Load must run before either list is read.
 */
using System;
using System.IO;
using BibWormNG.APILibrary;
using BibWormNG.DALayer;
using Xunit;

namespace BibWormNG.Tests
{
    public class BibliographyDatabaseTests
    {
        /// <summary>
        /// Every caller passes a fresh folder, so tests never share a database file.
        /// </summary>
        private static BibliographyDatabase Load(string folder)
        {
            string file = Path.Combine(folder, "bibworm.db");
            TestFiles.FillDatabase(file);
            SettingsProvider settings = new SettingsProvider(TestFiles.WriteConfig(folder, "Data Source=" + file));
            BibliographyDatabase database = new BibliographyDatabase(settings, Path.Combine(Path.Combine(TestFiles.ProgramFolder, "config"), "schema.sql"));
            database.Load();
            return database;
        }

        [Fact]
        public void ReadsItemsWithAuthorsInOrderContextsCategoryAndFlags()
        {
            BibliographyDatabase database = Load(TestFiles.NewFolder());

            Assert.Equal(2, database.Items.Count);
            BibliographicalItem faust = database.Items[0];
            Assert.Equal("1", faust.ID);
            Assert.Equal("Faust", faust.Title);
            Assert.Null(faust.Publication);
            Assert.Equal("1808", faust.Year);
            // The authors come out as Goethe then Schiller, although Persons lists Schiller first.
            // The item therefore keeps its own author order.
            Assert.Equal("Goethe, Johann; Schiller, Friedrich", faust.Authors.ToString());
            Assert.Equal("Drama", faust.Contexts[0].Name);
            Assert.Equal("Weimar", faust.Contexts[1].Name);
            Assert.Equal("A whole book", faust.Category.Description);
            Assert.Equal(BibliographicalItem.ItemType.FixedLiterature, faust.BibliographicalItemType);
            Assert.True(faust.IsPrimaryLiterature && faust.IsMine && faust.IsLentOut);
            Assert.False(faust.IsOnLoan);

            BibliographicalItem citation = database.Items[1];
            Assert.Equal(BibliographicalItem.ItemType.UnfixedCitation, citation.BibliographicalItemType);
            Assert.Null(citation.TitlePublication);
            Assert.Equal("", citation.Title);
            Assert.Equal("Merkur", citation.PublicationTitle);
            Assert.True(citation.IsOnLoan);
            // Same, not Equal: an item's authors are the very Person objects held in Persons, not
            // copies.
            Assert.Same(database.Persons[0], citation.Authors[0]);
        }

        [Fact]
        public void ReadsPersonsWithRolesAndUnknownDatesAsEmpty()
        {
            BibliographyDatabase database = Load(TestFiles.NewFolder());

            Assert.Equal(2, database.Persons.Count);
            // Persons[1] is Goethe; his missing dates read as "", while Persons[0] has a known
            // birth year.
            Person goethe = database.Persons[1];
            Assert.Equal("Goethe, Johann", goethe.ToString());
            Assert.Equal("", goethe.Born);
            Assert.Equal("", goethe.Died);
            Assert.True(goethe.IsAuthor && goethe.IsPerformer && goethe.IsContact);
            Assert.False(goethe.IsEditor);
            Assert.Equal("1759", database.Persons[0].Born);
        }

        [Fact]
        public void CreatesTheMissingTablesOfAnEmptyDatabase()
        {
            string folder = TestFiles.NewFolder();
            string file = Path.Combine(folder, "new.db");
            SettingsProvider settings = new SettingsProvider(TestFiles.WriteConfig(folder, "Data Source=" + file));
            BibliographyDatabase database = new BibliographyDatabase(settings, Path.Combine(Path.Combine(TestFiles.ProgramFolder, "config"), "schema.sql"));

            // The first Load on a file without tables creates them from schema.sql; the insert
            // below succeeds only because they now exist.
            database.Load();
            TestFiles.Execute(file, "INSERT INTO persons (id, surname) VALUES (1, 'Kafka')");
            // A second Load reads the file again and picks up the row inserted from outside; a
            // person with only a surname prints as "Kafka, ".
            database.Load();

            Assert.Empty(database.Items);
            Assert.Equal("Kafka, ", database.Persons[0].ToString());
        }
    }
}
