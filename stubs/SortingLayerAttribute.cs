// Stand-in for UnluckSoftware's SortingLayer attribute, from the outside asset that ZippyRadial2D comes
// from: it only marks a field as a sorting layer for the editor.
using UnityEngine;

namespace UnluckSoftware
{
    public class SortingLayerAttribute : PropertyAttribute
    {
    }
}
