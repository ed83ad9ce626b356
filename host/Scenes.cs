// The game's two scenes and the prefabs its code instantiates, built as Unity would load them:
// objects made inactive, components added, references set (explicitly where a job needs a particular object,
// generically by Fill otherwise), then activated in the order the game needs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IdleDefense;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        /// <summary>
        /// A parentless object that starts inactive, so components added to it later get no Awake
        /// or OnEnable until Activate turns the root on; every root of both scenes is made here.
        /// </summary>
        static GameObject Root(string name)
        {
            GameObject go = Fill.Child(name, null);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Fill.Add returns a component already on the object, so a second call with the same type
        /// adds nothing.
        /// </summary>
        static T Root<T>(string name) where T : Component { return Fill.Add<T>(Root(name)); }

        static Camera NewCamera(string name, bool main)
        {
            Camera cam = Root<Camera>(name);
            cam.orthographic = true;
            // Only the camera named "Main Camera" gets this tag; Camera.main finds it, and
            // Program's OnScreen falls back to it when a canvas has no worldCamera.
            if (main) cam.gameObject.tag = "MainCamera";
            return cam;
        }

        // Fills what is still empty, then activates the roots in the given order (Awake, OnEnable now; Start on the next frame).
        static void Activate(params Component[] roots)
        {
            // Fill.Components looks only at the game's MonoBehaviours on each root object itself,
            // not its children; children made with Fill.Make were filled when they were made.
            // Filling every root before activating any means no root's Awake meets a later root's
            // unfilled references.
            foreach (Component c in roots) Fill.Components(c.gameObject, 3);
            // Roots come on in argument order, so a root's Awake and OnEnable run before those of
            // any root listed after it.
            foreach (Component c in roots) c.gameObject.SetActive(true);
        }

        // Scene 0: the boot and loading scene.
        public static void BuildBoot()
        {
            Camera cam = NewCamera("Main Camera", true);
            LoadingScene loading = Root<LoadingScene>("LoadingScene");
            // Both are plain children of LoadingScene's object; imgProgress is made under
            // loadingScene, so it shows only while that part is active.
            loading.splashScene = Fill.Child("splashScene", loading.transform).transform;
            loading.loadingScene = Fill.Child("loadingScene", loading.transform).transform;
            loading.imgProgress = Fill.Make<Image>("imgProgress", loading.loadingScene);
            GameInit init = Root<GameInit>("GameInit");
            PriorityUI priority = Root<PriorityUI>("PriorityUI");
            Fill.Add<Canvas>(priority.gameObject).worldCamera = cam;
            // Made active as a child, then turned off at once, so the popup stays hidden when
            // PriorityUI is activated, until the code shows it.
            priority.messagePopup = Fill.Make<MessagePopup>("messagePopup", priority.transform);
            priority.messagePopup.gameObject.SetActive(false);
            // LoadingScene's Awake before GameInit's, so that init runs once, from LoadingScene.Start.
            Activate(cam, loading, init, priority);
        }

        // "GamePrototype": the menu and the battle.
        public static void BuildGame()
        {
            Camera cam = NewCamera("Main Camera", true);
            CameraFollower follower = Fill.Add<CameraFollower>(cam.gameObject);
            follower.viewCamera = cam;
            Camera uiCam = NewCamera("UICamera", false);
            CameraRenderer renderer = Root<CameraRenderer>("CameraRenderer");
            // Fill.Set reaches private fields by name and throws MissingFieldException if a name
            // is absent from the type and its bases.
            Fill.Set(renderer, "mMainCamera", cam);
            Fill.Set(renderer, "mUiCamera", uiCam);

            PoolsManager pools = Root<PoolsManager>("World");
            // The World root carries the battle's two layers; fxLayer (below) sits under the UI
            // canvas instead, beside the HUD.
            pools.battleView = Fill.Child("battleView", pools.transform).transform;
            pools.effectView = Fill.Child("effectView", pools.transform).transform;
            GameBackgroundManager bg = Root<GameBackgroundManager>("GameBackgroundManager");
            bg.followCamera = cam;
            bg.backgroundLayer = Fill.Child("backgroundLayer", bg.transform).transform;

            // A root with a Canvas whose worldCamera is the UI camera; OnScreen uses that camera
            // to place clicks on objects inside it.
            Canvas canvas = Canvas("Canvas", uiCam);
            pools.fxLayer = Fill.Child("fxLayer", canvas.transform).transform;
            GameScene scene = Fill.Add<GameScene>(canvas.gameObject);
            // The same Transform as the pools' battleView, so both refer to one battle layer.
            scene.battleView = pools.battleView;
            scene.alliesTowerHpHub = Fill.Child("alliesTowerHpHub", canvas.transform).transform;
            // Each HP image is a child of its hub, so hiding a hub hides its bar; names containing
            // "Progress" make Program.Show report their fill even when full.
            scene.alliesTowerHpProgress = Fill.Make<Image>("alliesTowerHpProgress", scene.alliesTowerHpHub);
            scene.enemiesTowerHpHub = Fill.Child("enemiesTowerHpHub", canvas.transform).transform;
            scene.enemyTowerHpProgress = Fill.Make<Image>("enemyTowerHpProgress", scene.enemiesTowerHpHub);
            scene.bigBossHpHub = Fill.Child("bigBossHpHub", canvas.transform).transform;
            scene.bigBossHpProgress = Fill.Make<Image>("bigBossHpProgress", scene.bigBossHpHub);
            scene.bigBossTimeProgress = Fill.Make<Image>("bigBossTimeProgress", scene.bigBossHpHub);
            // A template rather than a child: it has no parent in the scene.
            scene.alliesSlotPrefab = AlliesSlotPrefab();
            scene.notification = Fill.Child("notification", canvas.transform);  // the heroes button's dot: the code shows it when something is new
            scene.notification.SetActive(false);

            // Built before the menu, because registering it in Fill.Shared makes every later
            // generic fill of a PrefabCollection field point at this single instance instead of
            // creating a new ScriptableObject.
            pools.prefabCollection = Prefabs();
            Fill.Shared[typeof(PrefabCollection)] = pools.prefabCollection;
            MenuScene menu = Fill.Add<MenuScene>(Canvas("MenuScene", uiCam).gameObject);
            foreach (FieldInfo f in typeof(MenuScene).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))  // its 21 panel prefabs
                if (typeof(Component).IsAssignableFrom(f.FieldType))
                    f.SetValue(menu, Fill.Make(f.FieldType, f.FieldType.Name, null, true, 6));
            foreach (string big in new[] { "mEquipCharacterScene", "mArtifactScene" })  // saved hidden (BigPopUpScene.showScene shows them)
                ((Component)Fill.Value(menu, big)).gameObject.SetActive(false);
            Transform equipSlots = ((EquipCharacterScene)Fill.Value(menu, "mEquipCharacterScene")).equipCharacterView.equipSlotsRoot;
            // Five children slot0 to slot4; the path to equipSlotsRoot exists only because the
            // depth-6 fill made equipCharacterView and its root.
            for (int i = 0; i < 5; i++) Fill.Child("slot" + i, equipSlots);  // the 5 team places
            foreach (string tab in new[] { "mBtnDailyQuest", "mBtnMilesStone", "mBtnAchievement" })  // a tab: its button's image and label
            {
                ObjectivePanel.TabButton t = (ObjectivePanel.TabButton)Fill.Value(Fill.Value(menu, "mObjectivePanel"), tab);
                // When Fill made the button, it gave the button's own object an Image (and a Text
                // child), so this finds that Image.
                t.background = t.button.GetComponent<Image>();
            }
            Component casino = (Component)Fill.Value(menu, "mCasinoPanel");  // the spin button's image (with its label's outline)
            Fill.Set(casino, "mImgButton", ((Button)Fill.Value(casino, "mBtnSpin")).GetComponent<Image>());
            foreach (string[] hold in Holds)  // the objects that the code shows and hides, around what they hold
            {
                // For each row: the owner from its dotted path, the container from the second
                // entry, then every later entry moved into the container without keeping world
                // position, e.g. mBtnConfirm becomes a child of mCourierPopup's mSimpleOption.
                Component owner = (Component)At(menu, hold[0]);
                Transform container = Part(owner, hold[1]);
                for (int i = 2; i < hold.Length; i++) Part(owner, hold[i]).SetParent(container, false);
            }
            // A child of the store's mContent, made with its own references filled.
            Fill.Make<ShowDailyGift>("dailyGift", (Transform)At(menu, "mStorePanel.mContent"));  // the store's Daily Gift card
            CreditSubPanel credits = Fill.Add<CreditSubPanel>(((Component)At(menu, "mSettingPanel.mCreditPanel.content")).gameObject);
            // Depth 2 fills CreditSubPanel's references, among them mTop and mBot, which are then
            // placed symmetrically at +960 and -960.
            Fill.Components(credits.gameObject, 2);  // the credits roll a panel's height up, then again from below
            ((RectTransform)Fill.Value(credits, "mTop")).anchoredPosition = new Vector2(0f, 960f);
            ((RectTransform)Fill.Value(credits, "mBot")).anchoredPosition = new Vector2(0f, -960f);
            Transform quit = ((Component)Fill.Value(menu, "mQuitGamePopup")).transform;  // its title and question, in the game's language
            // Both labels get their localization id here; the component was added after Make, so
            // nothing filled it generically.
            Fill.Add<LanguageLabel>(Fill.Make<Text>("title", quit).gameObject).localizationId = Lang.UI_Pop_up_quit_title;
            Fill.Add<LanguageLabel>(Fill.Make<Text>("question", quit).gameObject).localizationId = Lang.UI_Pop_up_quit_content;
            foreach (string popup in new[] { "mPurchaseArtifactPopup", "mRerollArtifactPopup" })  // the artifact reveal's Spine animation
                Fill.Set(Fill.Value(menu, popup), "mOpenAnimation", "openArtifact");
            ArtifactView artifacts = ((ArtifactScene)Fill.Value(menu, "mArtifactScene")).artifactView;
            Fill.Set(artifacts, "mImgResetButton", artifacts.buttonReset.GetComponent<Image>());  // the Go Home button's image
            ((Component)Fill.Value(artifacts, "mAttributesStaticPanel")).gameObject.SetActive(false);  // shown by its button
            // The reward view is a child of mArtifactsRewardGrid, not a parentless template.
            Fill.Set(artifacts, "mArtifactRewardPrefab", Fill.Make<ArtifactReward>("artifactReward", (Transform)Fill.Value(artifacts, "mArtifactsRewardGrid")));
            Component reset = (Component)Fill.Value(artifacts, "mResetDetail");  // both lists' first views are children, reused by obtain
            Fill.Set(reset, "mNotePrefab", Fill.Make<AdventureInfoNote>("note", (Transform)Fill.Value(reset, "mNotesGrid")));
            Fill.Add<Outline>(((Text)Fill.Value(Fill.Value(menu, "mRewardPopup"), "mTxtRewardAmount")).gameObject);  // the reward amount's outline
            TutorialScene tutorial = Fill.Add<TutorialScene>(Canvas("TutorialScene", uiCam).gameObject);
            // The focus effect, arrow and message board are all children of this layer, so its
            // active state governs all of them; Make gives a RectTransform an Image, so the arrow
            // and the board are drawn.
            tutorial.blockInputLayer = Fill.Make<Image>("blockInputLayer", tutorial.transform);  // the tutorial's layer (setSceneVisible)
            tutorial.focusFX = Fill.Make<FocusFX>("focusFX", tutorial.blockInputLayer.transform);
            tutorial.tutArrow = Fill.Make<RectTransform>("tutArrow", tutorial.blockInputLayer.transform);
            tutorial.messageBoard = Fill.Make<RectTransform>("messageBoard", tutorial.blockInputLayer.transform);
            tutorial.message = Fill.Make<Text>("message", tutorial.messageBoard);
            StageTransitionFXController stageFx = Fill.Add<StageTransitionFXController>(Canvas("StageTransitionFX", uiCam).gameObject);
            // Finds the Canvas that the Canvas helper added to this same object.
            stageFx.canvas = stageFx.GetComponent<Canvas>();
            stageFx.animator = Fill.Add<Animator>(stageFx.gameObject);
            stageFx.fxListener = Fill.Add<StageFXListener>(stageFx.gameObject);
            // The listener and the controller point at each other, so events the Animator raises
            // reach back to the controller.
            stageFx.fxListener.stageFxCtr = stageFx;
            StageEvents(stageFx.animator);

            // GameManager gets every system built above; GameScene gets the manager and the two UI
            // scenes, before any of them is activated.
            GameManager manager = Root<GameManager>("GameManager");
            manager.cameraFollower = follower;
            manager.poolsManager = pools;
            manager.stageFxController = stageFx;
            manager.gameBgManager = bg;
            scene.gameManager = manager;
            scene.menuScene = menu;
            scene.tutorialScene = tutorial;
            GiftsManager gifts = Root<GiftsManager>("GiftsManager");
            LeanTweenPath path = Fill.Make<LeanTweenPath>("mTweenPath", gifts.transform);
            path.pts = Many(4, i => Fill.Child("node" + i, path.transform).transform).ToArray();
            // Four nodes at x = 14, 14 - 28/3, 14 - 56/3, -14 (about 14, 4.67, -4.67, -14) and y =
            // 0, 2, 2, 0: an arch from right to left.
            for (int i = 0; i < 4; i++) path.pts[i].localPosition = new Vector3(14f - i * 28f / 3f, i % 3 == 0 ? 0f : 2f);
            Fill.Set(gifts, "mTweenPath", path);
            // Made as a template; filling its field here means Fill's generic pass, which skips
            // non-null references, leaves it alone.
            CourierEgg egg = Fill.Make<CourierEgg>("mCourierEggPrefab", null, true);  // its reward comes on its explosion's event
            Fill.Set(egg, "mIdleAnim", "idle");
            Fill.Set(egg, "mExplosionAnim", "explosion");
            Fill.Set(gifts, "mCourierEggPrefab", egg.gameObject);
            CanvasFX canvasFx = Fill.Make<CanvasFX>("CanvasFX", Canvas("CanvasFX", uiCam).transform);  // a child: it comes to the front in its canvas

            GameResolutionManager resolution = Root<GameResolutionManager>("GameResolutionManager");  // sizes the camera and the canvases to the screen
            resolution.gameCamera = cam;
            // One CanvasScaler per canvas object, the fifth being CanvasFX's parent canvas;
            // Fill.Add reuses a scaler if one is already there.
            resolution.canvasList = new[] { canvas.gameObject, menu.gameObject, tutorial.gameObject, stageFx.gameObject, canvasFx.transform.parent.gameObject }
                .Select(Fill.Add<CanvasScaler>).ToList();

            // The resolution manager comes first and GameScene's canvas last; passing canvasFx's
            // parent Transform activates that canvas root.
            Activate(resolution, cam, uiCam, renderer, pools, bg, manager, menu, tutorial, stageFx, gifts, canvasFx.transform.parent, scene);
        }

        // What the panels' code shows and hides together: an owner (a field path from MenuScene), the object shown and hidden
        // (a field path of the owner, or a frame made in it where the code only names a parent), and what is built inside it.
        static readonly string[][] Holds = {
            new[] { "mCourierPopup", "mWatchAdsOption", "mBtnWatchAds", "mBtnIgnoreAds" },
            new[] { "mCourierPopup", "mSimpleOption", "mBtnConfirm" },
            new[] { "mChestRewardPopup", "mHeroInfoBox", "mTxtRewardName", "mTxtBarValue", "mImgProcessBorder", "mImgProcessValue", "mTxtProcessValue" },
            new[] { "mPurchaseArtifactPopup", "mArtifactInfoBox", "mImgArtifactIcon", "mBtnSubmit", "mTxtName", "mTxtDescription" },
            new[] { "mPurchaseCharacterPopup", "mBtnOption1", "mTxtOption1", "mTxtOption1Price" },
            new[] { "mPurchaseCharacterPopup", "mBtnOption2", "mTxtOption2", "mTxtOption2Price" },
            new[] { "mRerollArtifactPopup", "mItem1", "mImgIcon1", "mTxtName1", "mTxtDescription1", "mBtnSelect1" },
            new[] { "mRerollArtifactPopup", "mItem2", "mImgIcon2", "mTxtName2", "mTxtDescription2", "mBtnSelect2" },
            new[] { "mCasinoPanel", "mPriceBox", "mTxtSpin", "mTxtPrice", "mImgCurrencyIcon" },
            new[] { "mObjectivePanel.progressRootObj", "mProcessBar", "mImgProgressValue", "mTxtProgress" },
            new[] { "mObjectivePanel.progressRootObj", "rewardBox", "mTxtRewardCurrency", "mImgRewardCurrency" },
            new[] { "mStorePanel.mShopItemCardPrefab", "mItemLevel", "mTxtItemLevel" },
            new[] { "mStorePanel.mShopItemCardPrefab", "mCanBuy", "mBtnBuy", "mTxtPrice" },
            new[] { "mStorePanel.mShopItemCardPrefab", "mCanNotBuy", "mTxtWhy" },
            new[] { "mSettingPanel", "mOptionsPanel.content", "mToggleMusic", "mToggleSound", "mToggleNotification", "mToggleSocial", "mBtnLanguage",
                "mBtnAchievement", "mBtnLeaderboard", "mBtnFacebook", "mBtnCommunity", "mBtnGiftCode", "mBtnCredit", "mBtnFeedback" },
            new[] { "mSettingPanel", "mGiftCodePanel.content", "mBtnConfimCode", "mFieldCode", "mTxtCodeMessage" },
            new[] { "mDailyRewardPanel", "mClaimCardShow", "mClaimCard.txtDay", "mClaimCard.txtAmount", "mClaimCard.imgRewardIcon", "mClaimCard.btnClaim" },
            new[] { "mEquipCharacterScene.equipCharacterView", "itemHub", "currentCharacterView.weaponSlot", "currentCharacterView.armorSlot",
                "currentCharacterView.accessorySlot" },
            new[] { "mEquipCharacterScene.equipCharacterView.currentCharacterView", "levelHub", "levelText" },
            new[] { "mEquipCharacterScene.equipCharacterView.characterCard", "levelHub", "levelText" },
            new[] { "mArtifactScene.artifactView.artifactRowList.artifactCardPrefab", "buyNewHub", "buttonBuy", "costText" } };

        static object At(object o, string path)
        {
            // Each dotted segment is read with Fill.Value, so an unknown segment throws
            // MissingFieldException.
            foreach (string f in path.Split('.')) o = Fill.Value(o, f);
            return o;
        }

        // The object at that field path of owner, or owner's frame of that name.
        static Transform Part(Component owner, string path)
        {
            object o;
            try { o = At(owner, path); }
            catch (MissingFieldException) { return owner.transform.Find(path) ?? Fill.Child(path, owner.transform).transform; }
            // A field must hold a GameObject or a Component; any other value fails the cast.
            return o is GameObject go ? go.transform : ((Component)o).transform;
        }

        static Canvas Canvas(string name, Camera cam)
        {
            Canvas canvas = Root<Canvas>(name);
            canvas.worldCamera = cam;
            return canvas;
        }

        // The Animator controller of the stage transition: the states that the game's bools and Play lead to, and the
        // events their clips raise (StageFXListener.onNewWorldStart when the screen is closed, onNewWorldAnimEnd when open).
        static void StageEvents(Animator animator)
        {
            // The cycle runs idle to closeScene, on either of two parameters, then to
            // newWorldTransition and back to idle.
            animator.defaultState = "idle";
            animator.AddTransition("idle", "closeScene", "closeSceneOnReset", true);
            animator.AddTransition("idle", "closeScene", "endWorld", true);
            animator.AddTransition("closeScene", "newWorldTransition", null, true, 1f);
            animator.AddTransition("newWorldTransition", "idle", null, true, 1f);
            animator.AddStateEvent("closeScene", 1f, "onNewWorldStart");
            animator.AddStateEvent("newWorldTransition", 1f, "onNewWorldAnimEnd");
        }

        // The hero slot of the HUD: its pointer handlers are wired in the prefab (Unity's EventTrigger), here by PointerCalls.
        static AlliesSlot AlliesSlotPrefab()
        {
            AlliesSlot slot = Fill.Make<AlliesSlot>("AlliesSlot", null, true, 3);
            // PointerCalls finds methods with GetMethod(name) and calls them without arguments, so
            // each must be a public, parameterless method of AlliesSlot; the upgrade button has no
            // exit call, and a null name is skipped.
            PointerCalls.On(slot.upgradeButton.gameObject, slot, "onUpgradePointerDown", "onUpgradePointerUp", null);
            PointerCalls.On(slot.skillButton.gameObject, slot, "onSkillPointerDown", "onSkillPointerUp", "onSkillPointerExit");
            return slot;
        }

        // the heroes that shoot (Data/Allies: RangedAtk) and have no attack controller of their own
        static readonly int[] RangedHeroes = { 0, 2, 4, 6, 11 };

        /// <summary>
        /// Assembly.GetType returns null for a name that is not in the game's assembly, which lets
        /// the callers fall back with ??.
        /// </summary>
        static Type GameType(string name) { return typeof(GameManager).Assembly.GetType("IdleDefense." + name); }

        // A character prefab: GameCharacterInfo with its Spine view, its attack controller and its skill controller.
        static GameCharacterInfo Character(string name, Type attack, Type skill)
        {
            GameObject go = Fill.Prefab(name);
            GameCharacterInfo info = Fill.Add<GameCharacterInfo>(go);
            GameObject view = Fill.Child("characterView", go.transform);
            // The MeshRenderer goes on first, so adding SkeletonAnimation finds a Renderer and
            // adds no second one; characterView is that renderer.
            info.characterView = Fill.Add<MeshRenderer>(view);
            Fill.Add<SkeletonAnimation>(view);
            // A box one unit wide centred on x = 0, from y = 0 to 1.6; the marker positions sit at
            // its top, y = 1.6.
            info.collisionRect = info.touchRect = info.visibleRect = new Rect(-0.5f, 0f, 1f, 1.6f);
            info.goldPosition = info.stunPosition = info.poisonPosition = info.burnPosition = new Vector3(0f, 1.6f);
            if (attack != null && Fill.Add(go, attack) is ProjectileBulletAttackController shooter)  // its bullet, and its skill's (obtainBullet(1): A2, A4, A6)
                shooter.bulletPrefabs = Many(2, i => Fill.Make<ProjectileBulletController>(name + "Bullet" + i, null, true)).ToArray();
            if (skill != null)
            {
                Component s = Fill.Add(go, skill);
                // The nested characters pass no attack or skill, so this recursion stops after one
                // level.
                if (s is A1SkillController a1) a1.a1Rabbit = Character("A1Rabbit", null, null);
                if (s is A13SkillController a13) a13.a13TinkerBell = Character("A13TinkerBell", null, null);
            }
            // Runs after the explicit fields are set; Fill skips references that already hold an
            // object, so those are kept.
            Fill.Components(go, 3);
            return info;
        }

        static List<T> Many<T>(int count, Func<int, T> make)
        {
            List<T> list = new List<T>();
            for (int i = 0; i < count; i++) list.Add(make(i));
            return list;
        }

        static PrefabCollection Prefabs()
        {
            PrefabCollection c = ScriptableObject.CreateInstance<PrefabCollection>();
            // Heroes A0 to A14: each takes its own attack and skill controller types when they
            // exist, else a projectile attack for ids in RangedHeroes or the base one, and the
            // base skill.
            c.allies = Many(15, id => Character("A" + id,
                GameType("A" + id + "AttackController") ?? (Array.IndexOf(RangedHeroes, id) >= 0 ? typeof(ProjectileBulletAttackController) : typeof(BaseAttackController)),
                GameType("A" + id + "SkillController") ?? typeof(BaseSkillController)));
            // Enemies E0 to E24 all use the base attack; without a skill type of their own, ids 0,
            // 5, 10, 15 and 20 get the base skill and the rest none.
            c.enemies = Many(25, id => Character("E" + id, typeof(BaseAttackController),
                GameType("E" + id + "SkillController") ?? (id % 5 == 0 ? typeof(BaseSkillController) : null)));
            c.eBoss = new List<GameCharacterInfo> { Character("EB1", typeof(EB1AttackController), typeof(BaseSkillController)) };
            c.dummyPig = Character("DummyPig", null, null);
            // Fifteen avatars, one per hero id, matching the allies list.
            c.alliesAvatarUI = Many(15, id => Fill.Make<SkeletonGraphic>("Avatar" + id, null, true).transform);  // the heroes panel's hero views
            c.effectTexts = Many(5, i => Fill.Make<Text>(new[] { "dmgText", "critText", "goldText", "healText", "missText" }[i], null, true));
            c.oneTimeFx = Many(1, i => Fill.Make<Transform>("oneTimeFx", null, true));
            c.commonFx = Many(3, i => Fill.Make<Transform>(new[] { "burnFx", "poisonFx", "stunFx" }[i], null, true));
            c.buffFxPs = Many(3, i => Fill.Make<ParticleSystem>(new[] { "healFx", "buffFx", "atkFx" }[i], null, true));
            c.upradeAlliesEffect = Fill.Make<ParticleSystem>("upradeAlliesEffect", null, true).transform;
            c.bountyGold = Fill.Make<A11Gold>("bountyGold", null, true);
            c.a11PickUpGold = Fill.Make<A11Gold>("a11PickUpGold", null, true);
            c.fxSpeedUp = Fill.Make<MeshRenderer>("fxSpeedUp", null, true).transform;
            c.fxBossComing = Fill.Make<SkeletonAnimation>("fxBossComing", null, true);
            // TowerController is added after Character has already filled the object, so it gets
            // its own depth-2 fill below; its hit and touch box widens to 3 by 5 units, from x =
            // -1.5.
            TowerController tower = Fill.Add<TowerController>(Character("Tower", null, null).gameObject);
            tower.GetComponent<GameCharacterInfo>().collisionRect = tower.GetComponent<GameCharacterInfo>().touchRect = new Rect(-1.5f, 0f, 3f, 5f);
            Fill.Components(tower.gameObject, 2);
            c.towerPrefab = tower;
            c.backgrounds = Many(4, i => Background("Background" + i));
            c.bossbackgrounds = Many(1, i => Background("BossBackground" + i));
            return c;
        }

        static BackgroundController Background(string name)
        {
            BackgroundController bg = Fill.Make<BackgroundController>(name, null, true);
            // Set after Make, which has already filled the template's other references.
            bg.staticBackground = true;
            return bg;
        }
    }
}
