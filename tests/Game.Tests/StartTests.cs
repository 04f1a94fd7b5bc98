using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StandAloneStartReachesFrontEnd() {
		StartGame();
		Assert.Equal( GameController.GameMode.FrontEnd, GameController.GetMode() );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}
}
