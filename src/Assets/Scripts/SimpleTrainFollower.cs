using UnityEngine;
using UnityEngine.Splines;

/// <summary>
/// Keeps this object distanceBehind units behind a target on the same spline. All positions are
/// distances along the track, not world offsets.
/// </summary>
public class SimpleTrainFollower : MonoBehaviour
{
    [Header("ССЫЛКИ")]
    public SplineContainer track;
    public Transform targetToFollow; // Следующий вагон или локомотив

    [Header("НАСТРОЙКИ")]
    public float distanceBehind = 1f; // Расстояние за целью
    public float followSpeed = 15f;   // Скорость следования

    private float myPosition = 0f;
    private float trackLength = 0f;
    private float lastTargetPosition = 0f;

    void Start()
    {
        if (track != null)
        {
            trackLength = track.Spline.GetLength();
        }
    }

    void Update()
    {
        if (track == null || targetToFollow == null) return;

        // 1. Найти где сейчас цель на рельсах
        float targetPos = FindTargetPosition();

        // 2. Проверить замкнутый ли круг (исправление разницы)
        float positionDiff = targetPos - lastTargetPosition;
        // Unwraps a jump across the track start. With length 100, last 98 and sampled 2 give a
        // difference of -96, so the target is read as 102.
        if (positionDiff < -trackLength * 0.5f)
        {
            targetPos += trackLength; // Цель перешла через начало
        }
        else if (positionDiff > trackLength * 0.5f)
        {
            targetPos -= trackLength; // Цель перешла через конец
        }

        lastTargetPosition = targetPos;

        // 3. Позиция за целью
        float desiredPosition = targetPos - distanceBehind;

        // 4. Плавное движение к желаемой позиции
        float distanceToTarget = Mathf.Abs(desiredPosition - myPosition);

        // Если цель слишком далеко по замкнутому кругу, выбираем короткий путь
        if (distanceToTarget > trackLength * 0.5f)
        {
            // Takes the shorter way round the loop. With length 100, my position 1 and desired 99
            // differ by 98, so desired becomes -1 and the move is 2 backward.
            if (desiredPosition > myPosition)
            {
                desiredPosition -= trackLength; // Идем по короткому пути назад
            }
            else
            {
                desiredPosition += trackLength; // Идем по короткому пути вперед
            }
        }

        // 5. Плавное движение
        myPosition = Mathf.MoveTowards(myPosition, desiredPosition, followSpeed * Time.deltaTime);

        // 6. Нормализация позиции (0 до trackLength)
        float normalizedPosition = myPosition;
        while (normalizedPosition < 0) normalizedPosition += trackLength;
        while (normalizedPosition >= trackLength) normalizedPosition -= trackLength;
        // Kept within [0, trackLength) so that the next frame's shortest-path check compares
        // positions on the same lap.
        myPosition = normalizedPosition;

        // 7. Конвертация в нормализованное 0-1
        float t = normalizedPosition / trackLength;

        // 8. Применить к вагону
        transform.position = track.EvaluatePosition(t);

        // 9. Поворот по направлению движения
        Vector3 tangent = track.EvaluateTangent(t);
        if (tangent.magnitude > 0.01f)
        {
            transform.rotation = Quaternion.LookRotation(tangent.normalized);
        }
    }

    // Простой поиск позиции цели
    float FindTargetPosition()
    {
        if (track == null) return 0f;
        
        // Picks the nearest of 101 samples, so the result snaps to 1% steps of the length, such as
        // 2 on a 200-long track. On a tie, the earlier sample is kept.
        float closestT = 0f;
        float closestDistance = float.MaxValue;

        // Проверяем 101 точку на треке
        for (int i = 0; i <= 100; i++)
        {
            float testT = i / 100f;
            Vector3 testPos = track.EvaluatePosition(testT);
            float dist = Vector3.Distance(targetToFollow.position, testPos);

            if (dist < closestDistance)
            {
                closestDistance = dist;
                closestT = testT;
            }
        }

        return closestT * trackLength;
    }

    void OnDrawGizmosSelected()
    {
        if (track == null || targetToFollow == null) return;

        // Линия к цели
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(transform.position, targetToFollow.position);

        // Точка за целью
        Gizmos.color = Color.green;
        // This offsets straight back along the target's forward. On curves it differs from the
        // spline position used in Update.
        Vector3 desiredPos = targetToFollow.position - targetToFollow.forward * distanceBehind;
        Gizmos.DrawWireSphere(desiredPos, 0.2f);
    }
}
