/*
 * Moves this object onto _Target every frame and has the parent SegmentsBuilder rebuild its
 * segments, so the wire follows.
 */
using UnityEngine;

public class WireFollowTransform : MonoBehaviour
{
    [SerializeField] private Transform _Target;

    private SegmentsBuilder _ParentWire;

    void Awake()
    {
        _ParentWire = GetComponentInParent<SegmentsBuilder>();
    }

    void Start()
    {
        transform.position = _Target.position;
    }

    void Update()
    {
        transform.position = _Target.position;
        _ParentWire.UpdateSegments(false);
    }
}
