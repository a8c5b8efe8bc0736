/*
 * Extension that returns a transform's ancestors, nearest parent first up to the root; a root
 * transform yields an empty array.
 */
using System.Collections.Generic;
using UnityEngine;

public static class UnityExtension
{
    public static Transform[] GetParents(this Transform transform)
    {
        Transform p = transform.parent;
        var parents = new List<Transform>();

        while (p != null)
        {
            parents.Add(p);
            p = p.parent;
        }

        return parents.ToArray();
    }
}
