/*
 * Two empty PropertyAttribute subclasses that serve only as markers on fields.
 */
using UnityEngine;

public class CompactAttribute : PropertyAttribute
{
}
public class ReadOnlyAttribute : PropertyAttribute
{
}
