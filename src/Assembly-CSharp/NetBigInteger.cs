/*
 * Wraps System.Numerics.BigInteger in a value that never changes after construction: each
 * arithmetic method builds a new instance from the two wrapped values and leaves both operands as
 * they were. That is why the static constants can be shared by all callers. Ordering goes through
 * CompareTo, which max and the IComparable interface both use.
 */
using System;
using System.Numerics;

namespace ralderix {
	// An integer of any size: gold, gems, runes, hp and damage. ToString() gives the plain digits.
	public class NetBigInteger : IComparable<NetBigInteger> {

		public static readonly NetBigInteger Zero = create (0);
		public static readonly NetBigInteger One = create (1);
		public static readonly NetBigInteger Two = create (2);
		public static readonly NetBigInteger Three = create (3);
		public static readonly NetBigInteger Ten = create (10);
		public static readonly NetBigInteger OneHundred = create (100);

		BigInteger mValue;

		NetBigInteger (BigInteger pValue) {
			mValue = pValue;
		}

		public NetBigInteger (string pValue) {
			mValue = BigInteger.Parse (pValue);
		}

		public static NetBigInteger create (long pValue) {
			return new NetBigInteger (new BigInteger (pValue));
		}

		public static NetBigInteger max (NetBigInteger pA, NetBigInteger pB) {
			// On a tie pA is returned.
			return pA.CompareTo (pB) >= 0 ? pA : pB;
		}

		// the low 32 bits, as the Java BigInteger it follows
		public int IntValue {
			// The mask keeps the low 32 bits in two's complement, so the uint cast cannot
			// overflow: 4294967301 (2^32 + 5) gives 5, and -1 gives uint 4294967295, which becomes
			// int -1.
			get { return (int)(uint)(mValue & uint.MaxValue); }
		}

		public NetBigInteger Add (NetBigInteger pValue) {
			return new NetBigInteger (mValue + pValue.mValue);
		}

		public NetBigInteger Subtract (NetBigInteger pValue) {
			return new NetBigInteger (mValue - pValue.mValue);
		}

		public NetBigInteger Multiply (NetBigInteger pValue) {
			return new NetBigInteger (mValue * pValue.mValue);
		}

		public NetBigInteger Divide (NetBigInteger pValue) {
			// Rounds toward zero, so -7 / 2 gives -3; a zero divisor throws.
			return new NetBigInteger (BigInteger.Divide (mValue, pValue.mValue));
		}

		public NetBigInteger Mod (NetBigInteger pValue) {
			// The remainder takes the dividend's sign, so -7 mod 2 gives -1.
			return new NetBigInteger (BigInteger.Remainder (mValue, pValue.mValue));
		}

		public NetBigInteger Pow (int pExponent) {
			return new NetBigInteger (BigInteger.Pow (mValue, pExponent));
		}

		public int CompareTo (NetBigInteger pValue) {
			return mValue.CompareTo (pValue.mValue);
		}

		public override string ToString () {
			return mValue.ToString ();
		}
	}
}
