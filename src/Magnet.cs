/*
 * Magnet power-up pickup that takes its level from the stored Magnet upgrade.
 */
using UnityEngine;

public class Magnet : Bonus
{

	public Magnet()
	{	
	}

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

	/// <summary>
	/// Gold multiplier by level: 1 up to level 2, 2 at levels 3 and 4, and 3 from level 5 on,
	/// matching the store texts.
	/// </summary>
	public int Multiplier
	{
		get
		{
			switch (Level)
			{
				case 0:
				case 1:
				case 2:
					return 1;
				case 3:
				case 4:
					return 2;
				default:
					return 3;
			}	
		}
	}

	public override void Init()
	{
		Init(BonusInfo.Magnet.Level);
		Type = PowerUpType.Magnet;
	}

	public override void Pick()
	{
		base.Pick();
	}
}
