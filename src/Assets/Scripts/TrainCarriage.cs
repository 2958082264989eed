using UnityEngine;

public class TrainCarriage : MonoBehaviour
{
    public GameObject track;           // Сюда перетащи Ground_Straight
    public GameObject followTarget;    // Сюда перетащи Locomotive или предыдущий вагон
    public float distance = 8f;        // Дистанция - подбери под свою модель
    public float smooth = 3f;          // Плавность
    
    private float currentPosition = 0f;
    
    void Start()
    {
        // Проверка что все назначено
        if (track == null)
        {
            Debug.LogError("Нет трека! Перетащи трек в поле Track");
        }
        
        if (followTarget == null)
        {
            Debug.LogError("Нет цели! Перетащи локомотив или предыдущий вагон");
        }
    }
    
    /// <summary>
    /// Follows in a straight line behind the target, not along the track, and copies the target's
    /// rotation. Lerp by deltaTime * smooth closes about 5% of the gap per frame at 60 fps with
    /// smooth 3. A factor above 1 snaps straight to the target.
    /// </summary>
    void Update()
    {
        // ПРОСТОЙ МЕТОД - слежение за целью с дистанцией
        if (followTarget != null)
        {
            // Позиция позади цели
            Vector3 targetPosition = followTarget.transform.position;
            
            // Смещаем назад на нашу дистанцию
            targetPosition -= followTarget.transform.forward * distance;
            
            // Плавное движение к позиции
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * smooth);
            
            // Плавный поворот в сторону цели
            transform.rotation = Quaternion.Slerp(transform.rotation, followTarget.transform.rotation, Time.deltaTime * smooth);
        }
    }
}
