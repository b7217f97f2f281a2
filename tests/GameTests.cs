// Задачи игры через уровень и перетаскивание старта, кадры играет цикл заглушки Unity
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test, so every test starts from a freshly built level after
/// one frame; the scene itself lives in static Host lists that Build clears.
/// </summary>
public class GameTests
{
    Level level = Level.Build();

    public GameTests() => Host.Frame(Level.Step);

    static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);

    /// <summary>
    /// Reads a non-public instance field declared on the object's own type, for state the scripts
    /// keep private.
    /// </summary>
    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    static void Near(Vector3 expected, Vector3 actual) => Assert.InRange(Vector3.Distance(expected, actual), 0f, 0.1f);

    void PlayUntil(Func<bool> done)
    {
        // The 100-second game-time cap ends the loop if the condition never comes true, and the
        // test's asserts then fail.
        while (!done() && Time.time < 100f)
            Host.Frame(Level.Step);
    }

    [Fact]
    public void CardDroppedOnRoadLaysTimedTrap()
    {
        // Cell (2,1) is road on the bottom row; one of the two traps is used, so the count drops
        // to 1.
        level.Drag(2, 1);
        var tower = Assert.Single(Tagged("Tower"));
        Assert.Equal(new Vector3(2, 1, 0), tower.transform.position);
        Assert.NotNull(tower.GetComponent<TowerTimer>());
        Assert.Equal("1", level.countText.text);
    }

    [Fact]
    public void DropRefusedOnWallOccupiedCellOffGridAndWhenNoneLeft()
    {
        // (1,2) is a wall and (10,10) lies outside the 7 by 5 grid, so neither drop uses a trap.
        level.Drag(1, 2);
        level.Drag(10, 10);
        Assert.Equal("2", level.countText.text);
        level.Drag(2, 1);
        // A second drop on the now occupied cell is refused.
        level.Drag(2, 1);
        Assert.Equal("1", level.countText.text);
        // (4,3) is road on the top row and takes the last trap, after which the card is grayed out
        // and not interactable.
        level.Drag(4, 3);
        Assert.Equal(Color.gray, level.card.GetComponent<Image>().color);
        Assert.False(level.card.GetComponent<Button>().interactable);
        // With none left, this drop onto free road is refused too.
        level.Drag(3, 3);
        Assert.Equal("0", level.countText.text);
        Assert.Equal(2, Tagged("Tower").Length);
    }

    [Fact]
    public void PreviewIsGreenOverFreeRoadAndRedOverWall()
    {
        level.Drag(3, 2, drop: false);
        // Exactly one Spikes-tagged object is expected: the preview shown while the card is held
        // over the road at (3,2).
        var preview = Assert.Single(Tagged("Spikes")).GetComponent<SpriteRenderer>();
        Assert.Equal(Color.green, preview.color);
        level.Drag(1, 2, drop: false);
        Assert.Equal(Color.red, preview.color);
    }

    [Fact]
    public void TrapVanishesWhenItsTimeIsUp()
    {
        level.Drag(2, 1);
        // The trap is expected to last between 9.9 and 10.1 seconds.
        level.Play(9.9f);
        Assert.Single(Tagged("Tower"));
        level.Play(0.2f);
        Assert.Empty(Tagged("Tower"));
    }

    [Fact]
    public void TimerBarTurnsYellowThenRed()
    {
        level.Drag(2, 1);
        level.Play(4f);
        var fill = Field<Image>(Tagged("Tower")[0].GetComponent<TowerTimer>(), "timerFill");
        Assert.Equal(Color.green, fill.color);
        level.Play(2f);
        Assert.Equal(Color.yellow, fill.color);
        level.Play(2f);
        Assert.Equal(Color.red, fill.color);
        // About 2 of the 10 seconds remain after 8, so the bar should be near 0.2 full.
        Assert.InRange(fill.fillAmount, 0.19f, 0.21f);
    }

    [Fact]
    public void EnemyWalkingOverSpikesLosesTheirDamage()
    {
        level.Drag(2, 1);
        var enemy = Tagged("Enemy")[0].GetComponent<EnemyHealth>();
        // Walking at 2 units per second from (0,1), the enemy reaches the trap at (2,1) within the
        // 1.5 seconds, and one hit takes its health to 5.
        level.Play(1.5f);
        Assert.Equal(5, Field<int>(enemy, "currentHealth"));
    }

    [Fact]
    public void SpikesHurtAStayingEnemyAgainOnlyAfterCooldown()
    {
        level = Level.Build();
        // Zero speed keeps the single enemy standing on its spawn point (0,1), where the trap is
        // then dropped.
        Level.Set(level.enemyPrefab.GetComponent<EnemyMovement>(), "moveSpeed", 0f);
        Level.Set(level.spawner, "waves", new[] { new Wave { enemyCount = 1 } });
        Host.Frame(Level.Step);
        level.Drag(0, 1);
        var enemy = Tagged("Enemy")[0].GetComponent<EnemyHealth>();
        // The enemy stays inside the spikes after the first hit; no second hit comes before about
        // 2 seconds, and the second one destroys it.
        level.Play(1.9f);
        Assert.Equal(5, Field<int>(enemy, "currentHealth"));
        level.Play(0.2f);
        Assert.True(enemy == null);
    }

    [Fact]
    public void EnemyKilledBySpikesIsRemovedBeforeTheExit()
    {
        level.Drag(2, 1);
        // A second trap on the top row, where the already hurt enemy meets it.
        level.Drag(4, 3);
        var enemy = Tagged("Enemy")[0];
        PlayUntil(() => enemy == null);
        // Overlap begins when the centres are under (0.6 + 1) / 2 = 0.8 apart, at x 3.2 on the top
        // row: 3 + 2 + 0.2 = 5.2 units from (0,1), about 2.6 s at 2 units per second.
        Assert.InRange(Time.time, 2.5f, 3f);
    }

    [Fact]
    public void DamageTextColourAndNoDamageOnceDead()
    {
        Host.Frame(Level.Step);
        var enemy = Tagged("Enemy")[0].GetComponent<EnemyHealth>();
        // Hits of 4 and 6 are expected to kill the enemy, so the hit of 1 lands on a dead enemy
        // and shows no text.
        enemy.TakeDamage(4);
        enemy.TakeDamage(6);
        enemy.TakeDamage(1);
        // Damage numbers are the live untagged objects whose text starts with a minus.
        var texts = Tagged("Untagged").Select(g => g.GetComponent<Text>()).Where(t => t?.text?.StartsWith("-") == true).ToList();
        Assert.Equal(new[] { "-4", "-6" }, texts.Select(t => t.text));
        Assert.Equal(new[] { Color.yellow, Color.red }, texts.Select(t => t.color));
        // Within about a second, both damage texts and the dead enemy are expected to be
        // destroyed; a destroyed object compares equal to null.
        level.Play(1.05f);
        Assert.All(texts, t => Assert.True(t == null));
        Assert.True(enemy == null);
    }

    [Fact]
    public void EnemyWalksWaypointsInOrderAndLeavesAtTheLast()
    {
        var enemy = Tagged("Enemy")[0].transform;
        // At 2 units per second, the enemy covers the 3 units to the first corner (3,1) in 1.5 s.
        level.Play(1.5f);
        Near(new Vector3(3, 1, 0), enemy.position);
        level.Play(0.5f);
        Near(new Vector3(3, 2, 0), enemy.position);
        // Heading up gives Atan2(1, 0) = 90 degrees around z.
        Assert.Equal(90f, enemy.rotation.eulerAngles.z, 3);
        // The remaining 1 unit up and 3 units right take 2 s, after which the enemy is gone at the
        // last waypoint.
        level.Play(2f);
        Assert.True(enemy == null);
    }

    [Fact]
    public void WaypointsAreSortedByTheNumberInTheirNames()
    {
        level = Level.Build();
        // Sorted by number, the order is 2, 10, 20, 30, the reverse of the path, so the walk
        // starts at (6,3); sorting the names as text would put Waypoint_10 before Waypoint_2.
        var numbers = new[] { 30, 20, 10, 2 };
        for (int i = 0; i < numbers.Length; i++)
            level.waypoints[i].name = $"Waypoint_{numbers[i]}";
        level.Play(0.04f);
        var enemy = Tagged("Enemy")[0].transform;
        Near(new Vector3(6, 3, 0), enemy.position);
        level.Play(0.5f);
        // Half a second later, the enemy is one unit along toward (3,3).
        Near(new Vector3(5, 3, 0), enemy.position);
    }

    [Fact]
    public void NextWaveComesOnlyAfterTimeBetweenWaves()
    {
        Assert.Equal("Волна: 1/3", level.waveText.text);
        PlayUntil(() => level.waveText.text == "Волна: 2/3");
        // With the previous wave gone, the next enemy is expected about 3 seconds after the text
        // changes, and not before 2.9.
        level.Play(2.9f);
        Assert.Empty(Tagged("Enemy"));
        level.Play(0.2f);
        Assert.Single(Tagged("Enemy"));
    }

    [Fact]
    public void WavesRunOutAndLevelIsComplete()
    {
        PlayUntil(() => level.levelCompletePanel.activeSelf);
        // One more frame checks that the panel does not turn off again.
        Host.Frame(Level.Step);
        Assert.True(level.levelCompletePanel.activeSelf);
        Assert.Equal("Уровень пройден!", level.waveText.text);
    }

    [Fact]
    public void RestartLevelHidesPanelAndPlaysWavesAgain()
    {
        PlayUntil(() => level.levelCompletePanel.activeSelf);
        // Restart is called while the panel is showing; one frame later the first wave has begun
        // again, with one enemy in the scene.
        level.spawner.RestartLevel();
        Host.Frame(Level.Step);
        Assert.False(level.levelCompletePanel.activeSelf);
        Assert.Equal("Волна: 1/3", level.waveText.text);
        Assert.Single(Tagged("Enemy"));
    }

    [Fact]
    public void NextLevelShowsDevelopmentPanelForTwoSeconds()
    {
        level.ui.OnNextLevelClicked();
        Assert.True(level.developmentPanel.activeSelf);
        Assert.Equal("🚧 Следующий уровень\nв разработке!", Field<Text>(level.ui, "developmentText").text);
        level.Play(1.9f);
        Assert.True(level.developmentPanel.activeSelf);
        level.Play(0.2f);
        Assert.False(level.developmentPanel.activeSelf);
    }

    [Fact]
    public void NextLevelWithoutDevelopmentPanelOnlyLogs()
    {
        // With the panel field cleared, the click is expected only to write its message, which
        // Console.SetOut catches in the writer.
        Level.Set(level.ui, "developmentPanel", null);
        var output = new StringWriter();
        Console.SetOut(output);
        level.ui.OnNextLevelClicked();
        Assert.Contains("🚧 Следующий уровень в разработке!", output.ToString());
        // The level still holds the panel, which stays hidden, and the text is left null.
        Assert.False(level.developmentPanel.activeSelf);
        Assert.Null(Field<Text>(level.ui, "developmentText").text);
    }
}
