/*
 * Checks that ReflectedProperty names the member a lambda reads, short or type-qualified,
 * including through an int property's boxing conversion, and rejects a lambda reading no member.
 */
using System.Linq.Expressions;
using ObsaVex.Support.Reflection;
using Xunit;

namespace Rpd.Tests {
	public class ReflectedPropertyTests {
		[Fact]
		public void NamesTheMemberThatTheLambdaReads() {
			Expression<Func<object>> converted = () => Environment.ProcessorCount;

			Assert.Equal("MachineName", ReflectedProperty.GetName(() => Environment.MachineName));
			Assert.Equal("System.Environment.ProcessorCount", ReflectedProperty.GetFullName(converted));
		}

		[Fact]
		public void ThrowsForALambdaThatReadsNoMember() {
			Assert.Throws<ArgumentException>(() => ReflectedProperty.GetName(() => 42));
		}
	}
}
