namespace ralderix {
	// Log lines in colour (Unity's console rich text), with a tag to filter on.
	public static class CLogger {

		public enum LogColor {
			yellow
		}

		public static string CString (string pMessage, LogColor pColor, string pTag) {
			return string.Format ("<color={0}>{1} {2}</color>", pColor, pTag, pMessage);
		}
	}
}
