// Stand-in for Unity's engine: cameras, renderers, sprites, textures, materials, shaders, fonts and text meshes; they hold state, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An orthographic camera: screen points map to the view of height 2 * orthographicSize around the camera.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;

        /// <summary>Pixels per world unit of the orthographic view.</summary>
        float PixelsPerUnit => Screen.height / (2f * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(Screen.width / 2f + local.x * PixelsPerUnit, Screen.height / 2f + local.y * PixelsPerUnit, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit, (position.y - Screen.height / 2f) / PixelsPerUnit, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>Every named shader exists: the same Shader object comes back for a name.</summary>
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (!shaders.TryGetValue(name, out var shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        // For a placeholder or a Resources asset (no shader yet).
        Material()
            : this((Shader)null)
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "Material" : shader.name;
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out var value) ? value : 0f;
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        const float PixelsPerUnit = 100f;
        Rect rect;
        Vector2 pivot;

        /// <summary>Local bounds in world units (100 pixels a unit), the pivot at the origin.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / PixelsPerUnit, rect.height / PixelsPerUnit, 0f);
                var center = new Vector3((rect.width / 2f - pivot.x) / PixelsPerUnit, (rect.height / 2f - pivot.y) / PixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        /// <summary>pivot is given relative to the rect (0..1) as in Unity; the sprite keeps it in pixels.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite
            {
                name = texture == null ? "Sprite" : texture.name,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
        }
    }

    public class Renderer : Component
    {
        Material[] materialList = new Material[0];

        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return materialList.Length > 0 ? materialList[0] : null; }
            set { materialList = value == null ? new Material[0] : new[] { value }; }
        }

        public Material[] materials
        {
            get { return (Material[])materialList.Clone(); }
            set { materialList = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>The world box of the content (scaled, not rotated); without content a zero-size box at the position.</summary>
        public Bounds bounds
        {
            get
            {
                var local = LocalBounds;
                var scale = transform.lossyScale;
                var abs = new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z));
                return new Bounds(transform.position + Vector3.Scale(local.center, scale), Vector3.Scale(local.size, abs));
            }
        }

        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Bounds LocalBounds => sprite == null ? new Bounds(Vector3.zero, Vector3.zero) : sprite.bounds;
    }

    public class MeshRenderer : Renderer
    {
    }

    public enum TextAnchor
    {
        MiddleCenter = 4
    }

    public class Font : Object
    {
    }

    /// <summary>3D text on a MeshRenderer; holds its text.</summary>
    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }
}
