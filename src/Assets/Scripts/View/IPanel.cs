using UnityEngine;
using UnityEngine.Events;

namespace IdleDefense
{
	// A panel or pop-up scene that MenuScene shows, stacks and closes (BasePanel, BigPopUpScene).
	public interface IPanel
	{
		GameObject gameObject { get; }

		UnityAction onDidHideEvent { get; set; }
	}
}
