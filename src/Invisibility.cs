/*
 * Invisibility power-up pickup that takes its level from the stored Invisibility upgrade.
 */
using UnityEngine;

public class Invisibility : Bonus
{

	public Invisibility()
	{
		
	}

	/// <summary>
	/// Length is 50 at level 1 and grows by 25 per level up to 150 at level 5; any other Level
	/// gives 0.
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
		Init(BonusInfo.Invisibility.Level);
		Type = PowerUpType.Invisibility;
	}

	public override void Pick()
	{
		base.Pick();
	}
}
