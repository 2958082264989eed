using UnityEngine;

public class DayNightCycle : MonoBehaviour
{
    [Header("Настройки цикла")]
    [SerializeField] private float dayDuration = 60f; // Длительность дня в секундах

    [Header("Настройки освещения")]
    [SerializeField] private Light sunLight;
    [SerializeField] private Gradient skyColor;
    [SerializeField] private Gradient sunColor;
    [SerializeField] private float currentTime = 0f;

    [Header("Интенсивность света")]
    [SerializeField] private AnimationCurve lightIntensity;

    /// <summary>
    /// Without an Inspector reference, this relies on an active object named "Directional Light".
    /// </summary>
    void Start()
    {
        // Если солнце не назначено, пытаемся найти его автоматически
        if (sunLight == null)
        {
            sunLight = GameObject.Find("Directional Light").GetComponent<Light>();
        }
    }

    void Update()
    {
        // Изменяем время дня
        currentTime += Time.deltaTime / dayDuration;
        currentTime %= 1f; // Обнуляем время после 1 дня

        // Обновляем освещение
        UpdateLighting(currentTime);
    }

    void UpdateLighting(float time)
    {
        // Поворачиваем солнце
        float sunRotation = time * 180f; // 180 градусов проворачиваем за цикл
        sunLight.transform.rotation = Quaternion.Euler(sunRotation, -30f, 0f);

        // Меняем цвет солнца
        sunLight.color = sunColor.Evaluate(time);

        // Меняем цвет неба
        RenderSettings.ambientLight = skyColor.Evaluate(time);

        // Меняем интенсивность света
        sunLight.intensity = lightIntensity.Evaluate(time);
    }

    // Метод для установки определенного времени (например, вечер)
    public void SetTime(float time)
    {
        // 1 is accepted here and wraps to 0 on the next Update.
        currentTime = Mathf.Clamp01(time);
        UpdateLighting(currentTime);
    }
}
