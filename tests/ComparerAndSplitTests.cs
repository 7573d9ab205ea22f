/*
 * Checks the natural-order comparer and the string-delimiter split used by the example program.
 */
using System.Collections.Generic;
using Melradex.Software.Shared.Cad.Common.Comparer;
using Melradex.Software.Shared.Cad.Common.Extensions;
using Xunit;

namespace Melradex.Software.Shared.Cad.Common.Tests
{
	public class ComparerAndSplitTests
	{
		[Fact]
		public void SortsTextAndNumberChunksNaturally()
		{
			var names = new List<string> { "file10", "file2", "file1.5", "b10c", "b9c", "a" };
			names.Sort(new AlphaNumericComparer());
			// Digit runs compare by value, so b9c comes before b10c and file2 before file10.
			Assert.Equal(new[] { "a", "b9c", "b10c", "file1.5", "file2", "file10" }, names);
		}

		[Fact]
		public void NullComparesEqualAndSameValuePutsShorterFirst()
		{
			Assert.Equal(0, AlphaNumericComparer.Comparer(null, "a"));
			Assert.Equal(0, AlphaNumericComparer.Comparer("a", null));
			// When the numbers are equal, the shorter text comes first.
			Assert.True(AlphaNumericComparer.Comparer("1", "01") < 0);
			Assert.True(AlphaNumericComparer.Comparer("01", "1") > 0);
		}

		[Fact]
		public void SplitsAtStringDelimiter()
		{
			// The whole ;; is the delimiter, so a lone ; stays inside an item, and the trailing
			// delimiter yields an empty last item.
			Assert.Equal(new[] { "a", "b;c", "" }, StringExtensions.Split("a;;b;c;;", ";;"));
		}
	}
}
