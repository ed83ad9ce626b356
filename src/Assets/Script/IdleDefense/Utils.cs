/*
 * Builds sprite names for game icons and looks them up in the shared SpritesCollection. It also
 * formats the subject and body of crash-report e-mails. Icon names join a fixed prefix with the
 * character, skill or artifact id. For example, artifact 3 gives i_artifact_3, or i_artifact_3S as
 * a symbol.
 */
using UnityEngine;
using ralderix;
using System;
using ralderix;

namespace IdleDefense {
	public class Utils : ralderix.Utils {

		public static Sprite getAlliesIconBW (CharacterData pCharacterData) {
			// This is the name from getAlliesIcon with a D suffix; for example, id 7 gives
			// i_allies_7D.
			return getSprite(ralderix.Utils.formatString("i_allies_{0}D", pCharacterData.getId()));
		}

		public static Sprite getAlliesIcon (CharacterData pCharacterData) {
			return getSprite("i_allies_" + pCharacterData.getId());
		}

		public static Sprite getItemIcon (ItemAtt pItemAtt) {
			return getSprite(pItemAtt.getItemIconStr());
		}

		public static Sprite getSkillIcon (CharacterData pCharacterData) {
			return getSprite("i_skill_" + pCharacterData.getSkillId());
		}

		public static Sprite getArtifactIcon (int pIndex, bool isSymbol = false) {
			string strIconName = string.Format ("i_artifact_{0}{1}", pIndex, isSymbol ? "S" : string.Empty);
			return getSprite(strIconName);
		}

		public static Sprite getSprite (string spriteName) {
			return SpritesCollection.instance.getSprite(spriteName);
		}

		public static string createEmailSubject () {
			DateTime d = DateTime.Now;
			// The quoted underscores are literal separators. The stamp reads
			// month_day_year_hour_minute_second.milliseconds in local time, on a 24-hour clock.
			string subject = "IDLE_DEFENSE_CRASH_" + d.ToString ("MM'_'dd'_'yyyy_HH'_'mm'_'ss.fff");
            return subject;
		}

		public static string createEmailContent (string pMessage) {
			// Device details sit under a marker line, after blank lines, and the caller's message
			// follows them.
			string rs = "\n\n\n-------- PLEASE DO NOT MODIFY THIS ----------\n";
			rs += "Model: " + SystemInfo.deviceModel + "\n";
			rs += "OS: " + SystemInfo.operatingSystem + "\n";
			rs += "Version: " + Application.version + "_" + RNative.getVersionCode () + "\n";
			rs += "---------------------------------------\n"; 
			rs += pMessage;
			rs += "\n\n";
            return rs;
		}
	}
}
