using System;
using Melradex.Software.Shared.Cad.Common.Localization;

namespace Melradex.Software.Shared.Cad.Common.Console
{
	/// <summary>
	/// Add the attribute and description of the Command Option to the property.
	/// The value of the property will be set when the command line option is set.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public sealed class OptionAttribute : Attribute
	{
		// Positional Key filed, which can be used to
		// simplify the construction of attribute usages
		public OptionAttribute(string key, string name, string description)
		{
			this.Key = key;
			// Name labels the value in usage and is also accepted as an alternative key; null
			// leaves both out.
			this.Name = name == null ? null : LocalizationProvider.Current.GetLocalizedMelradexNumberedString(name);
			this.Description = LocalizationProvider.Current.GetLocalizedMelradexNumberedString(description);
			// Options are required unless the attribute usage sets IsOptional.
			this.IsOptional = false;
		}

		public string Key { get; private set; }

		public string Name { get; private set; }

		public string Description { get; private set; }

		public bool IsOptional { get; set; }
	}
}
