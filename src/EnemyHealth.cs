/*
 * Tracks an enemy's hit points, shows a floating damage label for each hit, and destroys the enemy
 * when health reaches zero or below. Once isDead is set, further hits are ignored, including any
 * that arrive before the deferred Destroy takes effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealth : MonoBehaviour
{
    [Header("Здоровье")]
    [SerializeField] private int maxHealth = 10;
    private int currentHealth;

    [Header("Текст урона")]
    [SerializeField] private GameObject damageTextPrefab;
    private Canvas mainCanvas;
    private bool isDead = false;

    void Start()
    {
        currentHealth = maxHealth;
        // Any one Canvas in the scene is used for labels; if none exists, labels are skipped.
        mainCanvas = FindObjectOfType<Canvas>();
    }

    public void TakeDamage(int damage)
    {
        if (isDead)
            return;
            
        // Health is not clamped, e.g. 3 health and 5 damage gives -2, which still triggers Die.
        currentHealth -= damage;
        ShowDamageText(damage);

        Debug.Log($"💥 Урон {damage}, осталось {currentHealth}");

        if (currentHealth <= 0)
        {
            Die();
        }
    }

    void ShowDamageText(int damage)
    {
        if (damageTextPrefab == null || mainCanvas == null)
            return;

        // Показываем текст над врагом
        Vector3 textPosition = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * 0.8f);
        GameObject damageText = Instantiate(damageTextPrefab, mainCanvas.transform);
        // Converted to screen coordinates from a point 0.8 units above the enemy.
        damageText.transform.position = textPosition;

        Text textComponent = damageText.GetComponent<Text>();
        if (textComponent != null)
        {
            textComponent.text = $"-{damage}";
            // Hits of 5 or more are shown in red, smaller ones in yellow.
            textComponent.color = (damage >= 5) ? Color.red : Color.yellow;
            textComponent.fontSize = 40;
            textComponent.fontStyle = FontStyle.Bold;
        }

        // The label removes itself after one second.
        Destroy(damageText, 1f);
    }

    void Die()
    {
        if (isDead)
            return;
            
        isDead = true;
        Debug.Log("💀 Враг убит!");
        Destroy(gameObject);
    }
}
