using System;
using System.IO;
using System.Linq;
using Host;
using IdleDefense;
using ralderix;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class DragTests
    {
        // The hero panel as EquipCharacterScene makes it (EquipCharacterView.create, then refresh), over a new player's data.
        static EquipCharacterView heroPanel()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "idle-drag-" + Guid.NewGuid());
            RGame.newInstance();
            Lang.load(ParserUtils.getTextContent("Data/lang", true));
            GameData.newInstance("g0", OneKeyDataSaver.create("gD", PrefFileData.create())).load();
            GameData.getInstance().postLoad();

            EquipCharacterView view = Fill.Make<EquipCharacterView>("equipCharacterView", null);
            for (int i = 0; i < 5; i++) Fill.Child("team" + i, view.equipSlotsRoot);
            view.prefabCollection.alliesAvatarUI = Enumerable.Range(0, 15)
                .Select(i => Fill.Make<SkeletonGraphic>("Avatar" + i, null, true).transform).ToList();
            view.create(Fill.Make<EquipCharacterScene>("equipCharacterScene", null, false, 0), null);
            view.refresh();
            return view;
        }

        static void drag(Component pFrom, Component pDropOn)
        {
            PointerEventData d = new PointerEventData(EventSystem.current) { delta = new Vector2(0, 20) };
            ExecuteEvents.Execute(pFrom.gameObject, d, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(pFrom.gameObject, d, ExecuteEvents.dragHandler);
            if (pDropOn != null)
            {
                ExecuteEvents.Execute(pDropOn.gameObject, d, ExecuteEvents.pointerEnterHandler);
                ExecuteEvents.Execute(pDropOn.gameObject, d, ExecuteEvents.dropHandler);
            }
            ExecuteEvents.Execute(pFrom.gameObject, d, ExecuteEvents.endDragHandler);
        }

        [Fact]
        public void AHeroCardDraggedOntoAnEmptyTeamSlotJoinsTheTeam()
        {
            EquipCharacterView view = heroPanel();
            CharacterData hero = GameData.getInstance().getAlliesGroup().getCharacterById(2);
            hero.unlock();
            CharacterCard card = UnityEngine.Object.FindObjectsOfType<CharacterCard>().First(c => view.isInViewList(c) && c.getData() == hero);
            CharacterCardSlot slot = view.getEmptySlot();

            drag(card, null);
            Assert.Null(slot.getCurrentItem());
            Assert.False(hero.isEquipped());

            drag(card, slot);
            Assert.Same(hero, slot.getCurrentItem().getData());
            Assert.True(hero.isEquipped());
            Assert.True(slot.getCurrentItem().isEquippToASlot());
            Assert.False(card.isDragEnabled());

            // released over the team board but on no slot: the hero takes the first empty slot
            CharacterData other = GameData.getInstance().getAlliesGroup().getCharacterById(3);
            other.unlock();
            slot = view.getEmptySlot();
            drag(UnityEngine.Object.FindObjectsOfType<CharacterCard>().First(c => view.isInViewList(c) && c.getData() == other), view.equippBoard);
            Assert.Same(other, slot.getCurrentItem().getData());
            Assert.True(other.isEquipped());
            Assert.True(hero.isEquipped());
        }
    }
}
