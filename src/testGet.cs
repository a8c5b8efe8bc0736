using UnityEngine;

public class testGet : MonoBehaviour
{
    private Behaviour[] ar;
    private Animation animator;
    // Start is called before the first frame update
    void Start()
    {
        // The lookup is by type name. If no Animation is attached, animator is null and the next
        // line throws.
        animator= (this.GetComponent("UnityEngine.Animation") as Animation);
        Debug.Log(animator.GetType().ToString());
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
