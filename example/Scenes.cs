// The scenes of the build list, built in code as the scene files would hold them: objects with the names the
// game looks up, and the inspector's values. Scene content only; sprites and materials are blank placeholders.
using System.Reflection;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Splines;
using UnityEngine.UI;

public static class Scenes
{
    public static void MainMenu()
    {
        // The menu script has its own root object, while the panels hang under a Canvas and print
        // without positions.
        MainMenuManager menu = Make("MenuManager").AddComponent<MainMenuManager>();
        GameObject canvas = Make("Canvas");
        canvas.AddComponent<Canvas>();
        GameObject menuPanel = Make("MainMenu_Panel", canvas);
        MakeButton("StartButton", menuPanel);
        MakeButton("InstructionsButton", menuPanel);
        MakeButton("QuitButton", menuPanel);
        GameObject instructions = Make("Instructions_Panel", canvas);
        menu.instructionsText = Make("InstructionsText", instructions).AddComponent<Text>();
        MakeButton("BackButton", instructions);
    }

    public static void Day(int day)
    {
        Make("GameManager").AddComponent<GameManager>();
        AngerManager anger = Make("AngerManager").AddComponent<AngerManager>();
        anger.normalIcon = Placeholder<Sprite>("Wolf_Calm");
        anger.angryIcon = Placeholder<Sprite>("Wolf_Angry");
        Make("DialogManager").AddComponent<DialogManager>();
        Make("DocumentCheckManager").AddComponent<DocumentCheckManager>();

        GameObject canvas = Make("Canvas");
        canvas.AddComponent<Canvas>();
        GameObject angerPanel = Make("Anger_Panel", canvas);
        // The range matches anger's 0 to 100, which the screen shows as "slider x/100".
        Make("Anger_Slider", angerPanel).AddComponent<Slider>().maxValue = 100f;
        Make("Anger_Icon", angerPanel).AddComponent<Image>().sprite = anger.normalIcon;
        GameObject inventory = Make("Inventory_Panel", canvas);
        for (int i = 1; i <= 3; i++)
        {
            // Icons Item1 to Item3 pair with the shop's Item1_Button to Item3_Button.
            Make($"Item{i}_Icon", inventory).AddComponent<Image>().sprite = Placeholder<Sprite>($"Item{i}");
        }
        // One prompt is shared by all three rabbits and stays hidden until a rabbit's trigger is
        // entered.
        GameObject pressE = Label("PressE_Prompt", canvas, "Нажмите E, чтобы поговорить");
        pressE.SetActive(false);

        // Panels start inactive, so neither Find nor the screen sees them until the game shows
        // them.
        GameObject dialog = Make("Dialog_Panel", canvas, false);
        Label("SpeakerName_Text", dialog, "");
        Label("Subtitle_Text", dialog, "");

        GameObject papers = Make("DocumentCheck_Panel", canvas, false);
        Make("NPC_LiveImage", papers).AddComponent<Image>();
        Make("Document_Image", papers).AddComponent<Image>();
        MakeButton("Release_Button", papers);
        MakeButton("Fine_Button", papers);

        GameObject doorPanel = Make("DoorChoice_Panel", canvas, false);
        DoorTrigger door = Make("Door").AddComponent<DoorTrigger>();
        door.gameObject.AddComponent<Collider>().isTrigger = true;
        door.transform.position = new Vector3(0f, 0f, 10f);
        door.choicePanel = doorPanel;
        door.panelTitle = Label("Title_Text", doorPanel, "").GetComponent<TMP_Text>();
        door.completeDayButton = MakeButton("CompleteDay_Button", doorPanel);
        door.completeButtonText = Label("Text", door.completeDayButton.gameObject, "").GetComponent<TMP_Text>();
        door.cancelButton = MakeButton("Cancel_Button", doorPanel);
        door.cancelButtonText = Label("Text", door.cancelButton.gameObject, "").GetComponent<TMP_Text>();

        GameObject endDay = Make("EndDay_Panel", canvas, false);
        Label("StatsText", endDay, "");
        Button nextDay = MakeButton("NextDay_Button", endDay);
        nextDay.gameObject.AddComponent<DayTransitionButton>();
        Make("Text", nextDay.gameObject).AddComponent<Text>().text = "Следующий день";
        // Only days before LastDay get a LoadScene_Button. Day5 has none, so nothing loads past
        // it.
        if (day < Launcher.LastDay)
        {
            Button loadScene = MakeButton("LoadScene_Button", endDay);
            loadScene.gameObject.AddComponent<SceneLoader>().sceneToLoad = "Day" + (day + 1);
        }

        GameObject shop = Make("Shop_Panel", canvas, false);
        for (int i = 1; i <= 3; i++)
        {
            MakeButton($"Item{i}_Button", shop);
        }

        GameObject gameOver = Make("GameOver_Panel", canvas, false);
        Label("GameOver_Text", gameOver, "");
        gameOver.AddComponent<RestartButtonManager>().restartButton = MakeButton("Restart_Button", gameOver);

        GameObject player = Make("Player");
        // Launcher's enter and leave commands find the player by this tag.
        player.tag = "Player";
        player.transform.position = new Vector3(0f, 1f, 0f);
        player.AddComponent<Collider>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<FirstPersonMovement>();
        player.AddComponent<FirstPersonLook>();
        player.AddComponent<ForceDisableOnGameOver>();
        Make("GameOverDetector").AddComponent<GameOverDetector>();

        string[] names = { "Пушок", "Ушастик", "Морковкин" };
        for (int i = 1; i <= 3; i++)
        {
            RabbitNPC rabbit = Make("Rabbit" + i).AddComponent<RabbitNPC>();
            rabbit.gameObject.AddComponent<Collider>().isTrigger = true;
            // x = 3i - 6 places the rabbits at -3, 0 and 3, at z 5, between the player and the
            // door.
            rabbit.transform.position = new Vector3(i * 3f - 6f, 0f, 5f);
            rabbit.pressEUI = pressE;
            // Only Rabbit2 carries a fake document, so fining it and releasing the other two are
            // the correct calls.
            rabbit.isDocumentValid = i != 2;
            rabbit.npcLiveImage = Placeholder<Sprite>($"Rabbit{i}_Photo");
            rabbit.documentImage = Placeholder<Sprite>(rabbit.isDocumentValid ? $"Rabbit{i}_Document" : $"Rabbit{i}_FakeDocument");
            rabbit.dialogData = ScriptableObject.CreateInstance<DialogData>();
            // Rabbit1 has two lines and the others three. Play.Talk's six Space presses cover
            // three lines at two presses each.
            rabbit.dialogData.dialogLines = i == 1
                ? new[] { Line("Кролик " + names[0], "Здравствуйте, я еду к бабушке."), Line("Инспектор", "Покажите документы.", true) }
                : new[] { Line("Кролик " + names[i - 1], "Добрый день! Вот мой паспорт."), Line("Инспектор", "Цель поездки?", true), Line("Кролик " + names[i - 1], "Везу морковь на рынок.") };
        }

        Light sun = Make("Directional Light").AddComponent<Light>();
        sun.type = LightType.Directional;
        DayNightCycle cycle = Make("Sky").AddComponent<DayNightCycle>();
        // These fields are private, so they are set by name through reflection. A misspelt name
        // makes GetField return null and SetValue throw.
        Set(cycle, "sunLight", sun);
        // The gradients run over the day from 0 to 1: morning at 0, noon at 0.5 and evening at 1.
        Set(cycle, "sunColor", Colors(new Color(1f, 0.5f, 0.2f), Color.white, new Color(1f, 0.4f, 0.1f)));
        Set(cycle, "skyColor", Colors(new Color(0.1f, 0.1f, 0.3f), new Color(0.5f, 0.7f, 1f), new Color(0.2f, 0.1f, 0.3f)));
        // Intensity is 0.2 at both ends of the day and 1.2 at midday.
        Set(cycle, "lightIntensity", new AnimationCurve(new Keyframe(0f, 0.2f), new Keyframe(0.5f, 1.2f), new Keyframe(1f, 0.2f)));

        PointLightController lamp = Make("Lamp").AddComponent<PointLightController>();
        lamp.transform.position = new Vector3(5f, 3f, 0f);
        lamp.dayMaterial = Placeholder<Material>("Bulb_Day");
        lamp.nightMaterial = Placeholder<Material>("Bulb_Night");
        Make("Light", lamp.gameObject).AddComponent<Light>();
        // The bulb starts on the day material, whose name the screen reports.
        Make("Bulb", lamp.gameObject).AddComponent<MeshRenderer>().material = lamp.dayMaterial;

        SplineContainer track = Make("Track").AddComponent<SplineContainer>();
        // The four knots make a closed 20 by 10 rectangle from z 20 to z 30.
        track.Spline.Closed = true;
        foreach (Vector3 knot in new[] { new Vector3(-10f, 0f, 20f), new Vector3(10f, 0f, 20f), new Vector3(10f, 0f, 30f), new Vector3(-10f, 0f, 30f) })
        {
            track.Spline.Add(new BezierKnot(knot));
        }
        SimpleLocomotive locomotive = Make("Locomotive").AddComponent<SimpleLocomotive>();
        locomotive.track = track;
        SimpleTrainFollower carriage1 = Make("Carriage1").AddComponent<SimpleTrainFollower>();
        carriage1.track = track;
        carriage1.targetToFollow = locomotive.transform;
        // Each carriage keeps 4 units behind the one ahead: Carriage1 behind the locomotive,
        // Carriage2 behind Carriage1.
        carriage1.distanceBehind = 4f;
        GameObject seat = Make("Seat", carriage1.gameObject);
        // Make put the seat at its carriage's position, and this lifts it one unit higher.
        seat.transform.position += Vector3.up;
        TrainCarriage carriage2 = Make("Carriage2").AddComponent<TrainCarriage>();
        // TrainCarriage takes GameObjects where SimpleTrainFollower takes components.
        carriage2.track = track.gameObject;
        carriage2.followTarget = carriage1.gameObject;
        carriage2.distance = 4f;

        TeleportBasic teleport = Make("Teleport").AddComponent<TeleportBasic>();
        teleport.gameObject.AddComponent<Collider>().isTrigger = true;
        teleport.transform.position = new Vector3(-5f, 0f, 12f);
        teleport.teleportTo = seat.transform;
        teleport.newParent = carriage1.gameObject;
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
            // SetParent keeps the world position, so without this line a child would stay at the
            // origin instead of on its parent.
            go.transform.position = parent.transform.position;
        }
        // Deactivating a parent also hides every child made under it.
        go.SetActive(active);
        return go;
    }

    static Button MakeButton(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<Button>();
    }

    static GameObject Label(string name, GameObject parent, string text)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<TextMeshProUGUI>().text = text;
        return go;
    }

    static T Placeholder<T>(string name) where T : Object, new()
    {
        // This is a bare object carrying only its name, which is what the screen prints for
        // sprites and materials.
        return new T { name = name };
    }

    static DialogData.DialogLine Line(string speaker, string text, bool player = false)
    {
        return new DialogData.DialogLine { speakerName = speaker, text = text, isPlayerSpeaking = player };
    }

    static Gradient Colors(Color morning, Color noon, Color evening)
    {
        return new Gradient { colorKeys = new[] { new GradientColorKey(morning, 0f), new GradientColorKey(noon, 0.5f), new GradientColorKey(evening, 1f) } };
    }

    // A private [SerializeField] field, filled as the inspector would.
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
