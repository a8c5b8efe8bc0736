/*
 * Lets drags pass through to everything under the pointer: after the normal EventTrigger handling,
 * OnDrag raycasts all UI at the pointer and runs the drag handler on each hit except the current
 * raycast target and this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// UI层事件处理（可穿透的EventTrigger）
/// </summary>
public class JEventListener : UnityEngine.EventSystems.EventTrigger
{
    List<RaycastResult> result;

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDrag(eventData);
        PassEvent<IDragHandler>(eventData, ExecuteEvents.dragHandler);
    }

    private void PassEvent<T>(PointerEventData eventData, ExecuteEvents.EventFunction<T> functor)where T : IEventSystemHandler
    {
        if(result == null)
        {
            result = new List<RaycastResult>();
        }
        // The list is reused across drags and cleared so hits from the previous call do not
        // linger.
        result.Clear();
        EventSystem.current.RaycastAll(eventData, result);
        GameObject current = eventData.pointerCurrentRaycast.gameObject;
        for (int i = 0; i < result.Count; i++)
        {
            GameObject go = result[i].gameObject;
            if(go != current && go != gameObject)
            {
                ExecuteEvents.Execute(go, eventData, functor);
            }
        }
    }
}
