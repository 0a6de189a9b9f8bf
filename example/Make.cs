// Helpers for building in code what the editor's scene and prefab files would hold.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Example
{
    public static class Layers
    {
        public const int Ground = 8, Fish = 9, Player = 10, Bomb = 12, Target = 13, PlayerHitbox = 15;
    }

    public static class Make
    {
        // A child at a local position; children of a prefab are assets too.
        public static GameObject Child(this GameObject parent, string name, float x = 0, float y = 0)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        // Sets a serialized field, as the inspector would, and returns the component for chaining.
        public static T With<T>(this T target, string field, object value) where T : Object
        {
            target.SetSerialized(field, value);
            return target;
        }

        public static GameObject Tagged(this GameObject go, string tag, int layer = 0)
        {
            go.tag = tag;
            go.layer = layer;
            return go;
        }

        public static BoxCollider2D Box(this GameObject go, float w, float h, bool trigger)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(w, h);
            box.isTrigger = trigger;
            return box;
        }

        public static ParticleSystem Particles(this GameObject parent, string name)
        {
            return parent.Child(name).AddComponent<ParticleSystem>();
        }

        public static Image Image(this GameObject parent, string name, string sprite = null)
        {
            Image image = parent.Child(name).AddComponent<Image>();
            image.sprite = sprite == null ? null : Art.Sprite(sprite);
            return image;
        }

        public static TextMeshProUGUI Text(this GameObject parent, string name, string text = "")
        {
            TextMeshProUGUI tmp = parent.Child(name).AddComponent<TextMeshProUGUI>();
            tmp.text = text;
            return tmp;
        }

        public static Button Button(this GameObject parent, string name, UnityEngine.Events.UnityAction onClick = null)
        {
            GameObject go = parent.Child(name);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        public static RectTransform Rect(this GameObject parent, string name, float x = 0, float y = 0)
        {
            GameObject go = parent.Child(name, x, y);
            return go.AddComponent<RectTransform>();
        }
    }

    // Blank art and sound placeholders that carry a name.
    public static class Art
    {
        public static readonly string[] CatNames = { "Blank", "Nekuro", "Hacky", "Napoleon" };
        static readonly Dictionary<string, RuntimeAnimatorController> cats = new Dictionary<string, RuntimeAnimatorController>();

        public static Sprite Sprite(string name) => new Sprite { name = name };

        public static Sprite[] Sprites(params string[] names) => System.Array.ConvertAll(names, Sprite);

        public static AudioClip Clip(string name) => new AudioClip { name = name };

        // The project's one mixer asset, its exposed MusicVolume set by the options.
        public static readonly UnityEngine.Audio.AudioMixer Mixer = new UnityEngine.Audio.AudioMixer { name = "MainMixer" };

        // One controller per character, shared by every scene, as the project's asset is.
        public static RuntimeAnimatorController Cat(string name)
        {
            if (!cats.TryGetValue(name, out RuntimeAnimatorController c))
            {
                cats[name] = c = new RuntimeAnimatorController { name = name };
            }
            return c;
        }

        public static RuntimeAnimatorController[] Cats() => System.Array.ConvertAll(CatNames, Cat);

        // The controller icon sets, each ordered interact, throw, slap, jump, dash, parry.
        public static Sprite[] Icons(string device) =>
            Sprites(device + "Interact", device + "Throw", device + "Slap", device + "Jump", device + "Dash", device + "Parry");
    }
}
