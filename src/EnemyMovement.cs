using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves the enemy through waypoints in list order and destroys it after the last one.
/// </summary>
public class EnemyMovement : MonoBehaviour
{
    [Header("Настройки движения")]
    [SerializeField] private float moveSpeed = 2f;
    
    [Header("Путевые точки")]
    [SerializeField] private List<Transform> waypoints = new List<Transform>();
    
    private int currentWaypointIndex = 0;
    private bool isMoving = true;

    void Start()
    {
        // Если точки не назначены, находим их автоматически
        if (waypoints.Count == 0)
        {
            // Waypoints are looked up only when none were assigned in the Inspector.
            FindWaypoints();
        }
        
        // Перемещаемся к первой точке
        if (waypoints.Count > 0)
        {
            // The enemy jumps to waypoint 0 whatever its spawn position, then heads for index 1.
            // With a single waypoint, Update returns at once and the enemy stays put.
            transform.position = waypoints[0].position;
            currentWaypointIndex = 1;
        }
    }
    
    void Update()
    {
        if (currentWaypointIndex >= waypoints.Count)
            return;
            
        // Движение к текущей точке
        Vector3 targetPosition = waypoints[currentWaypointIndex].position;
        // MoveTowards never overshoots, so the enemy lands exactly on the target and the 0.01
        // distance check catches it.
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
        
        // Поворачиваем врага в направлении движения
        Vector3 direction = (targetPosition - transform.position).normalized;
        // On arrival the direction is a zero vector. This check keeps the last rotation instead of
        // snapping the angle to 0.
        if (direction.magnitude > 0.01f)
        {
            // For example, moving straight up, direction (0, 1), gives 90 degrees.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }
        
        // Если достигли точки, переходим к следующей
        if (Vector3.Distance(transform.position, targetPosition) < 0.01f)
        {
            // Reaching the last point destroys the enemy, and WaveSpawner counts that the same as
            // a kill.
            currentWaypointIndex++;
            
            // Если это последняя точка (выход из лабиринта)
            if (currentWaypointIndex >= waypoints.Count)
            {
                ReachEndOfPath();
            }
        }
    }
    
    void MoveToCurrentWaypoint()
    {
        if (currentWaypointIndex >= waypoints.Count)
        {
            ReachEndOfPath();
            return;
        }
        
        // Двигаемся к текущей точке
        Vector3 targetPosition = waypoints[currentWaypointIndex].position;
        transform.position = Vector3.MoveTowards(
            transform.position, 
            targetPosition, 
            moveSpeed * Time.deltaTime
        );
        
        // Если достигли точки, переходим к следующей
        if (Vector3.Distance(transform.position, targetPosition) < 0.01f)
        {
            currentWaypointIndex++;
        }
    }
    
    void ReachEndOfPath()
    {
        // Уничтожаем врага
        isMoving = false;
        Destroy(gameObject);
        Debug.Log("Враг достиг выхода!");
    }
    
    void FindWaypoints()
    {
        // Автоматически находим все объекты с тегом "Waypoint"
        GameObject[] waypointObjects = GameObject.FindGameObjectsWithTag("Waypoint");
        
        // Сортируем по номеру waypoint (если они названы Waypoint_0, Waypoint_1 и т.д.)
        System.Array.Sort(waypointObjects, (a, b) => 
        {
            // Names must look like "prefix_number", e.g. "Waypoint_3" sorts as 3, so Waypoint_10
            // comes after Waypoint_2. A name without '_' throws IndexOutOfRangeException, and a
            // non-numeric suffix throws FormatException.
            int numA = int.Parse(a.name.Split('_')[1]);
            int numB = int.Parse(b.name.Split('_')[1]);
            return numA.CompareTo(numB);
        });
        
        foreach (GameObject waypoint in waypointObjects)
        {
            waypoints.Add(waypoint.transform);
        }
    }
}
