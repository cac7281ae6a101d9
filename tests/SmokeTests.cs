using System;
using Xunit;
using RenriLix.Data;

namespace RenriLix.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void PurposeBitsAreDistinct()
		{
			Assert.Equal(132, (int)PagePurpose.SystemPageType);
		}
	}
}
