/*
 * Moves the game from one day scene to the next when a UI button is clicked. Start finds the
 * button and its label if unassigned, derives a position in dayScenes from GameManager's current
 * day, labels the button and binds TransitionToNextDay to its click. A click clears anger,
 * GameManager statistics, items and dialog state, writes the target day number into GameManager,
 * then loads the matching scene after a Build Settings name check. Editor context menus rebuild
 * the default list or log which listed scenes are in the build.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class DayTransitionButton : MonoBehaviour
{
    /// <summary>
    /// One entry per reachable day: dayNumber is written to GameManager.currentDay, sceneName must
    /// equal a scene file name in Build Settings, displayName is shown on the button.
    /// </summary>
    [System.Serializable]
    public class DayScene
    {
        public int dayNumber;
        public string sceneName;
        public string displayName;
    }

    /// <summary>
    /// The list starts at day 2 because the index is derived as currentDay minus one, so the day
    /// being played never needs its own entry.
    /// </summary>
    [Header("Список дней и сцен")]
    public List<DayScene> dayScenes = new List<DayScene>
    {
        new DayScene { dayNumber = 2, sceneName = "Day2", displayName = "День 2" },
        new DayScene { dayNumber = 3, sceneName = "Day3", displayName = "День 3" },
        new DayScene { dayNumber = 4, sceneName = "Day4", displayName = "День 4" },
        new DayScene { dayNumber = 5, sceneName = "Day5", displayName = "День 5" }
    };

    [Header("Ссылки на UI")]
    public Button nextDayButton;
    public Text buttonText;

    [Header("Автоматические настройки")]
    public bool autoFindCurrentDay = true;
    public bool updateButtonText = true;

    /// <summary>
    /// Index of the entry the next click loads, not of the day being played.
    /// </summary>
    private int currentDayIndex = 0;

    void Start()
    {
        // Автоматически ищем кнопку, если не назначена
        if (nextDayButton == null)
        {
            nextDayButton = GetComponent<Button>();
        }

        // Автоматически ищем текст, если не назначен
        if (buttonText == null && nextDayButton != null)
        {
            buttonText = nextDayButton.GetComponentInChildren<Text>();
        }

        // Определяем индекс текущего дня
        if (autoFindCurrentDay && GameManager.Instance != null)
        {
            // Example: currentDay 1 gives index 0, so the default list offers Day2; currentDay 3
            // gives index 2 and offers Day4.
            currentDayIndex = GameManager.Instance.currentDay - 1; // currentDay начинается с 1, индекс с 0
            Debug.Log($"Текущий день: {GameManager.Instance.currentDay}, индекс: {currentDayIndex}");
        }

        // Настраиваем кнопку
        UpdateButtonUI();
        if (nextDayButton != null)
        {
            // RemoveAllListeners drops only listeners added from script; persistent ones set in
            // the inspector still fire.
            nextDayButton.onClick.RemoveAllListeners();
            nextDayButton.onClick.AddListener(TransitionToNextDay);
            Debug.Log("Кнопка перехода на следующий день настроена");
        }
    }

    void UpdateButtonUI()
    {
        // Outside the list's range, for example after the last day, nothing changes and the label
        // keeps its previous text.
        if (dayScenes.Count > 0 && currentDayIndex >= 0 && currentDayIndex < dayScenes.Count)
        {
            DayScene currentDay = dayScenes[currentDayIndex];
            
            // Обновляем текст кнопки
            if (updateButtonText && buttonText != null)
            {
                buttonText.text = $"Следующий: {currentDay.displayName}";
            }

            // Логируем информацию
            Debug.Log($"Следующий день: {currentDay.displayName} ({currentDay.sceneName})");
        }
    }

    void TransitionToNextDay()
    {
        if (dayScenes.Count == 0)
        {
            Debug.LogError("Список дней пуст! Добавьте сцены в инспекторе.");
            return;
        }

        // Проверяем, есть ли еще дни
        if (currentDayIndex >= dayScenes.Count)
        {
            Debug.Log("Все дни пройдены! Это конец игры.");
            return;
        }

        // The entry at the current index is the day being entered; the index moves on only after
        // the load call.
        DayScene nextDay = dayScenes[currentDayIndex];
        Debug.Log($"=== ПЕРЕХОД НА {nextDay.displayName.ToUpper()} ===");

        // Сброс всех состояний
        ResetAllManagers();

        // Обновляем GameManager для новой сцены
        if (GameManager.Instance != null)
        {
            // ResetAllManagers has already run and kept the old day, so writing dayNumber here
            // gives the new scene the next day with zeroed statistics.
            GameManager.Instance.currentDay = nextDay.dayNumber;
            GameManager.Instance.interactionsToday = 0;
            Debug.Log($"GameManager обновлен: день {GameManager.Instance.currentDay}");
        }

        // Загружаем новую сцену
        LoadScene(nextDay.sceneName);

        // Переходим к следующему дню
        currentDayIndex++;
    }

    void ResetAllManagers()
    {
        // Сброс AngerManager
        if (AngerManager.Instance != null)
        {
            AngerManager.Instance.ResetAnger();
            Debug.Log("AngerManager сброшен");
        }

        // Сброс GameManager статистики (но не день!)
        if (GameManager.Instance != null)
        {
            // The day is saved and written back around the resets, so currentDay ends as it
            // started.
            int currentDayBackup = GameManager.Instance.currentDay;
            GameManager.Instance.correctFines = 0;
            GameManager.Instance.wrongFines = 0;
            GameManager.Instance.totalMoney = 0;
            GameManager.Instance.interactionsToday = 0;
            GameManager.Instance.currentDay = currentDayBackup;
            
            // Сбрасываем предметы
            for (int i = 0; i < GameManager.Instance.hasItem.Length; i++)
            {
                GameManager.Instance.hasItem[i] = false;
            }
            
            Debug.Log($"GameManager статистика сброшена");
        }

        // Сброс DialogManager
        if (DialogManager.Instance != null)
        {
            DialogManager.Instance.ResetDialogState();
            Debug.Log("DialogManager сброшен");
        }
    }

    /// <summary>
    /// Empty names and names missing from Build Settings are logged and nothing loads; otherwise
    /// time scale is restored and the cursor locked and hidden first.
    /// </summary>
    void LoadScene(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("Имя сцены пустое!");
            return;
        }

        // Проверяем, существует ли сцена
        if (!SceneExists(sceneName))
        {
            Debug.LogError($"Сцена '{sceneName}' не найдена!");
            return;
        }

        // Сбрасываем тайм-скейл и курсор
        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        Debug.Log($"Загружаем сцену: {sceneName}");
        SceneManager.LoadScene(sceneName);
    }

    bool SceneExists(string sceneName)
    {
        // Matches by file name only: an entry such as Assets/Scenes/Day2.unity becomes Day2 before
        // an exact, case-sensitive comparison.
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
            string sceneFileName = System.IO.Path.GetFileNameWithoutExtension(scenePath);
            
            if (sceneFileName == sceneName)
            {
                return true;
            }
        }
        return false;
    }

    // Контекстное меню для автоматического добавления сцен
    [ContextMenu("Найти все сцены Day* в проекте")]
    public void FindAllDayScenes()
    {
        // Replaces the whole list, including inspector edits, with the four entries Day2 to Day5.
        dayScenes.Clear();
        
        // Автоматически добавляем сцены Day2-Day5
        for (int i = 2; i <= 5; i++)
        {
            dayScenes.Add(new DayScene
            {
                dayNumber = i,
                sceneName = $"Day{i}",
                displayName = $"День {i}"
            });
        }
        
        Debug.Log($"Найдено {dayScenes.Count} дней");
        UpdateButtonUI();
    }

    // Проверка всех сцен
    [ContextMenu("Проверить все сцены")]
    public void CheckAllScenes()
    {
        Debug.Log("=== ПРОВЕРКА ВСЕХ СЦЕН ===");
        foreach (var day in dayScenes)
        {
            bool sceneExists = SceneExists(day.sceneName);
            
            if (sceneExists)
            {
                Debug.Log($"✓ {day.displayName}: {day.sceneName} - НАЙДЕНА");
            }
            else
            {
                Debug.LogError($"✗ {day.displayName}: {day.sceneName} - НЕ НАЙДЕНА");
            }
        }
    }
}
