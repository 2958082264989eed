/*
 * Moves this object along a spline at an arrow-key-adjusted speed, wrapping to the start at the
 * end. Start takes the first SplineContainer in the scene if none is assigned and caches the
 * spline length; each Update advances a distance along the track, turns it into a 0 to 1
 * parameter, and places and orients the object there.
 */
using UnityEngine;
using UnityEngine.Splines;
using Unity.Mathematics;

public class SimpleLocomotive : MonoBehaviour
{
    [Header("НАСТРОЙКИ ЛОКОМОТИВА")]
    public SplineContainer track;
    public float speed = 3f;

    [Header("УПРАВЛЕНИЕ")]
    public bool autoDrive = true;

    [Header("ТЕКУЩЕЕ")]
    [SerializeField] private float currentPosition = 0f;
    [SerializeField] private float trackLength = 0f;

    void Start()
    {
        if (track == null)
        {
            track = FindObjectOfType<SplineContainer>();
        }

        if (track != null)
        {
            trackLength = track.Spline.GetLength();
            Debug.Log($"Локомотив: длина трека = {trackLength:F1}m");
        }
    }

    void Update()
    {
        if (track == null) return;

        // Управление скоростью 
        if (Input.GetKey(KeyCode.UpArrow)) speed += 1f * Time.deltaTime;
        if (Input.GetKey(KeyCode.DownArrow)) speed -= 1f * Time.deltaTime;
        // Arrows change speed by 1 per second held; the clamp keeps 0.1 to 10 even when autoDrive
        // is off.
        speed = Mathf.Clamp(speed, 0.1f, 10f);

        // Движение
        if (autoDrive)
        {
            // Overshoot is dropped: length 50, position 49.9 and a step of 0.3 give 50.2, which
            // resets to 0.
            currentPosition += speed * Time.deltaTime;

            // Замкнутый круг → возвращаемся в начало
            if (currentPosition > trackLength)
                currentPosition = 0f;

            // Если едем назад
            if (currentPosition < 0f)
                currentPosition = trackLength;
        }

        // Применяем положение и поворот
        if (trackLength > 0f)
        {
            // Example: 25 m along a 100 m track gives t = 0.25.
            float t = currentPosition / trackLength;

            transform.position = track.EvaluatePosition(t);
            float3 tangent = track.EvaluateTangent(t);
            float3 upVector = track.EvaluateUpVector(t);

            // Правильное преобразование для Unity
            Vector3 targetForward = new Vector3(tangent.x, tangent.y, tangent.z);
            Vector3 targetUp = new Vector3(upVector.x, upVector.y, upVector.z);

            // A near-zero tangent leaves rotation unchanged, since LookRotation needs a non-zero
            // forward; a near-zero up falls back to world up.
            if (targetForward.magnitude > 0.001f)
            {
                if (targetUp.magnitude < 0.001f)
                    targetUp = Vector3.up;

                transform.rotation = Quaternion.LookRotation(targetForward.normalized, targetUp);
            }
        }
    }

    // Метод для получения положения
    public float GetCurrentTrackPosition()
    {
        return currentPosition;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position, transform.forward * 2f);
    }
}
