// Stand-in for the scenes (Start_0, Lobby_1, Battle_3) and prefabs that the engine would load from asset files that
// this source does not hold: built in code, every art asset (mesh, sprite, clip, material, particles) a blank placeholder.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using AssetBundles;

public static class Content
{
    // The boards' grid origins: cell (x, y) of a board is centred at origin + (10x + 5, 0, 10y + 5).
    public static readonly Vector3 FormationOrigin = new Vector3(0, 0, 0);
    public static readonly Vector3 PlayerOrigin = new Vector3(0, 0, 0);
    public static readonly Vector3 EnemyOrigin = new Vector3(200, 0, 0);

    static readonly string[] Sounds =
    {
        "Battle/target_hit", "Battle/enemyship_confirm_sunk", "Battle/well_donw", "Battle/enemy_plane_shotdown",
        "Battle/enemy_radar_spike", "KPlaneOut", "KPlaneGunLoop", "KPlaneTorpedo", "KPlaneDropBoomb", "KCloseGunLoop",
        "KShipExplosion", "KOpenFire",
    };

    static AudioScriptableObject s_AudioAssets;
    static GameObject s_EffectAudio, s_BGM, s_Mask, s_GridUnit;

    public static void Install()
    {
        Engine.BuildingTemplates = true;
        foreach (string sound in Sounds)
            Resources.Register("Sound/" + sound, AudioClip.Create(sound, 1f));

        s_AudioAssets = ScriptableObject.CreateInstance<AudioScriptableObject>();
        s_AudioAssets.Dic_AudioButton = new AudioScriptableObject.AudioButtonDictionary();
        s_AudioAssets.Dic_BGM = new AudioScriptableObject.AudioBGMDictionary();
        foreach (AudioManagement.ButtonAudio key in Enum.GetValues(typeof(AudioManagement.ButtonAudio)))
            if (key != AudioManagement.ButtonAudio.None) s_AudioAssets.Dic_AudioButton[key] = AudioClip.Create(key.ToString(), 0.5f);
        foreach (AudioManagement.BGMAudio key in Enum.GetValues(typeof(AudioManagement.BGMAudio)))
            s_AudioAssets.Dic_BGM[key] = AudioClip.Create("BGM_" + key, 60f);

        s_EffectAudio = New("EffectAudio");
        s_EffectAudio.AddComponent<AudioSource>();
        s_BGM = New("Obj_BGM");
        s_BGM.AddComponent<BGMAttenuation>();
        s_Mask = New("Mask");
        s_Mask.AddComponent<SpriteRenderer>();
        s_GridUnit = New("GridUnit");
        s_GridUnit.AddComponent<GridTurnUnit>().SR = s_GridUnit.AddComponent<SpriteRenderer>();

        GameObject shell = New("GunShell");
        shell.AddComponent<Rigidbody>();
        shell.tag = "bullet";
        Resources.Register("Ammo/GunShell", shell);
        Resources.Register("map/onepiece", Model("onepiece"));

        // Ship models, bundle "ship", and item models, bundle "item", by id as in the data tables.
        for (int id = 1001; id <= 1010; id++)
            AssetBundleManager.Register("ship", id.ToString(), Ship(id));
        for (int id = 2001; id <= 2004; id++)
        {
            GameObject item = Model("Item_" + id);
            item.AddComponent<AirStrikeItem>();
            AssetBundleManager.Register("item", id.ToString(), item);
        }
        GameObject antiAir = Model("AntiAir");
        AssetBundleManager.Register("item", "2008", antiAir);
        Resources.Register("Ammo/2008", antiAir);

        GameObject root = New("UIRoot");
        root.AddComponent<Canvas>();
        root.AddComponent<LobbyControl>().Root_LobbyMenu = New("LobbyMenu", root);
        AssetBundleManager.Register("lobbyui", EnumClass.WindowPrefabName.UIRoot.ToString(), root);
        Windows();
        Engine.BuildingTemplates = false;
        Engine.SceneContent = BuildScene;
    }

    static void BuildScene(string name)
    {
        // A scene name other than these three builds nothing.
        switch (name)
        {
            case "Start_0": BuildStart(); break;
            case "Lobby_1": BuildLobby(); break;
            case "Battle_3": BuildBattle(); break;
        }
    }

    static void BuildStart()
    {
        GameObject app = New("ClientApp");
        app.AddComponent<ClientApp>();
        app.AddComponent<GameData>();
        AudioManagement audio = app.AddComponent<AudioManagement>();
        Engine.SetField(audio, "m_Mixer", new AudioMixer());
        Engine.SetField(audio, "AudioAssets", s_AudioAssets);
        audio.VolumCurve = AnimationCurve.Linear(0, 0, 1, 1);
        audio.Obj_EffectAudio = s_EffectAudio.GetComponent<AudioSource>();
        audio.Obj_BGM = s_BGM.GetComponent<BGMAttenuation>();
        app.AddComponent<BannerCompoent>();
        app.AddComponent<InterstitialAdCompoement>();
        app.AddComponent<rewardBasedVideoCompoent>();
    }

    static void BuildLobby()
    {
        GameObject cam = New("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<Animation>();

        GameObject side = New("FormationSide");
        side.AddComponent<WarFog>();
        Board<MapCreater>("FormationBoard", side, FormationOrigin);

        GameObject shop = New("AirDefenceShop", null, FormationOrigin + new Vector3(50, 0, -30));
        shop.AddComponent<CreatAirdefenceItem>();
        New("LastNum", shop).AddComponent<TextMesh>();
        New("price", shop).AddComponent<TextMesh>();

        GameObject whale = New("Whale", null, new Vector3(-200, -5, 300));
        WhaleSwiming swim = whale.AddComponent<WhaleSwiming>();
        swim.centerPos = New("WhaleCenter", null, new Vector3(50, -5, 250)).transform;
        swim.swimingRange = new[] { New("WhaleRange", null, new Vector3(-150, -5, 400)).transform };

        GameObject plane = New("Plane", null, new Vector3(-300, 80, 50));
        PlaneMove move = plane.AddComponent<PlaneMove>();
        move.mPlane = Model("PlaneModel");
        move.mPlane.transform.SetParent(plane.transform, false);
        move.mStartPos = New("PlaneStart", null, new Vector3(-300, 80, 50)).transform;
        move.mEndPos = New("PlaneEnd", null, new Vector3(400, 80, 50)).transform;
    }

    static void BuildBattle()
    {
        GameObject cam = New("BattleCamera", null, new Vector3(100, 150, -80));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<FastMobileBloom>().intensity = 0.5f;
        cam.AddComponent<NoiseAndScratches>();

        GameObject obj = New("Battle");
        obj.AddComponent<AudioSource>();
        Battle battle = obj.AddComponent<Battle>();
        battle.GameCamera = cam.AddComponent<BattleCamera>();
        GameObject playerSide = New("PlayerSide");
        playerSide.AddComponent<WarFog>();
        battle.m_GameMap = Board<GameMap>("PlayerBoard", playerSide, PlayerOrigin);
        GameObject enemySide = New("EnemySide");
        enemySide.AddComponent<WarFog>();
        battle.e_GameMap = Board<GameMap>("EnemyBoard", enemySide, EnemyOrigin);
        battle.e_GameMap.gameObject.AddComponent<MapDrage>();

        GameObject grid = New("GridTurn", null, EnemyOrigin + new Vector3(5, 0, 5));
        battle.m_GridTurn = grid.AddComponent<GridTurnAnime>();
        battle.m_GridTurn.OriginPlane = New("OriginPlane", null);
        battle.m_GridTurn.Obj_Grid = s_GridUnit.GetComponent<GridTurnUnit>();

        BattleAudioEffects effects = New("BattleAudio").AddComponent<BattleAudioEffects>();
        effects.BGTalk = effects.gameObject.AddComponent<AudioSource>();
        effects.BGAttack = effects.gameObject.AddComponent<AudioSource>();
        effects.BGDefence = effects.gameObject.AddComponent<AudioSource>();
    }

    /// <summary>A board with its grid corners: 10 x 10 cells of 10 units from the origin along world X and Z.</summary>
    static T Board<T>(string name, GameObject parent, Vector3 origin) where T : MapGrid
    {
        GameObject board = New(name, parent, origin);
        T map = board.AddComponent<T>();
        map.m_Desc.m_Origin = New("Origin", board, origin).transform;
        map.m_Desc.m_Axis_X = New("Axis_X", board, origin + new Vector3(100, 0, 0)).transform;
        map.m_Desc.m_Axis_Y = New("Axis_Y", board, origin + new Vector3(0, 0, 100)).transform;
        map.Obj_Mask = s_Mask;
        return map;
    }

    static void Windows()
    {
        AlertWin alert = Window<AlertWin>(EnumClass.WindowPrefabName.Window_Alert);
        alert.Label_Info = Label("AlertInfo", alert);
        alert.Root_BtnYN = New("Root_BtnYN", alert.gameObject);
        alert.Btn_Close = New("Btn_Close", alert.gameObject).AddComponent<Button>();

        MessageInfoWin info = Window<MessageInfoWin>(EnumClass.WindowPrefabName.Window_MessageInfo);
        info.Label_Info = Label("MessageInfo", info);

        MatchMakingWin match = Window<MatchMakingWin>(EnumClass.WindowPrefabName.Window_MatchMaking);
        match.Label_Info = Label("MatchInfo", match);

        FormationWin formation = Window<FormationWin>(EnumClass.WindowPrefabName.Window_Formation);
        formation.Btn_Start = New("Btn_Start", formation.gameObject).AddComponent<Button>();
        formation.Btn_MatchMaking = New("Btn_MatchMaking", formation.gameObject).AddComponent<Button>();
        formation.Label_Money = Label("Label_Money", formation);

        BattleWin battle = Window<BattleWin>(EnumClass.WindowPrefabName.Window_Battle);
        GameObject part = New("Obj_BattleItem");
        Part_BattleItem item = part.AddComponent<Part_BattleItem>();
        item.Label_Expend = New("Label_Expend", part).AddComponent<Text>();
        item.Obj_Mask = New("Mask", part);
        battle.Obj_BattleItem = item;
        battle.Root_Item = New("Root_Item", battle.gameObject).transform;
        battle.Root_UsePos = New("Root_UsePos", battle.gameObject).transform;
        battle.IM_State = New("IM_State", battle.gameObject).AddComponent<Image>();
        battle.IM_EnemyIcon = New("IM_EnemyIcon", battle.gameObject).AddComponent<Image>();
        battle.Slider_Power = New("Slider_Power", battle.gameObject).AddComponent<Slider>();
        battle.Slider_Power.maxValue = 100;
        battle.Slider_Power.onValueChanged.AddPersistentListener(battle, "Slider_ValueChange");
        battle.Slider_Force = new[] { New("Slider_Force0", battle.gameObject).AddComponent<Slider>(), New("Slider_Force1", battle.gameObject).AddComponent<Slider>() };
        battle.Label_Power = Label("Label_Power", battle);
        battle.Label_EnemyName = Label("Label_EnemyName", battle);
        battle.Label_State = Label("Label_State", battle);
        battle.Label_RoundTime = Label("Label_RoundTime", battle);
        battle.m_TurnGroup = New("TurnGroup", battle.gameObject).AddComponent<CanvasGroup>();
        battle.Label_Turn = New("Label_Turn", battle.m_TurnGroup.gameObject).AddComponent<Text>();

        BattleResultWin result = Window<BattleResultWin>(EnumClass.WindowPrefabName.Window_BattleResult);
        result.Label_Result = Label("Label_Result", result);
        result.Label_Rounds = Label("Label_Rounds", result);
        result.Label_Time = Label("Label_Time", result);
        result.Label_Surrender = Label("Label_Surrender", result);
        result.Label_Name = Pair("Label_Name", result);
        result.Label_Hit = Pair("Label_Hit", result);
        result.Label_Energy = Pair("Label_Energy", result);
        result.Label_Award = Pair("Label_Award", result);
        result.Effect_Win = New("Effect_Win", result.gameObject);
        result.IM_Win = New("IM_Win", result.gameObject).AddComponent<Image>();
        result.SP_Win = new[] { new Sprite(), new Sprite() };
    }

    /// <summary>A window prefab of bundle lobbyui, with one root that fades in and out.</summary>
    static T Window<T>(EnumClass.WindowPrefabName name) where T : WindowBase
    {
        GameObject obj = New(name.ToString());
        T win = obj.AddComponent<T>();
        win.WindowName = name;
        WindowRoot root = New("Root", obj).AddComponent<WindowRoot>();
        root.AlphaTarget = root.gameObject.AddComponent<CanvasGroup>();
        win.WinRoot = new[] { root };
        AssetBundleManager.Register("lobbyui", name.ToString(), obj);
        return win;
    }

    static GameObject Ship(int id)
    {
        GameObject ship = Model("Ship" + id);
        ship.AddComponent<AudioSource>();
        ship.AddComponent<Animation>();
        HullObject hull = ship.AddComponent<HullObject>();
        Engine.SetField(hull, "m_Desc.m_OpenFireEffect", Effect("OpenFire", ship, true));
        Engine.SetField(hull, "m_Desc.m_ExplosionEffect", Effect("Explosion", ship, true));
        Engine.SetField(hull, "m_Desc.m_DeathEffect", Effect("Wreck", ship, false));
        Engine.SetField(hull, "m_Desc.m_ShipSomke", Effect("Smoke", ship, false));
        return ship;
    }

    static GameObject Effect(string name, GameObject parent, bool particles)
    {
        GameObject effect = New(name, parent);
        if (particles) effect.AddComponent<ParticleSystem>();
        effect.SetActive(false);
        return effect;
    }

    static GameObject Model(string name)
    {
        GameObject model = New(name);
        model.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        return model;
    }

    static Text Label(string name, Component parent)
    {
        return New(name, parent.gameObject).AddComponent<Text>();
    }

    static Text[] Pair(string name, Component parent)
    {
        return new[] { Label(name + "0", parent), Label(name + "1", parent) };
    }

    static GameObject New(string name, GameObject parent = null, Vector3 position = default(Vector3))
    {
        GameObject obj = new GameObject(name);
        if (parent != null) obj.transform.SetParent(parent.transform, false);
        obj.transform.position = position;
        return obj;
    }
}
