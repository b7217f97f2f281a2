/*
 * Damages enemies inside its trigger, once immediately on entry and then repeatedly while they
 * stay, limited by damageCooldown. The single lastDamageTime field is shared by all enemies
 * touching the trap, so the cooldown applies to the trap as a whole rather than to each enemy.
 */
using UnityEngine;

public class SpikesTrap : MonoBehaviour
{
    [Header("Настройки")]
    [SerializeField] private int damage = 5;
    [SerializeField] private float damageCooldown = 2f;
    private float lastDamageTime = 0f;

    void Start()
    {
        // Starting at minus the cooldown lets the first stay check pass at once, e.g. a cooldown
        // of 2 at time 0 gives 0 - (-2) = 2, which is at least 2.
        lastDamageTime = -damageCooldown;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
        {
            EnemyHealth enemyHealth = other.GetComponent<EnemyHealth>();
            if (enemyHealth != null)
            {
                // Entry damage is dealt regardless of the cooldown.
                enemyHealth.TakeDamage(damage);
                lastDamageTime = Time.time;
                Debug.Log($"🔶 Шипы ранили врага! Урон: {damage}");
            }
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
        {
            if (Time.time - lastDamageTime >= damageCooldown)
            {
                EnemyHealth enemyHealth = other.GetComponent<EnemyHealth>();
                if (enemyHealth != null)
                {
                    enemyHealth.TakeDamage(damage);
                    lastDamageTime = Time.time;
                    Debug.Log($"🔶 Шипы ранили врага! Урон: {damage}");
                }
            }
        }
    }
}
