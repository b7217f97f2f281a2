// Заглушка вместо Unity: 2D-физика прямоугольников, камера и компоненты отрисовки без отрисовки
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapPointAll(Vector2 point) => Colliders().Where(c => Holds(c, point, new Vector2(0f, 0f))).ToArray();

        static IEnumerable<Collider2D> Colliders() => Host.Live().SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled);

        // Точка внутри прямоугольника коллайдера, расширенного на половину size
        static bool Holds(Collider2D collider, Vector2 point, Vector2 size)
        {
            var center = collider.transform.position;
            var box = ((BoxCollider2D)collider).size;
            return Mathf.Abs(point.x - center.x) < (box.x + size.x) / 2 && Mathf.Abs(point.y - center.y) < (box.y + size.y) / 2;
        }

        // Перекрытия кадра: первый кадр OnTriggerEnter2D, дальше OnTriggerStay2D, обеим сторонам
        internal static void Step()
        {
            // Any two enabled colliders get trigger messages with no trigger flag or Rigidbody2D,
            // and a pair that stops overlapping gets no OnTriggerExit2D; Unity needs a trigger
            // collider and a Rigidbody2D in the pair and sends the exit message.
            var all = Colliders().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    if (Holds(all[i], all[j].transform.position, ((BoxCollider2D)all[j]).size))
                        now.Add((all[i], all[j]));
                }
            }
            foreach (var (a, b) in now)
            {
                var message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                foreach (var script in a.gameObject.components.OfType<MonoBehaviour>())
                    script.Send(message, b);
                foreach (var script in b.gameObject.components.OfType<MonoBehaviour>())
                    script.Send(message, a);
            }
            touching = now;
        }
    }

    public class Camera : Component
    {
        // Ортографическая камера: экран 800x600, половина высоты 5 единиц
        const float width = 800f, height = 600f, scale = 2f * 5f / height;

        /// <summary>
        /// Screen size and orthographic half-height are fixed at 800x600 and 5 here; Unity reads
        /// them from the display and the camera's orthographicSize.
        /// </summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is not null);

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            transform.position + new Vector3((position.x - width / 2) * scale, (position.y - height / 2) * scale, position.z);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var offset = position - transform.position;
            return new Vector3(offset.x / scale + width / 2, offset.y / scale + height / 2, offset.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        WorldSpace,
    }

    public class Canvas : Component
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 pivot;
    }

    public enum FontStyle
    {
        Normal,
        Bold,
    }
}
