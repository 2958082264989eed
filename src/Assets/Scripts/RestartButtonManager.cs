/*
 * Restarts the game from the Day1 scene when the assigned button is clicked. RestartGame destroys
 * the AngerManager, GameManager and DocumentCheckManager objects and clears their Instance
 * references, resets DialogManager in place, restores time scale and cursor, destroys objects
 * living outside any loaded scene, then loads Day1. A start-up hook zeroes anger if the game
 * begins in Day1, and a context menu does the same by hand.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RestartButtonManager : MonoBehaviour
{
    public Button restartButton;

    void Start()
    {
        if (restartButton != null)
        {
            restartButton.onClick.RemoveAllListeners();
            restartButton.onClick.AddListener(RestartGame);
            Debug.Log("Кнопка перезапуска настроена");
        }
        else
        {
            Debug.LogError("Кнопка restartButton не назначена!");
        }
    }

    void RestartGame()
    {
        Debug.Log("=== НАЧАТ ПЕРЕЗАПУСК ИГРЫ ===");
        
        // 1. Принудительно сбрасываем и УНИЧТОЖАЕМ AngerManager
        if (AngerManager.Instance != null)
        {
            Debug.Log($"Гнев перед сбросом: {AngerManager.Instance.GetCurrentAnger()}");
            // Destroy takes effect at the end of the frame, so Instance is cleared at once to keep
            // other code from reaching the object being removed.
            Destroy(AngerManager.Instance.gameObject);
            AngerManager.Instance = null;
            Debug.Log("AngerManager полностью уничтожен");
        }

        // 2. Принудительно сбрасываем GameManager
        if (GameManager.Instance != null)
        {
            // Reset comes before Destroy, so code still holding the object during this frame reads
            // cleared values.
            GameManager.Instance.ResetGameState();
            Debug.Log("GameManager сброшен");
            Destroy(GameManager.Instance.gameObject);
            GameManager.Instance = null;
        }

        // 3. Уничтожаем DocumentCheckManager если есть
        if (DocumentCheckManager.Instance != null)
        {
            Destroy(DocumentCheckManager.Instance.gameObject);
            DocumentCheckManager.Instance = null;
            Debug.Log("DocumentCheckManager уничтожен");
        }

        // 4. Сбрасываем DialogManager
        if (DialogManager.Instance != null)
        {
            // DialogManager is reset rather than destroyed here, though the sweep below also
            // removes it if it lives in the DontDestroyOnLoad scene.
            DialogManager.Instance.ResetDialogState();
            Debug.Log("DialogManager сброшен");
        }

        // 5. Сбрасываем время и курсор
        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // 6. Очищаем все объекты из DontDestroyOnLoad
        ClearAllDontDestroyOnLoadObjects();

        // 7. Загружаем сцену Day1
        SceneManager.LoadScene("Day1");
        
        Debug.Log("=== ПЕРЕЗАПУСК ЗАВЕРШЕН ===");
    }

    void ClearAllDontDestroyOnLoadObjects()
    {
        // Получаем все объекты с тегом DontDestroyOnLoad
        GameObject[] dontDestroyObjects = GameObject.FindGameObjectsWithTag("DontDestroyOnLoad");
        // Tagged objects go first; the second loop also catches untagged ones by their scene.
        foreach (GameObject obj in dontDestroyObjects)
        {
            Destroy(obj);
        }

        // Альтернативный способ - проверяем все объекты сцены
        foreach (GameObject obj in FindObjectsOfType<GameObject>())
        {
            if (obj.scene.buildIndex == -1) // Объекты из DontDestroyOnLoad находятся в сцене с buildIndex = -1
            {
                // FindObjectsOfType returns active objects only, so inactive ones in that scene
                // stay.
                Debug.Log($"Уничтожаем объект из DontDestroyOnLoad: {obj.name}");
                Destroy(obj);
            }
        }
    }

    // Этот метод вызывается один раз после загрузки первой сцены
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    static void OnSceneLoaded()
    {
        // Acts only when the starting scene is Day1 and an AngerManager exists, then calls
        // ResetAnger followed by SetAnger(0).
        if (SceneManager.GetActiveScene().name == "Day1")
        {
            Debug.Log("Загружена сцена Day1 - проверяем AngerManager");
            // Если после загрузки Day1 был найден старый AngerManager, сбрасываем его
            AngerManager existingManager = FindObjectOfType<AngerManager>();
            if (existingManager != null)
            {
                Debug.Log($"Найден существующий AngerManager. Гнев: {existingManager.GetCurrentAnger()}");
                existingManager.ResetAnger();
                existingManager.SetAnger(0);
                Debug.Log($"Гнев после принудительного сброса: {existingManager.GetCurrentAnger()}");
            }
        }
    }

    // Контекстное меню для тестирования
    [ContextMenu("Принудительно сбросить гнев")]
    public void ForceResetAnger()
    {
        // Same two-step zeroing as the start-up hook, usable from the inspector during play.
        if (AngerManager.Instance != null)
        {
            AngerManager.Instance.ResetAnger();
            AngerManager.Instance.SetAnger(0);
            Debug.Log($"Гнев принудительно сброшен на: {AngerManager.Instance.GetCurrentAnger()}");
        }
        else
        {
            Debug.Log("AngerManager не найден");
        }
    }
}
