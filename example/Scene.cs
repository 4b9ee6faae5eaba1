// Builds the game's scene in code, in place of the Unity scene, with blank placeholders for art
// and sound, and hands the player's taps, drags and presses to it as Unity's event system would.
// The start (Program.cs) and the tests load this same scene.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scene
{
    public static void Load()
    {
        // Host.Clear comes first so Load can run again in one process, as
        // AddButtonsGiveAPowerUpThatIsSaved does; PlayerPrefs is static in the stub, so saved
        // counts outlive the reload.
        Host.Clear();
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("SDKManager").AddComponent<SDKManager>();
        // Built inactive because AddComponent wakes a behaviour only while its object is active in
        // the hierarchy, so the clips are set before the AudioManager wakes on SetActive(true);
        // Game and GameUI are built in the same order.
        GameObject audio = Inactive("AudioManager");
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioManager>().clips = Blank<AudioClip>("button", "unlock", "sound2", "sound3", "collect");
        audio.SetActive(true);
        new GameObject("LevelManager").AddComponent<LevelManager>();

        // Card names: '_' lists the cards of the group needed first, "-ub"/"-uy" gives a key,
        // "-lb"/"-ly" is locked by one, '~' rewards on being revealed; child 0 is the card's code.
        GameObject game = Inactive("Game");
        Game g = game.AddComponent<Game>();
        g.sprites = Blank<Sprite>("face0", "face1", "face2", "face3", "face4");
        // Index 0 is the b key and 1 the y key, matching "-ub"/"-uy" and the b/y counts Program
        // prints.
        g.bykeyobj = new[] { Add(game.transform, "key_b"), Add(game.transform, "key_y") };
        g.effects = new[] { Add(game.transform, "effect_collect"), Add(game.transform, "effect_lose_1"), Add(game.transform, "effect_lose_20") };
        // Example: "g1/c1_a1:A1" is card c1_a1 in group g1 with code child A1. level1 has ten
        // cards in g1 and g2, and level2 has six in g3 and g4.
        g.levels = new[]
        {
            Level(game.transform, "level1", "g1/a1:A3", "g1/d1:D2", "g1/c1_a1:A1", "g1/k1-ub:D1", "g1/s1_c1-lb:D2", "g1/t1_a1~zd:A1",
                "g2/m1:M", "g2/x1:X", "g2/n1:N", "g2/r1:R"),
            Level(game.transform, "level2", "g3/p1:A2", "g3/h1-uy:A1", "g4/j1-ly:D2", "g3/q1_p1~zc:D1", "g3/w1-uy:A1", "g4/e1-ly:D1"),
        };
        game.SetActive(true);

        Transform canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        Add(canvas, "win/btn");
        // Each star window is hidden as soon as it is built, and the win panel itself is hidden
        // below with the rest.
        foreach (string stars in new[] { "1star", "2star", "3star" })
        {
            Add(canvas, $"win/{stars}/stars");
            Add(canvas, $"win/{stars}/btn");
            canvas.Find("win/" + stars).gameObject.SetActive(false);
        }
        Add(canvas, "fail/Window/Tip/Tip0");
        Add(canvas, "fail/Window/Tip/Tip1");
        Add(canvas, "fail/Window/Level/Text_level").AddComponent<Text>();
        Add(canvas, "fail/Buttons/restart");
        Add(canvas, "fail/Buttons/revive");
        Add(canvas, "redpacket/Window/accept");
        Add(canvas, "reward/btn_close");
        Add(canvas, "reward/btn_lingqu");
        Add(canvas, "reward/cards").AddComponent<Image>();
        Add(canvas, "clear/btn_lingqu");
        Add(canvas, "clear/star").AddComponent<Animator>();
        Add(canvas, "clear/Text_level").AddComponent<Text>();
        Add(canvas, "clear/charecter").AddComponent<Image>();
        Add(canvas, "hand");
        Add(canvas, "hand1").AddComponent<Animator>();
        Add(canvas, "hand2");
        // Hides every top-level panel, in the order built: win, fail, redpacket, reward, clear,
        // hand, hand1, hand2.
        foreach (Transform panel in canvas) panel.gameObject.SetActive(false);

        GameObject gameUI = Inactive("GameUI");
        Transform ui = gameUI.transform;
        // The character starts with face2 from the sprites above.
        GameObject character = Add(ui, "Panel_Main/charecter", 0, 400);
        character.AddComponent<Image>().sprite = g.sprites[2];
        character.AddComponent<Animator>();
        Target(ui, "Panel_Main/Staging", -200);
        // Delete is first built as a power-up. Target then finds the same object, sets it to (200,
        // -300) again and gives it the 160 by 160 drop area. Staging gets the same size at (-200,
        // -300).
        PowerUp(ui, "Panel_Main/Delete", 200, -300);
        Target(ui, "Panel_Main/Delete", 200);
        // The gauge starts at 0.5 with only handle child 3 active, which Program reads as three
        // stars. The children are made in the order 1, Text, 2, 3.
        Add(ui, "Panel_Main/weighing", 300, 100).AddComponent<Scrollbar>().value = 0.5f;
        Add(ui, "Panel_Main/weighing/Sliding Area/Handle/1").SetActive(false);
        Add(ui, "Panel_Main/weighing/Sliding Area/Handle/Text").AddComponent<Text>();
        Add(ui, "Panel_Main/weighing/Sliding Area/Handle/2").SetActive(false);
        Add(ui, "Panel_Main/weighing/Sliding Area/Handle/3");
        PowerUp(ui, "Panel_Main/Btn_max", -100, -450);
        PowerUp(ui, "Panel_Main/Btn_min", 100, -450);
        // The greyed max and min buttons start hidden.
        Add(ui, "Panel_Main/Btn_max_no").SetActive(false);
        Add(ui, "Panel_Main/Btn_min_no").SetActive(false);
        Add(ui, "Panel_Main/Level/Text_level").AddComponent<Text>();
        Add(ui, "Panel_Main/hongbao/Btn_hongbao", -300, -450);
        Add(ui, "Panel_Main/hongbao/Scrollbar").AddComponent<Scrollbar>();
        Add(ui, "Panel_Main/Title");
        Add(ui, "Panel_Main/key0", -300, 400);
        Add(ui, "Panel_Main/key1", -240, 400);
        Add(ui, "Panel_Main/duibai0");
        Add(ui, "Panel_Main/duibai1");
        Add(ui, "Panel_Main/Head_bg/Image/head");
        // MainUI is added only after every object it may look up exists, and while GameUI is still
        // inactive.
        MainUI mainUI = gameUI.AddComponent<MainUI>();
        mainUI.back = Add(ui, "back");
        mainUI.daojuimg = Blank<Sprite>("min", "max", "delete");
        // This needs SDKManager.instance to point already at the component added at the top, whose
        // object was active when it was added.
        SDKManager.instance.Title = ui.Find("Panel_Main/Title").gameObject;
        SDKManager.instance.HongBao = ui.Find("Panel_Main/hongbao").gameObject;
        gameUI.SetActive(true);
    }

    /// <summary>The active card whose current name is name.</summary>
    public static GameObject Card(string name)
    {
        // Only cards active in the hierarchy match, by their current name. A card renamed in play
        // (s1_c1-lb becomes s1_c1) is found only by its new name, and a collected card is not
        // found at all. No match throws ArgumentException, which Program reports.
        return Game.game.gamedict.Values.SelectMany(cards => cards).FirstOrDefault(c => c.activeInHierarchy && c.name == name)
            ?? throw new ArgumentException("no card " + name);
    }

    public static void Tap(string card)
    {
        GameObject go = Card(card);
        // Disabled handlers are skipped, so a card whose UnLock was disabled takes no tap through
        // it.
        foreach (IPointerClickHandler handler in Enabled<IPointerClickHandler>(go)) handler.OnPointerClick(Pointer(go.transform.position));
    }

    /// <summary>Drags the card onto the Staging or Delete target and drops it there.</summary>
    public static void Drag(string card, string target)
    {
        GameObject go = Card(card);
        // An unknown target throws before any drag event reaches the card.
        Vector3 to = (target == "staging" ? MainUI.m_ui.Staging : target == "delete" ? MainUI.m_ui.Delete : throw new ArgumentException("drag to staging or delete")).transform.position;
        // The drag is one jump: it begins at the card's position, and drag and end both fall on
        // the target's position with nothing in between.
        foreach (IBeginDragHandler handler in Enabled<IBeginDragHandler>(go)) handler.OnBeginDrag(Pointer(go.transform.position));
        foreach (IDragHandler handler in Enabled<IDragHandler>(go)) handler.OnDrag(Pointer(to));
        foreach (IEndDragHandler handler in Enabled<IEndDragHandler>(go)) handler.OnEndDrag(Pointer(to));
    }

    /// <summary>Pointer down on the EventTrigger of the active object at path.</summary>
    public static void Press(string path)
    {
        // GameObject.Find returns only active objects, so pressing a hidden button throws. The
        // object also needs an EventTrigger, and only its PointerDown entries run.
        GameObject go = GameObject.Find(path);
        EventTrigger trigger = go ? go.GetComponent<EventTrigger>() : null;
        if (!trigger) throw new ArgumentException("nothing to press at " + path);
        trigger.OnPointerDown(Pointer(go.transform.position));
    }

    /// <summary>A message from the Android side to the SDKManager object.</summary>
    public static void Send(string method, string text) => GameObject.Find("SDKManager").SendMessage(method, text ?? "");

    /// <summary>
    /// Each T must be a Behaviour, because enabled is read through that cast.
    /// </summary>
    private static T[] Enabled<T>(GameObject go) => go.GetComponents<T>().Where(h => ((Behaviour)(object)h).enabled).ToArray();

    /// <summary>
    /// Camera.main is the first camera in the scene, and the stub maps world to screen unchanged,
    /// so the pointer lands on the world position itself.
    /// </summary>
    private static PointerEventData Pointer(Vector3 world) => new PointerEventData { position = Camera.main.WorldToScreenPoint(world) };

    private static T[] Blank<T>(params string[] names) where T : UnityEngine.Object, new()
    {
        return names.Select(n => new T { name = n }).ToArray();
    }

    /// <summary>
    /// Made with a RectTransform and switched off, so components added before SetActive(true) are
    /// not woken yet.
    /// </summary>
    private static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go;
    }

    /// <summary>Makes the object at path under root, and any parents missing, at local x, y.</summary>
    private static GameObject Add(Transform root, string path, float x = 0, float y = 0)
    {
        // Existing parts of the path are reused. Only the last object gets x and y, and parents
        // made on the way stay at local (0, 0). Example: Handle/1 lands at weighing's (300, 100).
        Transform t = root;
        foreach (string part in path.Split('/'))
        {
            Transform next = t.Find(part);
            if (next is null)
            {
                next = new GameObject(part, typeof(RectTransform)).transform;
                next.parent = t;
            }
            t = next;
        }
        // This runs even when the object already existed, so adding a path again resets its
        // position.
        t.localPosition = new Vector3(x, y, 0);
        return t.gameObject;
    }

    private static void Target(Transform ui, string path, float x)
    {
        ((RectTransform)Add(ui, path, x, -300).transform).sizeDelta = new Vector2(160, 160);
    }

    /// <summary>
    /// Program.PowerUp reads Text_MaxNum and whether Btn_minadd is active.
    /// </summary>
    private static void PowerUp(Transform ui, string path, float x, float y)
    {
        Add(ui, path, x, y);
        Add(ui, path + "/bg_Num");
        Add(ui, path + "/Text_MaxNum").AddComponent<Text>();
        Add(ui, path + "/Btn_minadd");
        Add(ui, path + "/hui");
    }

    /// <summary>An inactive level prefab; each card is "group/name:code".</summary>
    private static GameObject Level(Transform parent, string name, params string[] cards)
    {
        // Hidden at once, so the UnLock scripts added below are not woken while this is a prefab.
        GameObject level = Add(parent, name);
        level.SetActive(false);
        foreach (string card in cards)
        {
            string[] part = card.Split(':');
            string group = part[0].Split('/')[0];
            // A group is made with its first card at y = 250 - 150 × groups so far: g1 at 250 and
            // g2 at 100, and likewise g3 and g4 in level2.
            Transform g = level.transform.Find(group) ?? Add(level.transform, group, 0, 250 - 150 * level.transform.childCount).transform;
            // x counts the cards already in the group: in g1, a1 sits at -300 and d1 at -200, up
            // to t1_a1~zd at 200.
            GameObject go = Add(level.transform, part[0], -300 + 100 * g.childCount);
            go.AddComponent<SpriteRenderer>();
            // The code object is the card's first child, so it is child 0 as the note above
            // requires.
            Add(go.transform, part[1]).AddComponent<Animator>();
            // UnLock is added last, after the SpriteRenderer and the code child exist.
            go.AddComponent<UnLock>();
        }
        return level;
    }
}
