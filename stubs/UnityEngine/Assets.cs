// Stands in for Unity's art, sound and rendering parts: Texture2D and Sprite (blank placeholders),
// AudioClip, AudioSource, SpriteRenderer, TextMesh, Camera, Animator (records the state played)
// and WWW (a real HTTP GET).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; private set; }
        public int height { get; private set; }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            // Takes an array of any length, where Unity rejects an array with fewer than width
            // times height colors.
            pixels = (Color[])colors.Clone();
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // Rect, pivot and pixelsPerUnit are ignored; only the texture is kept.
            return new Sprite { texture = texture };
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public void Play()
        {
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        // The first active camera on an object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.ActiveObjects())
                {
                    Camera c = go.GetComponent<Camera>();
                    if (go.tag == "MainCamera" && !(c is null))
                        return c;
                }
                return null;
            }
        }
    }

    public class Animator : Behaviour
    {
        string state = string.Empty;

        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The state changes at once, where Unity applies Play on the next update; layer and
            // normalizedTime are ignored.
            state = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        public bool IsName(string name)
        {
            // Matches only the exact name passed to Play, where Unity also accepts the
            // layer-qualified path.
            return state == name;
        }
    }

    // The download runs on the thread pool; a coroutine may yield it until isDone.
    public class WWW
    {
        static readonly HttpClient http = new HttpClient();
        volatile bool done;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await http.GetAsync(url);
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                done = true;
            });
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error { get; private set; }

        // Images are not decoded: a good answer gives a blank texture, as art is blank here.
        public Texture2D texture
        {
            get { return new Texture2D(8, 8); }
        }
    }
}
