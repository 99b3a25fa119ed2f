/*
 * Abstract MonoBehaviour base: subclasses implement Exe and Reset; Success is never set here.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseAction : MonoBehaviour
{
    public bool Success;

    public abstract void Exe();

    public abstract void Reset();
}
