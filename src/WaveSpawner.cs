using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Runs the waves in order. Each wave spawns its enemies and waits until all are gone, then comes a
/// pause and the next wave. After the last wave the completion panel is shown.
/// </summary>
public class WaveSpawner : MonoBehaviour
{
    [Header("Настройки спавна")]
    [SerializeField] private GameObject enemyPrefab;
    [SerializeField] private Transform spawnPoint;

    [Header("Настройки волн")]
    [SerializeField] private Wave[] waves;
    [SerializeField] private float timeBetweenWaves = 3f;

    [Header("UI")]
    [SerializeField] private Text waveText;
    [SerializeField] private GameObject levelCompletePanel;

    // Переменные
    private int currentWaveIndex = 0;
    private bool isSpawning = false;
    private int enemiesRemaining = 0;
    private int totalEnemiesSpawned = 0;
    private bool isLevelComplete = false;

    void Start()
    {
        // Если spawnPoint не назначен, используем текущую позицию
        if (spawnPoint == null)
        {
            spawnPoint = transform;
        }

        // Скрываем панель завершения уровня
        if (levelCompletePanel != null)
        {
            levelCompletePanel.SetActive(false);
        }

        // Начинаем первую волну
        StartCoroutine(StartNextWave());
    }

    void Update()
    {
        // Обновляем UI
        if (waveText != null)
        {
            // After the last wave the text keeps showing it during the final pause, until
            // CompleteLevel sets isLevelComplete.
            if (!isLevelComplete && currentWaveIndex < waves.Length)
            {
                waveText.text = $"Волна: {currentWaveIndex + 1}/{waves.Length}";
            }
            else if (isLevelComplete)
            {
                waveText.text = "Уровень пройден!";
            }
        }
    }

    IEnumerator StartNextWave()
    {
        if (isLevelComplete)
            yield break;

        // Ждем перед началом волны
        if (currentWaveIndex > 0)
        {
            Debug.Log($"Ожидание {timeBetweenWaves} секунд до следующей волны...");
            // There is no pause before the first wave. The pause comes before every later wave and
            // also before CompleteLevel.
            yield return new WaitForSeconds(timeBetweenWaves);
        }

        // Проверяем, есть ли еще волны
        if (currentWaveIndex < waves.Length)
        {
            StartCoroutine(SpawnWave(waves[currentWaveIndex]));
        }
        else
        {
            // Все волны пройдены - уровень завершен!
            CompleteLevel();
        }
    }

    IEnumerator SpawnWave(Wave wave)
    {
        isSpawning = true;
        // The counter is reset to the planned size of this wave. WaitForEnemyToFinish counts it
        // down.
        enemiesRemaining = wave.enemyCount;
        totalEnemiesSpawned += wave.enemyCount;

        Debug.Log($"Волна {currentWaveIndex + 1} начинается! Врагов: {wave.enemyCount}");

        // Спавним врагов с задержкой
        for (int i = 0; i < wave.enemyCount; i++)
        {
            SpawnEnemy();
            // The delay also follows the last enemy, so spawning takes enemyCount × spawnDelay,
            // e.g. 5 × 1 s = 5 s.
            yield return new WaitForSeconds(wave.spawnDelay);
        }

        // Ждем, пока все враги этой волны будут уничтожены
        yield return new WaitUntil(() => enemiesRemaining <= 0);

        // Волна завершена
        isSpawning = false;
        // The index moves on only after every enemy of the wave is gone, whether killed or having
        // reached the exit.
        currentWaveIndex++;

        // Следующая волна
        StartCoroutine(StartNextWave());
    }

    void SpawnEnemy()
    {
        if (enemyPrefab == null)
        {
            Debug.LogError("Префаб врага не назначен!");
            return;
        }

        GameObject enemy = Instantiate(enemyPrefab, spawnPoint.position, Quaternion.identity);

        // Используем корутину для отслеживания врагов
        StartCoroutine(WaitForEnemyToFinish(enemy));
    }

    IEnumerator WaitForEnemyToFinish(GameObject enemy)
    {
        // Ждем, пока враг не исчезнет
        yield return new WaitUntil(() => enemy == null);
        
        // Unity's overloaded == makes a destroyed enemy compare equal to null, so each spawned
        // enemy decrements exactly once.
        enemiesRemaining--;
        Debug.Log($"Осталось врагов в волне: {enemiesRemaining}");
    }

    void CompleteLevel()
    {
        isLevelComplete = true;
        
        Debug.Log("🎉 УРОВЕНЬ 1 ПРОЙДЕН! 🎉");
        // This total sums the planned enemyCount of each wave.
        Debug.Log($"Всего врагов: {totalEnemiesSpawned}");
        
        // Показываем панель победы
        if (levelCompletePanel != null)
        {
            levelCompletePanel.SetActive(true);
        }
    }

    // Для тестирования - перезапуск уровня
    public void RestartLevel()
    {
        // Сброс всех переменных
        currentWaveIndex = 0;
        isSpawning = false;
        enemiesRemaining = 0;
        totalEnemiesSpawned = 0;
        isLevelComplete = false;

        // Скрываем панель
        if (levelCompletePanel != null)
        {
            levelCompletePanel.SetActive(false);
        }

        // Уничтожаем всех оставшихся врагов
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies)
        {
            Destroy(enemy);
        }

        // Запускаем заново
        StartCoroutine(StartNextWave());
    }

    public void LoadNextLevel()
    {
        Debug.Log("Загрузка Уровня 2...");
    }
}

// Структура для описания одной волны
[System.Serializable]
public class Wave
{
    /// <summary>
    /// By default a wave is 5 enemies spawned 1 second apart.
    /// </summary>
    public int enemyCount = 5;           // Количество врагов в волне
    public float spawnDelay = 1f;        // Задержка между спавном врагов
}
