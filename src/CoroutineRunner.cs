using UnityEngine;

// The hidden object CoroutineTool runs its coroutines on.
public class CoroutineRunner : MonoBehaviour
{
}
