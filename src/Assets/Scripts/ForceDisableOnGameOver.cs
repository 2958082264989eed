/*
 * Every sixth frame, checks for an active object named "GameOver_Panel". While that panel is
 * active, it disables the look and movement components on this object, frees the cursor and
 * freezes time.
 */
using UnityEngine;

public class ForceDisableOnGameOver : MonoBehaviour
{
    private FirstPersonLook lookScript;
    private FirstPersonMovement movementScript;
    
    void Start()
    {
        lookScript = GetComponent<FirstPersonLook>();
        movementScript = GetComponent<FirstPersonMovement>();
        
        if (lookScript == null)
            Debug.LogWarning("FirstPersonLook не найден на " + gameObject.name);
        
        if (movementScript == null)
            Debug.LogWarning("FirstPersonMovement не найден на " + gameObject.name);
    }
    
    void Update()
    {
        // Searching by name only every sixth frame limits the cost; at 60 fps that is ten checks a
        // second.
        if (Time.frameCount % 6 == 0)
        {
            CheckGameOver();
        }
    }
    
    void CheckGameOver()
    {
        // GameObject.Find returns only active objects, so a hidden panel yields null and nothing
        // changes.
        GameObject gameOverPanel = GameObject.Find("GameOver_Panel");
        
        if (gameOverPanel != null && gameOverPanel.activeSelf)
        {
            if (lookScript != null && lookScript.enabled)
            {
                lookScript.enabled = false;
                Debug.Log("FirstPersonLook отключен ForceDisableOnGameOver");
            }
            
            if (movementScript != null && movementScript.enabled)
            {
                movementScript.enabled = false;
                Debug.Log("FirstPersonMovement отключен ForceDisableOnGameOver");
            }
            
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            
            // Reapplied on every check while the panel stays active, because Update keeps running
            // at a zero time scale.
            Time.timeScale = 0f;
        }
    }
}
