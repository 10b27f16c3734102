// Stand-in for TeppichsTools' Monoton<T>, the singleton base class of an outside Unity library that
// no registry serves. The code calls none of its members, so it holds none.
using UnityEngine;

namespace TeppichsTools.Creation
{
    public abstract class Monoton<T> : MonoBehaviour where T : MonoBehaviour
    {
    }
}
