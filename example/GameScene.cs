/*
 * Builds the whole Game scene in code and returns its root. It registers sound clips and an icon
 * sprite, then makes prefab templates under an inactive container: overlay, letter tile, code
 * input, code panel, room, popups and transition. The live scene (rooms area, HUD, popups) goes
 * under a root that stays inactive while it is built. Set fills private serialized fields by
 * reflection, and Rooms turns each language's word table into room data. The root is switched on
 * only at the end, so every component wakes with its references in place.
 */
using System;
using System.Linq;
using Scripts.Audio;
using Scripts.Core;
using Scripts.Core.Utils;
using Scripts.Game;
using Scripts.Shops;
using StandIn;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part of loading the Game scene: builds its objects, prefabs and serialized fields
/// as the scene file would hold them, registers the resources, then activates the scene.
/// </summary>
public static class GameScene
{
    // Each room: word, then its hints. Its tiles are its letters and three more.
    static readonly string[] English = {
        "KEY|It turns in a lock|Small and metal, on a ring", "DOOR|You walk through it|It has a handle",
        "CLOCK|It ticks on the wall|It has two hands", "LAMP|It lights the desk|Switch it on",
        "BOOK|It has pages|Read it by the fire", "CHAIR|You sit on it|It has four legs",
        "MIRROR|It shows your face|Look into the glass", "WINDOW|Glass in the wall|You look through it",
        "CANDLE|Wax and a wick|It melts as it burns", "PIANO|Black and white keys|It plays music",
        "GLOBE|The world on a stand|Spin it", "SAFE|A box with a dial|It keeps secrets",
        "PAINTING|It hangs in a frame|Made with a brush", "CARPET|It covers the floor|Look under it",
        "BOTTLE|Glass with a cork|A message inside", "LADDER|It has rungs|Climb it",
        "TRUNK|An old chest|It has a heavy lid", "COMPASS|It points north|A needle that spins",
        "LANTERN|A light you carry|It hangs on a hook", "VIOLIN|Four strings and a bow|It lies in a case",
        "ANCHOR|It holds a ship|Heavy iron", "CASTLE|Towers and walls|A king lives there",
        "HOURGLASS|Sand runs through it|Turn it over", "TELESCOPE|It looks at the stars|A long tube by the window",
        "TREASURE|Gold in a chest|X marks the spot",
    };
    /// <summary>
    /// Three rows, matching the three rooms Model counts for the RU pack; the extra letters for
    /// these rooms come from a seven-letter string in Build.
    /// </summary>
    static readonly string[] Russian = {
        "КЛЮЧ|Открывает замок|Висит на кольце", "ДВЕРЬ|Через неё выходят|У неё есть ручка", "ЧАСЫ|Тикают на стене|У них две стрелки",
    };

    public static GameObject Build()
    {
        // Registers a one-sample clip for each Sounds name plus Music, under the same Sounds/
        // paths that AudioManager loads from.
        foreach (string sound in Enum.GetNames(typeof(Sounds)).Append("Music"))
        {
            Engine.Register("Sounds/" + sound, AudioClip.Create(sound, 1, 1, 44100, false));
        }
        // A blank 512 by 512 sprite with a centred pivot, registered at Icon/icon_512.
        Engine.Register("Icon/icon_512", Sprite.Create(new Texture2D(512, 512), new Rect(0, 0, 512, 512), new Vector2(0.5f, 0.5f)));

        Transform prefabs = Make("Prefabs", null).transform;
        // The templates' container is inactive, so they are neither shown nor woken; their own
        // activeSelf stays true.
        prefabs.gameObject.SetActive(false);
        GameObject root = Make("Game", null, Screen.width / 2, Screen.height / 2, 1080, 1920);
        // While the root is inactive Unity runs no Awake or OnEnable on the components added
        // below, so none of them starts before its fields are set.
        root.SetActive(false);
        root.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
        var game = root.AddComponent<Game>();
        var ui = root.GetComponent<GameUIController>();

        // Prefabs
        GameObject overlay = Make("Overlay", prefabs, 0, 0, 1080, 1920);
        overlay.AddComponent<Image>();
        overlay.AddComponent<Button>();

        // A 150 square letter tile whose face image holds an empty Text; pointer down and up reach
        // LetterButton through the EventTrigger, apart from the Button click.
        GameObject letter = Make("Letter", prefabs, 0, 0, 150, 150);
        letter.AddComponent<Image>();
        letter.AddComponent<Button>();
        var letterButton = letter.AddComponent<LetterButton>();
        letterButton.FrontImage = Make("Front", letter.transform).AddComponent<Image>();
        Label(letterButton.FrontImage.transform, "Text", "");
        var trigger = letter.AddComponent<EventTrigger>();
        AddTrigger(trigger, EventTriggerType.PointerDown, letterButton.OnPointerDown);
        AddTrigger(trigger, EventTriggerType.PointerUp, letterButton.OnPointerUp);

        GameObject input = Make("Input", prefabs, 0, 0, 150, 150);
        input.AddComponent<Image>();
        var inputButton = input.AddComponent<InputButton>();
        // InputButton's Text field is non-public, since Set looks only at non-public fields, so
        // the label is written by reflection.
        Set(inputButton, "Text", Label(input.transform, "Text", ""));
        input.AddComponent<Button>().onClick.AddListener(inputButton.OnButtonClicked);

        GameObject code = Make("Code", prefabs, 0, 0, 300, 200);
        // The code object holds two views: a 300 by 200 static one shown in the room, and a 1000
        // by 1400 panel scaled to 0.3, so its width 1000 × 0.3 = 300 matches the static one.
        var codeScaler = code.AddComponent<SwapableObjectScaler>();
        codeScaler.OverlayPrefab = overlay;
        codeScaler.StaticObject = Make("CodeStatic", code.transform, 0, 0, 300, 200);
        codeScaler.StaticObject.AddComponent<Image>();
        codeScaler.AnimatibleObject = Make("CodePanel", code.transform, 0, 0, 1000, 1400);
        codeScaler.AnimatibleObject.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        codeScaler.AnimatibleObject.AddComponent<Image>();
        var codePanel = codeScaler.AnimatibleObject.AddComponent<CodePanel>();
        codePanel.ObjectScaler = codeScaler;
        codePanel.LetterPrefab = letter;
        codePanel.InputPrefab = input;
        // The backspace template goes under the prefabs container and gets no click listener here.
        codePanel.BackspacePrefab = Button(prefabs, "Backspace", "<", null).gameObject;
        // Inputs sit in the upper part of the panel (y 400) and the letter grid below (y -300);
        // the GridLayoutGroup lays out the tiles added to it in rows.
        codePanel.InputContainer = Make("Inputs", codePanel.transform, 0, 400, 1000, 300).transform;
        codePanel.LettersContainer = Make("Letters", codePanel.transform, 0, -300, 1000, 600).transform;
        codePanel.LettersLayoutGroup = codePanel.LettersContainer.gameObject.AddComponent<GridLayoutGroup>();
        // Both messages start hidden and flattened to zero height by Message.
        codePanel.WrongMessage = Message(codePanel.transform, "WrongMessage", "Wrong code");
        codePanel.CorrectMessage = Message(codePanel.transform, "CorrectMessage", "Correct!");

        // One room template serves every room: Rooms gives each RoomData this same object, so
        // rooms differ only in their data.
        GameObject room = Make("Room", prefabs, 0, 0, 1080, 1600);
        var baseRoom = room.AddComponent<BaseRoom>();
        GameObject door = Make("Door", room.transform, -300, 0, 300, 600);
        door.AddComponent<Button>().onClick.AddListener(door.AddComponent<Door>().OnClick);
        // The chain sits over the door at the same x and is the only entry in doorBlockers.
        GameObject chain = Make("Chain", room.transform, -300, 0, 300, 100);
        chain.AddComponent<Image>();
        GameObject picture = Make("Picture", room.transform, 250, 300, 600, 600);
        // The picture is drawn at half size, 300 by 300, and gets an ObjectScaler with the overlay
        // template.
        picture.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        picture.AddComponent<Image>();
        picture.AddComponent<ObjectScaler>().OverlayPrefab = overlay;
        GameObject placeholder = Make("CodePlaceholder", room.transform, 250, -400, 300, 200);
        // BaseRoom's fields are written by reflection; each name must match the field exactly, or
        // Set throws.
        Set(baseRoom, "codePlaceholder", placeholder);
        Set(baseRoom, "codePrefab", code);
        Set(baseRoom, "door", door.GetComponent<Door>());
        Set(baseRoom, "doorBlockers", new[] { chain });

        // The coming-soon template is a BaseRoom with none of the room fields set, only a label.
        GameObject comingSoon = Make("ComingSoon", prefabs, 0, 0, 1080, 1600);
        comingSoon.AddComponent<BaseRoom>();
        Label(comingSoon.transform, "Text", "More rooms coming soon");

        GameObject completed = Make("RoomCompleted", prefabs, 0, 0, 1080, 1920);
        completed.AddComponent<Image>();
        var completedPopUp = completed.AddComponent<RoomCompletedPopUp>();
        completedPopUp.RoomText = Label(completed.transform, "Title", "");
        completedPopUp.RewardText = Label(completed.transform, "Reward", "");
        Button(completed.transform, "Menu", "Menu", completedPopUp.OnMenuClicked);
        Button(completed.transform, "Levels", "Levels", completedPopUp.OnLevelsClicked);
        Button(completed.transform, "Next", "Next", completedPopUp.OnNextClicked);
        // The completed popup stays a template under prefabs and is handed to the UI controller;
        // its Title and Reward labels start empty and RoomCompletedPopUp.Show fills them.
        ui.roomCompletedPopUpPrefab = completed;

        GameObject transition = Make("Transition", prefabs, 0, 0, 1080, 1920);
        transition.AddComponent<Image>();
        transition.AddComponent<SceneTransition>();
        // The transition template is registered under the path Prefabs/Transition rather than
        // assigned to a field.
        Engine.Register("Prefabs/Transition", transition);

        // The scene
        Transform rooms = Make("Rooms", root.transform, 0, -60, 1080, 1600).transform;
        Transform hud = Make("HUD", root.transform, 0, 0, 1080, 1920).transform;
        // PopUps is created after Rooms and HUD, so as a later sibling it draws over them.
        ui.PopUps = Make("PopUps", root.transform, 0, 0, 1080, 1920).transform;

        GameObject shop = PopUp(ui.PopUps, "CoinsShop");
        ui.CoinsShopPopUp = shop.AddComponent<CoinsShowPopUp>();
        for (int pack = 0; pack < CoinsShowPopUp.PackCoins.Length; pack++)
        {
            // Each lambda captures its own copy; capturing pack would leave every button reading
            // the loop's final value, PackCoins.Length, which is out of range.
            int index = pack;
            Button(shop.transform, "Buy" + CoinsShowPopUp.PackCoins[pack], CoinsShowPopUp.PackCoins[pack] + " coins", () => ui.CoinsShopPopUp.OnBuyClicked(index));
        }

        GameObject hints = PopUp(ui.PopUps, "HintsPopup");
        ui.HintPopup = hints.AddComponent<HintsPopup>();
        ui.HintPopup.HintsText = Label(hints.transform, "Hints", "");
        // The key button's label shows its price from HintsPopup.KeyPrice, currently Key 100.
        Button(hints.transform, "Key", "Key " + HintsPopup.KeyPrice, ui.HintPopup.OnKeyButtonClicked);

        GameObject pause = PopUp(ui.PopUps, "PausePopUp");
        ui.PausePopUp = pause.AddComponent<PausePopUp>();
        // Each switch button starts with empty text; the Text in its child goes to PausePopUp,
        // which writes on or off once it gets its model.
        ui.PausePopUp.MusicText = Button(pause.transform, "Music", "", ui.PausePopUp.OnMusicClicked).GetComponentInChildren<Text>();
        ui.PausePopUp.SoundsText = Button(pause.transform, "Sounds", "", ui.PausePopUp.OnSoundsClicked).GetComponentInChildren<Text>();
        ui.PausePopUp.VibrationText = Button(pause.transform, "Vibration", "", ui.PausePopUp.OnVibrationClicked).GetComponentInChildren<Text>();
        Button(pause.transform, "Menu", "Menu", ui.PausePopUp.OnMenuClicked);
        Button(pause.transform, "Levels", "Levels", ui.PausePopUp.OnLevelsClicked);

        GameObject reward = PopUp(ui.PopUps, "RewardPopUp");
        ui.RewardPopUp = reward.AddComponent<RewardPopUp>();
        // The reward label is fixed here from the constant, giving +25 coins.
        Label(reward.transform, "Text", "+" + RewardPopUp.Reward + " coins");

        // The top panel is centred at 880 and is 160 tall, so its upper edge is 880 + 80 = 960,
        // half of 1920: the top of the root. The bottom panel mirrors it at -880.
        var top = Make("TopPanel", hud, 0, 880, 1080, 160).AddComponent<CanvasGroup>();
        Button(top.transform, "Pause", "Pause", () => pause.SetActive(true));
        // The coins button opens the shop; its own label becomes CoinsText, which CoinsButton
        // rewrites each frame once it has a model.
        ui.CoinsButton = Button(top.transform, "Coins", "", () => shop.SetActive(true)).gameObject.AddComponent<CoinsButton>();
        ui.CoinsButton.CoinsText = ui.CoinsButton.GetComponentInChildren<Text>();
        ui.LevelText = Label(top.transform, "Level", "").gameObject.AddComponent<LevelText>();
        var bottom = Make("BottomPanel", hud, 0, -880, 1080, 160).AddComponent<CanvasGroup>();
        Button(bottom.transform, "Hints", "Hints", () => hints.SetActive(true));
        // The listener is added only after AnswerButton exists, because the handler is a method of
        // that component.
        ui.AnswerButton = Button(bottom.transform, "Answer", "", null).gameObject.AddComponent<AnswerButton>();
        ui.AnswerButton.PriceText = ui.AnswerButton.GetComponentInChildren<Text>();
        ui.AnswerButton.GetComponent<Button>().onClick.AddListener(ui.AnswerButton.OnAnswerButtonClicked);
        // The ad button is built with no listener.
        ui.AdButton = Button(bottom.transform, "Ad", "Watch ad", null);

        Set(ui, "topPanel", top);
        Set(ui, "bottomPanel", bottom);
        // Game's private fields; commingSoonPrefab is written exactly as the field is named.
        Set(game, "rooms", rooms);
        Set(game, "hud", hud);
        Set(game, "commingSoonPrefab", comingSoon);
        // English uses eight extra letters, so room 0 gets AEI, room 6 wraps to STA, and room 9 (9
        // % 8 = 1) gets EIO.
        Set(root.GetComponent<GameData>(), "enRooms", Rooms(English, room, "AEIOURST"));
        Set(root.GetComponent<GameData>(), "ruRooms", Rooms(Russian, room, "АЕИОРСТ"));

        // Activation comes last, so the components wake with all their fields set.
        root.SetActive(true);
        return root;
    }

    /// <summary>
    /// Turns each row into a RoomData. Letters is the word plus a three-letter window of
    /// extraLetters that moves one step per room; doubling the string lets the window wrap. With
    /// AEIOURST and index 6, it reads STA from AEIOURSTAEIOURST. An empty extraLetters divides by
    /// zero, and a single letter leaves a two-letter string too short for three. A row with no |
    /// gets no hints.
    /// </summary>
    static RoomData[] Rooms(string[] rows, GameObject prefab, string extraLetters)
    {
        return rows.Select((row, index) => {
            string[] parts = row.Split('|');
            return new RoomData {
                RoomPrefab = prefab,
                Word = parts[0],
                Letters = parts[0] + (extraLetters + extraLetters).Substring(index % extraLetters.Length, 3),
                Hints = parts.Skip(1).ToArray()
            };
        }).ToArray();
    }

    /// <summary>
    /// SetParent with false keeps the values local, so x and y are offsets from the parent's pivot;
    /// the size defaults to 100 by 100, and a null parent leaves the object at top level.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 100)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent, false);
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        ((RectTransform)gameObject.transform).sizeDelta = new Vector2(width, height);
        return gameObject;
    }

    /// <summary>
    /// The label is a 100 by 100 child with the given name.
    /// </summary>
    static Text Label(Transform parent, string name, string text)
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Every button is an Image, a Button and a child Text named Text; a null onClick leaves it
    /// without a listener so the caller can add one later.
    /// </summary>
    static Button Button(Transform parent, string name, string text, UnityAction onClick)
    {
        GameObject gameObject = Make(name, parent);
        gameObject.AddComponent<Image>();
        var button = gameObject.AddComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        Label(gameObject.transform, "Text", text);
        return button;
    }

    /// <summary>
    /// The message starts inactive with a y scale of 0; showing it takes both SetActive(true) and a
    /// y scale above zero.
    /// </summary>
    static GameObject Message(Transform parent, string name, string text)
    {
        GameObject message = Label(parent, name, text).gameObject;
        message.transform.localScale = new Vector3(1f, 0f, 1f);
        message.SetActive(false);
        return message;
    }

    /// <summary>
    /// A full-screen popup that starts hidden; its Close lambda captures this popup, so each Close
    /// button hides only its own.
    /// </summary>
    static GameObject PopUp(Transform parent, string name)
    {
        GameObject popUp = Make(name, parent, 0, 0, 1080, 1920);
        popUp.AddComponent<Image>();
        Button(popUp.transform, "Close", "Close", () => popUp.SetActive(false));
        popUp.SetActive(false);
        return popUp;
    }

    /// <summary>
    /// Adds the call as a persistent listener, the kind the Inspector stores, in a new entry for
    /// the given event type.
    /// </summary>
    static void AddTrigger(EventTrigger trigger, EventTriggerType type, UnityAction call)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        UnityEventTools.AddVoidPersistentListener(entry.callback, call);
        trigger.triggers.Add(entry);
    }

    // Sets a private [SerializeField] as the Inspector does.
    static void Set(object target, string field, object value)
    {
        // Finds only non-public instance fields declared on the target's runtime type itself; for
        // a wrong name GetField returns null and SetValue throws NullReferenceException.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }
}
