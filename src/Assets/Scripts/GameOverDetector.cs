/*
 * Each frame, records in a static flag whether an active "GameOver_Panel" exists. While it does,
 * it disables the first look component found and frees the cursor.
 */
using UnityEngine;

public class GameOverDetector : MonoBehaviour
{
    /// <summary>
    /// Static, so any script can read it without a reference; it is rewritten every frame.
    /// </summary>
    public static bool IsGameOver = false;
    
    void Update()
    {
        GameObject gameOverPanel = GameObject.Find("GameOver_Panel");
        // Find не видит скрытую панель: тогда игра не окончена
        IsGameOver = gameOverPanel != null && gameOverPanel.activeSelf;
        
        if (gameOverPanel != null)
        {
            if (IsGameOver)
            {
                // Only the first FirstPersonLook found is disabled.
                FirstPersonLook lookScript = FindObjectOfType<FirstPersonLook>();
                if (lookScript != null && lookScript.enabled)
                {
                    lookScript.enabled = false;
                    Debug.Log("FirstPersonLook принудительно отключен (Game Over)");
                }
                
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
    }
}
