/*
 * Counts down a lifetime for its object, draws a world-space progress bar above it, and destroys
 * the object when time runs out. Card adds this component and calls SetDuration immediately, so by
 * the time Start runs, duration already holds that value and is copied into timeRemaining. Without
 * a SetDuration call, the default of 5 seconds applies.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerTimer : MonoBehaviour
{
    private float timeRemaining;
    private Image timerFill;
    private GameObject timerCanvas;
    private float duration = 5f; // В секундах
    /// <summary>
    /// Stops Update from acting again after DestroyTower, because Destroy only takes effect at the
    /// end of the frame.
    /// </summary>
    private bool isActive = true;

    void Start()
    {
        timeRemaining = duration;
        CreateTimerBar();
        
        Debug.Log($"⏰ Таймер запущен на {duration} секунд");
    }
    
    void Update()
    {
        if (!isActive)
            return;

        // Вычитаем время
        timeRemaining -= Time.deltaTime;

        // Обновляем прогресс-бар
        if (timerFill != null)
        {
            // Fraction of time left, e.g. duration 10 with 3 seconds left gives 0.3, which shows
            // yellow; clamping keeps a negative remainder displayed as an empty bar.
            float fillAmount = Mathf.Clamp01(timeRemaining / duration);
            timerFill.fillAmount = fillAmount;
            
            // Меняем цвет в зависимости от оставшегося времени
            if (fillAmount > 0.5f)
            {
                // Above one half is green, above one quarter is yellow, and anything lower is red.
                timerFill.color = Color.green;
            }
            else if (fillAmount > 0.25f)
            {
                timerFill.color = Color.yellow;
            }
            else
            {
                timerFill.color = Color.red;
            }
        }

        // Если время вышло - уничтожаем башню
        if (timeRemaining <= 0)
        {
            DestroyTower();
        }
    }
    
    void CreateTimerBar()
    {
        // Создаем Canvas для прогресс-бара над башней
        timerCanvas = new GameObject("TimerCanvas");
        // Parenting makes the bar follow the tower and be destroyed with it; it sits 0.7 units
        // above the tower's origin.
        timerCanvas.transform.SetParent(transform);
        timerCanvas.transform.localPosition = new Vector3(0, 0.7f, 0);
        
        Canvas canvas = timerCanvas.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
        // A sorting order of 10 draws the bar over sprites with a lower order.
        canvas.sortingOrder = 10;
        
        // Фон прогресс-бара
        GameObject background = new GameObject("Background");
        background.transform.SetParent(timerCanvas.transform);
        background.transform.localPosition = Vector3.zero;
        
        RectTransform bgRect = background.AddComponent<RectTransform>();
        // On a world-space canvas these sizes are in world units, making the bar 0.8 by 0.08.
        bgRect.sizeDelta = new Vector2(0.8f, 0.08f);
        
        Image bgImage = background.AddComponent<Image>();
        bgImage.color = new Color(0, 0, 0, 0.7f);
        
        // Заполнение прогресс-бара
        GameObject fill = new GameObject("Fill");
        fill.transform.SetParent(background.transform);
        fill.transform.localPosition = Vector3.zero;
        
        RectTransform fillRect = fill.AddComponent<RectTransform>();
        fillRect.sizeDelta = new Vector2(0.8f, 0.08f);
        fillRect.anchorMin = new Vector2(0, 0);
        fillRect.anchorMax = new Vector2(1, 1);
        // The left pivot and horizontal fill make the bar shrink toward its left edge as
        // fillAmount falls.
        fillRect.pivot = new Vector2(0, 0.5f);
        
        timerFill = fill.AddComponent<Image>();
        timerFill.color = Color.green;
        timerFill.type = Image.Type.Filled;
        timerFill.fillMethod = Image.FillMethod.Horizontal;
        timerFill.fillAmount = 1f;
    }
    
    void DestroyTower()
    {
        isActive = false;
        Debug.Log("⏰ Ловушка исчезла!");
        Destroy(gameObject);
    }

    public void SetDuration(float duration)
    {
        this.duration = duration;
        // Also resets the countdown, so a later call restarts the timer with the new length.
        timeRemaining = duration;
        Debug.Log($"⏰ SetDuration вызван! duration={duration}");
    }
}
