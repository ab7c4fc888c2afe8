// Stand-in for the Unity engine (not the real engine): sprites, renderers, colliders and point queries, camera
// and input, without a screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        /// <summary>
        /// Every sprite here gets 100 pixels per unit and a centred pivot; Unity takes both from
        /// each sprite's import settings, where these are the defaults.
        /// </summary>
        public const float PixelsPerUnit = 100f;

        /// <summary>The resource path the sprite was loaded from.</summary>
        public string path { get; internal set; }
        public Rect rect { get; internal set; }

        /// <summary>Local bounds: pivot in the centre.</summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / PixelsPerUnit, rect.height / PixelsPerUnit, 0f));

        internal static Sprite FromPng(string file, string resourcePath)
        {
            var header = new byte[24];
            using (var s = File.OpenRead(file)) s.ReadExactly(header, 0, 24);
            int w = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
            int h = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
            return new Sprite { name = Path.GetFileNameWithoutExtension(file), path = resourcePath, rect = new Rect(0, 0, w, h) };
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public int sortingLayerID => SortingLayer.GetLayerValueFromName(sortingLayerName);

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }

        /// <summary>World bounds from the sprite's size and the object's scale.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var s = Vector3.Scale(sprite.bounds.size, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0f));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
    }

    public enum TextAlignment
    {
        Left, Center, Right
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    /// <summary>Sorting layers from Resources/SortingLayers.txt, one name a line, back to front.</summary>
    public static class SortingLayer
    {
        static List<string> _names;

        public static int GetLayerValueFromName(string name)
        {
            if (_names == null)
            {
                var file = Path.Combine(Resources.Root, "SortingLayers.txt");
                _names = File.Exists(file)
                    ? File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToList()
                    : new List<string> { "Default" };
            }
            var i = _names.IndexOf(name ?? "Default");
            return i < 0 ? 0 : i;
        }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>The box of the object's sprite (a polygon collider takes the sprite's bounding box).</summary>
        public Bounds bounds
        {
            get
            {
                var sr = GetComponent<SpriteRenderer>();
                return sr != null ? sr.bounds : new Bounds(transform.position, Vector3.zero);
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point) =>
            Engine.Objects.Where(g => g.IsAlive).SelectMany(g => g.GetComponents<Collider2D>())
                .Where(c => c.enabled && c.OverlapPoint(point)).ToArray();

        public static Collider2D OverlapPoint(Vector2 point) => Engine.Frontmost(OverlapPointAll(point));
    }

    /// <summary>The main camera maps screen to world one to one.</summary>
    public class Camera : Behaviour
    {
        static Camera _main;

        /// <summary>
        /// Never null here, because a camera is made on first use; in Unity this is null when no
        /// enabled camera is tagged MainCamera.
        /// </summary>
        public static Camera main => _main ?? (_main = new Camera());

        /// <summary>
        /// Returns the position unchanged, so mousePosition is read as world units; Unity takes
        /// screen pixels and maps them through the camera's projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    /// <summary>Set by the host each frame: the mouse position (world units) and button 0, and the keys pressed.</summary>
    public static class Input
    {
        static bool _held, _wasHeld;
        static readonly HashSet<string> _keysDown = new HashSet<string>();
        static readonly HashSet<string> _keysPending = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _held;
        public static bool GetMouseButtonDown(int button) => button == 0 && _held && !_wasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !_held && _wasHeld;
        /// <summary>
        /// A key name that was never pressed gives false here, while Unity throws an
        /// ArgumentException for a key name it does not know.
        /// </summary>
        public static bool GetKeyDown(string name) => _keysDown.Contains(name.ToLowerInvariant());

        /// <summary>Host: hold or release mouse button 0 from the next frame on.</summary>
        public static void SetMouseButton(bool held) => _nextHeld = held;

        /// <summary>Host: the key counts as pressed during the next frame.</summary>
        public static void PressKey(string name) => _keysPending.Add(name.ToLowerInvariant());

        static bool _nextHeld;

        internal static void BeginFrame()
        {
            _wasHeld = _held;
            _held = _nextHeld;
            _keysDown.Clear();
            _keysDown.UnionWith(_keysPending);
            _keysPending.Clear();
        }

        internal static void Reset()
        {
            _held = _wasHeld = _nextHeld = false;
            _keysDown.Clear();
            _keysPending.Clear();
        }
    }
}
