/*
 * Serves message texts by id from a private copy of a catalog dictionary, so later changes to the
 * caller's dictionary have no effect.
 */
using System.Collections.Generic;
using Melradex.Software.Shared.Cad.Common.Interfaces;

namespace Melradex.Software.Shared.Cad.Common.Localization
{
	/// <summary>
	/// An implementation of <see cref="ILocalizationMessagesProvider"/> that supplies
	/// messages for from message catalog.
	/// </summary>
	public class MessagesProvider : ILocalizationMessagesProvider
	{
		private IDictionary<int, string> messageCatalog = new Dictionary<int, string>();

		public MessagesProvider()
		{ 
		}

		public MessagesProvider(IDictionary<int, string> messageCatalog)
		{ 
			this.messageCatalog = new Dictionary<int, string>(messageCatalog);
		}

		public void SetMessageCatalog(IDictionary<int, string> messageCatalog)
		{
			this.messageCatalog.Clear();
			// The old copy is cleared and replaced by a fresh copy of the new catalog.
			this.messageCatalog = new Dictionary<int, string>(messageCatalog);
		}

		#region ILocalizationMessagesProvider Members

		public bool TryGetMessage(int messageId, out string message)
		{
			message = string.Empty;
			// On a miss, TryGetValue sets message to null, replacing the empty string, and returns
			// false.
			return messageCatalog.TryGetValue(messageId, out message);
		}

		#endregion
	}
}
