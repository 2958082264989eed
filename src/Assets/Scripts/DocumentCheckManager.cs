/*
 * Runs the document inspection screen that follows a dialog: it shows the NPC's portrait and
 * document, pauses time and frees the cursor, and waits for the player to release or fine.
 * MakeDecision checks the choice against the NPC's validity flag and pays money through
 * GameManager when the choice is right or raises anger through AngerManager when it is wrong.
 * CloseDocumentCheck then resumes time, locks the cursor, stops the anger growth and reports the
 * interaction as complete. The manager also owns the game-over panel, whose restart button reloads
 * the "Day1" scene, and after each scene load it looks up its UI again and rebinds the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class DocumentCheckManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; DialogManager and other scripts reach the manager
    /// through it.
    /// </summary>
    public static DocumentCheckManager Instance;

    [Header("UI References")]
    public GameObject documentCheckUI;
    public Image npcLiveImageUI;
    public Image documentImageUI;
    public Button releaseButton;
    public Button fineButton;

    [Header("Game Over")]
    public GameObject gameOverUI;
    public Button restartButton;
    public TMP_Text gameOverText;

    [Header("Auto-find Settings")]
    public bool autoFindReferences = true;
    public float autoFindDelay = 0.1f;
    
    /// <summary>
    /// The NPC under inspection, set by OpenDocumentCheck; isChecking makes MakeDecision ignore
    /// clicks when no check is open.
    /// </summary>
    private RabbitNPC currentNPC;
    private bool isChecking = false;
    /// <summary>
    /// Lets Start skip setup when a scene-load callback has already run it.
    /// </summary>
    private bool isInitialized = false;

    void Awake()
    {
        if (Instance == null) 
        { 
            Instance = this; 
            // Only the surviving instance persists across scenes and subscribes to sceneLoaded.
            DontDestroyOnLoad(gameObject);
            
            // Подписываемся на событие загрузки сцены
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        } 
        else 
        {
            // A duplicate placed in a later scene removes itself.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Инициализация если DontDestroyOnLoad уже сработал
        if (!isInitialized)
        {
            // Fallback for when no delayed scene-load setup has finished before Start.
            InitializeAfterSceneLoad();
        }
    }

    /// <summary>
    /// Unlike DialogManager, nothing is reset here; the manager only looks up its references again,
    /// and only when autoFindReferences is on.
    /// </summary>
    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        Debug.Log("DocumentCheckManager: сцена загружена: " + scene.name);
        
        // Ищем UI элементы в новой сцене
        if (autoFindReferences)
        {
            StartCoroutine(InitializeAfterDelay());
        }
    }

    System.Collections.IEnumerator InitializeAfterDelay()
    {
        // Ждем немного, чтобы Canvas успел загрузиться
        yield return new WaitForSeconds(autoFindDelay);
        // WaitForSeconds uses scaled time, so this waits only while Time.timeScale is above zero.
        InitializeAfterSceneLoad();
    }

    /// <summary>
    /// The order matters: references are found first, then panels are hidden, then listeners are
    /// attached to whichever buttons were found.
    /// </summary>
    void InitializeAfterSceneLoad()
    {
        Debug.Log("Инициализация DocumentCheckManager после загрузки сцены");

        if (autoFindReferences)
        {
            AutoFindAllReferences();
        }
        InitializeUI();
        SetupButtons();
        isInitialized = true;
        
        Debug.Log("DocumentCheckManager инициализирован");
    }

    /// <summary>
    /// A panel found by name replaces the stored panel reference, while child components are taken
    /// only from the panel's direct children and only into fields that are still null. The switch
    /// ignores child names it does not list.
    /// </summary>
    void AutoFindAllReferences()
    {
        Debug.Log("=== АВТОПОИСК ССЫЛОК DOCUMENTCHECK MANAGER ===");

        // Ищем Canvas в сцене
        Canvas sceneCanvas = FindObjectOfType<Canvas>();
        // Without a canvas nothing is searched, including the scene-wide fallbacks further down.
        if (sceneCanvas == null)
        {
            Debug.LogWarning("Canvas не найден в сцене!");
            return;
        }

        // Ищем DocumentCheck_Panel
        Transform documentPanel = FindObjectByName(sceneCanvas.transform, "DocumentCheck_Panel");
        if (documentPanel != null)
        {
            documentCheckUI = documentPanel.gameObject;
            Debug.Log("Найден DocumentCheck_Panel: " + documentCheckUI.name);

            // Ищем элементы внутри DocumentCheck_Panel
            foreach (Transform child in documentPanel)
            {
                switch (child.name)
                {
                    case "NPC_LiveImage":
                        if (npcLiveImageUI == null)
                        {
                            npcLiveImageUI = child.GetComponent<Image>();
                            Debug.Log("Найден NPC_LiveImage: " + (npcLiveImageUI != null));
                        }
                        break;
                    case "Document_Image":
                        if (documentImageUI == null)
                        {
                            documentImageUI = child.GetComponent<Image>();
                            Debug.Log("Найден Document_Image: " + (documentImageUI != null));
                        }
                        break;
                    case "Release_Button":
                        if (releaseButton == null)
                        {
                            releaseButton = child.GetComponent<Button>();
                            Debug.Log("Найден Release_Button: " + (releaseButton != null));
                        }
                        break;
                    case "Fine_Button":
                        if (fineButton == null)
                        {
                            fineButton = child.GetComponent<Button>();
                            Debug.Log("Найден Fine_Button: " + (fineButton != null));
                        }
                        break;
                }
            }
        }

        // Ищем GameOver_Panel
        Transform gameOverPanel = FindObjectByName(sceneCanvas.transform, "GameOver_Panel");
        if (gameOverPanel != null)
        {
            gameOverUI = gameOverPanel.gameObject;
            Debug.Log("Найден GameOver_Panel: " + gameOverUI.name);

            // Ищем элементы внутри GameOver_Panel
            foreach (Transform child in gameOverPanel)
            {
                if (child.name == "Restart_Button" && restartButton == null)
                {
                    restartButton = child.GetComponent<Button>();
                    Debug.Log("Найден Restart_Button: " + (restartButton != null));
                }
                else if (child.name == "GameOver_Text" && gameOverText == null)
                {
                    gameOverText = child.GetComponent<TMP_Text>();
                    Debug.Log("Найден GameOver_Text: " + (gameOverText != null));
                }
            }
        }

        // Дополнительный поиск по всей сцене
        if (documentCheckUI == null)
        {
            // GameObject.Find only returns active objects, so these fallbacks miss inactive
            // panels.
            documentCheckUI = GameObject.Find("DocumentCheck_Panel");
        }
        
        if (gameOverUI == null)
        {
            gameOverUI = GameObject.Find("GameOver_Panel");
        }

        Debug.Log("=== АВТОПОИСК ЗАВЕРШЕН ===");
    }

    /// <summary>
    /// Depth-first search in child order that returns the first match below the parent, not the
    /// parent itself, or null if there is none.
    /// </summary>
    Transform FindObjectByName(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
                return child;

            Transform found = FindObjectByName(child, name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Both panels start hidden; they are shown only by OpenDocumentCheck and ShowGameOver.
    /// </summary>
    void InitializeUI()
    {
        if (documentCheckUI != null)
        {
            documentCheckUI.SetActive(false);
            Debug.Log("DocumentCheck_Panel скрыт");
        }
        else
        {
            Debug.LogWarning("DocumentCheck_Panel не найден!");
        }

        if (gameOverUI != null)
        {
            gameOverUI.SetActive(false);
            Debug.Log("GameOver_Panel скрыт");
        }
        else
        {
            Debug.LogWarning("GameOver_Panel не найден!");
        }
    }

    /// <summary>
    /// This runs after every scene load, so RemoveAllListeners comes before each AddListener to
    /// keep one runtime listener per button; listeners set up in the inspector are not removed by
    /// it. Release passes false and Fine passes true to MakeDecision.
    /// </summary>
    void SetupButtons()
    {
        // Настраиваем кнопки если ссылки есть
        if (releaseButton != null)
        {
            releaseButton.onClick.RemoveAllListeners();
            releaseButton.onClick.AddListener(() => MakeDecision(false));
            Debug.Log("ReleaseButton настроен");
        }
        else
        {
            Debug.LogWarning("ReleaseButton не найден!");
        }

        if (fineButton != null)
        {
            fineButton.onClick.RemoveAllListeners();
            fineButton.onClick.AddListener(() => MakeDecision(true));
            Debug.Log("FineButton настроен");
        }

        if (restartButton != null)
        {
            restartButton.onClick.RemoveAllListeners();
            restartButton.onClick.AddListener(RestartGame);
            Debug.Log("RestartButton настроен");
        }
    }

    /// <summary>
    /// A sprite is replaced only when both the Image and the NPC's sprite exist; otherwise the
    /// previous NPC's picture stays. Time is paused and the cursor freed only when the panel
    /// exists, and without the panel the method returns with isChecking already set and no anger
    /// increase.
    /// </summary>
    public void OpenDocumentCheck(RabbitNPC npc)
    {
        if (npc == null)
        {
            Debug.LogError("NPC равен null в OpenDocumentCheck!");
            return;
        }

        currentNPC = npc;
        isChecking = true;

        // Загружаем изображения
        if (npcLiveImageUI != null && npc.npcLiveImage != null)
        {
            npcLiveImageUI.sprite = npc.npcLiveImage;
        }
        else
        {
            Debug.LogWarning("npcLiveImageUI или npc.npcLiveImage равен null!");
        }

        if (documentImageUI != null && npc.documentImage != null)
        {
            documentImageUI.sprite = npc.documentImage;
        }
        else
        {
            Debug.LogWarning("documentImageUI или npc.documentImage равен null!");
        }

        // Открываем UI
        if (documentCheckUI != null)
        {
            documentCheckUI.SetActive(true);
            Time.timeScale = 0;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Debug.Log("DocumentCheck открыт");
        }
        else
        {
            Debug.LogError("DocumentCheckUI равен null!");
            return;
        }

        // Запускаем повышение гнева
        if (AngerManager.Instance != null)
        {
            // Anger rises for the whole time the screen is open, until CloseDocumentCheck stops
            // it.
            AngerManager.Instance.StartAngerIncrease();
        }
        else
        {
            Debug.LogWarning("AngerManager.Instance равен null!");
        }
    }

    /// <summary>
    /// The choice is right when fine is picked for an invalid document (100 money and one more
    /// correctFines) or release is picked for a valid one (50 money). Any other pair counts as
    /// wrong: anger goes up by 15 and then by another 10, 25 in total, and wrongFines increases.
    /// The screen always closes afterwards.
    /// </summary>
    void MakeDecision(bool choseFine)
    {
        if (!isChecking)
        {
            Debug.LogWarning("Попытка принять решение когда проверка не активна!");
            return;
        }

        if (currentNPC == null)
        {
            Debug.LogError("currentNPC равен null при принятии решения!");
            CloseDocumentCheck();
            return;
        }

        // Проверяем правильность решения
        bool isCorrect = false;
        
        // Правильно: оштрафовать недействительный документ
        if (choseFine && !currentNPC.isDocumentValid)
        {
            isCorrect = true;
            
            // Добавляем деньги через AddMoney
            if (GameManager.Instance != null)
            {
                // Rewards and counters are skipped without any log when GameManager.Instance is
                // null.
                GameManager.Instance.AddMoney(100);  // Правильное решение - награда
                GameManager.Instance.correctFines++;
                Debug.Log("Правильно оштрафован!");
            }
        }
        // Правильно: отпустить действительный документ  
        else if (!choseFine && currentNPC.isDocumentValid)
        {
            isCorrect = true;
            
            // Добавляем деньги через AddMoney
            if (GameManager.Instance != null)
            {
                GameManager.Instance.AddMoney(50);  // Правильное решение - награда
                Debug.Log("Правильно отпущен!");
            }
        }
        // Неправильно
        else
        {
            // Деньги при неправильном решении не начисляем
            
            // Увеличиваем гнев за неправильное решение
            if (AngerManager.Instance != null)
            {
                AngerManager.Instance.IncreaseAnger(15f);
            }
            else
            {
                Debug.LogWarning("AngerManager.Instance равен null при увеличении гнева!");
            }
            
            if (GameManager.Instance != null)
            {
                GameManager.Instance.wrongFines++;
            }
            
            Debug.Log("Неправильное решение!");
        }

        // Дополнительный гнев за неправильное решение
        if (!isCorrect && AngerManager.Instance != null)
        {
            // Applies to the same wrong choices as the branch above, so a wrong decision costs 15
            // + 10 = 25 anger.
            AngerManager.Instance.IncreaseAnger(10f);
        }

        // Closing also clears isChecking, so repeated clicks on a button are ignored.
        CloseDocumentCheck();
    }

    void CloseDocumentCheck()
    {
        // Cleared first, so any decision that arrives afterwards is rejected.
        isChecking = false;
        
        if (documentCheckUI != null)
        {
            documentCheckUI.SetActive(false);
            // Time is resumed and the cursor locked only when the panel exists, but the anger stop
            // and CompleteInteraction below run in every case.
            Time.timeScale = 1;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            Debug.Log("DocumentCheck закрыт");
        }

        // Останавливаем повышение гнева
        if (AngerManager.Instance != null)
        {
            AngerManager.Instance.StopAngerIncrease();
        }
        else
        {
            Debug.LogWarning("AngerManager.Instance равен null при остановке гнева!");
        }

        // Отмечаем взаимодействие как завершенное
        if (GameManager.Instance != null)
        {
            // Notifies GameManager that this NPC's interaction is finished.
            GameManager.Instance.CompleteInteraction();
        }
        else
        {
            Debug.LogWarning("GameManager.Instance равен null!");
        }
    }

    /// <summary>
    /// Time is restored before the load so the new scene does not start paused. The scene is loaded
    /// by its name, which must be in the build settings, and DialogManager resets itself through
    /// its own sceneLoaded handler.
    /// </summary>
    void RestartGame()
    {
        Debug.Log("Перезапуск игры через DocumentCheckManager");
        
        // Возвращаем нормальный ход времени
        Time.timeScale = 1;
        
        // Сбрасываем все состояние
        ResetState();
        
        // Загружаем сцену день 1 для перезапуска игры
        UnityEngine.SceneManagement.SceneManager.LoadScene("Day1");
    }

    /// <summary>
    /// The panel shows a fixed message. Time is paused and the cursor freed only when the panel
    /// exists.
    /// </summary>
    public void ShowGameOver()
    {
        if (gameOverUI != null)
        {
            gameOverUI.SetActive(true);
            Time.timeScale = 0;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            
            if (gameOverText != null)
            {
                gameOverText.text = "ВЫ ПРОИГРАЛИ!\n\nУровень гнева достиг максимума.";
            }
            
            Debug.Log("Game Over показан");
        }
        else
        {
            Debug.LogError("Game Over UI не назначен!");
        }
    }

    // Метод для проверки, активен ли GameOver (для других скриптов)
    public bool IsGameOverActive()
    {
        // activeSelf reports only the panel's own flag and ignores its parents. The by-name
        // fallback finds active objects only, so it returns true only when an active panel with
        // that name exists.
        if (gameOverUI != null)
        {
            return gameOverUI.activeSelf;
        }
        else
        {
            GameObject gameOverPanel = GameObject.Find("GameOver_Panel");
            return gameOverPanel != null && gameOverPanel.activeSelf;
        }
    }

    // Метод для сброса состояния при перезапуске
    public void ResetState()
    {
        // Hides both panels and drops the NPC; time scale and cursor state are left for the caller
        // to set.
        isChecking = false;
        currentNPC = null;
        
        if (documentCheckUI != null)
        {
            documentCheckUI.SetActive(false);
        }
        if (gameOverUI != null)
        {
            gameOverUI.SetActive(false);
        }
        
        Debug.Log("DocumentCheckManager состояние сброшено");
    }

    // Метод для отладки состояния DocumentCheckManager
    [ContextMenu("Проверить состояние DocumentCheckManager")]
    public void CheckState()
    {
        // Runs from the inspector context menu, and the game-over line can trigger a scene-wide
        // search through IsGameOverActive.
        Debug.Log("=== СОСТОЯНИЕ DOCUMENTCHECKMANAGER ===");
        Debug.Log($"Проверка активна: {isChecking}");
        Debug.Log($"NPC: {(currentNPC != null ? currentNPC.name : "null")}");
        Debug.Log($"DocumentCheckUI: {documentCheckUI != null}");
        Debug.Log($"NPC Live Image: {npcLiveImageUI != null}");
        Debug.Log($"Document Image: {documentImageUI != null}");
        Debug.Log($"Release Button: {releaseButton != null}");
        Debug.Log($"Fine Button: {fineButton != null}");
        Debug.Log($"GameOverUI: {gameOverUI != null}");
        Debug.Log($"Restart Button: {restartButton != null}");
        Debug.Log($"GameOver Text: {gameOverText != null}");
        Debug.Log($"Game Over активен: {IsGameOverActive()}");
        Debug.Log($"Инициализирован: {isInitialized}");
        Debug.Log("=== КОНЕЦ ПРОВЕРКИ ===");
    }
}
