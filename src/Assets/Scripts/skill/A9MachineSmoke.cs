using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class A9MachineSmoke : MonoBehaviour
	{
		public Renderer machineSmokeFx;
		public Transform pipe;

		public Renderer characterLayer;


		// Use this for initialization
		void Start ()
		{

			// The prefab reference is replaced by an instance parented to the pipe.
			machineSmokeFx = UIHelper.instantiate(machineSmokeFx, pipe);

		}
	
		// Update is called once per frame
		void Update () 
		{
			// The smoke's order is reset every frame to one below the character, so it stays just
			// behind it even when the character's order changes.
			machineSmokeFx.sortingOrder = characterLayer.sortingOrder - 1;
		}
	}
}
