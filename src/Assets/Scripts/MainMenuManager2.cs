/*
 * Runs the main menu. On start it frees the cursor and freezes game time. It fills in unassigned
 * buttons and panels by object name, wires the buttons, shows the main panel and writes the
 * control list into the instructions text. Starting the game restores normal time, optionally
 * locks the cursor and loads the configured first scene. Escape closes the instructions panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuManager2 : MonoBehaviour
{
    [Header("Настройки")]
    public string firstSceneName = "Day1";
    public bool showCursorInMenu = true;
    public bool lockCursorInGame = true;

    [Header("Основные кнопки")]
    public Button startGameButton;
    public Button instructionsButton;
    public Button quitButton;
    public Button backFromInstructionsButton;

    [Header("Панели меню")]
    public GameObject mainMenuPanel;
    public GameObject instructionsPanel;

    public string[] controlInstructions = {
        "УПРАВЛЕНИЕ:",
        "WASD - Движение",
        "Мышь - Поворот камеры",
        "ЛКМ - Взаимодействие",
        "Пробел - Пропуск диалога",
        "1,2,3 - Использовать предметы",
        "ESC - Пауза"
    };
    [Header("Инструкции")]
    public Text instructionsText;

    void Start()
    {
        if (showCursorInMenu)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        // Time.timeScale is global and persists into the next scene, so StartGame sets it back to
        // 1 before loading.
        Time.timeScale = 0f;

        FindButtons();
        SetupButtons();
        ShowMainMenu();
        InitializeInstructions();
    }

    /// <summary>
    /// Only fields left empty in the inspector are looked up; GameObject.Find sees active objects
    /// only, and the ?. leaves a field null when no object has that name.
    /// </summary>
    void FindButtons()
    {
        if (startGameButton == null)
            startGameButton = GameObject.Find("StartButton")?.GetComponent<Button>();
        if (instructionsButton == null)
            instructionsButton = GameObject.Find("InstructionsButton")?.GetComponent<Button>();
        if (quitButton == null)
            quitButton = GameObject.Find("QuitButton")?.GetComponent<Button>();
        if (backFromInstructionsButton == null)
            backFromInstructionsButton = GameObject.Find("BackButton")?.GetComponent<Button>();
        if (mainMenuPanel == null)
            mainMenuPanel = GameObject.Find("MainMenu_Panel");
        if (instructionsPanel == null)
            instructionsPanel = GameObject.Find("Instructions_Panel");
    }

    void SetupButtons()
    {
        if (startGameButton != null)
        {
            // Clearing runtime-added handlers first means running setup again cannot attach the
            // same method twice; listeners set in the inspector are not removed by this call.
            startGameButton.onClick.RemoveAllListeners();
            startGameButton.onClick.AddListener(StartGame);
            Debug.Log("Кнопка 'Начать игру' настроена");
        }
        if (instructionsButton != null)
        {
            instructionsButton.onClick.RemoveAllListeners();
            instructionsButton.onClick.AddListener(ShowInstructions);
            Debug.Log("Кнопка 'Инструкции' настроена");
        }
        if (quitButton != null)
        {
            quitButton.onClick.RemoveAllListeners();
            quitButton.onClick.AddListener(QuitGame);
            Debug.Log("Кнопка 'Выход' настроена");
        }
        if (backFromInstructionsButton != null)
        {
            backFromInstructionsButton.onClick.RemoveAllListeners();
            backFromInstructionsButton.onClick.AddListener(ShowMainMenu);
            Debug.Log("Кнопка 'Назад' настроена");
        }
    }

    void InitializeInstructions()
    {
        // Each entry is followed by a newline, the last one included; the seven default entries
        // give seven lines plus a trailing newline.
        if (instructionsText != null && controlInstructions.Length > 0)
        {
            string fullText = "";
            foreach (string line in controlInstructions)
            {
                fullText += line + "\n";
            }

            instructionsText.text = fullText;
        }
    }

    public void StartGame()
    {
        Debug.Log("Начинаем игру...");
        Time.timeScale = 1f;
        if (lockCursorInGame)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        // LoadScene logs an error and returns on a null or empty name, and by then time and cursor
        // have already been changed.
        LoadScene(firstSceneName);
    }

    public void ShowInstructions()
    {
        if (mainMenuPanel != null)
        {
            mainMenuPanel.SetActive(false);
        }
        if (instructionsPanel != null)
        {
            instructionsPanel.SetActive(true);
            Debug.Log("Показаны инструкции");
        }
    }

    /// <summary>
    /// Also serves as the Back button and Escape handler; the instructions panel is hidden first,
    /// then the main panel shown.
    /// </summary>
    public void ShowMainMenu()
    {
        if (instructionsPanel != null)
        {
            instructionsPanel.SetActive(false);
        }
        if (mainMenuPanel != null)
        {
            mainMenuPanel.SetActive(true);
            Debug.Log("Показано главное меню");
        }
    }

    public void QuitGame()
    {
        Debug.Log("Выход из игры...");
        Application.Quit();
    }

    void LoadScene(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("Имя сцены не указано!");
            return;
        }
        Debug.Log($"Загружаем сцену: {sceneName}");
        SceneManager.LoadScene(sceneName);
    }

    void Update()
    {
        // Escape only returns from the instructions panel; on the main panel it does nothing here.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (instructionsPanel != null && instructionsPanel.activeSelf)
            {
                ShowMainMenu();
            }
        }
    }
}
