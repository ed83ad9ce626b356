/*
 * Draggable card that renders one CharacterData: name, level, attack type, damage, hp, rarity,
 * skills and three equipment slots. Most of it is masked while the character is neither unlocked
 * nor collectable. setData stores the data and view and redraws through updateInfoCard; on its
 * first call only, it also hooks the data's change events so later edits redraw the card while it
 * is active. A notification marker is raised by new or waiting items, rank-ups, unlocks and
 * item-award events, and is cleared when the card is equipped, clicked, cloned or disabled.
 */
using System.Collections.Generic;
//using DG.Tweening;
using ralderix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CharacterCard : DragableItem
    {
        [Header("BaseInfo")]
        public Image characterAvatar;
        public CardInfoView cardInfoView;
        public Button button;
        public Text nameText;
        public Text levelText;
        public Text typeText;
        public Text dmgText;
        public Text hpText;
        public Text speedText;
        public Transform equippedFlag;
        public Transform levelHub;
        public Text rarityText;
        public SkillIconViewer activeSkillIcon;
        public SkillIconViewer firstPassiveSkillIcon;
        public SkillIconViewer secondPassiveSkillIcon;
        public bool isNew;
        public ItemSlot weaponSlot;
        public ItemSlot armorSlot;
        public ItemSlot accessorySlot;
        [Header("Notification")]
        public Transform notification;

        private EquipCharacterView mCharacterView;
        private CharacterData mChactacterData;
        private bool mInitialized;
        /// <summary>
        /// When true, setEquipped keeps equippedFlag hidden even for an equipped character.
        /// </summary>
        private bool mHideEquipFlag;
        /// <summary>
        /// When true, updateInfoCard hides the level hub and progress frame for characters that are
        /// not unlocked, even collectable ones.
        /// </summary>
        private bool mHideInfoIfLocked;
        

        /// <summary>
        /// Fetched from the RGame singleton on every access instead of cached, so add and remove
        /// calls reach whatever dispatcher the game returns at that moment.
        /// </summary>
        private EventDispatcher mEventDispatcher
        {
            get { return RGame.getInstance().getEventDispatcher(); }
        }

        /// <summary>
        /// Item-award listening lasts only while the card is enabled; OnDisable removes the same
        /// listener.
        /// </summary>
        void OnEnable()
        {
            mEventDispatcher.addListener<AchievedNewItemsEvent>(onAchievedNewItemsEvent);
        }


        /// <summary>
        /// Drops the unlock listener that setData adds for a locked character, covering the case
        /// where that character never got unlocked while this card existed.
        /// </summary>
        void OnDestroy()
        {
            mEventDispatcher.removeListener<UnlockNewCharactersEvent>(onUnlockNewCharacters);
        }

        /// <summary>
        /// Hiding the card consumes the rank-up notice: the flag on the data is reset so the next
        /// redraw does not raise the marker again for it.
        /// </summary>
        void OnDisable()
        {
            notification.SetActive(false);
            if (mChactacterData != null)
            {
                mChactacterData.rankUpNotification = false;
            }

            mEventDispatcher.removeListener<AchievedNewItemsEvent>(onAchievedNewItemsEvent);
        }

        /// <summary>
        /// Can be called again with other data, and the redraw then uses it, but event hooks are
        /// made only on the first call, against the data passed at that time. Returns this for
        /// chaining.
        /// </summary>
        public CharacterCard setData(CharacterData pData, EquipCharacterView pCharacterView)
        {
            mCharacterView = pCharacterView;
            mChactacterData = pData;
            
            updateInfoCard();

            // Renames the GameObject after the character, so pData must not be null here.
            name = "Card_" + pData.getName();
            if (!mInitialized)
            {
                // Only a locked character needs the unlock event; the handler removes itself once
                // that character is unlocked.
                if (!pData.isUnlocked())
                {
                    mEventDispatcher.addListener<UnlockNewCharactersEvent>(onUnlockNewCharacters);
                }

                mInitialized = true;
                if (mChactacterData != null)
                {
                    // These delegates are never unsubscribed, so the data can outlive the card;
                    // Unity's overloaded == makes this == null true once the object is destroyed,
                    // which keeps the handler from touching it.
                    mChactacterData.onInfoChanged += delegate
                    {
                        if (this == null)
                        {
                            return;
                        }

                        // An inactive card skips the redraw and keeps its old text until
                        // updateInfoCard runs again.
                        if (gameObject.activeSelf)
                        {
                            updateInfoCard();
                        }
                    };
                    mChactacterData.onEquipped += delegate { checkEquipped(); };
                }
            }

            if (mChactacterData != null)
            {
                checkEquipped();
            }
            return this;
        }


        /// <summary>
        /// Shows equippedFlag only when equipped and not suppressed by setHideEquipFlagAsDefault,
        /// clears the marker on equip, and mirrors the state into the data.
        /// </summary>
        public override void setEquipped(bool pEquipped)
        {
            base.setEquipped(pEquipped);
            equippedFlag.SetActive(pEquipped && !mHideEquipFlag);
            if (pEquipped)
            {
                notification.SetActive(false);
            }

            if (mChactacterData != null)
            {
                mChactacterData.setEquipped(pEquipped);
            }
        }

        public CharacterData getData()
        {
            return mChactacterData;
        }

        public CharacterCard setCardInfoVisible(bool pVisible)
        {
            if (cardInfoView != null)
            {
                cardInfoView.setVisible(pVisible);
            }

            return this;
        }

		/// <summary>
		/// With no data, only the level hub and avatar are hidden and the texts keep their old
		/// values. Otherwise the texts are filled or blanked according to isUnlockedOrCollectable,
		/// then equip state and skills are applied, the marker is raised if needed, and the three
		/// slots are rebuilt.
		/// </summary>
		private void updateInfoCard()
        {
            bool visible = mChactacterData != null;
            levelHub.SetActive(visible);
            characterAvatar.SetActive(visible);

            if (visible)
            {
                // A collectable but not yet unlocked character counts as visible here, so its
                // stats show; the mHideInfoIfLocked block below checks isUnlocked alone.
                bool isUnlockedOrCollectable = mChactacterData.isUnlocked() || mChactacterData.isCollectable();
                
                string invisibleSign = string.Empty;
                // A hidden character gets the placeholder name and an empty string for every other
                // text.
                UIHelper.setText(nameText, isUnlockedOrCollectable ? mChactacterData.getName() : "Hidden Hero");
                UIHelper.setText(levelText, isUnlockedOrCollectable ? string.Format("{0}",  mChactacterData.getLevel()) : invisibleSign);
                UIHelper.setText(typeText, isUnlockedOrCollectable ? (mChactacterData.hasRangeAttack() ? "RANGE" : "MELEE") : invisibleSign);
                var attackData = mChactacterData.getBiggestAttackData();
                UIHelper.setText(speedText, isUnlockedOrCollectable ? attackData.getAttackSpeedDescription() : invisibleSign);
                // Damage reads as the current value followed by the level-one value in brackets,
                // each run through LogicGeneral.formatUnit; hp uses the same pattern.
                UIHelper.setText(dmgText, isUnlockedOrCollectable ? (string.Format("{0} ({1})",  LogicGeneral.formatUnit(attackData.getDamage(false)), LogicGeneral.formatUnit(attackData.getDmgLevelOne()))) : invisibleSign);
                UIHelper.setText(hpText, isUnlockedOrCollectable ? (string.Format("{0} ({1})",  LogicGeneral.formatUnit(mChactacterData.getHp()), LogicGeneral.formatUnit(mChactacterData.getHpLevelOne()))) : invisibleSign);
                UIHelper.setText(rarityText, isUnlockedOrCollectable ? LogicGeneral.getRarityName(mChactacterData.getRarity()) : invisibleSign);
                if (rarityText)
                {
                    // Hidden characters fall back to rarity 0 for the text and outline colours, so
                    // the card does not reveal their real rarity.
                    int rarity = isUnlockedOrCollectable ? mChactacterData.getRarity() : 0;
                    rarityText.color = LogicGeneral.getRarityColor(rarity);
                    var outline = rarityText.GetComponent<Outline>();
                    if (outline)
                    {
                        outline.effectColor = LogicGeneral.getRarityColorOutline(rarity) ;
                    }
                }
                if (cardInfoView != null)
                {
                    cardInfoView.setData(mChactacterData);
                }
                if (characterAvatar != null)
                {
                    characterAvatar.sprite = mChactacterData.getIcon();
                }

                // Must run before the notification check below: equipping clears the marker, and
                // the check may then raise it again for pending items or a rank-up.
                setEquipped(mChactacterData.isEquipped());

                // Skill icons are updated only when an active skill exists. Indices 0, 1 and 2
                // feed the active, first passive and second passive icons, and hidden characters
                // pass null.
                var activeSkill = mChactacterData.getSkillData().getActiveSkill();
                if (activeSkill != null)
                {
                    var skillData = mChactacterData.getSkillData();
                    if (activeSkillIcon)
                    {
                        activeSkillIcon.setData(isUnlockedOrCollectable ? skillData.getSkillByIndex(0) : null, SkillHandle.HERO_SKILL_ACTIVE);
                    }
                    if (firstPassiveSkillIcon)
                    {
                        firstPassiveSkillIcon.setData(isUnlockedOrCollectable ? skillData.getSkillByIndex(1) : null, SkillHandle.HERO_SKILL_PASSIVE_01);
                    }
                    if (secondPassiveSkillIcon)
                    {
                        secondPassiveSkillIcon.setData(isUnlockedOrCollectable ? skillData.getSkillByIndex(2) : null, SkillHandle.HERO_SKILL_PASSIVE_02);
                    }
                }

                int totalItems = mChactacterData.getNewEquippedSlots().Count;
                // The marker is only ever switched on here; it is switched off by equip, click,
                // clone or disable.
                if (totalItems > 0 || mChactacterData.getWaitingItems().Count > 0 || mChactacterData.rankUpNotification)
                {
                    notification.SetActive(true);
                }
                
                // Slot type ids 0, 1 and 2 go to the weapon, armor and accessory slots; the same
                // ids filter waiting items and are looked up in getNewEquippedSlots.
                updateSlotInfo(weaponSlot, 0);
                updateSlotInfo(armorSlot, 1);
                updateSlotInfo(accessorySlot, 2);

                if (mHideInfoIfLocked)
                {
                    UIHelper.setVisible(levelHub, mChactacterData.isUnlocked() ? true : false);
                    if (cardInfoView)
                    {
                        UIHelper.setVisible(cardInfoView.cardProgressFrame, mChactacterData.isUnlocked() ? true : false);
                    }
                }

                // A card without a button overwrites the bare level number set above with a
                // "Lv."-prefixed form.
                if (button == null)
                {
                    UIHelper.setText(levelText, isUnlockedOrCollectable ? string.Format("Lv. {0}", + mChactacterData.getLevel()) : invisibleSign);
                }
            }
        }

        /// <summary>
        /// Does nothing for an unassigned slot. The slot's notification is hidden first so setData
        /// can raise it again from a clean state. Example: waiting item types 0, 2, 0 give the
        /// weapon slot two items, the armor slot none and the accessory slot one.
        /// </summary>
        private void updateSlotInfo(ItemSlot slot, int itemType)
        {
            if (slot == null)
            {
                return;
            }

            slot.hideNotification();
            slot.waitingItems = new List<ItemData>();
            // Check if this item in waiting list
            slot.waitingItems = checkWaitingItems(itemType);
            bool newItem = mChactacterData.getNewEquippedSlots().Contains(itemType);
            slot.create();
            slot.setData(mChactacterData, itemType, newItem);
        }

        /// <summary>
        /// Returns a new list, empty when nothing matches, holding the waiting items whose type
        /// equals pItemType in their original order.
        /// </summary>
        private List<ItemData> checkWaitingItems(int pItemType)
        {
            List<ItemData> listWating = new List<ItemData>();
            for (int i = 0; i < mChactacterData.getWaitingItems().Count; i++)
            {
                int type = mChactacterData.getWaitingItems()[i].getItemType();
                if (pItemType == type)
                {
                    listWating.Add(mChactacterData.getWaitingItems()[i]);
                }
            }
            return listWating;
        }

        /// <summary>
        /// Reads transform.parent directly, so the card must have a parent when this is called.
        /// </summary>
        private bool isOnSlotsSurface()
        {
            return transform.parent.GetComponent<CharacterCardSlot>() != null;
        }

        private void checkEquipped()
        {
        }

        /// <summary>
        /// Matches by reference against the card's own data. On a match it raises the marker and
        /// removes itself, so unlocks of other characters are ignored afterwards; it redraws and
        /// re-enables dragging only when the card is active.
        /// </summary>
        private void onUnlockNewCharacters(UnlockNewCharactersEvent e)
        {

            if (mChactacterData == e.newCharacter)
            {
                notification.SetActive(true);
                mEventDispatcher.removeListener<UnlockNewCharactersEvent>(onUnlockNewCharacters);
                if (gameObject.activeSelf)
                {
                    updateInfoCard();
                    setDragEnabled(true);
                }
            }
        }

        /// <summary>
        /// achievedItems is keyed by CharacterData. An entry for this card's character raises the
        /// marker even on an inactive card, while the redraw waits for an active one.
        /// </summary>
        private void onAchievedNewItemsEvent(AchievedNewItemsEvent e)
        {
            if (mChactacterData != null && e.achievedItems.ContainsKey(mChactacterData))
            {
                notification.SetActive(true);
                if (gameObject.activeSelf)
                {
                    updateInfoCard();
                }
            }
        }

        /// <summary>
        /// Checks the saved equipped-ally ids in GamePlayGroup rather than the card's own equipped
        /// state, and returns true when any entry matches this character's id.
        /// </summary>
        public bool isEquiped()
        {
            GamePlayGroup gamePlayGroup = GameData.getInstance().getGamePlayGroup();
            IntArrayString ill = gamePlayGroup.getEquippedAllies();
            for (int i = 0; i < ill.getTotalValues(); i++)
            {
                if (ill.getValueAt(i)== getData().getId()) return true;
            }
            return false;
        }

        public bool hasNewItems()
        {
            //if the hero have some item on slot equiped new and not use
            if (getData().getNewEquippedSlots().Count > 0)
            {
                return true;
            }

            // Also returns true when any of slots 0 to 2 holds an item at all, so an equipped item
            // that was already seen counts too.
            for (int i = 0; i < 3; i++)
            {
                if (getData().getEquippedItemAtSlot(i) != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any item is waiting for this character, whatever its slot type.
        /// </summary>
        public bool hasNewSameSlotItem()
        {
            if (getData().getWaitingItems().Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Earlier listeners are cleared first, so repeated calls leave exactly one handler; a
        /// click passes the data current at click time and then hides the marker.
        /// </summary>
        public void setShowInfoOnclick(System.Action<CharacterData> pClickAtion)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                pClickAtion(getData());
                notification.SetActive(false);
            });
        }

        public CharacterCard setHideEquipFlagAsDefault(bool pHide)
        {
            mHideEquipFlag = pHide;
            return this;
        }

        /// <summary>
        /// Re-runs setData with the stored data and view; because the card is already initialized,
        /// no new event hooks are added.
        /// </summary>
        public void refresh()
        {
            setData(mChactacterData, mCharacterView);
        }

        /// <summary>
        /// A cloned card starts without the notification marker.
        /// </summary>
        public override void onCloned()
        {
            notification.SetActive(false);
        }

        public void setHideInfoIfLocked(bool pHide)
        {
            mHideInfoIfLocked = pHide;
        }
    }
}
