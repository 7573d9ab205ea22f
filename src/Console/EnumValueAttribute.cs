using System;
using Melradex.Software.Shared.Cad.Common.Localization;

namespace Melradex.Software.Shared.Cad.Common.Console
{
	/// <summary>
	/// Add an EnumValueAttribute to the enum property to specifify the possible or default values.
	/// This only influence the output of the UsageString.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
	public sealed class EnumValueAttribute : Attribute
	{
		/// <summary>
		/// StrValue is the accepted command-line text, and IntValue is the object stored in the
		/// property. Numbered markers in the description are localized at construction.
		/// </summary>
		public EnumValueAttribute(object intValue, string strValue, string description)
		{
			this.IntValue = intValue;
			this.StrValue = strValue;
			this.Description = LocalizationProvider.Current.GetLocalizedMelradexNumberedString(description);
		}

		public object IntValue { get; private set; }

		public string StrValue { get; private set; }

		public string Description { get; private set; }
	}
}
