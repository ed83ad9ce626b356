/*
 * Comma-separated list of ints; each piece is read with int.Parse, which throws on text that is
 * not an integer.
 */
namespace ralderix {
	public class IntArrayString : ValueArrayString<int> {
	
		public IntArrayString (int pId, int pDefaultValue) : base (pId, pDefaultValue) {
		}

		protected override int parserValue (string pSaveContent) {
			return int.Parse (pSaveContent);
		}

		public static IntArrayString create(int pId, int pDefaultValue) {
			return new IntArrayString (pId, pDefaultValue);
		}
	}
}
