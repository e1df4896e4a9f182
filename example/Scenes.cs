// The game's two scenes, built and wired as Unity's scene files and inspector would.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds both scenes in code for the scene manager, creating GameObjects through Object and Make
/// and filling the fields that MainMenu, GameManager and the other behaviours read. BuildMainMenu
/// makes a menu panel and a hidden how-to-play panel whose first page alone starts shown, with
/// buttons tied to MainMenu methods through Btn. BuildMainScene loads difficulty and name data from
/// JSON and registers the sailor, dialog button and cloud templates with Engine.Prefab. It also
/// lays out the ship's areas and plank along x, each with a collider on layer 8.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// One entry per how-to-play page; BuildMainMenu turns entry i into a text object named "Page
    /// i+1".
    /// </summary>
    static readonly string[] Pages =
    {
        "Sail your ship to the goal before the crew mutinies. Drag a sailor onto an area of the ship to set them to work there; a full area sends them back.",
        "Sails speed the ship most, navigation a little. The lookout spots ships to rob for gold and morale. A manned galley uses more food but halves morale loss. The cabin lets sailors rest.",
        "On the sails and in the cabin, charismatic sailors lift their mates' morale. The rum lifts morale fast, but a sailor taken from it works worse for a while.",
        "Walk a sailor over the plank and the rest work harder for a while. Ports sell food and rum and hire sailors. Without food morale falls; low morale breeds mutiny. Escape pauses."
    };

    public static void BuildMainMenu()
    {
        var menu = Make<MainMenu>("Main Menu");
        menu.mm = Object("Menu");
        Btn("How to play", menu.mm.transform, menu.HTP);
        Btn("Normal", menu.mm.transform, menu.Normal);
        Btn("Hard", menu.mm.transform, menu.Hard);
        Btn("Quit", menu.mm.transform, menu.QuitGame);
        menu.htp = Object("How to play");
        menu.pages = Pages.Select((page, i) => Text("Page " + (i + 1), menu.htp.transform, page).gameObject).ToArray();
        // Every page after the first is hidden, so the panel opens on Page 1.
        Array.ForEach(menu.pages.Skip(1).ToArray(), page => page.SetActive(false));
        Btn("Prev", menu.htp.transform, menu.Prev);
        Btn("Next", menu.htp.transform, menu.Next);
        Btn("Back", menu.htp.transform, menu.BackToMM);
        menu.htp.SetActive(false);
    }

    public static void BuildMainScene()
    {
        var camera = Make<Camera>("Main Camera");
        // Camera.main finds the camera by this tag. At z -10 the stub camera's rays start 10 units
        // before the objects at z 0, so a collider 1 deep is entered at distance 9.5.
        camera.gameObject.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0, -10);
        var gm = Make<GameManager>("Game Manager");
        gm.gameObject.tag = "Manager";
        var names = Load<NameParams>("names");
        gm.normal = Load<Params>("normal");
        gm.hard = Load<Params>("hard");
        gm.normal.sailorInitParams.name = gm.hard.sailorInitParams.name = names;
        gm.goldText = Text("Gold");
        gm.foodText = Text("Food");
        gm.rumText = Text("Rum");
        gm.speedText = Text("Speed");
        gm.progressText = Text("Progress");
        gm.progressText.gameObject.SetActive(false);
        gm.debugText = Text("Debug");
        gm.mutinySlider = Make<Slider>("Mutiny");
        gm.distanceSlider = Make<Slider>("Distance");
        gm.interaction = Dialog("Interaction");
        gm.win = Dialog("Win");
        gm.sailorPrefab = Make<SailorBehaviour>("Sailor");
        gm.sailorPrefab.moraleBar = Make<Slider>("Sailor morale", gm.sailorPrefab.transform);
        gm.sailorPrefab.icon = Make<Image>("Sailor face", gm.sailorPrefab.transform);
        Engine.Prefab(gm.sailorPrefab.gameObject);
        // Seven crew panels named 1 to 7, each with a name text, a morale slider, and charisma,
        // work and face images.
        gm.sailorUIs = Enumerable.Range(1, 7).Select(i =>
        {
            var ui = Make<SailorUIBehaviour>("Crew panel " + i);
            ui.nameTag = Text("Crew " + i, ui.transform);
            ui.morale = Make<Slider>("Crew " + i + " morale", ui.transform);
            ui.cha = Make<Image>("Crew " + i + " charisma", ui.transform);
            ui.prod = Make<Image>("Crew " + i + " work", ui.transform);
            ui.icon = Make<Image>("Crew " + i + " face", ui.transform);
            return ui;
        }).ToArray();
        gm.faces = Enumerable.Range(0, 4).Select(i => new Sprite()).ToArray();

        var ship = Make<ShipWiggleBehaviour>("Ship");
        ship.minX = ship.minY = ship.minZ = -3;
        ship.maxX = ship.maxY = ship.maxZ = 3;
        ship.speed = 1;
        ship.goalThresh = 0.5f;
        // Slot counts are indexed by the Area value as an int, so areas 0 and 4 get two slots and
        // the others one; Area's values must run from 0 to 5.
        int[] slots = { 2, 1, 1, 1, 2, 1 };
        foreach (Area a in Enum.GetValues(typeof(Area)))
        {
            // Areas sit 3 units apart along x inside the ship, so area 2 is at local x 6, and the
            // plank at 18 follows area 5 at 15.
            var area = Make<AreaBehaviour>(a.ToString(), ship.transform, 3 * (int)a, 0);
            area.area = a;
            Collider(area);
            // Slot i sits at local x i - 0.5: a two-slot area has slots at -0.5 and 0.5, and a
            // one-slot area has a single slot at -0.5.
            area.slots = Enumerable.Range(0, slots[(int)a]).Select(i => Object("Slot", area.transform, i - 0.5f, 0).transform).ToArray();
            area.slotIndicator = area.slots.Select(slot => Object("Taken", slot)).ToArray();
            Array.ForEach(area.slotIndicator, indicator => indicator.SetActive(false));
            // Only the Rum area gets an Animator, on a child named Chest.
            if (a == Area.Rum)
                area.anim = Make<Animator>("Chest", area.transform);
        }
        Collider(Make<PlankBehaviour>("Plank", ship.transform, 18, 0));

        var clouds = Make<CloudBehaviour>("Clouds", null, 20, 5);
        clouds.maxY = 3;
        clouds.cutoff = -40;
        clouds.minTime = 20;
        clouds.maxTime = 40;
        clouds.speed = 1;
        clouds.prefabs = new[] { Object("Cloud").transform };
        Engine.Prefab(clouds.prefabs[0].gameObject);
        var wave = Make<WaveWiggleBehaviour>("Wave", null, 0, -2);
        wave.speed = 1;
        wave.radius = 0.2f;
        wave.center = new Vector3(0, -2, 0);
        Make<BgBehaviour>("Background").gameObject.AddComponent<MeshFilter>().mesh = new Mesh { uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) } };
    }

    /// <summary>
    /// Puts the object on layer 8 with a 2 by 2 by 1 box centred on it; under the stub raycast, a
    /// point within 1 unit of its x and y hits it.
    /// </summary>
    static void Collider(Component drop)
    {
        drop.gameObject.layer = 8;
        drop.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
    }

    /// <summary>
    /// IncludeFields lets the data types' public fields be filled, and the converter reads enum
    /// values written as names.
    /// </summary>
    static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

    static T Load<T>(string name)
    {
        // Reads Data/<name>.json beside the executable; a missing file makes File.ReadAllText
        // throw.
        return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name + ".json")), Json);
    }

    static InteractionBehaviour Dialog(string name)
    {
        var dialog = Make<InteractionBehaviour>(name + " dialog");
        dialog.text = Text(name, dialog.transform);
        dialog.buttonContainer = Object("Buttons", dialog.transform).transform;
        // The dialog button template has no parent and no listener, since Btn adds a listener only
        // when one is given.
        dialog.buttonPrefab = Btn("Button", null, null);
        Engine.Prefab(dialog.buttonPrefab.gameObject);
        dialog.gameObject.SetActive(false);
        return dialog;
    }

    static Button Btn(string label, Transform parent, UnityAction action)
    {
        var button = Make<Button>(label, parent);
        Text("Label", button.transform, label);
        if (action != null)
            button.onClick.AddListener(action);
        return button;
    }

    static TMP_Text Text(string name, Transform parent = null, string text = "")
    {
        var t = Make<TMP_Text>(name, parent);
        t.text = text;
        return t;
    }

    static T Make<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component, new()
    {
        return Object(name, parent, x, y).AddComponent<T>();
    }

    static GameObject Object(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        // Set after the parent, so x and y are relative to it; a null parent leaves the object at
        // the root.
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }
}
