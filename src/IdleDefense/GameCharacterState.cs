/*
 * Names the dead character state, taken from CHARACTER_STATE.DIE.
 */
namespace IdleDefense
{
	public class GameCharacterState
	{
		public const int DEAD = CHARACTER_STATE.DIE;
	}
}
