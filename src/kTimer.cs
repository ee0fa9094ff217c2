using UnityEngine;

/// <summary>
/// Runs through phases of given lengths in seconds, advanced by Time.deltaTime in Update. After
/// the last phase the timer stays finished on that phase with its full length elapsed.
/// </summary>
public class kTimer
{
	public int currentPhase = 0;

	private float[] phases = new float[0];
	private float elapsed = 0f;

	public void Start(float length)
	{
		Start(new float[] { length });
	}

	public void Start(float[] phaseLengths)
	{
		phases = phaseLengths;
		Restart();
	}

	public void Restart()
	{
		currentPhase = 0;
		elapsed = 0f;
	}

	public void Update()
	{
		if (IsFinished()) return;

		elapsed += Time.deltaTime;
		// Time left over from a phase carries into the next one.
		while (elapsed >= GetCurrentPhaseLength() && currentPhase < phases.Length - 1)
		{
			elapsed -= GetCurrentPhaseLength();
			currentPhase++;
		}
		if (currentPhase == phases.Length - 1) elapsed = Mathf.Min(elapsed, GetCurrentPhaseLength());
	}

	public bool IsFinished()
	{
		return phases.Length == 0 || (currentPhase == phases.Length - 1 && elapsed >= GetCurrentPhaseLength());
	}

	public float GetCurrentPhaseLength()
	{
		return phases.Length == 0 ? 0f : phases[currentPhase];
	}

	/// <summary>Seconds elapsed in the current phase.</summary>
	public float GetElapsedTime()
	{
		return elapsed;
	}

	/// <summary>0 at the start of the current phase, 1 at its end.</summary>
	public float GetPercentage()
	{
		float length = GetCurrentPhaseLength();
		return length <= 0f ? 1f : Mathf.Clamp01(elapsed / length);
	}

	public float GetPercentageInv()
	{
		return 1f - GetPercentage();
	}
}
