/*
 * Binds the process command line to properties marked with OptionAttribute and builds the matching
 * help text. The first reading call splits the arguments into an option-to-value dictionary, which
 * optionsDictionary keeps for every later call. ReadCommandLineOptions then walks the target
 * object's properties by reflection, converts each value by property type and counts problems in
 * ErrorCount, while UsageString describes the options declared on this instance's own type.
 * OptionEnabledEvent, when handled, hides options from both binding and help. ErrorCount is never
 * reset here, so it adds up across calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Melradex.Software.Shared.Cad.Common.Localization;
using Melradex.Software.Shared.Cad.Common.Extensions;

namespace Melradex.Software.Shared.Cad.Common.Console
{
	[Serializable]
	public class CommandLineOptions
	{
		public delegate bool ShowOptionAction(string option);

		/// <summary>
		/// When this is null every option is enabled; otherwise the handler's result decides per
		/// key. With several handlers attached, the multicast delegate returns the last handler's
		/// value.
		/// </summary>
		public event ShowOptionAction OptionEnabledEvent;

		/// <summary>
		/// Null until ReadCommandLineOptionsToDictionary builds it. Keys are option names without
		/// their leading '-' or '/'. Values are the following argument, or an empty string for a
		/// bare flag.
		/// </summary>
		protected Dictionary<string, string> optionsDictionary;

		/// <summary>
		/// Counts every error reported in this class, including duplicates and stray arguments
		/// found while the dictionary is built. XmlIgnore on the property keeps it out of XML
		/// serialization.
		/// </summary>
		protected int errorCount;

		[XmlIgnore]
		public virtual int ErrorCount
		{
			get { return errorCount; }
			set { errorCount = value; }
		}

		/// <summary>
		/// Formats the message with string.Format and writes it to standard output; being virtual,
		/// a host can redirect it.
		/// </summary>
		public virtual void InfoMessage(string message, params object[] args)
		{
			System.Console.WriteLine(string.Format(message, args));
		}

		/// <summary>
		/// Writes to standard error with a fixed prefix. Every error path in this class calls this
		/// before incrementing ErrorCount.
		/// </summary>
		public virtual void ErrorMessage(string message, params object[] args)
		{
			System.Console.Error.WriteLine("*** Error: " + string.Format(message, args));
		}

		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public virtual string AssemblyTitle()
		{
			// Reads from the entry assembly, so the help header describes the running program. A
			// missing attribute yields an empty string, as in the other Assembly methods.
			object[] attributes = System.Reflection.Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
			if (attributes.Length == 0)
			{
				return string.Empty;
			}

			return ((AssemblyTitleAttribute)attributes[0]).Title;
		}

		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords")]

		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public virtual string AssemblyDescription()
		{
			object[] attributes = System.Reflection.Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
			if (attributes.Length == 0)
			{
				return string.Empty;
			}

			return ((AssemblyDescriptionAttribute)attributes[0]).Description;
		}

		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords")]
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public virtual string AssemblyCompany()
		{
			object[] attributes = System.Reflection.Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
			if (attributes.Length == 0)
			{
				return string.Empty;
			}

			return ((AssemblyCompanyAttribute)attributes[0]).Company;
		}

		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords")]
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public virtual string AssemblyProduct()
		{
			object[] attributes = System.Reflection.Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
			if (attributes.Length == 0)
			{
				return string.Empty;
			}

			return ((AssemblyProductAttribute)attributes[0]).Product;
		}

		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public virtual string AssemblyCopyright()
		{
			object[] attributes = System.Reflection.Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
			if (attributes.Length == 0)
			{
				return string.Empty;
			}

			return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
		}

		/// <summary>
		/// Parses the command line first if needed, so this works before ReadCommandLineOptions has
		/// run. The key must match exactly, without its '-' or '/'.
		/// </summary>
		public virtual bool HasOption(string key)
		{
			this.ReadCommandLineOptionsToDictionary();
			return this.optionsDictionary.ContainsKey(key);
		}

		/// <summary>
		/// Returns the field itself without parsing, so it is null until a reading method has run,
		/// and changes made through it alter later lookups.
		/// </summary>
		public IDictionary<string, string> GetOptionValues()
		{
			return this.optionsDictionary;
		}

		/// <summary>
		/// Returns true only if ErrorCount is zero at the end, and that count includes errors from
		/// earlier calls and from building the dictionary. Each enabled option key is removed from
		/// a copy of the given keys; any key still left afterwards is reported as invalid, so an
		/// unknown option makes the call fail.
		/// </summary>
		public virtual bool ReadCommandLineOptions(object optionsObject)
		{
			this.ReadCommandLineOptionsToDictionary();

			HashSet<string> commands = new HashSet<string>();
			commands.UnionWith(this.optionsDictionary.Keys);
			
			foreach (PropertyInfo propertyInfo in optionsObject.GetType().GetProperties())
			{
				Attribute[] attributes = Attribute.GetCustomAttributes(propertyInfo);

				// Maps each EnumValueAttribute's command-line string to the value stored in the
				// property. When this map is not empty, only these strings are accepted for an
				// enum option.
				Dictionary<string, object> enumValues = new Dictionary<string, object>();
				foreach (Attribute attribute in attributes)
				{
					if (attribute is EnumValueAttribute)
					{
						EnumValueAttribute enumValueAttribute = (EnumValueAttribute)attribute;
						enumValues[enumValueAttribute.StrValue] = enumValueAttribute.IntValue;
					}
				}

				Type propertyType = propertyInfo.PropertyType;
				// Nullable<T> is unwrapped so a nullable enum is handled as an enum. The bool,
				// string, int? and double? checks below compare the declared type instead.
				if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
				{
					propertyType = propertyInfo.PropertyType.GetGenericArguments()[0];
				}

				foreach (Attribute attribute in attributes)
				{
					if (attribute is OptionAttribute)
					{
						bool found = false;

						OptionAttribute optionAttribute = (OptionAttribute)attribute;
						if (this.OptionEnabledEvent == null || this.OptionEnabledEvent.Invoke(optionAttribute.Key))
						{
							// Removing the key before reading its value marks it as known even if
							// the value is then rejected.
							commands.Remove(optionAttribute.Key);
							string val = GetOption(optionAttribute);
							if (propertyType.IsEnum)
							{
								if (val != null)
								{
									// Check if val is a valid EnumValue, if so use this.
									if (enumValues.Count > 0)
									{
										// The lookup is exact and case-sensitive. A rejected value
										// still sets found, so the option gets only the
										// invalid-value error and not also the not-optional one.
										found = true;
										if (!enumValues.ContainsKey(val))
										{
											this.ErrorMessage(LocalizationProvider.Current.GetLocalizedMelradexMessage(60232, "\"{0}\" is not a valid value for option -{1}"), val, optionAttribute.Key);
											this.ErrorCount++;
										}
										else
										{
											propertyInfo.SetValue(optionsObject, enumValues[val], null);
											found = true;
										}
									}
									else // Try to interpret the Enum Name directly.
									{
										// Without EnumValue attributes the member name goes to
										// Enum.Parse, which here is case-sensitive and also
										// accepts numeric strings.
										try
										{
											propertyInfo.SetValue(optionsObject, Enum.Parse(propertyType, val), null);
											found = true;
										}
										catch (Exception)
										{
											this.ErrorMessage(LocalizationProvider.Current.GetLocalizedMelradexMessage(60232, "\"{0}\" is not a valid value for option -{1}"), val, optionAttribute.Key);
											this.ErrorCount++;
										}
									}
								}
							}
							else if (propertyInfo.PropertyType == typeof(bool))
							{
								// val == null -> flag not given (false)
								// val == string.Empty -> option without parameter ( true)
								bool boolValue = (val != null);
								// A flag never counts as missing and is only ever set to true. Any
								// value after it, even "no", still means true, because only
								// presence is checked.
								found = true;
								if (boolValue)
								{
									propertyInfo.SetValue(optionsObject, boolValue, null);
								}
							}
							else if (propertyInfo.PropertyType == typeof(string))
							{
								found = (val != null);
								if (found)
								{
									propertyInfo.SetValue(optionsObject, val, null);
								}

								// Found is judged from the property after assignment, so a default
								// already in the object satisfies a required option that was not
								// given.
								string val1 = (string)propertyInfo.GetValue(optionsObject, null);
								found = (val1 != null);
							}
							else if (propertyInfo.PropertyType == typeof(int?))
							{
								int? intValue = null;
								if (val != null)
								{
									found = true;
									try
									{
										// int.Parse uses the current culture. On failure intValue
										// stays null and is still written, replacing any default,
										// so a required option then also fails the check below.
										intValue = int.Parse(val);
									}
									catch (Exception)
									{
										this.ErrorMessage(LocalizationProvider.Current.GetLocalizedMelradexMessage(60233, "The option -{0} is not in the form of a number."), optionAttribute.Key);
										this.ErrorCount++;
									}

									propertyInfo.SetValue(optionsObject, intValue, null);
								}

								intValue = (int?)propertyInfo.GetValue(optionsObject, null);
								found = intValue.HasValue;
							}
							else if (propertyInfo.PropertyType == typeof(double?))
							{
								double? doubleValue = null;
								if (val != null)
								{
									found = true;
									try
									{
										// Unlike the int case, this parses with the invariant
										// culture, so the decimal separator is always '.'.
										doubleValue = double.Parse(val, CultureInfo.InvariantCulture);
									}
									catch (Exception)
									{
										this.ErrorMessage(LocalizationProvider.Current.GetLocalizedMelradexMessage(60234, "The option -{0} is not in the Form of a float number (#.##)."), optionAttribute.Key);
										this.ErrorCount++;
									}

									propertyInfo.SetValue(optionsObject, doubleValue, null);
								}

								doubleValue = (double?)propertyInfo.GetValue(optionsObject, null);
								found = doubleValue.HasValue;
							}

							// found stays false for an enum option with no value and for property
							// types not handled above.
							if (!found && !optionAttribute.IsOptional)
							{
								this.ErrorMessage(LocalizationProvider.Current.GetLocalizedMelradexMessage(60235, "The option -{0} is not optional."), optionAttribute.Key);
								this.ErrorCount++;
							}
						}
					}
				}
			}

			// Whatever remains was given on the command line but matches no enabled option key,
			// which includes keys hidden by OptionEnabledEvent.
			while (commands.Count > 0)
			{
				String command = commands.First();
				commands.Remove(command);
				this.ErrorMessage(LocalizationProvider.Current.GetLocalizedMelradexMessage(60236, "Invalid Option -{0}."), command);
				this.ErrorCount++;
			}

			return this.ErrorCount == 0;
		}

		/// <summary>
		/// Builds three parts: a header from the entry assembly's attributes, a one-line synopsis,
		/// and a description block per option whose wrapped text lines up after the key column.
		/// </summary>
		public virtual string UsageString()
		{
			StringBuilder sb = new StringBuilder();

			int terminalWidth = 80;
			int keyColWidth = 1;

			sb.AppendLine(string.Empty);
			sb.AppendLine(this.AssemblyProduct());
			sb.AppendLine(this.AssemblyCopyright() + " by " + this.AssemblyCompany());
			sb.AppendLine(string.Empty);
			sb.AppendLine(this.AssemblyDescription());
			sb.AppendLine(string.Empty);

			sb.Append(Assembly.GetEntryAssembly().GetName().Name);
			foreach (PropertyInfo propertyInfo in this.GetType().GetProperties())
			{
				Attribute[] attributes = Attribute.GetCustomAttributes(propertyInfo);

				foreach (Attribute attribute in attributes)
				{
					if (attribute is OptionAttribute)
					{
						OptionAttribute optionAttribute = (OptionAttribute)attribute;

						keyColWidth = Math.Max(keyColWidth, optionAttribute.Key.Length);
					}
				}
			}

			// Three extra columns hold the dash and spaces around the key, and the rest of an
			// 80-column line, minus two, is left for text. Hidden options still count toward the
			// width. Example: a longest key of "verbose" (7) gives keyColWidth 10 and
			// terminalWidth 80 - 12 = 68.
			keyColWidth += 3; // " -*** "
			terminalWidth -= keyColWidth + 2;

			foreach (PropertyInfo propertyInfo in this.GetType().GetProperties())
			{
				Attribute[] attributes = Attribute.GetCustomAttributes(propertyInfo);

				foreach (Attribute attribute in attributes)
				{
					if (attribute is OptionAttribute)
					{
						OptionAttribute optionAttribute = (OptionAttribute)attribute;

						if (this.OptionEnabledEvent == null || this.OptionEnabledEvent.Invoke(optionAttribute.Key))
						{
							// Optional options and flags appear in brackets, such as " [-v]",
							// while required ones appear bare, such as " -in file". Non-flags show
							// Name, or the localized word "value" when Name is null.
							var showBrackets = optionAttribute.IsOptional || propertyInfo.PropertyType == typeof(bool);
							if (showBrackets)
							{
								sb.Append(" [-");
							}
							else
							{
								sb.Append(" -");
							}

							sb.Append(optionAttribute.Key);
							if (propertyInfo.PropertyType != typeof(bool))
							{
								sb.Append(" ");
								sb.Append(optionAttribute.Name ?? LocalizationProvider.Current.GetLocalizedMelradexMessage(60231, "value"));
							}

							if (showBrackets)
							{
								sb.Append("]");
							}
						}
					}
				}
			}

			sb.Append("\r\n\r\n");

			foreach (PropertyInfo propertyInfo in this.GetType().GetProperties())
			{
				Attribute[] attributes = Attribute.GetCustomAttributes(propertyInfo);

				string possibleOptions = string.Empty;
				foreach (Attribute attribute in attributes)
				{
					if (attribute is EnumValueAttribute)
					{
						EnumValueAttribute enumValueAttribute = (EnumValueAttribute)attribute;
						possibleOptions += "\r\n  " + enumValueAttribute.StrValue + ": " + enumValueAttribute.Description;
					}
				}

				Type propertyType = propertyInfo.PropertyType;
				if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
				{
					propertyType = propertyInfo.PropertyType.GetGenericArguments()[0];
				}

				// An enum without EnumValue attributes lists its member names on one
				// comma-separated line instead.
				if (propertyType.IsEnum && possibleOptions == string.Empty)
				{
					// Rough and ready, but probably good enough
					possibleOptions = "\r\n" + string.Join(", ", propertyType.GetEnumNames());
				}

				foreach (Attribute attribute in attributes)
				{
					// A category heading is printed before its property's option, underlined with
					// '=' to the length of the title. The description paragraph is skipped when it
					// is empty.
					if (attribute is OptionCategory)
					{
						OptionCategory category = (OptionCategory)attribute;
						sb.Append("\r\n");
						sb.Append(category.Title);
						sb.Append("\r\n");
						sb.Append('=', category.Title.Length);
						sb.Append("\r\n");
						if (category.Description != string.Empty)
						{
							sb.Append(category.Description);
							sb.Append("\r\n\r\n");
						}
					}
				}

				foreach (Attribute attribute in attributes)
				{
					if (attribute is OptionAttribute)
					{
						OptionAttribute optionAttribute = (OptionAttribute)attribute;
						if (this.OptionEnabledEvent == null || this.OptionEnabledEvent.Invoke(optionAttribute.Key))
						{
							// PadLeft right-aligns "-key" within the key column; for example,
							// "-in" in a width of 10 gets seven leading spaces.
							sb.AppendFormat(("-" + optionAttribute.Key).PadLeft(keyColWidth, ' '));
							sb.Append(" ");
							string description = optionAttribute.Description;
							if (possibleOptions != string.Empty)
							{
								description += "\r\n" + LocalizationProvider.Current.GetLocalizedMelradexMessage(60228, " possible options:") + possibleOptions;
							}

							bool firstLine = true;

							// Each paragraph is wrapped on its own. Continuation lines and later
							// paragraphs are indented by keyColWidth + 1 so they start under the
							// first line's text.
							foreach (string rawParagraph in description.Split("\r\n"))
							{
								string remainder = rawParagraph;

								while (remainder.Length > terminalWidth)
								{
									int whitespaceIndex = -1;
									int index = 0;
									// Finds the last space at an index up to terminalWidth. The
									// search starts after index 0, so a leading space never
									// counts.
									while (index < terminalWidth)
									{
										index = remainder.IndexOf(' ', index + 1);
										if (index == -1)
										{
											break;
										}

										if (index <= terminalWidth)
										{
											whitespaceIndex = index;
										}
									}

									// No usable space means one long word, so the whole remainder
									// is written unbroken, even past the width.
									if (whitespaceIndex == -1)
									{
										if (!firstLine)
										{
											sb.Append(string.Empty.PadLeft(keyColWidth + 1, ' '));
										}

										sb.Append(remainder);
										sb.Append("\r\n");
										remainder = string.Empty;
									}
									else
									{
										string firstPart = remainder.Substring(0, whitespaceIndex);
										if (!firstLine)
										{
											sb.Append(string.Empty.PadLeft(keyColWidth + 1, ' '));
										}

										sb.Append(firstPart);
										sb.Append("\r\n");
										// The space at the break is dropped so the next line does
										// not start with it.
										remainder = remainder.Substring(whitespaceIndex + 1);
									}

									firstLine = false;
								}

								if (remainder.Length > 0)
								{
									if (!firstLine)
									{
										sb.Append(string.Empty.PadLeft(keyColWidth + 1, ' '));
									}

									sb.Append(remainder);
									sb.Append("\r\n");
									firstLine = false;
								}
							}
						}
					}
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Looks up the key first and then the localized Name. It returns null when neither was
		/// given, and an empty string for a bare flag.
		/// </summary>
		protected virtual string GetOption(OptionAttribute optionAttribute)
		{
			this.ReadCommandLineOptionsToDictionary();
			Trace.Assert(this.optionsDictionary != null, "Call first ReadCommandLineOptions");

			if (this.optionsDictionary.ContainsKey(optionAttribute.Key))
			{
				return this.optionsDictionary[optionAttribute.Key];
			}

			if (optionAttribute.Name != null && this.optionsDictionary.ContainsKey(optionAttribute.Name))
			{
				return this.optionsDictionary[optionAttribute.Name];
			}

			return null;
		}

		/// <summary>
		/// Runs once. Later calls return at once because the dictionary already exists, so
		/// arguments are read from the process only the first time.
		/// </summary>
		protected virtual void ReadCommandLineOptionsToDictionary()
		{
			if (this.optionsDictionary != null)
			{
				return;
			}

			this.optionsDictionary = new Dictionary<string, string>();

			String[] clArgs = System.Environment.GetCommandLineArgs();

			SortedSet<int> unknownParameters = new SortedSet<int>();

			// Index 0 of GetCommandLineArgs is the program itself, so counting starts at 1. Every
			// argument starts out as unexpected until an option claims it.
			for (int i = 1; i < System.Environment.GetCommandLineArgs().Count(); i++)
			{
				unknownParameters.Add(i);
			}

			for (int i = 1; i < System.Environment.GetCommandLineArgs().Count(); i++)
			{
				if (clArgs[i].StartsWith("-") || clArgs[i].StartsWith("/"))
				{
					unknownParameters.Remove(i);

					string option = clArgs[i].Substring(1);
					string val = string.Empty;
					// The next argument becomes the value unless it starts with '-' or '/', so a
					// negative number cannot be a value. Example: "-out a.txt -v" gives out =
					// "a.txt" and v = "".
					if (i < clArgs.Count() - 1)
					{
						val = clArgs[i + 1];
						if (val.StartsWith("-") || val.StartsWith("/") )
						{
							val = string.Empty;
						}
						else
						{
							unknownParameters.Remove(i + 1);
						}
					}

					// A repeated option is an error and the first value is kept. The repeat's
					// value argument was still claimed, so it is not reported again.
					if (this.optionsDictionary.ContainsKey(option))
					{
						this.ErrorMessage(LocalizationProvider.Current.GetLocalizedMelradexMessage(60243, "The option -{0} was defined several times."), option);
						this.ErrorCount++;
					}
					else
					{
						this.optionsDictionary[option] = val;
					}
				}
			}

			// Only arguments that neither start with '-' or '/' nor were taken as a value remain,
			// such as a second word after an option's value.
			foreach (var i in unknownParameters)
			{
				this.ErrorMessage(LocalizationProvider.Current.GetLocalizedMelradexMessage(60253, "Unexpected command line parameter {0}."), clArgs[i]);
				this.ErrorCount++;
			}
		}
	}
}
