// Stand-in for the Unity engine: the value types, 2D rendering and physics, input, time, logging,
// player preferences, random numbers and JSON that the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new Vector2(0, 0);

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            float dx = target.x - current.x, dy = target.y - current.y;
            float distance = MathF.Sqrt(dx * dx + dy * dy);
            if (distance <= maxDistanceDelta || distance == 0)
                return target;
            return new Vector2(current.x + dx / distance * maxDistanceDelta, current.y + dy / distance * maxDistanceDelta);
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public record struct Vector2Int(int x, int y)
    {
        public int this[int index] => index == 0 ? x : y;
    }

    public record struct Vector3Int(int x, int y, int z);

    /// <summary>The cells from min up to max, max excluded.</summary>
    public record struct BoundsInt(Vector3Int min, Vector3Int max);

    public record struct Color(float r, float g, float b, float a);

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
        public int sortingOrder;
    }

    public class BoxCollider2D : Component
    {
    }

    public record struct RaycastHit2D(BoxCollider2D collider);

    /// <summary>
    /// RaycastAll ignores direction in this stub and tests a fixed unit square around each object,
    /// whereas Unity casts a ray along direction against each collider's real shape.
    /// </summary>
    public static class Physics2D
    {
        /// <summary>The colliders of active objects whose unit square around their position holds point.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) =>
            Engine.objects.Where(o => o.activeInHierarchy && o.GetComponent<BoxCollider2D>() != null)
                .Where(o => Math.Abs(o.transform.position.x - origin.x) <= 0.5f && Math.Abs(o.transform.position.y - origin.y) <= 0.5f)
                .Select(o => new RaycastHit2D(o.GetComponent<BoxCollider2D>())).ToArray();
    }

    public class Camera
    {
        public static Camera main { get; } = new Camera();

        /// <summary>Screen coordinates are world coordinates here.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    /// <summary>Held keys, the mouse and its button, as the host sets them.</summary>
    public static class Input
    {
        public static readonly HashSet<string> heldKeys = new HashSet<string>();
        public static bool mouseButtonPressed;
        public static Vector3 mousePosition;

        public static bool GetKey(string name) => heldKeys.Contains(name);

        /// <summary>
        /// Only button 0 can ever report a press in this stub; Unity reports presses of other mouse
        /// buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonPressed;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Kept in memory, one set for the whole process.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static int GetInt(string key) => ints.GetValueOrDefault(key);

        public static void SetInt(string key, int value) => ints[key] = value;

        public static string GetString(string key) => strings.GetValueOrDefault(key, "");

        public static void SetString(string key, string value) => strings[key] = value;
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>
        /// Unity's float Range can return maxInclusive, but NextDouble stays below 1, so this stub
        /// never does.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);

        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
    }

    public static class JsonUtility
    {
        /// <summary>The object's public fields in declaration order; a null string is written as "".</summary>
        public static string ToJson(object obj)
        {
            var json = new JsonObject();
            foreach (var field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken))
                json[field.Name] = field.FieldType == typeof(string)
                    ? (string)field.GetValue(obj) ?? ""
                    : JsonSerializer.SerializeToNode(field.GetValue(obj), field.FieldType);
            return json.ToJsonString();
        }
    }
}
