using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	// The frame a BigPopUpScene instantiates: its close button, the hub of the header and the hub of the content.
	public class BigPopUpFrame : MonoBehaviour
	{
		public Button btnCloseFrame;
		public Transform headerHub;
		public Transform contentHub;
	}
}
