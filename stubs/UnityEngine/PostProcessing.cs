// Stand-in for UnityEngine.Rendering.PostProcessing: a volume whose profile holds effect settings that are switched on and off; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour
    {
        private PostProcessProfile instance;

        public PostProcessProfile sharedProfile;

        public PostProcessProfile profile
        {
            get
            {
                if (instance == null && sharedProfile != null)
                {
                    instance = ScriptableObject.CreateInstance<PostProcessProfile>();
                    foreach (var setting in sharedProfile.settings)
                    {
                        var copy = Instantiate(setting);
                        copy.name = setting.name + "(Clone)";
                        instance.settings.Add(copy);
                    }
                }
                return instance;
            }
            set => instance = value;
        }
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var setting = CreateInstance<T>();
            setting.name = typeof(T).Name;
            settings.Add(setting);
            return setting;
        }
    }

    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
    }

    /// <summary>
    /// These effect classes have none of the real package's parameters (such as bloom intensity),
    /// only the active switch.
    /// </summary>
    public sealed class Bloom : PostProcessEffectSettings { }

    public sealed class Vignette : PostProcessEffectSettings { }

    public sealed class ChromaticAberration : PostProcessEffectSettings { }

    public sealed class ColorGrading : PostProcessEffectSettings { }

    public sealed class Grain : PostProcessEffectSettings { }
}
