namespace Melradex.Software.Shared.Cad.Common.Interfaces
{
	/// <summary>
	/// Supplies the text of a message by its number.
	/// </summary>
	public interface ILocalizationMessagesProvider
	{
		/// <summary>
		/// Returns false when no text is known for messageId.
		/// </summary>
		bool TryGetMessage(int messageId, out string message);
	}
}
