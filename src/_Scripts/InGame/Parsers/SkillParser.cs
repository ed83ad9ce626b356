/*
 * Decrypts a JSON skill file with allies and enemy lists. For each hero it appends one HeroSkill,
 * holding SkillData built from that hero's entries, to the matching output list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense {
	using System.Collections.Generic;
	using UnityEngine;

	public class SkillParser {
		public static void parser(string pFilePath, List<HeroSkill> pAlliesSkills, List<HeroSkill> pEnemySkills) {
			var fileContent = ParserUtils.getTextContent(pFilePath);
			// JsonUtility maps JSON keys to helper fields by name, so a renamed key leaves its
			// field at its default.
			var dataList = JsonUtility.FromJson<SkillListHelper>(fileContent);
			addData(dataList.allies, pAlliesSkills);
			addData(dataList.enemy, pEnemySkills);
			dataList = null;
		}

		/// <summary>
		/// Appends without clearing, so parsing twice into the same lists duplicates heroes.
		/// </summary>
		private static void addData(List<HeroSkillHelper> pData, List<HeroSkill> pList) {
			for (var i = 0; i < pData.Count; i++) {
				var data = pData[i];
				var heroSkill = new HeroSkill();
				heroSkill.id = data.id;
				var skills = data.skills;
				for (var j = 0; j < skills.Count; j++) {
					var skillData = skills[j];
					// Argument order differs from the helper's field order, with cooldown before
					// duration, and skillType becomes true only when it equals 1.
					var s = SkillData.create(
						skillData.id,
						skillData.nameKey,
						skillData.desKey,
						skillData.cooldown,
						skillData.duration,
						skillData.aoe,
						skillData.power,
						skillData.effectDamage,
						skillData.arc,
						skillData.effectChance,
						skillData.skillGroup,
						skillData.rankToUnlock,
						skillData.skillType == 1,
						skillData.buffPower,
						skillData.iconName);
					heroSkill.skills.Add(s);
				}

				pList.Add(heroSkill);
			}
		}
	}

	/// <summary>
	/// [System.Serializable] is needed for JsonUtility to fill these nested helper classes.
	/// </summary>
	[System.Serializable]
	class SkillListHelper {
		public List<HeroSkillHelper> allies;
		public List<HeroSkillHelper> enemy;
	}

	[System.Serializable]
	class HeroSkillHelper {
		public int id;
		public List<SkillDataHelper> skills;
	}

	[System.Serializable]
	class SkillDataHelper {
		public int id;
		public int nameKey;
		public int desKey;
		public int skillType;
		public int power;
		public float duration;
		public float cooldown;
		public float aoe;
		public int effectDamage;
		public int arc;
		public int effectChance;
		public int skillGroup;
		public int rankToUnlock;
		public bool buffPower;
		public string iconName;
	}
}
