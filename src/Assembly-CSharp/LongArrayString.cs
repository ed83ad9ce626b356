/*
 * Comma-separated list of longs; each piece is read with long.Parse, which throws on text that is
 * not an integer.
 */
namespace ralderix {
	public class LongArrayString : ValueArrayString<long> {
	
		public LongArrayString (int pId, long pDefaultValue) : base (pId, pDefaultValue) {
		}

		protected override long parserValue (string pSaveContent) {
			return long.Parse (pSaveContent);
		}

		public static LongArrayString create(int pId, long pDefaultValue) {
			return new LongArrayString (pId, pDefaultValue);
		}
	}
}
