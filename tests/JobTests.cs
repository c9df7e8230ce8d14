// One short test a job of shared/JOBS.md, driven through the host as a player would.
using UnityEngine;
using Xunit;

public class JobTests : GameTest {
	[Fact]
	public void FinishingALevelShowsTheFinishScreenAndUnlocksTheNext() {
		PlayFirstLevel();
		FollowWay(4000);
		Assert.Equal("finishScreen", ScreenName);
		Assert.Equal(0, Manager.GetHighestFinishedLevelIndex());
	}
}
