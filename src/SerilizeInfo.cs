using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The serialized info of a view: the paths of the children its scripts look up. LoadSerizeInfoAsset
/// resolves them on an instantiated view into Objects, by path, and reports any the view lacks.
/// </summary>
public class SerilizeInfo : MonoBehaviour
{
    public string[] Paths = new string[0];

    public Dictionary<string, GameObject> Objects { get; } = new Dictionary<string, GameObject>();

    public void LoadSerizeInfoAsset()
    {
        Objects.Clear();
        for (int i = 0; i < Paths.Length; i++)
        {
            Transform tr = transform.Find(Paths[i]);
            if (tr == null)
            {
                Debug.LogErrorFormat("{0} has no child {1}", name, Paths[i]);
                continue;
            }
            Objects[Paths[i]] = tr.gameObject;
        }
    }
}
