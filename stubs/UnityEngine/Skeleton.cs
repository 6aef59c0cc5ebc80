// Stand-in for the Unity engine: skeleton declarations, to be filled in from the callers.
namespace UnityEngine
{
    public class Object { }
    public class Component : Object { }
    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public class GameObject : Object { }
    public class Transform : Component { }
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }
    public class Mesh : Object { }
    public class Camera : Behaviour { }
    public class BoxCollider : Component { }
    public class AudioSource : Behaviour { }
    public class AudioClip : Object { }
    public class Animator : Behaviour { }
    public class AnimationCurve { }
    public class ParticleSystem : Component { public struct Particle { } }
    public class TextMesh : Component { }
    public class Texture2D : Object { }
    public struct Vector2 { }
    public struct Vector3 { }
    public struct Color { }
    public static class Random { }
    [System.AttributeUsage(System.AttributeTargets.Field)] public sealed class SerializeField : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : System.Attribute { public RequireComponent(System.Type type) { } }
}
namespace UnityEngine.UI { public class InputField : MonoBehaviour { } }
namespace UnityEngine.SceneManagement { public static class SceneManager { } }
