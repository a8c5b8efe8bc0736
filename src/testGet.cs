using UnityEngine;

public class testGet : MonoBehaviour
{
    private Behaviour[] ar;
    private Animator animator;
    // Start is called before the first frame update
    void Start()
    {
        animator= (this.GetComponent("UnityEngine.Animation") as Animator);
        Debug.Log(animator.GetType().ToString());
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
