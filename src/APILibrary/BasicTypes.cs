/*
 * Named settings entries (contexts, bindings, formats, languages and currencies) share one
 * name-and-description base, and each kind sits in its own typed list. A list finds an entry by
 * position or by key. The key is the name unless a type overrides it; Language and Currency use
 * their code instead. Key lookup scans the list and returns the first match, so with duplicate
 * keys the earliest entry wins. An unknown key gives index -1, which the int indexer turns into
 * null instead of throwing.
 */
using System;
using System.Collections;

namespace BibWormNG.APILibrary
{
    /// <summary>
    /// The base of every named entry of the settings and of an item: a name, a description
    /// and the key that its collection finds it by.
    /// </summary>
    [Serializable]
    public abstract class BasicType
    {
        #region fields

        /// <summary>
        /// Starts as "" so that Name and Description read "" and not null after the parameterless
        /// constructor.
        /// </summary>
        protected string _name = "";
        protected string _description = "";

        #endregion

        #region initialization

        protected BasicType()
        {
        }

        /// <summary>
        /// Nothing is checked here: a null name gives a null Key on name-keyed types, and
        /// IndexOf(null) would then find that entry through ==.
        /// </summary>
        protected BasicType(string name, string description)
        {
            _name = name;
            _description = description;
        }

        #endregion

        #region properties

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // For types that keep the default Key, renaming also changes the key. Lookup scans
                // the list on every call, so the collection finds the entry under its new name
                // without any reindexing.
                _name = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>The key its collection finds it by: the name, unless a type says otherwise.</summary>
        public virtual string Key
        {
            get
            {
                return _name;
            }
        }

        #endregion
    }

    /// <summary>
    /// The base of each typed collection of BasicTypes.
    /// </summary>
    [Serializable]
    public class BasicTypeCollection<T, TBase, TCollection> : CollectionBase
        where T : TBase
        where TBase : BasicType
        where TCollection : BasicTypeCollection<T, TBase, TCollection>
    {
        /// <summary>The entry at index; null outside the list.</summary>
        public T this[int index]
        {
            get
            {
                // T is always a BasicType subclass, so default(T) is null. For example, this[-1],
                // or this[2] on a list of two entries, gives null.
                if (index < 0 || index >= List.Count)
                    return default(T);
                return (T)List[index];
            }
        }

        /// <summary>The entry with this key; null for an unknown one.</summary>
        public T this[string key]
        {
            get
            {
                // An unknown key gives IndexOf = -1, which the range check above turns into null.
                return this[IndexOf(key)];
            }
        }

        public int Add(T entry)
        {
            // Goes through List so that CollectionBase.OnValidate runs first; the base rejects
            // null, and only ContextCollection lets it in. Returns the new entry's index.
            return List.Add(entry);
        }

        public bool Contains(T entry)
        {
            // BasicType does not override Equals, so this matches the very same instance, not
            // another entry with an equal key; use Contains(string) for a key match.
            return List.Contains(entry);
        }

        public int IndexOf(T entry)
        {
            return List.IndexOf(entry);
        }

        public bool Contains(string key)
        {
            return IndexOf(key) > -1;
        }

        public int IndexOf(string key)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // The null check skips the empty slots that a ContextCollection may hold. The cast
                // to TBase reads the virtual Key, so a Language matches on its code. The
                // comparison is ordinal and case-sensitive.
                if (List[i] != null && ((TBase)List[i]).Key == key)
                    return i;
            }
            return -1;
        }
    }

    [Serializable]
    public class Context : BasicType
    {
        public Context(string name)
            : base(name, "")
        {
        }
    }

    [Serializable]
    public class ContextCollection : BasicTypeCollection<Context, BasicType, ContextCollection>
    {
        /// <summary>Takes null too: a bookcard's window of two contexts holds null where its item has fewer.</summary>
        protected override void OnValidate(object value)
        {
        }
    }

    [Serializable]
    public class Binding : BasicType
    {
        public Binding(string name, string description)
            : base(name, description)
        {
        }
    }

    [Serializable]
    public class BindingCollection : BasicTypeCollection<Binding, BasicType, BindingCollection>
    {
    }

    [Serializable]
    public class Format : BasicType
    {
        public Format(string name, string description)
            : base(name, description)
        {
        }
    }

    [Serializable]
    public class FormatCollection : BasicTypeCollection<Format, BasicType, FormatCollection>
    {
    }

    [Serializable]
    public class Language : BasicType
    {
        #region fields

        protected string _code;
        protected string _alternative;

        #endregion

        /// <summary>
        /// The name comes last here, after the code and the alternative, unlike the base
        /// constructor.
        /// </summary>
        public Language(string code, string alternative, string name)
            : base(name, "")
        {
            _code = code;
            _alternative = alternative;
        }

        #region properties

        public string Code
        {
            get
            {
                return _code;
            }
        }

        public string Alternative
        {
            get
            {
                return _alternative;
            }
        }

        /// <summary>
        /// LanguageCollection[key] and IndexOf(key) therefore take the code, not the display name.
        /// </summary>
        public override string Key
        {
            get
            {
                return _code;
            }
        }

        #endregion
    }

    [Serializable]
    public class LanguageCollection : BasicTypeCollection<Language, BasicType, LanguageCollection>
    {
    }

    [Serializable]
    public class Currency : BasicType
    {
        #region fields

        protected string _code;
        protected string _symbol;
        protected ISettingsProvider _settingsProvider;

        #endregion

        /// <summary>
        /// The arguments run code, name, symbol; the name again goes to the base with an empty
        /// description.
        /// </summary>
        public Currency(string code, string name, string symbol, ISettingsProvider settingsProvider)
            : base(name, "")
        {
            _code = code;
            _symbol = symbol;
            _settingsProvider = settingsProvider;
        }

        #region properties

        public string Code
        {
            get
            {
                return _code;
            }
        }

        public string Symbol
        {
            get
            {
                return _symbol;
            }
        }

        public ISettingsProvider SettingsProvider
        {
            get
            {
                return _settingsProvider;
            }
        }

        /// <summary>
        /// As with Language, a CurrencyCollection is searched by the currency code.
        /// </summary>
        public override string Key
        {
            get
            {
                return _code;
            }
        }

        #endregion
    }

    [Serializable]
    public class CurrencyCollection : BasicTypeCollection<Currency, BasicType, CurrencyCollection>
    {
    }
}
