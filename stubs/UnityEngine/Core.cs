// Заглушка вместо Unity: объекты сцены, компоненты и цикл кадров хоста, только то, что вызывают скрипты и старт
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Уничтоженный объект равен null, как в Unity
        internal virtual bool Destroyed => false;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.Destroyed) && (b is null || b.Destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) => Host.Copy(original, null, original.transform.position, original.transform.rotation);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Host.Copy(original, null, position, rotation);
        public static GameObject Instantiate(GameObject original, Transform parent) => Host.Copy(original, parent, original.transform.localPosition, original.transform.rotation);

        public static void Destroy(GameObject obj, float t = 0f) => Host.destroys.Add((obj, Time.time + t));

        public static T FindObjectOfType<T>() where T : Component => Host.Live().Select(g => g.GetComponent<T>()).FirstOrDefault(c => c is not null);
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform.gameObject = this;
            Host.objects.Add(this);
        }

        public bool activeSelf => active;
        internal override bool Destroyed => destroyed;
        // Живой и активный вместе с родителями
        internal bool Live => !destroyed && active && (transform.parent is null || transform.parent.gameObject.Live);

        /// <summary>
        /// Only sets the flag; Unity's SetActive also sends OnEnable or OnDisable to the object's
        /// scripts, which never happens here.
        /// </summary>
        public void SetActive(bool value) => active = value;

        /// <summary>
        /// The Transform is not in the component list, so GetComponent&lt;Transform&gt;() gives
        /// null here, while Unity returns the object's Transform.
        /// </summary>
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() => Attach(new T());

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// An unknown tag just gives an empty array here; Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Live().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool Destroyed => gameObject.destroyed;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Parent rotation and scale are ignored: the world position is only the sum of local
            // positions, unlike Unity.
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        // Мировая позиция сохраняется, как в Unity
        public void SetParent(Transform parent)
        {
            var keep = position;
            this.parent = parent;
            position = keep;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                Host.routines.Add((this, routine));
        }

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));

        internal void Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    public class WaitForSeconds
    {
        internal readonly float until;

        public WaitForSeconds(float seconds) => until = Time.time + seconds;
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    // То, что в Unity делает движок: сцена и цикл кадров
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator body)> routines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(GameObject obj, float time)> destroys = new List<(GameObject, float)>();

        internal static IEnumerable<GameObject> Live() => objects.Where(g => g.Live);

        // Префаб не играет и не находится в сцене
        public static GameObject Prefab(GameObject obj)
        {
            objects.Remove(obj);
            return obj;
        }

        // Новая сцена с нулевым временем
        public static void Clear()
        {
            objects.Clear();
            routines.Clear();
            invokes.Clear();
            destroys.Clear();
            Physics2D.touching.Clear();
            Time.time = 0f;
        }

        // Один кадр: Start, триггеры, Update, корутины и Invoke, затем уничтожение
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            // Only Start and Update are sent; Unity also calls Awake, OnEnable, FixedUpdate,
            // LateUpdate and OnDestroy, none of which scripts receive here.
            foreach (var script in Scripts().Where(s => !s.started).ToList())
            {
                script.started = true;
                script.Send("Start");
            }
            // Triggers are checked once per frame, between Start and Update; Unity runs them in
            // its fixed-timestep physics step.
            Physics2D.Step();
            foreach (var script in Scripts().ToList())
            {
                if (script.started && script.gameObject.Live)
                    script.Send("Update");
            }
            foreach (var routine in routines.ToList())
            {
                if (routine.owner.gameObject.Live && Due(routine.body.Current) && !routine.body.MoveNext())
                    routines.Remove(routine);
            }
            foreach (var call in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (call.owner.gameObject.Live)
                    call.owner.Send(call.method);
            }
            foreach (var item in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(item);
                foreach (var obj in objects.Where(g => Under(g.transform, item.obj)))
                    obj.destroyed = true;
            }
            objects.RemoveAll(g => g.destroyed);
        }

        internal static IEnumerable<MonoBehaviour> Scripts() => Live().SelectMany(g => g.components.OfType<MonoBehaviour>());

        static bool Due(object wait) => wait switch
        {
            WaitForSeconds seconds => Time.time >= seconds.until,
            WaitUntil until => until.predicate(),
            _ => true,
        };

        static bool Under(Transform transform, GameObject root)
        {
            for (; transform is not null; transform = transform.parent)
            {
                if (ReferenceEquals(transform.gameObject, root))
                    return true;
            }
            return false;
        }

        // Копия с компонентами и их сериализуемыми полями; список получает свою копию
        internal static GameObject Copy(GameObject original, Transform parent, Vector3 localPosition, Quaternion rotation)
        {
            // Only the object's own components are copied, not its children, and references into
            // the original keep pointing at it; Unity's Instantiate clones the whole hierarchy and
            // remaps such references to the clone.
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent);
            copy.transform.localPosition = localPosition;
            copy.transform.rotation = rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components)
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))
                            continue;
                        var value = field.GetValue(component);
                        field.SetValue(clone, value is IList and not Array ? Activator.CreateInstance(value.GetType(), value) : value);
                    }
                }
                copy.Attach(clone);
            }
            return copy;
        }
    }
}
