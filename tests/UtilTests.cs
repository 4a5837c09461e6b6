/*
 * Tests the mask text box behind masked editors, through an empty subclass, and Types.Coerce.
 */
using System;
using C1.Win.C1FlexGrid.Util;
using Xunit;

namespace C1.Win.C1FlexGrid.Tests
{
	public class UtilTests
	{
		class Box : C1.Win.C1FlexGrid.Util.BaseControls.MaskedTextBox
		{
		}

		[Fact]
		public void MaskSlotsPositionsAndRequiredParts()
		{
			using (Box b = new Box())
			{
				b.Mask = "(999) 000-0000";
				Assert.Equal("(___) ___-____", b.Text);
				// Slots sit at 1, 2, 3 then 6, so slot 3 is at 6; past the last slot the position
				// is the text length, 14.
				Assert.Equal(1, b.EditPosition(0));
				Assert.Equal(6, b.EditPosition(3));
				Assert.Equal(14, b.EditPosition(10));
				b.Text = "(   ) 123-4567";
				// Blank optional 9 slots still pass once the required 0 slots are filled.
				Assert.True(b.IsValid());

				// > upper case, \0 a literal, a optional, L required
				b.Mask = ">L\\0a";
				b.Text = "x0";
				Assert.Equal("X0_", b.Text);
				// The prompt left in the optional slot becomes a space in the valid content.
				Assert.Equal("X0 ", b.GetValidContent());
				b.Text = "5";
				// '5' is not a letter, so the required slot stays blank and the text is invalid.
				Assert.Equal("_0_", b.Text);
				Assert.False(b.IsValid());

				b.Mask = null;
				// Without a mask a position maps to itself.
				Assert.Equal(4, b.EditPosition(4));
			}
		}

		[Fact]
		public void CoerceConvertsOrGivesNull()
		{
			// Surrounding spaces are ignored, enum names match regardless of case, a nullable
			// target converts to its underlying type, and failures give null.
			Assert.Equal(12, Types.Coerce(" 12 ", typeof(int)));
			Assert.Null(Types.Coerce("abc", typeof(int)));
			Assert.Equal(DayOfWeek.Friday, Types.Coerce("friday", typeof(DayOfWeek)));
			Assert.Null(Types.Coerce("Someday", typeof(DayOfWeek)));
			Assert.Equal(5, Types.Coerce("5", typeof(int?)));
		}
	}
}
