using UnityEngine;

public class TeleportBasic : MonoBehaviour
{
    public Transform teleportTo;
    public GameObject newParent; // Новый родительский объект для игрока
    
    void OnTriggerEnter(Collider col)
    {
        // Ищем корневой объект игрока
        GameObject playerObject = FindPlayerRoot(col.gameObject);
        
        if (playerObject != null)
        {
            // Если указан новый родитель - меняем его
            if (newParent != null)
            {
                playerObject.transform.SetParent(newParent.transform);
            }
            // SetParent keeps the world position, so setting the position afterwards puts the
            // player at teleportTo whatever the new parent's transform. teleportTo must be
            // assigned.
            playerObject.transform.position = teleportTo.position;
            
            Debug.Log($"Телепортирован игрок: {playerObject.name}");
        }
    }
    
    GameObject FindPlayerRoot(GameObject childObject)
    {
        // The search starts at the collider's own object and walks up, and the first match wins. A
        // child whose name contains "Controller" is returned before its root. Name checks are
        // case-sensitive.
        Transform currentTransform = childObject.transform;
        
        // Ищем вверх по иерархии объект с тегом Player или именем содержащим Player/FPS/Controller
        while (currentTransform != null)
        {
            // Проверяем тег или имя
            if (currentTransform.CompareTag("Player") || 
                currentTransform.name.Contains("Player") || 
                currentTransform.name.Contains("FPS") || 
                currentTransform.name.Contains("Controller"))
            {
                return currentTransform.gameObject;
            }
            
            // Переходим к родительскому объекту
            currentTransform = currentTransform.parent;
            
            // Если достигли корня без найденного игрока
            if (currentTransform == null)
                break;
        }
        
        // Если не нашли, это не игрок
        return null;
    }
}
