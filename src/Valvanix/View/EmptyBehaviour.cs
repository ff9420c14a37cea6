// Own framework core: an empty MonoBehaviour that runs the coroutines of a UnityTransform.
using UnityEngine;

namespace Valvanix.View
{
    public class EmptyBehaviour : MonoBehaviour
    {
    }
}
