/*
 * ContextsListManager shows a two-entry window over a ContextCollection and tracks one selected
 * entry. _topIndex marks the first visible position. Initialize resets it, Down and Up move it one
 * step and clamp it, and Current rebuilds the window without moving it. Each of these refills and
 * returns the same _currentContexts instance, so a collection returned earlier changes on the next
 * call. Selection is independent of the window and indexes the full collection.
 */
using System;
using BibWormNG.APILibrary;
using System.ComponentModel.Design.Serialization;

namespace BibWormNG.DefaultUI
{
    public class ContextsListManager
    {
        #region fields

        /// <summary>
        /// Position in _contexts of the first of the two visible entries.
        /// </summary>
        protected int _topIndex = 0;

        protected ContextCollection _contexts = new ContextCollection();
        /// <summary>
        /// Reused buffer for the window; cleared and refilled on every call.
        /// </summary>
        protected ContextCollection _currentContexts = new ContextCollection();

        /// <summary>
        /// -1 means nothing is selected, and SelectedContext then returns null.
        /// </summary>
        private int _selectedIndex = -1;

        #endregion

        #region initialization

        public ContextsListManager()
            : base()
        {
        }

        public ContextsListManager(ContextCollection contexts)
            : this()
        {
            // Replaces the empty default with the caller's collection itself.
            _contexts = contexts;
        }

        #endregion

        #region properties

        public ContextCollection Contexts
        {
            get
            {
                return _contexts;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                // Only the upper bound is checked: with 3 contexts, 0 to 2 are accepted and 3
                // throws; -1 clears the selection.
                if (value < _contexts.Count)
                {
                    _selectedIndex = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("index", "You cannot specify an index larger than the number of contexts known to this item.");
                }
            }
        }

        public Context SelectedContext
        {
            get
            {
                if (_selectedIndex >= 0)
                {
                    return _contexts[_selectedIndex];
                }

                return null;
            }
            set
            {
                // A context not in the collection is ignored, leaving the selection unchanged.
                if (_contexts.Contains(value))
                {
                    _selectedIndex = _contexts.IndexOf(value);
                }
            }
        }

        public ContextCollection Current
        {
            get
            {
                _currentContexts.Clear();

                if (_contexts.Count > 0)
                {
                    // The window is always the entry at _topIndex and the one after it.
                    _currentContexts.Add(_contexts[_topIndex]);
                    _currentContexts.Add(_contexts[_topIndex + 1]);
                }

                return _currentContexts;
            }
        }

        #endregion

        #region interfaces

        public ContextCollection Initialize()
        {
            _currentContexts.Clear();

            // Resets the window to the first two contexts.
            _topIndex = 0;

            if (_contexts.Count > 0)
            {
                _currentContexts.Add(_contexts[_topIndex]);
                _currentContexts.Add(_contexts[_topIndex + 1]);
            }

            return _currentContexts;
        }

        public ContextCollection Down()
        {
            _currentContexts.Clear();

            if (_contexts.Count > 0)
            {
                _topIndex = _topIndex + 1;

                // Clamps so that both visible entries exist: with 5 contexts and top 3, the step
                // gives 4, 4 + 1 reaches 5, so top goes back to 3 and the window stays 3 and 4.
                if (_topIndex >= _contexts.Count || _topIndex + 1 >= _contexts.Count)
                {
                    // Math.Max keeps the top at 0 when there are fewer than two contexts.
                    _topIndex = Math.Max(_contexts.Count - 2, 0);
                }
                
                _currentContexts.Add(_contexts[_topIndex]);
                _currentContexts.Add(_contexts[_topIndex + 1]);
            }

            return _currentContexts;
        }

        public ContextCollection Up()
        {
            _currentContexts.Clear();

            if (_contexts.Count > 0)
            {
                _topIndex = _topIndex - 1;
 
                // Stepping up from the first entry stays at 0.
                if (_topIndex < 0)
                {
                    _topIndex = 0;
                }

                _currentContexts.Add(_contexts[_topIndex]);
                _currentContexts.Add(_contexts[_topIndex + 1]);
            }

            return _currentContexts;
        }

        #endregion
    }
}
