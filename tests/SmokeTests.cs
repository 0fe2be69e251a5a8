using Xunit;
public class SmokeTests
{
	[Fact]
	public void Starts() { Game.Start(); Assert.Equal("Ben", Game.Text("Name")); }
}
