/*
 * Drives the equip screen: a scrolling list with one card per ally, five equip slots filled from a
 * card pool, and a detail view of the selected ally. create builds the pools, slots and list once.
 * refresh then loads the equipped allies from saved data into the slots and reorders the list, and
 * refreshEquip writes the slot contents back when the popup closes. Equipping a card also places
 * that ally's animation, taken from a per-avatar pool, next to the slot.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using System.Collections.Generic;
using Spine.Unity;
using System.Collections;

namespace IdleDefense
{
	public class EquipCharacterView : MonoBehaviour {
		public Transform equipSlotsRoot;
		public Transform characterListRoot;
		public CharacterCard currentCharacterView;
		public Button buttonSortByDmg;
		public Button buttonSortByHP;
		public Button buttonSortByLevel;
		public Text unlockedStatus;
		public ItemInfoBoard itemInfoBoard;
		public SkillInfoBoard skillInfoBoard;
		public Transform equippBoard;
		public Transform itemHub;
		public Text lockedNote;

        public ScrollRect characterListScrollView;
		
		[Header("Prefabs")]
		public CharacterCard characterCard;
		public EquipSlot equipSlotPrefab;

		public PrefabCollection prefabCollection;

		/// <summary>
		/// List cards, one per ally in AlliesGroup index order; refresh and the getters search this
		/// list.
		/// </summary>
		List<CharacterCard> mTotalCharactersViews;
        List<CharacterCardSlot> mEquipSlots;

		GameManager mGameManager;

		/// <summary>
		/// Passed to every drag handler; it copies the source card's data onto the clone, so a
		/// dragged copy shows the same ally.
		/// </summary>
		System.Action<CharacterCard, CharacterCard> mCloneCharacterCardCreated;

		/// <summary>
		/// Pool of cards used in the equip slots and as drag copies; each new card is made by
		/// createEquipCard with pMove true.
		/// </summary>
		Pool<CharacterCard> mCardPool;
		/// <summary>
		/// One pool per ally avatar prefab, indexed directly by character id in
		/// obtainCharacterAnimation.
		/// </summary>
		List<Pool<Transform>> mCharacterAnimationPools;

		CharacterData mCurrentCharacterData;

		Camera mRenderCamera;
		BigEquippBoard mBigEquippBoard;
		CharacterCard mJustEquippedCard;
		bool mInitialized;

		/// <summary>
		/// -1 means no pending scroll; any other value is an ally id that OnEnable scrolls to once
		/// create has run.
		/// </summary>
		int mTargetId = -1;

        public EquipCharacterView setGameManager (GameManager pGameManager)
		{
			mGameManager = pGameManager;
			return this;
		}

		internal void showCharacter (CharacterData pData)
		{
			showCharacterInfo(pData);
		}

		private EventDispatcher eventDistpatcher { 
			get {
				return RGame.getInstance ().getEventDispatcher ();
			} 
		}

		private void OnEnable ()
		{
			eventDistpatcher.addListener<AchievedNewItemsEvent> (onAchievedNewItemsEvent);
			// The listener is registered even before create, but scrolling needs the list that
			// create builds.
			if (!mInitialized) {
				return;
			}

			if (mTargetId != -1) {
				scrollTo (mTargetId);
			}
		}

		private void OnDisable ()
		{
			eventDistpatcher.removeListener<AchievedNewItemsEvent> (onAchievedNewItemsEvent);
		}

		private void Update ()
		{
			// Any primary-button press closes the open info boards, including a press on a board
			// itself.
			if (Input.GetMouseButtonDown (0)) {
				if (itemInfoBoard && itemInfoBoard.gameObject.activeSelf) {
					itemInfoBoard.hideBoard ();
				}
                if (skillInfoBoard && skillInfoBoard.gameObject.activeSelf)
                {
                    skillInfoBoard.hideBoard();
                }
			}
		}

        public void create(BigPopUpScene pPopUpScene, Camera pRenderCamera)
        {
            mBigEquippBoard = equippBoard.gameObject.AddComponent<BigEquippBoard>();
            mRenderCamera = pRenderCamera;
			// Writes the slots back to saved data each time the popup's close runs.
			pPopUpScene.OnClosePopUp += refreshEquip;
			
			mCloneCharacterCardCreated = (pCloneGo, pOrignGO) => {
				pCloneGo.setData(pOrignGO.getData(), this);

            };

			// Every obtain from the card pool activates the card and shows its first child.
			System.Action<Pool<CharacterCard>, CharacterCard> equippedAction = (pPool, pBullet) => {
				pBullet.gameObject.SetActive(true);
				pBullet.transform.GetChild(0).setVisible (true);
			};
			mCardPool = Pool<CharacterCard>.create((pPool) => {
				var newItem = createEquipCard ("alt", transform, true);
				return newItem.setHideEquipFlagAsDefault (true);
				});
			mCardPool.setOnObtainListener (equippedAction);

			mCharacterAnimationPools = new List<Pool<Transform>> ();

			int totalAvatars = prefabCollection.getTotalAlliesAvatarUIPrefab ();
			for (int i = 0; i < totalAvatars; i++) {
				
				var newPool = PoolsManager.createTransformPoolHelper<Transform> (prefabCollection.getAlliesAvatarUIPrefab (i), null);
				mCharacterAnimationPools.Add (newPool);
			}

			// Runs when a slot's card changes. It refreshes the list card for the same ally and
			// hides the card's first child. It then frees every animation under the hub at child 1
			// of the slot's parent and, on equip, adds the ally's animation there and records the
			// card as just equipped.
			System.Action<Slot<CharacterCard>, CharacterCard, bool> onItemSlotChanged = (pSlot, pItem, equipped) => {
				var characterData = pItem.getData ();
				foreach (var card in mTotalCharactersViews) {
					if (card.getData () == characterData) {
						card.refresh ();
						break;
					}
				}
				
				pItem.transform.GetChild(0).setVisible (false);	
				
				int characterId = characterData.getId();
				Transform animationHubRoot = pSlot.transform.parent.GetChild (1);
				for (int i = 0; i < animationHubRoot.childCount; i++) {
					var anim = animationHubRoot.GetChild (i);
					freeCharacterAnimation(anim);
				}
				if (equipped) {
					obtainCharacterAnimation (characterId, animationHubRoot);

					mJustEquippedCard = pItem;
				} 


                
			};

            mEquipSlots = new List<CharacterCardSlot>();

			// Slot i goes under equipSlotsRoot child slotId[i], so slot 0 sits at child 2, slot 1
			// at child 0, and so on. mEquipSlots keeps the index order that matches the saved
			// equipped list.
			int[] slotId = new int[]{2, 0, 3, 1, 4};
			for (int i = 0; i < 5; ++i) {
                var equipSlot = UIHelper.instantiate(equipSlotPrefab, ralderix.Utils.formatString("{0}_{1}", equipSlotPrefab.name, i)
					, equipSlotsRoot.GetChild(slotId[i]));
                
                var slotController = equipSlot.slot.gameObject.AddComponent<CharacterCardSlot>();
                slotController.mySlot = equipSlot;
                slotController.equipCharacterView = this;
                equipSlot.setLock(false);

                slotController.setOnSlotItemChanged(onItemSlotChanged);
                mEquipSlots.Add(slotController);
            }

			System.Action<DragableItem, bool> equipStateAction = (pItem, pEquipped) => {
				pItem.setDragEnabled(!pEquipped);
			};

            mTotalCharactersViews = new List<CharacterCard>();
            
            // Create card list
            AlliesGroup lAllies = GameData.getInstance().getAlliesGroup();
            int totalUnit = lAllies.getTotalUnit();
			for (int i = 0; i < totalUnit; ++i) {
				
                // Each card sits in a transparent 200×200 wrapper; the wrapper is what refresh
                // reorders and scrollTo measures.
                var go = UIHelper.createGameObject("slot_"+i, characterListRoot);
                var image = go.AddComponent<Image>();
                image.color = new Color(0f, 0f, 0f, 0f);
                var layoutElement = go.AddComponent<LayoutElement>();
                layoutElement.preferredWidth = 200f;
                layoutElement.preferredHeight = 200f;
                go.transform.resetTransform();


                var c =  createEquipCard(characterCard.gameObject.name , go.transform, false);
                var d = lAllies.getUnitByIndex (i);
				c.setCardInfoVisible(true).setData(d, this);
				mTotalCharactersViews.Add(c);
				c.setOnEquipStateChange(equipStateAction);
			}			
            mInitialized = true;
		}

		public void refresh ()
		{

			
			CharacterData byEquipUnit = null;
			
			GameData lGame = GameData.getInstance ();
			AlliesGroup lAllies = lGame.getAlliesGroup ();
			IntArrayString pList = lGame.getGamePlayGroup().getEquippedAllies();

            // Slot i gets the ally whose id is at position i of the equipped list. An id with no
            // ally clears the slot and frees its card. byEquipUnit ends up as the first equipped
            // ally.
            for (int i = 0; i < mEquipSlots.Count; ++i)
			{
				var lCard = mEquipSlots[i];
                var unitData = lAllies.getUnitById(pList.getValueAt(i));
				if (unitData != null) {
					var card = lCard.getCurrentItem();
					if(card == null) {
						card = mCardPool.obtain().setData (unitData, this);
						lCard.equipItem (card);
					}else {
						card.setData (unitData, this);
					}

					if (byEquipUnit == null) {
						byEquipUnit = unitData;
					}

				} else {
					var card = lCard.getCurrentItem();
					if(card != null) {
						lCard.unEquipItem ();
						MyDragHandeler<CharacterCard>.freeItem(card);
					}
				}				
			}
			
			
			// Walking backwards and moving each unlocked wrapper to index 0 puts unlocked allies
			// first while keeping their order. For example, with A, B (unlocked), C and D
			// (unlocked), D moves first and then B, giving B, D, A, C.
			for (int i = mTotalCharactersViews.Count - 1; i >= 0; --i) {
				var card = mTotalCharactersViews [i];
				card.refresh ();
				var charData = card.getData ();
				// Only unlocked allies that are not equipped can be dragged from the list.
				card.setDragEnabled( charData.isUnlocked()  &&  !charData.isEquipped());
				if (charData.isUnlocked()) {
					card.transform.parent.SetSiblingIndex (0);

				}
			}

			// A selection made once persists across refreshes. The first time, it falls back from
			// the first equipped ally to the first unlocked one, then to the first card, which
			// needs at least one ally to exist.
			if (mCurrentCharacterData == null) {
				if (byEquipUnit == null) {
					for (int i = 0; i < mTotalCharactersViews.Count; ++i) {
						if (mTotalCharactersViews [i].getData ().isUnlocked ()) {
							byEquipUnit = mTotalCharactersViews [i].getData ();
							break;
						}
					}
				}

				mCurrentCharacterData = (byEquipUnit == null ? mTotalCharactersViews [0].getData () : byEquipUnit);
			}

			showCharacterInfo (mCurrentCharacterData);
            characterListScrollView.horizontalNormalizedPosition = 0f;
		}

		/// <summary>
		/// Selects an ally: its list card is scaled to 1.2 and the others reset. The item area
		/// shows only when the ally is unlocked; otherwise a note chosen by isCollectable is shown.
		/// </summary>
		private void showCharacterInfo (CharacterData pData)
		{
			mCurrentCharacterData = pData;
			currentCharacterView.setData (pData, this);
			foreach(var card in mTotalCharactersViews) {
				if(card.getData() == pData) {
					card.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
				} else {
					card.transform.localScale = Vector3.one;
				}
			}
			
			bool byLock = !mCurrentCharacterData.isUnlocked ();
			itemHub.setVisible (!byLock);
			lockedNote.setVisible (byLock);

            if (mCurrentCharacterData.isCollectable()) {
                lockedNote.setText("Collect some cards to use this hero.");
            } else {
                lockedNote.setText("Will meet at the milestone");
            }
		}

		/// <summary>
		/// Builds a card with its own CanvasGroup and drag handler. The handler gets the render
		/// camera, scroll view, this view's transform, the card pool and the clone callback.
		/// Clicking the card selects its ally.
		/// </summary>
		private CharacterCard createEquipCard (string pName, Transform pParent, bool pMove)
		{			
			var go = UIHelper.instantiate (characterCard, pParent);
			go.setHideInfoIfLocked (true);
			go.setShowInfoOnclick (showCharacterInfo);
			go.setCanvasGroup (go.gameObject.AddComponent<CanvasGroup> ());
			var dragHandeler = go.gameObject.AddComponent<CharacterCardDragHandeler>();
			dragHandeler.equipCharacterView = this;
			dragHandeler.bigEquippBoard = mBigEquippBoard;
			dragHandeler.setUp(mRenderCamera, go, pMove, characterListScrollView, transform, mCardPool, mCloneCharacterCardCreated);
			return go;
		}

		/// <summary>
		/// Writes each slot's ally id, or -1 when the slot is empty, into position i of the
		/// equipped list. It then runs the group's check, saves and tells the game manager.
		/// </summary>
		private void refreshEquip ()
		{
			var gamePlayGroup = GameData.getInstance ().getGamePlayGroup ();
			var list = gamePlayGroup.getEquippedAllies();

			for (int i = 0; i < mEquipSlots.Count; i++) {
				var lEquipSlotComponent = mEquipSlots [i];
				var item = lEquipSlotComponent.getCurrentItem ();
				if (item != null) {
					var data = item.getData ();
					list.setValueAt (i, data.getId ());
				} else {
					list.setValueAt (i, -1);
				}
			}
			
			gamePlayGroup.safeCheckEquipInfo ();
			list.save ();
			GameData.getInstance ().getGamePlayGroup ().printEquipInfo ();

			mGameManager.refreshEquip (false);
		}


		private void onAchievedNewItemsEvent (AchievedNewItemsEvent e)
		{
			// Redraws the selection only when the event has items for the ally being shown.
			if (e.achievedItems.ContainsKey (mCurrentCharacterData)) {
				showCharacterInfo (mCurrentCharacterData);
			}
		}

		public bool isInViewList(CharacterCard card)
		{
			if (mTotalCharactersViews.Contains (card)) {
				return true;
			}

			return false;
		}

        /// <summary>
        /// Returns the lowest-index empty slot; when all are empty, that is the one under
        /// equipSlotsRoot child 2.
        /// </summary>
        public CharacterCardSlot getEmptySlot()
        {
            for (int i = 0; i < mEquipSlots.Count; ++i)
            {
                if (mEquipSlots[i].getCurrentItem() == null)
                {
                    return mEquipSlots[i];
                }
            }

            return null;
        }

		public Transform obtainCharacterAnimation (int pId, Transform pParent)
		{
			// pId indexes the pool list directly, so ids must run from 0 up to the number of
			// avatar prefabs minus 1. The instance is placed first under pParent and tinted white.
			var obj = mCharacterAnimationPools [pId].obtain ();
			obj.transform.SetParent (pParent);
			obj.transform.SetAsFirstSibling();
			obj.transform.resetTransform ();
			obj.GetComponentInChildren<SkeletonGraphic> ().color = Color.white;
			return obj;
		}
		
		public void freeCharacterAnimation (Transform pAnim)
		{
			foreach (var pool in mCharacterAnimationPools) {
				if(pool.free(pAnim)){
					break;
				}
			}
		}

		public void lockScrollView (bool pValue)
		{
			characterListScrollView.horizontal = !pValue;
		}

		public CharacterCard getNewCharacterCard ()
		{
			// This is the third card in creation order, not in the current sibling order.
			return mTotalCharactersViews [2];
		}
		public CharacterCard getLastestEquippedCard ()
		{
			return mJustEquippedCard;
		}
		public CharacterCard getCharacterRecievedNewItem ()
		{
			for (int i = 0; i < mTotalCharactersViews.Count; i++) {
				if(mTotalCharactersViews [i].hasNewItems()){
					return mTotalCharactersViews [i];
				}
			}
			return null;
		}
		public CharacterCard getCharacterRecievedSameSlotItem ()
		{
			for (int i = 0; i < mTotalCharactersViews.Count; i++) {
				if(mTotalCharactersViews [i].hasNewSameSlotItem()){
					return mTotalCharactersViews [i];
				}
			}
			return null;
		}
		public CharacterCard getCurrentCharacterView ()
		{
			return currentCharacterView;
		}

		public ItemSlot getSlotHasItem ()
		{
			// Checks slots in the order 1, 0, 2 and returns the armor, weapon or accessory slot
			// for the first one that holds an equipped item.
			if(currentCharacterView.getData ().getEquippedItemAtSlot (1) != null){
					return currentCharacterView.armorSlot;
			}else if(currentCharacterView.getData ().getEquippedItemAtSlot(0) != null){
				return currentCharacterView.weaponSlot;

			}else if(currentCharacterView.getData ().getEquippedItemAtSlot (2) != null){
				return currentCharacterView.accessorySlot;

			}
			return null;
		}

		internal ItemSlot getslotHasMoreThanOneItem ()
		{
			// The first waiting item of type 0, 1 or 2 decides, mapping to the weapon, armor and
			// accessory slots; items of other types are skipped.
			foreach (var item in currentCharacterView.getData().getWaitingItems()) {
				if (item.getItemType () == 2) {
					return currentCharacterView.accessorySlot;
				}else if (item.getItemType () == 1) {
					return currentCharacterView.armorSlot;
				} else if (item.getItemType () == 0) {
					return currentCharacterView.weaponSlot;
				}
			}
			return null;
		}
		void scrollTo (int pId)
		{
			StartCoroutine (iEScrollTo (pId));
		}

		IEnumerator iEScrollTo (int pId)
		{
			yield return null;	// Must wait, layout rebuild;
			var data = GameData.getInstance ().getAlliesGroup ().getCharacterById (pId);

			for (int i = 0; i < mTotalCharactersViews.Count; i++) {
				var card = mTotalCharactersViews [i];
				if (card.getData () == data) {
					var scrollRectTransform = characterListScrollView.GetComponent<RectTransform> ();
					var contentRectTransform = characterListRoot.GetComponent<RectTransform> ();
					var elementRecTransform = card.transform.parent.GetComponent<RectTransform> ();
					// Moves the content so the wrapper's left-edge offset x lands at the view's
					// start, clamped to content width minus view width. For example, with content
					// 2000 and view 800, a card at 1500 gives x = 1200.
					float max = contentRectTransform.rect.width - scrollRectTransform.rect.width;
					float x = elementRecTransform.anchoredPosition.x - (elementRecTransform.rect.size.x * elementRecTransform.pivot.x);
					if (x > max) {
						x = max;
					}
					contentRectTransform.SetX (-x);
					characterListScrollView.StopMovement ();
					break;
				}			
			}
			// The target is cleared whether or not a card matched.
			mTargetId = -1;
		}

		public void setTargetId(int pTargetId){
			mTargetId = pTargetId;
		}
	}
}
