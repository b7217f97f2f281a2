/*
 * Lets the player drag a card onto a grid of cells to place a trap with a limited lifetime. When a
 * drag begins, a scaled-down preview copy of the prefab is created with its collider turned off.
 * During the drag the preview snaps to the nearest whole-number cell and is tinted green or red
 * according to CanPlaceHere. On release, a real tower is spawned at the snapped cell and tagged
 * "Tower", a TowerTimer is attached, and the card's remaining count goes down, greying the card
 * out at zero. OnEndDrag destroys the preview on both the success and the failure path.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Card : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Header("Настройки карточки")]
    [SerializeField] private GameObject towerPrefab;
    [SerializeField] private int towerCount = 1; // По умолчанию 1
    [SerializeField] private float duration = 10f;
    [SerializeField] private string cardName = "Шипы";

    private GameObject previewTower;
    private bool isDragging = false;
    private Vector3 dragOffset;
    /// <summary>
    /// Copied from towerCount in Start and decremented once per successful placement; at zero, new
    /// drags are refused.
    /// </summary>
    private int remainingCount = 0;
    public Text countText; // Текст для отображения количества

    void Start()
    {
        remainingCount = towerCount;
        UpdateCountDisplay();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // With no placements left isDragging stays false, so OnDrag does nothing and OnEndDrag
        // only cleans up.
        if (remainingCount <= 0)
            return;

        isDragging = true;
        dragOffset = Camera.main.ScreenToWorldPoint(eventData.position) - transform.position;

        // The null check keeps a single preview per drag even if OnBeginDrag fires again before
        // cleanup.
        if (previewTower == null && towerPrefab != null)
        {
            previewTower = Instantiate(towerPrefab);
            // The collider is disabled so the preview is not returned by Physics2D.OverlapPointAll
            // in CanPlaceHere and is not counted as an existing tower; the prefab needs a
            // Collider2D, or GetComponent returns null and this line throws.
            previewTower.GetComponent<Collider2D>().enabled = false;
            previewTower.transform.localScale = Vector3.one * 0.8f;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDragging || previewTower == null)
            return;

        Vector3 worldPos = Camera.main.ScreenToWorldPoint(eventData.position);
        // The z value is reset so the preview sits on the 2D plane rather than at the camera's
        // depth.
        worldPos.z = 0;

        // Rounds to the nearest integer cell, e.g. (3.4, -1.6) becomes (3, -2); Mathf.Round sends
        // exact halves to the even number, so 2.5 becomes 2.
        float snappedX = Mathf.Round(worldPos.x);
        float snappedY = Mathf.Round(worldPos.y);
        Vector3 snappedPos = new Vector3(snappedX, snappedY, 0);

        previewTower.transform.position = snappedPos;

        bool canPlace = CanPlaceHere(snappedPos);
        SpriteRenderer towerSpriteRenderer = previewTower.GetComponent<SpriteRenderer>();
        
        if (towerSpriteRenderer != null)
        {
            // Prefabs without a SpriteRenderer still move with the cursor but get no tint.
            towerSpriteRenderer.color = canPlace ? Color.green : Color.red;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isDragging || previewTower == null)
        {
            CleanupPreview();
            isDragging = false;
            return;
        }

        // The target cell is recomputed from the release point rather than read from the preview's
        // position.
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(eventData.position);
        worldPos.z = 0;

        float snappedX = Mathf.Round(worldPos.x);
        float snappedY = Mathf.Round(worldPos.y);
        Vector3 snappedPos = new Vector3(snappedX, snappedY, 0);

        Debug.Log($"🎯 Попытка установки на позицию: {snappedPos}");

        if (CanPlaceHere(snappedPos) && remainingCount > 0)
        {
            GameObject newTower = Instantiate(towerPrefab, snappedPos, Quaternion.identity);
            // The tag makes later CanPlaceHere calls reject this cell.
            newTower.tag = "Tower";
            
            // SetDuration runs right after AddComponent and before the timer's Start, so Start
            // copies this duration into its countdown.
            TowerTimer timer = newTower.AddComponent<TowerTimer>();
            timer.SetDuration(duration);

            remainingCount--;
            UpdateCountDisplay();

            Debug.Log($"✅ {cardName} установлена на {snappedPos}! Осталось: {remainingCount}");
            
            // Проверяем, не закончились ли карты
            if (remainingCount <= 0)
            {
                // Затемняем карточку
                Image cardImage = GetComponent<Image>();
                // Image and Button are optional; further drags are already blocked by the
                // remainingCount check in OnBeginDrag.
                if (cardImage != null)
                {
                    cardImage.color = Color.gray;
                }
                
                // Делаем кнопку неактивной
                Button cardButton = GetComponent<Button>();
                if (cardButton != null)
                {
                    cardButton.interactable = false;
                }
            }
        }
        else
        {
            Debug.Log("❌ Не удалось установить ловушку!");
        }

        CleanupPreview();
        isDragging = false;
    }

    bool CanPlaceHere(Vector3 worldPos)
    {
        // Distance from the nearest integer on each axis, accepted within 0.01.
        float diffX = Mathf.Abs(worldPos.x - Mathf.Round(worldPos.x));
        float diffY = Mathf.Abs(worldPos.y - Mathf.Round(worldPos.y));
        
        if (diffX > 0.01f || diffY > 0.01f)
        {
            Debug.Log("❌ Позиция не ровно на клетке!");
            return false;
        }

        Collider2D[] colliders = Physics2D.OverlapPointAll(worldPos);
        
        foreach (var col in colliders)
        {
            // The first "Cell" collider that has a SpriteRenderer decides the result; cells
            // without a renderer are skipped.
            if (col.CompareTag("Cell"))
            {
                SpriteRenderer cellRenderer = col.GetComponent<SpriteRenderer>();
                if (cellRenderer != null)
                {
                    Color cellColor = cellRenderer.color;
                    // Plain RGB average with alpha ignored: white (1,1,1) gives 1.0 and counts as
                    // road, while (0.2,0.2,0.2) gives 0.2 and counts as wall.
                    float avgBrightness = (cellColor.r + cellColor.g + cellColor.b) / 3f;
                    
                    if (avgBrightness > 0.5f)
                    {
                        // Scans the same point for colliders tagged "Tower" or "Spikes"; any match
                        // makes the cell occupied.
                        Collider2D[] towerColliders = Physics2D.OverlapPointAll(worldPos);
                        foreach (var towerCol in towerColliders)
                        {
                            if (towerCol.CompareTag("Tower") || towerCol.CompareTag("Spikes"))
                            {
                                Debug.Log("❌ Здесь уже есть ловушка!");
                                return false;
                            }
                        }
                        
                        Debug.Log($"✅ Можно ставить на {worldPos} (дорога)");
                        return true;
                    }
                    else
                    {
                        Debug.Log("❌ Это стена, нельзя ставить!");
                        return false;
                    }
                }
            }
        }

        // Reached when no collider at the point is a "Cell" with a SpriteRenderer.
        Debug.Log("❌ Здесь нет клетки!");
        return false;
    }

    void CleanupPreview()
    {
        if (previewTower != null)
        {
            Destroy(previewTower);
            // Clearing the field lets the next drag create a new preview, since Destroy itself is
            // deferred.
            previewTower = null;
        }
    }

    void UpdateCountDisplay()
    {
        if (countText != null)
        {
            countText.text = remainingCount.ToString();
        }
    }
}
