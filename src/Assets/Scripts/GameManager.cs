/*
 * Keeps one persistent game state across scene loads: day counter, fine statistics, money, and a
 * three-slot shop and inventory. After each scene load it waits briefly, then rebinds the UI by
 * name from the first Canvas found, hides the end-of-day and shop panels, and restores running
 * time with a locked cursor. EndDay freezes time, shows the stats and the shop, and disables the
 * player's scripts. Shop buttons call BuyItem by index, and keys 1 to 3 spend owned items. The
 * arrays shopPrices, hasItem, shopButtons and inventoryIcons are matched by index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake. Later copies destroy themselves in Awake, so other
    /// scripts reach the shared state through this field.
    /// </summary>
    public static GameManager Instance;

    [Header("Day Management")]
    public int currentDay = 1;
    public int totalDays = 5;
    public int maxInteractionsPerDay = 3;

    public GameObject endDayUI;
    public TextMeshProUGUI statsText;

    [Header("Stats")]
    public int correctFines = 0;
    public int wrongFines = 0;
    public int totalMoney = 0;
    public int interactionsToday = 0;

    [Header("Shop")]
    public GameObject shopUI;
    public Button[] shopButtons;
    /// <summary>
    /// Price for each slot index; slot i matches hasItem[i], shop button i and inventory icon i.
    /// </summary>
    public int[] shopPrices = new int[] { 50, 100, 150 };

    [Header("Inventory")]
    public bool[] hasItem = new bool[3];
    public Image[] inventoryIcons;

    [Header("Auto-find Settings")]
    public bool autoFindReferences = true;
    public float autoFindDelay = 0.1f;

    /// <summary>
    /// Set once InitializeAfterSceneLoad finishes. Start only initializes while it is still false,
    /// and ResetGameState sets it back.
    /// </summary>
    private bool isInitialized = false;

    void Awake() 
    {
        if (Instance == null) 
        {
            Instance = this; 
            DontDestroyOnLoad(gameObject);
            
            // Only the surviving instance subscribes, so each scene load triggers exactly one
            // delayed rebind.
            SceneManager.sceneLoaded += OnSceneLoaded;
        } 
        else 
        { 
            // A duplicate brought in by a newly loaded scene is removed, so the persistent
            // instance keeps its stats.
            Destroy(gameObject); 
        }
    }

    void Start()
    {
        if (!isInitialized)
        {
            InitializeAfterSceneLoad();
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log($"GameManager: Загружена сцена: {scene.name}");
        
        if (autoFindReferences)
        {
            StartCoroutine(InitializeAfterDelay());
        }
    }

    IEnumerator InitializeAfterDelay()
    {
        // The wait runs in scaled game time; with the default 0.1, the rebind runs about a tenth
        // of a second after the load.
        yield return new WaitForSeconds(autoFindDelay);
        InitializeAfterSceneLoad();
    }

    void InitializeAfterSceneLoad()
    {
        Debug.Log("GameManager: Инициализация после загрузки сцены");
        
        if (autoFindReferences)
        {
            AutoFindAllReferences();
        }
        
        InitializeUI();
        
        // Undoes any freeze left by EndDay or a game over: time runs again and the cursor returns
        // to locked first-person mode.
        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        
        isInitialized = true;
        Debug.Log("GameManager инициализирован");
    }

    void AutoFindAllReferences()
    {
        Debug.Log("GameManager: Автопоиск ссылок");
        
        // Only the first Canvas found is searched. If there is none, the fallback lookups in
        // FindMissingReferences are skipped as well.
        Canvas canvas = FindObjectOfType<Canvas>();
        if (canvas == null)
        {
            Debug.LogWarning("Canvas не найден!");
            return;
        }

        FindAllObjectsRecursive(canvas.transform);
        FindMissingReferences();
    }

    /// <summary>
    /// Walks every descendant depth-first. Panel references already set are kept, but the shop
    /// buttons are always rebuilt from the Shop_Panel children.
    /// </summary>
    void FindAllObjectsRecursive(Transform parent)
    {
        foreach (Transform child in parent)
        {
            switch (child.name)
            {
                case "EndDay_Panel":
                    if (endDayUI == null)
                    {
                        endDayUI = child.gameObject;
                        Debug.Log($"Найден EndDay_Panel: {endDayUI.name}");
                    }
                    break;
                    
                case "Shop_Panel":
                    if (shopUI == null)
                    {
                        shopUI = child.gameObject;
                        Debug.Log($"Найден Shop_Panel: {shopUI.name}");
                    }
                    FindShopButtons(child);
                    break;
                    
                case "Inventory_Panel":
                    FindInventoryIcons(child);
                    break;
            }

            if (child.childCount > 0)
            {
                FindAllObjectsRecursive(child);
            }
        }
    }

    void FindInventoryIcons(Transform inventoryPanel)
    {
        List<Image> icons = new List<Image>();
        
        foreach (Transform child in inventoryPanel)
        {
            if (child.name.StartsWith("Item") && child.name.EndsWith("_Icon"))
            {
                Image icon = child.GetComponent<Image>();
                if (icon != null)
                {
                    icons.Add(icon);
                }
            }
        }
        
        // Sorting by name lines Item1_Icon, Item2_Icon and Item3_Icon up with slots 0, 1 and 2.
        icons.Sort((a, b) => a.name.CompareTo(b.name));
        
        if (icons.Count > 0)
        {
            // Found icons replace the array only when it is empty or its first entry is missing,
            // so inspector-assigned icons are kept.
            if (inventoryIcons == null || inventoryIcons.Length == 0 || inventoryIcons[0] == null)
            {
                inventoryIcons = icons.ToArray();
            }
        }
    }

    void FindShopButtons(Transform shopPanel)
    {
        List<Button> buttons = new List<Button>();

        foreach (Transform child in shopPanel)
        {
            Button button = child.GetComponent<Button>();
            if (button != null)
            {
                // Each listener captures its own copy of the index: the first button child calls
                // BuyItem(0), the second BuyItem(1). Children without a Button take no index.
                int index = buttons.Count;
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => BuyItem(index));
                buttons.Add(button);
            }
        }

        shopButtons = buttons.ToArray();
        UpdateShopButtons();
    }

    void FindMissingReferences()
    {
        if (endDayUI == null)
        {
            // GameObject.Find only sees active objects, so these fallbacks return null for
            // inactive panels.
            endDayUI = GameObject.Find("EndDay_Panel");
        }
        
        if (shopUI == null)
        {
            shopUI = GameObject.Find("Shop_Panel");
        }
        
        if (statsText == null && endDayUI != null)
        {
            // Transform.Find with a plain name searches only the direct children of the end-day
            // panel.
            Transform statsTransform = endDayUI.transform.Find("StatsText");
            if (statsTransform != null)
            {
                statsText = statsTransform.GetComponent<TextMeshProUGUI>();
            }
        }
    }

    void InitializeUI()
    {
        if (endDayUI != null)
            endDayUI.SetActive(false);
            
        if (shopUI != null) 
            shopUI.SetActive(false);
            
        UpdateInventoryIcons();
    }

    void Update() 
    {
        if (Input.GetKeyDown(KeyCode.Alpha1)) UseItem(0);
        if (Input.GetKeyDown(KeyCode.Alpha2)) UseItem(1);
        if (Input.GetKeyDown(KeyCode.Alpha3)) UseItem(2);
    }

    /// <summary>
    /// Does nothing if no end-day panel is bound. The day counter is not advanced here;
    /// IncrementDay does that.
    /// </summary>
    public void EndDay()
    {
        if (endDayUI != null)
        {
            endDayUI.SetActive(true);
            Time.timeScale = 0f;
            
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            
            // Disables every MonoBehaviour on the player object, not only the movement ones.
            DisablePlayerControl();

            if (shopUI != null)
                shopUI.SetActive(true);

            if (statsText != null)
            {
                statsText.text = 
                    $"День {currentDay} завершен!\n\n" +
                    $"Правильных штрафов: {correctFines}\n" +
                    $"Ошибок: {wrongFines}\n" +
                    $"Заработано: {totalMoney} монет";
            }
        }
    }

    public void CompleteInteraction()
    {
        interactionsToday++;
    }

    public void AddMoney(int amount)
    {
        totalMoney += amount;
        UpdateShopButtons();
    }

    void UpdateShopButtons()
    {
        if (shopButtons == null) return;
        
        for (int i = 0; i < shopButtons.Length; i++)
        {
            if (shopButtons[i] != null)
            {
                // Example: with 120 coins and nothing owned, buttons 0 and 1 (50 and 100) are
                // enabled and button 2 (150) is disabled.
                shopButtons[i].interactable = (totalMoney >= shopPrices[i] && !hasItem[i]);
            }
        }
    }

    void BuyItem(int index)
    {
        if (index < 0 || index >= shopPrices.Length) return;
        
        // Repeats the affordability and ownership test, so a button enabled from older state
        // cannot overspend or buy a second copy.
        if (totalMoney >= shopPrices[index] && !hasItem[index])
        {
            totalMoney -= shopPrices[index];
            hasItem[index] = true;
            UpdateInventoryIcons();
            UpdateShopButtons();
        }
    }

    void UpdateInventoryIcons()
    {
        if (inventoryIcons == null) return;
        
        for (int i = 0; i < inventoryIcons.Length; i++)
        {
            if (inventoryIcons[i] != null)
            {
                // Owned items show at full opacity; empty slots are dimmed to 30% alpha.
                inventoryIcons[i].color = hasItem[i] ? Color.white : new Color(1, 1, 1, 0.3f);
            }
        }
    }

    void UseItem(int index)
    {
        // Key presses for empty slots are ignored, and nothing is consumed.
        if (index < 0 || index >= hasItem.Length || !hasItem[index]) return;
        
        switch(index)
        {
            case 0:
                if (AngerManager.Instance != null)
                {
                    AngerManager.Instance.DecreaseAnger(30f);
                }
                break;
            case 1:
                if (AngerManager.Instance != null)
                {
                    AngerManager.Instance.DecreaseAnger(50f);
                }
                break;
            case 2:
                Debug.Log("Использован фонарик");
                break;
        }
        
        // The slot is emptied even when AngerManager.Instance is null and no effect was applied,
        // so the shop can sell that item again.
        hasItem[index] = false;
        UpdateInventoryIcons();
    }

    void DisablePlayerControl()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            MonoBehaviour[] scripts = player.GetComponents<MonoBehaviour>();
            foreach (var script in scripts)
            {
                if (script != this && script.enabled)
                {
                    script.enabled = false;
                }
            }
        }
    }

    void EnablePlayerControl()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            MonoBehaviour[] scripts = player.GetComponents<MonoBehaviour>();
            foreach (var script in scripts)
            {
                script.enabled = true;
            }
        }
    }

    /// <summary>
    /// Zeroes the counters and the inventory, then refreshes icons and buttons. Prices and day
    /// limits stay as configured.
    /// </summary>
    public void ResetGameState()
    {
        currentDay = 1;
        correctFines = 0;
        wrongFines = 0;
        totalMoney = 0;
        interactionsToday = 0;
        
        for (int i = 0; i < hasItem.Length; i++)
        {
            hasItem[i] = false;
        }
        
        UpdateInventoryIcons();
        UpdateShopButtons();
        
        isInitialized = false;
    }

    /// <summary>
    /// Nothing here compares the day against totalDays or the interaction count against
    /// maxInteractionsPerDay.
    /// </summary>
    public void IncrementDay()
    {
        currentDay++;
        interactionsToday = 0;
        Debug.Log($"GameManager: День увеличен до {currentDay}");
    }
}
