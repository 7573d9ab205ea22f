using System;

namespace Melradex.Software.Shared.Cad.Common.Interfaces
{
	/// <summary>
	/// Supplies localized texts to the library and its callers.
	/// </summary>
	public interface ILocalizationProvider : IDisposable
	{
		string GetLocalizedMelradexMessage(int messageId, string defaultMessage, params object[] args);

		/// <summary>
		/// Replaces each numbered marker in pattern with the text of that message.
		/// </summary>
		string GetLocalizedMelradexNumberedString(string pattern);
	}
}
