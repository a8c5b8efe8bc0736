using System.Collections;
using UnityEngine;

// runs coroutines for the pages, which are not MonoBehaviours
public class CoroutineManager : Manager
{
    public Coroutine OnStartCoroutine(IEnumerator routine)
    {
        return StartCoroutine(routine);
    }
}
