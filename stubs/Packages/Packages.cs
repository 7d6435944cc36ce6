// Stand-ins for the third-party Unity packages that src/ names: Spine's skeleton data asset,
// the UnityPickers asset picker attribute and the UI Extensions horizontal scroll snap.
namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.ScriptableObject { }
}

namespace UnityPickers
{
    public class AssetPickerAttribute : UnityEngine.PropertyAttribute
    {
        public AssetPickerAttribute(string path) { }
    }
}

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int CurrentPage { get; private set; }
        public void GoToScreen(int screenIndex, bool pagination = false) => CurrentPage = screenIndex;
    }
}
