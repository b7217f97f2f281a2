// Старт: часть хоста — строит уровень, как его держала бы сцена, играет кадры и перетаскивает карточку
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Build empties the static scene list, the coroutine, Invoke, destroy and trigger queues, and sets
// game time back to zero before laying out the maze, so a second Build never mixes with the first.
var level = Level.Build();
// Scripts get Start only inside a frame, so this first frame lets every script start before any
// drag reaches the card.
Host.Frame(Level.Step);
// Each argument is one drop target written as x,y in grid units; text without a comma, or with
// something that is not a number, makes the index or int.Parse throw and ends the run.
foreach (var arg in args)
{
    var cell = arg.Split(',');
    level.Drag(int.Parse(cell[0]), int.Parse(cell[1]));
}
// Frames keep running until the complete panel turns on; the 300-second game-time cap, 15000
// frames at Step, stops the loop even if the level never finishes.
while (!level.levelCompletePanel.activeSelf && Time.time < 300f)
    Host.Frame(Level.Step);
// The click is followed by 150 frames, three seconds at Step, before the state is printed.
level.ui.OnNextLevelClicked();
level.Play(3f);
Console.WriteLine($"{level.waveText.text} | панель уровня: {level.levelCompletePanel.activeSelf} | панель разработки: {level.developmentPanel.activeSelf}");

public class Level
{
    /// <summary>
    /// Seconds per frame: 50 frames make one second of game time.
    /// </summary>
    public const float Step = 0.02f;

    // Лабиринт: '.' дорога, '#' стена; верхняя строка — верх сетки
    static readonly string[] maze = { "#######", "###....", "###.###", "....###", "#######" };
    /// <summary>
    /// The path turns at each corner of the road in the maze above: the fourth string becomes y 1
    /// and the second becomes y 3, so (0,1)→(3,1) runs along the bottom road, (3,1)→(3,3) goes up
    /// the single gap and (3,3)→(6,3) leads out at the right edge.
    /// </summary>
    static readonly Vector3[] path = { new Vector3(0, 1, 0), new Vector3(3, 1, 0), new Vector3(3, 3, 0), new Vector3(6, 3, 0) };

    public GameObject enemyPrefab, spikesPrefab, levelCompletePanel, developmentPanel;
    public GameObject[] waypoints = new GameObject[path.Length];
    public Text waveText, countText;
    public Card card;
    public UIManager ui;
    public WaveSpawner spawner;

    public static Level Build()
    {
        Host.Clear();
        var level = new Level();
        // The camera sits over the middle of the 7 by 5 grid, x 0..6 and y 0..4; the MainCamera
        // tag is what lets Camera.main find it.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(3, 2, -10);
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        for (int row = 0; row < maze.Length; row++)
        {
            for (int x = 0; x < maze[row].Length; x++)
            {
                // The string index is flipped into y, so the first string becomes the top row at y
                // 4 and the last becomes y 0.
                var cell = Box("Cell", new Vector3(x, maze.Length - 1 - row, 0), 1f);
                cell.AddComponent<SpriteRenderer>().color = maze[row][x] == '.' ? new Color(0.9f, 0.85f, 0.7f) : new Color(0.2f, 0.2f, 0.25f);
            }
        }
        for (int i = 0; i < path.Length; i++)
        {
            // Waypoints carry a number in their name and the Waypoint tag; tests rename them to
            // check the order in which they are walked.
            level.waypoints[i] = new GameObject($"Waypoint_{i}") { tag = "Waypoint" };
            level.waypoints[i].transform.position = path[i];
        }

        // Prefab takes the object out of the scene list, so it never gets Start or Update, is
        // never found by tag or overlap, and only serves as the source for Instantiate copies.
        var damageText = Host.Prefab(new GameObject("DamageText"));
        damageText.AddComponent<Text>();
        // Box also uses the name as the tag, so clones are found as Enemy and Spikes; the enemy
        // box is 0.6 across, while cells and spikes are 1.
        level.enemyPrefab = Host.Prefab(Box("Enemy", Vector3.zero, 0.6f));
        level.enemyPrefab.AddComponent<EnemyMovement>();
        // Set writes private fields such as this one by reflection; a misspelt field name gives a
        // null field and a NullReferenceException.
        Set(level.enemyPrefab.AddComponent<EnemyHealth>(), "damageTextPrefab", damageText);
        level.spikesPrefab = Host.Prefab(Box("Spikes", Vector3.zero, 1f));
        level.spikesPrefab.AddComponent<SpriteRenderer>();
        level.spikesPrefab.AddComponent<SpikesTrap>();

        level.waveText = Child("WaveText", canvas).AddComponent<Text>();
        level.levelCompletePanel = Child("LevelCompletePanel", canvas);
        var cardObject = Child("Card", canvas);
        // The canvas stays at the origin, so this local position is also the card's world
        // position, which Drag uses as the pointer's start.
        cardObject.transform.localPosition = new Vector3(60, 60, 0);
        level.card = cardObject.AddComponent<Card>();
        cardObject.AddComponent<Image>();
        cardObject.AddComponent<Button>();
        // One Text object serves both as the card's count display and as the one tests read
        // through the level.
        level.card.countText = level.countText = Child("Count", cardObject).AddComponent<Text>();
        Set(level.card, "towerPrefab", level.spikesPrefab);
        // The card starts with two traps to place.
        Set(level.card, "towerCount", 2);

        level.developmentPanel = Child("DevelopmentPanel", canvas);
        level.developmentPanel.SetActive(false);
        level.ui = new GameObject("UIManager").AddComponent<UIManager>();
        Set(level.ui, "developmentPanel", level.developmentPanel);
        Set(level.ui, "developmentText", Child("DevelopmentText", level.developmentPanel).AddComponent<Text>());

        level.spawner = new GameObject("WaveSpawner").AddComponent<WaveSpawner>();
        Set(level.spawner, "enemyPrefab", level.enemyPrefab);
        Set(level.spawner, "spawnPoint", level.waypoints[0].transform);
        // Three waves of 2, 3 and 4 enemies, nine in all.
        Set(level.spawner, "waves", new[] { new Wave { enemyCount = 2 }, new Wave { enemyCount = 3 }, new Wave { enemyCount = 4 } });
        Set(level.spawner, "waveText", level.waveText);
        Set(level.spawner, "levelCompletePanel", level.levelCompletePanel);
        return level;
    }

    // Игрок тянет карточку на клетку (x, y) и отпускает её там
    public void Drag(int x, int y, bool drop = true)
    {
        // The drag starts from the card's own position, treated as a screen point.
        var pointer = new PointerEventData { position = card.transform.position };
        card.OnBeginDrag(pointer);
        // The target cell goes through the stub camera: for (2,1) the offset from the camera at
        // (3,2) is (-1,-1); divided by 1/60 of a unit per pixel and shifted to the centre of
        // 800x600, this gives (340,240).
        pointer.position = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
        card.OnDrag(pointer);
        // With drop false the drag stays open, leaving whatever the card shows mid-drag in the
        // scene, which the preview test reads.
        if (drop)
            card.OnEndDrag(pointer);
    }

    public void Play(float seconds)
    {
        // Half a step is taken off the end so float error in the summed time cannot add a frame:
        // Play(1) from 0 has an end of 0.99 and stops after exactly 50 frames even if the sum
        // lands just under 1.
        for (var end = Time.time + seconds - Step / 2; Time.time < end;)
            Host.Frame(Step);
    }

    // Поле, которое в Unity задаёт инспектор
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static GameObject Box(string tag, Vector3 position, float size)
    {
        var obj = new GameObject(tag) { tag = tag };
        obj.transform.position = position;
        // The collider is a square with the given side, centred on the position.
        obj.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        return obj;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var obj = new GameObject(name);
        // SetParent keeps the world position, so the new child stays at the origin; with the
        // canvas also there, its local position is zero too.
        obj.transform.SetParent(parent.transform);
        return obj;
    }
}
