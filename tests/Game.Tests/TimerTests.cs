/*
 * Drives a multi-phase kTimer by stepping the engine clock and then calling Update. The tests
 * check that time left over carries into the next phase and that the timer stops on its last
 * phase.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TimerTests
{
	/// <summary>
	/// The engine clock must advance before Update, because Update reads the time that has passed.
	/// </summary>
	static kTimer StepTimer(kTimer timer, float dt)
	{
		EngineHost.Step(dt);
		timer.Update();
		return timer;
	}

	[Fact]
	public void PhasesCarryOverAndStopAtTheEnd()
	{
		EngineHost.Reset();
		kTimer timer = new kTimer();
		timer.Start(new float[] { 1f, 2f });

		StepTimer(timer, 0.5f);
		Assert.Equal(0, timer.currentPhase);
		Assert.Equal(0.5f, timer.GetPercentage(), 3);
		Assert.Equal(0.5f, timer.GetPercentageInv(), 3);

		// The total is 1.5s, so the 0.5s beyond phase 0 carries into phase 1: 0.5/2 = 0.25.
		StepTimer(timer, 1f);
		Assert.Equal(1, timer.currentPhase);
		Assert.Equal(2f, timer.GetCurrentPhaseLength());
		Assert.Equal(0.5f, timer.GetElapsedTime(), 3);
		Assert.Equal(0.25f, timer.GetPercentage(), 3);
		Assert.False(timer.IsFinished());

		// This overshoots the 3s total. The timer stays on the last phase, with the percentage
		// clamped to 1 and the elapsed time equal to the phase length.
		StepTimer(timer, 5f);
		Assert.True(timer.IsFinished());
		Assert.Equal(1, timer.currentPhase);
		Assert.Equal(1f, timer.GetPercentage());
		Assert.Equal(0f, timer.GetCurrentPhaseLength() - timer.GetElapsedTime());
	}

	[Fact]
	public void RestartBeginsTheFirstPhaseAgain()
	{
		EngineHost.Reset();
		kTimer timer = new kTimer();
		timer.Start(1f);
		StepTimer(timer, 1.5f);
		Assert.True(timer.IsFinished());

		// Restart goes back to phase 0 with nothing elapsed.
		timer.Restart();
		Assert.False(timer.IsFinished());
		Assert.Equal(0, timer.currentPhase);
		Assert.Equal(0f, timer.GetPercentage());
		Assert.Equal(1f, timer.GetPercentageInv());
	}
}
