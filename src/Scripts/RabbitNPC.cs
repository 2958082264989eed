/*
 * Lets the player start a one-time dialog with this NPC by pressing E inside its trigger. A
 * Player-tagged collider entering or leaving shows or hides the prompt; StartDialog fires
 * onDialogStart and hands this NPC to DialogManager, and CompleteDialog marks the dialog done and
 * fires onDialogEnd.
 */
using UnityEngine;
using UnityEngine.Events;

public class RabbitNPC : MonoBehaviour
{
    [Header("Dialog Settings")]
    public DialogData dialogData;
    public GameObject pressEUI;

    [Header("Document Check")]
    public Sprite npcLiveImage; // Фото живого NPC для сравнения
    public Sprite documentImage;
    public bool isDocumentValid = true; // Реальная ли документация

    [Header("Events")]
    public UnityEvent onDialogStart;
    public UnityEvent onDialogEnd;

    private bool playerInRange;
    /// <summary>
    /// Only CompleteDialog sets it and nothing here clears it, so E then stops working.
    /// </summary>
    private bool dialogCompleted;

    void Update()
    {
        // Активация диалога при нажатии E
        if (playerInRange && Input.GetKeyDown(KeyCode.E) && !dialogCompleted)
        {
            StartDialog();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerInRange = true;
            // pressEUI has no null check, so it must be assigned.
            pressEUI.SetActive(true);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerInRange = false;
            pressEUI.SetActive(false);
        }
    }

    void StartDialog()
    {
        // Инициируем диалог через DialogManager
        onDialogStart?.Invoke();
        DialogManager.Instance.StartDialog(this);
    }

    public void CompleteDialog()
    {
        dialogCompleted = true;
        onDialogEnd?.Invoke();
    }
}
