/*
 * Raises difficulty step by step during a run and restores the starting values for a new one. Each
 * call to Complicate adds 0.005 to the gargoyle probability and to player speed. When runMeters is
 * a multiple of 1000, it also adds 50 to the slice and barrier mode lengths. Each value stops
 * growing once the next step would pass its Max constant. Speed lives on Player.Instance and the
 * slim-road flag on RoadBuilder, so Reset writes to both.
 */
using UnityEngine;

public static class Complicater
{
	private const float MaxSpeedCoeficient = 1.75f;
	private const float MaxGargoyleProbability = 0.95f;
	private const int MaxSliceModeLength = 300;
	private const int MaxBarrierModeLength = 500;
	private static float _gargoyleProbability = 0.35f;
	private static int _sliceModeLength = 100;
	private static int _barrierModeLength =  250;
	public static bool GameModeSwitcher = false;

	public static int GameModeMarker = 250;
	private static float SpeedCoeficient
	{
		get
		{
			return Player.Instance.CurrentSpeedCoeficient;
		}
		set
		{
			// A value above the cap is dropped rather than clamped, so speed stays at the last
			// value that was at most 1.75.
			if (value <= MaxSpeedCoeficient)
				Player.Instance.CurrentSpeedCoeficient = value;
		}
	}

	private static bool AllowSlim
	{
		get { return RoadBuilder.AllowSlim; }
		set { RoadBuilder.AllowSlim = value; }
	}

	public static int SliceModeLength
	{
		get { return _sliceModeLength; }
		private set
		{
			if(value <= MaxSliceModeLength)
				_sliceModeLength = value;
		}
	}

	public static int BarrierModeLength
	{
		get { return _barrierModeLength; }
		private set
		{		
			if (value <= MaxBarrierModeLength)
				_barrierModeLength = value;
		}
	}

	public static float GargoyleProbability
	{
		get
		{
			return _gargoyleProbability;
		}
		private set
		{
			if (value <= MaxGargoyleProbability)
				_gargoyleProbability = value;
		}
	}

	public static void Reset()
	{
		_gargoyleProbability = 0.35f;
		SpeedCoeficient = 1;
		GameModeSwitcher = false;
		// Chained assignment: GameModeMarker and the barrier length both become 250.
		GameModeMarker =  _barrierModeLength = 250;
		_sliceModeLength = 100;
		AllowSlim = false;
	}

	public static void Complicate(int runMeters)
	{
		if (runMeters % 1000 == 0)
		{
			SliceModeLength += 50;
			BarrierModeLength += 50;
		}
		// Compares runMeters with the barrier cap constant, so slim roads switch on only when
		// runMeters is exactly 500.
		if (runMeters == MaxBarrierModeLength)
		{
			AllowSlim = true;
		}
		GargoyleProbability += 0.005f;
		SpeedCoeficient += 0.005f;
	}
}
