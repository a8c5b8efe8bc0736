/*
 * Shows or hides this home button's highlight in response to the global home-button selection
 * event, which it subscribes to only while enabled. When the broadcast index equals the serialized
 * index, the "Rect2" and "name" children appear and the attached Animation starts. Any other index
 * hides them, stops the animation and restores the position, rotation and scale captured in Awake.
 */
using FruitGarden;
using UnityEngine;
using UnityEngine.UI;
public class HomeButtonSelectMessage : MonoBehaviour 
{
    [SerializeField]
	private int m_ButtonIndex;
	private bool selecting;
    private Vector3 m_OriginalScale = Vector3.one;
	private Vector3 m_OriginalPosition = Vector3.one;
    private Quaternion m_OriginalRotation = Quaternion.identity;
    private Animation anim;
    private Transform nameTrans;
    private void Awake () 
	{
		this.selecting = false; 
		this.anim = this.GetComponent<Animation>();
		this.m_OriginalPosition = this.GetComponent<RectTransform>().anchoredPosition;
		this.m_OriginalScale = this.transform.localScale;
		this.m_OriginalRotation = this.transform.localRotation;
		this.nameTrans = this.transform.Find("name");
	}
	
	private void OnEnable ()
	{
		this.selecting = false;
		GlobalDelegate.OnHomeButtonSelect += HomeButtonSelect;
    }

    private void OnDisable()
    {
		this.selecting = false;
        GlobalDelegate.OnHomeButtonSelect -= HomeButtonSelect;
    }
    public void HomeButtonSelect(Button button, int index)
    {
        SetButtonOnSelected(index == m_ButtonIndex);
    }

    private void SetButtonOnSelected(bool flag)
    {
        this.transform.Find("Rect2").gameObject.SetActive(flag);

        this.nameTrans.gameObject.SetActive(flag);
        if (flag)
        {
            // Restarts only on the change from unselected to selected, so repeated events for the
            // same index leave a running animation alone.
            if (!this.selecting)
            {
                if (this.anim.isPlaying)
                {
                    this.anim.Stop();
                }
                this.anim.Play();
            }
        }
        else
        {
            if (this.anim.isPlaying)
            {
                this.anim.Stop();
            }
            // Puts back the pose captured in Awake so a half-played animation does not leave the
            // button moved, rotated or scaled.
            this.GetComponent<RectTransform>().anchoredPosition = this.m_OriginalPosition;
            this.transform.localRotation = this.m_OriginalRotation;
            this.transform.localScale = this.m_OriginalScale;
        }
        this.selecting = flag;
    }
}
