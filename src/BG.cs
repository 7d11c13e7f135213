/*
 * Turns on the child named bg_3d when the object starts.
 */
using UnityEngine;

public class BG : MonoBehaviour
{
    private void Start()
    {
        this.transform.Find("bg_3d").gameObject.SetActive(true);
    }
}
