/*
 * Unit group whose entries are parsed from the Data/Enemies resource on construction.
 */
using UnityEngine;

namespace IdleDefense{
	public class EnemiesGroup : UnitGroup {

		public EnemiesGroup(int pId):base(pId){
			CharacterDataParser.parser ("Data/Enemies", this, false);
		}
	}
}
