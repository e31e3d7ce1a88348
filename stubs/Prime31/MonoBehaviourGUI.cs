// Stand-in for Prime31's MonoBehaviourGUI (base of the StoreKit demo GUI managers).
namespace Prime31
{
    public class MonoBehaviourGUI : UnityEngine.MonoBehaviour { }
}
