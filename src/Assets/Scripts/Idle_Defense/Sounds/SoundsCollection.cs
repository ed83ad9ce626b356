/*
 * Maps each KEY to an AudioClip by position, so the clip order in the asset's soundsList must
 * follow the enum's declaration order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace IdleDefense
{
	[CreateAssetMenu(menuName = "Idle Defense/Create Sounds Collection")]
	public class SoundsCollection : ScriptableObject
	{
		public List<AudioClip> soundsList;
		
		/// <summary>
		/// Ordinals are positions, not the numbers in the names: the thirteen attack_ members take
		/// 0 to 12, so background_music is 13, and skill_cast_enemy_5 comes directly after
		/// skill_cast_enemy_0. SoundManager also parses these names from strings, so renaming a
		/// member changes which strings resolve.
		/// </summary>
		public enum KEY
		{
			// sfx
			attack_arrow, attack_biting, attack_explode, attack_flame, attack_gun, attack_hammer, attack_harp, 
			attack_kicking, attack_kiss_explode, attack_spear, attack_sword, attack_thunder, attack_wood, 
			
			background_music, boss_music, button_click, card_offer_bought, card_rank_up, casino_spin_slash, 
			
			die_bandit, die_cat, die_dog, die_kid, die_man, die_old_man, die_old_woman, die_orge, die_pig, 
			die_seafood, die_skeleton, die_woman,
			
			egg_explode, 
			gem_drop, gem_gain, get_item, get_new_artifact, get_reward, 
			go_home, 
			gold_drop, gold_gain,
			lose, 
			milestone_reach,
			open_chest,
			pop_up, power_up,
			
			skill_cast_0, skill_cast_1, skill_cast_2, skill_cast_3, skill_cast_4, skill_cast_5, 
			skill_cast_6, skill_cast_7, skill_cast_8, skill_cast_9, skill_cast_10, skill_cast_11, skill_cast_12, skill_cast_13,
			skill_cast_14,
			
			skill_cast_enemy_0, skill_cast_enemy_5, skill_cast_enemy_10, 
			skill_cast_enemy_15, skill_cast_enemy_20, 
		
			splash_screen,
			tap_chicken,
			tree_turn_evil, tree_turn_good,
			upgrade,
			victory,
		}
		
		/// <summary>
		/// A list with no entry at the key's ordinal throws ArgumentOutOfRangeException.
		/// </summary>
		public AudioClip getSound(KEY pSoundKey)
		{
			return soundsList[(int)pSoundKey];
		}
	}
}
