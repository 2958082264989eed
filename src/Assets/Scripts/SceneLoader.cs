/*
 * Loads a named scene from a button click or from code, after optional resets. Start binds
 * LoadTargetScene to the assigned button or to a Button on this object; LoadTargetScene runs
 * PrepareForSceneLoad, which applies the resets the flags enable, then LoadScene, which checks the
 * name against Build Settings before loading. The LoadDay methods and ForceLoadScene overwrite
 * sceneToLoad first, and the context menus check or list build scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour
{
    [Header("Настройки загрузки сцены")]
    [Tooltip("Имя сцены для загрузки (должно быть в Build Settings)")]
    public string sceneToLoad = "Day2";
    
    [Header("Ссылка на кнопку")]
    [Tooltip("Если не назначена, будет использована кнопка на этом объекте")]
    public Button targetButton;
    
    /// <summary>
    /// By default anger is reset and GameManager state is kept; the two flags act independently.
    /// </summary>
    [Header("Настройки сброса")]
    [Tooltip("Сбрасывать ли гнев при загрузке сцены")]
    public bool resetAnger = true;
    
    [Tooltip("Сбрасывать ли состояние игры при загрузке сцены")]
    public bool resetGameState = false;
    
    [Header("Дополнительные настройки")]
    [Tooltip("Сбрасывать время при загрузке сцены")]
    public bool resetTimeScale = true;
    
    [Tooltip("Блокировать ли курсор после загрузки сцены")]
    public bool lockCursor = true;

    void Start()
    {
        // Автоматически ищем кнопку, если не назначена
        if (targetButton == null)
        {
            targetButton = GetComponent<Button>();
        }

        // Подписываемся на событие нажатия кнопки
        if (targetButton != null)
        {
            // RemoveAllListeners clears only script-added listeners; handlers set on the button in
            // the inspector still run.
            targetButton.onClick.RemoveAllListeners();
            targetButton.onClick.AddListener(LoadTargetScene);
            
            Debug.Log($"Кнопка '{targetButton.name}' настроена на загрузку сцены: {sceneToLoad}");
        }
        else
        {
            Debug.LogWarning("SceneLoader: Кнопка не найдена! Добавьте компонент Button или назначьте кнопку в инспекторе");
        }
    }

    // Метод для загрузки целевой сцены
    public void LoadTargetScene()
    {
        // Resets happen before LoadScene checks the name, so they apply even when the load is then
        // refused.
        Debug.Log("=== НАЧАТА ЗАГРУЗКА СЦЕНЫ ===");
        Debug.Log($"Целевая сцена: {sceneToLoad}");
        
        // Подготавливаем состояние перед загрузкой
        PrepareForSceneLoad();
        
        // Загружаем сцену
        LoadScene(sceneToLoad);
    }

    // Метод для загрузки указанной сцены
    public void LoadScene(string sceneName)
    {
        // Проверяем, указана ли сцена для загрузки
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("SceneLoader: Имя сцены не указано!");
            return;
        }

        // Calling LoadScene directly skips PrepareForSceneLoad, so no reset is made.
        Debug.Log($"Попытка загрузки сцены: {sceneName}");

        // Проверяем существование сцены в Build Settings
        if (!SceneExists(sceneName))
        {
            Debug.LogError($"SceneLoader: Сцена '{sceneName}' не найдена в Build Settings!");
            ShowAvailableScenes();
            return;
        }

        // Загружаем сцену напрямую
        SceneManager.LoadScene(sceneName);
        // SceneManager.LoadScene finishes in the next frame, so this log still runs in the current
        // scene.
        Debug.Log($"SceneLoader: Загрузка сцены '{sceneName}'...");
    }

    // Подготовка состояния перед загрузкой сцены
    void PrepareForSceneLoad()
    {
        // Сбрасываем гнев если нужно
        if (resetAnger && AngerManager.Instance != null)
        {
            AngerManager.Instance.ResetAnger();
            Debug.Log("SceneLoader: Гнев сброшен");
        }

        // Сбрасываем состояние игры если нужно
        if (resetGameState && GameManager.Instance != null)
        {
            GameManager.Instance.ResetGameState();
            Debug.Log("SceneLoader: Состояние игры сброшено");
        }

        // Сбрасываем время
        if (resetTimeScale)
        {
            // Restores normal speed, for example after a pause that set timeScale to 0.
            Time.timeScale = 1f;
            Debug.Log("SceneLoader: Время сброшено");
        }

        // Настраиваем курсор
        if (lockCursor)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            Debug.Log("SceneLoader: Курсор заблокирован");
        }
    }

    // Проверка существования сцены в Build Settings
    bool SceneExists(string sceneName)
    {
        // Compares the file name without folder or extension, exactly and case-sensitively.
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

    // Показать все доступные сцены (для отладки)
    void ShowAvailableScenes()
    {
        Debug.Log("SceneLoader: Доступные сцены в Build Settings:");
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
            string sceneFileName = System.IO.Path.GetFileNameWithoutExtension(scenePath);
            Debug.Log($"  {i}: {sceneFileName}");
        }
    }

    // Методы для прямого вызова из кода
    public void LoadDay2()
    {
        // The new name stays in sceneToLoad, so later button clicks load this day too.
        sceneToLoad = "Day2";
        LoadTargetScene();
    }

    public void LoadDay3()
    {
        sceneToLoad = "Day3";
        LoadTargetScene();
    }

    public void LoadDay4()
    {
        sceneToLoad = "Day4";
        LoadTargetScene();
    }

    public void LoadDay5()
    {
        sceneToLoad = "Day5";
        LoadTargetScene();
    }

    // Метод для загрузки произвольной сцены - для отладки
    public void ForceLoadScene(string sceneName)
    {
        // Null or empty names are ignored without a log; otherwise this matches LoadTargetScene
        // minus its opening logs.
        if (!string.IsNullOrEmpty(sceneName))
        {
            sceneToLoad = sceneName;
            PrepareForSceneLoad();
            LoadScene(sceneName);
        }
    }

    // Контекстное меню для тестирования
    [ContextMenu("Загрузить указанную сцену")]
    public void LoadSceneFromInspector()
    {
        LoadTargetScene();
    }

    [ContextMenu("Проверить существование сцены")]
    public void CheckSceneExistence()
    {
        // Checks the current sceneToLoad, which LoadDay and ForceLoadScene may have changed.
        if (SceneExists(sceneToLoad))
        {
            Debug.Log($"✓ Сцена '{sceneToLoad}' найдена в Build Settings");
        }
        else
        {
            Debug.LogError($"✗ Сцена '{sceneToLoad}' не найдена в Build Settings");
            ShowAvailableScenes();
        }
    }

    [ContextMenu("Показать все доступные сцены")]
    public void ShowAllScenes()
    {
        ShowAvailableScenes();
    }
}
