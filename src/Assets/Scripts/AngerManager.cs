/*
 * Keeps a single anger value between 0 and 100 that survives scene loads, and mirrors it into a UI
 * slider and an icon whose sprite switches at 70. A persistent singleton hooks scene loading to
 * reset the value when a new "Day" scene is entered. After a short delay it rebinds the slider and
 * icon by searching the new scene's hierarchy. Other code raises anger gradually through
 * StartAngerIncrease and StopAngerIncrease, with Update adding rate times unscaled frame time, or
 * changes it in steps through IncreaseAnger and DecreaseAnger. Reaching 100 hands off to
 * DocumentCheckManager to show game over.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class AngerManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; every later copy destroys its own GameObject in Awake, so
    /// callers reach the surviving one through this field.
    /// </summary>
    public static AngerManager Instance;

    [Header("UI References")]
    public UnityEngine.UI.Slider angerSlider;
    public UnityEngine.UI.Image angerIcon;
    public Sprite normalIcon;
    public Sprite angryIcon;

    [Header("Settings")]
    public float baseAngerIncreaseRate = 0.5f;
    /// <summary>
    /// Units per second while a check is running; at 2 per second anger climbs from 0 to 100 in 50
    /// seconds of real time.
    /// </summary>
    public float checkAngerIncreaseRate = 2f;
    public float angerDecreaseFromItems = 30f;

    [Header("Auto-find Settings")]
    public bool autoFindReferences = true;
    public float autoFindDelay = 0.1f; // Задержка для поиска после загрузки сцены

    [Header("Reset Settings")]
    public bool resetAngerOnNewDay = true;
    /// <summary>
    /// Value written by both ResetAnger and ResetAngerForNewDay.
    /// </summary>
    public float angerResetValue = 0f;

    /// <summary>
    /// Kept in the range 0 to 100 by the increase, decrease and set methods; the slider only
    /// displays this value.
    /// </summary>
    private float currentAnger = 0f;
    private bool isIncreasing = false;
    private float currentIncreaseRate = 0f;
    /// <summary>
    /// Set once InitializeAfterSceneLoad has run, so Start skips its immediate setup if the
    /// scene-load path already did it.
    /// </summary>
    private bool isInitialized = false;

    // Сохраняем текущую сцену для отслеживания смены дней
    private string currentSceneName = "";

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Only the surviving instance subscribes to sceneLoaded, so each scene load is handled
            // once.
            DontDestroyOnLoad(gameObject);

            // Подписываемся на событие загрузки сцены
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Covers the case where no scene-load callback has initialized the manager yet, binding
    /// references without waiting for the delay.
    /// </summary>
    void Start()
    {
        // Если еще не инициализирован, инициализируем сразу
        if (!isInitialized)
        {
            InitializeAfterSceneLoad();
        }
    }

    /// <summary>
    /// Applies the Day1 reset, then the new-day reset, then schedules the delayed reference search,
    /// and finally records the scene name for the next comparison.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log($"AngerManager: сцена загружена: {scene.name}");

        // СПЕЦИАЛЬНАЯ ПРОВЕРКА для Day1 - сбрасываем всегда
        if (scene.name == "Day1")
        {
            Debug.Log($"Загружена Day1 - принудительный сброс гнева");
            // Day1 is reset on every load regardless of resetAngerOnNewDay, and SetAnger(0)
            // overrides angerResetValue at this step.
            ResetAnger();

            // Также устанавливаем в 0 для гарантии
            SetAnger(0f);
        }

        // Логика сброса гнева при смене дня (для всех сцен)
        Debug.Log($"AngerManager: сцена загружена: {scene.name}");

        // Определяем, нужно ли сбрасывать гнев
        if (resetAngerOnNewDay && ShouldResetAngerForScene(scene.name))
        {
            // For Day1 entered from another scene, this second reset runs after the SetAnger(0)
            // above, so the value ends at angerResetValue.
            Debug.Log($"Сбрасываем гнев для сцены: {scene.name}");
            ResetAngerForNewDay();
        }

        // Если включен автопоиск, ждем немного и ищем
        if (autoFindReferences)
        {
            // The reset above has already changed currentAnger, so the slider found after the
            // delay is given the reset value.
            StartCoroutine(InitializeAfterDelay());
        }

        // Must be recorded after the reset check, because ShouldResetAngerForScene compares the
        // incoming name with the previous scene's.
        currentSceneName = scene.name;
    }

    // Определяем, нужно ли сбрасывать гнев для сцены
    private bool ShouldResetAngerForScene(string sceneName)
    {
        // Сбрасываем гнев для всех дней (Day1, Day2, Day3...)
        // Исключаем первый запуск, когда currentSceneName пустой

        if (sceneName != currentSceneName)
        {
            // An empty previous name means no load has been recorded yet. Example: first "Day1"
            // after "" gives false; "Day2" after "Day1" gives true; "Day2" after "Day2" gives
            // false because the names match.
            if (sceneName == "Day1" && string.IsNullOrEmpty(currentSceneName))
            {
                // Первый запуск Day1
                return false;
            }

            // Для всех новых дней сбрасываем
            if (sceneName.StartsWith("Day"))
            {
                // Any name beginning with "Day" counts as a day; other scenes never trigger this
                // reset.
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same state changes as ResetAnger; if the slider is not bound yet, the later InitializeUI
    /// writes the reset value into it.
    /// </summary>
    private void ResetAngerForNewDay()
    {
        Debug.Log("=== СБРОС ГНЕВА ДЛЯ НОВОГО ДНЯ ===");
        Debug.Log($"Текущий гнев перед сбросом: {currentAnger}");

        currentAnger = angerResetValue;
        isIncreasing = false;
        currentIncreaseRate = baseAngerIncreaseRate;

        // Обновляем UI если возможно
        if (angerSlider != null)
        {
            angerSlider.value = currentAnger;
            Debug.Log($"Слайдер обновлен: {angerSlider.value}");
        }
        else
        {
            Debug.LogWarning("Слайдер еще не найден, будет обновлен при инициализации");
        }

        // Сбрасываем иконку на нормальную
        if (angerIcon != null && normalIcon != null)
        {
            angerIcon.sprite = normalIcon;
            Debug.Log("Иконка сброшена на нормальную");
        }

        Debug.Log($"Гнев сброшен на {currentAnger}");
        Debug.Log("=== СБРОС ЗАВЕРШЕН ===");
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so while Time.timeScale is 0 the search waits until time
    /// runs again.
    /// </summary>
    IEnumerator InitializeAfterDelay()
    {
        // Ждем немного чтобы все объекты успели инициализироваться
        yield return new WaitForSeconds(autoFindDelay);
        InitializeAfterSceneLoad();
    }

    /// <summary>
    /// Runs from Start and again after each scene load: searches when enabled, pushes the current
    /// value and icon into the UI, then marks the manager initialized.
    /// </summary>
    void InitializeAfterSceneLoad()
    {
        Debug.Log("Инициализация AngerManager после загрузки сцены");

        if (autoFindReferences)
        {
            AutoFindAllReferences();
        }

        InitializeUI();
        isInitialized = true;

        Debug.Log("AngerManager инициализирован");
    }

    /// <summary>
    /// Takes the Canvas that FindObjectOfType returns and searches it depth-first for
    /// "Anger_Panel", binding direct children named "Anger_Slider" and "Anger_Icon". If that canvas
    /// has no such panel, it falls back to GameObject.Find, which only sees active objects.
    /// </summary>
    void AutoFindAllReferences()
    {
        Debug.Log("=== АВТОПОИСК ССЫЛОК ANGER MANAGER ===");

        // 1. Ищем Canvas в сцене
        Canvas canvas = FindObjectOfType<Canvas>();
        // With no Canvas at all, it returns before the slider check and leaves earlier references
        // untouched.
        if (canvas == null)
        {
            Debug.LogWarning("Canvas не найден в сцене!");
            return;
        }

        // 2. Ищем Anger_Panel
        Transform angerPanelTransform = FindObjectByName(canvas.transform, "Anger_Panel");
        if (angerPanelTransform != null)
        {
            GameObject angerPanel = angerPanelTransform.gameObject;
            Debug.Log($"Найден Anger_Panel: {angerPanel.name}");

            // Ищем Slider и Icon внутри панели
            foreach (Transform child in angerPanel.transform)
            {
                // A slider from an unloaded scene compares equal to null under Unity's overloaded
                // equality, so a new scene's slider replaces it while a live one is kept.
                if (child.name == "Anger_Slider" && angerSlider == null)
                {
                    angerSlider = child.GetComponent<UnityEngine.UI.Slider>();
                    if (angerSlider != null)
                    {
                        Debug.Log($"Найден Anger_Slider: {angerSlider.name}");
                        // Сразу устанавливаем слайдер в текущее значение
                        angerSlider.value = currentAnger;
                        Debug.Log($"Установлено значение слайдера: {angerSlider.value}");
                    }
                }
                else if (child.name == "Anger_Icon" && angerIcon == null)
                {
                    angerIcon = child.GetComponent<UnityEngine.UI.Image>();
                    Debug.Log($"Найден Anger_Icon: {angerIcon != null}");
                }
            }
        }
        else
        {
            // Пробуем альтернативные варианты поиска
            GameObject angerPanel = GameObject.Find("Anger_Panel");
            // Unlike the branch above, this path overwrites existing references whenever a
            // matching child is found.
            if (angerPanel != null)
            {
                Debug.Log("Anger_Panel найден через GameObject.Find");

                // Ищем slider
                Transform sliderTransform = angerPanel.transform.Find("Anger_Slider");
                if (sliderTransform != null)
                {
                    angerSlider = sliderTransform.GetComponent<UnityEngine.UI.Slider>();
                    if (angerSlider != null)
                    {
                        angerSlider.value = currentAnger;
                        Debug.Log($"Установлено значение слайдера (через Find): {angerSlider.value}");
                    }
                }

                // Ищем icon
                Transform iconTransform = angerPanel.transform.Find("Anger_Icon");
                if (iconTransform != null)
                {
                    angerIcon = iconTransform.GetComponent<UnityEngine.UI.Image>();
                }
            }
        }

        // 3. Проверяем что слайдер установлен
        if (angerSlider != null)
        {
            Debug.Log($"Настройки слайдера: Min={angerSlider.minValue}, Max={angerSlider.maxValue}, Value={angerSlider.value}");

            // Убедимся, что max value = 100
            if (angerSlider.maxValue != 100f)
            {
                Debug.LogWarning($"Максимальное значение слайдера должно быть 100, а не {angerSlider.maxValue}");
                // The value is written after the maximum is fixed, because the slider clamps its
                // value to its range; with a maximum of 1, anger 40 would show as 1.
                angerSlider.maxValue = 100f;
            }

            // Принудительно ставим текущее значение
            angerSlider.value = currentAnger;
            Debug.Log($"Окончательное значение слайдера: {angerSlider.value}");
        }
        else
        {
            Debug.LogError("Anger_Slider не найден после поиска!");
        }

        Debug.Log("=== АВТОПОИСК ЗАВЕРШЕН ===");
    }

    /// <summary>
    /// Checks each child's name before descending into it and returns the first match; the parent
    /// itself is never compared, and null means no descendant has the name.
    /// </summary>
    private Transform FindObjectByName(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child;
            }

            // Рекурсивно ищем в дочерних объектах
            Transform found = FindObjectByName(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private void InitializeUI()
    {
        if (angerSlider != null)
        {
            // ВАЖНО: Устанавливаем слайдер в текущее значение при инициализации
            angerSlider.value = currentAnger;

            // Убедимся, что max value = 100
            if (angerSlider.maxValue != 100f)
            {
                angerSlider.maxValue = 100f;
                Debug.Log("Исправлено максимальное значение слайдера на 100");
            }

            Debug.Log($"AngerSlider инициализирован: значение = {angerSlider.value}");
        }
        else
        {
            Debug.LogError("AngerSlider не найден при инициализации UI!");
        }

        if (angerIcon != null)
        {
            // Устанавливаем правильную иконку
            if (currentAnger >= 70f && angryIcon != null)
            {
                // At exactly 70 the angry sprite is used, matching the >= 70 test in
                // IncreaseAnger.
                angerIcon.sprite = angryIcon;
            }
            else if (normalIcon != null)
            {
                angerIcon.sprite = normalIcon;
            }
            Debug.Log($"AngerIcon инициализирован: sprite = {angerIcon.sprite?.name}");
        }
    }

    void Update()
    {
        // Анимация увеличения гнева
        if (isIncreasing)
        {
            // Unscaled time keeps anger rising even while Time.timeScale is 0. Example: at 2 per
            // second with 0.5 s between frames, one frame adds 1.
            IncreaseAnger(currentIncreaseRate * Time.unscaledDeltaTime);
        }
    }

    /// <summary>
    /// Repeated calls do not stack; they only set the same rate again.
    /// </summary>
    public void StartAngerIncrease()
    {
        currentIncreaseRate = checkAngerIncreaseRate;
        isIncreasing = true;
        Debug.Log("Гнев начал увеличиваться");
    }

    public void StopAngerIncrease()
    {
        isIncreasing = false;
        currentIncreaseRate = baseAngerIncreaseRate;
        Debug.Log("Увеличение гнева остановлено");
    }

    /// <summary>
    /// The sprite changes only when the value crosses 70. Example: 69.9 plus 0.2 gives 70.1, so the
    /// angry sprite is set once and later increases leave it alone. While an increase keeps running
    /// at 100, every frame calls ShowGameOver, which relies on its own guard against repeats.
    /// </summary>
    public void IncreaseAnger(float amount)
    {
        float oldAnger = currentAnger;
        currentAnger += amount;

        // Ограничиваем максимальное значение гнева
        if (currentAnger > 100f)
        {
            currentAnger = 100f;
            Debug.Log($"Гнев достиг максимума: {currentAnger}");
        }

        // Обновляем слайдер
        if (angerSlider != null)
        {
            angerSlider.value = currentAnger;
            Debug.Log($"Слайдер обновлен после увеличения: {angerSlider.value}");
        }
        else
        {
            Debug.LogWarning("AngerSlider равен null при увеличении гнева!");
        }

        // Обновляем иконку
        if (angerIcon != null)
        {
            // The downward branch applies only to a negative amount, since positive amounts cannot
            // lower the value.
            if (oldAnger < 70f && currentAnger >= 70f)
            {
                if (angryIcon != null)
                {
                    angerIcon.sprite = angryIcon;
                    Debug.Log("Волк стал злым!");
                }
            }
            else if (oldAnger >= 70f && currentAnger < 70f)
            {
                if (normalIcon != null)
                {
                    angerIcon.sprite = normalIcon;
                    Debug.Log("Волк успокоился");
                }
            }
        }

        // Проверяем Game Over при достижении 100%
        if (currentAnger >= 100f)
        {
            ShowGameOver();
        }

        Debug.Log($"Гнев увеличен на {amount}: {oldAnger} -> {currentAnger}");
    }

    /// <summary>
    /// The floor is 0: 80 minus 30 gives 50, and 10 minus 30 gives 0. The normal sprite is set on
    /// every call that leaves the value below 70, not only on crossing.
    /// </summary>
    public void DecreaseAnger(float amount)
    {
        float oldAnger = currentAnger;
        currentAnger = Mathf.Max(0f, currentAnger - amount);

        // Обновляем слайдер
        if (angerSlider != null)
        {
            angerSlider.value = currentAnger;
            Debug.Log($"Слайдер обновлен после уменьшения: {angerSlider.value}");
        }

        // Обновляем иконку
        if (currentAnger < 70f && angerIcon != null && normalIcon != null)
        {
            angerIcon.sprite = normalIcon;
            Debug.Log($"Гнев уменьшен на {amount}. Текущий уровень: {currentAnger}");
        }

        Debug.Log($"Гнев уменьшен: {oldAnger} -> {currentAnger}");
    }

    public void UseAngerReductionItem(float reductionAmount)
    {
        DecreaseAnger(reductionAmount);
    }

    private void ShowGameOver()
    {
        // The fallback panel search runs only when no DocumentCheckManager instance exists, not
        // when one reports game over already active.
        if (DocumentCheckManager.Instance != null && !DocumentCheckManager.Instance.IsGameOverActive())
        {
            DocumentCheckManager.Instance.ShowGameOver();
        }
        else if (DocumentCheckManager.Instance == null)
        {
            // Если DocumentCheckManager не найден, показываем запасной Game Over
            Debug.LogError("DocumentCheckManager.Instance равен null!");
            GameObject gameOverPanel = GameObject.Find("GameOver_Panel");
            if (gameOverPanel != null && !gameOverPanel.activeSelf)
            {
                gameOverPanel.SetActive(true);
                Time.timeScale = 0f;
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
    }

    // Полный сброс гнева
    public void ResetAnger()
    {
        // Called from OnSceneLoaded for Day1 before the new scene's slider is bound, so the slider
        // write may be skipped here.
        Debug.Log("=== ПОЛНЫЙ СБРОС ГНЕВА ===");
        currentAnger = angerResetValue;
        isIncreasing = false;
        currentIncreaseRate = baseAngerIncreaseRate;

        if (angerSlider != null)
        {
            angerSlider.value = currentAnger;
            Debug.Log($"Слайдер сброшен на {angerSlider.value}");
        }
        else
        {
            Debug.LogWarning("AngerSlider равен null при сбросе!");
        }

        if (angerIcon != null && normalIcon != null)
        {
            angerIcon.sprite = normalIcon;
            Debug.Log("Иконка сброшена на нормальную");
        }

        Debug.Log($"AngerManager сброшен. Гнев: {currentAnger}");
    }

    // Установить гнев вручную (для тестирования)
    public void SetAnger(float value)
    {
        // Writes only the value and the slider; the icon is left as it was and ShowGameOver is not
        // called.
        currentAnger = Mathf.Clamp(value, 0f, 100f);

        if (angerSlider != null)
        {
            angerSlider.value = currentAnger;
            Debug.Log($"Гнев установлен вручную: {currentAnger}");
        }
        else
        {
            Debug.LogWarning($"Не могу установить гнев {value}: слайдер равен null");
        }
    }

    public float GetCurrentAnger()
    {
        return currentAnger;
    }

    /// <summary>
    /// These editor context-menu entries log state or set the value through SetAnger.
    /// </summary>
    [ContextMenu("Проверить состояние AngerManager")]
    public void CheckState()
    {
        Debug.Log("=== СОСТОЯНИЕ ANGERMANAGER ===");
        Debug.Log($"Гнев: {currentAnger}/100");
        Debug.Log($"Увеличивается: {isIncreasing}");
        Debug.Log($"Скорость увеличения: {currentIncreaseRate}");
        Debug.Log($"AngerSlider: {angerSlider != null} (значение: {angerSlider?.value})");
        Debug.Log($"AngerIcon: {angerIcon != null}");
        Debug.Log($"Нормальная иконка: {normalIcon != null}");
        Debug.Log($"Злая иконка: {angryIcon != null}");
        Debug.Log($"Сбрасывать при новом дне: {resetAngerOnNewDay}");
        Debug.Log($"Значение сброса: {angerResetValue}");
        Debug.Log($"Текущая сцена: " + currentSceneName);
        Debug.Log($"Инициализирован: {isInitialized}");
        Debug.Log("=== КОНЕЦ ПРОВЕРКИ ===");
    }

    [ContextMenu("Сбросить гнев на 0")]
    public void ResetAngerToZero()
    {
        SetAnger(0f);
    }

    [ContextMenu("Установить гнев на 50")]
    public void SetAngerToFifty()
    {
        SetAnger(50f);
    }

    [ContextMenu("Установить гнев на 100 (Game Over)")]
    public void SetAngerToMax()
    {
        SetAnger(100f);
    }
}
