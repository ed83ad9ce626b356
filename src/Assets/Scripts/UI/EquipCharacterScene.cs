/*
 * Popup scene that builds an EquipCharacterView into the frame's content hub and forwards queries
 * about cards, slots and items to it. refresh marks the scene ready once the view has refreshed.
 * When disabled, the scene turns off the hero notification on the GameScene it looked up at Start.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    public class EquipCharacterScene : BigPopUpScene
    {
		public Camera renderCamera;
        public EquipCharacterView equipCharacterView;
		internal bool isReady;
		GameScene mGameScene;
        public void setGameManager(GameManager pGameManager)
        {
            equipCharacterView.setGameManager(pGameManager);
        }

		private void Start ()
		{
			mGameScene = FindObjectOfType<GameScene>();
		}

		protected override void OnDisable ()
		{
			base.OnDisable ();
			// mGameScene is null if no GameScene existed at Start, or if OnDisable runs before
			// Start.
			if (mGameScene != null) {
				mGameScene.showHeroNotification (false);
			}
		}

		protected override Transform createContentView (Transform pContentHub, PopUpHeader pPopUpHeader)
		{
			// The serialized field holds the prefab until this call and is then replaced by the
			// instance, so later calls reach the live view. This means createContentView must run
			// before refresh or any getter.
			equipCharacterView = UIHelper.instantiate (equipCharacterView, pContentHub);
			equipCharacterView.create (this, renderCamera);
			return equipCharacterView.transform;
		}

		public void refresh ()
		{
            equipCharacterView.refresh();
			isReady = true;
        }

		
		public CharacterCard getNewCharacterCard ()
		{
			return equipCharacterView.getNewCharacterCard ();
		}

		public CharacterCardSlot getEmpySlot ()
		{
			return equipCharacterView.getEmptySlot ();
		}

		internal CharacterCard getLastestEquippedCard ()
		{
			return equipCharacterView.getLastestEquippedCard ();
		}
		internal CharacterCard getCharacterRecievedNewItem ()
		{
			return equipCharacterView.getCharacterRecievedNewItem ();
		}
		internal CharacterCard getCurrentCharacterView ()
		{
			return equipCharacterView.getCurrentCharacterView ();
		}

		internal CharacterCard getCharacterHasSameSlotItem ()
		{
			return equipCharacterView.getCharacterRecievedSameSlotItem ();
		}

		internal ItemSlot getSlotHasItem ()
		{
			return equipCharacterView.getSlotHasItem ();
		}

		internal ItemSlot getSlotHasMoreThanOneItem ()
		{
			return equipCharacterView.getslotHasMoreThanOneItem ();
		}
	}
}
