/*
 * Runs one dialog at a time: it shows NPC lines with a typewriter effect and pauses game time
 * while the dialog is open. StartDialog takes the lines from the NPC's dialog data. ShowNextLine
 * advances a line index and starts the TypeText coroutine, and Update makes Space either finish
 * the current line at once or move to the next. When the lines run out, EndDialog resumes time,
 * passes the same NPC to DocumentCheckManager for its document check, and marks the NPC's dialog
 * as complete. The object survives scene loads, and on each load its state is reset and its UI
 * references are looked up again after a short delay.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class DialogManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake, and other scripts reach the manager through it; any
    /// later copy destroys itself.
    /// </summary>
    public static DialogManager Instance;

    [Header("UI References")]
    public GameObject dialogUI;
    public TextMeshProUGUI subtitleText;
    public TextMeshProUGUI speakerNameText;
    public AudioSource audioSource;

    [Header("Settings")]
    public float textSpeed = 0.05f;

    [Header("Auto-find Settings")]
    public bool autoFindReferences = true;
    public float autoFindDelay = 0.1f;

    private DialogData currentDialog;
    /// <summary>
    /// Index of the next line to show, so it is always one past the line on screen; Update relies
    /// on this when it uses currentLine - 1.
    /// </summary>
    private int currentLine;
    private RabbitNPC currentNPC;
    private Coroutine typingCoroutine;
    /// <summary>
    /// True while TypeText is revealing characters, and Space reads it to decide between skipping
    /// the reveal and advancing.
    /// </summary>
    private bool isTyping = false;
    private bool dialogActive = false;
    /// <summary>
    /// Lets Start skip setup when a scene-load callback has already run it.
    /// </summary>
    private bool isInitialized = false;

    void Awake()
    {
        if (Instance == null) 
        { 
            Instance = this; 
            // Only the surviving instance stays across scenes and subscribes to sceneLoaded, so
            // the callback is registered once.
            DontDestroyOnLoad(gameObject);
            
            // Подписываемся на событие загрузки сцены
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        } 
        else 
        {
            // A second manager, for example one placed in a scene loaded later, removes itself and
            // keeps the first one's state.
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

    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        Debug.Log("DialogManager: сцена загружена: " + scene.name);
        
        // Сброс состояния при загрузке новой сцены
        ResetDialogState();
        
        // Ищем UI элементы в новой сцене
        if (autoFindReferences)
        {
            // Setup is deferred by autoFindDelay, and WaitForSeconds counts scaled time, so the
            // wait only progresses while Time.timeScale is above zero.
            StartCoroutine(InitializeAfterDelay());
        }
    }

    System.Collections.IEnumerator InitializeAfterDelay()
    {
        // Ждем немного, чтобы Canvas успел загрузиться
        yield return new WaitForSeconds(autoFindDelay);
        InitializeAfterSceneLoad();
    }

    void InitializeAfterSceneLoad()
    {
        Debug.Log("Инициализация DialogManager после загрузки сцены");

        if (autoFindReferences)
        {
            // With autoFindReferences off, only InitializeUI runs and it works with the references
            // assigned in the inspector.
            FindUIElementsAutomatically();
        }
        
        InitializeUI();
        isInitialized = true;
        
        Debug.Log("DialogManager инициализирован");
    }

    /// <summary>
    /// Whenever a panel named Dialog_Panel is found under the canvas, dialogUI is replaced. The two
    /// text fields are filled only while they are null, and only from the panel's direct children.
    /// Any remaining gaps are then filled from a search of the whole scene by name.
    /// </summary>
    void FindUIElementsAutomatically()
    {
        Debug.Log("=== АВТОПОИСК ССЫЛОК DIALOG MANAGER ===");

        // Ищем Canvas в сцене
        Canvas sceneCanvas = FindObjectOfType<Canvas>();
        if (sceneCanvas == null)
        {
            Debug.LogWarning("Canvas не найден в сцене!");
            return;
        }

        // Ищем Dialog_Panel
        Transform dialogPanel = FindObjectByName(sceneCanvas.transform, "Dialog_Panel");
        if (dialogPanel != null)
        {
            dialogUI = dialogPanel.gameObject;
            Debug.Log("Найден Dialog_Panel: " + dialogUI.name);

            // Ищем текстовые элементы внутри Dialog_Panel
            foreach (Transform child in dialogPanel)
            {
                if (child.name == "Subtitle_Text" && subtitleText == null)
                {
                    subtitleText = child.GetComponent<TextMeshProUGUI>();
                    Debug.Log("Найден Subtitle_Text: " + (subtitleText != null));
                }
                else if (child.name == "SpeakerName_Text" && speakerNameText == null)
                {
                    speakerNameText = child.GetComponent<TextMeshProUGUI>();
                    Debug.Log("Найден SpeakerName_Text: " + (speakerNameText != null));
                }
            }
        }

        // Дополнительный поиск по всей сцене если не нашли в Canvas
        if (dialogUI == null)
        {
            // GameObject.Find only returns active objects, so an inactive panel is not found here.
            dialogUI = GameObject.Find("Dialog_Panel");
        }
        
        if (subtitleText == null)
        {
            GameObject go = GameObject.Find("Subtitle_Text");
            if (go != null) subtitleText = go.GetComponent<TextMeshProUGUI>();
        }
        
        if (speakerNameText == null)
        {
            GameObject go = GameObject.Find("SpeakerName_Text");
            if (go != null) speakerNameText = go.GetComponent<TextMeshProUGUI>();
        }

        // Ищем AudioSource
        if (audioSource == null)
        {
            // Voice clips play from an AudioSource on the manager's own object, which is created
            // if there is none.
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
                Debug.Log("AudioSource добавлен автоматически");
            }
        }

        Debug.Log("=== АВТОПОИСК ЗАВЕРШЕН ===");
    }

    /// <summary>
    /// Searches depth-first in child order, looks into each child's subtree before that child's
    /// later siblings, and returns the first match; the parent itself is not compared, and the
    /// result is null when nothing matches.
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

    void InitializeUI()
    {
        // Скрываем диалоговое окно при старте
        if (dialogUI != null)
        {
            // The panel starts hidden and is shown only by StartDialog.
            dialogUI.SetActive(false);
            Debug.Log("Dialog UI скрыт");
        }
        else
        {
            Debug.LogError("Dialog UI не найден! Создайте панель Dialog_Panel на Canvas");
        }
    }

    /// <summary>
    /// Update keeps running while Time.timeScale is 0, so Space still works during the paused
    /// dialog.
    /// </summary>
    void Update()
    {
        // Обработка пробела в диалоге
        if (dialogActive && Input.GetKeyDown(KeyCode.Space))
        {
            if (isTyping)
            {
                // Если текст печатается, пропускаем анимацию
                if (typingCoroutine != null)
                {
                    StopCoroutine(typingCoroutine);
                }
                
                // ShowNextLine has already advanced the index, so the line being typed is
                // currentLine - 1; for example, after the first line starts, currentLine is 1 and
                // index 0 is completed.
                if (currentDialog != null && currentLine > 0 && currentLine - 1 < currentDialog.dialogLines.Length)
                {
                    DialogData.DialogLine line = currentDialog.dialogLines[currentLine - 1];
                    if (subtitleText != null)
                    {
                        subtitleText.text = line.text;
                        // The full string is already in the text field, so raising the
                        // visible-character count to its length shows everything at once.
                        subtitleText.maxVisibleCharacters = line.text.Length;
                    }
                }
                // Cleared here because the typing coroutine was stopped and will not clear it; the
                // next Space press then advances.
                isTyping = false;
            }
            else
            {
                // Следующая строка диалога
                ShowNextLine();
            }
        }
    }

    /// <summary>
    /// Opening a dialog while another is active first resets everything, which drops the previous
    /// NPC without a document check. Each null or empty check returns before dialogActive is set.
    /// </summary>
    public void StartDialog(RabbitNPC npc)
    {
        if (dialogActive)
        {
            Debug.LogWarning("Диалог уже активен! Сбрасываем состояние...");
            ResetDialogState();
        }

        if (npc == null)
        {
            Debug.LogError("NPC равен null в StartDialog!");
            return;
        }

        currentNPC = npc;
        currentDialog = npc.dialogData;
        
        if (currentDialog == null)
        {
            Debug.LogError("DialogData не назначен для NPC: " + npc.name);
            return;
        }

        if (currentDialog.dialogLines == null || currentDialog.dialogLines.Length == 0)
        {
            Debug.LogError("DialogLines пуст или равен null в DialogData!");
            return;
        }

        // Starts at index 0, and the ShowNextLine call at the end displays that line and moves the
        // index to 1.
        currentLine = 0;
        dialogActive = true;

        // Показываем UI
        if (dialogUI != null)
        {
            dialogUI.SetActive(true);
        }
        else
        {
            Debug.LogError("Dialog UI не назначен!");
            return;
        }

        // Приостанавливаем игру
        Time.timeScale = 0;

        // Показываем первую строку
        ShowNextLine();
    }

    /// <summary>
    /// A null entry is logged and skipped by recursing to the next index; reaching the end of the
    /// array, or missing dialog data, ends the dialog. The speaker name is drawn in blue when
    /// isPlayerSpeaking is set and in green otherwise.
    /// </summary>
    void ShowNextLine()
    {
        if (currentDialog == null)
        {
            Debug.LogError("currentDialog равен null в ShowNextLine!");
            EndDialog();
            return;
        }

        if (currentDialog.dialogLines == null)
        {
            Debug.LogError("dialogLines равен null в ShowNextLine!");
            EndDialog();
            return;
        }

        // Проверяем, не конец ли диалога
        if (currentLine >= currentDialog.dialogLines.Length)
        {
            EndDialog();
            return;
        }

        DialogData.DialogLine line = currentDialog.dialogLines[currentLine];

        if (line == null)
        {
            Debug.LogError($"Диалоговая строка по индексу {currentLine} равна null!");
            currentLine++;
            ShowNextLine();
            return;
        }

        // Устанавливаем имя говорящего
        if (speakerNameText != null)
        {
            // A missing speaker name shows as "Unknown", and a missing text is typed as an empty
            // string.
            speakerNameText.text = line.speakerName ?? "Unknown";
            speakerNameText.color = line.isPlayerSpeaking ? 
                new Color(0.2f, 0.6f, 1f) : new Color(0.2f, 0.8f, 0.2f);
        }

        // Останавливаем предыдущую корутину если есть
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
        }

        // Запускаем печать текста
        typingCoroutine = StartCoroutine(TypeText(line.text ?? ""));

        // Воспроизводим аудио если есть
        if (audioSource != null && line.audioClip != null)
        {
            // The previous clip is stopped before the switch, so voices never overlap; a line
            // without a clip leaves the earlier clip playing.
            audioSource.Stop();
            audioSource.clip = line.audioClip;
            audioSource.Play();
        }

        // Incremented after the line is started, which keeps the rule that currentLine points past
        // the visible line.
        currentLine++;
    }

    /// <summary>
    /// Puts the whole string into the field and then raises maxVisibleCharacters from 0 up to the
    /// length, waiting textSpeed real seconds at each step, so it runs while time is paused. For
    /// "Hi" with 0.05, i takes the values 0, 1 and 2, giving three waits of about 0.15 s in total.
    /// Without a subtitle field, isTyping is set and cleared at once.
    /// </summary>
    IEnumerator TypeText(string text)
    {
        isTyping = true;
        
        if (subtitleText != null)
        {
            subtitleText.text = "";
            subtitleText.maxVisibleCharacters = 0;
            
            subtitleText.text = text;
            
            for (int i = 0; i <= text.Length; i++)
            {
                subtitleText.maxVisibleCharacters = i;
                yield return new WaitForSecondsRealtime(textSpeed);
            }
        }
        
        isTyping = false;
    }

    /// <summary>
    /// Time is resumed here, and OpenDocumentCheck may set it to 0 again straight away. currentNPC
    /// is kept after this call, unlike in ResetDialogState.
    /// </summary>
    void EndDialog()
    {
        dialogActive = false;
        isTyping = false;
        
        // Останавливаем корутину если есть
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
            typingCoroutine = null;
        }
        
        // Скрываем UI
        if (dialogUI != null)
        {
            dialogUI.SetActive(false);
        }

        Time.timeScale = 1;

        // Открываем окно проверки документов
        if (DocumentCheckManager.Instance != null && currentNPC != null)
        {
            // The document check receives the same NPC that just finished talking.
            DocumentCheckManager.Instance.OpenDocumentCheck(currentNPC);
        }
        else
        {
            Debug.LogWarning("DocumentCheckManager.Instance или currentNPC равен null!");
        }

        // Отмечаем диалог как завершенный у NPC
        if (currentNPC != null)
        {
            // Runs after the document check has opened, whether or not it opened.
            currentNPC.CompleteDialog();
        }
    }

    // Полный сброс состояния DialogManager
    public void ResetDialogState()
    {
        // Clears everything quietly, without the document check or CompleteDialog that EndDialog
        // triggers.
        dialogActive = false;
        isTyping = false;
        currentNPC = null;
        currentDialog = null;
        currentLine = 0;
        
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
            typingCoroutine = null;
        }
        
        if (dialogUI != null)
        {
            dialogUI.SetActive(false);
        }
        
        if (audioSource != null)
        {
            audioSource.Stop();
        }
        
        Debug.Log("DialogManager: состояние полностью сброшено");
    }

    // Метод для принудительного завершения диалога (если нужно)
    public void ForceEndDialog()
    {
        // Ends through EndDialog, so the document check still opens and the NPC is still marked
        // complete.
        if (dialogActive)
        {
            Debug.Log("Принудительное завершение диалога");
            EndDialog();
        }
    }

    // Метод для проверки, активен ли диалог (для других скриптов)
    public bool IsDialogActive()
    {
        return dialogActive;
    }

    // Метод для отладки состояния DialogManager
    [ContextMenu("Проверить состояние DialogManager")]
    public void CheckState()
    {
        // Can be run from the component's context menu in the inspector to print the current
        // state.
        Debug.Log("=== СОСТОЯНИЕ DIALOGMANAGER ===");
        Debug.Log($"Диалог активен: {dialogActive}");
        Debug.Log($"Набирается текст: {isTyping}");
        Debug.Log($"Текущая строка: {currentLine}");
        Debug.Log($"Текущий NPC: {(currentNPC != null ? currentNPC.name : "null")}");
        Debug.Log($"Текущий диалог: {(currentDialog != null ? currentDialog.name : "null")}");
        Debug.Log($"DialogUI: {dialogUI != null}");
        Debug.Log($"SubtitleText: {subtitleText != null}");
        Debug.Log($"SpeakerNameText: {speakerNameText != null}");
        Debug.Log($"AudioSource: {audioSource != null}");
        Debug.Log($"Инициализирован: {isInitialized}");
        Debug.Log("=== КОНЕЦ ПРОВЕРКИ ===");
    }
}
