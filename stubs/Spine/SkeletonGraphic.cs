// Stand-in for Spine's Unity runtime (Spine.Unity): the game only declares a SkeletonGraphic field.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
    }
}
