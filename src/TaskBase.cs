/*
 * Abstract component base that requires a TaskItem on its object and fetches it in Awake; an
 * override of Awake should call the base version.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(TaskItem))]
public abstract class TaskBase:MonoBehaviour
{
    private TaskItem taskItem = null;

    protected virtual void Awake()
    {
        taskItem = GetComponent<TaskItem>();
    }
}
