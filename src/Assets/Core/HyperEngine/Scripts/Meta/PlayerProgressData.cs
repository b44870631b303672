/*
 * Serializable player save state: level, currency, owned and selected collectibles, scores and
 * power-up counts, with defaults set by field initializers and the constructor.
 */
using System.Collections.Generic;
using JellyTools.Utils;
using Newtonsoft.Json;

namespace Assets.Core.HyperEngine.Scripts.Meta
{
	[JsonObject]
	public class PlayerProgressData
	{
		public int Level = 1;
		
		public int Currency;
		public HashSet<string> Collectibles;
		public List<CollectiblesProgression> CollectiblesProgression;
		public string SelectedCollectible;
		public string SelectedBall;

		public int HighScore;
		public int World;
		public int PlayerSkill = 100;

		public bool BoxAvailable = true;

		public bool DidTurorial;
		public Dictionary<string, int> PowerUps;
		
		/// <summary>
		/// Creates empty collections so a new instance starts with usable sets, lists and
		/// dictionaries.
		/// </summary>
		public PlayerProgressData()
		{
			Collectibles = new HashSet<string>();
			CollectiblesProgression = new List<CollectiblesProgression>();
			PowerUps = new Dictionary<string, int>();
		}

		public void EnsureHasDefaultCollectible(string defaultCollectibleName)
		{
			// Fills the selection only when none is set, so an existing choice is kept; the
			// default still ends up in the owned set.
			if (StringUtil.IsNullOrEmpty(SelectedCollectible))
			{
				SelectedCollectible = defaultCollectibleName;
			}

			if (!Collectibles.Contains(defaultCollectibleName))
			{
				Collectibles.Add(defaultCollectibleName);	
			}
		}

		public bool HasCollectible(string collectibleName)
		{
			// Recreates the set when it is null, so the lookup returns false instead of throwing.
			if (Collectibles == null)
			{
				Collectibles = new HashSet<string>();
			}

			return Collectibles.Contains(collectibleName);
		}
	}

	public class CollectiblesProgression
	{
		public string CharacterID;
		public int CurrentAmount;
	}
}
