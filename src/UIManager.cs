/*
 * A button handler that shows a "next level in development" panel for two seconds, or only logs a
 * message when no panel is assigned. The panel is hidden by a delayed call to
 * CloseDevelopmentPanel made by name through Invoke.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    [SerializeField] private GameObject developmentPanel; // Панель "В разработке"
    [SerializeField] private Text developmentText;
    
    // Метод для кнопки "Следующий уровень"
    public void OnNextLevelClicked()
    {
        if (developmentPanel != null)
        {
            developmentPanel.SetActive(true);
            
            if (developmentText != null)
            {
                developmentText.text = "🚧 Следующий уровень\nв разработке!";
            }
            
            // Скрываем панель через 2 секунды
            Invoke("CloseDevelopmentPanel", 2f);
        }
        else
        {
            Debug.Log("🚧 Следующий уровень в разработке!");
        }
    }
    
    /// <summary>
    /// Each click schedules its own call, so repeated clicks hide the panel two seconds after the
    /// first click.
    /// </summary>
    void CloseDevelopmentPanel()
    {
        if (developmentPanel != null)
        {
            developmentPanel.SetActive(false);
        }
    }
}
