/*
 * Loads an XML configuration file into in-memory settings: the default database connection string,
 * currency display options, and the category, binding, format, language and currency lists. The
 * public constructor stores the file path and calls Initialize, which reads everything in one pass
 * with XPath queries. After that, the properties and Get methods only read those in-memory values,
 * except DesktopSearchPlugin, which opens and queries the file again on every access. Lookups by
 * name or code return null rather than throwing when nothing matches.
 */
using System;
using System.Data;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Xml.XPath;
using System.Web;

using BibWormNG.APILibrary;
using BibWormNG.DALayer;
using Binding = BibWormNG.APILibrary.Binding;

namespace BibWormNG
{
	[Serializable] public class SettingsProvider : ISettingsProvider
	{
		/// <summary>
		/// Kept after loading so that DesktopSearchPlugin can re-read the same file later.
		/// </summary>
		protected string _myConfigFile;
		protected string _myDefaultDbConnectionString = "";
		protected string _myCurrencyDisplayOptions = "";
		protected CategoryCollection _myCategories = new CategoryCollection();
		protected BindingCollection _myBindings = new BindingCollection();
		protected FormatCollection _myFormats = new FormatCollection();
		protected LanguageCollection _myLanguages = new LanguageCollection();
		protected CurrencyCollection _myCurrencies = new CurrencyCollection();
        /// <summary>
        /// Maps placeholder tokens to real folder paths. It is filled at the end of Initialize and
        /// exposed unchanged through SpecialFolders.
        /// </summary>
        protected SortedList _specialFolders = new SortedList();
		
		/// <summary>
		/// Prevents code outside the class from creating an instance without a configuration file,
		/// which would leave every setting at its empty default.
		/// </summary>
		private SettingsProvider() {}
		
		public SettingsProvider(string configFile)
		{
			this._myConfigFile = configFile;
			// Runs at once, so a missing or malformed file makes the constructor throw.
			this.Initialize();
		}
		
		/// <summary>
		/// Each list below is cleared before it is filled. For single-valued settings, only the
		/// first matching node is read, because MoveNext is called once and its result is not
		/// checked.
		/// </summary>
		protected void Initialize()
		{
			//	Create instance of an XPathDocument class.
			XPathDocument myXPathDoc = new XPathDocument(this._myConfigFile);

			// Create instance of an XPathNavigator class.
			XPathNavigator nav = myXPathDoc.CreateNavigator();

			// Move to the containing XPathNodeIterator, which contains the query's information.
			XPathNodeIterator iterator = nav.Select ("/bibworm/settings/db/default"); iterator.MoveNext();
			this._myDefaultDbConnectionString = iterator.Current.GetAttribute("connectionString", "");
			// Placeholders are replaced by plain, case-sensitive text matching, and Replace
			// changes every occurrence. For example, with a current directory of C:\App, "Data
			// Source=%APPDIR%\lib.db" becomes "Data Source=C:\App\lib.db". %APPDIR% uses the
			// process's working directory at load time.
			if (this._myDefaultDbConnectionString.Contains("%APPDIR%")) {
				this._myDefaultDbConnectionString = this._myDefaultDbConnectionString.Replace("%APPDIR%", Environment.CurrentDirectory);
			}
			if (this._myDefaultDbConnectionString.Contains("%MYDOCS%")) {
				this._myDefaultDbConnectionString = this._myDefaultDbConnectionString.Replace("%MYDOCS%", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			}
			if (this._myDefaultDbConnectionString.Contains("%DESKTOP%")) {
				this._myDefaultDbConnectionString = this._myDefaultDbConnectionString.Replace("%DESKTOP%", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
			}
			
			iterator = nav.Select ("/bibworm/settings/currency"); iterator.MoveNext();
			this._myCurrencyDisplayOptions = iterator.Current.GetAttribute("display", "");
			
			this._myCategories.Clear();
			// The [@name] predicate skips category elements that have no name attribute.
			iterator = nav.Select("/bibworm/categories/category[@name]");
			while (iterator.MoveNext()) {
				string name = iterator.Current.GetAttribute("name", "");
				Category cat = new Category();
				
				cat.Name = name;
				
				// The queries below start with "/", so they search from the document root and
				// ignore the clone's position. Only the name predicate limits them to this
				// category. If two categories share a name, both sets of child nodes match each of
				// them.
				XPathNavigator myNav = iterator.Current.Clone();
				
				XPathNodeIterator iterator2 = myNav.Select("/bibworm/categories/category[@name=\"" + name +"\"]/field");
				string fname;
				while (iterator2.MoveNext())
				{
					fname = iterator2.Current.GetAttribute("name", "");
					
					// Field names are lower-cased, so matching ignores case. ValueAsBoolean reads
					// the element text as an XML Schema boolean, so "true", "false", "1" and "0"
					// work and other text throws. Unknown names are skipped. If a field name
					// appears twice, the later value overwrites the earlier one.
					switch(fname.ToLower())
					{
						case "abstract":		cat.DisplayAbstract = iterator2.Current.ValueAsBoolean; break;
						case "acquisition_date":	cat.DisplayAcquisitionDate = iterator2.Current.ValueAsBoolean; break;
						case "address":		cat.DisplayAddress = iterator2.Current.ValueAsBoolean; break;
						case "annotations":	cat.DisplayAnnotations = iterator2.Current.ValueAsBoolean; break;
						case "author":		cat.DisplayAuthor = iterator2.Current.ValueAsBoolean; break;
						case "binding":		cat.DisplayBinding = iterator2.Current.ValueAsBoolean; break;
						case "chapter":		cat.DisplayChapter = iterator2.Current.ValueAsBoolean; break;
						case "comments":		cat.DisplayComments = iterator2.Current.ValueAsBoolean; break;
						case "contexts":		cat.DisplayContexts = iterator2.Current.ValueAsBoolean; break;
						case "doi":			cat.DisplayDOI = iterator2.Current.ValueAsBoolean; break;
						case "edition":		cat.DisplayEdition = iterator2.Current.ValueAsBoolean; break;
						case "editor":		cat.DisplayEditor = iterator2.Current.ValueAsBoolean; break;
						case "files":		cat.DisplayFiles = iterator2.Current.ValueAsBoolean; break;
						case "format":		cat.DisplayFormat = iterator2.Current.ValueAsBoolean; break;
						case "howpublished":	cat.DisplayHowpublished = iterator2.Current.ValueAsBoolean; break;
						case "image":		cat.DisplayImage = iterator2.Current.ValueAsBoolean; break;
						case "institution":	cat.DisplayInstitution = iterator2.Current.ValueAsBoolean; break;
						case "is_primary_literature":	cat.DisplayIsPrimaryLiterature = iterator2.Current.ValueAsBoolean; break;
						case "is_mine":		cat.DisplayIsMine = iterator2.Current.ValueAsBoolean; break;
						case "is_on_loan":	cat.DisplayIsOnLoan = iterator2.Current.ValueAsBoolean; break;
						case "is_lent_out":	cat.DisplayIsLentOut = iterator2.Current.ValueAsBoolean; break;
						case "isbn_issn":		cat.DisplayIsbnIssn = iterator2.Current.ValueAsBoolean; break;
						case "item_locations":	cat.DisplayItemLocations = iterator2.Current.ValueAsBoolean; break;
						case "keywords":		cat.DisplayKeywords = iterator2.Current.ValueAsBoolean; break;
						case "languages":	cat.DisplayLanguages = iterator2.Current.ValueAsBoolean; break;
						case "month":		cat.DisplayMonth = iterator2.Current.ValueAsBoolean; break;
						case "note":		cat.DisplayNote = iterator2.Current.ValueAsBoolean; break;
						case "number":		cat.DisplayNumber = iterator2.Current.ValueAsBoolean; break;
						case "occasion":		cat.DisplayOccasion = iterator2.Current.ValueAsBoolean; break;
						case "organization":	cat.DisplayOrganization = iterator2.Current.ValueAsBoolean; break;
						case "pages":		cat.DisplayPages = iterator2.Current.ValueAsBoolean; break;
						case "price":		cat.DisplayPrice = iterator2.Current.ValueAsBoolean; break;
						case "publication":	cat.DisplayPublication = iterator2.Current.ValueAsBoolean; break;
						case "publisher":		cat.DisplayPublisher = iterator2.Current.ValueAsBoolean; break;
						case "return_date":		cat.DisplayReturnDate = iterator2.Current.ValueAsBoolean; break;
						case "related_items":	cat.DisplayRelatedItems = iterator2.Current.ValueAsBoolean; break;
						case "school":		cat.DisplaySchool = iterator2.Current.ValueAsBoolean; break;
						case "series":		cat.DisplaySeries = iterator2.Current.ValueAsBoolean; break;
						case "title":		cat.DisplayTitle = iterator2.Current.ValueAsBoolean; break;
						case "year":		cat.DisplayYear = iterator2.Current.ValueAsBoolean; break;
						case "unfixed_parent":	cat.DisplayUnfixedParent = iterator2.Current.ValueAsBoolean; break;
						case "url":		cat.DisplayURL = iterator2.Current.ValueAsBoolean; break;
						case "volume":		cat.DisplayVolume = iterator2.Current.ValueAsBoolean; break;
						case "borrower_info":	cat.DisplayBorrowerInfo = iterator2.Current.ValueAsBoolean; break;
					}
				}
				
				// Only the first description element is used, and its value is the text of all its
				// descendant nodes.
				iterator2 = myNav.Select("/bibworm/categories/category[@name=\"" + name +"\"]/description"); iterator2.MoveNext();
				cat.Description = iterator2.Current.Value;
				
				// The four label queries run before the labels are assigned together, so each card
				// label comes from the first matching labelN element.
				iterator2 = myNav.Select("/bibworm/categories/category[@name=\"" + name +"\"]/bookcard-settings/label1"); iterator2.MoveNext();
				string bcl1 = iterator2.Current.Value;
				iterator2 = myNav.Select("/bibworm/categories/category[@name=\"" + name +"\"]/bookcard-settings/label2"); iterator2.MoveNext();
				string bcl2 = iterator2.Current.Value;
				iterator2 = myNav.Select("/bibworm/categories/category[@name=\"" + name +"\"]/bookcard-settings/label3"); iterator2.MoveNext();
				string bcl3 = iterator2.Current.Value;
				iterator2 = myNav.Select("/bibworm/categories/category[@name=\"" + name +"\"]/bookcard-settings/label4"); iterator2.MoveNext();
				string bcl4 = iterator2.Current.Value;
				
				cat.BookcardLabel1 = bcl1; cat.BookcardLabel2 = bcl2; cat.BookcardLabel3 = bcl3; cat.BookcardLabel4 = bcl4;
				
				// The category is added only after every field, the description and the labels are
				// set.
				this._myCategories.Add(cat);			
			}
			
			this._myBindings.Clear();
			// Both attributes are passed to the Binding constructor as read. A missing description
			// attribute comes back as an empty string from GetAttribute.
			iterator = nav.Select("/bibworm/bindings/binding[@name]");
			while (iterator.MoveNext()) {
				string name = iterator.Current.GetAttribute("name", "");
				string description = iterator.Current.GetAttribute("description", "");
				Binding binding = new Binding(name, description);
				this._myBindings.Add(binding);
			}
			
			this._myFormats.Clear();
			iterator = nav.Select("/bibworm/formats/format[@name]");
			while (iterator.MoveNext()) {
				string name = iterator.Current.GetAttribute("name", "");
				string description = iterator.Current.GetAttribute("description", "");
				Format format = new Format(name, description);
				this._myFormats.Add(format);
			}
			
			this._myLanguages.Clear();
			// Entries are keyed by the code attribute, which is the key GetLanguage looks up.
			// Alternative and name default to empty strings when absent.
			iterator = nav.Select("/bibworm/languages/language[@code]");
			while (iterator.MoveNext()) {
				string code = iterator.Current.GetAttribute("code", "");
				string alternative = iterator.Current.GetAttribute("alternative", "");
				string name = iterator.Current.GetAttribute("name", "");
				Language lang = new Language(code, alternative, name);
				this._myLanguages.Add(lang);
			}
			
			this._myCurrencies.Clear();
			iterator = nav.Select("/bibworm/currencies/currency[@code]");
			while (iterator.MoveNext()) {
				string code = iterator.Current.GetAttribute("code", "");
				string symbol = iterator.Current.GetAttribute("symbol", "");
				string name = iterator.Current.GetAttribute("name", "");
				// Unlike the other list items, each Currency receives this provider as well as its
				// attributes.
				Currency curr = new Currency(code, name, symbol, this);
				this._myCurrencies.Add(curr);
			}
			
            // This list is not cleared first, unlike the collections above, and SortedList.Add
            // throws on a key that already exists. As a result, Initialize can complete only once
            // per instance.
            this._specialFolders.Add("$SYSTEM.MYDOCS$", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            this._specialFolders.Add("$SYSTEM.PROGRAMFILES$", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
		}

        /// <summary>
        /// The file is parsed again on every read, so edits made to it after construction show up
        /// here but in no other setting.
        /// </summary>
        public string DesktopSearchPlugin {	get {
			string retVal = "";

			//	Create instance of an XPathDocument class.
			XPathDocument myXPathDoc = new XPathDocument(_myConfigFile);

			// Create instance of an XPathNavigator class.
			XPathNavigator nav = myXPathDoc.CreateNavigator();

			// The XPathDocument is built outside this try block, so an unreadable file throws to
			// the caller. Failures in the query show a message box and return whatever retVal
			// holds by then, normally an empty string.
			try {
				// Move to the containing XPathNodeIterator, which contains the query's information.
				XPathNodeIterator iterator;

				iterator = nav.Select ("/bibworm/settings/plugins/desktop-search"); iterator.MoveNext();
				retVal = iterator.Current.GetAttribute("dll", "");
				// Only %APPDIR% is expanded here. %MYDOCS% and %DESKTOP% remain as literal text,
				// unlike in the connection string.
				if (retVal.Contains("%APPDIR%")) {
					retVal = retVal.Replace("%APPDIR%", System.Environment.CurrentDirectory);
				}
			}
			catch (Exception e) {
				MessageBox.Show(e.Message);
			}

			return retVal;
		} }

        /// <summary>
        /// This returns the live list, not a copy, so callers can change the provider's entries.
        /// </summary>
        public SortedList SpecialFolders {  get { return this._specialFolders; } }
		
		/// <summary>
		/// The Contains check comes before the indexer, so an unknown name returns null. The same
		/// pattern applies to the four lookups that follow.
		/// </summary>
		public Category GetCategory(string name)
		{
			if (this._myCategories.Contains(name)) return this._myCategories[name];
			return null;
		}
		
		/// <summary>
		/// Like the other collection properties, this hands out the same instance that Initialize
		/// filled.
		/// </summary>
		public CategoryCollection Categories {  get { return this._myCategories; } }
		
		public Binding GetBinding(string name)
		{
			if (this._myBindings.Contains(name)) return this._myBindings[name];
			return null;
		}
		
		public Format GetFormat(string name)
		{
			if (this._myFormats.Contains(name)) return this._myFormats[name];
			return null;
		}
		
		/// <summary>
		/// Languages are looked up by code, the same attribute used to select them from the file.
		/// </summary>
		public Language GetLanguage(string code)
		{
			if (this._myLanguages.Contains(code)) return this._myLanguages[code];
			return null;
		}
		
		public Currency GetCurrency(string code)
		{
			if (this._myCurrencies.Contains(code)) return this._myCurrencies[code];
			return null;
		}
		
		/// <summary>
		/// Placeholders in this value have already been expanded when Initialize ran.
		/// </summary>
		public string DefaultDatabaseConnectionString {  get { return this._myDefaultDbConnectionString; } }
		public CurrencyCollection Currencies {  get { return this._myCurrencies; } }
		/// <summary>
		/// This property is implemented explicitly, so it is reachable only through an
		/// ISettingsProvider reference. It returns the display attribute read from the currency
		/// settings node.
		/// </summary>
		string ISettingsProvider.CurrencyDisplayOptions {
			get { return this._myCurrencyDisplayOptions; }
			set {}
		}
		
		public BindingCollection Bindings {  get { return this._myBindings; } }
		public FormatCollection Formats {  get { return this._myFormats; } }
		public LanguageCollection Languages {  get { return this._myLanguages; } }
	}
}
