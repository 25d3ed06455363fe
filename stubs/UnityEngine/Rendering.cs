// Stand-in for the engine's camera, renderers, assets, audio, meshes, IMGUI and WWW (UnityEngine):
// each call records its state and draws or plays nothing.
using System;

namespace UnityEngine
{
    // A portrait 9:16 orthographic camera; screen points map onto its view.
    public class Camera : Behaviour
    {
        public float aspect = 0.5625f;
        public float orthographicSize = 5;
        public int pixelWidth = 576, pixelHeight = 1024;
        /// <summary>
        /// This stub takes the first active Camera, whatever its tag; Unity's Camera.main looks for
        /// an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return transform.position + new Vector3((p.x / pixelWidth - 0.5f) * 2 * orthographicSize * aspect, (p.y / pixelHeight - 0.5f) * 2 * orthographicSize, p.z);
        }
    }

    public class Canvas : Behaviour { }

    public class Texture : Object
    {
        public int width, height;
    }

    public enum TextureFormat { ARGB32 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// The rect and pivot are ignored here; Unity cuts the sprite from that rect of the texture
        /// and places it around that pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture.name }; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class AudioClip : Object { }

    // Keeps the last clip it was asked to play and at what pitch.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool loop, playOnAwake = true;
        public AudioClip lastPlayed;
        public int playCount;
        public void Play() { lastPlayed = clip; playCount++; }
        public void PlayOneShot(AudioClip oneShot) { lastPlayed = oneShot; playCount++; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
        public void Optimize() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself; Unity's mesh getter gives the filter its own copy the
        /// first time it is read.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class MeshRenderer : Component { }

    public class GUI
    {
        public static Color color = Color.white, contentColor = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        // What the last DrawTexture call drew, and under which matrix.
        public static Matrix4x4 drawnMatrix;
        public static void DrawTexture(Rect position, Texture image) { drawnMatrix = matrix; }
    }

    public class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot) { Around(pivot, Quaternion.identity, new Vector3(scale.x, scale.y, 1)); }
        public static void RotateAroundPivot(float angle, Vector2 pivot) { Around(pivot, Quaternion.Euler(0, 0, angle), Vector3.one); }
        static void Around(Vector2 pivot, Quaternion q, Vector3 s)
        {
            GUI.matrix = Matrix4x4.TRS(pivot, q, s) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    // There is no network: a request completes at once with a blank texture.
    public class WWW
    {
        public string url;
        public Texture2D texture = new Texture2D(100, 100);
        public bool isDone = true;
        public string error; // no network, no failure: null
        public WWW(string url) { this.url = url; texture.name = url; }
        public void LoadImageIntoTexture(Texture2D tex) { tex.width = texture.width; tex.height = texture.height; tex.name = texture.name; }
        public void Dispose() { }
    }
}
