/*
 * Declares an empty static test method that has no state and does nothing.
 */
using UnityEngine;

namespace IdleDefense
{
	public class Test
	{
		public static void test ()
		{
		}
	}
}
