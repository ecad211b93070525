/*
 * Boost power-up pickup that takes its level from the stored Boost upgrade.
 */
using System;
using UnityEngine;

public class Boost : Bonus
{

	public Boost()
	{
	
	}

	/// <summary>
	/// Length grows by 25 per level, from 50 at level 1 to 150 at level 5; any other Level gives 0.
	/// </summary>
	public override int Length
	{
		get
		{
			switch (Level)
			{
				case 1:
					return 50;
				case 2:
					return 75;
				case 3:
					return 100;
				case 4:
					return 125;
				case 5:
					return 150;
				default:
					return 0;
			}
		}
	}

	public override void Init()
	{
		Init(BonusInfo.Boost.Level);
		Type = PowerUpType.Boost;
	}

	public override void Pick()
	{
		base.Pick();
	}
}
