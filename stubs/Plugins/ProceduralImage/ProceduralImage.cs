// Stand-in for the Procedural UI Image package: ProceduralImage (an Image) and its modifiers, which src uses from the global namespace.
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image { }
}

public abstract class ProceduralImageModifier : MonoBehaviour { }

public class UniformModifier : ProceduralImageModifier
{
    [SerializeField] float radius;
    public float Radius
    {
        get => radius;
        set { radius = value; GetComponent<Graphic>()?.SetVerticesDirty(); }
    }
}
