/*
 * Component holding a single GameObject reference, mirrorReplacementPart, with no behaviour of its
 * own.
 */
using UnityEngine;

public class ErChunkPartMirror : MonoBehaviour
{
    public GameObject mirrorReplacementPart;
}
