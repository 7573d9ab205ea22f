/*
 * Checks that an option with a null value name can be read into a class not derived from
 * CommandLineOptions, leaving the property null.
 */
using Melradex.Software.Shared.Cad.Common.Console;
using Xunit;

namespace Melradex.Software.Shared.Cad.Common.Tests
{
	public class CommandLineOptionsTests
	{
		private class NamelessOptions
		{
			[Option("nameless", null, "An option without a name.", IsOptional = true)]
			public string Value { get; set; }
		}

		[Fact]
		public void ReadsOptionWithoutName()
		{
			var options = new NamelessOptions();
			new CommandLineOptions().ReadCommandLineOptions(options);
			Assert.Null(options.Value);
		}
	}
}
