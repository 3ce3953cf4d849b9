/*
 * Carries the card index, the context's position within that card, and the context itself when a
 * selected context changes. All three are fixed at construction and read-only.
 */
using System;

namespace BibWormNG.DefaultUI
{
	public class SelectedContextChangedEventArgs : EventArgs
	{
		#region member variables

		protected BibWormNG.APILibrary.Context _context;
		protected int _cardIndex;
		protected int _contextIndex;

		#endregion

		#region Initialization

		/// <summary>
		/// Protected so only subclasses can create an instance without values.
		/// </summary>
		protected SelectedContextChangedEventArgs()
		{
		}

		#endregion

		#region Constructor
		public SelectedContextChangedEventArgs(int cardIndex, int contextIndex, BibWormNG.APILibrary.Context context)
		{
			_cardIndex = cardIndex;
			_contextIndex = contextIndex;
			_context = context;
		}

		#endregion

		#region properties

		public BibWormNG.APILibrary.Context Context
		{
			get
			{
				return _context;
			}
		}

		public int CardIndex
		{
			get
			{
				return _cardIndex;
			}
		}

		public int ContextIndex
		{
			get
			{
				return _contextIndex;
			}
		}

		#endregion
	}
}
