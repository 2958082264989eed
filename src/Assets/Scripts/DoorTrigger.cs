/*
 * Shows a confirm panel when the player-tagged collider enters this trigger. While the panel is
 * open, first-person look and movement are frozen and the cursor is unlocked. Start caches the
 * player, hides the panel, fills the labels and wires both buttons. Update lets Enter or Escape
 * stand in for the buttons while the player is inside and the panel is visible. Confirming hides
 * the panel and hands off to GameManager.EndDay, while cancelling or walking out closes it and
 * restores control.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DoorTrigger : MonoBehaviour
{
    [Header("UI References")]
    public GameObject choicePanel;
    public TMP_Text panelTitle;

    [Header("Choice Buttons")]
    public Button completeDayButton;
    public Button cancelButton;

    [Header("Button Texts")]
    public TMP_Text completeButtonText;
    public TMP_Text cancelButtonText;

    [Header("Settings")]
    public bool showDebugMessages = true;

    /// <summary>
    /// Set by the trigger callbacks, and read by Update so the keyboard shortcuts only act while
    /// the player stands inside the trigger.
    /// </summary>
    private bool playerInRange = false;
    /// <summary>
    /// Found once in Start by the "Player" tag. If it is null then, both control helpers only log a
    /// warning.
    /// </summary>
    private GameObject player;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        
        if (choicePanel != null)
        {
            // Hidden at start, so it only appears through OnTriggerEnter or ShowPanel.
            choicePanel.SetActive(false);
        }
        
        if (completeButtonText != null)
            completeButtonText.text = "Завершить день";
            
        if (cancelButtonText != null)
            cancelButtonText.text = "Отменить";
            
        if (panelTitle != null)
            panelTitle.text = "Завершить рабочий день?";
        
        if (completeDayButton != null)
        {
            // Clearing first keeps inspector-assigned listeners from firing alongside CompleteDay
            // and prevents duplicate handlers.
            completeDayButton.onClick.RemoveAllListeners();
            completeDayButton.onClick.AddListener(CompleteDay);
        }
        
        if (cancelButton != null)
        {
            cancelButton.onClick.RemoveAllListeners();
            cancelButton.onClick.AddListener(CancelAndClose);
        }
        
        if (showDebugMessages) Debug.Log("DoorTrigger инициализирован. Панель будет показываться при входе в триггер.");
    }

    void Update()
    {
        // The activeSelf check means the keys do nothing once a button has closed the panel, even
        // if the player is still in range.
        if (playerInRange && choicePanel != null && choicePanel.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                CompleteDay();
            }
            
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CancelAndClose();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerInRange = true;
            
            if (choicePanel != null)
            {
                choicePanel.SetActive(true);
                DisablePlayerControls();
                
                if (showDebugMessages) Debug.Log("Игрок вошел в триггер двери. Панель выбора показана.");
            }
            else
            {
                Debug.LogError("Choice Panel не назначена в DoorTrigger!");
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerInRange = false;
            
            // Leaving with the panel open counts as a cancel and restores control. If the panel
            // was already closed, nothing is re-enabled here.
            if (choicePanel != null && choicePanel.activeSelf)
            {
                CancelAndClose();
            }
        }
    }

    /// <summary>
    /// If GameManager.Instance is null, the panel stays open and the player's controls stay
    /// disabled.
    /// </summary>
    void CompleteDay()
    {
        if (GameManager.Instance != null)
        {
            if (showDebugMessages) Debug.Log("Нажата кнопка 'Завершить день'");
            
            if (choicePanel != null)
                choicePanel.SetActive(false);
            
            // Controls are deliberately left disabled here; EndDay keeps the cursor free while it
            // shows its end-of-day UI.
            GameManager.Instance.EndDay();
        }
        else
        {
            Debug.LogError("GameManager.Instance равен null!");
        }
    }

    void CancelAndClose()
    {
        if (showDebugMessages) Debug.Log("Нажата кнопка 'Отменить'. Закрываем панель.");
        
        if (choicePanel != null)
            choicePanel.SetActive(false);
        
        EnablePlayerControls();
    }

    /// <summary>
    /// GetComponentInChildren also checks the player object itself, while movement and Rigidbody
    /// are looked up only on the player object.
    /// </summary>
    void DisablePlayerControls()
    {
        if (player != null)
        {
            FirstPersonLook lookScript = player.GetComponentInChildren<FirstPersonLook>();
            if (lookScript != null)
            {
                lookScript.enabled = false;
                if (showDebugMessages) Debug.Log("FirstPersonLook отключен");
            }
            
            FirstPersonMovement movementScript = player.GetComponent<FirstPersonMovement>();
            if (movementScript != null)
            {
                movementScript.enabled = false;
                
                Rigidbody rb = player.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    // Clears leftover momentum so the body does not keep sliding after its
                    // movement script stops.
                    rb.linearVelocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero;
                }
                
                if (showDebugMessages) Debug.Log("FirstPersonMovement отключен");
            }
            
            // The cursor is freed so the panel buttons can be clicked with the mouse.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            
            if (showDebugMessages) Debug.Log("Курсор разблокирован");
        }
        else
        {
            Debug.LogWarning("Игрок не найден при отключении управления");
        }
    }

    /// <summary>
    /// Does not restore any velocity, and always re-locks the cursor, whatever its state was before
    /// the panel opened.
    /// </summary>
    void EnablePlayerControls()
    {
        if (player != null)
        {
            FirstPersonLook lookScript = player.GetComponentInChildren<FirstPersonLook>();
            if (lookScript != null)
            {
                lookScript.enabled = true;
                if (showDebugMessages) Debug.Log("FirstPersonLook включен");
            }
            
            FirstPersonMovement movementScript = player.GetComponent<FirstPersonMovement>();
            if (movementScript != null)
            {
                movementScript.enabled = true;
                if (showDebugMessages) Debug.Log("FirstPersonMovement включен");
            }
            
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            
            if (showDebugMessages) Debug.Log("Курсор заблокирован");
        }
        else
        {
            Debug.LogWarning("Игрок не найден при включении управления");
        }
    }

    /// <summary>
    /// Unlike the trigger, these do not touch playerInRange, so Enter and Escape only work if the
    /// player is also inside the trigger.
    /// </summary>
    public void ShowPanel()
    {
        if (choicePanel != null)
        {
            choicePanel.SetActive(true);
            DisablePlayerControls();
        }
    }

    public void HidePanel()
    {
        if (choicePanel != null)
        {
            choicePanel.SetActive(false);
            EnablePlayerControls();
        }
    }
}
