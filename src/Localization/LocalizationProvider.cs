/*
 * Keeps one process-wide localization provider that looks up message ids in an
 * ILocalizationMessagesProvider. Current falls back to a shared DefaultMessageProvider until
 * Create installs a provider. Clear disposes the installed provider and returns to that fallback.
 */
using System;
using Melradex.Software.Shared.Cad.Common.Interfaces;

namespace Melradex.Software.Shared.Cad.Common.Localization
{
	/// <summary>
	/// This is the client interface to the localization of texts.
	/// </summary>
	public class LocalizationProvider : DefaultMessageProvider, ILocalizationProvider
	{
		private static DefaultMessageProvider defaultMessageProvider = new DefaultMessageProvider();

		/// <summary>
		/// volatile, so a provider that Create installs on one thread is seen by readers of Current
		/// on other threads.
		/// </summary>
		private static volatile ILocalizationProvider currentLocalizationProvider;

		private ILocalizationMessagesProvider messagesProvider;

		internal LocalizationProvider()
		{
		}

		#region Public Methods

		public static ILocalizationProvider Current
		{
			get
			{
				return currentLocalizationProvider ?? defaultMessageProvider;
			}
		}

		/// <summary>
		/// The new provider is fully set up before the old one is disposed and replaced.
		/// </summary>
		public static void Create(ILocalizationMessagesProvider messagesProvider)
		{
			var locProvider = new LocalizationProvider();
			locProvider.SetMessageProvider(messagesProvider);
			Clear();
			currentLocalizationProvider = locProvider;
		}

		public static void Clear()
		{
			if (currentLocalizationProvider != null)
			{
				currentLocalizationProvider.Dispose();
				currentLocalizationProvider = null;
			}
		}

		public override string GetLocalizedMelradexMessage(int messageId, string defaultMessage, params object[] args)
		{
			// Negative ids bypass the catalog: the default is used, or "???" when the default is
			// null or empty.
			if (messageId < 0)
			{
				if (string.IsNullOrEmpty(defaultMessage))
				{
					return "???";
				}
				if (args.Length == 0)
				{
					return defaultMessage;
				}

				return string.Format(defaultMessage, args);
			}

			if (args.Length == 0)
			{
				return this.GetLocalizedMelradexMessage(messageId);
			}

			// If the catalog text does not fit the arguments, string.Format throws FormatException
			// and the default message is formatted instead.
			try
			{
				return string.Format(this.GetLocalizedMelradexMessage(messageId), args);
			}
			catch(FormatException)
			{
			}

			return string.Format(defaultMessage, args);
		}

		public override void Dispose()
		{
			if (this.messagesProvider != null)
			{
				if (this.messagesProvider is IDisposable)
				{
					((IDisposable)this.messagesProvider).Dispose();
				}

				this.messagesProvider = null;
			}
		}

		#endregion Public Methods

		#region Private Methods

		private string GetLocalizedMelradexMessage(int messageId)
		{
			string message = string.Empty;
			// A missing id gives "Oops: " plus the id, for example "Oops: 60232", rather than the
			// caller's default.
			if (!this.messagesProvider.TryGetMessage(messageId, out message))
			{
				message = "Oops: " + messageId.ToString();
			}

			return message;
		}

		private void SetMessageProvider(ILocalizationMessagesProvider messagesProvider)
		{
			// Dispose is called first so any messages provider set earlier is released.
			this.Dispose();
			this.messagesProvider = messagesProvider;
		}

		#endregion Private Methods
	}
}
