using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Unity's part of the start: the objects that the first scene holds (the app's services, kept
    /// across scenes), a builder for each scene that the game loads, then the first scene. Only the
    /// objects and shared references that the started scripts look up are made; every other
    /// serialized field gets the stand-in's blank placeholder. A test calls Start, then runs
    /// frames (PlayerLoop.RunFrame).
    /// </summary>
    public static class Boot
    {
        public const string DefaultServerUrl = "http://127.0.0.1:8301";

        /// <summary>The Resources folder of the action-script JSON files (ActionManager.jsonList).</summary>
        public const string ActionScriptFolder = "Actions";

        /// <summary>Toasts shown so far ("title: description"), in order; each is also printed.</summary>
        public static readonly List<string> Toasts = new List<string>();

        /// <summary>Popups opened so far ("PopupClass: its texts"), in order; each is also printed.</summary>
        public static readonly List<string> Popups = new List<string>();

        static string serverUrl_ = DefaultServerUrl;
        static Component pendingToast_;
        static readonly HashSet<Component> shownPopups_ = new HashSet<Component>();

        /// <summary>
        /// Sets persistentDataPath (made if missing), builds the app's objects, registers the
        /// scenes and loads the first scene ("LoginScene", or the one given, as the editor plays
        /// the open scene), which comes up in the coming frame. Once per process, or after
        /// PlayerLoop.Reset.
        /// </summary>
        public static void Start(string dataDir, string serverUrl, string firstScene = "LoginScene")
        {
            Directory.CreateDirectory(dataDir);
            Application.SetPersistentDataPath(dataDir);
            serverUrl_ = string.IsNullOrEmpty(serverUrl) ? DefaultServerUrl : serverUrl.TrimEnd('/');
            Toasts.Clear();
            Popups.Clear();
            pendingToast_ = null;
            shownPopups_.Clear();

            SceneManager.RegisterBuilder("LoginScene", BuildLoginScene);
            SceneManager.RegisterBuilder("WorldMapScene", BuildWorldMapScene);
            SceneManager.RegisterBuilder("GameScene", BuildGameScene);
            SceneManager.RegisterBuilder(SandboxScene, BuildActionSandbox);
            PlayerLoop.LateUpdating -= PrintToast;
            PlayerLoop.LateUpdating += PrintToast;
            PlayerLoop.LateUpdating -= PrintPopups;
            PlayerLoop.LateUpdating += PrintPopups;

            PlayerLoop.Build(BuildAppObjects);
            // The first scene starts as Unity starts it: loaded directly, not through SceneLoader,
            // so SceneLoader.LastScene is null there (LoginScene's "app start").
            SceneManager.LoadScene(firstScene);
        }

        // ---- the app's objects (the first scene's, kept across scenes) ----

        static void BuildAppObjects()
        {
            // Injectors wake first, so the services are in the Locator before any other Awake.
            var injectorGo = Keep(Scripts.Object("ApplicationServiceInjector"));
            var injector = Scripts.Add(injectorGo, "ApplicationServiceInjector");

            var configGo = Keep(Scripts.Object("GameConfig"));
            var config = Scripts.Add(configGo, "GameConfig");
            // A development build: cheat console on; the free (social) build: isPremium off.
            Scripts.Set(config, "showCheatButton", true);
            Scripts.Set(config, "features.isPremium", false);
            Scripts.Set(config, "serverUrl", serverUrl_);
            // The store, review and invite links (plain examples).
            Scripts.Set(config, "appDownloadLink", "https://example.com/app");
            Scripts.Set(config, "appReviewLink", "https://example.com/app/review");
            Scripts.Set(config, "facebookAppLink", "https://example.com/app/invite");
            Scripts.Set(config, "facebookAppPreviewImage", "https://example.com/app/preview.png");
            Scripts.Set(config, "logServerUrl", serverUrl_ + "/logs");
            Scripts.Set(Scripts.Add(configGo, "GameConfigServiceInjector"), "gameConfig", config);

            // The crash screen starts hidden (it shows the first exception).
            var exceptionScreen = Scripts.New("ExceptionScreen");
            Keep(exceptionScreen);
            Scripts.Set(exceptionScreen, "screenObject", Scripts.Object("screenObject", exceptionScreen.transform, false));

            // The services that ApplicationServiceInjector hands out, on its children.
            var gameManager = Scripts.New("GameManager", injectorGo.transform);
            Scripts.Set(gameManager, "exceptionScreen", exceptionScreen);
            var wwwClient = Scripts.New("WWWClient", injectorGo.transform);
            var gamingService = Scripts.New("SocialGaming.GamingService", injectorGo.transform);
            var rest = Scripts.Add(gamingService.gameObject, "SocialGaming.PuppyRest");
            Scripts.Set(rest, "client", wwwClient);
            Scripts.Set(gamingService, "rest", rest);
            var shareManager = Scripts.New("ShareManager", injectorGo.transform);
            // The off-screen share views it copies for a capture (prefabs in the data folder).
            foreach (var view in new[] { "mascotShare", "resultShare", "friendBeatenShare" })
            {
                Scripts.Set(shareManager, view, Resources.Load<GameObject>("Share/" + char.ToUpperInvariant(view[0]) + view.Substring(1)));
            }
            var profileSpriteManager = Scripts.New("ProfileSpriteManager", injectorGo.transform);
            Scripts.Set(injector, "gameManager", gameManager);
            Scripts.Set(injector, "shareManager", shareManager);
            Scripts.Set(injector, "wwwClient", wwwClient);
            Scripts.Set(injector, "socialGamingService", gamingService);
            Scripts.Set(injector, "profileSpriteManager", profileSpriteManager);

            // The action scripts (ActionConverter, set up in GameManager.Awake, reads them).
            var actionManager = Keep(Scripts.New("ActionManager"));
            Scripts.Set(actionManager, "jsonList", Resources.LoadAll<TextAsset>(ActionScriptFolder));

            Keep(Scripts.New("EvledorInputManager"));
            Keep(Scripts.New("InputSystem"));
            Keep(Scripts.New("Watermark"));
            BuildSceneLoader();
        }

        static void BuildSceneLoader()
        {
            var loader = Keep(Scripts.New("SceneLoader"));
            // The loading screen: its pivot fades in and out (CanvasGroup), with a tip.
            var pivot = Scripts.Object("pivot", loader.transform);
            pivot.AddComponent<CanvasGroup>();
            Scripts.Set(loader, "pivot", pivot);
            var display = Scripts.Add(Scripts.Object("SceneLoaderDisplay", pivot.transform), "SceneLoaderDisplay");
            Runner(display, "showAEX", "SceneLoader_ShowAEX", "$pivot", pivot.transform);
            Runner(display, "hideAEX", "SceneLoader_HideAEX", "$pivot", pivot.transform);
            Scripts.Set(loader, "display", display);
            var tips = Scripts.Add(Scripts.Object("TipProvider", loader.transform), "TipProvider");
            Scripts.Set(tips, "tipIcons", new[] { BlankSprite("tip") });
            Scripts.Set(loader, "tipProvider", tips);
        }

        // ---- scenes ----

        /// <summary>
        /// The UI that each scene holds, on the scene's canvas: the debug console (with the
        /// scene's debug functions), the common buttons with the scene's object pool
        /// (ObjectPool.Default), the top canvas (black and white boards, heart, jewel and cube
        /// bars) and the toasts. Returns the canvas, for the scene's own UI.
        /// </summary>
        static Transform BuildSceneUi(string debugFuncClass, Component pool)
        {
            var canvas = Scripts.UiObject("Canvas");
            canvas.AddComponent<Canvas>();
            var ui = canvas.transform;
            Scripts.Set(Scripts.New("DebugWindow", ui, true), "debugFuncClass", debugFuncClass);
            Scripts.Set(Scripts.New("CommonLayout", ui, true), "objectPool", pool ?? Scripts.New("ObjectPool"));
            var top = Scripts.New("TopCanvas", ui, true);
            Scripts.Set(top, "blackBoard", Board(top, "blackBoard", "BlackBoard"));
            Scripts.Set(top, "whiteBoard", Board(top, "whiteBoard", "WhiteBoard"));
            Scripts.New("HeartBarController", top.transform, true);
            Scripts.New("JewelBarController", top.transform, true);
            Scripts.New("CubeBarController", top.transform, true);
            var toast = Scripts.New("Toast", ui, true);
            // ToastBody fades with the CanvasGroup of its own object.
            var body = Scripts.UiObject("toastObj", toast.transform);
            body.AddComponent<CanvasGroup>();
            Scripts.Set(toast, "toastObj", Scripts.Add(body, "ToastBody"));
            Scripts.Set(toast, "onToastShow", (Action)(() => pendingToast_ = toast));
            return ui;
        }

        // A full-screen board (an Image) of the top canvas, with its script.
        static GameObject Board(Component top, string name, string className)
        {
            var go = Scripts.UiObject(name, top.transform);
            go.AddComponent<Image>();
            Scripts.Add(go, className);
            return go;
        }

        static void BuildLoginScene()
        {
            var scene = Scripts.New("LoginScene");
            var status = Scripts.Object("loadStatusText", scene.transform);
            var text = status.AddComponent<Text>();
            Scripts.Set(scene, "loadStatusText", text);
            // "Tap to play" blinks the status text.
            Runner(scene, "tapToPlayAEX", "Splash_TapToPlayAEX", "$play_text", status);
            Scripts.Set(scene, "shaderVariants", new ShaderVariantCollection());
            BuildSceneUi("WorldMapDebugFunctions", null);
        }

        static void BuildWorldMapScene()
        {
            // The scene's injector wakes first; it hands out World3DScene and the curved camera.
            var injector = Scripts.New("WorldMapSceneServiceInjector");
            // The world map's pool hands out the level, gate and friend markers; it is awake
            // before the map asks for them.
            var pool = Scripts.New("ObjectPool");
            Scripts.Set(pool, "objectPrefabs", new[]
            {
                LevelTemplate(pool),
                GateTemplate(pool),
                Template(pool, "FriendPin", "FriendPin"),
                // The map's particle effects (gate opening, cube levels, celebrations).
                Resources.Load<GameObject>("Pool/GateDust"),
                Resources.Load<GameObject>("Pool/SideIconEffect"),
                Resources.Load<GameObject>("Pool/ColorPaperEffect2"),
            });

            var ui = BuildSceneUi("WorldMapDebugFunctions", pool);
            Scripts.New("HiddenLevelController");
            Scripts.New("CubeLevelController");
            Scripts.New("GraySpreadController");

            // The camera stands under a rig, which the boss's appear and die scripts shake.
            var cameraGo = Scripts.Object("MainCamera", Scripts.Object("CameraRig").transform);
            cameraGo.tag = "MainCamera";
            cameraGo.AddComponent<Camera>();
            var curved = Scripts.Add(cameraGo, "CurvedCamera");
            var cameraScroller = Scripts.Add(cameraGo, "CameraScroller");
            // Dragging the map's panel scrolls the camera.
            Scripts.Set(Scripts.New("CameraScrollPanel", ui, true), "scroller", cameraScroller);

            var scene = Scripts.New("World3DScene");
            var worldMap = Scripts.Add(Scripts.Object("WorldMap", scene.transform), "WorldMap");
            // Worlds are the WorldMap's WorldObject2 children, one per world of the world data.
            for (int world = 1; world <= WorldCount(); world++)
            {
                BuildWorldObject(worldMap.transform, world);
            }
            var scroller = Scripts.Add(Scripts.Object("WorldScroller", scene.transform), "WorldScroller");
            Scripts.Set(scroller, "camScroller", cameraScroller);
            Scripts.Set(scene, "worldMap", worldMap);
            // The player's pin, with its moves to the next level and to the next gate.
            var pin = Scripts.Add(Scripts.Object("PlayerPin", scene.transform), "PlayerPin");
            Runner(pin, "goNextLevelAEX", "GoNextLevelAEX", "$player_pin", pin.gameObject);
            Runner(pin, "goNextGateAEX", "GoNextGateAEX", "$player_pin", pin.gameObject);
            Scripts.Set(scene, "playerPin", pin);
            Scripts.Set(scene, "mainCamera", cameraGo.GetComponent<Camera>());
            Scripts.Set(scene, "scroller", scroller);
            Scripts.Set(scene, "shaderVariants", new ShaderVariantCollection());
            // The world's title, which the intro and the world transition show.
            var title = Scripts.Object("WorldTitle", scene.transform);
            Scripts.Set(Scripts.Add(title, "WorldTitleController"), "scroller", scroller);
            Runner(scene, "worldIntroAEX", "WorldIntroAEX", "$world_title", title);
            Runner(scene, "hardModeUnlockedAEX", "HardModeUnlockedAEX");
            Runner(scene, "cubeLevelUnlockedAEX", "CubeLevelUnlockedAEX");
            Runner(scene, "worldTransitionAEX", "WorldTransitionAEX", "$world_title", title);
            Scripts.Set(injector, "world3DScene", scene);
            Scripts.Set(injector, "curvedCamera", curved);
        }

        /// <summary>
        /// A world of the map: its markers "#level" (one per level) and "#gate" (one per gate of
        /// its levels), which WorldObject2 swaps for pooled markers; with gates for the free
        /// version (levelsWithGateTr), without for the premium one (levelsTr); and a BossObject
        /// beside each boss-mode level (WorldMap collects them).
        /// </summary>
        static void BuildWorldObject(Transform worldMap, int world)
        {
            var go = Scripts.Object("World" + world, worldMap);
            var worldObj = Scripts.Add(go, "WorldObject2");
            var size = (float)Scripts.Get(worldObj, "size");
            go.transform.localPosition = new Vector3(0f, 0f, (world - 1) * size);

            var data = Scripts.Call(Scripts.Resolve("WorldDataManager"), "GetWorldData", world);
            var levels = (int)Scripts.Call(Scripts.Member(data, "levels"), "get_Count");
            var first = (int)Scripts.Member(data, "FirstLevel");
            var gates = new List<int>();
            foreach (var gate in (IEnumerable)Scripts.Call(Scripts.Resolve("WorldDataManager"), "GetAllGateDatas"))
            {
                var level = (int)Scripts.Member(gate, "level");
                if (level >= first && level < first + levels)
                {
                    gates.Add(level);
                }
            }
            var plain = Scripts.Object("levelsTr", go.transform);
            var gated = Scripts.Object("levelsWithGateTr", go.transform);
            for (int i = 0; i < levels; i++)
            {
                var z = (i + 1) * size / (levels + 1);
                if (gates.Contains(first + i))
                {
                    Scripts.Object("#gate", gated.transform).transform.localPosition = new Vector3(0f, 0f, z - size / (2 * (levels + 1)));
                }
                Scripts.Object("#level", plain.transform).transform.localPosition = new Vector3(0f, 0f, z);
                Scripts.Object("#level", gated.transform).transform.localPosition = new Vector3(0f, 0f, z);
                if (Scripts.Member(((IList)Scripts.Member(data, "levels"))[i], "mode").ToString() == "BOSS_MODE")
                {
                    BuildBossObject(go.transform, first + i, z);
                }
            }
            Scripts.Set(worldObj, "levelsTr", plain.transform);
            Scripts.Set(worldObj, "levelsWithGateTr", gated.transform);
        }

        /// <summary>The boss of a boss-mode level, beside its marker: its model (with the animator
        /// that its appear and die scripts play) shows once the level is open.</summary>
        static void BuildBossObject(Transform world, int level, float z)
        {
            var go = Scripts.Object("Boss" + level, world);
            go.transform.localPosition = new Vector3(3f, 0f, z);
            var boss = Scripts.Add(go, "BossObject");
            Scripts.Set(boss, "level", level);
            var model = Scripts.Object("modelObj", go.transform);
            model.AddComponent<Animator>();
            Scripts.Set(boss, "modelObj", model);
            Runner(boss, "appearAEX", "WorldBossAppearAEX", "$boss_obj", go, "$animator", model);
            Runner(boss, "dieAEX", "WorldBossDieAEX", "$boss_obj", go, "$animator", model);
        }

        /// <summary>An inactive object under the pool, with the script, that the pool copies
        /// (a prefab of the scene's pool).</summary>
        static GameObject Template(Component pool, string name, string className)
        {
            var go = Scripts.Object(name, pool.transform, false);
            Scripts.Add(go, className);
            return go;
        }

        /// <summary>The level marker's template: its display pulses (the action script
        /// "action_icon_wave") when the level opens.</summary>
        static GameObject LevelTemplate(Component pool)
        {
            var go = Template(pool, "LevelObject", "LevelObject2");
            var display = Scripts.Add(Scripts.Object("display", go.transform), "LevelDisplay2");
            var action = Scripts.Add(Scripts.Object("activateAction", display.transform), "ActionObject");
            Scripts.Set(action, "actionJson", Resources.Load<TextAsset>(ActionScriptFolder + "/action_icon_wave"));
            var floats = new List<object>();
            foreach (var pair in new[] { new KeyValuePair<string, float>("$big_val", 1.5f), new KeyValuePair<string, float>("$normal_val", 1f) })
            {
                var prop = Scripts.Make("FloatProp");
                Scripts.Set(prop, "key", pair.Key);
                Scripts.Set(prop, "value", pair.Value);
                floats.Add(prop);
            }
            Scripts.Set(action, "floats", floats.ToArray());
            Scripts.Set(display, "activateAction", action);
            Scripts.Set(go.GetComponent(Scripts.Find("LevelObject2")), "display", display);
            return go;
        }

        /// <summary>The gate marker's template, with its opening (GateUnlockAEX): the gate shakes,
        /// its closed part slides away and the keys move from the closed to the open position
        /// (GateObject2 fills those two in).</summary>
        static GameObject GateTemplate(Component pool)
        {
            var go = Template(pool, "GateObject", "GateObject2");
            var gate = go.GetComponent(Scripts.Find("GateObject2"));
            var keys = Scripts.Object("keys", go.transform);
            Scripts.Set(gate, "keysTransformCorrector", Scripts.Add(keys, "StaticTransformCorrector"));
            var runner = Runner(gate, "unlockAEX", "GateUnlockAEX", "$gate_tr", go.transform, "$keys_go", keys,
                "$closed_tr", Scripts.Object("closed", go.transform).transform, "$open_tr", Scripts.Object("open", go.transform).transform);
            foreach (var key in new[] { "$keys_closed_pos", "$keys_open_pos" })
            {
                var data = Scripts.Make("ActionEngine.AEScriptData");
                Scripts.Set(data, "key", key);
                Scripts.Set(data, "type", "Vector3");
                Scripts.AddToList(runner, "data", data);
            }
            return go;
        }

        static void BuildGameScene()
        {
            // The scene's injector wakes first; it finds the map system, character, drag control,
            // skills and hint status below (FindObjectOfType) and hands them out, with GameScene.
            var injector = Scripts.New("GameSceneServiceInjector");
            // The game scene's pool (effects, the boss) ships as a prefab in the data folder.
            var pool = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Pool/GameScenePool")).GetComponent(Scripts.Find("ObjectPool"));

            var ui = BuildSceneUi("GameDebugFunctions", pool);
            // The game's own UI and effects, which its scripts find by their static instance.
            foreach (var name in new[] { "CharacterControlDisplay", "ClickFlag", "InGameDescText", "TutorialBlackBoard", "FeedbackNoticeController", "MenuDisplay" })
            {
                Scripts.New(name, ui, true);
            }
            // The cheat button (on its button) opens and closes the debug console.
            Scripts.Add(Scripts.New("InGameCheatButton", ui, true).gameObject, "EvledorButton");
            // Fields of the abstract Graphic type: a text and two images.
            Scripts.SetPart(Scripts.New("Letterbox", ui, true), "skipText", typeof(Text));
            Scripts.SetPart(Scripts.New("BossWarning", ui, true), "skipText", typeof(Text));
            var resultBackground = Scripts.New("ResultBackgroundDisplay", ui, true);
            Scripts.SetPart(resultBackground, "rayColor", typeof(Image));
            Scripts.SetPart(resultBackground, "glowColor", typeof(Image));
            var controlDisplay = ui.Find("CharacterControlDisplay");
            // It slides in and out.
            Scripts.Add(controlDisplay.gameObject, "EvledorAnchoredPositionFlip");
            Scripts.New("TouchGrid");
            Scripts.New("ContrastController");
            Scripts.New("SkySystem");

            var rotation = Scripts.New("RotationController");
            var gameCameraGo = Scripts.Object("GameCamera");
            gameCameraGo.tag = "MainCamera";
            var gameCamera = gameCameraGo.AddComponent<Camera>();
            Scripts.Add(gameCameraGo, "ViewCamera");
            var focus = Scripts.Add(gameCameraGo, "ViewCameraFocus");
            var uiCameraGo = Scripts.Object("StaticUiCamera");
            var uiCamera = uiCameraGo.AddComponent<Camera>();

            BuildEditedMap(Scripts.New("RuntimeMapSystem").transform);
            var character = Scripts.New("Character");
            // Its parts (movement, animation states, ...) are awake when GameScene's Awake
            // initializes the character. The movement and travel controllers sit on the
            // character's own object: it reads its cell from its own transform, which the
            // movement's controller moves.
            var actor = character.gameObject;
            Scripts.Set(character, "actorMovement", Scripts.Add(actor, "ActorMovement"));
            // The character stands on the map blocks' colliders, which the block prefab puts on
            // layer 8; its box is smaller than a cell, so its rays start above the block below.
            var controller = actor.GetComponent<PlatformerCharacterController>();
            Scripts.Set(controller, "layerMask", (LayerMask)(1 << 8));
            Scripts.Set(controller, "size", new Vector3(0.8f, 0.8f, 0.8f));
            Scripts.Set(character, "travelController", Scripts.Add(actor, "ActorTravelController"));
            Scripts.AddParts(character);
            // The animation states start idle.
            Scripts.Set(Scripts.Get(character, "animStateMachine"), "defaultState", "CharacterIdleAnimState");
            Scripts.Set(focus, "mainTarget", character.transform);
            // One touch area: dragging rotates the view, a tap moves the character.
            var touchGo = Scripts.Object("TouchControl");
            Scripts.Set(Scripts.Add(touchGo, "DragToRotationController"), "rotationController", rotation);
            Scripts.Add(touchGo, "ClickAndGoController");
            Scripts.Set(Scripts.Add(touchGo, "DragTrailController"), "targetCamera", gameCamera);
            // The skills (one child per skill control), their item buttons and the hint button.
            var skills = Scripts.New("SkillControls");
            OnePerClass(skills.transform, "SkillControlBase");
            OnePerClass(Scripts.UiObject("SkillItems").transform, "SkillItemBase", true);
            Scripts.New("HintButton", null, true);
            Scripts.New("HintStatus");
            // The status displays (UI) are the StatusGroup's children, which it collects with
            // GetComponentsInChildren: one child per status class.
            var statusGroup = Scripts.Add(Scripts.UiObject("StatusGroup"), "StatusGroup");
            foreach (var status in OnePerClass(statusGroup.transform, "IStatusBase", true))
            {
                // The rotation/step counter blinks its image (EvledorColorEffect needs a
                // Graphic on its object).
                if (status.GetType().Name == "LimitStatus")
                {
                    var display = Scripts.Add(Scripts.UiObject("display", status.transform), "LimitStatusDisplay");
                    Scripts.Set(status, "display", display);
                    var blink = Scripts.UiObject("colorEffect", display.transform);
                    blink.AddComponent<Image>();
                    Scripts.Set(display, "colorEffect", Scripts.Add(blink, "EvledorColorEffect"));
                }
                // The score bar's three stars, each with its on/off animation.
                if (status.GetType().Name == "ScoreStatus")
                {
                    foreach (Component star in Scripts.AddArray(status, "stars", 3, true))
                    {
                        var active = Scripts.UiObject("activeObj", star.transform);
                        Scripts.Set(star, "activeObj", active.transform);
                        Runner(star, "activateAEX", "ScoreStatus_StarActivateAEX", "$star_tr", active.transform);
                        Runner(star, "deactivateAEX", "ScoreStatus_StarDeactivateAEX", "$star_tr", active.transform);
                    }
                }
            }

            // GameScene wakes after the objects that its Awake uses (the map system, the view
            // camera, the status group, ...).
            var scene = Scripts.New("GameScene");
            Scripts.Set(injector, "gameScene", scene);
            Scripts.Set(scene, "rotationController", rotation);
            Scripts.Set(scene, "gameCamera", gameCamera);
            Scripts.Set(scene, "staticUiCamera", uiCamera);
            Scripts.Set(scene, "shaderVariants", new ShaderVariantCollection());
            // The worlds' themes, in world order (data folder "Themes": World1, World2, ...).
            var themes = Resources.LoadAll("Themes", Scripts.Find("ThemePackage"));
            Array.Sort(themes, (a, b) => string.CompareOrdinal(a.name, b.name));
            Scripts.Set(scene, "themes", themes);
            // GameScene picks its rule among its children (GetComponentsInChildren): one
            // child per rule class.
            var weights = Resources.Load<TextAsset>("PlayMode/weight");
            foreach (var rule in OnePerClass(scene.transform, "PlayModeRuleBase"))
            {
                Scripts.Set(rule, "weightFile", weights);
            }
        }

        // ---- the editor's part: map editing, the action-script sandbox ----

        /// <summary>The sandbox scene's name (host option --scene).</summary>
        public const string SandboxScene = "ActionSandbox";

        static string editedMap_;

        /// <summary>
        /// Plays a map of Resources/Map as the map editor plays it, as world level `level`:
        /// GameScene with isPlayingFromEditor, the map under its map system (BuildEditedMap).
        /// False when there is no such map.
        /// </summary>
        public static bool PlayEditedMap(string name, int level)
        {
            if (Resources.Load<MapFile>("Map/" + name) == null)
            {
                return false;
            }
            editedMap_ = name;
            var levelId = LevelId.WorldLevel(level);
            var data = Backpack.Locator.Resolve<WorldDataManager>().GetLevelData(levelId);
            SceneLoader.Load("GameScene", new GameSceneParam { isPlayingFromEditor = true,
                levelParameters = new LevelParameters { levelId = levelId, world = data.world, mode = data.mode } });
            return true;
        }

        /// <summary>
        /// The map that the editor put in the game scene: a Map with its MapEdit, opened from
        /// its files (Load) and saved (Save) as their JSON in persistentDataPath's Map folder.
        /// </summary>
        static void BuildEditedMap(Transform mapSystem)
        {
            var param = SceneLoader.CurrentPayload as GameSceneParam;
            if (param == null || !param.isPlayingFromEditor)
            {
                return;
            }
            var edit = Scripts.Object(editedMap_, mapSystem).AddComponent<Map>().gameObject.AddComponent<MapEdit>();
            edit.baseFile = Resources.Load<MapFile>("Map/" + editedMap_);
            edit.decoFile = Resources.Load<MapFile>("Map/" + editedMap_ + ".deco");
            edit.Load();
            edit.Save();
            var dir = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Map")).FullName;
            foreach (var file in new[] { edit.baseFile, edit.decoFile })
            {
                if (file != null)
                {
                    File.WriteAllText(Path.Combine(dir, file.name + ".asset"), MiniJSON.Json.Serialize(new Dictionary<string, object> { { "data_json2", file.data_json2 } }));
                }
            }
            Console.WriteLine("[host] map " + editedMap_ + " saved to " + dir);
        }

        /// <summary>
        /// The action-script sandbox: the six samples (t_*), each with the objects that it plays
        /// its script on (blank placeholders), the scene UI's black and white boards, and
        /// t_ActionEnv, whose F5 plays the sample named "unlock" again.
        /// </summary>
        static void BuildActionSandbox()
        {
            BuildSceneUi("WorldMapDebugFunctions", null);
            Scripts.New("t_ActionEnv");
            var cookie = Scripts.New("t_CookieAction");
            Scripts.AddArray(cookie, "cookies", 1);
            Scripts.AddArray(cookie, "cookieParticles", 1);
            Scripts.AddArray(Scripts.New("t_StarAction"), "stars", 3);
            Scripts.Object("star_bg");
            Scripts.New("t_GateAction");
            Scripts.AddArray(Scripts.New("t_HeartAction"), "testObjects", 2);
            Scripts.Add(Scripts.Object("unlock"), "t_UnlockAction");
        }

        // ---- helpers ----

        static T Keep<T>(T obj) where T : UnityEngine.Object
        {
            var go = obj as GameObject;
            var c = obj as Component;
            if (c != null)
            {
                go = c.gameObject;
            }
            if (go != null)
            {
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            return obj;
        }

        /// <summary>Sets owner's field to an AEScriptRunner on a child named after it that plays the
        /// named action script, with values given as key, value pairs (Transform or GameObject).</summary>
        static Component Runner(Component owner, string field, string script, params object[] keyValues)
        {
            var runner = Scripts.Add(Scripts.Object(field, owner.transform), "ActionEngine.AEScriptRunner");
            Scripts.Set(owner, field, runner);
            Scripts.Set(runner, "script", script);
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
            {
                var data = Scripts.Make("ActionEngine.AEScriptData");
                Scripts.Set(data, "key", keyValues[i]);
                Scripts.Set(data, "type", keyValues[i + 1] is Transform ? "Transform" : "GameObject");
                Scripts.Set(data, "objectValue", keyValues[i + 1]);
                Scripts.AddToList(runner, "data", data);
            }
            return runner;
        }

        /// <summary>A child of parent for each script class (not abstract) that is or derives
        /// from the named class or interface, with that script.</summary>
        static List<Component> OnePerClass(Transform parent, string baseClass, bool ui = false)
        {
            var list = new List<Component>();
            var baseType = Scripts.Find(baseClass);
            foreach (var type in baseType.Assembly.GetTypes())
            {
                if (baseType.IsAssignableFrom(type) && typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract && !type.IsGenericTypeDefinition)
                {
                    var go = ui ? Scripts.UiObject(type.Name, parent) : Scripts.Object(type.Name, parent);
                    list.Add(go.AddComponent(type));
                }
            }
            return list;
        }

        static Sprite BlankSprite(string name)
        {
            var sprite = Sprite.Create(null, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        // The number of worlds in the world data (WorldDataManager, set up by GameManager).
        static int WorldCount()
        {
            return (int)Scripts.Call(Scripts.Resolve("WorldDataManager"), "GetLastPlayableWorld");
        }

        // Prints a toast once its body shows it (Toast.onToastShow fires just before).
        static void PrintToast()
        {
            if (pendingToast_ == null)
            {
                return;
            }
            var body = Scripts.Get(pendingToast_, "toastObj");
            pendingToast_ = null;
            var title = Scripts.Get(body, "titleText") as Text;
            var desc = Scripts.Get(body, "descText") as Text;
            var line = (title == null ? "" : title.text) + ": " + (desc == null ? "" : desc.text);
            Toasts.Add(line);
            Console.WriteLine("[toast] " + line);
        }

        // Prints the popup on top of each popup system once it has opened, with its texts.
        static void PrintPopups()
        {
            var systemType = Scripts.Find("PopupSystem");
            shownPopups_.RemoveWhere(p => p == null || !(bool)p.GetType().GetProperty("IsOpen", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p));
            var systems = (IList)systemType.GetProperty("Instances").GetValue(null);
            foreach (var system in systems)
            {
                var top = systemType.GetProperty("TopPopup").GetValue(system) as Component;
                if (top == null || shownPopups_.Contains(top))
                {
                    continue;
                }
                shownPopups_.Add(top);
                var texts = new List<string>();
                foreach (var text in top.GetComponentsInChildren<Text>())
                {
                    if (!string.IsNullOrEmpty(text.text))
                    {
                        texts.Add(text.text);
                    }
                }
                var line = top.GetType().Name + ": " + string.Join(" | ", texts);
                Popups.Add(line);
                Console.WriteLine("[popup] " + line);
            }
        }
    }
}
