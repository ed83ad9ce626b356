/*
 * Holds only a public GameManager reference, with no behaviour of its own.
 */
using UnityEngine;

namespace IdleDefense
{
	public class TapController : MonoBehaviour
	{
		public GameManager gameManager;
	}
}
