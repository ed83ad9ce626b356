/*
 * Holds the player id and email as two child values of a data group behind properties; the id
 * defaults to -1 and the email to an empty string.
 */
namespace IdleDefense
{
	using UnityEngine;
	using ralderix;

	public class PlayerData : DataGroup {

		//===== PLAYERPREFS ====//
		private IntegerData mPlayerId;		
        private StringData mEmail;

		public PlayerData(int pId) : base(pId){
			mPlayerId = addData (IntegerData.create (0, -1));
			mEmail = addData (StringData.create (1, string.Empty));
		}

		public int playerId { set { mPlayerId.setValue (value); } get { return mPlayerId.getValue (); } }
		public string email { set { mEmail.setValue (value); } get { return mEmail.getValue (); } }
	}
}
