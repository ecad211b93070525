/*
 * Holds one shared record for each store item: four gold packs with fixed prices, one item that
 * keeps a count, and three power-ups that are upgraded by level. The static constructor builds all
 * eight records once and lists them in Bonuses. Other code reads and changes them through the
 * static properties. Counted and levelled records load their value from PlayerPrefs under their
 * Name when they are built, and write it back on every change, so progress lasts across restarts.
 * ResetBonuses zeroes every stored value; the gold packs store nothing and are left alone.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BonusInfo
{
	/// <summary>
	/// Common shape of every store item. IsReal is set true only by the gold packs and false by the
	/// counted and levelled items. Price and Description are virtual so that subclasses can compute
	/// them from current state instead of storing them.
	/// </summary>
	public abstract class BonusInfoBase
	{
		protected BonusInfoBase(string id, string name)
		{
			Id = id;
			Name = name;
		}

		public bool IsReal { get; protected set; }

		public string Id { get; protected set; }
		public string Name { get; protected set; }

		public virtual float Price { get; protected set; }
		public virtual string Description { get; protected set; }
	}

	public abstract class CounterBonus : BonusInfoBase
	{
		private int _count = 0;

		protected CounterBonus(string id, string name,float price,string description) : base(id,name)
		{
			Price = price;
			Description = description;

			IsReal = false;

			// The stored count is keyed by Name rather than Id; PlayerPrefs.GetInt returns 0 for a
			// key never saved, so a fresh install starts at 0.
			_count = PlayerPrefs.GetInt(name);
		}

		public int Count
		{
			get
			{
				return _count;
			}
			set
			{
				// Negatives are rejected before anything is stored. A valid value is saved at
				// once, so the stored count always matches the in-memory one; for example, setting
				// 3 on Resurrection stores 3 under "Resurrection".
				if (value < 0)
				{
					throw new System.ArgumentException("Count");
				}
				_count = value;
				PlayerPrefs.SetInt(Name,_count);
			}
		}
	}

	public abstract class LevelBonus : BonusInfoBase
	{
		protected LevelBonus(string id, string name)
			: base(id, name)
		{
			// Reads under Name with a default of 0, so a power-up never upgraded starts at level
			// 0.
			Level = PlayerPrefs.GetInt(name,0);
			IsReal = false;
		}
		public int Level { get; protected set; }

		/// <summary>
		/// Raises the level by one and saves it, so levels run from 0 to 5. Calling this at 5 or
		/// above throws rather than passing the cap. The subclasses' Price and Description switch
		/// on this value.
		/// </summary>
		public void LevelUp()
		{
			if (Level < 5)
			{
				Level++;
				PlayerPrefs.SetInt(Name,Level);
			}
			else
			{
				throw new System.ArgumentException("Level " + Level);
			}
		}

		/// <summary>
		/// The level goes back to 0, in memory and in PlayerPrefs.
		/// </summary>
		public void Reset()
		{
			Level = 0;
			PlayerPrefs.SetInt(Name,Level);
		}
	}

	public class Gold5BonusInfo : GoldBaseBonusInfo
	{
		public const string StoreId = "com.selsaria.ras.60000gold";

		/// <summary>
		/// All gold packs share the Name "Gold". This causes no clash because GoldBaseBonusInfo
		/// never reads or writes PlayerPrefs; only Id tells the packs apart.
		/// </summary>
		public Gold5BonusInfo() : base(StoreId,"Gold")
		{
		}
		public override float Price
		{
			get { return 4.99f; }
		}

		public override int GoldCount
		{
			get { return 60000; }
		}
	}

	public class Gold1BonusInfo : GoldBaseBonusInfo
	{
		public const string StoreId = "com.selsaria.ras.3000gold";

		public Gold1BonusInfo() : base(StoreId, "Gold")
		{
		}

		public override float Price
		{
			get { return 0.99f; }
		}

		public override int GoldCount
		{
			get { return 3000; }
		}
	}

	public class Gold2BonusInfo : GoldBaseBonusInfo
	{
		public const string StoreId = "com.selsaria.ras.9000gold";

		public Gold2BonusInfo() : base(StoreId, "Gold")
		{
		}

		public override float Price
		{
			get { return 1.99f; }
		}

		public override int GoldCount
		{
			get { return 9000; }
		}
	}

	public class Gold3BonusInfo : GoldBaseBonusInfo
	{
		public const string StoreId = "com.selsaria.ras.18000gold";

		public Gold3BonusInfo() : base(StoreId, "Gold")
		{
		}

		public override float Price
		{
			get { return 2.99f; }
		}

		public override int GoldCount
		{
			get { return 18000; }
		}
	}

	/// <summary>
	/// Base for the gold packs. Description is built from GoldCount, so Gold2 reads "Get 9000
	/// Gold".
	/// </summary>
	public abstract class GoldBaseBonusInfo : BonusInfoBase
	{
		protected GoldBaseBonusInfo(string id, string name) : base(id, name)
		{
			IsReal = true;
		}

		public override string Description
		{
			get
			{
				return string.Format("Get {0} Gold",GoldCount);
			}
		}

		public abstract int GoldCount { get; }
	}

	public class ResurrectionBonusInfo : CounterBonus
	{
		public const string StoreId = "com.selsaria.ras.resurrection";

		/// <summary>
		/// Counted item priced at 500; its count is stored under the key "Resurrection".
		/// </summary>
		public ResurrectionBonusInfo() : base(StoreId, "Resurrection", 500, "When active you reborn immediately after death.")
		{
		}
	}

	public class BoostBonusInfo : LevelBonus
	{
		public const string StoreId = "com.selsaria.ras.boost";

		public BoostBonusInfo() : base(StoreId, "Boost")
		{

		}

		public override string Description
		{
			get
			{
				// Levels 1 to 4 share one message built from Level; level 5, the cap kept by
				// LevelUp, falls to the default branch.
				switch (Level)
				{
				case 0:
					return "Current Level: 0\nNext level: Enable the Boost powerup";
				case 1:
				case 2:
				case 3:
				case 4:
					return "Current Level: " + Level + ";\nNext level: Make Boost powerup last longer";
				default:
					return "Boost fully upgraded!";
				}
			}
		}

		public override float Price
		{
			get
			{
				// Price is the cost of the next upgrade and rises with Level: from level 0 it
				// costs 250, from level 3 it costs 5000, and level 5 falls to the default of
				// 15000.
				switch (Level)
				{
				case 0:
					return 250;
				case 1:
					return 1000;
				case 2:
					return 2500;
				case 3:
					return 5000;
				case 4:
					return 10000;
				default:
					return 15000;
				}
			}
		}
	}

	public class MagnetBonusInfo : LevelBonus
	{
		public const string StoreId = "com.selsaria.ras.magnet";

		public MagnetBonusInfo() : base(StoreId, "Magnet")
		{

		}

		public override string Description
		{
			get
			{
				// These texts match Magnet.Multiplier, which becomes 2 at level 3 and 3 at level
				// 5.
				switch (Level)
				{
				case 0:
					return "Current Level: 0\nNext level: Enable the Magnet powerup";
				case 1:
					return "Current Level: 1\nNext level: Make Magnet powerup last longer";
				case 2:
					return "Current Level: 2\nNext level: Make Magnet powerup last longer and increase gold multiplier to 2";
				case 3:
					return "Current Level: 3. Gold Multiplier: 2\nNext Level: Make Magnet powerup last longer";
				case 4:
					return "Current Level: 4. Gold Multiplier: 2;\nNext Level: Make Magnet powerup last longer and increase gold multiplier to 3";
				default:
					return "Gold Multiplier: 3\nMagnet fully upgraded!";
				}
			}
		}

		public override float Price
		{
			get
			{
				// Same price ladder as Boost and Invisibility, keyed on this record's own stored
				// level.
				switch (Level)
				{
				case 0:
					return 250;
				case 1:
					return 1000;
				case 2:
					return 2500;
				case 3:
					return 5000;
				case 4:
					return 10000;
				default:
					return 15000;
				}
			}
		}
	}

	public class InvisibilityBonusInfo : LevelBonus
	{
		public const string StoreId = "com.selsaria.ras.invisibility";

		public InvisibilityBonusInfo() : base(StoreId, "Invisibility")
		{
			
		}

		public override string Description
		{
			get
			{
				// As with Boost, levels 1 to 4 share one message and level 5 reaches the default.
				switch (Level)
				{
				case 0:
					return "Current Level: 0\nNext level: Enable the Invisibility powerup";
				case 1:
				case 2:
				case 3:
				case 4:
					return "Current Level: " + Level + "\nNext Level: Make Invisibility powerup last longer";
				default:
					return "Invisibility fully upgraded!";
				}
			}
		}

		public override float Price
		{
			get
			{
				switch (Level)
				{
				case 0:
					return 250;
				case 1:
					return 1000;
				case 2:
					return 2500;
				case 3:
					return 5000;
				case 4:
					return 10000;
				default:
					return 15000;
				}
			}
		}
	}

	/// <summary>
	/// Runs once, on first access to BonusInfo, so every counted and levelled record reads
	/// PlayerPrefs at that moment; the records do not reload later.
	/// </summary>
	static BonusInfo()
	{
		Resurrection = new ResurrectionBonusInfo();
		Gold1 = new Gold1BonusInfo();
		Gold2 = new Gold2BonusInfo();
		Gold3 = new Gold3BonusInfo();
		Gold5 = new Gold5BonusInfo();
		Boost = new BoostBonusInfo();
		Invisibility = new InvisibilityBonusInfo();
		Magnet = new MagnetBonusInfo();


		// Fixes the enumeration order: the gold packs in rising size (3000, 9000, 18000, 60000),
		// then Resurrection, then the three power-ups.
		Bonuses = new BonusInfoBase[] {Gold1,Gold2,Gold3,Gold5,Resurrection,Boost,Invisibility,Magnet};
	}

	public static ResurrectionBonusInfo Resurrection { get; private set; }
	public static Gold1BonusInfo Gold1 { get; private set; }
	public static Gold2BonusInfo Gold2 { get; private set; }
	public static Gold3BonusInfo Gold3 { get; private set; }
	public static Gold5BonusInfo Gold5 { get; private set; }

	public static BoostBonusInfo Boost { get; private set; }
	public static InvisibilityBonusInfo Invisibility { get; private set; }
	public static MagnetBonusInfo Magnet { get; private set; }

	public static IEnumerable<BonusInfoBase> Bonuses { get; private set; }

	/// <summary>
	/// Writes zero through each record, so memory and PlayerPrefs both reset. Count = 0 passes the
	/// non-negative check, and each Reset saves level 0.
	/// </summary>
	public static void ResetBonuses()
	{
		Resurrection.Count = 0;
		Boost.Reset();
		Invisibility.Reset();
		Magnet.Reset();
	}
}
