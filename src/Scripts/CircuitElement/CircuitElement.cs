using UnityEngine;

/// <summary>
/// A Circuit Element can be a gate or a pass-through (Like a link)
/// </summary>
[ExecuteInEditMode, SelectionBase]
public abstract class CircuitElement : MonoBehaviour
{
    #region attributes

    private Circuit   _Circuit;		     // circuit in which the elt is placed

    #endregion


    #region properties

    public abstract Transform[] InputConnectors { get; }
    public abstract Transform[] OutputConnectors { get; }

    public abstract int NumInputs { get; }
    public abstract int NumOutputs { get; }
    public abstract OutConnection[] Outgoings { get; }

    #endregion

    #region public methods working on the elt connections

    // propagate to following circuit elements
    //   link elements won't compute anything
    public abstract void ProcessInputState(InputState aInputState);
    #endregion

    #region private methods

    /// <summary>
    /// Walks up from the immediate parent, so a Circuit on this object itself is not counted.
    /// Returns the nearest enclosing Circuit, or null.
    /// </summary>
    private Circuit GetParentCircuit()
    {
        for (var parent = transform.parent; parent != null; parent = parent.parent)
        {
            var circuit = parent.GetComponent<Circuit>();
            if (circuit != null)
            {
                return circuit;
            }
        }

        return null;
    }

    /// <summary>
    /// Same upward walk for an enclosing CircuitElement. Elements nested inside another element
    /// count as placed and are not re-parented.
    /// </summary>
    private CircuitElement GetParentCircuitElement()
    {
        for (var parent = transform.parent; parent != null; parent = parent.parent)
        {
            var circuit = parent.GetComponent<CircuitElement>();
            if (circuit != null)
            {
                return circuit;
            }
        }

        return null;
    }

    /// <summary>
    /// Called after a field is edited in the editor
    /// </summary>
    protected virtual void OnValidate()
    {
        // Inactive objects are left where they are in the hierarchy.
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }

        // If it has no parent, find the circuit in the scene and parent ourselves to it
        var circuit = GetParentCircuit();
        var circuitElement = GetParentCircuitElement();
        // Only loose elements, with neither a Circuit nor a CircuitElement above them, are moved.
        // If no Circuit is found, the object stays where it is.
        if ((circuit == null) && (circuitElement == null))
        {
            circuit = FindObjectOfType<Circuit>();
            if (circuit != null)
            {
                transform.SetParent(circuit.transform);
            }
        }
    }

    public Circuit Circuit
    {
        get
        {
            // The result is cached once found. A null result is looked up again on every access
            // and logs an error each time. GetComponentInParent also checks this object itself.
            if (_Circuit == null)
            {
                _Circuit = transform.GetComponentInParent<Circuit>();
                if (_Circuit == null)
                {
                    Debug.LogError("Circuit Element " + this.GetHierarchyName() + " is not placed under board");
                }
            }

            return _Circuit;
        }
    }

    private void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    private void OnDestroy()
    {
    }

    #endregion
}

[System.Serializable]
public struct OutConnection
{
	public CircuitElement Target;
	public int ConnectorIndex;

	public OutConnection(CircuitElement target, int connectionInex)
	{
		Target = target;
		ConnectorIndex = connectionInex;
	}
}

public struct InputState
{
	public CircuitElement Input;
	public int ConnectorIndex;
	public bool State;
}

// NOTE: This methods are used by the editor, so they should always work
public static class CircuitryEditorUtils
{
	/// <summary>
	/// Scans every CircuitElement in the scene and returns the first whose Outgoings contains the
	/// given connection, along with its index in that array. With no match, the result is default:
	/// Target null, index 0.
	/// </summary>
	public static OutConnection FindOutgoing(OutConnection incoming)
	{
		var outConnection = new OutConnection();
		var circuitElements = Object.FindObjectsOfType<CircuitElement>();
		foreach (var circuitElement in circuitElements)
		{
			var outgoingIndex = System.Array.IndexOf(circuitElement.Outgoings, incoming);
			if (outgoingIndex != -1)
			{
				outConnection = new OutConnection(circuitElement, outgoingIndex);
				break;
			}
		}

		return outConnection;
	}
}
