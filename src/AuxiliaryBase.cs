using UnityEngine;

/// <summary>
/// Base of the views that switch a model between its normal look and an auxiliary (wireframe) look.
/// </summary>
public class AuxiliaryBase : MonoBehaviour
{
    /// <summary>
    /// The last state Exe switched to: true normal, false auxiliary.
    /// </summary>
    public bool Aux;

    /// <summary>
    /// The base has no objects of its own to switch; a derived view switches its objects and then
    /// stores state in Aux.
    /// </summary>
    public virtual void Exe(bool state)
    {
    }
}
