/*
 * Formats default texts without any catalog. Messages return the given default, and numbered
 * tokens in a pattern are each passed to the virtual message lookup.
 */
using System;
using System.Text.RegularExpressions;
using Melradex.Software.Shared.Cad.Common.Interfaces;

namespace Melradex.Software.Shared.Cad.Common.Localization
{
	/// <summary>
	/// Message provider that does nothing, only formating is possible
	/// </summary>
	public class DefaultMessageProvider : ILocalizationProvider, IDisposable
	{
		private static Regex regExpNumbered = new Regex(@"#MELRADEX-(?<num>\d*)-#", RegexOptions.Compiled);

		/// <summary>
		/// The message id is ignored here. With no args the default is returned unformatted, so
		/// braces in it need no escaping.
		/// </summary>
		public virtual string GetLocalizedMelradexMessage(int messageId, string defaultMessage, params object[] args)
		{
			if (args.Length == 0)
			{
				return defaultMessage;
			}

			return string.Format(defaultMessage, args);
		}

		public virtual string GetLocalizedMelradexNumberedString(string pattern)
		{
			// Each token is rebuilt as its own default text, so this class leaves tokens
			// unchanged. An override of the lookup, as in LocalizationProvider, puts catalog text
			// in their place.
			return regExpNumbered.Replace(pattern, m =>
													{
														int i = int.Parse(m.Groups["num"].Value);
														return this.GetLocalizedMelradexMessage(i, string.Format("#MELRADEX-{0}-#", i));
													});
		}

		public virtual void Dispose()
		{
		}
	}
}
