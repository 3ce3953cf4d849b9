using System;
using System.IO;
using Mono.Data.Sqlite;

// Mono's Windows Forms and GDI+ are not thread-safe: run the test classes one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BibWormNG.Tests
{
    /// <summary>Writes the folders, configs and databases that the tests run the program on.</summary>
    public static class TestFiles
    {
        /// <summary>The folder of the built program, with its config/ beside it.</summary>
        public static string ProgramFolder
        {
            // The built program, its config/ and TestPlugin.dll are expected beside the test
            // assembly.
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static string NewFolder()
        {
            // A new GUID gives a distinct folder for each call. The "N" format has no dashes. The
            // folder is not deleted here.
            string folder = Path.Combine(Path.GetTempPath(), "bibworm-test-" + Guid.NewGuid().ToString("N"));
            // config/ must exist before WriteConfig or StartTests put files into it.
            Directory.CreateDirectory(Path.Combine(folder, "config"));
            return folder;
        }

        /// <summary>A config with a category "Book" whose bookcard labels differ from the usual ones.</summary>
        public static string WriteConfig(string folder, string connectionString)
        {
            string file = Path.Combine(Path.Combine(folder, "config"), "config.xml");
            // The connection string goes into an XML attribute as it is, so it must not contain
            // characters that XML needs escaped.
            File.WriteAllText(file,
                "<bibworm><settings><db><default connectionString=\"" + connectionString + "\" /></db>" +
                "<currency display=\"code\" /><plugins><desktop-search dll=\"%APPDIR%/search.dll\" /></plugins></settings>" +
                "<categories><category name=\"Book\"><field name=\"title\">true</field><field name=\"url\">false</field>" +
                "<description>A whole book</description><bookcard-settings><label1>By:</label1><label2>Called:</label2>" +
                "<label3>Place:</label3><label4>When:</label4></bookcard-settings></category></categories>" +
                "<bindings><binding name=\"Hardcover\" description=\"boards\" /></bindings>" +
                "<formats><format name=\"Quarto\" description=\"large\" /></formats>" +
                "<languages><language code=\"de\" alternative=\"ger\" name=\"German\" /></languages>" +
                "<currencies><currency code=\"EUR\" symbol=\"E\" name=\"Euro\" /></currencies></bibworm>");
            return file;
        }

        /// <summary>Runs SQL on the SQLite database at file.</summary>
        public static void Execute(string file, string sql)
        {
            // SQLite creates the file if it does not exist yet.
            SqliteConnection connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            // FillDatabase relies on this one call running every statement in sql.
            new SqliteCommand(sql, connection).ExecuteNonQuery();
            connection.Close();
        }

        /// <summary>The shipped schema, then two persons and two items: Faust by Goethe and Schiller, and a citation.</summary>
        public static void FillDatabase(string file)
        {
            // The schema comes first so the tables exist before the inserts. The VALUES are
            // positional and must follow the column order in schema.sql.
            Execute(file, File.ReadAllText(Path.Combine(Path.Combine(ProgramFolder, "config"), "schema.sql")) +
                "INSERT INTO persons VALUES (1, 'Schiller', 'Friedrich', '1759', '1805', 1, 1, 0, 0, NULL);" +
                "INSERT INTO persons VALUES (2, 'Goethe', 'Johann', NULL, NULL, 1, 0, 1, 1, NULL);" +
                "INSERT INTO contexts VALUES (1, 'Drama'), (2, 'Weimar');" +
                "INSERT INTO items VALUES (1, 'Book', 0, 'Faust', NULL, '1808', 1, 1, 0, 1, NULL);" +
                "INSERT INTO items VALUES (2, 'Book', 1, NULL, 'Merkur', '2001', 0, 0, 1, 0, NULL);" +
                "INSERT INTO item_authors VALUES (1, 1, 1), (1, 2, 0), (2, 1, 0);" +
                "INSERT INTO item_contexts VALUES (1, 2, 1), (1, 1, 0);");
        }
    }
}
