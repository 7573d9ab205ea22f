using System;
using Melradex.Software.Shared.Cad.Common.Localization;

namespace Melradex.Software.Shared.Cad.Common.Console
{
    /// <summary>
	/// Add a OptionCategory before the OptionAttribute.
	/// This only influence the output of the UsageString.
	/// It introduces a text for an option category.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public sealed class OptionCategory : Attribute
	{
		/// <summary>
		/// Printed as an underlined heading before the options of the property it decorates. An
		/// empty description adds nothing below the underline.
		/// </summary>
		public OptionCategory(string title, string description = "")
		{
            this.Title = LocalizationProvider.Current.GetLocalizedMelradexNumberedString(title);
            this.Description = LocalizationProvider.Current.GetLocalizedMelradexNumberedString(description);
		}

		#region Properties

		public string Title { get; private set; }

		public string Description { get; private set; }

		#endregion
	}
}
